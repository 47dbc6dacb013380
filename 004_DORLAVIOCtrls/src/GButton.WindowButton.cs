using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A button that a native window stands for (MacCaptionButton) is painted into that window and
    /// takes its mouse presses from it.
    /// </summary>
    public partial class GButton
    {
        internal void PaintWindowButton(SkinPaintEventArgs args)
        {
            PaintWindow(args);
        }

        internal void OnWindowButtonDown(MouseEventArgs e)
        {
            OnMouseDown(e);
        }

        /// <summary>
        /// The window has already cleared Pressed, so the click of a release inside the button is
        /// raised here.
        /// </summary>
        internal void OnWindowButtonUp(MouseEventArgs e)
        {
            if (ClientRectangle.Contains(e.Location))
            {
                OnClick(e);
                OnMouseClick(e);
            }
            OnMouseUp(e);
        }
    }
}
