using System;
using System.Drawing;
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
            wizard.LoadXml();
            ML.Change += ML_Change;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                ML.Change -= ML_Change;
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
            this.ClientSize = new Size(738, 390);
            this.Controls.Add(this.wizard);
            this.Controls.Add(this.menu);
            this.MainMenuStrip = this.menu;
            this.Font = new Font("Tahoma", 9F);
            this.FullSkin = true;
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

        private void menuOptions_Click(object sender, EventArgs e)
        {
            OptionForm.ShowOption();
        }

        private void menuCheckUpdate_Click(object sender, EventArgs e)
        {
            new UpdateMainForm().CheckUpdate(CheckUpdateMethod.cumManual, CustomizeClient.PID, Application.ProductVersion, DrFoneProductReg.Email);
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
    }
}
