using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using DORLAVIO.Ctrls;

namespace Syromex.ScreenRecorder {
    public partial class WAFTrailForm {
        private System.ComponentModel.IContainer components;

        private GImage gImage1;
        private GLabel lblTitle;
        private GLabel lblDesc;     
         private DORLAVIO.Ctrls.GButton btnRegister;
        private DORLAVIO.Ctrls.GButton btnBuyNow;
        private DORLAVIO.Ctrls.GButton btnContinue;

        private GPanel pnlBg;
        private GPanel gPanel2;
        private GCustomListBox listBox;

        private GPanel pnlShare;
        private GLabel lblShareLinkText;
        private GPanel pnlBanner;     
        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing) {
            if( disposing && ( components != null ) ) {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        #region InitializeComponent

        private void InitializeComponent() {
            this.gImage1 = new DORLAVIO.Ctrls.GImage();
            this.lblTitle = new DORLAVIO.Ctrls.GLabel();
            this.lblDesc = new DORLAVIO.Ctrls.GLabel();
            this.btnRegister = new DORLAVIO.Ctrls.GButton();
            this.btnBuyNow = new DORLAVIO.Ctrls.GButton();
            this.btnContinue = new DORLAVIO.Ctrls.GButton();
            this.pnlBg = new DORLAVIO.Ctrls.GPanel();
            this.gPanel2 = new DORLAVIO.Ctrls.GPanel();
            this.listBox = new DORLAVIO.Ctrls.GCustomListBox();
            this.pnlShare = new DORLAVIO.Ctrls.GPanel();
            this.lblShareLinkText = new DORLAVIO.Ctrls.GLabel();
            this.pnlBanner = new DORLAVIO.Ctrls.GPanel();
            ((System.ComponentModel.ISupportInitialize)(this.gImage1)).BeginInit();
            this.pnlBg.SuspendLayout();
            this.pnlShare.SuspendLayout();
            this.SuspendLayout();
            // 
            // gImage1
            // 
            this.gImage1.Location = new System.Drawing.Point(24, 18);
            this.gImage1.Name = "gImage1";
            this.gImage1.Size = new System.Drawing.Size(57, 58);
            this.gImage1.SkinName = "ImageIcon";
            // 
            // lblTitle
            // 
            this.lblTitle.AutoHeight = true;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 11F);
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(163)))), ((int)(((byte)(227)))));
            this.lblTitle.Location = new System.Drawing.Point(94, 19);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(420, 18);
            this.lblTitle.Text = "gLabel1";
            // 
            // lblDesc
            // 
            this.lblDesc.AutoEllipsis = true;
            this.lblDesc.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblDesc.ForeColor = System.Drawing.Color.Gray;
            this.lblDesc.Location = new System.Drawing.Point(94, 41);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(424, 65);
            this.lblDesc.Text = "gLabel2";
            // 
            // btnRegister
            // 
            this.btnRegister.Font = new System.Drawing.Font("Tahoma", 8F);
            this.btnRegister.ForeColor = System.Drawing.Color.White;
            this.btnRegister.GlyphSkin = "RegCovn";
            this.btnRegister.Location = new System.Drawing.Point(24, 572);
            this.btnRegister.Name = "btnRegister";
            this.btnRegister.Size = new System.Drawing.Size(110, 30);
            this.btnRegister.Text = "Register";
            this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
            // 
            // btnBuyNow
            // 
            this.btnBuyNow.BackgroundSkin = "TrialBuyButton";
            this.btnBuyNow.GlyphSkin = "TrailBuyCov";
            this.btnBuyNow.Location = new System.Drawing.Point(408, 572);
            this.btnBuyNow.Name = "btnBuyNow";
            this.btnBuyNow.Size = new System.Drawing.Size(110, 30);
            this.btnBuyNow.Text = "Buy now";
            this.btnBuyNow.Click += new System.EventHandler(this.btnBuyNow_Click);
            // 
            // btnContinue
            // 
            this.btnContinue.BackgroundSkin = "ButtonWhite";
            this.btnContinue.Location = new System.Drawing.Point(281, 572);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(120, 30);
            this.btnContinue.Text = "Continue";
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // pnlBg
            // 
            this.pnlBg.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(242)))), ((int)(((byte)(242)))));
            this.pnlBg.GControls.Add(this.lblTitle);
            this.pnlBg.GControls.Add(this.lblDesc);
            this.pnlBg.GControls.Add(this.gPanel2);
            this.pnlBg.Location = new System.Drawing.Point(0, 0);
            this.pnlBg.Name = "pnlBg";
            this.pnlBg.Size = new System.Drawing.Size(530, 558);
            // 
            // gPanel2
            // 
            this.gPanel2.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.gPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.gPanel2.Location = new System.Drawing.Point(0, 557);
            this.gPanel2.Name = "gPanel2";
            this.gPanel2.Size = new System.Drawing.Size(530, 1);
            this.gPanel2.TabIndex = 1;
            this.gPanel2.UseWaitCursor = true;
            // 
            // listBox
            // 
            this.listBox.BackColor = System.Drawing.Color.Transparent;
            this.listBox.BackgroundSkin = "PnlWAFBg";
            this.listBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBox.Location = new System.Drawing.Point(11, 98);
            this.listBox.Name = "listBox";
            this.listBox.ScrollBarSize = new System.Drawing.Size(8, 8);
            this.listBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            this.listBox.Size = new System.Drawing.Size(507, 211);
            this.listBox.TabStop = true;
            // 
            // pnlShare
            // 
            this.pnlShare.BackColor = System.Drawing.Color.Transparent;
            this.pnlShare.BackgroundSkin = "SearchPanelTips";
            this.pnlShare.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pnlShare.GControls.Add(this.lblShareLinkText);
            this.pnlShare.Location = new System.Drawing.Point(305, 227);
            this.pnlShare.Name = "pnlShare";
            this.pnlShare.Size = new System.Drawing.Size(184, 52);
            this.pnlShare.TabIndex = 28;
            this.pnlShare.Visible = false;
            // 
            // lblShareLinkText
            // 
            this.lblShareLinkText.AutoHeight = true;
            this.lblShareLinkText.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblShareLinkText.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(71)))), ((int)(((byte)(71)))), ((int)(((byte)(71)))));
            this.lblShareLinkText.Location = new System.Drawing.Point(10, 8);
            this.lblShareLinkText.Name = "lblShareLinkText";
            this.lblShareLinkText.Size = new System.Drawing.Size(158, 26);
            this.lblShareLinkText.TabIndex = 1;
            this.lblShareLinkText.Text = "Gelöschte Daten permanent und unwiderruflich entfernen.";
            // 
            // pnlBanner
            // 
            this.pnlBanner.Location = new System.Drawing.Point(11, 8);
            this.pnlBanner.Name = "pnlBanner";
            this.pnlBanner.Size = new System.Drawing.Size(508, 24);
            // 
            // WAFTrailForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(530, 610);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.GControls.Add(this.pnlBg);
            this.GControls.Add(this.gImage1);
            this.GControls.Add(this.btnRegister);
            this.GControls.Add(this.btnBuyNow);
            this.GControls.Add(this.btnContinue);
            this.GControls.Add(this.listBox);
            this.GControls.Add(this.pnlShare);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "WAFTrailForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SkinName = "TrialHintForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Trial Hint";
            this.ShowWindow += new DORLAVIO.Forms.ShowWindowEventHandler(this.WAFTrailForm_ShowWindow);
            ((System.ComponentModel.ISupportInitialize)(this.gImage1)).EndInit();
            this.pnlBg.ResumeLayout(false);
            this.pnlShare.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #endregion
    }
}
