using System;
using System.Runtime.InteropServices;

namespace Syromex.ScreenRecorder
{
    public static class User32
    {
        /// <summary>
        /// Frees an icon handle that SHGetFileInfo handed out.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(IntPtr hIcon);
    }
}
