/*
 * Native interop declarations: two callback delegate shapes for device connection and raw stream
 * data, a sequential Unicode struct that describes a connected client, and P/Invoke entry points
 * in COMSupport.dll.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.ScreenRecorder
{
    public delegate void AirDeviceConnectedHandle(bool connected, AirplayClientInfo airplayClientInfo);

    public delegate void AirDeviceStreamHandle(IntPtr userData, IntPtr streamData, int streamSize, int type, long timestamp, int seq);

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct AirplayClientInfo
    {
        public String osBuildVersion;
        public String sourceVersion;
        public String deviceID;
        public String model;
        public String name;
        public IntPtr client;
    }

    public static class ComMgr
    {
        /// <summary>
        /// The created object comes back as a runtime-wrapped IUnknown; because of LPStruct, each
        /// Guid is passed as a pointer to a GUID struct.
        /// </summary>
        [DllImport("COMSupport.dll", EntryPoint = "WSCreateInstance", ExactSpelling = true)]
        public static extern int CreateInstance([MarshalAs(UnmanagedType.LPStruct)] Guid clsid, [MarshalAs(UnmanagedType.IUnknown)] object unkOuter, int dwClsContext, [MarshalAs(UnmanagedType.LPStruct)] Guid iid, [MarshalAs(UnmanagedType.IUnknown)] out object pv);

        /// <summary>
        /// Binds the same WSCreateInstance export but returns the raw pointer, so no runtime
        /// wrapper is made.
        /// </summary>
        [DllImport("COMSupport.dll", EntryPoint = "WSCreateInstance", ExactSpelling = true)]
        public static extern int CreateInstance([MarshalAs(UnmanagedType.LPStruct)] Guid clsid, [MarshalAs(UnmanagedType.IUnknown)] object unkOuter, int dwClsContext, [MarshalAs(UnmanagedType.LPStruct)] Guid iid, out IntPtr pv);

        /// <summary>
        /// The file name is passed as an ANSI string.
        /// </summary>
        [DllImport("COMSupport.dll", EntryPoint = "SetCOMProfile", ExactSpelling = true)]
        static public extern int SetProfile([MarshalAs(UnmanagedType.LPStr)] string fileName);
    }
}
