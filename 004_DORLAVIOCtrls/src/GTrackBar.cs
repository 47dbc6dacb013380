/*
 * A WinForms slider control that maps an integer in the range minimum..maximum to a thumb
 * position, and can also show two cut markers that bound a sub-range. CalcElementSize builds the
 * core, track, tick, thumb and cut rectangles from the active visual style (skin parts, system
 * theme or built-in defaults) and caches the pixels-per-unit factor fg. ReLocatElement then places
 * the thumb and markers from their values, so sizes must be computed before positions. Mouse,
 * wheel, keyboard and the auto-repeat timer all reach the Value setter through ChangeValue, which
 * repositions the thumb and raises ValueChanged and then Scroll. Painting uses the skin, the theme
 * renderer or the default renderer, following the same priority as VisualStyle.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using DORLAVIO.Forms;
using DORLAVIO.Engine;
using DORLAVIO.GDI;
using DORLAVIO.Ctrls.ComTypes;

namespace DORLAVIO.Ctrls
{
    ///<summary>
    ///表示滑块控件，滑块控件允许用户使用鼠标或键盘在一定范围内选择一个值。
    ///本类亦支持值剪辑操作
    ///</summary>
    [ToolboxItem(true)]
    [ToolboxBitmap(typeof(TrackBar))]
    [Designer("DORLAVIO.Ctrls.Design.GTrackBarDesigner, DORLAVIO.Ctrls.Design")]
    public class GTrackBar : GControl, ISkinControl
    {
        #region 常数
        /// <summary>
        /// 指定滑块默认使用的皮肤名称
        /// </summary>
        public const string DefaultSkin = "TrackBar";
        /// <summary>
        /// 默认轨迹高度
        /// </summary>
        static readonly int DefaultTrackHeight = 4; //px
        /// <summary>
        /// 默认剪辑指示器大小
        /// </summary>
        static readonly Size DefaultCutSize = new Size(12, 12);
        /// <summary>
        /// 默认的尺度条高度
        /// </summary>
        static readonly int DefaultTickHeight = 4;
        /// <summary>
        /// 默认宽度
        /// </summary>
        static readonly int DefaultWidth = 104;
        #endregion

        #region 事件
        /// <summary>
        /// Each of these keys is a distinct object whose identity is used to find its handler in
        /// the inherited Events list. The add/remove accessors at the end of the class and the
        /// matching On... raisers must use the same key for an event to reach its subscribers.
        /// </summary>
        static readonly object EVENT_VALUECHANGED = new object();
        static readonly object EVENT_STARTVALUECHANGED = new object();
        static readonly object EVENT_ENDVALUECHANGED = new object();
        static readonly object EVENT_STARTCUTBUTTONDOWN = new object();
        static readonly object EVENT_STARTCUTBUTTONUP = new object();
        static readonly object EVENT_ENDCUTBUTTONDOWN = new object();
        static readonly object EVENT_ENDCUTBUTTONUP = new object();
        static readonly object EVENT_THUMBBUTTONDOWN = new object();
        static readonly object EVENT_THUMBBUTTONUP = new object();
        static readonly object EVENT_SCROLL = new object();
        #endregion

        #region 类定义
        /// <summary>
        /// 表示GTrackBar中的元素类型
        /// </summary>
        public enum ElementType
        {
            /// <summary>
            /// 无元素
            /// </summary>
            None = 0,
            /// <summary>
            /// 滑块轨迹条
            /// </summary>
            Track = 1,
            /// <summary>
            /// 滑块
            /// </summary>
            Thumb = 2,
            /// <summary>
            /// 剪辑开始指示器
            /// </summary>
            StartCut = 4,
            /// <summary>
            /// 剪辑结束指示器
            /// </summary>
            EndCut = 8,
            /// <summary>
            /// 所有元素,相当于所有元素的组合：Track|Thumb|StartCut|EndCut
            /// </summary>
            All = 1 | 2 | 4 | 8,
        };
        #endregion

        #region 私有字段
        /// <summary>
        /// 包含皮肤信息
        /// </summary>
        GSmartSkinHelper skinHelper;

        /// <summary>
        /// 控件可视化样式
        /// </summary>
        ControlVisualStyles oldVisualStyle = ControlVisualStyles.None;
        /// <summary>
        /// 表示滑块的滑动方向
        /// </summary>
        private Orientation orientation;
        /// <summary>
        /// 刻度线位置风格
        /// </summary>
        private TickStyle tickStyle = TickStyle.BottomRight;
        /// <summary>
        /// 最小值
        /// </summary>
        private int minimum;
        /// <summary>
        /// 最大值
        /// </summary>
        private int maximum = 10;
        /// <summary>
        /// 移动的步长值
        /// </summary>
        private int smallChange = 1;
        /// <summary>
        /// pageup,pagedown,home,end键引起的步长值的变化量
        /// </summary>
        private int largeChange = 5;
        /// <summary>
        /// 表示滑块当前的位置
        /// </summary>
        private int value;
        /// <summary>
        /// 刻度的值
        /// </summary>
        private int tickFrequency = 1;
        /// <summary>
        /// 表示剪辑开始的值
        /// </summary>
        private int startCutValue;
        /// <summary>
        /// 表示剪辑结束的值
        /// </summary>
        private int endCutValue;
        /// <summary>
        /// 是否显示滑块,只用于贴图模式下
        /// </summary>
        private bool showThumb = true;
        /// <summary>
        /// 重新设置尺寸时需要重新定位的元素
        /// </summary>
        private GTrackBar.ElementType resizeType = GTrackBar.ElementType.All;
        /// <summary>
        /// 鼠标滚轮的累积滚动值
        /// </summary>
        private int cumulativeWheelData;
        /// <summary>
        /// 滑块连接线的颜色
        /// </summary>
        private Color cutLineColor = Color.Blue;
        /// <summary>
        /// 刻度线的颜色
        /// </summary>
        private Color tickColor = Color.Black;
        /// <summary>
        /// 剪辑指示器的颜色
        /// </summary>
        private Color cutRectColor = Color.Red;
        /// <summary>
        /// 指是否显示剪辑值
        /// </summary>
        private bool showCut;
        /// <summary>
        /// 刻度高度
        /// </summary>
        private int tickHeight = 4;
        /// <summary>
        /// 计时器，当鼠标按下并不放时用于向目的地定位
        /// </summary>
        System.Windows.Forms.Timer timer = null;
        /// <summary>
        /// 是否不停的增加value的值，只在timer执行的时候才起作用
        /// </summary>
        bool timerRaiseValue = false;
        /// <summary>
        /// 鼠标按下时，滑块是否一次性到位
        /// </summary>
        bool directLocate = false;
        /// <summary>
        /// 用来指示当前鼠标下的元素
        /// </summary>
        internal GTrackBar.ElementType hotType = GTrackBar.ElementType.None;
        /// <summary>
        /// 用来指示被鼠标按下的元素
        /// </summary>
        internal GTrackBar.ElementType pressedType = GTrackBar.ElementType.None;

        /// <summary>
        /// 核心区域，用于计算其它元素的坐标
        /// </summary>
        private Rectangle coreRect = Rectangle.Empty;
        /// <summary>
        /// 尺度条
        /// </summary>
        private Rectangle tickTopRect = Rectangle.Empty;
        /// <summary>
        /// 尺度条
        /// </summary>
        private Rectangle tickBottomRect = Rectangle.Empty;
        /// <summary>
        /// 轨迹条坐标
        /// </summary>
        private Rectangle trackRect = Rectangle.Empty;
        /// <summary>
        /// 滑块坐标
        /// </summary>
        private Rectangle thumbRect = Rectangle.Empty;
        /// <summary>
        /// 剪辑开始坐标
        /// </summary>
        private Rectangle startCutRect = Rectangle.Empty;
        /// <summary>
        /// 剪辑结束坐标
        /// </summary>
        private Rectangle endCutRect = Rectangle.Empty;
        /// <summary>
        /// 开始剪辑指示器的边距
        /// </summary>
        private Padding startCutPadding = Padding.Empty;
        /// <summary>
        /// 结束剪辑指示器的边距
        /// </summary>
        private Padding endCutPadding = Padding.Empty;

        /// <summary>
        /// 用于临时保存系数
        /// </summary>
        private double fg;
        #endregion

        #region 标准函数
        /// <summary>
        /// The skin helper is bound to this control under the DefaultSkin name. The timer is only
        /// created and wired here; OnMouseDown starts it when the track is pressed and DirectLocate
        /// is off, and OnMouseUp or OnMouseLeave stop it.
        /// </summary>
        public GTrackBar()
        {
            skinHelper = new GSmartSkinHelper(this, DefaultSkin);
            timer = new System.Windows.Forms.Timer();
            // Every 500 ms tick while the track is held calls PerformLargeChange, which moves the
            // value one more LargeChange step toward the cursor.
            timer.Interval = 500;
            timer.Tick += new EventHandler(timer_Tick);
        }
        /// <summary>
        /// 释放资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The skin helper is disposed on every call, but the timer is only disposed, and its
            // field cleared, when called with disposing set to true.
            skinHelper.Dispose();
            if (disposing && timer != null)
            {
                timer.Dispose();
                timer = null;
            }
            base.Dispose(disposing);
        }
        #endregion

        #region 鼠标事件函数
        /// <summary>
        /// 得到一个坐标点对应的值
        /// </summary>
        /// <param name="point">相对于客户区中的坐标点</param>
        /// <returns></returns>
        public int GetValueByPoint(Point point)
        {
            // Starts at minimum, so a vertical point exactly between the checked ranges, or a
            // horizontal point that falls through every branch, still yields minimum.
            int result = minimum;
            if (Orientation == Orientation.Horizontal)
            {
                // Horizontal mapping runs left to right. A point at or past the core's right edge
                // gives maximum, and a point at or before its left edge gives minimum. The core
                // rectangle reaches half a thumb width past each end of the track, so the extremes
                // are reached a little before the track ends.
                if (point.X >= coreRect.Right)//右边
                {
                    result = maximum;
                }
                else if (point.X <= coreRect.Left)//左边
                {
                    result = minimum;
                }
                else if (point.X < coreRect.Right && point.X > coreRect.Left)//鼠标在轨迹条中点击
                {
                    // Uses fg from the last CalcElementSize, which is the pixels per unit.
                    // Example: core Left 0, Width 101, range 0..10 gives fg = 100/10 = 10. A click
                    // at X = 47 gives dis = 4.7, which rounds to 5, so the value is 5 after being
                    // clamped to the range.
                    double dis = (point.X - coreRect.Left) / fg;
                    result = Math.Min((int)Math.Round(dis) + Minimum, maximum);
                    result = Math.Max(result, minimum);
                }

            }
            else
            {
                // Vertical mapping is inverted: the bottom of the core is minimum and the top is
                // maximum.
                if (point.Y >= coreRect.Bottom)
                {
                    result = minimum;
                }
                else if (point.Y <= coreRect.Top)
                {
                    result = maximum;
                }
                else if (point.Y > coreRect.Top && point.Y < coreRect.Bottom)
                {
                    // The distance is measured from the top and subtracted from maximum. Example:
                    // core Top 0, Height 101, range 0..10, fg 10. A click at Y = 29 gives dis =
                    // (29 + 1)/10 = 3, so the value is 10 - 3 = 7.
                    double dis = (point.Y - coreRect.Top + 1) / fg;
                    result = Math.Max(maximum - (int)Math.Round(dis), minimum);
                    result = Math.Min(maximum, result);
                }
            }
            return result;
        }
        /// <summary>
        /// 通过指定的坐标点确定是否是滑块控件上的元素点击
        /// </summary>
        /// <param name="point">相应于客户区的坐标点</param>
        /// <returns>如果点中了某个元素则返回，否则返回None</returns>
        public GTrackBar.ElementType HitTestElement(Point point)
        {
            // The thumb is tested first because it lies inside the core rectangle and must win
            // over Track. The cut markers sit outside the core, so they are only tested when the
            // point misses the core. If nothing matches, the result is None.
            GTrackBar.ElementType result = GTrackBar.ElementType.None;
            // When ShowThumb is false, the thumb cannot be hit and a click on it counts as a Track
            // hit.
            if (ShowThumb)
            {
                Rectangle tmpRect = ThumbRect;
                if (tmpRect.Contains(point))
                {
                    result = GTrackBar.ElementType.Thumb;
                    return result;
                }
            }
            Rectangle temp = CoreRect;
            if (temp.Contains(point))
            {
                result = ElementType.Track;
            }
            else
            {
                if (ShowCut)
                {
                    Rectangle tmpRect = StartCutRect;
                    if (tmpRect.Contains(point))
                    {
                        result = ElementType.StartCut;
                        return result;
                    }
                }
                if (ShowCut)
                {
                    if (EndCutRect.Contains(point))
                    {
                        result = ElementType.EndCut;
                    }
                }
            }
            return result;
        }
        ///<summary>
        ///处理鼠标滚轮事件
        ///</summary>
        protected override void OnMouseWheelHandler(HandledMouseEventArgs e)
        {
            // Does nothing, and skips the base call, when Shift or Alt is held, when any mouse
            // button is down, or when the system wheel setting is zero lines. The base handler
            // only runs when the event was already handled or the value logic ran.
            if (e.Handled == false)
            {
                //如果是shift或是alt组合键跳过
                if ((ModifierKeys & (Keys.Shift | Keys.Alt)) != 0)
                {
                    return;
                }
                if (MouseButtons != MouseButtons.None)
                {
                    return;
                }
                int wheelLines = SystemInformation.MouseWheelScrollLines;
                if (wheelLines == 0)
                {
                    return;
                }
                //记录当前转动的幅度
                this.cumulativeWheelData += e.Delta;
                // One wheel notch is 120 delta units. Partial deltas build up in
                // cumulativeWheelData, so fine-resolution wheels still move the value once the
                // total is large enough.
                float notches = ((float)this.cumulativeWheelData) / 120f;
                // A setting of -1 from SystemInformation means page scrolling. In that case one
                // notch moves by TickFrequency.
                if (wheelLines == -1)
                {
                    wheelLines = this.TickFrequency;
                }
                // Example: 3 lines per notch and delta 120 gives notches 1 and scrollAmount 3. The
                // value rises by 3, clamped to Maximum, and the subtraction removes 3 * 40 = 120,
                // leaving 0. With delta 40, notches is about 0.33, scrollAmount is 1, and 40 is
                // removed. A positive delta always raises the value, whatever the orientation.
                int scrollAmount = (int)(wheelLines * notches);
                if (scrollAmount != 0)
                {
                    if (scrollAmount > 0)
                    {
                        int step = scrollAmount;
                        ChangeValue(Math.Min(step + Value, Maximum));
                        //清空以便下次记录
                        cumulativeWheelData -= (int)(scrollAmount * (120f / ((float)wheelLines)));
                    }
                    else
                    {
                        int step = -scrollAmount;
                        // The negative case mirrors the positive one. The step is made positive
                        // and the value is clamped at Minimum. The subtraction uses the negative
                        // scrollAmount, so it adds back to the accumulator and cancels the
                        // consumed negative delta.
                        ChangeValue(Math.Max(Value - step, Minimum));
                        //清空以便下次记录
                        cumulativeWheelData -= (int)(scrollAmount * (120f / ((float)wheelLines)));
                    }
                }
            }
            base.OnMouseWheelHandler(e);
        }
        ///<summary>
        ///鼠标按下事件
        ///</summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Only the left button is handled. The order of tests matches HitTestElement: thumb
            // (if shown), then the core/track region, then the cut markers outside the core. The
            // first match records pressedType, which OnMouseMove and OnMouseUp use to drive
            // dragging and the matching button-up event.
            base.OnMouseDown(e);
            if (e.Button == MouseButtons.Left)
            {
                if (ShowThumb)
                {
                    Rectangle tmpRect = ThumbRect;
                    if (tmpRect.Contains(e.Location))
                    {
                        // Invalidates so the thumb is repainted in its pressed state before the
                        // ThumbButtonDown handlers run.
                        pressedType = GTrackBar.ElementType.Thumb;
                        this.Invalidate();
                        OnThumbButtonDown(EventArgs.Empty);
                        return;
                    }
                }
                Rectangle temp = CoreRect;
                if (temp.Contains(e.Location))
                {
                    pressedType = GTrackBar.ElementType.Track;
                    if (!directLocate)
                    {
                        // The direction is fixed at press time by comparing the current value with
                        // the value under the cursor. PerformLargeChange makes the first step at
                        // once, and the timer repeats it every 500 ms.
                        timerRaiseValue = Value < this.GetValueByPoint(e.Location);
                        PerformLargeChange();
                        timer.Start();
                    }
                    else
                    {
                        // With DirectLocate on, the thumb jumps straight to the clicked value and
                        // the timer is not started.
                        ChangeValue(GetValueByPoint(e.Location));
                    }
                    return;
                }
                else
                {
                    if (ShowCut)
                    {
                        Rectangle tempRect = StartCutRect;
                        if (tempRect.Contains(e.Location))
                        {
                            pressedType = GTrackBar.ElementType.StartCut;
                            // Pressing a cut marker only records it and raises the event. Moving
                            // the marker happens in OnMouseMove while the button stays down.
                            OnStartCutButtonDown(EventArgs.Empty);
                            return;
                        }
                    }
                    if (ShowCut)
                    {
                        if (EndCutRect.Contains(e.Location))
                        {
                            pressedType = GTrackBar.ElementType.EndCut;
                            OnEndCutButtonDown(EventArgs.Empty);
                        }
                    }
                }
            }
        }
        ///<summary>
        ///鼠标释放事件
        ///</summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Stops any auto-repeat, raises the button-up event for the element recorded at press
            // time, then clears pressedType. A Track press raises no up event. The repaint drops
            // any pressed look.
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Left)
            {
                if (timer.Enabled)
                    timer.Stop();
                switch (pressedType)
                {
                    case ElementType.Thumb:
                        OnThumbButtonUp(EventArgs.Empty);
                        break;
                    case ElementType.StartCut:
                        OnStartCutButtonUp(EventArgs.Empty);
                        break;
                    case ElementType.EndCut:
                        OnEndCutButtonUp(EventArgs.Empty);
                        break;
                    case ElementType.Track://如果是轨迹条则忽略
                        break;
                }
                pressedType = ElementType.None;
                this.Invalidate();
            }
        }
        ///<summary>
        ///鼠标离开时停止计时器
        ///</summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            // Leaving the control stops auto-repeat. pressedType is kept, so a drag that comes
            // back in while the button is still down goes on following the pointer.
            base.OnMouseLeave(e);
            if (timer.Enabled)
            {
                timer.Stop();
            }
        }
        ///<summary>
        ///鼠标移动事件
        ///</summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            // While an element is pressed, the pointer drives it. The thumb goes through
            // ChangeValue, so Scroll is raised. The cut markers go through their property setters,
            // which keep start at or below end and both within the range.
            base.OnMouseMove(e);
            switch (pressedType)
            {
                case ElementType.Thumb:
                    ChangeValue(GetValueByPoint(e.Location));
                    break;
                case ElementType.StartCut:
                    this.StartCutValue = GetValueByPoint(e.Location);
                    break;
                case ElementType.EndCut:
                    this.EndCutValue = GetValueByPoint(e.Location);
                    break;
                case ElementType.Track://如果是轨迹条则忽略
                    break;
            }
            // Hot tracking uses the stored rectangles. Only the rectangle of a newly hot element
            // is invalidated. Moving off every element repaints the whole control so the previous
            // hot element returns to its normal look.
            if (thumbRect.Contains(e.Location))
            {
                if (hotType != ElementType.Thumb)
                {
                    hotType = ElementType.Thumb;
                    Invalidate(thumbRect);
                }
            }
            else if (startCutRect.Contains(e.Location))
            {
                if (hotType != ElementType.StartCut)
                {
                    hotType = ElementType.StartCut;
                    Invalidate(startCutRect);
                }
            }
            else if (endCutRect.Contains(e.Location))
            {
                if (hotType != ElementType.EndCut)
                {
                    hotType = ElementType.EndCut;
                    Invalidate(endCutRect);
                }
            }
            else if (hotType != ElementType.None)
            {
                hotType = ElementType.None;
                Invalidate();
            }
        }
        /// <summary>
        /// Any combination with Alt is never treated as input, so menu access keys keep working.
        /// Page Up/Down (Prior/Next), Home, End and the four arrows are claimed as input, so they
        /// reach OnKeyDownHandler instead of moving focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            bool isInput = base.IsInputKey(keyData);
            if ((keyData & Keys.Alt) == Keys.Alt)
            {
                return false;
            }
            if (!isInput)
            {
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.Prior:
                    case Keys.Next:
                    case Keys.End:
                    case Keys.Home:
                    case Keys.Left:
                    case Keys.Up:
                    case Keys.Right:
                    case Keys.Down:
                        isInput = true;
                        break;
                }
            }
            return isInput;
        }
        ///<summary>
        ///hangdle key down
        ///</summary>
        protected override void OnKeyDownHandler(KeyEventArgs e)
        {
            // Each branch clamps to the range before calling ChangeValue, because the Value setter
            // throws for values outside minimum..maximum. The event is not marked handled here.
            if (!e.Handled)
            {
                switch ((e.KeyData & Keys.KeyCode))
                {
                    case Keys.Home:
                        this.ChangeValue(minimum);
                        break;
                    case Keys.End:
                        this.ChangeValue(maximum);
                        break;
                    // Page Up raises the value on a vertical bar, where maximum is at the top, but
                    // lowers it on a horizontal bar. Page Down does the opposite.
                    case Keys.Prior:
                        if (Orientation == Orientation.Vertical)
                        {
                            ChangeValue(Math.Min(Value + LargeChange, Maximum));
                        }
                        else
                        {
                            ChangeValue(Math.Max(Value - LargeChange, Minimum));
                        }
                        break;
                    case Keys.Next:
                        if (Orientation == Orientation.Vertical)
                        {
                            ChangeValue(Math.Max(Value - LargeChange, Minimum));
                        }
                        else
                        {
                            ChangeValue(Math.Min(Value + LargeChange, Maximum));
                        }
                        break;
                    // Arrow keys only act on their own axis. Up and Down are ignored on a
                    // horizontal bar, and Left and Right on a vertical one.
                    case Keys.Up:
                        if (Orientation == Orientation.Vertical)
                        {
                            ChangeValue(Math.Min(Value + SmallChange, Maximum));
                        }
                        break;
                    case Keys.Down:
                        if (Orientation == Orientation.Vertical)
                        {
                            ChangeValue(Math.Max(Value - SmallChange, Minimum));
                        }
                        break;
                    case Keys.Left:
                        if (Orientation == Orientation.Horizontal)
                        {
                            ChangeValue(Math.Max(Value - SmallChange, Minimum));
                        }
                        break;
                    case Keys.Right:
                        if (Orientation == Orientation.Horizontal)
                        {
                            ChangeValue(Math.Min(Value + SmallChange, Maximum));
                        }
                        break;
                }
            }
            base.OnKeyDownHandler(e);
        }
        #endregion

        #region 绘制相关函数
        /// <summary>
        /// 当控件的大小改变修改滑块的相关坐标
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            // The core rectangle, track and fg all depend on Width and Height, so every size
            // change rebuilds the whole layout.
            base.OnResize(e);
            this.ReCalcElement();
        }
        /// <summary>
        /// 首选尺度
        /// </summary>
        protected virtual int PreferredDimension
        {
            // Returns the cross-axis thickness used for auto sizing. When skinned, it is the far
            // edge of the core plus one pixel, plus the larger of the cut marker and the
            // bottom/right ticks (the cut marker counts only when ShowCut is on), plus the bottom
            // or right padding. It reads coreRect, so CalcElementSize must already have run.
            get
            {
                int result;
                if (VisualStyle == ControlVisualStyles.Skined)
                {
                    if (orientation == Orientation.Horizontal)
                    {
                        if (showCut)
                        {
                            result = Math.Max(this.coreRect.Bottom + 1 + this.GetCutSize().Height + GetPadding().Bottom,
                                this.coreRect.Bottom + 1 + (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.BottomRight ? GetTickHeight() : 0) + GetPadding().Bottom);
                        }
                        else
                        {
                            result = this.coreRect.Bottom + 1 + (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.BottomRight ? GetTickHeight() : 0) + GetPadding().Bottom;
                        }
                    }
                    else
                    {
                        if (showCut)
                        {
                            // A vertical bar rotates its cut markers, so the cut size's Height is
                            // their horizontal extent here.
                            result = Math.Max(this.coreRect.Right + 1 + this.GetCutSize().Height + GetPadding().Right,
                               this.coreRect.Right + 1 + (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.BottomRight ? GetTickHeight() : 0) + GetPadding().Right);
                        }
                        else
                        {
                            result = this.coreRect.Right + 1 + (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.BottomRight ? GetTickHeight() : 0) + GetPadding().Right;
                        }
                    }
                }
                else
                {
                    // Without a skin, the thickness is 8/3 of the scroll bar height. Example: 17
                    // gives 17 * 8 / 3 = 45 with integer division.
                    result = SystemInformation.HorizontalScrollBarHeight;
                    result = result * 8 / 3;
                }
                return result;
            }
        }
        /// <summary>
        /// 滑块的默认大小
        /// </summary>
        private static Size DefaultThumbSize
        {
            get
            {
                // Example: scroll bar height 16 gives length 16 * 4 / 3 = 21 and width 21 / 2 =
                // 10, made odd by OR 1 to give 11. An odd width lets the thumb center on a single
                // pixel.
                int scrollBarHeight = SystemInformation.HorizontalScrollBarHeight;
                int thumbLength = (scrollBarHeight * 4) / 3;
                int thumbWidth = (thumbLength / 2) | 1;
                return new Size(thumbWidth, thumbLength);
            }
        }
        /// <summary>
        /// 滑块轨迹条的默认边距
        /// </summary>
        private static Padding DefaultTrackBarMargin
        {
            get
            {
                // Each side gets 2 pixels plus the default thumb width. With a thumb width of 11,
                // that is 13 on every side.
                Size tempSize = GTrackBar.DefaultThumbSize;
                return new Padding(2 + GTrackBar.DefaultThumbSize.Width, 2 + GTrackBar.DefaultThumbSize.Width,
                    2 + GTrackBar.DefaultThumbSize.Width, 2 + GTrackBar.DefaultThumbSize.Width);
            }
        }
        ///<summary>
        ///处理引起边距改变的事件
        ///</summary>
        protected override void OnPaddingChanged(EventArgs e)
        {
            // With AutoSize on, AdjustSize is called, otherwise the layout is rebuilt directly,
            // because the padding shifts the core rectangle.
            base.OnPaddingChanged(e);
            if (AutoSize)
            {
                AdjustSize();
            }
            else
            {
                this.ReCalcElement();
            }
        }
        /// <summary>
        /// 控件尺寸设置函数
        /// </summary>
        protected override Size GetPreferredSizeCore(Size proposedSize)
        {
            // Only the cross-axis dimension comes from PreferredDimension. The length along the
            // slide axis keeps the current Width or Height, so auto sizing never stretches or
            // shrinks the bar along its slide axis.
            int res = this.PreferredDimension;
            if (orientation == Orientation.Horizontal)
            {
                proposedSize.Height = res;
                proposedSize.Width = Width;
                return proposedSize;
            }
            else
            {
                proposedSize.Width = res;
                proposedSize.Height = Height;
            }
            return proposedSize;
        }
        ///<summary>
        ///处理控件绘制
        ///</summary>
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            //如果可视化样式改变，重新设置尺寸和位置
            if (oldVisualStyle != VisualStyle)
            {
                // Element sizes depend on the style (skin part sizes, paddings, the ±1 track
                // nudge), so a change between skin, theme and default rebuilds every rectangle
                // before the first paint in the new style.
                oldVisualStyle = VisualStyle;
                CalcElementSize();
                resizeType = ElementType.All;
                ReLocatElement(ref resizeType);
                AdjustClientRect();
            }
            // The choice follows the same priority as VisualStyle: a valid skin, then system
            // visual styles, then the built-in default renderer.
            if (skinHelper.IsSkinValid)
            {
                this.DrawSkin(e);
            }
            else
            {
                if (Application.RenderWithVisualStyles)
                {
                    DrawTheme(e);
                }
                else
                {
                    DrawDefault(e);
                }
            }
            //绘制焦点指示
            if (Focused && ShowFocusCues)
            {
                 //绘制焦点指示的矩形必须在控件之内
                Rectangle cliRect = ClientRectangle;
                // Shrinks the client rectangle by 3 pixels on each side so the focus rectangle is
                // drawn wholly inside the control.
                cliRect.Inflate(-3, -3);
                GControlPaint.DrawFocusRectangle(e.WinGraphics, cliRect);
            }
        }

        /// <summary>
        /// 绘制皮肤样式的控件
        /// </summary>
        private void DrawSkin(SkinPaintEventArgs e)
        {
            // Skin part 0 is the track. State 1 paints the part below the thumb and state 0 the
            // rest. At maximum the whole track uses state 1, and at minimum the whole track uses
            // state 0.
            SkinItemPart trackPart = skinHelper.LoadSkinPart(0);
            if (trackPart != null)
            {
                if (value == maximum)
                {
                    SkinItemState selectedStat = trackPart.GetSkinState(1);
                    if (selectedStat != null)
                        selectedStat.Draw(e.WinGraphics, trackRect);
                }
                else if (value == minimum)
                {
                    SkinItemState normalState = trackPart.GetSkinState(0);
                    if (normalState != null)
                        normalState.Draw(e.WinGraphics, trackRect);
                }
                else
                {
                    if (this.Orientation == Orientation.Horizontal)
                    {
                        // The filled part runs from the track's left edge to the thumb's center.
                        // Example: track X 10, Width 100, thumb X 55, Width 10 gives a filled
                        // width of 55 - 10 + 5 = 50, covering 10..60. The normal part covers
                        // 60..110.
                        Rectangle tmpRect = new Rectangle(trackRect.X, trackRect.Y, thumbRect.X - trackRect.X + thumbRect.Width / 2, trackRect.Height);
                        SkinItemState state = trackPart.GetSkinState(1);
                        if (state != null)
                            state.Draw(e.WinGraphics, tmpRect);
                        SkinItemState normalState = trackPart.GetSkinState(0);
                        if (normalState != null)
                            normalState.Draw(e.WinGraphics, new Rectangle(tmpRect.Right, trackRect.Y, trackRect.Width - tmpRect.Width, trackRect.Height));
                    }
                    else
                    {
                        // Vertical values rise upward, so the filled part runs from the thumb's
                        // center down to the track's bottom, and the normal part fills the space
                        // above it.
                        Rectangle tmpRect = new Rectangle(trackRect.X, thumbRect.Top + thumbRect.Height / 2, trackRect.Width, trackRect.Bottom - (thumbRect.Top + thumbRect.Height / 2));
                        SkinItemState selectedStat = trackPart.GetSkinState(1);
                        if (selectedStat != null)
                            selectedStat.Draw(e.WinGraphics, tmpRect);
                        SkinItemState normalState = trackPart.GetSkinState(0);
                        if (normalState != null)
                            normalState.Draw(e.WinGraphics, new Rectangle(trackRect.X, trackRect.Y, trackRect.Width, trackRect.Height - tmpRect.Height));
                    }
                }
            }
            // Tick marks are drawn with the custom renderer on the device context, in TickColor.
            // Maximum - minimum is passed as the span, together with TickFrequency. An empty tick
            // rectangle, set by CalcElementSize for a side the TickStyle leaves out, skips that
            // side.
            if (this.Orientation == Orientation.Horizontal)
            {
                Rectangle tmpRect = TickTopRect;
                if (!tmpRect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawHorizontalTicks(e.DC, TickTopRect, Maximum - minimum, tickFrequency, true, tickColor);
                }
                tmpRect = TickBottonRect;
                if (!tmpRect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawHorizontalTicks(e.DC, tickBottomRect, Maximum - minimum, tickFrequency, false, tickColor);
                }
            }
            else
            {
                Rectangle tmpRect = TickTopRect;
                if (!tmpRect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawVerticalTicks(e.DC, TickTopRect, Maximum - minimum, tickFrequency, true, tickColor);
                }
                tmpRect = TickBottonRect;
                if (!tmpRect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawVerticalTicks(e.DC, tickBottomRect, Maximum - minimum, tickFrequency, false, tickColor);
                }
            }

            // Skin part 1 is the thumb. Its state image is chosen from GetStateIndex: 0 normal, 1
            // hot, 2 pressed, 3 disabled.
            SkinItemPart thumbPart = skinHelper.LoadSkinPart(1);
            if (showThumb && thumbPart != null)
            {
                SkinItemState thumbState = thumbPart.GetSkinState(GetStateIndex(ElementType.Thumb));
                if (thumbState != null)
                    thumbState.Draw(e.WinGraphics, thumbRect);
            }
            if (showCut)
            {
                // Skin parts 2 and 3 are the start and end cut markers. Each picks its state image
                // from its own hot/pressed state.
                SkinItemPart startCutPart = skinHelper.LoadSkinPart(2);
                if (startCutPart != null)
                {
                    SkinItemState startCutState = startCutPart.GetSkinState(GetStateIndex(ElementType.StartCut));
                    if (startCutState != null)
                        startCutState.Draw(e.WinGraphics, startCutRect);
                }
                SkinItemPart endCutPart = skinHelper.LoadSkinPart(3);
                if (endCutPart != null)
                {
                    SkinItemState state = endCutPart.GetSkinState(GetStateIndex(ElementType.EndCut));
                    if (state != null)
                        state.Draw(e.WinGraphics, endCutRect);
                }
                // The connecting line is only drawn when the two cut values differ, so equal
                // values show only the markers.
                if (startCutValue != endCutValue)
                {
                    using (WindowsPen pen = new WindowsPen(e.DC, cutLineColor))
                    {
                        if (orientation == Orientation.Horizontal)
                        {
                            // Horizontal: runs from the start marker's right edge to the end
                            // marker's left edge, at the start marker's vertical middle.
                            e.WinGraphics.DrawLine(pen, StartCutRect.Right, StartCutRect.Top + StartCutRect.Height / 2, EndCutRect.Left, StartCutRect.Top + StartCutRect.Height / 2);
                        }
                        else
                        {
                            // Vertical: runs from the start marker's top center to the end
                            // marker's bottom center. The end marker sits higher because values
                            // increase upward.
                            e.WinGraphics.DrawLine(pen, StartCutRect.Left + StartCutRect.Width / 2, StartCutRect.Top, EndCutRect.Left + EndCutRect.Width / 2, EndCutRect.Bottom);

                        }
                    }
                }
            }
        }

        /// <summary>
        /// 绘制主题样式控件
        /// </summary>
        private void DrawTheme(SkinPaintEventArgs e)
        {
            //绘制控件
            if (this.Orientation == Orientation.Horizontal)
            {
                // Uses the system TrackBarRenderer. Tick marks use an etched edge style. The thumb
                // shape depends on TickStyle: pointing down (or right) for None and BottomRight,
                // up (or left) for TopLeft, and a plain rectangle for Both.
                TrackBarRenderer.DrawHorizontalTrack(e.WinGraphics, TrackRect);
                Rectangle rect = TickTopRect;
                if (!rect.IsEmpty)
                {
                    TrackBarRenderer.DrawHorizontalTicks(e.WinGraphics, TickTopRect, this.maximum - this.minimum, this.tickFrequency, true, EdgeStyle.Etched);
                }
                rect = TickBottonRect;
                if (!rect.IsEmpty)
                {
                    TrackBarRenderer.DrawHorizontalTicks(e.WinGraphics, TickBottonRect, this.maximum - this.minimum, this.tickFrequency, false, EdgeStyle.Etched);
                }
                switch (this.TickStyle)
                {
                    case TickStyle.None:
                    case TickStyle.BottomRight:
                        TrackBarRenderer.DrawBottomPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.TopLeft:
                        TrackBarRenderer.DrawTopPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.Both:
                        TrackBarRenderer.DrawHorizontalThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                }
            }
            else
            {
                TrackBarRenderer.DrawVerticalTrack(e.WinGraphics, TrackRect);
                Rectangle rect = TickTopRect;
                if (!rect.IsEmpty)
                {
                    TrackBarRenderer.DrawVerticalTicks(e.WinGraphics, tickTopRect, this.maximum - this.minimum, this.tickFrequency, true, EdgeStyle.Etched);
                }
                if (!TickBottonRect.IsEmpty)
                {
                    TrackBarRenderer.DrawVerticalTicks(e.WinGraphics, tickBottomRect, this.maximum - this.minimum, this.tickFrequency, false, EdgeStyle.Etched);
                }
                switch (this.TickStyle)
                {
                    case TickStyle.None:
                    case TickStyle.BottomRight:
                        TrackBarRenderer.DrawRightPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.TopLeft:
                        TrackBarRenderer.DrawLeftPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.Both:
                        TrackBarRenderer.DrawVerticalThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                }
            }
            //绘制剪辑定位点
            if (showCut)
            {
                // Themed and default modes share one cut drawing routine, because neither renderer
                // has cut markers.
                this.DrawDefaultAndThemeCutArea(e, this.Orientation);
            }
        }
        /// <summary>
        /// Mirrors DrawTheme, but with the project's TrackBarDefaultRenderer and no tick color, for
        /// systems without visual styles.
        /// </summary>
        private void DrawDefault(SkinPaintEventArgs e)
        {
            if (this.Orientation == Orientation.Horizontal)
            {
                TrackBarDefaultRenderer.DrawHorizontalTrack(e.WinGraphics, TrackRect);
                Rectangle rect = TickTopRect;
                if (!rect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawHorizontalTicks(e.DC, TickTopRect, this.Maximum - this.minimum, this.tickFrequency, true);
                }
                rect = TickBottonRect;
                if (!rect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawHorizontalTicks(e.DC, TickBottonRect, this.Maximum - this.minimum, this.tickFrequency, false);
                }
                switch (this.TickStyle)
                {
                    case TickStyle.None:
                    case TickStyle.BottomRight:
                        TrackBarDefaultRenderer.DrawBottomPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.TopLeft:
                        TrackBarDefaultRenderer.DrawTopPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.Both:
                        TrackBarDefaultRenderer.DrawHorizontalThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                }
            }
            else
            {
                TrackBarDefaultRenderer.DrawVerticalTrack(e.DC, TrackRect);
                Rectangle rect = TickTopRect;
                if (!rect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawVerticalTicks(e.DC, tickTopRect, this.Maximum - this.minimum, this.tickFrequency, true);
                }
                if (!TickBottonRect.IsEmpty)
                {
                    TrackBarDefaultRenderer.DrawVerticalTicks(e.DC, tickBottomRect, Maximum - this.minimum, this.tickFrequency, false);
                }
                switch (this.TickStyle)
                {
                    case TickStyle.None:
                    case TickStyle.BottomRight:
                        TrackBarDefaultRenderer.DrawRightPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.TopLeft:
                        TrackBarDefaultRenderer.DrawLeftPointingThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                    case TickStyle.Both:
                        TrackBarDefaultRenderer.DrawVerticalThumb(e.WinGraphics, ThumbRect, this.GetState(ElementType.Thumb));
                        break;
                }
            }
            //绘制剪辑定位点
            if (showCut)
            {
                this.DrawDefaultAndThemeCutArea(e, Orientation);
            }
        }

        /// <summary>
        /// Outlines both cut markers in red, then joins them with a line in CutRangeColor when the
        /// values differ. The vertical line is drawn at the start marker's horizontal center, from
        /// its top to the end marker's bottom.
        /// </summary>
        private void DrawDefaultAndThemeCutArea(SkinPaintEventArgs e, Orientation orientation)
        {
            if (orientation == Orientation.Horizontal)
            {
                using (WindowsPen pen = new WindowsPen(e.DC, Color.Red))
                {
                    e.WinGraphics.DrawRectangle(pen, StartCutRect);
                    e.WinGraphics.DrawRectangle(pen, EndCutRect);
                }
                if (startCutValue != endCutValue)
                {
                    using (WindowsPen pen = new WindowsPen(e.DC, cutLineColor))
                    {
                        e.WinGraphics.DrawLine(pen, StartCutRect.Right, StartCutRect.Top + StartCutRect.Height / 2, EndCutRect.Left, StartCutRect.Top + StartCutRect.Height / 2);
                    }
                }
            }
            else
            {
                using (WindowsPen pen = new WindowsPen(e.DC, Color.Red))
                {
                    e.WinGraphics.DrawRectangle(pen, StartCutRect);
                    e.WinGraphics.DrawRectangle(pen, EndCutRect);
                }
                if (startCutValue != endCutValue)
                {
                    using (WindowsPen pen = new WindowsPen(e.DC, cutLineColor))
                    {
                        e.WinGraphics.DrawLine(pen, StartCutRect.Left + StartCutRect.Width / 2, StartCutRect.Top, StartCutRect.Left + StartCutRect.Width / 2, EndCutRect.Bottom);
                    }
                }
            }
        }

        /// <summary>
        /// 皮肤改变获受控件变坏大时重新计算控件内部元素的位置
        /// </summary>
        public void OnSkinChanged()
        {
            // Rebuilds the layout from the new skin's part sizes, clears the helper's cached
            // images, and repaints.
            ReCalcElement();
            skinHelper.ClearCache();//清空图片
            Invalidate();
        }
        #endregion

        #region 事件函数
        /// <summary>
        /// Raised only by ChangeValue, which means by mouse, wheel, keyboard and timer changes.
        /// Setting Value in code raises ValueChanged but not Scroll.
        /// </summary>
        protected virtual void OnScroll(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_SCROLL];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised by the Value setter for every actual change, whether from the user or from code.
        /// For user changes it runs before Scroll.
        /// </summary>
        protected virtual void OnValueChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_VALUECHANGED];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised by the StartCutValue setter after the start marker has been repositioned.
        /// </summary>
        protected virtual void OnStartValueChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_STARTVALUECHANGED];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised by the EndCutValue setter after the end marker has been repositioned.
        /// </summary>
        protected virtual void OnEndValueChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_ENDVALUECHANGED];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised from OnMouseDown when the left button presses the start marker while ShowCut is
        /// on.
        /// </summary>
        protected virtual void OnStartCutButtonDown(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_STARTCUTBUTTONDOWN];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised from OnMouseUp when the press that ends had started on the start marker.
        /// </summary>
        protected virtual void OnStartCutButtonUp(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_STARTCUTBUTTONUP];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised from OnMouseDown when the left button presses the end marker.
        /// </summary>
        protected virtual void OnEndCutButtonDown(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_ENDCUTBUTTONDOWN];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised from OnMouseUp when the press that ends had started on the end marker.
        /// </summary>
        protected virtual void OnEndCutButtonUp(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_ENDCUTBUTTONUP];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised from OnMouseDown when the left button presses the visible thumb.
        /// </summary>
        protected virtual void OnThumbButtonDown(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_THUMBBUTTONDOWN];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Raised from OnMouseUp when the press that ends had started on the thumb.
        /// </summary>
        protected virtual void OnThumbButtonUp(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_THUMBBUTTONUP];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        #endregion

        #region 辅助函数
        /// <summary>
        /// 返回状态值，用来指示滑块的状态
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private TrackBarThumbState GetState(ElementType element)
        {
            // The thumb in skinned or themed mode takes the first branch, which shows a pressed
            // thumb as Normal and a focused control as Hot. The thumb in default mode, and both
            // cut markers in every mode, take the second branch, which maps pressed to Pressed and
            // hot to Hot. A disabled control always gives Disabled.
            if (VisualStyle != ControlVisualStyles.Default && element == ElementType.Thumb)
            {
                if (this.Enabled)
                {
                    if (pressedType == element)
                        return TrackBarThumbState.Normal;
                    if (this.hotType == element)
                        return TrackBarThumbState.Hot;
                    if (this.Focused)
                        return TrackBarThumbState.Hot;
                    return TrackBarThumbState.Normal;
                }
                return TrackBarThumbState.Disabled;
            }
            else
            {
                if (this.Enabled)
                {
                    if (pressedType == element)
                        return TrackBarThumbState.Pressed;
                    if (this.hotType == element)
                        return TrackBarThumbState.Hot;
                    return TrackBarThumbState.Normal;
                }
                return TrackBarThumbState.Disabled;
            }
        }

        /// <summary>
        /// Turns the state into the skin state index used by GetSkinState: Normal 0, Hot 1, Pressed
        /// 2, Disabled 3. Any other state stays 0.
        /// </summary>
        private int GetStateIndex(GTrackBar.ElementType element)
        {
            TrackBarThumbState state = GetState(element);
            int index = 0;
            switch (state)
            {
                case TrackBarThumbState.Normal:
                    index = 0;
                    break;
                case TrackBarThumbState.Hot:
                    index = 1;
                    break;
                case TrackBarThumbState.Pressed:
                    index = 2;
                    break;
                case TrackBarThumbState.Disabled:
                    index = 3;
                    break;
            }
            return index;
        }
        /// <summary>
        /// 重定位所有元素的位置
        /// </summary>
        internal void ReLocatElement()
        {
            // Convenience overload that repositions the thumb and both cut markers.
            ElementType type = ElementType.All;
            ReLocatElement(ref type);
        }
        /// <summary>
        /// 当改变了滑块的位置或是剪辑指示器的位置后需要调用此方法重定位元素位置
        /// </summary>
        internal void ReLocatElement(ref ElementType type)
        {
            // Only the X (or Y) of each rectangle changes here. Widths, heights and the cross-axis
            // position come from CalcElementSize, so that must run first. resizeType starts as All
            // and is only ever set to All or ORed with a flag, so the callers in this class
            // reposition every element.
            if ((type & ElementType.Thumb) == ElementType.Thumb)//滑块
            {
                if (this.Orientation == Orientation.Horizontal)
                {
                    // Centers the thumb on the proportional point of the track. Example: track
                    // Left 10, Width 100, thumb Width 10, range 0..10, value 3 gives X = 10 - 5 +
                    // 30 = 35, so the thumb center is at 40.
                    thumbRect.X = trackRect.Left - thumbRect.Width / 2 + (int)Math.Round((double)trackRect.Width * (double)(this.value - this.minimum) / (this.maximum - this.minimum));
                }
                else
                {
                    // Vertical values grow upward, so the offset is subtracted from the track's
                    // bottom, and the thumb is centered on that point.
                    thumbRect.Y = trackRect.Bottom - thumbRect.Height / 2 - (int)Math.Round((double)trackRect.Height * (double)(this.value - this.minimum) / (this.maximum - this.minimum));
                }
            }
            if ((type & ElementType.StartCut) == ElementType.StartCut)//左剪辑指示器
            {
                if (this.Orientation == Orientation.Horizontal)
                {
                    // The local fg spreads the range over the whole control width, less the marker
                    // width and the skin padding. This is a different scale from the thumb, which
                    // uses the track. Example: Width 200, marker 12, no padding, range 0..10 gives
                    // fg 18.8, so a start value of 5 puts the marker at X = 94.
                    double fg = (double)(this.Width - startCutRect.Width - startCutPadding.Horizontal) / (double)(this.maximum - this.minimum);
                    startCutRect.X = startCutPadding.Left + (int)Math.Round((startCutValue - minimum) * fg);
                }
                else
                {
                    double fg = (double)(this.Height - this.startCutRect.Height - this.startCutPadding.Vertical) / (double)(this.maximum - this.minimum);
                    // Vertical: measured up from the bottom edge, less the bottom padding and the
                    // marker height, so minimum puts the marker at the bottom.
                    startCutRect.Y = this.Height - startCutPadding.Bottom - startCutRect.Height - (int)(Math.Round(startCutValue - (double)this.minimum) * fg);
                }
            }
            //右剪辑指示器
            if ((type & ElementType.EndCut) == ElementType.EndCut)
            {
                if (this.Orientation == Orientation.Horizontal)
                {
                    // The end marker uses the same scale, but with endCutPadding and the start
                    // marker's width and height.
                    double fg = (double)(this.Width - this.startCutRect.Width - this.endCutPadding.Horizontal) / (double)(this.maximum - this.minimum);
                    endCutRect.X = endCutPadding.Left + (int)(Math.Round(endCutValue - (double)this.minimum) * fg);
                }
                else
                {
                    double fg = (double)(this.Height - this.startCutRect.Height - this.endCutPadding.Vertical) / (double)(this.maximum - this.minimum);
                    endCutRect.Y = this.Height - endCutPadding.Bottom - startCutRect.Height - (int)(Math.Round(endCutValue - (double)this.minimum) * fg);
                }
            }
        }
        /// <summary>
        /// 重新计算控件中各项元素并且进行定位
        /// </summary>
        private void ReCalcElement()
        {
            // Sizes must be computed before positions, because ReLocatElement reads trackRect, the
            // thumb size and the cut paddings set by CalcElementSize.
            CalcElementSize();
            resizeType = GTrackBar.ElementType.All;
            ReLocatElement(ref resizeType);
        }
        /// <summary>
        /// 计算控件中各项元素的大小
        /// </summary>
        private void CalcElementSize()
        {
            // GetCutSize and GetEndCutSize also reset and fill startCutPadding and endCutPadding,
            // which ReLocatElement reads later.
            Size thumbSize = GetThumbSize();
            Padding padding = GetPadding();
            int tickHeight = GetTickHeight();//获得刻度的高度
            Size trackSize = GetTrackSize();
            Size cutSize = GetCutSize();
            Size endCutSize = GetEndCutSize();
            //计算滑块轨迹条与刻度条的坐标
            if (this.Orientation == Orientation.Horizontal)
            {
                // The core rectangle reaches half a thumb past the padding on each side, so a
                // thumb centered on either end of the track stays inside it. When ticks are on
                // top, it moves down by the tick height plus 4 pixels.
                coreRect = new Rectangle
                    (
                        padding.Left - thumbSize.Width / 2,
                        (this.tickStyle == TickStyle.TopLeft || this.tickStyle == TickStyle.Both) ? padding.Top + tickHeight + 4 : padding.Top,
                        this.Width - padding.Horizontal + thumbSize.Width,
                        thumbSize.Height
                    );
                // The track is inset by half a thumb on each side and centered across the core.
                // Outside skin mode, it is nudged 1 pixel down, or 1 pixel up with ticks on both
                // sides. Example: Width 104, padding 13, thumb width 11 gives a core at X 8, Width
                // 89, and a track at X 13, Width 78.
                trackRect = new Rectangle
                    (
                        coreRect.X + thumbSize.Width / 2,
                        coreRect.Y + (coreRect.Height - trackSize.Height) / 2
                        + (VisualStyle == ControlVisualStyles.Skined ? 0 : (tickStyle == TickStyle.Both ? -1 : + 1)),
                        coreRect.Width - thumbSize.Width,
                        trackSize.Height
                    );
                // Tick rectangles sit 1 pixel outside the track. A side the TickStyle leaves out
                // is set to Empty, which the painters use to skip it.
                tickBottomRect = (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.BottomRight) ?
                    new Rectangle(trackRect.Left, trackRect.Bottom + 1, trackRect.Width, tickHeight) : Rectangle.Empty;
                tickTopRect = (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.TopLeft) ?
                    new Rectangle(trackRect.Left, trackRect.Top - 1 - tickHeight, trackRect.Width, tickHeight) : Rectangle.Empty;
                // Horizontal cut markers sit just below the core, the start one left of the core
                // and the end one at its right edge. ReLocatElement later overwrites their X from
                // their values.
                startCutRect = new Rectangle(new Point(coreRect.Left - cutSize.Width, coreRect.Bottom + 1), cutSize);
                endCutRect = new Rectangle(new Point(coreRect.Right, coreRect.Bottom + 1), endCutSize);
                // The thumb keeps its previous X, which ReLocatElement recomputes. Only its Y and
                // size are set here.
                thumbRect = new Rectangle(new Point(thumbRect.X, coreRect.Top), thumbSize);

                // The pixels-per-unit factor read by GetValueByPoint. With the core Width 89 above
                // and range 0..10, fg = 88/10 = 8.8.
                fg = (coreRect.Width - 1.0) / (Maximum - Minimum);
            }
            else
            {
                // Vertical layout mirrors the horizontal one. The core reaches half a thumb height
                // past the top and bottom padding, and moves right when ticks are on the left.
                coreRect = new Rectangle
                    (
                        (this.tickStyle == TickStyle.TopLeft || this.tickStyle == TickStyle.Both) ? padding.Left + tickHeight + 4 : padding.Left,
                        padding.Top - thumbSize.Height / 2,
                        thumbSize.Width,
                        Height - padding.Vertical + thumbSize.Height
                    );
                trackRect = new Rectangle
                    (
                        coreRect.Left + (coreRect.Width - trackSize.Width) / 2
                        + (VisualStyle == ControlVisualStyles.Skined ? 0 : (this.tickStyle == TickStyle.Both ? 1 : -1)),
                        coreRect.Y + thumbSize.Height / 2,
                        trackSize.Width,
                        coreRect.Height - thumbSize.Height
                    );
                tickBottomRect = (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.BottomRight) ?
                    new Rectangle(trackRect.Right + 1, trackRect.Top, tickHeight, trackRect.Height) : Rectangle.Empty;
                tickTopRect = (this.tickStyle == TickStyle.Both || this.tickStyle == TickStyle.TopLeft) ?
                    new Rectangle(trackRect.Left - 1 - tickHeight, trackRect.Top, tickHeight, trackRect.Height) : Rectangle.Empty;
                // Vertical cut markers and the thumb swap width and height, so sizes given for the
                // horizontal look are rotated. The start marker goes below the core and the end
                // marker above it, both just to its right.
                startCutRect = new Rectangle(new Point(coreRect.Right + 1, coreRect.Bottom), new Size(cutSize.Height, cutSize.Width));
                endCutRect = new Rectangle(new Point(coreRect.Right + 1, coreRect.Top - cutSize.Width), new Size(cutSize.Height, cutSize.Width));
                thumbRect = new Rectangle(new Point(coreRect.Left, thumbRect.Y), new Size(thumbSize.Height, thumbSize.Width));

                fg = (coreRect.Height - 1.0) / (Maximum - Minimum);
            }
        }
        /// <summary>
        /// 获得开始剪辑指示器的尺寸
        /// </summary>
        private Size GetCutSize()
        {
            // Resets the start padding first, so a style without a usable skin part leaves no
            // padding behind. Skin part 2 supplies its padding and DisplaySize, falling back to
            // its image size when DisplaySize is empty. Otherwise the size is 12 × 12.
            startCutPadding = Padding.Empty;
            if (VisualStyle == ControlVisualStyles.Skined)
            {
                SkinItemPart part = skinHelper.LoadSkinPart(2);
                if (part != null && part.Enabled)
                {
                    startCutPadding = part.Position.DisplayPadding;
                    Size size = part.Position.DisplaySize;
                    if (!size.IsEmpty)
                    { return size; }
                    else
                    { return part.SkinSize; }
                }
                else
                {
                    return GTrackBar.DefaultCutSize;
                }
            }
            else
            {
                return GTrackBar.DefaultCutSize;
            }
        }
        /// <summary>
        /// 获得结束剪辑指示器的尺寸
        /// </summary>
        private Size GetEndCutSize()
        {
            // Works the same way for the end marker, using skin part 3 and endCutPadding.
            endCutPadding = Padding.Empty;
            if (this.VisualStyle == ControlVisualStyles.Skined)
            {
                SkinItemPart part = skinHelper.LoadSkinPart(3);
                if (part != null && part.Enabled)
                {
                    endCutPadding = part.Position.DisplayPadding;

                    Size size = part.Position.DisplaySize;
                    if (!size.IsEmpty)
                    { return size; }
                    else
                    { return part.SkinSize; }
                }
            }
            return GTrackBar.DefaultCutSize;
        }
        /// <summary>
        /// 获得轨迹条的尺寸
        /// </summary>
        private Size GetTrackSize()
        {
            // Skin part 0 gives the track size: DisplaySize when its Position.Size is non-empty,
            // otherwise the image size. Without a usable part, the track is 4 × 4.
            if (VisualStyle == ControlVisualStyles.Skined)
            {
                SkinItemPart part = skinHelper.LoadSkinPart(0);
                if (part != null && part.Enabled)
                {
                    if (!part.Position.Size.IsEmpty)
                    {
                        return part.Position.DisplaySize;
                    }
                    else
                    {
                        return part.SkinSize;
                    }
                }
            }
            return new Size(DefaultTrackHeight, DefaultTrackHeight);
        }
        /// <summary>
        /// 获得刻度的尺寸
        /// </summary>
        private int GetTickHeight()
        {
            // The TickHeight property only affects the skinned layout. The other styles always use
            // 4.
            if (VisualStyle == ControlVisualStyles.Skined)
            {
                return tickHeight;
            }
            return DefaultTickHeight;
        }
        /// <summary>
        /// 这里不建议使用滑块轨迹条的边距作为控件的边距，因为当使用主题时会出现问题，
        /// 使用滑块轨迹条的边距与控件的边距的偏移值作为控件的边距比较合适
        /// </summary>
        private Padding GetPadding()
        {
            // In skin mode, the track part's display padding is used when its position is valid,
            // otherwise the control's own Padding. Themed and default modes ignore Padding and use
            // the margin derived from the thumb size.
            if (VisualStyle == ControlVisualStyles.Skined)
            {
                SkinItemPart part = skinHelper.LoadSkinPart(0);
                if (part != null && part.Position.IsValid)
                    return part.Position.DisplayPadding;
                return this.Padding;
            }
            return DefaultTrackBarMargin;
        }
        /// <summary>
        /// 获得滑块的边距大小
        /// </summary>
        private Padding GetThumbPadding()
        {
            // Same lookup as GetPadding, but taken from the thumb's skin part 1.
            if (VisualStyle == ControlVisualStyles.Skined)
            {
                SkinItemPart part = skinHelper.LoadSkinPart(1);
                if (part != null && part.Position.IsValid)
                    return part.Position.DisplayPadding;
                return this.Padding;
            }
            return DefaultTrackBarMargin;
        }
        /// <summary>
        /// 获得滑块的大小
        /// </summary>
        private Size GetThumbSize()
        {
            // Skin part 1 gives the thumb size, falling back to its image size when DisplaySize is
            // empty. The other styles use the size derived from the scroll bar height.
            if (VisualStyle == ControlVisualStyles.Skined)
            {
                SkinItemPart part = skinHelper.LoadSkinPart(1);
                if (part != null && part.Enabled)
                {
                    Size size = part.Position.DisplaySize;
                    if(size.IsEmpty)
                    {
                        return part.SkinSize;
                    }
                    return size;
                }
            }
            return DefaultThumbSize;
        }
        /// <summary>
        /// 设定滑块值的范围
        /// </summary>
        /// <param name="minValue">最小值</param>
        /// <param name="maxValue">最大值</param>
        private void SetRange(int minValue, int maxValue)
        {
            // Does nothing when both bounds are unchanged. An inverted pair is collapsed by
            // raising the maximum to the minimum. The value and both cut values are then clamped
            // by writing the fields directly, so no ValueChanged or cut events fire. Example:
            // range 0..10, value 8, Maximum set to 5 leaves value 5 with no event.
            if (this.minimum != minValue || this.maximum != maxValue)
            {
                if (minValue > maxValue)
                {
                    maxValue = minValue;
                }
                minimum = minValue;
                maximum = maxValue;
                if (this.value < minimum)
                {
                    value = minimum;
                }
                if (this.value > maximum)
                {
                    value = maximum;
                }
                if (endCutValue < minimum)
                {
                    endCutValue = minimum;
                }
                if (endCutValue > maximum)
                {
                    endCutValue = maximum;
                }
                if (startCutValue < minimum)
                {
                    startCutValue = minimum;
                }
                if (startCutValue > maximum)
                {
                    startCutValue = maximum;
                }
                // The range changes fg and every position, so the whole layout is rebuilt.
                ReCalcElement();
                Invalidate();
            }
        }
        /// <summary>
        /// Each tick repeats the step made at mouse-down, until OnMouseUp or OnMouseLeave stops the
        /// timer.
        /// </summary>
        void timer_Tick(object sender, EventArgs e)
        {
            PerformLargeChange();
        }
        private void PerformLargeChange()
        {
            // Reads the cursor's screen position through Win32 and subtracts the control's screen
            // origin to get client coordinates. The cursor's current position is used rather than
            // the press point, so the target follows the cursor while the button is held.
            Win32NativeMethods.POINT pos = new Win32NativeMethods.POINT();
            Win32NativeMethods.GetCursorPos(pos);
            //一下处理是为了转换为控件内部的坐标
            Point location = new Point(pos.x, pos.y);
            Point tmpLoc = PointToScreen(Point.Empty);
            location.Offset(-tmpLoc.X, -tmpLoc.Y);
            int val = this.GetValueByPoint(location);
            //求得改变参考点后的值的变化情况
            if (timerRaiseValue)
            {
                int v = Math.Min(Value + LargeChange, Maximum);
                if (v <= val)
                {
                    ChangeValue(v);
                }
                else
                {
                    ChangeValue(val);
                }
            }
            else
            {
                // The lowering direction mirrors this, clamped at Minimum, and stops at the cursor
                // value.
                int v = Math.Max(Value - LargeChange, Minimum);
                if (v >= val)
                {
                    ChangeValue(v);
                }
                else
                {
                    ChangeValue(val);
                }
            }
        }
        /// <summary>
        /// Only acts on a real change. It sets Value, which relocates the thumb and raises
        /// ValueChanged, then raises Scroll. Callers must pass a value inside the range, because
        /// the Value setter throws otherwise.
        /// </summary>
        private void ChangeValue(int value)
        {
            if (Value != value)
            {
                Value = value;
                this.OnScroll(EventArgs.Empty);
            }
        }
        #endregion

        #region 公开的属性
        /// <summary>
        /// The control takes no text, so the input method editor is disabled by default.
        /// </summary>
        protected override ImeMode DefaultImeMode
        {
            get
            {
                return ImeMode.Disable;
            }
        }
        /// <summary>
        /// Hidden from the designer and IntelliSense. It only passes through to the base property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new ImeMode ImeMode
        {
            get
            {
                return base.ImeMode;
            }
            set
            {
                base.ImeMode = value;
            }
        }
        [Category("DORLAVIO"),
        Description("控件皮肤"),
        Browsable(true),
        DefaultValue("TrackBar"),
        Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SkinName
        {
            // Changing the skin changes part sizes and paddings, so the layout is rebuilt and
            // AdjustSize runs before repainting.
            get { return skinHelper.SkinName; }
            set
            {
                skinHelper.SkinName = value;
                ReCalcElement();
                AdjustSize();
                Invalidate();
            }
        }
        /// <summary>
        /// 开始剪辑的值
        /// </summary>
        [Category("DORLAVIO"),
        DefaultValue(0),
        Browsable(true),
        Description("开始剪辑值")]
        public int StartCutValue
        {
            // The new value is clamped to at most EndCutValue and at least minimum. The marker is
            // then repositioned and StartValueChanged is raised. Example: with end at 6, setting 9
            // stores 6.
            set
            {
                if (startCutValue != value)
                {
                    if (value > EndCutValue)
                    {
                        value = EndCutValue;
                    }
                    if (value < minimum)
                    {
                        value = minimum;
                    }
                    startCutValue = value;
                    resizeType = resizeType | GTrackBar.ElementType.StartCut;
                    ReLocatElement(ref resizeType);
                    OnStartValueChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
            get
            {
                return startCutValue;
            }
        }
        /// <summary>
        /// 结束剪辑的值
        /// </summary>
        [Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(0),
        Description("结束剪辑值")]
        public int EndCutValue
        {
            set
            {
                // Clamped to at least StartCutValue and at most maximum, so the start marker can
                // never sit after the end marker.
                if (value != endCutValue)
                {
                    if (value < StartCutValue)
                    {
                        value = StartCutValue;
                    }
                    if (value > maximum)
                    {
                        value = maximum;
                    }
                    endCutValue = value;
                    resizeType = resizeType | GTrackBar.ElementType.EndCut;
                    ReLocatElement(ref resizeType);
                    OnEndValueChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
            get
            {
                return endCutValue;
            }
        }
        /// <summary>
        /// 剪辑控件值，剪辑点之间的值
        /// </summary>
        [Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(0),
        Description("剪辑值")]
        int CutValue
        {
            // The length of the cut range. It is not negative while the setters keep EndCutValue
            // at or above StartCutValue.
            get
            {
                return endCutValue - startCutValue;
            }
        }
        /// <summary>
        /// 获得或设置用来指示被剪辑值的直线的颜色。
        /// </summary>
        [Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(typeof(Color), "Blue"),
        Description("剪辑连接线颜色")]
        public Color CutRangeColor
        {
            // The color of the line joining the two cut markers, in every drawing mode. Setting it
            // only repaints.
            get { return cutLineColor; }
            set
            {
                cutLineColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 获得或设置滑块是否显示剪辑值
        /// </summary>
        [Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(false)]
        public bool ShowCut
        {
            get { return showCut; }
            // AdjustSize runs because the skinned preferred thickness includes the cut markers
            // only when they are shown.
            set
            {
                if (value != showCut)
                {
                    showCut = value;
                    AdjustSize();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// 是否显示滑块
        /// </summary>
        [Category("DORLAVIO"),
        Description("是否显示滑块，只针对与贴图模式"),
        DefaultValue(true),
        Browsable(true)]
        public bool ShowThumb
        {
            get { return showThumb; }
            // Controls thumb drawing in skin mode and thumb hit testing in every mode. When false,
            // a click on the thumb area counts as a track click.
            set
            {
                if (value != showThumb)
                {
                    showThumb = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// 设置刻度线的颜色，只在贴图模式下有效
        /// </summary>
        [Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(typeof(Color), "Black"),
        Description("刻度尺颜色")]
        public Color TickColor
        {
            // Only DrawSkin uses this color. The themed and default renderers draw their own
            // ticks.
            get
            {
                return tickColor;
            }
            set
            {
                tickColor = value;
                Invalidate();
            }
        }
        /// <summary>
        /// 刻度尺的高度
        /// </summary>
        [Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(4),
        Description("刻度尺高度")]
        public int TickHeight
        {
            get
            {
                return tickHeight;
            }
            set
            {
                // The layout only uses this height in skin mode, so geometry and size are rebuilt
                // only then. Other modes just repaint.
                if (value != tickHeight)
                {
                    tickHeight = value;
                    if (VisualStyle == ControlVisualStyles.Skined)
                    {
                        ReCalcElement();
                        AdjustSize();
                    }
                    Invalidate();
                }
            }
        }
        //
        // 摘要:
        //     获取或设置控件上刻度的位置。
        //
        // 返回结果:
        //     System.Windows.Forms.TickStyle 值之一， 默认值为 System.Windows.Forms.TickStyle.BottomRight。
        [DefaultValue(TickStyle.BottomRight)]
        [Category("Appearance")]
        public TickStyle TickStyle
        {
            get
            {
                return tickStyle;
            }
            set
            {
                // TickStyle moves the core rectangle, decides which tick rectangles exist and
                // changes the thumb shape, so the whole layout is rebuilt and resized.
                if (tickStyle != value)
                {
                    tickStyle = value;
                    ReCalcElement();
                    AdjustSize();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// 得到或设刻度值。
        /// </summary>
        [DefaultValue(1),
        Category("Appearance"),]
        public int TickFrequency
        {
            get
            {
                return tickFrequency;
            }
            set
            {
                // Passed to the tick renderers as the spacing between marks, and used as the wheel
                // step when the system wheel setting is page scrolling. No layout change is
                // needed.
                if (tickFrequency != value)
                {
                    tickFrequency = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// 控件的滚动方向。
        /// </summary>
        [Localizable(true),
        Category("Appearance"),
        DefaultValue(Orientation.Horizontal)]
        public Orientation Orientation
        {
            get
            {
                return orientation;
            }
            set
            {
                // Rejects values other than Horizontal and Vertical. On a real change, Width and
                // Height are swapped so the bar keeps its shape. Example: a horizontal 104 × 45
                // becomes a vertical 45 × 104. The swap happens after the field is set, so resizes
                // during it already lay out in the new orientation.
                if (!ClientUtils.IsEnumValid(value, (int)value, (int)Orientation.Horizontal, (int)Orientation.Vertical))
                {
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(Orientation));
                }
                if (orientation != value)
                {
                    orientation = value;
                    int temp = Height;
                    Height = Width;
                    Width = temp;
                    ReCalcElement();
                    AdjustSize();
                    Invalidate();
                }
            }
        }

        //
        // 摘要:
        //     获取或设置滑块的最大值。
        //
        // 返回结果:
        //     Maximum 属性的值。默认值为 10。
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Behavior")]
        [DefaultValue(10)]
        public int Maximum
        {
            get
            {
                return maximum;
            }
            set
            {
                // A maximum below the current minimum first lowers the minimum to it, giving an
                // empty range. Example: 5..10 with Maximum set to 3 becomes 3..3.
                if (maximum != value)
                {
                    if (value < minimum)
                    {
                        minimum = value;
                    }
                    SetRange(minimum, value);
                }
            }
        }
        //
        // 摘要:
        //     获取或设置滑块的最小值。
        //
        // 返回结果:
        //     Minimum 属性的值。默认值为 0。
        [RefreshProperties(RefreshProperties.Repaint)]
        [Category("Behavior")]
        [DefaultValue(0)]
        public int Minimum
        {
            get
            {
                return minimum;
            }
            set
            {
                // A minimum above the current maximum first raises the maximum to it.
                if (minimum != value)
                {
                    if (value > maximum)
                    {
                        maximum = value;
                    }
                    SetRange(value, maximum);
                }
            }
        }
        //
        // 摘要:
        //     获取或设置滑块当前值。
        //
        // 返回结果:
        //     滑块的当前位置。Value 属性的默认值为 0。
        //
        // 异常:
        //   System.ArgumentOutOfRangeException:
        //     指定的值小于最小值或大于最大值。
        [Description("ProgressBarValueDescr")]
        [DefaultValue(0)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        [Bindable(true)]
        public int Value
        {
            get
            {
                return value;
            }
            set
            {
                // Values outside minimum..maximum throw ArgumentOutOfRangeException, which is why
                // the internal callers clamp before calling ChangeValue. Setting the current value
                // does nothing and raises no event.
                if (this.value != value)
                {
                    if (value < minimum || value > maximum)
                    {
                        throw new ArgumentOutOfRangeException();
                    }
                    if (value < Minimum)
                    {
                        value = Minimum;//如果指定的位置小于当前滑块的最小值，则value为滑块的最小值
                    }
                    else if (value > Maximum)
                    {
                        value = Maximum;//如果指定的位置大于当前滑块的最大值，则value为滑块的最大值
                    }
                    // Relocation runs before ValueChanged, so handlers see ThumbRect already at
                    // its new position.
                    this.value = value;
                    resizeType = resizeType | GTrackBar.ElementType.Thumb;
                    ReLocatElement(ref resizeType);
                    OnValueChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }
        //
        // 摘要:
        //     获取或设置在用户单击滑块棒时此控件的 System.Windows.Forms.TrackBar.Value 属性的改变量。
        //
        // 返回结果:
        //     System.Windows.Forms.TrackBar.Value 属性改变的量。Value 属性的默认值为 1。
        [Category("Behavior")]
        [DefaultValue(1)]
        public int SmallChange
        {
            get
            {
                return smallChange;
            }
            set
            {
                // The step used by the arrow keys. Changing it only repaints.
                if (value != smallChange)
                {
                    smallChange = value;
                    Invalidate();
                }
            }
        }
        //
        // 摘要:
        //     获取或设置当用户按下向左键、向右键、Page Down 键、Page Up 键、Home 键或 End 键之一时 System.Windows.Forms.TrackBar.Value
        //     属性的改变量。
        //
        // 返回结果:
        //     System.Windows.Forms.TrackBar.Value 属性改变的量。Value 属性的默认值为 5。
        [DefaultValue(5)]
        [Category("Behavior")]
        public int LargeChange
        {
            get
            {
                return largeChange;
            }
            set
            {
                // The step used by Page Up/Down, track clicks and the repeat timer. Changing it
                // only repaints.
                if (value != largeChange)
                {
                    largeChange = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// 得到或设置是否一次性定位到鼠标按下之后的坐标点
        /// </summary>
        [Category("Behavior"),
        DefaultValue(false),
        Description("当鼠标按下时，滑块是否一次性到底目的Value")]
        public bool DirectLocate
        {
            // When true, a track click jumps straight to the clicked value instead of stepping
            // with the timer.
            get { return directLocate; }
            set { directLocate = value; }
        }
        /// <summary>
        /// 获得或设置一个值，该值表示控件是否自动调整自身大小
        /// </summary>
        protected override bool DefaultAutoSize
        {
            // Auto sizing is on by default, so the thickness follows PreferredDimension.
            get
            {
                return true;
            }
        }
        /// <summary>
        /// 得到或设置是否自动调整控件尺寸
        /// </summary>
        [Browsable(true)]
        public override bool AutoSize
        {
            // Overridden only to make AutoSize visible in the property grid.
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }
        /// <summary>
        /// 滑块轨迹条的坐标,用于计算其它元素的坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle CoreRect
        {
            // The core rectangle spans the track plus half a thumb on each side. Clicks inside it
            // count as track hits, and fg is derived from its length. Rectangle is a struct, so
            // callers get a copy.
            get { return coreRect; }
        }
        /// <summary>
        /// 滑块轨迹条的坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle TrackRect
        {
            // Where the track is drawn. The thumb is positioned along it.
            get { return trackRect; }
        }
        /// <summary>
        /// 滑块的坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle ThumbRect
        {
            // Updated by CalcElementSize for size and by ReLocatElement for position.
            get { return thumbRect; }
        }
        /// <summary>
        /// 尺度条坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle TickTopRect
        {
            // Empty when TickStyle has no ticks on the top or left.
            get
            {
                return tickTopRect;
            }
        }
        /// <summary>
        /// 尺度条坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle TickBottonRect
        {
            // Empty when TickStyle has no ticks on the bottom or right.
            get
            {
                return tickBottomRect;
            }
        }
        /// <summary>
        /// 开始剪辑指示器的坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle StartCutRect
        {
            // Positioned from StartCutValue by ReLocatElement. Used for hit testing even when
            // ShowCut is off, but only drawn when it is on.
            get
            {
                return startCutRect;
            }
        }
        /// <summary>
        /// 结束剪辑指示器的坐标
        /// </summary>
        [Browsable(false)]
        public Rectangle EndCutRect
        {
            // Positioned from EndCutValue by ReLocatElement.
            get
            {
                return endCutRect;
            }
        }
        #endregion
        
        #region 辅助属性
        /// <summary>
        /// 控件的可视化样式
        /// </summary>
        protected ControlVisualStyles VisualStyle
        {
            // A valid skin wins over system visual styles, which win over the default renderer.
            // This matches the branch order in OnPaintForeground, whose change check on this value
            // triggers relayout.
            get
            {
                if (skinHelper.IsSkinValid)
                {
                    return ControlVisualStyles.Skined;
                }
                else if (Application.RenderWithVisualStyles)
                {
                    return ControlVisualStyles.Themed;
                }
                else
                {
                    return ControlVisualStyles.Default;
                }
            }
        }
        /// <summary>
        /// 默认的控件大小
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                // The default width is 104 and the height is the preferred thickness for the
                // current style.
                return new Size(DefaultWidth, this.PreferredDimension);
            }
        }
        #endregion

        #region Text属性
        /// <summary>
        /// 得到或设置跟控件关联的文本
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            // Text is hidden from the designer and not serialized, because the control never
            // displays it.
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        #endregion
        
        #region 事件定义
        [Category("Action")]
        public event EventHandler ValueChanged
        {
            // Handlers are kept in the inherited Events list under the static key, not in a
            // delegate field.
            add { Events.AddHandler(EVENT_VALUECHANGED, value); }
            remove { Events.RemoveHandler(EVENT_VALUECHANGED, value); }
        }
        //
        // 摘要:
        //     在控制滑块 System.Windows.Forms.TrackBar.Value 属性值改变时发生。
        [Category("Behavior")]
        public event EventHandler Scroll
        {
            // Raised only for changes from the mouse, wheel, keyboard or repeat timer, after
            // ValueChanged.
            add
            {
                Events.AddHandler(GTrackBar.EVENT_SCROLL, value);
            }
            remove
            {
                Events.RemoveHandler(GTrackBar.EVENT_SCROLL, value);
            }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler StartValueChanged
        {
            // Raised whenever StartCutValue stores a new value, whether from a drag or from code.
            add { Events.AddHandler(EVENT_STARTVALUECHANGED, value); }
            remove { Events.RemoveHandler(EVENT_STARTVALUECHANGED, value); }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler EndValueChanged
        {
            // Raised whenever EndCutValue stores a new value, whether from a drag or from code.
            add { Events.AddHandler(EVENT_ENDVALUECHANGED, value); }
            remove { Events.RemoveHandler(EVENT_ENDVALUECHANGED, value); }
        }

        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler StartCutButtonDown
        {
            // Raised on a left press over the start marker.
            add { Events.AddHandler(EVENT_STARTCUTBUTTONDOWN, value); }
            remove { Events.RemoveHandler(EVENT_STARTCUTBUTTONDOWN, value); }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler StartCutButtonUp
        {
            // Raised on the left release that ends a press begun on the start marker.
            add { Events.AddHandler(EVENT_STARTCUTBUTTONUP, value); }
            remove { Events.RemoveHandler(EVENT_STARTCUTBUTTONUP, value); }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler EndCutButtonDown
        {
            // Raised on a left press over the end marker.
            add { Events.AddHandler(EVENT_ENDCUTBUTTONDOWN, value); }
            remove { Events.RemoveHandler(EVENT_ENDCUTBUTTONDOWN, value); }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler EndCutButtonUp
        {
            // Raised on the left release that ends a press begun on the end marker.
            add { Events.AddHandler(EVENT_ENDCUTBUTTONUP, value); }
            remove { Events.RemoveHandler(EVENT_ENDCUTBUTTONUP, value); }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler ThumbButtonDown
        {
            // Raised on a left press over the visible thumb.
            add { Events.AddHandler(EVENT_THUMBBUTTONDOWN, value); }
            remove { Events.RemoveHandler(EVENT_THUMBBUTTONDOWN, value); }
        }
        [Category("DORLAVIO"),
        Browsable(true),
        Description("")]
        public event EventHandler ThumbButtonUp
        {
            // Raised on the left release that ends a press begun on the thumb.
            add { Events.AddHandler(EVENT_THUMBBUTTONUP, value); }
            remove { Events.RemoveHandler(EVENT_THUMBBUTTONUP, value); }
        }
        #endregion
    }
}
