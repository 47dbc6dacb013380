namespace DORLAVIO.Animation
{
    using System;
    using DORLAVIO.Ctrls;

    /// <summary>
    /// Plays an effect on a GControl: while the animation runs, the control paints through the
    /// setter's Render, and every frame repaints it.
    /// </summary>
    public abstract class GControlEffectPropertySetter : MovieBaseProperSetter
    {
        private GControl target;

        protected GControlEffectPropertySetter()
        {
        }

        protected GControlEffectPropertySetter(GControl target)
        {
            this.target = target;
        }

        /// <summary>
        /// Paints the control while the effect runs; it is set on the control at the start.
        /// </summary>
        protected abstract GControlRenderer Render { get; }

        protected override void OnStart(EventArgs e)
        {
            if (this.target != null)
            {
                this.target.Renderer = this.Render;
            }
        }

        /// <summary>
        /// Gives the control back its own painting; GControl.Renderer disposes the effect's one.
        /// </summary>
        protected override void OnCompleted(EventArgs e)
        {
            if (this.target != null)
            {
                this.target.Renderer = null;
            }
        }

        protected override void OnFrame(Timeline timeline, double value, int currentFrameNum)
        {
            this.OnUpdate(timeline, value, currentFrameNum);
            if (this.target != null)
            {
                this.target.Invalidate();
            }
        }

        protected abstract void OnUpdate(Timeline timeline, double value, int currentFrameNum);
    }
}
