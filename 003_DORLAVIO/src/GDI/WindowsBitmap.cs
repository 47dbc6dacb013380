using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using DORLAVIO.Forms;

namespace DORLAVIO.GDI
{
	/// <summary>
	/// Provide an absraction for a GDI based bitmap
	/// </summary>
	/// <remarks>
	/// This class allows you to manipulate Hardware Based Bitmaps and Device Independent Bitmaps
	/// the same way.
	/// </remarks>
	/// <seealso cref="System.Drawing.Bitmap"/>
	/// <seealso cref="DORLAVIO.GDI.DeviceContext"/>
	public class WindowsBitmap : IDisposable, ICloneable, IGDIObject
	{
		/// <summary>
		///	The bitmap handle
		/// </summary>
		private IntPtr _Handle;
		private bool ownedHandle;

		private GDIPixelFormat pixelFormat;

		/// <summary>
		///	Information about the bitmap
		/// </summary>
		DORLAVIO.Forms.Win32NativeMethods.BITMAP bmpinfo;

		/// <summary>
		/// The constructor
		/// </summary>
		public WindowsBitmap()
		{
			this.bmpinfo = new DORLAVIO.Forms.Win32NativeMethods.BITMAP();
		}
		public WindowsBitmap(IntPtr bitmap, bool ownedHandle)
			: this()
		{
			// Handle is assigned first because its setter forces ownedHandle to true; the caller's
			// flag is applied afterwards so that it wins. If bitmap is IntPtr.Zero the setter does
			// nothing, and bmpinfo stays empty.
			this.Handle = bitmap;
			this.ownedHandle = ownedHandle;
		}
		public WindowsBitmap(Image image)
			: this()
		{
			PixelFormat pixelFormat = System.Drawing.Imaging.PixelFormat.Format32bppArgb;
			Rectangle rect = new Rectangle(0, 0, image.Width, image.Height);
			InitDibBitmap(rect.Width, rect.Height, (GDIPixelFormat)pixelFormat);
			Bitmap bitmap = image as Bitmap;
			// Only a 32bpp ARGB source matches the DIB layout and can be copied row by row. Any
			// other image is drawn through GDI+.
			if ((bitmap != null) && (bitmap.PixelFormat == pixelFormat))
			{
				this.FromBitmap(bitmap);
				return;
			}
			this.FromImage(image);
		}
		public WindowsBitmap(int width, int height)
			: this()
		{
			// The screen DC is borrowed only to match the display format and is released at once.
			// The result is a device-dependent bitmap whose bmBits is zero.
			HandleRef dc = new HandleRef(null, DORLAVIO.Forms.Win32NativeMethods.GetDC(DORLAVIO.Forms.Win32NativeMethods.NullHandleRef));
			IntPtr hBitmap = DORLAVIO.Forms.Win32NativeMethods.CreateCompatibleBitmap(dc, width, height);
			DORLAVIO.Forms.Win32NativeMethods.ReleaseDC(DORLAVIO.Forms.Win32NativeMethods.NullHandleRef, dc);
			this.Handle = hBitmap;
		}
		/// <summary>
		/// Constructor that create a device independent bitmap.
		/// </summary>
		/// We can directly manipulated the pixels of the bitmap using its ScanLine
		public WindowsBitmap(int width, int height, GDIPixelFormat pixelFormat)
			: this()
		{
			InitDibBitmap(width, height, pixelFormat);
		}
		/// <summary>
		/// Returns the number of bits per pixel of the pixel format.
		/// </summary>
		private int InitDibInfo(int width, int height, GDIPixelFormat pixelFormat)
		{
			this.pixelFormat = pixelFormat;
			int BitsPerPixel;
			switch (pixelFormat)
			{
				case GDIPixelFormat.Format16bppRgb555:
				case GDIPixelFormat.Format16bppRgb565: BitsPerPixel = 16; break;
				case GDIPixelFormat.Format24bppRgb: BitsPerPixel = 24; break;
				case GDIPixelFormat.Format32bppPArgb: BitsPerPixel = 32; break;
				case GDIPixelFormat.Format32bppArgb: BitsPerPixel = 32; break;
				case GDIPixelFormat.Format1bppIndexed: BitsPerPixel = 1; break;
				case GDIPixelFormat.Format4bppIndexed: BitsPerPixel = 4; break;
				case GDIPixelFormat.Format8bppIndexed: BitsPerPixel = 8; break;
				default:
					BitsPerPixel = 0;
					break;
			}
			bmpinfo.bmWidth = width;
			bmpinfo.bmHeight = height;
			return BitsPerPixel;
		}
		/// <summary>
		/// Create a device independent bitmap.
		/// </summary>
		/// We can directly manipulated the pixels of the bitmap using its ScanLine
		private void InitDibBitmap(int width, int height, GDIPixelFormat pixelFormat)
		{
			int bits = this.InitDibInfo(width, height, pixelFormat);
			// Formats without a known bit count (0) fall back to a screen-compatible bitmap, which
			// has no directly addressable bits.
			if (bits > 0)
			{
				// Monochorme and indexed images are limited here neither ...
				int stride = (((width * bits) + 0x1f) & -32) >> 3;
				DORLAVIO.Forms.Win32NativeMethods.BITMAPINFO_FLAT bmi = new DORLAVIO.Forms.Win32NativeMethods.BITMAPINFO_FLAT();
				bmi.bmiHeader_biSize = Marshal.SizeOf(typeof(DORLAVIO.Forms.Win32NativeMethods.BITMAPINFO_FLAT));
				bmi.bmiHeader_biWidth = width;
				// A negative height makes the DIB top-down, so row 0 comes first in memory. The
				// row copies and the per-row loops below rely on that order.
				bmi.bmiHeader_biHeight = -height;
				bmi.bmiHeader_biPlanes = 1;
				bmi.bmiHeader_biBitCount = (short)bits;
				bmi.bmiHeader_biCompression = DORLAVIO.Forms.Win32NativeMethods.BI_RGB;
				bmi.bmiHeader_biClrUsed = 0;
				// Each row is padded to a multiple of 4 bytes. For example, 10 pixels at 24 bits
				// give 240 + 31 = 271, masked to 256 bits, which is 32 bytes per row.
				bmi.bmiHeader_biSizeImage = stride * height;
				IntPtr bits_ptr;
				IntPtr hbitmap = DORLAVIO.Forms.Win32NativeMethods.CreateDIBSection(DORLAVIO.Forms.Win32NativeMethods.NullHandleRef, ref bmi, 0, out bits_ptr, IntPtr.Zero, 0);
				// The Handle setter reloads bmpinfo and derives pixelFormat again from the bit
				// count. A requested Format32bppPArgb therefore ends up as Format32bppArgb, and
				// Format16bppRgb565 ends up as Format16bppRgb555.
				this.Handle = hbitmap;
			}
			else
			{
				HandleRef dc = new HandleRef(null, DORLAVIO.Forms.Win32NativeMethods.GetDC(DORLAVIO.Forms.Win32NativeMethods.NullHandleRef));
				IntPtr hbitmap = DORLAVIO.Forms.Win32NativeMethods.CreateCompatibleBitmap(dc, width, height);
				DORLAVIO.Forms.Win32NativeMethods.ReleaseDC(DORLAVIO.Forms.Win32NativeMethods.NullHandleRef, dc);
				this.Handle = hbitmap;
			}
		}
		public void Dispose()
		{
			IntPtr handle = this._Handle;
			// Only owned handles are deleted; borrowed ones are left to their owner. Zeroing the
			// handle makes a second Dispose do nothing.
			if (handle != IntPtr.Zero && ownedHandle)
			{
				DORLAVIO.Forms.Win32NativeMethods.DeleteObject(new HandleRef(this, handle));
				this._Handle = IntPtr.Zero;
			}
		}
		private unsafe void FromBitmap(Bitmap bitmap)
		{
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
				ImageLockMode.ReadOnly, bitmap.PixelFormat);
			BitmapData bitmapData2 = this.LockBits();
			try
			{
				if (bitmapData != null)
				{
					int height = bitmap.Height;
					int src_stride = bitmapData.Stride;
					int src_abs_stride = Math.Abs(src_stride);
					if (src_stride < 0)
					{
						int dst_offset = 0;
						byte* src_scan = (byte*)(void*)bitmapData.Scan0;
						for (int y = 0; y < height; y++)
						{
							DORLAVIO.Forms.Win32NativeMethods.CopyMemory((IntPtr)(((byte*)(void*)bitmapData2.Scan0) + dst_offset), (IntPtr)src_scan, src_abs_stride);
							dst_offset += src_abs_stride;
							src_scan -= src_abs_stride;
						}
					}
					else
					{
						// With a positive stride both buffers are top-down 32-bit rows of the same
						// width, so one block copy moves every row at once.
						DORLAVIO.Forms.Win32NativeMethods.CopyMemory(bitmapData2.Scan0,
							bitmapData.Scan0, this.Height * src_abs_stride);
					}
				}
			}
			finally
			{
				this.UnLockBits(bitmapData2);
				bitmap.UnlockBits(bitmapData);
			}
			// The copied pixels are straight ARGB, so they are premultiplied here. pixelFormat is
			// already Format32bppArgb from the Handle setter, which lets the conversion run.
			this.PremultipliedAlpha();
			this.pixelFormat = GDIPixelFormat.Format32bppArgb;
		}
		private void FromImage(Image image)
		{
			using (DeviceContext memoryDC = DeviceContext.FromCompatibleDC(IntPtr.Zero))
			{
				IntPtr oldGdiObj = memoryDC.SelectObject(this);
				Graphics g = Graphics.FromHdc(memoryDC.Hdc);
				try
				{
					g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.None;
					// SourceCopy writes the source alpha as it is instead of blending it over the
					// empty DIB.
					g.CompositingMode = System.Drawing.Drawing2D.CompositingMode.SourceCopy;
					g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.NearestNeighbor;
					g.DrawImage(image, new Rectangle(0, 0, this.Width, this.Height));
				}
				finally
				{
					g.Dispose();
					// The previous object is selected back before the DC is disposed, so this
					// bitmap is not left selected in it.
					memoryDC.SelectObject(oldGdiObj, GdiObjectType.Bitmap);
				}
			}
		}
		/// <summary>
		/// Converts the hbitmap applying a PreMultipliedAlpha.
		/// </summary>
		/// <remarks>
		/// PreMultipliedAlpha means that we multiply the Alpha value
		/// directly to each channel of each pixel.
		/// 
		/// It becomes very usefull for UpdateLayeredWindow() and SourceCopy()
		/// as they need this preconversion for the alpha image, otherwise
		/// the borders on unpleasant (not optimal).
		/// 
		/// This function just converts the bitmap if it is a 32 bpp bitmap.
		/// </remarks>
		public unsafe void PremultipliedAlpha()
		{
			// We just do it for alpha image.
			if (pixelFormat != GDIPixelFormat.Format32bppArgb)
				return;
			BitmapData bitmapData = this.LockBits();
			try
			{
				// for each line
				byte* scan = (byte*)(void*)bitmapData.Scan0;
				for (int y = 0; y < this.Height; y++)
				{
					// pointer to the first pixel position of the scanline.
					uint* pixel = (uint*)(scan + y * Math.Abs(bitmapData.Stride));

					//for each pixels of the line.
					for (int x = 0; x < this.Width; x++)
					{
						// Each channel is scaled with rounding. For example, 200 at alpha 128
						// gives (25600 + 127) >> 8 = 100. Pixels with alpha 255 or black RGB are
						// left unchanged. Running this twice scales the colors a second time.
						unchecked
						{
							// We get the color of the pixel.
							uint color = *pixel;

							// private color. We will extract
							// the alpha component.
							byte alpha = (byte)((color >> 24) & 0xff);

							// check if it will have any change on the color
							// if alpha == 255 no changes will be made so we
							// don't change it.
							if ((color & 0x00ffffff) != 0 && (alpha != 255))
							{
								// Red := Red * alpha
								byte red = (byte)((((color >> 16) & 0xff) * alpha + 127) >> 8);
								// Green := Green * alpha
								byte green = (byte)((((color >> 8) & 0xff) * alpha + 127) >> 8);
								// Blue := Blue * alpha
								byte blue = (byte)(((color & 0xff) * alpha + 127) >> 8);

								// Set the new Color.
								*((int*)pixel) = (int)(((color & 0xff000000) |
									((uint)red << 16) | ((uint)green << 8) | blue));
							}
							// Move the pointer to the next pixel.
							pixel++;
						} // unchecked
					}// end for each pixel of the line.
				} // end For each scanline.
			}
			finally
			{
				this.UnLockBits(bitmapData);
			}
		}
		/// <summary>
		/// Create an exact copy of the original bitmap
		/// </summary>
		public object Clone()
		{
			WindowsBitmap bitmap = new WindowsBitmap(this.Width, this.Height, this.pixelFormat);
			using (DeviceContext targetDc = DeviceContext.FromCompatibleDC(IntPtr.Zero))
			{
				using (DeviceContext sourceDc = DeviceContext.FromCompatibleDC(IntPtr.Zero))
				{
					IntPtr oldTargetBitmap = targetDc.SelectObject(bitmap);
					IntPtr oldSourceBitmap = sourceDc.SelectObject(this);

					Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
					// 32-bit formats are copied with AlphaBlend; all other formats use a plain
					// SRCCOPY blit.
					if (pixelFormat == GDIPixelFormat.Format32bppArgb
						|| pixelFormat == GDIPixelFormat.Format32bppPArgb)
					{
						targetDc.AlphaBlend(rect, new HandleRef(sourceDc, sourceDc.Hdc), rect, 0x00, 0xFF, 0x00);
					}
					else
					{
						targetDc.Blt(rect, new HandleRef(sourceDc, sourceDc.Hdc), rect.Location, TernaryRasterOperations.SRCCOPY);
					}
					// The original objects are restored before both DCs are disposed.
					targetDc.SelectObject(oldTargetBitmap, GdiObjectType.Bitmap);
					sourceDc.SelectObject(oldSourceBitmap, GdiObjectType.Bitmap);
				}
			}
			return bitmap;
		}
		public static int BytesPerScanline(int PixelsPerScanline, int BitsPerPixel, int Alignment)
		{
			Alignment -= 1;
			// Alignment is in bits and must be a power of two. For example, 10 pixels at 24 bits
			// with alignment 32 give 256 bits, which is 32 bytes.
			return ((((PixelsPerScanline * BitsPerPixel) + Alignment) & (~Alignment)) >> 3);
		}
		/// <summary>
		/// Direct access to the bitmap pixels.
		/// </summary>
		public unsafe IntPtr ScanLine(int row)
		{
			// This is only meaningful for a DIB. For a compatible bitmap bmBits is zero and the
			// returned pointer is just an offset from zero.
			return new IntPtr(((byte*)(void*)bmpinfo.bmBits) + (row * WindowsBitmap.BytesPerScanline(bmpinfo.bmWidth, bmpinfo.bmBitsPixel, 32)));
		}
		/// <summary>
		/// Lock the bits.
		/// </summary>
		public BitmapData LockBits()
		{
			// Only a descriptor over the DIB memory is built; nothing is copied or locked, and
			// UnLockBits does nothing. For a compatible bitmap Scan0 is zero, which is why the
			// editing methods check addr before writing.
			System.Drawing.Imaging.BitmapData result = new System.Drawing.Imaging.BitmapData();
			result.Width = bmpinfo.bmWidth;
			result.Height = bmpinfo.bmHeight;
			result.PixelFormat = (System.Drawing.Imaging.PixelFormat)this.PixelFormat;
			result.Stride = bmpinfo.bmWidthBytes;
			result.Scan0 = bmpinfo.bmBits;
			return result;
		}
		/// <summary>
		/// UnLock the bits
		/// </summary>
		public void UnLockBits(BitmapData data)
		{
		}
		public void SaveAlphaChannel()
		{
			// Alpha values below 254 are raised by 1, so 0 becomes 1. 254 and 255 are left as they
			// are.
			this.ChangeAlpha(0xFE, 1);
		}
		public void RestoreAlphaChannel(int fillargb)
		{
			this.ChangeAlpha(0xff, -1, fillargb);
		}
		public void RestoreAlphaChannel()
		{
			// Alpha values below 255 are lowered by 1, so a 1 written by SaveAlphaChannel returns
			// to 0.
			this.ChangeAlpha(0xff, -1);
		}
		/// <summary>
		/// Fill the bitmap with a color.
		/// </summary>
		/// <param name="color"></param>
		public unsafe void FillColor(Color color)
		{
			if (this.pixelFormat != GDIPixelFormat.Format32bppArgb
				&& this.pixelFormat != GDIPixelFormat.Format32bppPArgb)
				return;
			BitmapData bitmapData = this.LockBits();
			byte* addr = (byte*)(void*)bitmapData.Scan0;
			if (addr != null)
			{
				int icolor = color.ToArgb();
				int stride = bitmapData.Stride;
				for (int y = 0; y < bitmapData.Height; y++)
				{
					int* pixel = (int*)(addr + stride * y);
					for (int x = 0; x < bitmapData.Width; x++)
					{
						*pixel = icolor;
						pixel++;
					}//For x
				}//For y
			}
			this.UnLockBits(bitmapData);
		}
		/// <summary>
		/// Fill a rectangle of the bitmap with a color.
		/// </summary>
		/// <param name="rect"></param>
		/// <param name="color"></param>
		public unsafe void FillColor(Rectangle rect, Color color)
		{
			if (this.pixelFormat != GDIPixelFormat.Format32bppArgb
				&& this.pixelFormat != GDIPixelFormat.Format32bppPArgb)
				return;
			BitmapData bitmapData = this.LockBits();
			byte* addr = (byte*)(void*)bitmapData.Scan0;
			if (addr != null)
			{
				int icolor = color.ToArgb();
				int stride = bitmapData.Stride;
				// The rectangle is clipped to the bitmap. A rectangle that is empty or lies fully
				// outside leaves the loops with nothing to do.
				int bottom = Math.Min(rect.Bottom, bitmapData.Height);
				int right = Math.Min(rect.Right, bitmapData.Width);
				int top = Math.Max(0, rect.Y);
				int left = Math.Max(0, rect.X);
				for (int y = top; y < bottom; y++)
				{
					// Adding left to an int pointer skips 4 bytes per pixel.
					int* pixel = (int*)(addr + stride * y) + left;
					for (int x = left; x < right; x++)
					{
						*pixel = icolor;
						pixel++;
					}//For x
				}//For y
			}
			this.UnLockBits(bitmapData);
		}
		/// <summary>
		/// Change the value of the alpha whether it is less than the specified threshold.
		/// </summary>
		/// <param name="threshold">Threshold</param>
		/// <param name="masterAlpha">Alpha value that will be added.</param>
		public unsafe void ChangeAlpha(byte threshold, int masterAlpha)
		{
			if (this.pixelFormat != GDIPixelFormat.Format32bppArgb
				&& this.pixelFormat != GDIPixelFormat.Format32bppPArgb)
				return;
			// Here you can monkey around with the alpha values in the bitmap
			BitmapData bitmapData = this.LockBits();

			byte* addr = (byte*)(void*)bitmapData.Scan0;
			if (addr != null)
			{
				int stride = bitmapData.Stride;
				// for each line

				for (int y = 0; y < bitmapData.Height; y++)
				{
					// pointer to the alpha of the first pixel of the scanline
					byte* pixel = addr + stride * y + 3;
					// for each pixel of the line.

					for (int x = 0; x < bitmapData.Width; x++)
					{
						// The sum is cast to a byte and wraps. For example, alpha 0 with
						// masterAlpha -1 becomes 255.
						byte alpha = *pixel;
						// We modify the Alpha part of the pixel.
						if (alpha < threshold)
							*pixel = (byte)(alpha + masterAlpha);
						// Skip to the next pixel
						pixel += 4;
					}// for each pixel.
				} // for each Scanline.
			}
			this.UnLockBits(bitmapData);
		}
		/// <summary>
		/// Change the value of the alpha whether it is less than the specified threshold.
		/// </summary>
		/// <param name="threshold">Threshold</param>
		/// <param name="masterAlpha">Alpha value that will be added.</param>
		/// <param name="fillargb">Color set on pixels whose alpha becomes zero.</param>
		public unsafe void ChangeAlpha(byte threshold, int masterAlpha, int fillargb)
		{
			if (this.pixelFormat != GDIPixelFormat.Format32bppArgb
				&& this.pixelFormat != GDIPixelFormat.Format32bppPArgb)
				return;
			// Here you can monkey around with the alpha values in the bitmap
			BitmapData bitmapData = this.LockBits();

			byte* addr = (byte*)(void*)bitmapData.Scan0;
			if (addr != null)
			{
				int stride = bitmapData.Stride;
				// for each line

				for (int y = 0; y < bitmapData.Height; y++)
				{
					// pointer to the first pixel of the scanline
					byte* pixeli = addr + stride * y;
					int* pixel = (int*)pixeli;
					byte* pixela = pixeli + 3;
					// for each pixel of the line.

					for (int x = 0; x < bitmapData.Width; x++)
					{
						byte alpha = *pixela;
						// We modify the Alpha part of the pixel.
						if (alpha < threshold)
							*pixela = (byte)(alpha + masterAlpha);
						// This test runs after the adjustment, so it also catches pixels whose
						// alpha was already zero and was not changed.
						if (*pixela == 0)
							*pixel = fillargb;
						// Skip to the next pixel
						pixel++;
						pixela += 4;
					}// for each pixel.
				} // for each Scanline.
			}
			this.UnLockBits(bitmapData);
		}
		/// <summary>
		/// Replace a specified Byte with a new value.
		/// </summary>
		/// <param name="math">previous value</param>
		/// <param name="newAlpha"></param>
		/// <param name="elseAlpha">new value</param>
		public unsafe void ReplaceAlpha(byte math, byte newAlpha, byte elseAlpha)
		{
			if (this.pixelFormat != GDIPixelFormat.Format32bppArgb
				&& this.pixelFormat != GDIPixelFormat.Format32bppPArgb)
				return;
			BitmapData bitmapData = this.LockBits();

			byte* addr = (byte*)(void*)bitmapData.Scan0;
			if (addr != null)
			{
				int stride = bitmapData.Stride;
				// for each line

				for (int y = 0; y < bitmapData.Height; y++)
				{
					// pointer to the alpha of the first pixel of the scanline
					byte* alphapixel = addr + stride * y + 3;
					// for each pixel of the line.

					for (int x = 0; x < bitmapData.Width; x++)
					{
						// We modify the Alpha part of the pixel.
						if (*alphapixel == math)
							*alphapixel = newAlpha;
						else
							*alphapixel = elseAlpha;
						// Skip to the next pixel
						alphapixel += 4;
					}// for each pixel.
				} // for each Scanline.
			}
			this.UnLockBits(bitmapData);
		}
		/// <summary>
		/// Replace a specified Byte with a new value.
		/// </summary>
		/// <param name="rect">area to process</param>
		/// <param name="matchAlpha">previous value</param>
		/// <param name="newAlpha">new value</param>
		public unsafe void FixAlpha(Rectangle rect, byte matchAlpha, byte newAlpha)
		{
			if (this.pixelFormat != GDIPixelFormat.Format32bppArgb
				&& this.pixelFormat != GDIPixelFormat.Format32bppPArgb)
				return;
			BitmapData bitmapData = this.LockBits();

			byte* addr = (byte*)(void*)bitmapData.Scan0;
			if (addr != null)
			{
				int stride = bitmapData.Stride;
				int left = Math.Max(0, rect.X);
				int top = Math.Max(0, rect.Y);
				// Clipping to the bitmap bounds keeps writes inside the pixel memory.
				int right = Math.Min(this.Width, rect.Right);
				int bottom = Math.Min(this.Height, rect.Bottom);
				// for each line
				for (int y = top; y < bottom; y++)
				{
					// pointer to the alpha of the first pixel of the scanline
					byte* alphapixel = addr + (stride * y) + (left * 4) + 3;
					// for each pixel of the line.

					for (int x = left; x < right; x++)
					{
						byte alpha = *alphapixel;
						// We modify the Alpha part of the pixel.
						if (alpha == matchAlpha)
							*alphapixel = newAlpha;
						// Skip to the next pixel
						alphapixel += 4;
					}// for each pixel.
				} // for each Scanline.
			}
			this.UnLockBits(bitmapData);
		}
		/// <summary>
		/// Create a GDI+ bitmap with the bits of our bitmap.
		/// </summary>
		public Bitmap ToBitmap()
		{
			return ToBitmap(true);
		}
		/// <summary>
		/// Create a GDI+ bitmap refering to the bits of that bitmap
		/// </summary>
		/// <param name="ownedBits"></param>
		public Bitmap ToBitmap(bool ownedBits)
		{
			BitmapData bitmapData = this.LockBits();
			// This Bitmap reads this object's pixel memory directly instead of holding its own
			// copy. A 32-bit DIB holds premultiplied pixels, so GDI+ is told so.
			PixelFormat format = bitmapData.PixelFormat == System.Drawing.Imaging.PixelFormat.Format32bppArgb
				? System.Drawing.Imaging.PixelFormat.Format32bppPArgb : bitmapData.PixelFormat;
			Bitmap retBitmap = new Bitmap(bitmapData.Width, bitmapData.Height,
				bitmapData.Stride, format, bitmapData.Scan0);
			if (ownedBits)
			{
				// The copy owns its pixels, so it stays usable after this WindowsBitmap is
				// disposed. With ownedBits false, the returned Bitmap must not outlive this
				// object.
				Bitmap safeBitmap = new Bitmap(retBitmap);
				this.UnLockBits(bitmapData);
				retBitmap.Dispose();
				return safeBitmap;
			}
			else
			{
				this.UnLockBits(bitmapData);

				return retBitmap;
			}
		}
		// ---------------- PUBLIC --- ---------------- //
		/// <summary>
		///		The bitmap handle
		/// </summary>
		public IntPtr Handle
		{
			get { return this._Handle; }
			set
			{
				// Assigning the same handle again is ignored. Any new handle is marked as owned
				// and refreshes the cached bitmap information.
				if (value != this._Handle)
				{
					this.ownedHandle = true;
					this._Handle = value;
					// Update the basic information about the bitmap
					DORLAVIO.Forms.Win32NativeMethods.GetObject(new HandleRef(this, this.Handle),
						Marshal.SizeOf(typeof(DORLAVIO.Forms.Win32NativeMethods.BITMAP)), this.bmpinfo);

					// The pixel format is inferred from the bit count alone, so 16 bits is always
					// read as 555 and 32 bits as straight ARGB.
					switch (bmpinfo.bmBitsPixel)
					{
						case 0: this.pixelFormat = GDIPixelFormat.Undefined; break;
						case 1: this.pixelFormat = GDIPixelFormat.Format1bppIndexed; break;
						case 4: this.pixelFormat = GDIPixelFormat.Format4bppIndexed; break;
						case 8: this.pixelFormat = GDIPixelFormat.Format8bppIndexed; break;
						case 16: this.pixelFormat = GDIPixelFormat.Format16bppRgb555; break;
						case 24: this.pixelFormat = GDIPixelFormat.Format24bppRgb; break;
						case 32: this.pixelFormat = GDIPixelFormat.Format32bppArgb; break;
						default: this.pixelFormat = GDIPixelFormat.Undefined; break;
					}
				}
			}
		}

		public GdiObjectType ObjectType { get { return GdiObjectType.Bitmap; } }


		/// <summary>
		///		The bitmap with
		/// </summary>
		public int Width { get { return this.bmpinfo.bmWidth; } }

		/// <summary>
		///	The bitmap height
		/// </summary>
		public int Height { get { return this.bmpinfo.bmHeight; } }

		public Size Size { get { return new Size(this.bmpinfo.bmWidth, this.bmpinfo.bmHeight); } }

		/// <summary>
		///		Get the pixel format used internally
		/// </summary>
		public GDIPixelFormat PixelFormat { get { return this.pixelFormat; } }

		/// <summary>
		///		Get the type of bitmap 
		/// </summary>
		public GDIBitmapType BitmapType 
		{
			get
			{
				// Only a DIB section exposes a bits pointer through GetObject, so a zero pointer
				// identifies a device-dependent bitmap.
				if (this.bmpinfo.bmBits == IntPtr.Zero)
					return GDIBitmapType.DDB;
				return GDIBitmapType.DIB;
			}
		}
	}
}
