using System;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Xunit;

namespace Syromex.Tests
{
    public class GTextBoxTests
    {
        /// <summary>
        /// A host form whose window procedure the test can call, as Windows would with a message.
        /// </summary>
        class HostForm : GHostForm
        {
            public void Send(int msg, int wParam)
            {
                Message m = Message.Create(Handle, msg, (IntPtr)wParam, IntPtr.Zero);
                WndProc(ref m);
            }
        }

        const int WM_CHAR = 0x0102;

        static HostForm Show(GControl control)
        {
            GControl.UseCompatibleTextRenderingDefault = true;
            var form = new HostForm { ClientSize = new Size(300, 100) };
            form.GControls.Add(control);
            form.Show();
            Application.DoEvents();
            return form;
        }

        [Fact]
        public void TypedKeysIncludingBackspaceMakeTheText()
        {
            var box = new GTextBox { Bounds = new Rectangle(10, 10, 200, 24) };
            int changes = 0;
            box.TextChanged += (s, e) => changes++;
            using (var form = Show(box))
            {
                box.Focus();
                foreach (char c in "abc\b")
                    form.Send(WM_CHAR, c);

                Assert.Equal("ab", box.Text);
                Assert.Equal(4, changes);
            }
        }

        [Fact]
        public void TextSetIsTextRead()
        {
            var box = new GTextBox { Bounds = new Rectangle(10, 10, 200, 24) };
            using (Show(box))
            {
                box.Text = "Grüße";
                Assert.Equal("Grüße", box.Text);
            }
        }
    }
}
