using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;

using DORLAVIO.Forms;
using DORLAVIO.Engine;
using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls;

/// <summary>
///  UI控件容器支持代理
/// </summary>
public sealed class GContainerAgent : IDisposable, IGControlContainerAgent
{
    /// <summary>
    /// Win32 message identifiers that WndProc compares m.Msg against; its range tests for keys,
    /// IME, client mouse and non-client mouse messages depend on the Win32 numbering being
    /// contiguous inside each range.
    /// </summary>
    private const int WM_SETFOCUS = 0x0007;
    private const int WM_KILLFOCUS = 0x0008;
    private const int WM_SETTINGCHANGE = 0x001A;
    private const int WM_CANCELMODE = 0x001F;
    private const int WM_SETCURSOR = 0x0020;
    private const int WM_CONTEXTMENU = 0x007B;
    private const int WM_NCHITTEST = 0x0084;
    private const int WM_GETDLGCODE = 0x0087;
    private const int WM_NCMOUSEMOVE = 0x00A0;
    private const int WM_NCMBUTTONDBLCLK = 0x00A9;
    private const int WM_NCXBUTTONDOWN = 0x00AB;
    private const int WM_NCXBUTTONDBLCLK = 0x00AD;
    private const int WM_KEYFIRST = 0x0100;
    private const int WM_CHAR = 0x0102;
    private const int WM_KEYLAST = 0x0109;
    private const int WM_IME_STARTCOMPOSITION = 0x010D;
    private const int WM_IME_KEYLAST = 0x010F;
    private const int WM_TIMER = 0x0113;
    private const int WM_UPDATEUISTATE = 0x0128;
    /// <summary>
    /// WM_MOUSEFIRST equals WM_MOUSEMOVE and WM_MOUSELAST equals WM_MOUSEWHEEL, so the mouse branch
    /// of WndProc takes exactly the messages 0x0200 through 0x020A.
    /// </summary>
    private const int WM_MOUSEFIRST = 0x0200;
    private const int WM_MOUSEMOVE = 0x0200;
    private const int WM_RBUTTONUP = 0x0205;
    private const int WM_MOUSEWHEEL = 0x020A;
    private const int WM_MOUSELAST = 0x020A;
    private const int WM_CAPTURECHANGED = 0x0215;
    private const int WM_IME_SETCONTEXT = 0x0281;
    private const int WM_IME_NOTIFY = 0x0282;
    private const int WM_IME_CHAR = 0x0286;
    private const int WM_NCMOUSEHOVER = 0x02A0;
    private const int WM_MOUSEHOVER = 0x02A1;
    private const int WM_NCMOUSELEAVE = 0x02A2;
    private const int WM_MOUSELEAVE = 0x02A3;
    private const int WM_THEMECHANGED = 0x031A;

    /// <summary>
    /// Shared by all agents: the control that last received OnDragEnter and that gets OnDragLeave
    /// when the CurrentDropControl setter replaces it or when CurrentDropControlLeave runs.
    /// </summary>
    private static IDropTarget currentDropControl;

    /// <summary>
    /// Dispose, FocusedControl and MouseHoverControl tolerate a null owner; the other members use
    /// it without a check.
    /// </summary>
    private IGControlContainer owner;
    /// <summary>
    /// Built once in the constructor and bound to both the owner and this agent; every paint,
    /// layout, hit-test and notification loop here iterates it, and collection order doubles as
    /// z-order, with later entries drawn on top and hit first.
    /// </summary>
    private GControlCollection controls;
    /// <summary>
    /// Child that last received WM_MOUSEHOVER through the MouseHoverControl setter; replacing it
    /// sends WM_MOUSELEAVE to the previous child.
    /// </summary>
    private IGControl mouseHoverControl;
    /// <summary>
    /// Nesting counter for PerformDockLayout; while it is non-zero, a second dock pass requested on
    /// the same agent, for example from a child's bounds change, is skipped.
    /// </summary>
    private int dockingLevel;

    /// <summary>
    /// Written only by WM_CAPTURECHANGED, when capture moves to the top container's own window, and
    /// cleared by both dispose methods.
    /// </summary>
    private IGControl lastCapturedControl;

    /// <summary>
    /// When true, ScrollBy leaves child coordinates alone and ControlAtPoint shifts the hit point
    /// by the owner's AutoScrollPosition instead.
    /// </summary>
    private bool virtualScroll;

    /// <summary>
    /// Chooses the hit-test path in GetControlAtPoint: the owner's own GetControlAtPoint when true,
    /// this agent's z-order scan when false.
    /// </summary>
    private bool isClientContainer;

    /// <summary>
    /// Fixed at construction from the owner's type; gates the shell drag image helper, the
    /// recording of GControl.messagePos, and the forwarding of focus and dialog-code messages.
    /// </summary>
    private bool isTopContainer;

    /// <summary>
    /// Set by the WM_NCHITTEST branch when a child of a top container answers with a hit code above
    /// 1; WmNCMouse forwards non-client mouse messages only while it is true.
    /// </summary>
    private bool hasNCControl;

    /// <summary>
    /// Shared across all agents and created lazily by InitDropTargetHelper; it stays null when
    /// creation fails.
    /// </summary>
    private static IDropTargetHelper dropTargetHelper;

    public GContainerAgent(IGControlContainer owner) : this(owner, true)
    {
    }

    /// <summary>
    /// isClientCollection is stored as isClientContainer and only affects which hit-test
    /// GetControlAtPoint uses.
    /// </summary>
    public GContainerAgent(IGControlContainer owner, bool isClientCollection)
    {
        this.owner = owner;
        this.isClientContainer = isClientCollection;

        this.controls = new GControlCollection(owner, this);

        // Decided once here; an owner that later changes type does not change the flag.
        this.isTopContainer = (owner is IGControlTopContainer);
    }

    /// <summary>
    /// Creation is attempted only while the shared helper is null, so after a success every agent
    /// reuses the same instance, and after a failure each later drag event tries again.
    /// </summary>
    private void InitDropTargetHelper()
    {
        if (dropTargetHelper == null)
        {
            try
            {
                // IDropTargetHelper is the Windows shell interface that draws the drag image over
                // a drop target; if creating the COM object throws, the message is only traced and
                // the helper stays null, so callers must check it before use.
                dropTargetHelper = (IDropTargetHelper)new CoDragDropHelper();
            }
            catch(Exception e)
            {
                System.Diagnostics.Trace.Write("Create IDropTargetHelper Error:", e.Message);
            }
        }
    }

    /// <summary>
    /// Drops the references to the hover, last-captured and current drop controls without disposing
    /// children, without clearing the collection and without sending OnDragLeave to the drop
    /// control.
    /// </summary>
    public void DesignModeDispose()
    {
        currentDropControl = null;

        lastCapturedControl = null;
        mouseHoverControl = null;
    }

    public void Dispose()
    {
        // Layout is suspended so that disposing children does not trigger a layout pass on the
        // owner for each one.
        if (owner != null)
        {
            owner.SuspendLayout();
        }

        try
        {
            GControlCollection controlCollection = this.controls;
            if (controlCollection != null)
            {
                // Children are disposed from the last index to the first, so indices stay valid
                // even if a child's Dispose removes it from this collection.
                for (int i = controlCollection.Count - 1; i >= 0; i--)
                {
                    IGControl control = controlCollection[i];
                    control.Dispose();
                }
                // InnerClear empties whatever entries remain after the children have been
                // disposed.
                controlCollection.InnerClear();
            }

            // The static drop target is cleared for every agent, not only for controls of this
            // owner.
            currentDropControl = null;

            lastCapturedControl = null;
            mouseHoverControl = null;
        }
        finally
        {
            if (owner != null)
            {
                // Runs even when a child's Dispose throws, so the owner is never left with layout
                // suspended; false resumes without performing a layout pass now.
                owner.ResumeLayout(false);
            }
        }
    }

    ///<summary>
    /// 该容器是否包含指定的控件
    ///</summary>
    public bool Contains(IGControl ctl)
    {
        if (ctl == null)
        {
            return false;
        }

        for (IGControlContainer p = ctl.Parent as IGControlContainer; p != null; p = p.Parent as IGControlContainer)
        {
            if (p == owner)
            {
                return true;
            }
        }

        return false;
    }

    //换肤
    public static void BroadcastOnSkinChanged(IGControlContainer container)
    {
        foreach (GControl control in container.GControls)
        {
            ISkinControl skinControl = control as ISkinControl;
            if (skinControl != null)
            {
                skinControl.OnSkinChanged();
            }

            IGControlContainer subContainer = control as IGControlContainer;
            if (subContainer != null)
            {
                BroadcastOnSkinChanged(subContainer);
            }
        }
        // A container may have no non-client collection, in which case only its client controls
        // are notified.
        if (container.NCGControls != null)
        {
            foreach (GControl control in container.NCGControls)
            {
                ISkinControl skinControl = control as ISkinControl;
                if (skinControl != null)
                {
                    skinControl.OnSkinChanged();
                }

                IGControlContainer subContainer = control as IGControlContainer;
                if (subContainer != null)
                {
                    BroadcastOnSkinChanged(subContainer);
                }
            }
        }
    }

    public void NotifyCreateControl()
    {
        NotifyCreateControl(false);
    }

    /// <summary>
    /// fIgnoreVisible is passed to every child's CreateControl unchanged; the overload without it
    /// passes false.
    /// </summary>
    public void NotifyCreateControl(bool fIgnoreVisible)
    {
        foreach (GControl control in controls)
        {
            control.CreateControl(fIgnoreVisible);
        }
    }

    public void NotifyParentVisibleChanged(EventArgs e)
    {
        foreach (GControl control in controls)
        {
            control.NotifyParentVisibleChanged(e);
        }
    }

    public void NotifyParentEnabledChanged(EventArgs e)
    {
        foreach (GControl control in controls)
        {
            control.NotifyParentEnabledChanged(e);
        }
    }

    public void NotifyParentForeColorChanged(EventArgs e)
    {
        foreach (GControl control in controls)
        {
            control.NotifyParentForeColorChanged(e);
        }
    }

    public void NotifyParentBackColorChanged(EventArgs e)
    {
        foreach (GControl control in controls)
        {
            control.NotifyParentBackColorChanged(e);
        }
    }

    public void NotifyParentCursorChanged(EventArgs e)
    {
        foreach (GControl control in controls)
        {
            control.NotifyParentCursorChanged(e);
        }
    }

