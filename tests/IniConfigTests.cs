/*
 * Tests for IniConfig: values written and read back by section and key, defaults for missing
 * entries, and a file converted to Unicode by ConvertToUnicode that stays readable and writable.
 */
using System.IO;
using DORLAVIO.Configuration;
using Xunit;

namespace Syromex.Tests
{
    public class IniConfigTests
    {
        [Fact]
        public void WrittenValuesReadBackAndMissingKeyGivesDefault()
        {
            // A random name in the temp folder keeps test runs apart.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            var ini = new IniConfig(file);
            ini.WriteValue("Options", "LangId", "DEU");
            ini.WriteBool("Options", "AutoRecord", true);

            Assert.Equal("DEU", ini.ReadValue("Options", "LangId", "ENU"));
            Assert.True(ini.ReadBool("Options", "AutoRecord", false));
            Assert.Equal("ENU", ini.ReadValue("Options", "Missing", "ENU"));
            // Both a missing key in an existing section and a key in a missing section give the
            // default.
            Assert.True(ini.ReadBool("Other", "Missing", true));
            File.Delete(file);
        }

        [Fact]
        public void FileConvertedToUnicodeIsStillReadAndWritten()
        {
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".ini");
            // File.WriteAllText writes UTF-8 without a byte order mark, so the file starts out
            // non-Unicode.
            File.WriteAllText(file, "[Options]\r\nTitle=Größe\r\nLangId=ENU\r\n");
            IniConfig.ConvertToUnicode(file);
            var ini = new IniConfig(file);
            ini.WriteValue("Options", "LangId", "JPN");

            // The non-ASCII value survives the conversion, and the rewritten key keeps its place
            // in the section.
            Assert.Equal(new[] { "Größe", "JPN" }, ini.ReadSectionValues("Options"));
            // 0xFF 0xFE is the UTF-16 little-endian byte order mark.
            Assert.Equal(new byte[] { 0xFF, 0xFE }, new[] { File.ReadAllBytes(file)[0], File.ReadAllBytes(file)[1] });
            File.Delete(file);
        }
    }
}
