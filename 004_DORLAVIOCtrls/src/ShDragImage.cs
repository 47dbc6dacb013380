using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The drag image handed to IDragSourceHelper.InitializeFromBitmap (shell SHDRAGIMAGE): its
    /// size, the cursor's offset inside it, the bitmap and the color drawn transparent.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShDragImage
    {
        public Size sizeDragImage;
        public Point ptOffset;
        public IntPtr hbmpDragImage;
        public int crColorKey;
    }
}
