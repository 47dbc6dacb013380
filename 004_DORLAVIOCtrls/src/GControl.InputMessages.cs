/*
 * Turns raw window messages for keyboard, IME, mouse, context menu and UI-state changes into the
 * control's own events, and raises those events to subscribers. Key messages go to the parent's
 * preview first, then through ProcessKeyEventArgs into KeyDown, KeyPress or KeyUp. IME character
 * messages adjust a shared ImeWmCharsToIgnore counter so the character messages that follow are
 * swallowed. Mouse handlers share the fields mouseLocation, mouseDownPt and dragStarted and the
 * Pressed, Hot, MousePressed and DoubleClicked states, so down, move and up have to arrive in that
 * order for clicks, double clicks and drag starts to be found. Most On* methods call subscribers
 * first and then an overridable *Handler hook only if nobody set Handled.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Custom Owner-Draw Control
    /// </summary>
    public partial class GControl : Component, ISupportOleDropSource, IGToolTipControl
        , IFocusableGControl, IGControl, IControl, IWin32Window, ISynchronizeInvoke, IDropTarget, IControlEvents, IGControlEvents
    {
        #region Key Process
        /// <summary>
        /// Raises the managed event for one key or character message and reports whether it was
        /// handled. Any message that is not CHAR, SYSCHAR or 0x286 is treated as a key message, so
        /// callers must pass only key-related messages. For character messages the possibly changed
        /// KeyChar is written back into m.WParam before returning, so later processing of the same
        /// message sees the handler's replacement.
        /// </summary>
        protected virtual bool ProcessKeyEventArgs(ref Message m)
        {
            KeyEventArgs ke = null;
            KeyPressEventArgs kpe = null;
            IntPtr wParam = IntPtr.Zero;

            // Use key/char routines for ProcessKeyMessage events that the 
            // derived control isn't handling itself.

            if (m.Msg == WM.CHAR || m.Msg == WM.SYSCHAR) {
                // A positive counter means earlier 0x286 messages already raised KeyPress for
                // these characters. Each CHAR or SYSCHAR then only decrements it and returns
                // false, without raising KeyPress again.
                int cnt = ImeWmCharsToIgnore;
                if (cnt > 0) {
                    cnt--;
                    ImeWmCharsToIgnore = cnt;
                    return false;
                }
                // WParam holds the character code, so it is cast straight to char.
                kpe = new KeyPressEventArgs((char)((int)m.WParam));
                OnKeyPress(kpe);
                wParam = (IntPtr)kpe.KeyChar;
            }
            else if (m.Msg == 0x286) {
                int cnt = ImeWmCharsToIgnore;
                char keyChar;
                if (Marshal.SystemDefaultCharSize == 1) {
                    keyChar = '\0';
                    // On a one-byte default char size, WParam carries a two-byte multibyte
                    // sequence, high byte first. For example, WParam 0x82A0 gives oem = {0x82,
                    // 0xA0}.
                    byte[] oem = new byte[] { (byte)((ulong)m.WParam >> 8), (byte)(ulong)m.WParam };
                    char[] oemChar = new char[1];
                    // The first call passes a zero-length output buffer, so it only returns the
                    // number of UTF-16 chars needed. A result of 0 means conversion failed, and
                    // that leads to the Win32Exception below.
                    int result = Win32NativeMethods.MultiByteToWideChar(0, // CP_ACP
                        1, // MB_PRECOMPOSED
                        oem, oem.Length,
                        oemChar, 0);
                    if (result > 0) {
                        oemChar = new char[result];
                        Win32NativeMethods.MultiByteToWideChar(0, // CP_ACP
                            1, // MB_PRECOMPOSED
                            oem, oem.Length,
                            oemChar, oemChar.Length);
                        // A non-zero first char is the decoded character. Two following CHAR
                        // messages are counted for skipping, one per byte of the pair.
                        if (oemChar[0] != 0) {
                            keyChar = oemChar[0];
                            cnt += 2; // 2 == DBCS Lead byte
                        }
                        else if (oemChar[0] == 0 && oemChar.Length >= 2) {
                            keyChar = oemChar[1];
                            cnt++;
                        }
                    }
                    else {
                        throw new Win32Exception();
                    }
                    ImeWmCharsToIgnore = cnt;
                    kpe = new KeyPressEventArgs(keyChar);
                }
                else {
                    // With two-byte chars this adds 1. For example, after WmImeEndComposition sets
                    // the counter to -1, one 0x286 message brings it back to 0, so no later CHAR
                    // is swallowed.
                    cnt += 3 - Marshal.SystemDefaultCharSize;
                    ImeWmCharsToIgnore = cnt;
                    kpe = new KeyPressEventArgs((char)(int)m.WParam);
                }
                char charBefore = kpe.KeyChar;
                OnKeyPress(kpe);
                // If the handler left KeyChar alone, the original WParam is passed on unchanged.
                // Otherwise the new char must be encoded back into the form the message carries.
                if (kpe.KeyChar == charBefore) {
                    wParam = m.WParam;
                }
                else if (Marshal.SystemDefaultCharSize == 1) {
                    string text = new String(new char[] { kpe.KeyChar });
                    byte[] result = null;
                    // This call also only measures: it returns how many ANSI bytes the replacement
                    // char needs, without writing any.
                    int resultLength = Win32NativeMethods.WideCharToMultiByte(0, // CP_ACP
                        0,
                        text, text.Length,
                        null, 0,
                        IntPtr.Zero, IntPtr.Zero);
                    if (resultLength >= 2) {
                        result = new byte[resultLength];
                        Win32NativeMethods.WideCharToMultiByte(0, // CP_ACP
                            0,
                            text, text.Length,
                            result, result.Length,
                            IntPtr.Zero, IntPtr.Zero);
                        // Only as many bytes as an IntPtr can hold are packed, 4 or 8. Bytes are
                        // shifted in high-first, so {0x82, 0xA0} becomes 0x82A0, the same layout
                        // that was decoded above.
                        int wLen = Marshal.SizeOf(typeof(IntPtr));
                        if (resultLength > wLen) resultLength = wLen;
                        long lParam = 0L;
                        for (int n = 0; n < resultLength; n++) {
                            lParam <<= 8;
                            lParam |= result[n];
                        }
                        wParam = new IntPtr(lParam);
                    }
                    else if (resultLength == 1) {
                        result = new byte[resultLength];
                        Win32NativeMethods.WideCharToMultiByte(0, // CP_ACP
                            0,
                            text, text.Length,
                            result, result.Length,
                            IntPtr.Zero, IntPtr.Zero);
                        wParam = new IntPtr(result[0]);
                    }
                    else wParam = m.WParam;
                }
                else
                    wParam = new IntPtr(kpe.KeyChar);
            }
            else {
                // The virtual-key code in WParam is combined with the modifier keys held at this
                // moment to form KeyData.
                ke = new KeyEventArgs((Keys)((int)m.WParam | (int)Control.ModifierKeys));
                // Both KEYUP and SYSKEYUP, and any other message that reaches this branch, raise
                // KeyUp.
                if (m.Msg == WM.KEYDOWN || m.Msg == WM.SYSKEYDOWN)
                    OnKeyDown(ke);
                else
                    OnKeyUp(ke);
            }

            if (kpe != null) {
                m.WParam = wParam;
                return kpe.Handled;
            }
            else {
                // SuppressKeyPress from KeyDown or KeyUp drops the CHAR, SYSCHAR and 0x286
                // messages still queued, so no KeyPress follows for this key.
                if (ke.SuppressKeyPress) {
                    RemovePendingMessages(0x102, 0x102); // WM_CHAR
                    RemovePendingMessages(0x106, 0x106); // WM_SYSCHAR
                    RemovePendingMessages(0x286, 0x286);
                }
                return ke.Handled;
            }
        }

        /// <summary>
        /// The explicit IControl members make the protected key-routing methods reachable through
        /// the interface, for example from a parent walking its children.
        /// </summary>
        bool IControl.ProcessKeyPreview(ref Message m)
        {
            return ProcessKeyPreview(ref m);
        }

        bool IControl.ProcessCmdKey(ref Message m, Keys keyData)
        {
            return ProcessCmdKey(ref m, keyData);
        }

        bool IControl.ProcessDialogKey(Keys keyData)
        {
            return ProcessDialogKey(keyData);
        }

        bool IControl.ProcessDialogChar(char charCode)
        {
            return ProcessDialogChar(charCode);
        }

        /// <summary>
        /// Lets the parent chain look at a key message first. Returns false when there is no
        /// parent, so a top-level control never consumes its own preview.
        /// </summary>
        protected virtual bool ProcessKeyPreview(ref Message m)
        {
            return parent != null && parent.ProcessKeyPreview(ref m);
        }

        protected internal virtual bool ProcessKeyMessage(ref Message m)
        {
            return ProcessKeyMessage(ref m, true);
        }

        /// <summary>
        /// When parentPreview is true, the parent can consume the message first. In that case this
        /// control raises no key events and the method returns true.
        /// </summary>
        public bool ProcessKeyMessage(ref Message m, bool parentPreview)
        {
            if (parentPreview && parent != null) {
                if (parent.ProcessKeyPreview(ref m)) {
                    return true;
                }
            }
            return ProcessKeyEventArgs(ref m);
        }

        #endregion

        #region IME Support
        /// <summary>
        /// Result 1 marks the message as handled for the window procedure that dispatched it.
        /// </summary>
        private void WmKeyChar(ref Message m)
        {
            if (ProcessKeyMessage(ref m)) {
                m.Result = (IntPtr)1;
            }
        }

        /// <summary>
        /// Unlike WmKeyChar, this skips the parent preview and goes straight to event processing.
        /// </summary>
        private void WmImeChar(ref Message m)
        {
            if (ProcessKeyEventArgs(ref m)) {
                m.Result = (IntPtr)1;
            }
        }

        /// <summary>
        /// Only acts when WParam is 1. The IME context belongs to the top container, so nothing
        /// happens if that container does not implement IImeContext.
        /// </summary>
        private void WmImeSetContext(ref Message m)
        {
            if ((int)m.WParam == 1) {
                IImeContext imeContext = TopContainer as IImeContext;
                if (imeContext != null) {
                    ImeMode imeMode = ImeMode;
                    bool knowImeMode = CanEnableIme;
                    // If the control cannot enable the IME, the context is set to Disable whatever
                    // ImeMode says.
                    if (!knowImeMode) {
                        imeMode = ImeMode.Disable;
                    }
                    imeContext.InitImeContext();
                    imeContext.SetImeStatus(imeMode);
                }
            }
        }

        private void WmImeStartComposition(ref Message m)
        {
            // Clears the skip counter when composition starts, so characters from an earlier
            // composition do not hide new ones.
            Properties.SetInteger(PropImeWmCharsToIgnore, 0);
            OnImeStartComposition(EventArgs.Empty);
        }

        protected void SetImeCompositionFont(Font font)
        {
            IImeContext imeContext = TopContainer as IImeContext;
            if (imeContext != null) {
                DORLAVIO.Forms.Win32NativeMethods.LOGFONT lf = new DORLAVIO.Forms.Win32NativeMethods.LOGFONT();
                // For a font that is a remoting proxy, a local Font with the same family, size,
                // style, unit, charset and vertical flag is built to fill the LOGFONT, then
                // disposed.
                if (RemotingServices.IsTransparentProxy(font)) {
                    using (Font fnt = new Font(font.FontFamily, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont)) {
                        fnt.ToLogFont(lf);
                    }
                }
                else {
                    font.ToLogFont(lf);
                }
                // HandleRef keeps imeContext reachable until the native call returns.
                DORLAVIO.Forms.Win32NativeMethods.ImmSetCompositionFont(new HandleRef(imeContext, imeContext.HIMC), lf);
            }
        }

        /// <summary>
        /// Positions the composition window. Both the point and this control's client rectangle are
        /// converted to top-container coordinates, because the IME context belongs to that
        /// container.
        /// </summary>
        protected void SetImeCompositionWindowPos(Point pt, bool area)
        {
            IImeContext imeContext = TopContainer as IImeContext;
            if (imeContext != null) {
                Rectangle rc = RectToTopContainer(ClientRectangle);
                DORLAVIO.Forms.Win32NativeMethods.CompositionForm comp = new DORLAVIO.Forms.Win32NativeMethods.CompositionForm();
                pt = PointToTopContainer(pt);
                comp.ptCurrentPos = new DORLAVIO.Forms.Win32NativeMethods.POINT(pt);
                comp.rcArea = DORLAVIO.Forms.Win32NativeMethods.RECT.FromXYWH(rc.X, rc.Y, rc.Width, rc.Height);
                // With area false only ptCurrentPos counts. With area true, rcArea, which is
                // always filled with the client rectangle, is used as the composition area.
                if (!area) {
                    comp.dwStyle = 2; // CFS_POINT
                }
                else {
                    comp.dwStyle = 1; // CFS_RECT
                }
                DORLAVIO.Forms.Win32NativeMethods.ImmSetCompositionWindow(new HandleRef(imeContext, imeContext.HIMC), ref comp);
            }
        }

        /// <summary>
        /// Places candidate list 0 at pt, given in this control's coordinates and converted to the
        /// top container's.
        /// </summary>
        protected void SetImeCandidateWindowPos(Point pt)
        {
            IImeContext imeContext = TopContainer as IImeContext;
            if (imeContext != null) {
                pt = PointToTopContainer(pt);
                NativeMethods.CANDIDATEFORM candidateForm = new NativeMethods.CANDIDATEFORM();
                candidateForm.dwIndex = 0;
                candidateForm.dwStyle = 0x00000040; // CFS_CANDIDATEPOS
                candidateForm.ptCurrentPos = new DORLAVIO.Forms.Win32NativeMethods.POINT(pt);
                NativeMethods.ImmSetCandidateWindow(new HandleRef(imeContext, imeContext.HIMC), ref candidateForm);
            }
        }


        private void WmImeComposition(ref Message m)
        {
        }

        private void WmImeEndComposition(ref Message m)
        {
            // Setting -1 rather than 0 means the next 0x286 message in the two-byte path brings
            // the counter up to 0, so no following CHAR is skipped.
            ImeWmCharsToIgnore = -1;

            OnImeEndCompostion(EventArgs.Empty);
        }
        #endregion 

        private void WmThemeChanged(ref Message m)
        {
            OnThemeChanged(EventArgs.Empty);
        }

        private void WmSettingsChanged(ref Message m)
        {
            OnSettingsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Compares the requested cue state with the current ShowKeyboardCues and ShowFocusCues and
        /// raises ChangeUICues only if one of them actually changes.
        /// </summary>
        private void WmUpdateUIState(ref Message m)
        {
            bool showKeyboard = ShowKeyboardCues;
            bool showFocus = ShowFocusCues;

            int uiAction = DORLAVIO.Forms.Win32NativeMethods.Util.LOWORD(m.WParam);
            // The low word of WParam is the action. Action 3 only initializes state and raises
            // nothing.
            if (uiAction != 3) // UIS_INITIALIZE
            {
                UICues changed = UICues.None;
                // Bit 2 of the high word selects the keyboard cues and bit 1 the focus cues. Cues
                // are shown only for action 2. For example, action 2 with bit 2 set while keyboard
                // cues are hidden gives ChangeKeyboard | ShowKeyboard.
                if (0 != (DORLAVIO.Forms.Win32NativeMethods.Util.HIWORD(m.WParam) & 2)) {
                    bool requestShow = (uiAction == 2); // UIS_CLEAR
                    if (requestShow != showKeyboard) {
                        changed |= UICues.ChangeKeyboard;
                    }
                    if (requestShow) {
                        changed |= UICues.ShowKeyboard;
                    }
                }
                if (0 != (DORLAVIO.Forms.Win32NativeMethods.Util.HIWORD(m.WParam) & 1)) {
                    bool requestShow = (uiAction == 2); // UIS_CLEAR
                    if (requestShow != showFocus) {
                        changed |= UICues.ChangeFocus;
                    }
                    if (requestShow) {
                        changed |= UICues.ShowFocus;
                    }
                }
                // If cues are already visible, only the Show* flags are set and no Change* flag,
                // so no event is raised.
                if (0 != (changed & UICues.Changed)) {
                    OnChangeUICues(new UICuesEventArgs(changed));
                }
            }
        }

        #region MouseButton Down Message

        /// <summary>
        /// By default, only a left-button press gives focus, and only when MouseFocus is on and the
        /// control has the Selectable style. Overrides can decide per button, click count or
        /// location.
        /// </summary>
        protected virtual bool CanMouseFocus(MouseButtons button, int clicks, Point location)
        {
            return (button == MouseButtons.Left && MouseFocus && GetStyle(ControlStyles.Selectable));
        }

        private void WmMouseDown(ref Message m, MouseButtons button, int clicks)
        {
            // Snapshot of the button state. Giving focus or capturing can run other code, and if
            // the buttons change meanwhile, for example released during a focus change, this press
            // is abandoned with Result 1.
            MouseButtons btnBefore = MouseButtons;

            bool capturedControlIsChild = CapturedControlIsChild;
            // When neither this control nor a child holds capture, a cancel-mode message is sent
            // so any other control drops its capture or tracking first.
            if (!Capture && !capturedControlIsChild)
                SendCancelMode(this, true);

            if (EnabledCore) {
                int x = mouseLocation.X, y = mouseLocation.Y;

                // Focus is taken unless a child that can be selected already holds capture.
                if (!capturedControlIsChild || CapturedControl == null || !CapturedControl.CanSelect) {
                    if (this.CanMouseFocus(button, clicks, new Point(x, y))) {
                        MouseDownFocus();
                    }
                }
                if (btnBefore != MouseButtons) {
                    m.Result = (IntPtr)1;
                    return;
                }

                // Presses outside FullClientRectangle set no pressed state and raise no MouseDown.
                if (FullClientRectangle.Contains(x, y)) {
                    // DragStartLocation, MousePressed and Pressed are set before MouseDown, so
                    // MouseDown handlers already see them.
                    this.DragStartLocation = new Point(x, y);

                    this.MousePressed = true;
                    if (button == MouseButtons.Left) this.Pressed = true;

                    // Capture is skipped when a child holds it, so the child keeps receiving the
                    // drag.
                    if (MouseCapture && !capturedControlIsChild) {
                        MouseDownCapture();
                    }

                    if (btnBefore != MouseButtons) {
                        m.Result = (IntPtr)1;
                        return;
                    }

                    HandledMouseEventArgs hme = new HandledMouseEventArgs(button, clicks, x, y, 0);
                    OnMouseDown(hme);
                    m.Result = (IntPtr)(hme.Handled ? 1 : 0);
                }
            }
        }
        #endregion

        #region MouseEnter Message
        /// <summary>
        /// If the left button was released while the pointer was outside, the stale Pressed state
        /// is cleared before entering.
        /// </summary>
        private void WmMouseEnter(ref Message m)
        {
            if (GetState(GControlStates.Pressed)) {
                if ((MouseButtons & MouseButtons.Left) == 0) {
                    // Left Button dissapeared.
                    Pressed = false;
                }
            }
            OnMouseEnter(EventArgs.Empty);
        }
        #endregion

        #region MouseLeave Message
        private void WmMouseLeave(ref Message m)
        {
            OnMouseLeave(EventArgs.Empty);
        }
        #endregion

        #region MouseHover Message
        private void WmMouseHover(ref Message m)
        {
            OnMouseHover(EventArgs.Empty);
        }
        #endregion

        /// <summary>
        /// Called when the Hot property value changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnHotChanged(EventArgs e)
        {
            // Repaint and fade reset on hover changes apply only to pressable controls.
            if (Pressable) {
                Invalidate();
                StopFade();
            }
        }

        /// <summary>
        /// Called when the Pressed property value changes.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnPressedChanged(EventArgs e)
        {
            this.StopFade();
        }

        #region MouseMove Message
        /// <summary>
        /// Builds MouseMove arguments from the current button state and the stored client location.
        /// While the left button is pressed it also tracks Hot and PressLeaving and may start a
        /// drag.
        /// </summary>
        private void WmMouseMove(ref Message m)
        {
            int x = mouseLocation.X, y = mouseLocation.Y;
            HandledMouseEventArgs hme;

            hme = new HandledMouseEventArgs(MouseButtons, 0, x, y, 0);

            if (hme.Button == MouseButtons.Left && this.GetState(GControlStates.Pressed)) {
                // While pressed, Hot follows whether the pointer is inside the control, and
                // PressLeaving marks that it has moved out.
                Hot = FullClientRectangle.Contains(hme.Location);
                this.PressLeaving = !Hot;

                GControl sender;
                // A drag starts only once per press, after IsMouseDraged reports enough movement
                // and while the control holds capture. The search starts from the press point,
                // because mouseDownPt is in screen coordinates.
                if (!dragStarted && IsMouseDraged && Capture) {
                    sender = FindParentDragStartHandler(this, this.PointToClient(mouseDownPt));
                    if (sender != null) {
                        // dragStarted is true only while OnDragStart runs, so a nested mouse move
                        // cannot start a second drag. After a drag the press is cancelled and no
                        // MouseMove is raised.
                        dragStarted = true;
                        sender.OnDragStart(new GControlEventArgs(this));
                        dragStarted = false;
                        this.Pressed = false;
                        m.Result = (IntPtr)1;
                        return;
                    }
                }
            }

            OnMouseMove(hme);
            m.Result = (IntPtr)(hme.Handled ? 1 : 0);
        }
        #endregion

        #region MouseButton Up Message
        /// <summary>
        /// Decides whether the release makes a click or a double click, raises MouseUp, then resets
        /// the press state whatever a handler did or threw.
        /// </summary>
        private void WmMouseUp(ref Message m, MouseButtons button, int clicks)
        {
            int x = mouseLocation.X, y = mouseLocation.Y;

            try {
                Point pt = new Point(x, y);
                bool mouseClick = false;

                // A click needs the StandardClick style, a control that is not disposed, a press
                // that began on this control, and a release inside FullClientRectangle.
                if ((controlStyle & ControlStyles.StandardClick) == ControlStyles.StandardClick
                  && !IsDisposed && this.GetState(GControlStates.MousePressed)) {
                    if (FullClientRectangle.Contains(pt))
                        mouseClick = true;
                }

                // The DoubleClicked state, set elsewhere, makes every release event report 2
                // clicks.
                if (GetState(GControlStates.DoubleClicked)) {
                    clicks = 2;
                }

                HandledMouseEventArgs hme = new HandledMouseEventArgs(button, clicks, x, y, 0);

                if (mouseClick) {
                    Point mp = MousePosition; // screen coordinates

                    // A double click also requires the pointer to stay within DoubleClickThreshold
                    // of the press point, in screen coordinates. For example, with a 4x4
                    // threshold, press at (100,100) and release at (103,106): Y moved 6, so
                    // OnClick runs instead.
                    if (GetState(GControlStates.DoubleClicked)
                      && Math.Abs(mp.X - mouseDownPt.X) <= DoubleClickThreshold.Width
                      && Math.Abs(mp.Y - mouseDownPt.Y) <= DoubleClickThreshold.Height) {
                        MouseEventArgs mea = new HandledMouseEventArgs(button, 2, x, y, 0);
                        OnDoubleClick(mea);
                        OnMouseDoubleClick(mea);
                    }
                    else {
                        OnClick(hme);
                        OnMouseClick(hme);
                    }
                }
                OnMouseUp(hme);
                m.Result = (IntPtr)(hme.Handled ? 1 : 0);
            }
            finally {
                // Runs even if a handler throws, so DoubleClicked is never carried over to the
                // next press.
                modelMouseClosing = false;
                SetState(GControlStates.DoubleClicked, false);
                MouseButtons btnMask = MouseButtons;
                // Pressed is cleared unless the left button is still down. MousePressed and
                // capture are released only when no button at all is down, so releasing one of two
                // buttons keeps capture.
                if ((btnMask & MouseButtons.Left) != MouseButtons.Left) {
                    this.Pressed = false;
                }

                this.PressLeaving = false;
                if (btnMask == MouseButtons.None) {
                    this.MousePressed = false;
                    Capture = false;
                }
            }
        }
        #endregion

        #region MouseWheel Message

        private void WmMouseWheel(ref Message m)
        {
            // LParam holds screen coordinates as signed words, so positions left of or above the
            // primary monitor stay negative. The signed high word of WParam is the wheel delta.
            Point pt = new Point(Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam));
            pt = PointToClient(pt);
            HandledMouseEventArgs hme = new HandledMouseEventArgs(MouseButtons.None, 0, pt.X, pt.Y,
            Win32NativeMethods.Util.SignedHIWORD(m.WParam));
            OnMouseWheel(hme);
            m.Result = (IntPtr)(hme.Handled ? 1 : 0); // this message should not be passed to DefWndProc.
        }
        #endregion

        #region WM_CONTEXTMENU

        private void WmContextMenu(ref Message m)
        {
            // Coordinates are signed screen coordinates. Requests whose point lies outside the
            // client rectangle are ignored.
            Point screenPt = new Point(Win32NativeMethods.Util.SignedLOWORD(m.LParam), Win32NativeMethods.Util.SignedHIWORD(m.LParam));
            Point clientCurPos = PointToClient(screenPt);
            if (!this.ClientRectangle.Contains(clientCurPos))
                return;

            ContextMenu menu = this.ContextMenu;
            // ContextMenu takes precedence. ContextMenuStrip is only looked up when no ContextMenu
            // is set.
            ContextMenuStrip menuStrip = (menu != null) ? null : this.ContextMenuStrip;

            if (menu != null) {
                Cursor.Current = Cursors.Default;
                menu.Tag = this;
                // contextMenuControl points to this control only while Show runs, and is reset
                // straight after.
                contextMenuControl = this;
                Control parentCtrl = FindControl();
                if (parentCtrl != null && !RemotingServices.IsTransparentProxy(parentCtrl)) {
                    // 親が見つかったので親に表示させる
                    menu.Show(parentCtrl, parentCtrl.PointToClient(screenPt));
                }
                else {
                    // Without a usable hosting Control, a borderless, zero-size form without a
                    // taskbar entry is placed at the click point and used as the menu's owner.
                    GHostForm host = new GHostForm();
                    host.FormBorderStyle = FormBorderStyle.None;
                    host.ShowInTaskbar = false;
                    host.Bounds = new Rectangle(screenPt, new Size(0, 0));
                    host.StartPosition = FormStartPosition.Manual;
                    host.ShowWindowNoRepaint(true, false); // Don't use Show()!
                    host.Visible = true;
                    menu.Show(host, host.PointToClient(screenPt));
                    // The temporary host form is disposed later through a queued call to
                    // DisposeMenuSourceControl, not right after Show returns.
                    this.SafeBeginInvoke(new WaitCallback(this.DisposeMenuSourceControl), host);
                }

                contextMenuControl = null;
                m.Result = new IntPtr(1);
                return;
            }

            if (menuStrip != null) {
                menuStrip.Tag = this;
                Control parentCtrl = FindControl();
                if (parentCtrl != null) {
                    menuStrip.Show(parentCtrl, parentCtrl.PointToClient(screenPt));
                }
                else {
                    // Without a hosting Control, the strip is shown at the screen point.
                    menuStrip.Show(screenPt);
                }
                m.Result = new IntPtr(1);
            }
        }

        /// <summary>
        /// Disposes the temporary owner form queued by WmContextMenu. A null state does nothing.
        /// </summary>
        private void DisposeMenuSourceControl(object state)
        {
            Control ctrl = (Control)state;
            if (ctrl != null) ctrl.Dispose();
        }
        #endregion

        #region Custom Paint Support
        /// <summary>
        /// Raises the handlers stored under EventPaint, which is a different key from the
        /// EventSkinPaint key that OnPaint uses.
        /// </summary>
        protected internal void RaisePaintEvent(DORLAVIO.Forms.SkinPaintEventArgs e)
        {
            DORLAVIO.Forms.SkinPaintEventHandler eh = (SkinPaintEventHandler)Events[EventPaint];
            if (eh != null) eh(this, e);
        }
        #endregion

        #region Raise key event
        /// <summary>
        /// Raises whichever key handler is stored under the given key, so callers choose which
        /// event list to fire.
        /// </summary>
        protected internal void RaiseKeyEvent(object key, KeyEventArgs e)
        {
            KeyEventHandler eh = (KeyEventHandler)Events[key];
            if (eh != null) eh(this, e);
        }

        protected internal void RaiseKeyPressEvent(object key, KeyPressEventArgs e)
        {
            KeyPressEventHandler eh = (KeyPressEventHandler)Events[key];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// マウスホイールイベントを送る
        /// </summary>
        /// <param name="e"></param>
        public void RelayMouseWheel(MouseEventArgs e)
        {
            // Goes through OnMouseWheel, so both subscribers and OnMouseWheelHandler see the
            // relayed event.
            OnMouseWheel(e);
        }
        /// <summary>
        /// KeyDownイベントを送る
        /// </summary>
        /// <param name="e"></param>
        public void RelayKeyDown(KeyEventArgs e)
        {
            OnKeyDown(e);
        }
        /// <summary>
        /// KeyUpイベントを送る
        /// </summary>
        /// <param name="e"></param>
        public void RelayKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }
        /// <summary>
        /// KeyPressイベントを送る
        /// </summary>
        /// <param name="e"></param>
        public void RelayKeyPress(KeyPressEventArgs e)
        {
            OnKeyPress(e);
        }
        #endregion

        #region Text Changed
        protected virtual void OnTextChanged(EventArgs e)
        {
            // The display and the bitmap cache are invalidated before subscribers run, so they
            // already see the control marked for repainting.
            Invalidate();
            DiscardBitmapCache();
            EventHandler eh = (EventHandler)Events[EventText];
            if (eh != null) eh(this, e);
        }
        #endregion

        #region Click Events
        /// <summary>
        /// Click event が登録されているかどうか
        /// </summary>
        [Browsable(false)]
        public bool HasClickEvent
        {
            get
            {
                // True only for Click subscribers. HasAnyClickEvent below also checks DoubleClick,
                // MouseClick and MouseDoubleClick.
                return Events[EventClick] != null;
            }
        }

        [Browsable(false)]
        public bool HasAnyClickEvent
        {
            get
            {
                return Events[EventClick] != null
                    || Events[EventDoubleClick] != null
                    || Events[EventMouseClick] != null
                    || Events[EventMouseDoubleClick] != null;
            }
        }

        /// <summary>
        /// Raises the Click event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnClick(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventClick];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the DoubleClick event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnDoubleClick(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventDoubleClick];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the MouseDoubleClick event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseDoubleClick(MouseEventArgs e)
        {
            MouseEventHandler eh = (MouseEventHandler)Events[EventMouseDoubleClick];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the MouseClick event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseClick(MouseEventArgs e)
        {
            MouseEventHandler eh = (MouseEventHandler)Events[EventMouseClick];
            if (eh != null) eh(this, e);
        }

        #endregion
        #region Mouse Events

        /// <summary>
        /// Raises the MouseDown event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseDown(MouseEventArgs e)
        {
            // The left-button press position is stored in screen coordinates. Drag detection and
            // the double-click distance check in WmMouseUp both use it.
            if (e.Button == MouseButtons.Left)
                mouseDownPt = messagePos;

            // Any open tooltip is closed before subscribers run.
            SendCloseToolTip();
            PressLeaving = false;

            MouseEventHandler eh = (MouseEventHandler)Events[EventMouseDown];
            if (eh != null) eh(this, e);

            // The hook runs only if no subscriber set Handled. When e is a plain MouseEventArgs,
            // the hook receives null, so overrides have to accept null.
            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (he == null || !he.Handled) {
                OnMouseDownHandler(he);
            }
        }

        /// <summary>
        /// Raises the MouseEnter event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseEnter(EventArgs e)
        {
            // Setting Hot before subscribers run lets them see the hover state.
            Hot = true;
            EventHandler eh = (EventHandler)Events[EventMouseEnter];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the MouseLeave event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseLeave(EventArgs e)
        {
            Hot = false;
            // Leaving always ends the pressed look. WmMouseMove clears it only for a left-button
            // press.
            if (GetState(GControlStates.Pressed)) {
                Pressed = false;
            }

            SendToolTipMouseLeave();

            EventHandler eh = (EventHandler)Events[EventMouseLeave];
            if (eh != null) eh(this, e);
        }

        public void SendToolTipMouseLeave()
        {
            // ToolTipに通知する
            IGToolTipContainer container = TopContainer as IGToolTipContainer;
            if (container != null) {
                container.OnControlMouseLeave(this);
            }
        }

        public void SendToolTipMouseEnter()
        {
            // ToolTipに通知する
            IGToolTipContainer container = TopContainer as IGToolTipContainer;
            if (container != null) {
                container.OnControlMouseEnter(this);
            }
        }

        public void SendCloseToolTip()
        {
            // ToolTipに通知する
            IGToolTipContainer container = TopContainer as IGToolTipContainer;
            if (container != null) {
                container.OnControlCloseToolTip(this);
            }
        }

        public void SendControlToolTipChanged()
        {
            // ToolTipに通知する
            IGToolTipContainer container = TopContainer as IGToolTipContainer;
            if (container != null) {
                container.OnToolTipChanged(this);
            }
        }


        /// <summary>
        /// Raises the MouseHover event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseHover(EventArgs e)
        {
            // The tooltip is told about the pointer on hover, not on enter.
            SendToolTipMouseEnter();
            EventHandler eh = (EventHandler)Events[EventMouseHover];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// sender から順に、pt（client coordinates) を親の座標へ変換しながら親をたどり、
        /// 最初にdrag-start を受け付けるコントロールを探す。
        /// 見つからなければ nullを返す。
        /// </summary>
        /// <param name="pt">point without offset of sender's top-left point</param>
        /// <returns></returns>
        protected GControl FindParentDragStartHandler(GControl sender, System.Drawing.Point pt)
        {
            // pt is client coordinates.
            for (IGControl ctrl = sender; ctrl != null; ctrl = ctrl.Parent as IGControl) {
                // The walk stops when a control's hit test is below Moving. Only a GControl with
                // hit code AnyWhere can accept the drag, and if its CanDragStart refuses, the
                // whole search stops rather than going on to the parent.
                GControlHitTestCode hitTestCode = ctrl.HitTest(pt);
                if (hitTestCode < GControlHitTestCode.Moving) {
                    break;
                }

                GControl gCtrl = ctrl as GControl;
                if (gCtrl != null && hitTestCode == GControlHitTestCode.AnyWhere) {
                    if (!gCtrl.CanDragStart(pt)) {
                        break;
                    }
                    if (gCtrl.DragStartHandlerIsPresent()) {
                        return gCtrl;
                    }
                }
                // pt is converted into the parent's client coordinates before the next level is
                // tested.
                pt = ctrl.PointToParent(pt);
            }
            return null;
        }

        /// <summary>
        /// Default lets a drag start at any point. Overrides can refuse, which also stops the
        /// search from reaching ancestors.
        /// </summary>
        protected virtual bool CanDragStart(Point pt)
        {
            return true;
        }

        /// <summary>
        /// Raises the MouseMove event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseMove(MouseEventArgs e)
        {
            MouseEventHandler eh = (MouseEventHandler)Events[EventMouseMove];
            if (eh != null) eh(this, e);

            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (he == null || !he.Handled) {
                OnMouseMoveHandler(he);
            }
        }

        /// <summary>
        /// Raises the MouseUp event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button always ends the drag and leaving state, even if no drag was
            // started.
            dragStarted = false;
            PressLeaving = false;

            MouseEventHandler eh = (MouseEventHandler)Events[EventMouseUp];
            if (eh != null) eh(this, e);

            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (he == null || !he.Handled) {
                OnMouseUpHandler(he);
            }
        }

        /// <summary>
        /// Raises the MouseWheel event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnMouseWheel(MouseEventArgs e)
        {
            MouseEventHandler eh = (MouseEventHandler)Events[EventMouseWheel];
            if (eh != null) eh(this, e);

            HandledMouseEventArgs he = e as HandledMouseEventArgs;
            if (he == null || !he.Handled) {
                OnMouseWheelHandler(he);
            }
        }
        #endregion
        #region Key Events

        /// <summary>
        /// Public entry point so outside code can route a PreviewKeyDown into this control.
        /// </summary>
        public void NotifyPreviewKeyDown(PreviewKeyDownEventArgs e) { OnPreviewKeyDown(e); }

        protected virtual void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            PreviewKeyDownEventHandler eh = (PreviewKeyDownEventHandler)Events[EventPreviewKeyDown];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the KeyDown event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnKeyDown(KeyEventArgs e)
        {
            KeyEventHandler eh = (KeyEventHandler)Events[EventKeyDown];
            if (eh != null) eh(this, e);

            // OnKeyDownHandler runs only when no subscriber handled the key. KeyPress and KeyUp
            // follow the same rule.
            if (!e.Handled) {
                OnKeyDownHandler(e);
            }
        }

        /// <summary>
        /// Raises the KeyPress event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnKeyPress(KeyPressEventArgs e)
        {
            KeyPressEventHandler eh = (KeyPressEventHandler)Events[EventKeyPress];
            if (eh != null) eh(this, e);

            if (!e.Handled) {
                OnKeyPressHandler(e);
            }
        }

        /// <summary>
        /// Raises the KeyUp event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnKeyUp(KeyEventArgs e)
        {
            KeyEventHandler eh = (KeyEventHandler)Events[EventKeyUp];
            if (eh != null) eh(this, e);

            if (!e.Handled) {
                OnKeyUpHandler(e);
            }
        }
        /// <summary>
        /// Empty hook for derived controls. It runs only for unhandled events, and the mouse hooks
        /// may receive null.
        /// </summary>
        protected virtual void OnMouseWheelHandler(HandledMouseEventArgs e)
        {
        }

        protected virtual void OnKeyDownHandler(KeyEventArgs e)
        {
        }

        protected virtual void OnKeyPressHandler(KeyPressEventArgs e)
        {
        }

        protected virtual void OnKeyUpHandler(KeyEventArgs e)
        {
        }

        protected virtual void OnMouseDownHandler(HandledMouseEventArgs e)
        {
        }

        protected virtual void OnMouseUpHandler(HandledMouseEventArgs e)
        {
        }

        protected virtual void OnMouseMoveHandler(HandledMouseEventArgs e)
        {
        }
        #endregion

        #region Size/Location Events
        /// <summary>
        /// Raises the LocationChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnLocationChanged(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventLocation];
            if (eh != null) eh(this, e);
        }

        #region Resize Events
        /// <summary>
        /// Raises the SizeChanged event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnSizeChanged(EventArgs e)
        {
            // Resize is raised before SizeChanged.
            OnResize(e);
            EventHandler eh = (EventHandler)Events[EventSize];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the Resize event.
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnResize(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventResize];
            if (eh != null) eh(this, e);
        }

        #endregion
        #endregion

        #region Paint Events

        /// <summary>
        /// Raises the OnBeforePaint event. [VirtualPaint]
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnBeforePaint(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventBeforePaint];
            if (eh != null) eh(this, e);
        }

        /// <summary>
        /// Raises the OnAfterPaint event. [VirtualPaint]
        /// </summary>
        /// <param name="e">An EventArgs containing event data.</param>
        protected virtual void OnAfterPaint(EventArgs e)
        {
            EventHandler eh = (EventHandler)Events[EventAfterPaint];
            if (eh != null) eh(this, e);
        }

        protected virtual void OnPaintBackground(DORLAVIO.Forms.SkinPaintEventArgs e)
        {
            Color color = this.BackColor;

            // Colors with alpha 0 paint no background. Otherwise only the intersection of
            // FullClientRectangle and the clip rectangle is filled.
            if (color.A > 0) // Not Transparent
            {
                Rectangle rcBg = Rectangle.Intersect(FullClientRectangle, e.ClipRectangle);
                GControlPaint.PaintBackColor(e, rcBg, color);
            }
        }

        /// <summary>
        /// Empty by default. Derived controls draw their content here.
        /// </summary>
        protected virtual void OnPaintForeground(DORLAVIO.Forms.SkinPaintEventArgs e)
        {
        }
        #endregion

        /// <summary>
        /// Raises the OnPaint event.
        /// </summary>
        /// <param name="e">A <see cref="DORLAVIO.Forms.SkinPaintEventArgs"/> that contains the event data.</param>
        protected virtual void OnPaint(DORLAVIO.Forms.SkinPaintEventArgs e)
        {
            // Raises only the EventSkinPaint subscribers. Background and foreground painting
            // happen in their own methods.
            DORLAVIO.Forms.SkinPaintEventHandler eh = (DORLAVIO.Forms.SkinPaintEventHandler)Events[EventSkinPaint];
            if (eh != null) eh(this, e);
        }
    }
}
