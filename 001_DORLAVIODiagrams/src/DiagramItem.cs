/*
 * Implements a diagram element that, in design mode, the user can move, resize and rotate with the
 * mouse inside a DiagramContainer. A left-button press hit-tests the handle under the cursor and
 * asks the parent to start a drag. Each later mouse move turns the cursor's offset from the press
 * point into dx/dy and forwards it through MoveHandler to the parent. The item's public
 * StartDragHandler, OnCanDragHandler, OnDragingHandler and DoneDragHandler then apply or clamp
 * those offsets. Geometry is always rebuilt from the bounds and rotation captured at drag start,
 * so offsets are absolute rather than cumulative. Style and state flags are bit fields that
 * repaint on change, and painting draws the frame and handles in item-local coordinates.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.Ctrls;

namespace DORLAVIO.Diagrams
{
    /// <summary>
    /// 旋转图元素的一种简单定义，它可以响应鼠标事件：缩放、旋转和移动。
    /// </summary>
    [DesignerCategory("Code")]
    [ToolboxItem(false)]
    public partial class DiagramItem : GraphicObject
    {
        /// <summary>
        /// 宽度为 7 的缩放控制手柄
        /// </summary>
        public const float SizeHandlerWidth = 7;

        /// <summary>
        /// 高度为 7 的缩放控制手柄
        /// </summary>
        public const float SizeHandlerHeight = 7;

        /// <summary>
        /// 长度为 20 的旋转控制手柄
        /// </summary>
        public const float RotateHandlerLength = 20;

        /// <summary>
        /// 一些状态值
        /// </summary>
        private DiagramItemStates itemState = DiagramItemStates.None;

        /// <summary>
        /// 一些样式值
        /// </summary>
        private DiagramItemStyles itemStyle = DiagramItemStyles.Pressable
                                            | DiagramItemStyles.Movable
                                            | DiagramItemStyles.ShowHotFrame
                                            | DiagramItemStyles.Resizable
                                            | DiagramItemStyles.Rotatable
                                            | DiagramItemStyles.Overlapable;
        /// <summary>
        /// 控件旋转度数，该旋转度数不会影响 Bounds，它只影响 MaxDisplayBounds。
        /// </summary>
        private float rotation = 0;

        /// <summary>
        /// Snapping tolerance in degrees used by RotateHandler: an angle within this distance of a
        /// multiple of 90 is pulled onto it. A value of zero or less turns snapping off.
        /// </summary>
        private float minimunObliquity = 3;

        // 下面的变量是响应鼠标移动后拖动图形、缩放图形或者旋转图形的时候保证控件安全有效的变量

        // 鼠标最先按下的位置
        private Point dragStartPt = Point.Empty;

        // 控件的最初状态
        private RectangleF dragStartBounds = RectangleF.Empty;
        // 控件最初角度
        private float dragStartRotation = 0f;
        /// <summary>
        /// Per-step snapshot written by OnCanDragHandler before each offset is applied.
        /// RestoreToLastState puts these back, while RestoreToFirstState returns to the dragStart
        /// values instead.
        /// </summary>
        private RectangleF dragLastBounds = RectangleF.Empty;
        private float dragLastRotation = 0f;

        // 鼠标正在拖动的响应区域
        private DiagramDragHandlerType dragingHandler;
        /// <summary>
        /// Offsets from the previous mouse move. OnMouseMove calls MoveHandler only when the new
        /// offset differs from these, and OnMouseDown resets both to zero.
        /// </summary>
        private float lastdx, lastdy;

        // 顶点数量及四个顶点的索引
        private const int DiagramItemVertexType = 4;
        /// <summary>
        /// The index order matches how ResizeBounds, ResizeHandler and CalcNewBounds use the array
        /// from RectToVertexs: 0 top-left, 1 top-right, 2 bottom-right, 3 bottom-left, so index 2
        /// is diagonal to index 0.
        /// </summary>
        private const int vtTopLeft = 0;
        private const int vtTopRight = 1;
        private const int vtBottomRight = 2;
        private const int vtBottomLeft = 3;

        /// <summary>
        /// 构造一个图形对象
        /// </summary>
        public DiagramItem()
        {
            // The 16x16 minimum feeds CheckResizeXConstraints and CheckResizeYConstraints, so a
            // resize drag cannot shrink the item below it unless MinimumSize is changed.
            Size = new SizeF(16, 16);
            MinimumSize = new SizeF(16, 16);
            minimunObliquity = 3F;
        }

        /// <summary>
        /// 取得用于旋转的集同工具的图像
        /// </summary>
        public static Cursor RotatingCursor
        {
            get
            {
                // The cursor is built once from the resource bytes on first access. It is then
                // cached in a static field, so every item shares one instance.
                if (rotatingCursor == null)
                {
                    using (System.IO.Stream cur = new System.IO.MemoryStream(RotatingCur))
                    {
                        rotatingCursor = new Cursor(cur);
                    }
                }
                return rotatingCursor;
            }
        }

        /// <summary>
        /// Static cache for RotatingCursor; it stays null until the getter first runs.
        /// </summary>
        private static Cursor rotatingCursor = null;

        /// <summary>
        /// 取得用于旋转的鼠标工具的图像
        /// </summary>
        public static Cursor RotateCursor
        {
            get
            {
                if (rotateCursor == null)
                {
                    // Same lazy, shared construction as RotatingCursor, but from the RotateCur
                    // resource.
                    using (System.IO.Stream cur = new System.IO.MemoryStream(RotateCur))
                    {
                        rotateCursor = new Cursor(cur);
                    }
                }
                return rotateCursor;
            }
        }

        private static Cursor rotateCursor = null;

        #region Properties

        /// <summary>
        /// 鼠标最初按下的位置
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Point DragStartPt
        {
            get
            {
                // Holds Cursor.Position from PrepareDrag or OnMouseDown, or the StartPt supplied
                // by the container once StartDragHandler has run.
                return dragStartPt;
            }
        }

        /// <summary>
        /// 鼠标拖动前控件的 Bounds
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RectangleF DragStartBounds
        {
            get
            {
                // Captured by PrepareDrag. MoveBounds, ResizeHandler and the clamping helpers all
                // measure from this rectangle, not from the current Bounds.
                return dragStartBounds;
            }
        }

        /// <summary>
        /// 鼠标拖动前控件的 Rotation
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float DragStartRotation
        {
            get
            {
                // RotateHandler adds its computed angle to this value, and OnMouseMove un-rotates
                // the mouse by it.
                return dragStartRotation;
            }
        }

        /// <summary>
        /// 获取一个矩形，它是 Bounds 经过旋转后的可视区域矩形
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RectangleF RotatedBounds
        {
            get
            {
                // DiagramUtils.RotateRectangle is called only for a nonzero angle. At rotation 0,
                // Bounds is returned as is.
                RectangleF rotatedBounds = Bounds;
                if (Rotation != 0)
                {
                    DiagramUtils.RotateRectangle(Rotation, ref rotatedBounds);
                }
                return rotatedBounds;
            }
        }

        /// <summary>
        /// 获取最大的可视区域矩形
        /// </summary>
        public override RectangleF MaxDisplayBounds
        {
            get
            {
                // Reports the rotated area so that anything relying on MaxDisplayBounds covers the
                // turned shape, while Bounds itself stays unrotated.
                return RotatedBounds;
            }
        }

        /// <summary>
        /// 父容器
        /// </summary>
        [Browsable(true)]
        [Category("Behavior")]
        public new DiagramContainer Parent
        {
            get
            {
                // The explicit cast throws InvalidCastException if the base parent is some other
                // kind of control. A null parent comes back as null, which the Designing,
                // ContainerZoom and conversion helpers test for.
                return (DiagramContainer)base.Parent;
            }
            set
            {
                base.Parent = value;
            }
        }

        /// <summary>
        /// 控件的旋转度数，根据该属性设置，控件可以顺时针旋转任意度数，并且支持旋转回显
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(0F)]
        public float Rotation
        {
            get
            {
                return rotation;
            }
            set
            {
                // C# % keeps the sign of the dividend, so -30 becomes -30 and then 330, and 725
                // becomes 5. Every stored angle therefore lies in [0, 360).
                value %= 360;
                if (value < 0)
                {
                    value += 360;
                }
                if (value != rotation)
                {
                    // Invalidate computes the dirty area from the current Rotation. The call
                    // before the assignment clears the old rotated footprint, and the call after
                    // paints the new one.
                    Invalidate();
                    rotation = value;
                    OnRotationChanged(EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// 当鼠标拖动旋转手柄时，要吸附到 90 度倍数的弧度
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(3F)]
        public float MinimunObliquity
        {
            get
            {
                // The setter accepts any value. RotateHandler only snaps when this is greater than
                // zero.
                return minimunObliquity;
            }
            set
            {
                minimunObliquity = value;
            }
        }

        /// <summary>
        /// 当被点击过时，鼠标将变成手型
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool Pressable
        {
            get
            {
                // Each style property reads or writes a single bit of itemStyle through GetStyle
                // and SetStyle. Outside design mode, Pressable decides in OnMouseMove whether the
                // pointer becomes a hand.
                return GetStyle(DiagramItemStyles.Pressable);
            }
            set
            {
                SetStyle(DiagramItemStyles.Pressable, value);
            }
        }

        /// <summary>
        /// 控件是否可以被移动
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool Movable
        {
            get
            {
                return GetStyle(DiagramItemStyles.Movable);
            }
            set
            {
                SetStyle(DiagramItemStyles.Movable, value);
            }
        }

        /// <summary>
        /// 控件有鼠标经过时是否加边框
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowHotFrame
        {
            get
            {
                return GetStyle(DiagramItemStyles.ShowHotFrame);
            }
            set
            {
                SetStyle(DiagramItemStyles.ShowHotFrame, value);
            }
        }

        /// <summary>
        /// 控件是否可以在图表内调整大小
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool Resizable
        {
            get
            {
                return GetStyle(DiagramItemStyles.Resizable);
            }
            set
            {
                SetStyle(DiagramItemStyles.Resizable, value);
            }
        }

        /// <summary>
        /// 控件是否可以被旋转
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool Rotatable
        {
            get
            {
                return GetStyle(DiagramItemStyles.Rotatable);
            }
            set
            {
                SetStyle(DiagramItemStyles.Rotatable, value);
            }
        }

        /// <summary>
        /// 控件是否允许相互部分覆盖
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool Overlapable
        {
            get
            {
                return GetStyle(DiagramItemStyles.Overlapable);
            }
            set
            {
                SetStyle(DiagramItemStyles.Overlapable, value);
            }
        }

        /// <summary>
        /// 控件在图表内缩放时是否要保持长宽比例
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool KeepRatio
        {
            get
            {
                // Consulted by CheckResizeXYRatio and SetMinXYRatio during resize drags. Those
                // helpers only act when the start width and height are both positive.
                return GetStyle(DiagramItemStyles.KeepRatio);
            }
            set
            {
                SetStyle(DiagramItemStyles.KeepRatio, value);
            }
        }

        /// <summary>
        /// 控件的大小是否使用整数
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool BoundsRounding
        {
            get
            {
                // When set, SetBoundsCore rounds every coordinate with Math.Round, which rounds
                // midpoints to even: a width of 20.5 becomes 20 and 21.5 becomes 22.
                return GetStyle(DiagramItemStyles.BoundsRounding);
            }
            set
            {
                SetStyle(DiagramItemStyles.BoundsRounding, value);
            }
        }

        /// <summary>
        /// 控件是否被选中
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Selected
        {
            get
            {
                // The state properties map to bits of itemState through GetState and SetState.
                // Flipping any of them invalidates the item, so frame and handle painting follow
                // the state.
                return GetState(DiagramItemStates.Selected);
            }
            set
            {
                SetState(DiagramItemStates.Selected, value);
            }
        }

        /// <summary>
        /// 鼠标是否经过
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Hot
        {
            get
            {
                return GetState(DiagramItemStates.Hot);
            }
            set
            {
                SetState(DiagramItemStates.Hot, value);
            }
        }

        /// <summary>
        /// 控件是否被按压
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Pressed
        {
            get
            {
                return GetState(DiagramItemStates.Pressed);
            }
            set
            {
                SetState(DiagramItemStates.Pressed, value);
            }
        }

        /// <summary>
        /// 若为 true，说明控件正处于装载中
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Loading
        {
            get
            {
                return GetState(DiagramItemStates.Loading);
            }
            set
            {
                SetState(DiagramItemStates.Loading, value);
            }
        }

        /// <summary>
        /// 若为 true，说明控件正在拖动
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Draging
        {
            get
            {
                return GetState(DiagramItemStates.Draging);
            }
            set
            {
                SetState(DiagramItemStates.Draging, value);
            }
        }

        /// <summary>
        /// 若为 true，说明控件正在调整大小
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Resizing
        {
            get
            {
                return GetState(DiagramItemStates.Resizing);
            }
            set
            {
                SetState(DiagramItemStates.Resizing, value);
            }
        }

        /// <summary>
        /// 若为 true，说明控件正在转动
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Rotating
        {
            get
            {
                return GetState(DiagramItemStates.Rotating);
            }
            set
            {
                SetState(DiagramItemStates.Rotating, value);
            }
        }

        /// <summary>
        /// 若为 true，说明鼠标左键正处于按住状态
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsMouseDown
        {
            get
            {
                // Set on a left-button press and cleared on release. MoveHandler and the
                // mouse-move drag branch only act while it is true.
                return GetState(DiagramItemStates.IsMouseDown);
            }
            set
            {
                SetState(DiagramItemStates.IsMouseDown, value);
            }
        }

        #region Container Reference

        /// <summary>
        /// 若为 true，说明容器正在处于设计状态
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Designing
        {
            get
            {
                // A detached item is never in design mode, so every design-only path is skipped.
                DORLAVIO.Diagrams.DiagramContainer parent = Parent;
                return parent != null && parent.Designing;
            }
        }

        /// <summary>
        /// 所在容器的缩放倍率
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public float ContainerZoom
        {
            get
            {
                DORLAVIO.Diagrams.DiagramContainer parent = Parent;
                // Without a parent the zoom reads as 1.
                return parent != null ? parent.Zoom : 1;
            }
        }

        /// <summary>
        /// 所在容器的 DiagramUnit
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GraphicsUnit ContainerUnit
        {
            get
            {
                DORLAVIO.Diagrams.DiagramContainer parent = Parent;
                // Without a parent this yields default(GraphicsUnit), which is GraphicsUnit.World.
                return parent != null ? parent.DiagramUnit : default(GraphicsUnit);
            }
        }

        #endregion

        #endregion

        #region State & style

        /// <summary>
        /// 设置某个样式值
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        private void SetStyle(DiagramItemStyles index, bool value)
        {
            // Does nothing when the bit already has the requested value, so setting a style to its
            // current value causes no repaint. True ORs the bit in, and false ANDs with its
            // complement.
            if (value != GetStyle(index))
            {
                itemStyle = value ? itemStyle | index : itemStyle & ~index;
                Invalidate();
            }
        }

        /// <summary>
        /// 取得某个某个值的值
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool GetStyle(DiagramItemStyles index)
        {
            // Returns true if any bit of the mask is set, so a combined mask passes when just one
            // of its flags is on.
            return (itemStyle & index) != 0;
        }

        /// <summary>
        /// 设置某个状态值
        /// </summary>
        /// <param name="index"></param>
        /// <param name="value"></param>
        private void SetState(DiagramItemStates index, bool value)
        {
            if (value != GetState(index))
            {
                // Works like SetStyle but on itemState, and repaints only on a real change.
                itemState = value ? itemState | index : itemState & ~index;
                Invalidate();
            }
        }

        /// <summary>
        /// 取得某个状态值的值
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool GetState(DiagramItemStates index)
        {
            return (itemState & index) != 0;
        }

        #endregion

        #region Method

        /// <summary>
        /// Asks the container to repaint the area covering the item, its resize handles and the
        /// rotation handle above it. Nothing happens when the item is detached, hidden, or
        /// LockedUpdate is nonzero.
        /// </summary>
        public override void Invalidate()
        {
            DiagramContainer diagram = Parent;
            if (diagram != null)
            {
                if (Visible && LockedUpdate == 0)
                {
                    // Bounds are in diagram units and are converted to container display
                    // coordinates, then snapped to whole pixels. The rotation center is taken from
                    // this rounded rectangle.
                    RectangleF displayRect = diagram.RectFromDiagram(Bounds);
                    displayRect = Rectangle.Round(displayRect);

                    PointF controlCenter = new PointF(displayRect.X + displayRect.Width / 2, displayRect.Y + displayRect.Height / 2);

                    // 去除边线的交叉锯齿现象
                    displayRect.Inflate(SizeHandlerWidth, SizeHandlerHeight);
                    // Extends the area upward so the rotation handle, which GetHandlerRect places
                    // above the top edge, is also repainted. Example: display rect (10,10,100,50)
                    // inflates to (3,3,114,64), then becomes (3,-17,114,84).
                    displayRect.Y -= RotateHandlerLength;
                    displayRect.Height += RotateHandlerLength;

                    // The padded rectangle is rotated about the item's center, so the dirty region
                    // follows the turned item rather than its unrotated box.
                    DiagramUtils.RotateRectangleAt(Rotation, controlCenter, ref displayRect);

                    diagram.Invalidate(Rectangle.Round(displayRect));
                }
            }
        }

        protected override void SetBoundsCore(float x, float y, float width, float height, BoundsSpecified specified)
        {
            // Rounding happens before the rotation branch, so both ResizeBounds and the base path
            // receive whole values.
            if (BoundsRounding)
            {
                x = (float)Math.Round(x);
                y = (float)Math.Round(y);
                width = (float)Math.Round(width);
                height = (float)Math.Round(height);
            }
            // A size-only change on a rotated item is turned into width and height deltas for
            // ResizeBounds, which keeps vertex 0 in place in the unrotated frame. Any call that
            // includes location, or any unrotated item, takes the plain base path.
            if (Rotation != 0 && (specified & BoundsSpecified.Location) == 0 && (specified & BoundsSpecified.Size) != 0)
            {
                ResizeBounds(width - Width, height - Height);
            }
            else
            {
                base.SetBoundsCore(x, y, width, height, specified);
            }
        }

        protected void ResizeBounds(float dx, float dy)
        {
            // A zero delta on both axes leaves the bounds untouched.
            if (dx != 0 || dy != 0)
            {
                RectangleF rect = Bounds;
                PointF[] vertexs = DiagramUtils.RectToVertexs(rect);
                // Widening moves the right edge (vertices 1 and 2) and heightening moves the
                // bottom edge (vertices 2 and 3). CalcNewBounds then re-centers the result by
                // Rotation.
                vertexs[1].X += dx;
                vertexs[2].X += dx;
                vertexs[2].Y += dy;
                vertexs[3].Y += dy;
                CalcNewBounds(rect, vertexs);
            }
        }

        /// <summary>
        /// 恢复到控件最初开始 Drag 之前的样式
        /// </summary>
        protected internal void RestoreToFirstState()
        {
            // Only acts while at least one state bit in FreeHandlerMask is set. Rotation is
            // restored before Bounds, so SetBoundsCore sees the restored angle when it chooses its
            // path.
            if ((itemState & DiagramItemStates.FreeHandlerMask) != 0)
            {
                RectangleF rect = dragStartBounds;
                Rotation = dragStartRotation;
                Bounds = rect;
            }
        }

        protected internal void RestoreToLastState()
        {
            if ((itemState & DiagramItemStates.FreeHandlerMask) != 0)
            {
                // Same restore order as RestoreToFirstState, but it uses the snapshot from the
                // latest OnCanDragHandler step.
                RectangleF rect = dragLastBounds;
                Rotation = dragLastRotation;
                Bounds = rect;
            }
        }

        /// <summary>
        /// 为鼠标拖动操作做一些必要的初始化工作
        /// </summary>
        protected void PrepareDrag()
        {
            // Snapshots the state every later offset is measured from. StartDragHandler overwrites
            // dragStartPt with the container's StartPt straight after this call.
            dragStartBounds = Bounds;
            dragStartRotation = Rotation;
            dragStartPt = Cursor.Position;
        }

        public System.Drawing.PointF ParentToClientCoord(PointF pt)
        {
            // Un-rotates the point about the bounds center by -Rotation, then makes it relative to
            // Left and Top. At rotation 0 with Left=10 and Top=20, the point (15,25) becomes
            // (5,5).
            if (Rotation != 0)
            {
                PointF center = new PointF(Bounds.Left + Bounds.Width / 2, Bounds.Top + Bounds.Height / 2);
                DiagramUtils.RotateCoordPoint(-Rotation, center, ref pt);
            }
            pt.X -= Left;
            pt.Y -= Top;

            return pt;
        }

        /// <summary>
        /// 将 value 的大小从以 pixel 为单位转换为所在容器的当前单位的大小
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public float DiagramFromPixel(float value)
        {
            DiagramContainer diagram = Parent;
            // Without a container the value passes through unchanged. DiagramToPixel below follows
            // the same rule.
            return diagram != null ? diagram.DiagramFromPixel(value) : value;
        }

        /// <summary>
        /// 将 value 的大小从所在容器的当前单位，转换为以 pixel 为单位的大小值
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public float DiagramToPixel(float value)
        {
            DiagramContainer diagram = Parent;
            return diagram != null ? diagram.DiagramToPixel(value) : value;
        }

        /// <summary>
        /// 取得控件拖动手柄的矩形区域
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public virtual RectangleF GetHandlerRect(DiagramDragHandlerType handler, bool hasZoom)
        {
            // With hasZoom the pixel sizes are converted to diagram units, so handles keep a fixed
            // on-screen size at any zoom. Otherwise the raw 7 and 20 are used.
            float handlerWidth, handlerHeight, handlerRotateHandlerLength;
            if (hasZoom)
            {
                handlerWidth = DiagramFromPixel(SizeHandlerWidth);
                handlerHeight = DiagramFromPixel(SizeHandlerHeight);
                handlerRotateHandlerLength = DiagramFromPixel(RotateHandlerLength);
            }
            else
            {
                handlerWidth = SizeHandlerWidth;
                handlerHeight = SizeHandlerHeight;
                handlerRotateHandlerLength = RotateHandlerLength;
            }

            float hw = handlerWidth / 2;
            float hh = handlerHeight / 2;

            // x1 centers a handle along the width, x2 straddles the left edge and x3 the right
            // edge. With Width 100 and handle 7 these are 46.5, -3.5 and 96.5, and the y values
            // follow the same pattern.
            float x1 = (Width - handlerWidth) / 2;
            float y1 = (Height - handlerHeight) / 2;

            float x2 = -hw;
            float y2 = -hh;

            float x3 = Width - hw;
            float y3 = Height - hh;

            // Edge-midpoint handles appear only when that side is longer than four handle widths,
            // while corner handles always appear. With Width 28 and handle 7, 28 > 28 is false, so
            // Top and Bottom return empty.
            bool hasXSpace = Width > handlerWidth * 4;
            bool hasYSpace = Height > handlerHeight * 4;

            switch (handler)
            {
                case DiagramDragHandlerType.TopLeft:
                    return new RectangleF(x2, y2, handlerWidth, handlerHeight);
                case DiagramDragHandlerType.Top:
                    if (hasXSpace) return new RectangleF(x1, y2, handlerWidth, handlerHeight);
                    break;
                case DiagramDragHandlerType.TopRight:
                    return new RectangleF(x3, y2, handlerWidth, handlerHeight);
                case DiagramDragHandlerType.Left:
                    if (hasYSpace) return new RectangleF(x2, y1, handlerWidth, handlerHeight);
                    break;
                case DiagramDragHandlerType.Right:
                    if (hasYSpace) return new RectangleF(x3, y1, handlerWidth, handlerHeight);
                    break;
                case DiagramDragHandlerType.BottomLeft:
                    return new RectangleF(x2, y3, handlerWidth, handlerHeight);
                case DiagramDragHandlerType.Bottom:
                    if (hasXSpace) return new RectangleF(x1, y3, handlerWidth, handlerHeight);
                    break;
                case DiagramDragHandlerType.BottomRight:
                    return new RectangleF(x3, y3, handlerWidth, handlerHeight);
                case DiagramDragHandlerType.Rotation:
                    // The rotation handle needs a width over three handle widths. Its center then
                    // sits handlerRotateHandlerLength above the top edge, horizontally centered.
                    if (Width > handlerWidth * 3)
                    {
                        return new RectangleF((Width - handlerWidth) / 2, -handlerRotateHandlerLength - handlerHeight / 2, handlerWidth, handlerHeight);
                    }
                    break;
            }
            // An empty rectangle contains no point, so HitTestHandler never matches it, and the
            // painters skip it through IsEmpty.
            return Rectangle.Empty;
        }

        /// <summary>
        /// 测量 pt 点所位于的操作区域
        /// </summary>
        /// <param name="pt">一个随机的四维坐标点</param>
        /// <returns></returns>
        public virtual DiagramDragHandlerType HitTestHandler(PointF pt)
        {
            // pt must be in item-local coordinates, the same space the handle rectangles use. The
            // rotation handle is tested first, then resize handles, then the body, so overlapping
            // handles resolve in that order. Parent is non-null here because Designing requires
            // it.
            if (Selected && Designing)
            {
                DiagramContainer parent = Parent;
                if (parent.CanShowHandler)
                {
                    if (Rotatable)
                    {
                        RectangleF rect = GetHandlerRect(DiagramDragHandlerType.Rotation, true);
                        if (rect.Contains(pt))
                            return DiagramDragHandlerType.Rotation;
                    }

                    if (Resizable)
                    {
                        // This loop relies on the enum order placing Left through BottomLeft
                        // contiguously, covering all eight resize handles.
                        for (DiagramDragHandlerType handler = DiagramDragHandlerType.Left; handler <= DiagramDragHandlerType.BottomLeft; handler++)
                        {
                            RectangleF rect = GetHandlerRect(handler, true);
                            if (rect.Contains(pt))
                                return handler;
                        }
                    }
                }

                if (Movable)
                {
                    // Any point inside the client area that no handle claimed counts as a move. If
                    // the item is not Movable, such a point yields None.
                    if (ClientRectangle.Contains(pt))
                        return DiagramDragHandlerType.Body;
                }
            }
            return DiagramDragHandlerType.None;
        }

        /// <summary>
        /// 取得一个 Handler 鼠标工具
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public virtual Cursor GetHandlerCursor(DiagramDragHandlerType handler)
        {
            // Drag types other than the three below keep the item's current cursor.
            Cursor DiagramCursor = Cursor;
            switch (DiagramUtils.GetDragType(handler))
            {
                case DiagramDragType.Move:
                    DiagramCursor = Cursors.SizeAll;
                    break;

                case DiagramDragType.Rotate:
                    // While the button is held the rotating cursor is shown, and while hovering
                    // the rotate cursor is shown. This is why OnMouseUp recomputes the cursor
                    // after clearing IsMouseDown.
                    if (IsMouseDown)
                        DiagramCursor = RotatingCursor;
                    else
                        DiagramCursor = RotateCursor;
                    break;

                case DiagramDragType.Resize:
                    int type;
                    switch (handler)
                    {
                        // Each handle gets a clockwise index starting at Top. The rotation is
                        // added in 45-degree steps, and the sum mod 8 picks the cursor.
                        case DiagramDragHandlerType.Top: type = 0; break;
                        case DiagramDragHandlerType.TopRight: type = 1; break;
                        case DiagramDragHandlerType.Right: type = 2; break;
                        case DiagramDragHandlerType.BottomRight: type = 3; break;
                        case DiagramDragHandlerType.Bottom: type = 4; break;
                        case DiagramDragHandlerType.BottomLeft: type = 5; break;
                        case DiagramDragHandlerType.Left: type = 6; break;
                        case DiagramDragHandlerType.TopLeft: type = 7; break;
                        default: type = 0; break;
                    }
                    float r = Rotation % 360;
                    if (r < 0) r += 360;

                    // Example: Right (2) at rotation 100 gives 100/45 = 2.2, rounded to 2, so
                    // index 4 is SizeNS. Top at 350 gives 7.8, rounded to 8, so 8 % 8 = 0 is also
                    // SizeNS.
                    type += (int)Math.Round(r / 45);
                    DiagramCursor = SizingCursors[type % 8];
                    break;
            }
            return DiagramCursor;
        }

        /// <summary>
        /// The four cursors repeat because opposite directions share one double-headed arrow, which
        /// lets the lookup index wrap mod 8.
        /// </summary>
        private static Cursor[] SizingCursors = new Cursor[]{
            Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNWSE,
            Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE, Cursors.SizeNWSE
        };

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only the left button starts a press or drag. Capture keeps mouse moves arriving
            // after the pointer leaves the item during a drag.
            if (e.Button == MouseButtons.Left)
            {
                // 有鼠标移动事件，则此条件成立
                Capture = true;
                if (CanFocus) Focus();

                Pressed = true;
                IsMouseDown = true;

                if (IsMouseDown && Designing)
                {
                    // Zeroing the last offsets lets the first nonzero move reach MoveHandler.
                    lastdx = 0; lastdy = 0;
                    // 初始化拖动图形需要的参数
                    dragStartPt = Cursor.Position;
                    // The handle found at the press is kept for the whole drag, and later moves
                    // reuse dragingHandler. The container is told the drag has started, with zero
                    // offsets.
                    dragingHandler = HitTestHandler(CursorLocation);
                    Cursor = GetHandlerCursor(dragingHandler);
                    Parent.StartDragHandler(new DiagramItemDragEventArgs(this, dragingHandler, dragStartPt, 0, 0, true));
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // 如果是可视化设计状态
            if (Designing)
            {
                // 且鼠标左键被按住
                if (IsMouseDown)
                {
                    // Starting from the last offsets means an unchanged position later fails the
                    // comparison and skips MoveHandler.
                    float dx = lastdx, dy = lastdy;
                    switch (DiagramUtils.GetDragType(dragingHandler))
                    {
                        case DiagramDragType.Rotate:
                            // For rotation, the mouse goes from screen to container client to
                            // diagram coordinates. It is then un-rotated by dragStartRotation
                            // about the item's center, so dx and dy form the pointer vector in the
                            // item's frame at drag start.
                            PointF dragStartCenter = DiagramUtils.CenterPoint(Bounds);

                            PointF mouseCenter = Parent.PointToDiagram(Parent.PointToClient(Cursor.Position));
                            DiagramUtils.RotateCoordPoint(-dragStartRotation, dragStartCenter, ref mouseCenter);

                            dx = mouseCenter.X - dragStartCenter.X;
                            dy = mouseCenter.Y - dragStartCenter.Y;
                            break;
                        default:
                            // For move and resize, the pixel distance from the press point is
                            // converted to diagram units. It is always measured from the press,
                            // not the previous move: a 30-pixel move right gives dx =
                            // DiagramFromPixel(30).
                            PointF mp = Cursor.Position;
                            dx = DiagramFromPixel(mp.X - dragStartPt.X);
                            dy = DiagramFromPixel(mp.Y - dragStartPt.Y);
                            break;
                    }

                    // Repeated identical positions do not re-trigger dragging or repaints.
                    if (dx != lastdx || dy != lastdy)
                    {
                        MoveHandler(dragingHandler, dx, dy);
                        lastdx = dx; lastdy = dy;
                    }
                }
                else if (Selected)
                {
                    // While hovering over a selected item, the cursor tracks the handle under the
                    // pointer. dragingHandler is updated here too, but OnMouseDown hit-tests again
                    // anyway.
                    dragingHandler = HitTestHandler(CursorLocation);
                    Cursor = GetHandlerCursor(dragingHandler);
                }
                else Cursor = Cursors.Default;
            }
            else
            {
                // Outside design mode the pointer only signals whether the item is pressable.
                if (Pressable)
                {
                    Cursor = Cursors.Hand;
                }
                else
                {
                    Cursor = Cursors.Default;
                }
            }
            base.OnMouseMove(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Capture is released on every button-up. The container only hears DoneDragHandler
            // when a design-mode press was in progress.
            Capture = false;
            if (Designing && IsMouseDown)
            {
                Pressed = false;
                IsMouseDown = false;
                // Recomputed after IsMouseDown is cleared, so a rotation handle returns to
                // RotateCursor.
                Cursor = GetHandlerCursor(dragingHandler);

                Parent.DoneDragHandler(new DiagramItemDragEventArgs(this, dragingHandler, dragStartPt, 0, 0, true));
            }
            // Also clears the flags on the non-design path, where the block above did not run.
            Pressed = false;
            IsMouseDown = false;
            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Setting Hot invalidates the item, so PaintHandlers can show or hide the hover frame
            // when ShowHotFrame is on.
            Hot = true;
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Hot = false;
            base.OnMouseLeave(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyData must equal Space exactly, so Space pressed with a modifier does not press
            // the item. KeyUp checks KeyCode, so releasing Space clears Pressed even with
            // modifiers held.
            if (e.KeyData == Keys.Space) Pressed = true;
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (Pressed && e.KeyCode == Keys.Space) Pressed = false;
            base.OnKeyUp(e);
        }

        #endregion

        #region DragHandler

        /// <summary>
        /// 移动控制点
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        protected virtual void MoveHandler(DiagramDragHandlerType handler, float dx, float dy)
        {
            // Packs the handle, shared start point and cumulative offsets into event args for the
            // container. Nothing is sent unless a design-mode press is active.
            if (Designing && IsMouseDown)
            {
                DiagramItemDragEventArgs args = new DiagramItemDragEventArgs(this, handler, dragStartPt, dx, dy, true);
                Parent.OnDragingHandler(args);
            }
        }

        public virtual void OnCanDragHandler(DiagramItemDragEventArgs args)
        {
            if (Selected)
            {
                // Saves the state before this step so RestoreToLastState can undo one step.
                dragLastBounds = Bounds;
                dragLastRotation = Rotation;

                float dx = args.dx;
                float dy = args.dy;

                switch (args.DragType)
                {
                    case DiagramDragType.Move:
                        if (Movable)
                        {
                            // Move offsets are clamped so the item's rotated extent stays inside
                            // the container. The clamped values are written back into args below.
                            CanMoveBounds(ref dx, ref dy);
                        }
                        break;
                    case DiagramDragType.Resize:
                        if (Resizable)
                        {
                            // The screen-aligned offset is rotated by -Rotation about the start
                            // point into the item's own axes. At Rotation 90, a purely vertical
                            // drag becomes a purely horizontal one.
                            PointF p = new PointF(dragStartPt.X + dx, dragStartPt.Y + dy);
                            DiagramUtils.RotateCoordPoint(-Rotation, dragStartPt, ref p);

                            float resizeDx = p.X - dragStartPt.X;
                            float resizeDy = p.Y - dragStartPt.Y;

                            DiagramDragHandlerType handler;
                            // The item that started the drag uses its own handle. Other selected
                            // items map args.RotatedHandler through their own -Rotation, so one
                            // screen direction resizes the matching side of each item.
                            if (args.Sender == this)
                            {
                                handler = args.Handler;
                            }
                            else
                            {
                                handler = DiagramUtils.RotationDiagramDragHandler(-Rotation, args.RotatedHandler);
                            }

                            CanResizeBounds(handler, ref resizeDx, ref resizeDy);
                        }
                        break;
                    case DiagramDragType.Rotate:
                        break;
                }

                // Whatever this method left in the locals is stored back into args for the caller.
                args.dx = dx;
                args.dy = dy;
            }
        }

        public virtual void OnDragingHandler(DORLAVIO.Diagrams.DiagramItemDragEventArgs args)
        {
            if (Selected)
            {
                switch (args.DragType)
                {
                    case DiagramDragType.Move:
                        if (Movable)
                        {
                            // The offset is applied to dragStartBounds, not the current bounds, so
                            // repeated calls do not accumulate.
                            MoveBounds(args.dx, args.dy);
                        }
                        break;
                    case DiagramDragType.Resize:
                        if (Resizable)
                        {
                            // Repeats the un-rotation and handle mapping of OnCanDragHandler, then
                            // lets ResizeHandler build the new bounds from dragStartBounds.
                            float dx = args.dx, dy = args.dy;

                            PointF p = new PointF(dragStartPt.X + dx, dragStartPt.Y + dy);
                            DiagramUtils.RotateCoordPoint(-Rotation, dragStartPt, ref p);

                            dx = p.X - dragStartPt.X;
                            dy = p.Y - dragStartPt.Y;

                            DiagramDragHandlerType handler;
                            if (args.Sender == this)
                            {
                                handler = args.Handler;
                            }
                            else
                            {
                                handler = DiagramUtils.RotationDiagramDragHandler(-Rotation, args.RotatedHandler);
                            }
                            ResizeHandler(handler, dx, dy);
                        }
                        break;
                    case DiagramDragType.Rotate:
                        if (Rotatable)
                        {
                            // The raw offsets are passed on. OnMouseMove has already expressed
                            // them relative to the item's center in its start frame.
                            RotateHandler(args.dx, args.dy);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 每次拖动操作开始前，应当检测是否符合进行拖动操作的条件
        /// </summary>
        /// <param name="args"></param>
        public virtual void StartDragHandler(DORLAVIO.Diagrams.DiagramItemDragEventArgs args)
        {
            if (Selected && Designing)
            {
                // Every selected item snapshots its own bounds and rotation, but takes the
                // initiating item's start point and handle. One drag can therefore drive a whole
                // selection.
                PrepareDrag();
                dragingHandler = args.Handler;
                dragStartPt = args.StartPt;

                switch (args.DragType)
                {
                    case DiagramDragType.Move:
                        // Each flag mirrors the matching style. A non-resizable item ends with
                        // Resizing false, and ResizeHandler then returns at once.
                        Draging = Movable;
                        break;
                    case DiagramDragType.Resize:
                        Resizing = Resizable;
                        break;
                    case DiagramDragType.Rotate:
                        Rotating = Rotatable;
                        break;
                }
            }
        }

        public virtual void DoneDragHandler(DORLAVIO.Diagrams.DiagramItemDragEventArgs args)
        {
            // Cleared unconditionally, even for items that never started the drag.
            Draging = false;
            Resizing = false;
            Rotating = false;
        }

        /// <summary>
        /// Only limits movement when the container forbids leaving its area. The start corners are
        /// rotated about the start center, and the axis-aligned extent of those corners must stay
        /// within [0, DiagramSize]. A width or height of zero or less leaves the right or bottom
        /// side open.
        /// </summary>
        private void CanMoveBounds(ref float dx, ref float dy)
        {
            // 如果不允许移出目标范围
            if (!Parent.OutRangable)
            {
                Size parentSize = Parent.DiagramSize;
                PointF[] vertexs = DiagramUtils.RectToVertexs(dragStartBounds);

                // 处理旋转问题
                PointF originalCenter = new PointF(
                    dragStartBounds.X + dragStartBounds.Width / 2,
                    dragStartBounds.Y + dragStartBounds.Height / 2);

                if (Rotation != 0)
                {
                    DiagramUtils.RotateCoordPoints(Rotation, originalCenter, vertexs);
                }

                float minX = DiagramUtils.MinXValue(vertexs);
                float minY = DiagramUtils.MinYValue(vertexs);

                float maxX = DiagramUtils.MaxXValue(vertexs);
                float maxY = DiagramUtils.MaxYValue(vertexs);

                // 左边界检测
                if (minX + dx < 0)
                {
                    // Example: minX = 5 and dx = -10 gives dx = -5, so the leftmost corner lands
                    // on 0. The left check comes first, so it wins when the item is wider than the
                    // container.
                    dx = -minX;
                }
                // 右边界检测
                else if (parentSize.Width > 0 && maxX + dx > parentSize.Width)
                {
                    dx = parentSize.Width - maxX;
                }

                // 上边界检测
                if (minY + dy < 0)
                {
                    dy = -minY;
                }
                // 下边界检测
                else if (parentSize.Height > 0 && maxY + dy > parentSize.Height)
                {
                    dy = parentSize.Height - maxY;
                }
            }
        }

        /// <summary>
        /// 根据各种限制条件，判断并进行如何限制 dx 的处理
        /// PS: dir 表示当前坐标系的坐标走向，原始默认方向为 +X，若出现了方向相反的移动，则此为 -X
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dir"></param>
        private void CheckResizeXConstraints(ref float dx, float dir)
        {
            // 现在对象在容器里的位置横向的范围，相对于父容器左上角
            Size parentSize = Parent.DiagramSize;

            // 如果有大小限制
            if (MinimumSize.Width > 0)
            {
                // dir is -1 for the left edge, where a negative dx grows the width. Example: start
                // width 50, minimum 16 and dx = +40 give 50 - 40 = 10 < 16, so dx becomes (16 -
                // 50) * -1 = 34.
                if (dragStartBounds.Width + dx * dir < MinimumSize.Width)
                    dx = (MinimumSize.Width - dragStartBounds.Width) * dir;
            }

            if (MaximumSize.Width > 0)
            {
                // A MaximumSize width of zero or less means no upper limit, and the same holds for
                // the minimum check above.
                if (dragStartBounds.Width + dx * dir > MaximumSize.Width)
                    dx = (MaximumSize.Width - dragStartBounds.Width) * dir;
            }

            // 如果禁用了允许移出容器范围，则不允许把控件挤出容器
            // 但旋转的控件暂不支持此特性
            if (Rotation == 0 && !Parent.OutRangable)
            {
                // Container bounds are only enforced for unrotated items. A left edge stops at 0,
                // and a right edge stops at the container width when that width is positive.
                if (dir < 0 && dragStartBounds.X + dx < 0) // 移动到容器左侧
                    dx = -dragStartBounds.X;
                else if (dir > 0 && parentSize.Width > 0 && dragStartBounds.X + dragStartBounds.Width + dx > parentSize.Width)
                    dx = parentSize.Width - dragStartBounds.X - dragStartBounds.Width;
            }
        }

        private void CheckResizeYConstraints(ref float dy, float dir)
        {
            // Mirrors CheckResizeXConstraints on the vertical axis, with dir -1 for the top edge
            // and +1 for the bottom.
            Size parentSize = Parent.DiagramSize;

            if (MinimumSize.Height > 0)
            {
                if (dragStartBounds.Height + dy * dir < MinimumSize.Height)
                    dy = (MinimumSize.Height - dragStartBounds.Height) * dir;
            }

            if (MaximumSize.Height > 0)
            {
                if (dragStartBounds.Height + dy * dir > MaximumSize.Height)
                    dy = (MaximumSize.Height - dragStartBounds.Height) * dir;
            }

            if (Rotation == 0 && !Parent.OutRangable)
            {
                if (dir < 0 && dragStartBounds.Y + dy < 0) // 移动到容器上侧
                    dy = -dragStartBounds.Y;
                else if (dir > 0 && parentSize.Height > 0 && dragStartBounds.Y + dragStartBounds.Height + dy > parentSize.Height)
                    dy = parentSize.Height - dragStartBounds.Y - dragStartBounds.Height;
            }
        }

        private void CheckLeftSide(ref float dx)
        {
            // The left edge is checked with dir -1, so moving it left grows the width.
            CheckResizeXConstraints(ref dx, -1);
            if (!Parent.OutRangable && Rotation == 0 && dragStartBounds.X + dx < 0) dx = -dragStartBounds.X;
        }

        private void CheckTopSide(ref float dy)
        {
            CheckResizeYConstraints(ref dy, -1);
            if (!Parent.OutRangable && Rotation == 0 && dragStartBounds.Y + dy < 0) dy = -dragStartBounds.Y;
        }

        private void CheckRightSide(ref float dx)
        {
            Size parentSize = Parent.DiagramSize;
            // The right edge is checked with dir +1. Its container limit uses the start Right.
            CheckResizeXConstraints(ref dx, 1);
            if (!Parent.OutRangable && Rotation == 0 && parentSize.Width > 0 && dragStartBounds.Right + dx > parentSize.Width)
                dx = parentSize.Width - dragStartBounds.Right;
        }

        private void CheckBottomSide(ref float dy)
        {
            Size parentSize = Parent.DiagramSize;
            // The bottom edge is checked with dir +1. Its container limit uses the start Bottom.
            CheckResizeYConstraints(ref dy, 1);
            if (!Parent.OutRangable && Rotation == 0 && parentSize.Height > 0 && dragStartBounds.Bottom + dy > parentSize.Height)
                dy = parentSize.Height - dragStartBounds.Bottom;
        }

        /// <summary>
        /// 根据长宽比例限制，判断并进行如何限制 dx, dy 的处理。
        /// 参数 ydir 和 xdir 都表示从鼠标按下时起算，dx 大于 0 时图块变大，dx 小于 0 时图块变小，dy 同理
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        /// <param name="xdir"></param>
        /// <param name="ydir"></param>
        private void CheckResizeXYRatio(ref float dx, ref float dy, float xdir, float ydir)
        {
            // Example for the Right handle (xdir 1, ydir 1) on a 100x50 start (ratio 2): dx = 20
            // and dy = 0 give dy = 20 / 2 = 10. For corner handles, the larger growth decides
            // which axis drives the other.
            if (KeepRatio && dragStartBounds.Width > 0 && dragStartBounds.Height > 0)
            {
                // 保持长宽比的原始比例
                float ratio = dragStartBounds.Width / dragStartBounds.Height;

                // 以下 if 满足某一个条件，则表明作者鼠标是顺着对象的长边移动
                // 所以此处需要根据它的长宽比例，强行调整另外一边大小，以保持比例不变

                // 检测 x 轴位移是否不为 0，若为 0，说明沿 y 轴操纵拉伸，则进行逆向 x 轴拉伸
                if (dx == 0)
                    dx = dy * ydir * ratio * xdir;

                // 检测 y 轴位移是否不为 0，若为 0，说明沿 x 轴操纵拉伸，则进行逆向 y 轴拉伸
                else if (dy == 0)
                    dy = dx * xdir / ratio * ydir;

                // 两个都不为 0，比较两个方向上的位移值，取最大的那个方向进行拉伸，以保证二者的方向位移比例保持和原来一样
                else if (dx * xdir > dy * ydir)
                    dy = dx * xdir / ratio * ydir;
                else
                    dx = dy * ydir * ratio * xdir;
            }
        }

        /// <summary>
        /// 固定长宽比
        /// PS：xdir 和 ydir 均为 + - 值，对应正方向：其中，应该为负数时，表明坐标系方向为负，而非对象缩小
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        private void SetMinXYRatio(ref float dx, ref float dy, int xdir, int ydir)
        {
            // Runs after the side clamps and keeps the axis with the smaller relative change, so a
            // clamped axis is not pushed back out. Example, 100x50: dx = 20 (20%) and a clamped dy
            // = 5 (10%) give dx = 5 * 2 = 10.
            if (KeepRatio && dragStartBounds.Width > 0 && dragStartBounds.Height > 0)
            {
                if (Math.Abs(dx * xdir / dragStartBounds.Width) < Math.Abs(dy * ydir / dragStartBounds.Height))
                    dy = dx * xdir / (dragStartBounds.Width / dragStartBounds.Height) * ydir;
                else
                    dx = dy * ydir * (dragStartBounds.Width / dragStartBounds.Height) * xdir;
            }
        }

        /// <summary>
        /// 新的控件大小和坐标，准备应用之前检测的方法
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        private void CanResizeBounds(DiagramDragHandlerType handler, ref float dx, ref float dy)
        {
        }

        /// <summary>
        /// 仅移动位置
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void MoveBounds(float dx, float dy)
        {
            // The position is absolute from the drag start and the size stays the start size, so
            // only X and Y change.
            SetBounds(dragStartBounds.X + dx, dragStartBounds.Y + dy, dragStartBounds.Width, dragStartBounds.Height);
        }

        /// <summary>
        /// 拉伸、旋转控件大小
        /// </summary>
        /// <param name="handler"></param>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void ResizeHandler(DiagramDragHandlerType handler, float dx, float dy)
        {
            if (!Resizing) return;

            // Each case works on the unrotated start vertices. The order is: zero the unused axis
            // for edge handles, apply the ratio, clamp the sides, re-apply the ratio, then move
            // the vertices of the dragged edges. With KeepRatio, side handles grow the
            // perpendicular side at the bottom or right.
            PointF[] vertexs = DiagramUtils.RectToVertexs(dragStartBounds);
            switch (handler)
            {
                case DiagramDragHandlerType.Left:
                    // Perpendicular mouse drift is dropped, so only KeepRatio can produce a
                    // vertical change here.
                    dy = 0;
                    CheckResizeXYRatio(ref dx, ref dy, -1, 1);

                    CheckLeftSide(ref dx);
                    CheckBottomSide(ref dy);

                    SetMinXYRatio(ref dx, ref dy, -1, 1);

                    // 并非图块 Width 用到的坐标，所以不用除 2
                    vertexs[0].X += dx;
                    vertexs[3].X += dx;

                    vertexs[3].Y += dy;
                    vertexs[2].Y += dy;
                    break;
                case DiagramDragHandlerType.Top:
                    dx = 0;
                    CheckResizeXYRatio(ref dx, ref dy, 1, -1);

                    CheckTopSide(ref dy);
                    CheckRightSide(ref dx);

                    SetMinXYRatio(ref dx, ref dy, 1, -1);

                    // Vertices 0 and 1 form the top edge and take dy. Vertices 1 and 2 form the
                    // right edge and take any ratio-derived dx.
                    vertexs[0].Y += dy;
                    vertexs[1].X += dx;

                    vertexs[1].Y += dy;
                    vertexs[2].X += dx;
                    break;

                case DiagramDragHandlerType.Right:
                    dy = 0;
                    CheckResizeXYRatio(ref dx, ref dy, 1, 1);

                    CheckRightSide(ref dx);
                    CheckBottomSide(ref dy);

                    SetMinXYRatio(ref dx, ref dy, 1, 1);

                    vertexs[1].X += dx;
                    vertexs[2].X += dx;

                    vertexs[2].Y += dy;
                    vertexs[3].Y += dy;
                    break;

                case DiagramDragHandlerType.Bottom:
                    dx = 0;
                    CheckResizeXYRatio(ref dx, ref dy, 1, 1);

                    CheckBottomSide(ref dy);
                    CheckRightSide(ref dx);

                    SetMinXYRatio(ref dx, ref dy, 1, 1);

                    vertexs[1].X += dx;
                    vertexs[2].X += dx;

                    vertexs[2].Y += dy;
                    vertexs[3].Y += dy;
                    break;

                case DiagramDragHandlerType.TopLeft:
                    CheckResizeXYRatio(ref dx, ref dy, -1, -1);

                    CheckTopSide(ref dy);
                    CheckLeftSide(ref dx);

                    SetMinXYRatio(ref dx, ref dy, -1, -1);

                    vertexs[3].X += dx;
                    vertexs[0].X += dx;

                    vertexs[0].Y += dy;
                    vertexs[1].Y += dy;
                    break;

                case DiagramDragHandlerType.TopRight:
                    CheckResizeXYRatio(ref dx, ref dy, 1, -1);

                    CheckTopSide(ref dy);
                    CheckRightSide(ref dx);

                    SetMinXYRatio(ref dx, ref dy, 1, -1);

                    vertexs[0].Y += dy;

                    vertexs[1].X += dx;
                    vertexs[1].Y += dy;

                    vertexs[2].X += dx;
                    break;

                case DiagramDragHandlerType.BottomRight:
                    CheckResizeXYRatio(ref dx, ref dy, 1, 1);

                    CheckRightSide(ref dx);
                    CheckBottomSide(ref dy);

                    SetMinXYRatio(ref dx, ref dy, 1, 1);

                    vertexs[1].X += dx;
                    vertexs[2].X += dx;

                    vertexs[2].Y += dy;
                    vertexs[3].Y += dy;
                    break;

                case DiagramDragHandlerType.BottomLeft:
                    CheckResizeXYRatio(ref dx, ref dy, -1, 1);

                    CheckLeftSide(ref dx);
                    CheckBottomSide(ref dy);

                    SetMinXYRatio(ref dx, ref dy, -1, 1);

                    vertexs[0].X += dx;
                    vertexs[3].X += dx;

                    vertexs[3].Y += dy;
                    vertexs[2].Y += dy;
                    break;
            }
            // All cases end here, so the new bounds always come from dragStartBounds plus this
            // step's vertex shifts.
            CalcNewBounds(dragStartBounds, vertexs);
        }

        /// <summary>
        /// 根据已经重定位的四个顶点坐标，计算出控件的新大小，对使用了旋转的控件的计算进行特殊处理
        /// </summary>
        /// <param name="oldBounds"></param>
        /// <param name="newVertexs"></param>
        private void CalcNewBounds(RectangleF oldBounds, PointF[] newVertexs)
        {
            // The new center is the midpoint of diagonal 0-2, rotated by Rotation about the old
            // center, so a rotated item shifts along its own axes. At rotation 0, (0,0,100,50)
            // resized with Right dx = 20 becomes (0,0,120,50).
            PointF oldCenter = DiagramUtils.CenterPoint(oldBounds);

            PointF newCenter = new PointF((newVertexs[0].X + newVertexs[2].X) / 2,
                    (newVertexs[0].Y + newVertexs[2].Y) / 2);
            DiagramUtils.RotateCoordPoint(Rotation, oldCenter, ref newCenter);

            float newWidth = newVertexs[2].X - newVertexs[0].X;
            float newHeight = newVertexs[2].Y - newVertexs[0].Y;

            float newX = newCenter.X - newWidth / 2;
            float newY = newCenter.Y - newHeight / 2;

            SetBounds(newX, newY, newWidth, newHeight);
        }

        /// <summary>
        /// 处理旋转对象的逻辑，其中，对任意小数都存在的尾数进行纠正
        /// </summary>
        /// <param name="dx"></param>
        /// <param name="dy"></param>
        public void RotateHandler(float dx, float dy)
        {
            float newRotation;
            // atan2 measures from +x with y pointing down. Adding 90 makes a pointer straight
            // above the center read 0 and one to the right read 90. The dx == 0 case gives 180
            // below the center and 0 otherwise.
            if (dx == 0)
                newRotation = dy > 0 ? 180 : 0;
            else
                newRotation = (float)DiagramUtils.RadToDeg(Math.Atan2(dy, dx)) + 90;

            // The pointer angle is added to the start angle. Example: start 30 with the pointer to
            // the right gives 120.
            newRotation = (dragStartRotation + newRotation) % 360;
            if (newRotation < 0) newRotation += 360;

            if (minimunObliquity > 0.0F)
            {
                // d is the angle's distance past (multiple of 90 minus tolerance). Example with
                // tolerance 3: 88 gives d = 1 and becomes 90; 92 gives d = 5 and becomes 90; 358
                // becomes 360, which the Rotation setter turns into 0.
                float d = (newRotation + minimunObliquity) % 90;
                if (d > 0 && d < minimunObliquity * 2)
                {
                    newRotation -= d - minimunObliquity;
                }
            }
            Rotation = newRotation;
        }

        #endregion

        #region Paint

        private void PaintMoveHandler(Graphics graphics)
        {
            // 选取控件 / 滑过控件时的边框颜色
            Color frameColor;
            // The selection color takes precedence over the hover color when both apply.
            if (Selected)
                frameColor = Parent.SelectedFrameColor;
            else
                frameColor = Parent.HotFrameColor;

            // The pen width is one pixel converted to diagram units, matching the handle sizes
            // GetHandlerRect produces with hasZoom.
            using (Pen penHandler = new Pen(frameColor, DiagramFromPixel(1)))
            {
                RectangleF displayRect = ClientRectangle;
                graphics.DrawRectangle(penHandler, displayRect.X, displayRect.Y, displayRect.Width, displayRect.Height);
            }
        }

        private void PaintSizeHandler(Graphics graphics)
        {
            // Nothing is drawn for a zero-size item.
            if (Width > 0 && Height > 0)
            {
                Pen penHandler = new Pen(Parent.ResizeHandlerFrameColor, DiagramFromPixel(1));
                Brush brushHandler = new SolidBrush(Parent.ResizeHandlerColor);

                try
                {
                    // 四条边上的尺寸调整工具
                    for (DiagramDragHandlerType type = DiagramDragHandlerType.Left; type <= DiagramDragHandlerType.Bottom; type++)
                    {
                        // The loop relies on Left through Bottom being contiguous in the enum.
                        // Edge handles are drawn as squares and corner handles as circles, and
                        // empty rectangles from cramped sides are skipped.
                        RectangleF rect = GetHandlerRect(type, true);
                        if (!rect.IsEmpty)
                        {
                            graphics.FillRectangle(brushHandler, rect);
                            graphics.DrawRectangle(penHandler, rect.X, rect.Y, rect.Width, rect.Height);
                        }
                    }

                    for (DiagramDragHandlerType type = DiagramDragHandlerType.TopLeft; type <= DiagramDragHandlerType.BottomLeft; type++)
                    {
                        RectangleF rect = GetHandlerRect(type, true);
                        if (!rect.IsEmpty)
                        {
                            graphics.FillEllipse(brushHandler, rect);
                            graphics.DrawEllipse(penHandler, rect.X, rect.Y, rect.Width, rect.Height);
                        }
                    }
                }
                finally
                {
                    penHandler.Dispose();
                    brushHandler.Dispose();
                }
            }
        }

        private void PaintRotationHandler(Graphics graphics)
        {
            if (Width > 0 && Height > 0)
            {
                Pen penHandler = new Pen(Parent.RotationHandlerFrameColor, DiagramFromPixel(1));
                Brush brushHandler = new SolidBrush(Parent.RotationHandlerColor);

                try
                {
                    PointF center;
                    RectangleF rect = GetHandlerRect(DiagramDragHandlerType.Rotation, true);
                    if (!rect.IsEmpty)
                    {
                        // The connector starts at the bottom center of the rotation handle and
                        // runs downward toward the top edge.
                        center = new PointF(rect.X + rect.Width / 2, rect.Bottom);
                        graphics.DrawLine(penHandler, center, new PointF(center.X, center.Y + DiagramFromPixel(16.5F)));
                        graphics.FillEllipse(brushHandler, rect);
                        graphics.DrawEllipse(penHandler, rect.X, rect.Y, rect.Width, rect.Height);
                    }
                }
                finally
                {
                    penHandler.Dispose();
                    brushHandler.Dispose();
                }
            }
        }

        /// <summary>
        /// The frame is drawn for a selected item, or a hovered one with ShowHotFrame. Handles need
        /// selection, design mode and the container's CanShowHandler. The Parent dereference is
        /// reached only after Designing is true.
        /// </summary>
        public virtual void PaintHandlers(Forms.SkinPaintEventArgs args)
        {
            // 非混合的绘制过程

            // 将画布放到反方向旋转层
            Graphics graphics = args.Graphics;

            // 如果是可视化设计状态
            if (Designing)
            {
                // 如果是选中控件 || 控件被滑过
                // 且控件允许显示控件勾边
                if (Selected || (Hot && ShowHotFrame))
                {
                    PaintMoveHandler(graphics);
                }
            }

            // 如果是可视化设计状态
            // 且控件被选中
            // 且设计容器允许显示手柄
            if (Selected && Designing && Parent.CanShowHandler)
            {
                if (Rotatable)
                {
                    // Resize handles are painted after the rotation handle, so they sit on top
                    // where the two overlap.
                    PaintRotationHandler(graphics);
                }

                if (Resizable)
                {
                    PaintSizeHandler(graphics);
                }
            }
        }

        public virtual void PaintTo(Graphics graphics, DiagramPaintFlags flags)
        {
            // 处理混合的绘制情况
            using (SkinPaintEventArgs e = new SkinPaintEventArgs(graphics, Rectangle.Round(ClientRectangle)))
            {
                // The item's own content is painted first, and handles are added only when the
                // flags ask. The event args are disposed when painting ends.
                PaintWindow(e);
                if ((flags & DiagramPaintFlags.PaintHandlers) != 0)
                {
                    PaintHandlers(e);
                }
            }
        }

        /// <summary>
        /// 获取指定放大比的位图
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public Bitmap GetImage(float zoom, DiagramPaintFlags flags)
        {
            // The bitmap size is the rotated client box times zoom. Example: a 100x50 item with
            // NoRotation and zoom 2 gives a 200x100 image.
            RectangleF rect = ClientRectangle;
            float rotation = Rotation;

            // 设置不接受任何旋转
            if ((flags & DiagramPaintFlags.NoRotation) != 0) rotation = 0;

            // 旋转一次，计算旋转后的外边框大小和片区大小
            RectangleF newRect = rect;
            DiagramUtils.RotateRectangle(rotation, ref newRect);

            Bitmap image = new Bitmap((int)Math.Round(newRect.Width * zoom), (int)Math.Round(newRect.Height * zoom),
                System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            Graphics bufferGraphics = Graphics.FromImage(image);
            bufferGraphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            bufferGraphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.Bicubic;
            bufferGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            if (rotation != 0)
            {
                // Translate and RotateAt both prepend, so points are rotated about the client
                // center first and then shifted so the rotated box starts at the origin. The
                // appended ScaleTransform then applies the zoom last.
                System.Drawing.Drawing2D.Matrix globel = bufferGraphics.Transform;
                globel.Translate(-newRect.Left, -newRect.Top);
                globel.RotateAt(rotation, DiagramUtils.CenterPoint(rect));
                bufferGraphics.Transform = globel;
            }

            bufferGraphics.ScaleTransform(zoom, zoom, System.Drawing.Drawing2D.MatrixOrder.Append);
            PaintTo(bufferGraphics, flags);
            return image;
        }

        /// <summary>
        /// 将控制显示到流中
        /// </summary>
        /// <param name="zoom"></param>
        /// <param name="flags"></param>
        /// <returns></returns>
        public System.IO.Stream GetImageStream(float zoom, DiagramPaintFlags flags)
        {
            // The PNG is written to a memory stream and rewound to position 0, so the caller can
            // read it from the start. The caller owns the stream.
            System.IO.Stream result = new System.IO.MemoryStream();
            GetImage(zoom, flags).Save(result, System.Drawing.Imaging.ImageFormat.Png);
            result.Position = 0;
            return result;
        }

        #endregion

        #region Events

        // 鼠标点击工具栏时产生的敏感性函数
        private void WmMouseActivate(ref Message m)
        {
            // 按下 Ctrl 键且容器允许多选
            if ((Control.ModifierKeys & Keys.Control) != 0 && Parent.MultiSelect)
            {
                // 当按下 Ctrl 键的时候，切换当前控件的选中状态
                Selected = !Selected;

                Parent.SendSelectChange(this);
            }
            else if (!Selected)
            {
                // Without Ctrl, only an unselected item reacts. It selects itself and broadcasts a
                // focus change, letting other items drop their selection through OnFocusChange,
                // then reports the change. An already-selected item is left as is.
                Selected = true;
                // 发送工具获得焦点消息给容器
                Parent.BroadCastOnFocusChange(this, this);

                Parent.SendSelectChange(this);

                // 覆盖前一个控件的设置，防止在计算时出现多个对象被选中的情况
                Selected = true;
            }
        }

        // 窗口消息处理函数
        protected override void WndProc(ref Message m)
        {
            // WM.MOUSEACTIVATE is routed to WmMouseActivate first. Every message, that one
            // included, then goes on to the base handler.
            int message = m.Msg;
            switch (message)
            {
                case WM.MOUSEACTIVATE:
                    WmMouseActivate(ref m);
                    break;
                default:
                    break;
            }
            base.WndProc(ref m);
        }


        /// <summary>
        /// 当一个工具得到焦点时，容器发送消息给其他控件，让他们失去焦点状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="focusItem"></param>
        protected internal void OnFocusChange(object sender, DiagramItem focusItem)
        {
            // 如果不该控件得到控制焦点，要失去控件的选中状态（当按下 Ctrl 键选中时）
            if (focusItem != this) Selected = false;
        }

        /// <summary>
        /// 控件旋转角度发生变化时触发该事件
        /// </summary>
        [Category("Property Changed")]
        public event EventHandler RotationChanged
        {
            add
            {
                // The handler is kept in the control's Events list under the shared static key.
                Events.AddHandler(EventRotation, value);
            }
            remove
            {
                Events.RemoveHandler(EventRotation, value);
            }
        }

        /// <summary>
        /// 触发 RotationChanged 事件
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnRotationChanged(System.EventArgs e)
        {
            // Raised by the Rotation setter after the new angle is stored. With no subscribers the
            // lookup gives null and nothing is invoked.
            EventHandler eventHandler = (EventHandler)Events[EventRotation];
            eventHandler?.Invoke(this, e);
        }
        /// <summary>
        /// One key object shared by all instances, identifying the RotationChanged handler list.
        /// </summary>
        private static readonly object EventRotation = new Object();

        #endregion
    }
}
