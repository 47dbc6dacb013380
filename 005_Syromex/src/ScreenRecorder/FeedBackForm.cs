/*
 * Collects a reply address and message in a modal feedback dialog, validates them, and hands them
 * to a separate FeedBack.exe found beside the application. ShowFeedBack opens the form modally.
 * btnSend_Click validates the input and sets DialogResult to OK, which closes the form.
 * FeedBackForm_FormClosing then runs DoSubmit for that OK result only. Any other way of closing,
 * such as Escape, sends nothing, and ShowFeedBack returns false. The text-changed and leave
 * handlers hide or show the red tip labels, and btnSend_Click shows them again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using DORLAVIO.Ctrls;
using DORLAVIO.Core;
using DORLAVIO.Localization;
using DrFone.Reg;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms.VisualStyles;
using System.Net.NetworkInformation;

namespace Syromex.ScreenRecorder
{
    public partial class FeedBackForm : GHostForm
    {
        private struct EmailInfo
        {
            public string subject;
            public string content;
            public string affixPath;
        }

        /// <summary>
        /// When bStar is true, lblRate takes the place of the title and tip; it is moved up to the
        /// title's Top, from 51 to 24 in the designer layout.
        /// </summary>
        public FeedBackForm(bool bStar)
        {
            InitializeComponent();

            lblRate.Visible = bStar;
            lbContentTitle.Visible = !bStar;
            lbContentTip.Visible = !bStar;
            lblRate.Top = lbContentTitle.Top;

        }

        public static bool ShowFeedBack(bool bStar)
        {
            // The using block disposes the form after the dialog returns, so callers get only the
            // bool and cannot read Email afterwards.
            using (FeedBackForm feedback = new FeedBackForm(bStar))
                return (feedback.ShowDialog(Global.MainForm)== DialogResult.OK);
        }

        private void FeedBackForm_Load(object sender, EventArgs e)
        {
            Text = "";
            // When the registration already supplies an email, focus goes straight to the content
            // box.
            txtEmail.Text = DrFoneProductReg.Email;

            if (this.Parent == null)
            {
                this.StartPosition = FormStartPosition.CenterScreen;
            }

            if (txtEmail.Text != "")
            {
                txtContent.Focus();
            }

            // These run at load so the tip and the second checkbox sit 6 pixels right of their
            // auto-sized neighbours, whatever widths those got.
            lbContentEmptyTip.Left = lbContent.Left + lbContent.Width + 6;
            chkDBSend.Left = chkLogSend.Left + chkLogSend.Width + 6;
            btnSend.Height = 28;
        }

        public static string LogFilePath
        {
            // Same folder that DoSubmit passes with -A.
            get { return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Log"); }
        }

        public string Email
        {
            get { return txtEmail.Text; }
        }

        private void FeedBackForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Runs after btnSend_Click has set OK, since that assignment is what closes the modal
            // form.
            if (DialogResult == DialogResult.OK)
                DoSubmit();
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Checks run in order: empty email, email without "@", then empty content. The first
            // failure shows its tip, returns, and leaves DialogResult unset.
            if (txtEmail.Text.Trim().Length == 0)
            {
                txtEmail.Focus();
                lbEmailTip.Visible = true;
                return;
            }

            if (!EmailIsValid())
            {
                lbEmailTip.Visible = true;
                txtEmail.Focus();
                txtEmail.SelectAll();
                // The pink background stays until txtEmail_TextChanged resets it to white.
                txtEmail.BackColor = Color.FromArgb(255, 182, 193);
                return;
            }

            lbEmailTip.Visible = false;

            if (txtContent.Text.Trim().Length == 0)
            {
                lbContentEmptyTip.Visible = true;
                lbContentEmptyTip.Focus();
                return;
            }
            
            DialogResult = DialogResult.OK;
        }

        void DoSubmit()
        {
            string strDir = Path.GetDirectoryName(Application.ExecutablePath);

            string feedBackfilePath = Path.Combine(strDir, "FeedBack.exe");

            string logFilePath = Path.Combine(strDir, "Log");

            // If FeedBack.exe or the Log folder is missing, nothing is sent and no error is shown.
            if (File.Exists(feedBackfilePath) && Directory.Exists(logFilePath))
            {
                try
                {
                    string email = DrFoneProductReg.Email;
                    string from = txtEmail.Text.Trim();
                    string contact = string.Format("Content:{0};Phone Model:{1};Phone Systems:{2}", txtContent.Text.Trim(), "", "");
                    int productId = Convert.ToInt32(Syromex.CBS.DrFone.CustomizeClient.PID);
                    // The product id is an integer and needs no quoting. Every text value goes
                    // through QuoteArgument. The log folder is sent only when "Attach the log file"
                    // is ticked; otherwise -A is empty.
                    string args = string.Format("-S {0} -C {1} -A {2} -E {3} -P {4}", QuoteArgument(from), QuoteArgument(contact), QuoteArgument(chkLogSend.Checked ? logFilePath : ""), QuoteArgument(email), productId);

                    ProcessStartInfo start = new ProcessStartInfo(feedBackfilePath, args);
                    start.UseShellExecute = false;
                    start.RedirectStandardInput = true;
                    start.RedirectStandardError = true;
                    start.RedirectStandardOutput = true;
                    start.CreateNoWindow = true;
                    start.WindowStyle = ProcessWindowStyle.Hidden;
                    // The process is not waited on. Start failures, and a PID that cannot be
                    // converted, are traced and otherwise dropped.
                    Process.Start(start);
                }
                catch (System.Exception e)
                {
                    Trace.WriteLine("DoSubmit : " + e.Message);
                    return;
                }
            }
        }

        /// <summary>
        /// Wraps a value in double quotes, using the Windows argument rules so the child gets it
        /// back unchanged. A backslash run is doubled and escaped before a quote and doubled before
        /// the closing quote; elsewhere it is kept as is. For example, a\"b becomes "a\\\"b", and
        /// C:\Log\ becomes "C:\Log\\".
        /// </summary>
        static string QuoteArgument(string value)
        {
            if (value == null)
                value = "";

            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    sb.Append('\\', backslashes * 2 + 1);
                    sb.Append('"');
                }
                else
                {
                    sb.Append('\\', backslashes);
                    sb.Append(c);
                }
                backslashes = 0;
            }
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }

        void ToSucceedPage(object sender, EventArgs args)
        {
            if (base.InvokeRequired)
            {
                EventHandler evt = new EventHandler(ToSucceedPage);
                base.Invoke(evt);
            }
        }

        bool EmailIsValid()
        {
            // Valid means only that the text contains "@".
            return txtEmail.Text.Contains("@");
        }

        void ToErrorPage(object sender, EventArgs args)
        {
            if (base.InvokeRequired)
            {
                EventHandler evt = new EventHandler(ToErrorPage);
                base.Invoke(evt);
            }
        }

        private void FeedBackForm_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                this.Close();
            }
        }

        private void txtEmail_TextChanged(object sender, EventArgs e)
        {
            txtEmail.BackColor = Color.White;
            lbEmailTip.Visible = false;
            lbContentEmptyTip.Visible = false;
        }

        private void txtEmail_Leave(object sender, EventArgs e)
        {
            // An empty address is not flagged here; btnSend_Click flags it on submit.
            lbEmailTip.Visible = !string.IsNullOrEmpty(txtEmail.Text) && !EmailIsValid();
        }

        private void txtContent_TextChanged(object sender, EventArgs e)
        {
            // While the box has focus the tip stays hidden, so it can appear only when the text
            // changes without the user typing in it.
            lbContentEmptyTip.Visible = !txtContent.Focused && txtContent.Text.Trim().Length == 0;
        }
    }
}