    public void NotifyParentUseWaitCursorChanged(EventArgs e)
    {
        // Instead of forwarding the event, the owner's current UseWaitCursor value is copied onto
        // each direct child.
        bool useWaitCursor = owner.UseWaitCursor;
        foreach (GControl control in controls)
        {
            control.UseWaitCursor = useWaitCursor;
        }
    }

    public void NotifyParentFontChanged(EventArgs e)
    {
        // Unlike the other notifications, disposed children are skipped here.
        foreach (GControl control in controls)
        {
            if (!control.IsDisposed)
            {
                control.NotifyParentFontChanged(e);
            }
        }
    }

    /// <summary>
    /// Converts through screen coordinates: owner client → screen → top container client. With the
    /// owner's client origin at screen (100,50) and the top container's at (10,10), pt (5,5)
    /// becomes (105,55) and then (95,45). Without a top container the point is returned as given.
    /// </summary>
    public Point PointToTopContainer(Point pt)
    {
        IGControlTopContainer top = TopContainer;
        if (top != null)
        {
            Point screenPt = owner.PointToScreen(pt);
            return top.PointToClient(screenPt);
        }

        return pt;
    }

    /// <summary>
    /// Does nothing when both deltas are zero.
    /// </summary>
    public void ScrollBy(int xDelta, int yDelta, bool smoothScroll, bool scrollLocation)
    {
        if (xDelta != 0 || yDelta != 0)
        {
            // Smooth scrolling needs a created and visible window: ScrollWindow moves the pixels
            // already painted in the client area, and the Invalidate and Erase flags repaint only
            // the strip that was uncovered.
            if (smoothScroll && owner.IsHandleCreated && owner.Visible)
            {
                Rectangle clientRect = owner.ClientRectangle;
                ScrollWindowFlags flags = ScrollWindowFlags.Invalidate | ScrollWindowFlags.Erase;
                owner.ScrollWindow(new Point(xDelta, yDelta), clientRect, clientRect, clientRect, IntPtr.Zero, flags);
            }

            // In normal mode every child's bounds are shifted by the delta.
            if (!virtualScroll)
            {
                for (int i = 0; i < controls.Count; i++)
                {
                    GControl ctl = controls[i];
                    ctl.OffsetBy(xDelta, yDelta);
                }
            }
            else
            {
                // In virtual mode the children keep their stored coordinates, and scrollLocation
                // decides whether they are told that their location changed.
                if (scrollLocation)
                {
                    for (int i = 0; i < controls.Count; i++)
                    {
                        GControl ctl = controls[i];
                        ctl.NotifyLocationChanged(EventArgs.Empty);
                    }
                }
            }

            // Without smooth scrolling nothing has been repainted yet, so the whole owner is
            // invalidated.
            if (!smoothScroll)
            {
                owner.Invalidate();
            }
        }
    }

    ///<summary>
    /// Scales a control's location, size, padding and margin.
    ///</summary>
    /// <param name="includedFactor">The scaling factor of a single control including padding and margin.</param>
    /// <param name="excludedFactor">The scaling factor of a single control excluding padding and margin.</param>
    ///<param name="requestingControl">The control that called scale.</param>
    public void Scale(
        SizeF includedFactor,
        SizeF excludedFactor,
        GControl requestingControl)
    {
        // Each child receives the same factors and the same requesting control, in collection
        // order.
        foreach (GControl control in controls)
        {
            control.Scale(includedFactor, excludedFactor, requestingControl);
        }
    }

    ///<summary>
    ///  绘制子控件,在PaintControl函数内调用
    /// 
    ///  绘制子控件前,已经保存了父元素的剪裁区域
    /// 
    ///  并且计算所有需要刷新的子控件的区域
    ///</summary>
    public void PaintControls(SkinPaintEventArgs args)
    {
        // Children are painted in collection order, so later entries end up on top; this matches
        // ControlAtPoint, which hit-tests from the end of the collection.
        Rectangle clip = args.ClipRectangle;

        // With more than 100 children the hot-fade effect is turned off for this paint, on the
        // shared event args.
        if (controls.Count > 100)
        {
            args.DisableHotFade = true;
        }

        foreach (GControl control in controls)
        {
            Rectangle bounds = control.Bounds;
            // RenderBounds decides whether a child is painted, but the painting itself is given
            // Bounds together with the parent's clip.
            Rectangle relBounds = control.RenderBounds;

            //避免嵌入式窗口闪烁首先保证自动区域必须包括测试,控件区域必须包括自动区域和裁剪区域
            if (!control.IsDisposed && control.VisibleCore && bounds.Width > 0 && bounds.Height > 0 && relBounds.IntersectsWith(clip))
            {
                // Reached only for children that are not disposed, are visible, have positive
                // width and height, and whose RenderBounds overlap the clip.
                control.PaintControl(args, bounds, clip);
            }
        }
    }

