/*
 * Computes where a window's non-client scroll bars and their corner square sit, and removes those
 * areas from regions or device contexts so that other drawing leaves them alone. GetScrollBarRects
 * is the common base: it derives the bar rectangles in window-relative coordinates from the window
 * style, the client rectangle and the system bar sizes. ExcludeScrollBarRgn and
 * ExcludeScrollBarDCRgn subtract those rectangles from a region or a DC clip. The single-argument
 * ExcludeScrollBarRgn installs a trimmed window region and returns a handle that
 * UnExcludeScrollBarRgn later passes back to SetWindowRgn to restore the window.
 */
using System.Runtime.InteropServices;
using System.Drawing;
using System.Runtime;
using System.Windows.Forms;

namespace DORLAVIO.Forms
{
    internal static class NCScrollBarUtils
    {
        #region Static Method
        /// <summary>
        /// Moves the rectangle in place by (x, y) without changing its size; the result is always
        /// true.
        /// </summary>
        public static bool OffsetRect(ref Win32NativeMethods.RECT rect, int x, int y)
        {
            rect.left += x;
            rect.right += x;
            rect.top += y;
            rect.bottom += y;
            return true;
        }

        /// <summary>
        /// Fills the three rectangles in coordinates relative to the window's top-left corner; a
        /// bar that the style does not show is left as an empty rectangle.
        /// </summary>
        public static void GetScrollBarRects(
            System.IntPtr hWnd,
            ref Rectangle HBarRect,
            ref Rectangle VBarRect,
            ref Rectangle cornerRect)
        {
            HandleRef hRef = new HandleRef(null, hWnd);
            int nExStyle = (int)Win32NativeMethods.GetWindowLong(hRef, Win32NativeMethods.GWL_STYLE);
            int StyleEx = (int)Win32NativeMethods.GetWindowLong(hRef, Win32NativeMethods.GWL_EXSTYLE); 
            
            int w = SystemInformation.VerticalScrollBarWidth;
            int h = SystemInformation.HorizontalScrollBarHeight;
            Rectangle Rect;
            // If either rectangle query fails, the method returns before the out rectangles are
            // reset, so the caller's values stay unchanged.
            if (Win32NativeMethods.GetWindowRect(hRef, out Rect) == false) return;

            Rectangle rc;
            if (Win32NativeMethods.GetClientRect(hRef, out rc) == false) return;

            // Maps the client rectangle to screen coordinates and then shifts both rectangles by
            // the window origin. For example, window (100,50)-(400,350) with client
            // (102,52)-(381,331) on screen gives rc = (2,2)-(281,281) and Rect = (0,0)-(300,300).
            Win32NativeMethods.MapWindowRect(hRef, Win32NativeMethods.NullHandleRef, ref rc);
            rc.Offset(-Rect.Left, -Rect.Top);
            Rect.Offset(-Rect.Left, -Rect.Top);
            bool bHBar; 
            
            // Despite its name, nExStyle holds GWL_STYLE, which carries the WS_VSCROLL and
            // WS_HSCROLL bits; StyleEx holds the extended style that decides the bar side.
            bool bVBar = ((nExStyle & Win32NativeMethods.WS_VSCROLL) != 0);
            bHBar = ((nExStyle & Win32NativeMethods.WS_HSCROLL) != 0);
            
            HBarRect = new Rectangle(0, 0, 0, 0);
            VBarRect = new Rectangle(0, 0, 0, 0);
            cornerRect = new Rectangle(0, 0, 0, 0);

            // Without WS_EX_LEFTSCROLLBAR the vertical bar sits just right of the client area. In
            // the example above with w = 17 it spans x 281 to 298, and the horizontal bar starts
            // at y = 281.
            if ((StyleEx & Win32NativeMethods.WS_EX_LEFTSCROLLBAR) == 0)
            {
                if (bHBar)
                    if (bVBar)
                    {
                        HBarRect.X = rc.Left;
                        HBarRect.Y = rc.Bottom;
                        HBarRect.Width = rc.Width;
                        HBarRect.Height = h;
                        VBarRect.X = rc.Right;
                        VBarRect.Y = rc.Top;
                        VBarRect.Width = w;
                        VBarRect.Height = rc.Height;
                        // The corner square fills the gap where the two bars meet, at the vertical
                        // bar's x and the horizontal bar's y, and is set only when both bars are
                        // shown.
                        cornerRect = new Rectangle(VBarRect.Left, HBarRect.Top, w, h);
                        return;
                    }
                if (bVBar)
                {
                    VBarRect.X = rc.Right;
                    VBarRect.Y = rc.Top;
                    VBarRect.Width = w;
                    VBarRect.Height = rc.Height;
                    return;
                }
                if (bHBar)
                {
                    HBarRect.X = rc.Left;
                    HBarRect.Y = rc.Bottom;
                    HBarRect.Width = rc.Width;
                    HBarRect.Height = h;
                    return;
                }
            }
            else
            {
                if (bHBar)
                    if (bVBar)
                    {
                        HBarRect.X = rc.Left;
                        HBarRect.Y = rc.Bottom;
                        HBarRect.Width = rc.Width;
                        HBarRect.Height = h;
                        // With WS_EX_LEFTSCROLLBAR the vertical bar lies w pixels left of the
                        // client area, so the corner is placed at the lower left.
                        VBarRect.X = rc.Left - w;
                        VBarRect.Y = rc.Top;
                        VBarRect.Width = w;
                        VBarRect.Height = rc.Height;
                        cornerRect = new Rectangle(VBarRect.Left, HBarRect.Top, w, h);
                        return;
                    }
                if (bVBar)
                {
                    VBarRect.X = rc.Left - w;
                    VBarRect.Y = rc.Top;
                    VBarRect.Width = w;
                    VBarRect.Height = rc.Height;
                    return;
                }
                if (bHBar)
                {
                    HBarRect.X = rc.Left;
                    HBarRect.Y = rc.Bottom;
                    HBarRect.Width = rc.Width;
                    HBarRect.Height = h;
                }
            }
        }

