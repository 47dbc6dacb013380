using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// The window property through which a skinned scroll bar tells the DispatchMessage hook
    /// (DispatchMessageAPIHookHelper) to lock the window's updates while its timer runs. The
    /// property holds a pointer to a <see cref="g"/>.
    /// </summary>
    internal static class ScrollBarAPIHookHelper
    {
        public const string PropName = "DORLAVIO.ScrollBarAPIHook";

        /// <summary>
        /// The property's value, or zero when the window has none.
        /// </summary>
        public static IntPtr GetProp(HandleRef hwnd)
        {
            return Win32NativeMethods.GetProp(hwnd, PropName);
        }
    }

    /// <summary>
    /// What the scroll bar property points at: b is set while updates are to be locked.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct g
    {
        public bool b;
    }
}
