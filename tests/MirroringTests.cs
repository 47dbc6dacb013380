/*
 * Tests AirPlayManager's private native callback through reflection, and MainForm's recording of
 * streamed buffers. Callback marshals an AirplayClientInfo into unmanaged memory, turns the int
 * into the callback's enum parameter type, invokes the method and frees the memory. The connect
 * and disconnect tests check the stream size returned for each device model and which disconnects
 * raise the event. The recording test points the configured save folder at a temporary directory,
 * restores the settings afterwards, and checks the byte counts of the files written.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Syromex.ScreenRecorder;
using Xunit;

namespace Syromex.Tests
{
    public class MirroringTests
    {
        // AirPlayManager's native callback: 0 connect, 1 disconnect; answers the stream size.
        private static object Callback(AirPlayManager manager, int datatype, AirplayClientInfo info)
        {
            MethodInfo callback = typeof(AirPlayManager).GetMethod("AirPlayServerCallback", BindingFlags.NonPublic | BindingFlags.Instance);
            // The enum type is read from the method's first parameter, so the test needs no
            // reference to it.
            Type type = callback.GetParameters()[0].ParameterType;
            IntPtr p = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(AirplayClientInfo)));
            try
            {
                Marshal.StructureToPtr(info, p, false);
                return callback.Invoke(manager, new object[] { Enum.ToObject(type, datatype), p });
            }
            finally
            {
                // DestroyStructure releases the memory the marshaller allocated for the struct's
                // fields before the block itself is freed.
                Marshal.DestroyStructure(p, typeof(AirplayClientInfo));
                Marshal.FreeHGlobal(p);
            }
        }

        private static AirplayClientInfo Device(string id, string model, string name)
        {
            return new AirplayClientInfo { deviceID = id, model = model, name = name, osBuildVersion = "11D257", sourceVersion = "190.02" };
        }

        private static int Field(object streamInfo, string name)
        {
            // The returned struct is read by field name through reflection, because its type is
            // only known at run time.
            return (int)streamInfo.GetType().GetField(name).GetValue(streamInfo);
        }

        [Fact]
        public void ConnectAnswersTheStreamSizeOfTheDeviceMadeCurrent()
        {
            AirPlayManager manager = new AirPlayManager();
            // The handler makes each connecting device current, as the stream size is answered for
            // the current device.
            manager.AirDeviceConnectedEvent = (connected, info) => manager.CurrentAirplayClientInfo = info;

            object listed = Callback(manager, 0, Device("A", "iPhone4,1", "Phone"));
            Assert.Equal(1280, Field(listed, "width"));
            Assert.Equal(960, Field(listed, "height"));

            object other = Callback(manager, 0, Device("B", "iPad4,1", "Pad"));
            Assert.Equal(1280, Field(other, "width"));
            // For the iPad the expected height depends on the OS version: 1280 from 6.2 up, 1080
            // below.
            Assert.Equal(Environment.OSVersion.Version >= new Version("6.2") ? 1280 : 1080, Field(other, "height"));
        }

        [Fact]
        public void DisconnectOfADeviceNotCurrentRaisesNothing()
        {
            AirPlayManager manager = new AirPlayManager();
            manager.CurrentAirplayClientInfo = Device("A", "iPhone6,1", "Phone");
            int raised = 0;
            manager.AirDeviceConnectedEvent = (connected, info) => raised++;

            // Disconnecting B, which is not current, raises nothing. Disconnecting the current
            // device A raises the event once.
            Callback(manager, 1, Device("B", "iPad4,1", "Pad"));
            Assert.Equal(0, raised);
            Callback(manager, 1, Device("A", "iPhone6,1", "Phone"));
            Assert.Equal(1, raised);
        }

        [Fact]
        public void StreamedBuffersAreRecordedIntoTheOutputFolder()
        {
            string saveFolder = Configs.Instance.SaveFolder;
            bool openFolder = Configs.Instance.OpenFolder;
            string folder = Path.Combine(Path.GetTempPath(), "mirroring-" + Guid.NewGuid().ToString("N"));
            // Recordings go to a fresh temporary folder without opening it. The finally block
            // restores both settings and deletes the folder.
            Configs.Instance.SaveFolder = folder;
            Configs.Instance.OpenFolder = false;
            MainForm form = new MainForm();
            IntPtr buffer = Marshal.AllocHGlobal(100);
            try
            {
                form.Show();
                form.AirPlay_DeviceConnected(true, Device("A", "iPhone6,1", "Phone"));
                // The two buffers ending in −1 add 100 + 60 = 160 bytes to the .yuv file. The
                // 30-byte buffer with the other arguments ends up in the .aac file.
                form.AirPlay_DeviceStream(IntPtr.Zero, buffer, 100, 0, 0, -1);
                form.AirPlay_DeviceStream(IntPtr.Zero, buffer, 60, 1, 0, -1);
                form.AirPlay_DeviceStream(IntPtr.Zero, buffer, 30, -1000, 0, 0);
                form.AirPlay_DeviceConnected(false, Device("A", "iPhone6,1", "Phone"));

                // The recorded files are named after the device, "Phone", followed by more text.
                Assert.Equal(160, new FileInfo(Directory.GetFiles(folder, "Phone *.yuv")[0]).Length);
                Assert.Equal(30, new FileInfo(Directory.GetFiles(folder, "Phone *.aac")[0]).Length);
            }
            finally
            {
                form.Close();
                form.Dispose();
                Marshal.FreeHGlobal(buffer);
                Configs.Instance.SaveFolder = saveFolder;
                Configs.Instance.OpenFolder = openFolder;
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
        }
    }
}
