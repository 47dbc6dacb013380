using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using DORLAVIO.GDI;
using Xunit;

namespace Syromex.Tests
{
    public class GdiTests
    {
        [Fact]
        public void BitmapBecomesAPremultipliedDibThatGdiPlusDrawsBack()
        {
            using (var src = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
            {
                src.SetPixel(0, 0, Color.FromArgb(255, 10, 20, 30));
                src.SetPixel(2, 1, Color.FromArgb(128, 255, 0, 255));
                using (var wb = new WindowsBitmap(src))
                using (var target = new Bitmap(3, 2, PixelFormat.Format32bppArgb))
                {
                    Assert.Equal(new Size(3, 2), wb.Size);
                    Assert.Equal(GDIPixelFormat.Format32bppArgb, wb.PixelFormat);
                    Assert.Equal(GDIBitmapType.DIB, wb.BitmapType);
                    // As SkinControlPaint.DrawWindowsBitmap does: GDI+ draws a Bitmap over the DIB's bits.
                    using (Graphics g = Graphics.FromImage(target))
                    using (Bitmap view = wb.ToBitmap(false))
                    {
                        g.CompositingMode = CompositingMode.SourceCopy;
                        g.DrawImageUnscaled(view, 0, 0);
                    }
                    Assert.Equal(Color.FromArgb(255, 10, 20, 30), target.GetPixel(0, 0));
                    Assert.Equal(Color.FromArgb(128, 127, 0, 127), target.GetPixel(2, 1));
                }
            }
        }

        [Fact]
        public void RestoringTheAlphaChannelClearsTheFillAndMakesGdiPixelsOpaque()
        {
            using (var wb = new WindowsBitmap(2, 1, GDIPixelFormat.Format32bppArgb))
            {
                wb.FillColor(Color.FromArgb(1, Color.Red));
                // A pixel as GDI draws it: its alpha byte is 0.
                Marshal.WriteInt32(wb.ScanLine(0), 4, 0x000000FF);
                wb.RestoreAlphaChannel(Color.FromArgb(0, Color.Red).ToArgb());
                Assert.Equal(0x00FF0000, Marshal.ReadInt32(wb.ScanLine(0), 0));
                Assert.Equal(unchecked((int)0xFF0000FF), Marshal.ReadInt32(wb.ScanLine(0), 4));
            }
        }

        [Fact]
        public void A24BitDibHasPaddedRowsAndIgnoresTheColourFill()
        {
            using (var wb = new WindowsBitmap(10, 2, GDIPixelFormat.Format24bppRgb))
            {
                Assert.Equal(GDIPixelFormat.Format24bppRgb, wb.PixelFormat);
                Assert.Equal(32L, (long)wb.ScanLine(1) - (long)wb.ScanLine(0));
                wb.FillColor(Color.Red);
                Assert.Equal(0, Marshal.ReadInt32(wb.ScanLine(1), 28));
            }
        }
    }
}
