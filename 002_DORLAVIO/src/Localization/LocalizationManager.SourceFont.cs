/*
 * Holds the base font read from a language file's Font element and applies it to a form's font and
 * text colour. The constructor reads a name, size, style, colour and a named GDI charset; for each
 * field, a zero or empty value means the caller's value is kept. Validate merges these values with
 * the current font and builds a new Font only when something differs. It passes a colour back
 * through its ref parameter. The static table maps charset names to numbers for the constructor's
 * lookup.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Xml;

namespace DORLAVIO.Localization
{
    public partial class LocalizationManager
    {
        /// <summary>
        /// Represents the font described by the language file.
        /// </summary>
        public struct SourceFont
        {
            /// <summary>
            /// In Validate, an empty Name, a Size of 0, Style Regular, Character 0 and Color.Empty
            /// each leave the caller's value unchanged.
            /// </summary>
            public string Name;
            public float Size;
            public FontStyle Style;
            public int Character;
            public Color Color;

            /// <summary>
            /// The static constructor fills this table once; after that it is only read, by
            /// GetCharacterIndex.
            /// </summary>
            private static readonly FontCharSetAssociation[] CharactersList;

            /// <summary>
            /// Basic constructor. Creates a font value based on the element given.
            /// </summary>
            /// <param name="controller">The element to base the property values on.</param>
            public SourceFont(XmlElement controller)
            {
                Name = TranslateUtilities.GetAttribute(controller, "Name");
                Size = TranslateUtilities.GetIntFromString(TranslateUtilities.GetAttribute(controller, "Size"), 0);
                Style = TranslateUtilities.GetFontStyle(TranslateUtilities.GetAttribute(controller, "Style"));
                Color = TranslateUtilities.GetColorFromName(TranslateUtilities.GetAttribute(controller, "Color"), Color.Empty);

                // Character is set before the early returns because a struct constructor must
                // assign every field before it returns.
                Character = 0;
                string character = TranslateUtilities.GetAttribute(controller, "Character");

                if (string.IsNullOrEmpty(character))
                {
                    return;
                }

                int result = TranslateUtilities.GetIntFromString(character, -1);
                if (result != -1)
                {
                    return;
                }

                // The attribute text is matched against the names in CharactersList. An
                // unrecognised name gives 0, which Validate treats as keeping the current charset.
                Character = GetCharacterIndex(character);
            }

            static SourceFont()
            {
                CharactersList = new FontCharSetAssociation[]
                {
                    new FontCharSetAssociation(0, "ANSI_CHARSET"),
                    new FontCharSetAssociation(1, "DEFAULT_CHARSET"),
                    new FontCharSetAssociation(2, "SYMBOL_CHARSET"),
                    new FontCharSetAssociation(77, "MAC_CHARSET"),
                    new FontCharSetAssociation(128, "SHIFTJIS_CHARSET"),
                    new FontCharSetAssociation(129, "HANGUL_CHARSET"),
                    new FontCharSetAssociation(130, "JOHAB_CHARSET"),
                    new FontCharSetAssociation(134, "GB2312_CHARSET"),
                    new FontCharSetAssociation(136, "CHINESEBIG5_CHARSET"),
                    new FontCharSetAssociation(161, "GREEK_CHARSET"),
                    new FontCharSetAssociation(162, "TURKISH_CHARSET"),
                    new FontCharSetAssociation(177, "HEBREW_CHARSET"),
                    new FontCharSetAssociation(178, "ARABIC_CHARSET"),
                    new FontCharSetAssociation(186, "BALTIC_CHARSET"),
                    new FontCharSetAssociation(204, "RUSSIAN_CHARSET"),
                    new FontCharSetAssociation(222, "THAI_CHARSET"),
                    new FontCharSetAssociation(238, "EASTEUROPE_CHARSET"),
                    new FontCharSetAssociation(255, "OEM_CHARSET")
                };
            }

            /// <summary>
            /// Creates the font to use instead of the given font, and sets the color if one is given.
            /// </summary>
            /// <param name="defaultValue">The current font.</param>
            /// <param name="foreColor">The current color.</param>
            /// <returns>The new font, or the current font if nothing differs.</returns>
            public Font Validate(Font defaultValue, ref Color foreColor)
            {
                // softReturn starts as the caller's font, so that font is returned unless a
                // different font is built successfully.
                Font softReturn = defaultValue;

                string name = Name;
                if (string.IsNullOrEmpty(name))
                {
                    name = defaultValue.Name;
                }

                float size = Size;
                if (size == 0f)
                {
                    size = defaultValue.Size;
                }

                FontStyle style = Style;
                // Regular is the zero value of FontStyle, so it can't be told apart from a style
                // that wasn't given, and it never replaces a bold or italic style.
                if (style == FontStyle.Regular)
                {
                    style = defaultValue.Style;
                }

                // Every value in CharactersList fits in a byte, so a charset found by name keeps
                // its value through the cast.
                byte character = (byte)Character;
                if (character == 0)
                {
                    character = defaultValue.GdiCharSet;
                }

                // Example: Name "Serif" with Size 0, against an 8.25 pt font named "Sans", gives
                // the name Serif at size 8.25. The names differ, so a new font is built. This name
                // comparison is case-sensitive.
                if (string.Compare(name, defaultValue.Name) != 0 || size != defaultValue.Size ||
                    style != defaultValue.Style || character != defaultValue.GdiCharSet)
                {
                    try
                    {
                        // The new font is always measured in points, whatever unit the caller's
                        // font used.
                        softReturn = new Font(name, size, style, GraphicsUnit.Point, character);
                    }
                    catch (Exception e)
                    {
                        // If the system can't create the font, the failure is logged and the
                        // caller's font is kept.
                        Trace.Write(e.ToString());
                        softReturn = defaultValue;
                    }
                }

                // The colour is passed back even when no new font was built.
                if (!Color.IsEmpty)
                {
                    foreColor = Color;
                }

                return softReturn;
            }

            /// <summary>
            /// Searches the table in order with a case-sensitive comparison. The first exact match
            /// wins, and no match returns 0.
            /// </summary>
            static int GetCharacterIndex(string name)
            {
                int softReturn = 0;
                for (int i = 0; i < CharactersList.Length; i++)
                {
                    FontCharSetAssociation blank = CharactersList[i];

                    if (string.Compare(blank.Name, name) != 0)
                        continue;

                    softReturn = blank.CharSet;
                    break;
                }
                return softReturn;
            }

            /// <summary>
            /// Pairs a charset name used in the language file with its numeric value.
            /// </summary>
            private struct FontCharSetAssociation
            {
                public int CharSet;
                public string Name;

                public FontCharSetAssociation(int charSet, string name)
                {
                    CharSet = charSet;
                    Name = name;
                }
            }
        }
    }
}
