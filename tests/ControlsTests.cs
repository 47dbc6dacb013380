/*
 * Drives DORLAVIO controls inside a shown test form and checks the events and state that clicks
 * leave. Clicks on the control itself go through form.Click at client coordinates. A combo list or
 * colour palette opens in its own GDropDownForm, so ClickOpenDropDown finds that window among the
 * open forms and feeds it raw mouse messages. The link tests find where to click through the
 * label's own hit test instead of fixed points. Each test's form is disposed at the end of its
 * using block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Xunit;

namespace Syromex.Tests
{
    public class ControlsTests
    {
        /// <summary>
        /// Finds where a link is laid out, through the label's own hit test.
        /// </summary>
        class LinkLabel : GLinkLabel
        {
            /// <summary>
            /// Scans x from 0 across the label at mid-height and stops at the first column the hit
            /// test maps to the link. It returns that point in the form's coordinates, 2 pixels
            /// further right so that the click lands inside the link. For example, Left 10, Top 10,
            /// Height 20 and a link starting at x 40 give (52, 20).
            /// </summary>
            public Point PointOf(Link link)
            {
                for (int x = 0; x < Width; x++)
                    if (PointInLink(new Point(x, Height / 2)) == link)
                        return new Point(Left + x + 2, Top + Height / 2);
                throw new InvalidOperationException("link not laid out");
            }
        }

        /// <summary>
        /// Clicks the open drop-down window at (x, y) of its client area; it closes after the click,
        /// posted to the message queue.
        /// </summary>
        static void ClickOpenDropDown(int x, int y)
        {
            // A visible drop-down must be open: with none, dropDown stays null and the message
            // loop below throws.
            Form dropDown = null;
            foreach (Form f in Application.OpenForms)
                if (f is GDropDownForm && f.Visible)
                    dropDown = f;
            // WndProc is protected, so it is reached by reflection; invoking Form's method on the
            // drop-down still runs the drop-down's own override.
            MethodInfo wndProc = typeof(Form).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (int msg in new[] { 0x0200, 0x0201, 0x0202 }) // WM_MOUSEMOVE, WM_LBUTTONDOWN, WM_LBUTTONUP
                wndProc.Invoke(dropDown, new object[] { Message.Create(dropDown.Handle, msg, (IntPtr)(msg == 0x0201 ? 1 : 0), (IntPtr)((y << 16) | x)) });
            // Runs the posted close, so the caller's asserts see the drop-down already closed.
            Application.DoEvents();
        }

        [Fact]
        public void PickingAComboItemRaisesSelectedIndexChangedWithItsIndex()
        {
            var combo = new GComboBox { Bounds = new Rectangle(10, 10, 140, 24), DropDownStyle = ComboBoxStyle.DropDownList };
            combo.Items.AddRange(new object[] { "Apple", "Banana", "Cherry" });
            var picked = new List<int>();
            combo.SelectedIndexChanged += (s, e) => picked.Add(combo.SelectedIndex);
            using (var form = TestHostForm.ShowWith(combo))
            {
                form.Click(50, 20);
                Assert.True(combo.DroppedDown);

                // The list opens in a drop-down window of its own; click its third row there.
                ClickOpenDropDown(20, combo.ItemHeight * 2 + combo.ItemHeight / 2 + 1);

                // The click went to y = 2.5 item heights + 1 in the drop-down, for 16-pixel items
                // y 41, inside the third row (32 to 47), so index 2 is expected exactly once.
                Assert.Equal(new[] { 2 }, picked.ToArray());
                Assert.Equal("Cherry", combo.Text);
                Assert.False(combo.DroppedDown);
            }
        }

        [Fact]
        public void AfterAColourIsPickedFromThePaletteTheFocusIsBackOnThePicker()
        {
            var picker = new GColorPicker { Location = new Point(10, 10) };
            var notices = new List<string>();
            picker.GotFocus += (s, e) => notices.Add("got");
            picker.LostFocus += (s, e) => notices.Add("lost");
            using (var form = TestHostForm.ShowWith(picker))
            {
                form.Click(20, 20);
                Assert.True(picker.DroppedDown);

                // Click a colour of the palette's second row in its drop-down window.
                ClickOpenDropDown(30, 82);

                Assert.False(picker.DroppedDown);
                Assert.True(form.Focused);
                Assert.True(picker.Focused);
                // The last notice is "got", so any loss of focus while the palette was open was
                // followed by regaining it.
                Assert.Equal("got", notices[notices.Count - 1]);
            }
        }

        [Fact]
        public void ClickingACheckBoxTogglesItsCheckState()
        {
            var box = new GCheckBox { Text = "Remember", Bounds = new Rectangle(10, 10, 120, 22) };
            var states = new List<CheckState>();
            box.CheckStateChanged += (s, e) => states.Add(box.CheckState);
            using (var form = TestHostForm.ShowWith(box))
            {
                form.Click(20, 20);
                Assert.Equal(CheckState.Checked, box.CheckState);
                form.Click(20, 20);
                // The second click at the same point unchecks; the handler is expected to see
                // exactly these two changes and nothing in between.
                Assert.Equal(new[] { CheckState.Checked, CheckState.Unchecked }, states.ToArray());
            }
        }

        [Fact]
        public void ClickingALinkRaisesLinkClickedWithThatLink()
        {
            var label = new LinkLabel
            {
                Text = "<b>Note:</b> read <a href=\"http://first.example\">this</a> or <a href=\"http://second.example\">that</a>",
                Bounds = new Rectangle(10, 10, 300, 20)
            };
            var clicked = new List<GLinkLabel.Link>();
            label.LinkClicked += (s, e) => clicked.Add(e.Link);
            using (var form = TestHostForm.ShowWith(label))
            {
                Assert.Equal(2, label.Links.Count);
                Point second = label.PointOf(label.Links[1]);
                form.Click(second.X, second.Y);
                // On the plain text before the links nothing is clicked.
                form.Click(12, 20);
                // Only the first click is expected to count, and the link recorded is the same
                // instance as the label's Links[1].
                Assert.Equal(new[] { label.Links[1] }, clicked);
                // LinkData carries the href of the second a tag.
                Assert.Equal("http://second.example", clicked[0].LinkData);
            }
        }

        [Fact]
        public void TextWithoutLinkMarkupIsOneLinkAsAWhole()
        {
            var label = new GLinkLabel { Text = "www.homepage.example", AutoSize = true, Location = new Point(10, 10) };
            var clicked = new List<GLinkLabel.Link>();
            label.LinkClicked += (s, e) => clicked.Add(e.Link);
            using (var form = TestHostForm.ShowWith(label))
            {
                // Right - 4 at mid-height lies just inside the auto-sized label's right edge, on
                // the last characters of the text.
                form.Click(label.Right - 4, label.Top + label.Height / 2);
                GLinkLabel.Link link = Assert.Single(clicked);
                // Text without a tags is expected to be one link covering all of it, from 0 for
                // its full length of 20.
                Assert.Equal(0, link.Start);
                Assert.Equal("www.homepage.example".Length, link.Length);
            }
        }
    }
}
