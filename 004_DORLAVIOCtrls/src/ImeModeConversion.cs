using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Tables that turn the state of the input method of the current input language into an
    /// ImeMode. Index 3 is the mode of a closed IME; indexes 4 to 9 are read from the open IME's
    /// conversion bits (see GImeContext.GetImeMode): 4 native full shape, 5 native, 6 native
    /// katakana full shape, 7 native katakana, 8 alphanumeric full shape, 9 alphanumeric.
    /// Callers tell the languages apart by comparing table references.
    /// </summary>
    internal static class ImeModeConversion
    {
        private static readonly ImeMode[] japaneseTable =
        {
            ImeMode.Hiragana, ImeMode.Off, ImeMode.On, ImeMode.Off,
            ImeMode.Hiragana, ImeMode.KatakanaHalf, ImeMode.Katakana, ImeMode.KatakanaHalf,
            ImeMode.AlphaFull, ImeMode.Alpha,
        };

        private static readonly ImeMode[] koreanTable =
        {
            ImeMode.Hangul, ImeMode.Alpha, ImeMode.HangulFull, ImeMode.Alpha,
            ImeMode.HangulFull, ImeMode.Hangul, ImeMode.HangulFull, ImeMode.Hangul,
            ImeMode.AlphaFull, ImeMode.Alpha,
        };

        private static readonly ImeMode[] chineseTable =
        {
            ImeMode.On, ImeMode.Off, ImeMode.On, ImeMode.Off,
            ImeMode.On, ImeMode.On, ImeMode.On, ImeMode.On,
            ImeMode.Off, ImeMode.Off,
        };

        private static readonly ImeMode[] unsupportedTable =
        {
            ImeMode.Inherit, ImeMode.Inherit, ImeMode.Inherit, ImeMode.Inherit,
            ImeMode.Inherit, ImeMode.Inherit, ImeMode.Inherit, ImeMode.Inherit,
            ImeMode.Inherit, ImeMode.Inherit,
        };

        public static ImeMode[] JapaneseTable
        {
            get { return japaneseTable; }
        }

        public static ImeMode[] KoreanTable
        {
            get { return koreanTable; }
        }

        public static ImeMode[] UnsupportedTable
        {
            get { return unsupportedTable; }
        }

        /// <summary>
        /// The table of the current input language: Japanese, Korean or Chinese; any other
        /// language, or none that can be read, has no IME (UnsupportedTable).
        /// </summary>
        public static ImeMode[] InputLanguageTable
        {
            get
            {
                string language;
                try
                {
                    InputLanguage inputLanguage = InputLanguage.CurrentInputLanguage;
                    language = inputLanguage == null ? null : inputLanguage.Culture.TwoLetterISOLanguageName;
                }
                catch (Exception)
                {
                    language = null;
                }
                switch (language)
                {
                    case "ja":
                        return japaneseTable;
                    case "ko":
                        return koreanTable;
                    case "zh":
                        return chineseTable;
                    default:
                        return unsupportedTable;
                }
            }
        }
    }
}
