/*
 * Drives the custom tree view, list view, header and list box. It covers arrow-key navigation and
 * the order of Before/After events, cancellation, label editing, sorting by column clicks,
 * sort-direction notifications, visible ranges, scroll extents, insertion and removal, and scroll
 * snapping. Tree builds a shared fixture whose handlers all append to one log list, so a test can
 * compare the whole event sequence. ShowFocused hosts a control and gives it focus, so the keys
 * the form sends reach that control. A second Click overload turns a header column into
 * host-window mouse messages.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DORLAVIO.Ctrls;
using Xunit;

namespace Syromex.Tests
{
    public class ListAndTreeViewTests
    {
        /// <summary>
        /// Builds Root (children A and B) followed by a top-level Other. LabelEdit is on so
        /// BeginEdit can succeed. Every handler appends "&lt;event&gt; &lt;node text&gt;" to log in
        /// raised order. A null label, as passed on a cancelled edit, is logged as "(cancelled)".
        /// </summary>
        static GCustomTreeView Tree(List<string> log, out GCustomTreeNode root)
        {
            var tree = new GCustomTreeView { Bounds = new Rectangle(10, 10, 200, 150), LabelEdit = true };
            root = new GCustomTreeNode("Root", new[] { new GCustomTreeNode("A"), new GCustomTreeNode("B") });
            tree.Nodes.Add(root);
            tree.Nodes.Add(new GCustomTreeNode("Other"));
            tree.BeforeExpand += (s, e) => log.Add("BeforeExpand " + e.Node.Text);
            tree.AfterExpand += (s, e) => log.Add("AfterExpand " + e.Node.Text);
            tree.BeforeCollapse += (s, e) => log.Add("BeforeCollapse " + e.Node.Text);
            tree.AfterCollapse += (s, e) => log.Add("AfterCollapse " + e.Node.Text);
            tree.BeforeSelect += (s, e) => log.Add("BeforeSelect " + e.Node.Text);
            tree.AfterSelect += (s, e) => log.Add("AfterSelect " + e.Node.Text);
            tree.AfterLabelEdit += (s, e) => log.Add("AfterLabelEdit " + (e.Label ?? "(cancelled)"));
            return tree;
        }

        static TestHostForm ShowFocused(GControl control)
        {
            // Focus is given after the form is shown, so later key messages reach this control.
            TestHostForm form = TestHostForm.ShowWith(control);
            control.Focus();
            return form;
        }

        [Fact]
        public void ArrowKeysExpandSelectAndCollapseTreeNodesInOrder()
        {
            var log = new List<string>();
            GCustomTreeNode root;
            var tree = Tree(log, out root);
            using (var form = ShowFocused(tree))
            {
                form.Key(Keys.Home);   // selects Root
                form.Key(Keys.Right);  // expands Root
                form.Key(Keys.Right);  // into its first child
                form.Key(Keys.Down);   // B
                form.Key(Keys.Left);   // back to Root
                form.Key(Keys.Left);   // collapses Root

                // Each action yields a Before/After pair in that order: Home selects, the first
                // Right expands, the second Right selects the first child, Down moves to B, the
                // first Left returns to Root and the second Left collapses it.
                Assert.Equal(new[] {
                    "BeforeSelect Root", "AfterSelect Root",
                    "BeforeExpand Root", "AfterExpand Root",
                    "BeforeSelect A", "AfterSelect A",
                    "BeforeSelect B", "AfterSelect B",
                    "BeforeSelect Root", "AfterSelect Root",
                    "BeforeCollapse Root", "AfterCollapse Root" }, log);
                Assert.False(root.IsExpanded);
                Assert.Same(root, tree.SelectedNode);
            }
        }

        [Fact]
        public void NodeCountsTakeInGrandchildren()
        {
            var root = new GCustomTreeNode("Root", new[] { new GCustomTreeNode("A", new[] { new GCustomTreeNode("A1") }), new GCustomTreeNode("B") });
            // False counts only direct children (A, B = 2). True also counts the grandchild A1,
            // giving 3.
            Assert.Equal(2, root.GetNodeCount(false));
            Assert.Equal(3, root.GetNodeCount(true));
        }

        [Fact]
        public void CancellingBeforeExpandKeepsTheNodeCollapsed()
        {
            var log = new List<string>();
            GCustomTreeNode root;
            var tree = Tree(log, out root);
            // This handler is added after the logging one from Tree, so BeforeExpand is still
            // logged before the expansion is cancelled.
            tree.BeforeExpand += (s, e) => e.Cancel = true;
            using (var form = ShowFocused(tree))
            {
                form.Key(Keys.Home);
                form.Key(Keys.Right);

                Assert.False(root.IsExpanded);
                Assert.DoesNotContain("AfterExpand Root", log);
            }
        }

        [Fact]
        public void ReturnAcceptsAnEditedLabelAndEscapeCancelsIt()
        {
            var log = new List<string>();
            GCustomTreeNode root;
            var tree = Tree(log, out root);
            using (var form = ShowFocused(tree))
            {
                // Expanding first makes the children reachable for editing.
                root.Expand();
                GCustomTreeNode a = root.Nodes[0], b = root.Nodes[1];

                Assert.True(b.BeginEdit());
                // End puts the caret after "B", so the typed '2' gives "B2". Return then commits
                // that text.
                form.Key(Keys.End);
                form.Send(0x0102, '2'); // WM_CHAR to the label editor
                form.Key(Keys.Return);

                a.BeginEdit();
                // The 'x' typed into A's editor is discarded by Escape: the label arrives as null
                // and the text stays "A".
                form.Send(0x0102, 'x');
                form.Key(Keys.Escape);

                Assert.Equal("B2", b.Text);
                Assert.Equal("A", a.Text);
                Assert.False(a.IsEditing);
                // Only label-edit entries are compared, because the log also holds select and
                // expand events.
                Assert.Equal(new[] { "AfterLabelEdit B2", "AfterLabelEdit (cancelled)" },
                    log.Where(l => l.StartsWith("AfterLabelEdit")));
            }
        }

        [Fact]
        public void ClickingAColumnHeaderSortsTheListViewByThatColumnThenReverses()
        {
            var list = new GListView { Bounds = new Rectangle(10, 10, 300, 200) };
            list.Columns.Add(new GHeader.GHeaderItem("Name", 120));
            list.Columns.Add(new GHeader.GHeaderItem("Kind", 80));
            // Each "name:kind" row sets the item text to the name and adds the kind as a sub-item.
            // The rows lambda reads it as SubItems[1].
            foreach (var row in new[] { "d:x", "a:y", "c:x", "b:y" })
                list.Items.Add(row.Split(':')[0]).SubItems.Add(row.Split(':')[1]);
            list.ColumnClick += (s, e) =>
            {
                // SpinSortDirection advances the clicked column's direction and returns it. The
                // comparer sorts ascending only when that direction is Ascending.
                SortOrder order = list.Columns[e.Column].SpinSortDirection();
                list.Items.Sort(new GListView.GListViewItemComparer(list, e.Column, order == SortOrder.Ascending));
            };
            // Renders each row as name + kind, for example "dx".
            Func<string> rows = () => string.Join(" ", list.Items.Cast<GListViewItem>().Select(i => i.Text + i.SubItems[1].Text));
            using (var form = ShowFocused(list))
            {
                Click(form, list.Columns[1]);
                // Equal kinds keep the order they had: d before c, a before b.
                Assert.Equal("dx cx ay by", rows());

                // The second click on Kind reverses it: y rows come first, and within each kind
                // the previous order (a, b and d, c) is kept.
                Click(form, list.Columns[1]);
                Assert.Equal("ay by dx cx", rows());

                // Name has not been clicked yet, so its first click sorts ascending: a, b, c, d.
                Click(form, list.Columns[0]);
                Assert.Equal("ay by cx dx", rows());
            }
        }

        [Fact]
        public void SettingAColumnsSortDirectionRaisesSortDirectionChanged()
        {
            var header = new GHeader();
            header.Items.Add(new GHeader.GHeaderItem("Name", 100));
            var column = new GHeader.GHeaderItem("Size", 60);
            header.Items.Add(column);
            var seen = new List<string>();
            // ColumnIndex is 1 because this column was added second.
            column.SortDirectionChanged += (s, e) => seen.Add(e.ColumnIndex + " " + e.Order);

            column.SortDirection = SortOrder.Descending;
            // Assigning the same direction again raises nothing, so only one entry is expected.
            column.SortDirection = SortOrder.Descending;

            Assert.Equal(new[] { "1 Descending" }, seen);
        }

        [Fact]
        public void VisibleRangeRunsFromTheFirstToTheLastItemInView()
        {
            var tall = new GCustomListBox { Bounds = new Rectangle(10, 10, 150, 100) };
            // Ten rows of 20 pixels (200) overflow a 100-pixel-high box.
            for (int i = 0; i < 10; i++)
                tall.Items.Add(new GCustomListItem { Text = "t" + i, Height = 20 });
            var shorter = new GCustomListBox { Bounds = new Rectangle(170, 10, 150, 100) };
            for (int i = 0; i < 3; i++)
                shorter.Items.Add(new GCustomListItem { Text = "s" + i, Height = 20 });
            using (var form = ShowFocused(tall))
            {
                // Added after the form is shown. Its three rows fill 60 pixels, so the range ends
                // at the last item, index 2, not at the bottom of the view.
                form.GControls.Add(shorter);
                int first, last;

                // 96 pixels of client area hold rows 0 to 4 (row 4 in part).
                Assert.True(tall.GetVisibleRange(out first, out last));
                Assert.Equal(new[] { 0, 4 }, new[] { first, last });

                Assert.True(shorter.GetVisibleRange(out first, out last));
                Assert.Equal(new[] { 0, 2 }, new[] { first, last });
            }
        }

        [Fact]
        public void ExpandingANodeWidensTheExtentToItsWidestChild()
        {
            var root = new GCustomTreeNode("Root", new[] { new GCustomTreeNode("A"), new GCustomTreeNode("A child wider than the view itself") });
            // The second child's text is wider than the 100-pixel view, so expanding should grow
            // the horizontal extent.
            var tree = new GCustomTreeView { Bounds = new Rectangle(10, 10, 100, 150), HorizontalScrollbar = true };
            tree.Nodes.Add(root);
            using (ShowFocused(tree))
            {
                int collapsed = tree.AutoScrollMinSize.Width;
                root.Expand();
                int expanded = tree.AutoScrollMinSize.Width;
                // Recomputing the extent and finding the same width shows that Expand had already
                // brought it up to date.
                tree.UpdateExtent(true);

                Assert.True(expanded > collapsed);
                Assert.Equal(tree.AutoScrollMinSize.Width, expanded);
            }
        }

        [Fact]
        public void InsertKeepsTheGivenPositionAndRemovingAHiddenItemKeepsTheSelection()
        {
            var list = new GCustomListBox { Bounds = new Rectangle(10, 10, 150, 100) };
            for (int i = 0; i < 3; i++)
                list.Items.Add(new GCustomListItem { Text = "i" + i, Height = 20 });
            var hidden = new GCustomListItem { Text = "hidden", Height = 20, Visible = false };
            using (ShowFocused(list))
            {
                // Index 3 equals the count of three, so this insert appends "last".
                list.Items.Insert(3, new GCustomListItem { Text = "last", Height = 20 });
                list.Items.Insert(1, hidden);
                // Once visible, the hidden item shows at index 1, where it was inserted, with i1
                // and i2 shifted after it.
                hidden.Visible = true;
                Assert.Equal(new[] { "i0", "hidden", "i1", "i2", "last" }, list.Items.Cast<GCustomListItem>().Select(item => item.Text));

                hidden.Visible = false;
                // The item is hidden again before index 2 is selected. Removing it must leave the
                // selection on i2.
                list.SelectedIndex = 2;
                list.Items.Remove(hidden);
                Assert.Equal("i2", list.SelectedItem.Text);
            }
        }

        sealed class ScrollingList : GCustomListBox
        {
            /// <summary>
            /// Builds a horizontal ThumbTrack scroll from oldValue to newValue, lets the protected
            /// OnScrolling adjust NewValue, and returns the adjusted value.
            /// </summary>
            public int Snap(int oldValue, int newValue)
            {
                var se = new ScrollEventArgs(ScrollEventType.ThumbTrack, oldValue, newValue, ScrollOrientation.HorizontalScroll);
                OnScrolling(se);
                return se.NewValue;
            }
        }

        [Fact]
        public void ALeftAlignedListCountsItsTopItemAndLineScrollsByItemWidths()
        {
            // One list has fixed 30-pixel items and no line scrolling. The other has items each 30
            // wide with line scrolling on, so its scroll positions snap to item edges.
            var fixedSize = new GCustomListBox { Bounds = new Rectangle(10, 10, 100, 100), Alignment = GListBoxAlignment.Left, FixedItemSize = 30, LineScroll = false };
            var variable = new ScrollingList { Bounds = new Rectangle(120, 10, 150, 100), Alignment = GListBoxAlignment.Left, LineScroll = true };
            for (int i = 0; i < 10; i++)
            {
                fixedSize.Items.Add(new GCustomListItem { Text = "f" + i });
                variable.Items.Add(new GCustomListItem { Text = "v" + i, Width = 30 });
            }
            using (var form = ShowFocused(fixedSize))
            {
                form.GControls.Add(variable);
                fixedSize.AutoScrollPosition = new Point(65, 0);
                // Item 2 starts at 60, 5 pixels left of the view's 2-pixel padding.
                Assert.Equal(2, fixedSize.TopIndex);
                // X is 60 − 65 + 2 = −3 and Y is the 2-pixel padding.
                Assert.Equal(new Point(-3, 2), fixedSize.TopItemLocation);

                // A drag from 0 to 40 stops at the start of item 1.
                Assert.Equal(30, variable.Snap(0, 40));
            }
        }

        /// <summary>
        /// A press and release on a header column, sent to the host window, which passes them to
        /// the list view and the list view to its non-client header.
        /// </summary>
        static void Click(TestHostForm form, GHeader.GHeaderItem column)
        {
            // Ten pixels right and five down inside the header column, converted through screen
            // coordinates into the host form's client coordinates.
            Point p = form.PointToClient(column.PointToScreen(new Point(10, 5)));
            form.Send(0x0200, 0, p.X, p.Y); // WM_MOUSEMOVE
            // A left-button press, flag 1, and a release at the same point. The move before them
            // puts the pointer over the column first.
            form.Send(0x0201, 1, p.X, p.Y);
            form.Send(0x0202, 0, p.X, p.Y);
        }
    }
}
