/*
 * A timeline group for animations that run together on one target; it passes begin time and
 * duration straight to its base.
 */
namespace DORLAVIO.Animation
{
    using System;

    /// <summary>
    /// 提供一种表示一组将同时应用到同一目标上的动画的方法。
    /// </summary>
    public class ParallelTimeline : TimelineGroup
    {
        public ParallelTimeline(TimeSpan? beginTime, Duration duration)
            : base(beginTime, duration)
        {
        }
    }
}
