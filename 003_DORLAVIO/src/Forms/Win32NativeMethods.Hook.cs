using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// The functions APIHooker and ScrollBarAPIHookHelper call: finding an export of a loaded
    /// module, making its code writable, and reading a window property.
    /// </summary>
    public static partial class Win32NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetModuleHandle(string lpModuleName);

        [DllImport("kernel32.dll", CharSet = CharSet.Ansi, ExactSpelling = true)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string lpProcName);

        [DllImport("kernel32.dll")]
        public static extern bool VirtualProtect(IntPtr lpAddress, UIntPtr dwSize, uint flNewProtect, out uint lpflOldProtect);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr GetProp(HandleRef hWnd, string lpString);

        public const uint PAGE_EXECUTE_READWRITE = 0x40;
    }
}
