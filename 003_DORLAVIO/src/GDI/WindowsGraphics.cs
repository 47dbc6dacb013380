using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Space GDI text keeps beside the glyphs: a sixth of the font height (glyph overhang), twice
	/// that on both sides, or none.
	/// </summary>
	public enum TextPaddingOptions {
		GlyphOverhangPadding,
		LeftAndRightPadding,
		NoPadding
	}

	/// <summary>
	/// Draws with GDI on a DeviceContext: shapes with WindowsPen and WindowsBrush, text with
	/// WindowsFont, images and icons. Where GDI gives no device contexts it draws with the DC's
	/// GDI+ Graphics instead (in the pen's and brush's colour, the pen's width), and measures text
	/// with GDI+. A graphics made by FromHwnd gives its window DC back on Dispose; one made by
	/// CreateMeasurementWindowsGraphics deletes its memory DC.
	/// </summary>
	public sealed class WindowsGraphics : MarshalByRefObject, IDeviceContext {
		private DeviceContext	dc;
		private IntPtr			hwnd;
		private bool			releaseDC;
		private bool			disposeDC;
		private TextPaddingOptions textPadding;

		private WindowsGraphics(DeviceContext dc) {
			this.dc = dc;
		}

		public static WindowsGraphics FromHdc(IntPtr hdc) {
			return new WindowsGraphics(DeviceContext.FromHdc(hdc));
		}

		/// <summary>
		/// A graphics on the DC itself, which stays its owner's (for a DC that draws through its own
		/// GDI+ Graphics, which a DC made again from its handle would not know).
		/// </summary>
		public static WindowsGraphics FromDeviceContext(DeviceContext dc) {
			return new WindowsGraphics(dc);
		}

		public static WindowsGraphics FromHwnd(IntPtr hwnd) {
			WindowsGraphics wg = FromHdc(IntSafeNativeMethods.GetDC(new HandleRef(null, hwnd)));
			wg.hwnd = hwnd;
			wg.releaseDC = true;
			return wg;
		}

		/// <summary>
		/// A graphics on a memory DC compatible with the screen, for measuring.
		/// </summary>
		public static WindowsGraphics CreateMeasurementWindowsGraphics() {
			WindowsGraphics wg = new WindowsGraphics(DeviceContext.FromCompatibleDC(IntPtr.Zero));
			wg.disposeDC = true;
			return wg;
		}

		public void Dispose() {
			if (dc == null)
				return;
			if (releaseDC)
				IntSafeNativeMethods.ReleaseDC(new HandleRef(null, hwnd), new HandleRef(dc, dc.Hdc));
			else if (disposeDC)
				dc.Dispose();
			dc = null;
		}

		public DeviceContext DeviceContext {
			get { return dc; }
		}

		public IntPtr GetHdc() {
			return dc.Hdc;
		}

		public void ReleaseHdc() {
		}

		public TextPaddingOptions TextPadding {
			get { return textPadding; }
			set { textPadding = value; }
		}

		private HandleRef Hdc {
			get { return new HandleRef(dc, dc.Hdc); }
		}

		public void IntersectClip(Rectangle rect) {
			dc.IntersectClip(rect);
		}

		/// <summary>
		/// The colour the device shows for color; the alpha is dropped.
		/// </summary>
		public Color GetNearestColor(Color color) {
			return ColorTranslator.FromWin32(IntSafeNativeMethods.GetNearestColor(Hdc, ColorTranslator.ToWin32(color)));
		}

		public void FillRectangle(WindowsBrush brush, Rectangle rect) {
			if (dc.Graphics != null) {
				using (Brush b = new SolidBrush(brush.Color))
					dc.Graphics.FillRectangle(b, rect);
				return;
			}
			IntNativeMethods.RECT rc = new IntNativeMethods.RECT(rect);
			IntSafeNativeMethods.FillRect(Hdc, ref rc, new HandleRef(brush, brush.Handle));
		}

		/// <summary>
		/// Outlines rect with the pen. GDI stops short of the right and bottom edges, so the outline
		/// covers exactly rect (a GDI+ outline of the same rect is one pixel wider and taller).
		/// </summary>
		public void DrawRectangle(WindowsPen pen, Rectangle rect) {
			DrawShape(pen, null, () => IntSafeNativeMethods.Rectangle(Hdc, rect.Left, rect.Top, rect.Right, rect.Bottom),
				path => path.AddRectangle(new Rectangle(rect.X, rect.Y, rect.Width - 1, rect.Height - 1)));
		}

		public void FillRoundRectangle(WindowsBrush brush, Rectangle rect, int width, int height) {
			DrawShape(null, brush, () => IntSafeNativeMethods.RoundRect(Hdc, rect.Left, rect.Top, rect.Right, rect.Bottom, width, height),
				path => AddRoundRectangle(path, rect, width, height));
		}

		public void DrawRoundRectangle(WindowsPen pen, Rectangle rect, int width, int height) {
			DrawShape(pen, null, () => IntSafeNativeMethods.RoundRect(Hdc, rect.Left, rect.Top, rect.Right, rect.Bottom, width, height),
				path => AddRoundRectangle(path, rect, width, height));
		}

		public void DrawAndFillEllipse(WindowsPen pen, WindowsBrush brush, Rectangle rect) {
			DrawShape(pen, brush, () => IntSafeNativeMethods.Ellipse(Hdc, rect.Left, rect.Top, rect.Right, rect.Bottom),
				path => path.AddEllipse(rect.X, rect.Y, rect.Width - 1, rect.Height - 1));
		}

		public void DrawAndFillPolygon(WindowsPen pen, WindowsBrush brush, Point[] points) {
			IntNativeMethods._POINT[] pts = new IntNativeMethods._POINT[points.Length];
			for (int i = 0; i < points.Length; i++) {
				pts[i].x = points[i].X;
				pts[i].y = points[i].Y;
			}
			DrawShape(pen, brush, () => IntSafeNativeMethods.Polygon(Hdc, pts, pts.Length), path => path.AddPolygon(points));
		}

		public void DrawPolyline(WindowsPen pen, IntNativeMethods._POINT[] points) {
			DrawShape(pen, null, () => IntSafeNativeMethods.Polyline(Hdc, points, points.Length),
				path => path.AddLines(Array.ConvertAll(points, p => new Point(p.x, p.y))));
		}

		public void DrawLine(WindowsPen pen, Point p1, Point p2) {
			DrawLine(pen, p1.X, p1.Y, p2.X, p2.Y);
		}

		public void DrawLine(WindowsPen pen, int x1, int y1, int x2, int y2) {
			DrawShape(pen, null, () => {
				IntSafeNativeMethods.MoveToEx(Hdc, x1, y1, IntPtr.Zero);
				IntSafeNativeMethods.LineTo(Hdc, x2, y2);
			}, path => path.AddLine(x1, y1, x2, y2));
		}

		/// <summary>
		/// Selects the pen and the brush (or the stock null pen or brush for a missing one), draws,
		/// and selects the previous ones back. Where the DC has a Graphics, the shape that addShape
		/// makes is filled and outlined with it instead.
		/// </summary>
		private void DrawShape(WindowsPen pen, WindowsBrush brush, Action draw, Action<GraphicsPath> addShape) {
			if (dc.Graphics != null) {
				using (GraphicsPath path = new GraphicsPath()) {
					addShape(path);
					if (brush != null) {
						using (Brush b = new SolidBrush(brush.Color))
							dc.Graphics.FillPath(b, path);
					}
					if (pen != null) {
						using (Pen p = new Pen(pen.Color, Math.Max(1, pen.Width)))
							dc.Graphics.DrawPath(p, path);
					}
				}
				return;
			}
			IntPtr hPen = pen != null ? pen.HPen : IntSafeNativeMethods.GetStockObject(IntNativeMethods.NULL_PEN);
			IntPtr hBrush = brush != null ? brush.Handle : IntSafeNativeMethods.GetStockObject(IntNativeMethods.NULL_BRUSH);
			IntPtr oldPen = dc.SelectObject(hPen, GdiObjectType.Pen);
			IntPtr oldBrush = dc.SelectObject(hBrush, GdiObjectType.Brush);
			try {
				draw();
			} finally {
				dc.SelectObject(oldBrush, GdiObjectType.Brush);
				dc.SelectObject(oldPen, GdiObjectType.Pen);
			}
		}

		/// <summary>
		/// The rounded rectangle RoundRect draws: rect less its right and bottom edges, with corner
		/// ellipses width by height.
		/// </summary>
		private static void AddRoundRectangle(GraphicsPath path, Rectangle rect, int width, int height) {
			int w = Math.Max(1, Math.Min(width, rect.Width - 1));
			int h = Math.Max(1, Math.Min(height, rect.Height - 1));
			path.AddArc(rect.Left, rect.Top, w, h, 180, 90);
			path.AddArc(rect.Right - 1 - w, rect.Top, w, h, 270, 90);
			path.AddArc(rect.Right - 1 - w, rect.Bottom - 1 - h, w, h, 0, 90);
			path.AddArc(rect.Left, rect.Bottom - 1 - h, w, h, 90, 90);
			path.CloseFigure();
		}

		public void DrawFocusRectangle(Rectangle rect) {
			if (dc.Graphics != null) {
				ControlPaint.DrawFocusRectangle(dc.Graphics, rect);
				return;
			}
			IntNativeMethods.RECT rc = new IntNativeMethods.RECT(rect);
			IntSafeNativeMethods.DrawFocusRect(Hdc, ref rc);
		}

		public void DrawIcon(Icon icon, Rectangle rect) {
			if (dc.Graphics != null) {
				dc.Graphics.DrawIcon(icon, rect);
				return;
			}
			IntSafeNativeMethods.DrawIconEx(Hdc, rect.X, rect.Y, new HandleRef(icon, icon.Handle), rect.Width, rect.Height,
				0, new HandleRef(null, IntPtr.Zero), IntNativeMethods.DI_NORMAL);
		}

		/// <summary>
		/// Draws an image through GDI+ on this DC (with the DC's own Graphics where it has one).
		/// </summary>
		public void DrawImage(Image image, RectangleF rect) {
			if (dc.Graphics != null) {
				dc.Graphics.DrawImage(image, rect);
				return;
			}
			using (Graphics g = Graphics.FromHdcInternal(dc.Hdc)) {
				g.DrawImage(image, rect);
			}
		}

		public void DrawImageList(ImageList imageList, Rectangle rect, int index) {
			DrawImageList(imageList, rect.X, rect.Y, rect.Width, rect.Height, index);
		}

		/// <summary>
		/// Draws image index of the list at (x, y); a width or height of 0 takes the list's size.
		/// </summary>
		public void DrawImageList(ImageList imageList, int x, int y, int width, int height, int index) {
			DrawImageList(imageList, new Rectangle(x, y, width, height), index, IntNativeMethods.CLR_NONE, IntNativeMethods.CLR_DEFAULT, 0);
		}

		/// <summary>
		/// ImageList_DrawEx: backColor and foreColor are COLORREFs or CLR_* values, style the ILD_*
		/// flags (ILD_BLEND25 2, ILD_BLEND50 4 blend the image with foreColor). Where the DC has a
		/// Graphics, the list's image is drawn with it as it is.
		/// </summary>
		public void DrawImageList(ImageList imageList, Rectangle rect, int index, int backColor, int foreColor, int style) {
			if (dc.Graphics != null) {
				imageList.Draw(dc.Graphics, rect.X, rect.Y, rect.Width != 0 ? rect.Width : imageList.ImageSize.Width,
					rect.Height != 0 ? rect.Height : imageList.ImageSize.Height, index);
				return;
			}
			IntSafeNativeMethods.ImageList_DrawEx(new HandleRef(imageList, imageList.Handle), index, Hdc,
				rect.X, rect.Y, rect.Width, rect.Height, backColor, foreColor, style);
		}

		/// <summary>
		/// The left and right margins DrawText keeps for the font under TextPadding.
		/// </summary>
		public IntNativeMethods.DRAWTEXTPARAMS GetTextMargins(WindowsFont font) {
			IntNativeMethods.DRAWTEXTPARAMS dtp = new IntNativeMethods.DRAWTEXTPARAMS();
			int overhang = (int)Math.Ceiling(font.Height / 6f);
			switch (textPadding) {
				case TextPaddingOptions.GlyphOverhangPadding:
					dtp.iLeftMargin = overhang;
					dtp.iRightMargin = overhang;
					break;
				case TextPaddingOptions.LeftAndRightPadding:
					dtp.iLeftMargin = overhang * 2;
					dtp.iRightMargin = overhang * 2;
					break;
			}
			return dtp;
		}

		/// <summary>
		/// The width and height of one line of text in the font, without margins.
		/// </summary>
		public Size GetTextExtent(string text, WindowsFont font) {
			IntNativeMethods.SIZE size = new IntNativeMethods.SIZE();
			if (string.IsNullOrEmpty(text))
				return Size.Empty;
			if (DeviceContext.GdiGivesNoDC)
				return MeasureString(text, font, new Size(int.MaxValue, int.MaxValue), IntTextFormatFlags.SingleLine);
			IntPtr oldFont = dc.SelectObject(font.Hfont, GdiObjectType.Font);
			try {
				IntSafeNativeMethods.GetTextExtentPoint32(Hdc, text, text.Length, ref size);
			} finally {
				dc.SelectObject(oldFont, GdiObjectType.Font);
			}
			return new Size(size.cx, size.cy);
		}

		/// <summary>
		/// The size DrawText would take for the text within proposedSize, margins included.
		/// </summary>
		public Size MeasureText(string text, WindowsFont font, Size proposedSize, IntTextFormatFlags flags) {
			if (string.IsNullOrEmpty(text))
				return Size.Empty;
			IntNativeMethods.DRAWTEXTPARAMS dtp = GetTextMargins(font);
			if (DeviceContext.GdiGivesNoDC) {
				Size size = MeasureString(text, font, new Size(Math.Max(0, proposedSize.Width - dtp.iLeftMargin - dtp.iRightMargin), proposedSize.Height), flags);
				return new Size(size.Width + dtp.iLeftMargin + dtp.iRightMargin, size.Height);
			}
			IntNativeMethods.RECT rc = new IntNativeMethods.RECT(new Rectangle(Point.Empty, proposedSize));
			IntPtr oldFont = dc.SelectObject(font.Hfont, GdiObjectType.Font);
			try {
				IntSafeNativeMethods.DrawTextEx(Hdc, text, text.Length, ref rc, (int)(flags | IntTextFormatFlags.CalculateRectangle), dtp);
			} finally {
				dc.SelectObject(oldFont, GdiObjectType.Font);
			}
			return new Size(rc.right - rc.left + dtp.iLeftMargin + dtp.iRightMargin, rc.bottom - rc.top);
		}

		/// <summary>
		/// Where GDI gives no device contexts: the size of the text laid out by GDI+ as DrawText
		/// draws it there, without margins, on the DC's Graphics or else on a measurement Graphics.
		/// </summary>
		private Size MeasureString(string text, WindowsFont font, Size proposedSize, IntTextFormatFlags flags) {
			Graphics g = dc.Graphics ?? GPTextRenderer.CreateMeasurementGraphics();
			try {
				using (StringFormat format = GPTextRenderer.TextFormatToStringFormat((TextFormatFlags)flags))
					return Size.Ceiling(g.MeasureString(SingleLineText(text, flags), font.Font, proposedSize, format));
			} finally {
				if (g != dc.Graphics)
					g.Dispose();
			}
		}

		/// <summary>
		/// DrawText keeps single-line text on one line: its line breaks break nothing.
		/// </summary>
		private static string SingleLineText(string text, IntTextFormatFlags flags) {
			if ((flags & IntTextFormatFlags.SingleLine) == 0)
				return text;
			return text.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
		}

		/// <summary>
		/// Draws text in bounds with a transparent background. DrawText centres or bottom-aligns
		/// only single-line text, so other text is moved down by measuring it first. Where the DC
		/// has a Graphics, the text is drawn with it inside the margins, laid out as the flags say.
		/// </summary>
		public void DrawText(string text, WindowsFont font, Rectangle bounds, Color foreColor, IntTextFormatFlags flags) {
			if (string.IsNullOrEmpty(text))
				return;
			IntNativeMethods.DRAWTEXTPARAMS dtp = GetTextMargins(font);
			if (dc.Graphics != null) {
				RectangleF layout = new RectangleF(bounds.X + dtp.iLeftMargin, bounds.Y, bounds.Width - dtp.iLeftMargin - dtp.iRightMargin, bounds.Height);
				using (StringFormat format = GPTextRenderer.TextFormatToStringFormat((TextFormatFlags)flags))
				using (Brush brush = new SolidBrush(foreColor))
					dc.Graphics.DrawString(SingleLineText(text, flags), font.Font, brush, layout, format);
				return;
			}
			if ((flags & IntTextFormatFlags.SingleLine) == 0 &&
				(flags & (IntTextFormatFlags.VerticalCenter | IntTextFormatFlags.Bottom)) != 0) {
				int textHeight = MeasureText(text, font, new Size(bounds.Width, int.MaxValue), flags).Height;
				int space = bounds.Height - textHeight;
				if (space > 0) {
					int dy = (flags & IntTextFormatFlags.Bottom) != 0 ? space : space / 2;
					bounds.Y += dy;
					bounds.Height -= dy;
				}
			}
			IntNativeMethods.RECT rc = new IntNativeMethods.RECT(bounds);
			IntPtr oldFont = dc.SelectObject(font.Hfont, GdiObjectType.Font);
			try {
				IntSafeNativeMethods.SetTextColor(Hdc, ColorTranslator.ToWin32(foreColor));
				IntSafeNativeMethods.SetBkMode(Hdc, IntNativeMethods.TRANSPARENT);
				IntSafeNativeMethods.DrawTextEx(Hdc, text, text.Length, ref rc, (int)flags, dtp);
			} finally {
				dc.SelectObject(oldFont, GdiObjectType.Font);
			}
		}
	}
}
