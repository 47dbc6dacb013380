using System;
using System.Runtime.InteropServices;
using System.Text;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// The INI profile functions of kernel32 that IniConfig calls. CharSet.Auto takes the wide
    /// functions on Windows and UTF-8 under Mono, matching Marshal.PtrToStringAuto on the
    /// returned buffer either way.
    /// </summary>
    public static partial class Win32NativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, StringBuilder lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern int GetPrivateProfileString(string lpAppName, string lpKeyName, string lpDefault, IntPtr lpReturnedString, int nSize, string lpFileName);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto)]
        public static extern bool WritePrivateProfileString(string lpAppName, string lpKeyName, string lpString, string lpFileName);

        /// <summary>
        /// Unicode, the same as Auto on Windows; under Mono it keeps the NULs that separate the
        /// "key=value" strings inside lpString, where Auto would end the text at the first one.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern bool WritePrivateProfileSection(string lpAppName, string lpString, string lpFileName);
    }
}
