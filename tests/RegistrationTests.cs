/*
 * Each test builds an English main window and starts a 50 ms timer that, whenever a MsgBox is
 * visible, records its message text and clicks its first button. Modal boxes raised by the code
 * under test therefore close by themselves, and the tests compare the recorded texts against
 * localized strings. The register test fills the registration form and calls its non-public click
 * handler directly. The callback test feeds Warning and Quit to CBSManager and counts
 * UnRegistered, and the trial test clicks each trial-hint button once it shows. Dispose stops the
 * timer and disposes the main window.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Localization;
using DrFone.Reg;
using Syromex.CBS;
using Syromex.ScreenRecorder;
using Xunit;
using static Syromex.Tests.TestForms;

namespace Syromex.Tests
{
    /// <summary>Registration, the trial hint and the licence check's answer, against the licence stand-in that refuses.</summary>
    public class RegistrationTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so every test gets its own main window,
        /// message list and timer.
        /// </summary>
        readonly MainForm mainForm = Program.Start(new[] { "-L", "ENG" });
        readonly List<string> messages = new List<string>();
        readonly Timer dismiss = new Timer { Interval = 50 };

        public RegistrationTests()
        {
            // Every message box that shows is read and closed.
            dismiss.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    // Only a visible box is read, so its label already holds the text.
                    if (form is MsgBox && form.Visible)
                    {
                        messages.Add(Field<GBoldLabel>(form, "lblMessage").LabelText);
                        Field<IButtonControl>(form, "btn1").PerformClick();
                        // At most one box is handled per tick, and a box that opens right after is
                        // picked up on a later tick.
                        return;
                    }
                }
            };
            dismiss.Start();
        }

        public void Dispose()
        {
            dismiss.Dispose();
            mainForm.Dispose();
            Global.MainForm = null;
        }

        /// <summary>
        /// RegisterForm's constructor reads its banner from Application.StartupPath, which under the
        /// test runner is the runner's folder: the form is built by its base constructor and its own
        /// InitializeComponent, without the banner.
        /// </summary>
        static RegisterForm WithoutBanner()
        {
            var form = (RegisterForm)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(RegisterForm));
            // Invoking a ConstructorInfo on an existing object runs that constructor on the
            // object, so GHostForm's setup happens before InitializeComponent creates the
            // controls.
            typeof(GHostForm).GetConstructor(Type.EmptyTypes).Invoke(form, null);
            typeof(RegisterForm).GetMethod("InitializeComponent", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, null);
            return form;
        }

        [Fact]
        public void RegisterChecksInOrderAndTheRefusalLeavesItUnregistered()
        {
            using (var form = WithoutBanner())
            {
                form.Show();
                var hint = Field<GLabel>(form, "gLabel_EmailHint");
                Action<string, string> register = (email, code) =>
                {
                    Field<GEdit>(form, "gEdit_EMail").Text = email;
                    Field<GEdit>(form, "gEdit_Code").Text = code;
                    // The handler is non-public, so it is reached by reflection with the form as
                    // sender.
                    form.GetType().GetMethod("gButton_Register_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
                };
                // Empty email and code raise no box at all.
                register("", "");
                Assert.Empty(messages);
                // An email with an empty code gives exactly the code-is-empty message.
                register("user", "");
                Assert.Equal(new[] { ML.GetText("INF_CodeIsEmpty") }, messages);
                // A code with the email "user" shows the email hint and adds no box.
                register("user", "ABCD-1234");
                Assert.True(hint.Visible);
                Assert.Single(messages);
                // A well-formed address reaches the licence check, which refuses, so the second
                // message is the failure text, the hint hides and nothing is registered.
                register("user@example.com", "ABCD-1234");
                Assert.Equal(ML.GetText("INF_RegFail"), messages[1]);
                Assert.False(hint.Visible);
                Assert.False(DrFoneProductReg.Registered);
            }
        }

        [Fact]
        public void QuitUnregistersAndWarningOnlyWarns()
        {
            int unregistered = 0;
            EventHandler count = (s, e) => unregistered++;
            CBSManager.UnRegistered += count;
            try
            {
                // Warning only shows its message, leaving the UnRegistered count at zero.
                CBSManager.CBSRegCheckCallBack(RegCheckResult.Warning, "");
                Assert.Equal(new[] { ML.GetText("INF_CheckWarnMessage") }, messages);
                Assert.Equal(0, unregistered);
                // Quit shows its own message and raises UnRegistered once.
                CBSManager.CBSRegCheckCallBack(RegCheckResult.Quit, "");
                Assert.Equal(ML.GetText("INF_CheckQuitMessage"), messages[1]);
                Assert.Equal(1, unregistered);
                Assert.False(DrFoneProductReg.Registered);
            }
            finally
            {
                // UnRegistered is static, so a handler left attached would keep counting during
                // later tests.
                CBSManager.UnRegistered -= count;
            }
        }

        [Theory]
        [InlineData("btnBuyNow", DialogResult.OK, TrailFormDialog.Buy)]
        [InlineData("btnRegister", DialogResult.OK, TrailFormDialog.Register)]
        [InlineData("btnContinue", DialogResult.Cancel, TrailFormDialog.None)]
        public void TrialHintAnswersWithItsButton(string button, DialogResult result, TrailFormDialog choice)
        {
            using (var trail = new WAFTrailForm())
            {
                // The click is made in Shown because ShowDialog does not return until a button
                // closes the form. Continue answers Cancel with no choice.
                trail.Shown += (s, e) => Field<GButton>(trail, button).PerformClick();
                Assert.Equal(result, trail.ShowDialog());
                Assert.Equal(choice, trail.TrailFormDialogResult);
            }
        }
    }
}
