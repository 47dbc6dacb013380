using System;
using System.Windows.Forms;
using DORLAVIO;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	public class GTreeViewEventArgs : EventArgs
	{
		private TreeViewAction action;
		private GTreeNode node;
		
		/// <summary>
		/// Action keeps its default TreeViewAction value, Unknown, when only the node is given.
		/// </summary>
		public GTreeViewEventArgs(GTreeNode node)
		{
			this.node = node;
		}

		public GTreeViewEventArgs(GTreeNode node, TreeViewAction action)
		{
			this.node = node;
			this.action = action;
		}

		public TreeViewAction Action
		{
			get
			{
				return this.action;
			}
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