        /// <summary>
        /// Restores a region saved by the single-argument ExcludeScrollBarRgn without redrawing. A
        /// zero handle removes the window region, which matches the zero that method returns for
        /// windows that had none.
        /// </summary>
        public static void UnExcludeScrollBarRgn(
            System.IntPtr HWnd,
            System.IntPtr SaveHanle)
        {
            Win32NativeMethods.SetWindowRgn(
               new HandleRef(null, HWnd),
               new HandleRef(null, SaveHanle),
               false);
        }

        /// <summary>
        /// Subtracts rect from Rgn in place through a temporary region that is deleted right away;
        /// it returns false only when CombineRgn reports ERROR.
        /// </summary>
        public static bool ExcludeClipRect(System.IntPtr Rgn, Rectangle rect)
        {
            System.IntPtr r = Win32NativeMethods.CreateRectRgn(
                                     rect.Left,
                                     rect.Top,
                                     rect.Right,
                                     rect.Bottom);
            int ret = Win32NativeMethods.CombineRgn(Rgn, Rgn, r, Win32NativeMethods.RGN_DIFF);
            Win32NativeMethods.DeleteObject(new HandleRef(null, r));

            return (ret != Win32NativeMethods.ERROR);
        }

        /// <summary>
        /// Subtracts each shown bar, plus the corner when both bars are shown, from Rgn. The result
        /// of ExcludeClipRect is ignored, so this always returns true.
        /// </summary>
        public static bool ExcludeScrollBarRgn(System.IntPtr HWnd, System.IntPtr Rgn, bool withOffset)
        {
            HandleRef hRef = new HandleRef(null, HWnd);
            Rectangle HBarRect, VBarRect, rc1;
            HBarRect = new Rectangle();
            VBarRect = new Rectangle();
            rc1 = new Rectangle();

            GetScrollBarRects(HWnd, ref HBarRect, ref VBarRect, ref rc1);

            Win32NativeMethods.RECT rect;
            // With withOffset set, the window-relative rectangles are moved by the window's screen
            // position, for regions expressed in screen coordinates.
            if (withOffset)
            {
                rect = new Win32NativeMethods.RECT();
                Win32NativeMethods.GetWindowRect(hRef, ref rect);
                HBarRect.Offset(rect.left, rect.top);
                VBarRect.Offset(rect.left, rect.top);
                rc1.Offset(rect.left, rect.top);
            }

            bool bHBar, bVBar;
            System.IntPtr nExStyle = Win32NativeMethods.GetWindowLong(hRef, Win32NativeMethods.GWL_STYLE);
            bVBar = (((int)nExStyle & Win32NativeMethods.WS_VSCROLL) != 0);
            bHBar = (((int)nExStyle & Win32NativeMethods.WS_HSCROLL) != 0);

            if (bHBar) ExcludeClipRect(Rgn, HBarRect);
            if (bVBar) ExcludeClipRect(Rgn, VBarRect);
            if (bHBar)
                if (bVBar)
                    ExcludeClipRect(Rgn, rc1);

            return true;
        }

