/*
 * Names the control an event concerns, plus an index; the GControl constructor stores -1, marking
 * args built without one.
 */
using System;
using DORLAVIO.Ctrls;

namespace DORLAVIO.Ctrls
{
	[Serializable]
	public class GControlEventArgs : EventArgs
	{
		private IGControl control;
		private int index;

		public GControlEventArgs(GControl control)
		{
			this.control = control;
			index = -1;
		}

		public GControlEventArgs(IGControl control, int index)
		{
			this.control = control;
			this.index = index;
		}

		public IGControl Control
		{
			get { return control; }
		}

		public int Index
		{
			get { return index; }
		}
	}
}
