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
    }
}
