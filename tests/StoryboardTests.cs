/*
 * Runs animations in a Storyboard and pumps the Windows Forms message loop until the storyboard
 * stops. It checks the values a DoubleAnimation sets and that a slider effect gives a control a
 * Renderer only while running. Run collects values by making the list itself the setter's target.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DORLAVIO.Animation;
using DORLAVIO.Ctrls;
using Xunit;

namespace Syromex.Tests
{
    public class StoryboardTests
    {
        static List<double> Run(DoubleAnimation animation)
        {
            var values = new List<double>();
            // The target is the values list, so every value the animation sets is appended in
            // order.
            animation.PropertySetter = new DoublePropertySetter(values, (target, value) => ((List<double>)target).Add(value));
            var storyboard = new Storyboard();
            storyboard.Children.Add(animation);
            Begin(storyboard);
            WaitForEnd(storyboard);
            return values;
        }

        static void Begin(Storyboard storyboard)
        {
            // Mono keeps a Windows Forms timer only on a thread that already has a message queue.
            Application.DoEvents();
            storyboard.Begin();
        }

        static void WaitForEnd(Storyboard storyboard)
        {
            // At most 1000 rounds of 10 ms bound the wait to roughly ten seconds, and the assert
            // below fails if the storyboard is still running.
            for (int i = 0; i < 1000 && storyboard.IsRuning; i++)
            {
                // DoEvents lets the timer ticks that drive the storyboard run on this thread.
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
            Assert.False(storyboard.IsRuning);
        }

        [Fact]
        public void DoubleAnimationRunsFromStartToEndOverItsDuration()
        {
            var values = Run(new DoubleAnimation(10, 50, new Duration(TimeSpan.FromMilliseconds(300)), FillBehavior.HoldEnd));
            // The first value is the start, 10, and with HoldEnd the last is exactly the end, 50.
            Assert.Equal(10, values[0]);
            Assert.Equal(50, values[values.Count - 1]);
        }

        [Fact]
        public void AccelerationInValueUnitsEndsTheAnimationAtItsTarget()
        {
            // No duration: only the acceleration, turned into percent of the distance, ends it.
            var animation = new DoubleAnimation(0, 200, Duration.Forever, FillBehavior.HoldEnd) { SpeedAcc = 4000 };
            var values = Run(animation);
            // Acceleration alone must land exactly on 200, not just near it.
            Assert.Equal(200, values[values.Count - 1]);
        }

        [Fact]
        public void EffectPaintsTheControlOnlyWhileItRuns()
        {
            var control = new GControl();
            var storyboard = new Storyboard();
            storyboard.Children.Add(new SliderAnimation(control) { FrameCount = 4, Duration = new Duration(TimeSpan.FromMilliseconds(200)) });
            Begin(storyboard);
            // The Renderer is already set when Begin returns, and it must be cleared again once
            // the storyboard ends.
            Assert.NotNull(control.Renderer);
            WaitForEnd(storyboard);
            Assert.Null(control.Renderer);
        }
    }
}
