using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Plain event data carrying the tree node the event concerns.
	/// </summary>
	public class GTreeNodeEventArgs : EventArgs
	{
		private GTreeNode node;

		public GTreeNodeEventArgs(GTreeNode node)
		{
			this.node = node;
		}

		public GTreeNode Node
		{
			get
			{
				return this.node;
			}
		}
	}
}
