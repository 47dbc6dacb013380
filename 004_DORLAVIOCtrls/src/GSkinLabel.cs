/*
 * A label that paints a skin behind its text through one GControlSkinHelper. The helper is named
 * through BackgroundSkin, and its SkinChanged event refreshes the render extension. At paint time,
 * the helper picks a state image from the label's enabled, hot and pressed flags. That image is
 * drawn first, and it may also supply a different font and text color for PaintLabel.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using DORLAVIO.Design;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    public class GSkinLabel : GLabel, ISkinControl
    {
        private GControlSkinHelper backgroundPart;

        public GSkinLabel()
        {
            this.backgroundPart = new GControlSkinHelper(this);
            // The handler is attached once, here, so the render extension follows every skin
            // change the helper reports for the life of the label.
            this.backgroundPart.SkinChanged += OnLoadSkin;
        }

        [Category("DORLAVIO")]
        [DefaultValue("")]
        [Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
        [Browsable(true)]
        public string BackgroundSkin
        {
            get { return backgroundPart.SkinName; }
            set
            {
                backgroundPart.SkinName = value;
                Invalidate();
            }
        }

        private void OnLoadSkin(object sender, EventArgs e)
        {
            // Only part index 0 of the helper feeds the render extension.
            RenderExtension = backgroundPart.GetRenderExtension(0);
        }

        public void OnSkinChanged()
        {
            this.backgroundPart.ClearCache();
            Invalidate();
        }

        protected override void Dispose(bool disposing)
        {
            backgroundPart.Dispose();
            base.Dispose(disposing);
        }

        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            bool p = this.Pressable;
            // Hot and pressed count only when Pressable is true, so a plain label always asks for
            // the normal or disabled state.
            SkinItemState stateItem = backgroundPart.LoadSkinState(this.Enabled, p && this.Hot, p && this.Pressed);
            Color foreColor = ForeColor;
            Font f = Font;
            Font mf = f;
            if (stateItem != null)
            {
                stateItem.Draw(e.WinGraphics, this.ClientRectangle);
                mf = stateItem.GetFont(mf, ref foreColor);
            }
            PaintLabel(e, mf, foreColor);
            // GetFont may return a new Font for the state; it is disposed after painting, but only
            // when it is not the control's own Font.
            if (mf != f) mf.Dispose();
        }
    }
}
