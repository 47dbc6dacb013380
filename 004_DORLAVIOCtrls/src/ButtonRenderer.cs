/*
 * Draws a push button for a PushButtonState. With visual styles on, one renderer kept per thread
 * is set to the button part and the requested state on each call. Otherwise the state becomes
 * DrawFrameControl flags, which are drawn on the HDC taken from the device context, and the HDC is
 * released in a finally block.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws a push button on any device context (the Windows Forms renderer takes only a
    /// Graphics): themed when visual styles are on, otherwise the classic GDI frame, which writes
    /// no alpha.
    /// </summary>
    public static class ButtonRenderer
    {
        private static readonly VisualStyleElement ButtonElement = VisualStyleElement.Button.PushButton.Normal;

        /// <summary>
        /// One renderer per thread, so that resetting its state on one thread never changes a draw
        /// running on another.
        /// </summary>
        [ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        public static void DrawButton(IDeviceContext dc, Rectangle bounds, PushButtonState state)
        {
            if (Application.RenderWithVisualStyles)
            {
                if (visualStyleRenderer == null)
                {
                    // The PushButtonState value is passed as the theme state number, the same as
                    // in SetParameters below.
                    visualStyleRenderer = new VisualStyleRenderer(ButtonElement.ClassName, ButtonElement.Part, (int)state);
                }
                else
                {
                    visualStyleRenderer.SetParameters(ButtonElement.ClassName, ButtonElement.Part, (int)state);
                }
                visualStyleRenderer.DrawBackground(dc, bounds);
                return;
            }
            // Normal and Default add no flag, so both draw as a plain raised push button.
            int frameState = IntNativeMethods.DFCS_BUTTONPUSH;
            if (state == PushButtonState.Pressed)
            {
                frameState |= (int)DFCS.PUSHED;
            }
            else if (state == PushButtonState.Disabled)
            {
                frameState |= (int)DFCS.INACTIVE;
            }
            else if (state == PushButtonState.Hot)
            {
                frameState |= (int)DFCS.HOT;
            }
            Win32NativeMethods.RECT rect = new Win32NativeMethods.RECT(bounds);
            // The HDC is taken only after the flags are worked out, and the finally block always
            // gives it back, even if DrawFrameControl throws, because a Graphics cannot be used
            // while its HDC is out.
            IntPtr hdc = dc.GetHdc();
            try
            {
                Win32NativeMethods.DrawFrameControl(new HandleRef(dc, hdc), ref rect, IntNativeMethods.DFC_BUTTON, frameState);
            }
            finally
            {
                dc.ReleaseHdc();
            }
        }
    }
}
