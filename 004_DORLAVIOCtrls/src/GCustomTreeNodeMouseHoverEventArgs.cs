using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Event data naming the hovered node; the node is readonly and never changes after
	/// construction.
	/// </summary>
	public class GCustomTreeNodeMouseHoverEventArgs : EventArgs
	{
		private readonly GCustomTreeNode node;

		public GCustomTreeNodeMouseHoverEventArgs(GCustomTreeNode node)
		{
			this.node = node;
		}

		/// <summary>
		///  Returns the node associated with this event.
		/// </summary>
		public GCustomTreeNode Node
		{
			get
			{
				return node;
			}
		}
	}
}
