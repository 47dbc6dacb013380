/*
 * Read-only result of a hit test on the custom tree view: the node at the point and the part that
 * was hit, as TreeViewHitTestLocations flags.
 */
using System.Windows.Forms;
using DORLAVIO;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	public class GCustomTreeViewHitTestInfo
	{
		private TreeViewHitTestLocations loc;
		private GCustomTreeNode node;
		public GCustomTreeViewHitTestInfo(GCustomTreeNode hitNode, TreeViewHitTestLocations hitLocation)
		{
			this.node = hitNode;
			this.loc = hitLocation;
		}

		public TreeViewHitTestLocations Location
		{
			get
			{
				return this.loc;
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
