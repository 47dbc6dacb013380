namespace Syromex.ScreenRecorder
{
    partial class OptionForm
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
            this.lblDesc = new DORLAVIO.Ctrls.GLabel();
            this.cbAutoOpen = new DORLAVIO.Ctrls.GCheckBox();
            this.edtPath = new DORLAVIO.Ctrls.GEdit();
            this.btnBrowse = new DORLAVIO.Ctrls.GButton();
            this.lblTitle = new DORLAVIO.Ctrls.GLabel();
            this.btnOk = new DORLAVIO.Ctrls.GButton();
            this.btnCancel = new DORLAVIO.Ctrls.GButton();
            this.lblCheckBox = new DORLAVIO.Ctrls.GLabel();
            this.lblLanguage = new DORLAVIO.Ctrls.GLabel();
            this.cbLanguages = new DORLAVIO.Ctrls.GComboBox();
            this.gPanel2 = new DORLAVIO.Ctrls.GPanel();
            this.SuspendLayout();
            // 
            // lblDesc
            // 
            this.lblDesc.AutoSize = true;
            this.lblDesc.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblDesc.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lblDesc.Location = new System.Drawing.Point(29, 12);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(119, 14);
            this.lblDesc.TabIndex = 4;
            this.lblDesc.Text = "Recovery Settings";
            // 
            // cbAutoOpen
            // 
            this.cbAutoOpen.AutoSize = true;
            this.cbAutoOpen.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.cbAutoOpen.Location = new System.Drawing.Point(32, 90);
            this.cbAutoOpen.Name = "cbAutoOpen";
            this.cbAutoOpen.Size = new System.Drawing.Size(13, 13);
            this.cbAutoOpen.Spacing = 3;
            this.cbAutoOpen.TabStop = true;
            // 
            // edtPath
            // 
            this.edtPath.AutoSize = false;
            this.edtPath.Font = new System.Drawing.Font("Tahoma", 9F);
            this.edtPath.Location = new System.Drawing.Point(32, 59);
            this.edtPath.Name = "edtPath";
            this.edtPath.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.edtPath.ReadOnly = true;
            this.edtPath.ReadOnlyBackColor = System.Drawing.Color.White;
            this.edtPath.Size = new System.Drawing.Size(291, 24);
            this.edtPath.SkinName = "NormalEdit";
            this.edtPath.TabIndex = 5;
            this.edtPath.TabStop = true;
            // 
            // btnBrowse
            // 
            this.btnBrowse.BackgroundSkin = "SmallButton";
            this.btnBrowse.Font = new System.Drawing.Font("Tahoma", 9F);
            this.btnBrowse.ForeColor = System.Drawing.Color.FromArgb(0, 163, 227);
            this.btnBrowse.Location = new System.Drawing.Point(329, 61);
            this.btnBrowse.Name = "btnBrowse";
            this.btnBrowse.Size = new System.Drawing.Size(95, 22);
            this.btnBrowse.TabIndex = 6;
            this.btnBrowse.Text = "Browse...";
            this.btnBrowse.Click += new System.EventHandler(this.btnBrowser_Click);
            // 
            // lblTitle
            // 
            this.lblTitle.AutoEllipsis = true;
            this.lblTitle.AutoSize = true;
            this.lblTitle.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lblTitle.Location = new System.Drawing.Point(32, 33);
            this.lblTitle.MaximumSize = new System.Drawing.Size(400, 0);
            this.lblTitle.Name = "lblTitle";
            this.lblTitle.Size = new System.Drawing.Size(92, 13);
            this.lblTitle.TabIndex = 7;
            this.lblTitle.Text = "Output Directory:";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Font = new System.Drawing.Font("Tahoma", 9F);
            this.btnOk.ForeColor = System.Drawing.Color.FromArgb(0, 163, 227);
            this.btnOk.Location = new System.Drawing.Point(132, 200);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(140, 30);
            this.btnOk.TabIndex = 8;
            this.btnOk.Text = "Ok";
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackgroundSkin = "ButtonWhite";
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.No;
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 9F);
            this.btnCancel.ForeColor = System.Drawing.Color.FromArgb(0, 163, 227);
            this.btnCancel.Location = new System.Drawing.Point(281, 200);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(140, 30);
            this.btnCancel.TabIndex = 9;
            this.btnCancel.Text = "Ok";
            // 
            // lblCheckBox
            // 
            this.lblCheckBox.AutoHeight = true;
            this.lblCheckBox.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblCheckBox.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lblCheckBox.Location = new System.Drawing.Point(51, 89);
            this.lblCheckBox.MaximumSize = new System.Drawing.Size(640, 0);
            this.lblCheckBox.Name = "lblCheckBox";
            this.lblCheckBox.Size = new System.Drawing.Size(272, 13);
            this.lblCheckBox.TabIndex = 7;
            this.lblCheckBox.Text = "Automatically open the target folder after recovery.";
            // 
            // lblLanguage
            // 
            this.lblLanguage.AutoEllipsis = true;
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Font = new System.Drawing.Font("Tahoma", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblLanguage.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lblLanguage.Location = new System.Drawing.Point(29, 127);
            this.lblLanguage.MaximumSize = new System.Drawing.Size(400, 0);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(92, 13);
            this.lblLanguage.TabIndex = 10;
            this.lblLanguage.Text = "Output Directory:";
            // 
            // cbLanguages
            // 
            this.cbLanguages.ButtonWidth = 17;
            this.cbLanguages.DropDownHeight = 140;
            this.cbLanguages.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbLanguages.DropDownWidth = 172;
            this.cbLanguages.Location = new System.Drawing.Point(32, 155);
            this.cbLanguages.Name = "cbLanguages";
            this.cbLanguages.Size = new System.Drawing.Size(172, 21);
            this.cbLanguages.TabIndex = 1;
            this.cbLanguages.TabStop = true;
            // 
            // gPanel2
            // 
            this.gPanel2.BackColor = System.Drawing.Color.FromArgb(230, 230, 230);
            this.gPanel2.Location = new System.Drawing.Point(10, 120);
            this.gPanel2.Name = "gPanel2";
            this.gPanel2.Size = new System.Drawing.Size(415, 1);
            this.gPanel2.TabIndex = 11;
            this.gPanel2.UseWaitCursor = true;
            // 
            // OptionForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(437, 242);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.GControls.Add(this.lblDesc);
            this.GControls.Add(this.cbAutoOpen);
            this.GControls.Add(this.edtPath);
            this.GControls.Add(this.btnBrowse);
            this.GControls.Add(this.lblCheckBox);
            this.GControls.Add(this.lblTitle);
            this.GControls.Add(this.btnOk);
            this.GControls.Add(this.btnCancel);
            this.GControls.Add(this.lblLanguage);
            this.GControls.Add(this.cbLanguages);
            this.GControls.Add(this.gPanel2);
            this.Name = "OptionForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SkinName = "TrialHintForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Load += new System.EventHandler(this.OptionForm_Load);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.OptionForm_PreviewKeyDown);
            this.ResumeLayout(false);
        }

        private DORLAVIO.Ctrls.GLabel lblDesc;
        private DORLAVIO.Ctrls.GCheckBox cbAutoOpen;
        private DORLAVIO.Ctrls.GEdit edtPath;
        private DORLAVIO.Ctrls.GButton btnBrowse;
        private DORLAVIO.Ctrls.GLabel lblTitle;
        private DORLAVIO.Ctrls.GButton btnOk;
        private DORLAVIO.Ctrls.GButton btnCancel;
        private DORLAVIO.Ctrls.GLabel lblCheckBox;
        private DORLAVIO.Ctrls.GLabel lblLanguage;
        private DORLAVIO.Ctrls.GComboBox cbLanguages;
        private DORLAVIO.Ctrls.GPanel gPanel2;
    }
}
