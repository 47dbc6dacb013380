using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Drawing2D;
using DORLAVIO.Forms;

namespace DORLAVIO.GDI {
	/// <summary>
	/// Off-screen GDI buffer sized to targetRect: drawing goes into memDC and is copied to targetDC
	/// by Render. While fixAlphaChannel is set, the bitmap holds a fill colour that
	/// RestoreAlphaChannel turns back into alpha before any blend.
	/// </summary>
	public class BufferedDeviceContext : IDisposable, ICloneable {
		private IntPtr			targetDC;
		private Rectangle		targetRect;
		private WindowsBitmap	memBitmap;
		private DeviceContext	memDC;
		private IntPtr			oldBitmap;
		private	bool			fixAlphaChannel;
		private Color			fillColor;

		public static BufferedDeviceContext Allocate(IntPtr targetDC, Rectangle targetRect) {
			return new BufferedDeviceContext(targetDC, targetRect);
		}

		public static BufferedDeviceContext Allocate(IntPtr targetDC, Rectangle targetRect, GDIPixelFormat pixelFormat, bool fixAlphaChannel) {
			return new BufferedDeviceContext(targetDC, targetRect, pixelFormat, fixAlphaChannel);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		public BufferedDeviceContext(IntPtr targetDC, Rectangle targetRect) {
			this.targetDC = targetDC;
			this.targetRect = targetRect;

			memDC = DeviceContext.FromCompatibleDC(IntPtr.Zero);
			memBitmap = new WindowsBitmap(targetRect.Width, targetRect.Height);
			oldBitmap = memDC.SelectObject(memBitmap);
			// Shifts the origin so callers draw in target coordinates; a point at
			// targetRect.Location lands on bitmap pixel (0,0).
			memDC.OffsetWindowOrg(-targetRect.Left, -targetRect.Top);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="format"></param>
		/// <param name="fixAlphaChannel"></param>
		/// <param name="fillColor"></param>
		public BufferedDeviceContext(IntPtr targetDC, Rectangle targetRect, GDIPixelFormat format, bool fixAlphaChannel, Color fillColor) {
			this.targetDC = targetDC;
			this.targetRect = targetRect;

			memDC = DeviceContext.FromCompatibleDC(IntPtr.Zero);
			if (format == GDIPixelFormat.Format32bppArgb)
				memDC.RenderTransparency = true;
			memDC.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
			memBitmap = new WindowsBitmap(targetRect.Width, targetRect.Height, format);
			oldBitmap = memDC.SelectObject(memBitmap);
			memDC.OffsetWindowOrg(-targetRect.Left, -targetRect.Top);
		    this.fixAlphaChannel = fixAlphaChannel;
			// The fill colour always gets alpha 1, so fill pixels can later be told apart from
			// drawn pixels. For example, red becomes ARGB (1,255,0,0).
			this.fillColor = Color.FromArgb(1, fillColor);
			if (fixAlphaChannel)
				memBitmap.FillColor(this.fillColor);
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="format"></param>
		/// <param name="fixAlphaChannel"></param>
		public BufferedDeviceContext(IntPtr targetDC, Rectangle targetRect, GDIPixelFormat format, bool fixAlphaChannel) : this(targetDC, targetRect, format, fixAlphaChannel, Color.Black) {
		}

		/// <summary>
		/// Constructor DeviceContext object.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="format"></param>
		/// <param name="fixAlphaChannel"></param>
		/// <param name="fillColor"></param>
		public BufferedDeviceContext(DeviceContext targetDC, Rectangle targetRect, GDIPixelFormat format, bool fixAlphaChannel, Color fillColor) : this(targetDC != null ? targetDC.Hdc : IntPtr.Zero, targetRect, format, fixAlphaChannel, fillColor) {
			// Runs after the chained constructor, so it overrides the SystemDefault hint set
			// there.
			if (targetDC != null)
				memDC.TextRenderingHint = targetDC.TextRenderingHint;
		}

		/// <summary>
		/// DeviceContext constructor.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="format"></param>
		/// <param name="fixAlphaChannel"></param>
		public BufferedDeviceContext(DeviceContext targetDC, Rectangle targetRect, GDIPixelFormat format, bool fixAlphaChannel) : this(targetDC, targetRect, format, fixAlphaChannel, Color.Black) {
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="format"></param>
		public BufferedDeviceContext(IntPtr targetDC, Rectangle targetRect, GDIPixelFormat format) : this(targetDC, targetRect, format, false, Color.Black) {
		}

		/// <summary>
		/// Constructor DeviceContext version.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="format"></param>
		public BufferedDeviceContext(DeviceContext targetDC, Rectangle targetRect, GDIPixelFormat format) : this(targetDC, targetRect, format, false, Color.Black) {
		}

		/// <summary>
		/// Clone.
		/// </summary>
		/// <returns></returns>
		public object Clone() {
			// The copy is built without the fill, then gets the source's flag and colour, so it
			// restores the same way the source does.
			BufferedDeviceContext bufferedDC = new BufferedDeviceContext(targetDC, targetRect, Bitmap.PixelFormat, false);
			bufferedDC.fixAlphaChannel = fixAlphaChannel;
			bufferedDC.fillColor = fillColor;
			// Blends this buffer onto the copy, both in target coordinates, with constant alpha
			// 255.
			bufferedDC.memDC.AlphaBlend(targetRect, new HandleRef(memDC, memDC.Hdc), targetRect, 0, 255, 0);
			return bufferedDC;
		}

		/// <summary>
		/// Clone bitmap.
		/// </summary>
		/// <returns></returns>
		public object CloneBitmap() {
			// Restores the alpha first so the copy carries real transparency, not the fill colour.
			RestoreAlphaChannel();

			GDIPixelFormat format = Bitmap.PixelFormat;
			WindowsBitmap windowsBitmap = new WindowsBitmap(Width, Height, Bitmap.PixelFormat);
			using (DeviceContext dc = DeviceContext.FromCompatibleDC(IntPtr.Zero)) {
				IntPtr oldBitmap = dc.SelectObject(windowsBitmap);
				Rectangle rect = new Rectangle(0, 0, Width, Height);
				// ARGB bitmaps are blended so per-pixel alpha carries over; other formats are
				// copied with SRCCOPY.
				if (format == GDIPixelFormat.Format32bppArgb) {
					dc.AlphaBlend(rect, new HandleRef(DC, DC.Hdc), targetRect, 0, 255, 0);
				} else {
					dc.Blt(rect, new HandleRef(DC, DC.Hdc), targetRect.Location, TernaryRasterOperations.SRCCOPY);
				}
				// The original bitmap is selected back before the DC is disposed, so windowsBitmap
				// stays valid for the caller.
				dc.SelectObject(oldBitmap, GdiObjectType.Bitmap);
			}

			return windowsBitmap;
		}

		/// <summary>
		/// Dispose.
		/// </summary>
		public void Dispose() {
			// Safe to call more than once, since both fields are nulled after they are disposed.
			if (memDC != null) {
				memDC.Dispose();
				memDC = null;
			}
			if (memBitmap != null) {
				memBitmap.Dispose();
				memBitmap = null;
			}
		}

		/// <summary>
		/// Render.
		/// </summary>
		public void Render() {
			Render(targetDC);
		}

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="targetDC"></param>
		public void Render(IntPtr targetDC) {
			if (memDC != null)
				memDC.BltTo(new HandleRef(null, targetDC), targetRect, targetRect.Location, TernaryRasterOperations.SRCCOPY);
		}

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		public void Render(IntPtr targetDC, Rectangle targetRect) {
			if (memDC != null) {
				memDC.StretchBltTo(new HandleRef(null, targetDC), targetRect, this.targetRect, TernaryRasterOperations.SRCCOPY);
			}
		}

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="alpha"></param>
		public void Render(int alpha) {
			Render(targetDC, alpha);
		}

		/// <summary>
		/// Render with alpha blending.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="alpha"></param>
		public void Render(IntPtr targetDC, int alpha) {
			Render(targetDC, targetRect, alpha);
		}

		/// <summary>
		/// Copy.
		/// </summary>
		/// <param name="alpha"></param>
		public void RenderCopy(int alpha) {
			RenderCopy(targetDC, alpha);
		}

		/// <summary>
		/// Save current color of alpha channel.
		/// </summary>
		public void ForceSaveAlphaChannel() {
			// Unlike SaveAlphaChannel, this refills even when a fill is already in place.
			if (memBitmap != null) {
				memBitmap.FillColor(fillColor);
				fixAlphaChannel = true;
			}
		}
		
		/// <summary>
		/// Save current color of alpha channel.
		/// </summary>
		public void SaveAlphaChannel() {
			if (!fixAlphaChannel) {
				if (memBitmap != null) {
					memBitmap.FillColor(fillColor);
					fixAlphaChannel = true;
				}
			}
		}

		/// <summary>
		/// Restore alpha channel to current fill color.
		/// </summary>
		public void ForceRestoreAlphaChannel(Color fillColor) {
			if (memBitmap != null) {
				// Uses the given colour as passed, with its own alpha, not the stored fillColor.
				memBitmap.RestoreAlphaChannel(fillColor.ToArgb());
				fixAlphaChannel = false;
			}
		}
		
		/// <summary>
		/// Restore alpha channel to current fill color.
		/// </summary>
		public void RestoreAlphaChannel() {
			if (fixAlphaChannel) {
				if (memBitmap != null) {
					// The stored fill has alpha 1. Passing the same colour with alpha 0 makes fill
					// pixels transparent again.
					memBitmap.RestoreAlphaChannel(System.Drawing.Color.FromArgb(0, fillColor).ToArgb());
					fixAlphaChannel = false;
				}
			}
		}
		
		/// <summary>
		/// Render with alpha blending.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="alpha"></param>
		public void Render(IntPtr targetDC, Rectangle targetRect, int alpha) {
			if (memDC != null) {
				RestoreAlphaChannel();
				// The last argument 1 asks for per-pixel source alpha, while RenderCopy passes 0
				// and uses only the constant alpha.
				memDC.AlphaBlendTo(new HandleRef(null, targetDC), targetRect, this.targetRect, 0, (byte)alpha, 1);
			}
		}

		/// <summary>
		/// Copy.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="alpha"></param>
		public void RenderCopy(IntPtr targetDC, int alpha) {
			if (memDC != null) {
				RestoreAlphaChannel();
				memDC.AlphaBlendTo(new HandleRef(null, targetDC), targetRect, targetRect, 0, (byte)alpha, 0);
			}
		}

		/// <summary>
		/// Copy.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="targetRect"></param>
		/// <param name="alpha"></param>
		public void RenderCopy(IntPtr targetDC, Rectangle targetRect, int alpha) {
			if (memDC != null) {
				RestoreAlphaChannel();
				memDC.AlphaBlendTo(new HandleRef(null, targetDC), targetRect, this.targetRect, 0, (byte)alpha, 0);
			}
		}

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="args"></param>
		/// <param name="opacity"></param>
		/// <param name="matrix"></param>
		public void Render(SkinPaintEventArgs args, double opacity, Matrix matrix) {
			if (matrix == null)
				Render(args.DC.Hdc, (int)(opacity*255));
			else
				Render(args.DC, opacity, matrix);
		}

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="targetDC"></param>
		/// <param name="opacity"></param>
		/// <param name="matrix"></param>
		public void Render(DeviceContext targetDC, double opacity, Matrix matrix) {
			if (memDC != null) {
				RestoreAlphaChannel();
				// Stretch mode, graphics mode and world transform are changed on the caller's DC,
				// so they are saved and restored in finally.
				targetDC.SaveHdc();
				try {
					targetDC.StretchBltMode = DeviceContextStretchBltMode.COLORONCOLOR;
					targetDC.GraphicsMode = DeviceContextGraphicsMode.Advanced;
					targetDC.SetWorldTransform(matrix);
					memDC.AlphaBlendTo(new HandleRef(null, targetDC.Hdc), targetRect, targetRect, 0, (byte) (opacity*255), 1);
				} finally {
					targetDC.RestoreHdc();
				}
			}
		}

		/// <summary>
		/// Render.
		/// </summary>
		/// <param name="targetGraphics"></param>
		/// <param name="opacity"></param>
		/// <param name="matrix"></param>
		public void Render(Graphics targetGraphics, double opacity, Matrix matrix) {
			if (memBitmap != null) {
				RestoreAlphaChannel();
				SkinControlPaint.DrawWindowsBitmap(targetGraphics, memBitmap, targetRect, opacity, matrix);
			}
		}

		/// <summary>
		/// Render layered.
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="windowBounds"></param>
		/// <param name="alpha"></param>
		public void RenderLayeredWindow(IntPtr hwnd, Rectangle windowBounds, int alpha) { 
			RenderLayeredWindow(hwnd, windowBounds, targetRect.Location, alpha);
		}

		/// <summary>
		/// Render layered.
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="windowBounds"></param>
		/// <param name="updateRect"></param>
		/// <param name="alpha"></param>
		public void RenderLayeredWindow(IntPtr hwnd, Rectangle windowBounds, Rectangle updateRect, int alpha) {
			RenderLayeredWindow(hwnd, windowBounds, updateRect, targetRect.Location, alpha);
		}

		/// <summary>
		/// Render layered.
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="windowBounds"></param>
		/// <param name="updateRect"></param>
		/// <param name="srcLoc"></param>
		/// <param name="alpha"></param>
		public void RenderLayeredWindow(IntPtr hwnd, Rectangle windowBounds, Rectangle updateRect, Point srcLoc, int alpha) {
			if (memDC == null)
				return;
			// On Vista and later the indirect call is used so updateRect can limit the update;
			// earlier systems ignore updateRect.
			if (SkinUtils.IsVistaOrUp) {
				RenderLayeredWindowIndirect(hwnd, windowBounds, updateRect, srcLoc, alpha);
			} else {
				RenderLayeredWindow(hwnd, windowBounds, srcLoc, alpha);
			}
		}

		/// <summary>
		/// Render layered.
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="windowBounds"></param>
		/// <param name="updateRect"></param>
		/// <param name="srcLoc"></param>
		/// <param name="alpha"></param>
		private void RenderLayeredWindowIndirect(IntPtr hwnd, Rectangle windowBounds, Rectangle updateRect, Point srcLoc, int alpha) {
			RestoreAlphaChannel();
			Win32NativeMethods.POINTSTRUCT position = new Win32NativeMethods.POINTSTRUCT(windowBounds.X, windowBounds.Y);
			Win32NativeMethods.SIZESTRUCT size = new Win32NativeMethods.SIZESTRUCT(windowBounds.Width, windowBounds.Height);
			Win32NativeMethods.POINTSTRUCT location = new Win32NativeMethods.POINTSTRUCT(srcLoc.X, srcLoc.Y);
			Win32NativeMethods.RECT dirtyRect = new Win32NativeMethods.RECT(updateRect);
			Win32NativeMethods.BLENDFUNCTION opacity = Win32NativeMethods.BLENDFUNCTION.GetBlend((byte)alpha);

			Win32NativeMethods.UPDATELAYEREDWINDOWINFO layeredWindow = new Win32NativeMethods.UPDATELAYEREDWINDOWINFO();
			// Each pointer field gets its own unmanaged block, filled below and freed after the
			// call.
			layeredWindow.cbSize = Marshal.SizeOf(layeredWindow);
			layeredWindow.pptDst = Marshal.AllocCoTaskMem(Marshal.SizeOf(position));
			layeredWindow.psize = Marshal.AllocCoTaskMem(Marshal.SizeOf(size));
			layeredWindow.pptSrc = Marshal.AllocCoTaskMem(Marshal.SizeOf(location));
			layeredWindow.prcDirty = Marshal.AllocCoTaskMem(Marshal.SizeOf(dirtyRect));
			layeredWindow.pblend = Marshal.AllocCoTaskMem(Marshal.SizeOf(opacity));
			layeredWindow.hdcSrc = Handle;
			layeredWindow.dwFlags = (int)Win32NativeMethods.LayeredWindowFlags.ULW_ALPHA;
			Marshal.StructureToPtr(position, layeredWindow.pptDst, false);
			Marshal.StructureToPtr(size, layeredWindow.psize, false);
			Marshal.StructureToPtr(location, layeredWindow.pptSrc, false);
			Marshal.StructureToPtr(opacity, layeredWindow.pblend, false);
			Marshal.StructureToPtr(dirtyRect, layeredWindow.prcDirty, false);

			// If this call throws, the blocks above are not freed.
			Win32NativeMethods.UpdateLayeredWindowIndirect(hwnd, ref layeredWindow);

			Marshal.FreeCoTaskMem(layeredWindow.pptDst);
			Marshal.FreeCoTaskMem(layeredWindow.psize);
			Marshal.FreeCoTaskMem(layeredWindow.pptSrc);
			Marshal.FreeCoTaskMem(layeredWindow.pblend);
			Marshal.FreeCoTaskMem(layeredWindow.prcDirty);
		}

		/// <summary>
		/// Render layered.
		/// </summary>
		/// <param name="hwnd"></param>
		/// <param name="windowBounds"></param>
		/// <param name="srcLoc"></param>
		/// <param name="alpha"></param>
		public void RenderLayeredWindow(IntPtr hwnd, Rectangle windowBounds, Point srcLoc, int alpha) {
			if (memDC == null)
				return;
			// Before ULW_ALPHA reads per-pixel alpha, the fill has to be turned back into
			// transparency.
			RestoreAlphaChannel();

			Win32NativeMethods.POINT position = new Win32NativeMethods.POINT(windowBounds.X, windowBounds.Y);
			Win32NativeMethods.SIZE size = new Win32NativeMethods.SIZE(windowBounds.Width, windowBounds.Height);
			Win32NativeMethods.POINT location = new Win32NativeMethods.POINT(srcLoc.X, srcLoc.Y);

			Win32NativeMethods.BLENDFUNCTION opacity = new Win32NativeMethods.BLENDFUNCTION();
			opacity.BlendOp = Win32NativeMethods.AC_SRC_OVER;
			opacity.BlendFlags = 0;
			opacity.SourceConstantAlpha = (byte)alpha;
			opacity.AlphaFormat = Win32NativeMethods.AC_SRC_ALPHA;

			Win32NativeMethods.UpdateLayeredWindow(hwnd, IntPtr.Zero, position, size,
											Handle, location, 0, ref opacity, (int)Win32NativeMethods.LayeredWindowFlags.ULW_ALPHA);
		}

		/// <summary>
		/// Release bitmap.
		/// </summary>
		/// <returns></returns>
		public WindowsBitmap ReleaseBitmap() {
			// The caller takes ownership of the bitmap. memDC gets its original bitmap back, and
			// later calls that read memBitmap will fail.
			RestoreAlphaChannel();

			if (memDC != null && memBitmap != null)
				memDC.SelectObject(oldBitmap, GdiObjectType.Bitmap);
			WindowsBitmap temp = memBitmap;
			memBitmap = null;
			return temp;
		}

		public IntPtr Handle {
			get { 
				return memDC.Hdc;
			}
		}

		public DeviceContext DC {
			get { 
				return memDC;
			}
		}

		public IntPtr HBitmap {
			get {
				return memBitmap.Handle;
			}
		}

		public WindowsBitmap Bitmap {
			get {
				return memBitmap;
			}
			set {
				// Replacing the bitmap disposes the old one, and the fill state is dropped because
				// the new bitmap holds no fill.
				if (value != memBitmap) {
					if (value != null && memDC != null) {
						memDC.SelectObject(value);
					}
					WindowsBitmap oldImage = memBitmap;
					if (oldImage != null) oldImage.Dispose();
					fixAlphaChannel = false;
					memBitmap = value;
				}
			}
		}

		public int Width {
			get {
				return memBitmap.Width;
			}
		}

		public int Height {
			get {
				return memBitmap.Height;
			}
		}

		public Size Size {
			get {
				return memBitmap.Size;
			}
		}

        public Color FillColor
        {
            get { return fillColor; }
        }
	}
}
