/*
 * Makes a real button that stands in for a GButton owner, which keeps the state and does the
 * painting. The constructor copies the owner's tooltip and bounds and subscribes to its change
 * events so this button stays in sync. Mouse input sets the owner's Hot and Pressed flags and
 * forwards left-button presses and releases. The isAdd flag switches layout between copying the
 * owner's full bounds and keeping this button's own Y.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace DORLAVIO.Ctrls
{
    internal partial class MacCaptionButton : Button
    {
        public GButton m_owner;
        /// <summary>
        /// Read by the layout and visibility handlers; when true, the owner's size changes are
        /// ignored, location changes keep this button's Y, and visibility follows the owner.
        /// </summary>
        public bool isAdd = false;
        public MacCaptionButton(GButton gButton)
        {
            m_owner = gButton;
            this.ToolTip = m_owner.ToolTip;
            m_owner.ToolTipChanged += new EventHandler(M_owner_ToolTipChanged);
            this.Bounds = m_owner.Bounds;
            m_owner.LocationChanged += new EventHandler(M_owner_LocationChanged);
            m_owner.SizeChanged += new EventHandler(M_owner_SizeChanged);
            m_owner.VisibleChanged += new EventHandler(M_owner_VisibleChanged);
        }

        private void M_owner_VisibleChanged(object sender, EventArgs e)
        {
            if (this.isAdd)
            {
                this.Visible = m_owner.Visible;
            }
        }

        void M_owner_SizeChanged(object sender, EventArgs e)
        {
            if (!this.isAdd)
            {
                this.Bounds = m_owner.Bounds;

            }
        }

        void M_owner_LocationChanged(object sender, EventArgs e)
        {
            if (!this.isAdd)
            {
                this.Bounds = m_owner.Bounds;
            }
            else
            {
                // Takes X, width and height from the owner but keeps the current Y; e.g. owner
                // bounds (10,5,20,20) with this Y at 30 give (10,30,20,20).
                Rectangle r = m_owner.Bounds;
                r.Y = this.Bounds.Y;
                this.Bounds = r;
            }
        }
        void M_owner_ToolTipChanged(object sender, EventArgs e)
        {
            this.ToolTip = m_owner.ToolTip;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Forms.SkinPaintEventArgs mre = new Forms.SkinPaintEventArgs(e.Graphics, e.ClipRectangle))
            {
                m_owner.PaintWindowButton(mre);
            }

        }

        protected override void OnMouseEnter(EventArgs e)
        {
            m_owner.Hot = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving also clears Pressed, so a press dragged off the button stops drawing as
            // pressed.
            m_owner.Hot = false;
            m_owner.Pressed = false;
           
            base.OnMouseLeave(e);
        }
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button drives Pressed and the owner's down and up callbacks; other
            // buttons reach only the base handlers.
            if (e.Button == MouseButtons.Left)
            {
                m_owner.Pressed = true;
                m_owner.OnWindowButtonDown(e);
            }
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                m_owner.Pressed = false;
                m_owner.OnWindowButtonUp(e);
            }
            base.OnMouseUp(e);
        }
    }
}
