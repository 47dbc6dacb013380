using System;
using DORLAVIO.Forms;
using DORLAVIO.Engine;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Skin animation item for GControl class;
    /// </summary>
    public class GControlSkinAnimationItem : SkinAnimationItem
    {
        /// <summary>
        /// Repaints the control on each frame instead of raising FrameChanged; a null control makes
        /// frames do nothing.
        /// </summary>
        public GControlSkinAnimationItem(GControl control, int frameCount, int frameDelay)
            : base(frameCount, frameDelay)
        {
            this.control = control;
        }
        public GControlSkinAnimationItem(GControl control, SkinAnimation animation)
            : base(animation)
        {
            this.control = control;
        }

        private GControl control;
        /// <summary>
        /// The base behaviour raises FrameChanged; a live control is then repainted.
        /// </summary>
        protected override void OnFrameChanged(EventArgs e)
        {
            base.OnFrameChanged(e);
            if (control != null)
            {
                control.Invalidate();
            }
        }
    }
}
