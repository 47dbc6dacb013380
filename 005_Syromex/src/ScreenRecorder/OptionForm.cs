/*
 * Modal settings dialog for the output folder, the auto-open flag and the UI language. The
 * constructor fits fonts and layout to PlatformUtils.InputLanguage and fills the language list.
 * Load copies Configs.Instance into the controls. The OK handler writes them back, saves, and then
 * reloads language resources and customization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Forms;
using DORLAVIO.Localization;
using Syromex.CBS.DrFone;

namespace Syromex.ScreenRecorder
{
    public partial class OptionForm : GHostForm
    {
        public static bool ShowOption()
        {
            using (OptionForm dstForm = new OptionForm())
            {
                // btnOk carries DialogResult.OK and btnCancel carries No, and Escape closes the
                // form, so only the OK button gives true. The form is disposed afterwards.
                return dstForm.ShowDialog(Global.MainForm) == DialogResult.OK;
            }
        }

        public OptionForm()
        {
            InitializeComponent();
            if (PlatformUtils.InputLanguage == "CHS" || PlatformUtils.InputLanguage == "CHT")
            {
                Global.SetNewFont(GControls);
            }
            else if (PlatformUtils.InputLanguage == "DEU")
            {
                // Widening by 50 and moving left by 50 keeps the button's right edge where it was.
                btnOk.Width += 50;
                btnOk.Left -= 50;
            }

            LoadLanguages();
        }

        void LoadLanguages()
        {
            cbLanguages.Clear();
            List<string> languageList = CustomizeClient.SupportLanguage;
            for (int i = 0; i < languageList.Count; i++)
            {
                // Cuts each entry at its first NUL, so "CHS\0\0" becomes "CHS". The result is
                // written back into the list so the Contains checks below match.
                int nullIndex = languageList[i].IndexOf('\0');
                if (nullIndex >= 0)
                {
                    languageList[i] = languageList[i].Substring(0, nullIndex);
                }
            }

            foreach (var mLanguageItem in ML.Languages)
            {
                // ML ids ENU and ESP are shown when the supported list has ENG or ESN. && binds
                // tighter than ||, so each alias pair is tested together.
                if (languageList.Contains(mLanguageItem.Id) || (mLanguageItem.Id == "ENU" && languageList.Contains("ENG") ||
                    mLanguageItem.Id == "ESP" && languageList.Contains("ESN")))
                {
                    cbLanguages.Items.Add(mLanguageItem.LocaleName);
                    if (mLanguageItem.Id == Configs.Instance.LangId)
                    {
                        cbLanguages.SelectedIndex = cbLanguages.Items.Count - 1;
                    }
                }
            }

            cbLanguages.Items.Sort();
        }

        private void OptionForm_Load(object sender, EventArgs e)
        {
            cbAutoOpen.Checked = Configs.Instance.OpenFolder;
            edtPath.Text = Configs.Instance.SaveFolder;
        }

        private void btnBrowser_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            if (dialog.ShowDialog(Global.MainForm) == DialogResult.OK)
            {
                edtPath.Text = dialog.SelectedPath;
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // With an empty path nothing is saved or reloaded, though the button's DialogResult
            // still closes the dialog.
            if (!String.IsNullOrEmpty(edtPath.Text))
            {
                Configs.Instance.SaveFolder = edtPath.Text;
                Configs.Instance.OpenFolder = cbAutoOpen.Checked;
                // With no selection, the current id is kept.
                Configs.Instance.LangId = cbLanguages.SelectedItem != null ? GetLangIdByLocalName(cbLanguages.SelectedItem.ToString()) : Configs.Instance.LangId;
                Configs.Save();
                // Both reloads use the LangId assigned above.
                ML.LoadLangResById(Configs.Instance.LangId);
                string customizationPath = Path.Combine(Global.AppPath, "Customization.xml");
                LanguageCode languageCode = CustomizeClient.StringToLanguageCode(Configs.Instance.LangId);
                CustomizeClient.Init(customizationPath, languageCode);
            }
        }

        string GetLangIdByLocalName(string localName)
        {
            foreach (LanguageItem mLanguageItem in ML.Languages)
            {
                if (mLanguageItem.LocaleName == localName)
                {
                    return mLanguageItem.Id;
                }
            }
            // A locale name with no match falls back to "ENU".
            return "ENU";
        }

        private void OptionForm_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
            {
                Close();
            }
        }
    }
}
