using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draws a themed text box frame on any device context (the Windows Forms renderer takes only
    /// a Graphics and keeps its content-rectangle measure internal).
    /// </summary>
    public static class TextBoxRenderer
    {
        private static readonly VisualStyleElement TextBoxElement = VisualStyleElement.TextBox.TextEdit.Normal;

        [System.ThreadStatic]
        private static VisualStyleRenderer visualStyleRenderer;

        private static VisualStyleRenderer GetRenderer(int state)
        {
            if (visualStyleRenderer == null)
            {
                visualStyleRenderer = new VisualStyleRenderer(TextBoxElement.ClassName, TextBoxElement.Part, state);
            }
            else
            {
                visualStyleRenderer.SetParameters(TextBoxElement.ClassName, TextBoxElement.Part, state);
            }
            return visualStyleRenderer;
        }

        public static void DrawTextBox(IDeviceContext dc, Rectangle bounds, TextBoxState state)
        {
            GetRenderer((int)state).DrawBackground(dc, bounds);
        }

        /// <summary>
        /// The area inside the frame. Without visual styles the frame is the plain 3D border,
        /// two pixels wide.
        /// </summary>
        public static Rectangle GetBackgroundContentRectangle(IDeviceContext dc, Rectangle bounds)
        {
            if (Application.RenderWithVisualStyles)
            {
                return GetRenderer((int)TextBoxState.Normal).GetBackgroundContentRectangle(dc, bounds);
            }
            bounds.Inflate(-2, -2);
            return bounds;
        }
    }
}
