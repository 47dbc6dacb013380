using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// The functions SkinPaintEventArgs.FixAlphaChannel calls: the bitmap selected into a DC and
    /// the DC's mapping from logical to device coordinates.
    /// </summary>
    public static partial class Win32NativeMethods
    {
        public const int OBJ_BITMAP = 7;

        [DllImport("gdi32.dll")]
        public static extern IntPtr GetCurrentObject(HandleRef hdc, int uObjectType);

        /// <summary>
        /// lpPoints holds nCount points as x, y pairs.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool LPtoDP(HandleRef hdc, [In, Out] int[] lpPoints, int nCount);
    }
}
