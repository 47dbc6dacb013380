using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Mouse event data that also carries the clicked node; the wheel delta passed to the base is
	/// always zero.
	/// </summary>
	public class GCustomTreeNodeMouseClickEventArgs : MouseEventArgs
	{
		private GCustomTreeNode node = null;

		/// <summary>
		///  The standard constructor for GCustomTreeNodeMouseClickEventArgs
		/// </summary>
		public GCustomTreeNodeMouseClickEventArgs(GCustomTreeNode node, MouseButtons button, int clicks, int x, int y)
			: base(button, clicks, x, y, 0) 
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
