namespace DORLAVIO.Animation
{
    /// <summary>
    /// An animation that steps through FrameCount frames; its setter gets the frame number that
    /// matches the progress (0 at the start, FrameCount at the end).
    /// </summary>
    public abstract class MovieAnimationBase : AnimationTimeLine
    {
        private int frameCount;

        protected MovieAnimationBase()
        {
        }

        public int FrameCount
        {
            get
            {
                return this.frameCount;
            }
            set
            {
                this.frameCount = value;
            }
        }

        protected override object CloneCore(object timeLine)
        {
            base.CloneCore(timeLine);
            ((MovieAnimationBase)timeLine).frameCount = this.frameCount;
            return timeLine;
        }
    }
}
