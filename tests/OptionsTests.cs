using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Localization;
using Syromex.ScreenRecorder;
using Xunit;

namespace Syromex.Tests
{
    public class OptionsTests
    {
        static object Field(object owner, string name)
        {
            return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }

        /// <summary>Once the options dialog shows, lets the action fill it in.</summary>
        static void WhenShown(Action<OptionForm> action)
        {
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms)
                {
                    if (form is OptionForm && form.Visible)
                    {
                        timer.Stop();
                        action((OptionForm)form);
                        return;
                    }
                }
            };
            timer.Start();
        }

        [Fact]
        public void OkSavesTheSettingsAndSwitchesTheLanguageCancelKeepsThem()
        {
            MainForm mainForm = Program.Start(new[] { "-L", "ENG", "-S", "true" });
            Configs configs = Configs.Instance;
            string oldLang = configs.LangId, oldFolder = configs.SaveFolder;
            bool oldOpen = configs.OpenFolder;
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                WhenShown(form =>
                {
                    ((GEdit)Field(form, "edtPath")).Text = folder;
                    ((GCheckBox)Field(form, "cbAutoOpen")).Checked = !oldOpen;
                    GComboBox languages = (GComboBox)Field(form, "cbLanguages");
                    languages.SelectedIndex = languages.Items.IndexOf("Deutsch");
                    ((IButtonControl)Field(form, "btnOk")).PerformClick();
                });
                Assert.True(OptionForm.ShowOption());

                Configs reread = (Configs)typeof(Configs).GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                Assert.Equal(new object[] { "DEU", folder, !oldOpen }, new object[] { reread.LangId, reread.SaveFolder, reread.OpenFolder });
                Assert.Equal("DEU", ML.ActiveLanguageId);
                Assert.Equal("Optionen", ((ToolStripMenuItem)Field(mainForm, "menuOptions")).Text);

                WhenShown(form =>
                {
                    ((GEdit)Field(form, "edtPath")).Text = oldFolder;
                    ((IButtonControl)Field(form, "btnCancel")).PerformClick();
                });
                Assert.False(OptionForm.ShowOption());
                Assert.Equal(folder, Configs.Instance.SaveFolder);
            }
            finally
            {
                configs.LangId = oldLang;
                configs.SaveFolder = oldFolder;
                configs.OpenFolder = oldOpen;
                Configs.Save();
                ML.LoadLangResById(oldLang);
                mainForm.Dispose();
                Global.MainForm = null;
            }
        }
    }
}
