/*
 * A WinForms control that shows three connection steps as pictures under captions, with a
 * language-specific third picture and a tip line that alternates between two texts. The
 * constructor builds the controls, swaps fonts for Chinese and Japanese, chooses the picture and
 * the button width for the language, then pins sizes and positions. LoadXml must be called to fill
 * the captions and both tips; until then the tip fields keep their initial value. While the
 * control is visible a timer alternates the tip, and either connect button queues a tracking event
 * on the thread pool and opens a URL.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using Syromex.CBS.DrFone;
using Syromex.ScreenRecorder.Properties;

namespace Syromex.ScreenRecorder
{
    public class iOS7WizardControl : UserControl
    {
        private IContainer components;
        private PictureBox pictureBox1;
        private PictureBox pictureBox2;
        private PictureBox pbImg;
        private Button btnConnect;
        private Label lblDesc1;
        private Label lblDesc2;
        private Label lblDesc3;
        private Label lblDesc4;
        private System.Windows.Forms.Timer tm;
        /// <summary>
        /// True means the next tick shows tips1. After showing, the 10 s tick rewrites tips1, so
        /// tips2 first appears at 20 s.
        /// </summary>
        private bool first = true;
        private Button btnConnectLong;
        private string tips1 = string.Empty;
        private string tips2 = string.Empty;

        public iOS7WizardControl()
        {
            InitializeComponent();
            if (PlatformUtils.InputLanguage == "CHS" || PlatformUtils.InputLanguage == "CHT")
            {
                Global.SetControlNewFont(this.lblDesc1, true);
                Global.SetControlNewFont(this.lblDesc2, true);
                Global.SetControlNewFont(this.lblDesc3, true);
                Global.SetControlNewFont(this.lblDesc4, true);
                Global.SetControlNewFont(this.btnConnect, true);
            }
            // Any exception from the Japanese font calls is swallowed, so construction continues
            // with the designer fonts.
            if (CustomizeClient.LanguageCode == LanguageCode.JPN)
            {
                try
                {
                    Global.SetControlNewFontJp(this.lblDesc1, true);
                    Global.SetControlNewFontJp(this.lblDesc2, true);
                    Global.SetControlNewFontJp(this.lblDesc3, true);
                    Global.SetControlNewFontJp(this.lblDesc4, true);
                    Global.SetControlNewFontJp(this.btnConnect, true);
                }
                catch
                {
                }
            }
            LoadImge();
            // Runs after LoadImge and reapplies fixed pixel sizes, putting the tip label on the
            // same row as the buttons (318 vs 321).
            this.Size = new System.Drawing.Size(738, 366);
            pictureBox1.Size = new System.Drawing.Size(230, 250);
            pictureBox2.Size = new System.Drawing.Size(230, 250);
            pbImg.Size = new System.Drawing.Size(230, 250);
            btnConnectLong.Size = new System.Drawing.Size(175, 32);
            btnConnect.Size = new System.Drawing.Size(141, 32);
            lblDesc4.Top = 318;
            btnConnectLong.Top = 321;
            btnConnect.Top = 321;
        }

        public void LoadXml()
        {
            this.lblDesc1.Text = Global.GetStrings("INF_Connect1");
            string tmp = Global.GetStrings("INF_Connect2");
            // Replace is case-sensitive and changes every occurrence of "Screen" in the second
            // caption.
            this.lblDesc2.Text = tmp.Replace("Screen", "AirPlay");
            this.lblDesc3.Text = Global.GetStrings("INF_Connect4");
            this.btnConnect.Text = Global.GetStrings("INF_Connect6");
            this.btnConnectLong.Text = Global.GetStrings("INF_Connect6");
            tips1 = Global.GetStrings("INF_Connect7");
            tips2 = Global.GetStrings("INF_Connect8");
            this.lblDesc4.Text = tips1;
        }

        private void LoadImge()
        {
            // DEU, FRA, ITA and JPN hide the 141-wide button and show the 175-wide one. All other
            // codes keep the designer default, with btnConnect visible. Unknown codes fall back to
            // the English picture.
            switch (CustomizeClient.LanguageCode)
            {
                case LanguageCode.ENG:
                    this.pbImg.Image = Resources.WIOS7_3_Eng;
                    break;
                case LanguageCode.DEU:
                    this.pbImg.Image = Resources.WIOS7_3_DEU;
                    this.btnConnect.Visible = false;
                    this.btnConnectLong.Visible = true;
                    break;
                case LanguageCode.FRA:
                    this.pbImg.Image = Resources.WIOS7_3_FRA;
                    this.btnConnect.Visible = false;
                    this.btnConnectLong.Visible = true;
                    break;
                case LanguageCode.ESP:
                    this.pbImg.Image = Resources.WIOS7_3_ESP;
                    break;
                case LanguageCode.ITA:
                    this.pbImg.Image = Resources.WIOS7_3_ITA;
                    this.btnConnect.Visible = false;
                    this.btnConnectLong.Visible = true;
                    break;
                case LanguageCode.PTG:
                    this.pbImg.Image = Resources.WIOS7_3_PTG;
                    break;
                case LanguageCode.NLD:
                    this.pbImg.Image = Resources.WIOS7_3_NLD;
                    break;
                case LanguageCode.JPN:
                    this.pbImg.Image = Resources.WIOS7_3_JPN;
                    this.btnConnect.Visible = false;
                    this.btnConnectLong.Visible = true;
                    break;
                case LanguageCode.CHS:
                    this.pbImg.Image = Resources.WIOS7_3_CHS;
                    break;
                case LanguageCode.CHT:
                    this.pbImg.Image = Resources.WIOS7_3_CHT;
                    break;
                default:
                    this.pbImg.Image = Resources.WIOS7_3_Eng;
                    break;
            }
        }

        /// <summary>
        /// Each tick shows the tip chosen by first, then flips it. Only the text of lblDesc4
        /// changes.
        /// </summary>
        private void tm_Tick(object sender, EventArgs e)
        {
            this.lblDesc4.Text = first ? tips1 : tips2;
            first = !first;
        }

        private void iOS7WizardControl_VisibleChanged(object sender, EventArgs e)
        {
            // This fires on both show and hide, so every later showing starts on tips1; the tips
            // alternate only while the steps are shown.
            this.lblDesc4.Text = tips1;
            first = true;
            // The timer runs only while the control is visible. Hiding it stops the rotation, and
            // the next show restarts from tips1.
            this.tm.Enabled = this.Visible;
        }

        private void btnConnect_Click(object sender, EventArgs e)
        {
            // The tracking call runs on a pool thread, so the UI thread goes straight on to open
            // the URL. The two are not ordered against each other.
            ThreadPool.QueueUserWorkItem(new WaitCallback(DoTurnToDataCollect), null);
            Global.OpenCustomUrl();
        }
        private void DoTurnToDataCollect(object o)
        {
            // The event carries the enum name of the current language code as its second argument.
            var language = (CustomizeClient.LanguageCode).ToString();

            Tracker.Instance.TrackEvent("ConnectFail", language, string.Empty, null);
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the timer, so disposing it also disposes tm.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Both buttons are wired to btnConnect_Click, and the tip timer ticks
        /// every 10000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblDesc1 = new System.Windows.Forms.Label();
            this.lblDesc2 = new System.Windows.Forms.Label();
            this.lblDesc3 = new System.Windows.Forms.Label();
            this.lblDesc4 = new System.Windows.Forms.Label();
            this.tm = new System.Windows.Forms.Timer(this.components);
            this.btnConnectLong = new System.Windows.Forms.Button();
            this.btnConnect = new System.Windows.Forms.Button();
            this.pbImg = new System.Windows.Forms.PictureBox();
            this.pictureBox2 = new System.Windows.Forms.PictureBox();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pbImg)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            this.lblDesc1.Font = new System.Drawing.Font("Tahoma", 8F);
            this.lblDesc1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.lblDesc1.Location = new System.Drawing.Point(14, 5);
            this.lblDesc1.Name = "lblDesc1";
            this.lblDesc1.Size = new System.Drawing.Size(209, 45);
            this.lblDesc1.TabIndex = 4;
            this.lblDesc1.Text = "label1";
            this.lblDesc1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblDesc2.Font = new System.Drawing.Font("Tahoma", 8F);
            this.lblDesc2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.lblDesc2.Location = new System.Drawing.Point(263, 5);
            this.lblDesc2.Name = "lblDesc2";
            this.lblDesc2.Size = new System.Drawing.Size(208, 45);
            this.lblDesc2.TabIndex = 5;
            this.lblDesc2.Text = "label1";
            this.lblDesc2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblDesc3.Font = new System.Drawing.Font("Tahoma", 8F);
            this.lblDesc3.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.lblDesc3.Location = new System.Drawing.Point(513, 5);
            this.lblDesc3.Name = "lblDesc3";
            this.lblDesc3.Size = new System.Drawing.Size(208, 45);
            this.lblDesc3.TabIndex = 6;
            this.lblDesc3.Text = "label1";
            this.lblDesc3.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblDesc4.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblDesc4.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.lblDesc4.Location = new System.Drawing.Point(20, 318);
            this.lblDesc4.Name = "lblDesc4";
            this.lblDesc4.Size = new System.Drawing.Size(515, 39);
            this.lblDesc4.TabIndex = 7;
            this.lblDesc4.Text = "label1";
            this.lblDesc4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.tm.Interval = 10000;
            this.tm.Tick += new System.EventHandler(this.tm_Tick);
            this.btnConnectLong.BackgroundImage = global::Syromex.ScreenRecorder.Properties.Resources.BtnConnectLong;
            this.btnConnectLong.FlatAppearance.BorderSize = 0;
            this.btnConnectLong.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConnectLong.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnConnectLong.ForeColor = System.Drawing.Color.White;
            this.btnConnectLong.Location = new System.Drawing.Point(545, 321);
            this.btnConnectLong.Margin = new System.Windows.Forms.Padding(0, 3, 0, 3);
            this.btnConnectLong.Name = "btnConnectLong";
            this.btnConnectLong.Size = new System.Drawing.Size(175, 32);
            this.btnConnectLong.TabIndex = 8;
            this.btnConnectLong.Text = "connessione non riuscita?";
            this.btnConnectLong.UseVisualStyleBackColor = true;
            this.btnConnectLong.Visible = false;
            this.btnConnectLong.Click += new System.EventHandler(this.btnConnect_Click);
            this.btnConnect.BackgroundImage = global::Syromex.ScreenRecorder.Properties.Resources.BtnConnect;
            this.btnConnect.FlatAppearance.BorderSize = 0;
            this.btnConnect.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnConnect.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnConnect.ForeColor = System.Drawing.Color.White;
            this.btnConnect.Location = new System.Drawing.Point(580, 321);
            this.btnConnect.Name = "btnConnect";
            this.btnConnect.Size = new System.Drawing.Size(141, 32);
            this.btnConnect.TabIndex = 3;
            this.btnConnect.Text = "button1";
            this.btnConnect.UseVisualStyleBackColor = true;
            this.btnConnect.Click += new System.EventHandler(this.btnConnect_Click);
            this.pbImg.BackgroundImage = global::Syromex.ScreenRecorder.Properties.Resources.WIOS7_3_Eng;
            this.pbImg.Location = new System.Drawing.Point(503, 56);
            this.pbImg.Name = "pbImg";
            this.pbImg.Size = new System.Drawing.Size(230, 250);
            this.pbImg.TabIndex = 2;
            this.pbImg.TabStop = false;
            this.pictureBox2.BackgroundImage = global::Syromex.ScreenRecorder.Properties.Resources.WIOS7_2;
            this.pictureBox2.Location = new System.Drawing.Point(254, 58);
            this.pictureBox2.Name = "pictureBox2";
            this.pictureBox2.Size = new System.Drawing.Size(230, 250);
            this.pictureBox2.TabIndex = 1;
            this.pictureBox2.TabStop = false;
            this.pictureBox1.BackgroundImage = global::Syromex.ScreenRecorder.Properties.Resources.WIOS7_1;
            this.pictureBox1.Location = new System.Drawing.Point(7, 56);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(230, 250);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.btnConnectLong);
            this.Controls.Add(this.lblDesc4);
            this.Controls.Add(this.lblDesc3);
            this.Controls.Add(this.lblDesc2);
            this.Controls.Add(this.lblDesc1);
            this.Controls.Add(this.btnConnect);
            this.Controls.Add(this.pbImg);
            this.Controls.Add(this.pictureBox2);
            this.Controls.Add(this.pictureBox1);
            this.Name = "iOS7WizardControl";
            this.Size = new System.Drawing.Size(738, 366);
            this.VisibleChanged += new System.EventHandler(this.iOS7WizardControl_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pbImg)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

    }
}
