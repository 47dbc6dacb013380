/*
 * Hosts lightweight G controls inside a skinned top-level form, next to ordinary WinForms
 * controls, and paints, lays out and drives those G controls itself. Most container work (hit
 * testing, painting, scrolling, anchor and dock layout, drag and drop, focus moves and raw message
 * handling) goes to one GContainerAgent, while the form keeps the focus, tooltip, layout-suspend
 * and IME state. Window messages pass through WndProc and DefaultWndProc to the agent before the
 * base form sees them, and keyboard messages are offered to the focused G control first. Tooltips
 * follow a small sequence: mouse-enter sets a candidate control, an idle pass or a shared timer
 * arms a per-form delay timer, and its tick asks the control for text and shows it. Most of the
 * explicit interface members at the end forward to the inherited Control or Form members of the
 * same name.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel.Design;
using DORLAVIO.Forms;
using DORLAVIO.GDI;
namespace DORLAVIO.Ctrls {
	/// <summary>
	/// Implements both the WinForms Form contract, through SkinForm, and the G container
	/// interfaces, so G controls can treat this form as their top-level container; the Designer
	/// attribute names a root designer used at design time.
	/// </summary>
	[ToolboxBitmap(typeof(Form))]
	[Designer("DORLAVIO.Ctrls.Design.GFormDocumentDesigner, DORLAVIO.Ctrls.Design", typeof(IRootDesigner))]
	public class GHostForm : SkinForm, IGControlContainer, IGScrollableContainer, IGControlContainerEvents, IGControlTopContainer, IControl, IControlEvents, IGraphicContextControl, IGToolTipContainer, ICaretHostControl, IImeContext
	{
		/// <summary>
		/// Owns the G child collection and does their painting, hit testing, layout, scrolling and
		/// message dispatch; it is created in the constructor and disposed in Dispose outside
		/// design mode.
		/// </summary>
		private GContainerAgent containerAgent;
		/// <summary>
		/// The G control holding logical keyboard focus. It survives OnLostFocus so OnActivated can
		/// give focus back to it; setting a non-null value through FocusedControl clears the
		/// WinForms ActiveControl so the two focus owners do not overlap.
		/// </summary>
		private IFocusableGControl focusedControl;
		/// <summary>
		/// The G control set through ModalingControl; DoSendCancelMode tells it to cancel whenever
		/// it is visible.
		/// </summary>
		private IFocusableGControl modelControl;
		/// <summary>
		/// The WinForms control that was active when WM_ACTIVATE reported deactivation; OnActivated
		/// restores it if it is still a selectable descendant and then clears it.
		/// </summary>
		private Control saveActivateControl;
		private GImeContext imeContext;
		private bool showToolTips = true;
		private GToolTip toolTip;
		/// <summary>
		/// The control the tip timer was armed for. tipTimer_Tick shows a tip only while this still
		/// equals currentTipControl, so moving to another control before the tick drops the pending
		/// tip.
		/// </summary>
		private IGToolTipControl tipingControl;
		/// <summary>
		/// The candidate control under the mouse. OnControlMouseEnter sets it, and the next idle
		/// pass replaces it with its nearest ancestor that has a tooltip.
		/// </summary>
		private IGToolTipControl currentTipControl;
		/// <summary>
		/// Screen rectangle, supplied by the control through its tooltip args, inside which the
		/// shown tip stays up; empty means no tip area is being tracked.
		/// </summary>
		private Rectangle tipCursorRect = new Rectangle();
		/// <summary>
		/// Per-form delay timer, created on first use, that fires tipTimer_Tick one double-click
		/// time after being armed.
		/// </summary>
		System.Windows.Forms.Timer tipTimer;
		DockOrderRules dockRules;
		/// <summary>
		/// Nesting depth of SuspendLayout calls; any value above zero makes the anchor and dock
		/// layout methods do nothing.
		/// </summary>
		byte layoutSuspendCount;
		bool showKeyboardCues;
		bool showFocusCues;
		bool smoothScroll;
		bool settingImeStatus;
		bool hot;
		/// <summary>
		/// Last scroll position seen in OnScroll, per axis; thumb events measure their delta
		/// against it.
		/// </summary>
		Point lastScrollPos;
		/// <summary>
		/// Shared by every GHostForm in the process. It replaces Application.Idle as the driver of
		/// Application_Idle when AllowQuit is false.
		/// </summary>
		private static System.Windows.Forms.Timer tooltipTimer;

		/// <summary>
		/// Creates the agent and picks the tooltip driver. With AllowQuit true, every idle pass of
		/// the message loop runs Application_Idle. Otherwise the first form starts the shared timer
		/// at the double-click interval, and each form hooks its own handler to it.
		/// </summary>
		public GHostForm()
		{
			this.containerAgent = new GContainerAgent(this);
			this.DoubleBuffered = true;
			if(System.Windows.Forms.Application.AllowQuit){
				System.Windows.Forms.Application.Idle += new EventHandler(Application_Idle);
			}
			else{
				if(tooltipTimer==null){
					tooltipTimer = new System.Windows.Forms.Timer();
					tooltipTimer.Interval=SystemInformation.DoubleClickTime;
					tooltipTimer.Start();
				}
				// Removing before adding keeps this form's handler subscribed once to the shared
				// timer.
				tooltipTimer.Tick -= new EventHandler(Application_Idle);
				tooltipTimer.Tick += new EventHandler(Application_Idle);
			}
		}

		protected override void OnSkinChanged()
		{
			base.OnSkinChanged ();
		}
		
		/// <summary>
		/// Children are told about the new skin only while the form is visible and alive;
		/// GContainerAgent.BroadcastOnSkinChanged does the notifying.
		/// </summary>
		protected override void OnLoadSkin()
		{
			base.OnLoadSkin ();
			if(!this.IsDisposed && Visible){
				GContainerAgent.BroadcastOnSkinChanged(this);
			}
		}
		#region Mouse hit
		/// <summary>
		/// Classifies a point given in the same origin as ClientRectangle. Example: a 400x300 form
		/// with a 384x262 client area returns AnyWhere for (10,10), NoneClient for (390,10) and
		/// NoWhere for (500,10).
		/// </summary>
		public GControlHitTestCode HitTest(Point pt)
		{
			Rectangle rect = this.ClientRectangle;
			if(rect.Contains(pt)){
				return GControlHitTestCode.AnyWhere;
			}
			rect = new Rectangle(0, 0, Width, Height);
			if(rect.Contains(pt)){
				return GControlHitTestCode.NoneClient;
			}
			return GControlHitTestCode.NoWhere;
		}

		/// <summary>
		/// Tests against Bounds, that is, in the coordinates of the form's location, and never
		/// returns NoneClient.
		/// </summary>
		public GControlHitTestCode ParentHitTest(Point pt)
		{
			if(!Bounds.Contains(pt)){
				return GControlHitTestCode.NoWhere;
			}
			return GControlHitTestCode.AnyWhere;
		}

		/// <summary>
		/// Relies on the order of GControlHitTestCode, where codes at or above AnyWhere count as on
		/// the body.
		/// </summary>
		public bool HitOnBody(Point pt)
		{
			return ParentHitTest(pt)>=GControlHitTestCode.AnyWhere;
		}

		public bool PointOnBody(Point pt)
		{
			return HitOnBody(pt);
		}
		#endregion

		IGControl IGControlContainer.GetControlAtPoint(Point pt)
		{
			return this.containerAgent.ControlAtPoint(pt);
		}

		public virtual GControl GetControlAtPoint(Point pt)
		{
			return this.containerAgent.ControlAtPoint(pt);
		}

		public virtual GControl GetControlAtPoint(Point pt, bool allLevel)
		{
			return this.containerAgent.ControlAtPoint(pt, allLevel);
		}

		/// <summary>
		/// Both overloads hand tab-order traversal to GContainerAgent; the GControl overload
		/// returns null when the next item is not a GControl.
		/// </summary>
		public IGControl GetNextControl(IGControl ctl, bool forward)
		{
			return GContainerAgent.GetNextControl(this, ctl, forward);
		}

		public GControl GetNextControl(GControl ctl, bool forward)
		{
			return GContainerAgent.GetNextControl(this, ctl, forward) as GControl;
		}

		public bool Contains(GControl control)
		{
			return this.containerAgent.Contains(control);
		}

		public bool Contains(IGControl control)
		{
			return this.containerAgent.Contains(control);
		}

		/// <summary>
		/// A top-level form cannot be moved under another G container, so any call throws.
		/// </summary>
		public void AssignParent(IGControlContainer newParent)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// DesignMode is read before base.Dispose, so the design-time check below uses the value
		/// from before disposal. Turning showToolTips off and unhooking both idle drivers first
		/// means no tooltip work runs while the form is torn down. Clearing FocusedControl before
		/// base.Dispose lets the agent handle the focus loss while the form is not yet disposed;
		/// the field is cleared again afterwards for the disposing=false path.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			bool isDesignMode = DesignMode;
			this.showToolTips = false;

			if(tooltipTimer!=null) {	
				tooltipTimer.Tick -= new EventHandler(Application_Idle);
			}
			System.Windows.Forms.Application.Idle -= new EventHandler(Application_Idle);
			if(disposing){
				this.currentTipControl = null;
				this.saveActivateControl = null;
				this.FocusedControl = null;
			}
			base.Dispose (disposing);
			this.focusedControl = null;
			if(disposing){
				if(toolTip!=null){
					toolTip.Dispose();
					toolTip=null;
				}
				if(tipTimer!=null){
					tipTimer.Dispose();
					tipTimer=null;
				}
				// The agent is disposed only outside design mode.
				if(!isDesignMode && containerAgent!=null){
					this.containerAgent.Dispose();
				}
			}
		}
		
		#region ToolTip
		/// <summary>
		/// Runs on every idle pass, or on every shared-timer tick. It climbs from the hovered
		/// control to the nearest ancestor with HasToolTip, makes that the current tip control and
		/// re-arms the per-form timer. If no ancestor has a tip, tipingControl becomes null and the
		/// tick will show nothing.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			if(showToolTips && currentTipControl!=null){
				this.tipingControl = GetParentHasToolTipControl(currentTipControl) as IGToolTipControl;
				if(this.tipingControl!=null){
					this.currentTipControl = tipingControl;
					if(tipTimer==null){
						tipTimer = new System.Windows.Forms.Timer();
						tipTimer.Tick+=new EventHandler(tipTimer_Tick);
					}
					// The interval is reset on each pass, so the delay counts one double-click
					// time from the latest idle pass.
					tipTimer.Interval = SystemInformation.DoubleClickTime;
					tipTimer.Start();
				}
				
			}
		}

		/// <summary>
		/// Walks up the Parent chain, starting with the control itself. It returns null when the
		/// chain ends or reaches a parent that is not an IGControl.
		/// </summary>
		private IGControl GetParentHasToolTipControl(IGControl control)
		{
			while(control!=null && !control.HasToolTip){
				control = control.Parent as IGControl;
			}
			return control;
		}

		/// <summary>
		/// Shows the tip once the delay ends. It needs the armed control to still be current and no
		/// mouse button to be held. It also returns early while the cursor is inside the rectangle
		/// of the tip already shown, so the same tip is not shown again.
		/// </summary>
		private void tipTimer_Tick(object sender, EventArgs e)
		{
			this.tipTimer.Stop();
			IGToolTipControl control = this.currentTipControl;
			Point realPoint = MousePosition;
			if(control!=null && tipingControl==control && MouseButtons==MouseButtons.None){
				if(!tipCursorRect.IsEmpty && tipCursorRect.Contains(realPoint)){
					return;
				}
				// The control's bounds are rebuilt in screen coordinates so they can be compared
				// with MousePosition.
				Rectangle ctrlRect = new Rectangle(Point.Empty, control.Bounds.Size);
				ctrlRect.Location = control.PointToScreen(ctrlRect.Location);
				if(ctrlRect.Contains(realPoint)){
					if(toolTip==null){
						toolTip = new GToolTip();
						toolTip.TopLevelControl = this;
					}
					Cursor currentCursor = Cursor.Current;
					if(currentCursor!=null){
						// Puts the tip below the cursor image. Example: a 32-pixel-high cursor
						// with hot spot Y 0 moves the point 32 pixels down; on Vista or later it
						// then moves back up 10, for a net 22.
						Point hotSpot = currentCursor.HotSpot;
						realPoint.Offset(0, currentCursor.Size.Height-hotSpot.Y);
						if(SkinUtils.IsVistaOrUp){
							realPoint.Offset(0, -10);
						}
					}
					// The args start with empty text, the cursor point and the control's screen
					// rectangle. The control may fill in text, position, size, colours and
					// CursorRect, or cancel.
					GControlToolTipEventArgs args = new GControlToolTipEventArgs(string.Empty, realPoint, ctrlRect, Size.Empty);
					control.InvokeGetToolTip(args);
					tipCursorRect = args.CursorRect;
					if(!args.Cancel){
						realPoint = args.Position;
						// A zero width is replaced by half the width of the screen under the
						// point, for example 960 on a 1920-pixel screen, with height left at 0.
						if(args.Size.Width==0){
							args.Size = new Size(Screen.FromPoint(realPoint).Bounds.Width/2, 0);
						}				
						string showText = args.ToolTipText;
						if(!string.IsNullOrEmpty(showText)){
							toolTip.Active = true;
							toolTip.Show(showText, this, realPoint, args.Size);
							tipCursorRect = args.CursorRect;
							Color clr = args.BackColor;
							if(!clr.IsEmpty){
								toolTip.BackColor = args.BackColor;
							}
							if(!args.ForeColor.IsEmpty){
								toolTip.ForeColor = args.ForeColor;
							}
						}
					}
					// InvokeToolTipShown is raised whenever the cursor was over the control, even
					// if the tip was cancelled or had no text.
					control.InvokeToolTipShown(args);
				}
			}
		}

		/// <summary>
		/// Closes the tip once the mouse leaves the tracked rectangle. The rectangle is cleared,
		/// the control gets its closed notification and the window is hidden. When no rectangle is
		/// tracked nothing happens here.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			IGToolTipControl control = this.currentTipControl;
			if(showToolTips && control!=null && !tipCursorRect.IsEmpty){
				Point screenPoint = PointToScreen(e.Location);
				if(!tipCursorRect.Contains(screenPoint)){
					tipCursorRect = Rectangle.Empty;
					this.currentTipControl = null;
					control.InvokeToolTipClosed(e);
					if(toolTip!=null){
						toolTip.Hide(this);
					}
				}
			}
			base.OnMouseMove (e);
		}
		#endregion

		/// <summary>
		/// Language resources for the container and its G children are loaded before the base
		/// handler runs.
		/// </summary>
		protected override void OnLoadLanguage(EventArgs e)
		{
			GML.LoadContainerLangRes(this);
			base.OnLoadLanguage (e);
		}

		/// <summary>
		/// Looks through the G control tree first, then falls back to the base search.
		/// </summary>
		public override System.ComponentModel.Component FindChildComponent(string ctlName, bool recursion)
		{
			Component control = FindChildControl(this, ctlName, recursion);
			if(control==null){
				control = base.FindChildComponent(ctlName, recursion);
			}
			return control;
		}

		/// <summary>
		/// Containers that hold G controls are searched through FindChildControl; any other
		/// component goes to the base search.
		/// </summary>
		public override System.ComponentModel.Component FindChildComponent(System.ComponentModel.Component component, 
			string name, bool recursion)
		{
			IGControlContainer parent = component as IGControlContainer;
			if(parent!=null){
				return FindChildControl(parent, name, recursion);
			}
			return base.FindChildComponent (component, name, recursion);
		}

		/// <summary>
		/// Depth-first search of the G control tree, comparing names without regard to case. A
		/// child that is a localization container is searched through its own FindChildComponent
		/// instead of being recursed into here. Returns null when nothing matches.
		/// </summary>
		private static Component FindChildControl(IGControlContainer parent, string ctlName, bool recursion)
		{
			foreach(GControl ctl in parent.GControls){
				if(string.Compare(ctl.Name, ctlName, true)==0){
					return ctl;
				}
				else if(recursion) {
					DORLAVIO.Localization.ILocalizationContainer localizer = ctl as DORLAVIO.Localization.ILocalizationContainer;
					if(localizer!=null){
						Component contorlComponet = localizer.FindChildComponent(ctlName, recursion);
						if(contorlComponet!=null){
							return contorlComponet;
						}
					}
					else{
						IGControlContainer childParent = ctl as IGControlContainer;
						if(childParent != null) {
							Component ownerControl = FindChildControl(childParent, ctlName, recursion);
							if(ownerControl != null) {
								return ownerControl;
							}
						}
					}
				}
			}
			return null;
		}
		#region Safe Invoke
		/// <summary>
		/// Runs a delegate on the UI thread. It returns null when the form is disposing or
		/// disposed. It marshals with Invoke when called from another thread and calls
		/// DynamicInvoke directly otherwise.
		/// </summary>
		public object SafeInvoke(System.Delegate method, params object[] args)
		{
			try{
				if(CanInvoke){
					if(InvokeRequired){
						if(CanInvoke){
							return Invoke(method, args);
						}
					}
					else{
						return method.DynamicInvoke(args);
					}
				}
			}
			catch(System.Reflection.TargetParameterCountException){ //Parameter count mismatch.
				throw;
			}
			catch(Exception e){ 
				System.Diagnostics.Trace.Write(e.StackTrace);
				System.Diagnostics.Trace.WriteLine(e.Message);
			}
			return null;
		}

		public object SafeInvoke(MethodInvoker method)
		{
			// A null argument array is passed for a delegate that takes no parameters.
			return SafeInvoke(method, (object[])null);
		}

		public object SafeInvoke(EventHandler method, params object[] args)
		{
			return SafeInvoke((Delegate)method, args);
		}

		public IAsyncResult SafeBeginInvoke(MethodInvoker method)
		{
			return SafeBeginInvoke(method, new object[0]);
		}

		public object SafeInvoke(System.Threading.WaitCallback method, params object[] args)
		{
			return SafeInvoke((Delegate)method, args);
		}

		public IAsyncResult SafeBeginInvoke(EventHandler method, params object[] args)
		{
			return SafeBeginInvoke((Delegate)method, args);
		}

		public IAsyncResult SafeBeginInvoke(System.Threading.WaitCallback method, params object[] args)
		{
			return SafeBeginInvoke((Delegate)method, args);
		}

		/// <summary>
		/// Queues the delegate without waiting for it and returns null once the form is disposing
		/// or disposed; the lock on the form serialises these calls.
		/// </summary>
		public IAsyncResult SafeBeginInvoke(System.Delegate method, params object[] args)
		{
			lock(this){
				if(CanInvoke){
					return BeginInvoke(method, args);
				}
			}
			return null;
		}
		#endregion

		protected override void OnCreateControl()
		{
			// The agent is notified before the base handler raises the CreateControl event.
			this.containerAgent.NotifyCreateControl();
			base.OnCreateControl();
		}

		/// <summary>
		/// Counts the control itself as a descendant, unlike the public IControl overload further
		/// down.
		/// </summary>
		protected bool IsDescendant(Control descendant)
		{
			for(Control current=descendant; current!=null; current=current.Parent){
				if(current == this){
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Restores focus when the form is activated, in this order. First comes the WinForms
		/// control saved at deactivation, if it is still a selectable descendant. Next comes the
		/// focused G control, re-announced to the agent after ActiveControl is cleared, or dropped
		/// if it can no longer be selected. Failing both, the first G control in tab order is
		/// selected.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			if(saveActivateControl!=null && IsDescendant(saveActivateControl) && saveActivateControl.CanSelect){
				this.ActiveControl = saveActivateControl;
			}
			else if(this.focusedControl!=null){
				this.ActiveControl = null;
				IFocusableGControl control = this.focusedControl;
				if(control.CanSelect){
					this.containerAgent.UpdateActiveControl(null, control);
				}
				else{
					FocusedControl = null;
				}
			}
			else{
				GContainerAgent.SelectNextControl(this, null, true, false, true);
			}
			base.OnActivated (e);
			// Cleared only after the base handler, so any reentrant activation during
			// base.OnActivated still sees the saved control.
			this.saveActivateControl = null;
			// Makes this form's G accept button the process-wide default button while the form is
			// active.
			GButton btn = this.AcceptButton as GButton;
			if(btn!=null){
				GButton.globalDefaultButton  = btn;
			}
		}

		/// <summary>
		/// Tells the agent the focused G control lost focus. The field itself is kept so activation
		/// can restore it.
		/// </summary>
		protected override void OnLostFocus(EventArgs e)
		{
			IGControl control = FocusedControl;
			if(control!=null){
				this.containerAgent.UpdateActiveControl(control, null);
			}
			base.OnLostFocus (e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);
			if(containerAgent!=null){
				containerAgent.NotifyParentFontChanged(e);
			}
		}

		/// <summary>
		/// Anchor layout runs before dock layout. Both are skipped while layout is suspended,
		/// before the handle exists and while the form is minimized.
		/// </summary>
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged (e);
			if(!LayoutSuspended && IsHandleCreated && WindowState != FormWindowState.Minimized){
				PerformAnchorLayout();
				PerformDockLayout();
			}
		}

		/// <summary>
		/// The null check covers calls that arrive during base-class construction, before this
		/// constructor assigns the agent.
		/// </summary>
		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);
			if(this.containerAgent!=null){
				this.PerformDockLayout();
			}
		}

		#region AcceptButton
		/// <summary>
		/// Returns true only when the rectangle, in screen coordinates, is fully covered. It starts
		/// from the outermost parent's window, or this form's if it has no parent, and steps up the
		/// z-order with GW_HWNDPREV. Each visible window's rectangle is subtracted from a region
		/// built from controlRect, and an empty region at the end means nothing of the rectangle
		/// can be seen. A partly covered rectangle returns false.
		/// </summary>
		protected bool IsWindowObscured(Rectangle controlRect)
		{
			if(!IsHandleCreated || !Visible)
				return false;
			bool obscured = false;
			Win32NativeMethods.RECT lprect = new Win32NativeMethods.RECT(controlRect);
			Control top = this.Parent;
			if (top != null){
				while ((top.Parent != null)){
					top = top.Parent;
				}
			}
			using(Region obscuredRegion = new Region(Rectangle.FromLTRB(lprect.left, lprect.top, lprect.right, lprect.bottom))){
				IntPtr bottomHwnd, current = (top != null) ? top.Handle : Handle;
				while((bottomHwnd = Win32NativeMethods.GetWindow(new HandleRef(null, current), NativeMethods.GW_HWNDPREV)) != (IntPtr)0){
					// lprect is reused to receive each window's rectangle, since controlRect is
					// already held in the region.
					Win32NativeMethods.GetWindowRect(new HandleRef(null, bottomHwnd), ref lprect);
					Rectangle rectangle = Rectangle.FromLTRB(lprect.left, lprect.top, lprect.right, lprect.bottom);
					bool r = Win32NativeMethods.IsWindowVisible(new HandleRef(null, bottomHwnd));
					if (r) {
						obscuredRegion.Exclude(rectangle);
					}
					current = bottomHwnd;
				}
				using(Graphics g = this.CreateGraphics()){
					obscured = obscuredRegion.IsEmpty(g);
				}
			}
			return obscured;
		}

		/// <summary>
		/// When AcceptButton is not a WinForms Control, it is set aside while the base handler runs
		/// and put back afterwards. The form then repeats the system's snap-to-default-button
		/// behaviour itself for a G accept button.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			IButtonControl acceptButton = AcceptButton;
			if(!(acceptButton is Control)){
				AcceptButton = null;
				base.OnVisibleChanged (e);
				AcceptButton = acceptButton;
				if(IsHandleCreated && Visible && acceptButton is Ctrls.GControl){
					Ctrls.GControl defBtnCtrl = (Ctrls.GControl)acceptButton;
					bool moveCursorToCorner = false;
					// When the system setting asks for it, the cursor jumps to the button's
					// centre; for example an 80x24 button gives client point (40,12), which is
					// then converted to screen coordinates. Nothing moves if the button is fully
					// covered by other windows.
					if (Win32NativeMethods.SystemParametersInfo(NativeMethods.SPI_GETSNAPTODEFBUTTON, 0, ref moveCursorToCorner, 0)) {
						if (moveCursorToCorner) {
							Rectangle clientRect = defBtnCtrl.ClientRectangle;
							Point cursorLoc = new Point(clientRect.Left + clientRect.Width / 2, clientRect.Top + clientRect.Height / 2);
							cursorLoc = defBtnCtrl.PointToScreen(cursorLoc);
							clientRect = defBtnCtrl.RectangleToScreen(clientRect);
							if (!IsWindowObscured(clientRect)) {
								Cursor.Position = cursorLoc;
							}
						}
					}
				}
			}
			else{
				base.OnVisibleChanged (e);
			}
			// G children are told about the visibility change in every case.
			this.containerAgent.NotifyParentVisibleChanged(e);
		}
		#endregion

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged (e);
			this.containerAgent.NotifyParentEnabledChanged(e);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged (e);
			this.containerAgent.NotifyParentForeColorChanged(e);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged (e);
			this.containerAgent.NotifyParentBackColorChanged(e);
		}

		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter (e);
			this.Hot = true;
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave (e);
			currentTipControl = null;
			this.Hot = false;
		}

		/// <summary>
		/// Moves the G children by the scroll delta, since they are not moved as child windows
		/// would be. Step and jump events use OldValue minus NewValue; for example 100 to 120 gives
		/// -20, which shifts the children up 20. Thumb events use the last recorded position
		/// instead, so 50 to 80 gives -30.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll (se);
			switch(se.Type){
			case ScrollEventType.SmallDecrement:
			case ScrollEventType.SmallIncrement:
			case ScrollEventType.LargeDecrement:
			case ScrollEventType.LargeIncrement:
			case ScrollEventType.First:
			case ScrollEventType.Last:
				if(se.NewValue!=se.OldValue){
					if(se.ScrollOrientation == ScrollOrientation.HorizontalScroll){
						ScrollGControls(se.OldValue - se.NewValue, 0);
					}else{
						ScrollGControls(0, se.OldValue - se.NewValue);
					}
				}
				break;
			case ScrollEventType.ThumbPosition:
			case ScrollEventType.ThumbTrack:
				if(se.ScrollOrientation == ScrollOrientation.HorizontalScroll){
					ScrollGControls(lastScrollPos.X - se.NewValue, 0);
				}else{
					ScrollGControls(0, lastScrollPos.Y - se.NewValue);
				}
				break;
			}
			// The position is recorded for every event type, including ones the switch ignores
			// such as EndScroll.
			if(se.ScrollOrientation == ScrollOrientation.HorizontalScroll){
				lastScrollPos.X = se.NewValue;
			}
			else{
				lastScrollPos.Y = se.NewValue;
			}
		}

		/// <summary>
		/// Passes the smoothScroll setting to the agent; derived forms may override this to change
		/// how children follow the scroll.
		/// </summary>
		protected virtual void ScrollGControls(int dx, int dy)
		{
			this.containerAgent.ScrollBy(dx, dy, smoothScroll, true);
		}

		/// <summary>
		/// The skinned window is painted first, then the G controls on top of it.
		/// </summary>
		protected override void PaintWindow(SkinPaintEventArgs args)
		{
			base.PaintWindow(args);
			this.containerAgent.PaintControls(args);
		}

		/// <summary>
		/// Ignores bounds and clipRectangle and paints the whole window.
		/// </summary>
		public void PaintControl(SkinPaintEventArgs args, Rectangle bounds, Rectangle clipRectangle)
		{
			this.PaintWindow(args);
		}

		public void DispatchGControlMessage(ref Message m, ref bool handled)
		{
			this.containerAgent.WndProc(ref m, ref handled, ClientRectangle, false);
		}

		#region Message process
		/// <summary>
		/// Always false, so ScrollWindow always moves G children itself when asked to scroll
		/// children.
		/// </summary>
		static readonly bool virtualScroll = false;
		[DefaultValue(true)]
		public bool ShowToolTips{
			get{
				return showToolTips;
			}
			set{
				showToolTips = value;
			}
		}

		[DefaultValue(true)]
		public bool DoubleBuffered
		{
			get
			{
				return base.DoubleBuffered;
			}
			set
			{
				base.DoubleBuffered = value;
			}
		}

		[Category("Behavior")]
		public GToolTip ToolTip
		{
			get{
				if(toolTip==null){
					toolTip = new GToolTip();
					toolTip.TopLevelControl = this;
				}
				return toolTip;
			}
		}

		/// <summary>
		/// Sets the ordering rule used by dock layout; a change of value reruns dock layout at
		/// once.
		/// </summary>
		[Category("Layout"), DefaultValue(DockOrderRules.ZOrder)]
		public DockOrderRules DockRules
		{
			get{
				return this.dockRules;
			}
			set{
				if(value != this.dockRules){
					this.dockRules = value;
					PerformDockLayout();
				}
			}
		}
		/// <summary>
		/// Named Win32 constants used by IsWindowObscured and OnVisibleChanged.
		/// </summary>
		private static class NativeMethods{
			public const int GW_HWNDPREV = 3;
			public const int SPI_GETSNAPTODEFBUTTON = 0x005F;
		}
		/// <summary>
		/// Routes a message between the agent and the base form. WM_NCHITTEST goes to the base
		/// first so its hit code is in the result, then the agent may adjust it. WM_SETCURSOR with
		/// the wait cursor on is left to the base alone. Anything else is offered to the agent, and
		/// the base form sees it only if the agent did not handle it.
		/// </summary>
		protected void DefaultWndProc(ref Message m)
		{
			bool handled = false;
			
			int msg = m.Msg;
			if (msg != WM.SETCURSOR){
				if (msg == WM.NCHITTEST){
					base.WndProc(ref m);
					this.containerAgent.WndProc(ref m, ref handled, this.ClientRectangle, false);
					return;
				}
			}
			else{
				if (UseWaitCursor){
					base.WndProc(ref m);
					handled = true;
				}
			}
			if (!handled) {
				containerAgent.WndProc(ref m, ref handled, ClientRectangle, false);
			}
			if (!handled){
				base.WndProc(ref m);
			}
			else {
				// For these keyboard, left-button and IME messages the default window procedure
				// still runs after the agent handled them, and any active tooltip is hidden.
				switch (m.Msg)
				{
					case WM.SYSKEYDOWN:
					case WM.SYSKEYUP:
					case WM.SYSCHAR:
					case WM.SYSDEADCHAR:
					case WM.LBUTTONDOWN:
					case WM.LBUTTONUP:
					case WM.IME_SETCONTEXT:
						base.DefWndProc(ref m);
						if (this.toolTip != null && this.toolTip.Active && this.toolTip != null) {
							this.toolTip.Hide(this);
						}
						break;
				}
			}
		}

		/// <summary>
		/// The IME context is released with the window handle; the next IME call creates a new one
		/// through InitImeContext.
		/// </summary>
		protected override void DestroyHandle()
		{
			base.DestroyHandle();
			if(this.imeContext!=null){
				this.imeContext.Dispose();
				this.imeContext = null;
			}
		}

		/// <summary>
		/// A non-client left click cancels modal G state before normal handling. A WM_ACTIVATE with
		/// zero wParam, which is deactivation, saves the active WinForms control for OnActivated,
		/// as long as it can still be selected.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg){
			case WM.NCLBUTTONDOWN:
				DoSendCancelMode(null);
				DefaultWndProc(ref m);
				break;
			case WM.MOUSEWHEEL:
				WmMouseWheel(ref m);
				break;
			case WM.ACTIVATE:
				if ((int)m.WParam == 0){
					saveActivateControl = this.ActiveControl;
					if (saveActivateControl!=null && !saveActivateControl.CanSelect) {
						saveActivateControl = null;
					}
				}
				DefaultWndProc(ref m);
				break;
			default:
				DefaultWndProc(ref m);
				break;
			}
		}

		/// <summary>
		/// The agent sees the key first; Escape then cancels any modal G control.
		/// </summary>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			this.containerAgent.OnPreviewKeyDown(e);
			if (e.KeyCode == Keys.Escape) {
				DoSendCancelMode(null);
			}
			base.OnPreviewKeyDown(e);
		}

		/// <summary>
		/// Turns cues on and never back off: Tab shows focus cues and the Alt key shows keyboard
		/// cues, each followed by a repaint.
		/// </summary>
		private void ProcessCues(ref Message m)
		{
			Keys keys = (Keys) ((int) m.WParam);
			int msg = m.Msg;
			switch (msg){
				case WM.KEYDOWN:
					if (keys == Keys.Tab && !this.showFocusCues){
						this.showFocusCues = true;
						this.Invalidate();
					}
					break;

				case WM.SYSKEYDOWN:
					if ((keys == Keys.Menu) && !this.showKeyboardCues){
						this.showKeyboardCues = true;
						this.Invalidate();
					}
					break;
			}
		}

		/// <summary>
		/// For key and character messages, cues are updated and the focused G control may consume
		/// the message. Either a true return or a non-zero result stops the base processing.
		/// </summary>
		public override bool PreProcessMessage(ref Message m)
		{
			bool handled = false;
			switch (m.Msg){
				case WM.KEYDOWN:
				case WM.CHAR:
				case WM.SYSKEYDOWN:
				case WM.SYSCHAR:
					this.ProcessCues(ref m);
					IFocusableGControl currCtrl = this.focusedControl;
					if(currCtrl!=null){
						handled = currCtrl.PreProcessMessage(ref m);
						if (handled || m.Result != IntPtr.Zero) {
							return handled;
						}
					}
					break;
			}
			return base.PreProcessMessage(ref m);
		}

		/// <summary>
		/// Both input-key and input-char decisions belong to the focused G control when there is
		/// one.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			IFocusableGControl currCtrl = this.focusedControl;
			if(currCtrl!=null){
				return currCtrl.InvokeIsInputKey(keyData);
			}
			return base.IsInputKey (keyData);
		}

		protected override bool IsInputChar(char charCode)
		{
			IFocusableGControl currCtrl = this.focusedControl;
			if(currCtrl!=null){
				return currCtrl.InvokeIsInputChar(charCode);
			}
			return base.IsInputChar (charCode);
		}

		/// <summary>
		/// The focused G control gets the wheel first, as with keys, before normal routing through
		/// DefaultWndProc.
		/// </summary>
		private void WmMouseWheel(ref Message m)
		{
			IFocusableGControl currCtrl = this.focusedControl;
			if(currCtrl!=null){
				bool handled = currCtrl.PreProcessMessage(ref m);
				if (handled || m.Result != IntPtr.Zero) {
					return;
				}
			}
			DefaultWndProc(ref m);
		}

		/// <summary>
		/// Moves focus for Tab across both kinds of control. It tries the next WinForms control
		/// without wrapping, then the G controls with the agent's final flag false. On failure,
		/// with an active WinForms control it tries the agent with true and then WinForms with
		/// wrap; without one, the order is WinForms with wrap and then the agent with true. An MDI
		/// child or a form with no parent form finally tries WinForms from the start.
		/// </summary>
		protected override bool ProcessTabKey(bool forward)
		{
			Control active = this.ActiveControl;
			if(active!=null && SelectNextControl(active, forward, true, true, false)){
				return true;
			}
			// Drops the G focus without notifying the agent when the form itself does not hold
			// focus.
			if(!this.Focused){
				this.focusedControl = null;
			}
			if(GContainerAgent.ProcessTabKey(this, forward, false)){
				return true;
			}
			else{
				if(active!=null){
					if(GContainerAgent.ProcessTabKey(this, forward, true)){
						return true;
					}
					if(SelectNextControl(active, forward, true, true, true)){
						return true;
					}
				}
				else{
					if(SelectNextControl(active, forward, true, true, true)){
						return true;
					}
					if(GContainerAgent.ProcessTabKey(this, forward, true)){
						return true;
					}
				}
			}
			if (this.IsMdiChild || this.ParentForm == null){
				bool forwardCheck = SelectNextControl(null, forward, true, true, false);
				if(forwardCheck){
					return true;
				}
			}
			return false;
		}

		bool IControl.ProcessKeyPreview(ref Message m)
		{
			return this.ProcessKeyPreview(ref m);
		}

		bool IControl.ProcessCmdKey(ref Message m, Keys keyData)
		{
			return this.ProcessCmdKey(ref m, keyData);
		}

		bool IControl.ProcessDialogKey(Keys keyData)
		{
			return this.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// The agent gets first refusal. A plain Enter, with neither Ctrl nor Alt held (Shift may
		/// be down), clicks a G accept button. Everything else goes to the base form.
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (GContainerAgent.ProcessDialogKey(this, keyData)){
				return true;
			}
			if ((keyData & (Keys.Control | Keys.Alt)) == Keys.None){
				Keys key = keyData & Keys.KeyCode;
				if (key == Keys.Return){
					IButtonControl activeButton = AcceptButton;
					if (activeButton != null && activeButton is Ctrls.GControl){
						activeButton.PerformClick();
						return true;
					}
				}
			}
			return base.ProcessDialogKey(keyData);
		}

		bool IControl.ProcessDialogChar(char charCode)
		{
			return this.ProcessDialogChar(charCode);
		}

		/// <summary>
		/// parentPreview selects between ProcessKeyMessage and ProcessKeyEventArgs.
		/// </summary>
		bool IControl.ProcessKeyMessage(ref Message m, bool parentPreview)
		{
			if(parentPreview){
				return this.ProcessKeyMessage(ref m);
			}
			else{
				return this.ProcessKeyEventArgs(ref m);
			}
		}
		#endregion

		/// <summary>
		/// In each drag handler the agent may claim the event for a G control, in which case the
		/// form's own drag event is not raised.
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			if(this.containerAgent.OnDragEnter(drgevent)){
				return;
			}
			base.OnDragEnter (drgevent);
		}

		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			if(this.containerAgent.OnDragOver(drgevent)){
				return;
			}
			base.OnDragOver (drgevent);
		}

		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if(this.containerAgent.OnDragDrop(drgevent)){
				return;
			}
			base.OnDragDrop (drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			if(this.containerAgent.OnDragLeave(e)){
				return;
			}
			base.OnDragLeave (e);
		}

		/// <summary>
		/// A directed selection first moves focus to the first G control in the given direction,
		/// then runs the base selection.
		/// </summary>
		protected override void Select(bool directed, bool forward)
		{
			if(directed){
				GContainerAgent.SelectNextControl(this, null, forward, false, true);
			}
			base.Select (directed, forward);
		}

		/// <summary>
		/// Clamps newBounds in place to the minimum size, then the maximum; a zero in either
		/// dimension means no limit. Example: minimum 200x0 and maximum 800x600 turn 100x700 into
		/// 200x600. Because the maximum is applied last, it wins if it is smaller than the minimum.
		/// </summary>
		public void ApplyBoundsConstrains(ref Rectangle newBounds)
		{
			Size minSize = this.MinimumSize;
			if(minSize!=Size.Empty){
				if(minSize.Width>0){
					newBounds.Width = Math.Max(newBounds.Width, minSize.Width);
				}
				if(minSize.Height>0){
					newBounds.Height = Math.Max(newBounds.Height, minSize.Height);
				}
			}			
			Size maxSize = this.MaximumSize;
			if(maxSize!=Size.Empty){
				if(maxSize.Width>0){
					newBounds.Width = Math.Min(newBounds.Width, maxSize.Width);
				}
				if(maxSize.Height>0){
					newBounds.Height = Math.Min(newBounds.Height, maxSize.Height);
				}
			}
		}

		#region Scale
		void IControl.Scale(SizeF includedFactor, SizeF excludedFactor, IControl requestingControl)
		{
			this.Scale(includedFactor);
		}

		void IControl.UpdateBounds()
		{
			this.UpdateBounds();
		}

		/// <summary>
		/// Scales the form, then the G children by the factor the client area really achieved.
		/// Example: old client width 400 with factor 1.5 expects 600; if the form only reached 560,
		/// the width factor becomes 1.4. Children are not scaled when both factors end up at 1. The
		/// layout suspension here uses this class's counter, so anchor and dock layout run once at
		/// ResumeLayout.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			SuspendLayout();
			try{
				Size oldClientSize = ClientSize;
				base.ScaleControl (factor, specified);
				Size clientSize = ClientSize;
				if(oldClientSize.Width!=0 && clientSize.Width<Math.Round(oldClientSize.Width*factor.Width)){
					factor.Width = (float)clientSize.Width/(float)oldClientSize.Width;
				}
				if(oldClientSize.Height!=0 && clientSize.Height<Math.Round(oldClientSize.Height*factor.Height)){
					factor.Height = (float)clientSize.Height/(float)oldClientSize.Height;
				}
				if(factor.Width!=1f || factor.Height!=1f){
					this.containerAgent.Scale(factor, SizeF.Empty, null);
				}
			}
			finally{
				ResumeLayout();
			}
		}
		#endregion


		#region Behavior
		[Category("Behavior"), DefaultValue(false)]
		public bool SmoothScroll {
			get {
				return this.smoothScroll;
			}
			set {
				this.smoothScroll = value;
			}
		}

		[Category("Behavior"), DefaultValue(false), Browsable(false)]
		public bool VirtualScroll
		{
			get{
				return virtualScroll;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Hot
		{
			get{
				return this.hot;
			}
			set{
				this.hot = value;
			}
		}
		#endregion

		/// <summary>
		/// False once disposal has started; all SafeInvoke and SafeBeginInvoke calls check it.
		/// </summary>
		[Browsable(false)]
		public bool CanInvoke
		{
			get{
				if(this.Disposing || this.IsDisposed){
					return false;
				}
				return true;
			}
		}

		bool IControl.CanEnableIme
		{
			get
			{
				return this.CanEnableIme;
			}
		}
		#region IControl Members
		/// <summary>
		/// Reading Handle creates the window if it does not exist yet.
		/// </summary>
		public WindowsGraphics CreateWinGraphics()
		{
			return WindowsGraphics.FromHwnd(this.Handle);
		}

		IComponent IControl.Parent
		{
			get
			{
				return Parent;
			}
			set
			{
				Parent = (Control)value;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GControlCollection GControls {
			get {
				return this.containerAgent.GControls;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		IGControlCollection IGControlContainer.GControls
		{
			get
			{
				return GControls;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		IGControlCollection IGControlContainer.NCGControls
		{
			get
			{
				return NCGControls;
			}
		}

		/// <summary>
		/// Returns null; the form keeps no non-client G controls.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GControlCollection NCGControls
		{
			get
			{
				return null;
			}
		}

		[Browsable(false)]
		public bool IsFocusContainer
		{
			get{
				return true;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGToolTipControl CurrentTipControl
		{
			get{
				return this.currentTipControl;
			}
			set{
				if(value!=currentTipControl){
					currentTipControl = value;
				}
			}
		}

		/// <summary>
		/// Ignores a repeated value. A non-null value clears the WinForms ActiveControl and the
		/// saved control, and it must be an IFocusableGControl or the cast throws. The new control
		/// is scrolled into view, and the agent is notified of the old and new values unless the
		/// form is disposed.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGControl FocusedControl {
			get {
				return this.focusedControl;
			}
			set {
				if(value!=this.focusedControl){
					IFocusableGControl oldValue = this.focusedControl;
					if(value!=null){
						ActiveControl = null;
						this.saveActivateControl = null;
					}
					this.focusedControl = (IFocusableGControl)value;
					this.containerAgent.ScrollActiveControlIntoView(true);
					if(!IsDisposed){
						this.containerAgent.UpdateActiveControl(oldValue, focusedControl);
					}
				}
			}
		}

		/// <summary>
		/// Backed by a static field of GControl, so capture is shared by all forms; a value that is
		/// not a GControl is stored as null.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGControl CapturedControl {
			get{
				return GControl.captured;
			}
			set{
				GControl.captured = value as GControl;
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGControl ModalingControl {
			get{
				return modelControl;
			}
			set{
				if(value!=modelControl){
					modelControl = (IFocusableGControl)value;
				}
			}
		}

		void IControl.NotifyPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			this.OnPreviewKeyDown(e);
		}

		bool IControl.DesignMode
		{
			get{
				return DesignMode;
			}
		}

		System.Windows.Forms.Control IGControlTopContainer.FindControl()
		{
			return this;
		}

		Form IGControlTopContainer.FindForm()
		{
			return this;
		}

		void IControl.PerformBase(ref Message m)
		{
			this.DefWndProc(ref m);
		}

		void IControl.Perform(ref Message m)
		{
			this.WndProc(ref m);
		}

		public void AdjustClientRect()
		{
		}

		/// <summary>
		/// Converts by subtracting Left and Top only; for example with the form at (100,50),
		/// (120,70) becomes (20,20). Window and client points are treated as the same.
		/// </summary>
		Point IControl.ParentToClient(Point pt)
		{
			pt.Offset(-Left, -Top);
			return pt;
		}

		Point IControl.PointToParent(Point pt)
		{
			pt.Offset(Location);
			return pt;
		}

		Point IControl.WindowToClient(Point pt)
		{
			return pt;
		}

		Point IControl.ClientToWindow(Point pt)
		{
			return pt;
		}
		#endregion

		#region Layout
		[Browsable(false)]
		public bool LayoutSuspended
		{
			get{
				return this.layoutSuspendCount>0;
			}
		}

		/// <summary>
		/// These hide Control's layout methods rather than override them, so the counter moves only
		/// when they are called through a GHostForm reference.
		/// </summary>
		public void SuspendLayout()
		{
			this.layoutSuspendCount ++;
			base.SuspendLayout();
		}

		public void ResumeLayout()
		{
			ResumeLayout(true);
		}

		/// <summary>
		/// The base resumes first, then the counter drops. Only when it reaches zero does the form
		/// run anchor and dock layout, or refresh the anchor rules without moving anything when
		/// performLayout is false, and then repaint.
		/// </summary>
		public void ResumeLayout(bool performLayout)
		{
			base.ResumeLayout (performLayout);
			if(this.layoutSuspendCount>0){
				this.layoutSuspendCount--;
				if(this.layoutSuspendCount==0){
					if(performLayout){
						this.PerformAnchorLayout();
						this.PerformDockLayout();
					}
					else{
						this.containerAgent.UpdateControlsAnchorRules();
					}
					this.Invalidate();
				}
			}
		}

		/// <summary>
		/// Raises the counter while the agent moves anchored children, so dock layout and
		/// client-size layout triggered in the middle are skipped; the finally block restores the
		/// count even if the agent throws.
		/// </summary>
		public void PerformAnchorLayout()
		{
			if(!LayoutSuspended){
				layoutSuspendCount++;
				try{
					this.containerAgent.PerformAnchorLayout();
				}
				finally{
					layoutSuspendCount--;
				}
			}
		}

		public void PerformDockLayout()
		{
			if(!LayoutSuspended)
				this.containerAgent.PerformDockLayout(dockRules);
		}

		/// <summary>
		/// Only a docked child, or a forced request, reruns dock layout.
		/// </summary>
		public void RequestReLayout(IGControl childControl, bool force)
		{
			if(force || childControl.Dock!=DockStyle.None){
				this.PerformDockLayout();
			}
		}
		#endregion

		#region Events

		void IGControlContainer.OnGControlAdding(GControlEventArgs e)
		{
			OnGControlAdding(e);
		}
		
		void IGControlContainer.OnGControlAdded(GControlEventArgs e)
		{
			OnGControlAdded(e);
		}
		
		void IGControlContainer.OnGControlRemoving(GControlEventArgs e)
		{
			OnGControlRemoving(e);
		}
		
		void IGControlContainer.OnGControlRemoved(GControlEventArgs e)
		{
			OnGControlRemoved(e);
		}
		
		void IGControlContainer.OnGControlZOrderChanged(EventArgs e)
		{
			OnGControlZOrderChanged(e);
		}
		
		void IGControlContainer.OnFormClosing(FormClosingEventArgs e)
		{
			OnFormClosing(e);
		}
		
		void IGControlContainer.OnFormClosed(FormClosedEventArgs e)
		{
			OnFormClosed(e);
		}

		/// <summary>
		/// The agent handles closing first and may cancel it; the FormClosing event is raised only
		/// when nothing cancelled.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			containerAgent.OnFormClosing(e);
			if(!e.Cancel){
				base.OnFormClosing(e);
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			containerAgent.OnFormClosed(e);
			base.OnFormClosed(e);
		}

		protected virtual void OnGControlAdding(GControlEventArgs e)
		{

		}

		/// <summary>
		/// Dock layout is redone and the form repainted, then subscribers are called from the
		/// Events list under GControl's shared key.
		/// </summary>
		protected virtual void OnGControlAdded(GControlEventArgs e)
		{
			if(!this.IsDisposed){
				this.PerformDockLayout();
				Invalidate();
			}
			GControlEventHandler ev = (GControlEventHandler)base.Events[GControl.EventGControlAdded];
			if(ev!=null) {
				ev(this, e);
			}
		}
		
		protected virtual void OnGControlRemoving(GControlEventArgs e)
		{

		}

		protected virtual void OnGControlRemoved(GControlEventArgs e)
		{
			if(!this.IsDisposed){
				this.PerformDockLayout();
				this.Invalidate();
			}
			GControlEventHandler ev = (GControlEventHandler)base.Events[GControl.EventGControlRemoved];
			if(ev!=null) {
				ev(this, e);
			}
		}

		protected virtual void OnGControlZOrderChanged(EventArgs e)
		{
			this.PerformDockLayout();
		}

		/// <summary>
		/// Both events store their handlers in the form's Events list under GControl's keys, and
		/// the OnGControlAdded and OnGControlRemoved methods raise them.
		/// </summary>
		[Category("Behavior"), Browsable(true), EditorBrowsable(EditorBrowsableState.Advanced)]
		public event GControlEventHandler GControlAdded{
			add{
				base.Events.AddHandler(GControl.EventGControlAdded, value);
			}
			remove{
				base.Events.RemoveHandler(GControl.EventGControlAdded, value);
			}
		}

		[Category("Behavior"), Browsable(true), EditorBrowsable(EditorBrowsableState.Advanced)]
		public event GControlEventHandler GControlRemoved {
			add {
				base.Events.AddHandler(GControl.EventGControlRemoved, value);
			}
			remove {
				base.Events.RemoveHandler(GControl.EventGControlRemoved, value);
			}
		}

		bool IControl.ShowFocusCues
		{
			get{
				return showFocusCues;
			}
		}
		
		bool IControl.ShowKeyboardCues
		{
			get{
				return showKeyboardCues;
			}
		}

		bool IGControlTopContainer.IsTransparencyForm
		{
			get
			{
				return AllowTransparency;
			}
		}
		
		/// <summary>
		/// Each DC taken from GetDC must be given back through ReleaseDC on the same window.
		/// </summary>
		IntPtr IGraphicContextControl.GetDC()
		{
			return Win32NativeMethods.GetDC(new HandleRef(this, Handle));
		}

		void IGraphicContextControl.ReleaseDC(IntPtr dc)
		{
			Win32NativeMethods.ReleaseDC(new HandleRef(this, Handle), new HandleRef(null, dc));
		}

		/// <summary>
		/// Scrolls part of the window. When children are to be scrolled, G controls are moved here
		/// by the same offset, for example (0,-20) moves each up 20, since they have no windows for
		/// ScrollWindowEx to move. The rectangles are converted to the native form and passed with
		/// the raw flags.
		/// </summary>
		public void ScrollWindow(Point offset, Rectangle scrollRect, Rectangle clipRect, 
		                         Rectangle updateRect, IntPtr hrgnUpdate, ScrollWindowFlags flags)
		{
			if((flags & ScrollWindowFlags.ScrollChildren)==ScrollWindowFlags.ScrollChildren && VirtualScroll==false){
				foreach(GControl child in GControls){
					child.OffsetBy(offset.X, offset.Y);
				}
			}
			Win32NativeMethods.COMRECT scrollArea = Win32NativeMethods.COMRECT.FromXYWH(scrollRect.X, scrollRect.Y, scrollRect.Width, scrollRect.Height);
			Win32NativeMethods.COMRECT clipArea = Win32NativeMethods.COMRECT.FromXYWH(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
			Win32NativeMethods.COMRECT updateArea = Win32NativeMethods.COMRECT.FromXYWH(updateRect.X, updateRect.Y, updateRect.Width, updateRect.Height);
			Win32NativeMethods.ScrollWindowEx(new HandleRef(this, Handle), offset.X, offset.Y, scrollArea, clipArea, 
			                                hrgnUpdate, updateArea, (int)flags);
		}

		#region ICaretHostControl Members
		/// <summary>
		/// Caret calls on the form's window do nothing and return false until the handle exists;
		/// GetCaretPos reads the position regardless.
		/// </summary>
		bool ICaretHostControl.CreateCaret(IControl control, IntPtr hbmp, Size caretSize)
		{
			return IsHandleCreated && Win32NativeMethods.CreateCaret(new HandleRef(this, Handle), new HandleRef(null, hbmp), caretSize.Width, caretSize.Height);
		}

		bool ICaretHostControl.ShowCaret(IControl control, bool fShow)
		{
			bool retVal = false;
			if(IsHandleCreated){
				if(fShow){
					retVal = Win32NativeMethods.ShowCaret(new HandleRef(this, Handle));
				}
				else{
					retVal = Win32NativeMethods.HideCaret(new HandleRef(this, Handle));
				}
			}
			return retVal;
		}

		bool ICaretHostControl.SetCaretPos(IControl control, Point pt)
		{
			return IsHandleCreated && Win32NativeMethods.SetCaretPos(pt.X, pt.Y);
		}

		Point ICaretHostControl.GetCaretPos()
		{
			Point pt = new Point();
			Win32NativeMethods.GetCaretPos(out pt);
			return pt;
		}
		#endregion

		/// <summary>
		/// Sends WM_CANCELMODE to the form's own window and then tells a visible modal G control to
		/// cancel. Non-client clicks, Escape and mouse-down all lead here.
		/// </summary>
		private void DoSendCancelMode(GControl sender)
		{
			Win32NativeMethods.SendMessage(new HandleRef(this, Handle), WM.CANCELMODE, 0, 0);
			IFocusableGControl control = this.modelControl;
			if(control!=null && control.Visible){
				control.DoCancelMode(sender);
			}
		}

		void IGControlTopContainer.SendCancelMode(GControl sender)
		{
			DoSendCancelMode(sender);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			DoSendCancelMode(null);
		}

		/// <summary>
		/// Acts only when the sender is the current tip control. The tip area is cleared and the
		/// closed notification is sent if a tip had been armed for it. OnToolTipChanged below does
		/// the same but hides the window only when it is visible.
		/// </summary>
		void IGToolTipContainer.OnControlCloseToolTip(IGToolTipControl sender)
		{
			IGToolTipControl control = this.currentTipControl;
			if(control==sender){
				tipCursorRect = Rectangle.Empty;
				this.currentTipControl = null;
				if(control!=null && tipingControl == control){
					tipingControl = null;
					control.InvokeToolTipClosed(EventArgs.Empty);
				}
				if(toolTip!=null){
					toolTip.Hide(this);
				}
			}
		}

		void IGToolTipContainer.OnToolTipChanged(IGToolTipControl sender)
		{
			IGToolTipControl control = currentTipControl;
			if(control==sender){
				tipCursorRect = Rectangle.Empty;
				currentTipControl = null;
				if(control!=null && tipingControl == control){
					tipingControl = null;
					control.InvokeToolTipClosed(EventArgs.Empty);
				}
				if(toolTip!=null && toolTip.Visible){
					toolTip.Hide(this);
				}
			}
		}

		/// <summary>
		/// A new candidate is taken only while tooltips are enabled.
		/// </summary>
		void IGToolTipContainer.OnControlMouseEnter(IGToolTipControl enterControl)
		{
			IGToolTipControl control = currentTipControl;
			if(control!=enterControl && showToolTips){
				currentTipControl = enterControl;
			}
		}

		/// <summary>
		/// Resets tip state when the leaving control is the current one, is null, or contains the
		/// current one. Afterwards the nearest hot control, starting with the leaving control
		/// itself, becomes the candidate if there is one.
		/// </summary>
		void IGToolTipContainer.OnControlMouseLeave(IGToolTipControl leaveControl)
		{			
			IGToolTipControl control = currentTipControl;
			if(leaveControl == control || leaveControl==null || leaveControl.IsDescendant(control)){
				tipCursorRect = Rectangle.Empty;
				currentTipControl = null;
				if(control!=null && tipingControl == control){
					tipingControl = null;
					control.InvokeToolTipClosed(EventArgs.Empty);
				}
				if(toolTip!=null){
					toolTip.Hide(this);
				}
			}
			IGToolTipControl parentHot = FindParentHotControl(leaveControl) as IGToolTipControl;
			if(parentHot!=null){
				currentTipControl = parentHot;
			}
		}

		/// <summary>
		/// Walks up the Parent chain, starting with the control itself, to the first control whose
		/// Hot flag is set.
		/// </summary>
		private IGControl FindParentHotControl(IGControl control)
		{
			while(control!=null && !control.Hot){
				control = control.Parent as IGControl;
			}
			return control;
		}

		/// <summary>
		/// Both tests walk the Parent chain through IControl; neither counts a control as its own
		/// ancestor or descendant.
		/// </summary>
		public bool IsAncestor(IControl ancestor)
		{
			if(ancestor!=null){
				for(IControl control = Parent as IControl; control!=null; control = control.Parent as IControl){
					if(control==ancestor){
						return true;
					}
				}
			}
			return false;
		}

		public bool IsDescendant(IControl descendant)
		{
			if(descendant==null){
				return false;
			}
			for(IControl control = descendant.Parent as IControl; control!=null; control = control.Parent as IControl){
				if(control==this){
					return true;
				}
			}
			return false;
		}

		#endregion

		#region IIMEContext Members
		/// <summary>
		/// Creates the IME context on first use; every IME method below calls this first.
		/// </summary>
		public void InitImeContext()
		{
			if(this.imeContext==null){
				this.imeContext = new GImeContext(this);
			}
		}

		/// <summary>
		/// The flag blocks reentrant calls made while the status is being set.
		/// </summary>
		public void SetImeStatus(System.Windows.Forms.ImeMode imeMode)
		{
			InitImeContext();
			if(!settingImeStatus){
				try{
					settingImeStatus = true;
					this.imeContext.SetImeStatus(imeMode);
				}
				finally{
					settingImeStatus = false;
				}
			}
		}

		public void SetOpenStatus(bool open)
		{
			InitImeContext();
			this.imeContext.SetOpenStatus(open);
		}

		public ImeMode GetImeMode()
		{
			InitImeContext();
			return this.imeContext.GetImeMode();
		}

		[Browsable(false)]
		public IntPtr HIMC
		{
			get{
				InitImeContext();
				return this.imeContext.HIMC;
			}
		}
		#endregion

		Point IGScrollableContainer.AutoScrollPosition
		{
			get
			{
				return AutoScrollPosition;
			}
			set
			{
				AutoScrollPosition = value;
			}
		}

		Size IGScrollableContainer.AutoScrollMinSize
		{
			get
			{
				return AutoScrollMinSize;
			}
			set
			{
				AutoScrollMinSize = value;
			}
		}

		SizeF IGControlTopContainer.CurrentAutoScaleDimensions
		{
			get
			{
				return CurrentAutoScaleDimensions;
			}
		}

		SizeF IGControlTopContainer.AutoScaleDimensions
		{
			get
			{
				return AutoScaleDimensions;
			}
			set
			{
				AutoScaleDimensions = value;
			}
		}

		AutoScaleMode IGControlTopContainer.AutoScaleMode
		{
			get
			{
				return AutoScaleMode;
			}
			set
			{
				AutoScaleMode = value;
			}
		}

		/// <summary>
		/// Each explicit IControl property and method from here on forwards to the inherited
		/// Control or Form member of the same name.
		/// </summary>
		string IControl.Name
		{
			get
			{
				return Name;
			}
			set
			{
				Name = value;
			}
		}

		ImeMode IControl.ImeMode
		{
			get
			{
				return ImeMode;
			}
			set
			{
				ImeMode = value;
			}
		}

		int IControl.TabIndex
		{
			get
			{
				return TabIndex;
			}
			set
			{
				TabIndex = value;
			}
		}

		bool IControl.Visible
		{
			get
			{
				return Visible;
			}
			set
			{
				Visible = value;
			}
		}

		bool IControl.Enabled
		{
			get
			{
				return Enabled;
			}
			set{
				Enabled = value;
			}
		}

		bool IControl.Created
		{
			get
			{
				return Created;
			}
		}

		bool IControl.Disposing
		{
			get
			{
				return Disposing;
			}
		}

		bool IControl.IsDisposed
		{
			get
			{
				return IsDisposed;
			}
		}

		bool IControl.IsMirrored
		{
			get
			{
				return IsMirrored;
			}
		}

		bool IControl.IsHandleCreated
		{
			get
			{
				return IsHandleCreated;
			}
		}

		bool IControl.Capture
		{
			get
			{
				return Capture;
			}
			set
			{
				Capture = value;
			}
		}

		bool IControl.CanSelect
		{
			get
			{
				return CanSelect;
			}
		}

		bool IControl.CanFocus
		{
			get
			{
				return CanFocus;
			}
		}

		bool IControl.TabStop
		{
			get
			{
				return TabStop;
			}
			set
			{
				TabStop = value;
			}
		}

		bool IControl.UseWaitCursor
		{
			get
			{
				return UseWaitCursor;
			}
			set{
				UseWaitCursor = value;
			}
		}

		Rectangle IControl.ClientRectangle
		{
			get
			{
				return ClientRectangle;
			}
		}

		Point IControl.Location
		{
			get
			{
				return Location;
			}
			set
			{
				Location = value;
			}
		}

		Size IControl.Size
		{
			get
			{
				return Size;
			}
			set{
				Size = value;
			}
		}

		int IControl.Left
		{
			get
			{
				return Left;
			}
			set{
				Left = value;
			}
		}

		int IControl.Top
		{
			get
			{
				return Top;
			}
			set{
				Top = value;
			}
		}

		int IControl.Right
		{
			get
			{
				return Right;
			}
		}

		int IControl.Bottom
		{
			get
			{
				return Bottom;
			}
		}

		int IControl.Width
		{
			get
			{
				return Width;
			}
			set{
				Width = value;
			}
		}

		int IControl.Height
		{
			get
			{
				return Height;
			}
			set
			{
				Height = value;
			}
		}

		Padding IControl.Padding
		{
			get
			{
				return Padding;
			}
			set
			{
				Padding = value;
			}
		}

		Padding IControl.Margin
		{
			get
			{
				return Margin;
			}
			set
			{
				Margin = value;
			}
		}

		void IControl.CreateControl()
		{
			base.CreateControl();
		}

		void IControl.SetBounds(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBounds(x, y, width, height, specified);
		}

		void IControl.Show()
		{
			base.Show();
		}

		void IControl.Hide()
		{
			Hide();
		}

		void IControl.BringToFront()
		{
			BringToFront();
		}

		void IControl.SendToBack()
		{
			SendToBack();
		}

		void IControl.Invalidate()
		{
			base.Invalidate();
		}

		void IControl.Invalidate(Rectangle rectangle)
		{
			base.Invalidate(rectangle);
		}

		void IControl.Update()
		{
			Update();
		}

		bool IControl.Focus()
		{
			return Focus();
		}

		void IControl.Select()
		{
			Select();
		}

		Point IControl.PointToScreen(Point p)
		{
			return PointToScreen(p);
		}

		Point IControl.PointToClient(Point p)
		{
			return PointToClient(p);
		}

		Rectangle IControl.RectangleToScreen(Rectangle r)
		{
			return RectangleToScreen(r);
		}

		Rectangle IControl.RectangleToClient(Rectangle r)
		{
			return RectangleToClient(r);
		}

		DragDropEffects IControl.DoDragDrop(object data, DragDropEffects allowedEffects)
		{
			return DoDragDrop(data, allowedEffects);
		}

		/// <summary>
		/// Each IControlEvents event attaches to and detaches from the inherited Control event of
		/// the same name.
		/// </summary>
		event EventHandler IControlEvents.LocationChanged
		{
			add
			{
				LocationChanged += value;
			}
			remove
			{
				LocationChanged -= value;
			}
		}

		event EventHandler IControlEvents.SizeChanged
		{
			add
			{
				SizeChanged += value;
			}
			remove
			{
				SizeChanged -= value;
			}
		}

		event EventHandler IControlEvents.ClientSizeChanged
		{
			add
			{
				ClientSizeChanged += value;
			}
			remove
			{
				ClientSizeChanged -= value;
			}
		}

		event EventHandler IControlEvents.ParentChanged
		{
			add
			{
				ParentChanged += value;
			}
			remove
			{
				ParentChanged -= value;
			}
		}

		event EventHandler IControlEvents.VisibleChanged
		{
			add
			{
				VisibleChanged += value;
			}
			remove
			{
				VisibleChanged -= value;
			}
		}

		event EventHandler IControlEvents.EnabledChanged
		{
			add
			{
				EnabledChanged += value;
			}
			remove
			{
				EnabledChanged -= value;
			}
		}

		event EventHandler IControlEvents.FontChanged
		{
			add
			{
				FontChanged += value;
			}
			remove
			{
				FontChanged -= value;
			}
		}

		event EventHandler IControlEvents.ForeColorChanged
		{
			add
			{
				ForeColorChanged += value;
			}
			remove
			{
				ForeColorChanged -= value;
			}
		}

		event EventHandler IControlEvents.BackColorChanged
		{
			add
			{
				BackColorChanged += value;
			}
			remove
			{
				BackColorChanged -= value;
			}
		}

		event EventHandler IControlEvents.DockChanged
		{
			add
			{
				DockChanged += value;
			}
			remove
			{
				DockChanged -= value;
			}
		}

		event EventHandler IControlEvents.CursorChanged
		{
			add
			{
				CursorChanged += value;
			}
			remove
			{
				CursorChanged -= value;
			}
		}

		event EventHandler IControlEvents.TabIndexChanged
		{
			add
			{
				TabIndexChanged += value;
			}
			remove
			{
				TabIndexChanged -= value;
			}
		}

		event EventHandler IControlEvents.TabStopChanged
		{
			add
			{
				TabStopChanged += value;
			}
			remove
			{
				TabStopChanged -= value;
			}
		}

		event EventHandler IControlEvents.PaddingChanged
		{
			add
			{
				PaddingChanged += value;
			}
			remove
			{
				PaddingChanged -= value;
			}
		}

		event EventHandler IControlEvents.MarginChanged
		{
			add
			{
				MarginChanged += value;
			}
			remove
			{
				MarginChanged -= value;
			}
		}

		event EventHandler IControlEvents.AutoSizeChanged
		{
			add
			{
				AutoSizeChanged += value;
			}
			remove
			{
				AutoSizeChanged -= value;
			}
		}

		event EventHandler IControlEvents.TextChanged
		{
			add
			{
				TextChanged += value;
			}
			remove
			{
				TextChanged -= value;
			}
		}

		event EventHandler IControlEvents.GotFocus
		{
			add
			{
				GotFocus += value;
			}
			remove
			{
				GotFocus -= value;
			}
		}

		event EventHandler IControlEvents.LostFocus
		{
			add
			{
				LostFocus += value;
			}
			remove
			{
				LostFocus -= value;
			}
		}

		event EventHandler IControlEvents.Enter
		{
			add
			{
				Enter += value;
			}
			remove
			{
				Enter -= value;
			}
		}

		event EventHandler IControlEvents.Leave
		{
			add
			{
				Leave += value;
			}
			remove
			{
				Leave -= value;
			}
		}

		event EventHandler IControlEvents.Click
		{
			add
			{
				Click += value;
			}
			remove
			{
				Click -= value;
			}
		}

		event EventHandler IControlEvents.DoubleClick
		{
			add
			{
				DoubleClick += value;
			}
			remove
			{
				DoubleClick -= value;
			}
		}

		event MouseEventHandler IControlEvents.MouseDoubleClick
		{
			add
			{
				MouseDoubleClick += value;
			}
			remove
			{
				MouseDoubleClick -= value;
			}
		}

		event MouseEventHandler IControlEvents.MouseDown
		{
			add
			{
				MouseDown += value;
			}
			remove
			{
				MouseDown -= value;
			}
		}

		event MouseEventHandler IControlEvents.MouseMove
		{
			add
			{
				MouseMove += value;
			}
			remove
			{
				MouseMove -= value;
			}
		}

		event MouseEventHandler IControlEvents.MouseUp
		{
			add
			{
				MouseUp += value;
			}
			remove
			{
				MouseUp -= value;
			}
		}

		event MouseEventHandler IControlEvents.MouseWheel
		{
			add
			{
				MouseWheel += value;
			}
			remove
			{
				MouseWheel -= value;
			}
		}

		event EventHandler IControlEvents.MouseEnter
		{
			add
			{
				MouseEnter += value;
			}
			remove
			{
				MouseEnter -= value;
			}
		}

		event EventHandler IControlEvents.MouseLeave
		{
			add
			{
				MouseLeave += value;
			}
			remove
			{
				MouseLeave -= value;
			}
		}

		event EventHandler IControlEvents.MouseCaptureChanged
		{
			add
			{
				MouseCaptureChanged += value;
			}
			remove
			{
				MouseCaptureChanged -= value;
			}
		}

		event PreviewKeyDownEventHandler IControlEvents.PreviewKeyDown
		{
			add
			{
				PreviewKeyDown += value;
			}
			remove
			{
				PreviewKeyDown -= value;
			}
		}

		event KeyEventHandler IControlEvents.KeyDown
		{
			add
			{
				KeyDown += value;
			}
			remove
			{
				KeyDown -= value;
			}
		}

		event KeyPressEventHandler IControlEvents.KeyPress
		{
			add
			{
				KeyPress += value;
			}
			remove
			{
				KeyPress -= value;
			}
		}

		event KeyEventHandler IControlEvents.KeyUp
		{
			add
			{
				KeyUp += value;
			}
			remove
			{
				KeyUp -= value;
			}
		}

		event InvalidateEventHandler IControlEvents.Invalidated
		{
			add
			{
				Invalidated += value;
			}
			remove
			{
				Invalidated -= value;
			}
		}

		event PaintEventHandler IControlEvents.Paint
		{
			add
			{
				Paint += value;
			}
			remove
			{
				Paint -= value;
			}
		}

		event DragEventHandler IControlEvents.DragEnter
		{
			add
			{
				DragEnter += value;
			}
			remove
			{
				DragEnter -= value;
			}
		}

		event DragEventHandler IControlEvents.DragOver
		{
			add
			{
				DragOver += value;
			}
			remove
			{
				DragOver -= value;
			}
		}

		event DragEventHandler IControlEvents.DragDrop
		{
			add
			{
				DragDrop += value;
			}
			remove
			{
				DragDrop -= value;
			}
		}

		event EventHandler IControlEvents.DragLeave
		{
			add
			{
				DragLeave += value;
			}
			remove
			{
				DragLeave -= value;
			}
		}

		event GiveFeedbackEventHandler IControlEvents.GiveFeedback
		{
			add
			{
				GiveFeedback += value;
			}
			remove
			{
				GiveFeedback -= value;
			}
		}

		event QueryContinueDragEventHandler IControlEvents.QueryContinueDrag
		{
			add
			{
				QueryContinueDrag += value;
			}
			remove
			{
				QueryContinueDrag -= value;
			}
		}

		event UICuesEventHandler IControlEvents.ChangeUICues
		{
			add
			{
				ChangeUICues += value;
			}
			remove
			{
				ChangeUICues -= value;
			}
		}

		System.Drawing.Graphics IGraphicContextControl.CreateGraphics()
		{
			return CreateGraphics();
		}
	}
}
