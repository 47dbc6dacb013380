/*
 * Cancelable event arguments for a tree node action, carrying the node and the TreeViewAction. The
 * initial Cancel value comes from the constructor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DORLAVIO;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	public class GCustomTreeViewCancelEventArgs : CancelEventArgs
	{
		private TreeViewAction action;
		private GCustomTreeNode node;
		public GCustomTreeViewCancelEventArgs(GCustomTreeNode node, bool cancel, TreeViewAction action) : base(cancel)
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