        /// <summary>
        /// Replaces the window region with one that leaves out the scroll bars and returns the
        /// previous region handle, or zero if the window had none or its rectangle could not be
        /// read.
        /// </summary>
        public static System.IntPtr ExcludeScrollBarRgn(System.IntPtr HWnd)
        {
            Win32NativeMethods.RECT Rect = new Win32NativeMethods.RECT();
            HandleRef hRef = new HandleRef(null, HWnd);

            System.IntPtr nSaveRgn = System.IntPtr.Zero;

            if (Win32NativeMethods.GetWindowRect(hRef, ref Rect) == false) return nSaveRgn;
            // Moves the window rectangle to origin (0,0), because window regions use
            // window-relative coordinates.
            OffsetRect(ref Rect, -Rect.left, -Rect.top);

            nSaveRgn = Win32NativeMethods.CreateRectRgn(0, 0, 0, 0);

            // Copies the window's current region into nSaveRgn; ERROR means the window has no
            // region of its own.
            int nRegion = Win32NativeMethods.GetWindowRgn(hRef, new HandleRef(null, nSaveRgn));
            System.IntPtr hRgn = System.IntPtr.Zero;

            // Without an existing region, the full window rectangle is trimmed instead; the empty
            // save region is deleted and zero is returned so that a later restore removes the
            // region.
            if (nRegion == Win32NativeMethods.ERROR)
            {
                hRgn = Win32NativeMethods.CreateRectRgn(Rect.left, Rect.top, Rect.right, Rect.bottom);
                Win32NativeMethods.DeleteObject(new HandleRef(null, nSaveRgn));
                if (ExcludeScrollBarRgn(HWnd, hRgn, false))
                {
                    Win32NativeMethods.SetWindowRgn(hRef, new HandleRef(null, hRgn), false);
                }

                nSaveRgn = System.IntPtr.Zero;
            }
            else
            {
                // A copy of the existing region is trimmed and installed, while nSaveRgn keeps the
                // untouched original for UnExcludeScrollBarRgn.
                hRgn = Win32NativeMethods.CreateRectRgn(0, 0, 0, 0);
                Win32NativeMethods.CombineRgn(hRgn, nSaveRgn, System.IntPtr.Zero, Win32NativeMethods.RGN_COPY);

                if (ExcludeScrollBarRgn(HWnd, hRgn, false))
                {
                    Win32NativeMethods.SetWindowRgn(hRef, new HandleRef(null, hRgn), false);
                }
            }
            return nSaveRgn;
        }

        /// <summary>
        /// Clips the bar areas out of the DC so later painting skips them. The rectangles are
        /// window-relative and line up with a DC whose origin is the window's top-left corner. It
        /// always returns true.
        /// </summary>
        public static bool ExcludeScrollBarDCRgn(System.IntPtr HWnd, System.IntPtr DC)
        {
            Rectangle HBarRect, VBarRect, rc1;
            HBarRect = new Rectangle();
            VBarRect = new Rectangle();
            rc1 = new Rectangle();

            GetScrollBarRects(HWnd, ref HBarRect, ref VBarRect, ref rc1);
            System.IntPtr nExStyle = Win32NativeMethods.GetWindowLong(new HandleRef(null, HWnd),
                Win32NativeMethods.GWL_STYLE);

            bool bVBar = (((int)nExStyle & Win32NativeMethods.WS_VSCROLL) != 0);
            bool bHBar = (((int)nExStyle & Win32NativeMethods.WS_HSCROLL) != 0);

            HandleRef hRef = new HandleRef(null, DC);
            if (bHBar) Win32NativeMethods.ExcludeClipRect(hRef,
                HBarRect.Left, HBarRect.Top, HBarRect.Right, HBarRect.Bottom);
            if (bVBar) Win32NativeMethods.ExcludeClipRect(hRef,
                VBarRect.Left, VBarRect.Top, VBarRect.Right, VBarRect.Bottom);
            if (bHBar)
                if (bVBar)
                    Win32NativeMethods.ExcludeClipRect(hRef,
                    rc1.Left, rc1.Top, rc1.Right, rc1.Bottom);

            return true;
        }

        #endregion
    }
}
