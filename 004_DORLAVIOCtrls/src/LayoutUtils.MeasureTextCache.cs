using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    internal static partial class LayoutUtils
    {
        /// <summary>
        /// Text measurements of one control (GLabel), kept until its text or font changes. The
        /// unconstrained size is measured once; a width that holds it needs no word break and
        /// gets that size back. Wrapped sizes are kept for the last few constraints asked for.
        /// Text is measured with GDI+ when UseCompatibleTextRendering is set, else with GDI;
        /// switching drops what was measured the other way.
        /// </summary>
        internal sealed class MeasureTextCache
        {
            private const int MaxCacheSize = 6;
            private static readonly Size InvalidSize = new Size(int.MinValue, int.MinValue);

            private Size unconstrainedPreferredSize = InvalidSize;
            private Size[] constraints;
            private Size[] preferredSizes;
            private int nextCacheEntry = -1;
            private bool useCompatibleTextRendering;

            public bool UseCompatibleTextRendering
            {
                get { return useCompatibleTextRendering; }
                set
                {
                    if (useCompatibleTextRendering != value)
                    {
                        useCompatibleTextRendering = value;
                        InvalidateCache();
                    }
                }
            }

            public void InvalidateCache()
            {
                unconstrainedPreferredSize = InvalidSize;
                constraints = null;
                preferredSizes = null;
                nextCacheEntry = -1;
            }

            public Size GetTextSize(string text, Font font, Size proposedConstraints, TextFormatFlags flags, TextRenderingHint renderHint)
            {
                if (!TextRequiresWordBreak(text, font, proposedConstraints, flags, renderHint))
                {
                    return unconstrainedPreferredSize;
                }
                if (constraints == null)
                {
                    constraints = new Size[MaxCacheSize];
                    preferredSizes = new Size[MaxCacheSize];
                }
                else
                {
                    for (int i = 0; i < MaxCacheSize; i++)
                    {
                        // A wrapped size measured at the same width still holds for any height
                        // that leaves room for it.
                        if (constraints[i].Width == proposedConstraints.Width && !preferredSizes[i].IsEmpty &&
                            (constraints[i] == proposedConstraints || preferredSizes[i].Height <= proposedConstraints.Height))
                        {
                            return preferredSizes[i];
                        }
                    }
                }
                Size prefSize = Measure(text, font, proposedConstraints, flags, renderHint);
                nextCacheEntry = (nextCacheEntry + 1) % MaxCacheSize;
                constraints[nextCacheEntry] = proposedConstraints;
                preferredSizes[nextCacheEntry] = prefSize;
                return prefSize;
            }

            public bool TextRequiresWordBreak(string text, Font font, Size size, TextFormatFlags flags, TextRenderingHint renderHint)
            {
                return GetUnconstrainedSize(text, font, flags, renderHint).Width > size.Width;
            }

            private Size GetUnconstrainedSize(string text, Font font, TextFormatFlags flags, TextRenderingHint renderHint)
            {
                if (unconstrainedPreferredSize == InvalidSize)
                {
                    flags &= ~TextFormatFlags.WordBreak;
                    unconstrainedPreferredSize = Measure(text, font, new Size(int.MaxValue, int.MaxValue), flags, renderHint);
                }
                return unconstrainedPreferredSize;
            }

            private Size Measure(string text, Font font, Size proposedSize, TextFormatFlags flags, TextRenderingHint renderHint)
            {
                if (useCompatibleTextRendering)
                {
                    return GPTextRenderer.MeasureText(text, font, proposedSize, flags, renderHint);
                }
                return GDITextRenderer.MeasureText(text, font, proposedSize, flags, renderHint);
            }
        }
    }
}
