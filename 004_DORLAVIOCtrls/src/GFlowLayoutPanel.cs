/*
 * Arranges the visible child GControls of a panel in rows or columns, flowing in one of four
 * directions, with optional wrapping. Reverse makes each new row or column stack in the opposite
 * direction, and the block is then shifted back to the leading edge. Each directional method moves
 * children with SetBoundsInternal at their current sizes and returns the extent of the content,
 * which sets AutoScrollMinSize when AutoScroll is off. DockControls sends layout through
 * PerformFlowLayout, which picks a method from flowDirection and uses dockingLevel to block
 * re-entry. The static helper class adds IGControl extensions that route messages through the top
 * container's handle and map bounds into that container's coordinates.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections.Generic;


using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// 流布局面板
    /// </summary>
    [
        ToolboxBitmap(typeof(FlowLayoutPanel)),
        Designer("DORLAVIO.Ctrls.Design.GFlowLayoutPanelDesigner, DORLAVIO.Ctrls.Design"),
    ]
    [ToolboxItem(true)]
    public class GFlowLayoutPanel : GPanel
    {
        #region - Constructor -
        /// <summary>
        /// 构造函数
        /// </summary>
        public GFlowLayoutPanel()
        {
            // The default here matches the DefaultValue(false) on the redeclared AutoScroll
            // property, so PerformFlowLayout writes the content size into AutoScrollMinSize from
            // the start.
            AutoScroll = false;
            DockAllControl = true;
        }
        #endregion

        #region - Private Methods -
        /// <summary>
        /// 左排版
        /// </summary>
        /// <param name="clientRect">距离顶层的边界</param>
        /// <returns></returns>
        private Size PerformLeftToRightLayout(Rectangle clientRect)
        {
            // Without reverse, rows stack downward from the top in a single pass. With reverse,
            // rows stack upward from the bottom, and then all controls are shifted so the topmost
            // row touches clientRect.Top.
            if (reverse == false)
            {
                // The cursor is the top-left of the free space in the current row: X moves along
                // the row and Y is the row's top.
                Point upperLeftCorner = clientRect.Location;
                // Holds the tallest margin-inclusive height seen in the current row. Zero means
                // nothing with height has been placed in the row yet.
                int maxSecondaryDimension = 0;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        Padding margin = component.Margin;
                        // The control's current Size is used as is, so the layout only moves
                        // controls and never resizes them.
                        Size preferredSize = component.Size;
                        int x = upperLeftCorner.X + margin.Left;
                        int y = upperLeftCorner.Y + margin.Top;
                        int width = preferredSize.Width + margin.Horizontal;
                        int height = preferredSize.Height + margin.Vertical;
                        // A wrap happens only when the row already holds something. A single
                        // control wider than the panel is therefore placed alone on its row
                        // instead of leaving an empty row. Example: Left 0, Right 100, A is 60
                        // wide and B is 50 wide with no margins; B gives 60+50 > 100, so B wraps
                        // to x=0 below A.
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            // Need to see if the control so far hasn't crossed the right edge.
                            if (upperLeftCorner.X + width - margin.Right > clientRect.Right)
                            {
                                // Starts the new row at the left edge, and recomputes x so the
                                // left margin is kept.
                                upperLeftCorner.X = clientRect.Left;
                                x = upperLeftCorner.X + margin.Left;
                                // Moves down by the previous row's tallest height. y moves by the
                                // same amount, so its top margin offset is kept.
                                upperLeftCorner.Y += maxSecondaryDimension;
                                y += maxSecondaryDimension;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, preferredSize.Width, preferredSize.Height, BoundsSpecified.All);
                        // Advances by the full margin-inclusive width, so the margins of
                        // neighbouring controls add up rather than overlap.
                        upperLeftCorner.X += width;
                        maxSecondaryDimension = Math.Max(height, maxSecondaryDimension);
                    }
                }
                // The content height is the top of the last row plus its height. Example: rows 30
                // and 20 tall give 30+20 = 50. With no visible controls it is 0. Width is 0
                // because horizontal flow never widens the content.
                return new Size(0, upperLeftCorner.Y - clientRect.Y + maxSecondaryDimension);
            }
            else
            {
                // The cursor is the bottom-left of the current row, and each new row is placed
                // above the previous one.
                Point lowerLeftCorner = new Point(clientRect.Left, clientRect.Bottom);
                int maxSecondaryDimension = 0;
                // Positions are recorded in the order of the visible controls, so the second pass
                // can shift each one by a common offset.
                List<Point> controlLocations = new List<Point>(GControls.Count);
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        int x = lowerLeftCorner.X + component.Margin.Left;
                        // The control's bottom sits above the baseline by both vertical margins,
                        // not just the bottom one.
                        int y = lowerLeftCorner.Y - component.Margin.Vertical - component.Height;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;

                        // Need to see if the control so far hasn't crossed the right edge.
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            if (lowerLeftCorner.X + width - component.Margin.Right > clientRect.Right)
                            {
                                lowerLeftCorner.X = clientRect.Left;
                                x = lowerLeftCorner.X + component.Margin.Left;
                                // Raises the baseline by the finished row's height, then
                                // recomputes y from the new baseline.
                                lowerLeftCorner.Y -= maxSecondaryDimension;
                                y = lowerLeftCorner.Y - component.Margin.Vertical - component.Height;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        controlLocations.Add(new Point(x, y));
                        lowerLeftCorner.X += width;
                        maxSecondaryDimension = Math.Max(height, maxSecondaryDimension);
                    }
                }
                // After the loop, lowerLeftCorner.Y is the baseline of the last, topmost row, and
                // subtracting its height gives that row's top. Example: Top 0, Bottom 100, rows 30
                // and 20: the top is 70-20 = 50, so the offset is -50 and the whole block moves up
                // to start at 0.
                Point offset = new Point(0, clientRect.Top - (lowerLeftCorner.Y - maxSecondaryDimension));
                int index = 0;
                Point loc = Point.Empty;
                // This pass walks GControls in the same order with the same VisibleCore filter, so
                // index lines up with controlLocations. It relies on visibility not changing
                // between the two passes.
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        loc = controlLocations[index++];
                        loc.Offset(offset);
                        component.SetBoundsInternal(loc.X, loc.Y, component.Width, component.Height, BoundsSpecified.All);
                    }
                }
                // Gives the same total height as the forward case. Example: 100-70+20 = 50.
                return new Size(0, clientRect.Bottom - lowerLeftCorner.Y + maxSecondaryDimension);
            }
        }
        /// <summary>
        /// 右-左排版
        /// </summary>
        /// <param name="clientRect">距离顶层的边界</param>
        /// <returns></returns>
        private Size PerformRightToLeftLayout(Rectangle clientRect)
        {
            // This method mirrors the left-to-right layout horizontally. Controls are placed from
            // the right edge leftward, and reverse stacks rows upward and then shifts them to the
            // top.
            if (reverse == false)
            {
                // X is the right edge of the free space in the current row, and Y is the row's
                // top.
                Point upperRightCorner = new Point(clientRect.Right, clientRect.Top);
                int maxSecondaryDimension = 0;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        // Places the control so that its right margin ends exactly at the cursor.
                        int x = upperRightCorner.X - component.Width - component.Margin.Right;
                        int y = upperRightCorner.Y + component.Margin.Top;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;

                        // Need to see if the control so far hasn't crossed the left edge.
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            // A wrap happens when the control's outer left edge, including its
                            // left margin, would cross clientRect.Left. Only rows that already
                            // hold a control can wrap.
                            if (x - component.Margin.Left < clientRect.Left)
                            {
                                upperRightCorner.X = clientRect.Right;
                                x = upperRightCorner.X - component.Width - component.Margin.Right;
                                upperRightCorner.Y += maxSecondaryDimension;
                                y += maxSecondaryDimension;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        // Moves the cursor left by the full margin-inclusive width, ready for the
                        // next control.
                        upperRightCorner.X -= width;
                        maxSecondaryDimension = Math.Max(height, maxSecondaryDimension);
                    }
                }
                // Returns the content height computed the same way as the forward left-to-right
                // case.
                return new Size(0, upperRightCorner.Y - clientRect.Y + maxSecondaryDimension);
            }
            else
            {
                // The cursor starts at the bottom-right, and rows are placed above one another.
                Point lowerRightCorner = new Point(clientRect.Right, clientRect.Bottom);
                int maxSecondaryDimension = 0;
                List<Point> controlLocations = new List<Point>(GControls.Count);
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        // This works out to Right minus Width minus Margin.Right, the same x as
                        // the non-reversed branch.
                        int x = lowerRightCorner.X - component.Width - component.Margin.Horizontal + component.Margin.Left;
                        // This works out to the baseline minus Height minus Margin.Bottom.
                        int y = lowerRightCorner.Y - component.Height - component.Margin.Vertical + component.Margin.Top;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;

                        // Need to see if the control so far hasn't crossed the left edge.
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            // The left side of this test equals x minus Margin.Left, so the wrap
                            // rule matches the non-reversed branch.
                            if (lowerRightCorner.X - width + component.Margin.Right < clientRect.Left)
                            {
                                lowerRightCorner.X = clientRect.Right;
                                x = lowerRightCorner.X - component.Width - component.Margin.Horizontal + component.Margin.Left;
                                lowerRightCorner.Y -= maxSecondaryDimension;
                                y -= maxSecondaryDimension;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        controlLocations.Add(new Point(x, y));
                        lowerRightCorner.X -= width;
                        maxSecondaryDimension = Math.Max(height, maxSecondaryDimension);
                    }
                }
                // Shifts the block so the top of the last-placed row lands on clientRect.Top, as
                // in the reversed left-to-right case.
                Point offset = new Point(0, clientRect.Top - (lowerRightCorner.Y - maxSecondaryDimension));
                int index = 0;
                Point loc = Point.Empty;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        loc = controlLocations[index++];
                        loc.Offset(offset);
                        component.SetBoundsInternal(loc.X, loc.Y, component.Width, component.Height, BoundsSpecified.All);
                    }
                }
                // The content height is the span from the bottom edge up to the top of the last
                // row.
                return new Size(0, clientRect.Bottom - lowerRightCorner.Y + maxSecondaryDimension);
            }
        }
        /// <summary>
        /// 上-下排版
        /// </summary>
        /// <param name="clientRect">距离顶层的边界</param>
        /// <returns></returns>
        private Size PerformTopDownLayout(Rectangle clientRect)
        {
            // This method is the column form of the left-to-right layout. Controls go down a
            // column and wrap into a new column, and the widest width in a column plays the role
            // the row height plays there.
            if (reverse == false)
            {
                // Y moves down the column, and X is the left edge of the current column.
                Point upperLeftCorner = new Point(clientRect.Left, clientRect.Top);
                int maxSecondaryDimension = 0;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        int x = upperLeftCorner.X + component.Margin.Left;
                        int y = upperLeftCorner.Y + component.Margin.Top;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;

                        // Need to see if the control so far hasn't crossed the bottom edge.
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            // A wrap happens when the control's bottom, without its bottom margin,
                            // would pass clientRect.Bottom. Example: Top 0, Bottom 100, and a
                            // 40-tall control at cursor 70 gives 110 > 100, so it starts a new
                            // column.
                            if (upperLeftCorner.Y + height - component.Margin.Bottom > clientRect.Bottom)
                            {
                                upperLeftCorner.Y = clientRect.Top;
                                y = upperLeftCorner.Y + component.Margin.Top;
                                // Moves right by the widest margin-inclusive width of the finished
                                // column.
                                upperLeftCorner.X += maxSecondaryDimension;
                                x += maxSecondaryDimension;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        upperLeftCorner.Y += height;
                        // The secondary dimension is the widest width here, because columns sit
                        // side by side.
                        maxSecondaryDimension = Math.Max(width, maxSecondaryDimension);
                    }
                }
                // Returns only a width, because vertical flow never adds height to the content.
                return new Size(upperLeftCorner.X - clientRect.X + maxSecondaryDimension, 0);
            }
            else
            {
                // Columns start at the right edge and each new column is placed to the left of the
                // previous one.
                Point upperRightCorner = new Point(clientRect.Right, clientRect.Top);
                int maxSecondaryDimension = 0;
                List<Point> controlLocations = new List<Point>(GControls.Count);
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        // Leaves the full horizontal margin between the control and the column's
                        // right edge.
                        int x = upperRightCorner.X - component.Margin.Horizontal - component.Width;
                        int y = upperRightCorner.Y + component.Margin.Top;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;

                        // Need to see if the control so far hasn't crossed the bottom edge.
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            if (upperRightCorner.Y + height - component.Margin.Bottom > clientRect.Bottom)
                            {
                                upperRightCorner.Y = clientRect.Top;
                                y = upperRightCorner.Y + component.Margin.Top;
                                upperRightCorner.X -= maxSecondaryDimension;
                                // Moves the column edge left by the finished column's width and
                                // recomputes x from it.
                                x = upperRightCorner.X - component.Margin.Horizontal - component.Width;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        controlLocations.Add(new Point(x, y));
                        upperRightCorner.Y += height;
                        maxSecondaryDimension = Math.Max(width, maxSecondaryDimension);
                    }
                }
                // upperRightCorner.X minus the last column's width is that column's left edge, and
                // the offset moves it onto clientRect.Left. Example: Right 200, columns 50 and 40:
                // the left edge is 150-40 = 110, so the offset is -110.
                Point offset = new Point(clientRect.Left - (upperRightCorner.X - maxSecondaryDimension), 0);
                int index = 0;
                Point loc = Point.Empty;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        loc = controlLocations[index++];
                        loc.Offset(offset);
                        component.SetBoundsInternal(loc.X, loc.Y, component.Width, component.Height, BoundsSpecified.All);
                    }
                }
                // Returns the total column width. With the numbers above this is 200-150+40 = 90.
                return new Size(clientRect.Right - upperRightCorner.X + maxSecondaryDimension, 0);
            }
        }
        /// <summary>
        /// 下-上排版
        /// </summary>
        /// <param name="clientRect">距离顶层的边界</param>
        /// <returns></returns>
        private Size PerformBottomUpLayout(Rectangle clientRect)
        {
            // Controls rise from the bottom of a column and wrap into the next column. Without
            // reverse, new columns go rightward. With reverse, they go leftward from the right
            // edge and are then shifted to the left edge.
            if (reverse == false)
            {
                // Y is the baseline of the current column, and X is the column's left edge.
                Point lowerLeftCorner = new Point(clientRect.Left, clientRect.Bottom);
                int maxSecondaryDimension = 0;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        int x = lowerLeftCorner.X + component.Margin.Left;
                        int y = lowerLeftCorner.Y - component.Height - component.Margin.Bottom;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            // A wrap happens when the control's top margin would rise above
                            // clientRect.Top, but only once the column holds something.
                            if (y - component.Margin.Top < clientRect.Top)
                            {
                                lowerLeftCorner.Y = clientRect.Bottom;
                                y = lowerLeftCorner.Y - component.Margin.Bottom - component.Height;
                                // Moves right by the widest width of the finished column, and
                                // restarts at the bottom.
                                lowerLeftCorner.X += maxSecondaryDimension;
                                x += maxSecondaryDimension;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        // Raises the baseline by the full margin-inclusive height.
                        lowerLeftCorner.Y -= height;
                        maxSecondaryDimension = Math.Max(width, maxSecondaryDimension);
                    }
                }
                // Returns the width of all columns. Height stays 0.
                return new Size(lowerLeftCorner.X - clientRect.Left + maxSecondaryDimension, 0);
            }
            else
            {
                // Columns start at the bottom-right and stack leftward.
                Point lowerRightCorner = new Point(clientRect.Right, clientRect.Bottom);
                int maxSecondaryDimension = 0;
                List<Point> controlLocations = new List<Point>(GControls.Count);
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        // Leaves Margin.Left between the control and the column's right edge.
                        int x = lowerRightCorner.X - component.Width - component.Margin.Left;
                        int y = lowerRightCorner.Y - component.Height - component.Margin.Bottom;
                        int width = component.Width + component.Margin.Horizontal;
                        int height = component.Height + component.Margin.Vertical;
                        if (maxSecondaryDimension > 0 && wrapContents)
                        {
                            if (y - component.Margin.Top < clientRect.Top)
                            {
                                lowerRightCorner.Y = clientRect.Bottom;
                                y = lowerRightCorner.Y - component.Height - component.Margin.Bottom;
                                lowerRightCorner.X -= maxSecondaryDimension;
                                // Moves the column edge left by the previous column's width and
                                // recomputes x from it.
                                x = lowerRightCorner.X - component.Width - component.Margin.Left;
                                maxSecondaryDimension = 0;
                            }
                        }
                        component.SetBoundsInternal(x, y, component.Width, component.Height, BoundsSpecified.All);
                        controlLocations.Add(new Point(x, y));
                        lowerRightCorner.Y -= height;
                        maxSecondaryDimension = Math.Max(width, maxSecondaryDimension);
                    }
                }
                // Shifts the left edge of the last column, the cursor X minus that column's width,
                // onto clientRect.Left.
                Point offset = new Point(clientRect.Left - (lowerRightCorner.X - maxSecondaryDimension), 0);
                int index = 0;
                Point loc = Point.Empty;
                foreach (GControl component in GControls)
                {
                    if (component.VisibleCore)
                    {
                        loc = controlLocations[index++];
                        loc.Offset(offset);
                        component.SetBoundsInternal(loc.X, loc.Y, component.Width, component.Height, BoundsSpecified.All);
                    }
                }
                // Returns the span from the right edge to the left side of the last column.
                return new Size(clientRect.Right - lowerRightCorner.X + maxSecondaryDimension, 0);
            }
        }
        /// <summary>
        /// 执行流布局
        /// </summary>
        protected void PerformFlowLayout()
        {
            // A call made while a layout is already running returns at once. The counter is raised
            // before any child moves and lowered in finally, so an exception cannot leave layout
            // blocked.
            if (dockingLevel == 0)
            {
                try
                {
                    dockingLevel++;
                    Rectangle clientRect = this.PaddingClientRectangle;
                    // The layout rectangle is offset by the negated AutoScrollPosition only when
                    // VirtualScroll is false.
                    if (VirtualScroll == false)
                    {
                        Point loc = AutoScrollPosition;
                        clientRect.Offset(-loc.X, -loc.Y);
                    }
                    // If flowDirection holds none of the four values, this stays empty, and
                    // AutoScrollMinSize becomes zero.
                    Size contentSize = Size.Empty;
                    switch (flowDirection)
                    {
                        case FlowDirection.LeftToRight:
                            contentSize = PerformLeftToRightLayout(clientRect);
                            break;
                        case FlowDirection.RightToLeft:
                            contentSize = PerformRightToLeftLayout(clientRect);
                            break;
                        case FlowDirection.TopDown:
                            contentSize = PerformTopDownLayout(clientRect);
                            break;
                        case FlowDirection.BottomUp:
                            contentSize = PerformBottomUpLayout(clientRect);
                            break;
                    }
                    // Each layout method returns one axis as 0, so the minimum size limits
                    // scrolling to the flow's cross axis.
                    if (AutoScroll == false)
                    {
                        AutoScrollMinSize = contentSize;
                    }
                }
                finally
                {
                    // Runs even when a layout method throws, so later layouts are not blocked.
                    dockingLevel--;
                }
            }
        }
        #endregion

        #region - Protected Override Methods -
        /// <summary>
        /// 停靠控件
        /// </summary>
        protected override void DockControls()
        {
            // The base docking logic is replaced entirely: every docking pass becomes a flow
            // layout.
            this.PerformFlowLayout();
        }
        protected override void OnPaintControls(SkinPaintEventArgs e)
        {
            // With ClipToBounds on, children are painted through
            // ContainerAgent.PaintControlsOutVisualBreak, and the base painting is skipped.
            if (ClipToBounds)
            {
                this.ContainerAgent.PaintControlsOutVisualBreak(e);
                return;
            }
            base.OnPaintControls(e);
        }
        #endregion

        #region - Public Properites -
        /// <summary>
        /// The field starts at the enum's zero value, LeftToRight, which matches the DefaultValue
        /// attribute.
        /// </summary>
        private FlowDirection flowDirection;
        /// <summary>
        /// 流布局方向
        /// </summary>
        [
            DefaultValue(FlowDirection.LeftToRight),
            Category("Layout"),
        ]
        public FlowDirection FlowDirection
        {
            get { return flowDirection; }
            set
            {
                // Assigning the current value does nothing, so no relayout is requested for an
                // unchanged setting.
                if (value != flowDirection)
                {
                    flowDirection = value;
                    PerformDockLayout();
                }
            }
        }
        /// <summary>
        /// When false, the layout methods never wrap, so all controls go on one row or column, even
        /// past the panel's edge.
        /// </summary>
        private bool wrapContents = true;
        /// <summary>
        /// 自动换行
        /// </summary>
        [
            Category("Layout"),
            Localizable(true),
            DefaultValue(true),
        ]
        public bool WrapContents
        {
            get { return wrapContents; }
            set
            {
                // A layout is requested only when the value changes.
                if (value != wrapContents)
                {
                    wrapContents = value;
                    PerformDockLayout();
                }
            }
        }
        /// <summary>
        /// Only affects the order in which new rows or columns are stacked. Within each row or
        /// column, controls keep flowing in the chosen direction.
        /// </summary>
        private bool reverse;
        /// <summary>
        /// 反转布局
        /// <para>换行(或换列)时新的行(或列)按相反方向排列</para>
        /// </summary>
        [
            DefaultValue(false),
            Category("Layout"),
        ]
        public bool Reverse
        {
            get { return reverse; }
            set
            {
                // A layout is requested only when the value changes.
                if (value != reverse)
                {
                    reverse = value;
                    PerformDockLayout();
                }
            }
        }
        /// <summary>
        /// 自动滚动条
        /// </summary>
        [DefaultValue(false)]
        public new bool AutoScroll
        {
            // Redeclared with new only to attach DefaultValue(false). Both accessors pass straight
            // through to the base property.
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; }
        }
        #endregion

        #region - Private Filed -
        /// <summary>
        /// Counts nested PerformFlowLayout calls. Layout runs only while it is zero.
        /// </summary>
        private int dockingLevel;
        #endregion
    }


    /// <summary>
    /// IGControl辅助类
    /// </summary>
    public static class IGControlHelper
    {
        /// <summary>
        /// 获取控件祖先容器的句柄
        /// </summary>
        /// <param name="This">当前控件</param>
        /// <returns>句柄</returns>
        public static IntPtr GetContainerHandle(this IGControl This)
        {
            // When there is no top container, the result is IntPtr.Zero.
            IGControlTopContainer parent = This.TopContainer;
            if (parent != null)
                return parent.Handle;
            return IntPtr.Zero;
        }
        /// <summary>
        /// 给控件投递消息
        /// </summary>
        /// <param name="This">当前控件</param>
        /// <param name="msg">消息标识</param>
        /// <param name="WParam">消息值</param>
        /// <param name="LParam">消息值</param>
        /// <returns>处理结果</returns>
        public static IntPtr Perform(this IGControl This, Int32 msg, IntPtr WParam, IntPtr LParam)
        {
            // The message is addressed to the top container's handle, not to the control's own. It
            // is handed to This.Perform synchronously, and the result is read back from the same
            // Message afterwards.
            Message message = Message.Create(GetContainerHandle(This), msg, WParam, LParam);
            This.Perform(ref message);
            return message.Result;
        }
        /// <summary>
        /// 给控件投递消息
        /// </summary>
        /// <param name="This">当前控件</param>
        /// <param name="msg">消息标识</param>
        /// <param name="wParam">消息值</param>
        /// <param name="lParam">消息值</param>
        /// <returns>处理结果</returns>
        public static int Perform(this IGControl This, Int32 msg, Int32 wParam, Int32 lParam)
        {
            // The int arguments are widened to IntPtr. On a 64-bit process, the explicit cast of
            // the result to int throws OverflowException when the value is outside int range.
            Message message = Message.Create(GetContainerHandle(This), msg, (IntPtr)wParam, (IntPtr)lParam);
            This.Perform(ref message);
            return (int)message.Result;
        }
        /// <summary>
        /// 计算相当于祖先容器的边界
        /// </summary>
        /// <param name="This">当前控件</param>
        /// <returns>边界</returns>
        public static Rectangle BoundsToTopContainer(this IGControl This)
        {
            // Starts from the control's own client coordinates, with its origin at 0,0.
            Rectangle bounds = new Rectangle(Point.Empty, This.Size);
            IGControlTopContainer parent = This.TopContainer;
            // If there is no top container, or the control is its own top container, the rectangle
            // is returned in the control's own coordinates.
            if ((parent != null) && (parent != This))
            {
                // The rectangle is mapped to screen coordinates and then into the container's
                // client coordinates, so any nesting depth between them is handled.
                bounds = This.RectangleToScreen(bounds);
                return parent.RectangleToClient(bounds);
            }
            return bounds;
        }
    }
}
