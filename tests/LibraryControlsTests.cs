/*
 * Exercises the library's tab control, track bar and spin edit inside a TestHostForm. Each test
 * either sends Win32 mouse and character messages through the host window or calls a control
 * method directly. It then checks the selected index, the value, page visibility and the exact
 * order of events the handlers collected. Bounds that a control reports in its own coordinates are
 * turned into host-form points by adding the control's Location.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Xunit;

namespace Syromex.Tests
{
    public class LibraryControlsTests
    {
        /// <summary>
        /// Standard Win32 message numbers; MK_LBUTTON is the wParam flag that marks the left button
        /// as held during a press or move.
        /// </summary>
        const int WM_CHAR = 0x0102, WM_MOUSEMOVE = 0x0200, WM_LBUTTONDOWN = 0x0201, WM_LBUTTONUP = 0x0202, MK_LBUTTON = 1;

        static void Click(TestHostForm form, Point p)
        {
            form.Click(p.X, p.Y);
        }

        /// <summary>
        /// Returns the midpoint of a rectangle given in a control's coordinates, shifted into the
        /// host form by the control's offset. For example, bounds (0, 0, 60, 20) at location (10,
        /// 10) give (40, 20).
        /// </summary>
        static Point Center(Rectangle r, Point offset)
        {
            return new Point(offset.X + r.X + r.Width / 2, offset.Y + r.Y + r.Height / 2);
        }

        [Fact]
        public void ClickingATabSwitchesPagesUnlessPageChangingRefuses()
        {
            var tabs = new GTabControl { Bounds = new Rectangle(10, 10, 300, 200) };
            tabs.TabPages.Add("one");
            tabs.TabPages.Add("two");
            var events = new List<string>();
            bool refuse = false;
            // The handler logs each request and refuses it only while the captured refuse flag is
            // set, so flipping the flag later changes its answer without re-subscribing.
            tabs.PageChanging += (s, e) => { events.Add("changing " + e.NewPage.Text); e.AllowChange = !refuse; };
            tabs.SelectedIndexChanged += (s, e) => events.Add("changed " + tabs.SelectedIndex);
            using (var form = TestHostForm.ShowWith(tabs))
            {
                Assert.Equal(0, tabs.SelectedIndex);
                Click(form, Center(tabs.GetHeaderButtonBounds(1), tabs.Location));
                Assert.Equal(1, tabs.SelectedIndex);
                Assert.True(tabs.TabPages[1].Visible);
                Assert.False(tabs.TabPages[0].Visible);

                // From here every page change is refused. PageChanging is still raised and logged,
                // but no "changed" entry may follow it.
                refuse = true;
                Click(form, Center(tabs.GetHeaderButtonBounds(0), tabs.Location));
                Assert.Equal(1, tabs.SelectedIndex);
                Assert.True(tabs.TabPages[1].Visible);
                // The refused click adds only "changing one", so the log holds three entries and
                // no second index change.
                Assert.Equal(new[] { "changing two", "changed 1", "changing one" }, events);
            }
        }

        [Fact]
        public void RemovingTheSelectedTabSelectsTheFirstAndShowsIt()
        {
            var tabs = new GTabControl { Bounds = new Rectangle(10, 10, 300, 200) };
            tabs.TabPages.Add("one");
            tabs.TabPages.Add("two");
            tabs.TabPages.Add("three");
            using (var form = TestHostForm.ShowWith(tabs))
            {
                // The index is set before the handler is attached, so the list records only the
                // change that the removal causes.
                tabs.SelectedIndex = 1;
                var changed = new List<int>();
                tabs.SelectedIndexChanged += (s, e) => changed.Add(tabs.SelectedIndex);
                tabs.TabPages.RemoveAt(1);
                Assert.Equal(0, tabs.SelectedIndex);
                Assert.True(tabs.TabPages[0].Visible);
                Assert.Equal(new[] { 0 }, changed);
            }
        }

        [Fact]
        public void DraggingTheThumbPastTheEndsStopsAtTheRange()
        {
            // The range runs from 0 to 10 and starts at 5, so both ends lie within one drag of the
            // thumb.
            var bar = new GTrackBar { Bounds = new Rectangle(10, 10, 200, 45), Minimum = 0, Maximum = 10, Value = 5 };
            var values = new List<int>();
            bar.ValueChanged += (s, e) => values.Add(bar.Value);
            using (var form = TestHostForm.ShowWith(bar))
            {
                Point thumb = Center(bar.ThumbRect, bar.Location);
                // Press on the thumb's centre, then move 500 and 600 pixels right, well past the
                // track. The value clamps at Maximum. The second move lands on the same clamped
                // value and adds no ValueChanged entry.
                form.Send(WM_LBUTTONDOWN, MK_LBUTTON, thumb.X, thumb.Y);
                form.Send(WM_MOUSEMOVE, MK_LBUTTON, thumb.X + 500, thumb.Y);
                form.Send(WM_MOUSEMOVE, MK_LBUTTON, thumb.X + 600, thumb.Y);
                Assert.Equal(10, bar.Value);
                // X 0 lies left of the control, which starts at 10, so the drag clamps to Minimum
                // before the release.
                form.Send(WM_MOUSEMOVE, MK_LBUTTON, 0, thumb.Y);
                form.Send(WM_LBUTTONUP, 0, 0, thumb.Y);
                Assert.Equal(0, bar.Value);
                Assert.Equal(new[] { 10, 0 }, values);
            }
        }

        /// <summary>A press on the track moves a large change toward the pointer, read from the screen.</summary>
        [Fact]
        public void PressingTheTrackRightOfTheThumbRaisesTheValue()
        {
            var bar = new GTrackBar { Bounds = new Rectangle(10, 10, 200, 45), Minimum = 0, Maximum = 10, Value = 0, LargeChange = 3 };
            using (var form = TestHostForm.ShowWith(bar))
            {
                // Bar.Right is 210, so this point is 190 in form coordinates, inside the track and
                // right of the thumb at value 0, at the thumb's vertical centre.
                Point track = new Point(bar.Right - 20, Center(bar.ThumbRect, bar.Location).Y);
                // The cursor is placed on the same point the messages carry, so the screen
                // position and the message agree.
                Cursor.Position = form.PointToScreen(track);
                form.Send(WM_LBUTTONDOWN, MK_LBUTTON, track.X, track.Y);
                form.Send(WM_LBUTTONUP, 0, track.X, track.Y);
                // One press and release moves one LargeChange: 0 + 3 = 3.
                Assert.Equal(3, bar.Value);
            }
        }

        [Fact]
        public void SpinEditStepsWithinMinimumAndMaximum()
        {
            // The first expected value is 2, which implies a start at 0. Steps of 2 run 0→2→3,
            // with 4 clamped to Maximum, and a third Up stays at 3 with no event. Four Downs give
            // 1, -1, -2 (-3 clamped), and the last one raises nothing.
            var spin = new GSpinEdit { Bounds = new Rectangle(10, 10, 100, 22), Minimum = -2, Maximum = 3, Increment = 2 };
            var values = new List<int>();
            spin.ValueChanged += (s, e) => values.Add(spin.Value);
            using (var form = TestHostForm.ShowWith(spin))
            {
                for (int i = 0; i < 3; i++)
                    spin.OnUpDown(GSpinEdit.BtnUpDown.Up);
                for (int i = 0; i < 4; i++)
                    spin.OnUpDown(GSpinEdit.BtnUpDown.Down);
                Assert.Equal(new[] { 2, 3, 1, -1, -2 }, values);
                // Text follows the clamped value.
                Assert.Equal("-2", spin.Text);
            }
        }

        [Fact]
        public void ATypedValueIsClampedWhenTheSpinEditLosesFocus()
        {
            var spin = new GSpinEdit { Bounds = new Rectangle(10, 10, 100, 22), Maximum = 10 };
            // A second focusable control, so the spin edit can lose focus.
            var other = new GButton { Bounds = new Rectangle(10, 50, 100, 22) };
            using (var form = TestHostForm.ShowWith(spin, other))
            {
                spin.Focus();
                // Typing "42" through WM_CHAR exceeds Maximum 10. The value is only clamped when
                // focus leaves.
                foreach (char c in "42")
                    form.Send(WM_CHAR, c);
                other.Focus();
                Assert.Equal(10, spin.Value);
                Assert.Equal("10", spin.Text);
            }
        }
    }
}
