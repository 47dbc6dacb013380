using System;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// A GDI font (HFONT) made from a face name, a size in points and a style; deleted on Dispose.
	/// </summary>
	public sealed class WindowsFont : MarshalByRefObject, IDisposable {
		private IntPtr	hFont;
		private int		height;
		private Font	font;

		public WindowsFont(string faceName, float size, FontStyle style) {
			using (Font font = new Font(faceName, size, style, GraphicsUnit.Point)) {
				Create(faceName, size, style, 1 /* DEFAULT_CHARSET */, IntNativeMethods.DEFAULT_QUALITY, font.Height);
			}
		}

		private WindowsFont() {
		}

		private void Create(string faceName, float size, FontStyle style, byte charSet, int quality, int height) {
			this.height = height;
			if (DeviceContext.GdiGivesNoDC)
				font = new Font(faceName, size, style, GraphicsUnit.Point, charSet);
			// The cell height in pixels is given negative, so GDI matches the character height.
			IntNativeMethods.LOGFONT lf = new IntNativeMethods.LOGFONT();
			lf.lfHeight = -(int)Math.Round(size * WindowsGraphicsCacheManager.MeasurementGraphics.DeviceContext.Dpi.Height / 72f);
			lf.lfWeight = (style & FontStyle.Bold) != 0 ? IntNativeMethods.FW_BOLD : IntNativeMethods.FW_NORMAL;
			lf.lfItalic = (byte)((style & FontStyle.Italic) != 0 ? 1 : 0);
			lf.lfUnderline = (byte)((style & FontStyle.Underline) != 0 ? 1 : 0);
			lf.lfStrikeOut = (byte)((style & FontStyle.Strikeout) != 0 ? 1 : 0);
			lf.lfCharSet = charSet;
			lf.lfQuality = (byte)quality;
			lf.lfFaceName = faceName;
			hFont = IntSafeNativeMethods.CreateFontIndirect(lf);
		}

		public static WindowsFont FromFont(Font font) {
			return FromFont(font, TextRenderingHint.SystemDefault);
		}

		/// <summary>
		/// The GDI font for a GDI+ font, with the GDI text quality closest to the hint.
		/// </summary>
		public static WindowsFont FromFont(Font font, TextRenderingHint hint) {
			int quality;
			switch (hint) {
				case TextRenderingHint.SingleBitPerPixel:
				case TextRenderingHint.SingleBitPerPixelGridFit:
					quality = IntNativeMethods.NONANTIALIASED_QUALITY;
					break;
				case TextRenderingHint.AntiAlias:
				case TextRenderingHint.AntiAliasGridFit:
					quality = IntNativeMethods.ANTIALIASED_QUALITY;
					break;
				case TextRenderingHint.ClearTypeGridFit:
					quality = IntNativeMethods.CLEARTYPE_QUALITY;
					break;
				default:
					quality = IntNativeMethods.DEFAULT_QUALITY;
					break;
			}
			WindowsFont result = new WindowsFont();
			result.Create(font.Name, font.SizeInPoints, font.Style, font.GdiCharSet, quality, font.Height);
			return result;
		}

		public void Dispose() {
			if (hFont != IntPtr.Zero) {
				IntSafeNativeMethods.DeleteObject(new HandleRef(this, hFont));
				hFont = IntPtr.Zero;
			}
			if (font != null) {
				font.Dispose();
				font = null;
			}
		}

		public IntPtr Hfont {
			get { return hFont; }
		}

		/// <summary>
		/// The GDI+ font of the same face, size and style, which WindowsGraphics draws and measures
		/// text with where GDI gives no device contexts; null where GDI works.
		/// </summary>
		public Font Font {
			get { return font; }
		}

		/// <summary>
		/// The line spacing in pixels.
		/// </summary>
		public int Height {
			get { return height; }
		}
	}
}
