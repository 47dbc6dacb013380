/*
 * Implements a skinned caption-bar button that its owning SkinForm hit-tests and draws inside the
 * window's non-client area. The owner passes window messages to WndProcHandler, which hands each
 * one to a per-message handler. These handlers test the cursor against Bounds and update Hot and
 * Pressed, and each change of those flags invalidates the button's rectangle so Paint runs again.
 * Bounds gets a value only after CalcPos is called with the window rectangle. LoadSkin sets the
 * skin flags, which Visible and Enabled combine with the form's own settings. A release inside the
 * button raises Click, or, with no handler, sends the stored system command to the owner.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using DORLAVIO.Engine;

namespace DORLAVIO.Forms {

	/// <summary>
	/// 窗体标题栏按钮基类
	/// </summary>
	/// <remarks>
	/// 这个东西是标题栏按钮的基类
	/// 能处理可见，可操作，位置等问题，使用Win32API
	/// </remarks>
	[ToolboxItem( false), DesignerCategory("Code" )]
	public class FormCaptionButton : Component {
		
		/// <summary>
		/// Key for the Click handler in the component's Events list. One static object serves every
		/// instance because each instance keeps its own list.
		/// </summary>
		private static readonly object EVENT_CLICK	= new object();
		
		private const int HTCAPTION = 2;
		private const int WM_LBUTTONUP = 0x0202;
		private const int WM_NCMOUSEHOVER = 0x02A0;
		
		private	SkinForm	_owner;
		private int _skinPartId;
		/// <summary>
		/// Value answered to WM_NCHITTEST while the cursor is over the button. The values HTSYSMENU
		/// and HTCAPTION also change the click and paint behaviour below.
		/// </summary>
		private int _hitTest;
		/// <summary>
		/// Command sent as WM_SYSCOMMAND on a click when no Click handler is attached, with zero
		/// meaning none. Its value also picks the Visible and Enabled rules.
		/// </summary>
		private int _sysCmd;
		private Rectangle _bounds;
		private bool _hot;
		private bool _pressed;
		private bool _visible;
		private bool _enabled;
		private Icon _sysIcon;
		/// <summary>
		/// True from a button-down on the enabled button until the next button-up or double-click,
		/// so a hover message doesn't clear Pressed while the button is still held.
		/// </summary>
		private bool _mouseDowning;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="AOwner">拥有者是一个SkinForm对象，标题栏按钮必须有皮肤窗体作为支撑</param>
		/// <param name="skinPartId">皮肤配置中标题栏按钮的ID</param>
		/// <param name="hitTest">EvenBase.WM_NCHITTEST返回的值</param>
		/// <param name="sysCmd">按下按钮后，要发给窗体的消息</param>
		public FormCaptionButton( SkinForm AOwner, int skinPartId, int hitTest, int sysCmd ) {
			_owner = AOwner;
			_skinPartId = skinPartId;
			_hitTest = hitTest;
			_sysCmd = sysCmd;
			// Both skin flags start true, so until LoadSkin runs only the form's own settings
			// decide Visible and Enabled.
			_visible = true;
			_enabled = true;
		}
		
		/// <summary>
		/// 析构函数
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The cached icon belongs to this button, whether Paint built it or the Icon setter
			// supplied it, so it is released here.
			if ( _sysIcon != null ) {
				_sysIcon.Dispose();
				_sysIcon = null;
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// 加载皮肤
		/// </summary>
		/// <param name="skinItem"></param>
		/// <param name="skinHasScaled">skin默认的缩放性</param>
		protected internal void LoadSkin( SkinItem skinItem, bool skinHasScaled ) {
			// A null skinItem leaves the current flags unchanged. A part missing from the skin
			// reaches the private overload as null, which hides and disables the button.
			if ( skinItem != null ) {
				SkinItemPart rp = skinItem.Find( _skinPartId );
				// A part without its own scale setting takes the skin-wide default.
				if ( rp != null && !rp.Position.hasScaleNode ) {
					rp.Position.Scaled = skinHasScaled;
				}
				LoadSkin( rp );
			}
		}

		private void LoadSkin( SkinItemPart part ) {
			if ( part != null ) {
				// The skin shows the button only if the part is visible and its position is valid.
				_visible = part.Visible && part.Position.PosValid;
				_enabled = part.Enabled;
			} else {
				_visible = false;
				_enabled = false;
			}
		}
		
		/// <summary>
		/// 加载皮肤，简单的加载皮肤，用背皮肤中控制是否可见，是否可用的值
		/// </summary>
		protected internal void LoadSkin() {
			SkinItemPart rp = _owner.GetCaptionSkin( _skinPartId );
			LoadSkin( rp );
		}
		
		/// <summary>
		/// Recomputes Bounds from the window rectangle using the part's position rules. If the
		/// owner has no part for this ID, the previous Bounds is kept, and that is empty before the
		/// first successful call.
		/// </summary>
		public void CalcPos( Rectangle WindowRect ) {
			SkinItemPart rp = _owner.GetCaptionSkin( _skinPartId );
			if ( rp != null ) {
				_bounds = rp.Position.CalcBoundsRect( WindowRect );
			}
		}
		
		#region 鼠标处理 - hit鼠标位置校正
		
		/// <summary>
		/// Point(int) takes the low word as x and the high word as y, so an lParam of 0x00C80064
		/// gives (100, 200) in screen coordinates. The owner then converts that point to window
		/// coordinates to match Bounds.
		/// </summary>
		private Point NCMouseSmallPointToWindow( IntPtr pt ) {
			return _owner.ScreenToWindow( new Point( pt.ToInt32() ) );
		}
		#endregion
		
		#region --------- WndProc 窗体消息处理
		
		private void WMNCHitTest( ref Message m, ref bool Handled ) {
			if ( Visible && Enabled ) {
				if ( Bounds.Contains( NCMouseSmallPointToWindow( m.LParam ) ) ) {
					// Answering with the button's own hit-test code makes the system report later
					// non-client mouse messages over this area with that code.
					m.Result = (IntPtr)_hitTest;
					Handled = true;
				}
			}
		}
		
		private void WMNCMouseMove( ref Message m, ref bool Handled ) {
			if ( Visible && Enabled ) {
				if ( Bounds.Contains( NCMouseSmallPointToWindow( m.LParam ) ) ) {
					Hot = true;
					m.Result = (IntPtr)0;
					Handled = true;
					return;
				}
			}
			// Any move outside the button, or while it is hidden or disabled, clears Hot and
			// leaves the message unhandled.
			Hot = false;
		}
		
		private void WMNCMouseLeave( ref Message m, ref bool Handled ) {
			Hot = false;
		}
		
		/// <summary>
		/// Tick count of the last accepted button-down, which the double-click handler compares
		/// against.
		/// </summary>
		int lastClickTick;
		
		private void WMNCLButtonDown( ref Message m, ref bool Handled ) {
			if ( Visible ) {
				if ( Bounds.Contains( NCMouseSmallPointToWindow( m.LParam ) ) ) {
					if ( Enabled ) {
						lastClickTick = Environment.TickCount;
						_mouseDowning = true;
						Pressed = true;
						// For the system-menu button, the menu pops up at the button's bottom-left
						// corner after that corner is converted to screen coordinates.
						if ( _hitTest == Win32NativeMethods.HTSYSMENU ) {
							Point ptOrigin = new Point( _bounds.Left, _bounds.Bottom );  //左下角
							ptOrigin = _owner.WindowToScreen( ptOrigin );
							
							int popTime = Environment.TickCount;
							_owner.PopoupSysMenu( ptOrigin.X, ptOrigin.Y );
							
							//双击菜单，关闭窗体
							if ( Environment.TickCount - popTime <= SystemInformation.DoubleClickTime ) {
								//只有鼠标没有移动过才关闭，也就是还在菜单上
								ptOrigin = _owner.ScreenToWindow( Cursor.Position );
								// If the menu call returned within the double-click time and the
								// cursor is still over the button, the window is sent SC_CLOSE.
								if ( Bounds.Contains( ptOrigin ) ) {
									Win32NativeMethods.SendMessage( new HandleRef(_owner, _owner.Handle), Win32NativeMethods.WM_SYSCOMMAND, Win32NativeMethods.SC_CLOSE, 0 );
								}
							}
						}
						// A caption-type button leaves the message unhandled so the default
						// processing still receives it. Every other type consumes it.
						if ( _hitTest != HTCAPTION ) {
							Handled = true;
							m.Result = IntPtr.Zero;
						}
					}
				}
			}
		}
		
		private void WMNCLButtonUp( ref Message m, ref bool Handled ) {
			// Pressed is cleared first so a release anywhere ends the press, but the earlier value
			// decides whether this release counts as a click.
			bool pressed = _pressed;
			Pressed = false;	//放手就不算按下的，如果超出范围，鼠标放手也要算
			Point pt = NCMouseSmallPointToWindow( m.LParam );
			if ( Visible && Enabled ) {
				//按下的才能算
				if ( pressed ) {
					if ( Bounds.Contains( pt ) ) {
						_mouseDowning = false;
						if ( _hitTest != HTCAPTION ) {
							Handled = true;
							m.Result = IntPtr.Zero;
						}
						if ( pressed ) {
							EventHandler h = (EventHandler)Events[EVENT_CLICK];
							if ( h != null ) {
								// The event coordinates are relative to the button: with Bounds at
								// (300, 5), a release at (310, 12) gives X = 10 and Y = 7.
								h( this, new MouseEventArgs( MouseButtons.Left, 1, pt.X - _bounds.Left, pt.Y - _bounds.Top, 0 ) );
							} else if ( _sysCmd != 0 ) {
								// Hot is reset through the field, so no repaint is requested for
								// this change.
								_hot = false;	//点击后，Hot控件要处理一下
								_owner.Perform( Win32NativeMethods.WM_SYSCOMMAND, (IntPtr)_sysCmd, m.LParam );
							}
						}
					}
				}
			}
			_mouseDowning = false;
		}
		
		private void WMNCLButtonDbClick( ref Message m, ref bool Handled ) {
			Point pt = NCMouseSmallPointToWindow( m.LParam );
			if ( Visible && Enabled ) {
				if ( Bounds.Contains( pt ) ) {
					//干掉系统菜单窗体
					if ( _hitTest == Win32NativeMethods.HTSYSMENU ) {
						// For the system-menu button, a double-click that arrives at least the
						// system double-click time after the last button-down is consumed. A
						// quicker one is passed on.
						if ( Environment.TickCount - lastClickTick >= SystemInformation.DoubleClickTime ) {
							Handled = true;
							m.Result = IntPtr.Zero;
						}
					}
				}
			}
			_mouseDowning = false;
		}
		
		/// <summary>
		/// Handled is set to true only where a handler consumes the message, and m.Result is set
		/// along with it.
		/// </summary>
		public void WndProcHandler( ref Message m, ref bool Handled ) {
			switch ( m.Msg ) {
			case Win32NativeMethods.WM_NCMOUSEMOVE:
				WMNCMouseMove( ref m, ref Handled );
				break;
			case Win32NativeMethods.WM_NCHITTEST:
				WMNCHitTest( ref m, ref Handled );
				break;
			case Win32NativeMethods.WM_NCMOUSELEAVE:
				WMNCMouseLeave( ref m, ref Handled );
				break;
			case Win32NativeMethods.WM_NCLBUTTONDOWN:
				WMNCLButtonDown( ref m, ref Handled );
				break;
			case Win32NativeMethods.WM_NCLBUTTONUP:
				WMNCLButtonUp( ref m, ref Handled );
				break;
			case Win32NativeMethods.WM_NCLBUTTONDBLCLK:
				WMNCLButtonDbClick( ref m, ref Handled );
				break;
			// A release reported as a client-area message still ends a press that started on the
			// button.
			case WM_LBUTTONUP:
				Pressed = false;
				break;
			case WM_NCMOUSEHOVER:
				//如果不是正在按下按钮，取消按下状态
				if ( !_mouseDowning ) {
					Pressed = false;
				}
				break;
			}
		}
		#endregion
	
		/// <summary>
		/// 绘制动作
		/// </summary>
		/// <param name="args">SkinPaintEventArgs</param>
	    public void Paint( SkinPaintEventArgs args ) {
	        // Nothing is drawn while the button is hidden or before CalcPos has given it a size.
	        if ( Visible && !_bounds.IsEmpty ) {
				// Once a paint has thrown, every later paint goes through
				// SkinControlPaint.PaintException instead of retrying the skin.
				if ( exceptionWhilePainting ) {
					SkinControlPaint.PaintException( args, this.Bounds );
				} else {
					bool exception = false;
					try {
						SkinItemState state;
						if ( _hitTest == Win32NativeMethods.HTSYSMENU ) {
						    //系统菜单总是不会有状态的
						    state = _owner.GetCaptionSkin(_skinPartId, Enabled,
						        false, false, _owner.NCActive);
						} else {
							// The pressed look is requested only while the cursor is also over the
							// button, so a held button dragged off shows its normal state.
							state = _owner.GetCaptionSkin( _skinPartId, Enabled, Hot, Hot && Pressed, _owner.NCActive );
						}
						if ( state != null ) {
							state.Draw( args.WinGraphics, Bounds );
						} else if ( _hitTest == Win32NativeMethods.HTSYSMENU ) {
							// With no skin state, the system-menu button falls back to the form's
							// icon, which is converted to the button size once and then cached.
							if ( _sysIcon == null ) {
								_sysIcon = new Icon( _owner.Icon, Bounds.Size );
							}
							args.WinGraphics.DrawIcon( _sysIcon, Bounds );
						}
					} catch ( System.Exception ex ) {
						// The exception goes to the application's thread-exception handler instead
						// of leaving Paint.
						Application.OnThreadException( ex );
						exception = true;
					}
					if ( exception ) {
						exceptionWhilePainting = true;
					}
				}
	        }
	    }
		/// <summary>
		/// Set by the first paint exception and never reset by this class.
		/// </summary>
		private bool exceptionWhilePainting;

		public void Invalidate() {
			_owner.InvalidateWindowRect( Bounds );
		}
		
		#region --------- 属性
		
		///<summary>
		///这个控件是否可见
		///</summary>
		[DefaultValue(true), Browsable(false)]
		public bool Visible {
			get {
				bool value;
				// The form's settings are checked first. For example, in a maximized form the
				// maximize button is hidden and the restore button is shown, and both also need
				// ControlBox and MaximizeBox.
				switch ( _sysCmd ) {
				case Win32NativeMethods.SC_MINIMIZE:
					value = _owner.ControlBox && _owner.MinimizeBox && _owner.WindowState != FormWindowState.Minimized;
					break;
				case Win32NativeMethods.SC_MAXIMIZE:
					value = _owner.ControlBox && _owner.MaximizeBox && _owner.WindowState != FormWindowState.Maximized;
					break;
				case Win32NativeMethods.SC_RESTORE:
					value = _owner.ControlBox && _owner.MaximizeBox && _owner.WindowState != FormWindowState.Normal;
					break;
				case Win32NativeMethods.SC_CLOSE:
					value = _owner.ControlBox && _owner.CloseBox;
					break;
				default:
					// The system-menu button needs ControlBox, ShowIcon and one of the three
					// listed border styles. Other buttons without a known command depend only on
					// the skin flag.
					if ( _hitTest == Win32NativeMethods.HTSYSMENU ) {
						value = _owner.ControlBox && _owner.ShowIcon 
							&& ( _owner.FormBorderStyle == FormBorderStyle.Sizable || _owner.FormBorderStyle == FormBorderStyle.FixedSingle || _owner.FormBorderStyle == FormBorderStyle.Fixed3D )
						;
					} else {
						value = true;
					}
					break;
				}
				// The setter changes only the skin flag, so setting it to true can't show a button
				// that the form settings hide.
				return value && _visible;
			}
			set {
				_visible = value;
			}
		}
		
		///<summary>
		///是否可用，这个属性，会受窗体属性影响
		///而且如果窗体没有检查过按钮里的属性，这个属性也会不准确
		///</summary>
		[DefaultValue( true ), Browsable( false )]
		public bool Enabled {
			get {
				bool value;
				switch ( _sysCmd ) {
				case Win32NativeMethods.SC_MINIMIZE:
					value = _owner.WindowState != FormWindowState.Minimized;
					break;
				case Win32NativeMethods.SC_MAXIMIZE:
					value = _owner.WindowState != FormWindowState.Maximized;
					break;
				case Win32NativeMethods.SC_RESTORE:
					// Restore is enabled only when the form is maximized, yet it is visible
					// whenever the state isn't Normal, so a minimized form shows it disabled.
					value = _owner.WindowState == FormWindowState.Maximized;
					break;
				case Win32NativeMethods.SC_CLOSE:
					value = true;
					break;
				default:
					value = true;
					break;
				}
				return value && _enabled;
			}
			set {
			    _enabled = value;
			}
		}
		
		/// <summary>
		/// 是否处于，鼠标悬停的状态
		/// </summary>
		[Browsable( false )]
		public bool Hot {
			get {
				return _hot;
			}
			set {
				// Repaints only on a real change, so repeated mouse moves don't invalidate the
				// button.
				if ( value != _hot ) {
					_hot = value;
					Invalidate();
				}
			}
		}
		
		/// <summary>
		/// 是否处于按下的状态
		/// </summary>
		[Browsable( false )]
		public bool Pressed {
			get {
				return _pressed;
			}
			set {
				if ( value != _pressed ) {
					_pressed = value;
					Invalidate();
				}
			}
		}
		
		/// <summary>
		/// 控件的区域
		/// </summary>
		[Browsable( false )]
		public Rectangle Bounds {
			get {
				return _bounds;
			}
		}
		
		[Browsable( false )]
		public Rectangle ClientRectangle {
			get {
				// Same size as Bounds, with its origin at zero.
				return new Rectangle( 0, 0, _bounds.Width, _bounds.Height );
			}
		}

		[Browsable( false )]
		public Icon Icon {
			get {
				return _sysIcon;
			}
			set {
				// The previous icon is disposed, and the new one becomes owned by the button and
				// is disposed with it.
				if ( _sysIcon != null ) _sysIcon.Dispose();
				_sysIcon = value;
			}
		}
		
		#endregion
		
		#region --------- events
		
		/// <summary>
		/// 使用这个按钮代替默认命令后的回调
		/// </summary>
		[Browsable( false )]
		public event EventHandler Click {
			add { Events.AddHandler( EVENT_CLICK, value ); }
			remove { Events.RemoveHandler( EVENT_CLICK, value ); }
		}
		
		#endregion
	}
}
