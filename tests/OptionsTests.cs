/*
 * Drives the options dialog three times, each through a timer armed before OptionForm.ShowOption
 * that fills the form and clicks a button once the form is visible. The first run clicks OK with a
 * new folder, flipped auto-open and German, the second clicks Cancel after typing the old folder
 * back, and the third clicks OK while the saved language id is one the list does not offer. The
 * finally block restores the config values, XDG_CONFIG_HOME and the language, and disposes the
 * main window.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using DORLAVIO.Localization;
using Syromex.ScreenRecorder;
using Xunit;
using static Syromex.Tests.TestForms;

namespace Syromex.Tests
{
    public class OptionsTests
    {
        [Fact]
        public void OkSavesTheSettingsAndSwitchesTheLanguageCancelKeepsThem()
        {
            // The main window is needed so its Options menu text can show whether the language
            // switch reached open windows.
            MainForm mainForm = Program.Start(new[] { "-L", "ENG", "-S", "true" });
            Configs configs = Configs.Instance;
            // The old values are kept so the finally block can put them back whatever the asserts
            // do.
            string oldLang = configs.LangId, oldFolder = configs.SaveFolder;
            bool oldOpen = configs.OpenFolder;
            // A random name under the temp folder, so a read-back folder can only match what this
            // run saved.
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            try
            {
                // The settings are saved into a folder of the test's own, not the user's.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                WhenShown<OptionForm>(form =>
                {
                    Field<GEdit>(form, "edtPath").Text = folder;
                    Field<GCheckBox>(form, "cbAutoOpen").Checked = !oldOpen;
                    GComboBox languages = Field<GComboBox>(form, "cbLanguages");
                    // The language is chosen by its display name, and the asserts below expect it
                    // to map to the id DEU.
                    languages.SelectedIndex = languages.Items.IndexOf("Deutsch");
                    Field<IButtonControl>(form, "btnOk").PerformClick();
                });
                Assert.True(OptionForm.ShowOption());

                // The non-public static Load builds a separate Configs, so its values show what OK
                // saved rather than what the shared instance holds.
                Configs reread = (Configs)typeof(Configs).GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                Assert.Equal(new object[] { "DEU", folder, !oldOpen }, new object[] { reread.LangId, reread.SaveFolder, reread.OpenFolder });
                Assert.Equal("DEU", ML.ActiveLanguageId);
                // "Optionen" shows that the main window's texts were reloaded, not only the active
                // language id.
                Assert.Equal("Optionen", Field<ToolStripMenuItem>(mainForm, "menuOptions").Text);

                WhenShown<OptionForm>(form =>
                {
                    Field<GEdit>(form, "edtPath").Text = oldFolder;
                    Field<IButtonControl>(form, "btnCancel").PerformClick();
                });
                // Cancel returns false and drops the typed folder, so SaveFolder stays at the
                // folder saved by the first OK.
                Assert.False(OptionForm.ShowOption());
                Assert.Equal(folder, Configs.Instance.SaveFolder);

                // A saved language that is not offered keeps its id on OK.
                configs.LangId = "XXX";
                WhenShown<OptionForm>(form => Field<IButtonControl>(form, "btnOk").PerformClick());
                Assert.True(OptionForm.ShowOption());
                Assert.Equal("XXX", Configs.Instance.LangId);
            }
            finally
            {
                configs.LangId = oldLang;
                configs.SaveFolder = oldFolder;
                configs.OpenFolder = oldOpen;
                // Setting a variable to null removes it, so an unset XDG_CONFIG_HOME is left unset
                // again.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                ML.LoadLangResById(oldLang);
                mainForm.Dispose();
                Global.MainForm = null;
            }
        }
    }
}
