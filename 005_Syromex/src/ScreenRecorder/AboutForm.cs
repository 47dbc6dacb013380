/*
 * Builds the About dialog: the constructor picks a logo file by Configs.Instance.LangId, loads it
 * from the Skin\Default folder under the startup path, and fills the texts from Global.GetStrings,
 * inserting a three-part product version into the description. Clicking the link opens
 * CustomizeClient.HomePage through OpenUrl, and Escape closes the form.
 */
using Microsoft.Win32;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Syromex.ScreenRecorder.Properties;
using Syromex.CBS.DrFone;

namespace Syromex.ScreenRecorder
{
    public partial class AboutForm : GHostForm
    {
        public AboutForm()
        {
            this.InitializeComponent();

            // Used for any language id that none of the branches below match.
            string imgLogoFile = "Water30";

            if (Configs.Instance.LangId == "ARA")
            {
                imgLogoFile = "Water30_ARG";
            }
            else if (Configs.Instance.LangId == "DEU")
            {
                imgLogoFile = "Water30_DE";
            }
            else if (Configs.Instance.LangId == "ESP")
            {
                imgLogoFile = "Water30_ESP";
            }
            else if (Configs.Instance.LangId == "FRA")
            {
                imgLogoFile = "Water30_FR";
            }
            else if (Configs.Instance.LangId == "ITA")
            {
                imgLogoFile = "Water30_ITA";
            }
            else if (Configs.Instance.LangId == "JPN")
            {
                imgLogoFile = "Water30_JPN";
            }
            else if (Configs.Instance.LangId == "NLD")
            {
                imgLogoFile = "Water30_NLD";
            }
            else if (Configs.Instance.LangId == "PTG")
            {
                imgLogoFile = "Water30_PTG";
            }
            // Built with the system's separator: GDI+ opens the file itself, so a backslash path
            // is not found outside Windows.
            string skinImage = Path.Combine(Path.Combine("Skin", "Default"), imgLogoFile + ".png");
            string imageFile = Path.Combine(Application.StartupPath, skinImage);
            // Image.FromFile throws when the file is absent, so a missing logo makes the
            // constructor fail; the file stays open while the Image exists.
            imgLogo.Image = Image.FromFile(imageFile);

            string aboutDesp =  Global.GetStrings("AboutDesc");
            // AboutDesc is treated as a format string whose {0} receives the short version; a
            // placeholder above {0} would make String.Format throw.
            lbIntroduce.Text = String.Format(aboutDesp, GetShortVersion());
            lblCopyright.Text = Global.GetStrings("AboutCopyright");
            this.lblLink.Text = Global.GetStrings("AboutWeb");
            this.wslogo.Image = Resources.wslogo_about;
        }

        private string GetShortVersion()
        {
            string info = System.Windows.Forms.Application.ProductVersion;
            if (!String.IsNullOrEmpty(info))
            {
                string[] vInfo = info.Split('.');
                if (vInfo.Length > 3)       //如果大于3段，则只取3段
                {
                    info = String.Join(".", vInfo, 0, 3);
                }
            }

            return info;
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
        }

        private void lnkSyromex_LinkClicked(object sender, GLinkLabelLinkClickedEventArgs e)
        {
            string homePage = CustomizeClient.HomePage;
            // bJumed is left false, so the page opens in normal mode whatever the jump type; an
            // empty HomePage makes OpenUrl do nothing.
            CustomizeClient.OpenUrl(homePage);
        }

        private void AboutForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Runs through the PreviewKeyDown handler wired in InitializeComponent.
            if (e.KeyCode == Keys.Escape)
                this.Close();
        }
    }
}
