/*
 * Drives a tree of clocks built by Timeline.CreateClock, where only a root clock creates a timer.
 * On each tick the root passes the stopwatch's elapsed time down through Advance. Each clock
 * subtracts its timeline's BeginTime and passes the result on to its children. Animation clocks
 * turn their local time into a progress value for the property setter, while group clocks only
 * report whether their children have ended. Rewind, SetState and SetBack carry the root's Start,
 * Stop and Reset down the tree.
 */
namespace DORLAVIO.Animation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Windows.Forms;

    /// <summary>
    /// Runs a timeline. The root clock measures the time since Start with a Stopwatch and, on a
    /// Windows Forms timer (so on the thread that started it, through its message loop), moves
    /// its whole tree to that time; the setters are called on that thread.
    /// </summary>
    public class Clock
    {
        /// <summary>
        /// Milliseconds between timer ticks, roughly 66 updates a second.
        /// </summary>
        private const int TickInterval = 15;

        private readonly Timeline timeline;
        private readonly List<Clock> children = new List<Clock>();
        /// <summary>
        /// SetState copies every change of this field to all children.
        /// </summary>
        private ClockState state = ClockState.Stopped;
        /// <summary>
        /// Set on the first Advance at or after BeginTime; SetBack only restores targets whose
        /// clock has this set.
        /// </summary>
        private bool started;
        /// <summary>
        /// Latches true so later Advance calls return at once without touching the target.
        /// </summary>
        private bool ended;
        private bool isRoot;
        /// <summary>
        /// Pause stops it so paused time is not counted in later ticks; Reset drops it.
        /// </summary>
        private Stopwatch stopwatch;
        private Timer timer;

        internal Clock(Timeline timeline)
        {
            this.timeline = timeline;
        }

        public Timeline Timeline
        {
            get
            {
                return this.timeline;
            }
        }

        public ClockState State
        {
            get
            {
                return this.state;
            }
        }

        internal bool IsRoot
        {
            get
            {
                return this.isRoot;
            }
            set
            {
                this.isRoot = value;
            }
        }

        internal List<Clock> Children
        {
            get
            {
                return this.children;
            }
        }

        public void Start()
        {
            // Clears started and ended through the tree, so a restart calls each setter's Start
            // again.
            this.Rewind();
            this.SetState(ClockState.Active);
            this.stopwatch = Stopwatch.StartNew();
            // The targets get their start values at once.
            if (this.Advance(TimeSpan.Zero) || !this.isRoot)
            {
                // A clock already finished at time zero (a zero duration) needs no timer, and a
                // non-root clock is advanced by its parent instead.
                return;
            }

            // The Windows Forms timer raises Tick through this thread's message loop, so ticks
            // only come while that loop runs.
            this.timer = new Timer();
            this.timer.Interval = TickInterval;
            this.timer.Tick += new EventHandler(this.OnTimerTick);
            this.timer.Start();
        }

        /// <summary>
        /// The state stays Active; stopping the stopwatch shifts every later time by the paused
        /// length.
        /// </summary>
        public void Pause()
        {
            if (this.stopwatch != null)
            {
                this.stopwatch.Stop();
            }

            if (this.timer != null)
            {
                this.timer.Stop();
            }
        }

        /// <summary>
        /// After Stop or Reset the timer is gone, so no ticks come even though the stopwatch may
        /// run.
        /// </summary>
        public void Resume()
        {
            if (this.stopwatch != null)
            {
                this.stopwatch.Start();
            }

            if (this.timer != null)
            {
                this.timer.Start();
            }
        }

        /// <summary>
        /// Stops where it is; the targets keep their current values.
        /// </summary>
        public void Stop()
        {
            this.DisposeTimer();
            if (this.stopwatch != null)
            {
                this.stopwatch.Stop();
            }

            this.SetState(ClockState.Stopped);
        }

        /// <summary>
        /// Stops and sets the start values back on every target the clock has reached.
        /// </summary>
        public void Reset()
        {
            this.Stop();
            this.stopwatch = null;
            // SetBack must run before Rewind, because Rewind clears the started flags it reads.
            this.SetBack();
            this.Rewind();
        }

        private void OnTimerTick(object sender, EventArgs e)
        {
            // The state check ignores a tick queued after Stop; once Advance reports the end, the
            // targets keep their final values.
            if (this.state == ClockState.Active && this.Advance(this.stopwatch.Elapsed))
            {
                this.DisposeTimer();
            }
        }

        /// <summary>
        /// Moves this clock to the parent's time; true when it has ended.
        /// </summary>
        private bool Advance(TimeSpan parentTime)
        {
            // For a group this also keeps an ended child from being advanced again.
            if (this.ended)
            {
                return true;
            }

            // With BeginTime 2s and parent time 2.5s, time is 0.5s; before 2s the clock returns
            // false and leaves the target untouched.
            TimeSpan time = parentTime - (this.timeline.BeginTime ?? TimeSpan.Zero);
            if (time < TimeSpan.Zero)
            {
                return false;
            }

            Duration duration = this.timeline.Duration;
            // Forever never ends by time, so a Forever group ends only through its children.
            bool done = duration.HasTimeSpan && time >= duration.TimeSpan;
            AnimationTimeLine animation = this.timeline as AnimationTimeLine;
            PropertySetter setter = animation != null ? animation.PropertySetter : null;
            if (!this.started && setter != null)
            {
                setter.Start();
            }

            this.started = true;
            if (animation != null)
            {
                // GetProgress may also set done when a speed-driven animation passes 1.
                double progress = GetProgress(animation, time, ref done);
                if (done)
                {
                    // Duration 1s and a tick at 1.03s give progress 1.03, clamped to 1 for
                    // HoldEnd; Stop sets the start value back.
                    progress = this.timeline.FillBehavior == FillBehavior.Stop ? 0 : Math.Min(progress, 1);
                }

                this.Invoke(animation, progress);
                if (done && setter != null)
                {
                    setter.Complete();
                }
            }
            else
            {
                // Starts true, so a group with no children ends on its first Advance.
                bool childrenDone = true;
                foreach (Clock child in this.children)
                {
                    // The compound &= evaluates the call every time, so every child is advanced
                    // even after one is unfinished.
                    childrenDone &= child.Advance(time);
                }

                // A group whose own time span has passed ends too, leaving unfinished children
                // where they are.
                done |= childrenDone;
            }

            if (done)
            {
                this.ended = true;
                this.SetState(ClockState.Stopped);
            }

            return done;
        }

        private static double GetProgress(AnimationTimeLine animation, TimeSpan time, ref bool done)
        {
            double speed = animation.ProgressInitialSpeed;
            double acc = animation.ProgressSpeedAcc;
            if (double.IsNaN(speed) && double.IsNaN(acc))
            {
                Duration duration = animation.Duration;
                if (!duration.HasTimeSpan)
                {
                    return 0;
                }

                // Progress is time over duration, so 1.5s of 3s gives 0.5; Forever gives 0 and a
                // zero duration gives 1 at once.
                return duration.TimeSpan.Ticks == 0 ? 1 : (double)time.Ticks / duration.TimeSpan.Ticks;
            }

            double t = time.TotalSeconds;
            // An unset value counts as 0; speed 50 and acc 20 at t=2s give (100+40)/100 = 1.4,
            // which sets done.
            double progress = ((double.IsNaN(speed) ? 0 : speed) * t + (double.IsNaN(acc) ? 0 : acc) * t * t / 2) / 100;
            done |= progress >= 1;
            return progress;
        }

        private void Invoke(AnimationTimeLine animation, double progress)
        {
            PropertySetter setter = animation.PropertySetter;
            if (setter != null)
            {
                // Each advance hands the setter the clock first, then the progress.
                setter.Invoke(animation, this);
                setter.Invoke(animation, progress);
            }
        }

        /// <summary>
        /// Progress 0 gives each reached target its start value whatever its FillBehavior;
        /// unreached targets stay as they were.
        /// </summary>
        private void SetBack()
        {
            AnimationTimeLine animation = this.timeline as AnimationTimeLine;
            if (animation != null && this.started)
            {
                this.Invoke(animation, 0);
            }

            foreach (Clock child in this.children)
            {
                child.SetBack();
            }
        }

        private void Rewind()
        {
            this.started = false;
            this.ended = false;
            foreach (Clock child in this.children)
            {
                child.Rewind();
            }
        }

        private void SetState(ClockState state)
        {
            this.state = state;
            foreach (Clock child in this.children)
            {
                child.SetState(state);
            }
        }

        private void DisposeTimer()
        {
            // Nulling the field lets Pause, Resume and Stop see that no timer is left.
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
        }
    }
}
