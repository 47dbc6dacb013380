using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Drives every running skin animation from one clock. While items are registered, a timer
    /// advances each animated item about every FrameInterval milliseconds; the items post their
    /// frame changes to the thread that started them (AnimationItem).
    /// </summary>
    public static class SkinAnimator
    {
        private const int FrameInterval = 15;

        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static readonly List<AnimationItem> items = new List<AnimationItem>();
        private static Timer timer;
        private static int ticking;

        /// <summary>
        /// Milliseconds on the animator's clock; AnimationItem measures its start against it.
        /// </summary>
        public static long ElapsedMilliseconds
        {
            get { return clock.ElapsedMilliseconds; }
        }

        /// <summary>
        /// Registers an item; an item already registered is not added twice.
        /// </summary>
        public static void Add(AnimationItem item)
        {
            lock (items)
            {
                if (!items.Contains(item))
                {
                    items.Add(item);
                }
                if (timer == null)
                {
                    timer = new Timer(Tick, null, FrameInterval, FrameInterval);
                }
            }
        }

        /// <summary>
        /// Unregisters an item; the timer stops with the last one.
        /// </summary>
        public static void Remove(AnimationItem item)
        {
            lock (items)
            {
                items.Remove(item);
                if (items.Count == 0 && timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        private static void Tick(object state)
        {
            // A tick that is still running when the next one is due makes that one skip.
            if (Interlocked.Exchange(ref ticking, 1) != 0)
            {
                return;
            }
            try
            {
                // Items may stop and remove themselves while they are advanced, so a copy of
                // the list is walked.
                AnimationItem[] current;
                lock (items)
                {
                    current = items.ToArray();
                }
                long elapsed = ElapsedMilliseconds;
                foreach (AnimationItem item in current)
                {
                    if (item.Animated)
                    {
                        item.UpdateFrame(elapsed);
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref ticking, 0);
            }
        }
    }
}
