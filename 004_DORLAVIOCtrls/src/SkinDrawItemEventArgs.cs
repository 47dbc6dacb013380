using System;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Draw data for one row of a GListBox (and of the list of a GComboBox), on the list's own
    /// paint surface. DrawDefault starts true: unless a DrawItem handler clears it, the list then
    /// draws the row itself. The list fills in the check-box state and the text flags before it
    /// raises the event. The owning list is the event's sender; it is not kept here.
    /// </summary>
    public class SkinDrawItemEventArgs : EventArgs
    {
        private readonly SkinPaintEventArgs args;
        private readonly Font font;
        private readonly Rectangle bounds;
        private readonly int index;
        private readonly object item;
        private readonly DrawItemState state;
        private readonly Color foreColor;
        private readonly Color backColor;
        private bool drawDefault = true;

        internal ButtonState checkState;
        internal TextFormatFlags textFlags;

        public SkinDrawItemEventArgs(GControl owner, SkinPaintEventArgs args, Font font, Rectangle bounds,
            int index, object item, DrawItemState state, Color foreColor, Color backColor)
        {
            this.args = args;
            this.font = font;
            this.bounds = bounds;
            this.index = index;
            this.item = item;
            this.state = state;
            this.foreColor = foreColor;
            this.backColor = backColor;
        }

        public SkinPaintEventArgs Args { get { return args; } }
        public Graphics Graphics { get { return args.Graphics; } }
        public WindowsGraphics WinGraphics { get { return args.WinGraphics; } }

        public Font Font { get { return font; } }
        public Rectangle Bounds { get { return bounds; } }
        public int Index { get { return index; } }
        public object Item { get { return item; } }
        public DrawItemState State { get { return state; } }
        public Color ForeColor { get { return foreColor; } }
        public Color BackColor { get { return backColor; } }

        public bool DrawDefault
        {
            get { return drawDefault; }
            set { drawDefault = value; }
        }
    }

    public delegate void SkinDrawItemEventHandler(object sender, SkinDrawItemEventArgs e);
}
