/*
 * Runs the live-update dialog from the version check to launching the installer. CheckUpdate
 * builds the server URL from the ini settings and hands it to LiveUpdateMgr. The answer comes back
 * through OnGetUpdate, is moved onto the form's thread, and OnCheckResponse picks which page to
 * show: the what's-new page with Buy and Update Now, or the latest-version notice. Update Now
 * either downloads the installer or replays progress for a file already downloaded. SetUpdate then
 * closes every open form, and the installer starts from the ApplicationExit handler. The ini
 * section for downloaded updates is shared state: it records the finished download so that a later
 * check can reuse it.
 */
namespace Syromex.LiveUpdate
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Threading;
	using System.Windows.Forms;
	using System.IO;

	using DORLAVIO;
	using DORLAVIO.Ctrls;
	using DORLAVIO.Forms;
	using DORLAVIO.Localization;

	using Syromex.ScreenRecorder;

	/// <summary>
	/// Summary description for UpdateMainForm.
	/// </summary>
	public class UpdateMainForm : DORLAVIO.Ctrls.GHostForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private DORLAVIO.Ctrls.GPageControl pageControl;
        private DORLAVIO.Ctrls.GWizardPage checkingPage;
        private DORLAVIO.Ctrls.GWizardPage InforPage;
        private DORLAVIO.Ctrls.GWizardPage whatsNewPage;
        private DORLAVIO.Ctrls.GPanel whatsNewPanel;
        private DORLAVIO.Ctrls.GButton btnClose;
        private DORLAVIO.Ctrls.GLabel lblInformation;
        private DORLAVIO.Ctrls.GWebBrowser WhatNewWEB;
        private DORLAVIO.Ctrls.GButton btnBuy;
        private DORLAVIO.Ctrls.GButton btnClose1;
        private DORLAVIO.Ctrls.GProgressBar progressBar;
        private DORLAVIO.Ctrls.GLabel lblProgressMsg;
        private GButton btnSetUp;
        private GButton btnCancel;
        /// <summary>
        /// Read through the DownLoading property and reset to false at the start of each
        /// CheckUpdate.
        /// </summary>
        private bool downLoading;

		internal LiveUpdateMgr liveUpdateMgr;
		/// <summary>
		/// Kept from CheckUpdate so that OnCheckResponse can stay silent for automatic checks.
		/// </summary>
		private CheckUpdateMethod checkUpdateMethod;      
        /// <summary>
        /// Localized progress texts cached by DownloadUpdate and reused by both progress paths.
        /// </summary>
        private string saveDownLoadingText;
        private string saveDownLoadingPercent;
        /// <summary>
        /// Email passed to CheckUpdate, stored in the ini only after a successful download.
        /// </summary>
        private string newEmail;
        /// <summary>
        /// True when the ini records a downloaded installer newer than the running version and that
        /// file still exists; DownloadUpdate then skips the network.
        /// </summary>
        private bool checkFileEx;
        /// <summary>
        /// Installer path held from SetUpdate until the application exits.
        /// </summary>
        private string updateFileName;
        /// <summary>
        /// Makes the next Update Now click install the recorded local file instead of downloading.
        /// </summary>
        private bool setupLocalApp;
        /// <summary>
        /// Set after the user confirms cancelling, so FormClosing does not ask a second time.
        /// </summary>
        private bool isCloseFormByClose;
        /// <summary>
        /// Set once SetUpdate runs, letting the form close without the cancel prompt.
        /// </summary>
        private bool isDownLoadComplete;

        private void InitializeComponent()
        {
            this.pageControl = new DORLAVIO.Ctrls.GPageControl();
            this.whatsNewPage = new DORLAVIO.Ctrls.GWizardPage();
            this.btnBuy = new DORLAVIO.Ctrls.GButton();
            this.btnSetUp = new DORLAVIO.Ctrls.GButton();
            this.btnCancel = new DORLAVIO.Ctrls.GButton();
            this.whatsNewPanel = new DORLAVIO.Ctrls.GPanel();
            this.WhatNewWEB = new DORLAVIO.Ctrls.GWebBrowser();
            this.checkingPage = new DORLAVIO.Ctrls.GWizardPage();
            this.btnClose1 = new DORLAVIO.Ctrls.GButton();
            this.progressBar = new DORLAVIO.Ctrls.GProgressBar();
            this.lblProgressMsg = new DORLAVIO.Ctrls.GLabel();
            this.InforPage = new DORLAVIO.Ctrls.GWizardPage();
            this.lblInformation = new DORLAVIO.Ctrls.GLabel();
            this.btnClose = new DORLAVIO.Ctrls.GButton();
            ((System.ComponentModel.ISupportInitialize)(this.pageControl)).BeginInit();
            this.pageControl.SuspendLayout();
            this.whatsNewPage.SuspendLayout();
            this.whatsNewPanel.SuspendLayout();
            this.checkingPage.SuspendLayout();
            this.InforPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // pageControl
            // 
            this.pageControl.ActivePage = this.checkingPage;
            this.pageControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageControl.Location = new System.Drawing.Point(0, 0);
            this.pageControl.Name = "pageControl";
            this.pageControl.Pages.Add(this.checkingPage);
            this.pageControl.Pages.Add(this.InforPage);
            this.pageControl.Pages.Add(this.whatsNewPage);
            this.pageControl.Size = new System.Drawing.Size(504, 306);
            this.pageControl.TabStop = true;
            // 
            // whatsNewPage
            // 
            this.whatsNewPage.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(243)))), ((int)(((byte)(245)))));
            this.whatsNewPage.GControls.Add(this.btnBuy);
            this.whatsNewPage.GControls.Add(this.btnSetUp);
            this.whatsNewPage.GControls.Add(this.btnCancel);
            this.whatsNewPage.GControls.Add(this.whatsNewPanel);
            this.whatsNewPage.Location = new System.Drawing.Point(0, 0);
            this.whatsNewPage.Name = "whatsNewPage";
            this.whatsNewPage.Padding = new System.Windows.Forms.Padding(0, 0, 0, 48);
            this.whatsNewPage.Size = new System.Drawing.Size(504, 306);
            this.whatsNewPage.TabStop = false;
            // 
            // btnBuy
            // 
            this.btnBuy.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBuy.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnBuy.GlyphSkin = "BuyImage";
            this.btnBuy.Location = new System.Drawing.Point(165, 266);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.Size = new System.Drawing.Size(80, 30);
            this.btnBuy.TabIndex = 3;
            this.btnBuy.Text = "Buy";
            this.btnBuy.Click += new System.EventHandler(this.btnBuy_Click);
            // 
            // btnSetUp
            // 
            this.btnSetUp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSetUp.Font = new System.Drawing.Font("Tahoma", 9F);
            this.btnSetUp.Location = new System.Drawing.Point(255, 266);
            this.btnSetUp.Name = "btnSetUp";
            this.btnSetUp.Size = new System.Drawing.Size(97, 30);
            this.btnSetUp.TabIndex = 2;
            this.btnSetUp.Text = "Update Now";
            this.btnSetUp.Click += new System.EventHandler(this.btnSetUp_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.BackgroundSkin = "ButtonWhite";
            this.btnCancel.Font = new System.Drawing.Font("Tahoma", 9F);
            this.btnCancel.Location = new System.Drawing.Point(362, 266);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(123, 30);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Remind Me Later";
            this.btnCancel.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // whatsNewPanel
            // 
            this.whatsNewPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.whatsNewPanel.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(243)))), ((int)(((byte)(245)))));
            this.whatsNewPanel.GControls.Add(this.WhatNewWEB);
            this.whatsNewPanel.Location = new System.Drawing.Point(12, 12);
            this.whatsNewPanel.Name = "whatsNewPanel";
            this.whatsNewPanel.Padding = new System.Windows.Forms.Padding(3);
            this.whatsNewPanel.Size = new System.Drawing.Size(480, 247);
            // 
            // WhatNewWEB
            // 
            this.WhatNewWEB.AllowWebBrowserDrop = false;
            this.WhatNewWEB.Dock = System.Windows.Forms.DockStyle.Fill;
            this.WhatNewWEB.IsWebBrowserContextMenuEnabled = false;
            this.WhatNewWEB.Location = new System.Drawing.Point(3, 3);
            this.WhatNewWEB.Name = "WhatNewWEB";
            this.WhatNewWEB.ScriptErrorsSuppressed = true;
            this.WhatNewWEB.Size = new System.Drawing.Size(474, 241);
            this.WhatNewWEB.TabStop = true;
            // 
            // checkingPage
            // 
            this.checkingPage.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(243)))), ((int)(((byte)(245)))));
            this.checkingPage.GControls.Add(this.btnClose1);
            this.checkingPage.GControls.Add(this.progressBar);
            this.checkingPage.GControls.Add(this.lblProgressMsg);
            this.checkingPage.Location = new System.Drawing.Point(0, 0);
            this.checkingPage.Name = "checkingPage";
            this.checkingPage.Size = new System.Drawing.Size(504, 306);
            this.checkingPage.TabStop = false;
            // 
            // btnClose1
            // 
            this.btnClose1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose1.BackgroundSkin = "ButtonWhite";
            this.btnClose1.Location = new System.Drawing.Point(393, 266);
            this.btnClose1.Name = "btnClose1";
            this.btnClose1.Size = new System.Drawing.Size(92, 28);
            this.btnClose1.TabIndex = 1;
            this.btnClose1.Text = "Cancel";
            this.btnClose1.Click += new System.EventHandler(this.btnCloseDownload_Click);
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(19, 136);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(466, 17);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.TabStop = false;
            // 
            // lblProgressMsg
            // 
            this.lblProgressMsg.AutoHeight = true;
            this.lblProgressMsg.AutoSize = true;
            this.lblProgressMsg.BackColor = System.Drawing.Color.Transparent;
            this.lblProgressMsg.Location = new System.Drawing.Point(16, 108);
            this.lblProgressMsg.Name = "lblProgressMsg";
            this.lblProgressMsg.Size = new System.Drawing.Size(476, 14);
            this.lblProgressMsg.Text = "Checking new version.";
            // 
            // InforPage
            // 
            this.InforPage.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(240)))), ((int)(((byte)(240)))));
            this.InforPage.GControls.Add(this.lblInformation);
            this.InforPage.GControls.Add(this.btnClose);
            this.InforPage.Location = new System.Drawing.Point(0, 0);
            this.InforPage.Name = "InforPage";
            this.InforPage.Size = new System.Drawing.Size(504, 306);
            this.InforPage.TabStop = false;
            // 
            // lblInformation
            // 
            this.lblInformation.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblInformation.Font = new System.Drawing.Font("Tahoma", 9F);
            this.lblInformation.Location = new System.Drawing.Point(12, 19);
            this.lblInformation.Name = "lblInformation";
            this.lblInformation.Size = new System.Drawing.Size(479, 241);
            this.lblInformation.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnClose.Location = new System.Drawing.Point(393, 266);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(92, 28);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // UpdateMainForm
            // 
            this.AppearTransition.AnimateType = DORLAVIO.Forms.WindowAnimateType.None;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(504, 306);
            this.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(77)))), ((int)(((byte)(77)))), ((int)(((byte)(77)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.GControls.Add(this.pageControl);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "UpdateMainForm";
            this.ShowIcon = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.SkinName = "TrialHintForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Live Update";
            this.LanguageChanged += new System.EventHandler(this.UpdateMainForm_LanguageChanged);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.UpdateMainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.UpdateMainForm_FormClosed);
            this.Load += new System.EventHandler(this.UpdateMainForm_Load);
            this.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.UpdateMainForm_PreviewKeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.pageControl)).EndInit();
            this.pageControl.ResumeLayout(false);
            this.whatsNewPage.ResumeLayout(false);
            this.whatsNewPanel.ResumeLayout(false);
            this.checkingPage.ResumeLayout(false);
            this.checkingPage.PerformLayout();
            this.InforPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        public UpdateMainForm()
		{
			// Created before the controls because Dispose always calls Abort on it.
			liveUpdateMgr = new LiveUpdateMgr();
			InitializeComponent();

			// Chinese input languages get a different font applied to all hosted controls.
			if (PlatformUtils.InputLanguage == "CHS" || PlatformUtils.InputLanguage == "CHT")
			{
				Global.SetNewFont(GControls);
			}

			Icon = GetAppIcon();
			WhatNewWEB.WindowFloating = true;
			// The checking page is always shown first; later steps switch to the other pages.
			pageControl.ActivePage = checkingPage;
		}

		/// <summary>
		/// Override.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Stops any running check or download before the form's resources are released.
			liveUpdateMgr.Abort();
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Rewrite onload.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Each load starts with no confirmed cancel pending.
			isCloseFormByClose = false;
			base.OnLoad (e);

			// The designer's caption is cleared after the base load runs.
			this.Text = "";
		}

		/// <summary>
		/// Download update file.
		/// </summary>
		public void DownloadUpdate()
		{
			// Without any download URL the method does nothing and the checking page stays as it
			// is.
			if (!string.IsNullOrEmpty(liveUpdateMgr.UpdateResponse.ExeUrl) || !string.IsNullOrEmpty(liveUpdateMgr.UpdateResponse.ExeTrialUrl))
			{
                saveDownLoadingText = ML.GetText("INF_UpdateDownloading", "Downloading update, please wait...");
				saveDownLoadingPercent = ML.GetText("INF_DownloadingPercent", "(downloaded {0:s}, total {1:s})");
                lblProgressMsg.Text = saveDownLoadingText;

				// 预装版应用比较下载文件，如果已经下载好直接提示安装
				if (checkFileEx && new Version(liveUpdateMgr.UpdateResponse.NewestVersion) <= new Version(LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, string.Empty)))
				{
					VirtualDownload();
				}
				else
				{
					// Runs asynchronously; progress and completion come back through the two
					// handlers below.
					liveUpdateMgr.DownloadUpdateFile(new System.Net.DownloadProgressChangedEventHandler(OnDownloadProgressChanged), new System.ComponentModel.AsyncCompletedEventHandler(OnDownloadFileComplete));
				}
			}
		}

        /// <summary>
        /// Replays the progress display for an installer already on disk, then goes straight to the
        /// install prompt.
        /// </summary>
        private void VirtualDownload()
        {
            string fileName = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, string.Empty);
            FileInfo fi = new FileInfo(fileName);
            for (int i = 0; i <= 100; i++)
			{
				progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                // Multiplying before dividing keeps precision. With a 150-byte file at i = 50, 50
                // * 150 / 100 = 75; dividing first would give 50 * 1 = 50.
                lblProgressMsg.Text = saveDownLoadingText + string.Format(saveDownLoadingPercent, UpdateUtils.GetFileSizeStr((long)(i *  fi.Length / 100)), UpdateUtils.GetFileSizeStr(fi.Length));
				progressBar.Value = i;
			}
            SetUpdate(fileName);
        }

		/// <summary>
		/// OnDownloadProgressChanged event handler.
		/// </summary>
        private void OnDownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
		{
			// While the percentage is 0 the bar stays a marquee; the first positive value switches
			// it to blocks with byte counts.
			if (e.ProgressPercentage > 0)
			{
				progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                lblProgressMsg.Text = saveDownLoadingText + string.Format(saveDownLoadingPercent, UpdateUtils.GetFileSizeStr(e.BytesReceived), UpdateUtils.GetFileSizeStr(e.TotalBytesToReceive));
			}
			progressBar.Value = e.ProgressPercentage;
		}

		/// <summary>
		/// OnDownloadFileComplete event handler.
		/// </summary>
        private void OnDownloadFileComplete(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
            try
            {
                // On a cancelled download the form closes and the partial file is deleted.
                if (e.Cancelled)
                {
                    Close();
                    if (File.Exists(liveUpdateMgr.FileName))
                        File.Delete(liveUpdateMgr.FileName);

                }
                else if (progressBar.Value != 100 || e.Error != null)
                {

                    MsgBox.Show(ML.GetText("INF_DownloadUpdateFileFail", "Failed to download file.Please check if the Internet connection is correct."), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    Close();
                    if (File.Exists(liveUpdateMgr.FileName))
                        File.Delete(liveUpdateMgr.FileName);
                }
                else
                {
                    // Recording the finished download lets a later CheckUpdate set checkFileEx and
                    // reuse this file. Auto-install is stored as false.
                    LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, newEmail);
                    LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegkeyCode, liveUpdateMgr.UpdateResponse.RegKeyCode);
                    LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegConfirmUrl, liveUpdateMgr.UpdateResponse.Confirm);
                    LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, liveUpdateMgr.UpdateResponse.NewestVersion);
                    LiveUpdate.iniConfig.WriteBool(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SAutoInstall, false);
                    LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, liveUpdateMgr.FileName);
                    SetUpdate(liveUpdateMgr.FileName);
                }
            }
            catch (Exception ex) 
            {
                System.Diagnostics.Trace.WriteLine(ex.Message);
            }
		}

		/// <summary>
		/// Call method.
		/// </summary>
        public void CheckUpdate(CheckUpdateMethod method, string productId, string version, string email)
		{
			// Resets per-check state before any early return.
			downLoading = false;
			checkUpdateMethod = method;	

            // Without an ini file there is nothing to check, and the form is neither shown nor
            // closed.
            if (string.IsNullOrEmpty(LiveUpdate.iniConfig.FileName))
				return;

			// 有预制的版本先使用预制版本
			string id = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SProductId, string.Empty);
			// A product id preset in the [System] section overrides the caller's value.
			if (!string.IsNullOrEmpty(id))
			{
				productId = id;
			}

			// 预装应用，如果bi文件里面版本比较高，并且下载文件存在，直接安装下载文件

            string lastVersion = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, string.Empty);
			// Example: recorded 2.1 against a running 2.0 gives 2.1 > 2.0, so an existing recorded
			// file is reused.
			if (!string.IsNullOrEmpty(lastVersion) && new Version(lastVersion) > new Version(version))
			{
				string preLastFileName = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, string.Empty);
				if (!string.IsNullOrEmpty(preLastFileName) && File.Exists(preLastFileName))
				{
					checkFileEx = true;
				}
			}

            string url = GetUpdateUrl();
			if (!string.IsNullOrEmpty(url))
			{
                newEmail = email;
                lblInformation.Text = ML.GetText("INF_UpdateConnectServer", "Checking new version.");

                // The configured URL is a format string: {0} product id, {1} version, {2} email.
                url = string.Format(url, productId, version, email);
                liveUpdateMgr.CheckUpdate(url, new LiveUpdateMgr.LiveUpdateDoneHandler(OnGetUpdate));
			}
			else
			{
                MsgBox.Show(ML.GetText("INF_LiveUpdateConfigInvalid", "The LiveUpdate.ini config file is incorrect."), MessageBoxButtons.OK, MessageBoxIcon.Hand);
				// Both a null and an empty URL from GetUpdateUrl end here.
				Close();
			}
		}

		/// <summary>
		/// Get update url.
		/// </summary>
		private string GetUpdateUrl()
		{
            // Returns null when there is no ini file and empty when neither key is set; callers
            // treat both alike.
            if (string.IsNullOrEmpty(LiveUpdate.iniConfig.FileName))
				return null;

			// 检查[nHttp]UpdateUrl 中是否有指定url
            string url = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SHttpSec, UpdateConsts.SUpdateUrl, string.Empty);
			if (string.IsNullOrEmpty(url))
			{
				// 检查[System]UpdateUrl
                url = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SSystemSec, UpdateConsts.SUpdateUrl, string.Empty);
			}

			return url;
		}

		/// <summary>
		/// Set downloaded update file.
		/// </summary>
		private void SetUpdate(string fileName)
		{
            string message = ML.GetText("INF_DownCompleted", "Download completed.However,the program is running.Please click OK to terminate the program and install the new version.Click Cancel to install it next time.");
			DialogResult result = MsgBox.Show(message, MessageBoxButtons.OKCancel, MessageBoxIcon.Information);

            // Set before any Close, so FormClosing lets the form go on either answer.
            isDownLoadComplete = true;
			if (result == DialogResult.OK)
			{
				updateFileName = fileName;
				// The installer starts only once the application is exiting, after all forms have
				// closed.
				Application.ApplicationExit += new EventHandler(OnApplicationExit);

				// Copied to an array because closing forms changes Application.OpenForms during
				// the loop.
				Form[] forms = new Form[Application.OpenForms.Count];
				((System.Collections.ICollection)Application.OpenForms).CopyTo(forms, 0);
				foreach (Form form in forms)
				{
					form.Close();
				}
			}
			else
			{
				// On Cancel only this dialog closes; the ini still records the file for next time.
				Close();
			}
		}

		/// <summary>
		/// Application exit.
		/// </summary>
        private void OnApplicationExit(object sender, EventArgs e)
		{
			SetupUpdateFile();
		}

		/// <summary>
		/// Setup update file.
		/// </summary>
		private void SetupUpdateFile()
		{
			// Nothing runs if the file was removed in the meantime.
			if (File.Exists(updateFileName))
			{
				// MoveFileEx with a null target and the delay-until-reboot flag schedules the
				// installer file for deletion at the next restart.
				Win32NativeMethods.MoveFileEx(updateFileName, null, (uint)Win32NativeMethods.MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT);
                // Passes silent-install switches, the active language id and the running
                // executable's folder as the target directory.
                string arguments = string.Format("/SP- /SILENT /LiveUpdate /LANG={0} /DIR=\"{1:s}\"", ML.ActiveLanguageId, Path.GetDirectoryName(Application.ExecutablePath)); 
                // The RunAs verb asks the shell to start the installer elevated.
                string verb = "RunAs";

                ProcessStartInfo processInfo = new ProcessStartInfo();
                processInfo.FileName = updateFileName;
                processInfo.Arguments = arguments;
                processInfo.Verb = verb;

                System.Diagnostics.Process process = new System.Diagnostics.Process();
                process.StartInfo = processInfo;
                process.Start();
			}
		}

        /// <summary>
        /// If it has new version.
        /// </summary>
        public bool CheckNewAppVersion(string lastServerVersion = "1.0.0.0")
        {
            try
            {
                string file = string.Empty;
                string version = string.Empty;
                string email = string.Empty;
                string regKeyCode = string.Empty;
                string html = string.Empty;

                Convert.ToInt32(PlatformUtils.ProductID);

                // Installs a preset version only when it is newer than the running one and not
                // beyond the server's latest. Example: local 2.0, preset 2.1, server 2.2 gives 2.2
                // > 2.1 and 2.2 > 2.0, so the first branch returns false.
                if (!string.IsNullOrEmpty(file) && !string.IsNullOrEmpty(version) && !string.IsNullOrEmpty(html))
                {
                    Version uLocal = new Version(Application.ProductVersion);
                    Version uRemoteInit = new Version(version);

                    // [nServer]LastVersion 中最后版本和 Confirm.xml 保持一致
                    if (string.IsNullOrEmpty(lastServerVersion))
                    {
                        lastServerVersion = "1.0.0.0";
                    }

                    Version uLastServer = new Version(lastServerVersion);
                    if (uLastServer > uRemoteInit && uLastServer > uLocal)
                    {
                        // 检测到服务器版本更高，但是没有该版本的升级文件，预制升级失败（设置不升级），否则升级到预制版本
                        return false;
                    }
                    else if (uRemoteInit > uLocal && uRemoteInit <= uLastServer)
                    {
                        LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SEmail, email);
                        LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SRegkeyCode, regKeyCode);
                        LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SVersion, version);
                        LiveUpdate.iniConfig.WriteValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, file);
                        // Makes the following Update Now click install the recorded file.
                        setupLocalApp = true;

                        btnSetUp.Enabled = true;
                        btnSetUp.Visible = true;
                        btnBuy.Visible = false;
                        WhatNewWEB.DocumentText = html;
                        pageControl.ActivePage = whatsNewPage;
                        progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                        this.Show();
                        return true;
                    }
                    return false;
                }

                return false;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("CheckNewAppVersion: " + ex.Message);
                return false;
            }
        } 

		/// <summary>
		/// Check server's confirm.xml ok.
		/// </summary>
        public void OnGetUpdate(object sender, bool exception, UpdateResponse response)
		{
            // An answer that comes on another thread is handled on the form's own.
            if (InvokeRequired)
            {
                // Re-enters on the form's thread with the same arguments.
                SafeInvoke(new LiveUpdateMgr.LiveUpdateDoneHandler(OnGetUpdate), sender, exception, response);
                return;
            }
            // A failed check shows an error only when no preset version was offered instead.
            if (exception && !CheckNewAppVersion("1.0.0.0"))
            {
                lblProgressMsg.Text = ML.GetText("INF_UpdateFaildToDownloadXML", "Update failed.Please check if the Internet connection is correct.");
                // Hiding the bar lets the button and FormClosing close without the cancel prompt.
                progressBar.Visible = false;
                // The Cancel button is relabelled as an acknowledgement.
                btnClose1.Text = ML.GetText("INF_OK");
            }
            else
            {
                SafeInvoke(new WaitCallback(OnCheckResponse), response);
            }
		}

        private void OnCheckResponse(object state)
        {
            UpdateResponse response = (UpdateResponse)state;
            // Update Now is usable only when the response has a download URL.
            btnSetUp.Enabled = (!string.IsNullOrEmpty(response.ExeUrl) || !string.IsNullOrEmpty(response.ExeTrialUrl));

            if (CheckUpdateMethod == CheckUpdateMethod.cumAuto)
            {
                // An automatic check stays silent when skipped or when there is no update.
                // Skip check for using plugin application
                bool skipCheck = LiveUpdate.iniConfig.ReadBool(UpdateConsts.SSystemSec, UpdateConsts.SSkipCheck, false);
                // An automatic check returns without showing the form when skipping is configured
                // or the version list is empty; a manual check always continues.
                if (skipCheck)
                {
                    return;
                }
                if (response.VersionList.Count == 0)
                {
                    // No update or live update is disabled.
                    return;
                }
            }

            // A preset version shown by CheckNewAppVersion takes precedence over the server
            // response.
            if (CheckNewAppVersion(response.NewestVersion))
            {
                return;
            }

            if (!string.IsNullOrEmpty(response.BuyUrl))
            {
                btnBuy.Visible = true;
                btnBuy.Enabled = true;
                if (!string.IsNullOrEmpty(response.ExeTrialUrl) || !string.IsNullOrEmpty(response.ExeUrl))
                {
                    // With both a buy link and a download, Buy takes over the Remind Me Later slot
                    // and that button is hidden.
                    btnBuy.Bounds = btnCancel.Bounds;
                    btnCancel.Hide();
                }
                else
                {
                    // With only a buy link, Update Now is hidden.
                    btnSetUp.Visible = false;
                }
                WhatNewWEB.DocumentText = response.WhatsNewHtml;

                pageControl.ActivePage = whatsNewPage;

                progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                Show();
            }
            else if (!string.IsNullOrEmpty(response.ExeUrl) || !string.IsNullOrEmpty(response.ExeTrialUrl))
            {
                btnSetUp.Enabled = true;
                btnSetUp.Visible = true;
                btnBuy.Visible = false;
                WhatNewWEB.DocumentText = response.WhatsNewHtml;

                pageControl.ActivePage = whatsNewPage;
                progressBar.Style = System.Windows.Forms.ProgressBarStyle.Blocks;
                Show();
            }
            else
            {
                // With neither a buy link nor a download, the latest-version notice is shown.
                try
                {
                    SafeInvoke(new MethodInvoker(UIProgressBar));
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.WriteLine("Live update.CheckResponse" + e.Message);
                }
                
            }
        }

        /// <summary>
        /// Shows the form on the information page with the latest-version text.
        /// </summary>
        public void UIProgressBar()
        {
            Show();            
            lblInformation.Text = DORLAVIO.Localization.ML.GetText("INF_UpdateLastVersion", "You have the latest version now. No update is available at this times.");
            pageControl.ActivePage = InforPage;
        }

		/// <summary>
		/// DownLoading.
		/// </summary>
		public bool DownLoading
		{
			get { return downLoading; }
		}

		/// <summary>
		/// CheckUpdate.
		/// </summary>
		public CheckUpdateMethod CheckUpdateMethod
		{
			get { return checkUpdateMethod; }
		}

		private void btnSetUp_Click(object sender, EventArgs e)
		{
			string localPath = LiveUpdate.iniConfig.ReadValue(UpdateConsts.SDownloadedUpdateSec, UpdateConsts.SSetupFile, string.Empty);
			// The local file is used only when CheckNewAppVersion offered it; the flag is cleared
			// so that a later click downloads.
			if (File.Exists(localPath) && setupLocalApp)
			{
				setupLocalApp = false;
				SetUpdate(localPath);
				return;
			}

			// Switching to the checking page first keeps FormClosing prompting during the
			// download.
			pageControl.ActivePage = checkingPage;
			DownloadUpdate();
		}

		private void btnBuy_Click(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty(liveUpdateMgr.UpdateResponse.BuyUrl))
			{
				// The shell opens the buy URL with its default handler.
				System.Diagnostics.Process.Start(liveUpdateMgr.UpdateResponse.BuyUrl);
			}
		}

		#region UPDATE_UI
		/// <summary>
		/// Language changed.
		/// </summary>
		private void UpdateMainForm_LanguageChanged(object sender, EventArgs e)
		{
			// Re-lays the buttons after their text is translated. Cancel is kept 18 px from the
			// right, Update Now sits 10 px left of Cancel, and Buy sits 10 px left of Update Now.
			// Example: 362 - 97 - 10 = 255 and 255 - 80 - 10 = 165, which matches the designer
			// positions.
			Global.AdjustPositionAndWidth(btnClose, HorizontalAlignment.Right, 12, false);
			Global.AdjustPositionAndWidth(btnClose1, HorizontalAlignment.Right, 12, false);
			Global.AdjustPositionAndWidth(btnCancel, HorizontalAlignment.Right, 18, true);
			btnSetUp.Width = Global.GetControlTextWidth(btnSetUp, true) + 18;
			btnBuy.Width = Global.GetControlTextWidth(btnBuy, true) + 18;
			btnSetUp.Left = (btnCancel.Left - btnSetUp.Width) - 10;
			btnBuy.Left = (btnSetUp.Left - btnBuy.Width) - 10;
		}
		#endregion

		#region Event	
		/// <summary>
		/// Button close click event.
		/// </summary>
		private void btnCloseDownload_Click(object sender, EventArgs e)
		{
			// A hidden progress bar means the check already failed, so the form closes without
			// asking.
			if (!progressBar.Visible)
			{
				Close();
				return;
			}

			string message = ML.GetText("INF_Areyousurecancel","Are you sure to cancel?");
			DialogResult result = MsgBox.Show(message, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
			if (result == DialogResult.OK)
			{
				liveUpdateMgr.Abort();
				// Stops FormClosing from asking the same question again.
				isCloseFormByClose = true;
				Close();
			}
		}

		/// <summary>
		/// Close button click.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Key free.
		/// </summary>
		private void UpdateMainForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Escape goes through FormClosing, so the cancel prompt still applies.
				Close();
			}
		}
		
		private void UpdateMainForm_FormClosed(object sender, FormClosedEventArgs e)
		{

		}

		private void UpdateMainForm_Load(object sender, EventArgs e)
		{

		}

		private void UpdateMainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
            // The form closes freely from the result pages, after a confirmed cancel, or once a
            // download is done. On the checking page the user is asked first.
            if (pageControl.ActivePage == InforPage || pageControl.ActivePage == whatsNewPage || isCloseFormByClose || isDownLoadComplete)
            {
                e.Cancel = false;
            }
            else
            {
                SafeInvoke(new MethodInvoker(() =>
                {
                    // After a failed check the progress bar is hidden and closing is allowed.
                    if (!progressBar.Visible)
                    {
                        e.Cancel = false;
                        return;
                    }

                    string message = ML.GetText("INF_Areyousurecancel", "Are you sure to cancel?");
                    DialogResult result = MsgBox.Show(message, MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
                    // OK aborts the transfer and allows the close; any other answer keeps the form
                    // open.
                    if (result == DialogResult.OK)
                    {
                        liveUpdateMgr.Abort();
                        e.Cancel = false;
                        return;
                    }
                    e.Cancel = true;
                    return;
                }));
            }
		}
		#endregion
    }
}
