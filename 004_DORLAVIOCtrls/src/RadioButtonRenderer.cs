/*
 * GetGlyphSize and DrawRadioButton both test Application.RenderWithVisualStyles on each call. When
 * it is true, they share one cached VisualStyleRenderer per thread, which is re-pointed at the
 * requested state. When it is false, DrawRadioButton turns the state into ButtonState flags and
 * hands them to GControlPaint.DrawRadioButton.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws a radio button glyph on any device context (the Windows Forms renderer takes only a
    /// Graphics): themed when visual styles are on, otherwise the classic GDI glyph, 13 pixels
    /// square, which writes no alpha.
    /// </summary>
    public static class RadioButtonRenderer
    {
        /// <summary>
        /// Only the class name and part are taken from this element. The state passed to
        /// GetRenderer supplies the state number, so UncheckedNormal here does not fix the drawn
        /// state.
        /// </summary>
        private static readonly VisualStyleElement RadioElement = VisualStyleElement.Button.RadioButton.UncheckedNormal;

        /// <summary>
        /// ThreadStatic gives each thread its own renderer, so calls on different threads never
        /// re-point one shared instance. It starts null on every thread, hence the lazy creation
        /// below.
        /// </summary>
        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        private static VisualStyleRenderer GetRenderer(RadioButtonState state)
        {
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(RadioElement.ClassName, RadioElement.Part, (int)state);
            }
            else
            {
                // One instance is reused rather than creating a renderer per call. SetParameters
                // switches it to the requested state, for example CheckedHot, before it measures
                // or draws.
                visualStyleRenderer.SetParameters(RadioElement.ClassName, RadioElement.Part, (int)state);
            }
            return visualStyleRenderer;
        }

        public static Size GetGlyphSize(IDeviceContext dc, RadioButtonState state)
        {
            if (Application.RenderWithVisualStyles)
            {
                // The themed size comes from the theme's drawing size for the part, so it can
                // differ from the classic 13 by 13.
                return GetRenderer(state).GetPartSize(dc, ThemeSizeType.Draw);
            }
            return new Size(13, 13);
        }

        public static void DrawRadioButton(IDeviceContext dc, Point glyphLocation, RadioButtonState state)
        {
            // Measuring first makes the bounds match whichever path draws the glyph.
            Rectangle bounds = new Rectangle(glyphLocation, GetGlyphSize(dc, state));
            if (Application.RenderWithVisualStyles)
            {
                GetRenderer(state).DrawBackground(dc, bounds);
                return;
            }
            // States not listed, UncheckedNormal and UncheckedHot, keep ButtonState.Normal. Hot
            // has no classic look of its own, so CheckedHot draws as plain Checked.
            ButtonState buttonState = ButtonState.Normal;
            switch (state)
            {
                case RadioButtonState.CheckedNormal:
                case RadioButtonState.CheckedHot:
                    buttonState = ButtonState.Checked;
                    break;
                case RadioButtonState.CheckedPressed:
                    buttonState = ButtonState.Checked | ButtonState.Pushed;
                    break;
                case RadioButtonState.CheckedDisabled:
                    buttonState = ButtonState.Checked | ButtonState.Inactive;
                    break;
                case RadioButtonState.UncheckedPressed:
                    buttonState = ButtonState.Pushed;
                    break;
                case RadioButtonState.UncheckedDisabled:
                    buttonState = ButtonState.Inactive;
                    break;
            }
            GControlPaint.DrawRadioButton(dc, bounds, buttonState);
        }
    }
}
