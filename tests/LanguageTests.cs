using System.IO;
using DORLAVIO.Localization;
using Xunit;

namespace Syromex.Tests
{
    public class LanguageTests
    {
        [Fact]
        public void LanguagesFolderSelectsByIdAndAliasAndGivesTexts()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "English.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><LanguageResource Id=\"ENU\" Name=\"English\" LangID=\"1033\">" +
                "<Strings><INF_OK>OK</INF_OK></Strings></LanguageResource>");
            File.WriteAllText(Path.Combine(dir, "German.xml"),
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><LanguageResource Id=\"DEU\" Name=\"Deutsch\" LangID=\"1031\">" +
                "<Strings><INF_OK>Ja</INF_OK></Strings></LanguageResource>");

            Assert.Equal(2, ML.LoadLanguages(dir, "*.xml"));

            Assert.True(ML.LoadLangResById("deu"));
            Assert.Equal("Ja", ML.GetText("INF_OK", "x"));
            Assert.Equal("de-DE", ML.ActiveLanguageLocalName);

            Assert.True(ML.LoadLangResById("eng"));
            Assert.Equal("ENU", ML.ActiveLanguageId);
            Assert.Equal("OK", ML.GetText("INF_OK", "x"));
            Assert.Equal("fallback", ML.GetText("INF_Missing", "fallback"));
        }
    }
}
