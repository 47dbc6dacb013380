/*
 * Provides a borderable container control that hosts child GControls, scrolls them with its own
 * horizontal and vertical scroll bars, supports rubber-band (frame) selection and scales itself
 * and its children for DPI. Children live in a content agent; the scroll bars live in a separate
 * non-client agent that gets messages first and is painted last. Layout runs as anchor and dock
 * passes, then GetControlsSizeInternal measures the children, AutoScrollMinSize turns that extent
 * into scroll-bar ranges, and SyncScrollBars decides which bars show and clamps the position. A
 * scroll request, from a bar, the wheel, a key or code, goes through DoScroll, which clamps it,
 * raises Scrolling, sets the bar values, moves the children through ScrollControls and then raises
 * Scroll. The bit flags in scrollStyles and the nesting counter layoutSuspendCount are shared by
 * all of these paths; while the counter is nonzero, layout, Invalidate and Update are skipped.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls {
	/// <summary>
	/// 无边框松散容器
	/// </summary>
	[
		Designer("DORLAVIO.Ctrls.Design.ParentGControlDesigner, DORLAVIO.Ctrls.Design"),
        DesignerSerializer(
            @"DORLAVIO.Ctrls.Design.GControlContainerCodeDomSerializer, DORLAVIO.Ctrls.Design",
            @"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design, Version=2.0.0.0"
           )
	]
    public class GScrollableControl : GControl, IGControlContainer, IGScrollableContainer {
        /// <summary>
        /// Bit flags packed into the single scrollStyles field, read and written only through
        /// GetScrollStyle and SetScrollStyle; each boolean option here takes one bit, and the
        /// highest value 0x200 fits easily in the short base type.
        /// </summary>
        [Flags]
        private enum ScrollableControlStyles : short {
            AutoScroll = 0x1,
            SmoothScroll = 0x2,
            FloatScrollBar = 0x4,
            DockAllControl= 0x8,
            VirtualScrollLocation = 0x10,
            /// <summary>
            /// Re-entrancy guard for SyncScrollBars: that method changes bar visibility and scroll
            /// position, which can lead back into it through AdjustClientRect, DoScroll and the
            /// AutoScrollMinSize setter.
            /// </summary>
            SyncingScrollBar = 0x20,
            FrameSelecting = 0x40,
            FrameSelection = 0x80,
            /// <summary>
            /// Set in OnParentChanged when required scaling is off, read by Scale to decide whether
            /// the excluded factor still applies to this control, and cleared by PerformAutoScale.
            /// </summary>
            ParentChanged = 0x100,
            /// <summary>
            /// Pending-scaling marker: LayoutScalingNeeded sets it, and the next OnLayout runs
            /// PerformAutoScale through PerformNeededAutoScaleOnLayout, which clears it again.
            /// </summary>
            ScalingNeededOnLayout = 0x200
        }
        /// <summary>
        /// Identity keys for the inherited Events handler list; only reference identity matters, so
        /// plain objects are enough.
        /// </summary>
        private static readonly object EventBorderStyle = new object();
        private static readonly object EventScroll = new object();
        private static readonly object EventScrolling = new object();
        /// <summary>
        /// Keys into the inherited Properties store; each getter below supplies its own default
        /// when nothing has been stored under its key.
        /// </summary>
        private static readonly int PropBorderStyle = GPropertyStore.CreateKey();
        private static readonly int PropScrollBars = GPropertyStore.CreateKey();
        private static readonly int PropDockRules = GPropertyStore.CreateKey();
        private static readonly int PropBorderColor = GPropertyStore.CreateKey();
        private static readonly int PropFrameScrollTimer= GPropertyStore.CreateKey();
        private static readonly int KeySelectionFillColor = GPropertyStore.CreateKey();
        private static readonly int KeySelectionBorderColor = GPropertyStore.CreateKey();

        /// <summary>
        /// Agent that owns the content children; InitNCControls creates it, and many members use it
        /// without a null check, so they need that initialisation to have run.
        /// </summary>
        private GContainerAgent containerAgent;
        /// <summary>
        /// Agent for non-client children such as the scroll bars. It is created on first need, gets
        /// messages before the content agent and is painted after it.
        /// </summary>
        private GContainerAgent ncContainerAgent;
        /// <summary>
        /// The bars are created lazily by InitHScrollBar and InitVScrollBar. Their Value, Minimum
        /// and Maximum are the only storage for AutoScrollPosition and AutoScrollMinSize, so a
        /// missing bar reads as position 0 and range 0 on that axis.
        /// </summary>
        private GScrollBar hscrollbar;
        private GScrollBar vscrollbar;
        /// <summary>
        /// Explicit bar thickness; a zero or negative component means ActualScrollBarSize works
        /// that component out from the bar's preferred size or the system metric.
        /// </summary>
        private Size scrollBarSize;
        private ScrollableControlStyles scrollStyles;
        private AutoScaleMode autoScaleMode = AutoScaleMode.Inherit;

        /// <summary>
        /// Nesting depth of SuspendLayout and the internal layout passes; any nonzero value blocks
        /// anchor and dock layout, Invalidate and Update. As a byte, it counts up to 255 nested
        /// suspensions.
        /// </summary>
        internal byte layoutSuspendCount;

		/// <summary>
		/// Marks the control as a container that cannot take focus itself, is not a tab stop and is
		/// not pressable, and turns frame selection on by default.
		/// </summary>
		public GScrollableControl() {
			SetStyle(ControlStyles.ContainerControl, true);
            SetStyle(ControlStyles.Selectable, false);

            SetScrollStyle(ScrollableControlStyles.FrameSelection, true);

            TabStop = false;
            Pressable = false;
		}
        /// <summary>
        /// Sets or clears the given bits. For example, with scrollStyles at 0x81, clearing
        /// FrameSelection (0x80) leaves 0x01.
        /// </summary>
        private void SetScrollStyle(ScrollableControlStyles flag, bool value) {
            scrollStyles = value ? scrollStyles | flag : scrollStyles & ~flag;
        }
        /// <summary>
        /// True only when every bit of flag is set; for the single-bit flags used here, that is a
        /// plain bit test.
        /// </summary>
        private bool GetScrollStyle(ScrollableControlStyles flag){
            return ((scrollStyles & flag) == flag);
        }
        /// <summary>
        /// Creates the content agent after the base non-client setup, so that child collections,
        /// painting and hit-testing have an agent to use.
        /// </summary>
        protected override void InitNCControls() {
            base.InitNCControls();
            containerAgent = new GContainerAgent(this);
        }
        #region Dispose
        /// <summary>
        /// Sets Disposing first so that painting and ResumeLayout stop doing work. Then it drops
        /// focus, tears down the non-client agent, the content agent and both scroll bars, and only
        /// then calls the base.
        /// </summary>
        protected override void Dispose(bool disposing) {
            Disposing = true;

            // DesignMode is read once at entry, so the content agent's teardown is chosen by the
            // state before any disposal starts.
            bool inDesigns = DesignMode;

            KillFocus();

            if (disposing) {
                GContainerAgent agent = ncContainerAgent;
                if (agent != null) {
                    agent.Dispose();
                }
                agent = containerAgent;
                if (agent != null) {
                    // In design mode the content agent gets its own design-time disposal path
                    // instead of the normal Dispose.
                    if (inDesigns) {
                        agent.DesignModeDispose();
                    } else {
                        agent.Dispose();
                    }
                }

                if (hscrollbar != null) {
                    hscrollbar.Dispose();
                }
                if (vscrollbar != null) {
                    vscrollbar.Dispose();
                }
            }

            base.Dispose(disposing);
        }
        #endregion
        #region NC Controls
        /// <summary>
        /// Creates the non-client agent once; later calls keep the existing one.
        /// </summary>
        private void InitNCContainerAgent() {
            if (ncContainerAgent == null) {
                ncContainerAgent = new GContainerAgent(this, false);
            }
        }
        /// <summary>
        /// Creates the horizontal bar once, hidden and with Maximum 0, so no scroll range exists
        /// until AutoScrollMinSize or SetScrollParams sets one. It then wires its events and adds
        /// it to the non-client agent, which paints it and routes mouse input to it.
        /// </summary>
        private void InitHScrollBar() {
            if (hscrollbar == null) {
                hscrollbar = new GScrollBar();
                hscrollbar.Kind = Forms.SkinScrollBarKind.HScrollBar;
                hscrollbar.Visible = false;

                hscrollbar.Maximum = 0;
                // A change in the bar's visibility or preferred size changes how much room the
                // content has, so both lead to AdjustClientRect.
                hscrollbar.VisibleChanged += new EventHandler(hscrollbar_VisibleChanged);
                // Scrolling is only forwarded as an event, while Scroll moves the children through
                // DoScroll.
                hscrollbar.Scrolling += new ScrollEventHandler(hscrollbar_Scrolling);
                hscrollbar.Scroll += new ScrollEventHandler(hscrollbar_Scroll);
                hscrollbar.PreferredSizeChanged += new EventHandler(Scrollbar_PreferredSizeChanged);
                hscrollbar.ParentNotify = false;
                hscrollbar.Smooth = true;

                InitNCContainerAgent();
                ncContainerAgent.GControls.Add(hscrollbar);
            }
        }
        /// <summary>
        /// Vertical counterpart of InitHScrollBar, with the same hidden, empty-range start and the
        /// same event wiring.
        /// </summary>
        private void InitVScrollBar() {
            if (vscrollbar == null) {
                vscrollbar = new GScrollBar();
                vscrollbar.Kind = Forms.SkinScrollBarKind.VScrollBar;
                vscrollbar.Visible = false;

                vscrollbar.Maximum = 0;
                vscrollbar.VisibleChanged += new EventHandler(vscrollbar_VisibleChanged);
                vscrollbar.Scrolling += new ScrollEventHandler(vscrollbar_Scrolling);
                vscrollbar.Scroll += new ScrollEventHandler(vscrollbar_Scroll);
                vscrollbar.PreferredSizeChanged += new EventHandler(Scrollbar_PreferredSizeChanged);
                vscrollbar.ParentNotify = false;
                vscrollbar.Smooth = true;

                InitNCContainerAgent();
                ncContainerAgent.GControls.Add(vscrollbar);
            }
        }
        #endregion NC Controls
        #region Scroll Function
        /// <summary>
        /// When ScrollBarSize has no explicit component, ActualScrollBarSize follows the bar's
        /// preferred size, so the client area and the bar bounds must be recomputed.
        /// </summary>
        private void Scrollbar_PreferredSizeChanged(object sender, EventArgs e) {
            // update scroll bars bounds.
            AdjustClientRect();
        }
        /// <summary>
        /// Designer reset for AutoScrollMinSize; an empty size leaves no scroll range on either
        /// axis.
        /// </summary>
        private void ResetAutoScrollMinSize() {
            AutoScrollMinSize = Size.Empty;
        }
        /// <summary>
        /// The minimum size is serialized only while AutoScroll is off and the size is nonempty;
        /// with AutoScroll on, ApplyScrollbarChanges recomputes it from the children at layout
        /// time.
        /// </summary>
        protected bool ShouldSerializeAutoScrollMinSize(){
            if (!AutoScroll)
                return !AutoScrollMinSize.IsEmpty;
            return false;
        }
        private void ResetScrollBarSize() {
            scrollBarSize = Size.Empty;
        }
        /// <summary>
        /// Only an explicit scrollBarSize is serialized; an empty one means sizes come from the
        /// bars or the system metrics.
        /// </summary>
        private bool ShouldSerializeScrollBarSize(){
            return !scrollBarSize.IsEmpty;
        }
        /// <summary>
        /// Removing the stored color makes the getter fall back to its built-in default.
        /// </summary>
        protected void ResetFrameSelectionFillColor() {
            Properties.RemoveObject(KeySelectionFillColor);
        }
        protected void ResetFrameSelectionBorderColor() {
            Properties.RemoveObject(KeySelectionBorderColor);
        }
        /// <summary>
        /// Serialized only when a color has been stored; the getter's default is never written out.
        /// </summary>
        protected bool ShouldSerializeFrameSelectionFillColor() {
            return !Properties.GetColor(KeySelectionFillColor).IsEmpty;
        }
        protected bool ShouldSerializeFrameSelectionBorderColor() {
            return !Properties.GetColor(KeySelectionBorderColor).IsEmpty;
        }
        #endregion
        #region container
        /// <summary>
        /// Interface hit-test; it checks only the immediate children through the public overload.
        /// </summary>
        IGControl IGControlContainer.GetControlAtPoint(Point pt) {
            return GetControlAtPoint(pt);
        }
        IGControl IGControlContainer.GetNextControl(IGControl ctl, bool forward) {
            return GContainerAgent.GetNextControl(this, ctl, forward);
        }
        /// <summary>
        /// 寻找鼠标相互容器范围内最近的控件
        /// </summary>
        /// <param name="pt">鼠标相互容器坐标,note:注意鼠标相对于容器的坐标</param>
        public virtual GControl GetControlAtPoint(Point pt) {
            return GetControlAtPoint(pt, false);
        }
        /// <summary>
        /// When allLevel is true, the content agent may return a nested descendant instead of only
        /// a direct child.
        /// </summary>
        public virtual GControl GetControlAtPoint(Point pt, bool allLevel) {
            return containerAgent.ControlAtPoint(pt, allLevel);
        }
        public IGControl GetNextControl(IGControl ctl, bool forward) {
            return GContainerAgent.GetNextControl(this, ctl, forward);
        }
        public GControl GetNextControl(GControl ctl, bool forward) {
            return GContainerAgent.GetNextControl(this, ctl, forward) as GControl;
        }
        /// <summary>
        /// 滚动直到某控件显示出来
        /// </summary>
        public void ScrollControlIntoView(GControl activeControl) {
            ScrollControlIntoView(activeControl, false);
        }
        /// <summary>
        /// Does nothing unless the control is a descendant, some scroll range exists and the client
        /// area is nonempty. Assigning AutoScrollPosition runs DoScroll, which clamps the target,
        /// moves the children and raises the scroll events; SyncScrollBars then re-checks bar
        /// visibility.
        /// </summary>
        public void ScrollControlIntoView(GControl activeControl, bool partialOk) {
            Rectangle r = ClientRectangle;
            if (IsDescendant(activeControl)) {
                if ((HScroll || VScroll) && activeControl != null && r.Width > 0 && r.Height > 0) {
                    Point newScrollPos = ScrollToControl(activeControl, partialOk);
                    AutoScrollPosition = newScrollPos;
                    SyncScrollBars(true);
                }
            }
        }
        /// <summary>
        /// 查看目标子控件是否可视
        /// </summary>
        /// <param name="partialOk">部分显示或完全显示</param>
        public bool CheckControlInView(GControl activeControl, bool partialOk) {
            Rectangle r = activeControl.FullClientRectangle;
            r.Location = activeControl.PointToControl(this, r.Location);
            if (partialOk) {
                Rectangle cli = this.ClientRectangle;
                return cli.IntersectsWith(r);
            }
            return this.ClientRectangle.Contains(r);
        }
        /// <summary>
        /// 滚动直到某控件显示出来
        /// </summary>
        protected Point ScrollToControl(GControl activeControl) {
            return ScrollToControl(activeControl, false);
        }
        /// <summary>
        /// Works out the scroll position that brings the control into view. It starts from the
        /// current position and shifts it by how far the control sticks out past an edge, checking
        /// the horizontal and vertical axes separately. childBorder and width are zero here, so the
        /// edges compared are the client edges themselves.
        /// </summary>
        protected virtual Point ScrollToControl(GControl activeControl, bool partialOk) {
            Rectangle r = this.ClientRectangle;
            Point scrollPos = this.AutoScrollPosition;
            int xCoord = scrollPos.X;
            int yCoord = scrollPos.Y;
            int childBorder = 0;
            int width = 0;

            // Make sure the rectangle we use for calculating positions is inside the margins...
            Rectangle ctlRet = activeControl.Bounds;
            // A grandchild's bounds are relative to its own parent, so a round trip through screen
            // coordinates gives its on-screen position in this control.
            if (activeControl.ParentInternal != this) {
                ctlRet.Location = PointToClient(activeControl.ParentInternal.PointToScreen(ctlRet.Location));
            }
            else if (VirtualScroll) {
                ctlRet.X -= scrollPos.X;
                ctlRet.Y -= scrollPos.Y;
            }

            /* Some things to consider:
             *      The control may be larger than our client rect
             *      There may be a top/left border on the control that we want to display but doesn't affect the rect
             *      Don't need to check any dockings with respect to other than edges
             */

            //Check horizontal position first. 
            if (ctlRet.X < childBorder + r.Left) {
                //We are off the left side
                if (!partialOk || ctlRet.Right <= r.Left)
                    xCoord = scrollPos.X - ((childBorder - ctlRet.X));
            }
            else if (ctlRet.Right + childBorder > r.Right) {
                //we are off the right of the display
                if (!partialOk || ctlRet.Left >= r.Right) {
                    // Shifts the position just enough for the right edge to line up with the
                    // client right edge. Example: client width 200, scroll X 0 and control right
                    // edge at 260 gives X 60. The following check falls back to a left-edge-based
                    // position for controls wider than the view.
                    xCoord = scrollPos.X + ((ctlRet.Right + childBorder) - r.Right);
                    if (ctlRet.X + xCoord - scrollPos.X < r.X + childBorder)
                        xCoord = childBorder + r.X - ctlRet.X + scrollPos.X;
                }
            }

            //now vertically...
            if (ctlRet.Y < width + r.Top) {
                //Bring the beginning of the control into view.
                if (!partialOk || ctlRet.Bottom <= r.Top)
                    yCoord = scrollPos.Y - ((width - ctlRet.Y));
            }
            else if (ctlRet.Bottom + width > r.Bottom) {
                //move the bottom of the control into view
                if (!partialOk || ctlRet.Top >= r.Bottom) {
                    // Same as the horizontal case. Example: client height 100, scroll Y 50 and a
                    // control at Y 150 with height 30 (bottom 180) gives 50 + (180 - 100) = 130.
                    yCoord = scrollPos.Y + ((ctlRet.Bottom + width) - r.Bottom);
                    if (ctlRet.Y + yCoord - scrollPos.Y < r.Y + width)
                        yCoord = width + r.Y - ctlRet.Y + scrollPos.Y;
                }
            }

            // The child's AutoScrollOffset is added after the edge alignment. The result is
            // clamped to 0 through AutoScrollMinSize, and DoScroll clamps it further to
            // MaxScrollPosition and the bar's range.
            Point autoScrollOffset = activeControl.AutoScrollOffset;
            Size max = this.AutoScrollMinSize;
            xCoord += autoScrollOffset.X;
            yCoord += autoScrollOffset.Y;
            xCoord = Math.Min(Math.Max(0, xCoord), max.Width);
            yCoord = Math.Min(Math.Max(0, yCoord), max.Height);

            return new Point(xCoord, yCoord);
        }
		/// <summary>
		/// Serializes the border style only when a value has been stored and it differs from
		/// DefaultBorderStyle; the out flag reports whether the store held an entry.
		/// </summary>
		protected virtual bool ShouldSerializeBorderStyle(){
			bool created;
			BorderStyle style = (BorderStyle)Properties.GetInteger(PropBorderStyle, out created);
			return created && (style != DefaultBorderStyle);
        }
        #endregion
        #region  Scroll Bar
        /// <summary>
        /// Both bars share this pair of handlers: Scrolling is forwarded to listeners before the
        /// change, and Scroll applies it to the children.
        /// </summary>
        private void vscrollbar_Scrolling(object sender, ScrollEventArgs e) {
            OnScrolling(e);
        }
        private void vscrollbar_Scroll(object sender, ScrollEventArgs e) {
            DoScroll(e);
        }
        private void hscrollbar_Scrolling(object sender, ScrollEventArgs e) {
            OnScrolling(e);
        }
        private void hscrollbar_Scroll(object sender, ScrollEventArgs e) {
            DoScroll(e);
        }
        /// <summary>
        /// Turns a bar's value change into a content offset. Moving a vertical bar from 10 to 40
        /// calls ScrollControls(0, -30), which moves the content up 30 pixels; the Scroll event is
        /// raised afterwards.
        /// </summary>
        private void DoScroll(ScrollEventArgs e) {
            Point maxScroll = MaxScrollPosition;
            if (e.ScrollOrientation == ScrollOrientation.VerticalScroll) {
                ScrollControls(0, e.OldValue - e.NewValue);
            }
            else {
                ScrollControls(e.OldValue - e.NewValue, 0);
            }
            OnScroll(e);
        }
        /// <summary>
        /// Relative scroll; out-of-range targets are clamped by DoScroll. For example, ScrollBy(0,
        /// -120) from (0, 100) ends at (0, 0).
        /// </summary>
        public void ScrollBy(int dx, int dy) {
            Point autoScrollPos = AutoScrollPosition;
            DoScroll(autoScrollPos, new Point(autoScrollPos.X + dx, autoScrollPos.Y + dy));
        }
        public void ScrollTo(Point newScrollPos) {
            DoScroll(AutoScrollPosition, newScrollPos);
        }
        /// <summary>
        /// 滑动滚动条到特定位置
        /// </summary>
        protected Point DoScroll(Point oldScrollPos, Point newScrollPos) {
            // MaxScrollPosition is 0 for an axis without a bar, so these clamps force that axis to
            // 0.
            Point maxScroll = MaxScrollPosition;
            newScrollPos.Y = Math.Min(newScrollPos.Y, maxScroll.Y);
            newScrollPos.Y = Math.Max(newScrollPos.Y, 0);
            newScrollPos.X = Math.Min(newScrollPos.X, maxScroll.X);
            newScrollPos.X = Math.Max(newScrollPos.X, 0);
            ScrollEventArgs args = new ScrollEventArgs(ScrollEventType.ThumbPosition,
                                                       oldScrollPos.X,
                                                       newScrollPos.X,
                                                       ScrollOrientation.HorizontalScroll);
            ScrollEventArgs args2 = new ScrollEventArgs(ScrollEventType.ThumbPosition,
                                                        oldScrollPos.Y,
                                                        newScrollPos.Y,
                                                        ScrollOrientation.VerticalScroll);
            // The bar's own range correction runs before the comparison, so a request the bar
            // cannot honour does not raise Scrolling as a change.
            if (vscrollbar != null) {
                args2.NewValue = vscrollbar.CorrectToRange(args2.NewValue);
            }
            if (args2.NewValue != args2.OldValue) {
                // Scrolling is raised before the bar moves, so handlers see the old Value and may
                // rewrite args2.NewValue; the correction below keeps any such rewrite inside the
                // bar's range.
                OnScrolling(args2);
                if (vscrollbar != null) {
                    args2.NewValue = vscrollbar.CorrectToRange(args2.NewValue);
                    vscrollbar.Value = args2.NewValue;
                }
            }
            if (hscrollbar != null) {
                args.NewValue = hscrollbar.CorrectToRange(args.NewValue);
            }
            // The horizontal axis follows the same pattern, after the vertical one.
            if (args.NewValue != args.OldValue) {
                OnScrolling(args);
                if (hscrollbar != null) {
                    args.NewValue = hscrollbar.CorrectToRange(args.NewValue);
                    hscrollbar.Value = args.NewValue;
                }
            }
            // One call moves the children for both axes together. The deltas are old minus new, so
            // the content moves opposite to the scroll direction.
            ScrollControls(args.OldValue - args.NewValue, args2.OldValue - args2.NewValue);
            // Scroll is raised only for axes that really changed, vertical before horizontal, and
            // after the children have moved.
            if (args2.NewValue != args2.OldValue) {
                OnScroll(args2);
            }
            if (args.NewValue != args.OldValue) {
                OnScroll(args);
            }
            return new Point(args.NewValue, args2.NewValue);
        }
        /// <summary>
        /// Changes only the vertical position and keeps the current horizontal one; the value is
        /// clamped by DoScroll.
        /// </summary>
        public void ScrollToVerticalPos(int newPos) {
            Point autoScrollPos = AutoScrollPosition;
            DoScroll(autoScrollPos, new Point(autoScrollPos.X, newPos));
        }
        public void ScrollToHorizontalPos(int newPos) {
            Point autoScrollPos = AutoScrollPosition;
            DoScroll(autoScrollPos, new Point(newPos, autoScrollPos.Y));
        }
        public void ScrollToTop() {
            ScrollToVerticalPos(0);
        }
        /// <summary>
        /// The bottom is MaxScrollPosition.Y, which is 0 when there is no vertical bar.
        /// </summary>
        public void ScrollToBottom() {
            ScrollToVerticalPos(MaxScrollPosition.Y);
        }
        public void ScrollToLeftEnd() {
            ScrollToHorizontalPos(0);
        }
        public void ScrollToRightEnd(){
            ScrollToHorizontalPos(MaxScrollPosition.X);
        }

        /// <summary>
        /// Showing or hiding a bar changes how much room the content has.
        /// </summary>
        private void hscrollbar_VisibleChanged(object sender, EventArgs e) {
            AdjustClientRect();
        }
        private void vscrollbar_VisibleChanged(object sender, EventArgs e) {
            AdjustClientRect();
        }
        #endregion
        #region NC Controls Layout
        /// <summary>
        /// Shrinks the client rectangle first by the border and then by the thickness of each
        /// visible bar whose axis ScrollBars allows, unless FloatScrollBar lets the bars overlay
        /// the content. It also places the bars along the bottom and right of the border-inset
        /// area.
        /// </summary>
        protected override void AdjustClientRect(ref Rectangle rect) {
            base.AdjustClientRect(ref rect);
            // remove border size.
            Size szBorder = BorderSize;
            rect.Inflate(-szBorder.Width, -szBorder.Height);

            // Keeps the border-inset area before the bar thickness is taken off; the bars are
            // placed inside this rectangle.
            Rectangle resultRect = rect;

            int hscrollHeight = 0;
            int vscrollWidth = 0;
            int htotalWid = resultRect.Width;
            int ttotalHei = resultRect.Height;

            bool hsVisible = hscrollbar != null && hscrollbar.VisibleCore;
            bool vsVisible = vscrollbar != null && vscrollbar.VisibleCore;

            Size actScrollBarSize = ActualScrollBarSize;
            if (hsVisible) {
                hscrollHeight = actScrollBarSize.Height;
                if (!FloatScrollBar && ((ScrollBars & GScrollBars.Horizontal) == GScrollBars.Horizontal))
                    rect.Height -= hscrollHeight;
            }
            if (vsVisible) {
                vscrollWidth = actScrollBarSize.Width;
                if (!FloatScrollBar && ((ScrollBars & GScrollBars.Vertical) == GScrollBars.Vertical))
                    rect.Width -= vscrollWidth;
            }

            // When both bars show, each is shortened by the other's thickness to leave the corner
            // free. Example: an inner area of 200x100 with 17-pixel bars puts the horizontal bar
            // at (0,83,183,17) and the vertical one at (183,0,17,83).
            if (hsVisible) {
                if (vsVisible) {
                    htotalWid = resultRect.Width - vscrollWidth;
                    ttotalHei = resultRect.Height - hscrollHeight;
                }
            }

            if (hsVisible) {
                hscrollbar.SetBounds(resultRect.Left, resultRect.Bottom - hscrollHeight,
                                     htotalWid, hscrollHeight);
            }
            if (vsVisible) {
                vscrollbar.SetBounds(resultRect.Right - vscrollWidth, resultRect.Top,
                                     vscrollWidth, ttotalHei);
            }
        }
        #endregion
        #region Scroll API
        /// <summary>
        /// A create or show request makes sure the bar exists. Showing also needs the Horizontal
        /// bit in ScrollBars; otherwise an existing bar is hidden. With neither request and no bar,
        /// nothing happens.
        /// </summary>
        private void SetHorizontalScrollBarVisible(bool fCreate, bool fShow) {
            if (fCreate || fShow)
                InitHScrollBar();
            fShow &= ((ScrollBars & GScrollBars.Horizontal) == GScrollBars.Horizontal);
            if (hscrollbar != null)
                hscrollbar.Visible = fShow;
        }

        private void SetVerticalScrollBarVisible(bool fCreate, bool fShow) {
            if (fCreate || fShow)
                InitVScrollBar();
            fShow &= ((ScrollBars & GScrollBars.Vertical) == GScrollBars.Vertical);
            if (vscrollbar != null)
                vscrollbar.Visible = fShow;
        }
        /// <summary>
        /// The one flag both creates and shows, so hiding never creates a bar that does not exist
        /// yet.
        /// </summary>
        public void ShowScrollBar(GScrollBarType fnBar, bool fShow) {
            switch (fnBar) {
                case GScrollBarType.Horizontal:
                    SetHorizontalScrollBarVisible(fShow, fShow);
                    break;
                case GScrollBarType.Vertical:
                    SetVerticalScrollBarVisible(fShow, fShow);
                    break;
                case GScrollBarType.Both:
                    SetHorizontalScrollBarVisible(fShow, fShow);
                    SetVerticalScrollBarVisible(fShow, fShow);
                    break;
                default: break;
            }
        }
        /// <summary>
        /// A bar is enabled only when fuArrowflags is 0; any other value disables the whole bar.
        /// Bars that do not exist yet are ignored.
        /// </summary>
        public void EnableScrollBar(GScrollBarType fuSBFlags, int fuArrowflags) {
            switch (fuSBFlags) {
                case GScrollBarType.Horizontal:
                    if (hscrollbar != null)
                        hscrollbar.Enabled = (fuArrowflags == 0);
                    break;
                case GScrollBarType.Vertical:
                    if (vscrollbar != null)
                        vscrollbar.Enabled = (fuArrowflags == 0);
                    break;
                case GScrollBarType.Both:
                    if (hscrollbar != null)
                        hscrollbar.Enabled = (fuArrowflags == 0);
                    if (vscrollbar != null)
                        vscrollbar.Enabled = (fuArrowflags == 0);
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Replaces only the range and keeps the bar's current value and page size, then re-runs
        /// SyncScrollBars so visibility and position match the new range. Only Horizontal and
        /// Vertical are handled.
        /// </summary>
        public void SetScrollRange(GScrollBarType fnBar, int nMinPos, int nMaxPos, bool fRedraw) {
            switch (fnBar) {
                case GScrollBarType.Horizontal:
                    if (hscrollbar != null) {
                        hscrollbar.SetParams(hscrollbar.Value, nMinPos, nMaxPos, hscrollbar.PageSize);
                        SyncScrollBars();
                    }
                    break;
                case GScrollBarType.Vertical:
                    if (vscrollbar != null) {
                        vscrollbar.SetParams(vscrollbar.Value, nMinPos, nMaxPos, vscrollbar.PageSize);
                        SyncScrollBars();
                    }
                    break;
            }
        }
        /// <summary>
        /// Sets position, range and page size in one call on an existing bar, then re-syncs
        /// visibility and position.
        /// </summary>
        public void SetScrollParams(ScrollOrientation orient, int pos, int nMinPos, int nMaxPos, int nPage) {
            switch (orient) {
                case ScrollOrientation.HorizontalScroll:
                    if (hscrollbar != null) {
                        hscrollbar.SetParams(pos, nMinPos, nMaxPos, nPage);
                        SyncScrollBars();
                    }
                    break;
                case ScrollOrientation.VerticalScroll:
                    if (vscrollbar != null) {
                        vscrollbar.SetParams(pos, nMinPos, nMaxPos, nPage);
                        SyncScrollBars();
                    }
                    break;
            }
        }
        /// <summary>
        /// Clamps nPos into [Minimum, MaxPosition] and writes the bar's Value directly. This method
        /// does not go through DoScroll, so it makes no ScrollControls call and raises no Scrolling
        /// or Scroll event.
        /// </summary>
        public void SetScrollPos(GScrollBarType fnBar, int nPos, bool fRedraw) {
            switch (fnBar) {
                case GScrollBarType.Horizontal:
                    if (hscrollbar != null) {
                        nPos = Math.Min(nPos, hscrollbar.MaxPosition);
                        nPos = Math.Max(nPos, hscrollbar.Minimum);
                        hscrollbar.Value = nPos;
                    }
                    break;
                case GScrollBarType.Vertical:
                    if (vscrollbar != null) {
                        nPos = Math.Min(nPos, vscrollbar.MaxPosition);
                        nPos = Math.Max(nPos, vscrollbar.Minimum);
                        vscrollbar.Value = nPos;
                    }
                    break;
            }
        }
        #endregion
        #region Border
        /// <summary>
        /// Skips painting children once disposal has begun, because Dispose tears the agent down.
        /// </summary>
        protected virtual void OnPaintControls(SkinPaintEventArgs e) {
            if (!Disposing && !IsDisposed) {
                containerAgent.PaintControls(e);
            }
        }
        protected virtual void OnBeforePaintControls(SkinPaintEventArgs e) {
        }
        /// <summary>
        /// The selection frame is drawn after the children so it lies on top of them; its far
        /// corner is the current mouse position.
        /// </summary>
        protected virtual void OnAfterPaintControls(SkinPaintEventArgs e) {
            if (FrameSelecting) {
                Rectangle rect = GetSelectionRect();
                OnPaintSelectionFrame(e, rect);
            }
        }
        /// <summary>
        /// Skips empty rectangles. When the target surface needs alpha fixing and either color is
        /// translucent, the rectangle's alpha is fixed first. Then it fills the rectangle and draws
        /// a 1-pixel border.
        /// </summary>
        protected virtual void OnPaintSelectionFrame(SkinPaintEventArgs e, Rectangle rect) {
            if (rect.Width > 0 && rect.Height > 0) {
                if (e.NeedFixAlpha) {
                    Color fill = FrameSelectionFillColor;
                    if (fill.A < 255 || FrameSelectionBorderColor.A < 255) {
                        e.FixAlphaChannel(rect);
                    }
                }
                Graphics g = e.Graphics;
                Brush brush = new SolidBrush(FrameSelectionFillColor);
                Pen pen = new Pen(FrameSelectionBorderColor, 1f);
                g.PixelOffsetMode= PixelOffsetMode.None;
                g.FillRectangle(brush, rect);
                g.DrawRectangle(pen, rect);
                brush.Dispose();
                pen.Dispose();
            }
        }
        /// <summary>
        /// The state order is Disabled, then Selected (focused or pressed), then Hot, then Normal.
        /// Without visual styles it draws a sunken 3D border through the GDI path and marks the
        /// surface as needing an alpha fix-up.
        /// </summary>
        protected void DrawTextBox3D(SkinPaintEventArgs e, Rectangle borderRect) {
            if (Application.RenderWithVisualStyles) {
                TextBoxState state;
                if (!Enabled) {
                    state = TextBoxState.Disabled;
                }
                else if (Focused || Pressed) {
                    state = TextBoxState.Selected;
                }
                else if (Hot) {
                    state = TextBoxState.Hot;
                }
                else {
                    state = TextBoxState.Normal;
                }
                TextBoxRenderer.DrawTextBox(e.WinGraphics, borderRect, state);
            }
            else {
                GControlPaint.DrawBorder3D(e.WinGraphics, borderRect, Border3DStyle.Sunken);
                e.NeedFixAlpha= true;
            }
        }
        /// <summary>
        /// Same state order as DrawTextBox3D, but with combo-box states, where focus or press maps
        /// to Pressed.
        /// </summary>
        protected void DrawComboBoxBorder(SkinPaintEventArgs e, Rectangle borderRect) {
            if (Application.RenderWithVisualStyles) {
                ComboBoxState state;
                if (!Enabled) {
                    state = ComboBoxState.Disabled;
                }
                else if (Focused || Pressed) {
                    state = ComboBoxState.Pressed;
                }
                else if (Hot) {
                    state = ComboBoxState.Hot;
                }
                else {
                    state = ComboBoxState.Normal;
                }
                ComboBoxRenderer.DrawBorder(e.WinGraphics, borderRect, state);
            }
            else {
                GControlPaint.DrawBorder3D(e.WinGraphics, borderRect, Border3DStyle.Sunken);
                e.NeedFixAlpha = true;
            }
        }

        /// <summary>
        /// Draw text box 背景的矩形
        /// </summary>
        protected virtual Rectangle GetBackgroundContentRectangle( IDeviceContext dc) {
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            switch (BorderStyle) {
                case BorderStyle.Fixed3D:
                    if (Application.RenderWithVisualStyles) {
                        return TextBoxRenderer.GetBackgroundContentRectangle(dc, rect);
                    }
                    rect.Inflate(-2, -2);
                    break;
                case BorderStyle.FixedSingle:
                    rect.Inflate(-1, -1);
                    break;
            }
            return rect;
        }
        protected Rectangle GetBackgroundContentRectangle( SkinPaintEventArgs e) {
            return GetBackgroundContentRectangle(e.WinGraphics);
        }
        /// <summary>
        /// Draws the border over the whole control bounds. FixedSingle is skipped when the border
        /// color is fully transparent, and None draws nothing.
        /// </summary>
        protected virtual void OnPaintBorder(SkinPaintEventArgs e) {
            Rectangle borderRect = new Rectangle(0, 0, Width, Height);
            switch (BorderStyle) {
                case BorderStyle.Fixed3D:
                    DrawTextBox3D(e, borderRect);
                    break;
                case BorderStyle.FixedSingle:
                    Color borderColor = BorderColor;
                    if (borderColor.A > 0) {
                        ControlPaint.DrawBorder(e.Graphics, borderRect, borderColor, ButtonBorderStyle.Solid);
                        e.NeedFixAlpha = true;
                    }
                    break;
            }
        }
        /// <summary>
        /// When the content rectangle differs from the full client rectangle, the base background
        /// is clipped to it so the border strip is left for OnPaintBorder. The saved device state
        /// is restored in finally even if painting throws.
        /// </summary>
        protected override void OnPaintBackground(SkinPaintEventArgs e) {
            // 先制作文本框背景色
            Rectangle contentRect = GetBackgroundContentRectangle(e);
            if (contentRect != FullClientRectangle) {
                e.DC.SaveHdc();
                try {
                    e.DC.IntersectClip(contentRect);
                    base.OnPaintBackground(e);
                }
                finally {
                    e.DC.RestoreHdc();
                }
            }
            else {
                base.OnPaintBackground(e);
            }
            // 绘制边框
            OnPaintBorder(e);
        }
        #endregion
        #region Route Events
        /// <summary>
        /// Runs last in PaintWindow, so the scroll bars paint over the content.
        /// </summary>
        protected virtual void OnPaintNCControls(SkinPaintEventArgs args) {
            if (ncContainerAgent != null && !IsDisposed) {
                ncContainerAgent.PaintControls(args);
            }
        }
        /// <summary>
        /// Paints background and border, fixes alpha over the render area if needed, then paints
        /// the client part. The client part covers foreground, children and the selection frame,
        /// and runs only where the client rectangle meets the dirty area. Non-client controls are
        /// painted in every case.
        /// </summary>
        public override void PaintWindow(SkinPaintEventArgs args) {
            OnPaintBackground(args);
            Rectangle renderRect = RenderClientRectangle;
            if (args.NeedFixAlpha) {
                args.FixAlphaChannel(renderRect);
                args.NeedFixAlpha = false;
            }

            Rectangle rect = ClientRectangle;
            if (rect.IntersectsWith(args.ClipRectangle)) {
                // The child paint arguments are limited to the dirty part of the client area, and
                // the device state is saved so the clip and origin changes below can be undone.
                Rectangle clipRect = args.ClipRectangle;
                clipRect.Intersect(rect);
                SkinPaintEventArgs e2 = new SkinPaintEventArgs(args, clipRect);
                e2.DC.SaveHdc();

                try {
                    if (ClipToBounds) {
                        e2.DC.IntersectClip(rect);
                    }
                    PaintAllForeground(e2);
                    if (e2.NeedFixAlpha) {
                        args.FixAlphaChannel(clipRect);
                        args.NeedFixAlpha = false;
                    }
                    OnBeforePaintControls(e2);
                    if (!VirtualScroll) {
                        OnPaintControls(e2);
                    }
                    else {
                        // With VirtualScroll, children keep unscrolled coordinates, so drawing
                        // them needs translation into content space.
                        e2.DisableHotFade = true;
                        Point autoScrollPos = AutoScrollPosition;
                        if (autoScrollPos.IsEmpty) {
                            OnPaintControls(e2);
                        }
                        else {
                            // The clip moves by the scroll amount and the drawing origin moves
                            // back by it. Example: at scroll (0,300), a dirty client strip from Y
                            // 0 to 100 paints children whose content Y is from 300 to 400.
                            clipRect.Offset(autoScrollPos.X, autoScrollPos.Y);
                            e2.DC.OffsetWindowOrg(-autoScrollPos.X, -autoScrollPos.Y);
                            try {
                                using (SkinPaintEventArgs e3 = new SkinPaintEventArgs(e2, clipRect)) {
                                    OnPaintControls(e3);
                                    e2.NeedFixAlpha = e3.NeedFixAlpha;
                                }
                            }
                            finally {
                                // The origin is restored in finally so later hooks and the
                                // selection frame draw in plain client coordinates.
                                e2.DC.OffsetWindowOrg(autoScrollPos.X, autoScrollPos.Y);
                            }
                        }
                    }
                    OnAfterPaintControls(e2);
                }
                finally {
                    // Carries any alpha fix-up request from the child pass back to the outer
                    // arguments before they are released.
                    args.NeedFixAlpha = e2.NeedFixAlpha;
                    e2.DC.RestoreHdc();
                    e2.Dispose();
                }

                // Floating bars overlay the content, so the whole client rectangle gets its alpha
                // fixed before the bars are painted on top.
                if (FloatScrollBar) {
                    //绘制悬浮滚动条
                    if (this.HScrollBarVisible || this.VScrollBarVisible) {
                        if (args.NeedFixAlpha) {
                            args.FixAlphaChannel(rect);
                        }
                    }
                }
            }
            OnPaintNCControls(args);
        }
        public void DispatchGControlMessage( ref Message m, ref bool handled) {
            DispatchChildMsg(ref m, ref handled);
        }
        /// <summary>
        /// The non-client agent (scroll bars) sees each message first and reports whether it
        /// concerns a bar; in that case, or when it was handled, the content agent does not get it.
        /// The base dispatch runs in every case.
        /// </summary>
        protected override void DispatchChildMsg(ref Message m, ref bool handled) {
            bool isScrollBarMsg = false;
            if (ncContainerAgent != null) {
                isScrollBarMsg= ncContainerAgent.WndProc(ref m, ref handled, FullClientRectangle, true);
            }
            if (!handled && containerAgent != null) {
                if (isScrollBarMsg) {
                    // 如果对应的鼠标在ScrollBar上就暂时认为不需要再派发给内容众的消息
                }
                else {
                    containerAgent.WndProc(ref m, ref handled, ClientRectangle, ClipToBounds);
                }
            }
            base.DispatchChildMsg(ref m, ref handled);
        }
        #endregion
        #region Layout
        /// <summary>
        /// Uses the current AutoScroll setting.
        /// </summary>
        protected void SyncScrollBars() {
            SyncScrollBars(AutoScroll);
        }
        /// <summary>
        /// Decides which bars are needed and clamps the position into the new ranges; the guard
        /// flag makes nested calls do nothing. The need test runs in passes: a bar is needed if the
        /// content exceeds the space with no bars, and once one bar appears, the other axis is
        /// tested against the smaller space left with both bars.
        /// </summary>
        protected virtual void SyncScrollBars(bool autoScroll) {
            if (!this.SyncingScrollBar) {
                this.SyncingScrollBar = true;

                try {
                    Point scrollPos = this.AutoScrollPosition;
                    Size pageSize = ScrollPageSize;
                    Size min = this.AutoScrollMinSize;
                    Size max = MaxScrollPageSize;
                    Size minPage = MinScrollPageSize;

                    // Example with a 200x100 space and 17-pixel bars (183x83 with both): content
                    // 250x95 needs a horizontal bar; then 95 > 83 needs a vertical bar too; the
                    // re-check 250 > 183 keeps the horizontal bar.
                    bool hscrollNeeded = min.Width > max.Width;
                    bool vscrollNeeded = min.Height > max.Height;
                    if (hscrollNeeded) {
                        vscrollNeeded = min.Height > minPage.Height;
                    }
                    if (vscrollNeeded) {
                        hscrollNeeded = min.Width > minPage.Width;
                    }
                    if (hscrollNeeded) {
                        vscrollNeeded = min.Height > minPage.Height;
                    }
                    // A needed bar takes room from the other axis, so the page along that axis
                    // shrinks to the both-bars size.
                    if (hscrollNeeded) {
                        pageSize.Height = minPage.Height;
                    }
                    if (vscrollNeeded) {
                        pageSize.Width = minPage.Width;
                    }
                    // Updates the horizontal bar only when the client width is positive and the
                    // bar exists. Page size and large change are at least 1, and the small change
                    // is 5 pixels.
                    if (ClientSize.Width > 0 && hscrollbar != null) {
                        // Done to make sure page is smaller than max so scroll bar sets smaller thumb.
                        this.hscrollbar.SmallChange = 5;
                        this.hscrollbar.PageSize = Math.Max(1, pageSize.Width);
                        this.hscrollbar.LargeChange = Math.Max(1, pageSize.Width);
                        int maxScrollPos = Math.Max(0, hscrollbar.MaxPosition);
                        // A hidden bar resets its axis to 0; a shown bar clamps the position to
                        // its largest valid value.
                        bool showBar = hscrollNeeded || ForcedHorizontalScrollBar;
                        if (!showBar) {
                            scrollPos.X = 0;
                        }
                        else if (scrollPos.X > maxScrollPos) {
                            scrollPos.X = maxScrollPos;
                        }
                        this.SetHorizontalScrollBarVisible(showBar, showBar);
                        // Showing or hiding the horizontal bar can change the client height, so
                        // the page is read again before the vertical bar is set up.
                        pageSize = ScrollPageSize;
                    }
                    if (ClientSize.Height > 0 && vscrollbar != null) {
                        // Done to make sure page is smaller than max so scroll bar sets smaller thumb.
                        this.vscrollbar.SmallChange = this.Font.Height;
                        this.vscrollbar.PageSize = Math.Max(1, pageSize.Height);
                        this.vscrollbar.LargeChange = Math.Max(1, pageSize.Height);
                        int maxScrollPos = Math.Max(0, vscrollbar.MaxPosition);
                        bool showBar = vscrollNeeded || ForcedVerticalScrollBar;
                        if (!showBar) {
                            scrollPos.Y = 0;
                        }
                        else if (scrollPos.Y > maxScrollPos) {
                            scrollPos.Y = maxScrollPos;
                        }
                        this.SetVerticalScrollBarVisible(showBar, showBar);
                    }
                    // Applies the clamped position through DoScroll, so the children move by any
                    // correction and the scroll events fire.
                    this.AutoScrollPosition = scrollPos;
                }
                finally {
                    this.SyncingScrollBar = false;
                }
            }
        }
        /// <summary>
        /// Auto-sizing is skipped while layout is suspended; ResumeLayout and PerformLayout size
        /// the control again afterwards.
        /// </summary>
        public override void AdjustSize(Size proposedSize) {
            if (!LayoutSuspended)
                base.AdjustSize(proposedSize);
        }
        /// <summary>
        /// While layout is suspended the scroll range is left as it is; otherwise it is recomputed
        /// from the children.
        /// </summary>
        protected virtual void AdjustFormScrollbars(bool displayScrollbars) {
            if (!LayoutSuspended)
                ApplyScrollbarChanges(ClientRectangle);
        }
        /// <summary>
        /// Only with AutoScroll: it measures the children inside the padded client area and
        /// subtracts the padding origin. Example: with padding 10 on all sides and the furthest
        /// child edge at X 310, the minimum width becomes 300.
        /// </summary>
        protected void ApplyScrollbarChanges(Rectangle display) {
            if (AutoScroll) {
                Rectangle paddingClient = PaddingClientRectangle;
                Size measureSz = GetControlsSizeInternal(paddingClient, false);
                this.AutoScrollMinSize = new Size(measureSz.Width - paddingClient.Left,
                                                  measureSz.Height - paddingClient.Top);
            }
        }
        /// <summary>
        /// Measures the children as if no bar took room, then converts that client size to a full
        /// control size and takes the bar thickness off again for axes that have a scroll range.
        /// Floating bars never take room, so they are skipped both times.
        /// </summary>
        protected override Size GetPreferredSizeCore(Size proposedSize) {
            Rectangle currentDisplay = ClientRectangle;
            Size sz = ActualScrollBarSize;
            if (!FloatScrollBar) {
                if (VScroll) {
                    currentDisplay.Width += sz.Width;
                }
                if (HScroll) {
                    currentDisplay.Height += sz.Height;
                }
            }
            // measure control collection based on current display.
            Size accumSize = GetControlsSizeInternal(currentDisplay, true);
            accumSize = SizeFromClientSize(accumSize);

            if (!FloatScrollBar) {
                if (VScroll) {
                    accumSize.Width -= sz.Width;
                }
                if (HScroll) {
                    accumSize.Height -= sz.Height;
                }
            }
            return accumSize;
        }
        /// <param name="display">当前客户区矩形</param>
        /// <param name="anchorWithMargin">锚定样式是否考虑margin</param>
        private Size GetControlsSizeInternal(Rectangle display, bool anchorWithMargin) {
            Point maxScroll = new Point(display.Left, display.Top);

            int dockLeftWidth = 0;
            int dockTopHeight = 0;
            foreach (GControl child in GControls) {
                DockStyle dockStyle = child.Dock;
                AnchorStyles anchorStyle = child.Anchor;

                if (child.VisibleCore) {
                    if (dockStyle == DockStyle.None) {
                        Rectangle childBounds = anchorWithMargin ? child.BoundsWithMargin : child.Bounds;
                        AnchorStyles horisontalAnchor = (anchorStyle & (AnchorStyles.Left | AnchorStyles.Right));
                        if (horisontalAnchor == AnchorStyles.Left) {
                            // Only dock or anchor Left
                            if (childBounds.Right > maxScroll.X)
                                maxScroll.X = childBounds.Right;
                        }
                        else if ((horisontalAnchor & AnchorStyles.Right) == AnchorStyles.Right) {
                            // Either dock or anchor Left&Right, or dock or anchor right.
                            if (display.Right > maxScroll.X)
                                maxScroll.X = display.Right;
                        }
                        AnchorStyles verticalAnchor = (anchorStyle & (AnchorStyles.Top | AnchorStyles.Bottom));
                        if (verticalAnchor == AnchorStyles.Top) {
                            if (childBounds.Bottom > maxScroll.Y)
                                maxScroll.Y = childBounds.Bottom;
                        }
                        else if ((verticalAnchor & AnchorStyles.Bottom) == AnchorStyles.Bottom) {
                            if (display.Bottom > maxScroll.Y)
                                maxScroll.Y = display.Bottom;
                        }
                    }
                    else {
                        // Docked children add their thickness: Left and Right docks add to a width
                        // sum, Top and Bottom docks add to a height sum, and Fill adds nothing.
                        Rectangle childBounds = child.DockWithMargin ? child.BoundsWithMargin : child.Bounds;
                        switch (dockStyle) {
                            case DockStyle.Left:
                            case DockStyle.Right:
                                dockLeftWidth += childBounds.Width;
                                break;
                            case DockStyle.Top:
                            case DockStyle.Bottom:
                                dockTopHeight += childBounds.Height;
                                break;
                        }
                    }
                }
            }
            // The result per axis is the larger of the furthest edge and the dock sum. Example: a
            // Top|Left child at (10,20,300,50) plus a 40-wide Left dock gives 310x70.
            if (dockLeftWidth > maxScroll.X)
                maxScroll.X = dockLeftWidth;
            if (dockTopHeight > maxScroll.Y)
                maxScroll.Y = dockTopHeight;
            return new Size(maxScroll.X, maxScroll.Y);
        }
        #endregion
        #region Scroll Virtual Function
        /// <summary>
        /// Moves the content by (dx, dy) through the agent; negative values move it left or up. The
        /// agent is also told whether to scroll smoothly and whether to report virtual location
        /// changes.
        /// </summary>
        protected virtual void ScrollControls(int dx, int dy) {
            if (containerAgent != null) {
                containerAgent.ScrollBy(dx, dy, SmoothScroll, VirtualScrollLocation);
            }
        }
        /// <summary>
        /// Auto-sizes unless this control itself caused the layout, then refreshes the scroll
        /// range, then runs any pending DPI scaling before the base layout.
        /// </summary>
        protected override void OnLayout(GLayoutEventArgs e) {
            if (AutoSize && e.AffectedComponent != this) {
                AdjustSize();
            }
            AdjustFormScrollbars(AutoScroll);
            PerformNeededAutoScaleOnLayout();
            base.OnLayout(e);
        }
        protected virtual void OnAfterDock(EventArgs e) {
        }
        protected virtual void OnResumeLayout(EventArgs e) {
        }
        /// <summary>
        /// During frame selection it may start the edge auto-scroll timer (it does not scroll
        /// here), repaints so the frame follows the mouse, and reports the new rectangle to
        /// SelectByRect.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e) {
            if (FrameSelecting) {
                CheckNeedScroll(e.Location, false);
                Point ptStart = DragStartLocation;
                Point ptMove = e.Location;
                Invalidate();
                SelectByRect(GetSelectionRect(ptStart, ptMove));
            }
            base.OnMouseMove(e);
        }
        /// <summary>
        /// The timer is always stopped on release. The repaint area is the final rectangle grown by
        /// 2 pixels so that the frame's border line is erased too.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e) {
            KillFrameScrollTimer();
            if (FrameSelecting) {
                FrameSelecting = false;
                Rectangle rect = GetSelectionRect(DragStartLocation, e.Location);
                rect.Inflate(2, 2);
                Invalidate(rect);
            }
            base.OnMouseUp(e);
        }
        /// <summary>
        /// Starting a drag ends frame selection here and in every nested scrollable container.
        /// </summary>
        protected override void OnDragStarted(DragEventArgs drgevent) {
            NotifAllChildEndFrameSelecting();
            base.OnDragStarted(drgevent);  
        }
        /// <summary>
        /// Recurses only through children that are GScrollableControl; deeper containers are
        /// reached through their own recursive call.
        /// </summary>
        private void NotifAllChildEndFrameSelecting() {
            FrameSelecting = false;
            GScrollableControl ct;
            foreach (GControl ctrl in this.GControls) {
                ct = ctrl as GScrollableControl;
                if (ct != null) {
                    ct.NotifAllChildEndFrameSelecting();
                }
            }
        }
        protected override void OnDragEnd(DragEventArgs drgevent) {
            FrameSelecting= false;
            base.OnDragEnd(drgevent);
        }
        /// <summary>
        /// Uses the current mouse position converted to client coordinates as the second corner.
        /// </summary>
        private Rectangle GetSelectionRect() {
            return GetSelectionRect(DragStartLocation, PointToClient(MousePosition));
        }
        /// <summary>
        /// Normalises two corners into a rectangle with positive size. Example: (50,80) and (10,20)
        /// give (10,20,40,60).
        /// </summary>
        private Rectangle GetSelectionRect(Point p1, Point p2) {
            Rectangle rc = Rectangle.FromLTRB(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y),
                                              Math.Max(p1.X, p2.X), Math.Max(p1.Y, p2.Y));
            return rc;
        }
        /// <summary>
        /// Vertical scrolling takes priority over horizontal. With a positive system wheel-lines
        /// setting, the content scrolls by the raw delta in pixels, so one 120-unit notch away from
        /// the user scrolls up 120 pixels. Otherwise it scrolls one page per notch. An already
        /// handled event is left alone.
        /// </summary>
        protected override void OnMouseWheelHandler(HandledMouseEventArgs e) {
            if (!e.Handled) {
                if (VScroll) {
                    if (SystemInformation.MouseWheelScrollLines > 0) {
                        this.ScrollBy(0, -e.Delta);
                    }
                    else {
                        this.ScrollBy(0, -Math.Sign(e.Delta) * VerticalScroll.PageSize);
                    }
                    e.Handled = true;
                }
                else if (HScroll) {
                    if (SystemInformation.MouseWheelScrollLines > 0) {
                        this.ScrollBy(-e.Delta, 0);
                    }
                    else {
                        this.ScrollBy(-Math.Sign(e.Delta) * HorizontalScroll.PageSize, 0);
                    }
                    e.Handled = true;
                }
            }
            base.OnMouseWheelHandler(e);
        }
        /// <summary>
        /// PageDown and PageUp scroll one page; Home and End jump to the start or end. The vertical
        /// axis is used when it has a range, else the horizontal one. An already handled key is
        /// left alone.
        /// </summary>
        protected override void OnKeyDownHandler(KeyEventArgs e) {
            if (!e.Handled) {
                Point oldScrollPos;
                switch (e.KeyCode) {
                    case Keys.Next:
                        if (VScroll) {
                            this.ScrollBy(0, VerticalScroll.PageSize);
                            e.Handled = true;
                        }
                        else if (HScroll) {
                            this.ScrollBy(HorizontalScroll.PageSize, 0);
                            e.Handled = true;
                        }
                        break;
                    case Keys.Prior:
                        if (VScroll) {
                            this.ScrollBy(0, -VerticalScroll.PageSize);
                            e.Handled = true;
                        }
                        else if (HScroll) {
                            this.ScrollBy(-HorizontalScroll.PageSize, 0);
                            e.Handled = true;
                        }
                        break;
                    case Keys.Home:
                        oldScrollPos = AutoScrollPosition;
                        if (VScroll) {
                            AutoScrollPosition = new Point(oldScrollPos.X, 0);
                            e.Handled = true;
                        }
                        else if (HScroll) {
                            AutoScrollPosition = new Point(0, oldScrollPos.Y);
                            e.Handled = true;
                        }
                        break;
                    case Keys.End:
                        oldScrollPos = AutoScrollPosition;
                        Point maxScrollPos= MaxScrollPosition;
                        if (VScroll) {
                            AutoScrollPosition = new Point(oldScrollPos.X, maxScrollPos.Y);
                            e.Handled = true;
                        }
                        else if (HScroll) {
                            AutoScrollPosition = new Point(maxScrollPos.X, oldScrollPos.Y);
                            e.Handled = true;
                        }
                        break;
                }
            }
            base.OnKeyDownHandler(e);
        }
        #endregion
        #region Scroll Events

        /// <summary>
        /// After the wheel has scrolled the content, a different child may be under the cursor, so
        /// the hover target is hit-tested again.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e) {
            base.OnMouseWheel(e);
            // Generate on hover-msgs on mouse wheel events.
            HandledMouseEventArgs hme = e as HandledMouseEventArgs;
            if (hme != null && hme.Handled) {
                Point pt = hme.Location;
                if (this.ClientRectangle.Contains(pt)) {
                    containerAgent.MouseHoverControl = GetControlAtPoint(pt);
                }
            }
        }
        /// <summary>
        /// When not suspended, anchor and dock run without their own layout events and a single
        /// OnLayout follows; when suspended, only the anchor rules are refreshed. The bars are
        /// synced in both cases.
        /// </summary>
        protected override void OnClientSizeChanged(EventArgs e) {
            base.OnClientSizeChanged(e);
            if (containerAgent != null) {
                if (layoutSuspendCount == 0) {
                    this.PerformAnchorLayout(false);
                    PerformDockLayout(false);
                    OnLayout(new GLayoutEventArgs(this, string.Empty));
                }
                else {
                    containerAgent.UpdateControlsAnchorRules();
                }
            }
            SyncScrollBars();
        }
        /// <summary>
        /// Padding changes the dock area and the page size, so docking and the bars are refreshed.
        /// </summary>
        protected override void OnPaddingChanged(EventArgs e) {
            base.OnPaddingChanged(e);
            if (containerAgent != null) {
                PerformDockLayout();
                this.SyncScrollBars();
            }
        }
        #endregion
        /// <summary>
        /// Clears the hover target in both agents before the base clears its own hover state.
        /// </summary>
        protected override void KillHot() {
            containerAgent.MouseHoverControl = null;
            if (ncContainerAgent != null)
                ncContainerAgent.MouseHoverControl = null;
            base.KillHot();
        }
        #region Forwarding to AgentPool
        /// <summary>
        /// The agents are told before the base handles creation, visibility and enabled state, and
        /// after it for colors, cursors and font.
        /// </summary>
        internal override void OnCreateControl(bool fIgnoreVisible) {
            containerAgent.NotifyCreateControl(fIgnoreVisible);
            base.OnCreateControl(fIgnoreVisible);
        }
        protected override void OnVisibleChanged(EventArgs e) {
            containerAgent.NotifyParentVisibleChanged(e);
            if (ncContainerAgent != null)
                ncContainerAgent.NotifyParentVisibleChanged(e);
            base.OnVisibleChanged(e);
        }
        protected override void OnEnabledChanged(EventArgs e) {
            containerAgent.NotifyParentEnabledChanged(e);
            if (ncContainerAgent != null)
                ncContainerAgent.NotifyParentEnabledChanged(e);
            base.OnEnabledChanged(e);
        }
        protected override void OnForeColorChanged(EventArgs e) {
            base.OnForeColorChanged(e);
            containerAgent.NotifyParentForeColorChanged(e);
            if (ncContainerAgent != null) {
                ncContainerAgent.NotifyParentForeColorChanged(e);
            }
        }
        protected override void OnBackColorChanged(EventArgs e) {
            base.OnBackColorChanged(e);
            containerAgent.NotifyParentBackColorChanged(e);
            if (ncContainerAgent != null) {
                ncContainerAgent.NotifyParentBackColorChanged(e);
            }
        }
        protected override void OnCursorChanged(EventArgs e) {
            base.OnCursorChanged(e);
            containerAgent.NotifyParentCursorChanged(e);
            if (ncContainerAgent != null) {
                ncContainerAgent.NotifyParentCursorChanged(e);
            }
        }
        protected override void OnUseWaitCursorChanged(EventArgs e) {
            base.OnUseWaitCursorChanged(e);
            containerAgent.NotifyParentUseWaitCursorChanged(e);
            if (ncContainerAgent != null) {
                ncContainerAgent.NotifyParentUseWaitCursorChanged(e);
            }
        }
        protected override void OnFontChanged(EventArgs e) {
            base.OnFontChanged(e);
            if (ncContainerAgent != null) {
                ncContainerAgent.NotifyParentFontChanged(e);
            }
            containerAgent.NotifyParentFontChanged(e);
        }
        void IGControlContainer.OnGControlAdding(GControlEventArgs e) {
            OnGControlAdding(e);
        }
        void IGControlContainer.OnGControlAdded(GControlEventArgs e) {
            OnGControlAdded(e);
        }
        void IGControlContainer.OnGControlRemoving(GControlEventArgs e) {
            OnGControlRemoving(e);
        }
        void IGControlContainer.OnGControlRemoved(GControlEventArgs e) {
            OnGControlRemoved(e);
        }
        void IGControlContainer.OnGControlZOrderChanged(EventArgs e) {
            OnGControlZOrderChanged(e);
        }
        /// <summary>
        /// The non-client agent is asked first, and the content agent is asked only if nothing has
        /// cancelled the close yet.
        /// </summary>
        void IGControlContainer.OnFormClosing(FormClosingEventArgs e) {
            OnFormClosing(e);
        }
        void IGControlContainer.OnFormClosed(FormClosedEventArgs e) {
            OnFormClosed(e);
        }
        #endregion
        #region Internal GControl notifications
        protected virtual void OnFormClosing(FormClosingEventArgs e) {
            if (ncContainerAgent != null) {
                ncContainerAgent.OnFormClosing(e);
            }
            if (!e.Cancel && containerAgent != null) {
                containerAgent.OnFormClosing(e);
            }
        }
        /// <summary>
        /// Marks the control as disposing so later painting stops, then lets both agents react.
        /// </summary>
        protected virtual void OnFormClosed(FormClosedEventArgs e) {
            Disposing = true;
            if (ncContainerAgent != null) {
                ncContainerAgent.OnFormClosed(e);
            }
            if (containerAgent != null) {
                containerAgent.OnFormClosed(e);
            }
        }
        /// <summary>
        /// Hook that lets derived classes place a child before it is added.
        /// </summary>
        protected virtual void OnGControlAdding(GControlEventArgs e) {
            OnInitChildControlBounds(e);
        }
        /// <summary>
        /// When not suspended, docking and the scroll range are refreshed if the child is docked or
        /// DockAllControl is set, then auto-size and repaint follow. The GControlAdded event fires
        /// even while layout is suspended.
        /// </summary>
        protected virtual void OnGControlAdded(GControlEventArgs e) {
            if (!LayoutSuspended) {
                if (DockAllControl || e.Control.Dock != DockStyle.None) {
                    this.PerformDockLayout();
                    this.AdjustFormScrollbars(true);
                }
                if (this.AutoSize) {
                    this.AdjustSize();
                }
                Invalidate();
            }
            // Fire the event
            GControlEventHandler gcea = (GControlEventHandler)Events[EventGControlAdded];
            if (gcea != null)
                gcea(this, e);
        }
        protected virtual void OnGControlRemoving(GControlEventArgs e) {

        }
        /// <summary>
        /// Both PerformDockLayout and AdjustFormScrollbars check the suspension themselves, so
        /// while suspended this reduces to raising the GControlRemoved event.
        /// </summary>
        protected virtual void OnGControlRemoved(GControlEventArgs e) {
            if (DockAllControl || e.Control.Dock != DockStyle.None) {
                this.PerformDockLayout();
                this.AdjustFormScrollbars(true);
            }
            if (!LayoutSuspended && this.AutoSize) {
                this.AdjustSize();
            }
            if (!LayoutSuspended) {
                Invalidate();
            }
            // Fire the event
            GControlEventHandler gcea = (GControlEventHandler)Events[EventGControlRemoved];
            if (gcea != null)
                gcea(this, e);
        }
        /// <summary>
        /// Under z-order dock rules, a z-order change changes the dock result, so docking is
        /// redone.
        /// </summary>
        protected virtual void OnGControlZOrderChanged(EventArgs e) {
            if (DockRules == DockOrderRules.ZOrder) {
                PerformDockLayout();
            }
        }
        protected virtual void OnInitChildControlBounds(GControlEventArgs e) {

        }
        #endregion
        #region Property changed events

        /// <summary>
        /// Turning AutoSize on clears the scroll range, since the control is sized to its content
        /// instead.
        /// </summary>
        protected override void OnAutoSizeChanged(EventArgs e) {
            if (this.AutoSize)
                AutoScrollMinSize = Size.Empty;
            base.OnAutoSizeChanged(e);
        }
        /// <summary>
        /// A new border style changes the border thickness, so the size and the client rectangle
        /// are recomputed before listeners are told.
        /// </summary>
        protected virtual void OnBorderStyleChanged(EventArgs e) {
            if (AutoSize) {
                AdjustSize();
            }
            AdjustClientRect();
            EventHandler handler = (EventHandler)Events[EventBorderStyle];
            if (handler != null)
                handler(this, e);
        }
        protected virtual void OnScrolling(ScrollEventArgs se) {
            ScrollEventHandler handler = (ScrollEventHandler)Events[EventScrolling];
            if (handler != null)
                handler(this, se);
        }
        /// <summary>
        /// Moves the frame-selection anchor opposite to the scroll so it stays on the same content
        /// point. Example: a vertical scroll from 0 to 40 moves an anchor at (10,100) to (10,60).
        /// </summary>
        protected virtual void OnScroll(ScrollEventArgs se) {
            Point dragStart = DragStartLocation;
            switch (se.ScrollOrientation) {
                case ScrollOrientation.HorizontalScroll:
                    int dx = se.NewValue - se.OldValue;
                    dragStart.Offset(-dx, 0);
                    break;
                case ScrollOrientation.VerticalScroll:
                    int dy = se.NewValue - se.OldValue;
                    dragStart.Offset(0, -dy);
                    break;
            }
            DragStartLocation = dragStart;
            ScrollEventHandler handler = (ScrollEventHandler)Events[EventScroll];
            if (handler != null)
                handler(this, se);
        }
        /// <summary>
        /// Records a parent change while required scaling is off, so that a later Scale treats the
        /// excluded factor as still applying.
        /// </summary>
        protected override void OnParentChanged(EventArgs e) {
            SetScrollStyle(ScrollableControlStyles.ParentChanged, !RequiredScalingEnabled);
            base.OnParentChanged(e);
        }
        #endregion

        internal GContainerAgent ContainerAgent {
            get {
                return containerAgent;
            }
        }

        #region Border
        /// <summary>
        /// Setting a different value re-docks the children at once; the getter reads the stored
        /// integer with no explicit default.
        /// </summary>
        [DefaultValue(DockOrderRules.ZOrder)]
        [Category("Layout")]
        public DockOrderRules DockRules {
            get {
                return (DockOrderRules)Properties.GetInteger(PropDockRules);
            }
            set {
                if (value != DockRules) {
                    Properties.SetInteger(PropDockRules, (int)value);
                    PerformDockLayout();
                }
            }
        }
        protected virtual BorderStyle DefaultBorderStyle {
            get {
                return BorderStyle.None;
            }
        }
		/// <summary>
		/// Falls back to DefaultBorderStyle when nothing has been stored; a change re-sizes and
		/// re-lays the client area through OnBorderStyleChanged.
		/// </summary>
		[Category("Appearance")]
        public BorderStyle BorderStyle {
            get {
                return (BorderStyle)Properties.GetInteger(PropBorderStyle, (int)DefaultBorderStyle);
            }
            set {
                if (value != BorderStyle) {
                    Properties.SetInteger(PropBorderStyle, (int)value);
                    OnBorderStyleChanged(EventArgs.Empty);
                }
            }
        }
        protected override Size DefaultSize {
            get {
                return new Size(200,100);
            }
        }
        /// <summary>
        /// The border thickness that AdjustClientRect removes: the 3D or single system border
        /// metric, or zero for None.
        /// </summary>
        [Browsable(false)]
        public Size BorderSize {
            get {
                Size szBorder;
                switch (BorderStyle) {
                    case BorderStyle.Fixed3D:
                        szBorder = SystemInformation.Border3DSize;
                        break;
                    case BorderStyle.FixedSingle:
                        szBorder = SystemInformation.BorderSize;
                        break;
                    default:
                        szBorder = new Size(0, 0);
                        break;
                }
                return szBorder;
            }
        }
        #endregion
        #region Size
        /// <summary>
        /// The padded client area, extended on each scrolled axis to the full scroll size. Without
        /// VirtualScroll it is also moved by the scroll position. Example: client 200x100, no
        /// padding, scroll height 400 and scroll Y 150 give (0,-150,200,400).
        /// </summary>
        public override Rectangle DisplayRectangle {
            get {
                Rectangle display = PaddingClientRectangle;
                Point scroll = AutoScrollPosition;
                Size scrollMin= AutoScrollMinSize;
                bool virtualScroll= VirtualScroll;
                if (HScroll) {
                    display.X -= virtualScroll ? 0 : scroll.X;
                    display.Width = scrollMin.Width;
                }
                if (VScroll) {
                    display.Y -= virtualScroll ? 0 : scroll.Y;
                    display.Height = scrollMin.Height;
                }
                return display;
            }
        }
        #endregion
        #region Border Color styles
        /// <summary>
        /// 若BorderStyle.Fixed3D模式时,该属性不起作用
        /// </summary>
        [DefaultValue(typeof(Color), "WindowFrame")]
        [Category("Appearance")]
        public Color BorderColor {
            get {
                return Properties.GetColor(PropBorderColor, SystemColors.WindowFrame);
            }
            // An empty color is stored only when some color is already stored, and the control
            // repaints only when the effective color changes.
            set {
                Color oldBorderColor = BorderColor;
                if (!value.IsEmpty || Properties.ContainsObject(PropBorderColor)) {
                    Properties.SetColor(PropBorderColor, value);
                }
                if (!oldBorderColor.Equals(BorderColor)) {
                    Invalidate();
                }
            }
        }
        #endregion
        #region Drag frame selection
        [Browsable(false)]
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool FrameSelection {
            get {
                return GetScrollStyle(ScrollableControlStyles.FrameSelection);
            }
            set {
                if (value != FrameSelection) {
                    SetScrollStyle(ScrollableControlStyles.FrameSelection, value);
                }
            }
        }
        [Browsable(false)]
        [Category("Appearance")]
        public Color FrameSelectionFillColor {
            // Falls back to a fixed default with alpha 127 when no fill color is stored, so the
            // frame lets the children show through.
            get {
                Color fill = Properties.GetColor(KeySelectionFillColor);
                if (fill.IsEmpty) {
                    return Color.FromArgb(127, 168, 202, 236);
                }
                return fill;
            }
            set {
                if (value != FrameSelectionFillColor) {
                    Properties.SetColor(KeySelectionFillColor, value);
                    Invalidate();
                }
            }
        }
        [Category("Appearance")]
        [Browsable(false)]
        public Color FrameSelectionBorderColor {
            get {
                // Falls back to a fixed opaque default border color when none is stored.
                Color fill = Properties.GetColor(KeySelectionBorderColor);
                if (fill.IsEmpty) {
                    return Color.FromArgb(49, 106, 197);
                }
                return fill;
            }
            set {
                if (value != FrameSelectionBorderColor) {
                    Properties.SetColor(KeySelectionBorderColor, value);
                    Invalidate();
                }
            }
        }
        #endregion
        #region Scroll
        [DefaultValue(false)]
        [Category("Layout")]
        [Browsable(false)]
        public virtual bool AutoScroll {
            // Turning it on recomputes the scroll range from the children and syncs the bars;
            // turning it off leaves the current range in place.
            get {
                return GetScrollStyle(ScrollableControlStyles.AutoScroll);
            }
            set {
                if (AutoScroll != value) {
                    SetScrollStyle(ScrollableControlStyles.AutoScroll, value);
                    if (value) {
                        AdjustFormScrollbars(true);
                        SyncScrollBars();
                    }
                }
            }
        }
        /// <summary>
        /// 平滑滚动
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        [Browsable(false)]
        public bool SmoothScroll {
            get {
                return GetScrollStyle(ScrollableControlStyles.SmoothScroll);
            }
            set {
                SetScrollStyle(ScrollableControlStyles.SmoothScroll, value);
            }
        }
        [Browsable(false)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        public bool VirtualScroll {
            // Stored in the content agent. When on, children keep unscrolled coordinates and
            // painting and hit-testing apply the scroll offset instead of moving them.
            get {
                return containerAgent.VirtualScroll;
            }
            protected set {
                containerAgent.VirtualScroll = value;
            }
        }
        [Browsable(false)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        public bool VirtualScrollLocation {
            // Passed to the agent on each scroll, and used by ScrollWindow to notify children of a
            // location change under virtual scrolling.
            get {
                return GetScrollStyle(ScrollableControlStyles.VirtualScrollLocation);
            }
            set {
                SetScrollStyle(ScrollableControlStyles.VirtualScrollLocation, value);
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point AutoScrollPosition {
            get {
                Point p = Point.Empty;
                if (hscrollbar != null) {
                    p.X = hscrollbar.Value;
                }
                if (vscrollbar != null) {
                    p.Y = vscrollbar.Value;
                }
                return p;
            }
            set {
                Point autoScrollPos = AutoScrollPosition;
                DoScroll(autoScrollPos, value);
            }
        }
        [Browsable(false)]
        public Point MaxScrollPosition {
            get {
                int x=0, y=0;
                if (hscrollbar != null) {
                    x = hscrollbar.MaxPosition;
                }
                if (vscrollbar != null) {
                    y = vscrollbar.MaxPosition;
                }
                return new Point(x, y);
            }
        }
        [Browsable(false)]
        [Category("Layout")]
        public Size AutoScrollMinSize {
            get {
                Size sz = Size.Empty;
                if (hscrollbar != null) {
                    sz.Width = hscrollbar.Maximum - hscrollbar.Minimum;
                }
                if (vscrollbar != null) {
                    sz.Height = vscrollbar.Maximum - vscrollbar.Minimum;
                }
                return sz;
            }
            set {
                Point autoScrollPos = this.AutoScrollPosition;
                if (value != AutoScrollMinSize) {
                    // Compute the actual size of the display area (ClientRectangle minus the margins for scrollbars)
                    Point scrollPos = autoScrollPos;
                    Size maxDisplay = MaxScrollPageSize;
                    Size minDisplay = MinScrollPageSize;
                    Size curDisplay = ScrollPageSize;

                    bool hscrollNeeded = value.Width > maxDisplay.Width;
                    bool vscrollNeeded = value.Height > maxDisplay.Height;
                    if (hscrollNeeded) {
                        vscrollNeeded = value.Height > minDisplay.Height;
                    }
                    if (vscrollNeeded) {
                        hscrollNeeded = value.Width > minDisplay.Width;
                    }
                    if (hscrollNeeded) {
                        vscrollNeeded = value.Height > minDisplay.Height;
                    }
                    if (hscrollNeeded) {
                        curDisplay.Height = minDisplay.Height;
                    }
                    if (vscrollNeeded) {
                        curDisplay.Width = minDisplay.Width;
                    }
                    //  Disable the latches before setting the scroll ranges
                    //  and positions
                    int pagesize = curDisplay.Width;
                    if (hscrollNeeded) {
                        InitHScrollBar();
                    }
                    else {
                        scrollPos.X = 0;
                    }
                    if (hscrollbar != null) {
                        // The kept position is capped at the new width, so shrinking the content
                        // cannot leave the bar past its end.
                        hscrollbar.SetParams(Math.Min(value.Width, scrollPos.X), 0, value.Width, pagesize);
                    }
                    // A bar is created whenever the new size on its axis is positive, but it is
                    // shown only if needed or forced.
                    SetHorizontalScrollBarVisible(value.Width > 0, hscrollNeeded || ForcedHorizontalScrollBar);

                    // Showing the horizontal bar may have reduced the client height, so the
                    // vertical page is read after it.
                    curDisplay = this.ScrollPageSize;
                    pagesize = curDisplay.Height;
                        
                    if (vscrollNeeded) {
                        InitVScrollBar();
                    }
                    else {
                        scrollPos.Y = 0;
                    }
                    if (vscrollbar != null) {
                        vscrollbar.SetParams(Math.Min(value.Height, scrollPos.Y), 0, value.Height, pagesize);
                    }
                    SetVerticalScrollBarVisible(value.Height > 0, vscrollNeeded || ForcedVerticalScrollBar);
                    SyncScrollBars();
                    scrollPos = AutoScrollPosition;
                    // SetParams has already moved the bar values, so DoScroll runs from the
                    // position before this setter to the position the bars now hold. This moves
                    // the children by the difference and raises the scroll events.
                    DoScroll(autoScrollPos, scrollPos);
                    PerformDockLayout();
                }
                else {
                    // Even an unchanged size re-syncs, so visibility follows client size or
                    // ScrollBars changes.
                    SyncScrollBars();
                }
            }
        }
        /// <summary>
        /// 自动滚动条确保ScrollBars.ForcedBoth一直在Windows系统可见
        /// </summary>
        [DefaultValue(GScrollBars.Both)]
        [Category("Layout")]
        public GScrollBars ScrollBars {
            get {
                return (GScrollBars)Properties.GetInteger(PropScrollBars, (int)GScrollBars.Both);
            }
            set {
                if (value != ScrollBars) {
                    Properties.SetInteger(PropScrollBars, (int)value);
                    SyncScrollBars();
                }
            }
        }
        [Browsable(false)]
        public bool ForcedHorizontalScrollBar {
            get {
                GScrollBars scbs = this.ScrollBars;
                return (scbs & GScrollBars.ForcedHorizontalOnly) == GScrollBars.ForcedHorizontalOnly;
            }
        }
        [Browsable(false)]
        public bool ForcedVerticalScrollBar {
            get {
                GScrollBars scbs = this.ScrollBars;
                return (scbs & GScrollBars.ForcedVerticalOnly) == GScrollBars.ForcedVerticalOnly;
            }
        }
        [Category("Layout")]
        [DefaultValue(false)]
        public bool FloatScrollBar {
            get {
                return GetScrollStyle(ScrollableControlStyles.FloatScrollBar);
            }
            set {
                if (value != FloatScrollBar) {
                    SetScrollStyle(ScrollableControlStyles.FloatScrollBar, value);
                    AdjustClientRect();
                }
            }
        }
        /// <summary>
        /// 是否将所有子控件调整到适配可滚动范围(包括Dock=None)
        /// 防止Dock=None控件跑到客户区域Padding里其他停留的子控件外,这会导致Padding上停留的子控件无法点击等其他操作
        /// note:慎用,该属性将引起控件的加载和滚动时性能的下降
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(false)]
        public bool DockAllControl {
            get {
                return GetScrollStyle(ScrollableControlStyles.DockAllControl);
            }
            set {
                if (value != DockAllControl)
                    SetScrollStyle(ScrollableControlStyles.DockAllControl, value);
            }
        }
        [Browsable(false)]
        public Size ActualScrollBarSize {
            get {
                Size sz = scrollBarSize;
                if (sz.Width <= 0) {
                    if (vscrollbar != null) {
                        Size preSize = vscrollbar.GetPreferredSize(Size.Empty);
                        sz.Width = preSize.Width;
                    }
                    else {
                        sz.Width = GScrollBar.SystemScrollBarWidth;
                    }
                }
                if (sz.Height <= 0) {
                    if (hscrollbar != null) {
                        sz.Height = hscrollbar.GetPreferredSize(Size.Empty).Height;
                    }
                    else {
                        sz.Height = GScrollBar.SystemScrollBarHeight;
                    }
                }
                return sz;
            }
        }
        [Category("Layout")]
        public Size ScrollBarSize {
            get {
                return scrollBarSize;
            }
            set {
                // A new thickness changes the client rectangle and the bar bounds.
                if (value != scrollBarSize) {
                    scrollBarSize = value;
                    AdjustClientRect();
                }
            }
        }
        [Browsable(false)]
        public GScrollBar VerticalScroll {
            get {
                InitVScrollBar();
                return vscrollbar;
            }
        }
        [Browsable(false)]
        [Obsolete("Please use VerticalScroll instead.")]
        public GScrollBar VScrollBar {
            get {
                return VerticalScroll;
            }
        }
        [Browsable(false)]
        public GScrollBar HorizontalScroll {
            get {
                InitHScrollBar();
                return hscrollbar;
            }
        }
        [Browsable(false)]
        [Obsolete("Please use HorizontalScroll instead.")]
        public GScrollBar HScrollBar {
            get {
                return HorizontalScroll;
            }
        }
        /// <summary>
        /// Unlike HorizontalScroll, this never creates the bar.
        /// </summary>
        protected bool HScrollBarVisible {
            get {
                return hscrollbar != null && hscrollbar.VisibleCore;
            }
        }
        protected bool VScrollBarVisible {
            get {
                return vscrollbar != null && vscrollbar.VisibleCore;
            }
        }
        /// <summary>
        /// Backed by the SyncingScrollBar bit, used only as SyncScrollBars' re-entrancy guard.
        /// </summary>
        private bool SyncingScrollBar {
            get {
                return GetScrollStyle(ScrollableControlStyles.SyncingScrollBar);
            }
            set {
                SetScrollStyle(ScrollableControlStyles.SyncingScrollBar, value);
            }
        }
        [Browsable(false)]
        public bool VScroll {
            get {
                if (vscrollbar != null) {
                    if (vscrollbar.PageSize > 0) {
                        return ((vscrollbar.Maximum - vscrollbar.Minimum) > vscrollbar.PageSize);
                    }
                    else {
                        return vscrollbar.Maximum > vscrollbar.Minimum;
                    }
                }
                return false;
            }
        }
        [Browsable(false)]
        public bool HScroll {
            get {
                if (hscrollbar != null) {
                    if (hscrollbar.PageSize > 0) {
                        return ((hscrollbar.Maximum - hscrollbar.Minimum) > hscrollbar.PageSize);
                    }
                    else {
                        return hscrollbar.Maximum > hscrollbar.Minimum;
                    }
                }
                return false;
            }
        }
        [Browsable(false)]
        public Rectangle PaddingClientRectangle {
            get {
                Rectangle clientRect = ClientRectangle;
                clientRect.X = clientRect.X + Padding.Left;
                clientRect.Y = clientRect.Y + Padding.Top;
                clientRect.Width = clientRect.Width - Padding.Horizontal;
                clientRect.Height = clientRect.Height - Padding.Vertical;
                return clientRect;
            }
        }

        /// <summary>
        /// 此可以给继承类重定义滚动区域
        /// </summary>
        [Browsable(false)]
        public virtual Size ScrollPageSize {
            get {
                Size result = this.ClientSize;
                Padding padding = Padding;
                return new Size(Math.Max(1, result.Width - padding.Horizontal), Math.Max(1, result.Height - padding.Vertical));
            }
        }
        [Browsable(false)]
        public Size MaxScrollPageSize {
            get {
                Size result = this.ClientSize;
                Size sz;
                if (!FloatScrollBar) {
                    sz = ActualScrollBarSize;
                    if (VScroll && VerticalScroll.VisibleCore) {
                        // Add vertical scroll bar width to the result width.
                        result.Width += sz.Width;
                    }
                    if (HScroll && HorizontalScroll.VisibleCore) {
                        // Add horizontal scroll bar height to the result height.
                        result.Height += sz.Height;
                    }
                }
                Padding padding = Padding;
                return new Size(Math.Max(1, result.Width - padding.Horizontal), Math.Max(1, result.Height - padding.Vertical));
            }
        }
        /// <summary>
        /// 最小显示区域
        /// </summary>
        [Browsable(false)]
        public Size MinScrollPageSize {
            get {
                Size minSize = this.MaxScrollPageSize;
                if (!FloatScrollBar) {
                    Size sbs = ActualScrollBarSize;
                    minSize.Width -= sbs.Width;
                    minSize.Height -= sbs.Height;
                }
                return minSize;
            }
        }
        /// <summary>
        /// The auto-scroll timer is kept in the property store only while frame selection is
        /// pushing past an edge.
        /// </summary>
        private Timer FrameScrollTimer{
            get {
                return (Timer)Properties.GetObject(PropFrameScrollTimer);
            }
            set {
                Properties.SetObject(PropFrameScrollTimer, value);
            }
        }
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool FrameSelecting {
            get {
                return GetScrollStyle(ScrollableControlStyles.FrameSelecting);
            }
            set {
                if (value != FrameSelecting) {
                    SetScrollStyle( ScrollableControlStyles.FrameSelecting, value);
                    if (value) {
                        if (!MousePressed) {
                            DragStartLocation = PointToClient(DragStartMousePos);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Creates and starts the timer only once. The first tick waits one double-click time, and
        /// later ticks come every 100 ms, so a short pause comes before repeated scrolling.
        /// </summary>
        private void InitSelectScrollTimer() {
            if (FrameScrollTimer == null) {
                Timer timer = new Timer();
                timer.Tick += new EventHandler(frameScrollTimer_Tick);
                timer.Interval = SystemInformation.DoubleClickTime;
                timer.Start();
                FrameScrollTimer = timer;
            }
        }
        private void KillFrameScrollTimer() {
            Timer timer = FrameScrollTimer;
            if (timer != null) {
                timer.Dispose();
                FrameScrollTimer = null;
            }
        }
        /// <summary>
        /// Stops itself once selection has ended; otherwise it scrolls toward the pointer and
        /// reports the selection rectangle again.
        /// </summary>
        private void frameScrollTimer_Tick(object sender, EventArgs e) {
            if (!FrameSelecting) {
                KillFrameScrollTimer();
                return;
            }
            Timer timer = this.FrameScrollTimer;
            if (timer != null) {
                timer.Interval = 100;
            }
            Point pt = PointToClient(MousePosition);
            CheckNeedScroll(pt, true);
            SelectByRect(GetSelectionRect(pt, DragStartLocation));
        }
        /// <summary>
        /// Works only on the first axis whose edge the pointer has crossed, checking top, bottom,
        /// left and right in that order. The step is twice the distance past the edge; for example,
        /// 15 pixels above the top scrolls by -30. The timer starts only when there is room to
        /// scroll that way. A pointer inside the client area stops the timer.
        /// </summary>
        private void CheckNeedScroll( Point pt, bool doScroll) {
            Rectangle rect = ClientRectangle;
            if (!rect.Contains(pt)) {
                if (pt.Y < rect.Top) {
                    if (VScroll) {
                        Point scrollPos = this.AutoScrollPosition;
                        if (scrollPos.Y > 0) {
                            InitSelectScrollTimer();
                            if (doScroll) {
                                this.ScrollBy(0, (pt.Y - rect.Top) * 2);
                            }
                        }
                    }
                }
                else if (pt.Y > rect.Bottom) {
                    if (VScroll) {
                        Point scrollPos = this.AutoScrollPosition;
                        // Checks against the scroll size rather than MaxScrollPosition; DoScroll
                        // still clamps the final position.
                        if (scrollPos.Y < AutoScrollMinSize.Height) {
                            InitSelectScrollTimer();
                            if (doScroll) {
                                this.ScrollBy(0, (pt.Y - rect.Bottom) * 2);
                            }
                        }
                    }
                }
                else if (pt.X < rect.X) {
                    if (HScroll) {
                        Point scrollPos = AutoScrollPosition;
                        if (scrollPos.X > 0) {
                            InitSelectScrollTimer();
                            if (doScroll) {
                                ScrollBy((pt.X - rect.Left) * 2, 0);
                            }
                        }
                    }
                }
                else if (pt.X > rect.Right) {
                    if (HScroll) {
                        Point scrollPos = AutoScrollPosition;
                        if (scrollPos.X < AutoScrollMinSize.Width) {
                            InitSelectScrollTimer();
                            if (doScroll) {
                                ScrollBy((pt.X - rect.Right) * 2, 0);
                            }
                        }
                    }
                }
            }
            else {
                KillFrameScrollTimer();
            }
        }
        /// <summary>
        /// Hook for derived classes; rect is a normalised rectangle in client coordinates, and the
        /// base does nothing.
        /// </summary>
        public virtual void SelectByRect(Rectangle rect) {

        }
        #endregion

        #region DPI Scaling Support

        /// <summary>
        /// The current dimensions divided by the design dimensions; with no design dimensions the
        /// factor is 1. Example: current 144 and design 96 give 1.5.
        /// </summary>
        protected SizeF AutoScaleFactor{
            get {
                SizeF f = this.CurrentAutoScaleDimensions;
                SizeF one = this.AutoScaleDimensions;
                if (one.IsEmpty) {
                    return new SizeF(1f, 1f);
                }
                return new SizeF(f.Width / one.Width, f.Height / one.Height);
            }
        }
        #region Control Models
        [Category("Layout"), EditorBrowsable(EditorBrowsableState.Advanced)]
        [Browsable(false)]
        public SizeF CurrentAutoScaleDimensions{
            // Worked out lazily and cached. Dpi mode reads the measuring device context's DPI, and
            // every other mode copies AutoScaleDimensions; changing AutoScaleMode clears the
            // cache.
            get{
                if (this.currentAutoScaleDimensions.IsEmpty){
                    AutoScaleMode mode = this.AutoScaleMode;
                    if (mode == AutoScaleMode.Dpi){
                        this.currentAutoScaleDimensions = (SizeF)DORLAVIO.GDI.WindowsGraphicsCacheManager.MeasurementGraphics.DeviceContext.Dpi;
                    }else{
                        this.currentAutoScaleDimensions = this.AutoScaleDimensions;
                    }
                }
                return this.currentAutoScaleDimensions;
            }
        }
        private static readonly int PropAutoScaleDimensions = GPropertyStore.CreateKey();
        /// <summary>
        /// Design-time scaling dimensions kept in the property store; Empty when none has been set.
        /// </summary>
        private SizeF autoScaleDimensions{
            get{
                SizeF emptySize= SizeF.Empty;
                return (SizeF)Properties.GetObject(PropAutoScaleDimensions, emptySize);
            }
            set{
                Properties.SetObject(PropAutoScaleDimensions, value);
            }
        }
        private static readonly int PropCurrentAutoScaleDimensions = GPropertyStore.CreateKey();
        private SizeF currentAutoScaleDimensions{
            get{
                SizeF emptySize= SizeF.Empty;
                return (SizeF)Properties.GetObject(PropCurrentAutoScaleDimensions, emptySize);
            }
            set{
                Properties.SetObject(PropCurrentAutoScaleDimensions, value);
            }
        }
        /// <summary>
        /// Negative sizes are rejected. A nonempty value marks every control in the subtree for
        /// scaling and triggers layout if it is not suspended.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced),
            Browsable(false), Category("Layout"), Localizable(true),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public SizeF AutoScaleDimensions{
            get{
                return autoScaleDimensions;
            }
            set{
                if (value.Width < 0 || value.Height < 0)
                    throw new ArgumentOutOfRangeException("Container Control Invalid AutoScaleDimensions");
                this.autoScaleDimensions = value;
                if (!autoScaleDimensions.IsEmpty)
                    LayoutScalingNeeded();
            }
        }

        [Category("Layout"), EditorBrowsable(EditorBrowsableState.Advanced),
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AutoScaleMode AutoScaleMode{
            get{
                return autoScaleMode;
            }
            // Values outside the enum range 0 to 3 throw. A real change away from a non-Inherit
            // mode clears the design dimensions, and any change clears the cached current ones.
            // The hook always runs, but scaling is scheduled only on a change.
            set{
                if (!ClientUtils.IsEnumValid(value, (int)value, 0, 3))
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(AutoScaleMode));
                bool layoutNeeded = false;
                if (value != autoScaleMode){
                    if (autoScaleMode != AutoScaleMode.Inherit){
                        // If we previously had a mode and now we are changing the mode,
                        // clear the current auto scale dimensions so they will be recalculated
                        // on demand.
                        autoScaleDimensions = SizeF.Empty;
                    }
                    currentAutoScaleDimensions = SizeF.Empty;
                    autoScaleMode = value;
                    layoutNeeded = true;
                }
                this.OnAutoScaleModeChanged();
                if (layoutNeeded)
                    LayoutScalingNeeded();
            }
        }
        internal virtual void OnAutoScaleModeChanged(){
        }
        #endregion
        /// <summary>
        /// Sets the flag on start and, depth first, on every non-client and content descendant that
        /// is itself a container.
        /// </summary>
        private void EnableRequiredScaling(GControl start, bool enable) {
            start.RequiredScalingEnabled = enable;
            IGControlContainer container = start as IGControlContainer;
            if (container != null) {
                foreach (GControl child in container.NCGControls) {
                    EnableRequiredScaling(child, enable);
                }
                foreach (GControl child in container.GControls) {
                    EnableRequiredScaling(child, enable);
                }
            }
        }
        /// <summary>
        /// Marks the whole subtree for scaling and flags the next layout to run it; the layout runs
        /// at once unless suspended.
        /// </summary>
        private void LayoutScalingNeeded() {
            EnableRequiredScaling(this, true);
            SetScrollStyle(ScrollableControlStyles.ScalingNeededOnLayout, true);
            if (!LayoutSuspended) {
                PerformLayout();
            }
        }
        private void PerformNeededAutoScaleOnLayout() {
            bool scalingNeeded = GetScrollStyle(ScrollableControlStyles.ScalingNeededOnLayout);
            if (scalingNeeded) {
                PerformAutoScale(scalingNeeded, false);
            }
        }
        /// <summary>
        /// Scales only in modes other than None and Inherit, with layout suspended. After scaling,
        /// the current dimensions become the design dimensions, so a repeat pass gets a factor of
        /// 1. The finally block clears the pending flags in all modes.
        /// </summary>
        private void PerformAutoScale(bool includedBounds, bool excludedBounds) {
            bool suspended = false;
            try {
                if (AutoScaleMode != AutoScaleMode.None && AutoScaleMode != AutoScaleMode.Inherit) {
                    SuspendLayout();
                    suspended = true;
                    SizeF included = SizeF.Empty;
                    SizeF excluded = SizeF.Empty;
                    if (includedBounds) {
                        included = AutoScaleFactor;
                    }
                    if (excludedBounds) {
                        excluded = AutoScaleFactor;
                    }
                    Scale(included, excluded, this);
                    // Example: design 96, current 144, so the factor 1.5 is applied, then design
                    // becomes 144 and the next factor is 1.0.
                    autoScaleDimensions = CurrentAutoScaleDimensions;
                }
            }
            finally {
                if (includedBounds) {
                    SetScrollStyle(ScrollableControlStyles.ScalingNeededOnLayout, false);
                    EnableRequiredScaling(this, false);
                }
                SetScrollStyle(ScrollableControlStyles.ParentChanged, false);
                if (suspended) {
                    // Resumes without a layout pass, so the scaling does not lay out again here.
                    ResumeLayout(false);
                }
            }
        }
        /// <summary>
        /// In Inherit mode, this control and both agents are scaled by the caller's factors with
        /// layout suspended, and layout runs on resume. In other modes the children get this
        /// control's own AutoScaleFactor in place of a nonempty excluded factor, and in None mode
        /// in place of the included factor too.
        /// </summary>
        public override void Scale( SizeF includedFactor, SizeF excludedFactor, GControl requestingControl) {
            if (this.AutoScaleMode == AutoScaleMode.Inherit) {
                SuspendLayout();
                try {
                    ScaleMe(includedFactor, excludedFactor, requestingControl);
                    containerAgent.Scale(includedFactor, excludedFactor, requestingControl);
                    if (ncContainerAgent != null) {
                        ncContainerAgent.Scale(includedFactor, excludedFactor, requestingControl);
                        AdjustClientRect();
                    }
                }
                finally {
                    ResumeLayout(true);//performLayout
                }
            }
            else {
                SizeF containerExcludedFactor = excludedFactor;
                SizeF containerIncludedFactor = includedFactor;
                if (!containerExcludedFactor.IsEmpty) {
                    // Here we set up the factors used by the container on its children.
                    containerExcludedFactor = AutoScaleFactor;
                }
                if (AutoScaleMode == AutoScaleMode.None) {
                    containerIncludedFactor = AutoScaleFactor;
                }

                // We need to scale control children only if they are in the same
                // inheritance hierarchy chain. We do not want to scale any controls hosted somewhere else on the form
                SizeF containerChildScaleExcludedFactor = containerExcludedFactor;
                // With a parent, this control applies its own excluded factor only if another
                // control asked for the scaling or its parent changed since the last auto-scale.
                if (!excludedFactor.IsEmpty && parent != null) {
                    containerChildScaleExcludedFactor = SizeF.Empty;
                    if (requestingControl != this || GetScrollStyle(ScrollableControlStyles.ParentChanged)) {
                        containerChildScaleExcludedFactor = excludedFactor;
                    }
                }
                ScaleMe(includedFactor, containerChildScaleExcludedFactor, requestingControl);
                containerAgent.Scale(containerIncludedFactor, containerExcludedFactor, requestingControl);
                if (ncContainerAgent != null) {
                    ncContainerAgent.Scale(containerIncludedFactor, containerExcludedFactor, requestingControl);
                    // Scaling the scroll bars changes their size, so the client rectangle is
                    // recomputed.
                    AdjustClientRect();
                }
            }
        }
        /// <summary>
        /// Calls the base scaling directly, skipping this class's override and its child scaling.
        /// </summary>
        private void ScaleMe(SizeF includedFactor, SizeF excludedFactor,
                                 GControl requestingControl) {
            base.Scale(includedFactor, excludedFactor, requestingControl);
        }

        /// <summary>
        /// Scales only explicit positive bar thicknesses; components left at zero keep following
        /// the bars. Example: 12 at a factor of 1.5 becomes 18.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
            base.ScaleControl(factor, specified);
            if (scrollBarSize.Width > 0) {
                scrollBarSize.Width = (int)Math.Round((double)(scrollBarSize.Width * factor.Width));
            }
            if (scrollBarSize.Height > 0) {
                scrollBarSize.Height = (int)Math.Round((double)(scrollBarSize.Height * factor.Height));
            }
        }
        #endregion
        #region Container
        /// <summary>
        /// The serialized child collection; Controls and NCControls are hidden from serialization,
        /// so only this one is written out.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
        public GControlCollection GControls{
            get {
                return containerAgent.GControls;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content), Browsable(false)]
        IGControlCollection IGControlContainer.GControls {
            get {
                return GControls;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public GControlCollection Controls {
            get {
                return this.GControls;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public GControlCollection NCControls {
            get {
                return NCGControls;
            }
        }
        /// <summary>
        /// Reading this creates the non-client agent if it is missing.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public GControlCollection NCGControls {
            get {
                InitNCContainerAgent();
                return ncContainerAgent.GControls;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        IGControlCollection IGControlContainer.NCGControls {
            get {
                return NCGControls;
            }
        }

        /// <summary>
        /// The base container does not manage focus itself; FocusedControl is handed up to the
        /// parent.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsFocusContainer {
            get {
                return false;
            }
        }
        IGControl IGControlContainer.FocusedControl {
            get {
                return this.FocusedControl;
            }
            set {
                this.FocusedControl = value as GControl;
            }
        }
        /// <summary>
        /// Returns null and ignores assignments when there is no parent.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual GControl FocusedControl {
            get {
                if (Parent != null) {
                    return Parent.FocusedControl as GControl;
                }
                return null;
            }
            set {
                if (Parent != null) {
                    Parent.FocusedControl = value;
                }
            }
        }
        #endregion
        #region  Layout
        [Browsable(false)]
        public bool LayoutSuspended{
            get { return layoutSuspendCount > 0; }
        }
        protected virtual void AnchorControls() {
            if (containerAgent != null) {
                containerAgent.PerformAnchorLayout();
            }
        }
        public void PerformAnchorLayout() {
            this.PerformAnchorLayout(true);
        }
        /// <summary>
        /// Runs only when not suspended. It raises the counter during anchoring, so any Invalidate
        /// calls inside are dropped. Afterwards it raises the layout event if asked and repaints
        /// once.
        /// </summary>
        public void PerformAnchorLayout(bool layoutEvent) {
            if (layoutSuspendCount == 0) {
                layoutSuspendCount++;
                try {
                    this.AnchorControls();
                }
                finally {
                    layoutSuspendCount--;
                    if (layoutSuspendCount == 0) {
                        if (layoutEvent) {
                            OnLayout(new GLayoutEventArgs(this, null));
                        }
                        Invalidate();
                    }
                }
            }
        }
        protected virtual void DockControls() {
            if (containerAgent != null) {
                containerAgent.PerformDockLayout(this.DockRules);
            }
        }
        /// <summary>
        /// 非layout状态下重新布局容器
        /// 在Handle未准本前perform layout对于控件的设计定制是没有意义的
        /// </summary>
        public void PerformDockLayout() {
            this.PerformDockLayout(true);
        }
        /// <summary>
        /// 非layout状态下重新布局容器
        /// </summary>
        public void PerformDockLayout(bool layoutEvent) {
            if (layoutSuspendCount == 0) {
                layoutSuspendCount++;
                try {
                    Rectangle dispBefore = ClientRectangle;
                    DockControls();
                    Rectangle dispAfter = ClientRectangle;

                    if (dispBefore != dispAfter) {
                        dispBefore = dispAfter;
                       
                        DockControls();

                        if (dispBefore != ClientRectangle) {
                            DockControls();
                        }
                    }
                }
                finally {
                    layoutSuspendCount--;
                    if (layoutSuspendCount == 0) {
                        if (layoutEvent) {
                            OnLayout(new GLayoutEventArgs(this, null));
                        }
                        OnAfterDock(EventArgs.Empty);
                        Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Re-docks when forced, when the child is docked or when DockAllControl is set, then
        /// auto-sizes and refreshes the scroll range as needed.
        /// </summary>
        public void RequestReLayout(IGControl childControl, bool force) {
            if (force || DockAllControl || childControl.Dock != DockStyle.None) {
                PerformDockLayout(true);
            }
            if (!LayoutSuspended && AutoSize) {
                AdjustSize();
            }
            if (AutoScroll) {
                AdjustFormScrollbars(true);
            }
        }
        internal virtual void OnLayoutSuspended() {
        }
        /// <summary>
        /// Only the outermost suspension calls OnLayoutSuspended.
        /// </summary>
        public void SuspendLayout() {
            layoutSuspendCount++;
            if (layoutSuspendCount == 1)
                OnLayoutSuspended();
        }

        public void ResumeLayout() {
            ResumeLayout(true);
        }

        public void ResumeLayout(bool performLayout, bool updateAnchorRules) {
            ResumeLayout(performLayout, updateAnchorRules, true);
        }

        /// <summary>
        /// Resumes without a matching suspension, or after disposal has begun, are ignored. Only
        /// the outermost resume does work: either a full auto-size, anchor and dock pass or just an
        /// anchor-rule refresh, then in both cases the layout event, the hook and a repaint.
        /// </summary>
        public void ResumeLayout(bool performLayout, bool updateAnchorRules, bool syncScrollbars) {
            if (layoutSuspendCount > 0 && !Disposing && !IsDisposed) {
                layoutSuspendCount--;
                if (layoutSuspendCount == 0) {
                    if (performLayout) {
                        if (AutoSize) {
                            AdjustSize();
                        }
                        PerformAnchorLayout(false);
                        PerformDockLayout(false);
                    }
                    else if (updateAnchorRules) {// dont need to do it if anchorlayout and docklayout were performed
                        containerAgent.UpdateControlsAnchorRules();
                    }
                    // Fire, layout event
                    OnLayout(new GLayoutEventArgs(this, null));
                    OnResumeLayout(EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        public void ResumeLayout(bool performLayout) {
            ResumeLayout(performLayout, true);
        }

        /// <summary>
        /// Auto-size first; then, when not suspended, anchor and dock run without their own layout
        /// events and one OnLayout follows.
        /// </summary>
        public void PerformLayout() {
            if (AutoSize) {
                this.AdjustSize();
            }
            if (layoutSuspendCount == 0) {
                layoutSuspendCount++;
                try {
                    PerformAnchorLayout(false);
                    PerformDockLayout(false);
                }
                finally {
                    layoutSuspendCount--;
                    if (layoutSuspendCount == 0) {
                        OnLayout(new GLayoutEventArgs(this, null));
                    }
                }
            }
        }
        #endregion
        #region  Update
        /// <summary>
        /// Repaints requested while suspended are dropped, not queued; the Invalidate at the end of
        /// the layout and resume paths covers them.
        /// </summary>
        public override void Invalidate(Rectangle rect, GControlInvalidateFlags flags) {
            if (layoutSuspendCount == 0) {
                base.Invalidate(rect, flags);
            }
        }
        /// <summary>
        /// Immediate painting is skipped for the same reason as Invalidate while layout is
        /// suspended.
        /// </summary>
        public override void Update() {
            if (layoutSuspendCount == 0) {
                base.Update();
            }
        }
        #endregion
        /// <summary>
        /// Moves the update region in place by this control's offset inside its parent, so the
        /// parent gets it in its own coordinates.
        /// </summary>
        private void OffsetRgnToParent(IntPtr hrgnUpdate) {
            if (parent != null && hrgnUpdate != IntPtr.Zero) {
                Point offset = PointToParent(Point.Empty);
                Win32NativeMethods.OffsetRgn(new System.Runtime.InteropServices.HandleRef(null, hrgnUpdate),
                                             offset.X, offset.Y);
            }
        }
        /// <summary>
        /// With ScrollChildren, non-virtual children are moved by the offset. Under virtual
        /// scrolling, children only get a location-change notice, and only when
        /// VirtualScrollLocation is set. The flag is then cleared before the request goes up the
        /// parent chain with its rectangles and region converted to parent coordinates; the top
        /// level just repaints.
        /// </summary>
        public virtual void ScrollWindow(Point offset,
                                         Rectangle scrollRect, Rectangle clipRect, Rectangle updateRect,
                                         IntPtr hrgnUpdate, ScrollWindowFlags flags){
            if ((flags & ScrollWindowFlags.ScrollChildren) == ScrollWindowFlags.ScrollChildren) {
                if (!this.VirtualScroll) {
                    foreach (GControl child in GControls) {
                        child.OffsetBy(offset.X, offset.Y);
                    }
                }
                // Or, if the child does not have a real X origin (WinForms doesn't have one) then we have to 
                // notify it that its location changed...
                else if (this.VirtualScrollLocation) {
                    foreach (GControl child in GControls) {
                        child.NotifyLocationChanged(EventArgs.Empty);
                    }
                }

                flags &= ~ScrollWindowFlags.ScrollChildren;
            }

            if (parent != null) {
                OffsetRgnToParent(hrgnUpdate);
                parent.ScrollWindow(offset, RectToParent(scrollRect), RectToParent(clipRect), RectToParent(updateRect),
                               hrgnUpdate, flags);
            }
            else {
                Invalidate();
            }
        }

        #region Events
        
        /// <summary>
        /// Handlers are kept in the inherited Events list under the static keys.
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler BorderStyleChanged {
            add {
                Events.AddHandler(EventBorderStyle, value);
            }
            remove {
                Events.RemoveHandler(EventBorderStyle, value);
            }
        }
        /// <summary>
        /// Raised after the children have moved, once per axis that changed.
        /// </summary>
        [Category("Action")]
        public event ScrollEventHandler Scroll {
            add {
                Events.AddHandler(EventScroll, value);
            }
            remove {
                Events.RemoveHandler(EventScroll, value);
            }
        }
        /// <summary>
        /// Raised before the bar value changes; handlers may change NewValue, and DoScroll keeps
        /// the change within the bar's range.
        /// </summary>
        [Category("Action")]
        public event ScrollEventHandler Scrolling {
            add {
                Events.AddHandler(EventScrolling, value);
            }
            remove {
                Events.RemoveHandler(EventScrolling, value);
            }
        }
        [
        Category("Behavior"),
        Browsable(true),
        EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)
        ]
        public event GControlEventHandler GControlAdded {
            // Raised from OnGControlAdded after any re-layout, and also while layout is suspended.
            add {
                Events.AddHandler(EventGControlAdded, value);
            }
            remove {
                Events.RemoveHandler(EventGControlAdded, value);
            }
        }
        [
        Category("Behavior"),
        Browsable(true),
        EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)
        ]
        public event GControlEventHandler GControlRemoved {
            // Raised from OnGControlRemoved, and also while layout is suspended.
            add {
                Events.AddHandler(EventGControlRemoved, value);
            }
            remove {
                Events.RemoveHandler(EventGControlRemoved, value);
            }
        }
        #endregion Events
    }
}
