using System.Windows.Forms;
using DORLAVIO.Properties;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Mouse event data that also carries the clicked node; the wheel delta passed to the base is
	/// always zero.
	/// </summary>
	public class GTreeNodeMouseClickEventArgs : MouseEventArgs
	{
		private GTreeNode node = null;

		/// <summary>
		///  The standard constructor for GTreeNodeMouseClickEventArgs
		/// </summary>
		public GTreeNodeMouseClickEventArgs(GTreeNode node, MouseButtons button, int clicks, int x, int y)
			: base(button, clicks, x, y, 0) 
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
