/*
 * Tests for GTextBox: text built from WM_CHAR messages sent through the host form, and text set
 * and read back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Xunit;

namespace Syromex.Tests
{
    public class GTextBoxTests
    {
        const int WM_CHAR = 0x0102;

        [Fact]
        public void TypedKeysIncludingBackspaceMakeTheText()
        {
            var box = new GTextBox { Bounds = new Rectangle(10, 10, 200, 24) };
            int changes = 0;
            box.TextChanged += (s, e) => changes++;
            using (var form = TestHostForm.ShowWith(box))
            {
                box.Focus();
                // Each character, backspace included, is sent as its own WM_CHAR message.
                foreach (char c in "abc\b")
                    form.Send(WM_CHAR, c);

                Assert.Equal("ab", box.Text);
                // Four changes: three letters added and one removed by the backspace.
                Assert.Equal(4, changes);
            }
        }

        [Fact]
        public void TextSetIsTextRead()
        {
            var box = new GTextBox { Bounds = new Rectangle(10, 10, 200, 24) };
            using (TestHostForm.ShowWith(box))
            {
                // Non-ASCII characters must come back unchanged.
                box.Text = "Grüße";
                Assert.Equal("Grüße", box.Text);
            }
        }
    }
}
