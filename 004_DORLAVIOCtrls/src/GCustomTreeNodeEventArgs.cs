/*
 * Event arguments carrying a single tree node, fixed at construction and exposed read-only through
 * Node.
 */
using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	public class GCustomTreeNodeEventArgs : EventArgs
	{
		private GCustomTreeNode node;

		public GCustomTreeNodeEventArgs(GCustomTreeNode node)
		{
			this.node = node;
		}

		public GCustomTreeNode Node
		{
			get
			{
				return this.node;
			}
		}
	}
}
