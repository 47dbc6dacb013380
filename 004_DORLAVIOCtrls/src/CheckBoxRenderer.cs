/*
 * Draws a check box glyph in any of the twelve CheckBoxStates. With visual styles on, both the
 * size and the drawing come from one renderer kept per thread, which is first set to the check box
 * part and the requested state. Without visual styles, the glyph is a fixed 13 by 13, and
 * GControlPaint draws either a mixed or a plain box from a ButtonState that ConvertToButtonState
 * produces. ConvertFromButtonState goes the other way, for callers that hold a ButtonState and
 * flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws a check box glyph on any device context (the Windows Forms renderer takes only a
    /// Graphics): themed when visual styles are on, otherwise the classic GDI glyph, 13 pixels
    /// square, which writes no alpha.
    /// </summary>
    public static class CheckBoxRenderer
    {
        private static readonly VisualStyleElement CheckBoxElement = VisualStyleElement.Button.CheckBox.UncheckedNormal;

        /// <summary>
        /// One renderer per thread; every themed call resets it, so the state left from an earlier
        /// call never leaks into the next one.
        /// </summary>
        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        /// <summary>
        /// Both GetGlyphSize and DrawCheckBox come through here, so the renderer's part and state
        /// match the request before it measures or draws.
        /// </summary>
        private static VisualStyleRenderer GetRenderer(CheckBoxState state)
        {
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(CheckBoxElement.ClassName, CheckBoxElement.Part, (int)state);
            }
            else
            {
                visualStyleRenderer.SetParameters(CheckBoxElement.ClassName, CheckBoxElement.Part, (int)state);
            }
            return visualStyleRenderer;
        }

        public static Size GetGlyphSize(IDeviceContext dc, CheckBoxState state)
        {
            if (Application.RenderWithVisualStyles)
            {
                return GetRenderer(state).GetPartSize(dc, ThemeSizeType.Draw);
            }
            // The classic size ignores both the device context and the state.
            return new Size(13, 13);
        }

        public static void DrawCheckBox(IDeviceContext dc, Point glyphLocation, CheckBoxState state)
        {
            // The glyph is drawn at its own size with its top-left corner at glyphLocation;
            // nothing fits it to a caller's box.
            Rectangle bounds = new Rectangle(glyphLocation, GetGlyphSize(dc, state));
            if (Application.RenderWithVisualStyles)
            {
                GetRenderer(state).DrawBackground(dc, bounds);
            }
            else if (state >= CheckBoxState.MixedNormal)
            {
                GControlPaint.DrawMixedCheckBox(dc, bounds, ConvertToButtonState(state));
            }
            else
            {
                GControlPaint.DrawCheckBox(dc, bounds, ConvertToButtonState(state));
            }
        }

        /// <summary>
        /// The themed state for a classic button state; a mixed (indeterminate) box comes from
        /// isMixed, the hot look from isHot. Pressed wins over disabled, disabled over hot.
        /// </summary>
        internal static CheckBoxState ConvertFromButtonState(ButtonState state, bool isMixed, bool isHot)
        {
            // Example: Checked | Inactive with isMixed false and isHot true skips the mixed branch
            // and returns CheckedDisabled, because inactive is tested before hot.
            bool pushed = (state & ButtonState.Pushed) == ButtonState.Pushed;
            bool inactive = (state & ButtonState.Inactive) == ButtonState.Inactive;
            if (isMixed)
            {
                return pushed ? CheckBoxState.MixedPressed : inactive ? CheckBoxState.MixedDisabled
                    : isHot ? CheckBoxState.MixedHot : CheckBoxState.MixedNormal;
            }
            if ((state & ButtonState.Checked) == ButtonState.Checked)
            {
                return pushed ? CheckBoxState.CheckedPressed : inactive ? CheckBoxState.CheckedDisabled
                    : isHot ? CheckBoxState.CheckedHot : CheckBoxState.CheckedNormal;
            }
            return pushed ? CheckBoxState.UncheckedPressed : inactive ? CheckBoxState.UncheckedDisabled
                : isHot ? CheckBoxState.UncheckedHot : CheckBoxState.UncheckedNormal;
        }

        /// <summary>
        /// ButtonState has no hot flag, so the Hot states draw like Normal. Mixed states map to the
        /// same flags as Checked ones, and the mixed look comes from calling DrawMixedCheckBox
        /// instead.
        /// </summary>
        private static ButtonState ConvertToButtonState(CheckBoxState state)
        {
            switch (state)
            {
                case CheckBoxState.CheckedNormal:
                case CheckBoxState.CheckedHot:
                    return ButtonState.Checked;
                case CheckBoxState.CheckedPressed:
                    return ButtonState.Checked | ButtonState.Pushed;
                case CheckBoxState.CheckedDisabled:
                    return ButtonState.Checked | ButtonState.Inactive;
                case CheckBoxState.UncheckedPressed:
                    return ButtonState.Pushed;
                case CheckBoxState.UncheckedDisabled:
                    return ButtonState.Inactive;
                case CheckBoxState.MixedNormal:
                case CheckBoxState.MixedHot:
                    return ButtonState.Checked;
                case CheckBoxState.MixedPressed:
                    return ButtonState.Checked | ButtonState.Pushed;
                case CheckBoxState.MixedDisabled:
                    return ButtonState.Checked | ButtonState.Inactive;
                // UncheckedNormal and UncheckedHot end here, as an empty unpushed box.
                default:
                    return ButtonState.Normal;
            }
        }
    }
}
