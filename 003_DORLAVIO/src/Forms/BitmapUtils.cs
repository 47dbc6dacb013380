using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DORLAVIO.GDI;

namespace DORLAVIO.Forms
{
	public static class BitmapUtils
	{
		/// <summary>
		/// Rounds the bit count up to a multiple of Alignment bits, which must be a power of two; +
		/// binds before &amp;. For 10 pixels at 24 bits with alignment 32: 240 + 31 = 271, and 271
		/// &amp; ~31 = 256 bits, so 32 bytes.
		/// </summary>
		public static int BytesPerScanline(int PixelsPerScanline, int BitsPerPixel, int Alignment)
		{
			Alignment--;
			return (PixelsPerScanline * BitsPerPixel + Alignment & ~Alignment) / 8; 
		}

		public static IntPtr ScanLine(BitmapData bitmapData, int row)
		{
			int stride = bitmapData.Stride;
			// A negative stride keeps row 0 at Scan0; later rows lie at lower addresses, stepped by
			// the negative stride.
			return bitmapData.Scan0 + row * stride;
		}
		
		/// <summary>
		/// Копирует в образ указанный прямоугольник из существующего образа.
		/// </summary>
		/// <param name="srcBitmap">Исходную образ.</param>
		/// <param name="srcRect">Прямоугольник, который необходимо скопировать из исходного образа.</param>
		/// <param name="destBitmap">Результирующее изображение.</param>
		/// <returns>Возвращает значение(и) <see langword="true" />, если
		/// копирование прошло успешно, в противном случае - <see langword="false" />.
		/// </returns>
		public static bool CopyBitmapBits(Bitmap srcBitmap, Rectangle srcRect, out Bitmap destBitmap)
		{
			// Formats not listed here return false with a null result, and nothing is locked.
			int bpp = 0;
			switch (srcBitmap.PixelFormat)
			{
				case PixelFormat.Format1bppIndexed: bpp = 1; break;
				case PixelFormat.Format4bppIndexed: bpp = 4; break;
				case PixelFormat.Format8bppIndexed: bpp = 8; break;
				case PixelFormat.Format16bppArgb1555:
				case PixelFormat.Format16bppGrayScale:
				case PixelFormat.Format16bppRgb555:
				case PixelFormat.Format16bppRgb565: bpp = 16; break;
				case PixelFormat.Format24bppRgb: bpp = 24; break;
				case PixelFormat.Format32bppArgb:
				case PixelFormat.Format32bppPArgb:
				case PixelFormat.Format32bppRgb: bpp = 32; break;
				case PixelFormat.Format48bppRgb: bpp = 48; break;
				case PixelFormat.Format64bppArgb:
				case PixelFormat.Format64bppPArgb: bpp = 64; break;
				default:
					destBitmap = null;
					return false;
			}
			bool result = false;
			// The result uses the source format, so rows are copied as raw bytes with no
			// conversion.
			destBitmap = new Bitmap(srcRect.Width, srcRect.Height, srcBitmap.PixelFormat);
			BitmapData srcData =
				srcBitmap.LockBits(new Rectangle(0, 0, srcBitmap.Width, srcBitmap.Height),
					ImageLockMode.ReadOnly, srcBitmap.PixelFormat);
			Rectangle destRect = new Rectangle(0, 0, srcRect.Width, srcRect.Height);
			BitmapData destData =
				destBitmap.LockBits(destRect, ImageLockMode.ReadWrite, srcBitmap.PixelFormat);
			try
			{
				// Scan0 is the first row; the signed strides step to the next row either way.
				int srcStride = srcData.Stride, destStride = destData.Stride;
				int srcOffset = BytesPerScanline(srcRect.Left, bpp, 8);
				int rowBytes = BytesPerScanline(srcRect.Width, bpp, 8);
				for (int i = 0; i < srcRect.Height; i++)
				{
					IntPtr srcScanLine = srcData.Scan0 + (srcStride * (i + srcRect.Top)) + srcOffset;
					IntPtr destScanLine = destData.Scan0 + (destStride * i);
					Win32NativeMethods.CopyMemory(new HandleRef(null, destScanLine),
						new HandleRef(null, srcScanLine), rowBytes);
				}
				// Set only after every row is copied. Any exception still unlocks both images in
				// finally.
				result = true;
			}
			finally
			{
				destBitmap.UnlockBits(destData);
				srcBitmap.UnlockBits(srcData);
			}
			return result;
		}
		/// <summary>
		/// Копирует данные указанного образа в буфер образа назначения.
		/// </summary>
		/// <param name="srcBitmap">Образ, откуда необходимо скопировать данные.</param>
		/// <param name="destBitmap">Образ, куда необходимо скопировать данные.</param>
		/// <returns>Возвращает значение(и) <see langword="true" />, если
		/// копирование прошло успешно, в противном случае - <see langword="false" />.
		/// </returns>
		public static bool CopyBitmapBits(Bitmap srcBitmap, WindowsBitmap destBitmap)
		{
		    bool result = false;
            // Size and format must match exactly. Otherwise false is returned and neither image is
            // locked.
            if (srcBitmap.Size == destBitmap.Size && srcBitmap.PixelFormat == (PixelFormat)destBitmap.PixelFormat)
            {
                BitmapData srcData = 
                    srcBitmap.LockBits(new Rectangle(0, 0, srcBitmap.Width, srcBitmap.Height),
                        ImageLockMode.ReadOnly, srcBitmap.PixelFormat);
                BitmapData destData = destBitmap.LockBits();
                try
                {
                    int srcStride = srcData.Stride, destStride = destData.Stride;
                    for (int i = 0; i < srcData.Height; i++)
                    {
                        IntPtr srcScanLine = srcData.Scan0 + (srcStride * i);
						IntPtr destScanLine = destData.Scan0 + (destStride * i);
						Win32NativeMethods.CopyMemory(new HandleRef(null, destScanLine),
							new HandleRef(null, srcScanLine),  destStride);
                    }
                    result = true;
                }
                finally
                {
                    destBitmap.UnLockBits(destData);
                    srcBitmap.UnlockBits(srcData);
                }
            }
			return result;
		}
	}
}
