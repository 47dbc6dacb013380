namespace DORLAVIO.Animation
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A timeline holding child timelines, which start together with it. It ends when every child
    /// has ended, or earlier when its own duration has a time span that has passed.
    /// </summary>
    public abstract class TimelineGroup : Timeline
    {
        protected List<Timeline> children = new List<Timeline>();

        protected TimelineGroup(TimeSpan? beginTime, Duration duration)
            : base(beginTime, duration)
        {
        }

        public List<Timeline> Children
        {
            get
            {
                return this.children;
            }
        }

        internal protected override Clock AllocateClock()
        {
            Clock clock = base.AllocateClock();
            foreach (Timeline child in this.children)
            {
                clock.Children.Add(child.CreateClock(false));
            }

            return clock;
        }
    }
}
