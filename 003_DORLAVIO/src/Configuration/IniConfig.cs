/*
 * Reads and writes an INI file through the Win32 private-profile functions, converting stored text
 * to and from bool, int, ulong, float and DateTime. The file path is fixed when the object is
 * built. Each typed read falls back to the caller's default when the buffer comes back empty. The
 * section readers first fetch the key names and then call ReadValue once per key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;
using System.Globalization;

namespace DORLAVIO.Configuration {
    public class IniConfig : IDisposable {
        /// <summary>
        /// Size of the buffer handed to GetPrivateProfileString; the API cuts longer values or key
        /// lists short.
        /// </summary>
        private const int MaxValueSize = 0x4000;
        private string fileName = null;

        /// <summary>
        /// Without a path, the INI file sits beside the executable with its extension swapped, so
        /// Tool.exe uses Tool.ini.
        /// </summary>
        public IniConfig() {
            InitDefConfigFile();
        }

        public IniConfig(string fileName) {
            this.fileName = fileName;
        }

        public void Dispose() {
        }

        /// <summary>
        /// Rewrites an existing file as UTF-16 with a byte-order mark when it was read as
        /// single-byte, UTF-8 or system-default text; a missing file is skipped, and other
        /// encodings are left as they are.
        /// </summary>
        public static void ConvertToUnicode(string fileName) {
            if (File.Exists(fileName)) {
                using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.ReadWrite, FileShare.Read)) {
                    // Passing true lets the reader take the encoding from a byte-order mark; with
                    // no mark it decodes as UTF-8.
                    StreamReader sr = new StreamReader(fs, true);
                    // Detection runs only once the reader fills its buffer, so Peek must come
                    // before CurrentEncoding is read.
                    sr.Peek();
                    Encoding encoding = sr.CurrentEncoding;
                    if (encoding.IsSingleByte || encoding == System.Text.Encoding.UTF8 || encoding == System.Text.Encoding.Default) {
                        string content = sr.ReadToEnd();
                        // Rewinding and truncating make the new text replace the old bytes rather
                        // than follow them, and starting at position zero lets the writer emit its
                        // UTF-16 preamble.
                        fs.Position = 0;
                        fs.SetLength(0);
                        StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.Unicode);
                        sw.Write(content);
                        // The writer is not closed here, so this Flush is what moves the buffered
                        // text into the file before the using block closes the stream.
                        sw.Flush();
                    }
                }
            }
        }

        public string FileName {
            get { return fileName; }
        }

        private void InitDefConfigFile() {
            this.fileName = Path.ChangeExtension(Application.ExecutablePath, ".ini");
        }

        /// <summary>
        /// 从INI文件中，将指定的键的值读出到提供的缓冲区中。 
        /// </summary>
        /// <param name="section">键值对所在的段名[Section]。</param>
        /// <param name="key">要获取其值的键所在的键名。</param>
        /// <param name="defaultValue">默认值。</param>
        /// <returns>如果成功，则返回读取到的字符值，如果失败，则返回默认值。</returns>
        public string ReadValue(string section, string key, string defaultValue) {
            // The default goes to the API as its fallback, so a missing key copies it into the
            // buffer. An empty result, including a key present with an empty value, also returns
            // defaultValue.
            StringBuilder sb = new StringBuilder(MaxValueSize);
            Win32NativeMethods.GetPrivateProfileString(section, key, defaultValue, sb, MaxValueSize, this.fileName);
            if (sb.Length > 0) {
                return sb.ToString();
            } else {
                return defaultValue;
            }
        }

        public bool ReadBool(string section, string key, bool defaultValue) {
            StringBuilder sb = new StringBuilder(MaxValueSize);
            // A null default makes a missing key leave the buffer empty, which selects the
            // caller's default below.
            Win32NativeMethods.GetPrivateProfileString(section, key, null, sb, MaxValueSize, this.fileName);
            if (sb.Length > 0) {
                string str = sb.ToString();
                bool b = defaultValue;
                // bool.TryParse accepts True/False in any case. On failure it sets b to false and
                // a number decides instead, so "0" gives false and "5" gives true; text like "yes"
                // returns false, not defaultValue.
                if (!bool.TryParse(str, out b)) {
                    int tempValue;
                    if (int.TryParse(str, out tempValue))
                    {
                        b = tempValue != 0;
                    }
                }

                return b;
            } else {
                return defaultValue;
            }
        }

        public int ReadInt(string section, string key, int defaultValue) {
            StringBuilder sb = new StringBuilder(MaxValueSize);
            Win32NativeMethods.GetPrivateProfileString(section, key, null, sb, MaxValueSize, this.fileName);
            if (sb.Length > 0) {
                // TryParse overwrites defaultValue with 0 when the text is not a valid int in the
                // current culture: "42" returns 42, while "abc" or an out-of-range "99999999999"
                // returns 0.
                int.TryParse(sb.ToString(), out defaultValue);
                return defaultValue;
            } else {
                return defaultValue;
            }
        }

        public ulong ReadUInt64(string section, string key, ulong defaultValue) {
            StringBuilder sb = new StringBuilder(MaxValueSize);
            Win32NativeMethods.GetPrivateProfileString(section, key, null, sb, MaxValueSize, this.fileName);
            if (sb.Length > 0) {
                // Same rule as ReadInt: unparsable or negative text such as "-1" returns 0, not
                // the caller's default.
                ulong.TryParse(sb.ToString(), out defaultValue);
                return defaultValue;
            } else {
                return defaultValue;
            }
        }

        public float ReadFloat(string section, string key, float defaultValue) {
            StringBuilder sb = new StringBuilder(MaxValueSize);
            Win32NativeMethods.GetPrivateProfileString(section, key, null, sb, MaxValueSize, this.fileName);
            if (sb.Length > 0) {
                // Invariant culture is tried first, matching WriteFloat, so "1.5" reads as 1.5;
                // the current culture is tried next, and if both fail the result is 0.
                if (!float.TryParse(sb.ToString(), System.Globalization.NumberStyles.Float, CultureInfo.InvariantCulture, out defaultValue))
                {
                    float.TryParse(sb.ToString(), out defaultValue);
                }
                return defaultValue;
            } else {
                return defaultValue;
            }
        }

        public DateTime ReadDateTime(string section, string key, DateTime defaultValue) {
            StringBuilder sb = new StringBuilder(MaxValueSize);
            Win32NativeMethods.GetPrivateProfileString(section, key, null, sb, MaxValueSize, this.fileName);
            if (sb.Length > 0) {
                // The invariant attempt reads back what WriteDateTime stores, and the current
                // culture is tried next; if both fail the result is DateTime.MinValue rather than
                // the default.
                if (!DateTime.TryParse(sb.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.None, out defaultValue))
                {
                    DateTime.TryParse(sb.ToString(), out defaultValue);
                }
                return defaultValue;
            } else {
                return defaultValue;
            }
        }

        public Dictionary<string, string> ReadSection(string section) {
            int MAX_BUFFER = MaxValueSize;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MAX_BUFFER);
            // With a null key the API returns the section's key names, each ending in a null
            // character, so splitting on '\0' and dropping empties yields the names.
            int getChars = Win32NativeMethods.GetPrivateProfileString(section, null, null, pReturnedString, MAX_BUFFER, this.fileName);
            string returnValue = Marshal.PtrToStringAuto(pReturnedString, getChars);
            string[] returnedStrings = returnValue.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            Marshal.FreeCoTaskMem(pReturnedString);

            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string rs in returnedStrings) {
                if (!string.IsNullOrEmpty(rs)) {
                    try {
                        // Each value is a separate ReadValue call. A name already in the
                        // dictionary makes Add throw, and the catch keeps the first entry.
                        result.Add(rs, this.ReadValue(section, rs, string.Empty));
                    } catch(ArgumentException) {
                    }
                }
            }
            return result;
        }

        public Dictionary<string, string> ReadSectionFlipNameValue(string section) {
            int MAX_BUFFER = MaxValueSize;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MAX_BUFFER);
            int getChars = Win32NativeMethods.GetPrivateProfileString(section, null, null, pReturnedString, MAX_BUFFER, this.fileName);
            string returnValue = Marshal.PtrToStringAuto(pReturnedString, getChars);
            string[] returnedStrings = returnValue.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            Marshal.FreeCoTaskMem(pReturnedString);

            Dictionary<string, string> result = new Dictionary<string, string>();
            foreach (string rs in returnedStrings)
            {
                if (!string.IsNullOrEmpty(rs))
                {
                    try
                    {
                        // Values become keys, so keys sharing a value collide: a=1 and b=1 give
                        // {"1": "a"}, and the catch drops the later one.
                        result.Add(this.ReadValue(section, rs, string.Empty), rs);
                    }
                    catch (ArgumentException)
                    {
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the key names found in the section, in the order the API lists them.
        /// </summary>
        public string[] ReadSectionNames(string section) {
            int MAX_BUFFER = MaxValueSize;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MAX_BUFFER);
            int getChars = Win32NativeMethods.GetPrivateProfileString(section, null, null, pReturnedString, MAX_BUFFER, this.fileName);
            string returnValue = Marshal.PtrToStringAuto(pReturnedString, getChars);
            string[] returnedStrings = returnValue.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            Marshal.FreeCoTaskMem(pReturnedString);

            List<string> result = new List<string>();
            foreach (string rs in returnedStrings) {
                if (!string.IsNullOrEmpty(rs)) {
                    result.Add(rs);
                }
            }
            return result.ToArray();
        }

        /// <summary>
        /// Values come back in the order ReadSectionNames lists the keys, so the two arrays line up
        /// if the file is unchanged between calls; duplicate values are kept.
        /// </summary>
        public string[] ReadSectionValues(string section) {
            int MAX_BUFFER = MaxValueSize;
            IntPtr pReturnedString = Marshal.AllocCoTaskMem(MAX_BUFFER);
            int getChars = Win32NativeMethods.GetPrivateProfileString(section, null, null, pReturnedString, MAX_BUFFER, this.fileName);
            string returnValue = Marshal.PtrToStringAuto(pReturnedString, getChars);
            string[] returnedStrings = returnValue.Split(new char[] { '\0' }, StringSplitOptions.RemoveEmptyEntries);
            Marshal.FreeCoTaskMem(pReturnedString);

            List<string> result = new List<string>();
            foreach (string rs in returnedStrings) {
                if (!string.IsNullOrEmpty(rs)) {
                    result.Add(this.ReadValue(section, rs, string.Empty));
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// 将指定的键的值写到指定的段的指定位置，如果不存在该段就新建，如果不存在该键名就新建。
        /// </summary>
        /// <param name="section">键值对所在的段名[Section]。</param>
        /// <param name="key">要写入的键的键名。</param>
        /// <param name="value">要写入的键的值。</param>
        public void WriteValue(string section, string key, string value) {
            // A null value deletes the key, which is the same call DeleteKey makes.
            Win32NativeMethods.WritePrivateProfileString(section, key, value, this.fileName);
        }

        public void WriteBool(string section, string key, bool value) {
            Win32NativeMethods.WritePrivateProfileString(section, key, value.ToString(), this.fileName);
        }

        public void WriteInt(string section, string key, int value) {
            // Formatted with the current culture, the same culture ReadInt parses with.
            Win32NativeMethods.WritePrivateProfileString(section, key, value.ToString(), this.fileName);
        }

        public void WriteDateTime(string section, string key, DateTime value) {
            // The fixed invariant pattern is read back by ReadDateTime's first parse attempt;
            // fractions of a second are dropped.
            Win32NativeMethods.WritePrivateProfileString(section, key, value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture), this.fileName);
        }

        public void WriteFloat(string section, string key, float value) {
            Win32NativeMethods.WritePrivateProfileString(section, key, value.ToString(CultureInfo.InvariantCulture), this.fileName);
        }

        public void WriteSection(string section, string sectionValue) {
            // Replaces all entries of the section with sectionValue, which the API reads as
            // key=value entries.
            Win32NativeMethods.WritePrivateProfileSection(section, sectionValue, this.fileName);
        }

        public void WriteSection(string section) {
            Win32NativeMethods.WritePrivateProfileSection(section, string.Empty, this.fileName);
        }

        public void WriteSectionItems(string section, Dictionary<string, string> items)
        {
            // Deleting first means keys missing from items disappear; with an empty dictionary the
            // section is removed and not recreated.
            DeleteSection(section);
            foreach (KeyValuePair<string, string> kp in items)
            {
                // Each pair is its own file write, in the dictionary's enumeration order.
                WriteValue(section, kp.Key, kp.Value);
            }
        }

        /// <summary>
        /// 清除某个段(Section)。
        /// </summary>
        /// <param name="section"></param>
        public void DeleteSection(string section) {
            Win32NativeMethods.WritePrivateProfileString(section, null, null, this.fileName);
        }
        /// <summary>
        /// 清除某个键(Key)。
        /// </summary>
        /// <param name="Section"></param>
        /// <param name="Key"></param>
        public void DeleteKey(string Section, string Key) {
            Win32NativeMethods.WritePrivateProfileString(Section, Key, null, this.fileName);
        }
    }
}
