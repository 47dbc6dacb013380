using System;
using System.Runtime.InteropServices;
using DORLAVIO.Ctrls.ComTypes;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The OLE storage functions that give an embedded object of a rich text box its storage in
    /// memory. A failing HRESULT throws. The HRESULT is checked here rather than by PreserveSig =
    /// false, which Mono does not apply to platform calls.
    /// </summary>
    internal static partial class NativeMethods
    {
        [DllImport("ole32.dll", EntryPoint = "CreateILockBytesOnHGlobal")]
        private static extern int CreateILockBytesOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease, out ILockBytes ppLkbyt);

        [DllImport("ole32.dll", EntryPoint = "StgCreateDocfileOnILockBytes")]
        private static extern int StgCreateDocfileOnILockBytes(ILockBytes plkbyt, StorageFlags grfMode, int reserved, out IStorage ppstgOpen);

        public static ILockBytes CreateILockBytesOnHGlobal(IntPtr hGlobal, bool fDeleteOnRelease)
        {
            ILockBytes lockBytes;
            Marshal.ThrowExceptionForHR(CreateILockBytesOnHGlobal(hGlobal, fDeleteOnRelease, out lockBytes));
            return lockBytes;
        }

        public static IStorage StgCreateDocfileOnILockBytes(ILockBytes plkbyt, StorageFlags grfMode, int reserved)
        {
            IStorage storage;
            Marshal.ThrowExceptionForHR(StgCreateDocfileOnILockBytes(plkbyt, grfMode, reserved, out storage));
            return storage;
        }
    }
}
