/*
 * Event arguments that pair a tree node with the TreeViewAction behind the event.
 */
using System;
using System.Windows.Forms;
using DORLAVIO;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	public class GCustomTreeViewEventArgs : EventArgs
	{
		private TreeViewAction action;
		private GCustomTreeNode node;
		
		/// <summary>
		/// Action keeps its default value here, which is TreeViewAction.Unknown.
		/// </summary>
		public GCustomTreeViewEventArgs(GCustomTreeNode node)
		{
			this.node = node;
		}

		public GCustomTreeViewEventArgs(GCustomTreeNode node, TreeViewAction action)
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
		
		public GCustomTreeNode Node
		{
			get
			{
				return this.node;
			}
		}
	}
}
