/*
 * Runs a native AirPlay receiver through AirServerPlay.dll. StartServer registers
 * AirPlayServerCallback under a name made from the machine name and a random colon-separated
 * address, and from then on the native side calls it for device connects, disconnects, video
 * packets and audio packets. Connects and disconnects raise AirDeviceConnectedEvent, and packets
 * go out through AirDeviceStreamEvent as raw pointers plus sizes. currentClientInfo is assigned
 * from outside through the property and is what the callback uses to pick the stream size and to
 * match disconnects, while deviceList records clients as they connect and leave.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Syromex.ScreenRecorder
{
    internal class AirPlayManager
    {
        /// <summary>
        /// Set by callers, not by the callback; the connect branch reads its model to size the
        /// stream.
        /// </summary>
        private AirplayClientInfo currentClientInfo;
        public AirplayClientInfo CurrentAirplayClientInfo
        {
            set { currentClientInfo = value; }
            get { return currentClientInfo; }
        }
        public void ClearClientInfo()
        {
            // A new default instance, so its deviceID no longer matches any disconnecting client
            // and no disconnect event follows.
            currentClientInfo = new AirplayClientInfo();
        }

        /// <summary>
        /// {0} receives the machine name, e.g. "dr.fone(PC01)".
        /// </summary>
        private const string AirPlayServerName = "dr.fone({0})";
        private delegate AirPlayStreamInfo AirPlayServerCallbackHandle(AirPlayServerType datatype, IntPtr pData);
        public AirDeviceConnectedHandle AirDeviceConnectedEvent;
        public AirDeviceStreamHandle AirDeviceStreamEvent;
        /// <summary>
        /// Holding the delegate in a field keeps it from being garbage collected while native code
        /// still holds the callback pointer.
        /// </summary>
        private AirPlayServerCallbackHandle airPlayServerCallback;


        /// <summary>
        /// Both strings go through the UTF8Marshaler named by its type string; the result is an
        /// error code.
        /// </summary>
        [DllImport("AirServerPlay.dll")]
        static extern int StartAirPlayServer(
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType =
            "Syromex.ScreenRecorder.UTF8Marshaler")]   string path,
            [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType =
            "Syromex.ScreenRecorder.UTF8Marshaler")]   string macAddress,
            AirPlayServerCallbackHandle airPlayServerCallback);

        [DllImport("AirServerPlay.dll")]
        static extern int StopAirPlayServer();

        [DllImport("AirServerPlay.dll")]
        static extern int DisconnectDevice(IntPtr client);
        /// <summary>
        /// dr.fone AirPlay Server
        /// </summary>
        public bool StartServer()
        {
            Random r = new Random();
            // Next(10, 99) gives 10 to 98, so six two-digit groups are joined by colons, e.g.
            // "23:57:10:98:41:66", and each start uses a new address.
            string macAddress = r.Next(10, 99).ToString();
            for (int i = 0; i < 5; i++)
            {
                macAddress = string.Format("{0}:{1}", macAddress, r.Next(10, 99));
            }
            string path = string.Format(AirPlayServerName,System.Environment.MachineName);
            airPlayServerCallback = new AirPlayServerCallbackHandle(AirPlayServerCallback);
            int retErrorCode = StartAirPlayServer(path, macAddress, airPlayServerCallback);
            // Only a return code of 0 counts as success.
            return retErrorCode == 0;
        }


        public void StopServer()
        {
            StopAirPlayServer();
        }

        public void DeviceDisconnected(IntPtr client)
        {
            DisconnectDevice(client);
        }

        private List<AirplayClientInfo> deviceList = new List<AirplayClientInfo>();

        /// <summary>
        /// The returned size matters only for a connect; all other events get a zero-filled
        /// AirPlayStreamInfo.
        /// </summary>
        private AirPlayStreamInfo AirPlayServerCallback(AirPlayServerType datatype, IntPtr pData)
        {
            switch (datatype)
            {
                case AirPlayServerType.AS_ConnectDevice:
                case AirPlayServerType.AS_DisconnectDevice:
                    // Connect and disconnect share one layout, so pData is read the same way for
                    // both.
                    AirplayClientInfo clientInfo = (AirplayClientInfo)Marshal.PtrToStructure(pData, typeof(AirplayClientInfo));
                    if (datatype == AirPlayServerType.AS_ConnectDevice)
                    {
                        deviceList.Add(clientInfo);
                        if (this.AirDeviceConnectedEvent != null)
                        {
                            this.AirDeviceConnectedEvent(true, clientInfo);
                        }
                        System.Diagnostics.Trace.WriteLine("---------------------------Device Connected------------------------------");
                        System.Diagnostics.Trace.WriteLine("deviceID:" + currentClientInfo.deviceID);
                        System.Diagnostics.Trace.WriteLine("model:" + currentClientInfo.model);
                        System.Diagnostics.Trace.WriteLine("name:" + currentClientInfo.name);
                        System.Diagnostics.Trace.WriteLine("osBuildVersion:" + currentClientInfo.osBuildVersion);
                        System.Diagnostics.Trace.WriteLine("sourceVersion:" + currentClientInfo.sourceVersion);
                        System.Diagnostics.Trace.WriteLine("-----------------------------------------------------------------------------");

                        AirPlayStreamInfo streamInfo = new AirPlayStreamInfo();
                        // Starts at 1280x1080; an OS version of 6.2 or later raises the height to
                        // 1280, and the listed iPhone3,x and iPhone4,1 models then override both
                        // to 1280x960, e.g. iPhone4,1 on version 10.0 gets 1280x960.
                        streamInfo.width = 1280;
                        streamInfo.height = 1080;
                        Version osVersion = Environment.OSVersion.Version;
                        Version version62 = new Version("6.2");
                        if (osVersion >= version62)
                        {
                            streamInfo.height = 1280;
                        }
                        // The model comes from currentClientInfo, not from the device that just
                        // connected.
                        string model = currentClientInfo.model;
                        if (model.Contains("iPhone3,1") || model.Contains("iPhone3,2") || model.Contains("iPhone3,3") || model.Contains("iPhone4,1"))
                        {
                            streamInfo.width = 1280;
                            streamInfo.height = 960;
                        }
                        return streamInfo;
                    }
                    else if (datatype == AirPlayServerType.AS_DisconnectDevice)
                    {
                        deviceList.Remove(clientInfo);
                        // Every disconnecting client leaves deviceList, but the event fires only
                        // when its deviceID matches currentClientInfo, and it passes
                        // currentClientInfo rather than the structure read from pData.
                        if (currentClientInfo.deviceID == clientInfo.deviceID)
                        {
                            System.Diagnostics.Trace.WriteLine("---------------------------Device Disconnected------------------------------");
                            System.Diagnostics.Trace.WriteLine("deviceID:" + currentClientInfo.deviceID);
                            System.Diagnostics.Trace.WriteLine("model:" + currentClientInfo.model);
                            System.Diagnostics.Trace.WriteLine("name:" + currentClientInfo.name);
                            System.Diagnostics.Trace.WriteLine("osBuildVersion:" + currentClientInfo.osBuildVersion);
                            System.Diagnostics.Trace.WriteLine("sourceVersion:" + currentClientInfo.sourceVersion);
                            System.Diagnostics.Trace.WriteLine("-----------------------------------------------------------------------------");
                            if (this.AirDeviceConnectedEvent != null)
                            {
                                this.AirDeviceConnectedEvent(false, currentClientInfo);
                            }
                        }
                    }
                    break;
                case AirPlayServerType.AS_VideoStream:
                    VideoStream videoStream = (VideoStream)Marshal.PtrToStructure(pData, typeof(VideoStream));
                    if (this.AirDeviceStreamEvent != null)
                    {
                        // Video passes -1 as the final argument, where audio passes its sequence
                        // number.
                        this.AirDeviceStreamEvent(videoStream.userdata, videoStream.data, videoStream.data_size, videoStream.data_type, videoStream.timestamp, -1);
                    }
                    break;
                case AirPlayServerType.AS_AudioStream:
                    AudioStream audioStream = (AudioStream)Marshal.PtrToStructure(pData, typeof(AudioStream));
                    if (this.AirDeviceStreamEvent != null)
                    {
                        // Audio passes -1000 as the data type, a value distinct from the 0 and 1
                        // video frame types, so one handler can tell the two streams apart.
                        this.AirDeviceStreamEvent(audioStream.userdata, audioStream.data, audioStream.data_size, -1000, audioStream.timestamp, audioStream.m_seq);
                    }
                    break;
                default:
                    break;
            }
            return new AirPlayStreamInfo();
        }

        /// <summary>
        /// Values 0 to 3 in declaration order are what the native side sends, so reordering them
        /// changes which branch runs.
        /// </summary>
        private enum AirPlayServerType
        {
            AS_ConnectDevice,
            AS_DisconnectDevice,
            AS_VideoStream,
            AS_AudioStream
        }
 
        /// <summary>
        /// Sequential layout means field order must stay exactly as the native structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct AirPlayStreamInfo
        {
            public int width;
            public int height;
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct VideoStream
        {
            public IntPtr userdata;
            public int data_type; // 1:diff frame 0:full frame. 
            /// <summary>
            /// A C# long is 64 bits wide, which fixes the size and the offsets of the fields after
            /// it.
            /// </summary>
            public long timestamp;
            public IntPtr data; //yuv420p.
            public int data_size; 
        }
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        struct AudioStream
        {
            public IntPtr userdata;
            public int m_seq;
            public long timestamp;
            public IntPtr data;
            /// <summary>
            /// data points to data_size bytes owned by the native side; handlers get the pointer,
            /// not a copy.
            /// </summary>
            public int data_size; //aac raw data.
        }
    }
}
