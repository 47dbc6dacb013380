using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DORLAVIO.Forms {
	
	/// <summary>
	/// 钩子绑定类，用于绑定其他的非自己的窗体过程
	/// </summary>
	public class WindowHooker {
		
		private IntPtr hwnd;
		
		private IntPtr oldWndProc;
		private WndProcHandler newWndProc;
		private Win32NativeMethods.WndProc wndProc;
		private AfterWndProc afterWndProc;
		/// <summary>
		/// 钩子绑定窗体过程对象
		/// 可以接管控件的回调
		/// </summary>
		public WindowHooker() {
			// The delegate is held in a field so that it stays alive for as long as native code
			// holds its function pointer.
			wndProc = new Win32NativeMethods.WndProc( WndProc );
		}
		
		/// <summary>
		/// 代替窗体自带的WndProc方法
		/// C#中的消息循环的时最原生的消息分派机制，默认所有消息都会分给WndProc
		/// 重写WndProc方法可以先处理自己关心的消息。
		/// 最后调用base.WndProc把消息交给窗体原设计的WndProc处理
		/// 
		/// 被替换后，除非自动调用老的WndPrc过程，否则所有的，不被处理的消息，丢弃掉
		/// 
		/// 也不要频繁的SubClass和SubClass，这样效率很低。
		/// </summary>
		/// <param name="hWnd"></param>
		/// <param name="msg"></param>
		/// <param name="wParam"></param>
		/// <param name="lParam"></param>
		/// <returns></returns>
		private IntPtr WndProc( IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam ) {
			// Exceptions are reported through the thread-exception handler and not allowed to
			// unwind into native code. In that case the message result stays at whatever was set
			// before the throw.
			Message m = Message.Create( hWnd, msg, wParam, lParam );
			try {
				//调用回调函数，检查是否已经处理好了这个消息
				bool handled = false;
				if ( newWndProc != null ) {
					newWndProc( ref m, ref handled );
				}
				//如果还没有处理，那么交给原本的回调
				if ( !handled ) {
					// Messages that were not handled go to the window procedure that was replaced.
					CallDefWindowProc( ref m );
				}
				//所有处理都完成后，再调用一次后续处理过程
				if ( afterWndProc != null ) {
					// The after-callback runs for every message, handled or not, and can read or
					// change m.Result.
					afterWndProc( ref m );
				}
			} catch ( Exception ex ) {
				Application.OnThreadException( ex );
			}
			return m.Result;
		}
		
		/// <summary>
		/// 调用老的窗体过程，原窗体的消息处理过程
		/// 记住一定要调用这个方法，才能把消息传递给窗体默认的过程的啦
		/// </summary>
		/// <param name="m">窗口消息</param>
		public void CallDefWindowProc( ref Message m ) {
			m.Result = Win32NativeMethods.CallWindowProc( oldWndProc, m.HWnd, m.Msg, m.WParam, m.LParam );
		}
		
		/// <summary>
		/// 绑定指定窗体句柄的窗体过程
		/// </summary>
		/// <param name="hwnd">要绑定的窗口句柄</param>
		/// <param name="newWndProc">绑定后回调的处理过程</param>
		public void SubClass( IntPtr hwnd, WndProcHandler newWndProc ) {
			SubClass( hwnd, newWndProc, null );
		}
		
		/// <summary>
		/// 绑定指定窗体句柄的窗体过程
		/// </summary>
		/// <param name="hwnd">要绑定的窗口句柄</param>
		/// <param name="newWndProc">绑定后回调的处理过程</param>
		/// <param name="afterWndProc">所有处理函数都调用过之后，才会调用这个方法</param>
		public void SubClass( IntPtr hwnd, WndProcHandler newWndProc, AfterWndProc afterWndProc ) {
			// Any existing hook is removed first, so one instance hooks at most one window at a
			// time. A hook that cannot be removed stays in place and no new window is hooked.
			UnSubClass();
			if ( Hooked ) {
				return;
			}
			this.hwnd = hwnd;
			this.newWndProc = newWndProc;
			this.afterWndProc = afterWndProc;
			// SetWindowLong returns the previous procedure. A zero return leaves Hooked false.
			oldWndProc = Win32NativeMethods.SetWindowLong( new HandleRef(this, hwnd), Win32NativeMethods.GWL_WNDPROC, wndProc );
		}
		
		/// <summary>
		/// 解除消息绑定
		/// </summary>
		public void UnSubClass() {
			HandleRef hwndRef = new HandleRef(this, hwnd);
			// Nothing is restored if the window is already destroyed or no hook was installed.
			if ( oldWndProc != IntPtr.Zero && Win32NativeMethods.IsWindow( hwndRef ) ) {
				IntPtr currentWndProc = Win32NativeMethods.GetWindowLong( hwndRef, Win32NativeMethods.GWL_WNDPROC );
				IntPtr ptr = Marshal.GetFunctionPointerForDelegate( wndProc );
				// The old procedure is restored only if this hook is still the current one.
				// Otherwise a procedure installed later would be cut out of the chain.
				if ( currentWndProc == ptr ) {
					Win32NativeMethods.SetWindowLong( hwndRef, Win32NativeMethods.GWL_WNDPROC, new HandleRef(null, oldWndProc ) );
				} else {
					// The hook is still in the chain, so the old procedure is kept for forwarding.
					return;
				}
			}
			// The fields are reset once the hook is out of the chain or the window is gone, so
			// Hooked reports false afterwards.
			oldWndProc = IntPtr.Zero;
			hwnd = IntPtr.Zero;
		}
		
		public IntPtr Handle {
			get {
				return hwnd;
			}
		}
		
		public bool Hooked {
			get {
				return oldWndProc != IntPtr.Zero;
			}
		}
	}
}
