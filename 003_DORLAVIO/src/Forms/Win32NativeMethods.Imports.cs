/*
 * Declares the user32, gdi32, msimg32, dwmapi, imm32, ole32 and kernel32 functions that the skin
 * engine calls, as one partial class together with the hook imports. Most members are bare
 * P/Invoke declarations, several in pairs: a 32 and a 64 form of the pointer-sized window calls,
 * or overloads for other argument shapes. Only DrawEdge and DrawFrameControl hold code. Each first
 * asks DeviceContext.GraphicsOf whether a GDI+ Graphics stands behind the HDC, then draws through
 * ControlPaint on that Graphics or falls back to the private native import. Handles pass as
 * HandleRef so the managed owner stays alive for the whole call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.GDI;
using Microsoft.Win32.SafeHandles;

namespace DORLAVIO.Forms
{
    public static partial class Win32NativeMethods
    {
        #region user32: windows and window data
        /// <summary>
        /// Forwards a message to a window procedure, typically one saved from GWL_WNDPROC, so a
        /// subclass can hand on what it does not handle itself.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr CallWindowProc(IntPtr wndProc, IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// 64-bit user32 exports GetWindowLongPtr, while 32-bit user32 has only GetWindowLong, so a
        /// caller must pick this form or GetWindowLongPtr64 by pointer size.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowLong32(HandleRef hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetWindowLongPtr", CharSet = CharSet.Auto)]
        public static extern IntPtr GetWindowLongPtr64(HandleRef hWnd, int nIndex);

        /// <summary>
        /// Each SetWindowLong form returns the value it replaced, which the caller keeps to restore
        /// it or to chain through CallWindowProc.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern int SetWindowLong32(HandleRef hWnd, int nIndex, int dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLongPtr32(HandleRef hWnd, int nIndex, HandleRef dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, HandleRef dwNewLong);

        /// <summary>
        /// The marshaller turns the delegate into a native function pointer; the delegate must stay
        /// referenced for as long as the window can still call it, or the window calls into freed
        /// code.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLongPtr32(HandleRef hWnd, int nIndex, WndProc wndproc);

        [DllImport("user32.dll", EntryPoint = "SetWindowLongPtr", CharSet = CharSet.Auto)]
        public static extern IntPtr SetWindowLongPtr64(HandleRef hWnd, int nIndex, WndProc wndproc);

        /// <summary>
        /// Changes data of the window class, which every window of that class shares, not only
        /// hwnd.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "SetClassLong", CharSet = CharSet.Auto)]
        public static extern IntPtr SetClassLongPtr32(HandleRef hwnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll", EntryPoint = "SetClassLongPtr", CharSet = CharSet.Auto)]
        public static extern IntPtr SetClassLongPtr64(HandleRef hwnd, int nIndex, IntPtr dwNewLong);

        /// <summary>
        /// The placement's length field must hold the structure size before the call.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowPlacement(HandleRef hWnd, ref WINDOWPLACEMENT placement);

        /// <summary>
        /// GetWindowRect gives screen coordinates of the whole window including its frame;
        /// GetClientRect's rectangle always starts at 0,0.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetWindowRect(HandleRef hWnd, ref RECT rect);

        [DllImport("user32.dll")]
        public static extern bool GetClientRect(HandleRef hWnd, ref RECT rect);

        /// <summary>
        /// Returns false when nothing is invalid; bErase true also has the background erased.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetUpdateRect(HandleRef hWnd, ref RECT rect, bool bErase);

        /// <summary>
        /// The converted screen coordinates come back through pt, which [In, Out] marshals both
        /// ways.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ClientToScreen(HandleRef hWnd, [In, Out] POINT pt);

        [DllImport("user32.dll")]
        public static extern bool IsWindow(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowVisible(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowEnabled(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsWindowUnicode(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern bool IsChild(HandleRef hWndParent, HandleRef hWnd);

        /// <summary>
        /// Takes a point in screen coordinates, by value as the native function does.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "WindowFromPoint")]
        public static extern IntPtr _WindowFromPoint(POINTSTRUCT pt);

        /// <summary>
        /// Returns zero when the DC does not belong to a window, as with a memory DC.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr WindowFromDC(HandleRef hDC);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(HandleRef hWnd, uint uCmd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetParent(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr SetParent(HandleRef hWndChild, HandleRef hWndNewParent);

        [DllImport("user32.dll")]
        public static extern IntPtr GetAncestor(HandleRef hWnd, int flags);

        /// <summary>
        /// GetFocus and GetActiveWindow report only windows of the calling thread's input queue;
        /// GetForegroundWindow looks across the whole system.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetFocus();

        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        [DllImport("user32.dll")]
        public static extern IntPtr SetActiveWindow(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetForegroundWindow();

        /// <summary>
        /// The system may refuse the request and return false without changing the foreground.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern bool ShowWindow(HandleRef hWnd, int nCmdShow);

        [DllImport("user32.dll")]
        public static extern bool SetWindowPos(HandleRef hWnd, HandleRef hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

        [DllImport("user32.dll")]
        public static extern bool AnimateWindow(HandleRef hWnd, int dwTime, int dwFlags);

        /// <summary>
        /// Closes whatever menu is active in the calling thread.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EndMenu();

        /// <summary>
        /// Asks the window to paint itself into hdcBlt, so an image can be taken even of covered
        /// parts.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool PrintWindow(HandleRef hWnd, HandleRef hdcBlt, int nFlags);
        #endregion

        #region user32: DCs, regions, painting and coordinates
        /// <summary>
        /// Every DC from GetDC, GetDCEx or GetWindowDC must go back through ReleaseDC with the same
        /// hWnd; GetWindowDC's origin is the window's top-left corner, frame included.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr GetDC(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern IntPtr GetDCEx(HandleRef hWnd, HandleRef hrgnClip, int flags);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindowDC(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern int ReleaseDC(HandleRef hWnd, HandleRef hDC);

        /// <summary>
        /// Copies the region into hRgn, which must already exist, for example from CreateRectRgn(0,
        /// 0, 0, 0).
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetWindowRgn(HandleRef hWnd, HandleRef hRgn);

        /// <summary>
        /// Once this succeeds the system owns hRgn; the caller must neither delete it nor use it
        /// again.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetWindowRgn(HandleRef hWnd, HandleRef hRgn, bool fRedraw);

        [DllImport("user32.dll")]
        public static extern bool ValidateRgn(HandleRef hWnd, HandleRef hRgn);

        [DllImport("user32.dll")]
        public static extern bool InvalidateRect(HandleRef hWnd, COMRECT rect, bool erase);

        /// <summary>
        /// Only one window can be locked at a time; passing a zero handle unlocks it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool LockWindowUpdate(HandleRef hWndLock);

        /// <summary>
        /// With a RECT, cPoints is 2, since the rectangle is read as two points.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int MapWindowPoints(HandleRef hWndFrom, HandleRef hWndTo, ref RECT rect, int cPoints);

        [DllImport("user32.dll")]
        public static extern int MapWindowPoints(HandleRef hWndFrom, HandleRef hWndTo, [In, Out] POINT pt, int cPoints);

        [DllImport("user32.dll")]
        public static extern bool ScrollWindowEx(HandleRef hWnd, int dx, int dy, ref RECT prcScroll, ref RECT prcClip, IntPtr hrgnUpdate, IntPtr prcUpdate, int flags);

        [DllImport("user32.dll")]
        public static extern bool ScrollWindowEx(HandleRef hWnd, int dx, int dy, COMRECT prcScroll, COMRECT prcClip, IntPtr hrgnUpdate, COMRECT prcUpdate, int flags);

        /// <summary>
        /// Private so that callers go through DrawEdge, which also covers DCs backed by a Graphics.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "DrawEdge")]
        private static extern bool DrawEdgeNative(HandleRef hDC, ref RECT rect, int edge, int flags);

        /// <summary>
        /// DrawEdge. Where the DC draws through a GDI+ Graphics (GDI gives no DCs), the edge is
        /// drawn on it by ControlPaint: the edge and side bits are Border3DStyle's and Border3DSide's.
        /// </summary>
        public static bool DrawEdge(HandleRef hDC, ref RECT rect, int edge, int flags)
        {
            // A null result means a real GDI DC, so the native call below does the drawing.
            Graphics g = DeviceContext.GraphicsOf(hDC);
            if (g == null)
                return DrawEdgeNative(hDC, ref rect, edge, flags);
            // The edge value casts straight to Border3DStyle. Masking with Border3DSide.All keeps
            // only the side and middle bits, so BF_RECT plus BF_ADJUST (0x200F) becomes 0x000F. On
            // this path rect is not written back, whatever the flags.
            ControlPaint.DrawBorder3D(g, rect.ToRectangle(), (Border3DStyle)edge, (Border3DSide)(flags & (int)Border3DSide.All));
            // Reports success whenever the Graphics path was taken.
            return true;
        }

        /// <summary>
        /// Draws by XOR, so drawing the same rectangle a second time removes it.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool DrawFocusRect(HandleRef hDC, ref RECT rect);

        [DllImport("user32.dll", EntryPoint = "DrawFrameControl")]
        private static extern bool DrawFrameControlNative(HandleRef hDC, ref RECT rect, int type, int state);

        /// <summary>
        /// DrawFrameControl. Where the DC draws through a GDI+ Graphics (GDI gives no DCs), the
        /// button or scroll button is drawn on it by ControlPaint: the DFCS state bits inactive,
        /// pushed, checked and flat are ButtonState's, and a scroll part is a ScrollButton.
        /// </summary>
        public static bool DrawFrameControl(HandleRef hDC, ref RECT rect, int type, int state)
        {
            // As in DrawEdge, a null Graphics means the native DrawFrameControl draws.
            Graphics g = DeviceContext.GraphicsOf(hDC);
            if (g == null)
                return DrawFrameControlNative(hDC, ref rect, type, state);
            Rectangle r = rect.ToRectangle();
            // Masking with ButtonState.All keeps just the inactive, pushed, checked and flat bits.
            ButtonState buttonState = (ButtonState)(state & (int)ButtonState.All);
            // The low byte names the part. For example, state DFCS_SCROLLDOWN plus DFCS_PUSHED
            // (0x201) gives part 1, ScrollButton.Down, drawn pushed.
            int part = state & 0xFF;
            // Scroll parts are tested first; any other type except DFC_BUTTON returns false
            // without drawing anything.
            if (type == (int)DFC.DFC_SCROLL)
                ControlPaint.DrawScrollButton(g, r, (ScrollButton)part, buttonState);
            else if (type != IntNativeMethods.DFC_BUTTON)
                return false;
            else if (part == IntNativeMethods.DFCS_BUTTONPUSH)
                ControlPaint.DrawButton(g, r, buttonState);
            else if (part == IntNativeMethods.DFCS_BUTTONRADIO)
                ControlPaint.DrawRadioButton(g, r, buttonState);
            else if (part == IntNativeMethods.DFCS_BUTTON3STATE)
                ControlPaint.DrawMixedCheckBox(g, r, buttonState);
            else
                ControlPaint.DrawCheckBox(g, r, buttonState);
            // Any button part other than push, radio or three-state, including a plain check box,
            // has been drawn as a check box.
            return true;
        }

        /// <summary>
        /// Returns a COLORREF, with red in the low byte: pure red is 0x000000FF.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetSysColor(int nIndex);

        /// <summary>
        /// Returns the cursor that was set before, so it can be restored.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SetCursor(HandleRef hcursor);

        /// <summary>
        /// Fills pt in screen coordinates.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool GetCursorPos([In, Out] POINT pt);
        #endregion

        #region user32: caret, keyboard and timers
        /// <summary>
        /// A zero hBitmap gives a solid caret of width by height.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool CreateCaret(HandleRef hWnd, HandleRef hBitmap, int width, int height);

        /// <summary>
        /// Hiding is counted, so each HideCaret needs its own ShowCaret before the caret shows
        /// again.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool ShowCaret(HandleRef hWnd);

        [DllImport("user32.dll")]
        public static extern bool HideCaret(HandleRef hWnd);

        /// <summary>
        /// Takes client coordinates of the window that owns the caret.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetCaretPos(int x, int y);

        [DllImport("user32.dll")]
        public static extern bool GetCaretPos([In, Out] POINT pt);

        /// <summary>
        /// A negative result means the key is down, and the low bit is the toggle, so Caps Lock
        /// switched on while up returns 1.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern short GetKeyState(int keyCode);

        /// <summary>
        /// The callback delegate must stay referenced until KillTimer with the same hWnd and id has
        /// run.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int SetTimer(HandleRef hWnd, int nIDEvent, int uElapse, Win32TimerProc lpTimerFunc);

        [DllImport("user32.dll")]
        public static extern bool KillTimer(HandleRef hWnd, int uIDEvent);
        #endregion

        #region user32: messages
        /// <summary>
        /// Sends synchronously: the call returns only after the target window has handled the
        /// message.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, int wParam, int lParam);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr SendMessage(HandleRef hWnd, int msg, HandleRef wParam, int lParam);

        /// <summary>
        /// The remove argument decides whether the message is taken off the queue or only looked
        /// at.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PeekMessage(ref MSG msg, HandleRef hwnd, int msgMin, int msgMax, int remove);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool PeekMessage(ref MSG msg, HandleRef hwnd, int msgMin, int msgMax, PeekMessageFlags remove);

        /// <summary>
        /// Makes character messages from key messages, so it runs before DispatchMessage.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool TranslateMessage(ref MSG msg);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern IntPtr DispatchMessage(ref MSG msg);

        /// <summary>
        /// The explicit A and W forms let a message go out in the character set of the target
        /// window, which IsWindowUnicode reports.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Ansi)]
        public static extern IntPtr DispatchMessageA(ref MSG msg);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr DispatchMessageW(ref MSG msg);

        /// <summary>
        /// Blocks until a new message arrives in the thread's queue.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool WaitMessage();

        [DllImport("user32.dll")]
        public static extern int GetMessageTime();

        /// <summary>
        /// The screen position is packed as x in the low word and y in the high word, each a signed
        /// 16-bit value: 0x00C80064 gives x 100 and y 200.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "GetMessagePos")]
        public static extern int IntGetMessagePos();
        #endregion

        #region user32: layered windows and system parameters
        /// <summary>
        /// crKey is a COLORREF; dwFlags chooses whether the color key, the alpha or both apply.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetLayeredWindowAttributes(HandleRef hwnd, int crKey, byte bAlpha, int dwFlags);

        /// <summary>
        /// With per-pixel alpha the source bitmap must be 32-bit with premultiplied colors.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, POINT pptDst, SIZE psize, IntPtr hdcSrc, POINT pptSrc, uint crKey, [In] ref BLENDFUNCTION pblend, uint dwFlags);

        /// <summary>
        /// The IntPtr form lets zero be passed for a position or size that stays as it is.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, IntPtr pptDst, IntPtr psize, IntPtr hdcSrc, IntPtr pptSrc, uint crKey, [In] ref BLENDFUNCTION pblend, uint dwFlags);

        [DllImport("user32.dll")]
        public static extern bool UpdateLayeredWindowIndirect(IntPtr hwnd, [In] ref UPDATELAYEREDWINDOWINFO pULWInfo);

        /// <summary>
        /// The ANIMATIONINFO's size field must be set before the call.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SystemParametersInfo(int nAction, int nParam, ref ANIMATIONINFO value, int ignore);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SystemParametersInfo(int nAction, int nParam, ref int value, int ignore);

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        public static extern bool SystemParametersInfo(int nAction, int nParam, ref bool value, int ignore);
        #endregion

        #region gdi32
        /// <summary>
        /// The destination region must already exist; the result is the kind of region produced,
        /// with 0 meaning an error.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int CombineRgn(IntPtr hRgn, IntPtr hRgn1, IntPtr hRgn2, int nCombineMode);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateEllipticRgn(int x1, int y1, int x2, int y2);

        /// <summary>
        /// The right and bottom edges are excluded. The caller owns the region and frees it with
        /// DeleteObject, unless SetWindowRgn has taken it.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRectRgn(int x1, int y1, int x2, int y2);

        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateRoundRectRgn(int x1, int y1, int x2, int y2, int cx, int cy);

        [DllImport("gdi32.dll")]
        public static extern int OffsetRgn(HandleRef hRgn, int nXOffset, int nYOffset);

        [DllImport("gdi32.dll")]
        public static extern IntPtr ExtCreateRegion(IntPtr lpXform, int nCount, IntPtr lpRgnData);

        /// <summary>
        /// Calling with size 0 and no buffer returns the byte count needed for a second call.
        /// </summary>
        [DllImport("gdi32.dll", EntryPoint = "GetRegionData")]
        public static extern int IntGetRegionData(HandleRef hRgn, int size, [Out] RGNDATA lpRgnData);

        [DllImport("gdi32.dll", EntryPoint = "GetRegionData")]
        public static extern int IntGetRegionData(HandleRef hRgn, int size, IntPtr lpRgnData);

        [DllImport("gdi32.dll")]
        public static extern int GetRegionData(HandleRef hRgn, int size, IntPtr lpRgnData);

        /// <summary>
        /// Pass the screen or window DC rather than a fresh memory DC, whose default bitmap is
        /// monochrome and would give a monochrome result.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleBitmap(HandleRef hDC, int width, int height);

        /// <summary>
        /// A DC made here is freed with DeleteDC, not ReleaseDC.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateCompatibleDC(HandleRef hDC);

        /// <summary>
        /// ppvBits points at the pixels, which stay valid until the bitmap is deleted; a negative
        /// height in bmi gives rows top-down.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr CreateDIBSection(HandleRef hdc, ref BITMAPINFO_FLAT bmi, int iUsage, out IntPtr ppvBits, IntPtr hSection, int dwOffset);

        [DllImport("gdi32.dll")]
        public static extern bool DeleteDC(HandleRef hDC);

        /// <summary>
        /// An object still selected into a DC must be selected out before it is deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(HandleRef hObject);

        [DllImport("gdi32.dll")]
        public static extern int GetDeviceCaps(HandleRef hDC, int nIndex);

        [DllImport("gdi32.dll", CharSet = CharSet.Auto)]
        public static extern int GetObject(HandleRef hObject, int nSize, [In, Out] BITMAP bm);

        /// <summary>
        /// Stock objects belong to the system and are never deleted.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr GetStockObject(int nIndex);

        /// <summary>
        /// SaveDC returns a level for RestoreDC; -1 restores the most recent save.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int SaveDC(HandleRef hDC);

        [DllImport("gdi32.dll")]
        public static extern bool RestoreDC(HandleRef hDC, int nSavedDC);

        /// <summary>
        /// Returns the object selected before, which must go back in before the DC is freed.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern IntPtr SelectObject(HandleRef hDC, HandleRef hObject);

        /// <summary>
        /// The color applies only while the stock DC_BRUSH is selected.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int SetDCBrushColor(HandleRef hDC, int crColor);

        [DllImport("gdi32.dll")]
        public static extern int SetBkColor(HandleRef hDC, int crColor);

        [DllImport("gdi32.dll")]
        public static extern int SetTextColor(HandleRef hDC, int crColor);

        [DllImport("gdi32.dll")]
        public static extern int SetStretchBltMode(IntPtr hDC, int nStretchMode);

        /// <summary>
        /// Coordinates are logical, in the DC's current mapping.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern int ExcludeClipRect(HandleRef hDC, int left, int top, int right, int bottom);

        [DllImport("gdi32.dll")]
        public static extern int GetClipBox(HandleRef hDC, ref RECT rect);

        /// <summary>
        /// lpPoint may be zero when the previous origin is not needed.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool OffsetWindowOrgEx(HandleRef hDC, int nXOffset, int nYOffset, IntPtr lpPoint);

        [DllImport("gdi32.dll")]
        public static extern bool PatBlt(HandleRef hDC, int x, int y, int width, int height, int rop);

        [DllImport("gdi32.dll")]
        public static extern bool RectVisible(HandleRef hDC, ref RECT rect);

        [DllImport("gdi32.dll")]
        public static extern bool StretchBlt(IntPtr hdcDest, int xDest, int yDest, int wDest, int hDest, IntPtr hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, int rop);
        #endregion

        #region msimg32
        /// <summary>
        /// With AC_SRC_ALPHA the source colors must be premultiplied by their alpha.
        /// </summary>
        [DllImport("msimg32.dll")]
        public static extern bool AlphaBlend(HandleRef hdcDest, int xDest, int yDest, int wDest, int hDest, HandleRef hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, BLENDFUNCTION blendFunction);

        /// <summary>
        /// Pixels of the COLORREF crTransparent in the source are skipped.
        /// </summary>
        [DllImport("msimg32.dll")]
        public static extern bool TransparentBlt(HandleRef hdcDest, int xDest, int yDest, int wDest, int hDest, HandleRef hdcSrc, int xSrc, int ySrc, int wSrc, int hSrc, int crTransparent);
        #endregion

        #region dwmapi
        /// <summary>
        /// Returns an HRESULT, 0 on success; a system without dwmapi.dll throws
        /// DllNotFoundException at the first call.
        /// </summary>
        [DllImport("dwmapi.dll")]
        public static extern int DwmIsCompositionEnabled(out bool enabled);
        #endregion

        #region imm32
        /// <summary>
        /// A context made here is freed with ImmDestroyContext, while one from ImmGetContext goes
        /// back through ImmReleaseContext.
        /// </summary>
        [DllImport("imm32.dll")]
        public static extern IntPtr ImmCreateContext();

        [DllImport("imm32.dll")]
        public static extern bool ImmDestroyContext(HandleRef hIMC);

        [DllImport("imm32.dll")]
        public static extern IntPtr ImmGetContext(HandleRef hWnd);

        [DllImport("imm32.dll")]
        public static extern bool ImmReleaseContext(HandleRef hWnd, HandleRef hIMC);

        /// <summary>
        /// Returns the context associated before; associating zero turns the input method off for
        /// the window.
        /// </summary>
        [DllImport("imm32.dll")]
        public static extern IntPtr ImmAssociateContext(HandleRef hWnd, HandleRef hIMC);

        [DllImport("imm32.dll")]
        public static extern bool ImmGetOpenStatus(HandleRef hIMC);

        [DllImport("imm32.dll")]
        public static extern bool ImmSetOpenStatus(HandleRef hIMC, bool open);

        [DllImport("imm32.dll")]
        public static extern bool ImmGetConversionStatus(HandleRef hIMC, ref int conversion, ref int sentence);

        [DllImport("imm32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImmSetCompositionFont(HandleRef hIMC, LOGFONT lf);

        [DllImport("imm32.dll")]
        public static extern bool ImmSetCompositionWindow(HandleRef hIMC, ref CompositionForm compForm);
        #endregion

        #region ole32
        [DllImport("ole32.dll")]
        public static extern int OleDraw([MarshalAs(UnmanagedType.IUnknown)] object pUnk, int dwAspect, IntPtr hdcDraw, [In] ref RECT lprcBounds);
        #endregion

        #region kernel32
        /// <summary>
        /// RtlMoveMemory handles overlapping source and destination.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(HandleRef destData, HandleRef srcData, int size);

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr destData, IntPtr srcData, int size);

        /// <summary>
        /// SetLastError keeps the error code for Marshal.GetLastWin32Error when the handle comes
        /// back invalid.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern SafeFileHandle CreateFile(string lpFileName, int dwDesiredAccess, FileShare dwShareMode, IntPtr lpSecurityAttributes, FileMode dwCreationDisposition, int dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, uint dwFlags);

        /// <summary>
        /// The low byte holds the major version and the next byte the minor one, so 6.1 shows as
        /// low word 0x0106.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern uint GetVersion();

        /// <summary>
        /// With cchWideChar 0 it returns only the number of characters needed.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int MultiByteToWideChar(int codePage, int dwFlags, byte[] lpMultiByteStr, int cchMultiByte, char[] lpWideCharStr, int cchWideChar);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern int WideCharToMultiByte(int codePage, int flags, string wideStr, int chars, byte[] pOutBytes, int bufferBytes, IntPtr defaultChar, IntPtr pDefaultUsed);
        #endregion
    }
}
