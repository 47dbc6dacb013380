using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// Passes a string to native code as a NUL-terminated UTF-8 buffer and reads one back. Named
    /// by the MarshalType strings of AirPlayManager's imports. The buffer made for a call is freed
    /// after it, so native code that keeps the text must copy it.
    /// </summary>
    public class UTF8Marshaler : ICustomMarshaler
    {
        private static readonly UTF8Marshaler instance = new UTF8Marshaler();

        /// <summary>
        /// Called by the runtime with the MarshalCookie; one instance serves every call.
        /// </summary>
        public static ICustomMarshaler GetInstance(string cookie)
        {
            return instance;
        }

        public IntPtr MarshalManagedToNative(object managedObj)
        {
            if (managedObj == null)
            {
                return IntPtr.Zero;
            }

            byte[] bytes = Encoding.UTF8.GetBytes((string)managedObj);
            IntPtr buffer = Marshal.AllocHGlobal(bytes.Length + 1);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            Marshal.WriteByte(buffer, bytes.Length, 0);
            return buffer;
        }

        public object MarshalNativeToManaged(IntPtr pNativeData)
        {
            if (pNativeData == IntPtr.Zero)
            {
                return null;
            }

            int length = 0;
            while (Marshal.ReadByte(pNativeData, length) != 0)
            {
                length++;
            }
            byte[] bytes = new byte[length];
            Marshal.Copy(pNativeData, bytes, 0, length);
            return Encoding.UTF8.GetString(bytes);
        }

        public void CleanUpNativeData(IntPtr pNativeData)
        {
            if (pNativeData != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(pNativeData);
            }
        }

        public void CleanUpManagedData(object managedObj)
        {
        }

        /// <summary>
        /// -1: the size is not fixed (a string).
        /// </summary>
        public int GetNativeDataSize()
        {
            return -1;
        }
    }
}
