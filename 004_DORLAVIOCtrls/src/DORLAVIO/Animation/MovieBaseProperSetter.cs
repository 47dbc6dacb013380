namespace DORLAVIO.Animation
{
    using System;

    /// <summary>
    /// Turns the progress of a MovieAnimationBase into a frame number and hands both to OnFrame.
    /// </summary>
    public abstract class MovieBaseProperSetter : ProcessPropertySetter
    {
        internal override void Invoke(Timeline timeline, double value)
        {
            int frameCount = ((MovieAnimationBase)timeline).FrameCount;
            int currentFrameNum = (int)(value * frameCount);
            this.OnFrame(timeline, value, Math.Max(0, Math.Min(frameCount, currentFrameNum)));
        }

        protected abstract void OnFrame(Timeline timeline, double value, int currentFrameNum);
    }
}
