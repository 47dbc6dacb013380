/*
 * Tests for the ML localization class. One loads languages from loose XML files and a
 * password-protected zip, switches the active language by id and alias, and reads texts with
 * fallbacks. The other applies a language's form section to a form and its child controls by name.
 * Language builds the XML for each resource.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;
using DORLAVIO.Localization;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace Syromex.Tests
{
    public class LanguageTests
    {
        /// <summary>
        /// Id is used for both the Id and Name attributes; body goes inside the root element
        /// unchanged.
        /// </summary>
        static string Language(string id, string langId, string body)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><LanguageResource Id=\"" + id + "\" Name=\"" + id +
                "\" LangID=\"" + langId + "\">" + body + "</LanguageResource>";
        }

        static string NewFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void LanguagesFolderWithPackageSelectsByIdAndAliasAndGivesTexts()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "English.xml"), Language("ENU", "1033", "<Strings><INF_OK>OK</INF_OK></Strings>"));
            File.WriteAllText(Path.Combine(dir, "German.xml"), Language("DEU", "1031", "<Strings><INF_OK>Ja</INF_OK></Strings>"));
            // The zip is password-protected, and the same password is passed to LoadLanguages
            // below.
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(dir, "Packages.zip"))))
            {
                zip.Password = "secret";
                zip.PutNextEntry(new ZipEntry("French.xml"));
                byte[] data = Encoding.UTF8.GetBytes(Language("FRA", "1036", "<Strings><INF_OK>Oui</INF_OK></Strings>"));
                zip.Write(data, 0, data.Length);
            }

            // The call returns 2, yet three languages end up listed, the zip's entry included.
            Assert.Equal(2, ML.LoadLanguages(dir, "*", "secret"));
            Assert.Equal(3, ML.Languages.Count);

            // Ids match regardless of case.
            Assert.True(ML.LoadLangResById("fra"));
            Assert.Equal("Oui", ML.GetText("INF_OK", "x"));
            // The local name comes from LangID 1036, the Windows locale id for French (France).
            Assert.Equal("fr-FR", ML.ActiveLanguageLocalName);

            Assert.True(ML.LoadLangResById("deu"));
            Assert.Equal("Ja", ML.GetText("INF_OK", "x"));

            // "eng" is not an Id; it selects ENU, as the alias of English.
            Assert.True(ML.LoadLangResById("eng"));
            Assert.Equal("ENU", ML.ActiveLanguageId);
            Assert.Equal("OK", ML.GetText("INF_OK", "x"));
            // A key missing from the active language gives the default argument.
            Assert.Equal("fallback", ML.GetText("INF_Missing", "fallback"));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void LoadFormLangResSetsFormAndChildTexts()
        {
            string dir = NewFolder();
            File.WriteAllText(Path.Combine(dir, "German.xml"), Language("DEU", "1031",
                "<Forms><MainForm Text=\"Hauptfenster\"><button1 Text=\"Schließen\"/></MainForm></Forms>"));
            ML.LoadLanguages(dir, "*.xml");
            Assert.True(ML.LoadLangResById("DEU"));

            using (var form = new MainForm())
            {
                Assert.True(ML.LoadFormLangRes(form));
                Assert.Equal("Hauptfenster", form.Text);
                // The form's section is found by the form's Name and the child by its control
                // name.
                Assert.Equal("Schließen", form.Controls["button1"].Text);
            }
            Directory.Delete(dir, true);
        }

        /// <summary>A form as the designer makes it: its controls in fields, named after them.</summary>
        class MainForm : Form, ILocalizationContainer
        {
            private Button button1 = new Button { Name = "button1", Text = "Close" };

            public MainForm()
            {
                Name = "MainForm";
                Text = "Main";
                Controls.Add(button1);
            }

            public void OnLanguageChanged(EventArgs e) { }
            public void OnCustomComponentLanguage(CustomComponentLanguageEventArgs e) { }
            public void OnLoadLanguage(EventArgs e) { }
            /// <summary>
            /// Searches from the form itself.
            /// </summary>
            public Component FindChildComponent(string name, bool recursion) { return FindChildComponent(this, name, recursion); }
            public Component FindChildComponent(Component component, string name, bool recursion)
            {
                // Controls.Find matches by Name, descending into children when recursion is true;
                // the first match is returned, or null if none.
                Control[] found = ((Control)component).Controls.Find(name, recursion);
                return found.Length > 0 ? found[0] : null;
            }
            /// <summary>
            /// Returns false: no tooltip is set.
            /// </summary>
            public bool SetToolTip(string tipMemberName, object component, string tipText) { return false; }
        }
    }
}
