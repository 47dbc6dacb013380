/*
 * Declares the Windows API entry points (gdi32, user32, msimg32, comctl32) that WindowsGraphics,
 * WindowsBrush and WindowsFont call, with IntNativeMethods supplying their structures and
 * constants. Handles go in as HandleRef, so the managed owner stays reachable until the native
 * call returns. No import sets SetLastError, so Marshal.GetLastWin32Error tells nothing after
 * these calls.
 */
using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// The Windows API calls of the GDI layer (gdi32, user32, msimg32, comctl32).
	/// </summary>
	public static class IntSafeNativeMethods {
		// Device contexts.
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(HandleRef hdc);
		/// <summary>
		/// Only for DCs from CreateCompatibleDC; a DC from GetDC goes back through ReleaseDC, as
		/// WindowsGraphics.Dispose chooses.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(HandleRef hdc);
		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(HandleRef hWnd);
		/// <summary>
		/// Needs the same window handle that GetDC took, which is why FromHwnd keeps hwnd.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int ReleaseDC(HandleRef hWnd, HandleRef hdc);
		[DllImport("gdi32.dll")]
		public static extern int SaveDC(HandleRef hdc);
		[DllImport("gdi32.dll")]
		public static extern bool RestoreDC(HandleRef hdc, int nSavedDC);
		/// <summary>
		/// Returns the object of that kind that was selected before; DrawShape and the text methods
		/// select it back in a finally block.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(HandleRef hdc, HandleRef hObject);
		/// <summary>
		/// WindowsBrush and WindowsFont zero their handle after this, so a second Dispose deletes
		/// nothing.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(HandleRef hObject);
		/// <summary>
		/// Stock objects are never deleted; DrawShape uses NULL_PEN or NULL_BRUSH when it is given
		/// no pen or brush.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr GetStockObject(int fnObject);
		[DllImport("gdi32.dll")]
		public static extern int GetDeviceCaps(HandleRef hdc, int nIndex);
		/// <summary>
		/// Takes and returns a COLORREF (0x00BBGGRR), which ColorTranslator.ToWin32 and FromWin32
		/// convert.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int GetNearestColor(HandleRef hdc, int crColor);

		// Coordinates, modes and clipping.
		[DllImport("gdi32.dll")]
		public static extern bool OffsetWindowOrgEx(HandleRef hdc, int nXOffset, int nYOffset, IntPtr lpPoint);
		/// <summary>
		/// Returns the previous mode; SetWorldTransform only works under Advanced.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int SetGraphicsMode(HandleRef hdc, int iMode);
		[DllImport("gdi32.dll")]
		public static extern int GetGraphicsMode(HandleRef hdc);
		[DllImport("gdi32.dll")]
		public static extern int SetStretchBltMode(HandleRef hdc, int iStretchMode);
		[DllImport("gdi32.dll")]
		public static extern int GetStretchBltMode(HandleRef hdc);
		/// <summary>
		/// Maps x' = x*eM11 + y*eM21 + eDx and y' = x*eM12 + y*eM22 + eDy; with eM11 = eM22 = 2 and
		/// eDx = 10, the point (3, 4) goes to (16, 8).
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool SetWorldTransform(HandleRef hdc, ref IntNativeMethods.XFORM lpXform);
		/// <summary>
		/// The right and bottom edges lie outside the clip.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int IntersectClipRect(HandleRef hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
		[DllImport("gdi32.dll")]
		public static extern int ExcludeClipRect(HandleRef hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
		[DllImport("gdi32.dll")]
		public static extern int SelectClipRgn(HandleRef hdc, HandleRef hrgn);
		/// <summary>
		/// With RGN_AND the new clip is the old one intersected with hrgn.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern int ExtSelectClipRgn(HandleRef hdc, HandleRef hrgn, int fnMode);

		// Bit block transfers.
		[DllImport("gdi32.dll")]
		public static extern bool BitBlt(HandleRef hdcDest, int nXDest, int nYDest, int nWidth, int nHeight,
			HandleRef hdcSrc, int nXSrc, int nYSrc, int dwRop);
		/// <summary>
		/// Scales by the mode SetStretchBltMode last set on hdcDest.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool StretchBlt(HandleRef hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest,
			HandleRef hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, int dwRop);
		[DllImport("gdi32.dll")]
		public static extern bool PatBlt(HandleRef hdc, int nXLeft, int nYLeft, int nWidth, int nHeight, int dwRop);
		[DllImport("msimg32.dll")]
		public static extern bool AlphaBlend(HandleRef hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest,
			HandleRef hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, IntNativeMethods.BLENDFUNCTION blendFunction);

		// Brushes, pens, fonts, bitmaps and regions.
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateSolidBrush(int crColor);
		/// <summary>
		/// LOGBRUSH is a class, so it is passed as a pointer to its fields.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateBrushIndirect(IntNativeMethods.LOGBRUSH lb);
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateHatchBrush(WindowsHatchBrushStyle fnStyle, int clrref);
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreatePatternBrush(IntPtr hbmp);
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreatePen(int fnPenStyle, int nWidth, int crColor);
		[DllImport("gdi32.dll", EntryPoint = "CreateFontIndirectW", CharSet = CharSet.Unicode)]
		public static extern IntPtr CreateFontIndirect(IntNativeMethods.LOGFONT lf);
		/// <summary>
		/// Both overloads call CreateBitmap; each scan line in lpvBits is padded to a multiple of
		/// 16 bits, so an 8-pixel monochrome bitmap takes one short per row.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "CreateBitmap")]
		public static extern IntPtr IntCreateBitmapShort(int nWidth, int nHeight, int nPlanes, int nBitsPerPixel, short[] lpvBits);
		[DllImport("gdi32.dll", EntryPoint = "CreateBitmap")]
		public static extern IntPtr IntCreateBitmapShort(int nWidth, int nHeight, int nPlanes, int nBitsPerPixel, int[] lpvBits);
		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateEllipticRgn(int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);

		// Drawing.
		[DllImport("gdi32.dll")]
		public static extern bool MoveToEx(HandleRef hdc, int x, int y, IntPtr lpPoint);
		/// <summary>
		/// IntPtr.Zero skips returning the old position.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool LineTo(HandleRef hdc, int x, int y);
		[DllImport("gdi32.dll")]
		public static extern bool Rectangle(HandleRef hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
		[DllImport("gdi32.dll")]
		public static extern bool RoundRect(HandleRef hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect, int nWidth, int nHeight);
		[DllImport("gdi32.dll")]
		public static extern bool Ellipse(HandleRef hdc, int nLeftRect, int nTopRect, int nRightRect, int nBottomRect);
		/// <summary>
		/// Polygon closes the figure and fills it with the brush; Polyline only strokes.
		/// </summary>
		[DllImport("gdi32.dll")]
		public static extern bool Polygon(HandleRef hdc, IntNativeMethods._POINT[] lpPoints, int nCount);
		[DllImport("gdi32.dll")]
		public static extern bool Polyline(HandleRef hdc, IntNativeMethods._POINT[] lppt, int cPoints);
		/// <summary>
		/// Covers left and top but not right and bottom.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern int FillRect(HandleRef hdc, ref IntNativeMethods.RECT rect, HandleRef hbr);
		/// <summary>
		/// Draws by XOR, so a second call on the same rect erases the first.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool DrawFocusRect(HandleRef hdc, ref IntNativeMethods.RECT rect);
		[DllImport("user32.dll")]
		public static extern bool DrawIconEx(HandleRef hdc, int xLeft, int yTop, HandleRef hIcon, int cxWidth, int cyWidth,
			int istepIfAniCur, HandleRef hbrFlickerFreeDraw, int diFlags);
		[DllImport("comctl32.dll")]
		public static extern bool ImageList_DrawEx(HandleRef himl, int i, HandleRef hdcDst, int x, int y, int dx, int dy,
			int rgbBk, int rgbFg, int fStyle);

		// Text.
		[DllImport("gdi32.dll")]
		public static extern int SetTextColor(HandleRef hdc, int crColor);
		[DllImport("gdi32.dll")]
		public static extern int SetBkMode(HandleRef hdc, int iBkMode);
		[DllImport("gdi32.dll", EntryPoint = "GetTextExtentPoint32W", CharSet = CharSet.Unicode)]
		public static extern bool GetTextExtentPoint32(HandleRef hdc, string lpString, int c, ref IntNativeMethods.SIZE lpSize);
		/// <summary>
		/// With DT_CALCRECT it only sets lprc to the text's size and draws nothing; DRAWTEXTPARAMS
		/// is [In, Out], so uiLengthDrawn comes back filled in.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "DrawTextExW", CharSet = CharSet.Unicode)]
		public static extern int DrawTextEx(HandleRef hdc, string lpchText, int cchText, ref IntNativeMethods.RECT lprc, int format,
			[In, Out] IntNativeMethods.DRAWTEXTPARAMS lpDTParams);
	}
}
