namespace DORLAVIO.Animation
{
    using System;

    /// <summary>
    /// How long a timeline runs: a time span, or Forever when it has none.
    /// </summary>
    public struct Duration
    {
        private readonly TimeSpan? timeSpan;

        public Duration(TimeSpan timeSpan)
        {
            this.timeSpan = timeSpan;
        }

        /// <summary>
        /// No time span: an animation never ends by time, a group ends with its children.
        /// </summary>
        public static Duration Forever
        {
            get
            {
                return new Duration();
            }
        }

        public bool HasTimeSpan
        {
            get
            {
                return this.timeSpan.HasValue;
            }
        }

        /// <summary>
        /// Throws InvalidOperationException for Forever.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get
            {
                return this.timeSpan.Value;
            }
        }
    }
}
