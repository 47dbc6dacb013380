using System;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Ctrls;

namespace Syromex.Tests
{
    /// <summary>
    /// A host form whose window procedure the tests call, as Windows would with a message.
    /// </summary>
    class TestHostForm : GHostForm
    {
        public void Send(int msg, int wParam, int x = 0, int y = 0)
        {
            Message m = Message.Create(Handle, msg, (IntPtr)wParam, (IntPtr)((y << 16) | (x & 0xffff)));
            WndProc(ref m);
        }

        public void Click(int x, int y)
        {
            Send(0x0201, 1, x, y); // WM_LBUTTONDOWN, MK_LBUTTON
            Send(0x0202, 0, x, y); // WM_LBUTTONUP
        }

        public void Key(Keys key)
        {
            Send(0x0100, (int)key); // WM_KEYDOWN
        }

        /// <summary>Shows a form holding the controls at the screen's top-left.</summary>
        public static TestHostForm ShowWith(params GControl[] controls)
        {
            GControl.UseCompatibleTextRenderingDefault = true;
            var form = new TestHostForm { StartPosition = FormStartPosition.Manual, Location = new Point(0, 0), ClientSize = new Size(400, 300) };
            foreach (GControl c in controls)
                form.GControls.Add(c);
            form.Show();
            Application.DoEvents();
            return form;
        }
    }
}
