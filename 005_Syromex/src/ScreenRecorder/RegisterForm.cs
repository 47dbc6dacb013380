/*
 * Implements a license registration dialog: the user enters an email and a code, which go to the
 * registration API, or unregisters an existing license. Load reads the current registration state
 * and chooses which buttons show. Buttons are paired at the same position and only one of each
 * pair is meant to show: Buy Now with UnRegister, and Free Trial with Close. Unregistering repeats
 * the same state check afterwards. The banner image is picked from the configured language when
 * the form is constructed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DrFone.Reg;
using Syromex.CBS.DrFone;
using DORLAVIO.Ctrls;
using DORLAVIO.Localization;

namespace Syromex.ScreenRecorder
{
    public class RegisterForm : GHostForm
    {
        /// <summary>
        /// Backed by int, so the four members take the values 0 to 3 in declaration order.
        /// </summary>
        public enum RegType : int
        {
            RegFromStart,     // 从起始界面注册
            RegFromCopy,    //重复拷贝
            RegFromMenu,    //主菜单
            RegFromCheck
        }

        private System.ComponentModel.IContainer components = null;
        private GLabel gLabel_Email;
        private GLabel gLabel_Code;
        private GEdit gEdit_EMail;
        private GEdit gEdit_Code;
        private GButton gButton_Register;
        private GButton gButton_Buy;
        private GButton gButton_FreeTrial;
        private GLabel gLabel_EmailHint;
        private GImage imgLogo;
        private GLinkLabel gLinkLabel_Hint;
        private GButton gButton_Close;
        private GPanel gPanel2;
        private GButton gButton_Logout;

        /// <summary>
        /// Disposes the component container only on explicit disposal, then lets the base form
        /// release its own resources.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both edit boxes share one TextChanged handler, so Register stays enabled only while both
        /// are filled. Close reuses the Free Trial handler, which just closes the form. Register
        /// starts disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.gLabel_Email = new GLabel();
            this.gLabel_Code = new GLabel();
            this.gEdit_EMail = new GEdit();
            this.gEdit_Code = new GEdit();
            this.gButton_Register = new GButton();
            this.gButton_Buy = new GButton();
            this.gButton_FreeTrial = new GButton();
            this.gLabel_EmailHint = new GLabel();
            this.imgLogo = new GImage();
            this.gLinkLabel_Hint = new GLinkLabel();
            this.gButton_Close = new GButton();
            this.gPanel2 = new GPanel();
            this.gButton_Logout = new GButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            this.SuspendLayout();
            // 
            // gLabel_Email
            // 
            this.gLabel_Email.AutoSize = true;
            this.gLabel_Email.Font = new Font("Tahoma", 8F, FontStyle.Bold);
            this.gLabel_Email.ForeColor = Color.FromArgb(71, 71, 71);
            this.gLabel_Email.Location = new Point(22, 131);
            this.gLabel_Email.Name = "gLabel_Email";
            this.gLabel_Email.Size = new Size(97, 13);
            this.gLabel_Email.TabIndex = 1;
            this.gLabel_Email.Text = "Licensed E-mail:";
            // 
            // gLabel_Code
            // 
            this.gLabel_Code.AutoSize = true;
            this.gLabel_Code.Font = new Font("Tahoma", 8F, FontStyle.Bold);
            this.gLabel_Code.ForeColor = Color.FromArgb(71, 71, 71);
            this.gLabel_Code.Location = new Point(21, 178);
            this.gLabel_Code.Name = "gLabel_Code";
            this.gLabel_Code.Size = new Size(111, 13);
            this.gLabel_Code.Text = "Registration Code:";
            // 
            // gEdit_EMail
            // 
            this.gEdit_EMail.AutoSize = false;
            this.gEdit_EMail.Font = new Font("Arial", 8F);
            this.gEdit_EMail.Location = new Point(155, 126);
            this.gEdit_EMail.Name = "gEdit_EMail";
            this.gEdit_EMail.Padding = new Padding(0, 2, 0, 0);
            this.gEdit_EMail.Size = new Size(410, 24);
            this.gEdit_EMail.SkinName = "NormalEdit";
            this.gEdit_EMail.TabStop = true;
            this.gEdit_EMail.TextChanged += new EventHandler(this.gEdit_Code_TextChanged);
            this.gEdit_EMail.KeyDown += new KeyEventHandler(this.gEdit_EMail_KeyDown);
            this.gEdit_EMail.Leave += new EventHandler(this.gEdit_EMail_Leave);
            // 
            // gEdit_Code
            // 
            this.gEdit_Code.Font = new Font("Arial", 8F);
            this.gEdit_Code.Location = new Point(155, 173);
            this.gEdit_Code.Name = "gEdit_Code";
            this.gEdit_Code.Padding = new Padding(0, 2, 0, 0);
            this.gEdit_Code.Size = new Size(410, 26);
            this.gEdit_Code.SkinName = "NormalEdit";
            this.gEdit_Code.TabIndex = 1;
            this.gEdit_Code.TabStop = true;
            this.gEdit_Code.TextChanged += new EventHandler(this.gEdit_Code_TextChanged);
            // 
            // gButton_Register
            // 
            this.gButton_Register.Enabled = false;
            this.gButton_Register.Location = new Point(24, 215);
            this.gButton_Register.Name = "gButton_Register";
            this.gButton_Register.Size = new Size(120, 28);
            this.gButton_Register.TabIndex = 2;
            this.gButton_Register.Text = "Register";
            this.gButton_Register.Click += new EventHandler(this.gButton_Register_Click);
            // 
            // gButton_Buy
            // 
            this.gButton_Buy.BackgroundSkin = "ButtonWhite";
            this.gButton_Buy.Location = new Point(314, 215);
            this.gButton_Buy.Name = "gButton_Buy";
            this.gButton_Buy.Size = new Size(120, 28);
            this.gButton_Buy.TabIndex = 3;
            this.gButton_Buy.Text = "Buy Now";
            this.gButton_Buy.Click += new EventHandler(this.gButton_Buy_Click);
            // 
            // gButton_FreeTrial
            // 
            this.gButton_FreeTrial.BackgroundSkin = "ButtonWhite";
            this.gButton_FreeTrial.Font = new Font("Tahoma", 9F, FontStyle.Bold);
            this.gButton_FreeTrial.Location = new Point(445, 215);
            this.gButton_FreeTrial.Name = "gButton_FreeTrial";
            this.gButton_FreeTrial.Size = new Size(120, 28);
            this.gButton_FreeTrial.TabIndex = 4;
            this.gButton_FreeTrial.Text = "Free Trial";
            this.gButton_FreeTrial.Click += new EventHandler(this.gButton_FreeTrial_Click);
            // 
            // gLabel_EmailHint
            // 
            this.gLabel_EmailHint.AutoSize = true;
            this.gLabel_EmailHint.ForeColor = Color.Red;
            this.gLabel_EmailHint.Location = new Point(161, 154);
            this.gLabel_EmailHint.Name = "gLabel_EmailHint";
            this.gLabel_EmailHint.Size = new Size(121, 14);
            this.gLabel_EmailHint.TabIndex = 6;
            this.gLabel_EmailHint.Text = "Invalid email address!";
            this.gLabel_EmailHint.Visible = false;
            // 
            // imgLogo
            // 
            this.imgLogo.Location = new Point(10, 6);
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.Size = new Size(483, 94);
            this.imgLogo.SkinName = "ImgBanner";
            // 
            // gLinkLabel_Hint
            // 
            this.gLinkLabel_Hint.ActiveLinkColor = Color.FromArgb(5, 91, 169);
            this.gLinkLabel_Hint.AutoHeight = true;
            this.gLinkLabel_Hint.Font = new Font("Tahoma", 9.75F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.gLinkLabel_Hint.ForeColor = Color.FromArgb(71, 71, 71);
            this.gLinkLabel_Hint.LinkColor = Color.FromArgb(46, 128, 203);
            this.gLinkLabel_Hint.Location = new Point(22, 258);
            this.gLinkLabel_Hint.Name = "gLinkLabel_Hint";
            this.gLinkLabel_Hint.Size = new Size(543, 34);
            this.gLinkLabel_Hint.TabIndex = 5;
            this.gLinkLabel_Hint.TabStop = true;
            this.gLinkLabel_Hint.Text = "<b>Note:</b>: Files found by the unregistered version cannot be recovered. If you have any problems with the registration code and the software, please visit:  <a>Support</a>";
            this.gLinkLabel_Hint.UseCompatibleTextRendering = true;
            this.gLinkLabel_Hint.VisitedLinkColor = Color.FromArgb(46, 128, 203);
            this.gLinkLabel_Hint.LinkClicked += new GLinkLabelLinkClickedEventHandler(this.gLinkLabel_Hint_LinkClicked);
            // 
            // gButton_Close
            // 
            this.gButton_Close.DialogResult = DialogResult.Cancel;
            this.gButton_Close.Location = new Point(445, 215);
            this.gButton_Close.Name = "gButton_Close";
            this.gButton_Close.Size = new Size(120, 28);
            this.gButton_Close.TabIndex = 2;
            this.gButton_Close.Text = "Close";
            this.gButton_Close.Click += new EventHandler(this.gButton_FreeTrial_Click);
            // 
            // gPanel2
            // 
            this.gPanel2.BackColor = Color.FromArgb(230, 230, 230);
            this.gPanel2.Location = new Point(0, 105);
            this.gPanel2.Name = "gPanel2";
            this.gPanel2.Size = new Size(603, 1);
            this.gPanel2.TabIndex = 7;
            this.gPanel2.UseWaitCursor = true;
            // 
            // gButton_Logout
            // 
            this.gButton_Logout.Location = new Point(314, 215);
            this.gButton_Logout.Name = "gButton_Logout";
            this.gButton_Logout.Size = new Size(120, 28);
            this.gButton_Logout.TabIndex = 8;
            this.gButton_Logout.Text = "UnRegister";
            this.gButton_Logout.Click += new EventHandler(this.btnUnreg_Click);
            // 
            // RegisterForm
            // 
            this.AutoScaleDimensions = new SizeF(7F, 14F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(604, 337);
            this.Font = new Font("Tahoma", 9F);
            this.ForeColor = Color.FromArgb(64, 64, 64);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.GControls.Add(this.gLabel_Email);
            this.GControls.Add(this.gLabel_Code);
            this.GControls.Add(this.gEdit_EMail);
            this.GControls.Add(this.gEdit_Code);
            this.GControls.Add(this.gButton_Register);
            this.GControls.Add(this.gButton_Buy);
            this.GControls.Add(this.gButton_FreeTrial);
            this.GControls.Add(this.gLabel_EmailHint);
            this.GControls.Add(this.imgLogo);
            this.GControls.Add(this.gLinkLabel_Hint);
            this.GControls.Add(this.gButton_Close);
            this.GControls.Add(this.gPanel2);
            this.GControls.Add(this.gButton_Logout);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RegisterForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SkinName = "TrialHintForm";
            this.StartPosition = FormStartPosition.CenterParent;
            this.LanguageChanged += new EventHandler(this.RegisterForm_LanguageChanged);
            this.Load += new EventHandler(this.RegisterForm_Load);
            this.PreviewKeyDown += new PreviewKeyDownEventHandler(this.RegisterForm_PreviewKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Layout must exist before the banner is assigned, so InitializeComponent runs first.
        /// </summary>
        public RegisterForm()
        {
            InitializeComponent();
            // Any language id not listed below keeps the default banner; for example "DEU" gives
            // Water30_DE.png under the startup folder's Skin\Default directory.
            var logoName = "Water30";
            if (Configs.Instance.LangId == "ARA")
            {
                logoName = "Water30_ARG";
            }
            else if (Configs.Instance.LangId == "DEU")
            {
                logoName = "Water30_DE";
            }
            else if (Configs.Instance.LangId == "ESP")
            {
                logoName = "Water30_ESP";
            }
            else if (Configs.Instance.LangId == "FRA")
            {
                logoName = "Water30_FR";
            }
            else if (Configs.Instance.LangId == "ITA")
            {
                logoName = "Water30_ITA";
            }
            else if (Configs.Instance.LangId == "JPN")
            {
                logoName = "Water30_JPN";
            }
            else if (Configs.Instance.LangId == "NLD")
            {
                logoName = "Water30_NLD";
            }
            else if (Configs.Instance.LangId == "PTG")
            {
                logoName = "Water30_PTG";
            }
            //设置标签图片
            var styPath = string.Format(@"\Skin\Default\{0}.png", logoName);
            // GDI+ opens the path itself, so the separators are made the system's (a no-op on Windows).
            string logoPath = (System.Windows.Forms.Application.StartupPath + styPath).Replace('\\', System.IO.Path.DirectorySeparatorChar);
            // Image.FromFile throws if the file is absent, so every banner named above must ship
            // with the skin.
            this.imgLogo.Image = Image.FromFile(logoPath);
        }

        /// <summary>
        /// True when the text holds an "@": "a@b" passes, "ab" fails. Nothing else about the
        /// address is checked.
        /// </summary>
        private bool EMailInvalid(string email)
        {
            return email.Contains("@");
        }

        /// <summary>
        /// Runs when focus leaves the email box. An empty box is allowed here and is handled at
        /// Register instead.
        /// </summary>
        private void gEdit_EMail_Leave(object sender, EventArgs e)
        {
            gLabel_EmailHint.Visible = false;
            if (gEdit_EMail.Text != string.Empty && !this.EMailInvalid(gEdit_EMail.Text))
            {
                gLabel_EmailHint.Visible = true;
                // Typing in either box re-runs the shared TextChanged handler, which re-enables
                // Register.
                gButton_Register.Enabled = false;
            }
        }

        private void gButton_FreeTrial_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Enter moves to the code box instead of submitting.
        /// </summary>
        private void gEdit_EMail_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                gEdit_Code.Focus();
            }
        }

        private void RegisterForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }

        /// <summary>
        /// Checks run in order: empty email, then empty code, then a missing "@". Each stops at the
        /// first problem and puts focus where the user must act.
        /// </summary>
        private void gButton_Register_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(gEdit_EMail.Text))
            {
                // An empty email only gets focus. No hint or message is shown.
                this.gLabel_EmailHint.Visible = false;
                gEdit_EMail.Focus();
                return;
            }
            if (string.IsNullOrEmpty(gEdit_Code.Text))
            {
                MsgBox.ShowWarn(ML.GetText("INF_CodeIsEmpty"));

                gEdit_Code.Focus();
                return;
            }
            else if (!EMailInvalid(gEdit_EMail.Text))
            {
                gEdit_EMail.Focus();
                gEdit_EMail.SelectAll();
                gLabel_EmailHint.Visible = true;
                return;
            }
            gLabel_EmailHint.Visible = false;
            // Trimming happens only after validation, so leading or trailing spaces pass the
            // checks and are then stripped before submission.
            var email = this.gEdit_EMail.Text.Trim();
            var code = this.gEdit_Code.Text.Trim();

            if (DrFoneProductReg.DoRegistration(email, string.Empty, code))
            {
                MsgBox.ShowInfo(ML.GetText("INF_RegSucess"));
                //打开注册跳转页面
                var url = CustomizeClient.RegisterJumpPage;
                CustomizeClient.OpenUrl(url, true);

                // Setting DialogResult closes the form when it was shown modally and reports
                // success to the caller.
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                MsgBox.ShowWarn(ML.GetText("INF_RegFail"));
                // The code stays selected so a retry overwrites it in one step.
                gEdit_Code.Focus();
                gEdit_Code.SelectAll();
            }
        }
        private void gEdit_Code_TextChanged(object sender, EventArgs e)
        {
            gButton_Register.Enabled =
                !(string.IsNullOrEmpty(gEdit_EMail.Text) || string.IsNullOrEmpty(gEdit_Code.Text));
        }

        /// <summary>
        /// The order page comes from client settings. When that is empty, a fallback address is
        /// built from the product id with the m=db mode.
        /// </summary>
        private void gButton_Buy_Click(object sender, EventArgs e)
        {
            string pid = CustomizeClient.PID;
            string url = CustomizeClient.OrderPage;
            if (string.IsNullOrEmpty(url))
            {
                url = string.Format("http://cbs.syromex.com/go.php?pid={0}&m=db", pid);
            }

            CustomizeClient.OpenUrl(url, false);
        }

        /// <summary>
        /// A registered install shows its stored email and code read-only and offers only Close and
        /// UnRegister. Otherwise Free Trial replaces Close in their shared slot.
        /// </summary>
        private void RegisterForm_Load(object sender, EventArgs e)
        {
            if (DrFoneProductReg.Registered)
            {
                gEdit_EMail.Text = DrFoneProductReg.Email;
                gEdit_Code.Text = DrFoneProductReg.RegCode;
                gButton_Register.Visible = false;
                gEdit_EMail.Enabled = false;
                gEdit_Code.Enabled = false;
                this.gButton_Buy.Visible = false;
                gButton_Register.Visible = false;
                gButton_FreeTrial.Visible = false;
                this.gButton_Close.Visible = true;
                this.gButton_Logout.Visible = true;
            }
            else
            {
                gButton_FreeTrial.Visible = true;
                this.gButton_Close.Visible = false;
                this.gButton_Logout.Visible = false;
            }
            // Runs in both branches, replacing the designer text with the localized tip.
            gLinkLabel_Hint.Text = ML.GetText("INF_RegedTips");
        }

        /// <summary>
        /// Moves the control right to left if it lies further left. For example, with Left 10, left
        /// 25 and Width 100 it ends at Left 25 and Width 85, keeping the right edge. Returns true
        /// only when the width was adjusted, so a pure move returns false.
        /// </summary>
        protected bool DoAdjust(GTextBox ctrl, int left, bool adjustWidth = false)
        {
            bool result = ctrl.Left < left;
            if (result)
            {
                int diff = ctrl.Left;
                ctrl.Left = left;
                if (adjustWidth)
                {
                    ctrl.Width = ctrl.Width - (ctrl.Left - diff);
                    return true;
                }
            }

            return false;
        }

        private void RegisterForm_LanguageChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Same fallback scheme as Buy Now, but with the support page setting and the m=dh mode.
        /// </summary>
        private void gLinkLabel_Hint_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            //pid
            string pid = CustomizeClient.PID;

            string url = CustomizeClient.SupportPage;
            if (string.IsNullOrEmpty(url))
            {
                url = string.Format("http://cbs.syromex.com/go.php?pid={0}&m=dh", pid);
            }

            CustomizeClient.OpenUrl(url, false);
        }

        /// <summary>
        /// Registration state is re-read after unregistering, because the call itself reports
        /// nothing.
        /// </summary>
        private void btnUnreg_Click(object sender, EventArgs e)
        {
            DrFoneProductReg.DoUnregistered();
            // If the license is still registered, the read-only layout from Load is kept.
            if (DrFoneProductReg.Registered)
            {
                gEdit_EMail.Text = DrFoneProductReg.Email;
                gEdit_Code.Text = DrFoneProductReg.RegCode;
                gButton_Register.Visible = false;
                gEdit_EMail.Enabled = false;
                gEdit_Code.Enabled = false;
                this.gButton_Buy.Visible = false;
                gButton_Register.Visible = false;
                gButton_FreeTrial.Visible = false;
                this.gButton_Close.Visible = true;
                this.gButton_Logout.Visible = true;
                return;
            }
            // The entry fields are re-enabled and cleared for a fresh registration. The later
            // assignments leave Close visible together with Free Trial.
            gButton_FreeTrial.Visible = true;
            this.gButton_Close.Visible = false;
            this.gButton_Logout.Visible = false;
            gButton_Register.Visible = true;
            gEdit_EMail.Enabled = true;
            gEdit_Code.Enabled = true;
            this.gButton_Buy.Visible = true;
            gButton_Register.Visible = true;
            gButton_FreeTrial.Visible = true;
            this.gButton_Close.Visible = true;
            this.gEdit_EMail.Clear();
            this.gEdit_Code.Clear();

        }
    }
}
