using System;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Syromex.ScreenRecorder;
using Xunit;
using static Syromex.Tests.TestForms;

namespace Syromex.Tests
{
    public class MsgBoxTests
    {
        /// <summary>Once the box shows, ticks its check box if asked and clicks the named button.</summary>
        static void WhenShown(string button, bool tickNoShow)
        {
            TestForms.WhenShown<MsgBox>(box =>
            {
                if (tickNoShow)
                    Field<GCheckBox>(box, "cbNoShow").Checked = true;
                Field<IButtonControl>(box, button).PerformClick();
            });
        }

        [Fact]
        public void ReturnsThePressedButton()
        {
            WhenShown("btn2", false);
            Assert.Equal(DialogResult.Cancel, MsgBox.Show("Continue?", MessageBoxButtons.OKCancel));
            WhenShown("btn1", false);
            Assert.Equal(DialogResult.OK, MsgBox.Show("Continue?", MessageBoxButtons.OKCancel));
            // A bold tag left open gives no label to end the text on; the box still shows.
            WhenShown("btn1", false);
            Assert.Equal(DialogResult.OK, MsgBox.Show("<b>Continue?", MessageBoxButtons.OKCancel));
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
