/*
 * Builds the whole demo in the constructor. Each control gets fixed bounds and a handler that
 * writes to the console, then is added to a tab page or panel, and the three panels go onto the
 * form last, once they are filled. Only the track bar and the storyboard are fields. The
 * animation's setter and the Animate button's handler reach them, and the storyboard's single
 * animation drives the bar's Value over the same 0 to 100 range the bar allows. Console output is
 * the only result; nothing is read back.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Animation;
using DORLAVIO.Ctrls;

namespace ControlsExample
{
    /// <summary>
    /// One window with a splitter between two panels: a tree view on the left; on the right a tab
    /// control (a track bar and a spin edit on the first page, a colour picker and a button edit
    /// on the second), a list view that sorts by the clicked column, a split button with a menu,
    /// and a button that animates the track bar. Each control's event is written to the console.
    /// </summary>
    class ExampleForm : GHostForm
    {
        /// <summary>
        /// The range 0 to 100 matches the animation's from and to values, so the animated value
        /// stays inside it.
        /// </summary>
        readonly GTrackBar trackBar = new GTrackBar { Bounds = new Rectangle(10, 10, 220, 45), Maximum = 100, TickFrequency = 10, LargeChange = 10 };
        /// <summary>
        /// Holds the one DoubleAnimation added near the end of the constructor; the Animate
        /// button's handler begins it on each click.
        /// </summary>
        readonly Storyboard storyboard = new Storyboard();

        public ExampleForm()
        {
            Text = "DORLAVIO controls";
            ClientSize = new Size(600, 400);

            var left = new GPanel { Dock = DockStyle.Left, Width = 150 };
            var splitter = new GSplitter { Dock = DockStyle.Left };
            var right = new GPanel { Dock = DockStyle.Fill };
            // Reads left.Width when the event fires, so it reports the panel's width after the
            // move, not the 150 it starts with.
            splitter.SplitterMoved += (s, e) => Console.WriteLine("splitter: left panel " + left.Width + " wide");

            var tree = new GCustomTreeView { Dock = DockStyle.Fill };
            tree.Nodes.Add(new GCustomTreeNode("Documents", new[] { new GCustomTreeNode("Report.txt"), new GCustomTreeNode("Notes.txt") }));
            tree.Nodes.Add(new GCustomTreeNode("Pictures", new[] { new GCustomTreeNode("Holiday.png") }));
            tree.AfterSelect += (s, e) => Console.WriteLine("tree view: " + e.Node.Text);
            tree.AfterExpand += (s, e) => Console.WriteLine("tree view: " + e.Node.Text + " expanded");
            left.GControls.Add(tree);

            var tabs = new GTabControl { Bounds = new Rectangle(10, 10, 400, 160) };
            // The pages are reached below by index, in the order added here: 0 gets the track bar
            // and spin edit, 1 the colour picker and button edit.
            tabs.TabPages.Add("values", "Values");
            tabs.TabPages.Add("colour", "Colour");
            tabs.SelectedIndexChanged += (s, e) => Console.WriteLine("tab: " + tabs.SelectedTab.Text);

            trackBar.ValueChanged += (s, e) => Console.WriteLine("track bar: " + trackBar.Value);
            var spin = new GSpinEdit { Bounds = new Rectangle(10, 70, 80, 22), Minimum = 0, Maximum = 10, Value = 5 };
            spin.ValueChanged += (s, e) => Console.WriteLine("spin edit: " + spin.Value);
            tabs.TabPages[0].GControls.Add(trackBar);
            tabs.TabPages[0].GControls.Add(spin);

            var colour = new GColorPicker { Location = new Point(10, 10) };
            colour.ColorChanged += (s, e) => Console.WriteLine("colour: " + colour.Selected.Name);
            var edit = new GButtonEdit { Bounds = new Rectangle(10, 50, 160, 22), Text = "file.txt" };
            edit.ButtonClick += (s, e) => Console.WriteLine("button edit: " + edit.Text);
            tabs.TabPages[1].GControls.Add(colour);
            tabs.TabPages[1].GControls.Add(edit);

            var menu = new ContextMenuStrip();
            foreach (string item in new[] { "Copy", "Move", "Delete" })
                menu.Items.Add(item, null, (s, e) => Console.WriteLine("split button: " + ((ToolStripItem)s).Text));
            var list = new GListView { Bounds = new Rectangle(10, 180, 400, 130) };
            list.Columns.Add(new GHeader.GHeaderItem("Name", 150));
            list.Columns.Add(new GHeader.GHeaderItem("Size", 80));
            foreach (string[] row in new[] { new[] { "Report.txt", "12 KB" }, new[] { "Holiday.png", "2 MB" }, new[] { "Notes.txt", "1 KB" } })
                list.Items.Add(row[0]).SubItems.Add(row[1]);
            list.ColumnClick += (s, e) =>
            {
                // The clicked column's header item gives the order; the comparer gets the column
                // index and true only for Ascending, and the same order is printed.
                SortOrder order = list.Columns[e.Column].SpinSortDirection();
                list.Items.Sort(new GListView.GListViewItemComparer(list, e.Column, order == SortOrder.Ascending));
                Console.WriteLine("list view: sorted by " + list.Columns[e.Column].Text + ", " + order);
            };

            var split = new GSplitButton { Bounds = new Rectangle(10, 320, 120, 26), Text = "Action", DropDownMenu = menu };
            split.Click += (s, e) => Console.WriteLine("split button: Action");

            var animation = new DoubleAnimation(0, 100, new Duration(TimeSpan.FromSeconds(1)), FillBehavior.HoldEnd);
            // The setter casts each animated double to int, which truncates, so 49.7 sets Value to
            // 49.
            animation.PropertySetter = new DoublePropertySetter(trackBar, (target, value) => ((GTrackBar)target).Value = (int)value);
            storyboard.Children.Add(animation);
            var animate = new GButton { Bounds = new Rectangle(140, 320, 120, 26), Text = "Animate" };
            animate.Click += (s, e) => storyboard.Begin();

            right.GControls.Add(tabs);
            right.GControls.Add(list);
            right.GControls.Add(split);
            right.GControls.Add(animate);
            GControls.Add(left);
            GControls.Add(splitter);
            GControls.Add(right);
        }
    }
}
