using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using DORLAVIO.Ctrls;
using DORLAVIO.Localization;
using DrFone.Reg;
using Syromex.CBS.DrFone;
using Syromex.LiveUpdate;

namespace Syromex.ScreenRecorder
{
    /// <summary>
    /// The main window: the connection steps while no device mirrors to it, and the menu that
    /// opens the application's dialogs.
    /// </summary>
    public class MainForm : GHostForm
    {
        private MenuStrip menu;
        private ToolStripMenuItem menuRegister;
        private ToolStripMenuItem menuOptions;
        private ToolStripMenuItem menuCheckUpdate;
        private ToolStripMenuItem menuFeedback;
        private ToolStripMenuItem menuAbout;
        private iOS7WizardControl wizard;

        public MainForm()
        {
            InitializeComponent();
            // The steps are laid out at 738x366 for a 6x12 font and scaled by the font they get
            // here (Tahoma 9, about 4/3 under Mono): the window holds them at that scale.
            SizeF font = wizard.CurrentAutoScaleDimensions;
            ClientSize = new Size((int)(738 * font.Width / 6), menu.Height + (int)(366 * font.Height / 12));
            wizard.LoadXml();
            ML.Change += ML_Change;
            CBSManager.UnRegistered += CBSManager_UnRegistered;
            InitializeMirroring();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ML.Change -= ML_Change;
                CBSManager.UnRegistered -= CBSManager_UnRegistered;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.menu = new MenuStrip();
            this.menuRegister = new ToolStripMenuItem();
            this.menuOptions = new ToolStripMenuItem();
            this.menuCheckUpdate = new ToolStripMenuItem();
            this.menuFeedback = new ToolStripMenuItem();
            this.menuAbout = new ToolStripMenuItem();
            this.wizard = new iOS7WizardControl();
            this.menu.SuspendLayout();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.menu.Items.AddRange(new ToolStripItem[] { this.menuRegister, this.menuOptions, this.menuCheckUpdate, this.menuFeedback, this.menuAbout });
            this.menu.Name = "menu";
            this.menuRegister.Name = "menuRegister";
            this.menuRegister.Text = "Register";
            this.menuRegister.Click += new EventHandler(this.menuRegister_Click);
            this.menuOptions.Name = "menuOptions";
            this.menuOptions.Text = "Options";
            this.menuOptions.Click += new EventHandler(this.menuOptions_Click);
            this.menuCheckUpdate.Name = "menuCheckUpdate";
            this.menuCheckUpdate.Text = "Check for updates";
            this.menuCheckUpdate.Click += new EventHandler(this.menuCheckUpdate_Click);
            this.menuFeedback.Name = "menuFeedback";
            this.menuFeedback.Text = "Feedback";
            this.menuFeedback.Click += new EventHandler(this.menuFeedback_Click);
            this.menuAbout.Name = "menuAbout";
            this.menuAbout.Text = "About";
            this.menuAbout.Click += new EventHandler(this.menuAbout_Click);
            // 
            // wizard
            // 
            this.wizard.Dock = DockStyle.Fill;
            this.wizard.Name = "wizard";
            // 
            // MainForm
            // 
            this.ClientSize = new Size(780, 430);
            this.Controls.Add(this.wizard);
            this.Controls.Add(this.menu);
            this.MainMenuStrip = this.menu;
            this.Font = new Font("Tahoma", 9F);
            this.MaximizeBox = false;
            this.Name = "MainForm";
            this.SkinName = "TrialHintForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Screen Recorder";
            this.LanguageChanged += new EventHandler(this.MainForm_LanguageChanged);
            this.WindowStateChanged += new DORLAVIO.Forms.WindowStateChangedEventHandler(PlatformUtils.ToolWindowStateChanged);
            this.menu.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void ML_Change(LanguageChangeEventArgs e)
        {
            ML.LoadFormLangRes(this);
            wizard.LoadXml();
        }

        private void MainForm_LanguageChanged(object sender, EventArgs e)
        {
            menuRegister.Text = ML.GetText("Menu_Register", "Register");
            menuOptions.Text = ML.GetText("Menu_Options", "Options");
            menuCheckUpdate.Text = ML.GetText("Menu_CheckUpdate", "Check for updates");
            menuFeedback.Text = ML.GetText("Menu_Feedback", "Feedback");
            menuAbout.Text = ML.GetText("Menu_About", "About");
        }

        private void menuRegister_Click(object sender, EventArgs e)
        {
            using (RegisterForm register = new RegisterForm())
            {
                register.ShowDialog(this);
            }
        }

        /// <summary>
        /// While the copy is not registered, the trial hint comes first (Program.Main, before the
        /// main window): Buy opens the order page, Register the registration window, Continue goes
        /// on to the main window.
        /// </summary>
        public void ShowTrailHint()
        {
            if (DrFoneProductReg.Registered)
            {
                return;
            }
            TrailFormDialog result;
            using (WAFTrailForm trail = new WAFTrailForm())
            {
                if (trail.ShowDialog(Visible ? this : null) != DialogResult.OK)
                {
                    return;
                }
                result = trail.TrailFormDialogResult;
            }
            if (result == TrailFormDialog.Buy)
            {
                CustomizeClient.OpenUrl(CustomizeClient.OrderPage, false);
            }
            else if (result == TrailFormDialog.Register)
            {
                menuRegister_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The licence check took the registration back: the trial hint shows again.
        /// </summary>
        private void CBSManager_UnRegistered(object sender, EventArgs e)
        {
            if (Visible)
            {
                ShowTrailHint();
            }
        }

        private void menuOptions_Click(object sender, EventArgs e)
        {
            OptionForm.ShowOption();
        }

        private void menuCheckUpdate_Click(object sender, EventArgs e)
        {
            // A manual check shows the form (its checking page) while it asks, so that a failure
            // is seen too; the form closes itself when the settings name no server.
            UpdateMainForm update = new UpdateMainForm();
            update.CheckUpdate(CheckUpdateMethod.cumManual, CustomizeClient.PID, Application.ProductVersion, DrFoneProductReg.Email);
            if (!update.IsDisposed)
            {
                update.Show();
            }
        }

        private void menuFeedback_Click(object sender, EventArgs e)
        {
            FeedBackForm.ShowFeedBack(false);
        }

        private void menuAbout_Click(object sender, EventArgs e)
        {
            using (AboutForm about = new AboutForm())
            {
                about.ShowDialog(this);
            }
        }

        #region Mirroring
        private delegate void ShowMirroringHandle(bool connected, string deviceName, string folder);

        private AirPlayManager airPlayManager;
        private Label lblDevice;
        private FileStream videoFile;
        private FileStream audioFile;
        private byte[] streamBuffer = new byte[0];

        /// <summary>
        /// The label that shows the mirroring device's name in place of the connection steps,
        /// and the AirPlay receiver's start (at load) and stop (at close).
        /// </summary>
        private void InitializeMirroring()
        {
            this.lblDevice = new Label();
            this.lblDevice.Dock = DockStyle.Fill;
            this.lblDevice.Font = new Font("Tahoma", 16F, FontStyle.Bold);
            this.lblDevice.Name = "lblDevice";
            this.lblDevice.TextAlign = ContentAlignment.MiddleCenter;
            this.lblDevice.Visible = false;
            this.Controls.Add(this.lblDevice);
            this.lblDevice.BringToFront();
            this.Load += new EventHandler(this.MainForm_Load);
            this.FormClosed += new FormClosedEventHandler(this.MainForm_FormClosed);
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            airPlayManager = new AirPlayManager();
            airPlayManager.AirDeviceConnectedEvent = new AirDeviceConnectedHandle(AirPlay_DeviceConnected);
            airPlayManager.AirDeviceStreamEvent = new AirDeviceStreamHandle(AirPlay_DeviceStream);
            if (!airPlayManager.StartServer())
            {
                MsgBox.ShowWarn(ML.GetText("INF_AirPlayStartFail", "The AirPlay receiver could not be started."));
            }
        }

        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (airPlayManager != null)
            {
                airPlayManager.StopServer();
                EndRecording();
            }
        }

        /// <summary>
        /// Runs on the receiver's thread. The current device is set before returning, since
        /// AirPlayManager reads its model right after; the recording is started and ended here,
        /// in the order the buffers come, and the window is changed on its own thread without
        /// waiting (StopServer joins the receiver's thread).
        /// </summary>
        internal void AirPlay_DeviceConnected(bool connected, AirplayClientInfo airplayClientInfo)
        {
            string folder = null;
            if (connected)
            {
                airPlayManager.CurrentAirplayClientInfo = airplayClientInfo;
                StartRecording(airplayClientInfo.name);
            }
            else
            {
                folder = EndRecording();
                airPlayManager.ClearClientInfo();
            }
            if (InvokeRequired)
            {
                BeginInvoke(new ShowMirroringHandle(ShowMirroring), new object[] { connected, airplayClientInfo.name, folder });
            }
            else
            {
                ShowMirroring(connected, airplayClientInfo.name, folder);
            }
        }

        private void ShowMirroring(bool connected, string deviceName, string folder)
        {
            lblDevice.Text = connected ? deviceName : string.Empty;
            lblDevice.Visible = connected;
            wizard.Visible = !connected;
            if (folder != null && Configs.Instance.OpenFolder)
            {
                Process.Start(folder);
            }
        }

        /// <summary>
        /// Video (YUV 4:2:0 full and diff frames) is appended to one file, audio (type -1000, raw
        /// AAC) to the other.
        /// </summary>
        internal void AirPlay_DeviceStream(IntPtr userData, IntPtr streamData, int streamSize, int type, long timestamp, int seq)
        {
            FileStream file = type == -1000 ? audioFile : videoFile;
            if (file == null || streamSize <= 0)
            {
                return;
            }
            if (streamBuffer.Length < streamSize)
            {
                streamBuffer = new byte[streamSize];
            }
            Marshal.Copy(streamData, streamBuffer, 0, streamSize);
            file.Write(streamBuffer, 0, streamSize);
        }

        /// <summary>
        /// Opens "name yyyy-MM-dd HH-mm-ss.yuv" and ".aac" in the output folder, after ending a
        /// recording still open.
        /// </summary>
        private void StartRecording(string deviceName)
        {
            EndRecording();
            string folder = Configs.Instance.SaveFolder;
            Directory.CreateDirectory(folder);
            string name = string.Format("{0} {1:yyyy-MM-dd HH-mm-ss}", deviceName, DateTime.Now);
            foreach (char c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }
            videoFile = new FileStream(Path.Combine(folder, name + ".yuv"), FileMode.Create, FileAccess.Write);
            audioFile = new FileStream(Path.Combine(folder, name + ".aac"), FileMode.Create, FileAccess.Write);
        }

        /// <summary>Closes the recording's files; returns their folder, or null when none was open.</summary>
        private string EndRecording()
        {
            if (videoFile == null)
            {
                return null;
            }
            string folder = Path.GetDirectoryName(videoFile.Name);
            videoFile.Close();
            audioFile.Close();
            videoFile = null;
            audioFile = null;
            return folder;
        }
        #endregion
    }
}
