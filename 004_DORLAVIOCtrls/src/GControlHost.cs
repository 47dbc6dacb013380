/*
 * A WinForms user control that hosts lightweight windowless child controls and gives them one real
 * window for painting, input, focus, tooltips, carets and IME. Child bookkeeping, hit testing,
 * child painting, message routing, layout and scrolling are delegated to a GContainerAgent created
 * in the constructor and dropped in Dispose. Window messages pass through WndProc, where painting,
 * erase and colour messages are answered directly and the rest go to DefaultWndProc, which lets
 * the agent handle them before the base class. Keyboard input is offered first to the child held
 * in focusedControl. Tooltips run on a shared state of currentTipControl, tipingControl and
 * tipCursorRect, fed by child enter/leave notifications, armed on Application.Idle and shown by a
 * timer tick. Layout calls are gated by a suspend counter that SuspendLayout and ResumeLayout
 * keep.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Drawing.Design;
using System.Drawing.Text;
using System.Reflection;
using DORLAVIO.Threading;
using Microsoft.Win32;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Base class for GdiObject, include gdi graphics controls and container
	/// </summary>
	[DesignerCategory("UserControl")]
	[ToolboxBitmap(typeof(System.Windows.Forms.UserControl))]
	[ToolboxItem(true)]
	[Designer("DORLAVIO.Ctrls.Design.GControlHostDocumentDesigner, DORLAVIO.Ctrls.Design",typeof(System.ComponentModel.Design.IRootDesigner))]
	public class GControlHost : UserControl, DORLAVIO.Forms.IGdiPrintClientable, DORLAVIO.Forms.ICtlColorContainer, IGControlContainer, IGScrollableContainer, IGControlContainerEvents, DORLAVIO.Engine.ISkinControl, IGControlTopContainer, IGraphicContextControl, IGToolTipContainer, ICaretHostControl, IImeContext, DORLAVIO.Localization.ILocalizationContainer 
	{
		/// <summary>
		/// Keys into the Events list for the LanguageChanged and CustomComponentLanguage events;
		/// they are static, so every instance stores its handlers under the same two keys.
		/// </summary>
		private static readonly object EventLanguageChanged = new object();
		private static readonly object EventCustomComponentLanguage = new object();

		#region  WUL默认构造函数需要, 初始化一些类
		/// <summary>
		/// construction
		/// </summary>
		public GControlHost():base()
		{
			DORLAVIO.Threading.Dispatcher _dispatcher = DORLAVIO.Threading.Dispatcher.CurrentDispatcher;
			// The agent is created before the style and AutoScroll assignments below, because
			// handlers such as OnClientSizeChanged and PerformDockLayout reach into it and most
			// overrides here use it without a null check.
			containerAgent = new GContainerAgent(this);
			this.skinHelper = new DORLAVIO.Forms.ControlSkinHelper(this);
			// Selectable lets the host take keyboard focus so it can forward keys to its focused
			// child; AllPaintingInWmPaint pairs with WndProc answering WM_ERASEBKGND, so the
			// background is drawn only inside the paint pass.
			this.SetStyle(ControlStyles.Selectable | ControlStyles.AllPaintingInWmPaint|ControlStyles.OptimizedDoubleBuffer, true);
			this.TabStop = true;
			this.AutoScroll = false;
			this.DoubleBuffered = true;
			// Application.Idle is a static event, so the subscription keeps this instance
			// reachable until Dispose removes it; each idle pass is where a pending tooltip gets
			// armed.
			Application.Idle += new EventHandler(Application_Idle);
			// Any skin engine notification reaches OnSkinEngineNotify, which clears this control's
			// skin cache and rebroadcasts the change to the children.
			this._skinNotifIdx = DORLAVIO.Engine.SkinEngine.RegisterNotification(new DORLAVIO.Engine.SkinNotifyEvent(OnSkinEngineNotify));
		}

		//------------------------------------
		/// <summary>
		/// 返回遮罩了所有控件中的区域，所有可见的控件都应放置在这块区域里面
		/// </summary>
		private Size GetRequestClientSize()
		{
			// The box starts at the origin, so it always includes (0,0). Example: a child at
			// (10,10) of size 50x20 and another at (-5,30) of size 10x10 give pt0 (-5,0) and pt1
			// (60,40), so the result is 65x40.
			Point pt0 = new Point(0, 0);
			Point pt1 = pt0;
			foreach (GControl childCtl in this.GControls)
			{
				if (childCtl.Left < pt0.X) pt0.X = childCtl.Left;
				if (childCtl.Top < pt0.Y) pt0.Y = childCtl.Top;
				if (childCtl.Right > pt1.X) pt1.X = childCtl.Right;
				if (childCtl.Bottom > pt1.Y) pt1.Y = childCtl.Bottom;
			}
			return new Size(pt1.X - pt0.X, pt1.Y - pt0.Y);
		}

		/// <summary>
		/// 框架尺寸是由客户区来决定的
		/// </summary>
		protected override Size SizeFromClientSize(Size clientSize)
		{
			// The window size never drops below the children's bounding size. If the base gives
			// 100x80 for the client and the children need 65x40, then 100x80 is kept; if the
			// children need 120x40, the width grows to 120. The comparison is made against the
			// whole window size, borders included.
			Size requestSize = this.GetRequestClientSize();
			Size result = base.SizeFromClientSize(clientSize);
			result.Width = Math.Max(requestSize.Width, result.Width);
			result.Height = Math.Max(requestSize.Height, result.Height);
			return result;
		}

		/// <summary>
		/// The sender and the notification type are ignored; every notification leads to the same
		/// cache clear and broadcast.
		/// </summary>
		protected virtual void OnSkinEngineNotify(object Sender, DORLAVIO.Engine.SkinNotifyType ANotifyType)
		{
			this.OnSkinChanged();
		}

		/// <summary>
		/// The point is in client coordinates. Inside ClientRectangle it is AnyWhere; inside
		/// 0..Width by 0..Height but beyond the client size it is NoneClient; otherwise it is
		/// NoWhere. Example: with Width 104 and client width 100, x=102 gives NoneClient and x=110
		/// gives NoWhere.
		/// </summary>
		public GControlHitTestCode HitTest(Point pt)
		{
			Rectangle valiclientrect = this.ClientRectangle;
			if (valiclientrect.Contains(pt)) { return GControlHitTestCode.AnyWhere; }
			else 
			{
				if (new Rectangle(0,0,this.Width,this.Height).Contains(pt)) return GControlHitTestCode.NoneClient;
			}
			return GControlHitTestCode.NoWhere;
		}
		#endregion
		#region IGControl Members
		/// <summary>
		/// 测试点是否在有效区域内
		/// </summary>
		public GControlHitTestCode ParentHitTest(Point pt)
		{
			// The point is in the parent's coordinates, because Bounds is expressed relative to
			// the parent; this method only ever returns NoWhere or AnyWhere.
			if (!this.Bounds.Contains(pt)) return GControlHitTestCode.NoWhere;
			return GControlHitTestCode.AnyWhere;
		}
		/// <summary>
		/// 检查此点是否在body中
		/// </summary>
		/// <remarks>
		/// body，非Ncrect区域，显示客户区域
		/// </remarks>
		public bool HitOnBody(Point pt)
		{
			// The result comes from comparing enum order against AnyWhere, using the hit code from
			// ParentHitTest, so the point is expected in parent coordinates.
			return (ParentHitTest(pt) >= GControlHitTestCode.AnyWhere);
		}
		/// <summary>
		/// 检查此点是否在body中
		/// </summary>
		/// <remarks>
		/// body，非Ncrect区域，显示客户区域
		/// </remarks>
		public bool PointOnBody(Point pt)
		{
			return this.HitOnBody(pt);
		}
		/// <summary>
		/// The explicit interface member forwards to the public virtual overload, so an override in
		/// a subclass also applies to callers that use the interface.
		/// </summary>
		IGControl IGControlContainer.GetControlAtPoint(Point pt)
		{
			return this.GetControlAtPoint(pt);
		}
		public virtual GControl GetControlAtPoint(Point pt)
		{
			return this.GetControlAtPoint(pt, false);
		}
		/// <summary>
		/// allLevel is handed straight to the agent; the single-argument overload passes false.
		/// </summary>
		public virtual GControl GetControlAtPoint(Point pt, bool allLevel)
		{
            return containerAgent.ControlAtPoint(pt, allLevel);
		}

		/// <summary>
		/// Returns the next control forward or back in the tab order.
		/// </summary>
		public IGControl GetNextControl(IGControl ctl, bool forward)
		{
			// Tab-order navigation is worked out by a static agent helper that is given this host
			// as the container to search.
			return GContainerAgent.GetNextControl(this,ctl, forward);
		}
		public GControl GetNextControl(GControl ctl, bool forward)
		{
			return GContainerAgent.GetNextControl(this, ctl, forward) as GControl;
		}

		public bool Contains(GControl control)
		{
			return containerAgent.Contains(control);
		}
		public bool Contains(IGControl control)
		{
			return containerAgent.Contains(control);
		}

		/// <summary>
		/// assign parent container
		/// </summary>
		/// <param name="newParent">new parent</param>
		public void AssignParent(IGControlContainer newParent)
		{
			// The host is the top container of its children and cannot be reparented through this
			// interface; every call throws.
			throw new NotSupportedException();
		}

		protected override void Dispose(bool disposing)
		{
			// This is set first so that the AutoScrollMinSize setter, if it is reached during
			// teardown, skips shifting the children.
			this.isDisposing = true;
			// DesignMode is read before base.Dispose, because disposing a component can detach the
			// Site that DesignMode depends on.
			bool designMode = this.DesignMode;
			DORLAVIO.Engine.SkinEngine.UnRegisterNotification(new DORLAVIO.Engine.SkinNotifyEvent(this.OnSkinEngineNotify));
			// 禁止可能会发生的ToolTip事件
			showToolTips = false;
			// The handler is removed from the static Idle event on both the disposing and the
			// finalizer paths.
			Application.Idle -= new EventHandler(this.Application_Idle);
			if (disposing)
			{
				// The tip candidate and the focused child are cleared before base.Dispose and
				// before the agent is released, because the FocusedControl setter calls into the
				// agent to scroll into view and update the active control.
				currentTipControl = null;
				//注销所有控制焦点
				FocusedControl = null;
			}
			// The tooltip window, the timer and the agent are released only after base.Dispose has
			// torn down the window.
			base.Dispose(disposing);
			if (disposing)
			{
				//释放ToolTips
				if (toolTip != null)
				{
					toolTip.Dispose();
				}
				toolTip = null;
				//释放tipTimer
				if (tipTimer != null)
				{
					tipTimer.Dispose();
					tipTimer = null;
				}
				if (!designMode && containerAgent != null)
				{
					if (designMode)
						containerAgent.DesignModeDispose();
					else
						containerAgent.Dispose();
				}
				// After this point containerAgent is null; ScrollGControls and OnClientSizeChanged
				// test for that, but most other overrides do not.
				containerAgent = null;
			}
		}

		#region tool tip 支持
		/// <summary>
		/// On each idle pass with a candidate, the method climbs to the nearest ancestor that has a
		/// tooltip, makes it both the candidate and tipingControl, and arms the timer with the
		/// system double-click time. The tick later shows a tip only if the candidate is still that
		/// same control.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			if (this.showToolTips && currentTipControl != null)
			{
				tipingControl = this.GetParentHasToolTipControl(currentTipControl);
				if (tipingControl != null)
				{
					currentTipControl = tipingControl;
					if (this.tipTimer == null)
					{
						this.tipTimer = new Timer();
						this.tipTimer.Tick += new EventHandler(this.tipTimer_Tick);
					}
					// The delay before a tip appears equals SystemInformation.DoubleClickTime.
					tipTimer.Interval = SystemInformation.DoubleClickTime;
					this.tipTimer.Start();
				}
			}
		}
		/// <summary>
		/// The climb follows Parent only while the parent is a GControl, so it stops at the host.
		/// It returns null when no control on the chain has HasToolTip set, or when the one found
		/// is not an IGToolTipControl.
		/// </summary>
		private IGToolTipControl GetParentHasToolTipControl(IGControl control)
		{
			for (; control != null; control = control.Parent as GControl)
			{
				if (control.HasToolTip)
					break;
			}
			return control as IGToolTipControl;
		}
		/// <summary>
		/// The timer is stopped first, so each arming produces at most one tick. A tip is shown
		/// only when the candidate has not changed since the idle pass, no mouse button is held,
		/// and the cursor is inside the control's client area.
		/// </summary>
		private void tipTimer_Tick(object sender, EventArgs e)
		{
			if (this.tipTimer != null)
				this.tipTimer.Stop();
			IGToolTipControl tipCtl = this.currentTipControl;
			Point cursorPos = Cursor.Position;
			if (tipCtl != null && tipCtl == tipingControl && Control.MouseButtons == MouseButtons.None)
			{
				// If the cursor is still inside the rectangle recorded for the previous tip, the
				// method returns without showing it again.
				if (!this.tipCursorRect.IsEmpty && this.tipCursorRect.Contains(cursorPos))
					return;
				Rectangle tipClientRect = tipCtl.ClientRectangle;
				// The client rectangle is moved to screen coordinates because Cursor.Position is a
				// screen point.
				tipClientRect.Location = tipCtl.PointToScreen(tipClientRect.Location);
				if (tipClientRect.Contains(cursorPos))
				{
					//真的要提示
					if (this.toolTip == null)
						this.toolTip = new GToolTip();
					Cursor cursor = Cursor.Current;
					if (cursor != null)
					{
						Point hotspot = cursor.HotSpot;
						// The tip position is moved down to the bottom edge of the cursor image.
						// Example: a 32-pixel-high cursor with hotspot y=0 moves it 32 pixels
						// down; on systems where SkinUtils.IsVistaOrUp is true it is then raised
						// by 10 pixels.
						cursorPos.Offset(0, cursor.Size.Height - hotspot.Y);
						if (DORLAVIO.Forms.SkinUtils.IsVistaOrUp)
							cursorPos.Offset(0, -10);
					}
					#region 报告要提示的信息
					string target = tipCtl.ToolTip;
					// Through InvokeGetToolTip, the control's handlers can change the text, the
					// position, the size and the cursor rectangle, or cancel the tip.
					GControlToolTipEventArgs tipArg = new GControlToolTipEventArgs(target, cursorPos, tipClientRect, Size.Empty);
					tipCtl.InvokeGetToolTip(tipArg);
					// The cursor rectangle is stored even when the tip is cancelled, so that
					// OnMouseMove and the check above use whatever area the handler reported.
					this.tipCursorRect = tipArg.CursorRect;
					if (!tipArg.Cancel)
					{
						cursorPos = tipArg.Position;
						target = tipArg.ToolTipText;
						if (!string.IsNullOrEmpty(target))
						{
							toolTip.Active = true;//保持显示
							// Active is set before Show, and an empty or null text skips the show
							// while still raising the shown notification below.
							toolTip.Show(target, this, cursorPos, tipArg.Size);
							this.tipCursorRect = tipArg.CursorRect;
						}
						//到此显示结束，发出提示框显示后的通告消息
						tipCtl.InvokeToolTipShown(EventArgs.Empty);
					}
					#endregion
				}
			}
		}
		/// <summary>
		/// 跟踪鼠标消息
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// The tip closes as soon as the cursor leaves tipCursorRect. This runs only when a
			// rectangle has been recorded, and the mouse location is converted to screen
			// coordinates because that rectangle is in screen coordinates.
			IGToolTipControl tipctl = this.currentTipControl;
			if (this.showToolTips && tipctl != null && !this.tipCursorRect.IsEmpty)
			{
				Point cursorPos = this.PointToScreen(e.Location);
				if (!tipCursorRect.Contains(cursorPos))
				{
					this.tipCursorRect = Rectangle.Empty;
					this.currentTipControl = null;
					// The control is told its tip closed, with the mouse event as the arguments,
					// before the tooltip window is hidden.
					tipctl.InvokeToolTipClosed(e);

					//关闭提示窗口
					if (toolTip != null)
						this.toolTip.Hide(this);
				}
			}
			base.OnMouseMove(e);
		}
		/// <summary>
		/// 监视鼠标操作
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			// Any mouse press hides a visible tip after the base has raised MouseDown.
			base.OnMouseDown(e);
			if (toolTip != null && toolTip.Active && toolTip != null)
				this.toolTip.Hide(this);
		}
		#endregion
		#endregion
		#region control event
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
			// Hot is a plain flag; FindParentHotControl reads the Hot flags of controls on a
			// parent chain when a tooltip candidate is chosen on mouse leave.
			this.Hot = true;
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			// Clearing the candidate when the mouse leaves the host stops the idle handler from
			// arming a tip for a control that is no longer under the cursor.
			this.currentTipControl = null;
			this.Hot = false;
		}
		public void OnSkinChanged()
		{
			// The host's own skin cache is cleared before the broadcast, so its next paint reloads
			// the skin state along with the children.
			this.skinHelper.ClearCache();
			GContainerAgent.BroadcastOnSkinChanged(this);
		}
		#endregion
		#region 绘制
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The WinForms paint arguments are wrapped in a SkinPaintEventArgs that is disposed
			// when painting ends; these paths serve the base painting route, while WMPaint builds
			// its own arguments.
			using (DORLAVIO.Forms.SkinPaintEventArgs skinArgs = new DORLAVIO.Forms.SkinPaintEventArgs(e))
			{
				this.PaintBackground(skinArgs);
			}
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			using (DORLAVIO.Forms.SkinPaintEventArgs skinArgs = new DORLAVIO.Forms.SkinPaintEventArgs(e))
			{
				this.PaintForeground(skinArgs);
			}
		}

		private void PaintBackground(DORLAVIO.Forms.SkinPaintEventArgs args)
		{
			// The scroll position is passed so the background can be drawn in step with the
			// scrolled content, and Transparent decides whether the parent shows through.
			DORLAVIO.Forms.SkinControlPaint.PaintControlBackground(this, args, this.Transparent, this.AutoScrollPosition);
		}
		private void PaintForeground(DORLAVIO.Forms.SkinPaintEventArgs args)
		{
			//绘制界面自身部分
			DORLAVIO.Engine.SkinItemState skinState = this.skinHelper.LoadSkinState(this.Enabled, false, false);
			if (skinState != null)
				skinState.Draw(args.WinGraphics, this.ClientRectangle);
			//绘制子控件
			containerAgent.PaintControls(args);
		}
		/// <summary>
		/// 绘制客户区，供WM_PAINT和WM_PRINTCLIENT消息，绘制全部
		/// </summary>
		protected virtual void PaintWindow(DORLAVIO.Forms.SkinPaintEventArgs args)
		{
			//绘制背景
			this.PaintBackground(args);
			//绘制界面
			this.PaintForeground(args);
		}

		#region IGControl Members
		/// <summary>
		/// 绘制此GControl
		/// </summary>
		public void PaintControl(DORLAVIO.Forms.SkinPaintEventArgs args, Rectangle bounds, Rectangle clipRectangle)
		{
			// bounds and clipRectangle are not used; the whole window is painted into the supplied
			// arguments.
			this.PaintWindow(args);
		}
		#endregion

		private void WMPaint(ref Message m)
		{
			// The handler is built from the message's wParam and the DoubleBuffered flag, and
			// provides the device context and the clip rectangle used below.
			using (DORLAVIO.Forms.SkinControlPaintWindowHandler args = new DORLAVIO.Forms.SkinControlPaintWindowHandler(this, m.WParam, IntPtr.Zero, this.DoubleBuffered, false))
			{
				// Painting is skipped when there is nothing to update, but Render is called in
				// either case before the handler is disposed.
				if (!args.ClipRect.IsEmpty)
				{
					using (DORLAVIO.Forms.SkinPaintEventArgs paintArgs = new DORLAVIO.Forms.SkinPaintEventArgs(args.DC, args.ClipRect))
					{
						// The hint from the TextRenderingHint property is applied to both WMPaint
						// and PrintClient, which keeps text rendering the same on screen and in
						// printed output.
						paintArgs.TextRenderingHint = textRenderingHint;
						PaintWindow(paintArgs);
					}
				}
				args.Render();
			}
		}
		/// <summary>
		/// print client DC
		/// </summary>
		/// <remarks>
		/// GControlHost 不支持SetRegion剪裁区域，因此不必进行过多运算，因而可以根据部分消息判断
		/// 继承自WUL.Forms.IGdiPrintClientable
		/// </remarks>
		public void PrintClient(IntPtr DC, Rectangle clipRectangle)
		{
			// A zero DC is ignored; otherwise the whole window is painted into the supplied DC
			// with the caller's clip rectangle.
			if (DC != IntPtr.Zero)
			{
				using (DORLAVIO.Forms.SkinPaintEventArgs paintArgs = new DORLAVIO.Forms.SkinPaintEventArgs(DC, clipRectangle))
				{
					paintArgs.TextRenderingHint = textRenderingHint;
					this.PaintWindow(paintArgs);
				}
			}
		}
		#endregion
		#region 组件相关
		#region Winform用户控件特有的内容
		/// <summary>
		/// 在此完成一些初始化操作
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			// Language resources are loaded before base.OnLoad raises Load, so Load handlers
			// already see the localized text.
			this.OnLoadLanguage(e);
			base.OnLoad(e);
		}
		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// The agent is told after the base has finished creating the control, so the children
			// can rely on the host's window existing.
			containerAgent.NotifyCreateControl();
		}
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged(e);
			// Each ambient property change is forwarded through the agent so that the children can
			// follow the host's font, visibility, enabled state and colours.
			containerAgent.NotifyParentFontChanged(e);
		}
		protected virtual void ScrollGControls(int dx, int dy)
		{
			// The null check covers calls that arrive after Dispose has dropped the agent.
			// smoothScroll selects smooth scrolling.
			if (containerAgent != null)
				containerAgent.ScrollBy(dx, dy, this.smoothScroll,true);
		}
		protected override void OnClientSizeChanged(EventArgs e)
		{
			base.OnClientSizeChanged(e);
			if (containerAgent != null)
			{
				// Anchors are applied first against the new size, docking then fills the remaining
				// space, and the scroll range is finally recomputed from where the children ended
				// up.
				this.PerformAnchorLayout();
				this.PerformDockLayout();
				this.ApplyScrollbarChanges(this.AutoScroll);
			}
		}
		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);
			if (containerAgent != null)
			{
				// Padding changes the space available to docked children, so only the dock pass
				// and the scroll range are redone.
				this.PerformDockLayout();
				this.ApplyScrollbarChanges(this.AutoScroll);
			}
		}
		/// <summary>
		/// 每次滚动时，强制控件滚动
		/// </summary>
		protected override void OnScroll(ScrollEventArgs se)
		{
			base.OnScroll(se);
			ScrollEventType st = se.Type;
			switch (st)
			{
				case ScrollEventType.SmallDecrement:
				case ScrollEventType.SmallIncrement:
				case ScrollEventType.LargeDecrement:
				case ScrollEventType.LargeIncrement:
				case ScrollEventType.First:
				case ScrollEventType.Last:
					// For discrete steps the children move by OldValue minus NewValue. Example: a
					// vertical SmallIncrement from 0 to 16 gives dy = -16, so the children move up
					// 16 pixels.
					if (se.NewValue != se.OldValue)
					{
						if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
							this.ScrollGControls(se.OldValue - se.NewValue, 0);
						else
							this.ScrollGControls(0, se.OldValue - se.NewValue);
					}
					break;
				case ScrollEventType.ThumbPosition:
				case ScrollEventType.ThumbTrack:
					// During thumb drags, the delta is taken from lastScrollPos so that each event
					// moves the children only by the change since the previous event. Example:
					// lastScrollPos.Y 40 and a ThumbTrack to 100 give dy = -60.
					if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
						this.ScrollGControls(this.lastScrollPos.X - se.NewValue, 0);
					else
						this.ScrollGControls(0, this.lastScrollPos.Y - se.NewValue);
					break;
			}
			// The last position is recorded for every event type, EndScroll included, so the next
			// thumb delta starts from the latest value.
			if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
				this.lastScrollPos.X = se.NewValue;
			else
				this.lastScrollPos.Y = se.NewValue;
		}
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			containerAgent.NotifyParentVisibleChanged(e);
		}
		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			containerAgent.NotifyParentEnabledChanged(e);
		}
		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			containerAgent.NotifyParentForeColorChanged(e);
		}
		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			containerAgent.NotifyParentBackColorChanged(e);
		}
		/// <summary>
		/// 是否优先派送
		/// </summary>
		public void DispatchGControlMessage(ref Message m, ref bool handled)
		{
			// Outside code can route a message into the agent; handled reports whether the agent
			// consumed it.
			containerAgent.WndProc(ref m, ref handled, this.ClientRectangle, false);
		}
		#endregion
		#region IWin32Window Members
		/// <summary>
		/// windows 消息处理函数
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case NativeWindowMessage.WM_PAINT:
				case NativeWindowMessage.WM_PRINTCLIENT:
					// Where GDI gives no device contexts (Mono), WM_PAINT's wParam is no HDC and
					// GetDCEx gives none: the base paints through OnPaintBackground and OnPaint.
					if (m.Msg == NativeWindowMessage.WM_PAINT && DORLAVIO.GDI.DeviceContext.GdiGivesNoDC)
					{
						base.WndProc(ref m);
						return;
					}
					// WM_PRINTCLIENT takes the same path as WM_PAINT, with the target DC carried
					// in wParam.
					this.WMPaint(ref m);
					return; //注意绘制方法与USER32.DLL绘制冲突，因该保持
				case NativeWindowMessage.WM_ERASEBKGND:
					//强制不擦出，节约资源
					m.Result = (IntPtr)1;
					return;
				case 0x0019: // WM_CTLCOLOR
				case NativeWindowMessage.WM_CTLCOLORBTN:
				case NativeWindowMessage.WM_CTLCOLORDLG:
				case NativeWindowMessage.WM_CTLCOLOREDIT:
				case NativeWindowMessage.WM_CTLCOLORLISTBOX:
				case NativeWindowMessage.WM_CTLCOLORMSGBOX:
				case NativeWindowMessage.WM_CTLCOLORSCROLLBAR:
				case NativeWindowMessage.WM_CTLCOLORSTATIC:
					// The skin utility answers the colour message when it returns true; otherwise
					// the base class processes it.
					if (DORLAVIO.Forms.SkinUtils.WmCtlColorControl(ref m))
						return;
					else
						base.WndProc(ref m);
					return;
				case NativeWindowMessage.WM_MOUSEWHEEL:
					// The focused child gets the first look at wheel messages before the agent and
					// the base class.
					this.WmMouseWheel(ref m);
					return;
				case NativeWindowMessage.WM_MOUSEACTIVATE:
					// When CanMouseActivate is false, a click inside the host does not activate
					// the window.
					if (!canMouseActivate)
					{
						//不再请求激活
						m.Result = new IntPtr(3); // MA_NOACTIVATE
					}
					else
						base.WndProc(ref m);
					return;
			}
			// Every message not handled above goes to DefaultWndProc, where the agent sees it
			// before the base class.
			this.DefaultWndProc(ref m);
		}
		/// <summary>
		/// 缺省
		/// </summary>
		private void DefaultWndProc(ref Message m)
		{
			bool handled = false;
			switch (m.Msg)
			{
				case NativeWindowMessage.WM_SETCURSOR:
					// With UseWaitCursor set, the base sets the wait cursor and the agent never
					// sees the message, so a child cannot replace that cursor.
					if (this.UseWaitCursor)
					{
						base.WndProc(ref m);
						handled = true;
					}
					break;
			}
			if (!handled)
				containerAgent.WndProc(ref m,ref handled, this.ClientRectangle, false);

			if (!handled)
				base.WndProc(ref m);
			else
			{
				// A left-button message handled by a child is still passed to DefWndProc, which
				// goes to the default window procedure without raising the Control mouse events; a
				// visible tip is also hidden.
				if (m.Msg == NativeWindowMessage.WM_LBUTTONDOWN || m.Msg == NativeWindowMessage.WM_LBUTTONUP)
				{
					base.DefWndProc(ref m);
					if (toolTip != null && toolTip.Active && toolTip != null)
						this.toolTip.Hide(this);
				}
			}
		}
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// The agent sees the key before the base raises the PreviewKeyDown event.
			this.containerAgent.OnPreviewKeyDown(e);
			base.OnPreviewKeyDown(e);
		}
		#region 处理提示键
		/// <summary>
		/// 处理按下 Alt + Tab
		/// </summary>
		private void ProcessCues(ref Message m)
		{
			//参考 Form.cs
			Keys key = (Keys)((int)m.WParam);
			// Alt (Keys.Menu) turns on keyboard cues and Tab turns on focus cues, each with a
			// repaint the first time. No code in this class sets either flag back to false.
			switch (m.Msg)
			{
				case NativeWindowMessage.WM_SYSKEYDOWN:
					{
						if (key == Keys.Menu)
						{
							//处置alt
							if (!showKeyboardCues)
							{
								showKeyboardCues = true;
								this.Invalidate();
							}
						}
					} break;
				case NativeWindowMessage.WM_KEYDOWN:
					{
						if (key == Keys.Tab)
						{
							//按tab顺序按键
							if (!showFocusCues)
							{
								showFocusCues = true;
								this.Invalidate();
							}
						}
					} break;
			}
		}
		/// <remarks>
		/// Form.PreProcessMessage - first handle cues
		/// </remarks>
		public override bool PreProcessMessage(ref Message m)
		{
			bool result = false;
			switch (m.Msg)
			{
				case NativeWindowMessage.WM_KEYDOWN:
				case NativeWindowMessage.WM_CHAR:
				case NativeWindowMessage.WM_SYSKEYDOWN:
				case NativeWindowMessage.WM_SYSCHAR:
					// Cues are updated first; the focused child then gets the keyboard message. If
					// it returns true or sets a nonzero Result, processing stops there; otherwise
					// the base preprocessing runs.
					ProcessCues(ref m);
					IFocusableGControl control = this.focusedControl;
					if (control != null)
					{
						result = control.PreProcessMessage(ref m);
						if (result || m.Result != IntPtr.Zero)
							return result;
					}
					break;
			}
			return base.PreProcessMessage(ref m);
		}
		#endregion
		#region 支缓存键盘输入
		protected override bool IsInputKey(Keys keyData)
		{
			// While a child has focus, its answer replaces the base's, so the child decides
			// whether keys such as arrows reach it as input.
			IFocusableGControl focusedCtl = this.focusedControl;
			if (focusedCtl != null)
				return focusedCtl.InvokeIsInputKey(keyData);
			return base.IsInputKey(keyData);
		}
		protected override bool IsInputChar(char charCode)
		{
			IFocusableGControl focusedCtl = this.focusedControl;
			if (focusedCtl != null)
				return focusedCtl.InvokeIsInputChar(charCode);
			return base.IsInputChar(charCode);
		}
		#endregion
		#endregion
		/// <summary>
		/// 处理鼠标滚轮消息
		/// </summary>
		private void WmMouseWheel(ref Message m)
		{
			// If the focused child consumes the wheel message or sets a result, processing ends;
			// otherwise it goes through the agent and then the base class like any other message.
			IFocusableGControl control = this.focusedControl;
			if (control != null)
			{
				bool result = control.PreProcessMessage(ref m);
				if (result || m.Result != IntPtr.Zero)
					return;
			}
			this.DefaultWndProc(ref m);
		}
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// The agent gets the dialog key first, for example for navigation among the windowless
			// children, before normal WinForms handling.
			if (GContainerAgent.ProcessDialogKey(this, keyData))
				return true;
			return base.ProcessDialogKey(keyData);
		}
		/// <summary>
		/// 失去焦点
		/// </summary>
		protected override void OnLeave(EventArgs e)
		{
			// When focus moves to another control, the focused child is cleared through the
			// setter, so the agent updates the active control.
			this.FocusedControl = null;
			base.OnLeave(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			// Unlike OnLeave, focusedControl is kept here; the child is only told that it lost
			// focus.
			IFocusableGControl focusCtl = focusedControl;
			if (focusCtl != null)
				focusCtl.NotifyLostFocus();
			base.OnLostFocus(e);
		}
		#region 拖动处理
		/// <summary>
		/// 拖入控件
		/// </summary>
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			// Drag events go to the agent first; the base raises the public event only when the
			// agent did not handle it.
			if (!containerAgent.OnDragEnter(drgevent))
				base.OnDragEnter(drgevent);
		}

		/// <summary>
		/// 拖动时
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			if (!containerAgent.OnDragOver(drgevent))
				base.OnDragOver(drgevent);
		}

		/// <summary>
		/// 释放对象
		/// </summary>
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			if (!containerAgent.OnDragDrop(drgevent))
				base.OnDragDrop(drgevent);
		}
		protected override void OnDragLeave(EventArgs e)
		{
			if (!containerAgent.OnDragLeave(e))
				base.OnDragLeave(e);
		}
		#endregion
		protected override void Select(bool directed, bool forward)
		{
			if (directed)
			{
				// On tab entry the agent selects a child in tab order, starting from no current
				// child, in the given direction, before the host itself is selected.
				GContainerAgent.SelectNextControl(this, null, forward, false, true);
			}
			base.Select(directed, forward);
		}
		#region IGControl Members
		public void ApplyBoundsConstrains(ref Rectangle newBounds)
		{
			// A zero component means no limit. Example: minimum 50x0, maximum 0x200 and new bounds
			// 30x300 give 50x200.
			Size minSize = this.MinimumSize;
			if (minSize != Size.Empty)
			{
				if (minSize.Width > 0)
					newBounds.Width = Math.Max(newBounds.Width, minSize.Width);
				if (minSize.Height > 0)
					newBounds.Height = Math.Max(newBounds.Height, minSize.Height);
			}
			Size maxSize = this.MaximumSize;
			if (maxSize != Size.Empty)
			{
				if (maxSize.Width > 0)
					newBounds.Width = Math.Min(newBounds.Width, maxSize.Width);
				if (maxSize.Height > 0)
					newBounds.Height = Math.Min(newBounds.Height, maxSize.Height);
			}
		}
		#endregion

		protected override void AdjustFormScrollbars(bool displayScrollbars)
		{
			// If the base moves the scroll position while it adjusts the scrollbars, the children
			// are shifted by the same amount. Example: a position of (0,-100) becoming (0,-60)
			// moves them down 40 pixels.
			Point lastScroll = this.AutoScrollPosition;
			base.AdjustFormScrollbars(displayScrollbars);
			Point newScroll = this.AutoScrollPosition;
			Point offset = new Point(newScroll.X - lastScroll.X, newScroll.Y - lastScroll.Y);
			if (!offset.IsEmpty) //发生滚动
				this.ScrollGControls(offset.X, offset.Y);
		}

		void IControl.UpdateBounds()
		{
			this.UpdateBounds();
		}

		protected override void ScaleControl(System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
		{
			// These are this class's counted SuspendLayout and ResumeLayout, so the anchor and
			// dock layout runs once, when the count returns to zero.
			SuspendLayout();
			try
			{
				Size lastSize = this.ClientSize;
				base.ScaleControl(factor, specified);
				//调整后的尺寸
				Size newSize = this.ClientSize;
				// If the base produced a smaller client than the requested factor, the factor is
				// reduced to match. Example: width 200 with factor 1.5 expects 300; an actual 280
				// changes the factor to 1.4. A zero starting size leaves the factor unchanged.
				if (lastSize.Width != 0 &&
					newSize.Width < Math.Round(lastSize.Width * factor.Width))
					factor.Width = (float)newSize.Width / (float)lastSize.Width;
				if (lastSize.Height != 0 &&
					newSize.Height < Math.Round(lastSize.Height * factor.Height))
					factor.Height = (float)newSize.Height / (float)lastSize.Height;

				// Children are scaled by the effective factor only when it differs from 1 on some
				// axis.
				if (factor.Width != 1 || factor.Height != 1)
				{
					this.containerAgent.Scale(factor, SizeF.Empty, null);
				}
			}
			finally
			{
				ResumeLayout();
			}
		}

		void IControl.Scale(SizeF includedFactor, SizeF excludedFactor, IControl requestingControl)
		{
			// Only the included factor is used; the excluded factor and the requesting control are
			// ignored.
			this.Scale(includedFactor);
		}

		bool IControl.CanEnableIme
		{
			get { return base.CanEnableIme; }
		}
		#endregion
		#region 属性集合
		private bool canMouseActivate = true;
		private bool showToolTips = true;
		/// <summary>
		/// The default comes from the skin form's text rendering hint; WMPaint and PrintClient read
		/// this field.
		/// </summary>
		private TextRenderingHint textRenderingHint = DORLAVIO.Forms.SkinForm.DefaultTextRenderingHint;
		#region 属性
		/// <summary>
		/// 是否允许在控件不激活的情况下，处理鼠标事件
		/// </summary>
		[DefaultValue(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanMouseActivate
		{
			// Read in WndProc when a WM_MOUSEACTIVATE message arrives.
			get { return this.canMouseActivate; }
			set { this.canMouseActivate = value; }
		}
		/// <summary>
		/// 是否显示ToolTip
		/// </summary>
		[DefaultValue(true)]
		public bool ShowToolTips
		{
			get { return showToolTips; }
			// Turning tips off stops new candidates and idle arming; a tip that is already shown
			// is not hidden by this setter.
			set { showToolTips = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public GToolTip ToolTip
		{
			get
			{
				// The tooltip window is created on first use, both here and when the timer shows
				// the first tip.
				if (this.toolTip == null)
					this.toolTip = new GToolTip();
				return this.toolTip;
			}
		}
		
		#region 滚动框架 AutoScroll..
		[Localizable(true)]
		[DefaultValue(false)]
		public override bool AutoScroll
		{
			get
			{
				return base.AutoScroll;
			}
			set
			{
				base.AutoScroll = value;
			}
		}

		public Size AutoScrollMinSize
		{
			get
			{
				return base.AutoScrollMinSize;
			}
			set
			{
				// A new minimum size can make the base clamp the scroll position; the difference
				// is forwarded to the children. Example: a position of (0,-150) with a new maximum
				// scroll of 100 becomes (0,-100), so the children move down 50 pixels.
				Size lastScrollMinSize = base.AutoScrollMinSize;
				Point lastScroll = this.AutoScrollPosition;
				if (value != lastScrollMinSize)
				{
					base.AutoScrollMinSize = value;
					// During teardown the children are not moved.
					if (!this.isDisposing && !this.IsDisposed)
					{
						Point newScroll = this.AutoScrollPosition;
						Point offset = new Point(newScroll.X - lastScroll.X, newScroll.Y - lastScroll.Y);
						if (!offset.IsEmpty) //发生滚动
							this.ScrollGControls(offset.X, offset.Y);
					}
				}
			}
		}
		#endregion
		/// <summary>
		/// 子控件布局规则
		/// </summary>
		[DefaultValue(DockOrderRules.ZOrder)]
		[Category("Layout")]
		public DockOrderRules DockRules
		{
			get
			{
				return dockRules;
			}
			set
			{
				// The dock layout runs only when the rule actually changes.
				if (value != dockRules)
				{
					dockRules = value;
					this.PerformDockLayout();
				}
			}
		}
		/// <summary>
		/// 是否支持平滑滚动
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool SmoothScroll
		{
			get { return smoothScroll; }
			// Passed to the agent's ScrollBy on every ScrollGControls call.
			set { smoothScroll = value; }
		}
		[Category("Behavior")]
		[DefaultValue(false)]
		[Browsable(false)]
		public bool VirtualScroll
		{
			// The value comes from the agent. When it is true, ScrollWindow scrolls the pixels but
			// leaves the children's stored positions unchanged.
			get { return this.containerAgent.VirtualScroll; }
		}
		/// <summary>
		/// 响应鼠标进出消息，用来控制按钮状态
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Hot
		{
			get { return this.hot; }
			set { this.hot = value; }
		}
		#endregion
		/// <summary>
		/// 支持双缓冲
		/// </summary>
		[Browsable(true)]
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
		#region 窗口样式集合

		#region 窗体透明相关
		/// <summary>
		/// 是否透明窗口
		/// </summary>
		[DefaultValue(false)]
		[Category("DORLAVIO")]
		[Browsable(true)]
		public bool Transparent
		{
			get
			{
				//SupportsTransparentBackColor
				if (this.GetStyle(ControlStyles.SupportsTransparentBackColor))
					return this.BackColor.A < 255;
				return false;
			}
			set
			{
				if (value)
				{
					// WinForms accepts Color.Transparent as BackColor only when
					// SupportsTransparentBackColor is set, so turning this on needs that style.
					this.BackColor = Color.Transparent;
				}
				else
				{
					Color clr = this.BackColor;
					if (clr.A < 255)
					{
						// Color.Empty would make the control inherit its parent's colour; when
						// that colour is itself translucent, an opaque system colour is written to
						// the base instead.
						if (this.Parent != null && this.Parent.BackColor.A < 255)
						{
							//不支持不透明写入
							base.BackColor = System.Drawing.SystemColors.Control;
						}
						else this.BackColor = Color.Empty;
					}
				}
			}
		}
		#endregion
		#region 皮肤 部件名称
		[Category("DORLAVIO")]
		[Browsable(true)]
		[Description("控件皮肤")]
		[Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
		public string BackgroundSkin
		{
			get
			{
				return this.skinHelper.SkinName;
			}
			set
			{
				// The skin name is handed to the skin helper, and the control is repainted with
				// the new skin.
				this.skinHelper.SkinName = value;
				this.Invalidate();
			}
		}
		#endregion
		#region 文本绘制模式
		[Category("Behavior")]
		[DefaultValue(TextRenderingHint.SystemDefault)]
		public TextRenderingHint TextRenderingHint
		{
			get { return this.textRenderingHint; }
			set
			{
				// A repaint happens only when the hint actually changes.
				if (value != this.textRenderingHint)
				{
					this.textRenderingHint = value;
					this.Invalidate();
				}
			}
		}
		#endregion
		#endregion
		

		protected override CreateParams CreateParams 
		{
			get
			{
				CreateParams param0 = base.CreateParams;
				// The redraw class styles make the whole window repaint on every resize, which
				// matters because the skin is drawn across the full client rectangle.
				param0.ClassStyle |= 0x0083; // CS_VREDRAW | CS_HREDRAW | CS_NOCLOSE
				return param0;
			}
		}
		IComponent IControl.Parent
		{
			get { return this.Parent; }
			// The value is cast to Control, so assigning a component that is not a Control throws
			// an InvalidCastException.
			set { this.Parent = (Control)value; }
		}
		#endregion
		#region 容器管理 GControls,BackSkin
		/// <summary>
		/// 返回内部控件集
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GControlCollection GControls
		{
			// The collection belongs to the agent; Content serialization lets the designer write
			// out its members.
			get { return this.containerAgent.GControls; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		IGControlCollection IGControlContainer.GControls
		{
			get { return this.GControls; }
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		IGControlCollection IGControlContainer.NCGControls
		{
			get { return this.NCGControls; }
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GControlCollection NCGControls
		{
			// This host returns null here for its non-client children.
			get { return null; }
		}
		[Browsable(false)]
		public bool IsFocusContainer
		{
			get { return true; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGToolTipControl CurrentTipControl
		{
			get { return this.currentTipControl; }
			set
			{
				if (value != this.currentTipControl)
				{
					this.currentTipControl = value;
				}
			}
		}
		/// <summary>
		/// 返回或修正控制焦点
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IGControl FocusedControl
		{
			get
			{
				return this.focusedControl;
			}
			set
			{
				if (value != this.focusedControl)
				{
					IFocusableGControl lastCtl = this.focusedControl;
					// The cast requires IFocusableGControl, so assigning a plain IGControl throws;
					// null clears focus. The active control is scrolled into view, then the agent
					// receives the old and new controls unless the host is disposed.
					this.focusedControl = (IFocusableGControl)value;
					this.containerAgent.ScrollActiveControlIntoView(true);
					if (!this.IsDisposed)
						this.containerAgent.UpdateActiveControl(lastCtl, value);
				}
			}
		}
		/// <summary>
		/// 获取或设置异常的捕获控件
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IGControl CapturedControl
		{
			// The captured control is a static field of GControl, so one capture is shared by
			// every host in the process.
			get { return GControl.captured; }
			set { GControl.captured = value; }
		}
		/// <summary>
		/// 控制模态 END/TIMEOUT END/ BEGINMODAL
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public IGControl ModalingControl
		{
			get
			{
				return modeControl;
			}
			set
			{
				if (value != modeControl)
				{
					// The cast requires IFocusableGControl. SendCancelMode reads this field to
					// tell the modal child to cancel.
					modeControl = (IFocusableGControl)value;
				}
			}
		}
		#endregion
		#region IGControl成员
		void IControl.NotifyPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			// This goes through OnPreviewKeyDown, so the agent sees the key again and the public
			// event is raised.
			this.OnPreviewKeyDown(e);
		}

		bool IControl.DesignMode
		{
			get { return this.DesignMode; }
		}
		#endregion
		#region IGControlContainer Members


		Control IGControlTopContainer.FindControl()
		{
			// The host is the real window behind its windowless children.
			return this;
		}
		Form IGControlTopContainer.FindForm()
		{
			return this.FindForm();
		}

		void IControl.PerformBase(ref Message m)
		{
			// PerformBase calls the default window procedure directly, while Perform sends the
			// message through the full WndProc, including the agent.
			this.DefWndProc(ref m);
		}

		void IControl.Perform(ref Message m)
		{
			this.WndProc(ref m);
		}

		/// <summary>
		/// 将父容器上的坐标转换为客户区坐标
		/// </summary>
		Point IControl.ParentToClient(Point pt)
		{
			// The host's location is subtracted. Example: at Location (20,30), the parent point
			// (25,40) becomes (5,10). Border widths are not taken into account.
			pt.Offset(-this.Left, -this.Top);
			return pt;
		}
		/// <summary>
		/// 将客户区坐标转换为父容器上的坐标
		/// </summary>
		Point IControl.PointToParent(Point pt)
		{
			pt.Offset(this.Location);
			return pt;
		}

		Point IControl.WindowToClient(Point pt)
		{
			// Window and client coordinates are treated as the same point in both directions.
			return pt;
		}

		Point IControl.ClientToWindow(Point pt)
		{
			return pt;
		}
		#endregion
		#region IControl Members

		bool IControl.ShowFocusCues
		{
			get { return this.showFocusCues; }
		}

		bool IControl.ShowKeyboardCues
		{
			get { return this.showKeyboardCues; }
		}

		#endregion
		#region IGControl Members
		[Browsable(false)]
		public bool LayoutSuspended
		{
			// True while at least one SuspendLayout from this class has not been matched by
			// ResumeLayout.
			get { return layoutSuspendCount > 0; }
		}
		public new void SuspendLayout()
		{
			// These methods hide the base ones with new, so a call made through a Control
			// reference reaches only the base and does not change this counter.
			this.layoutSuspendCount += 1;
			base.SuspendLayout();
		}
		public new void ResumeLayout()
		{
			this.ResumeLayout(true);
		}
		public new void ResumeLayout(bool performLayout)
		{
			// The counter does not go below zero, so an extra ResumeLayout has no effect on it. At
			// zero, performLayout chooses between a full anchor and dock pass and an anchor-rule
			// update; a repaint follows in either case.
			base.ResumeLayout(performLayout);
			if (this.layoutSuspendCount > 0)
			{
				this.layoutSuspendCount -= 1;
				if (this.layoutSuspendCount == 0)
				{
					if (performLayout)
					{
						this.PerformAnchorLayout();
						this.PerformDockLayout();
					}
					else this.containerAgent.UpdateControlsAnchorRules();
					this.Invalidate();
				}
			}
		}
		public void PerformAnchorLayout()
		{
			// This does nothing while layout is suspended.
			if (!this.LayoutSuspended)
				containerAgent.PerformAnchorLayout();
			return;
		}
		public void PerformDockLayout()
		{
			// Docking is skipped while layout is suspended, but the scroll range is still
			// recomputed.
			if (!this.LayoutSuspended)
				this.containerAgent.PerformDockLayout(dockRules);
			this.ApplyScrollbarChanges(this.AutoScroll);
		}
		public void RequestReLayout(IGControl childControl, bool force)
		{
			// A docked child changes the space left for its siblings, so any request from it
			// reruns the whole dock layout; undocked children only affect the scroll range when
			// AutoSize or AutoScroll is on.
			if (force || childControl.Dock != DockStyle.None)
			{
				this.PerformDockLayout();
				return;
			}
			if (this.AutoSize || this.AutoScroll)
				this.ApplyScrollbarChanges(this.AutoScroll);
		}
		protected override void OnLayout(LayoutEventArgs e)
		{
			// The scrollbars are adjusted, and the children shifted if the position moved, before
			// the base raises Layout.
			this.AdjustFormScrollbars(this.AutoScroll);
			base.OnLayout(e);
		}
		/// <summary>
		/// 当控件移动时，也调整客户矩形并没有什么用
		/// </summary>
		public void AdjustClientRect()
		{
		}
		protected void ApplyScrollbarChanges(bool displayScrollbars)
		{
			this.ApplyScrollbarChanges(this.ClientRectangle);
		}
		protected void ApplyScrollbarChanges(Rectangle display)
		{
			// The box starts at the display's top-left corner and grows to include every child.
			Point pt0 = new Point(display.Left, display.Top);
			Point pt1 = pt0;
			foreach (GControl childCtl in this.GControls)
			{
				if (childCtl.Left < pt0.X) pt0.X = childCtl.Left;
				if (childCtl.Top < pt0.Y) pt0.Y = childCtl.Top;
				if (childCtl.Right > pt1.X) pt1.X = childCtl.Right;
				if (childCtl.Bottom > pt1.Y) pt1.Y = childCtl.Bottom;
			}
			if (this.AutoSize)
			{
				// With AutoSize, the requested client reaches the children's far right and bottom
				// edges, and SizeFromClientSize enforces the children's extent on top of that.
				this.Size = this.SizeFromClientSize(new Size(pt1.X, pt1.Y));
			}
			else
			{
				if (this.AutoScroll)
				{
					// An axis whose content fits inside the client is set to zero, so no scrollbar
					// appears on it. Example: client 200x100 with children reaching 150 wide and
					// 300 tall gives AutoScrollMinSize (0,300).
					Size client = new Size(pt1.X - pt0.X, pt1.Y - pt0.Y);
					//校正
					if (client.Width < ClientSize.Width) client.Width = 0;
					if (client.Height < ClientSize.Height) client.Height = 0;
					this.AutoScrollMinSize = client;
				}
			}
		}
		protected virtual void SyncScrollBars()
		{
			this.SyncScrollBars(this.AutoScroll);
		}
		protected virtual void SyncScrollBars(bool autoScroll)
		{
		}
		#endregion
		#region IGControlContainerEvents 成员
		/// <summary>
		/// The explicit interface members forward to protected virtual methods, so subclasses
		/// customise the container events by overriding those methods.
		/// </summary>
		void IGControlContainer.OnGControlAdding(GControlEventArgs e)
		{
			this.OnGControlAdding(e);
		}

		void IGControlContainer.OnGControlAdded(GControlEventArgs e)
		{
			this.OnGControlAdded(e);
		}

		void IGControlContainer.OnGControlRemoving(GControlEventArgs e)
		{
			this.OnGControlRemoving(e);
		}

		void IGControlContainer.OnGControlRemoved(GControlEventArgs e)
		{
			this.OnGControlRemoved(e);
		}

		void IGControlContainer.OnGControlZOrderChanged(EventArgs e)
		{
			OnGControlZOrderChanged(e);
		}

		void IGControlContainer.OnFormClosing(FormClosingEventArgs e)
		{
			this.OnFormClosing(e);
		}

		void IGControlContainer.OnFormClosed(FormClosedEventArgs e)
		{
			this.OnFormClosed(e);
		}
		#endregion

		#region 任何需要处理的事件過程在这里进行
		/// <summary>
		///收到内部控件FormClosing消息时执行
		/// </summary>
		protected virtual void OnFormClosing(FormClosingEventArgs e)
		{
			// The form-closing notice is passed through the agent so that the children receive it.
			this.containerAgent.OnFormClosing(e);
		}

		/// <summary>
		/// 收到内部控件FormClosed消息时执行
		/// </summary>
		protected virtual void OnFormClosed(FormClosedEventArgs e)
		{
			this.containerAgent.OnFormClosed(e);
		}

		#region 内部控件集变化处理过程
		/// <summary>
		/// 当控件添加之前
		/// </summary>
		protected virtual void OnGControlAdding(GControlEventArgs e)
		{
		}

		/// <summary>
		/// 当控件添加之后
		/// </summary>
		protected virtual void OnGControlAdded(GControlEventArgs e)
		{
			// The dock layout is redone when a child arrives, unless the host is disposed, and
			// then the GControlAdded handlers stored under the key defined on GControl are raised.
			if (!this.IsDisposed)
				this.PerformDockLayout();
			GControlEventHandler handler = (GControlEventHandler)this.Events[GControl.EventGControlAdded];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// 当控件移除之前
		/// </summary>
		protected virtual void OnGControlRemoving(GControlEventArgs e)
		{
		}

		/// <summary>
		/// 当控件移除之后
		/// </summary>
		protected virtual void OnGControlRemoved(GControlEventArgs e)
		{
			// The same steps as for an added child: relayout unless disposed, then raise
			// GControlRemoved.
			if (!this.IsDisposed)
				this.PerformDockLayout();
			GControlEventHandler handler = (GControlEventHandler)this.Events[GControl.EventGControlRemoved];
			if (handler != null) handler(this, e);
		}
		/// <summary>
		/// 当附属控件Z序改变时处理
		/// </summary>
		protected virtual void OnGControlZOrderChanged(EventArgs e)
		{
			// Dock layout depends on the order of the children, so a change in stacking order
			// reruns it.
			this.PerformDockLayout();
		}
		#endregion
		#endregion

		bool IControl.ProcessKeyPreview(ref Message m)
		{
			return this.ProcessKeyPreview(ref m);
		}

		bool IControl.ProcessCmdKey(ref Message m, Keys keyData)
		{
			return this.ProcessCmdKey(ref m,keyData);
		}

		bool IControl.ProcessDialogKey(Keys keyData)
		{
			return this.ProcessDialogKey(keyData);
		}

		bool IControl.ProcessDialogChar(char charCode)
		{
			return this.ProcessDialogChar(charCode);
		}

		bool IControl.ProcessKeyMessage(ref Message m, bool parentPreview)
		{
			// With a parent preview, ProcessKeyMessage lets the parent chain preview the key
			// before the key events are raised; without one, ProcessKeyEventArgs raises the key
			// events directly.
			if (parentPreview)
				return this.ProcessKeyMessage(ref m);
			return this.ProcessKeyEventArgs(ref m);
		}
		#region IGControlHost Members

		bool IGControlTopContainer.IsTransparencyForm
		{
			get { return false; }
		}
		#endregion

		#region IGraphicContextControl 成员

		IntPtr IGraphicContextControl.GetDC()
		{
			// Reading Handle creates the window if it does not exist yet; each DC obtained here
			// must be released through ReleaseDC on the same window.
			return DORLAVIO.Forms.Win32NativeMethods.GetDC(new HandleRef(this, this.Handle));
		}

		void IGraphicContextControl.ReleaseDC(IntPtr dc)
		{
			DORLAVIO.Forms.Win32NativeMethods.ReleaseDC(new HandleRef(this, this.Handle), new HandleRef(null, dc));
		}

		/// <summary>
		/// 滚动特定控件
		/// </summary>
		/// <remarks>
		/// 在调用这个方法后可以自动发送WM_PAINT
		/// </remarks>
		public void ScrollWindow(Point offset, Rectangle scrollRect, Rectangle clipRect, Rectangle updateRect, IntPtr hrgnUpdate, ScrollWindowFlags flags)
		{
			// When children are scrolled and scrolling is not virtual, each child's stored
			// position is moved by the offset so that hit testing matches the moved pixels.
			if ((flags & ScrollWindowFlags.ScrollChildren) == ScrollWindowFlags.ScrollChildren)
			{
				//应用滚动效果到子控件，当控件不是采用虚拟滚动时，调整控件位置
				if (!this.VirtualScroll)
				{
					foreach (GControl childCtl in this.GControls)
					{
						childCtl.OffsetBy(offset.X, offset.Y);
					}
				}
			}
			// The rectangles are converted to the native rectangle type, and the flags are passed
			// unchanged to ScrollWindowEx.
			DORLAVIO.Forms.Win32NativeMethods.COMRECT sr = DORLAVIO.Forms.Win32NativeMethods.COMRECT.FromXYWH(scrollRect.X, scrollRect.Y, scrollRect.Width, scrollRect.Height);
			DORLAVIO.Forms.Win32NativeMethods.COMRECT cpr = DORLAVIO.Forms.Win32NativeMethods.COMRECT.FromXYWH(clipRect.X, clipRect.Y, clipRect.Width, clipRect.Height);
			DORLAVIO.Forms.Win32NativeMethods.COMRECT upr = DORLAVIO.Forms.Win32NativeMethods.COMRECT.FromXYWH(updateRect.X, updateRect.Y, updateRect.Width, updateRect.Height);

			DORLAVIO.Forms.Win32NativeMethods.ScrollWindowEx(new HandleRef(this, this.Handle),
				offset.X, offset.Y, sr, cpr, hrgnUpdate, upr, (int)flags);
		}
		#endregion

		#region ICaretHostControl Members

		bool ICaretHostControl.CreateCaret(IControl control, IntPtr hbmp, Size caretSize)
		{
			// The caret belongs to the host window whichever child asks for it; the control
			// argument is not used.
			return DORLAVIO.Forms.Win32NativeMethods.CreateCaret(new HandleRef(this, this.Handle), new HandleRef(null, hbmp), caretSize.Width, caretSize.Height);
		}

		bool ICaretHostControl.ShowCaret(IControl control, bool fShow)
		{
			bool result = false;
			// Without a window handle nothing is shown or hidden, and false is returned.
			if (this.IsHandleCreated)
			{
				if (fShow)
					result = DORLAVIO.Forms.Win32NativeMethods.ShowCaret(new HandleRef(this, this.Handle));
				else
					result = DORLAVIO.Forms.Win32NativeMethods.HideCaret(new HandleRef(this, this.Handle));
			}
			return result;
		}

		bool ICaretHostControl.SetCaretPos(IControl control, Point pt)
		{
			// The caret position is in the host's client coordinates, so the child must convert
			// its point first.
			return DORLAVIO.Forms.Win32NativeMethods.SetCaretPos(pt.X, pt.Y);
		}

		Point ICaretHostControl.GetCaretPos()
		{
			Point result = new Point();
			DORLAVIO.Forms.Win32NativeMethods.GetCaretPos(out result);
			return result;
		}
		#endregion

		#region IGControlHost Members
		void IGControlTopContainer.SendCancelMode(GControl sender)
		{
			// WM_CANCELMODE is sent to the host window first; then a visible modal child is told
			// to cancel its mode, with the sender passed along.
			DORLAVIO.Forms.Win32NativeMethods.SendMessage(new HandleRef(this, this.Handle), NativeWindowMessage.WM_CANCELMODE, 0, 0);
			IFocusableGControl ctrl = this.modeControl;
			if (ctrl != null && ctrl.Visible)
				ctrl.DoCancelMode(sender);
		}
		#endregion

		#region IGToolTipContainer Members
		void IGToolTipContainer.OnControlCloseToolTip(IGToolTipControl sender)
		{
			IGToolTipControl tipCtl = this.currentTipControl;
			// Only the current candidate can close the tip. The closed notification is sent only
			// if the tip had been armed for it, and the window is hidden if it is visible.
			if (tipCtl == sender)
			{
				//计划关闭提示
				this.tipCursorRect = Rectangle.Empty;
				this.currentTipControl = null;
				if (tipCtl != null)
				{
					if (this.tipingControl == tipCtl)
					{
						this.tipingControl = null;
						tipCtl.InvokeToolTipClosed(EventArgs.Empty);
					}
				}
				if (toolTip != null && this.toolTip.Visible)
				{
					this.toolTip.Hide(this);
				}
			}
		}

		void IGToolTipContainer.OnToolTipChanged(IGToolTipControl sender)
		{
			IGToolTipControl tipCtl = this.currentTipControl;
			// Same as closing, but the tooltip window is hidden whenever it is active, so a new
			// text can be shown on the next arming.
			if (tipCtl == sender)
			{
				//计划关闭提示
				this.tipCursorRect = Rectangle.Empty;
				this.currentTipControl = null;
				if (tipCtl != null)
				{
					if (this.tipingControl == tipCtl)
					{
						this.tipingControl = null;
						tipCtl.InvokeToolTipClosed(EventArgs.Empty);
					}
				}
				if (toolTip != null && this.toolTip.Active)
				{
					this.toolTip.Hide(this);
				}
			}
		}
		/// <summary>
		/// 更改当前提示控件
		/// </summary>
		void IGToolTipContainer.OnControlMouseEnter(IGToolTipControl enterControl)
		{
			IGToolTipControl tipCtl = this.currentTipControl;
			// The entered control becomes the candidate; the idle handler then climbs from it to
			// the nearest control that has a tooltip.
			if (tipCtl != enterControl && this.showToolTips)
			{
				this.currentTipControl = enterControl;
			}
		}
		/// <summary>
		/// 当进入其他控件领域，当前提示控件置为null
		/// （计时器触发前）
		/// </summary>
		void IGToolTipContainer.OnControlMouseLeave(IGToolTipControl leaveControl)
		{
			IGToolTipControl tipCtl = this.currentTipControl;
			// The tip is reset when the control being left is the candidate, is null, or is an
			// ancestor of the candidate.
			if (leaveControl == tipCtl || (leaveControl == null) || leaveControl.IsDescendant(tipCtl))
			{
				this.tipCursorRect = Rectangle.Empty;
				this.currentTipControl = null;
				if (tipCtl != null)
				{
					if (this.tipingControl == tipCtl)
					{
						this.tipingControl = null;
						tipCtl.InvokeToolTipClosed(EventArgs.Empty);
					}
				}
				if (toolTip != null)
					this.toolTip.Hide(this);
			}
			// The nearest Hot control, starting with the one being left and moving up its parents,
			// becomes the new candidate. Example: leaving a button for its still-Hot panel makes
			// the panel the candidate.
			IGToolTipControl hasHotCtl = this.FindParentHotControl(leaveControl) as IGToolTipControl;
			if (hasHotCtl != null)
			{
				this.currentTipControl = hasHotCtl;
			}
		}
		private IGControl FindParentHotControl(IGControl control)
		{
			// The climb stops at the first parent that is not an IGControl and returns null if no
			// control on the way is Hot.
			for (; control != null; control = control.Parent as IGControl)
			{
				if (control.Hot) break;
			}
			return control;
		}
		#endregion
		#region GDI图像相关接口
		/// <summary>
		/// 创建windows绘制设备
		/// </summary>
		public DORLAVIO.GDI.WindowsGraphics CreateWinGraphics()
		{
			// Reading Handle creates the window if needed before the graphics object is built on
			// it.
			return DORLAVIO.GDI.WindowsGraphics.FromHwnd(this.Handle);
		}
		#endregion
		#region 常规用户事件
		/// <summary>
		/// 内部控件增加消息
		/// </summary>
		[Browsable(true)]
		[Category("Behavior")]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public event GControlEventHandler GControlAdded
		{
			// The event keys come from GControl, so the host and OnGControlAdded share the same
			// storage keys.
			add { Events.AddHandler(GControl.EventGControlAdded, value); }
			remove { Events.RemoveHandler(GControl.EventGControlAdded, value); }
		}

		/// <summary>
		/// 内部控件移除消息
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[Category("Behavior")]
		[Browsable(true)]
		public event GControlEventHandler GControlRemoved
		{
			add { Events.AddHandler(GControl.EventGControlRemoved, value); }
			remove { Events.RemoveHandler(GControl.EventGControlRemoved, value); }
		}
		#endregion
		#region Ime支持
		/// <summary>
		/// 初始化ImeContext
		/// </summary>
		public void InitImeContext()
		{
			// The IME context is created on first use; every IME method below calls this first, so
			// imeContext is never null when it is used.
			if (this.imeContext == null)
				this.imeContext = new GImeContext(this);
		}
		/// <summary>
		/// 设置当前状态
		/// </summary>
		public void SetImeStatus(ImeMode imeMode)
		{
			this.InitImeContext();
			this.imeContext.SetImeStatus(imeMode);
		}
		/// <summary>
		/// 设置打开状态
		/// </summary>
		public void SetOpenStatus(bool open)
		{
			this.InitImeContext();
			this.imeContext.SetOpenStatus(open);
		}
		/// <summary>
		/// 获取ImeModeStatus
		/// </summary>
		public ImeMode GetImeMode()
		{
			this.InitImeContext();
			return this.imeContext.GetImeMode();
		}
		[Browsable(false)]
		/// <summary>
		/// 获取句柄
		/// </summary>
		public IntPtr HIMC
		{
			get
			{
				this.InitImeContext();
				return this.imeContext.HIMC;
			}
		}
		#endregion

		public bool IsAncestor(IControl ancestor)
		{
			if (ancestor != null)
			{
				// The walk starts at the parent, so the host is not its own ancestor, and it stops
				// at the first parent that does not implement IControl. A null argument returns
				// false.
				for (IControl control = this.Parent as IControl; control != null; control = control.Parent as IControl)
				{
					if (control == ancestor)
						return true;
				}
			}
			return false;
		}

		public bool IsDescendant(IControl descendant)
		{
			if (descendant == null) return false;
			// The walk starts from the candidate's parent, so the host is not its own descendant.
			// A null argument returns false.
			for (IControl control = descendant.Parent as IControl; control != null; control = control.Parent as IControl)
			{
				if (control == this)
					return true;
			}
			return false;
		}

		#region DORLAVIO.Localization.ILocalizationContainer Members
		/// <summary>
		/// 检索子控件
		/// </summary>
		/// <param name="ctlName">要检索的控件name</param>
		/// <param name="recursion">是否递归检索</param>
		public virtual Component FindChildComponent(string ctlName, bool recursion)
		{
			return FindChildControl(this, ctlName, recursion);
		}
		/// <summary>
		/// 查找子控件
		/// </summary>
		/// <param name="parent">父控件</param>
		private static Component FindChildControl(Control parent,string ctlName,bool recursion)
		{
			// The search is depth-first over the WinForms Controls tree and compares names without
			// case. A child that is itself a localization container searches its own subtree, and
			// its result is final for that branch.
			foreach (Control childCtl in parent.Controls)
			{
				if (String.Compare(childCtl.Name, ctlName, true) == 0) return childCtl;
				if (recursion)
				{
					DORLAVIO.Localization.ILocalizationContainer childLangContainer = childCtl as DORLAVIO.Localization.ILocalizationContainer;
					if (childLangContainer != null)
					{
						Component childComponent = childLangContainer.FindChildComponent(ctlName, recursion);
						if (childComponent != null) return childComponent;
						continue;
					}
					else
					{
						Component childComponent = FindChildControl(childCtl, ctlName, recursion);
						if (childComponent != null) return childComponent;
					}
				}
			}
			return null;
		}

		public virtual Component FindChildComponent(Component component, string name, bool recursion)
		{
			// A component that is not a Control returns null.
			Control ctl = component as Control;
			if (ctl != null)
				return FindChildControl(ctl, name, recursion);
			return null;
		}

		private ToolTip FindToolTip(ContainerControl AFormOrFrame, string propName)
		{
			Type t = AFormOrFrame.GetType();

			// A propName of exactly "ToolTip" returns the first field of type ToolTip. Otherwise
			// the field name is the text after nine characters; for example "ToolTipXYtoolTip1"
			// looks up "toolTip1". Lengths other than seven and shorter than nine make Substring
			// throw.
			int pfxLen = "ToolTip".Length;

			if (propName.Length == pfxLen)
			{
				// Only fields visible on the runtime type are searched, so private fields declared
				// in base classes are not found, and GetFields returns fields in no guaranteed
				// order.
				FieldInfo[] infos = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				foreach (FieldInfo fi in infos)
				{
					if (fi.FieldType == typeof(ToolTip))
						return fi.GetValue(AFormOrFrame) as ToolTip;
				}
				return null;
			}
			else
			{
				string fieldName = propName.Substring(pfxLen + 2);
				FieldInfo[] infos = t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				foreach (FieldInfo fi in infos)
				{
					if (fi.FieldType == typeof(ToolTip) && fi.Name == fieldName)
						return fi.GetValue(AFormOrFrame) as ToolTip;
				}
				return null;
			}
		}

		public virtual bool SetToolTip(string tipMemberName, object instance, string tipText)
		{
			ToolTip t = FindToolTip(this, tipMemberName);
			if (t != null)
			{
				// The instance is cast with as, so a target that is not a Control passes null to
				// SetToolTip; true means only that a ToolTip field was found.
				t.SetToolTip(instance as Control, tipText);
				return true;
			}
			return false;
		}
		#endregion
		#region DORLAVIO.Localization.ILocalizationContainer 成员
		void DORLAVIO.Localization.ILocalizationContainer.OnLanguageChanged(EventArgs args)
		{
			this.OnLanguageChanged(args);
		}
		/// <summary>
		/// 配置自定义组件
		/// </summary>
		void DORLAVIO.Localization.ILocalizationContainer.OnCustomComponentLanguage(DORLAVIO.Localization.CustomComponentLanguageEventArgs args)
		{
			OnCustomComponentLanguage(args);
		}

		void DORLAVIO.Localization.ILocalizationContainer.OnLoadLanguage(EventArgs args)
		{
			this.OnLoadLanguage(args);
		}
		protected virtual void OnLoadLanguage(EventArgs e)
		{
			// Called from OnLoad before the Load event, and also through the localization
			// interface.
			DORLAVIO.Localization.ML.LoadFormLangRes(this);
		}
		#region 特殊的需要自行维护的语言载入时间
		/// <summary>
		/// 语言已经发帛
		/// </summary>
		protected virtual void OnLanguageChanged(EventArgs args)
		{
			// The handlers stored under EventLanguageChanged are raised with this host as the
			// sender.
			EventHandler handler = (EventHandler)Events[EventLanguageChanged];
			if (handler != null)
				handler(this, args);
		}
		/// <summary>
		/// 配置自定义组件
		/// </summary>
		protected virtual void OnCustomComponentLanguage(DORLAVIO.Localization.CustomComponentLanguageEventArgs args)
		{
			// Custom component handlers receive only the arguments, with no sender.
			var handler = (DORLAVIO.Localization.CustomComponentLanguageEventHandler)Events[EventCustomComponentLanguage];
			if (handler != null)
				handler(args);
		}

		[Category("DORLAVIO")]
		public event EventHandler LanguageChanged
		{
			add { Events.AddHandler(EventLanguageChanged, value); }
			remove { Events.RemoveHandler(EventLanguageChanged, value); }
		}
		[Category("DORLAVIO")]
		public event DORLAVIO.Localization.CustomComponentLanguageEventHandler CustomComponentLanguage {
			add { Events.AddHandler(EventCustomComponentLanguage, value); }
			remove { Events.RemoveHandler(EventCustomComponentLanguage, value); }
		}
		#endregion

		string DORLAVIO.Localization.ILocalizationContainer.Name
		{
			get
			{
				return this.Name;
			}
			set
			{
				this.Name = value;
			}
		}
		#endregion
		#region private 字段集
		/// <summary>
		/// Created in the constructor and set to null in Dispose; nearly every layout, paint and
		/// message path goes through it.
		/// </summary>
		private GContainerAgent containerAgent;
		private DORLAVIO.Forms.ControlSkinHelper skinHelper;
		private GImeContext imeContext;
		/// <summary>
		/// 控制焦点
		/// </summary>
		private IFocusableGControl focusedControl;
		/// <summary>
		/// 标记模式控件
		/// </summary>
		private IFocusableGControl modeControl;
		private GToolTip toolTip;
		/// <summary>
		/// 当前控件
		/// </summary>
		private IGToolTipControl currentTipControl;
		/// <summary>
		/// 真正的提示控件
		/// </summary>
		private IGToolTipControl tipingControl;
		/// <summary>
		/// The screen rectangle in which a shown tip stays open; it is empty when no rectangle is
		/// recorded, and leaving it closes the tip.
		/// </summary>
		private Rectangle tipCursorRect;
		/// <summary>
		/// Created on the first idle arming and stopped on every tick, so each arming shows at most
		/// one tip.
		/// </summary>
		private Timer tipTimer;
		private bool showKeyboardCues;
		private bool showFocusCues;
		/// <summary>
		/// 正在释放？
		/// </summary>
		private bool isDisposing;
		/// <summary>
		/// 是否支持平滑滚动
		/// </summary>
		private bool smoothScroll;
		private bool hot;
		/// <summary>
		/// 当用户主题变迁时所处于的通知编号索引值
		/// </summary>
		private int _skinNotifIdx;
		#region GControl实现接口字段

		/// <summary>
		/// Raised by this class's SuspendLayout and lowered by ResumeLayout; layout passes are
		/// skipped while it is above zero.
		/// </summary>
		private int layoutSuspendCount;
		private DockOrderRules dockRules;
		/// <summary>
		/// The last scrollbar value seen on each axis in OnScroll; thumb events measure their delta
		/// against it.
		/// </summary>
		private Point lastScrollPos;
		#endregion
		#endregion

	}
}
