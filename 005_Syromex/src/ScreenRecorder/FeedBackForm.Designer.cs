namespace Syromex.ScreenRecorder
{
    partial class FeedBackForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FeedBackForm));
            this.imgSign = new DORLAVIO.Ctrls.GImage();
            this.lbEmail = new DORLAVIO.Ctrls.GLabel();
            this.txtEmail = new DORLAVIO.Ctrls.GTextBox();
            this.lbContent = new DORLAVIO.Ctrls.GLabel();
            this.txtContent = new DORLAVIO.Ctrls.GTextBox();
            this.chkLogSend = new DORLAVIO.Ctrls.GCheckBox();
            this.lbEmailTip = new DORLAVIO.Ctrls.GLabel();
            this.lb1Star0 = new DORLAVIO.Ctrls.GLabel();
            this.lbContentTitle = new DORLAVIO.Ctrls.GLabel();
            this.lbContentTip = new DORLAVIO.Ctrls.GLabel();
            this.lbContentEmptyTip = new DORLAVIO.Ctrls.GLabel();
            this.lblStar1 = new DORLAVIO.Ctrls.GLabel();
            this.chkDBSend = new DORLAVIO.Ctrls.GCheckBox();
            this.lblRate = new DORLAVIO.Ctrls.GLabel();
            this.btnSend = new DORLAVIO.Ctrls.GButton();
            ((System.ComponentModel.ISupportInitialize)(this.imgSign)).BeginInit();
            this.SuspendLayout();
            // 
            // imgSign
            // 
            this.imgSign.Location = new System.Drawing.Point(34, 25);
            this.imgSign.Name = "imgSign";
            this.imgSign.Size = new System.Drawing.Size(23, 23);
            this.imgSign.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.imgSign.SkinName = "imgComesoon";
            // 
            // lbEmail
            // 
            this.lbEmail.AutoSize = true;
            this.lbEmail.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbEmail.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lbEmail.Location = new System.Drawing.Point(76, 99);
            this.lbEmail.Name = "lbEmail";
            this.lbEmail.Size = new System.Drawing.Size(42, 14);
            this.lbEmail.Text = "E-mail:";
            // 
            // txtEmail
            // 
            this.txtEmail.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtEmail.Location = new System.Drawing.Point(79, 119);
            this.txtEmail.MaxLength = 256;
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Padding = new System.Windows.Forms.Padding(0, 2, 0, -2);
            this.txtEmail.PlaceHolderText = "Enter your email address here";
            this.txtEmail.Size = new System.Drawing.Size(432, 25);
            this.txtEmail.TabStop = true;
            this.txtEmail.TextChanged += new System.EventHandler(this.txtEmail_TextChanged);
            this.txtEmail.Leave += new System.EventHandler(this.txtEmail_Leave);
            // 
            // lbContent
            // 
            this.lbContent.AutoSize = true;
            this.lbContent.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbContent.Location = new System.Drawing.Point(76, 155);
            this.lbContent.Name = "lbContent";
            this.lbContent.Size = new System.Drawing.Size(61, 14);
            this.lbContent.Text = "Contents:";
            // 
            // txtContent
            // 
            this.txtContent.AutoSize = false;
            this.txtContent.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtContent.Location = new System.Drawing.Point(79, 174);
            this.txtContent.Multiline = true;
            this.txtContent.Name = "txtContent";
            this.txtContent.PlaceHolderText = resources.GetString("txtContent.PlaceHolderText");
            this.txtContent.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.Vertical;
            this.txtContent.Size = new System.Drawing.Size(432, 136);
            this.txtContent.SmoothScroll = true;
            this.txtContent.TabStop = true;
            this.txtContent.TextChanged += new System.EventHandler(this.txtContent_TextChanged);
            // 
            // chkLogSend
            // 
            this.chkLogSend.AutoSize = true;
            this.chkLogSend.Checked = true;
            this.chkLogSend.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkLogSend.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.chkLogSend.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.chkLogSend.Location = new System.Drawing.Point(79, 316);
            this.chkLogSend.Name = "chkLogSend";
            this.chkLogSend.Size = new System.Drawing.Size(124, 18);
            this.chkLogSend.TabStop = true;
            this.chkLogSend.Text = "Attach the log file";
            // 
            // lbEmailTip
            // 
            this.lbEmailTip.AutoSize = true;
            this.lbEmailTip.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbEmailTip.ForeColor = System.Drawing.Color.Red;
            this.lbEmailTip.Location = new System.Drawing.Point(134, 100);
            this.lbEmailTip.Name = "lbEmailTip";
            this.lbEmailTip.Size = new System.Drawing.Size(111, 13);
            this.lbEmailTip.Text = "Invalid email address!";
            this.lbEmailTip.Visible = false;
            // 
            // lb1Star0
            // 
            this.lb1Star0.AutoSize = true;
            this.lb1Star0.ForeColor = System.Drawing.Color.Red;
            this.lb1Star0.Location = new System.Drawing.Point(517, 124);
            this.lb1Star0.Name = "lb1Star0";
            this.lb1Star0.Size = new System.Drawing.Size(13, 13);
            this.lb1Star0.Text = "*";
            // 
            // lbContentTitle
            // 
            this.lbContentTitle.AutoSize = true;
            this.lbContentTitle.Font = new System.Drawing.Font("Tahoma", 13F, System.Drawing.FontStyle.Bold);
            this.lbContentTitle.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lbContentTitle.Location = new System.Drawing.Point(75, 24);
            this.lbContentTitle.Name = "lbContentTitle";
            this.lbContentTitle.Size = new System.Drawing.Size(269, 22);
            this.lbContentTitle.TabIndex = 1;
            this.lbContentTitle.Text = "Thank you for contacting us!";
            // 
            // lbContentTip
            // 
            this.lbContentTip.AutoHeight = true;
            this.lbContentTip.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbContentTip.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lbContentTip.Location = new System.Drawing.Point(76, 51);
            this.lbContentTip.Name = "lbContentTip";
            this.lbContentTip.Size = new System.Drawing.Size(445, 14);
            this.lbContentTip.TabIndex = 2;
            this.lbContentTip.Text = "Give us your comment about the program, or contact us for technical support. ";
            // 
            // lbContentEmptyTip
            // 
            this.lbContentEmptyTip.AutoSize = true;
            this.lbContentEmptyTip.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbContentEmptyTip.ForeColor = System.Drawing.Color.Red;
            this.lbContentEmptyTip.Location = new System.Drawing.Point(153, 155);
            this.lbContentEmptyTip.Name = "lbContentEmptyTip";
            this.lbContentEmptyTip.Size = new System.Drawing.Size(208, 13);
            this.lbContentEmptyTip.TabIndex = 3;
            this.lbContentEmptyTip.Text = "Please input your comment or suggestion.";
            this.lbContentEmptyTip.Visible = false;
            // 
            // lblStar1
            // 
            this.lblStar1.AutoSize = true;
            this.lblStar1.ForeColor = System.Drawing.Color.Red;
            this.lblStar1.Location = new System.Drawing.Point(517, 178);
            this.lblStar1.Name = "lblStar1";
            this.lblStar1.Size = new System.Drawing.Size(13, 13);
            this.lblStar1.TabIndex = 4;
            this.lblStar1.Text = "*";
            // 
            // chkDBSend
            // 
            this.chkDBSend.AutoSize = true;
            this.chkDBSend.Checked = true;
            this.chkDBSend.CheckState = System.Windows.Forms.CheckState.Checked;
            this.chkDBSend.Font = new System.Drawing.Font("Tahoma", 9F);
            this.chkDBSend.ForeColor = System.Drawing.Color.FromArgb(64, 64, 64);
            this.chkDBSend.Location = new System.Drawing.Point(247, 316);
            this.chkDBSend.Name = "chkDBSend";
            this.chkDBSend.Size = new System.Drawing.Size(123, 18);
            this.chkDBSend.TabIndex = 5;
            this.chkDBSend.TabStop = true;
            this.chkDBSend.Text = "Attach the DB file";
            // 
            // lblRate
            // 
            this.lblRate.AutoHeight = true;
            this.lblRate.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblRate.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.lblRate.Location = new System.Drawing.Point(76, 51);
            this.lblRate.Name = "lblRate";
            this.lblRate.Size = new System.Drawing.Size(445, 42);
            this.lblRate.TabIndex = 6;
            this.lblRate.Text = "If you did not find the data you wanted or are UNSATISFIED with the scanned data please contact our technical support and we will assist with any problems you encountered. ";
            // 
            // btnSend
            // 
            this.btnSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSend.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.btnSend.ForeColor = System.Drawing.SystemColors.Highlight;
            this.btnSend.Location = new System.Drawing.Point(430, 364);
            this.btnSend.Name = "btnSend";
            this.btnSend.Size = new System.Drawing.Size(91, 28);
            this.btnSend.Text = "Submit";
            this.btnSend.Click += new System.EventHandler(this.btnSend_Click);
            // 
            // FeedBackForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.BackColor = System.Drawing.Color.FromArgb(250, 248, 248);
            this.ClientSize = new System.Drawing.Size(581, 404);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(77, 77, 77);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.FullSkin = true;
            this.GControls.Add(this.btnSend);
            this.GControls.Add(this.imgSign);
            this.GControls.Add(this.lbEmail);
            this.GControls.Add(this.lbContentEmptyTip);
            this.GControls.Add(this.txtEmail);
            this.GControls.Add(this.lbContent);
            this.GControls.Add(this.txtContent);
            this.GControls.Add(this.chkLogSend);
            this.GControls.Add(this.lbEmailTip);
            this.GControls.Add(this.lb1Star0);
            this.GControls.Add(this.lbContentTitle);
            this.GControls.Add(this.lbContentTip);
            this.GControls.Add(this.lblStar1);
            this.GControls.Add(this.chkDBSend);
            this.GControls.Add(this.lblRate);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FeedBackForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SkinName = "TrialHintForm";
            this.SmoothScroll = true;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Feedback";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FeedBackForm_FormClosing);
            this.Load += new System.EventHandler(this.FeedBackForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FeedBackForm_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.imgSign)).EndInit();
            this.ResumeLayout(false);
        }

        private DORLAVIO.Ctrls.GImage imgSign;
        private DORLAVIO.Ctrls.GLabel lbEmail;
        private DORLAVIO.Ctrls.GTextBox txtEmail;
        private DORLAVIO.Ctrls.GLabel lbContent;
        private DORLAVIO.Ctrls.GTextBox txtContent;
        private DORLAVIO.Ctrls.GCheckBox chkLogSend;
        private DORLAVIO.Ctrls.GLabel lbEmailTip;
        private DORLAVIO.Ctrls.GLabel lb1Star0;
        private DORLAVIO.Ctrls.GLabel lbContentTitle;
        private DORLAVIO.Ctrls.GLabel lbContentTip;
        private DORLAVIO.Ctrls.GLabel lbContentEmptyTip;
        private DORLAVIO.Ctrls.GLabel lblStar1;
        private DORLAVIO.Ctrls.GCheckBox chkDBSend;
        private DORLAVIO.Ctrls.GLabel lblRate;
        private DORLAVIO.Ctrls.GButton btnSend;
    }
}
