/*
 * Tests for the feedback dialog. One test clicks Send on the form directly and checks which tips
 * show at each step: an empty email, a malformed one, then a valid one with empty content. The
 * other runs FeedbackDriver as its own process. It then reads the single message file written to
 * the Outbox folder beside the test assembly.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Syromex.ScreenRecorder;
using Xunit;
using static Syromex.Tests.TestForms;

namespace Syromex.Tests
{
    public class FeedbackTests
    {
        [Fact]
        public void SendChecksTheEmailBeforeTheContent()
        {
            GControl.UseCompatibleTextRenderingDefault = true;
            using (var form = new FeedBackForm(false))
            {
                form.Show();
                var email = Field<GTextBox>(form, "txtEmail");
                var emailTip = Field<GLabel>(form, "lbEmailTip");
                var contentTip = Field<GLabel>(form, "lbContentEmptyTip");
                var send = Field<IButtonControl>(form, "btnSend");

                email.Text = "";
                send.PerformClick();
                Assert.True(emailTip.Visible);
                Assert.False(contentTip.Visible);
                // An empty email shows the tip but does not turn the box pink; only the malformed
                // address below does.
                Assert.NotEqual(Color.FromArgb(255, 182, 193).ToArgb(), email.BackColor.ToArgb());

                email.Text = "user.example.com";
                send.PerformClick();
                Assert.True(emailTip.Visible);
                Assert.Equal(Color.FromArgb(255, 182, 193).ToArgb(), email.BackColor.ToArgb());

                email.Text = "user@example.com";
                send.PerformClick();
                Assert.False(emailTip.Visible);
                // Once the email is valid the content check runs, and the empty content keeps the
                // dialog open with no result.
                Assert.True(contentTip.Visible);
                Assert.Equal(DialogResult.None, form.DialogResult);
            }
        }

        [Fact]
        public void ValidSubmitFromTheMainWindowReachesTheUploaderIntact()
        {
            string dir = Path.GetDirectoryName(typeof(FeedbackTests).Assembly.Location);
            string outbox = Path.Combine(dir, "Outbox");
            // Removing old output means any file found afterwards comes from this run.
            if (Directory.Exists(outbox))
                Directory.Delete(outbox, true);
            // The content mixes quotes, backslashes (one right before a quote), a double space and
            // a CRLF, so any escaping or trimming on the way shows up.
            const string content = "He said \"it ends in C:\\Log\\\"; see  there\r\nSecond line";

            // The driver runs under mono in the test folder, with its inputs passed as environment
            // variables.
            var start = new ProcessStartInfo("mono", "FeedbackDriver.exe") { WorkingDirectory = dir, UseShellExecute = false };
            start.EnvironmentVariables["FEEDBACK_EMAIL"] = "user@example.com";
            start.EnvironmentVariables["FEEDBACK_CONTENT"] = content;
            using (Process driver = Process.Start(start))
            {
                // It gets 60 seconds and is killed if it has not exited by then.
                bool exited = driver.WaitForExit(60000);
                if (!exited)
                    driver.Kill();
                Assert.True(exited && driver.ExitCode == 0, "the driver did not send and close the dialog");
            }
            string[] messages = new string[0];
            // Polls up to 100 times, 100 ms apart, for the message file to appear.
            for (int i = 0; i < 100 && messages.Length == 0; i++, Thread.Sleep(100))
                messages = Directory.Exists(outbox) ? Directory.GetFiles(outbox) : messages;

            // Assert.Single also fails if more than one file was written.
            string message = File.ReadAllText(Assert.Single(messages));
            Assert.Contains("From: user@example.com\n", message);
            Assert.Contains("ProductId: 5118\n", message);
            Assert.Contains("LogFolder: " + Path.Combine(dir, "Log") + "\n", message);
            // The rich-edit engine reads multi-line text back with CR line ends.
            Assert.EndsWith("Content:\nContent:" + content.Replace("\r\n", "\r") + ";Phone Model:;Phone Systems:\n", message);
        }
    }
}
