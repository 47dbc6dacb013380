namespace Syromex.ScreenRecorder
{
    partial class AboutForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.tmrAbout = new System.Windows.Forms.Timer(this.components);
            this.lbIntroduce = new DORLAVIO.Ctrls.GLabel();
            this.lblLink = new DORLAVIO.Ctrls.GLinkLabel();
            this.imgLogo = new DORLAVIO.Ctrls.GImage();
            this.lblCopyright = new DORLAVIO.Ctrls.GLabel();
            this.wslogo = new DORLAVIO.Ctrls.GImage();
            this.gPanel2 = new DORLAVIO.Ctrls.GPanel();
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wslogo)).BeginInit();
            this.SuspendLayout();
            // 
            // tmrAbout
            // 
            this.tmrAbout.Interval = 77;
            // 
            // lbIntroduce
            // 
            this.lbIntroduce.AutoHeight = true;
            this.lbIntroduce.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lbIntroduce.ForeColor = System.Drawing.Color.FromArgb(47, 47, 47);
            this.lbIntroduce.Location = new System.Drawing.Point(12, 125);
            this.lbIntroduce.Name = "lbIntroduce";
            this.lbIntroduce.Size = new System.Drawing.Size(535, 140);
            this.lbIntroduce.Text = resources.GetString("lbIntroduce.Text");
            // 
            // lblLink
            // 
            this.lblLink.ActiveLinkColor = System.Drawing.Color.FromArgb(5, 91, 169);
            this.lblLink.AutoSize = true;
            this.lblLink.LinkColor = System.Drawing.Color.FromArgb(46, 128, 203);
            this.lblLink.Location = new System.Drawing.Point(12, 290);
            this.lblLink.Name = "lblLink";
            this.lblLink.Size = new System.Drawing.Size(121, 13);
            this.lblLink.TabStop = true;
            this.lblLink.Text = "www.homepage.example";
            this.lblLink.VisitedLinkColor = System.Drawing.Color.FromArgb(46, 128, 203);
            this.lblLink.LinkClicked += new DORLAVIO.Ctrls.GLinkLabelLinkClickedEventHandler(this.lnkSyromex_LinkClicked);
            // 
            // imgLogo
            // 
            this.imgLogo.Location = new System.Drawing.Point(10, 6);
            this.imgLogo.Name = "imgLogo";
            this.imgLogo.Size = new System.Drawing.Size(416, 94);
            this.imgLogo.SkinName = "ImgBanner";
            // 
            // lblCopyright
            // 
            this.lblCopyright.AutoHeight = true;
            this.lblCopyright.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblCopyright.ForeColor = System.Drawing.Color.FromArgb(47, 47, 47);
            this.lblCopyright.Location = new System.Drawing.Point(12, 322);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(452, 14);
            this.lblCopyright.TabIndex = 1;
            this.lblCopyright.Text = "Copyright © 2018 Syromex. All rights reserved.";
            // 
            // wslogo
            // 
            this.wslogo.Location = new System.Drawing.Point(449, 12);
            this.wslogo.Name = "wslogo";
            this.wslogo.Size = new System.Drawing.Size(100, 14);
            this.wslogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.wslogo.SkinName = "ImgBanner";
            this.wslogo.TabIndex = 2;
            // 
            // gPanel2
            // 
            this.gPanel2.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.gPanel2.Location = new System.Drawing.Point(0, 105);
            this.gPanel2.Name = "gPanel2";
            this.gPanel2.Size = new System.Drawing.Size(559, 1);
            this.gPanel2.TabIndex = 3;
            this.gPanel2.UseWaitCursor = true;
            // 
            // AboutForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(559, 347);
            this.FullSkin = true;
            this.GControls.Add(this.lbIntroduce);
            this.GControls.Add(this.lblLink);
            this.GControls.Add(this.imgLogo);
            this.GControls.Add(this.lblCopyright);
            this.GControls.Add(this.wslogo);
            this.GControls.Add(this.gPanel2);
            this.Name = "AboutForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SkinName = "TrialHintForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Load += new System.EventHandler(this.AboutForm_Load);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.AboutForm_PreviewKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.imgLogo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wslogo)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Timer tmrAbout;
        private DORLAVIO.Ctrls.GLabel lbIntroduce;
        private DORLAVIO.Ctrls.GLinkLabel lblLink;
        private DORLAVIO.Ctrls.GImage imgLogo;
        private DORLAVIO.Ctrls.GLabel lblCopyright;
        private DORLAVIO.Ctrls.GImage wslogo;
        private DORLAVIO.Ctrls.GPanel gPanel2;
    }
}
