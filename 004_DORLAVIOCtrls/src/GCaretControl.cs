using System;
using System.Drawing;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The caret of a windowless control: its size and its position in the control's client
    /// coordinates. A host window that can carry a caret (ICaretHostControl) shows the system
    /// caret for it; under any other host the caret is drawn with the control (Paint).
    /// </summary>
    public class GCaretControl
    {
        private readonly GControl owner;
        private Size size;
        private Point position;
        private bool visible;

        /// <summary>
        /// The bitmap shape goes to the host's system caret (ICaretHostControl.CreateCaret); a
        /// caret drawn with the control is a plain bar.
        /// </summary>
        public GCaretControl(GControl owner, IntPtr bitmap, Size size)
        {
            this.owner = owner;
            this.size = size;
        }

        public GControl Owner
        {
            get { return owner; }
        }

        public Size Size
        {
            get { return size; }
        }

        public Point Position
        {
            get { return position; }
            set
            {
                if (value != position)
                {
                    InvalidateDrawnCaret();
                    position = value;
                    InvalidateDrawnCaret();
                }
            }
        }

        public void Show(bool show)
        {
            visible = show;
            ICaretHostControl caretHost = owner.TopContainer as ICaretHostControl;
            if (caretHost != null)
            {
                caretHost.ShowCaret(owner, show);
            }
            else
            {
                owner.Invalidate(Bounds);
            }
        }

        public void Hide()
        {
            Show(false);
        }

        /// <summary>
        /// Draws the caret as a bar in the control's text color, when it is shown and no host
        /// window shows it.
        /// </summary>
        public void Paint(SkinPaintEventArgs e)
        {
            if (visible && !(owner.TopContainer is ICaretHostControl))
            {
                using (SolidBrush brush = new SolidBrush(owner.ForeColor))
                {
                    e.Graphics.FillRectangle(brush, Bounds);
                }
            }
        }

        private Rectangle Bounds
        {
            get { return new Rectangle(position, size); }
        }

        private void InvalidateDrawnCaret()
        {
            if (visible && !(owner.TopContainer is ICaretHostControl))
            {
                owner.Invalidate(Bounds);
            }
        }
    }
}
