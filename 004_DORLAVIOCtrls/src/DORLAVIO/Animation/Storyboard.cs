/*
 * Runs a group of child timelines as one unit through a single clock that Begin builds from the
 * group. Pause, Resume and Stop act on that clock only while it is active, and Reset acts whenever
 * a clock exists.
 */
namespace DORLAVIO.Animation
{
    using System;

    /// <summary>
    /// 提供一个容器，以便将时间线和动画作为一个单元进行控制。
    /// </summary>
    /// <remarks>
    /// http://msdn.microsoft.com/zh-cn/library/system.windows.media.animation.storyboard.aspx
    /// </remarks>
    public class Storyboard : ParallelTimeline
    {
        /// <summary>
        /// Null until the first Begin with children. Each Begin after the previous clock stopped
        /// replaces it with a fresh one.
        /// </summary>
        private Clock clock;

        public Storyboard(TimeSpan? beginTime, Duration duration)
            : base(beginTime, duration)
        {
        }

        public Storyboard()
            : base(null, Duration.Forever)
        {
        }

        public void Begin()
        {
            // Begin does nothing while a clock exists and is not stopped, so it never restarts a
            // running storyboard. With no children, no clock is made.
            if (this.clock == null || this.clock.State == ClockState.Stopped)
            {
                if (this.children.Count > 0)
                {
                    this.clock = this.CreateClock(true);
                    this.clock.Start();
                }
            }
        }
        
        public bool IsRuning
        {
            get
            {
                // && binds tighter than ||, so this is also true whenever there are no children,
                // whatever the clock's state.
                return this.clock != null && this.clock.State != ClockState.Stopped || this.children.Count <= 0;
            }
        }

        public void Pause()
        {
            if (this.clock != null && this.clock.State == ClockState.Active)
            {
                this.clock.Pause();
            }
        }

        public void Resume()
        {
            if (this.clock != null && this.clock.State == ClockState.Active)
            {
                this.clock.Resume();
            }
        }

        public void Stop()
        {
            if (this.clock != null && this.clock.State == ClockState.Active)
            {
                this.clock.Stop();
            }
        }

        public void Reset()
        {
            if (this.clock != null)
            {
                this.clock.Reset();
            }
        }
    }
}
