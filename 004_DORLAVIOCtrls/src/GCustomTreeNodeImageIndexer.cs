/*
 * Image index holder for a tree node that takes its ImageList from the owning node's tree view;
 * assigning ImageList has no effect.
 */
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
	internal class GCustomTreeNodeImageIndexer : ImageListIndexer
	{
		private GCustomTreeNode owner;
		public GCustomTreeNodeImageIndexer(GCustomTreeNode item)
		{
			this.owner = item;
		}

		public override ImageList ImageList
		{
			get
			{
				if(this.owner != null)
				{
					return this.owner.TreeView.ImageList;
				}
				return null;
			}
			set
			{

			}
		}
	}
}
