using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace DORLAVIO.GDI
{
	/// <summary>
	/// Предоставляет двойной буфер графического контекста.
	/// Use it for GDI+.
	/// </summary>
	public class GPBufferedDeviceContext : IDisposable
	{
		/// <summary>
		/// Конструктор по умолчанию.
		/// </summary>
		/// <param name="targetGraphics">The target graphics surface.</param>
		/// <param name="targetRect">Rectangle in the target surface.</param>
		public GPBufferedDeviceContext(Graphics targetGraphics, Rectangle targetRect)
		{
			this.targetGraphics = targetGraphics;
			this.targetRect = targetRect;
			// The buffer matches the target rectangle's size and takes its resolution from
			// targetGraphics.
			memBitmap = new Bitmap(targetRect.Width, targetRect.Height, targetGraphics);
		}

		public void Dispose()
		{
			ReleaseMemDC();
			if (memBitmap != null)
			{
				memBitmap.Dispose();
				memBitmap = null;
			}
		}

		/// <summary>
		/// Копирует буфер из источника в буфер приемника.
		/// </summary>
		private void CopyFromSource()
		{
			AllocMemDC();
			// targetGraphics cannot be used while its HDC is held, so the HDC is always given back
			// in finally.
			DeviceContext dcSource = DeviceContext.FromHdc(targetGraphics.GetHdc());
			try
			{
				dc.Blt(new Rectangle(0, 0, targetRect.Width, targetRect.Height),
					new HandleRef(dcSource, dcSource.Hdc), targetRect.Location, 0x00CC0020);
			}
			finally
			{
				dcSource.Dispose();
				targetGraphics.ReleaseHdc();
			}	
		}

		/// <summary>
		/// Создает контекс памяти и делает его активным.
		/// </summary>		
		private void AllocMemDC()
		{
			// The memory DC is made only on first access to DC or hdc, and again after each
			// release.
			if (dc == null)
			{
				memGraphics = Graphics.FromImage(memBitmap);
				dc = DeviceContext.FromHdc(memGraphics.GetHdc());
			}
		}

		/// <summary>
		/// Восстанавливает предыдущий контекст.
		/// </summary>
		private void ReleaseMemDC()
		{
			if (dc != null)
			{
				// The DC wrapper is disposed before the HDC goes back to memGraphics.
				dc.Dispose();
				dc = null;
			}
			if (memGraphics != null)
			{
				memGraphics.ReleaseHdc();
				memGraphics.Dispose();
				memGraphics = null;
			}
		}

		/// <summary>
		/// Выводит содержимое буфера на экран.
		/// </summary>
		public void Render()
		{
			// The HDC must be given back before GDI+ can draw the bitmap. The next DC access
			// creates a fresh one.
			ReleaseMemDC();			
			targetGraphics.DrawImage(memBitmap, targetRect);
		}

		public void Render(int alpha)
		{
			ReleaseMemDC();
			ImageAttributes imageParams = new ImageAttributes();
			float[][] colorParams = new[] {
				new[] { 1f, 0f, 0f, 0f, 0f},
				new[] { 0f, 1f, 0f, 0f, 0f},
				new[] { 0f, 0f, 1f, 0f, 0f},
				new[] { 0f, 0f, 0f, ((float)alpha / 255), 0f},
				new[] { 0f, 0f, 0f, 0f, 1f}
			};
			ColorMatrix colorMatrix = new ColorMatrix(colorParams);
			imageParams.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default,
				ColorAdjustType.Bitmap);
			targetGraphics.DrawImage(memBitmap, targetRect, 0, 0, targetRect.Width, targetRect.Height,
				GraphicsUnit.Pixel, imageParams);
			imageParams.Dispose(); 
		}


		/// <summary>
		/// Возвращает дескриптор буфера памяти.
		/// </summary>
		public DeviceContext DC
		{
			get
			{
				AllocMemDC();
				return dc;
			}
		}

		public IntPtr hdc { get { AllocMemDC(); return dc.Hdc; } }

		private Graphics targetGraphics;
		private Rectangle targetRect;		// Rectangle in target
		private Bitmap memBitmap;
		private Graphics memGraphics;
		private DeviceContext dc;							// Allocated memory DC
	}
}
