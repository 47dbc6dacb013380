using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// The GDI+ side of a device context, for where GDI gives no device contexts (under Mono the
	/// Windows API stand-in makes no DC and draws nothing). There a DC over a GDI+ Graphics keeps
	/// that Graphics and makes its window origin, clip and saved states on it, so that what is
	/// drawn with the Graphics lands where GDI would have drawn; a memory DC draws on the pixels of
	/// the 32-bit DIB selected into it through a Graphics of its own; and a blit from such a memory
	/// DC is drawn with GDI+. A DC with a Graphics is known by the handle GDI+ gives for that
	/// Graphics, so that a blit to that handle (BufferedDeviceContext.Render) finds the Graphics.
	/// Where GDI works (Windows) none of this is used.
	/// </summary>
	public sealed partial class DeviceContext {
		/// <summary>
		/// True where GDI gives no device contexts: it makes no memory DC compatible with the screen.
		/// </summary>
		public static readonly bool GdiGivesNoDC = MakesNoDC();

		private static readonly Dictionary<IntPtr, KeyValuePair<Graphics, int>> graphicsByHdc = new Dictionary<IntPtr, KeyValuePair<Graphics, int>>();

		private Graphics				graphics;
		private bool					registered;
		private Bitmap					dib;
		private IntPtr					selectedBitmap;
		private Stack<GraphicsState>	savedStates;

		private static bool MakesNoDC() {
			IntPtr dc = IntSafeNativeMethods.CreateCompatibleDC(new HandleRef(null, IntPtr.Zero));
			if (dc == IntPtr.Zero)
				return true;
			IntSafeNativeMethods.DeleteDC(new HandleRef(null, dc));
			return false;
		}

		/// <summary>
		/// The GDI+ Graphics this DC draws through where GDI gives no device contexts; null where it
		/// draws with GDI.
		/// </summary>
		public Graphics Graphics {
			get { return graphics; }
		}

		/// <summary>
		/// The Graphics of the DC given by handle (its wrapper, or a DC with a Graphics known by that
		/// handle), or null.
		/// </summary>
		internal static Graphics GraphicsOf(HandleRef dc) {
			DeviceContext wrapper = dc.Wrapper as DeviceContext;
			if (wrapper != null && wrapper.graphics != null)
				return wrapper.graphics;
			KeyValuePair<Graphics, int> entry;
			lock (graphicsByHdc) {
				return dc.Handle != IntPtr.Zero && graphicsByHdc.TryGetValue(dc.Handle, out entry) ? entry.Key : null;
			}
		}

		private void UseGraphics(Graphics g) {
			graphics = g;
			registered = true;
			lock (graphicsByHdc) {
				KeyValuePair<Graphics, int> entry;
				int count = graphicsByHdc.TryGetValue(hdc, out entry) && entry.Key == g ? entry.Value : 0;
				graphicsByHdc[hdc] = new KeyValuePair<Graphics, int>(g, count + 1);
			}
		}

		private void DropGraphics() {
			if (registered) {
				lock (graphicsByHdc) {
					KeyValuePair<Graphics, int> entry;
					if (graphicsByHdc.TryGetValue(hdc, out entry) && entry.Key == graphics) {
						if (entry.Value > 1)
							graphicsByHdc[hdc] = new KeyValuePair<Graphics, int>(graphics, entry.Value - 1);
						else
							graphicsByHdc.Remove(hdc);
					}
				}
				registered = false;
			}
			if (dib != null) {
				// A memory DC's own handle is NULL here; the one it had named its Graphics.
				graphics.Dispose();
				dib.Dispose();
				dib = null;
				hdc = IntPtr.Zero;
			}
			graphics = null;
			savedStates = null;
		}

		/// <summary>
		/// Selects a bitmap into a memory DC and returns the one selected before. A 32-bit DIB is
		/// drawn on through a Graphics over its pixels (premultiplied, as GDI keeps them).
		/// </summary>
		private IntPtr SelectDib(IntPtr hBitmap) {
			IntPtr old = selectedBitmap;
			DropGraphics();
			selectedBitmap = hBitmap;
			WindowsBitmap bitmap = new WindowsBitmap(hBitmap, false);
			if (bitmap.BitmapType == GDIBitmapType.DIB && bitmap.PixelFormat == GDIPixelFormat.Format32bppArgb) {
				BitmapData bits = bitmap.LockBits();
				dib = new Bitmap(bits.Width, bits.Height, bits.Stride, PixelFormat.Format32bppPArgb, bits.Scan0);
				Graphics g = Graphics.FromImage(dib);
				hdc = g.GetHdc();
				g.ReleaseHdc(hdc);
				UseGraphics(g);
			}
			return old;
		}

		private int SaveGraphics() {
			if (savedStates == null)
				savedStates = new Stack<GraphicsState>();
			savedStates.Push(graphics.Save());
			return savedStates.Count;
		}

		private void RestoreGraphics() {
			if (savedStates != null && savedStates.Count > 0)
				graphics.Restore(savedStates.Pop());
		}

		/// <summary>
		/// Draws srcRect of the DIB selected in src (in src's logical coordinates) into destRect of
		/// dest with GDI+, for a blit that GDI did not do. alpha is the constant alpha; without
		/// perPixelAlpha the source counts as opaque, and at alpha 255 its pixels are copied as they
		/// are (SRCCOPY). False when there is nothing to draw with.
		/// </summary>
		private static bool DrawDib(Graphics dest, DeviceContext src, Rectangle destRect, Rectangle srcRect, int alpha, bool perPixelAlpha) {
			if (dest == null || src == null || src.dib == null)
				return false;
			src.graphics.Flush();
			using (Matrix m = src.graphics.Transform)
				srcRect.Offset((int)m.OffsetX, (int)m.OffsetY);
			GraphicsState state = dest.Save();
			try {
				dest.PixelOffsetMode = PixelOffsetMode.Half;
				dest.InterpolationMode = destRect.Size == srcRect.Size ? InterpolationMode.NearestNeighbor : InterpolationMode.Default;
				if (!perPixelAlpha && alpha == 255) {
					dest.CompositingMode = CompositingMode.SourceCopy;
					dest.DrawImage(src.dib, destRect, srcRect, GraphicsUnit.Pixel);
					return true;
				}
				// Blended as SkinControlPaint.DrawWindowsBitmap does: the pixels read as straight ARGB,
				// so that the transparent ones (alpha 0, any colour) stay transparent.
				BitmapData bits = new WindowsBitmap(src.selectedBitmap, false).LockBits();
				using (Bitmap image = new Bitmap(bits.Width, bits.Height, bits.Stride, PixelFormat.Format32bppArgb, bits.Scan0))
				using (ImageAttributes attributes = new ImageAttributes()) {
					ColorMatrix matrix = new ColorMatrix();
					if (perPixelAlpha) {
						matrix.Matrix33 = alpha / 255f;
					} else {
						matrix.Matrix33 = 0;
						matrix.Matrix43 = alpha / 255f;
					}
					attributes.SetColorMatrix(matrix);
					dest.DrawImage(image, destRect, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, GraphicsUnit.Pixel, attributes);
				}
				return true;
			} finally {
				dest.Restore(state);
			}
		}
	}
}
