/*
 * Describes a pending window-state change, holding the current state and the target state, with an
 * AllowChange flag whose starting value the sender chooses.
 */
using System;
using System.Windows.Forms;
namespace DORLAVIO.Forms {
	
	public class WindowStateChangingEventArgs : EventArgs {
		
		private FormWindowState oldState;
		private FormWindowState newState;
		private bool allowChange;
		
		public WindowStateChangingEventArgs( FormWindowState oldState, FormWindowState newState, bool allowChange ) {
			this.oldState = oldState;
			this.newState = newState;
			this.allowChange = allowChange;
		}

		/// <summary>
		/// 当前状态
		/// </summary>
		public FormWindowState OldState {
			get {
				return oldState;
			}
		}

		/// <summary>
		/// 预备改变的目标状态
		/// </summary>
		public FormWindowState NewState {
			get {
				return newState;
			}
		}

		/// <summary>
		/// 是否允许改变到目标状态
		/// </summary>
		public bool AllowChange {
			get {
				return allowChange;
			}
			// The only writable member: a handler sets it to allow or refuse the move to NewState,
			// and it overwrites the constructor's value.
			set {
				allowChange = value;
			}
		}
	}
}
