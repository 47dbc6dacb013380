using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Event data naming the hovered node; the node is readonly and never changes after
	/// construction.
	/// </summary>
	public class GTreeNodeMouseHoverEventArgs : EventArgs
	{
		private readonly GTreeNode node;

		public GTreeNodeMouseHoverEventArgs(GTreeNode node)
		{
			this.node = node;
		}

		/// <summary>
		///  Returns the node associated with this event.
		/// </summary>
		public GTreeNode Node
		{
			get
			{
				return node;
			}
		}
	}
}
