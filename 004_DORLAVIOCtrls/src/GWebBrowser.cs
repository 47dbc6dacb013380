/*
 * Keeps a separate browser control, BkgWebBrowser, lined up over the client area of a placeholder
 * control. The browser is either a child of the control returned by TopControl or, when
 * WindowFloating is set, an owned popup that does not take activation and is placed in screen
 * coordinates. WBInst creates the browser on first use. Settings are held in a flags field, sent
 * to the browser when they change, and sent again each time its handle is created. Changes to the
 * placeholder's location, size, parent and visibility all lead to UpdateBrowserBounds, which
 * moves, reparents and restyles the browser. When the skin paints with transparency and the
 * browser is docked, the browser's image is copied into the placeholder's paint DC, and a
 * subclassed inner window asks for repaints as the page changes; navigation methods, most
 * properties and all events forward to the browser.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DORLAVIO.Forms;

    [DefaultEvent("DocumentCompleted"), DefaultProperty("Url"), ToolboxItem(true),
	ToolboxBitmap(typeof(WebBrowser))]
    public class GWebBrowser : GControl
    {
        /// <summary>
        /// The real browser window. It is never a tab stop and never selectable, so it gets
        /// keyboard focus from clicks or from the owner's forwarding, not from Tab. When floating
        /// it bridges activation messages to the owner's container. When docked it watches an inner
        /// window and tells the owner when to repaint.
        /// </summary>
        public class BkgWebBrowser : WebBrowserEx
        {
            /// <summary>
            /// The placeholder this browser is lined up over; it is used for bounds, focus,
            /// repaints and forwarded keys.
            /// </summary>
            private GWebBrowser owner;
            /// <summary>
            /// Handle of the third-level first child window found by HookChildWnd. It is zero until
            /// that window exists. Once it is set, HookChildWnd returns at once, so the window is
            /// subclassed only one time.
            /// </summary>
            private IntPtr wndTrident;
            /// <summary>
            /// Holds the subclassing of the window in wndTrident for as long as this browser lives.
            /// </summary>
            private WindowHooker hooker;
            /// <summary>
            /// Set on the first show in floating mode, so the bounds update and restyle in
            /// SetVisibleCore run only once.
            /// </summary>
            private bool showed;
            /// <summary>
            /// Guard set while PaintTo runs. ChildWndProc also reads it, so the WM_PAINT caused by
            /// PrintWindow does not invalidate the owner again and start a paint loop.
            /// </summary>
            private bool printing;
            /// <summary>
            /// Copied from the owner at construction and kept in step by WindowFloating. WndProc
            /// and ChildWndProc read this field directly.
            /// </summary>
            private bool floating;
            /// <summary>
            /// Last activation state seen in WM_ACTIVATE. WM_NCACTIVATE is forwarded to the
            /// container only while this is true.
            /// </summary>
            private bool isActivated;

            public BkgWebBrowser(GWebBrowser owner)
            {
                this.owner = owner;
                this.TabStop = false;
                // Starts hidden. The owner sets visibility later through OnVisibleChanged,
                // OnCreateControl and WBInst.
                this.Visible = false;
                this.floating = owner.WindowFloating;
                // Not selectable, so Tab order and Select skip this window.
                this.SetStyle(ControlStyles.Selectable, false);
                this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            }

            /// <summary>
            /// Floating case: the first time the window is shown, reading Handle makes sure the
            /// window exists, the owner computes screen bounds, and ResetWindowFloating turns the
            /// child into an owned popup. All of this happens before the base call actually shows
            /// it, and later shows skip it because showed stays true. Docked case: every show turns
            /// off the appear animation of a SkinForm that holds the placeholder.
            /// </summary>
            protected override void SetVisibleCore(bool value)
            {
                if (this.WindowFloating)
                {
                    if (value && !this.Visible && !this.showed)
                    {
                        this.showed = true;
                        HandleRef hWnd = new HandleRef(this, this.Handle);
                        this.owner.UpdateBrowserBounds();
                        this.ResetWindowFloating(floating);
                    }
                }
                else
                {
                    if (value == true)
                    {
                        SkinForm skinForm = this.owner.FindForm() as SkinForm;
                        if (skinForm != null)
                            skinForm.AppearTransition.AnimateType = DORLAVIO.Forms.WindowAnimateType.None;
                    }
                }
                // Runs in every branch, so the visibility change itself always comes after the
                // extra setup above.
                base.SetVisibleCore(value);
            }

            /// <summary>
            /// When the base handles a dialog key while floating, the popup hands control back. The
            /// owning form is activated, the placeholder is focused, and the key is run again
            /// through BaseProcessDialogKey. That call goes to the GControl implementation, so the
            /// placeholder's own override does not push focus back to the popup. The original
            /// result is returned unchanged.
            /// </summary>
            protected override bool ProcessDialogKey(Keys keyData)
            {
                bool result = base.ProcessDialogKey(keyData);
                if (result && this.WindowFloating)
                {
                    Form owningForm = this.owner.FindForm();
                    if (owningForm != null)
                    {
                        owningForm.Activate();
                        this.owner.Focus();
                        this.owner.BaseProcessDialogKey(keyData);
                    }
                }
                return result;
            }

            /// <summary>
            /// When floating, the popup is a separate top-level window, so its activation is linked
            /// to the container by hand here. When docked, every message below falls through to the
            /// base.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                const int WM_MOUSEACTIVATE = 0x0021;
                const int WM_ACTIVATE = 0x0006;
                const int WM_NCACTIVATE = 0x0086;
                const int WM_SHOWWINDOW = 0x0018;
                const int MA_ACTIVATE = 1;
                const int SW_PARENTOPENING = 3;
                switch (m.Msg)
                {
                    case WM_MOUSEACTIVATE:
                        if (floating)
                        {
                            // MA_ACTIVATE lets the popup activate and keeps the click. The
                            // placeholder takes focus, and the message returns without base
                            // processing.
                            m.Result = (IntPtr)MA_ACTIVATE;
                            this.owner.Focus();
                            return;
                        }
                        break;
                    case WM_ACTIVATE:
                        // The low word of WM_ACTIVATE is zero on deactivation, so any non-zero
                        // wParam counts as active.
                        isActivated = (int)m.WParam != 0;
                        // The container is sent WM_NCACTIVATE with the same state, for example
                        // wParam 1 on activation, so its caption is drawn to match the popup.
                        if (this.floating)
                        {
                            // send message to our container
                            Message m2 = Message.Create(this.owner.ContainerHandle,
                                WM_NCACTIVATE, isActivated ? (IntPtr)1 : IntPtr.Zero, IntPtr.Zero);
                            PerformOwnerMessage(ref m2);
                        }
                        break;
                    case WM_NCACTIVATE:
                        // Later WM_NCACTIVATE messages are copied to the container only while the
                        // popup is active; the base still handles the original message afterwards.
                        if (this.floating && isActivated)
                        {
                            Message m2 = Message.Create(this.owner.ContainerHandle,
                                m.Msg, m.WParam, IntPtr.Zero);
                            PerformOwnerMessage(ref m2);
                        }
                        break;
                    case WM_SHOWWINDOW:
                        // When the owner window opens (SW_PARENTOPENING) and DWM composition is
                        // on, the popup's automatic show is refused: zero is returned and the base
                        // is skipped. If the placeholder is visible, a 220 ms timer starts and
                        // timer_Tick shows the popup with a fade. If it is not visible, the popup
                        // stays hidden.
                        if (this.WindowFloating && m.WParam != IntPtr.Zero && m.LParam == new IntPtr(SW_PARENTOPENING)
                            && Win32NativeMethods.DwmIsCompositionEnabled())
                        {
                            m.Result = IntPtr.Zero;
                            if (this.owner.Visible)
                            {
                                // Each timer fires once only, because timer_Tick disposes it
                                // before doing anything else.
                                Timer timer = new Timer();
                                timer.Tick += new EventHandler(timer_Tick);
                                timer.Interval = 220;
                                timer.Start();
                            }
                            return;
                        }
                        break;
                }
                base.WndProc(ref m);
            }

            private void timer_Tick(object sender, EventArgs e)
            {
                const int AW_BLEND = 0x00080000;
                // The timer comes from sender, so each timer started in WndProc disposes itself.
                Timer timer = (Timer)sender;
                timer.Dispose();
                // Fades the window in over 80 ms with AW_BLEND. The inner window is then
                // invalidated in full so its content repaints, and Visible is set so the WinForms
                // state matches the window that AnimateWindow showed.
                Win32NativeMethods.AnimateWindow(new HandleRef(this, this.Handle), 80, AW_BLEND);
                Win32NativeMethods.InvalidateRect(new HandleRef(null, this.wndTrident), null, true);
                this.Visible = true;
            }

            private void PerformOwnerMessage(ref Message nm)
            {
                // Sends the message at once to the handle stored in nm.HWnd, here always the
                // owner's container, and keeps the reply in nm.Result.
                nm.Result =
                     Win32NativeMethods.SendMessage(
                     new HandleRef(owner, nm.HWnd), nm.Msg,
                   nm.WParam, nm.LParam);
            }

            internal void PerformMessage(ref Message m)
            {
                // Sends the message to the inner window found by HookChildWnd. The owner uses this
                // to pass on mouse-wheel messages while floating.
                m.Result = Win32NativeMethods.SendMessage(
                    new HandleRef(null, this.wndTrident), m.Msg, m.WParam, m.LParam);
            }

            /// <summary>
            /// Escape goes to the owning form's key pre-processing as a plain WM_KEYDOWN, with held
            /// modifier bits masked out of KeyData (Shift+Escape is sent as Escape), so the form
            /// can react as if it had the key. Alt+F4 closes the owning form and is marked as not
            /// an input key. Every previewed key, these two included, is then raised as the owner's
            /// KeyDown event.
            /// </summary>
            protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
            {
                base.OnPreviewKeyDown(e);

                const int WM_KEYDOWN = 0x0100;
                Form f = null;
                switch (e.KeyCode)
                {
                    case Keys.Escape:
                        f = owner.FindForm();
                        if (f != null)
                        {
                            Message m = Message.Create(
                                f.Handle, WM_KEYDOWN, (IntPtr)((int)e.KeyData & ~(int)ModifierKeys), IntPtr.Zero);
                            f.PreProcessControlMessage(ref m);
                        }
                        break;

                    case Keys.F4:
                        var alt = (e.Modifiers & Keys.Alt) == Keys.Alt;
                        if (alt)
                        {
                            f = owner.FindForm();
                            if (f != null)
                                f.Close();
                            e.IsInputKey = false;
                        }
                        break;
                }
                owner.RaiseKeyEvent(GControl.EventKeyDown, new KeyEventArgs(e.KeyData));
            }

            /// <summary>
            /// Walks three levels of first children (GW_CHILD) down from the browser's handle and
            /// subclasses the third level with ChildWndProc as the callback. If any level is
            /// missing, nothing is stored and later calls try again. Those later calls come from
            /// OnDocumentCompleted and OnDocumentTitleChanged.
            /// </summary>
            private void HookChildWnd()
            {
                const uint GW_CHILD = 5;
                if (this.wndTrident == IntPtr.Zero)
                {
                    HandleRef hThis = new HandleRef(null, this.Handle);
                    IntPtr hHtmlView = Win32NativeMethods.GetWindow(hThis, GW_CHILD);
                    if (hHtmlView != IntPtr.Zero)
                    {
                        IntPtr hTVCircle = Win32NativeMethods.GetWindow(new HandleRef(null, hHtmlView), GW_CHILD);
                        if (hTVCircle != IntPtr.Zero)
                        {
                            IntPtr hTridentWnd = Win32NativeMethods.GetWindow(new HandleRef(null, hTVCircle), GW_CHILD);
                            if (hTridentWnd != IntPtr.Zero)
                            {
                                wndTrident = hTridentWnd;
                                hooker = new WindowHooker();
                                hooker.SubClass(hTridentWnd, this.ChildWndProc);
                            }
                        }
                    }
                }
            }

            protected override void OnDocumentCompleted(WebBrowserDocumentCompletedEventArgs e)
            {
                base.OnDocumentCompleted(e);
                // A Scroll handler is added on every completed HTML document, so the owner repaints
                // when the page scrolls.
                if (this.Document != null && this.Document.Window != null)
                    this.Document.Window.Scroll += new HtmlElementEventHandler(Window_Scroll);
                // The inner windows exist once a document has loaded, so the hook is tried here.
                // The owner is then invalidated so a transparent render shows the new page.
                HookChildWnd();
                this.owner.Invalidate();
            }

            private void Window_Scroll(object sender, HtmlElementEventArgs e)
            {
                this.owner.Invalidate();
            }

            protected override void OnDocumentTitleChanged(EventArgs e)
            {
                base.OnDocumentTitleChanged(e);
                // A title change is another point after loading where the inner window may have
                // appeared, so the hook is tried again.
                HookChildWnd();
            }

            /// <summary>
            /// Only watches messages: handled is never set, so every message still reaches the
            /// inner window.
            /// </summary>
            private void ChildWndProc(ref Message m, ref bool handled)
            {
                const int WM_SETFOCUS = 0x0007;
                const int WM_PAINT = 0x000F;
                const int WM_KEYFIRST = 0x0100;
                const int WM_KEYLAST = 0x0109;
                const int WM_MOUSEFIRST = 0x0200;
                const int WM_MOUSEWHEEL = 0x020A;
                switch (m.Msg)
                {
                    case WM_SETFOCUS:
                        // Focus entering the page invalidates the owner, but only when docked with
                        // transparency, the only case where the owner draws a copy of the browser.
                        if (!this.WindowFloating && this.owner.renderTransparency)
                            this.owner.Invalidate();
                        break;
                    case WM_PAINT:
                        // A wParam of zero marks a normal paint. The printing check keeps the
                        // WM_PAINT triggered by PrintWindow in PaintTo from invalidating the owner
                        // again.
                        if (!this.floating && m.WParam == IntPtr.Zero && !printing && this.owner.renderTransparency)
                        {
                            HandleRef hWnd = new HandleRef(null, this.wndTrident);
                            Rectangle rect = Rectangle.Empty;
                            // While the left button is held, for example during a drag selection,
                            // the whole client rectangle is taken; otherwise only the pending
                            // update rectangle is used.
                            if (MouseButtons == MouseButtons.Left)
                                Win32NativeMethods.GetClientRect(hWnd, out rect);
                            else
                                Win32NativeMethods.GetUpdateRect(hWnd, ref rect, false);
                            if (!rect.IsEmpty)
                            {
                                // Maps the rectangle to screen coordinates, then into the owner's
                                // client coordinates. Example: an update rect (0,0,200,100) in a
                                // window whose client origin is at screen (300,400), under an
                                // owner whose client origin is at (290,390), becomes
                                // (10,10,200,100) in the owner.
                                Win32NativeMethods.MapWindowRect(hWnd, Win32NativeMethods.NullHandleRef, ref rect);
                                rect = owner.RectangleToClient(rect);
                                owner.Invalidate(rect);
                            }
                        }
                        break;
                }
                // When docked with transparency, any mouse message from WM_MOUSEFIRST to
                // WM_MOUSEWHEEL, or any key message in the WM_KEYFIRST to WM_KEYLAST range,
                // invalidates the whole owner.
                if (!this.WindowFloating && this.owner.renderTransparency)
                {
                    if (m.Msg >= WM_MOUSEFIRST && m.Msg <= WM_MOUSEWHEEL)
                        this.owner.Invalidate();
                    else if (m.Msg >= WM_KEYFIRST && m.Msg <= WM_KEYLAST)
                        this.owner.Invalidate();
                }
            }

            /// <summary>
            /// Draws the browser into the given device context. On XP and later, PrintWindow
            /// renders the whole window. Otherwise OleDraw asks the ActiveX instance to draw its
            /// content aspect (1) into rect. A nested call returns at once while printing is set,
            /// and the flag is cleared in finally even if drawing throws.
            /// </summary>
            public void PaintTo(IntPtr dc, Rectangle rect)
            {
                if (this.printing)
                    return;
                this.printing = true;
                try
                {
                    if (SkinUtils.IsWindowsXPOrUp)
                    {
                        HandleRef hThis = new HandleRef(this, this.Handle);
                        HandleRef hdc = new HandleRef(this, dc);
                        Win32NativeMethods.PrintWindow(hThis, hdc, 0);
                    }
                    else
                    {
                        var temp = new Win32NativeMethods.RECT(rect);
                        Win32NativeMethods.OleDraw(this.ActiveXInstance, 1, dc, ref temp);
                    }
                }
                finally
                {
                    this.printing = false;
                }

            }

            /// <summary>
            /// Switches the window between child and owned popup. Nothing happens in design mode,
            /// or until both this window and the owner have handles. In that case a later call from
            /// SetVisibleCore, UpdateBrowserBounds or WindowFloating applies the change.
            /// </summary>
            internal void ResetWindowFloating(bool isWindowFloating)
            {
                const int GWL_STYLE = -16;
                const int GWL_EXSTYLE = -20;
                const int GWL_OWNER = -8;
                const int WS_CHILDWINDOW = 0x40000000;
                // unchecked is needed because 0x80000000 is larger than int.MaxValue; the bit
                // pattern is kept as a negative int.
                const int WS_POPUP = unchecked((int)0x80000000);
                const int WS_EX_TOPMOST = 0x00000008;
                const int WS_EX_TOOLWINDOW = 0x00000080;
                const int WS_EX_NOACTIVATE = 0x08000000;
                if (this.owner.DesignMode)
                    return;
                if (this.IsHandleCreated != false && this.owner.IsHandleCreated != false)
                {
                    HandleRef hWnd = new HandleRef(this, this.Handle);
                    IntPtr hwndParent = Win32NativeMethods.GetParent(hWnd);
                    IntPtr hwndNewParent = IntPtr.Zero;
                    if (this.owner != null)
                    {
                        hwndNewParent = this.owner.ContainerHandle;
                    }
                    HandleRef hRefNewParent = new HandleRef(null, hwndNewParent);

                    int style = Win32NativeMethods.GetWindowLong32(hWnd, GWL_STYLE).ToInt32();
                    // XOR of the requested mode with "has no WS_CHILD" is true only when they
                    // differ. For example, floating requested while WS_CHILD is still set gives
                    // true ^ false = true. A window already in the requested style is left alone.
                    if (isWindowFloating ^ ((style & WS_CHILDWINDOW) != WS_CHILDWINDOW))
                    {
                        int styleEx = Win32NativeMethods.GetWindowLong32(hWnd, GWL_EXSTYLE).ToInt32();
                        if (isWindowFloating)
                        {
                            // The popup swaps WS_CHILD for WS_POPUP and becomes a tool window, so
                            // it gets no taskbar button. It is also marked not to take activation,
                            // and it copies topmost from the container's extended style.
                            style &= ~WS_CHILDWINDOW;
                            style |= WS_POPUP;

                            styleEx |= WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE;
                            int wndExStyle = Win32NativeMethods.GetWindowLong(hRefNewParent, GWL_EXSTYLE).ToInt32();
                            bool top = ((wndExStyle & WS_EX_TOPMOST) == WS_EX_TOPMOST);
                            if (top)
                            {
                                styleEx |= WS_EX_TOPMOST;
                            }
                            // The styles are written before SetParent, so the window is already a
                            // popup when it loses its parent.
                            Win32NativeMethods.SetWindowLong32(hWnd, GWL_STYLE, style);
                            Win32NativeMethods.SetWindowLong32(hWnd, GWL_EXSTYLE, styleEx);
                            // Clearing the parent makes the window top-level. Setting GWL_OWNER
                            // (-8) afterwards makes the container its owner, so it stays above the
                            // container in Z order and is minimized along with it.
                            Win32NativeMethods.SetParent(hWnd, Win32NativeMethods.NullHandleRef);
                            Win32NativeMethods.SetWindowLong(hWnd, GWL_OWNER, hRefNewParent);
                            // Topmost set only through SetWindowLong does not take effect, so
                            // SetWindowPos with HWND_TOPMOST applies it without moving, sizing or
                            // activating the window.
                            if (top)
                            {
                                const uint SWP_NOMOVE = 0x0002U;
                                const uint SWP_NOSIZE = 0x0001U;
                                const uint SWP_NOACTIVATE = 0x0010U;
                                Win32NativeMethods.SetWindowPos(hWnd, Win32NativeMethods.HWND_TOPMOST, 0, 0, 0, 0, SWP_NOMOVE | SWP_NOSIZE | SWP_NOACTIVATE);
                            }
                        }
                        else
                        {
                            // Docking restores WS_CHILD, clears WS_POPUP and the three extended
                            // bits, then puts the window back inside the container.
                            style |= WS_CHILDWINDOW;
                            style &= ~WS_POPUP;
                            styleEx &= ~(WS_EX_TOOLWINDOW | WS_EX_NOACTIVATE | WS_EX_TOPMOST);

                            Win32NativeMethods.SetWindowLong32(hWnd, GWL_STYLE, style);
                            Win32NativeMethods.SetWindowLong32(hWnd, GWL_EXSTYLE, styleEx);
                            Win32NativeMethods.SetParent(hWnd, new HandleRef(null, hwndNewParent));
                        }
                    }
                }
            }

            /// <summary>
            /// On a change, the owner first recomputes bounds, then the window is restyled. The
            /// bounds use screen or top-container coordinates according to the owner's own
            /// WindowFloating. The owner's setter updates its own flag before setting this
            /// property, so both agree by then.
            /// </summary>
            [DefaultValue(false), Category("Behavior")]
            public bool WindowFloating
            {
                get
                {
                    return this.floating;
                }
                set
                {
                    if (value != this.floating)
                    {
                        this.floating = value;
                        this.owner.UpdateBrowserBounds();
                        this.ResetWindowFloating(value);
                    }
                }
            }
        }

        /// <summary>
        /// Flags for the boolean browser settings, kept in one field so the placeholder can hold
        /// the values before the browser exists.
        /// </summary>
        [Flags]
        private enum WebBrowserStates
        {
            WindowFloating = 0x1,
            AllowNavigation = 0x2,
            AllowWebBrowserDrop = 0x4,
            IsWebBrowserContextMenuEnabled = 0x8,
            ScriptErrorsSuppressed = 0x10,
            ScrollBarsEnabled = 0x20,
            WebBrowserShortcutsEnabled = 0x40,
        }

        /// <summary>
        /// The browser instance, null until WBInst first creates it. Several members check it for
        /// null so they don't create the browser as a side effect.
        /// </summary>
        private BkgWebBrowser intf;
        private WebBrowserStates states;
        /// <summary>
        /// Copied from the last SkinPaintEventArgs in OnPaintForeground. The browser's message
        /// handlers read it to decide whether to invalidate the owner.
        /// </summary>
        private bool renderTransparency;

        public GWebBrowser()
        {
            // Every setting except WindowFloating and ScriptErrorsSuppressed starts true, matching
            // the DefaultValue attributes on their properties.
            SetStates(WebBrowserStates.AllowWebBrowserDrop | WebBrowserStates.IsWebBrowserContextMenuEnabled | WebBrowserStates.ScrollBarsEnabled | WebBrowserStates.WebBrowserShortcutsEnabled | WebBrowserStates.AllowNavigation, true);
        }

        /// <summary>
        /// Sets or clears every bit in index at once. For example, AllowNavigation |
        /// ScrollBarsEnabled (0x22) with false clears both.
        /// </summary>
        private void SetStates(WebBrowserStates index, bool value)
        {
            this.states = value ? this.states | index : this.states & ~index;
        }

        /// <summary>
        /// True only when every bit in index is set.
        /// </summary>
        private bool GetStates(WebBrowserStates index)
        {
            return ((this.states & index) == index);
        }

        /// <summary>
        /// The browser's parent is the top control, not this control, so it is disposed explicitly
        /// here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.intf != null)
            {
                this.intf.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lines the browser up over this control's client area. It does nothing in design mode or
        /// while TopControl is null, and reading WBInst creates the browser if needed. When
        /// floating, the rectangle is in screen coordinates: ClientRectangle (0,0,300,200) with the
        /// client origin at screen (500,300) gives bounds (500,300,300,200). When docked,
        /// RectToTopContainer converts it.
        /// </summary>
        internal void UpdateBrowserBounds()
        {
            if (!this.DesignMode)
            {
                Control top = this.TopControl;
                if (top != null)
                {
                    Control oldParent = this.WBInst.Parent;
                    Rectangle bounds = this.ClientRectangle;
                    if (WindowFloating)
                    {
                        bounds = this.RectangleToScreen(bounds);
                        this.intf.Bounds = bounds;
                        // If the first Bounds assignment did not give the requested rectangle, it
                        // is assigned once more.
                        if (this.intf.Bounds != bounds)
                        {
                            this.intf.Bounds = bounds;
                        }
                    }
                    else
                    {
                        bounds = this.RectToTopContainer(bounds);
                        this.intf.Bounds = bounds;
                    }
                    // When the top control changes, the browser moves into it and is restyled for
                    // the current mode. The LocationChanged subscription moves from the old parent
                    // to the new top control, so only one subscription is kept.
                    if (!ReferenceEquals(top, oldParent))
                    {
                        this.intf.Parent = top;
                        this.intf.ResetWindowFloating(this.WindowFloating);
                        if (oldParent != null)
                        {
                            oldParent.LocationChanged -= new EventHandler(topControl_LocationChanged);
                        }
                        top.LocationChanged += new EventHandler(topControl_LocationChanged);
                    }
                }
            }
        }

        /// <summary>
        /// A docked child moves with its parent, but a floating popup does not, so only floating
        /// mode needs new screen bounds here.
        /// </summary>
        private void topControl_LocationChanged(object sender, EventArgs e)
        {
            if (WindowFloating)
            {
                UpdateBrowserBounds();
            }
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            UpdateBrowserBounds();
        }

        protected override void OnParentLocationChanged(EventArgs e)
        {
            base.OnParentLocationChanged(e);
            // intf is checked so a move before the browser exists does not create it.
            if (this.intf != null)
                this.UpdateBrowserBounds();
        }

        protected override void OnParentClientSizeChanged(EventArgs e)
        {
            base.OnParentClientSizeChanged(e);
            // Parent resizes matter only to the floating popup's screen position.
            if (this.intf != null && WindowFloating)
            {
                UpdateBrowserBounds();
            }
        }

        /// <summary>
        /// The base handles the wheel message first. Then, while floating, the message is also sent
        /// to the browser's inner window, and that reply replaces m.Result.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            const int WM_MOUSEWHEEL = 0x020A;
            base.WndProc(ref m);

            int msg = m.Msg;
            if (msg == WM_MOUSEWHEEL)
            {
                if (WindowFloating && intf != null)
                    this.intf.PerformMessage(ref m);
            }
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            this.UpdateBrowserBounds();
        }

        protected override void OnClientSizeChanged(EventArgs e)
        {
            base.OnClientSizeChanged(e);
            this.UpdateBrowserBounds();
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The browser is not a child of this control, so it does not inherit visibility; the
            // value is copied by hand.
            if (this.intf != null)
                this.intf.Visible = Visible;
        }

        protected override void OnParentVisibleChanged(EventArgs e)
        {
            base.OnParentVisibleChanged(e);
            if (this.intf != null)
                this.intf.Visible = Visible;
        }

        protected override void OnPaintForeground(DORLAVIO.Forms.SkinPaintEventArgs e)
        {
            base.OnPaintForeground(e);
            // The render flag is stored on every paint. When docked with transparency, PaintTo
            // copies the browser into e.HDC over ClientRectangle.
            this.renderTransparency = e.RenderTransparency;
            if (renderTransparency && (!this.WindowFloating) && !this.DesignMode)
            {
                this.WBInst.PaintTo(e.HDC, this.ClientRectangle);
            }
        }

        /// <summary>
        /// Runs each time the browser's handle is created. It positions the browser first, then
        /// pushes the stored settings. WindowFloating goes through the browser's setter, which
        /// restyles only on a change.
        /// </summary>
        private void OnBrowserHandleCreated(object sender, EventArgs e)
        {
            this.UpdateBrowserBounds();
            this.intf.WindowFloating = this.WindowFloating;
            this.intf.AllowNavigation = this.AllowNavigation;
            this.intf.IsWebBrowserContextMenuEnabled = this.IsWebBrowserContextMenuEnabled;
            this.intf.ScriptErrorsSuppressed = this.ScriptErrorsSuppressed;
            this.intf.ScrollBarsEnabled = this.ScrollBarsEnabled;
            this.intf.WebBrowserShortcutsEnabled = this.WebBrowserShortcutsEnabled;
        }

        /// <summary>
        /// After this control is created, the browser, if it already exists, is positioned and
        /// given the drag-drop setting and visibility.
        /// </summary>
        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            UpdateBrowserBounds();
            if (this.intf != null)
            {
                this.intf.AllowWebBrowserDrop = this.AllowWebBrowserDrop;
                this.intf.Visible = this.Visible;
            }
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // While floating, a dialog key other than Escape is consumed when the browser is not
            // focused. The browser's popup is brought to the foreground instead, so that key press
            // only moves focus. Escape, and every key in docked mode, goes to the base.
            if (WindowFloating && keyData != Keys.Escape)
            {
                if (!this.intf.Focused)
                {
                    Win32NativeMethods.SetForegroundWindow(new HandleRef(this.intf, this.intf.Handle));
                    return true;
                }
            }
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// Gives BkgWebBrowser a path to the base handling that skips the override above.
        /// </summary>
        private bool BaseProcessDialogKey(Keys keyData)
        {
            return base.ProcessDialogKey(keyData);
        }

        /// <summary>
        /// These navigation, print and dialog methods forward to WBInst, so calling any of them
        /// creates the browser if it does not exist yet.
        /// </summary>
        public bool GoBack()
        {
            return this.WBInst.GoBack();
        }

        public bool GoForward()
        {
            return this.WBInst.GoForward();
        }

        public void GoHome()
        {
            this.WBInst.GoHome();
        }

        public void GoSearch()
        {
            this.WBInst.GoSearch();
        }

        public void Navigate(string urlString)
        {
            this.WBInst.Navigate(urlString);
        }

        public void Navigate(Uri url)
        {
            this.WBInst.Navigate(url);
        }

        public void Navigate(string urlString, bool newWindow)
        {
            this.WBInst.Navigate(urlString, newWindow);
        }

        public void Navigate(string urlString, string targetFrameName)
        {
            this.WBInst.Navigate(urlString, targetFrameName);
        }

        public void Navigate(Uri url, bool newWindow)
        {
            this.WBInst.Navigate(url, newWindow);
        }

        public void Navigate(Uri url, string targetFrameName)
        {
            this.WBInst.Navigate(url, targetFrameName);
        }

        public void Navigate(string urlString, string targetFrameName, byte[] postData, string additionalHeaders)
        {
            this.WBInst.Navigate(urlString, targetFrameName, postData, additionalHeaders);
        }

        public void Navigate(Uri url, string targetFrameName, byte[] postData, string additionalHeaders)
        {
            this.WBInst.Navigate(url, targetFrameName, postData, additionalHeaders);
        }

        public void Print()
        {
            this.WBInst.Print();
        }

        /// <summary>
        /// Overridden to reload the page instead of repainting this control.
        /// </summary>
        public override void Refresh()
        {
            this.WBInst.Refresh();
        }

        public void Refresh(WebBrowserRefreshOption opt)
        {
            this.WBInst.Refresh(opt);
        }

        /// <summary>
        /// DocumentText is serialized when Url is null or about:blank, and Url is serialized
        /// otherwise; IsValidUrl is that test.
        /// </summary>
        private bool ShouldSerializeDocumentText()
        {
            return this.IsValidUrl;
        }

        private bool ShouldSerializeUrl()
        {
            return !this.ShouldSerializeDocumentText();
        }

        private bool IsValidUrl
        {
            get
            {
                // Url returns null while the browser does not exist, so this check never creates
                // it.
                return ((this.Url == null) || (this.Url.AbsoluteUri == "about:blank"));
            }
        }
        public void ShowPageSetupDialog()
        {
            this.WBInst.ShowPageSetupDialog();
        }

        public void ShowPrintDialog()
        {
            this.WBInst.ShowPrintDialog();
        }

        public void ShowPrintPreviewDialog()
        {
            this.WBInst.ShowPrintPreviewDialog();
        }

        public void ShowPropertiesDialog()
        {
            this.WBInst.ShowPropertiesDialog();
        }

        public void ShowSaveAsDialog()
        {
            this.WBInst.ShowSaveAsDialog();
        }

        public void Stop()
        {
            this.WBInst.Stop();
        }

        /// <summary>
        /// Exposes the browser instance, creating it on first read.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public WebBrowserEx WebBrowser
        {
            get
            {
                return WBInst;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        internal BkgWebBrowser WBInst
        {
            // Creates the browser on first access, hooks its HandleCreated to
            // OnBrowserHandleCreated, and copies the drag-drop setting. Visibility is copied only
            // once this control is created; before that the browser keeps the hidden state set in
            // its constructor.
            get
            {
                if (this.intf == null)
                {
                    this.intf = new BkgWebBrowser(this);
                    this.intf.HandleCreated += new EventHandler(this.OnBrowserHandleCreated);
                    this.intf.AllowWebBrowserDrop = this.AllowWebBrowserDrop;
                    if (this.Created)
                    {
                        this.intf.Visible = this.Visible;
                    }

                }
                return this.intf;
            }
        }

        /// <summary>
        /// Stored in the flags. The browser is told only if it exists; otherwise
        /// OnBrowserHandleCreated copies the value later.
        /// </summary>
        [Category("Behavior"), Browsable(false), DefaultValue(false)]
        public bool WindowFloating
        {
            get { return this.GetStates(WebBrowserStates.WindowFloating); }
            set
            {
                if (value != this.WindowFloating)
                {
                    this.SetStates(WebBrowserStates.WindowFloating, value);
                    if (intf != null)
                        this.intf.WindowFloating = value;
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object ActiveXInstance
        {
            get
            {
                return this.WBInst.ActiveXInstance;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        public override bool AllowDrop
        {
            get { return base.AllowDrop; }
            // Setting AllowDrop throws NotSupportedException; dropping onto the page is controlled
            // by AllowWebBrowserDrop.
            set { throw new System.NotSupportedException("GWebBrowser AllowDrop NotSupported"); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        public override Color BackColor
        {
            get { return base.BackColor; }
            set { base.BackColor = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Cursor Cursor
        {
            get { return base.Cursor; }
            // Setting Cursor throws NotSupportedException; reading returns the base value.
            set { throw new System.NotSupportedException("GWebBrowser Cursor NotSupported"); }
        }

        protected override Size DefaultSize
        {
            // 0x4b by 0x17 is 75 by 23 pixels.
            get { return new Size(0x4b, 0x17); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public new bool Enabled
        {
            get { return base.Enabled; }
            // Enabled hides the base property; reading works, setting throws
            // NotSupportedException.
            set { throw new System.NotSupportedException("GWebBrowser Enabled NotSupported"); }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        public override Font Font
        {
            get { return base.Font; }
            set { base.Font = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        public override Color ForeColor
        {
            get { return base.ForeColor; }
            set { base.ForeColor = value; }
        }

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new ImeMode ImeMode
        {
            get { return base.ImeMode; }
            set { base.ImeMode = value; }
        }

        [Localizable(false), EditorBrowsable(EditorBrowsableState.Never),
        Browsable(false)]
        public override RightToLeft RightToLeft
        {
            get
            {
                // Always RightToLeft.No; there is no setter.
                return RightToLeft.No;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never), Bindable(false), Browsable(false)]
        public override string Text
        {
            // Text always reads as empty, and setting it throws.
            get { return ""; }
            set { throw new System.NotSupportedException("WebBrowser Text NotSupported"); }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),
        EditorBrowsable(EditorBrowsableState.Never)]
        public bool UseWaitCursor
        {
            get { return base.UseWaitCursor; }
            set { throw new System.NotSupportedException("GWebBrowser UseWaitCursor NotSupported"); }
        }

        /// <summary>
        /// Each setter in this group stores its bit only on a change and forwards it to the browser
        /// if one exists. OnBrowserHandleCreated copies the stored value again each time the
        /// browser gets a handle.
        /// </summary>
        [Category("Behavior"), DefaultValue(true)]
        public bool AllowNavigation
        {
            get { return this.GetStates(WebBrowserStates.AllowNavigation); }
            set
            {
                if (value != this.AllowNavigation)
                {
                    this.SetStates(WebBrowserStates.AllowNavigation, value);
                    if (this.intf != null)
                    {
                        this.intf.AllowNavigation = value;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other settings, this one is not pushed in OnBrowserHandleCreated. WBInst and
        /// OnCreateControl copy it instead.
        /// </summary>
        [Category("Behavior"), DefaultValue(true)]
        public bool AllowWebBrowserDrop
        {
            get { return this.GetStates(WebBrowserStates.AllowWebBrowserDrop); }
            set
            {
                if (value != this.AllowWebBrowserDrop)
                {
                    this.SetStates(WebBrowserStates.AllowWebBrowserDrop, value);
                    if (this.intf != null)
                    {
                        this.intf.AllowWebBrowserDrop = value;
                    }
                }
            }
        }

        [Category("Behavior"), DefaultValue(true)]
        public bool IsWebBrowserContextMenuEnabled
        {
            get { return this.GetStates(WebBrowserStates.IsWebBrowserContextMenuEnabled); }
            set
            {
                if (value != this.IsWebBrowserContextMenuEnabled)
                {
                    this.SetStates(WebBrowserStates.IsWebBrowserContextMenuEnabled, value);
                    if (this.intf != null)
                    {
                        this.intf.IsWebBrowserContextMenuEnabled = value;
                    }
                }
            }
        }

        [Category("Behavior"), DefaultValue(false)]
        public bool ScriptErrorsSuppressed
        {
            get { return this.GetStates(WebBrowserStates.ScriptErrorsSuppressed); }
            set
            {
                if (value != this.ScriptErrorsSuppressed)
                {
                    this.SetStates(WebBrowserStates.ScriptErrorsSuppressed, value);
                    if (this.intf != null)
                    {
                        this.intf.ScriptErrorsSuppressed = value;
                    }
                }
            }
        }

        [Category("Behavior"), DefaultValue(true)]
        public bool ScrollBarsEnabled
        {
            get { return this.GetStates(WebBrowserStates.ScrollBarsEnabled); }
            set
            {
                if (value != this.ScrollBarsEnabled)
                {
                    this.SetStates(WebBrowserStates.ScrollBarsEnabled, value);
                    if (this.intf != null)
                    {
                        this.intf.ScrollBarsEnabled = value;
                    }
                }
            }
        }

        [Category("Behavior"), DefaultValue(true)]
        public bool WebBrowserShortcutsEnabled
        {
            get { return this.GetStates(WebBrowserStates.WebBrowserShortcutsEnabled); }
            set
            {
                if (value != this.WebBrowserShortcutsEnabled)
                {
                    this.SetStates(WebBrowserStates.WebBrowserShortcutsEnabled, value);
                    if (this.intf != null)
                    {
                        this.intf.WebBrowserShortcutsEnabled = value;
                    }
                }
            }
        }

        /// <summary>
        /// The read-only state properties from here on read WBInst, so they create the browser when
        /// it does not exist yet.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanGoBack
        {
            get
            {
                return this.WBInst.CanGoBack;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanGoForward
        {
            get
            {
                return this.WBInst.CanGoForward;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HtmlDocument Document
        {
            get
            {
                return this.WBInst.Document;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Stream DocumentStream
        {
            get
            {
                return this.WBInst.DocumentStream;
            }

            set
            {
                this.WBInst.DocumentStream = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DocumentText
        {
            get
            {
                return this.WBInst.DocumentText;
            }

            set
            {
                this.WBInst.DocumentText = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DocumentTitle
        {
            get
            {
                return this.WBInst.DocumentTitle;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DocumentType
        {
            get
            {
                return this.WBInst.DocumentType;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WebBrowserEncryptionLevel EncryptionLevel
        {
            get
            {
                return this.WBInst.EncryptionLevel;
            }
        }

        /// <summary>
        /// Reports whether the browser has focus, not the placeholder.
        /// </summary>
        public override bool Focused
        {
            get { return this.WBInst.Focused; }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsBusy
        {
            get
            {
                return this.WBInst.IsBusy;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsOffline
        {
            get
            {
                return this.WBInst.IsOffline;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object ObjectForScripting
        {
            get
            {
                return this.WBInst.ObjectForScripting;
            }

            set
            {
                this.WBInst.ObjectForScripting = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        EditorBrowsable(EditorBrowsableState.Never)]
        public new Padding Padding
        {
            get { return base.Padding; }
            set { base.Padding = value; }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public WebBrowserReadyState ReadyState
        {
            get
            {
                return this.WBInst.ReadyState;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string StatusText
        {
            get
            {
                return this.WBInst.StatusText;
            }
        }

        [DefaultValue((string)null), Bindable(true), Category("Behavior"), TypeConverter(typeof(GWebBrowserUriTypeConverter))]
        public Uri Url
        {
            get
            {
                // The getter returns null without creating the browser; the setter always goes
                // through WBInst and so creates it before assigning the address.
                if (this.intf != null)
                    return this.WBInst.Url;
                return null;
            }
            set
            {
                this.WBInst.Url = value;
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public System.Version Version
        {
            get
            {
                return this.WBInst.Version;
            }
        }

        /// <summary>
        /// Each event's add and remove attach the handler directly to the browser, so subscribing
        /// creates the browser. Handlers run as events of the browser, with no wrapping by this
        /// control.
        /// </summary>
        [Category("PropertyChanged"), Browsable(false)]
        public event EventHandler CanGoBackChanged
        {
            add
            {
                this.WBInst.CanGoBackChanged += value;
            }
            remove
            {
                this.WBInst.CanGoBackChanged -= value;
            }
        }

        [Category("PropertyChanged"), Browsable(false)]
        public event EventHandler CanGoForwardChanged
        {
            add
            {
                this.WBInst.CanGoForwardChanged += value;
            }
            remove
            {
                this.WBInst.CanGoForwardChanged -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserDocumentCompletedEventHandler DocumentCompleted
        {
            add
            {
                this.WBInst.DocumentCompleted += value;
            }
            remove
            {
                this.WBInst.DocumentCompleted -= value;
            }
        }

        [Category("PropertyChanged"), Browsable(false)]
        public event EventHandler DocumentTitleChanged
        {
            add
            {
                this.WBInst.DocumentTitleChanged += value;
            }
            remove
            {
                this.WBInst.DocumentTitleChanged -= value;
            }
        }

        [Category("PropertyChanged"), Browsable(false)]
        public event EventHandler EncryptionLevelChanged
        {
            add
            {
                this.WBInst.EncryptionLevelChanged += value;
            }
            remove
            {
                this.WBInst.EncryptionLevelChanged -= value;
            }
        }

        [Category("Behavior")]
        public event EventHandler FileDownload
        {
            add
            {
                this.WBInst.FileDownload += value;
            }
            remove
            {
                this.WBInst.FileDownload -= value;
            }
        }

        [Category("Action")]
        public event WebBrowserNavigatedEventHandler Navigated
        {
            add
            {
                this.WBInst.Navigated += value;
            }
            remove
            {
                this.WBInst.Navigated -= value;
            }
        }

        [Category("Action")]
        public event WebBrowserNavigatingEventHandler Navigating
        {
            add
            {
                this.WBInst.Navigating += value;
            }
            remove
            {
                this.WBInst.Navigating -= value;
            }
        }

        [Category("Action")]
        public event CancelEventHandler NewWindow
        {
            add
            {
                this.WBInst.NewWindow += value;
            }
            remove
            {
                this.WBInst.NewWindow -= value;
            }
        }

        [Category("Action")]
        public event WebBrowserNewWindow2EventHandler NewWindow2
        {
            add
            {
                this.WBInst.NewWindow2 += value;
            }
            remove
            {
                this.WBInst.NewWindow2 -= value;
            }
        }

        [Category("Action")]
        public event WebBrowserNewDownloadEventHandler NewDownload
        {
            add
            {
                this.WBInst.NewDownload += value;
            }
            remove
            {
                this.WBInst.NewDownload -= value;
            }
        }

        /// <summary>
        /// Subscribes to the browser's PaddingChanged, not to this control's own Padding changes.
        /// </summary>
        [Category("Layout"), EditorBrowsable(EditorBrowsableState.Never),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new event EventHandler PaddingChanged
        {
            add
            {
                this.WBInst.PaddingChanged += value;
            }
            remove
            {
                this.WBInst.PaddingChanged -= value;
            }
        }

        [Category("Action")]
        public event WebBrowserProgressChangedEventHandler ProgressChanged
        {
            add
            {
                this.WBInst.ProgressChanged += value;
            }
            remove
            {
                this.WBInst.ProgressChanged -= value;
            }
        }

        [Category("PropertyChanged"), Browsable(false)]
        public event EventHandler StatusTextChanged
        {
            add
            {
                this.WBInst.StatusTextChanged += value;
            }
            remove
            {
                this.WBInst.StatusTextChanged -= value;
            }
        }

        /// <summary>
        /// WindowSetLeft, WindowSetTop, WindowSetWidth, WindowSetHeight, WindowSetResizable and
        /// WindowSetVisible all forward to the events of the same names on the browser.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetLeft
        {
            add
            {
                this.WBInst.WindowSetLeft += value;
            }
            remove
            {
                this.WBInst.WindowSetLeft -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetTop
        {
            add
            {
                this.WBInst.WindowSetTop += value;
            }
            remove
            {
                this.WBInst.WindowSetTop -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetWidth
        {
            add
            {
                this.WBInst.WindowSetWidth += value;
            }
            remove
            {
                this.WBInst.WindowSetWidth -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetHeight
        {
            add
            {
                this.WBInst.WindowSetHeight += value;
            }
            remove
            {
                this.WBInst.WindowSetHeight -= value;
            }
        }

        [Category("Behavior")]
        public event CancelEventHandler WindowClosing
        {
            add
            {
                this.WBInst.WindowClosing += value;
            }
            remove
            {
                this.WBInst.WindowClosing -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserClientToHostWindowEventHandler ClientToHostWindow
        {
            add
            {
                this.WBInst.ClientToHostWindow += value;
            }
            remove
            {
                this.WBInst.ClientToHostWindow -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserBoolValueEventHandler WindowSetResizable
        {
            add
            {
                this.WBInst.WindowSetResizable += value;
            }
            remove
            {
                this.WBInst.WindowSetResizable -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserBoolValueEventHandler WindowSetVisible
        {
            add
            {
                this.WBInst.WindowSetVisible += value;
            }
            remove
            {
                this.WBInst.WindowSetVisible -= value;
            }
        }

        [Category("Behavior")]
        public event WebBrowserNavigateErrorEventHandler NavigateError
        {
            add
            {
                this.WBInst.NavigateError += value;
            }
            remove
            {
                this.WBInst.NavigateError -= value;
            }
        }

        /// <summary>
        /// Quit, like every other event here, attaches to the browser and creates it on
        /// subscription.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler Quit
        {
            add
            {
                this.WBInst.Quit += value;
            }
            remove
            {
                this.WBInst.Quit -= value;
            }
        }
    }
}
