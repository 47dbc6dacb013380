/*
 * Shows a borderless popup that is never activated by a click, placed next to a control, and hides
 * it on outside clicks, on activation moving elsewhere, or on Alt, F10 or Escape. Show computes
 * the screen position, and the overridden SetVisibleCore does both opening and closing: it raises
 * the Opening, Opened, Closing and Closed events, animates the window, and links open drop-downs
 * into an owner chain through the static lastActiveDropDown. While a drop-down is open, an
 * application message filter swallows stray mouse moves, relays keys into it and closes the chain
 * on outside clicks. Only the newest drop-down's filter is enabled.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DORLAVIO.Forms;
    using GDropDownCloseReason = System.Windows.Forms.ToolStripDropDownCloseReason;

    /// <summary>
    /// 提供用于在 <see cref="GControl"/> 上显示其他 <see cref="GControl"/> 或 <see cref="Control"/> 的容器。
    /// </summary>
    public class GDropDownForm : GHostForm
    {
        #region ...常量、字段

        /// <summary>
        /// Keys into the Events handler list inherited from Component; only the identity of each
        /// object tells the four events apart.
        /// </summary>
        private readonly static object EventOpening = new object();
        private readonly static object EventClosing = new object();
        private readonly static object EventOpened = new object();
        private readonly static object EventClosed = new object();

        /// <summary>
        /// Set for the whole of SetVisibleCore, so a nested change of Visible made from inside it,
        /// for example by an Opening or Closing handler, returns at once instead of re-entering.
        /// </summary>
        private bool stateInSetVisibleCore;
        private bool autoClose = true;
        private bool dropShadowEnabled = true;
        private bool workingAreaConstrained = true;
        /// <summary>
        /// Chooses the show animation. Show with only a screen location resets it to Default, which
        /// fades in instead of sliding.
        /// </summary>
        private ToolStripDropDownDirection direction;
        /// <summary>
        /// Screen position computed by Show; OnVisibleChanged moves the form back there if showing
        /// shifted it.
        /// </summary>
        private Point displayLocation;
        /// <summary>
        /// Created when the drop-down opens and set back to null when it closes or its handle is
        /// destroyed.
        /// </summary>
        private GDropDownForm.DropDownMessageFilter messageFilter;
        /// <summary>
        /// The drop-down that was active when this one opened. It is set on each show and is used
        /// to close owners and to restore the stack on hide.
        /// </summary>
        private GDropDownForm ownerDropDown;
        /// <summary>
        /// Reason reported to Closing and Closed for the next hide. Hiding resets it to
        /// AppFocusChange, so a hide with no reason set reports that.
        /// </summary>
        private GDropDownCloseReason closeReason;
        private bool relayKeyMessage = true;

        /// <summary>
        /// Shared by all instances and holds the newest visible drop-down. Showing another
        /// drop-down makes this one its owner, and hiding a drop-down puts its owner back here, so
        /// open drop-downs form a stack.
        /// </summary>
        private static GDropDownForm lastActiveDropDown;

        /// <summary>
        /// Set by Show and may be null. In that case the tooltip notice goes to the active window
        /// and focus is not handed back on close.
        /// </summary>
        private GControl sourceControl;

        #endregion

        #region ...构造器
        /// <summary>
        /// 初始化 GDropDownForm 类的新实例。
        /// </summary>
        public GDropDownForm()
        {
            // Calls the base directly, so none of this class's Opening or Closing handling runs
            // while the form is being built.
            base.SetVisibleCore(false);
            this.TopLevel = false;
            this.AutoSize = true;
            this.TopMost = true;
            this.FormBorderStyle = FormBorderStyle.None;
        }
        #endregion

        #region ...私有方法

        private void ShowCore()
        {
            this.Show();
        }

        #endregion

        #region ...公开方法

        /// <summary>
        /// No source control is given, so on open the tooltip container of the active window is
        /// told the mouse left.
        /// </summary>
        public void Show(Point screenLocation)
        {
            this.Show(null, screenLocation);
        }

        /// <summary>
        /// 在指定位置显示 GDropDownForm
        /// </summary>
        /// <param name="position">相对于父窗口的左上角坐标。</param>
        public void Show(Point position, ToolStripDropDownDirection direction)
        {
            this.Show(null, position, direction);
        }

        /// <summary>
        /// Uses the point as given, with no direction offset and no working-area clamp.
        /// </summary>
        public void Show(GControl sourceControl, Point screenLocation)
        {
            this.direction = ToolStripDropDownDirection.Default;
            this.sourceControl = sourceControl;
            this.displayLocation = screenLocation;
            this.Location = this.displayLocation;

            this.ShowCore();
        }

        public void Show(GControl sourceControl, Point position, ToolStripDropDownDirection direction)
        {
            this.direction = direction;
            this.sourceControl = sourceControl;
            // Only the location of the computed rectangle is kept; its size is the suggested size,
            // which is not applied here.
            this.displayLocation = this.CalculateDropDownLocation(position, direction).Location;
            this.Location = this.displayLocation;

            this.ShowCore();
        }

        /// <summary>
        /// Does nothing while no filter exists, that is, before the drop-down opens or after it
        /// closes.
        /// </summary>
        public void ControlMessageFilter(bool filterEnabled)
        {
            if (this.messageFilter != null)
            {
                this.messageFilter.Enabled = filterEnabled;
            }
        }

        /// <summary>
        /// 获取呈现 GDropDownForm 时建议使用的大小。
        /// </summary>
        internal Size GetSuggestedSize()
        {
            // With AutoSize this is the preferred size for an unconstrained area (Size.Empty);
            // otherwise it is the current Size.
            if (this.AutoSize)
            {
                return this.GetPreferredSize(Size.Empty);
            }
            return this.Size;
        }

        /// <summary>
        /// Turns start into the corner of the drop-down chosen by the direction. For example, with
        /// a 120x80 suggested size and start (300,200), AboveLeft gives (180,120), AboveRight gives
        /// (300,120), BelowLeft and Left give (180,200), and every other direction gives (300,200).
        /// The result is then clamped to the screen working area while WorkingAreaConstrained is
        /// set.
        /// </summary>
        internal Rectangle CalculateDropDownLocation(Point start, ToolStripDropDownDirection dropDownDirection)
        {
            Point dropOffset = Point.Empty;
            Rectangle result = new Rectangle(Point.Empty, this.GetSuggestedSize());
            switch (dropDownDirection)
            {
                case ToolStripDropDownDirection.AboveLeft:
                    dropOffset.X = -result.Width;
                    dropOffset.Y = -result.Height;
                    break;
                case ToolStripDropDownDirection.AboveRight:
                    dropOffset.Y = -result.Height;
                    break;
                case ToolStripDropDownDirection.BelowLeft:
                case ToolStripDropDownDirection.Left:
                    dropOffset.X = -result.Width;
                    break;
                case ToolStripDropDownDirection.BelowRight:
                default:
                    break;
            }

            result.Location = new Point(start.X + dropOffset.X, start.Y + dropOffset.Y);

            if (this.WorkingAreaConstrained)
            {
                result = GWindowsFormsUtils.ConstrainToScreenWorkingAreaBounds(result);
            }

            return result;
        }

        /// <summary>
        /// SetVisibleCore reads closeReason while hiding, so the reason must be stored before
        /// Visible changes.
        /// </summary>
        public void Close()
        {
            this.closeReason = GDropDownCloseReason.CloseCalled;
            this.Visible = false;
        }

        /// <summary>
        /// With AutoClose off, any reason other than CloseCalled leaves the drop-down open unless a
        /// Closing handler clears Cancel.
        /// </summary>
        public void Close(GDropDownCloseReason reason)
        {
            this.closeReason = reason;
            this.Visible = false;
        }

        /// <summary>
        /// 根据 <paramref name="recursion"/> 的值关闭整个 GDropDownForm 树。
        /// </summary>
        /// <param name="recursion">若为 True，则关闭所有 GDropDownForm；为 False，则关闭最近的 GDropDownForm。</param>
        public void CloseOwnerDropDown(GDropDownCloseReason reason, bool recursion)
        {
            // Closes the owners above this drop-down, not this one itself. With recursion it
            // follows each owner's own OwnerDropDown up to the root.
            if (this.ownerDropDown != null)
            {
                this.ownerDropDown.Close(reason);
                if (recursion)
                {
                    this.ownerDropDown.CloseOwnerDropDown(reason, recursion);
                }
            }
        }

        /// <summary>
        /// Walks the owner chain up to the root. It stops early if a drop-down names itself as its
        /// owner, and returns this when there is no owner.
        /// </summary>
        internal GDropDownForm GetFirstDropDown()
        {
            GDropDownForm topMostDropDown = this;
            GDropDownForm parentDropDown = topMostDropDown.OwnerDropDown;
            while (parentDropDown != null)
            {
                if (topMostDropDown == parentDropDown)
                {
                    break;
                }
                topMostDropDown = parentDropDown;
                parentDropDown = topMostDropDown.OwnerDropDown;
            }
            return topMostDropDown;
        }

        private void DismissActiveDropDowns()
        {
        }

        /// <summary>
        /// 当控件的句柄被销毁时引发。
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Removes the filter so it does not outlive the window when the handle is destroyed
            // without a hide first.
            this.ExitMenuModeCore();
            base.OnHandleDestroyed(e);
        }

        private void EnterMenuModeCore()
        {
            // Guards against adding a second filter for this drop-down to the application.
            if (this.messageFilter == null)
            {
                this.messageFilter = new DropDownMessageFilter(this);
                Application.AddMessageFilter(this.messageFilter);

            }
        }

        internal void ExitMenuModeCore()
        {
            if (this.messageFilter != null)
            {
                // Application keeps a filter until it is removed; a leftover filter would go on
                // closing and relaying keys for a hidden form.
                Application.RemoveMessageFilter(this.messageFilter);
                this.messageFilter = null;
            }
        }

        /// <summary>
        /// 隐藏当前 GDropDownForm 树中最顶层的 GDropDownForm。
        /// </summary>
        internal void DismissAll()
        {
            // Hides only the root of the owner chain, passing on this drop-down's close reason.
            GDropDownForm topMost = this.GetFirstDropDown();
            if (topMost != null)
            {
                topMost.closeReason = this.closeReason;
                topMost.DismissActiveDropDowns();
                topMost.Visible = false;
            }
        }

        internal void SetCloseReason(GDropDownCloseReason reason)
        {
            this.closeReason = reason;
        }

        private void ResetCloseReason()
        {
            // AppFocusChange is the default reason, and it matches what the message filter reports
            // when activation moves away.
            this.closeReason = GDropDownCloseReason.AppFocusChange;
        }

        protected override void SetVisibleCore(bool visible)
        {
            if (this.stateInSetVisibleCore)
            {
                return;
            }

            this.stateInSetVisibleCore = true;

            try
            {
                if (visible)
                {
                    bool cancel = true;
                    try
                    {
                        IntPtr hwndActive = Win32NativeMethods.GetForegroundWindow();

                        CancelEventArgs e = new CancelEventArgs();
                        // Opening handlers may set Cancel. If they do, nothing is shown and Opened
                        // is not raised.
                        this.OnOpening(e);
                        cancel = e.Cancel;
                        if (!cancel)
                        {
                            const int AW_VER_POSITIVE = 0x00000004;
                            const int AW_VER_NEGATIVE = 0x00000008;
                            const int AW_SLIDE = 0x00040000;
                            const int AW_BLEND = 0x00080000;

                            int animateFlags = 0;

                            // Above directions slide up and Below directions slide down. Every
                            // other direction, including Default from Show with only a point,
                            // fades in; each animation lasts 100 ms.
                            switch (this.direction)
                            {
                                case ToolStripDropDownDirection.AboveLeft:
                                case ToolStripDropDownDirection.AboveRight:
                                    animateFlags |= AW_SLIDE | AW_VER_NEGATIVE;
                                    break;
                                case ToolStripDropDownDirection.BelowLeft:
                                case ToolStripDropDownDirection.BelowRight:
                                    animateFlags |= AW_SLIDE | AW_VER_POSITIVE;
                                    break;
                                default:
                                    animateFlags |= AW_BLEND;
                                    break;
                            }
                            Win32NativeMethods.AnimateWindow(new HandleRef(this, this.Handle), 100/*ms*/, animateFlags);
                            base.SetVisibleCore(visible);

                            //通知工具提示容器鼠标已离开
                            if (this.sourceControl != null)
                            {
                                var tooltipContainer = this.sourceControl.TopContainer as IGToolTipContainer;
                                if (tooltipContainer != null)
                                {
                                    tooltipContainer.OnControlMouseLeave(sourceControl);
                                }
                            }
                            else
                            {
                                // With no source control, the currently active window is asked
                                // instead, and null is passed as the control.
                                IntPtr activeWindow = Win32NativeMethods.GetActiveWindow();
                                var tooltipContainer = Control.FromHandle(activeWindow) as IGToolTipContainer;
                                if (tooltipContainer != null)
                                {
                                    tooltipContainer.OnControlMouseLeave(null);
                                }
                            }
                            // Links this drop-down into the stack, with the previously active
                            // drop-down as owner. When this form is already the last active one,
                            // being shown again, its old owner is kept, so it never becomes its
                            // own owner.
                            this.ownerDropDown = lastActiveDropDown != this ? lastActiveDropDown : this.ownerDropDown;

                            if (this.ownerDropDown != null)
                            {
                                // Disables the owner's filter so only this newest drop-down's
                                // filter handles messages; hiding this one turns it back on.
                                this.ownerDropDown.ControlMessageFilter(false);
                            }

                            lastActiveDropDown = this;

                            this.EnterMenuModeCore();

                            // The constructor makes the form non-top-level, so usually the else
                            // branch runs. That branch raises the window to the top of the z-order
                            // without activating, moving or resizing it, and only when the handle
                            // exists and the window is enabled.
                            if (this.TopLevel)
                            {
                                this.ApplyTopMost(true);
                            }
                            else if (this.IsHandleCreated && Win32NativeMethods.IsWindowEnabled(new HandleRef(this, this.Handle)))
                            {
                                Win32NativeMethods
                                    .SetWindowPos(new HandleRef(this, this.Handle), Win32NativeMethods.HWND_TOP, 0, 0, 0, 0,
                                        Win32NativeMethods.SWP_NOACTIVATE | Win32NativeMethods.SWP_NOSIZE | Win32NativeMethods.SWP_NOMOVE);
                            }
                        }
                    }
                    finally
                    {
                        // Inside finally, so Opened is raised whenever Opening was not cancelled,
                        // even if a later step threw.
                        if (!cancel)
                        {
                            this.OnOpened(EventArgs.Empty);
                        }
                    }
                }
                else
                {
                    // Hiding a form that is already hidden does nothing: no Closing or Closed is
                    // raised and the stored close reason stays as it is.
                    if (this.Visible)
                    {
                        GDropDownCloseReason reason = this.closeReason;
                        // The reset comes before Closing runs, so even a cancelled close forgets
                        // the reason it was given.
                        this.ResetCloseReason();

                        GDropDownClosingEventArgs e = new GDropDownClosingEventArgs(reason);
                        // Only an explicit Close gets past AutoClose. With AutoClose off, every
                        // other reason starts out cancelled, although a Closing handler can still
                        // set Cancel either way.
                        if (e.CloseReason != GDropDownCloseReason.CloseCalled)
                        {
                            e.Cancel = !AutoClose;
                        }
                        else
                        {
                            e.Cancel = false;
                        }

                        try
                        {
                            this.OnClosing(e);
                        }
                        finally
                        {
                            // Inside finally, so if a Closing handler throws, the hide still goes
                            // ahead unless Cancel was already set.
                            if (!e.Cancel)
                            {
                                this.DismissActiveDropDowns();

                                #region 隐藏动画

                                Rectangle ttRect = this.Bounds;
                                try
                                {
                                    const int AW_BLEND = 0x00080000;
                                    const int AW_HIDE = 0x00010000;

                                    var hideFlags = AW_BLEND;
                                    hideFlags |= AW_HIDE;

                                    Win32NativeMethods.AnimateWindow(new HandleRef(this, this.Handle), 100/*ms*/, hideFlags);
                                    // The filter is removed before the base hide, so outside
                                    // clicks and key relaying stop reaching this drop-down once it
                                    // closes.
                                    this.ExitMenuModeCore();

                                    base.SetVisibleCore(visible);
                                    // The drop-down is never meant to hold the focus; where showing
                                    // gave it the focus anyway (Mono's Form.Show does), the focus
                                    // goes back to the control it was opened from and its window, or
                                    // keys and the mouse wheel would keep going to the hidden
                                    // drop-down. The control comes first, while its window is still
                                    // without the focus: selecting it then tells it again that it has
                                    // the focus, which its window told it that it lost.
                                    Control sourceWindow = this.sourceControl != null ? this.sourceControl.TopContainer as Control : null;
                                    if (this.Focused && sourceWindow != null)
                                    {
                                        this.sourceControl.Focus();
                                        sourceWindow.Focus();
                                    }
                                    if (this.ownerDropDown != null)
                                    {
                                        // Re-enables the owner's filter and makes the owner the
                                        // active drop-down again, undoing what showing did.
                                        this.ownerDropDown.ControlMessageFilter(true);
                                    }
                                    lastActiveDropDown = this.ownerDropDown;
                                }
                                finally
                                {
                                    // Capture is released even if the hide steps throw, so a mouse
                                    // capture taken while open cannot outlive the drop-down.
                                    if (base.Capture)
                                    {
                                        base.Capture = false;
                                    }
                                }

                                #endregion

                                GDropDownClosedEventArgs ec = new GDropDownClosedEventArgs(reason);
                                // Closed carries the reason captured before the reset, not the
                                // current closeReason.
                                this.OnClosed(ec);
                            }
                        }
                    }
                }
            }
            finally
            {
                this.stateInSetVisibleCore = false;
            }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Moves the form back to where Show placed it if showing shifted it, then stores the
            // position the form actually took.
            if (this.Location != this.displayLocation)
            {
                this.Location = this.displayLocation;
                this.displayLocation = this.Location;
            }
            base.OnVisibleChanged(e);
        }

        private void ApplyTopMost(bool topMost)
        {
            // Does nothing unless TopMost is set, which the constructor does. Otherwise it adds or
            // removes topmost z-order without activating, moving or resizing the window.
            if (this.TopMost)
            {
                var wParam = topMost ? Win32NativeMethods.HWND_TOPMOST : Win32NativeMethods.HWND_NOTOPMOST;
                Win32NativeMethods
                    .SetWindowPos(new HandleRef(this, this.Handle), wParam, 0, 0, 0, 0,
                        Win32NativeMethods.SWP_NOACTIVATE | Win32NativeMethods.SWP_NOSIZE | Win32NativeMethods.SWP_NOMOVE);
            }
        }

        internal static bool IsMenuKey(Keys keyData)
        {
            // Modifiers are masked off, so Alt+F10 still counts as F10. Keys.Menu is the Alt key.
            Keys keys = keyData & Keys.KeyCode;
            return ((Keys.Menu == keys) || (Keys.F10 == keys));
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            if (this.AutoClose && this.Visible)
            {
                // Keys are handled only while AutoClose is on and the form is visible. Alt or F10
                // hides the whole chain by hiding its root with reason Keyboard, while Escape
                // below hides only this drop-down.
                if (IsMenuKey(keyData))
                {
                    this.SetCloseReason(GDropDownCloseReason.Keyboard);
                    this.DismissAll();
                    return true;
                }

                if ((keyData & Keys.KeyCode) == Keys.Escape)
                {
                    this.SetCloseReason(GDropDownCloseReason.Keyboard);
                    this.Hide();
                    return true;
                }
            }

            return base.ProcessDialogKey(keyData);
        }

        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSEACTIVATE = 0x0021;// 确定窗口是否可以在鼠标输入是激活

            const int MA_NOACTIVATE = 0x0003;//不激活窗口，且不丢弃鼠标消息

            switch (m.Msg)
            {
                case WM_MOUSEACTIVATE:
                    // Returning without base.WndProc keeps the default handling from activating
                    // the form, while the click itself is still delivered.
                    m.Result = (IntPtr)MA_NOACTIVATE;
                    return;
            }
            base.WndProc(ref m);
        }
        #endregion

        #region ...OnXxx
        /// <summary>
        /// 引发 <see cref="Opening"/> 事件。
        /// </summary>
        protected virtual void OnOpening(CancelEventArgs e)
        {
            CancelEventHandler eh = (CancelEventHandler)this.Events[EventOpening];

            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// 引发 <see cref="Opened"/> 事件。
        /// </summary>
        protected virtual void OnOpened(EventArgs e)
        {
            // The form is selected with directed, forward selection before any Opened handler
            // runs.
            this.Select(true, true);

            EventHandler eh = (EventHandler)this.Events[EventOpened];

            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// 引发 <see cref="Closing"/> 事件。
        /// </summary>
        protected virtual void OnClosing(GDropDownClosingEventArgs e)
        {
            GDropDownClosingEventHandler eh = (GDropDownClosingEventHandler)this.Events[EventClosing];

            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// 引发 <see cref="Closed"/> 事件。
        /// </summary>
        protected virtual void OnClosed(GDropDownClosedEventArgs e)
        {
            GDropDownClosedEventHandler eh = (GDropDownClosedEventHandler)this.Events[EventClosed];

            if (eh != null)
            {
                eh(this, e);
            }

        }             
        #endregion

        #region ...属性、事件
        internal GDropDownForm OwnerDropDown
        {
            get
            {
                return this.ownerDropDown;
            }
        }

        /// <summary>
        /// Read when the handle is created, so a later change to TopMost or the shadow needs a new
        /// handle; DropShadowEnabled recreates it itself. The shadow bit uses the stored field, not
        /// the DropShadowEnabled getter, so the system shadow setting is not consulted here.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                const int CS_DROPSHADOW = 0x00020000;
                const int WS_EX_TOPMOST = 0x00000008;
                const int WS_POPUP = unchecked((int)0x80000000);
                const int WS_CAPTION = 0x00C00000;
                const int WS_EX_APPWINDOW = 0x00040000;
                const int WS_EX_TOOLWINDOW = 0x00000080;
                const int WS_EX_NOACTIVATE = 0x08000000;

                var cp = base.CreateParams;

                cp.Style &= ~WS_CAPTION;
                cp.ExStyle &= ~WS_EX_APPWINDOW;
                cp.Style |= unchecked((int)(WS_POPUP));

                //窗口置顶 & 独立任务栏中不显示图标

                cp.ExStyle |= WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE;
                if (this.TopMost)
                {
                    cp.ExStyle |= WS_EX_TOPMOST;
                }

                //允许显示窗口投影

                if (this.dropShadowEnabled)
                {
                    cp.ClassStyle |= CS_DROPSHADOW;
                }

                return cp;
            }
        }


        [Browsable(false)]
        public GDropDownCloseReason CloseReason
        {
            get
            {
                return this.closeReason;
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示是否将窗体设置为顶层窗体。
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public bool TopLevel
        {
            get
            {
                // Both accessors go straight to the base GetTopLevel and SetTopLevel, and the
                // setter writes only when the value changes.
                return base.GetTopLevel();
            }
            set
            {
                if (value != base.GetTopLevel())
                {
                    base.SetTopLevel(value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the drop down is constrained
        /// to the working area in the target screen.
        /// </summary>
        internal bool WorkingAreaConstrained
        {
            get
            {
                return this.workingAreaConstrained;
            }
            set
            {
                this.workingAreaConstrained = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the drop down automatically sizes itself to the preferred size of the contained items.
        /// </summary>
        [DefaultValue(true)]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set { base.AutoSize = value; }
        }

        /// <summary>
        /// 指示控件的关闭行为。
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AutoClose
        {
            get
            {
                return this.autoClose;
            }
            set
            {
                if (value != this.autoClose)
                {
                    this.autoClose = value;
                    // Turning AutoClose off pins the form topmost and turning it on removes that,
                    // both only while TopMost is set.
                    this.ApplyTopMost(!this.autoClose);
                }
            }
        }

        /// <summary>
        /// 获取或设置一个值，该值指示投影是否应用于窗体上。
        /// </summary>
        [DefaultValue(true)]
        [Category("Appearance")]
        public bool DropShadowEnabled
        {
            get
            {
                // True only when both this form's setting and the system-wide shadow setting are
                // on.
                return this.dropShadowEnabled && SystemInformation.IsDropShadowEnabled;
            }
            set
            {
                if (value != this.dropShadowEnabled)
                {
                    this.dropShadowEnabled = value;
                    // The shadow is a class style read at handle creation, so the handle is
                    // rebuilt for the change to take effect.
                    this.RecreateHandle();
                }
            }
        }

        /// <summary>
        /// Always false: a click never activates the drop-down (WndProc answers WM_MOUSEACTIVATE with
        /// MA_NOACTIVATE), so a control in it that takes the focus activates it itself.
        /// </summary>
        [Browsable(false)]
        public bool CanMouseActivate
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// 获取打开此 GDropDownForm 的控件。
        /// </summary>
        [Browsable(false)]
        public GControl SourceControl
        {
            get
            {
                return this.sourceControl;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether keyboard messages are relayed to some other control.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool RelayKeyMessage
        {
            get
            {
                return this.relayKeyMessage;
            }
            set
            {
                this.relayKeyMessage = value;
            }
        }

        /// <summary>
        /// 将要关闭项时发生。
        /// </summary>
        [Category("Action")]
        public event GDropDownClosingEventHandler Closing
        {
            add
            {
                this.Events.AddHandler(EventClosing, value);
            }
            remove
            {
                this.Events.RemoveHandler(EventClosing, value);
            }
        }

        /// <summary>
        /// 已关闭此项时发生。
        /// </summary>
        [Category("Action")]
        public event GDropDownClosedEventHandler Closed
        {
            add
            {
                this.Events.AddHandler(EventClosed, value);
            }
            remove
            {
                this.Events.RemoveHandler(EventClosed, value);
            }
        }

        /// <summary>
        /// 打开此项前发生。
        /// </summary>
        [Category("Action")]
        public event CancelEventHandler Opening
        {
            add
            {
                this.Events.AddHandler(EventOpening, value);
            }
            remove
            {
                this.Events.RemoveHandler(EventOpening, value);
            }
        }

        /// <summary>
        /// 打开此项时发生。
        /// </summary>
        [Category("Action")]
        public event EventHandler Opened
        {
            add
            {
                this.Events.AddHandler(EventOpened, value);
            }
            remove
            {
                this.Events.RemoveHandler(EventOpened, value);
            }
        }

        #endregion

        #region ...内嵌类
        /// <summary>
        /// Added for one drop-down by EnterMenuModeCore and removed by ExitMenuModeCore. Returning
        /// true from PreFilterMessage drops a message before it reaches its window; returning false
        /// lets it through.
        /// </summary>
        private class DropDownMessageFilter : IMessageFilter
        {
            private GDropDownForm ownerDropDown;

            /// <summary>
            /// Active window seen on the previous message. It starts as IntPtr.Zero, so the first
            /// non-zero active window is only recorded and is never treated as a focus change.
            /// </summary>
            private IntPtr lastActiveWindow;

            private bool enabled = true;

            /// <summary>
            /// 初始化 DropDownMessageFilter 类的新实例。
            /// </summary>
            public DropDownMessageFilter(GDropDownForm ownerDropDown)
            {
                this.ownerDropDown = ownerDropDown;
            }

            public bool PreFilterMessage(ref Message m)
            {
                const int WM_NCMOUSEMOVE = 0x00A0;
                const int WM_NCLBUTTONDOWN = 0x00A1;
                const int WM_NCRBUTTONDOWN = 0x00A4;
                const int WM_NCMBUTTONDOWN = 0x00A7;
                const int WM_KEYDOWN = 0x0100;
                const int WM_KEYUP = 0x0101;
                const int WM_CHAR = 0x0102;
                const int WM_DEADCHAR = 0x0103;
                const int WM_SYSKEYDOWN = 0x0104;
                const int WM_SYSKEYUP = 0x0105;
                const int WM_SYSCHAR = 0x0106;
                const int WM_SYSDEADCHAR = 0x0107;
                const int WM_UNICHAR = 0x0109;
                const int WM_MOUSEMOVE = 0x0200;
                const int WM_LBUTTONDOWN = 0x0201;
                const int WM_RBUTTONDOWN = 0x0204;
                const int WM_MBUTTONDOWN = 0x0207;

                // Without a handle, or while a child drop-down has disabled this filter, every
                // message passes through untouched.
                if (!this.ownerDropDown.IsHandleCreated)
                {
                    return false;
                }

                if (!this.enabled)
                {
                    return false;
                }

                HandleRef ddHWND = new HandleRef(this.ownerDropDown, this.ownerDropDown.Handle);
                IntPtr activeWindow = Win32NativeMethods.GetActiveWindow();
                Control control;
                // Closes the drop-down in two cases. One is when the application loses activation
                // altogether. The other is when a window that is neither a drop-down nor inside
                // this one becomes active after some window was active before.
                if (activeWindow != this.lastActiveWindow)
                {
                    control = Control.FromChildHandle(activeWindow);
                    if (activeWindow == IntPtr.Zero)
                    {
                        this.ProcessActivationChange();
                    }
                    else if (!(control is ToolStripDropDown) && !(control is GDropDownForm) && this.lastActiveWindow != IntPtr.Zero
                        && !IsChildOrSameWindow(new HandleRef(null, activeWindow), ddHWND))
                    {
                        this.ProcessActivationChange();
                    }
                    this.lastActiveWindow = activeWindow;
                }

                switch (m.Msg)
                {
                    case WM_MOUSEMOVE:
                    case WM_NCMOUSEMOVE:
                        Control ctlFromHandle = Control.FromChildHandle(m.HWnd);

                        // Mouse moves pass through only over a GDropDownForm, a ToolStripDropDown,
                        // or a window inside this one. Elsewhere they are swallowed, so windows
                        // under the pointer get no hover while the drop-down is open.
                        if ((ctlFromHandle != null && (ctlFromHandle.TopLevelControl is GDropDownForm || ctlFromHandle.TopLevelControl is ToolStripDropDown))
                            || IsChildOrSameWindow(ddHWND, new HandleRef(null, m.HWnd)))
                        {
                            break;
                        }

                        return true;
                    case WM_LBUTTONDOWN:
                    case WM_RBUTTONDOWN:
                    case WM_MBUTTONDOWN:            
                        // Client-area clicks carry coordinates relative to m.HWnd, which are
                        // mapped to the screen later.
                        this.ProcessMouseButtonPressed(m.HWnd, Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam));
                        break;
                    case WM_NCLBUTTONDOWN:
                    case WM_NCMBUTTONDOWN:
                    case WM_NCRBUTTONDOWN:
                        // Non-client clicks already carry screen coordinates, and a zero handle
                        // makes the mapping leave them unchanged.
                        this.ProcessMouseButtonPressed(IntPtr.Zero, Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam));
                        break;
                    case WM_KEYDOWN:
                    case WM_KEYUP:
                    case WM_CHAR:
                    case WM_DEADCHAR:
                    case WM_SYSKEYDOWN:
                    case WM_SYSKEYUP:
                    case WM_SYSCHAR:
                    case WM_SYSDEADCHAR:
                    case WM_UNICHAR:
                        // Keys aimed at another window while nothing inside the drop-down has
                        // focus are sent to the drop-down instead. Its preprocessing gets them
                        // first, so dialog keys such as Escape reach ProcessDialogKey.
                        if (m.HWnd != ddHWND.Handle && !this.ownerDropDown.ContainsFocus)
                        {
                            m.HWnd = ddHWND.Handle;
                            IntPtr retval = IntPtr.Zero;

                            // If preprocessing does not consume the key, TranslateMessage adds the
                            // character messages and the key is dispatched straight to the
                            // drop-down's window, using the Unicode or ANSI dispatcher to match
                            // that window.
                            if (ownerDropDown.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                            {
                                Win32NativeMethods.MSG msg = new Win32NativeMethods.MSG();
                                msg.hwnd = m.HWnd; //send the message directly to the control.
                                msg.message = m.Msg;
                                msg.wParam = m.WParam;
                                msg.lParam = m.LParam;
                                msg.time = Win32NativeMethods.GetMessageTime();
                                Win32NativeMethods.TranslateMessage(ref msg);

                                if (Win32NativeMethods.IsWindowUnicode(ddHWND))
                                {
                                    retval = Win32NativeMethods.DispatchMessageW(ref msg);
                                }
                                else
                                {
                                    retval = Win32NativeMethods.DispatchMessageA(ref msg);
                                }
                            }

                            // The message has been handled by the drop-down, so it is swallowed
                            // whatever the dispatch returned.
                            return true;
                        }
                        break;
                }

                return false;
            }

            private static bool IsChildOrSameWindow(HandleRef hwndParent, HandleRef hwndChild)
            {
                // True for the same window or for any descendant of the parent, since IsChild
                // checks every level.
                return hwndParent.Handle == hwndChild.Handle || Win32NativeMethods.IsChild(hwndParent, hwndChild);
            }

            private bool ProcessActivationChange()
            {
                this.ownerDropDown.SetCloseReason(GDropDownCloseReason.AppFocusChange);
                // Hides through SetVisibleCore, so Closing can still cancel the hide when
                // AutoClose is off.
                this.ownerDropDown.Visible = false;
                return true;
            }

            private static void CloseActiveDropDown(GDropDownForm dropdown, GDropDownCloseReason reason)
            {
                dropdown.SetCloseReason(reason);
                dropdown.Visible = false;
            }

            private static bool ProcessMouseButtonPressed(GDropDownForm host, IntPtr hwndMouseMessageIsFor, int x, int y)
            {
                if (!host.IsHandleCreated)
                {
                    return false;
                }

                Win32NativeMethods.POINT pt = new Win32NativeMethods.POINT(x, y);

                // Converts from the message window's client coordinates to screen coordinates;
                // with a zero handle the point is taken as already on screen.
                Win32NativeMethods.MapWindowPoints(new HandleRef(null, hwndMouseMessageIsFor), Win32NativeMethods.NullHandleRef, pt, 1);

                Rectangle bounds = new Rectangle();

                Win32NativeMethods.GetWindowRect(new HandleRef(host, host.Handle), out bounds);
                // For example, take a drop-down covering (100,100) to (220,180) and a click at
                // screen (250,150). The click is outside, so the drop-down closes with AppClicked
                // and the same click is tested against its owner, and so on up the chain, stopping
                // at a drop-down that owns itself. A click inside returns true and leaves that
                // drop-down and its owners open.
                if (!bounds.Contains(pt.x, pt.y))
                {
                    CloseActiveDropDown(host, GDropDownCloseReason.AppClicked);
                    if (host.ownerDropDown != null && host.ownerDropDown != host)
                    {
                        ProcessMouseButtonPressed(host.ownerDropDown, hwndMouseMessageIsFor, x, y);
                    }
                    return false;
                }

                return true;
            }

            private bool ProcessMouseButtonPressed(IntPtr hwndMouseMessageIsFor, int x, int y)
            {
                // Starts the outward test from the drop-down this filter belongs to.
                return ProcessMouseButtonPressed(this.ownerDropDown, hwndMouseMessageIsFor, x, y);
            }

            /// <summary>
            /// 获取或设置一个值，该值指示消息筛选器是否启用。
            /// </summary>
            public bool Enabled
            {
                get
                {
                    return this.enabled;
                }
                set
                {
                    this.enabled = value;
                }
            }
        }
        #endregion
    }
}
