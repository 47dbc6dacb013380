/*
 * Reports a completed window-state change as a read-only pair: the state before and the state
 * after, both fixed when the instance is built.
 */
using System;
using System.Windows.Forms;
namespace DORLAVIO.Forms {
	
	public class WindowStateChangedEventArgs : EventArgs {
		
		private FormWindowState oldState;
		private FormWindowState newState;
		
		public WindowStateChangedEventArgs( FormWindowState oldState, FormWindowState newState ) {
			this.oldState = oldState;
			this.newState = newState;
		}

		/// <summary>
		/// 过去的状态
		/// </summary>
		public FormWindowState OldState {
			get {
				return oldState;
			}
		}

		/// <summary>
		/// 新的状态
		/// </summary>
		public FormWindowState NewState {
			get {
				return newState;
			}
		}
	}
}