    public void PaintControlsOutVisualBreak(SkinPaintEventArgs e)
    {
        // Paints like PaintControls, but stops early once painting has moved past the visible
        // area; the hot-fade threshold is 20 children here.
        Rectangle clip = e.ClipRectangle;
        Rectangle parentClientRectangle = owner.ClientRectangle;

        if (controls.Count > 20)
        {
            e.DisableHotFade = true;
        }

        // Becomes true after the first child is actually painted; until then, children outside the
        // clip are simply skipped.
        bool visualInclude = false;

        foreach (GControl control in this.GControls)
        {
            Rectangle bounds = control.Bounds;
            Rectangle relBounds = control.RenderBounds;

            //避免嵌入式窗口闪烁首先保证自动区域必须包括测试,控件区域必须包括自动区域和裁剪区域
            bool include = relBounds.IntersectsWith(clip);
            // A child that overlaps the clip but is hidden, disposed or empty is skipped and does
            // not set visualInclude.
            if (include)
            {
                if (!control.IsDisposed && control.VisibleCore && bounds.Width > 0 && bounds.Height > 0)
                {
                    control.PaintControl(e, bounds, clip);
                    visualInclude = true;
                }
            }
            else
            {
                // After something has been painted, the first child that misses both the clip and
                // the owner's client area ends the loop. For example, with 50-pixel rows stacked
                // from y=0 and a 200-pixel client area, rows 0 to 3 are painted and the row at
                // y=200 breaks the loop, because Rectangle.IntersectsWith treats touching edges as
                // not overlapping. Children after it are never examined, so this only paints
                // correctly when the collection is ordered along the scroll direction.
                if (visualInclude && !relBounds.IntersectsWith(parentClientRectangle))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Returns false without moving anything for the default Top|Left anchor, or when no original
    /// parent size has been recorded. Otherwise it sets the bounds and returns true, even if the
    /// bounds did not change.
    /// </summary>
    private bool DoAnchorControl(GControl control, Size parentClientSize)
    {
        bool ret = false;
        AnchorStyles anchors = control.Anchor;

        if (anchors != (AnchorStyles.Top | AnchorStyles.Left))
        {
            Size parentSize = control.OriginalParentSize;

            if (!parentSize.IsEmpty)
            {
                // AnchorRules holds the per-axis reference values that the formulas below combine
                // with the old and new parent sizes.
                Size controlAnchorRules = control.AnchorRules;

                Rectangle controlBounds = control.Bounds;

                if ((anchors & AnchorStyles.Right) == AnchorStyles.Right)
                {
                    if ((anchors & AnchorStyles.Left) == AnchorStyles.Left)
                    {
                        // Left and Right: the width grows by exactly what the parent grew. With an
                        // original parent width of 400, a new width of 600 and a rules width of
                        // 150, the control becomes 600 - (400 - 150) = 350 wide.
                        controlBounds.Width = parentClientSize.Width - (parentSize.Width - controlAnchorRules.Width);
                    }
                    else
                    {
                        // Right only: X = new width - (original width - rules width), so the
                        // distance to the right edge is kept. A rules width of 300 with parent 400
                        // → 600 gives X = 500.
                        controlBounds.X = parentClientSize.Width - (parentSize.Width - controlAnchorRules.Width);
                    }
                }
                else
                {
                    if ((anchors & AnchorStyles.Left) != AnchorStyles.Left)
                    {
                        // Neither Left nor Right: the rules width is scaled in proportion to the
                        // parent and the control is centred on the result. A rules width of 200
                        // with parent 400 → 600 and a control 80 wide gives 200*600/400 - 40 =
                        // 260.
                        controlBounds.X = (int)((float)(controlAnchorRules.Width * parentClientSize.Width) / parentSize.Width) - (controlBounds.Width / 2);
                    }
                    else
                    {
                        //Left AnchorStyles --> UnChanged.
                    }
                }

                if ((anchors & AnchorStyles.Bottom) == AnchorStyles.Bottom)
                {
                    if ((anchors & AnchorStyles.Top) == AnchorStyles.Top)
                    {
                        // The vertical axis mirrors the horizontal one: Top and Bottom stretch the
                        // height, Bottom only keeps the distance to the bottom edge, and neither
                        // centres on the scaled rules height.
                        controlBounds.Height = parentClientSize.Height - (parentSize.Height - controlAnchorRules.Height);
                    }
                    else
                    {
                        controlBounds.Y = parentClientSize.Height - (parentSize.Height - controlAnchorRules.Height);
                    }
                }
                else
                {
                    if ((anchors & AnchorStyles.Top) != AnchorStyles.Top)
                    {
                        controlBounds.Y = (int)((float)(controlAnchorRules.Height * parentClientSize.Height) / parentSize.Height) - (controlBounds.Height / 2);
                    }
                    else
                    {
                        //Top AnchorStyles --> UnChanged.
                    }
                }

                // AnchorMove marks the bounds change as anchor-driven only while SetBoundsInternal
                // runs; the finally block clears it even when that call throws.
                control.AnchorMove = true;
                try
                {
                    control.SetBoundsInternal(controlBounds.Left, controlBounds.Top, controlBounds.Width, controlBounds.Height, BoundsSpecified.All);
                }
                finally
                {
                    control.AnchorMove = false;
                }
                ret = true;
            }
        }

        return ret;
    }

    /// <summary>
    /// Asks each child to refresh the AnchorRules that DoAnchorControl reads later.
    /// </summary>
    public void UpdateControlsAnchorRules()
    {
        foreach (GControl control in controls)
        {
            control.UpdateAnchorRules();
        }
    }

    /// <summary>
    /// Uses the owner's DisplayRectangle size as the new parent size, handles only undocked
    /// children, and invalidates the owner once if at least one child was repositioned.
    /// </summary>
    public void PerformAnchorLayout()
    {
        bool done = false;

        Size parentClientSize = owner.DisplayRectangle.Size;

        foreach (GControl control in controls)
        {
            if (control.Dock == DockStyle.None && DoAnchorControl(control, parentClientSize))
            {
                done = true;
            }
        }

        if (done)
        {
            owner.Invalidate();
        }
    }

    /// <summary>
    /// Scans from the end and answers true at the first child that needs docking. A Fill child
    /// counts even when hidden, while other dock styles count only when visible; an empty
    /// collection gives false.
    /// </summary>
    private bool ChildDockWork()
    {
        for (int i = controls.Count - 1; i >= 0; i--)
        {
            GControl ctl = controls[i];

            switch (ctl.Dock)
            {
                case DockStyle.None:
                    //忽略
                    break;
                case DockStyle.Fill:
                    //忽略隐藏状态、可见性,填充
                    return true;
                default:
                    if (ctl.VisibleCore)
                    {
                        return true;
                    }
                    break;
            }
        }

        return false;
    }

    /// <summary>
    /// Ordering test used by DoDock for the TBLRF rules: true means C1 is docked before C2, that
    /// is, closer to the outer edge.
    /// </summary>
    private bool InsertBefore(GControl C1, GControl C2, DockStyle dock)
    {
        bool ret = false;

        switch (dock)
        {
            case DockStyle.Top:
                // Top: the smaller Top comes first. On a tie the strict < keeps the control
                // already in the list first.
                ret = (C1.Top < C2.Top);
                break;

            case DockStyle.Bottom:
                // Bottom: the larger bottom edge comes first. On a tie the >= places the new
                // control before the existing one.
                ret = ((C1.Top + C1.Height) >= (C2.Top + C2.Height));
                break;

            case DockStyle.Left:
                ret = (C1.Left < C2.Left);
                break;

            case DockStyle.Right:
                ret = ((C1.Left + C1.Width) >= (C2.Left + C2.Width));
                // Fill and None fall through with false, so such controls are appended in
                // collection order.
                break;
        }

        return ret;
    }

    /// <summary>
    /// Gives the control a slice of the remaining area parentClientRect and shrinks that area by
    /// the slice. The slice starts as the whole remaining rectangle; its width is replaced by the
    /// control's width for Left and Right (or when the remaining width is negative), and its height
    /// by the control's height for Top and Bottom (or when negative).
    /// </summary>
    private void DoDockControl(IGControl control, DockStyle dock, ref Rectangle parentClientRect)
    {
        Rectangle dockRect = parentClientRect;
        Size controlSize = control.Size;
        bool dockWithMargin = control.DockWithMargin;
        // With DockWithMargin the slice is reserved at control size plus margin, and the margin is
        // taken off again after placement, so the gap stays empty.
        if (dockWithMargin)
        {
            controlSize.Width += control.Margin.Horizontal;
            controlSize.Height += control.Margin.Vertical;
        }

        if ((dockRect.Width < 0) || (dock == DockStyle.Left) || (dock == DockStyle.Right))
        {
            //宽度确定了
            dockRect.Width = controlSize.Width;
        }
        if ((dockRect.Height < 0) || (dock == DockStyle.Top) || (dock == DockStyle.Bottom))
        {
            //高度确定了
            dockRect.Height = controlSize.Height;
        }

        switch (dock)
        {
            case DockStyle.Top:
                //布局完成后调整可用区域的Y坐标和高度
                parentClientRect.Y += dockRect.Height;
                // Top: with a remaining area of (0,0,300,200) and a control 40 high, the slice is
                // (0,0,300,40) and the remaining area becomes (0,40,300,160).
                parentClientRect.Height -= dockRect.Height;
                break;

            case DockStyle.Bottom:
                //布局完成后调整可用区域的高度
                parentClientRect.Height -= dockRect.Height;
                //确定Y坐标
                dockRect.Y = parentClientRect.Bottom;
                // Bottom: continuing with a control 30 high, the remaining height drops to 130 and
                // the slice sits at Y = 40 + 130 = 170, just below the new remaining area.
                break;

            case DockStyle.Left:
                //布局完成后调整可用区域的X坐标和宽度
                parentClientRect.X += dockRect.Width;
                parentClientRect.Width -= dockRect.Width;
                break;

            case DockStyle.Right:
                //布局完成后调整可用区域的宽度
                parentClientRect.Width -= dockRect.Width;
                //确定X坐标
                dockRect.X = parentClientRect.Right;
                // Fill falls outside this switch: it takes the whole remaining area and leaves it
                // unreduced.
                break;
        }

        if (dockWithMargin)
        {
            dockRect.X += control.Margin.Left;
            dockRect.Y += control.Margin.Top;
            dockRect.Width -= control.Margin.Horizontal;
            dockRect.Height -= control.Margin.Vertical;
        }

        //设置位置和大小
        control.SetBoundsInternal(dockRect.Left, dockRect.Top, dockRect.Width, dockRect.Height, BoundsSpecified.All);
        // If the control did not take the slice size (for example because it limits its own size),
        // the remaining area is corrected by the difference. A Top slice of 40 where the control
        // ends up 30 high moves the remaining area's Y back by 10 and adds 10 to its height.
        if ((control.Width != dockRect.Width) || (control.Height != dockRect.Height))
        {
            //校正可用区域为实际可用区域
            switch (dock)
            {
                case DockStyle.Top:
                    {
                        int delta = dockRect.Height - control.Height;
                        parentClientRect.Y -= delta;
                        parentClientRect.Height += delta;
                    }
                    break;

                case DockStyle.Bottom:
                    parentClientRect.Height += dockRect.Height - control.Height;
                    break;

                case DockStyle.Left:
                    {
                        int delta = dockRect.Width - control.Width;
                        parentClientRect.X -= delta;
                        parentClientRect.Width += delta;
                    }
                    break;

                case DockStyle.Right:
                    parentClientRect.Width += dockRect.Width - control.Width;
                    break;

                case DockStyle.Fill:
                    // For Fill, the size difference is added to the remaining width and height.
                    parentClientRect.Width += dockRect.Width - control.Width;
                    parentClientRect.Height += dockRect.Height - control.Height;
                    break;
            }
        }
    }

    /// <summary>
    /// Collects the visible children with the given dock style (visibility is ignored only for
    /// None) and keeps them sorted by insertion according to InsertBefore. For example, three Top
    /// children at Top = 50, 0 and 20 are docked in the order 0, 20, 50, so their visual stacking
    /// order is kept.
    /// </summary>
    private void DoDock(DockStyle dock, ref Rectangle clientRect)
    {
        ArrayList sameDocks = new ArrayList();

        foreach (GControl control in this.GControls)
        {
            if (control.Dock == dock)
            {
                if (dock != DockStyle.None)
                {
                    if (!control.VisibleCore)
                    {
                        continue;
                    }
                }

                int index = 0;
                while ((index < sameDocks.Count) && !this.InsertBefore(control, (GControl)sameDocks[index], dock))
                {
                    index++;
                }
                // index is the first position where the control sorts before the existing entry,
                // or the end of the list.
                sameDocks.Insert(index, control);
            }
        }
        {
            for (int i = 0; i < sameDocks.Count; i++)
            {
                GControl dockedControl = (GControl)sameDocks[i];
                // Each call shrinks clientRect, so every later control of the same style is placed
                // inside what the earlier ones left.
                this.DoDockControl(dockedControl, dock, ref clientRect);
            }
        }
    }

    /// <summary>
    /// Docks edge controls in collection order, index 0 first, so earlier entries take the
    /// outermost slices. Fill children are held back until all edges are done, whatever their
    /// position, and unlike edge controls they are laid out even when hidden.
    /// </summary>
    private void DockWithZOrderRules(ref Rectangle clientRect)
    {
        ArrayList fillControls = new ArrayList();

        for (int i = 0; i < controls.Count; i++)
        {
            GControl ctl = controls[i];
            switch (ctl.Dock)
            {
                case DockStyle.None:
                    continue;

                case DockStyle.Fill:
                    fillControls.Add(ctl);
                    break;

                default:
                    if (ctl.VisibleCore)
                    {
                        DoDockControl(ctl, ctl.Dock, ref clientRect);
                    }
                    break;
            }
        }

        for (int i = 0; i < fillControls.Count; i++)
        {
            GControl ctl = (GControl)fillControls[i];
            DoDockControl(ctl, ctl.Dock, ref clientRect);
        }
    }

    /// <summary>
    /// Docks all Top children, then Bottom, Left, Right and finally Fill, so top and bottom bars
    /// span the full width and left and right bars fit between them.
    /// </summary>
    private void DockWithTBLRRules(ref Rectangle clientRect)
    {
        DoDock(DockStyle.Top, ref clientRect);
        DoDock(DockStyle.Bottom, ref clientRect);
        DoDock(DockStyle.Left, ref clientRect);
        DoDock(DockStyle.Right, ref clientRect);
        DoDock(DockStyle.Fill, ref clientRect);
    }

    /// <summary>
    ///   执行布局
    /// </summary>
    /// <param name="dockRules">排序规则，ZOrder——从底部到顶部，TBLRF——上下左右后填充</param>
    public void PerformDockLayout(DockOrderRules dockRules)
    {
        // Skips the whole pass when no child needs docking, which also avoids the Invalidate.
        if (ChildDockWork())
        {
            // Only the outermost call docks: a layout request raised on this agent while the pass
            // is still running finds dockingLevel at 1 and returns.
            if (dockingLevel == 0)
            {
                try
                {
                    dockingLevel++;
                    // DisplayRectangle is the starting area, and each docked child carves it down.
                    Rectangle clientRect = owner.DisplayRectangle;
                    switch (dockRules)
                    {
                        case DockOrderRules.ZOrder:
                            DockWithZOrderRules(ref clientRect);
                            break;
                        case DockOrderRules.TBLRF:
                            DockWithTBLRRules(ref clientRect);
                            break;
                    }
                }
                finally
                {
                    dockingLevel--;
                    // The owner is repainted after every pass, including when docking throws or
                    // when dockRules matches neither case.
                    owner.Invalidate();
                }
            }
        }
    }

    /// <summary>
    /// Returns the nearest ancestor that is a GScrollableControl, excluding ctl itself, or null
    /// when the parent chain ends or reaches a parent that is not an IGControlContainer.
    /// </summary>
    private GScrollableControl FindScrollableParent(IGControl ctl)
    {
        IGControlContainer parent = ctl.Parent as IGControlContainer;
        while (parent != null && !(parent is GScrollableControl))
        {
            parent = parent.Parent as IGControlContainer;
        }

        if (parent != null)
        {
            return (GScrollableControl)parent;
        }

        return null;
    }

    /// <summary>
    /// 滚动令当前容器令活动控件可视
    /// </summary>
    /// <param name="partialOk">是否允许部分控件不可视（未完全显示）</param>
    public void ScrollActiveControlIntoView(bool partialOk)
    {
        // Starts from the owner's focused control; when it is not a GControl, nothing scrolls.
        GControl scrollActivecCtl = FocusedControl as GControl;
        if (scrollActivecCtl != null)
        {
            GScrollableControl scrollableCtl = FindScrollableParent(scrollActivecCtl);
            while (scrollableCtl != null)
            {
                // Each scrollable ancestor scrolls the previous level into view, starting with the
                // focused control and then each inner scrollable container. A button inside a
                // scrollable panel inside a scrollable form first scrolls the panel and then the
                // form.
                scrollableCtl.ScrollControlIntoView(scrollActivecCtl, partialOk);
                scrollActivecCtl = scrollableCtl;
                scrollableCtl = FindScrollableParent(scrollActivecCtl);
            }
        }
    }

    /// <summary>
    /// 将容器内当前控件切换到下一个或前一个控件（将焦点设置到下一个/前一个控件）
    /// </summary>
    /// <param name="forward">是否向前移动</param>
    /// <param name="wrap">如果到尾则由头部还是结尾开始查找</param>
    /// <param name="tabStopOnly">是否仅仅只允许TabStop的控件</param>
    public static bool SelectNextControl(IGControlContainer container, IGControl ctl, bool forward, bool wrap, bool tabStopOnly)
    {
        // alsoCheckParent is fixed to true, so a candidate anywhere below the container, not only
        // a direct child, can be selected.
        bool alsoCheckParent = true;

        if (!container.Contains(ctl) || (!alsoCheckParent && ctl.Parent != container))
        {
            // A start control outside the container is replaced by null, so GetNextControl begins
            // at the container and returns its first control in tab order.
            ctl = null;
        }

        bool wrapped = false;

        // The loop ends when traversal returns to the starting control, that is, after one full
        // cycle without a selectable candidate.
        IGControl start = ctl;
        do
        {
            ctl = GetNextControl(container, ctl, forward);
            // null marks the end of the traversal. Without wrap the search ends here. With wrap
            // the first null sets wrapped, and the next GetNextControl call, given null, starts
            // again from the container; a second null means a full pass found nothing.
            if (ctl == null)
            {
                if (!wrap)
                {
                    break;
                }

                if (wrapped)
                {
                    return false;
                }
                wrapped = true;
            }
            else if (ctl.CanSelect)
            {
                // A candidate must report CanSelect and, when tabStopOnly is set, also TabStop.
                // For children A(0), B(1, disabled) and C(2) with A focused, moving forward skips
                // B and selects C.
                if (!tabStopOnly || ctl.TabStop)
                {
                    if (alsoCheckParent || ctl.Parent == container)
                    {
                        ((IFocusableGControl)ctl).Select(true, forward);
                        return true;
                    }
                }
            }
        }
        while (ctl != start);

        return false;
    }

    /// <summary>
    /// A focus container keeps its own tab cycle, so GetNextControl does not descend into it unless
    /// it is the boundary container itself.
    /// </summary>
    private static bool IsFocusManagingContainerControl(IGControlContainer ctl)
    {
        return ctl.IsFocusContainer;
    }

    /// <summary>
    /// 获取容器边界内下一个（有效）控件,遍历方式为扁平方式（不管是否包含关系,但不超过父容器）
    /// </summary>
    /// <param name="container">遍历范围边界容器</param>
    /// <param name="firstCtl">起始控件</param>
    /// <param name="forward">是否向前遍历</param>
    /// <returns>返回找到控件,超出边界或到尾部，则返回null</returns>
    public static IGControl GetNextControl(IGControlContainer container, IGControl firstCtl, bool forward)
    {
        IControl ictl = firstCtl;

        // When firstCtl is not inside the container (including null), traversal starts from the
        // container itself.
        if (!container.Contains(firstCtl))
        {
            ictl = container;
        }

        if (forward)
        {
            IGControlContainer pctl = ictl as IGControlContainer;

            //如果没到边界且前进则打入容器
            if (pctl != null && pctl.GControls.Count > 0)
            {
                // Forward first descends: the boundary container, or any child container that is
                // not a focus container, gives its first child in tab order when it has one.
                if (ictl == container || !IsFocusManagingContainerControl(pctl)) //（边界容器）允许重头搜索（铁定打入）或（非容器）不是焦点容器
                {
                    IGControl firstChild = GetFirstChildControlInTabOrder(pctl, true);
                    if (firstChild != null)
                    {
                        return firstChild;
                    }
                }
            }

            // Then it looks for the next sibling and, when there is none, moves up one level and
            // repeats; reaching the container ends with null.
            while (ictl != null && ictl != container)
            {
                int ctlIndex = ictl.TabIndex;

                bool found = false;

                IGControl nextCtl = null;

                IGControlContainer parent = ictl.Parent as IGControlContainer;
                int count = 0;
                IGControlCollection parentControls = null;
                if (parent != null)
                {
                    parentControls = parent.GControls;
                    count = parentControls.Count;
                }

                for (int i = 0; i < count; i++)
                {
                    IGControl tctl = parentControls[i];

                    if (tctl == ictl)
                    {
                        found = true;
                        continue;
                    }

                    // The next sibling has the smallest TabIndex that is at least the current one.
                    // An equal TabIndex counts only for controls after the current one in
                    // collection order (found), and among equal indices the first in collection
                    // order wins because of the strict >. With A(0), B(1), C(1) and B current, C
                    // is next; with C current, B does not qualify.
                    if (tctl.TabIndex >= ctlIndex &&
                        (nextCtl == null || nextCtl.TabIndex > tctl.TabIndex) &&
                        (tctl.TabIndex != ctlIndex || found)
                        )
                    {
                        nextCtl = tctl;
                    }
                }

                if (nextCtl != null)
                {
                    return nextCtl;
                }

                ictl = ictl.Parent as IControl;
            }
        }
        else
        {
            // Backward searches the siblings for the largest TabIndex at or below the current one;
            // an equal index qualifies only for controls before the current one in collection
            // order, because found is set when the reverse scan passes the current control.
            if (ictl != container)
            {
                int ctlIndex = ictl.TabIndex;

                bool found = false;

                IGControl nextCtl = null;

                IGControlContainer parent = ictl.Parent as IGControlContainer;
                int count = 0;
                IGControlCollection parentControls = null;
                if (parent != null)
                {
                    parentControls = parent.GControls;
                    count = parentControls.Count;
                }

                for (int i = count - 1; i >= 0; i--)
                {
                    IGControl tctl = parentControls[i];

                    if (tctl == ictl)
                    {
                        found = true;
                        continue;
                    }

                    if (tctl.TabIndex <= ctlIndex &&
                        (nextCtl == null || nextCtl.TabIndex < tctl.TabIndex) &&
                        (tctl.TabIndex != ctlIndex || found)
                        )
                    {
                        nextCtl = tctl;
                    }
                }

                if (nextCtl != null)
                {
                    ictl = nextCtl;
                }
                else
                {
                    //当前控件是打入的最末位置
                    if (parent != container)
                    {
                        // With no earlier sibling the parent itself is the previous control, since
                        // a container comes before its children in backward order; at the boundary
                        // container the result is null.
                        return parent as GControl;
                    }
                    else
                    {
                        return null;
                    }
                }
            }

            // The chosen control, or the container when traversal started outside it, is then
            // descended to its last child in tab order, level by level, while each level is a
            // non-focus container with children. For a panel P(0) holding x(0) and y(1), followed
            // by button Q(1), going backward from Q gives P and then y.
            IGControlContainer ictlCont = ictl as IGControlContainer;

            if (ictlCont != null)
            {
                IGControlCollection ictlControls = ictlCont.GControls;

                while (ictlControls != null && ictlControls.Count > 0 &&
                    (ictlCont == container || !IsFocusManagingContainerControl(ictlCont)))
                {
                    IGControl rctl = GetFirstChildControlInTabOrder(ictlCont, false);
                    if (rctl == null)
                    {
                        //找不到子元素
                        break;
                    }

                    ictl = rctl;

                    ictlCont = ictl as IGControlContainer;
                    if (ictlCont != null)
                    {
                        ictlControls = ictlCont.GControls;
                    }
                    else
                    {
                        ictlControls = null;
                    }
                }
            }
        }

        // The boundary container itself is never returned.
        if (ictl != container)
        {
            return ictl as GControl;
        }

        return null;
    }

    /// <summary>
    /// Forward returns the smallest TabIndex, the first in collection order on ties; backward
    /// returns the largest, the last in collection order on ties because the scan runs from the
    /// end. For TabIndex values [2,0,0], forward gives index 1 and backward gives index 0. An empty
    /// container gives null.
    /// </summary>
    private static IGControl GetFirstChildControlInTabOrder(IGControlContainer container, bool forward)
    {
        IGControl result = null;

        if (forward)
        {
            for (int i = 0; i < container.GControls.Count; i++)
            {
                if (result == null || result.TabIndex > container.GControls[i].TabIndex)
                {
                    result = container.GControls[i];
                }
            }
        }
        else
        {
            for (int i = container.GControls.Count - 1; i >= 0; i--)
            {
                if (result == null || result.TabIndex < container.GControls[i].TabIndex)
                {
                    result = container.GControls[i];
                }
            }
        }

        return result;
    }

    //目前只支持箭头键和tab键处理
    public static bool ProcessDialogKey(IGControlContainer container, Keys keyData)
    {
        // Keys combined with Ctrl or Alt are never handled here; false lets the caller process
        // them.
        if ((keyData & (Keys.Control | Keys.Alt)) == 0)
        {
            Keys keyCode = keyData & Keys.KeyCode;

            switch (keyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    //箭头键，循环切换控件焦点
                    if (ProcessArrowKey(container, keyCode == Keys.Right || keyCode == Keys.Down))
                    {
                        return true;
                    }
                    break;

                case Keys.Tab:

                    //TAB键，循环切换控件焦点
                    if (ProcessTabKey(container, (keyData & Keys.Shift) == 0, false))
                    {
                        return true;
                    }
                    break;
            }
        }

        return false;
    }

    public static bool ProcessArrowKey(IGControlContainer container, bool forward)
    {
        // Arrow navigation starts at the container's focused control, wraps at both ends, and only
        // lands on TabStop controls.
        return SelectNextControl(container, container.FocusedControl, forward, true, true);
    }

    public static bool ProcessTabKey(IGControlContainer container, bool forward, bool wrapBack)
    {
        //切换到下一个控件
        if (SelectNextControl(container, container.FocusedControl, forward, wrapBack, true))
        {
            return true;
        }

        //控件切换失败
        return false;
    }

    /// <summary>
    /// Both arguments are cast to IFocusableGControl; a null casts fine, but a non-null control
    /// that does not implement it throws InvalidCastException.
    /// </summary>
    public static void UpdateActiveControlInner(IGControl oldControl, IGControl newControl)
    {
        UpdateActiveControlInner((IFocusableGControl)oldControl, (IFocusableGControl)newControl);
    }

    /// <summary>
    /// When old and new differ, the old control gets NotifyLostFocus and then NotifyLeave for
    /// itself and for each focusable ancestor whose IsDescendant(newControl) is false. The new
    /// control then gets NotifyGotFocus and NotifyEnter along its own chain, using
    /// IsDescendant(oldControl). Both walks stop at the first ancestor that is not
    /// IFocusableGControl.
    /// </summary>
    internal static void UpdateActiveControlInner(IFocusableGControl oldControl, IFocusableGControl newControl)
    {
        if (oldControl != null)
        {
            if (newControl != oldControl) //如果是同一个则不处理
            {
                oldControl.NotifyLostFocus();

                for (IFocusableGControl scan = oldControl; scan != null; scan = scan.Parent as IFocusableGControl)
                {
                    IFocusableGControl focusableScan = scan;
                    if (focusableScan != null)
                    {
                        if (newControl == null || !focusableScan.IsDescendant(newControl))
                        {
                            focusableScan.NotifyLeave();
                        }
                    }
                }
            }
        }

        // The got-focus and enter notifications are sent only when the new control can be selected
        // and reports FocusedCore; they also run when old and new are the same control.
        if (newControl != null && newControl.CanSelect && newControl.FocusedCore)
        {
            newControl.NotifyGotFocus();

            for (IFocusableGControl scan = newControl; scan != null; scan = scan.Parent as IFocusableGControl)
            {
                IFocusableGControl focusableScan = scan;
                if (focusableScan != null)
                {
                    if (oldControl == null || !focusableScan.IsDescendant(oldControl))
                    {
                        focusableScan.NotifyEnter();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Same as the static overload: the casts throw when a non-null control is not
    /// IFocusableGControl.
    /// </summary>
    public void UpdateActiveControl(IGControl oldControl, IGControl newControl)
    {
        UpdateActiveControlInner((IFocusableGControl)oldControl, (IFocusableGControl)newControl);
    }

    ///<summary>
    /// 取控件
    ///</summary>
    public GControl ControlAtPoint(Point pt)
    {
        // In virtual-scroll mode the children keep unscrolled coordinates, so the owner's
        // AutoScrollPosition is added to the point before testing.
        if (virtualScroll)
        {
            Point ptOffset = owner.AutoScrollPosition;
            pt.Offset(ptOffset.X, ptOffset.Y);
        }

        // Scans from the end of the collection, so the topmost child wins; hidden and disabled
        // children are never hit.
        for (int i = controls.Count - 1; i >= 0; i--)
        {
            GControl control = controls[i];
            if (!control.VisibleCore || !control.EnabledCore)
            {
                continue;
            }

            if (control.HitOnBody(pt))
            {
                return control;
            }
        }

        return null;
    }

    public GControl ControlAtPoint(Point pt, bool allLevel)
    {
        if (virtualScroll)
        {
            Point ptOffset = owner.AutoScrollPosition;
            pt.Offset(ptOffset.X, ptOffset.Y);
        }

        for (int i = controls.Count - 1; i >= 0; i--)
        {
            GControl control = controls[i];
            if (!control.VisibleCore || !control.EnabledCore)
            {
                continue;
            }

            if (control.HitOnBody(pt))
            {
                if (allLevel)
                {
                    IGControlContainer container = control as IGControlContainer;
                    if (container != null)
                    {
                        // The point is made relative to the hit child by subtracting its Left and
                        // Top, and the search then continues through the static overload, which
                        // returns the deepest hit or null.
                        Point childPt = new Point(pt.X - control.Left, pt.Y - control.Top);
                        GControl ret = ControlAtPoint(container, childPt, allLevel) as GControl;
                        if (ret != null)
                        {
                            return ret;
                        }
                    }
                }

                // With allLevel false, or when no deeper control is hit, the direct child itself
                // is the result.
                return control;
            }
        }

        return null;
    }

    public static IGControl ControlAtPoint(IGControlContainer container, Point pt, bool recursive)
    {
        // Here AutoScrollPosition is subtracted: with a scroll position of (0,-30), pt (10,10)
        // becomes (10,40).
        if (container.VirtualScroll)
        {
            Point ptOffset = container.AutoScrollPosition;
            pt.Offset(-ptOffset.X, -ptOffset.Y);
        }

        for (int i = container.GControls.Count - 1; i >= 0; i--)
        {
            IGControl control = container.GControls[i];
            if (!control.VisibleCore || !control.EnabledCore)
            {
                continue;
            }

            // Like the instance overload, the topmost visible, enabled child whose body contains
            // the point wins, and recursion prefers the deepest hit control.
            if (control.HitOnBody(pt))
            {
                if (recursive)
                {
                    IGControlContainer subContainer = control as IGControlContainer;
                    if (subContainer != null)
                    {
                        Point childPt = new Point(pt.X - control.Left, pt.Y - control.Top);
                        IGControl subRet = ControlAtPoint(subContainer, childPt, recursive);
                        if (subRet != null)
                        {
                            return subRet;
                        }
                    }
                }
                return control;
            }
        }

        return null;
    }

    //获取可以拖放目的点的控件
    public static IGControl GetAllowDropControlAtPoint(IGControlContainer container, Point pt, bool recursive)
    {
        // Hit-testing is delegated to the container's own GetControlAtPoint, so it follows that
        // container's rules rather than the agent scan.
        IGControl ctl = container.GetControlAtPoint(pt);
        if (ctl != null)
        {
            if (recursive)
            {
                IGControlContainer subContainer = ctl as IGControlContainer;
                if (subContainer != null)
                {
                    Point childPt = ctl.ParentToClient(pt);
                    IGControl subCtl = GetAllowDropControlAtPoint(subContainer, childPt, recursive);
                    if (subCtl != null)
                    {
                        //注意：即便子容器不允许拖放也可以尝试他的子孙控件
                        return subCtl;
                    }
                }
            }

            // A descendant that accepts drops wins over the hit control. Otherwise the hit control
            // is returned only if it allows drops, and the container itself is never returned.
            if (ctl.AllowDrop)
            {
                return ctl;
            }
        }

        return null;
    }

    private IGControl ControlAtScreenPoint(Point pt)
    {
        // Converts a screen point into the owner's client coordinates and returns the deepest
        // control under it that accepts drops, or null.
        return GetAllowDropControlAtPoint(this.owner, this.owner.PointToClient(pt), true);
    }

    private static IControl ControlAtScreenPoint(IControl control, Point pt)
    {
        // A container is searched for a drop-accepting descendant, which may give null; any other
        // control is returned as the target itself.
        IGControlContainer gcontainer = control as IGControlContainer;
        if (gcontainer != null)
        {
            return GetAllowDropControlAtPoint(gcontainer, gcontainer.PointToClient(pt), true);
        }

        return control;
    }

    private static IControl ControlAtScreenPoint(IControl control, int x, int y)
    {
        return ControlAtScreenPoint(control, new Point(x, y));
    }

    private IGControl ControlAtScreenPoint(int x, int y)
    {
        return this.ControlAtScreenPoint(new Point(x, y));
    }

    private static IDropTarget CurrentDropControl
    {
        set
        {
            // Assigning the same control again sends nothing. Otherwise the previous control gets
            // OnDragLeave before it is replaced, which lets OnDragEnter and OnDragOver call the
            // new target's enter first and the old target's leave afterwards.
            if (value != currentDropControl)
            {
                //notify the previous control that the drag op is exiting
                if (currentDropControl != null)
                {
                    currentDropControl.OnDragLeave(EventArgs.Empty);
                }

                currentDropControl = value;
            }
        }
        get
        {
            return currentDropControl;
        }
    }

    public bool OnDragEnter(System.Windows.Forms.DragEventArgs drgevent)
    {
        // Dispatch to the child controls runs first; its result is what this method returns.
        bool result = OnDragEnter(owner, drgevent);

        // The shell drag image is handled only by a top container that is not in design mode and
        // accepts drops, and only when the dragged data is a COM IDataObject.
        if (isTopContainer && !owner.DesignMode && owner.AllowDrop)
        {
            // set up the drop-target manager if we haven't already
            System.Runtime.InteropServices.ComTypes.IDataObject iData = drgevent.Data as System.Runtime.InteropServices.ComTypes.IDataObject;
            if (iData != null)
            {
                InitDropTargetHelper();
                if (dropTargetHelper != null)
                {
                    //And set up the dragenter information..
                    Point p = new Point(drgevent.X, drgevent.Y);

                    //注意：批量输入会导致拖拽图像Win7操作无反应
                    try
                    {
                        // DragEventArgs X and Y are screen coordinates, which is what the helper
                        // expects; the effect passed is the one set by the child during dispatch.
                        dropTargetHelper.DragEnter(owner.Handle, iData, ref p, drgevent.Effect);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.Message);
                    }
                }
            }
        }

        return result;
    }

    public static bool OnDragEnter(IControl container, System.Windows.Forms.DragEventArgs drgevent)
    {
        // Looks for the control under the screen point that accepts drops; when there is none, the
        // drag is refused below.
        IControl target = ControlAtScreenPoint(container, drgevent.X, drgevent.Y);
        if (target != null)
        {
            IDropTarget ctl = target;

            //若有限一控件和当前控件一样,就不切换了
            if (target != currentDropControl)
            {
                ctl.OnDragEnter(drgevent);
            }

            CurrentDropControl = ctl;

            // True only when the target set an Effect that is among the source's AllowedEffect; in
            // every other case Effect is forced to None.
            if ((drgevent.AllowedEffect & drgevent.Effect) != DragDropEffects.None)
            {
                return true;
            }
        }

        drgevent.Effect = DragDropEffects.None;
        return false;
    }

    //控件释放焦点(强制拖拽释放)
    public static void CurrentDropControlLeave(EventArgs drgevent)
    {
        if (currentDropControl != null)
        {
            IDropTarget ctl = currentDropControl;

            ctl.OnDragLeave(drgevent);

            currentDropControl = null;
        }
    }

    public bool OnDragOver(System.Windows.Forms.DragEventArgs drgevent)
    {
        bool result = OnDragOver(owner, drgevent);

        if (isTopContainer && !owner.DesignMode && owner.AllowDrop)
        {
            InitDropTargetHelper();
            if (dropTargetHelper != null)
            {
                //And set up the dragenter information..
                Point p = new Point(drgevent.X, drgevent.Y);

                // Only the drag image position is updated here; the data object was passed to the
                // helper in DragEnter.
                dropTargetHelper.DragOver(ref p, drgevent.Effect);
            }
        }
        return result;
    }

    public static bool OnDragOver(IControl container, System.Windows.Forms.DragEventArgs drgevent)
    {
        IControl target = ControlAtScreenPoint(container, drgevent.X, drgevent.Y);
        if (target != null)
        {
            IDropTarget ctl = target;

            // When the pointer has moved onto a different control, that control gets OnDragEnter
            // instead of OnDragOver, and the setter then sends leave to the old one.
            if (target != currentDropControl)
            {
                //notify this control that the drag is entering
                ctl.OnDragEnter(drgevent);
            }
            else
            {
                ctl.OnDragOver(drgevent);
            }
            CurrentDropControl = ctl;

            if ((drgevent.AllowedEffect & drgevent.Effect) != DragDropEffects.None)
            {
                return true;
            }
        }
        else
        {
            // With no drop-accepting control under the pointer, the current target is left and
            // Effect becomes None.
            CurrentDropControlLeave(drgevent);
        }

        drgevent.Effect = DragDropEffects.None;
        return false;
    }

    public bool OnDragDrop(System.Windows.Forms.DragEventArgs drgevent)
    {
        if (isTopContainer && !owner.DesignMode && owner.AllowDrop)
        {
            // set up the drop-target manager if we haven't already
            System.Runtime.InteropServices.ComTypes.IDataObject iData = drgevent.Data as System.Runtime.InteropServices.ComTypes.IDataObject;
            if (iData != null)
            {
                InitDropTargetHelper();
                if (dropTargetHelper != null)
                {
                    //And set up the dragenter information..
                    Point p = new Point(drgevent.X, drgevent.Y);

                    //注意：批量输入会导致拖拽图像Win7操作无反应
                    try
                    {
                        //CurrentDropControl不为null
                        dropTargetHelper.Drop(iData, ref p, drgevent.Effect);
                    }
                    catch (Exception e)
                    {
                        System.Diagnostics.Trace.WriteLine(e.Message);
                    }
                }
            }
        }

        // The shell helper finishes its drag image before the children get the drop.
        return OnDragDrop(owner, drgevent);
    }

    public static bool OnDragDrop(IControl container, System.Windows.Forms.DragEventArgs drgevent)
    {
        IControl target = ControlAtScreenPoint(container, drgevent.X, drgevent.Y);
        if (target != null)
        {
            IDropTarget ctl = target;

            // A drop on a control that never saw enter gets OnDragEnter first, so every drop
            // target has entered before it drops.
            if (target != currentDropControl)
            {
                //notify this control it's being dragged over
                ctl.OnDragEnter(drgevent);
            }

            ctl.OnDragDrop(drgevent);

            //抛上事件以后控件就不再释放了
            currentDropControl = null;

            // The return value follows the same rule as enter and over: true only when the Effect
            // left after OnDragDrop is among the allowed effects.
            if ((drgevent.AllowedEffect & drgevent.Effect) != DragDropEffects.None)
            {
                return true;
            }
        }

        drgevent.Effect = DragDropEffects.None;
        return false;
    }

    public bool OnDragLeave(EventArgs e)
    {
        // Unlike enter, over and drop, the helper's DragLeave is called without checking
        // AllowDrop.
        if (isTopContainer && !owner.DesignMode)
        {
            InitDropTargetHelper();
            if (dropTargetHelper != null)
            {
                dropTargetHelper.DragLeave();
            }
        }

        CurrentDropControlLeave(e);
        // Always returns false, whether or not a control was left.
        return false;
    }

    public static bool OnDragLeave(IControl container, EventArgs e)
    {
        // The container argument is not used; only the shared current target is left.
        CurrentDropControlLeave(e);

        return false;
    }

    /// <summary>
    ///  返回该容器包含的顶级顶层容器
    /// </summary>
    public IGControlTopContainer TopContainer
    {
        get
        {
            // The walk starts with the owner itself, so a top container is its own TopContainer;
            // it stops with null when a parent is not an IControl.
            IControl control = owner;
            while (control != null)
            {
                IGControlTopContainer ret = control as IGControlTopContainer;
                if (ret != null)
                {
                    return ret;
                }
                control = control.Parent as IControl;
            }
            return null;
        }
    }

    // returns true is we should not process the message
    public bool OnPreviewKeyDown(PreviewKeyDownEventArgs e)
    {
        // Chooses the captured control when it is not the owner, shares the owner's top container,
        // and IsDescendant(owner) is false for it; otherwise the focused control is chosen.
        // Returns false only when neither exists.
        IGControl previewCtl = null;

        IGControl captureCtl = GControl.CapturedControl;

        //本地顶级UI容器规则限制
        if (captureCtl != null &&

            //当前容器不是捕获控件
            captureCtl != owner &&

            //捕获控件就是当前容器包容的顶级容器
            captureCtl.TopContainer == this.TopContainer &&

            //捕获容器不能是当前容器的子孙容器
            !captureCtl.IsDescendant(owner as IGControl)
            )
        {
            //那么由捕获的顶级容器在此容器上进行顶层处理
            previewCtl = GControl.CapturedControl;
        }
        else if (FocusedControl != null)
        {
            previewCtl = FocusedControl;
        }

        if (previewCtl != null)
        {
            previewCtl.NotifyPreviewKeyDown(e);
            return true;
        }

        return false;
    }

    private IGControl GetControlAtPoint(Point pt)
    {
        // Client containers leave hit-testing to the owner. Other containers use the agent's scan,
        // which applies the virtual-scroll offset and picks the topmost child.
        if (isClientContainer)
        {
            //客户端顶级容器(客户端/非客户端)不允许具有Z次序的UI控件
            return owner.GetControlAtPoint(pt);
        }
        else
        {
            //Z次序容器使用容器代理获取包含点的控件
            return ControlAtPoint(pt);
        }
    }

    private bool WmSetCursor(ref Message m, ref bool handled, Rectangle clipBounds, bool clipToBounds)
    {
        //worry about this computation for thicker mouse cursors
        if (Win32NativeMethods.Util.LOWORD(m.LParam) == 1) //HTCLIENT
        {
            // The Win32 cursor position of the current message (screen coordinates) is stored in
            // the shared GControl.messagePos and converted to owner client coordinates.
            GControl.messagePos = Win32NativeMethods.GetMessagePos();

            Point pt = owner.PointToClient(GControl.messagePos);

            // With clipToBounds, points outside clipBounds are left to the caller.
            if (!clipToBounds || clipBounds.Contains(pt))
            {
                IGControl ctl = GetControlAtPoint(pt);
                if (ctl != null)
                {
                    ctl.Perform(ref m); //调用控件消息处理函数链进行消息处理
                    handled = (m.Result != IntPtr.Zero);   //返回是否已处理
                    // Returns true whenever a child was found, even if it left Result at zero;
                    // handled tells the caller whether the child set the cursor.
                    return true;
                }
            }
        }

        return false;
    }

    private bool WmNCMouse(ref Message m, int newMsg, ref bool handled)
    {
        bool ret = false;

        // Non-client mouse messages are forwarded only after an earlier WM_NCHITTEST found a child
        // claiming a non-client hit code.
        if (hasNCControl)
        {
            //低位为小，高位为大
            Point ptScreen = new Point(Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam));

            if (isTopContainer)
            {
                GControl.messagePos = ptScreen;
            }

            // Non-client mouse messages carry screen coordinates in lParam, so they are converted
            // to owner client coordinates to find the child, and then to that child's client
            // coordinates.
            Point pt = owner.PointToClient(ptScreen);

            if (owner.ClientRectangle.Contains(pt))
            {
                IGControl ctl = GetControlAtPoint(pt);

                if (ctl != null)
                {
                    // Hover tracking follows the pointer only while no control holds capture.
                    if (GControl.CapturedControl == null)
                    {
                        MouseHoverControl = ctl;
                    }

                    pt = ctl.PointToClient(ptScreen);

                    //NC消息无法转发父亲……
                    Message scrolledMsg = Message.Create(m.HWnd, newMsg, IntPtr.Zero, Win32NativeMethods.Util.MAKELPARAM(pt.X, pt.Y));
                    // The child receives the client-area message given in newMsg with wParam zero
                    // and its own client coordinates.
                    ctl.Perform(ref scrolledMsg);

                    //处理标志（一定要处理noclient消息）
                    handled = scrolledMsg.Result != IntPtr.Zero;
                    ret = true;
                }
            }
        }

        return ret;
    }

    ///<summary>
    ///  广播消息(IME同步,换肤)
    ///</summary>
    public void BroadcastMsg(ref Message m, bool recursive)
    {
        // Sends the message to the owner's direct children, and with recursive to all descendants
        // depth-first.
        BroadcastMsg(owner, ref m, recursive);
    }

    ///<summary>
    ///  广播消息(IME同步,换肤)
    ///</summary>
    public static void BroadcastMsg(IGControlContainer container, ref Message m, bool recursive)
    {
        if (container != null)
        {
            foreach (IGControl control in container.GControls)
            {
                // The same Message is passed by reference to every child, so a Result set by one
                // child is still present when the next one receives it.
                control.Perform(ref m);

                if (recursive)
                {
                    IGControlContainer containerChild = control as IGControlContainer;
                    // Children that are not containers give null here, which the null check at the
                    // top of the recursive call turns into a no-op.
                    BroadcastMsg(containerChild, ref m, recursive);
                }
            }
        }
    }

    /// <summary>
    /// Walks up from the given control itself, calling PerformBase on each control with
    /// HandleMessage. It stops at the first non-zero Result, or after the first control when
    /// recursive is false; controls without HandleMessage are skipped but the walk continues past
    /// them.
    /// </summary>
    private void NotifyParentMsg(IControl container, ref Message m, bool recursive)
    {
        for (IGControl ctl = container as IGControl; ctl != null; ctl = ctl.Parent as IGControl)
        {
            if (ctl.HandleMessage)
            {
                ctl.PerformBase(ref m);
            }

            if (m.Result != IntPtr.Zero)
            {
                break;
            }

            if (!recursive)
            {
                break;
            }
        }
    }

    /// <summary>
    /// Same walk as NotifyParentMsg, but each control gets the key message through
    /// ProcessKeyMessage with false instead of PerformBase.
    /// </summary>
    private void NotifyParentKeyMsg(IControl container, ref Message m, bool recursive)
    {
        for (IGControl ctl = container as IGControl; ctl != null; ctl = ctl.Parent as IGControl)
        {
            //上报不处理外层消息
            if (ctl.HandleMessage)
            {
                ctl.ProcessKeyMessage(ref m, false);
            }

            if (m.Result != IntPtr.Zero)
            {
                break;
            }

            if (!recursive)
            {
                break;
            }
        }
    }

    //鼠标获取滚动消息允许不限制于控件区域内部,只进行父窗口的传递
    private void NotifyParentMouseWheelMsg(IGControl container, ref Message m, bool recursive)
    {
        for (IGControl ctl = container; ctl != null; ctl = ctl.Parent as IGControl)
        {
            // PerformBase runs on every ancestor regardless of HandleMessage, and lParam is never
            // rewritten, because wheel messages carry screen coordinates.
            ctl.PerformBase(ref m);

            if (m.Result != IntPtr.Zero)
            {
                break;
            }

            if (!recursive)
            {
                break;
            }
        }
    }

    // Notifies the parent of this control that the control has received a message
    // to which it may wish to respond.  LParam is recalculated to reflect
    // the location in each parent container.
    //点的坐标与目标控件坐标一致
    private void NotifyParentMouseMsg(IControl control, ref Message m, Point pt, bool recursive)
    {
        // Starts at the parent of the control that received the message; pt is in that control's
        // client coordinates.
        IGControl ctl = control.Parent as IGControl;

        //计算该点在父容器中的坐标
        pt = control.PointToParent(pt);

        // lParam and GControl.mouseLocation are rewritten for each level. A point (3,4) in a
        // button at (10,20) inside a panel at (5,5) becomes (13,24) for the panel and (18,29) for
        // the panel's parent.
        m.LParam = Win32NativeMethods.Util.MAKELPARAM(pt.X, pt.Y);

        for (; ctl != null; ctl = ctl.Parent as IGControl)
        {
            if (ctl.HandleMessage)
            {
                GControl.mouseLocation = pt;
                ctl.PerformBase(ref m);
                // Only a control that handles messages can end the walk; a non-zero Result already
                // present when a skipped control is reached does not stop it.
                if (m.Result != IntPtr.Zero)
                {
                    break;
                }
            }

            if (!recursive)
            {
                break;
            }

            pt = ctl.PointToParent(pt);
            m.LParam = Win32NativeMethods.Util.MAKELPARAM(pt.X, pt.Y);
        }
    }

    private Point GetMouseLocation(ref Message m, bool screenloc)
    {
        // The coordinates are sign-extended from the low and high words, because screen positions
        // left of or above the primary monitor are negative.
        Point ptMouse = new Point(Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam));

        if (screenloc)
        {
            // For screen-based messages such as wheel, hit-test and context menu, the point is
            // converted to owner client coordinates.
            ptMouse = owner.PointToClient(ptMouse);
        }
        else
        {
            // Client mouse messages are relative to the window that received them. A top container
            // records the screen position in GControl.messagePos; a nested agent ignores lParam
            // and derives its point from that stored position, so it depends on the position
            // already recorded for the current message.
            if (isTopContainer)
            {
                //顶级容器存储鼠标位置为屏幕位置内,方便子控件
                GControl.messagePos = owner.PointToScreen(ptMouse);
            }
            else
            {
                ptMouse = owner.PointToClient(GControl.messagePos);
            }
        }

        return ptMouse;
    }

    ///<summary>
    /// 微软消息流程
    /// --> ContainerControl.WndProc
    /// --> ScrollableControl.WndProc //已截断该消息
    /// --> Control.WndProc           //已截断该消息
    /// </summary>
    public bool WndProc(ref Message m, ref bool handled, Rectangle clipBounds, bool clipToBounds)
    {
        // Returns true when a child took the message. handled separately reports whether that
        // child actually processed it, which for some branches means Result came back non-zero.
        bool ret = false;

        if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSELAST) //Mouse
        {
            IGControl captureCtl = GControl.CapturedControl;
            IGControl ctl;

            bool wheelMouse = m.Msg == WM_MOUSEWHEEL;
            Point pt = GetMouseLocation(ref m, wheelMouse); //取坐标

            // A captured control in the same top container gets every mouse message wherever the
            // pointer is; the point is converted from owner client to screen and then to the
            // captured control's client coordinates.
            if (captureCtl != null && captureCtl.TopContainer == this.TopContainer)
            {
                //优先传递给捕获控件
                ctl = captureCtl;
                pt = ctl.PointToClient(owner.PointToScreen(pt));
            }
            else if (!clipToBounds || clipBounds.Contains(pt))
            {
                ctl = this.GetControlAtPoint(pt);

                if (ctl != null)
                {
                    // A hit on a disabled child discards the message instead of passing it to a
                    // control underneath.
                    if (ctl.EnabledCore)
                    {
                        //转为控件坐标
                        pt = ctl.ParentToClient(pt);
                    }
                    else
                    {
                        //忽略禁用控件(丢弃)
                        ctl = null;
                    }
                }
            }
            else
            {
                ctl = null;
            }

            // The hover control follows the pointer only while nothing holds capture, so a drag
            // that leaves a captured control does not hover other controls.
            if (captureCtl == null)
            {
                MouseHoverControl = ctl;
            }

            //鼠标释放则丢弃消息
            if (ctl != null && ctl != owner)
            {
                // Reaching here marks the message as handled for the caller even if no control
                // processes it.
                ret = true;
                handled = true;
                if (wheelMouse)
                {
                    //滚轮消息,忽略坐标,直接调用基础事件处理转发消息
                    ctl.Perform(ref m);
                    if (m.Result == IntPtr.Zero)
                    {
                        // An unhandled wheel message goes to the hit control's ancestors. If they
                        // also leave it, it goes to the focused control, unless that control is
                        // the hit control or IsDescendant(ctl) is true for it.
                        NotifyParentMouseWheelMsg(ctl.Parent as IGControl, ref m, true);
                        if (captureCtl == null)
                        {
                            IGControl focusCtl = FocusedControl;
                            if (m.Result == IntPtr.Zero && focusCtl != null && focusCtl != ctl && !focusCtl.IsDescendant(ctl))
                            {
                                //让活动焦点控件尝试余下
                                focusCtl.Perform(ref m);
                            }
                        }
                    }
                }
                else
                {
                    //设置正确的坐标
                    IntPtr lparam = Win32NativeMethods.Util.MAKELPARAM(pt.X, pt.Y);

                    // Other mouse messages are sent as a copy carrying the child's client
                    // coordinates; the original message keeps its lParam, and only the Result is
                    // copied back.
                    Message ctlm = Message.Create(m.HWnd, m.Msg, m.WParam, lparam);

                    GControl.mouseLocation = pt;
                    ctl.Perform(ref ctlm);
                    m.Result = ctlm.Result; //时间需要回传

                    //控件如果处理鼠标下来消息,则由控件通知容器鼠标控件激活(不是捕获,失去焦点的窗口依然要保持高亮颜色)
                    //控件如果处理释放消息通知父控件(必须保证鼠标按下和释放都在子控件完成测试才通知)
                    if ((ctlm.Result == IntPtr.Zero) && (ctl.ParentNotify && !ctl.DesignMode) &&
                        //控件未完成消息完成,广播到父消息完成
                        //鼠标释放或该控件不捕获,那么鼠标按下测试到该控件或当前捕获控件不是当前控件
                        (m.Msg == WM_MOUSEMOVE || !ctl.MouseCapture || captureCtl == ctl || GControl.CapturedControl == ctl))
                    {
                        //鼠标按下通知控件所属容器激活当前控件(自己对自己的鼠标按下测试)
                        NotifyParentMouseMsg(ctl, ref ctlm, pt, true);
                        m.Result = ctlm.Result; //时间需要回传
                    }

                    //右击菜单生成
                    if (owner == TopContainer && m.Msg == WM_RBUTTONUP) //上下文
                    {
                        // On a right-button release in the top container, WM_CONTEXTMENU is sent
                        // synchronously to the top container's window with the release point in
                        // screen coordinates. A non-zero reply ends processing at once.
                        IntPtr hWnd = TopContainer.Handle;

                        //转为屏幕坐标
                        Point ptChk = ctl.PointToScreen(pt);
                        m.Result = Win32NativeMethods.SendMessage(new HandleRef(ctl, hWnd), WM_CONTEXTMENU, hWnd, Win32NativeMethods.Util.MAKELPARAM(ptChk.X, ptChk.Y)); //执行右击菜单

                        if (m.Result != IntPtr.Zero)
                        {
                            return ret;
                        }
                    }
                }
            }
        }
        else if (m.Msg == WM_NCHITTEST) //鼠标指针区域测试
        {
            // WM_NCHITTEST carries a screen point, which is converted to owner client coordinates.
            Point pt = GetMouseLocation(ref m, true);
            if (owner.ClientRectangle.Contains(pt))
            {
                //处理白区域的鼠标测试
                IGControl ctl = GetControlAtPoint(pt);
                if (ctl != null)
                {
                    // Result is set to 1 (HTCLIENT, per the inline note) before the child sees the
                    // message, so a child that does not answer reports a client hit.
                    m.Result = (IntPtr)1; /*HTCLIENT*/
                    ctl.Perform(ref m);
                    // Any answer above 1 from a child of a top container turns on non-client
                    // forwarding in WmNCMouse; when no child is hit, the flag keeps its previous
                    // value.
                    hasNCControl = isTopContainer && (int)m.Result > 1; /*!HTCLIENT*/
                    ret = true;
                }
            }
        }
        else if ((m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST) || (m.Msg == WM_IME_CHAR || m.Msg == WM_CHAR)) //Key and IME(Char) message
        {
            IGControl captureCtl = GControl.CapturedControl;

            IGControl ctl;

            // Key and character messages go to the owner's focused control and never to the
            // control under the pointer.
            if (FocusedControl != null)
            {
                //最终传递给焦点控件
                ctl = FocusedControl;
            }
            else
            {
                ctl = null;
            }

            if (ctl != null && ctl != owner)
            {
                ctl.Perform(ref m);
                // An unhandled key travels up the focused control's parents, but only while no
                // control holds capture.
                if (m.Result == IntPtr.Zero && captureCtl == null)
                {
                    NotifyParentKeyMsg(ctl.Parent as IControl, ref m, true);
                }

                // handled is set whenever a focused child exists, even when nothing processed the
                // key.
                handled = true;
                ret = true;
            }
        }
        else if ((m.Msg >= WM_IME_STARTCOMPOSITION && m.Msg <= WM_IME_KEYLAST) || (m.Msg == WM_IME_SETCONTEXT || m.Msg == WM_IME_NOTIFY)) //Ime Message
        {
            IGControl ctl;

            if (FocusedControl != null)
            {
                //最终传递给焦点控件
                ctl = FocusedControl;
            }
            else
            {
                ctl = null;
            }

            if (ctl != null && ctl != owner)
            {
                ctl.Perform(ref m);

                // IME messages count as handled only when the focused control sets Result to
                // exactly 1.
                handled = (int)m.Result == 1;
                ret = true;
            }
        }
        else if (m.Msg == WM_CONTEXTMENU) //上下文
        {
            //键盘触发的上下文菜单不处理
            if ((int)m.LParam != -1)
            {
                //获取所有捕获的顶级容器
                IGControl ctlTop = GControl.CapturedControl;

                IGControl ctl;

                //如果捕获到的顶级窗口在这个窗口内,则优先传递给该顶级窗口
                if (ctlTop != null && ctlTop.TopContainer == TopContainer)
                {
                    //最终传递给捕获控件
                    ctl = GControl.CapturedControl;
                }
                else
                {
                    Point pt = GetMouseLocation(ref m, true);
                    ctl = GetControlAtPoint(pt);
                }

                if (ctl != null && ctl != owner)
                {
                    //最终传递给捕获控件或捕获控件的消息链
                    ctl.Perform(ref m);
                    handled = m.Result != IntPtr.Zero;
                    // An unhandled request goes up through the parents, as far as one of them
                    // handles it.
                    if (!handled && ctl.Parent != null)
                    {
                        NotifyParentMsg(ctl.Parent as IControl, ref m, true);
                        handled = m.Result != IntPtr.Zero;
                    }

                    ret = true;
                }
            }
            return ret;
        }
        //顶级窗口
        else if (m.Msg == WM_UPDATEUISTATE)
        {
            // UI-state changes, timers, theme changes and setting changes go to direct children
            // only, and ret stays false.
            BroadcastMsg(ref m, false);
        }
        else if (m.Msg == WM_TIMER)
        {
            BroadcastMsg(ref m, false);
        }
        else if ((m.Msg >= WM_NCMOUSEMOVE && m.Msg <= WM_NCMBUTTONDBLCLK) || (m.Msg >= WM_NCXBUTTONDOWN && m.Msg <= WM_NCXBUTTONDBLCLK)) //NC Mouse
        {
            //将非客户消息处理后转化为客户端消息
            ret = WmNCMouse(ref m, m.Msg - WM_NCMOUSEMOVE + WM_MOUSEMOVE, ref handled);
        }
        else if (m.Msg == WM_NCMOUSEHOVER)
        {
            //将非客户消息处理后转化为客户端消息
            ret = WmNCMouse(ref m, WM_MOUSEHOVER, ref handled);
        }
        else if (m.Msg == WM_NCMOUSELEAVE)
        {
            //将非客户消息处理后转化为客户端消息
            ret = WmNCMouse(ref m, WM_MOUSELEAVE, ref handled);
        }
        else if (m.Msg == WM_SETCURSOR) //设置光标(Z序)
        {
            //目标控件处理鼠标光标
            ret = WmSetCursor(ref m, ref handled, clipBounds, clipToBounds);
        }
        else if (m.Msg == WM_MOUSELEAVE) //鼠标离开
        {
            // Clearing the hover control through the setter sends WM_MOUSELEAVE to the child that
            // was hovered.
            MouseHoverControl = null;
        }
        else if (m.Msg == WM_CAPTURECHANGED) //捕获改变
        {
            IGControlTopContainer topContainer = TopContainer;

            //捕获改变之前的控件
            IGControl ctlBak = GControl.CapturedControl;

            // lParam of WM_CAPTURECHANGED is the window that gains capture. If that is the top
            // container's own window, the captured child is remembered and keeps capture; if it is
            // any other window, child capture is cleared for everyone.
            if (IsTopContainer && topContainer != null)
            {
                if (m.LParam == topContainer.Handle)
                {
                    //备份捕获案件，但不操作容器捕获控件
                    lastCapturedControl = ctlBak;
                }
                else
                {
                    GControl.CapturedControl = null;
                }
            }

            //如果当前CapturedControl在该容器内则通知捕获控件
            //如果该容器是外层容器则向内部传递
            if (ctlBak != null && owner.Contains(ctlBak))
            {
                // The child that held capture before the change is told, provided the owner
                // reports that it contains it.
                ctlBak.Perform(ref m);
            }
        }
        else if (m.Msg == WM_THEMECHANGED)  //控件风格改变
        {
            BroadcastMsg(ref m, false);
        }
        else if (m.Msg == WM_GETDLGCODE) //控件需要的输入处理，GetDialogCode
        {
            // Dialog-code, set-focus and kill-focus messages reach the focused child only through
            // a top container, and ret stays false.
            if (FocusedControl != null && IsTopContainer)
            {
                FocusedControl.Perform(ref m);
            }
        }
        else if (m.Msg == WM_SETFOCUS) //获取焦点
        {
            if (FocusedControl != null && IsTopContainer)
            {
                FocusedControl.Perform(ref m);
            }
        }
        else if (m.Msg == WM_KILLFOCUS) //释放焦点
        {
            if (FocusedControl != null && IsTopContainer)
            {
                //由容器广播释放焦点消息
                FocusedControl.Perform(ref m);
            }
        }
        //取消模式
        else if (m.Msg == WM_CANCELMODE)
        {
            IGControlTopContainer topContainer = TopContainer;

            IGControl ctl = GControl.CapturedControl;
            //如果捕获控件在该容器中则优先处理
            if (ctl != null && topContainer != null && topContainer.Capture && owner.Contains(ctl))
            {
                IGControlHelper.Perform(ctl, WM_CANCELMODE, 0, 0);
            }
        }
        //屏幕显示属性改变
        else if (m.Msg == WM_SETTINGCHANGE)
        {
            BroadcastMsg(ref m, false);
        }

        return ret;
    }

    /// <summary>
    /// Only children that are containers take part. The loop stops after the first child that
    /// leaves Cancel set, so if Cancel is already set on entry, the first child is still called.
    /// </summary>
    public void OnFormClosing(FormClosingEventArgs e)
    {
        foreach (GControl control in controls)
        {
            IGControlContainer ictl = control as IGControlContainer;
            if (ictl != null)
            {
                ictl.OnFormClosing(e);
            }

            //如果子控件返回取消,那么取消窗口匹配事件
            if (e.Cancel)
            {
                break;
            }
        }
    }

    public void OnFormClosed(FormClosedEventArgs e)
    {
        // Every container child is told, with no cancel check.
        foreach (GControl control in controls)
        {
            IGControlContainer ictl = control as IGControlContainer;
            if (ictl != null)
            {
                ictl.OnFormClosed(e);
            }
        }
    }

    /// <summary>
    /// 是否顶级容器
    /// </summary>
    public bool IsTopContainer
    {
        get
        {
            return isTopContainer;
        }
    }

    /// <summary>
    /// 是否虚拟滚动模式
    /// </summary>
    public bool VirtualScroll
    {
        // Setting the flag only changes how ScrollBy and ControlAtPoint behave later; it does not
        // move, relayout or repaint anything.
        set
        {
            virtualScroll = value;
        }
        get
        {
            return virtualScroll;
        }
    }

    /// <summary>
    /// 是否客户容器(子空间不具有Z顺序的容器不能包含具有Z顺序的UI控件)
    /// </summary>
    public bool IsClientContainer
    {
        get
        {
            return isClientContainer;
        }
    }

    /// <summary>
    /// 返回绑定的请求容器的所有GControl
    /// </summary>
    public GControlCollection GControls //绑定容器
    {
        get
        {
            return controls;
        }
    }

    /// <summary>
    /// 获取或设置焦点控件，能知道焦点组件是必须的，而且还要方便的
    /// </summary>
    public IGControl FocusedControl
    {
        // The focused control is stored on the owner, not in the agent; without an owner, setting
        // it does nothing and reading it gives null.
        set
        {
            if (owner != null)
            {
                owner.FocusedControl = value;
            }
        }
        get
        {
            if (owner != null)
            {
                return owner.FocusedControl;
            }

            return null;
        }
    }

    /// <summary>
    /// 获取或设置鼠标活动中的控件，用于内部处理
    /// </summary>
    public IGControl MouseHoverControl
    {
        set
        {
            // Assigning the control that is already hovered sends nothing.
            if (value != mouseHoverControl)
            {
                // While the owner is usable, the old child gets WM_MOUSELEAVE before the swap and
                // the new one gets WM_MOUSEHOVER after it, both addressed to the owner's handle
                // with zero parameters.
                if (owner != null && !owner.IsDisposed && !owner.Disposing)
                {
                    if (mouseHoverControl != null)
                    {
                        Message m = Message.Create(owner.Handle, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
                        mouseHoverControl.Perform(ref m);
                    }

                    mouseHoverControl = value;

                    if (mouseHoverControl != null)
                    {
                        Message m = Message.Create(owner.Handle, WM_MOUSEHOVER, IntPtr.Zero, IntPtr.Zero);
                        mouseHoverControl.Perform(ref m);
                    }
                }
                else
                {
                    // A disposed or disposing owner gets only the reference swap, with no messages
                    // sent.
                    mouseHoverControl = value;
                }
            }
        }
        get
        {
            return mouseHoverControl;
        }
    }
}
