namespace DORLAVIO.Animation
{
    using System;

    /// <summary>
    /// A span of time: when it begins after its parent (or after Begin), how long it runs and what
    /// it leaves behind. A clock made from it does the running.
    /// </summary>
    public abstract class Timeline
    {
        private TimeSpan? beginTime;
        private Duration duration;
        private FillBehavior fillBehavior = FillBehavior.HoldEnd;

        protected Timeline()
            : this(null, Duration.Forever)
        {
        }

        protected Timeline(TimeSpan? beginTime, Duration duration)
        {
            this.beginTime = beginTime;
            this.duration = duration;
        }

        /// <summary>
        /// Delay after the parent starts; null means none.
        /// </summary>
        public TimeSpan? BeginTime
        {
            get
            {
                return this.beginTime;
            }
            set
            {
                this.beginTime = value;
            }
        }

        public Duration Duration
        {
            get
            {
                return this.duration;
            }
            set
            {
                this.duration = value;
            }
        }

        public FillBehavior FillBehavior
        {
            get
            {
                return this.fillBehavior;
            }
            set
            {
                this.fillBehavior = value;
            }
        }

        /// <summary>
        /// A root clock runs on its own timer; the others are driven by their parent.
        /// </summary>
        public Clock CreateClock(bool isRoot)
        {
            Clock clock = this.AllocateClock();
            clock.IsRoot = isRoot;
            return clock;
        }

        internal protected virtual Clock AllocateClock()
        {
            return new Clock(this);
        }
    }
}
