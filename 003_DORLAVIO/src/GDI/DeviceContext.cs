using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI {
	/// <summary>
	/// A GDI device context (HDC). One made by FromCompatibleDC is a memory DC owned here and
	/// deleted on Dispose; one made by FromHdc only wraps a DC that its owner releases. Where GDI
	/// gives no device contexts, a DC draws through a GDI+ Graphics instead (DeviceContext.Graphics.cs).
	/// </summary>
	public sealed partial class DeviceContext : MarshalByRefObject, IDeviceContext2 {
		private IntPtr			hdc;
		private bool			ownedDC;
		private bool			renderTransparency;
		private TextRenderingHint	textRenderingHint;

		private DeviceContext(IntPtr hdc, bool ownedDC) {
			this.hdc = hdc;
			this.ownedDC = ownedDC;
		}

		public static DeviceContext FromHdc(IntPtr hdc) {
			return new DeviceContext(hdc, false);
		}

		/// <summary>
		/// A DC over the HDC of a GDI+ Graphics, which its owner gives back with ReleaseHdc. Where
		/// GDI gives no device contexts the DC keeps the Graphics instead, and the Graphics stays
		/// usable (nothing to give back).
		/// </summary>
		public static DeviceContext FromGraphics(Graphics g) {
			if (!GdiGivesNoDC)
				return FromHdc(g.GetHdc());
			// A Graphics whose HDC is out can't be drawn on or clipped, so the handle, which only
			// names the Graphics here, is given back at once.
			IntPtr hdc = g.GetHdc();
			g.ReleaseHdc(hdc);
			DeviceContext dc = new DeviceContext(hdc, false);
			dc.UseGraphics(g);
			return dc;
		}

		/// <summary>
		/// A new memory DC compatible with hdc; IntPtr.Zero means compatible with the screen.
		/// </summary>
		public static DeviceContext FromCompatibleDC(IntPtr hdc) {
			IntPtr compatibleDC = IntSafeNativeMethods.CreateCompatibleDC(new HandleRef(null, hdc));
			return new DeviceContext(compatibleDC, true);
		}

		public void Dispose() {
			DropGraphics();
			if (ownedDC && hdc != IntPtr.Zero)
				IntSafeNativeMethods.DeleteDC(new HandleRef(this, hdc));
			hdc = IntPtr.Zero;
		}

		public IntPtr Hdc {
			get { return hdc; }
		}

		public IntPtr GetHdc() {
			return hdc;
		}

		public void ReleaseHdc() {
		}

		/// <summary>
		/// Set when what is drawn on this DC must keep its alpha channel (a 32-bit ARGB target).
		/// </summary>
		public bool RenderTransparency {
			get { return renderTransparency; }
			set { renderTransparency = value; }
		}

		/// <summary>
		/// The text quality that text drawn on this DC asks for.
		/// </summary>
		public TextRenderingHint TextRenderingHint {
			get { return textRenderingHint; }
			set { textRenderingHint = value; }
		}

		public DeviceContextGraphicsMode GraphicsMode {
			get { return (DeviceContextGraphicsMode)IntSafeNativeMethods.GetGraphicsMode(new HandleRef(this, hdc)); }
			set { IntSafeNativeMethods.SetGraphicsMode(new HandleRef(this, hdc), (int)value); }
		}

		public DeviceContextStretchBltMode StretchBltMode {
			get { return (DeviceContextStretchBltMode)IntSafeNativeMethods.GetStretchBltMode(new HandleRef(this, hdc)); }
			set { IntSafeNativeMethods.SetStretchBltMode(new HandleRef(this, hdc), (int)value); }
		}

		/// <summary>
		/// Logical pixels per inch, horizontally and vertically.
		/// </summary>
		public Size Dpi {
			get {
				HandleRef dc = new HandleRef(this, hdc);
				return new Size(IntSafeNativeMethods.GetDeviceCaps(dc, IntNativeMethods.LOGPIXELSX),
					IntSafeNativeMethods.GetDeviceCaps(dc, IntNativeMethods.LOGPIXELSY));
			}
		}

		/// <summary>
		/// Selects the object into this DC and returns the object it replaces.
		/// </summary>
		public IntPtr SelectObject(IGDIObject obj) {
			return SelectObject(obj.Handle, obj.ObjectType);
		}

		public IntPtr SelectObject(IntPtr hObj, GdiObjectType type) {
			if (GdiGivesNoDC && ownedDC && type == GdiObjectType.Bitmap)
				return SelectDib(hObj);
			return IntSafeNativeMethods.SelectObject(new HandleRef(this, hdc), new HandleRef(null, hObj));
		}

		public int SaveHdc() {
			if (graphics != null)
				return SaveGraphics();
			return IntSafeNativeMethods.SaveDC(new HandleRef(this, hdc));
		}

		/// <summary>
		/// Restores the state the last SaveHdc saved.
		/// </summary>
		public void RestoreHdc() {
			if (graphics != null)
				RestoreGraphics();
			else
				IntSafeNativeMethods.RestoreDC(new HandleRef(this, hdc), -1);
		}

		/// <summary>
		/// Moves what is drawn afterwards by (x, y): logical (0,0) lands on device (x, y), so the
		/// window origin moves by (-x, -y).
		/// </summary>
		public void OffsetWindowOrg(int x, int y) {
			if (graphics != null)
				graphics.TranslateTransform(x, y);
			else
				IntSafeNativeMethods.OffsetWindowOrgEx(new HandleRef(this, hdc), -x, -y, IntPtr.Zero);
		}

		/// <summary>
		/// The same move as OffsetWindowOrg, under the name the graphic-object agent uses.
		/// </summary>
		public void TranslateTransform(int dx, int dy) {
			OffsetWindowOrg(dx, dy);
		}

		public void IntersectClip(Rectangle rect) {
			if (graphics != null)
				graphics.IntersectClip(rect);
			else
				IntSafeNativeMethods.IntersectClipRect(new HandleRef(this, hdc), rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		/// <summary>
		/// Narrows the clip to a GDI+ region, taken in this DC's logical coordinates.
		/// </summary>
		public void IntersectClip(Region region) {
			if (graphics != null) {
				graphics.IntersectClip(region);
				return;
			}
			using (Bitmap bitmap = new Bitmap(1, 1))
			using (Graphics g = Graphics.FromImage(bitmap)) {
				if (region.IsInfinite(g))
					return;
				IntPtr hrgn = region.GetHrgn(g);
				try {
					IntSafeNativeMethods.ExtSelectClipRgn(new HandleRef(this, hdc), new HandleRef(region, hrgn), IntNativeMethods.RGN_AND);
				} finally {
					region.ReleaseHrgn(hrgn);
				}
			}
		}

		public void ExcludeClip(Rectangle rect) {
			if (graphics != null)
				graphics.ExcludeClip(rect);
			else
				IntSafeNativeMethods.ExcludeClipRect(new HandleRef(this, hdc), rect.Left, rect.Top, rect.Right, rect.Bottom);
		}

		/// <summary>
		/// Removes the clip region.
		/// </summary>
		public void ResetClip() {
			if (graphics != null)
				graphics.ResetClip();
			else
				IntSafeNativeMethods.SelectClipRgn(new HandleRef(this, hdc), new HandleRef(null, IntPtr.Zero));
		}

		/// <summary>
		/// Sets the world transform from a GDI+ matrix; it acts only in the Advanced graphics mode.
		/// </summary>
		public void SetWorldTransform(Matrix matrix) {
			float[] m = matrix.Elements;
			IntNativeMethods.XFORM xform = new IntNativeMethods.XFORM();
			xform.eM11 = m[0];
			xform.eM12 = m[1];
			xform.eM21 = m[2];
			xform.eM22 = m[3];
			xform.eDx = m[4];
			xform.eDy = m[5];
			IntSafeNativeMethods.SetWorldTransform(new HandleRef(this, hdc), ref xform);
		}

		/// <summary>
		/// Copies from srcDC at srcLocation into destRect of this DC.
		/// </summary>
		public bool Blt(Rectangle destRect, HandleRef srcDC, Point srcLocation, int rop) {
			return IntSafeNativeMethods.BitBlt(new HandleRef(this, hdc), destRect.X, destRect.Y, destRect.Width, destRect.Height,
				srcDC, srcLocation.X, srcLocation.Y, rop) ||
				rop == TernaryRasterOperations.SRCCOPY && DrawDib(graphics, srcDC.Wrapper as DeviceContext, destRect, new Rectangle(srcLocation, destRect.Size), 255, false);
		}

		/// <summary>
		/// Copies from this DC at srcLocation into destRect of destDC.
		/// </summary>
		public bool BltTo(HandleRef destDC, Rectangle destRect, Point srcLocation, int rop) {
			return IntSafeNativeMethods.BitBlt(destDC, destRect.X, destRect.Y, destRect.Width, destRect.Height,
				new HandleRef(this, hdc), srcLocation.X, srcLocation.Y, rop) ||
				rop == TernaryRasterOperations.SRCCOPY && DrawDib(GraphicsOf(destDC), this, destRect, new Rectangle(srcLocation, destRect.Size), 255, false);
		}

		public bool StretchBltTo(HandleRef destDC, Rectangle destRect, Rectangle srcRect, int rop) {
			return IntSafeNativeMethods.StretchBlt(destDC, destRect.X, destRect.Y, destRect.Width, destRect.Height,
				new HandleRef(this, hdc), srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, rop) ||
				rop == TernaryRasterOperations.SRCCOPY && DrawDib(GraphicsOf(destDC), this, destRect, srcRect, 255, false);
		}

		public bool PatBlt(int x, int y, int width, int height, int rop) {
			return IntSafeNativeMethods.PatBlt(new HandleRef(this, hdc), x, y, width, height, rop);
		}

		/// <summary>
		/// Blends srcRect of srcDC into destRect of this DC. alphaFormat 1 (AC_SRC_ALPHA) uses the
		/// source's per-pixel alpha, 0 only the constant alpha.
		/// </summary>
		public bool AlphaBlend(Rectangle destRect, HandleRef srcDC, Rectangle srcRect, byte blendOp, byte sourceConstantAlpha, byte alphaFormat) {
			return IntSafeNativeMethods.AlphaBlend(new HandleRef(this, hdc), destRect.X, destRect.Y, destRect.Width, destRect.Height,
				srcDC, srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, Blend(blendOp, sourceConstantAlpha, alphaFormat)) ||
				DrawDib(graphics, srcDC.Wrapper as DeviceContext, destRect, srcRect, sourceConstantAlpha, alphaFormat != 0);
		}

		public bool AlphaBlend(Rectangle destRect, HandleRef srcDC, Rectangle srcRect, DORLAVIO.Forms.Win32NativeMethods.BLENDFUNCTION blend) {
			return AlphaBlend(destRect, srcDC, srcRect, blend.BlendOp, blend.SourceConstantAlpha, blend.AlphaFormat);
		}

		/// <summary>
		/// Blends srcRect of this DC into destRect of destDC.
		/// </summary>
		public bool AlphaBlendTo(HandleRef destDC, Rectangle destRect, Rectangle srcRect, byte blendOp, byte sourceConstantAlpha, byte alphaFormat) {
			return IntSafeNativeMethods.AlphaBlend(destDC, destRect.X, destRect.Y, destRect.Width, destRect.Height,
				new HandleRef(this, hdc), srcRect.X, srcRect.Y, srcRect.Width, srcRect.Height, Blend(blendOp, sourceConstantAlpha, alphaFormat)) ||
				DrawDib(GraphicsOf(destDC), this, destRect, srcRect, sourceConstantAlpha, alphaFormat != 0);
		}

		private static IntNativeMethods.BLENDFUNCTION Blend(byte blendOp, byte sourceConstantAlpha, byte alphaFormat) {
			IntNativeMethods.BLENDFUNCTION blend = new IntNativeMethods.BLENDFUNCTION();
			blend.BlendOp = blendOp;
			blend.SourceConstantAlpha = sourceConstantAlpha;
			blend.AlphaFormat = alphaFormat;
			return blend;
		}
	}
}
