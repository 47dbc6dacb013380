/*
 * Declares most of the public and internal properties of the lightweight GControl element. These
 * cover geometry, layout, IME mode, parent links, colours and opacity. Properties that are often
 * left at their defaults live in the Properties bag, read through a getter that supplies the
 * default, and boolean flags live in the GetState/GetStyles2 bit sets. Every position and size
 * setter funnels into SetBounds with a BoundsSpecified flag, so bounds change on one path.
 * ForeColor, IME mode, disabled colour and the top container are resolved by walking up the Parent
 * chain. Setters usually compare against the current resolved value and raise their On...Changed
 * hook only when it differs.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.Localization;

namespace DORLAVIO.Ctrls
{
  public partial class GControl : Component, ISupportOleDropSource, IGToolTipControl, IFocusableGControl, IGControl, IControl, IComponent, IDisposable, IWin32Window, ISynchronizeInvoke, IDropTarget, IControlEvents, IGControlEvents
  {
    /// <summary>
    /// 获取或设置当前捕获了鼠标的控件
    /// </summary>
    public static IGControl CapturedControl
    {
      [DebuggerStepThrough] get { return captured; }
      // The static captured field is shared by all controls, so at most one IGControl holds
      // capture at a time. Setting the same control again does nothing.
      set
      {
        if (value != captured)          //  忽略等值控件
        {
          //  先处理原先的控件
          GControl last = captured as GControl;
          // captured is updated before OnLostCapture runs, so handlers on the old control already
          // see the new holder through CapturedControl.
          captured = value;               //  先赋值 captured 属性
          if (last != null)             //  如果有原来的控件，则调用 OnLostCapture() 事件
            last.OnLostCapture(EventArgs.Empty);
          //  再处理现在的容器控件进行捕获
          if (captured != null)
          {
            // Only the top container can hold real window capture, so capture is requested there.
            // Assigning null does not set top.Capture back to false in this setter.
            IGControlTopContainer top = captured.TopContainer;
            if (top != null)
              top.Capture = true;       //  总是对 top 容器控件进行捕获
          }
          // Lost and got notifications only reach GControl instances. Other IGControl
          // implementations are stored but receive no callback.
          last = captured as GControl;
          if (last != null)             //  如果有当前的，则相应调用 OnGotCapture() 事件
            last.OnGotCapture(EventArgs.Empty);
        }
      }
    }

    #region ■ 属性 ■
    /// <summary>
    /// 获取或设置相对于控件的父控件的位置和控件的大小（包含在一个 System.Drawing.Rectangle 中）
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Rectangle Bounds
    {
      get { return this.bounds; }
      // Assigning Bounds passes all four values with BoundsSpecified.All, so SetBounds treats
      // location and size as explicitly given.
      set { this.SetBounds(value.X, value.Y, value.Width, value.Height, BoundsSpecified.All); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Rectangle FullClientRectangle
    {
      // Built from the bounds size with a zero origin, in the control's own coordinates. It can
      // differ from ClientRectangle, which is read from a separate field.
      get { return new Rectangle(0, 0, this.bounds.Width, this.bounds.Height); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Rectangle RenderClientRectangle
    {
      // The full local rectangle grown by RenderExtension, so painting may reach outside
      // (0,0,Width,Height), including negative coordinates.
      get { return LayoutUtils.InflateRect(this.FullClientRectangle, this.RenderExtension); }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Rectangle ClientRectangle
    {
      [DebuggerStepThrough] get { return this.clientRectangle; }
    }

    [EditorBrowsable(EditorBrowsableState.Advanced)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual Rectangle DisplayRectangle
    {
      // Defaults to the client rectangle. Overrides can report a different area for content
      // layout.
      [DebuggerStepThrough] get { return this.ClientRectangle; }
    }
    #endregion

    /// <summary>
    /// 获取可视遮剪矩形的屏幕坐标
    /// </summary>
    [Browsable(false)]
    public Rectangle VisibleClipRectangle
    {
      get
      {
        // Starts from the client rectangle, then IntersectParentClipRect narrows it by the areas
        // of the enclosing containers, so a child partly outside its parent yields a smaller
        // rectangle.
        Rectangle clipRect = this.ClientRectangle;
        //  将剪裁矩形加入到各容器的矩形相交后的矩形
        this.IntersectParentClipRect(ref clipRect);
        return clipRect;
      }
    }

    /// <summary>
    /// 返回包含 Margin 的边界矩形（相对于父控件）
    /// </summary>
    [Browsable(false)]
    public Rectangle BoundsWithMargin
    {
      get
      {
        // Grows Bounds outward by Margin on each side. Padding.Horizontal is Left+Right and
        // Vertical is Top+Bottom. For example, bounds (10,20,100,50) with margin (3,4,5,6) gives
        // (7,16,108,60).
        Rectangle bound = this.Bounds;
        Padding margin = this.Margin;
        bound.X -= margin.Left;
        bound.Y -= margin.Top;
        bound.Width += margin.Horizontal;
        bound.Height += margin.Vertical;
        return bound;
      }
    }

    #region ■ IGControl 实现 ■
    #region ⊙ 大小和坐标 ⊙
    /// <summary>
    /// 获取或设置控件 ClientRectangle 的高度和宽度
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Size ClientSize
    {
      [DebuggerStepThrough]
      get { return this.clientRectangle.Size; }
      // The client size is not written into bounds directly. SetClientSizeCore decides how the
      // outer size changes.
      set { this.SetClientSizeCore(value); }
    }

    /// <summary>
    /// 获取或设置控件的左上角相对于其容器的左上角的坐标（包含在一个 System.Drawing.Point 中）。
    /// </summary>
    [Category("Layout")]
    public Point Location
    {
      [DebuggerStepThrough] get { return this.bounds.Location; }
      // Keeps the current Width and Height and flags only Location as specified.
      set { this.SetBounds(value.X, value.Y, this.Width, this.Height, BoundsSpecified.Location); }
    }

    /// <summary>
    /// 获取或设置控件的高度和宽度（包含在一个 System.Drawing.Size 中）。
    /// </summary>
    [Category("Layout")]
    public Size Size
    {
      [DebuggerStepThrough] get { return this.bounds.Size; }
      // Keeps the current Left and Top and flags only Size as specified.
      set { this.SetBounds(this.Left, this.Top, value.Width, value.Height, BoundsSpecified.Size); }
    }

    /// <summary>
    /// 获取或设置包含了绘制区域的控件渲染矩形
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Rectangle RenderBounds
    {
      get
      {
        // Without a transform, the parent-relative bounds can be inflated directly. With one, the
        // local render rectangle must be mapped through RectToParent, because the transformed
        // shape no longer matches bounds.
        if (!this.HasTransform)
        {
          //this.bounds.X 和 this.bounds.Y 是相对于父控件的坐标
          //加上 this.RenderExtension 即获得 渲染范围
          return LayoutUtils.InflateRect(this.bounds, this.RenderExtension);
        }

        //this.RenderClientRectangle 包含了相对自身的坐标
        //由此推算出相对于父控件的坐标
        return this.RectToParent(this.RenderClientRectangle);
      }
    }

    [Browsable(false)]
    public Size RenderSize
    {
      // Recomputes RenderBounds on each read, so with a transform this is the size of the mapped
      // rectangle, not Size plus the extension.
      [DebuggerStepThrough] get { return this.RenderBounds.Size; }
    }

    /// <summary>
    /// 获取或设置从控件的左边缘到其容器的客户区的左边缘之间的距离（以像素为单位）。
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Left
    {
      [DebuggerStepThrough]
      get { return this.bounds.Left; }
      // Each single-edge setter keeps the other three values and passes a narrow BoundsSpecified
      // flag, letting SetBounds record which coordinate was set explicitly.
      set { this.SetBounds(value, this.Top, this.Width, this.Height, BoundsSpecified.X); }
    }

    /// <summary>
    /// 获取或设置从控件的上边缘到其容器的客户区的上边缘之间的距离（以像素为单位）。
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Top
    {
      [DebuggerStepThrough]
      get { return this.bounds.Top; }
      set { this.SetBounds(this.Left, value, this.Width, this.Height, BoundsSpecified.Y); }
    }


    /// <summary>
    /// 获取或设置控件的宽度。
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Width
    {
      [DebuggerStepThrough]
      get { return this.bounds.Width; }
      set { this.SetBounds(this.Left, this.Top, value, this.Height, BoundsSpecified.Width); }
    }

    /// <summary>
    /// 获取或设置控件的高度。
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Height
    {
      [DebuggerStepThrough]
      get { return this.bounds.Height; }
      set { this.SetBounds(this.Left, this.Top, this.Width, value, BoundsSpecified.Height); }
    }

    /// <summary>
    /// 获取控件的右边缘到其容器的左边缘之间的距离（以像素为单位）。
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Right
    {
      [DebuggerStepThrough] get { return this.bounds.Right; }
    }

    /// <summary>
    /// 获取控件底部到其容器顶部的距离（以像素为单位）。
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public int Bottom
    {
      [DebuggerStepThrough] get { return this.bounds.Bottom; }
    }
    #endregion
    #endregion

    /// <summary>
    /// 获取或者设置控件的最小大小
    /// </summary>
    [AmbientValue(typeof(Size), "0, 0")]
    [Category("Layout")]
    public virtual Size MinimumSize
    {
      [DebuggerStepThrough]
      get { return this.MinimumSizeInternal; }
      set
      {
        // HaveMinimumSize records whether a non-default minimum is in force. Setting the value
        // back to DefaultMinimumSize clears the flag, although the value stays stored in the
        // property bag.
        if (value != this.MinimumSizeInternal)
        {
          this.MinimumSizeInternal = value;
          //如果 value 相等于 DefaultMinimumSize 则设置 HaveMinimumSize 为 false，否则为 true
          this.SetState(GControl.GControlStates.HaveMinimumSize, !value.Equals(this.DefaultMinimumSize));
          // Raised only after both the stored size and the flag are updated, so handlers see a
          // consistent state.
          this.OnMinimumSizeChange(EventArgs.Empty);
        }
      }
    }

    private Size MinimumSizeInternal
    {
      // Reads the property bag and falls back to DefaultMinimumSize when nothing is stored.
      [DebuggerStepThrough]
      get { return this.Properties.GetSize(PropMinimumSize, this.DefaultMinimumSize); }
      [DebuggerStepThrough]
      set { this.Properties.SetSize(PropMinimumSize, value); }
    }

    private Size MaximumSizeInternal
    {
      [DebuggerStepThrough]
      get { return this.Properties.GetSize(PropMaximumSize, this.DefaultMaximumSize); }
      [DebuggerStepThrough]
      set { this.Properties.SetSize(PropMaximumSize, value); }
    }
    /// <summary>
    /// 获取或者设置控件的最大大小
    /// </summary>
    [AmbientValue(typeof(Size), "0, 0")]
    [Category("Layout")]
    public virtual Size MaximumSize
    {
      [DebuggerStepThrough]
      get { return this.MaximumSizeInternal; }
      set
      {
        if (value != this.MaximumSizeInternal)
        {
          this.MaximumSizeInternal = value;
          // Same rule as MinimumSize: the HaveMaximumSize flag is false whenever the stored value
          // equals DefaultMaximumSize.
          this.SetState(GControl.GControlStates.HaveMaximumSize, !value.Equals(this.DefaultMaximumSize));
          this.OnMaximumSizeChange(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 获得默认的控件大小
    /// </summary>
    protected virtual Size DefaultSize
    {
      // Size.Empty by default. Derived controls override this to give an initial size.
      [DebuggerStepThrough] get { return Size.Empty; }
    }

    /// <summary>
    /// 默认的输入法模式
    /// </summary>
    protected virtual ImeMode DefaultImeMode
    {
      // Inherit makes CachedImeMode defer to the parent chain unless a mode has been stored.
      // Returning Disable here turns off ImeSupported.
      [DebuggerStepThrough] get { return ImeMode.Inherit; }
    }

    /// <summary>
    /// 获取指定控件是否能启用输入法
    /// </summary>
    internal bool GetCanEnableIme { get { return this.CanEnableIme; } }

    #region ● 输入法支持 ●
    /// <summary>
    /// Explicit interface member that forwards to the protected virtual, so overrides of
    /// CanEnableIme are seen through IControl as well.
    /// </summary>
    bool IControl.CanEnableIme { get { return this.CanEnableIme; } }
    /// <summary>
    /// 获取控件是否能启用输入法
    /// </summary>
    protected virtual bool CanEnableIme
    {
      get
      {
        //确保该组件为支持输入法的类型
        return this.ImeSupported;
      }
    }

    /// <summary>
    /// 获取或设置控件的输入法模式
    /// </summary>
    internal ImeMode CachedImeMode
    {
      get
      {
        // found tells an explicitly stored mode apart from an unset one, so that an unset control
        // can use DefaultImeMode.
        bool found;
        ImeMode ime = (ImeMode)this.Properties.GetInteger(PropImeMode, out found);
        if (!found)           //  当控件的 ImeMode 没有设置
          ime = this.DefaultImeMode;    //  则采用默认的输入法模式

        //如果已经设定确定的输入法状态，则返回设定的值
        //即默认的 DefaultImeMode 
        if (ime != ImeMode.Inherit)
          return ime;

        //否则寻找所属的父控件获取输入法设置
        IGControlContainer parent = this.Parent;
        // A control with no parent that would inherit resolves to NoControl, not Inherit, so
        // callers always get a concrete mode.
        if (parent == null)                         //  没有父控件
          return ImeMode.NoControl;

        GControl parentControl = parent as GControl;
        // GControl parents are resolved through their own CachedImeMode. This recursion continues
        // until some ancestor has a non-Inherit mode or a non-GControl container is reached.
        if (parentControl != null)                //  支持 GControl
          return parentControl.CachedImeMode;     //  递归调用获取输入法设置

        return parent.ImeMode;                      //  获取支持 IMEMode
      }
      set
      {
        // Stores the raw value, including Inherit. The getter resolves inheritance, so storing
        // Inherit re-enables the parent lookup.
        this.Properties.SetInteger(PropImeMode, (int)value);
      }
    }

    /// <summary>
    /// 获取或者设置当前控件的输入法模式的层叠行为。
    /// </summary>
    /// <exception cref="InvalidEnumArgumentException">设置的值不是有效的输入法模式。</exception>
    protected virtual ImeMode ImeModeBase
    {
      get { return this.CachedImeMode; }
      set
      {
        // Values outside the Inherit..OnHalf range throw before anything is stored.
        if (!ClientUtils.IsEnumValid(value, (int)value, (int)ImeMode.Inherit, (int)ImeMode.OnHalf))
        {
          throw new InvalidEnumArgumentException("ImeMode", (int)value, typeof(ImeMode));
        }
        // old is the resolved mode, possibly inherited, while value is the raw setting. Setting
        // Inherit when the inherited mode is On therefore compares On with Inherit and raises the
        // event.
        ImeMode old = this.CachedImeMode;
        this.CachedImeMode = value;
        if (old != value)
        {
          this.OnImeModeChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 获取或设置控件的输入法模式。
    /// </summary>
    [Category("Behavior")]
    [Localizable(true)]
    [AmbientValue(ImeMode.Inherit)]
    public ImeMode ImeMode
    {
      get
      {
        ImeMode mode = this.ImeModeBase;
        // The public getter reports OnHalf as On. ImeModeBase and CachedImeMode still return
        // OnHalf.
        if (mode == ImeMode.OnHalf)
        {
          mode = ImeMode.On;
        }
        return mode;
      }
      set
      {
        this.ImeModeBase = value;
      }
    }

    /// <summary>
    /// 是否支持 IME 输入法
    /// </summary>
    private bool ImeSupported
    {
      get
      {
        // IME support depends only on DefaultImeMode: it is false just for Disable, whatever mode
        // has been set explicitly.
        return (this.DefaultImeMode != ImeMode.Disable);
      }
    }

    /// <summary>
    /// 当前输入法上下文的输入法模式
    /// </summary>
    internal ImeMode CurrentImeContextMode
    {
      get
      {
        // The mode comes from the top container when it implements IImeContext. Otherwise Inherit
        // means no context is available.
        IImeContext context = this.TopContainer as IImeContext;
        if (context != null)
        {
          return context.GetImeMode();
        }
        return ImeMode.Inherit;
      }
    }

    /// <summary>
    /// 当前输入法上下文的输入法模式
    /// </summary>
    protected static ImeMode PropagatingImeMode
    {
      get
      {
        // The static cache is refilled from the focused window only while it holds Inherit, so the
        // window query runs again until a usable mode has been cached.
        if (propagatingImeMode == ImeMode.Inherit)
        {
          ImeMode curMode = ImeMode.Inherit;
          IntPtr focus = Win32NativeMethods.GetFocus();
          if (focus != IntPtr.Zero)
          {
            // When the focused window reports Disable, its ancestor returned by GetAncestor is
            // queried instead. If that ancestor is missing, Disable is kept.
            curMode = GImeContext.GetImeMode(focus);
            if (curMode == ImeMode.Disable)
            {
              focus = Win32NativeMethods.GetAncestor(new HandleRef(null, focus), 2);
              if (focus != IntPtr.Zero)
              {
                curMode = GImeContext.GetImeMode(focus);
              }
            }
          }
          // The private setter drops NoControl and Disable. Such a result leaves the cache at
          // Inherit, and the next read queries again.
          PropagatingImeMode = curMode;
        }
        return propagatingImeMode;
      }
      private set
      {
        if (propagatingImeMode != value)
        {
          ImeMode mode = value;
          if ((mode != ImeMode.NoControl) && (mode != ImeMode.Disable))
          {
            propagatingImeMode = value;
          }
        }
      }
    }

    /// <summary>
    /// IME 输入时禁用IMEMode改变事件发生的递归计数器
    /// 用于某一次IME输入时阻止该事件发生，因此仅记录次数即可
    /// </summary>
    internal int DisableImeModeChangedCount
    {
      // Acts as a nesting counter of suppressions. Callers increment and decrement it around
      // IME-driven changes, so only its count matters.
      get
      {
        bool found;
        int value = this.Properties.GetInteger(PropDisableImeModeChangedCount, out found);
        return value;
      }
      set
      {
        this.Properties.SetInteger(PropDisableImeModeChangedCount, value);
      }
    }

    /// <summary>
    /// 保存上一次输入法启用或禁用状态
    /// </summary>
    private bool LastCanEnableIme
    {
      get
      {
        bool found;
        int value = this.Properties.GetInteger(PropLastCanEnableIme, out found);
        // When nothing is stored, the previous state reads as enabled (true). Otherwise 1 means
        // true and any other stored value means false.
        return !found || (value == 1);
      }
      set
      {
        this.Properties.SetInteger(PropLastCanEnableIme, (value) ? 1 : 0);
      }
    }

    /// <summary>
    /// 一个标志：临时阻止接收 WM_IME_NOTIFY 消息
    /// 由于 Windows 的一个限制，无法接收输入法改变模式的通知消息
    /// 因此设置该标志用于在程序控制输入法改变模式时不接收处理相应的消息重复引发的事件
    /// </summary>
    private static bool IgnoreWmImeNotify
    {
      // A static flag shared by every GControl, so setting it suppresses WM_IME_NOTIFY handling
      // for all controls at once, not just this one.
      get { return ignoreWmImeNotify; }
      set { ignoreWmImeNotify = value; }
    }

    internal int ImeWmCharsToIgnore
    {
      // 0 means no characters are being skipped. A positive value counts WM_CHAR messages still to
      // ignore.
      get { return this.Properties.GetInteger(PropImeWmCharsToIgnore); }   //  返回 0 表示不设置
      set
      {
        // Once the stored value is -1, this setter no longer writes, so the always-ignore state
        // stays in place against any later assignment.
        if (this.ImeWmCharsToIgnore != -1)       //  -1 表示一直阻止
          this.Properties.SetInteger(PropImeWmCharsToIgnore, value);
      }
    }
    #endregion

    #region ● 锚定规则、停靠设置 ●
    /// <summary>
    /// 获取或者设置控件的锚定设置 Anchor 属性，该属性决定了控件与其容器之间的相互关系，
    /// 即决定了控件的大小和位置如何随其容器的大小变化而改变。
    /// </summary>
    [Category("Layout")]
    [DefaultValue(AnchorStyles.Top | AnchorStyles.Left)]
    public AnchorStyles Anchor
    {
      // The fallback 5 is AnchorStyles.Top (1) combined with Left (4), which matches the
      // DefaultValue attribute.
      get { return (AnchorStyles)this.Properties.GetInteger(PropAnchor, 5); }
      set
      {
        if (value != this.Anchor)
        {
          this.Properties.SetInteger(PropAnchor, (int)value);
          // Anchor rules are recomputed right after storing, so AnchorRules always reflects the
          // current Anchor.
          this.UpdateAnchorRules();
        }
      }
    }

    /// <summary>
    /// 水平停靠设置 属性
    /// </summary>
    [Browsable(false)]
    public bool HorizontalDock
    {
      get
      {
        DockStyle subjD = this.Dock;
        // True only for Left or Right. Fill, None and the vertical styles give false, so a Fill
        // control is neither horizontal nor vertical.
        return (subjD == DockStyle.Left)
          || (subjD == DockStyle.Right);
      }
    }

    /// <summary>
    /// 垂直停靠设置属性
    /// </summary>
    [Browsable(false)]
    public bool VerticalDock
    {
      get
      {
        DockStyle subjD = this.Dock;
        return (subjD == DockStyle.Top)
          || (subjD == DockStyle.Bottom);
      }
    }

    /// <summary>
    /// 获取或者设置控件停靠在哪个 GControl 控件的哪个边框
    /// 该设置会导致控件最终依容器边框所对齐
    /// </summary>
    [Category("Layout")]
    [DefaultValue(DockStyle.None)]
    public DockStyle Dock
    {
      // Unset reads as 0, which is DockStyle.None.
      get { return (DockStyle)this.Properties.GetInteger(PropDock, 0); }
      set
      {
        if (value != this.Dock)
        {
          this.Properties.SetInteger(PropDock, (int)value);
          // OnDockChanged runs only when the style actually changes. Assigning the same value is
          // ignored.
          this.OnDockChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 当设置 <see cref="P:DORLAVIO.Ctrls.GControl.Dock" /> 属性时，决定是否应允许 GControl 使用
    /// <see cref="P:DORLAVIO.Ctrls.GControl.Margin" /> 属性调整由于停靠而对齐的边缘填充。
    /// 如果允许，则为 true；否则为 false。
    /// </summary>
    [DefaultValue(false)]
    [Category("Layout")]
    public bool DockWithMargin
    {
      get { return this.GetStyles2(GControlStyles.DockWithMargin); }
      set
      {
        if (value != this.DockWithMargin)
        {
          this.SetStyles2(GControlStyles.DockWithMargin, value);
          // Only a relayout is requested. No change event is raised for this style.
          this.RequestReLayout();
        }
      }
    }
    #endregion

    #region ● Margin 边缘空白 ●
    private Padding MarginInternal
    {
      // Falls back to DefaultMargin when no margin has been stored.
      get { return this.Properties.GetPadding(PropMargin, this.DefaultMargin); }
      set { this.Properties.SetPadding(PropMargin, value); }
    }

    /// <summary>
    /// 获取或者设置在对齐到 GControl 控件的容器时，该控件外面保留的空白之间的边缘
    /// 如果需要获取或者设置此控件的填充记录空白，应改用 <see cref="P:DORLAVIO.Ctrls.GControl.Padding" /> 属性
    /// </summary>
    [Category("Layout")]
    [AmbientValue(typeof(Padding), "3,3,3,3")]
    public Padding Margin
    {
      [DebuggerStepThrough]
      get { return this.MarginInternal; }
      set
      {
        // Padding has value equality, so assigning an equal margin raises no OnMarginChanged.
        if (value != this.MarginInternal)
        {
          this.MarginInternal = value;
          this.OnMarginChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 获取或者设置在该控件内部保留的空白的边缘
    /// </summary>
    [Category("Layout")]
    [AmbientValue(typeof(Padding), "0,0,0,0")]
    public Padding Padding
    {
      [DebuggerStepThrough]
      get { return this.Properties.GetPadding(PropPadding, this.DefaultPadding); }
      set
      {
        if (value != this.Padding)
        {
          this.Properties.SetPadding(PropPadding, value);
          this.OnPaddingChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 返回渲染方法是否使用了渲染边缘的功能
    /// </summary>
    [Browsable(false)]
    public bool HasRenderExtension
    {
      [DebuggerStepThrough]
      get { return this.RenderExtension != Padding.Empty; }
    }

    /// <summary>
    /// 获取或者设置绘制范围在控件外面扩展的边缘
    /// </summary>
    [Browsable(false)]
    [Category("Appearance")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Padding RenderExtension
    {
      [DebuggerStepThrough]
      get { return this.Properties.GetPadding(PropRenderExtension, this.DefaultRenderExtension); }
      set
      {
        if (value != this.RenderExtension)
        {
          // The render area is captured before and after the change, and their union is
          // invalidated. That way a shrinking extension repaints the area it leaves and a growing
          // one paints the new area.
          Rectangle oldExtensionRect = this.RenderClientRectangle;
          this.Properties.SetPadding(PropRenderExtension, value);
          Rectangle newExtensionRect = this.RenderClientRectangle;
          Rectangle invalidRect = Rectangle.Union(oldExtensionRect, newExtensionRect);
          // NoClipToBounds is needed because the extension lies outside the control's bounds.
          // DiscardCache forces a fresh render of the enlarged area. For example, changing the
          // extension from 0 to 5 on a 100x50 control invalidates (-5,-5,110,60).
          this.Invalidate(invalidRect, GControlInvalidateFlags.DiscardCache | GControlInvalidateFlags.NoClipToBounds);
        }
      }
    }
    #endregion

    #region ● 布局专用属性 ●
    /// <summary>
    /// 获取或设置当前绘制范围自动滚动偏移值
    /// 负责指示当前绘制范围的起始点，从该点到绘制矩形区域定义了绘制范围
    /// 偏移值可以重写父容器的同名属性（父容器最早指定的偏移值保留）
    /// </summary>
    [Browsable(false)]
    [DefaultValue(typeof(Point), "0, 0")]
    [EditorBrowsable(EditorBrowsableState.Advanced)]
    public virtual Point AutoScrollOffset
    {
      get
      {
        // An offset is returned only if one was stored as an object. Otherwise the offset is
        // Point.Empty.
        if (this.Properties.ContainsObject(PropAutoScrollOffset))
          return (Point)this.Properties.GetObject(PropAutoScrollOffset);
        return Point.Empty;
      }
      set
      {
        if (this.AutoScrollOffset != value)
        {
          // The Point is stored only when it differs from the current offset, and no change
          // notification is raised.
          this.Properties.SetObject(PropAutoScrollOffset, value);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Size OriginalParentSize
    {
      // The parent size recorded by layout code, so that anchoring can work out how much the
      // parent has grown or shrunk. Only this class and derived classes may set it.
      get { return this.originalParentSize; }
      protected set { this.originalParentSize = value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Size AnchorRules
    {
      // Size.Empty when no anchor rules have been computed yet.
      get { return this.Properties.GetSize(PropAnchorRules, Size.Empty); }
      protected set { this.Properties.SetSize(PropAnchorRules, value); }
    }

    internal bool AnchorMove
    {
      // A state bit set and cleared by the anchoring layout code while it moves the control.
      get { return this.GetState(GControlStates.AnchorMove); }
      set { this.SetState(GControlStates.AnchorMove, value); }
    }
    #endregion

    #region ○ 父子关系 ○
    /// <summary>
    /// 获取或者设置当前控件是否接收支持递归父子布局
    /// </summary>
    [Browsable(false)]
    [Category("Behavior")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool ParentNotify
    {
      [DebuggerStepThrough]
      get { return this.GetStyles2(GControlStyles.ParentNotify); }
      set { this.SetStyles2(GControlStyles.ParentNotify, value); }
    }

    /// <summary>
    /// 确定是否已设置了控件的宽度
    /// </summary>
    protected bool HaveWidth
    {
      // The HaveWidth, HaveHeight, HaveLeft and HaveTop flags are read-only here. They are set in
      // other parts of the class to record which coordinates were given explicitly.
      get { return this.GetState(GControlStates.HaveWidth); }
    }

    /// <summary>
    /// 确定是否已设置了控件的高度
    /// </summary>
    protected bool HaveHeight
    {
      get { return this.GetState(GControlStates.HaveHeight); }
    }

    /// <summary>
    /// 确定是否已设置了控件的左边位置
    /// </summary>
    protected bool HaveLeft
    {
      get { return this.GetState(GControlStates.HaveLeft); }
    }

    /// <summary>
    /// 确定是否已设置了控件的顶边位置
    /// </summary>
    protected bool HaveTop
    {
      get { return this.GetState(GControlStates.HaveTop); }
    }

    /// <summary>
    /// 确定当前控件的设置的位置是否已发生改变
    /// </summary>
    protected internal bool IsLocationChanging
    {
      get { return this.GetState(GControlStates.LocationChanging); }
      // Only this class may set the LocationChanging and SizeChanging flags. Derived classes and
      // the assembly can read them while a bounds change is in progress.
      private set { this.SetState(GControlStates.LocationChanging, value); }
    }

    /// <summary>
    /// 确定当前控件的设置的大小是否已发生改变
    /// </summary>
    protected internal bool IsSizeChanging
    {
      get { return this.GetState(GControlStates.SizeChanging); }
      private set { this.SetState(GControlStates.SizeChanging, value); }
    }

    /// <summary>
    /// gets whether the control is in design mode (evaluates to true when this control's site is in
    /// design mode or its the top-level control and is currently being hosted in a designer).
    /// </summary>
    [Browsable(false)]
    public new bool DesignMode
    {
      // Hides the inherited member and returns the same base value, marked non-browsable.
      get { return base.DesignMode; }
    }

    [Browsable(false), DefaultValue(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool LockingUpdate
    {
      get { return this.GetState(GControlStates.LockingUpdate); }
      set
      {
        if (value != this.LockingUpdate)
        {
          // While the flag is set, repaints are held back. Clearing it calls Invalidate, so
          // changes made during the lock are painted.
          this.SetState(GControlStates.LockingUpdate, value);   
          if (!value)     //调用 .LockingUpdate = false 的情况
          {
            this.Invalidate();        //  必须调用 Invalidate() 重绘制
          }
        }
      }
    }

    [Browsable(false)]
    private bool LayoutSuspending
    {
      [DebuggerStepThrough]
      get { return this.GetState(GControlStates.LayoutSuspending); }
      set { this.SetState(GControlStates.LayoutSuspending, value); }
    }

    [Browsable(false)]
    public bool Disposing
    {
      get { return this.GetState(GControlStates.Disposing); }
      // Only this class, derived classes and the assembly may set Disposing. IsDisposed is
      // read-only here.
      protected internal set { this.SetState(GControlStates.Disposing, value); }
    }

    [Browsable(false)]
    public bool IsDisposed
    {
      [DebuggerStepThrough] get { return this.GetState(GControlStates.Disposed); }
    }

    [Browsable(false)]
    public bool IsContainerControl
    {
      // Reads the WinForms ControlStyles.ContainerControl style bit, so it reflects the style, not
      // the runtime type.
      [DebuggerStepThrough] get { return this.GetStyle(ControlStyles.ContainerControl); }
    }

    /// <summary>
    /// 获取或设置此控件的父容器
    /// </summary>
    [Browsable(false)]
    [Category("Behavior")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IGControlContainer Parent
    {
      get { return this.parent; }
      set
      {
        // Ignores reassigning the same parent and making the control its own parent.
        if (value != this.parent && value != this)
        {
          // The setter never writes the parent field itself. It only calls Add on the new
          // container's GControls or Remove on the old one, and leaves the rest of the
          // re-parenting to that collection.
          if (value != null)
            value.GControls.Add(this);
          else if (this.parent != null)
            this.parent.GControls.Remove(this);
        }
      }
    }
    IComponent IControl.Parent
    {
      get { return this.Parent; }
      // The cast throws InvalidCastException if the component is not an IGControlContainer.
      set { this.Parent = (IGControlContainer)value; }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public IGControlContainerAgent ParentContainerAgent
    {
      get { return this.containerAgent; }
      set { this.containerAgent = value; }
    }

    [Browsable(false)]
    public bool IsClientControl
    {
      // A control with no container agent counts as a client control. Otherwise the agent decides.
      get { return this.containerAgent == null || this.containerAgent.IsClientContainer; }
    }

    /// <summary>
    /// 设置父控件
    /// </summary>
    public virtual void AssignParent(IGControlContainer value)
    {
      // Detaching from any parent clears hot, focus and capture first, so no stale mouse or focus
      // state points at a control that is no longer in a tree.
      if (value == null)
      {    //  如果为空则取消所有的鼠标动作状态
        this.KillHot();
        this.KillFocus();
        this.KillCapture();
      }

      // During disposal the field is just assigned, with no change events and no anchor update.
      if (this.Disposing)
      {
        this.parent = value;
        return;
      }
      // Each of these values may be inherited from the parent, so they are read before the field
      // changes to detect which ones the new parent alters.
      var oldEnabled = this.Enabled;
      var oldVisible = this.Visible;
      var oldFont = this.Font;
      var oldForeColor = this.ForeColor;
      var oldBackColor = this.BackColor;
      this.parent = value;

      EventArgs e = EventArgs.Empty;
      // OnParentChanged runs before the comparison events, so its handlers see the new parent
      // before any value-change events are raised.
      this.OnParentChanged(e);

      var newEnabled = this.Enabled;
      if (newEnabled != oldEnabled)
      {
        // Each change event is raised only when the resolved value actually differs. A move
        // between parents with the same colours raises only OnParentChanged.
        this.OnEnabledChanged(new BooleanPropertyChangedEventArgs(newEnabled));
      }

      var newVisible = this.Visible;
      if (newVisible != oldVisible)       //  禁止调用时将执行 this.Update() 以重绘制
      {
        this.OnVisibleChanged(new BooleanPropertyChangedEventArgs(newVisible));
      }
      if (!this.Font.Equals(oldFont))
      {
        this.OnFontChanged(e);
      }
      if (this.ForeColor != oldForeColor)
      {
        this.OnForeColorChanged(e);
      }
      if (this.BackColor != oldBackColor)
      {
        this.OnBackColorChanged(e);
      }
      // Anchor rules depend on the parent, so they are recomputed after re-parenting.
      this.UpdateAnchorRules();
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    protected internal IGControlContainer ParentInternal
    {
      [DebuggerStepThrough] get { return this.parent; }
      // Raw access to the parent field. It bypasses the GControls collection and raises no events.
      [DebuggerStepThrough] set { this.parent = value; }
    }

    /// <summary>
    /// 获取顶级控件，该控件可容纳窗口句柄
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public IGControlTopContainer TopContainer
    {
      get
      {
        // The search starts with this control itself, so a control that is its own top container
        // returns itself.
        IControl ctrl = this;
        while (ctrl != null)
        {
          IGControlTopContainer result = ctrl as IGControlTopContainer;     //  支持 WndHandle 的容器肯定是最顶级的控件
          if (result != null)
            return result;
          // Parents that are not IControl end the walk, and the property then yields null.
          ctrl = ctrl.Parent as IControl;
        }
        return null;
      }
    }

    /// <summary>
    /// 返回一个 TopControl Control 顶级控件
    /// 如果当前的结构没有加入到支持 Control 顶级控件则返回 null
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Control TopControl
    {
      get
      {
        IGControlTopContainer top = this.TopContainer;
        if (top != null)
          return top.FindControl();
        return null;
      }
    }

    /// <summary>
    /// 获取包含当前控件的窗口
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public virtual IntPtr ContainerHandle
    {
      get
      {
        IGControlTopContainer top = this.TopContainer;
        if (top != null)            //  指向顶级容器
          return top.Handle;
        return IntPtr.Zero;
      }
    }

    /// <summary>
    /// 获取当前控件的窗口句柄
    /// 已被 <see cref="P:DORLAVIO.Ctrls.GControl.ContainerHandle" /> 属性替代
    /// </summary>
    [Obsolete("Please use ContainerHandle instead.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public virtual IntPtr Handle
    {
      get { return this.ContainerHandle; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public virtual bool IsHandleCreated
    {
      get
      {
        IGControlTopContainer trl = this.TopContainer;
        // False without a top container, and also when the top container is this control itself,
        // to avoid asking it about itself.
        return (trl != null) && !ReferenceEquals(trl, this) && trl.IsHandleCreated;
      }
    }

    /// <summary>
    /// 确定当前调用方所在线程不是建立控件句柄所在的线程
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public virtual bool InvokeRequired     //  用于确定当前是否被包含到支持 Control 的对象中，如果是则引发其 InvokeRequired 属性
    {                         //  因为正在建立异步并发或多线程环境
      get
      {
        IGControlTopContainer trl = this.TopContainer;
        // Same guard as IsHandleCreated, then defers to the top container's InvokeRequired. A
        // control that is detached never requires Invoke.
        return (trl != null) && !ReferenceEquals(trl, this) && trl.InvokeRequired;
      }
    }

    /// <summary>
    /// 获取指示控件是否可被 Invoke 的值
    /// </summary>
    [Browsable(false)]
    public bool CanInvoke
    {
      get
      {
        // False both during disposal and after it.
        if (this.Disposing || this.IsDisposed)
          return false;
        return true;
      }
    }
    #endregion

    #region ◇ 前景和背景颜色 ◇
    /// <summary>
    /// 获取默认的控件的文本前景色
    /// </summary>
    protected virtual Color DefaultForeColor
    {
      get { return DefaultControlTextColor; }
    }

    /// <summary>
    /// 获取或设置控件的前景色
    /// </summary>
    [Category("Appearance")]
    public virtual Color ForeColor
    {
      get
      {
        Color color;
        // A stored colour is used only when the HaveForeColor flag is set and the colour is not
        // empty.
        if (this.GetState(GControlStates.HaveForeColor))                                    //先检查 HaveForeColor
        {
          color = this.Properties.GetColor(PropForeColor);
          if (!color.IsEmpty)
            return color;
        }
        IGControlContainer parentInternal = this.ParentInternal;
        if (parentInternal != null)                   //再检查 ParentInternal
        {
          // Unlike BackColor, the foreground colour is inherited from the parent before falling
          // back to the default.
          return parentInternal.ForeColor;
        }
        return this.DefaultForeColor;                 //这个绝对不能为空
      }
      set
      {
        // Records the resolved colour before the change, so the event fires only if the visible
        // colour changes, not just the stored one.
        Color foreColor = this.ForeColor;
        // An empty value is written only when a colour is already stored. This clears
        // HaveForeColor so the control inherits again, and avoids creating an entry for an empty
        // value.
        if (!value.IsEmpty || this.Properties.ContainsObject(PropForeColor))
        {
          this.Properties.SetColor(PropForeColor, value);
          this.SetState(GControlStates.HaveForeColor, !value.IsEmpty);
        }
        if (!foreColor.Equals(this.ForeColor))      //  如果修改了颜色，则相应调用 OnForeColorChanged
        {
          this.OnForeColorChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 获取指示当前控件的禁用色
    /// </summary>
    protected internal Color DisabledColor
    {
      get
      {
        // Walks up while alpha is exactly 0. Any non-zero alpha, even a partly transparent colour,
        // ends the search.
        Color color = this.BackColor;
        if (color.A == 0)
        {
          color = Color.Empty;
          IGControlContainer parentInternal = this.ParentInternal;
          while (color.A == 0)
          {
            if (parentInternal == null)
            {
              // If every ancestor is fully transparent up to the root, the system control colour
              // is used.
              return SystemColors.Control;
            }
            color = parentInternal.BackColor;
            parentInternal = parentInternal.Parent as IGControlContainer;
          }
        }
        return color;
      }
    }

    /// <summary>
    /// 获取原始背景色
    /// </summary>
    internal Color RawBackColor
    {
      // The raw stored value, possibly empty, regardless of the HaveBackColor flag.
      get { return this.Properties.GetColor(PropBackColor); }
    }

    /// <summary>
    /// 获得默认的控件背景颜色
    /// </summary>
    protected virtual Color DefaultBackColor
    {
      // Transparent by default, so with no colour set a control lets its parent show through.
      get { return Color.Transparent; }
    }

    /// <summary>
    /// 获取或设置控件的背景颜色
    /// </summary>
    [Browsable(true), Category("Appearance")]
    public virtual Color BackColor
    {
      get
      {
        if (this.GetState(GControlStates.HaveBackColor))
        {
          Color color = this.RawBackColor;
          if (!color.IsEmpty)
            return color;
        }
        // The background is not inherited: an unset control reports DefaultBackColor even when its
        // parent has a colour.
        return this.DefaultBackColor;
      }
      set
      {
        // Same store rule as ForeColor: setting Color.Empty clears an existing entry and the
        // HaveBackColor flag. The change event compares resolved colours.
        Color oldBackColor = this.BackColor;
        //  值不为空 或者 PropBackColor 内含对象（就算是 empty）
        if (!value.IsEmpty || this.Properties.ContainsObject(PropBackColor))
        {
          this.Properties.SetColor(PropBackColor, value);
          this.SetState(GControlStates.HaveBackColor, !value.IsEmpty);
        }
        if (!oldBackColor.Equals(this.BackColor))      //  如果修改了颜色，则相应调用 OnBackColorChanged
        {
          this.OnBackColorChanged(EventArgs.Empty);
        }
      }
    }

    /// <summary>
    /// 获取上层容器的背景颜色
    /// </summary>
    private Color ContainerBackColor
    {
      get
      {
        IGControl ctrl = this;
        Color backC = Color.Empty;
        // Starts with this control and climbs while alpha is 0. If the chain runs out, the last
        // colour read is returned, which may still be transparent or empty.
        while (ctrl != null && backC.A == 0)            //backC.A == 0   跳过所有 Transparent 或 Empty 的颜色
        {
          backC = ctrl.BackColor;
          ctrl = ctrl.Parent as IGControl;
        }
        return backC;
      }
    }

    /// <summary>
    /// 该属性无效，IGControl 不是 Terminal 层
    /// </summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Obsolete("GControl is not need double buffered")]
    public bool DoubleBuffered
    {
      // Always false, and assignments are ignored.
      get { return false; }
      set { }
    }

    [DefaultValue(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public bool Transparent
    {
      [DebuggerStepThrough]
      get { return this.RenderTransparent; }
      set
      {
        if (value)       //  设置为 Transparent
          this.BackColor = Color.Transparent;
        else
        {               //取消透明
          // Turning transparency off replaces any colour with alpha below 255 by
          // SystemColors.Control. For example, alpha 128 is replaced, while an opaque colour is
          // kept.
          if (this.BackColor.A < 255)       //如果为透明（0 或者其他低于 255 的值）则修改为默认的背景颜色
            this.BackColor = SystemColors.Control;
        }
      }
    }

    /// <summary>
    /// 获取不透明度的单值表达
    /// </summary>
    protected internal byte OpacityAsByte
    {
      // Casting truncates, so 0.5 gives 127 (127.5 rounded down) and 1.0 gives 255.
      get { return (byte)(this.Opacity * 255.0); }
    }

    /// <summary>
    /// 返回或设置控件的不透明度的级别
    /// </summary>
    [Browsable(true)]
    [TypeConverter(typeof(OpacityConverter))]
    [Category("Appearance")]
    [DefaultValue(1.0)]
    public double Opacity
    {
      // Read from propertyStore with a fallback of 1.0, fully opaque, when nothing is stored.
      get { return (double)this.propertyStore.GetObject(PropOpacity, 1.0); }
      set
      {
        // Out-of-range values are clamped rather than rejected, so 1.5 becomes 1.0 and -0.2
        // becomes 0.0.
        if (value < 0.0)
        {
          value = 0.0;
        }
        if (value > 1.0)
        {
          value = 1.0;
        }
        // The clamped value is compared, so assigning 1.5 to an opacity of 1.0 stores nothing and
        // raises no event.
        if (value != this.Opacity)
        {
          this.propertyStore.SetObject(PropOpacity, value);
          this.OnOpacityChanged(EventArgs.Empty);
        }
      }
    }
    #endregion
  }
}
