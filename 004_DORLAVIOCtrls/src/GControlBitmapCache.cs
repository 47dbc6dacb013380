/*
 * Holds a control's picture as a WindowsBitmap so it can be redrawn later with an opacity and an
 * optional transform, without painting the control again. The bitmap comes either from painting
 * the control into an offscreen 32-bit premultiplied-alpha buffer or from the caller, and Dispose
 * frees it in both cases. The DeviceContext overloads select the bitmap into a temporary
 * compatible memory DC and blend it onto the target. The Graphics overload goes through GDI+
 * instead. Every Render call needs the bitmap still alive, so none may follow Dispose.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	public class GControlBitmapCache : IDisposable
	{
		private WindowsBitmap memBitmap;
		private Color fillColor;

		public GControlBitmapCache(GControl control)
		{
			Rectangle targetRect = new Rectangle(Point.Empty, control.Size);
			
			using (BufferedDeviceContext bufferDC = new BufferedDeviceContext(IntPtr.Zero, new Rectangle(Point.Empty, control.Size), GDIPixelFormat.Format32bppPARGB, true))
			{
				// The buffer takes the control's effective text hint, so text painted into the
				// cache uses the same rendering as the control.
				bufferDC.DC.TextRenderingHint = control.ActualTextRenderingHint;

				using (SkinPaintEventArgs e = new SkinPaintEventArgs(bufferDC.DC, targetRect))
				{
					control.PaintWithEffect(e);
				}

				// The bitmap taken from the buffer outlives the buffer DC and belongs to this
				// cache until Dispose.
				memBitmap = bufferDC.ReleaseBitmap();
			}
		}

		public GControlBitmapCache(GControl control, WindowsBitmap bitmap)
			: this(control, bitmap, Color.Empty)
		{
		}

		/// <summary>
		/// The given bitmap becomes the cache's own: Dispose disposes it, so the caller must not
		/// dispose it as well.
		/// </summary>
		public GControlBitmapCache(GControl control, WindowsBitmap bitmap, Color fillColor)
		{
			this.memBitmap = bitmap;
			this.fillColor = fillColor;
		}

		public void Dispose()
		{
			if (memBitmap != null)
			{
				memBitmap.Dispose();
				memBitmap = null;
			}
		}

		public void Render(SkinPaintEventArgs args, Rectangle targetRect, double opacity, Matrix matrix)
		{
			// A null matrix uses the plain DC blend, while any matrix goes through the Graphics
			// overload.
			if (matrix == null)
			{
				Render(args.DC, targetRect, opacity);
			}
			else
			{
				Render(args.Graphics, targetRect, opacity, matrix);
			}
		}

		public void Render(DeviceContext targetDC, Rectangle targetRect, int alpha)
		{
			// Maps a 0–255 alpha to opacity; for example 255 gives 1.0, which the overload below
			// turns back into byte 255.
			Render(targetDC, targetRect, alpha / 255.0);
		}

		public void RenderCopy(DeviceContext targetDC, Rectangle targetRect, double opacity)
		{
			using (DeviceContext memDC = DeviceContext.FromCompatibleDC(IntPtr.Zero))
			{
				IntPtr old = memDC.SelectObject(memBitmap);
				Win32NativeMethods.BLENDFUNCTION blend = Win32NativeMethods.BLENDFUNCTION.GetBlend((byte)(opacity * 255));
				// With AlphaFormat cleared, AlphaBlend ignores the bitmap's per-pixel alpha and
				// applies only the constant opacity.
				blend.AlphaFormat = 0;

				targetDC.AlphaBlend(targetRect, new HandleRef(memDC, memDC.Hdc), new Rectangle(0, 0, memBitmap.Width, memBitmap.Height), blend);

				memDC.SelectObject(old, GdiObjectType.Bitmap);
			}
		}

		public void Render(DeviceContext targetDC, Rectangle targetRect, double opacity)
		{
			using (DeviceContext memDC = DeviceContext.FromCompatibleDC(IntPtr.Zero))
			{
				IntPtr old = memDC.SelectObject(memBitmap);
				// Opacity is scaled to a byte by truncation, so 0.5 gives 127.5 and then 127.
				Win32NativeMethods.BLENDFUNCTION blend = Win32NativeMethods.BLENDFUNCTION.GetBlend((byte)(opacity * 255));

				targetDC.AlphaBlend(targetRect, new HandleRef(memDC, memDC.Hdc), new Rectangle(0, 0, memBitmap.Width, memBitmap.Height), blend);

				// Selecting the previous object back frees the cache bitmap from the memory DC
				// before that DC is disposed.
				memDC.SelectObject(old, GdiObjectType.Bitmap);
			}
		}

		public void Render(DeviceContext targetDC, Rectangle targetRect, double opacity, Matrix matrix)
		{
			using (DeviceContext memDC = DeviceContext.FromCompatibleDC(IntPtr.Zero))
			{
				IntPtr old = memDC.SelectObject(memBitmap);
				// Saving the DC state lets the finally block undo the stretch mode, graphics mode
				// and world transform set below.
				targetDC.SaveHdc();
				try
				{
					targetDC.StretchBltMode = DeviceContextStretchBltMode.HalfTone;
					// GDI needs advanced graphics mode before SetWorldTransform takes effect.
					targetDC.GraphicsMode = DeviceContextGraphicsMode.Advanced;
					targetDC.SetWorldTransform(matrix);

					Rectangle imageBounds = new Rectangle(0, 0, memBitmap.Width, memBitmap.Height);
					memDC.AlphaBlendTo(new HandleRef(targetDC, targetDC.Hdc), targetRect, imageBounds, 0, (byte)(255 * opacity), 1);

				}
				finally
				{
					targetDC.RestoreHdc();
				}

				memDC.SelectObject(old, GdiObjectType.Bitmap);
			}
		}

		public void Render(Graphics targetGraphics, Rectangle targetRect, double opacity, Matrix matrix)
		{
			SkinControlPaint.DrawWindowsBitmap(targetGraphics, memBitmap, targetRect, opacity, matrix);
		}

		public WindowsBitmap Bitmap
		{
			get { return memBitmap; }
		}

		public bool NeedUseGDIPlusRender
		{
			// Only the RGB bits count, so Color.Empty and opaque black both give false and white
			// gives true.
			get { return ((fillColor.ToArgb() & 0x00FFFFFF) != 0); }
		}

		public Color FillColor
		{
			get { return fillColor; }
		}
	}
}
