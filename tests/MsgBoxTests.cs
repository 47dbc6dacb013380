using System;
using System.Reflection;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Syromex.ScreenRecorder;
using Xunit;

namespace Syromex.Tests
{
    public class MsgBoxTests
    {
        /// <summary>Once the box shows, ticks its check box if asked and clicks the named button.</summary>
        static void WhenShown(string button, bool tickNoShow)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is MsgBox && form.Visible)
                    {
                        timer.Stop();
                        if (tickNoShow)
                            ((GCheckBox)Field(form, "cbNoShow")).Checked = true;
                        ((IButtonControl)Field(form, button)).PerformClick();
                        return;
                    }
                }
            };
            timer.Start();
        }

        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [Fact]
        public void ReturnsThePressedButton()
        {
            WhenShown("btn2", false);
            Assert.Equal(DialogResult.Cancel, MsgBox.Show("Continue?", MessageBoxButtons.OKCancel));
            WhenShown("btn1", false);
            Assert.Equal(DialogResult.OK, MsgBox.Show("Continue?", MessageBoxButtons.OKCancel));
        }

        [Fact]
        public void GivesBackDontShowAgain()
        {
            bool noShowAgain;
            WhenShown("btn1", true);
            Assert.Equal(DialogResult.Yes, MsgBox.Show("Again?", MessageBoxButtons.YesNo, MessageBoxIcon.Question, out noShowAgain));
            Assert.True(noShowAgain);
        }
    }
}
