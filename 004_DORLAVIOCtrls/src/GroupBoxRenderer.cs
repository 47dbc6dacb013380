/*
 * Draws a group box in one pass: the caption is measured and placed first, its rectangle is cut
 * out of the clip so the frame passes behind it, and the caption is drawn only after the clip is
 * put back. The device context is saved before the clip change and restored in a finally block, so
 * the caller's clip survives a failure while drawing the frame. On the themed path the theme also
 * gives the caption colour.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws an unskinned group box on a GDI surface (the Windows Forms renderer takes only a
    /// Graphics): the frame starts half a text line down and leaves a gap for the caption, which
    /// sits textMargin pixels in from the aligned side. Themed when visual styles are on,
    /// otherwise an etched 3D frame in the system colours.
    /// </summary>
    public static class GroupBoxRenderer
    {
        private const TextFormatFlags TextFlags = TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak |
            TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform;

        /// <summary>
        /// ThreadStatic gives each thread its own renderer: it is created on that thread's first
        /// themed draw and re-pointed with SetParameters after that.
        /// </summary>
        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        public static void DrawGroupBox(WindowsGraphics wg, Rectangle bounds, string text, Font font,
            GroupBoxState state, HorizontalAlignment alignment, int textMargin)
        {
            Rectangle textBounds = Rectangle.Empty;
            if (!string.IsNullOrEmpty(text))
            {
                // The caption may use the width less textMargin plus one pixel on each side, and
                // Math.Max stops it going negative: width 100 and margin 6 give 86.
                Size textSize = GDITextRenderer.MeasureText(wg, text, font,
                    new Size(Math.Max(0, bounds.Width - (textMargin + 1) * 2), int.MaxValue), TextFlags);
                int x = bounds.X + textMargin;
                if (alignment == HorizontalAlignment.Center)
                {
                    // Centring ignores textMargin: X 0, width 100 and text width 40 give x 30.
                    x = bounds.X + (bounds.Width - textSize.Width) / 2;
                }
                else if (alignment == HorizontalAlignment.Right)
                {
                    x = bounds.Right - textSize.Width - textMargin;
                }
                textBounds = new Rectangle(x, bounds.Y, textSize.Width, textSize.Height);
            }

            // The frame starts half a line down so the caption straddles its top edge: a font
            // height of 15 gives 7.
            int halfLine = font.Height / 2;
            Rectangle frame = new Rectangle(bounds.X, bounds.Y + halfLine, bounds.Width, bounds.Height - halfLine);
            bool themed = Application.RenderWithVisualStyles;
            Color textColor = state == GroupBoxState.Disabled ? SystemColors.GrayText : SystemColors.ControlText;

            DeviceContext dc = wg.DeviceContext;
            dc.SaveHdc();
            try
            {
                if (!textBounds.IsEmpty)
                {
                    // Excluding the caption rectangle is what leaves the gap in the frame line.
                    dc.ExcludeClip(textBounds);
                }
                if (themed)
                {
                    VisualStyleElement element = VisualStyleElement.Button.GroupBox.Normal;
                    if (visualStyleRenderer == null)
                    {
                        visualStyleRenderer = new VisualStyleRenderer(element.ClassName, element.Part, (int)state);
                    }
                    else
                    {
                        visualStyleRenderer.SetParameters(element.ClassName, element.Part, (int)state);
                    }
                    visualStyleRenderer.DrawBackground(wg, frame);
                    // The theme's colour replaces the system colour chosen above.
                    textColor = visualStyleRenderer.GetColor(ColorProperty.TextColor);
                }
                else
                {
                    GControlPaint.DrawBorder3D(wg, frame, Border3DStyle.Etched);
                }
            }
            finally
            {
                // The clip is restored before the text is drawn, or the excluded caption area
                // would hide the caption.
                dc.RestoreHdc();
            }

            if (!textBounds.IsEmpty)
            {
                GDITextRenderer.DrawText(wg, text, font, textBounds, textColor, TextFlags);
            }
        }
    }
}
