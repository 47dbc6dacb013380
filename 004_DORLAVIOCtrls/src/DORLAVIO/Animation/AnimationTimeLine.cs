namespace DORLAVIO.Animation
{
    /// <summary>
    /// A timeline that moves a value through its property setter. Progress runs from 0 to 1 over
    /// the duration, or, when a progress speed or acceleration is set, by those (in percent of
    /// the distance per second, and per second squared).
    /// </summary>
    public abstract class AnimationTimeLine : Timeline
    {
        protected PropertySetter propertySetter;
        private double progressInitialSpeed = double.NaN;
        private double progressSpeedAcc = double.NaN;

        protected AnimationTimeLine()
        {
        }

        public PropertySetter PropertySetter
        {
            get
            {
                return this.propertySetter;
            }
            set
            {
                this.propertySetter = value;
            }
        }

        /// <summary>
        /// Percent of the distance per second at the start; NaN means unset.
        /// </summary>
        internal double ProgressInitialSpeed
        {
            get
            {
                return this.progressInitialSpeed;
            }
            set
            {
                this.progressInitialSpeed = value;
            }
        }

        /// <summary>
        /// Percent of the distance per second squared; NaN means unset.
        /// </summary>
        internal double ProgressSpeedAcc
        {
            get
            {
                return this.progressSpeedAcc;
            }
            set
            {
                this.progressSpeedAcc = value;
            }
        }

        public object Clone()
        {
            return this.CloneCore(this.CreateNew());
        }

        /// <summary>
        /// A blank animation of the same type, for CloneCore to fill.
        /// </summary>
        protected abstract object CreateNew();

        /// <summary>
        /// Copies the timing and the speeds; the copy shares this animation's property setter.
        /// </summary>
        protected virtual object CloneCore(object timeLine)
        {
            AnimationTimeLine anm = (AnimationTimeLine)timeLine;
            anm.BeginTime = this.BeginTime;
            anm.Duration = this.Duration;
            anm.FillBehavior = this.FillBehavior;
            anm.progressInitialSpeed = this.progressInitialSpeed;
            anm.progressSpeedAcc = this.progressSpeedAcc;
            anm.propertySetter = this.propertySetter;
            return anm;
        }
    }
}
