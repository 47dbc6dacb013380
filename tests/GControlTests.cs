/*
 * Tests for GControl children hosted on a TestHostForm. They cover docking and anchoring on
 * resize, click routing by press and release position, Tab focus order, Invoke from a worker
 * thread, and painting. Painting is checked by counting dark pixels in regions of an image
 * rendered on white.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Forms;
using Xunit;

namespace Syromex.Tests
{
    public class GControlTests
    {
        const int WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202, MK_LBUTTON = 1;

        [Fact]
        public void ResizingTheFormDocksAndAnchorsTheChildren()
        {
            var top = new GControl { Dock = DockStyle.Top, Height = 40 };
            var left = new GControl { Dock = DockStyle.Left, Width = 80 };
            var box = new GControl { Bounds = new Rectangle(300, 220, 80, 60), Anchor = AnchorStyles.Right | AnchorStyles.Bottom };
            using (var form = TestHostForm.ShowWith(top, left, box))
            {
                Assert.Equal(new Rectangle(0, 0, 400, 40), top.Bounds);
                // The client area is 400x300: the top dock takes 40 of the height, leaving 260 for
                // the left dock.
                Assert.Equal(new Rectangle(0, 40, 80, 260), left.Bounds);

                form.ClientSize = new Size(560, 380);
                Application.DoEvents();

                Assert.Equal(new Rectangle(0, 0, 560, 40), top.Bounds);
                Assert.Equal(new Rectangle(0, 40, 80, 340), left.Bounds);
                // The box kept a 20 pixel margin to the right and bottom of 400x300. At 560x380
                // that gives x = 560 - 20 - 80 = 460 and y = 380 - 20 - 60 = 300.
                Assert.Equal(new Rectangle(460, 300, 80, 60), box.Bounds);
            }
        }

        [Fact]
        public void ClickGoesToTheControlUnderThePointOnlyWhenReleasedInside()
        {
            var a = new GControl { Bounds = new Rectangle(10, 10, 100, 50) };
            var b = new GControl { Bounds = new Rectangle(200, 10, 100, 50) };
            var clicks = new List<string>();
            a.Click += (s, e) => clicks.Add("a");
            b.Click += (s, e) => clicks.Add("b");
            using (var form = TestHostForm.ShowWith(a, b))
            {
                // (250, 30) lies inside b, which spans 200..300 by 10..60.
                form.Send(WM_LBUTTONDOWN, MK_LBUTTON, 250, 30);
                form.Send(WM_LBUTTONUP, 0, 250, 30);
                Assert.Equal(new[] { "b" }, clicks);

                // Pressed inside a, released outside it: no click.
                form.Send(WM_LBUTTONDOWN, MK_LBUTTON, 20, 20);
                form.Send(WM_LBUTTONUP, 0, 150, 150);
                // Pressed and released where no control is: no click either.
                form.Send(WM_LBUTTONDOWN, MK_LBUTTON, 150, 150);
                form.Send(WM_LBUTTONUP, 0, 150, 150);
                Assert.Equal(new[] { "b" }, clicks);
            }
        }

        [Fact]
        public void TabMovesFocusToTheNextControl()
        {
            var a = new GControl { Bounds = new Rectangle(10, 10, 100, 30), TabIndex = 0 };
            var b = new GControl { Bounds = new Rectangle(10, 50, 100, 30), TabIndex = 1 };
            var events = new List<string>();
            a.Leave += (s, e) => events.Add("a.Leave");
            b.Enter += (s, e) => events.Add("b.Enter");
            using (var form = TestHostForm.ShowWith(a, b))
            {
                a.Focus();
                Assert.Same(a, form.FocusedControl);

                // The cast reaches ProcessDialogKey through the IControl interface; it returns
                // true when it handled the key.
                Assert.True(((IControl)form).ProcessDialogKey(Keys.Tab));

                Assert.Same(b, form.FocusedControl);
                // Leave on the old control fires before Enter on the new one.
                Assert.Equal(new[] { "a.Leave", "b.Enter" }, events);
            }
        }

        [Fact]
        public void InvokeFromAWorkerThreadRunsOnTheFormsThread()
        {
            var control = new GControl { Bounds = new Rectangle(10, 10, 50, 50) };
            using (var form = TestHostForm.ShowWith(control))
            {
                int ranOn = 0;
                // Invoke blocks the worker until the delegate has run and returns its result.
                var worker = new Thread(() => ranOn = (int)control.Invoke(new Func<int>(() => Thread.CurrentThread.ManagedThreadId)));
                worker.Start();
                DateTime until = DateTime.UtcNow.AddSeconds(10);
                // The form's thread pumps messages so the invoked delegate can run, for up to 10
                // seconds.
                while (worker.IsAlive && DateTime.UtcNow < until)
                {
                    Application.DoEvents();
                    Thread.Sleep(5);
                }
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, ranOn);
            }
        }

        static int DarkPixels(Bitmap image, Rectangle rect)
        {
            // Counts pixels darker than brightness 0.8; the rectangle's right and bottom edges are
            // excluded.
            int n = 0;
            for (int y = rect.Top; y < rect.Bottom; y++)
                for (int x = rect.Left; x < rect.Right; x++)
                    if (image.GetPixel(x, y).GetBrightness() < 0.8f)
                        n++;
            return n;
        }

        /// <summary>Paints the form's controls on a white image of its client size.</summary>
        static Bitmap PaintOnWhite(TestHostForm form)
        {
            // 400x300 matches the host form's client size.
            var image = new Bitmap(400, 300);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(Color.White);
                using (var args = new SkinPaintEventArgs(g, new Rectangle(0, 0, 400, 300)))
                    form.PaintControl(args, form.ClientRectangle, form.ClientRectangle);
            }
            return image;
        }

        [Fact]
        public void HostedControlsPaintInsideTheirBounds()
        {
            var opaque = new GLabel { Text = "WWWW", ForeColor = Color.Black, Bounds = new Rectangle(200, 40, 100, 24) };
            var half = new GLabel { Text = "WWWW", ForeColor = Color.Black, Bounds = new Rectangle(200, 160, 100, 24), Opacity = 0.5 };
            using (var form = TestHostForm.ShowWith(opaque, half))
            using (Bitmap image = PaintOnWhite(form))
            {
                Assert.True(DarkPixels(image, opaque.Bounds) > 0);
                // Half opacity still leaves pixels darker than the 0.8 threshold.
                Assert.True(DarkPixels(image, half.Bounds) > 0);
                // No control lies left of x = 190, so anything dark there would be painted outside
                // its bounds.
                Assert.Equal(0, DarkPixels(image, new Rectangle(0, 0, 190, 300)));
            }
        }

        [Fact]
        public void AButtonDrawsItsTextInTheMiddleNotAtItsTopLeft()
        {
            var button = new GButton { Text = "Action", ForeColor = Color.Black, Bounds = new Rectangle(100, 100, 200, 40) };
            using (var form = TestHostForm.ShowWith(button))
            using (Bitmap image = PaintOnWhite(form))
            {
                // The button spans 100..300. Its left part, inset 5 pixels, must stay empty while
                // the middle around x = 200 holds the text.
                Assert.Equal(0, DarkPixels(image, new Rectangle(105, 105, 50, 30)));
                Assert.True(DarkPixels(image, new Rectangle(170, 105, 60, 30)) > 0);
            }
        }
    }
}
