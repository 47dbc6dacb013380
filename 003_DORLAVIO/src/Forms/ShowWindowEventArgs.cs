/*
 * Carries whether a window is being shown or hidden, plus a status value, with a Handled flag that
 * starts false and that a handler may set.
 */
using System;
namespace DORLAVIO.Forms {
	
	public class ShowWindowEventArgs : EventArgs {
		
		private bool show;
		private bool handled;
		private ShowWindowStatus status;
		
		public ShowWindowEventArgs( bool isShow, ShowWindowStatus status ) {
			show = isShow;
			this.status = status;
		}
		
		public bool Show {
			get {
				return show;
			}
		}
		
		public ShowWindowStatus Status {
			get {
				return status;
			}
		}

		public bool Handled {
			get {
				return handled;
			}
			set {
				handled = value;
			}
		}
	}
}
