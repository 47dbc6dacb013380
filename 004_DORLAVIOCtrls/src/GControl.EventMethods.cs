/*
 * Raises the control's events and keeps related state in step: each On* method reads a delegate
 * from the component's Events list by key and calls it if any handler is subscribed, often after
 * invalidating, relaying out or updating state first. The public Notify* and Invoke* methods let
 * outside code reach these protected handlers. Parent-change notifications become the control's
 * own change events only when the control has no value of its own, or when its own Visible/Enabled
 * style bit is set. Creation runs CreateControl, then CreateHandle, then OnHandleCreated. IME
 * state is pushed to the top container on focus changes. Drag and drop wraps the data for OLE,
 * runs the loop, and raises DragEnd at once or later when an asynchronous operation completes.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;
using Threading = System.Threading;

namespace DORLAVIO.Ctrls
{
	using DORLAVIO.Forms;
	using DORLAVIO.Localization;

	/// <summary>
	/// <para>以 GDI out-of-process 的绘制方式实现 Windows 窗体控件。</para>
	/// 
	/// 与 System.Windows.Forms.Control 的功能差异：
	/// 1) GDI out-of-process 绘制（Control 使用 Process 内绘制）；
	/// 2) 允许旋转（Control 不支持）；
	/// 3) 允许透明或者半透明（Control 只允许完全透明或完全不透明）。
	///
	/// 与 System.Windows.Forms.Control 的共同点：
	/// 1）事件管线（Event Pipeline）设计（各种事件的处理方式，例如 WndProc、OnPaint）；
	/// 2）事件的订阅和通知。
	/// </summary> 
	/// <seealso cref="System.Windows.Forms.Control" />
	/// <seealso cref="System.Windows.Forms.ScrollableControl"/>
	/// <seealso cref="System.Windows.Forms.ContainerControl"/>
	public partial class GControl : System.ComponentModel.Component, ISupportOleDropSource, IGToolTipControl
		, IFocusableGControl, IGControl, IControl, IWin32Window, ISynchronizeInvoke, IDropTarget
		, IControlEvents, IGControlEvents
	{
		/// <summary>
		/// <para>Raises the <see cref="Paint"/> event.</para>
		/// </summary>
		protected virtual void OnPaint(System.Windows.Forms.PaintEventArgs e) {
			// The combined delegate is stored under the EventPaint key rather than in a field, so
			// the cast yields null when nothing has subscribed.
			System.Windows.Forms.PaintEventHandler handler = (System.Windows.Forms.PaintEventHandler)Events[EventPaint];
			if (handler != null) {
				handler(this, e);
			}
		}

		/// <summary>
		/// Caret painting goes through the caret control; when CaretControl is null, nothing is
		/// painted.
		/// </summary>
		protected virtual void OnPaintCaret(SkinPaintEventArgs e) {
			GCaretControl caretControl = CaretControl;
			if (caretControl != null) caretControl.Paint(e);
		}

		/// <summary>
		/// Public so that tooltip code outside the class can reach the protected OnGetToolTip,
		/// which fills the default text before handlers run.
		/// </summary>
		public void InvokeGetToolTip(GControlToolTipEventArgs e) {
			OnGetToolTip(e);
		}

		/// <summary>
		/// Anchor rules are recomputed before ParentChanged fires, so handlers see anchoring for
		/// the new parent. Without a font of its own (HaveFont clear), the control also raises a
		/// font change; OnParentFontChanged repeats the same HaveFont check.
		/// </summary>
		public void NotifyParentChanged(EventArgs e) {
			UpdateAnchorRules();
			OnParentChanged(e);
			if (!GetState(GControlStates.HaveFont)) {
				OnParentFontChanged(e);
			}
		}

		/// <summary>
		/// Like the other Notify* forwarders, this adds no logic; any filtering happens in the
		/// protected virtual handler it calls.
		/// </summary>
		public void NotifyParentVisibleChanged(EventArgs e) {
			OnParentVisibleChanged(e);
		}

		public void NotifyParentEnabledChanged(EventArgs e) {
			OnParentEnabledChanged(e);
		}

		public void NotifyParentForeColorChanged(EventArgs e) {
			OnParentForeColorChanged(e);
		}

		public void NotifyParentBackColorChanged(EventArgs e) {
			OnParentBackColorChanged(e);
		}

		public void NotifyParentFontChanged(EventArgs e) {
			OnParentFontChanged(e);
		}

		public void NotifyParentCursorChanged(EventArgs e) {
			OnParentCursorChanged(e);
		}

		public void NotifyParentLocationChanged(EventArgs e) {
			OnParentLocationChanged(e);
		}

		public void NotifyParentClientSizeChanged(EventArgs e) {
			OnParentClientSizeChanged(e);
		}

		public void NotifyLocationChanged(EventArgs e) {
			// 通知子类自己的位置变动
			//
			OnLocationChanged(e);
		}

		/// <summary>
		/// Enter is not raised once disposal has started or finished.
		/// </summary>
		public void NotifyEnter() {
			if (Disposing || IsDisposed) return;
			OnEnter(EventArgs.Empty);
		}

		/// <summary>
		/// The first test reads the raw disposing/disposed bits, the second the
		/// Disposing/IsDisposed properties. LeaveNotifing is a re-entrance guard: if a Leave
		/// handler causes another NotifyLeave, the nested call is ignored. The finally block clears
		/// the flag even when a handler throws; otherwise Leave would never be raised again.
		/// </summary>
		public void NotifyLeave() {
			if ((controlStates2 & (GControlStates.Disposing | GControlStates.Disposed)) != 0) return;
			if (Disposing || IsDisposed) return;
			if (!GetState(GControlStates.LeaveNotifing)) {
				SetState(GControlStates.LeaveNotifing, true);
				try {
					OnLeave(EventArgs.Empty);
				} finally {
					SetState(GControlStates.LeaveNotifing, false);
				}
			}
		}

		public void NotifyGotFocus() {
			if (Disposing || IsDisposed) return;
			OnGotFocus(EventArgs.Empty);
		}

		public void NotifyLostFocus() {
			if (Disposing || IsDisposed) return;
			OnLostFocus(EventArgs.Empty);
		}

		public void CreateControl() {
			CreateControl(false);
		}

		/// <summary>
		/// Trace: not Created and Visible gives a creation; already Created, or not Visible, gives
		/// nothing. Passing true skips both tests, so HandleCreated is raised again even on a
		/// control that is already created.
		/// </summary>
		public void CreateControl(bool fIgnoreVisible) {
			bool fCreate = !Created;
			fCreate = fCreate && Visible;
			if (fCreate || fIgnoreVisible) {
				// Created is set before the handlers run, so a nested CreateControl(false) sees
				// Created and does not recurse.
				Created = true;
				OnCreateControl(fIgnoreVisible);
			}
		}

		/// <summary>
		/// CreateHandle is an empty hook by default; it runs before OnCreateControl so overrides
		/// have their resources ready before HandleCreated is raised.
		/// </summary>
		internal virtual void OnCreateControl(bool fIgnoreVisible) {
			CreateHandle();
			OnCreateControl();
		}

		protected virtual void CreateHandle() {
		}

		protected virtual void OnCreateControl() {
			// Drop and modal settings are pushed to the top container before HandleCreated
			// subscribers run.
			ResetTopContainerAllowDrop();
			OnHandleCreated(EventArgs.Empty);
		}

		/// <summary>
		/// This only turns AllowDrop on at the top container and never turns it off. When nothing
		/// is modaling and someone has subscribed to CancelMode, this control takes the
		/// ModalingControl slot; OnCancelMode releases it again.
		/// </summary>
		private void ResetTopContainerAllowDrop() {
			bool fEnable = AllowDrop;
			if (fEnable) {
				IGControlTopContainer topContainer = TopContainer;
				if (topContainer != null && topContainer != this) {
					topContainer.AllowDrop = fEnable;
					if (topContainer.ModalingControl == null && Events[EventCancelMode] != null) {
						topContainer.ModalingControl = this;
					}
				}
			}
		}

		protected virtual void OnHandleCreated(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventHandleCreated];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnHandleDestroyed(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventHandleDestroyed];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Visibility from the parent is passed on only when this control's own Visible style bit
		/// is set.
		/// </summary>
		protected virtual void OnParentVisibleChanged(EventArgs e) {
			if (GetStyles2(GControlStyles.Visible)) {
				OnVisibleChanged(e);
			}
		}

		/// <summary>
		/// Same rule for enabled state: only a control whose own Enabled style bit is set hears
		/// about the parent's change.
		/// </summary>
		protected virtual void OnParentEnabledChanged(EventArgs e) {
			if (GetStyles2(GControlStyles.Enabled)) {
				OnEnabledChanged(e);
			}
		}

		/// <summary>
		/// Example: with no ForeColor of its own, a parent colour change repaints this control and
		/// raises ForeColorChanged; once HaveForeColor is set, the parent's change is ignored.
		/// </summary>
		protected virtual void OnParentForeColorChanged(EventArgs e) {
			if (!GetState(GControlStates.HaveForeColor)) {
				OnForeColorChanged(e);
			}
		}

		protected virtual void OnParentBackColorChanged(EventArgs e) {
			if (!GetState(GControlStates.HaveBackColor)) {
				OnBackColorChanged(e);
			}
		}

		protected virtual void OnParentCursorChanged(EventArgs e) {
			// An entry in the property store for PropCursor means the control has its own cursor,
			// so the parent's change is ignored.
			if (Properties.GetObject(PropCursor) == null) {
				OnCursorChanged(e);
			}
		}

		protected virtual void OnParentFontChanged(EventArgs e) {
			if (!GetState(GControlStates.HaveFont)) {
				OnFontChanged(e);
			}
		}

		protected virtual void OnParentLocationChanged(EventArgs e) {
		}

		/// <summary>
		/// A change in the parent's client area can move anchored or docked children, so layout is
		/// requested rather than only a repaint.
		/// </summary>
		protected virtual void OnParentClientSizeChanged(EventArgs e) {
			RequestReLayout();
		}

		protected virtual void OnFontChanged(EventArgs e) {
			// The cached font height is reset to -1 only when an entry already exists, so no entry
			// is added to the store for controls that never cached one.
			if (Properties.ContainsInteger(PropFontHeight)) {
				Properties.SetInteger(PropFontHeight, -1);
			}

			Invalidate();

			EventHandler handler = (EventHandler)Events[EventFont];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnForeColorChanged(EventArgs e) {
			Invalidate();

			EventHandler handler = (EventHandler)Events[EventForeColor];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnBackColorChanged(EventArgs e) {
			Invalidate();

			EventHandler handler = (EventHandler)Events[EventBackColor];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Asks the top container to re-evaluate the cursor by sending it WM_SETCURSOR. The message
		/// is sent only when this control is created, the container has a window, the parent is
		/// visible and not suspended, and the screen cursor position (converted to client
		/// coordinates) lies inside FullClientRectangle.
		/// </summary>
		public void UpdateCursor() {
			bool fSendMessage = Created;
			IGControlTopContainer container = TopContainer;
			fSendMessage = fSendMessage && container != null && container.IsHandleCreated;
			if (fSendMessage) {
				fSendMessage = !parent.LayoutSuspended && parent.Visible;
			}
			if (fSendMessage) {
				Rectangle rectFullClient = FullClientRectangle;
				Point ptClient = PointToClient(Cursor.Position);
				bool containsCursor = rectFullClient.Contains(ptClient);

				if (containsCursor) {
					int hitTest = 1; // HITTEST.HTCLIENT

					// The HandleRef keeps the container reachable for the duration of the native
					// call; the container's own handle is also passed as wParam.
					HandleRef hwnd = new HandleRef(container, container.Handle);
					Win32NativeMethods.SendMessage(hwnd, (int)WindowMessages.WM_SETCURSOR, hwnd.Handle, (IntPtr)hitTest);
				}
			}
		}

		protected virtual void OnCursorChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventCursor];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnUseWaitCursorChanged(EventArgs e) {
			UpdateCursor();
		}

		/// <summary>
		/// GControlInvalidateFlags.None selects the plain invalidation for an opacity change before
		/// subscribers are told.
		/// </summary>
		protected virtual void OnOpacityChanged(EventArgs e) {
			Invalidate(GControlInvalidateFlags.None);

			EventHandler handler = (EventHandler)Events[EventOpacity];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Has the event-handler signature so it can be attached as a delegate; the work happens in
		/// OnTransformChanging, which invalidates the control.
		/// </summary>
		protected void TransformChanging(object sender, EventArgs e) {
			OnTransformChanging(e);
		}

		protected void TransformChanged(object sender, EventArgs e) {
			// Any transform change clears the separate rotation first. Example: rotation 30 and an
			// identity transform give rotation 0 after the change, so HasTransform becomes false.
			RotationInternal = 0d;
			OnTransformChanged(e);
		}

		protected virtual void OnTransformChanging(EventArgs e)
		{
			Invalidate();
		}

		protected virtual void OnTransformChanged(EventArgs e)
		{
			// HasTransform is true when the rotation is nonzero or the transform is not identity;
			// a null transform counts as identity.
			bool hasTransform = RotationInternal != 0;
			if (!hasTransform)
			{
				GControlTransform trans = TransformInternal;
				if (trans != null) hasTransform = !trans.IsIdentity;
			}
			this.HasTransform = hasTransform;

			Invalidate();

			EventHandler handler = (EventHandler)Events[EventTransform];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Size is readjusted before subscribers hear of the change, so they see the new bounds.
		/// </summary>
		protected virtual void OnAutoSizeChanged(EventArgs e) {
			AdjustSize();

			EventHandler handler = (EventHandler)Events[EventAutoSizeChanged];
			if (handler != null) handler(this, e);
		}

		private void UpdateImeContextMode() {
			// The IME mode is pushed to the top container only when the control is created, not in
			// design mode, the input language is supported, the control is focused and it can
			// enable IME, and only if the top container implements IImeContext.
			ImeMode[] convert = ImeModeConversion.InputLanguageTable;
			if (Created
				 && !DesignMode
				 && convert != ImeModeConversion.UnsupportedTable
				 && Focused
				 && CanEnableIme) {
				if (TopContainer is IImeContext contextHost) {
					ImeMode imeMode = ImeMode;
					if (!CanEnableIme) {
						imeMode = ImeMode.Disable;
					}
					contextHost.InitImeContext();
					contextHost.SetImeStatus(imeMode);
				}
			}
		}

		private void VerifyImeModeChanged(ImeMode oldMode, ImeMode newMode) {
			// Example: a move from Hiragana to Disable raises ImeModeChanged. Moves to NoControl,
			// repeats of the same mode, and calls made while DisableImeModeChangedCount is nonzero
			// are ignored.
			if (ImeSupported && (DisableImeModeChangedCount == 0) && (newMode != ImeMode.NoControl) && (oldMode != newMode)) {
				OnImeModeChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Acts only when CanEnableIme has flipped since the last call. A focused control refreshes
		/// the IME context with the counter raised, so change checks made meanwhile are muted;
		/// finally restores the count even on failure.
		/// </summary>
		protected void VerifyImeRestrictedModeChanged() {
			bool fNewLastCanEnableIme = CanEnableIme;
			if (Created && (LastCanEnableIme != fNewLastCanEnableIme)) {
				if (Focused) {
					DisableImeModeChangedCount++;
					try {
						UpdateImeContextMode();
					} finally {
						DisableImeModeChangedCount--;
					}
				}

				// Losing IME gives (cached, Disable); gaining it swaps them to (Disable, cached).
				// LastCanEnableIme is stored last, so the next call compares against the new
				// value.
				ImeMode oldMode = CachedImeMode;
				ImeMode newMode = ImeMode.Disable;

				if (fNewLastCanEnableIme) {
					newMode = oldMode;
					oldMode = ImeMode.Disable;
				}

				VerifyImeModeChanged(oldMode, newMode);
				LastCanEnableIme = fNewLastCanEnableIme;
			}
		}

		private void WmImeSetFocus() {
			UpdateImeContextMode();
		}

		private void WmImeKillFocus() {
			// On focus loss the top container gets the IME mode of the parent's focused control
			// when that control can enable IME, and Disable in every other case.
			if (IsHandleCreated && CanEnableIme) {
				ImeMode realParentImeMode = ImeMode.Disable;
				IGControlContainer containerControl = Parent;
				if (containerControl != null) {
					if (containerControl.FocusedControl != null) {
						if (containerControl.FocusedControl.CanEnableIme) {
							realParentImeMode = containerControl.FocusedControl.ImeMode;
						}
					}
				}

				if (TopContainer is IImeContext contextHost) {
					contextHost.InitImeContext();
					contextHost.SetImeStatus(realParentImeMode);
				}
			}
		}

		protected virtual void OnGotFocus(EventArgs e) {
			// The repaint comes before the IME update and the GotFocus handlers, so focus visuals
			// are requested even if a handler throws.
			Invalidate();
			WmImeSetFocus();

			EventHandler handler = (EventHandler)Events[EventGotFocus];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnLostFocus(EventArgs e) {
			// The caret is hidden before the repaint, so a focusless control does not keep a
			// visible caret.
			GCaretControl caretControl = CaretControl;
			if (caretControl != null) caretControl.Hide();
			Invalidate();
			WmImeKillFocus();

			EventHandler handler = (EventHandler)Events[EventLostFocus];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnEnter(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventEnter];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnLeave(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventLeave];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnEnabledChanged(EventArgs e) {
			bool value;
			// When the args carry the new value, it is used; otherwise the Enabled property is
			// read. A disabled control drops its hot and focus state before repainting.
			if (e is BooleanPropertyChangedEventArgs bpcea) {
				value = bpcea.NewValue;
			} else {
				value = Enabled;
			}

			if (!value) {
				KillHot();
				KillFocus();
			}

			Invalidate();

			EventHandler handler = (EventHandler)Events[EventEnabled];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnVisibleChanged(EventArgs e) {
			bool value;
			if (e is BooleanPropertyChangedEventArgs bpcea) {
				value = bpcea.NewValue;
			} else {
				value = Visible;
			}

			// Only attached controls with a top container react. Becoming visible creates the
			// control lazily, unless any ancestor is disposing; becoming hidden releases capture,
			// closes the context menu and drops hot and focus state.
			if (parent != null && TopContainer != null) {
				if (value) {
					if (!Created) {
						bool fDisposing = GetAnyDisposingInHierarchy();
						if (!fDisposing)
							CreateControl();
					}
				} else {
					KillCapture();
					CloseContextMenu();
					KillHot();
					KillFocus();
				}
			}

			EventHandler handler = (EventHandler)Events[EventVisible];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnMarginChanged(EventArgs e) {
			RequestReLayout();

			EventHandler handler = (EventHandler)Events[EventMarginChanged];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnPaddingChanged(EventArgs e) {
			Invalidate();

			EventHandler handler = (EventHandler)Events[EventPaddingChanged];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnParentChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventParent];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnDockChanged(EventArgs e) {
			// Unlike margin or client-size changes, a dock change passes true to RequestReLayout.
			RequestReLayout(true);

			EventHandler handler = (EventHandler)Events[EventDock];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnContextMenuStripChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventContextMenuStrip];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnContextMenuChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventContextMenu];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnTabIndexChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventTabIndex];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnTabStopChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventTabStop];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnClientSizeChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventClientSize];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnLayout(GLayoutEventArgs e) {
			GLayoutEventHandler singleton = (GLayoutEventHandler)Events[EventLayout];
			if (singleton != null) singleton(this, e);
		}

		#region IGToolTipControl members

		/// <summary>
		/// <para>Raises the <see cref="GetToolTip"/> event.</para>
		/// </summary>
		/// <seealso cref="GControlToolTipEventArgs "/>
		/// <param name="e">A <see cref="GControlToolTipEventArgs "/> that contains the event data.</param>
		protected virtual void OnGetToolTip(GControlToolTipEventArgs e) {
			// The default text is set before handlers run, so subscribers can read or replace it.
			e.ToolTipText = ToolTip;
			GControlToolTipHandler handler = (GControlToolTipHandler)Events[EventGetToolTip];
			if (handler != null) handler(this, e);
		}

		public void InvokeToolTipShown(EventArgs e) {
			OnToolTipShown(e);
		}

		public void InvokeToolTipClosed(EventArgs e) {
			OnToolTipClosed(e);
		}

		protected virtual void OnToolTipShown(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventToolTipShown];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnToolTipClosed(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventToolTipClosed];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// <para>Raises the <see cref="ToolTipChanged"/> event.</para>
		/// </summary>
		/// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
		/// <seealso cref="DORLAVIO.Ctrls.IGToolTipContainer.OnToolTipChanged(IGToolTipControl)"/>
		protected virtual void OnToolTipChanged(EventArgs e) {
			// Local subscribers run first; then the top container is told, unless this control is
			// its own top container.
			EventHandler handler = (EventHandler)Events[EventToolTipChanged];
			if (handler != null) handler(this, e);
			if ((TopContainer is IGToolTipContainer topContainer) && topContainer != this) {
				topContainer.OnToolTipChanged(this);
			}
		}

		#endregion // IGToolTipControl members

		protected virtual void OnWindowProc(ref Message m, ref bool handled)
		{
			WndProcHandler handler = (WndProcHandler)Events[EventWindowProc];
			// Message and handled are passed by reference, so handlers can change the message and
			// mark it as handled.
			if (handler != null) handler(ref m, ref handled);
		}

		protected virtual void OnGotCapture(EventArgs e) {
			OnMouseCaptureChanged(e);
		}

		protected virtual void OnLostCapture(EventArgs e) {
			// When capture is really gone, the press state is cleared. A control that is still hot
			// but now has the pointer outside its client area gets MouseLeave. MouseCaptureChanged
			// is raised in every case.
			if (!this.Capture) {
				this.MousePressed = false;
				if (GetState(GControlStates.Pressed)) {
					this.Pressed = false;
					if (this.Hot) {
						if (!this.ClientRectangle.Contains(PointToClient(MousePosition)))
							OnMouseLeave(e);
					}
				}
			}

            OnMouseCaptureChanged(e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnMouseCaptureChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventMouseCaptureChanged];
			if (handler != null) handler(this, e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnCancelMode(EventArgs e) {
			IGControlTopContainer topContainer = TopContainer;
			// Releases the ModalingControl slot that ResetTopContainerAllowDrop may have given
			// this control, but only if it still holds it.
			if (topContainer != null && topContainer.ModalingControl == this) {
				topContainer.ModalingControl = null;
			}

			EventHandler handler = (EventHandler)Events[EventCancelMode];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnMinimumSizeChange(EventArgs e) {
			// nudge size so that anchoring is updated
			SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.None);
			// After the bounds nudge, auto-sized controls recompute their size against the new
			// limit.
			if (this.AutoSize) {
				AdjustSize();
			}
		}

		protected virtual void OnMaximumSizeChange(EventArgs e) {
			// nudge size so that anchoring is updated
			SetBoundsCore(Left, Top, Width, Height, BoundsSpecified.None);
			if (this.AutoSize) {
				AdjustSize();
			}
		}

		protected virtual void OnPreferredSizeChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventPreferredSizeChanged];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnInvalidated(InvalidateEventArgs e) {
			InvalidateEventHandler handler = (InvalidateEventHandler)Events[EventInvalidated];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnTextRenderingChanged(EventArgs e) {
		}

		protected virtual void OnHitTesting(GControlHitTestEventArgs e) {
			GControlHitTestEventHandler handler = (GControlHitTestEventHandler)Events[EventHitTesting];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnGetDragImage(GetDragImageEventArgs e) {
			GetDragImageEventHandler handler = (GetDragImageEventHandler)Events[EventGetDragImage];
			if (handler != null) handler(this, e);
		}

		#region Thread exception handling: IsSecurityOrCriticalException(...), IsCriticalException(...)

		/// <summary>
		/// Returns true for security and critical exceptions.
		/// </summary>
		public static bool IsSecurityOrCriticalException(Exception ex) {
			// DoDragDropInternal uses this to decide which exceptions to rethrow; all others are
			// swallowed.
			return ex is System.Security.SecurityException || IsCriticalException(ex);
		}

		/// <summary>
		/// Returns true for exceptions the CLR considers critical.
		/// </summary>
		public static bool IsCriticalException(Exception ex) {
			return ex is NullReferenceException
				   || ex is StackOverflowException
				   || ex is OutOfMemoryException
				   || ex is System.Threading.ThreadAbortException
				   || ex is ExecutionEngineException
				   || ex is IndexOutOfRangeException
				   || ex is AccessViolationException;
		}

		#endregion // Thread exception handling: IsSecurityOrCriticalException(...), IsCriticalException(...)

		/// <summary>
		/// effects is a one-element buffer that the native DoDragDrop fills with the final effect.
		/// Capture is released first so the OLE loop gets the mouse. GetDragImage and DragStarted
		/// share one args object, so an image set by either is used. If an exception is swallowed,
		/// the result is whatever the buffer holds, None when the loop never ran.
		/// </summary>
		public DragDropEffects DoDragDropInternal(System.Runtime.InteropServices.ComTypes.IDataObject dataObject, DragDropEffects allowedEffects)
		{
			int[] effects = new int[] { (int)DragDropEffects.None };
			GDropSource dropSource = new GDropSource(this);

			try {
				KillCapture();
				Point clientToScreen = MousePosition;
				Point completeClientToScreen = PointToClient(clientToScreen);

				GetDragImageEventArgs args = new GetDragImageEventArgs((IDataObject)dataObject, 0
					, completeClientToScreen.X, completeClientToScreen.Y, allowedEffects, (DragDropEffects)effects[0]);
				OnGetDragImage(args);

				OnDragStarted(args);

				if (args.Image != null)
				{
					DataObjectEx.InitDragImage(args.Image, args.ColorKey, args.Offset, dataObject);

					// The image is disposed right after it is handed to the data object, so
					// handlers must not keep using it.
					args.Image.Dispose();
				}

				NativeMethods.DoDragDrop(dataObject, dropSource, (int)allowedEffects, effects);

				IAsyncOperation asyncOperation = dataObject as IAsyncOperation;
				// A synchronous drop, or an async-capable one that is not still running, ends
				// here: DragEnd gets the current pointer position and the data object is disposed.
				// Otherwise DragEnd waits for the data object's own DragEnd event.
				if ((asyncOperation == null) || !asyncOperation.InOperation()) {
					dragStarted = false;
					completeClientToScreen = PointToClient(MousePosition);
					System.Windows.Forms.DragEventArgs dragEndEventArgs = new System.Windows.Forms.DragEventArgs((IDataObject)dataObject, 0
						, completeClientToScreen.X, completeClientToScreen.Y, allowedEffects, (DragDropEffects)effects[0]);
					OnDragEnd(dragEndEventArgs);
					(dataObject as IDisposable)?.Dispose();
				} else {
					if (dataObject is IAsyncOperationEvents events) {
						events.OnDragStart(args);
						events.DragEnd += OnAsyncDragEnd;
					}
				}
			} catch (Exception ex) {
				if (IsSecurityOrCriticalException(ex)) {
					throw;
				}
			}

			return (DragDropEffects)effects[0];
		}

		/// <summary>
		/// <para>Begins a drag-and-drop operation.</para>
		/// </summary>
		/// <param name="data">The <see cref="T:System.Object"/> that encapsulates the data being dragged.</param>
		/// <param name="allowedEffects">One of the <see cref="T:System.Windows.Forms.DragDropEffects"/> values.</param>
		/// <returns>A value in the <see cref="T:System.Windows.Forms.DragDropEffects"/> enumeration that represents the final effect that was performed during the drag-and-drop operation.</returns>
		/// <seealso cref="DataObjectByRef"/>
		/// <seealso cref="System.Windows.Forms.DataObject"/>
		/// <seealso cref="System.Windows.Forms.IDataObject"/>
		public DragDropEffects
		DoDragDrop(object data, DragDropEffects allowedEffects) {
			System.Runtime.InteropServices.ComTypes.IDataObject ido = null;

			// DataObjectByRef is passed through as is. A WinForms DataObject is wrapped; it is
			// tested before the COM IDataObject case, which it also implements. Other WinForms
			// IDataObjects are wrapped, and any other value is stored through SetData in a new
			// DataObjectByRef.
			if (data is DataObjectByRef) {
				ido = (System.Runtime.InteropServices.ComTypes.IDataObject)data;
			} else if (data is DataObject) {
				ido = new DataObjectByRef((DataObject)data);
			} else if (data is System.Runtime.InteropServices.ComTypes.IDataObject) {
				ido = (System.Runtime.InteropServices.ComTypes.IDataObject)data;
			} else {
				IDataObject dataObject = null;
				if (data is IDataObject) {
					dataObject = new DataObjectByRef((IDataObject)data);
				} else {
					dataObject = new DataObjectByRef();
					dataObject.SetData(data);
				}
				ido = (System.Runtime.InteropServices.ComTypes.IDataObject)dataObject;
			}

			return DoDragDropInternal(ido, allowedEffects);
		}

		private void OnAsyncDragEnd(object sender, System.Windows.Forms.DragEventArgs e) {
			dragStarted = false;
			// The asynchronous end is routed through Invoke, so DragEnd is raised through the
			// control's ISynchronizeInvoke rather than directly by the caller.
			Invoke(new DragEventHandler(OnSafeAsyncDragEnd), new object[] { sender, e });
		}

		private void OnSafeAsyncDragEnd(object sender, System.Windows.Forms.DragEventArgs e) {
			OnDragEnd(e);
		}

		void IDropTarget.OnDragEnter(System.Windows.Forms.DragEventArgs drgEvent) {
			// those controls that are not IGControlContainer can allow drop !!!
			if (AllowDrop) {
				this.OnDragEnter(drgEvent);
				return;
			}
			GContainerAgent.OnDragEnter(this, drgEvent);
		}

		void IDropTarget.OnDragOver(System.Windows.Forms.DragEventArgs drgEvent) {
			// those controls that are not IGControlContainer can allow drop !!!
			if (AllowDrop) {
				this.OnDragOver(drgEvent);
				return;
			}
			GContainerAgent.OnDragOver(this, drgEvent);
		}

		void IDropTarget.OnDragLeave(EventArgs e) {
			// those controls that are not IGControlContainer can allow drop !!!
			if (AllowDrop) {
				this.OnDragLeave(e);
				return;
			}
			GContainerAgent.OnDragLeave(this, e);
		}

		void IDropTarget.OnDragDrop(System.Windows.Forms.DragEventArgs drgEvent) {
			// those controls that are not IGControlContainer can allow drop !!!
			if (AllowDrop) {
				this.OnDragDrop(drgEvent);
				return;
			}
			GContainerAgent.OnDragDrop(this, drgEvent);
		}

		#region IOleDropSource Members

		void ISupportOleDropSource.OnGiveFeedback(GiveFeedbackEventArgs giveFeedbackEventArgs) {
			OnGiveFeedback(giveFeedbackEventArgs);
		}

		void ISupportOleDropSource.OnQueryContinueDrag(QueryContinueDragEventArgs queryContinueDragEventArgs) {
			OnQueryContinueDrag(queryContinueDragEventArgs);
		}

		#endregion IOleDropSource Members

		protected virtual bool DragStartHandlerIsPresent() {
			// Lets callers check for a DragStart subscriber without raising the event.
			return Events[EventDragStart] != null;
		}

		private void NotifyParentDragStarted(System.Windows.Forms.DragEventArgs drgevent) {
			// Walks up through GControl ancestors to the first whose HandleMessage is true and
			// raises its OnDragStarted with the same args. That ancestor continues the walk from
			// itself, so every such ancestor is told. The walk stops at the first parent that is
			// not a GControl.
			GControl parent = this.parent as GControl;
			while (parent != null) {
				if (parent.HandleMessage) {
					parent.OnDragStarted(drgevent);
					break;
				}
				parent = parent.Parent as GControl;
			}
		}

		protected virtual void OnDragStart(GControlEventArgs drgevent) {
			GControlEventHandler handler = (GControlEventHandler)Events[EventDragStart];
			if (handler != null) handler(this, drgevent);
		}

		protected virtual void OnDragStarted(System.Windows.Forms.DragEventArgs drgevent) {
			// Ancestors are notified before this control's own DragStarted subscribers.
			NotifyParentDragStarted(drgevent);
			DragEventHandler handler = (DragEventHandler)Events[EventDragStarted];
			if (handler != null) handler(this, drgevent);
		}

		protected virtual void OnDragEnd(System.Windows.Forms.DragEventArgs drgevent) {
			DragEventHandler handler = (DragEventHandler)Events[EventDragEnd];
			if (handler != null) handler(this, drgevent);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent) {
			DragEventHandler handler = (DragEventHandler)Events[EventDragEnter];
			if (handler != null) handler(this, drgevent);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnDragOver(System.Windows.Forms.DragEventArgs drgevent) {
			DragEventHandler handler = (DragEventHandler)Events[EventDragOver];
			if (handler != null) handler(this, drgevent);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnDragLeave(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventDragLeave];
			if (handler != null) handler(this, e);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnDragDrop(System.Windows.Forms.DragEventArgs drgevent) {
			DragEventHandler handler = (DragEventHandler)Events[EventDragDrop];
			if (handler != null) handler(this, drgevent);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnGiveFeedback(GiveFeedbackEventArgs gfbevent) {
			GiveFeedbackEventHandler handler = (GiveFeedbackEventHandler)Events[EventGiveFeedback];
			if (handler != null) handler(this, gfbevent);
		}

		protected virtual void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent) {
			QueryContinueDragEventHandler handler = (QueryContinueDragEventHandler)Events[EventQueryContinueDrag];
			if (handler != null) handler(this, qcdevent);
		}

		protected virtual void OnImeModeChanged(EventArgs e) {
			EventHandler handler = (EventHandler)Events[EventImeModeChanged];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnImeStartComposition(EventArgs e) {
		}

		protected virtual void OnImeEndCompostion(EventArgs e) {
		}

		protected virtual void OnThemeChanged(EventArgs e) {
		}

		protected virtual void OnSettingsChanged(EventArgs e) {
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected virtual void OnChangeUICues(UICuesEventArgs e) {
			UICuesEventHandler handler = (UICuesEventHandler)Events[EventChangeUICues];
			if (handler != null) handler(this, e);
		}

		#region GDI out-of-process 绘图接口类 GControl 专有，与 Control 无关的属性
		/// <summary>
		/// <para>获取与当前控件实例关联的 Dispatcher 对象。</para>
		/// </summary>
		/// <value>The dispatcher for this control's thread. </value>
		[Browsable(false)]
		public DORLAVIO.Threading.Dispatcher Dispatcher => dispatcher;

		/// <summary>
		/// Gets the collection of control properties for this instance.
		/// </summary>
		protected GPropertyStore Properties => propertyStore;
		#endregion // GDI out-of-process 绘图接口类 GControl 专有，与 Control 无关的属性

		// Defaults
		protected virtual bool DefaultAutoSize => false;

		protected virtual Padding DefaultMargin => SysDefaultMargin;

		protected virtual Size DefaultMaximumSize => SysDefaultMaximumSize;

		protected virtual Size DefaultMinimumSize => SysDefaultMinimumSize;

		protected virtual Padding DefaultPadding => SysDefaultPadding;

		protected virtual Padding DefaultRenderExtension => System.Windows.Forms.Padding.Empty;

		private RightToLeft DefaultRightToLeft => RightToLeft.No;
	}
}
