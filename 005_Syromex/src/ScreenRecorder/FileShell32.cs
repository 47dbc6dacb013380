/*
 * Declares shell32's SHGetFileInfo for managed calls, with the structure it fills. FileAPI holds
 * the values a call passes: SHGFI flags are combined into uFlags, and FILE_ATTRIBUTE values go
 * into dwFileAttributes.
 */
using System;
using System.Runtime.InteropServices;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// shell32's SHGetFileInfo, which gives a file type's icon and type name.
    /// </summary>
    public static class FileShell32
    {
        /// <summary>
        /// The Unicode sequential layout with inline fixed-length strings matches the native wide
        /// structure; cbFileInfo should be Marshal.SizeOf of this type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            /// <summary>
            /// Filled only when SHGFI_ICON is asked for; the icon handle then belongs to the
            /// caller, who releases it with DestroyIcon.
            /// </summary>
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);
    }

    /// <summary>
    /// The flags and file attributes that FilePropertyHelper passes to SHGetFileInfo.
    /// </summary>
    public static class FileAPI
    {
        [Flags]
        public enum SHGFI : uint
        {
            SHGFI_SMALLICON = 0x1,
            SHGFI_OPENICON = 0x2,
            /// <summary>
            /// Makes the call use dwFileAttributes and the path's extension instead of reading the
            /// file, so the path need not exist.
            /// </summary>
            SHGFI_USEFILEATTRIBUTES = 0x10,
            SHGFI_ICON = 0x100,
            SHGFI_TYPENAME = 0x400,
            SHGFI_LINKOVERLAY = 0x8000
        }

        [Flags]
        public enum FILE_ATTRIBUTE : uint
        {
            FILE_ATTRIBUTE_DIRECTORY = 0x10,
            FILE_ATTRIBUTE_NORMAL = 0x80
        }
    }
}
