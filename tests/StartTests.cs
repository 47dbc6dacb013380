/*
 * Checks what Program.Start sets up along with the main window: Global.MainForm, the active
 * language and its loaded texts, the CustomizeClient PID and the live-update ini file. It also
 * checks which language wins between the host's -L argument and a saved one. Each test disposes
 * what it started and clears Global.MainForm.
 */
using System;
using System.IO;
using System.Reflection;
using DORLAVIO.Localization;
using Syromex.CBS.DrFone;
using Syromex.ScreenRecorder;
using Xunit;

namespace Syromex.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartSetsUpEverythingUpToTheMainWindow()
        {
            MainForm mainForm = Program.Start(new[] { "-L", "ENG", "-S", "true" });
            try
            {
                Assert.Same(mainForm, Global.MainForm);
                Assert.True(PlatformUtils.ShowApp);
                Assert.Equal(Configs.Instance.LangId, ML.ActiveLanguageId);
                // A non-empty text shows that the language resources were loaded, not just that an
                // id was set.
                Assert.NotEqual("", ML.GetText("INF_Connect1", ""));
                Assert.Equal("5118", CustomizeClient.PID);
                Assert.EndsWith("LiveUpdate.ini", Syromex.LiveUpdate.LiveUpdate.iniConfig.FileName);
            }
            finally
            {
                mainForm.Dispose();
                Global.MainForm = null;
            }
        }

        /// <summary>
        /// A first start (no Configs.ini) saves no language, so the host's -L applies; a language
        /// saved in Options wins over -L.
        /// </summary>
        [Fact]
        public void TheSavedLanguageWinsAndWhereNoneIsSavedTheHostsApplies()
        {
            string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
            Configs configs = Configs.Instance;
            string saved = configs.LangId;
            try
            {
                // A new, empty config folder has no Configs.ini, so the Load call below returns a
                // first start's language.
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
                // That language is copied onto the shared instance so the next Start behaves as a
                // first start.
                configs.LangId = ((Configs)typeof(Configs).GetMethod("Load", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null)).LangId;
                Program.Start(new[] { "-L", "DEU", "-S", "false" }).Dispose();
                // With nothing saved, -L DEU becomes both the active language and the config's
                // language.
                Assert.Equal(new[] { "DEU", "DEU" }, new[] { ML.ActiveLanguageId, configs.LangId });

                // A saved ENU must win over the DEU passed to the next Start.
                configs.LangId = "ENU";
                Program.Start(new[] { "-L", "DEU", "-S", "false" }).Dispose();
                Assert.Equal("ENU", ML.ActiveLanguageId);
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
                configs.LangId = saved;
                ML.LoadLangResById(saved);
                // The started windows were disposed inline, but Global.MainForm still points at
                // the last one.
                Global.MainForm = null;
            }
        }
    }
}
