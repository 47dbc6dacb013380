/*
 * Event arguments for a drop-down that is about to close and one that has closed. Both carry the
 * close reason, using ToolStripDropDownCloseReason under the alias GDropDownCloseReason, and the
 * closing variant can be cancelled.
 */
using System;
using System.Windows.Forms;
using GDropDownCloseReason = System.Windows.Forms.ToolStripDropDownCloseReason;

namespace DORLAVIO.Ctrls
{
	public class GDropDownClosingEventArgs : System.ComponentModel.CancelEventArgs
	{
		private GDropDownCloseReason closeReason;
		public GDropDownClosingEventArgs(GDropDownCloseReason reason)
		{
			this.closeReason = reason;
		}

		public GDropDownCloseReason CloseReason
		{
			get
			{
				return this.closeReason;
			}
		}
	}

	public class GDropDownClosedEventArgs : EventArgs
	{
		private GDropDownCloseReason closeReason;
		public GDropDownClosedEventArgs(GDropDownCloseReason reason)
		{
			this.closeReason = reason;
		}

		public GDropDownCloseReason CloseReason
		{
			get
			{
				return this.closeReason;
			}
		}
	}
}
