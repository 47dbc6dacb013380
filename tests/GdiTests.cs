/*
 * Tests for the GDI wrappers. They cover WindowsBitmap conversion, row padding and drawing through
 * a matrix; rendering a BufferedDeviceContext onto a Graphics; WindowsGraphics and
 * DrawFrameControl on a device context taken from a Graphics; and text measuring. Results are
 * checked by reading pixels back from GDI+ bitmaps.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;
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
                        // SourceCopy replaces target pixels instead of blending with them, so
                        // alpha and colour come back as stored.
                        g.CompositingMode = CompositingMode.SourceCopy;
                        g.DrawImageUnscaled(view, 0, 0);
                    }
                    Assert.Equal(Color.FromArgb(255, 10, 20, 30), target.GetPixel(0, 0));
                    // The half-transparent pixel loses a little in its colour channels (255
                    // becomes 253) on the round trip through premultiplied form; the opaque pixel
                    // comes back exact.
                    Assert.Equal(Color.FromArgb(128, 253, 0, 253), target.GetPixel(2, 1));
                }
            }
        }

        [Fact]
        public void BufferRendersOntoGraphicsAtItsRectangleWithTheFillTransparent()
        {
            using (var target = new Bitmap(10, 10, PixelFormat.Format32bppArgb))
            {
                using (Graphics g = Graphics.FromImage(target))
                    g.Clear(Color.White);
                using (var buffer = new BufferedDeviceContext(IntPtr.Zero, new Rectangle(5, 5, 4, 3), GDIPixelFormat.Format32bppArgb, true, Color.Red))
                {
                    // A blue pixel at buffer (2,1) as GDI draws it: its alpha byte is 0.
                    Marshal.WriteInt32(buffer.Bitmap.ScanLine(1), 8, 0x000000FF);
                    using (Graphics g = Graphics.FromImage(target))
                        buffer.Render(g, 1.0, null);
                }
                // Buffer pixel (2, 1) plus the buffer's corner (5, 5) lands at (7, 6), drawn
                // opaque.
                Assert.Equal(Color.FromArgb(255, 0, 0, 255), target.GetPixel(7, 6));
                // The red fill does not show: the target keeps its white where nothing was drawn.
                Assert.Equal(Color.FromArgb(255, 255, 255, 255), target.GetPixel(5, 5));
            }
        }

        [Fact]
        public void A24BitDibHasPaddedRowsAndIgnoresTheColourFill()
        {
            using (var wb = new WindowsBitmap(10, 2, GDIPixelFormat.Format24bppRgb))
            {
                Assert.Equal(GDIPixelFormat.Format24bppRgb, wb.PixelFormat);
                // 10 pixels at 3 bytes each make 30 bytes, padded to 32 so each DIB row is a
                // multiple of 4 bytes.
                Assert.Equal(32L, (long)wb.ScanLine(1) - (long)wb.ScanLine(0));
                wb.FillColor(Color.Red);
                // Bytes 28..31 of the row hold the end of the last pixel and the padding; they
                // stay zero after the fill.
                Assert.Equal(0, Marshal.ReadInt32(wb.ScanLine(1), 28));
            }
        }

        [Fact]
        public void WindowsBitmapDrawnWithAMatrixKeepsTheTargetsTransform()
        {
            using (var wb = new WindowsBitmap(2, 2, GDIPixelFormat.Format32bppArgb))
            using (var target = new Bitmap(20, 20, PixelFormat.Format32bppArgb))
            using (var matrix = new Matrix())
            {
                wb.FillColor(Color.Red);
                matrix.Translate(5, 0);
                using (Graphics g = Graphics.FromImage(target))
                {
                    g.TranslateTransform(10, 10);
                    SkinControlPaint.DrawWindowsBitmap(g, wb, new Rectangle(0, 0, 2, 2), 1, matrix);
                }
                // The matrix's (5, 0) and the Graphics' (10, 10) combine, so the red pixels start
                // at (15, 10).
                Assert.Equal(Color.FromArgb(255, 255, 0, 0), target.GetPixel(15, 10));
                // Where the matrix alone would put them, (5, 0), the target stays transparent.
                Assert.Equal(0, target.GetPixel(5, 0).A);
            }
        }

        [Fact]
        public void WindowsGraphicsOnAGraphicsFillsInTheBrushsColourWithinTheRectangle()
        {
            using (var target = new Bitmap(10, 10, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(target))
            {
                g.Clear(Color.White);
                using (DeviceContext dc = DeviceContext.FromGraphics(g))
                using (WindowsGraphics wg = WindowsGraphics.FromDeviceContext(dc))
                using (var brush = new WindowsSolidBrush(dc, Color.Red))
                    wg.FillRectangle(brush, new Rectangle(2, 3, 4, 5));
                // Flush pushes pending drawing into the bitmap before the pixels are read.
                g.Flush();
                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(2, 3).ToArgb());
                Assert.Equal(Color.Red.ToArgb(), target.GetPixel(5, 7).ToArgb());
                // The rectangle (2, 3, 4, 5) covers x 2..5 and y 3..7; (6, 7) and (5, 8) lie just
                // outside it.
                Assert.Equal(Color.White.ToArgb(), target.GetPixel(6, 7).ToArgb());
                Assert.Equal(Color.White.ToArgb(), target.GetPixel(5, 8).ToArgb());
            }
        }

        [Fact]
        public void AButtonDrawnThroughDrawFrameControlOnADCOverAGraphicsMarksOnlyItsRectangle()
        {
            using (var target = new Bitmap(20, 20, PixelFormat.Format32bppArgb))
            using (Graphics g = Graphics.FromImage(target))
            {
                // A transparent start means any pixel with non-zero alpha was drawn by the call.
                g.Clear(Color.Transparent);
                using (DeviceContext dc = DeviceContext.FromGraphics(g))
                {
                    Win32NativeMethods.RECT rect = Win32NativeMethods.RECT.FromXYWH(4, 5, 10, 8);
                    Assert.True(Win32NativeMethods.DrawFrameControl(new HandleRef(null, dc.Hdc), ref rect, IntNativeMethods.DFC_BUTTON, IntNativeMethods.DFCS_BUTTONPUSH));
                }
                g.Flush();
                int inside = 0;
                for (int y = 0; y < 20; y++)
                    for (int x = 0; x < 20; x++)
                        if (target.GetPixel(x, y).A != 0)
                        {
                            // The rectangle (4, 5, 10, 8) covers x 4..13 and y 5..12.
                            Assert.True(x >= 4 && x < 14 && y >= 5 && y < 13, "marked outside at " + x + "," + y);
                            inside++;
                        }
                Assert.True(inside > 0);
            }
        }

        [Fact]
        public void MeasuredTextIsNotEmpty()
        {
            // A measure that misses the text still holds its margins, the same for any text.
            using (var font = new Font(FontFamily.GenericSansSerif, 9))
                Assert.True(GDITextRenderer.MeasureText("Documents", font, TextRenderingHint.SystemDefault).Width >
                    GDITextRenderer.MeasureText("D", font, TextRenderingHint.SystemDefault).Width);
        }
    }
}
