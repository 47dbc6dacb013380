/*
 * A separate executable for the feedback test. A timer polls the open forms for the feedback
 * dialog. When it finds the dialog, it fills the private text boxes from environment variables and
 * clicks Send through reflection. The exit code tells the calling test whether that happened.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Syromex.ScreenRecorder;

namespace Syromex.Tests.FeedbackDriver
{
    /// <summary>
    /// Starts the app as Program.Main does, clicks the main window's Feedback entry, fills the form
    /// from FEEDBACK_EMAIL and FEEDBACK_CONTENT and presses Send; exits 0 once the dialog has closed.
    /// </summary>
    static class Driver
    {
        static object Field(object owner, string name)
        {
            // Reads a private instance field by name; if no such field exists, GetField gives null
            // and this throws.
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        [STAThread]
        static int Main()
        {
            MainForm mainForm = Program.Start(new[] { "-L", "ENG", "-S", "true" });
            mainForm.Show();
            bool sent = false;
            // A Windows Forms timer ticks on the UI thread, so it can touch the dialog directly.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is FeedBackForm && form.Visible)
                    {
                        // The timer is stopped first, so the dialog is filled and sent only once.
                        timer.Stop();
                        ((GTextBox)Field(form, "txtEmail")).Text = Environment.GetEnvironmentVariable("FEEDBACK_EMAIL");
                        ((GTextBox)Field(form, "txtContent")).Text = Environment.GetEnvironmentVariable("FEEDBACK_CONTENT");
                        ((IButtonControl)Field(form, "btnSend")).PerformClick();
                        sent = true;
                        return;
                    }
                }
            };
            timer.Start();
            ((ToolStripMenuItem)Field(mainForm, "menuFeedback")).PerformClick();
            mainForm.Dispose();
            // The exit code is 0 only if the dialog was found and Send pressed; FeedbackTests
            // checks for 0.
            return sent ? 0 : 1;
        }
    }
}
