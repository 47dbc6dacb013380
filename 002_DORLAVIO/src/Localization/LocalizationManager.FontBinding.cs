/*
 * Replaces a font with one from another family, and optionally at another size, as described by
 * one FontBinding element of the language file. The constructor reads the source, override and
 * fallback family names and the two sizes. Validate is then called for each font; it resolves the
 * family on first use, caches it, and returns either a new font or the font it was given.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Xml;

namespace DORLAVIO.Localization
{
    public partial class LocalizationManager
    {
        /// <summary>
        /// Replaces a source font by another font family and size.
        /// </summary>
        public class FontBinding
        {
            /// <summary>
            /// _sourceName is the dictionary key in LoadFontBindings; _fallbackName comes from the
            /// MAC attribute and is tried only when the override family can't be created.
            /// </summary>
            string _sourceName;
            string _overrideName;
            string _fallbackName;

            float _sourceSize;
            float _overrideSize;

            FontFamily _fontFamily;

            public FontBinding(XmlElement element)
            {
                this._sourceName = element.GetAttribute("Source");
                this._overrideName = element.GetAttribute("Override");
                this._fallbackName = element.GetAttribute("MAC");

                bool sourceValue = float.TryParse(element.GetAttribute("SourceSize"), NumberStyles.Float, CultureInfo.InvariantCulture, out _sourceSize);
                bool overrideValue = float.TryParse(element.GetAttribute("OverrideSize"), NumberStyles.Float, CultureInfo.InvariantCulture, out _overrideSize);
            }

            /// <summary>
            /// The FontFamily constructor throws ArgumentException for a family that isn't
            /// installed, so each name is tried in turn. If both fail, _fontFamily stays null and
            /// the next call tries again.
            /// </summary>
            void LoadFont()
            {
                if (_fontFamily == null)
                {
                    try
                    {
                        _fontFamily = new FontFamily(_overrideName);
                    }
                    catch (ArgumentException)
                    {
                        try
                        {
                            this._fontFamily = new FontFamily(_fallbackName);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }
                }
            }

            public Font Validate(Font font)
            {
                // If the names match there is no override.
                if (string.Compare(_sourceName, _overrideName, true) == 0)
                {
                    return font;
                }

                this.LoadFont();
                FontFamily family = this._fontFamily;

                if (family == null)
                {
                    return font;
                }

                // Override the size if it is the source size.
                float size = font.Size;
                // Only a font at exactly SourceSize is resized. With SourceSize 8.25 and
                // OverrideSize 9, an 8.25 pt font becomes 9 pt, and a 10 pt font stays 10 pt in
                // the new family.
                if (Math.Abs(size - _sourceSize) < float.Epsilon)
                {
                    size = _overrideSize;
                }

                // Try to create a font based on the given specifications.
                try
                {
                    // Style, unit, charset and vertical flag are copied from the caller's font. If
                    // the constructor rejects the values, the caller's font is returned.
                    Font newFont = new Font(family, size,
                        font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont);
                    return newFont;
                }
                catch (Exception ex)
                {
                    Trace.Write(ex.ToString());
                }
                return font;
            }

            public string Name
            {
                get { return this._sourceName; }
            }

            public string OverrideName
            {
                get { return this._overrideName; }
            }

            public string FallbackName
            {
                get { return this._fallbackName; }
            }
        }
    }
}
