using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using System.Drawing.Design;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Represents a generic collection of <see cref="GTreeNode"/> objects
    /// </summary>
    /// <remarks>
    /// Similar in functionality to <see cref="System.Windows.Forms.TreeNodeCollection"/> but allows customized <see cref="GTreeNode"/> types.
    /// </remarks>
    [Editor("DORLAVIO.Ctrls.Design.GTreeNodeCollectionEditor, DORLAVIO.Ctrls.Design", typeof(UITypeEditor))]
    public class GTreeNodeCollection : IList
    {
        GTreeNode owner;

        ArrayList list;

        /// <summary>
        /// Flag to know if we need to fix the cached indexes because a node was deleted from the collection, shifting all the othres
        /// </summary>
        internal bool indexDirty;

        /// <summary>
        /// Creates an instance
        /// </summary>
        /// <param name="owner"></param>
        public GTreeNodeCollection(GTreeNode owner)
        {
            this.owner = owner;
            this.list = new ArrayList();
        }

        /// <summary>
        /// Disposes each child and then empties the list. It does not go through RemoveNode, so no
        /// removal events are raised and no parent links are cleared.
        /// </summary>
        internal void Dispose()
        {
            foreach (GTreeNode node in list)
            {
                node.Dispose();
            }
            list.Clear();
            indexDirty = false;
        }

        #region Misc Methods
        /// <summary>
        /// Reverses the order of the Nodes
        /// </summary>
        public void Reverse()
        {
            // Reversing moves every node, so all cached indexes and the view's shown indexes must
            // be recomputed.
            list.Reverse();
            indexDirty = true;
            UpdateChildsShownIndex();
        }

        /// <summary>
        /// Sorts the <see cref="GTreeNodeCollection"/> using the <see cref="GTreeNode.Text"/> property.
        /// </summary>
        public void Sort()
        {
            Sort(new DefaultTreeNodeSortComparer());
        }

        /// <summary>
        /// Sorts the <see cref="GTreeNodeCollection"/> using the specified comparer.
        /// </summary>
        /// <param name="comparer">A comparer implementation</param>
        /// <remarks>
        /// Implement <see cref="IComparer"/> to control the sort order (like sorting by some node property).
        /// </remarks>
        public void Sort(IComparer comparer)
        {
            // A comparer that throws leaves the list in whatever order Sort reached, with the
            // cache flags not updated.
            list.Sort(comparer);
            indexDirty = true;
            UpdateChildsShownIndex();
        }

        void UpdateChildsShownIndex()
        {
            GTreeView treeView = TreeView;
            if (treeView != null)
            {
                treeView.UpdateChildsShownIndex(owner);
            }
        }

        void ShownIndexDirty()
        {
            GTreeView treeView = TreeView;
            if (treeView != null)
            {
                ShownIndexDirty(treeView);
            }
        }

        void ShownIndexDirty(GTreeView treeView)
        {
            treeView.ShownIndexDirty = true;
            // With layout suspended, only the dirty flag is set; the extent and repaint are left
            // until layout resumes.
            if (!treeView.LayoutSuspended)
            {
                treeView.UpdateExtent();
                treeView.Invalidate();
            }
        }

        void UpdateMaxItemWidth(GTreeNode node, bool removing)
        {
            GTreeView treeView = TreeView;
            if (treeView != null)
            {
                UpdateMaxItemWidth(treeView, node, removing);
            }
        }

        void UpdateMaxItemWidth(GTreeView treeView, GTreeNode node, bool removing)
        {
            // Width tracking only matters when a horizontal scrollbar is in use. Nodes whose
            // shownIndex is not positive are skipped, and nothing is measured while layout is
            // suspended.
            if (treeView.HorizontalScrollbar && (node.shownIndex > 0) && !treeView.LayoutSuspended)
            {
                treeView.UpdateMaxItemWidth(node, removing);
                treeView.UpdateHorizontalExtent();
            }
        }

        /// <summary>
        /// Returns the larger of oldMax and the widest node reached by walking visible nodes from
        /// the first child. An empty collection or a node with no tree view returns oldMax
        /// unchanged.
        /// </summary>
        internal int ComputeMaxItemWidth(int oldMax)
        {
            GTreeView treeView = TreeView;
            if (treeView != null && Count > 0)
            {
                int maxItemWidth = 0;
                Rectangle nodeBounds = treeView.TopNodeBounds;
                GTreeNode startNode = this[0];
                GTreeNode lastNode = this[Count - 1];
                GTreeNode current = startNode;
                while (current != null)
                {
                    // In fixed-height mode, every node uses the height from TopNodeBounds;
                    // otherwise the height is taken from each node in turn.
                    if (treeView.SizeMode != NodeSizeMode.FixedHeight) 
                    {
                        nodeBounds.Height = current.Height;
                    }
                    int visWidth = current.GetMaxWidth(treeView, nodeBounds, false);
                    if (visWidth > maxItemWidth)
                    {
                        maxItemWidth = visWidth;
                    }
                    if (current == lastNode) break;
                    current = current.NextVisibleNode;
                }
                return Math.Max(oldMax, maxItemWidth);
            }
            return oldMax;
        }
        #endregion

        /// <summary>
        /// The <see cref="GTreeNode"/> that manages this instance.
        /// </summary>
        [Browsable(false)]
        public GTreeNode Owner { get { return owner; } }

        #region Add Methods
        /// <summary>
        /// Adds a new node to the collection using the given text.
        /// </summary>
        /// <param name="text">The text to show for this node</param>
        public GTreeNode Add(string text)
        {
            GTreeNode node = new GTreeNode(text);
            Add(node);
            return node;
        }

        /// <summary>
        /// Adds a new node to the collection using the given text and key.
        /// </summary>
        /// <param name="key">The identifier for the node.</param> 
        /// <param name="text">The text to be showed.</param>
        public GTreeNode Add(string key, string text)
        {
            GTreeNode node = new GTreeNode(text);
            node.Name = key;
            Add(node);
            return node;
        }

        /// <summary>
        /// Adds a new node to the collection using the given text, key and image.
        /// </summary>
        /// <param name="key">The identifier for the node.</param> 
        /// <param name="text">The text to be showed.</param>
        /// <param name="imageIndex">Image index for the node.</param>
        public GTreeNode Add(string key, string text, int imageIndex) 
        {
            GTreeNode node = new GTreeNode(text);
            node.Name = key;
            node.ImageIndex = imageIndex;
            Add(node);
            return node;
        }

        /// <summary>
        /// Adds a new node to the collection using the given text, key and image.
        /// </summary>
        /// <param name="key">The identifier for the node.</param> 
        /// <param name="text">The text to be showed.</param>
        /// <param name="imageKey">Key for the image for the node.</param>
        public GTreeNode Add(string key, string text, string imageKey)
        {
            GTreeNode node = new GTreeNode(text);
            node.Name = key;
            node.ImageKey = imageKey;
            Add(node);
            return node;
        }

        /// <summary>
        /// Adds a new node to the collection using the given text, key and image.
        /// </summary>
        /// <param name="key">The identifier for the node.</param> 
        /// <param name="text">The text to be showed.</param>
        /// <param name="imageIndex">Image index for the node.</param>
        /// <param name="selectedImageIndex">Index for selected image for the node.</param>
        public GTreeNode Add(string key, string text, int imageIndex, int selectedImageIndex)
        {
            GTreeNode node = new GTreeNode(text, imageIndex, selectedImageIndex);
            node.Name = key;
            Add(node);
            return node;
        }

        /// <summary>
        /// Adds a new node to the collection using the given node array, 
        /// will be added at the end of the list
        /// </summary>
        /// <param name="items">Array with nodes to add</param>
        public void AddRange(GTreeNode[] items)
        {
            GTreeView treeView = TreeView;
            if (treeView != null)
            {
                // BeginUpdate suspends layout, so each Add below skips the extent recalculation
                // and width update; one refresh is done in the finally block.
                treeView.BeginUpdate();
            }
            try
            {
                foreach (GTreeNode node in items)
                {
                    Add(node);
                }
            }
            finally
            {
                // This runs even if an Add throws, so the view is always resumed with EndUpdate
                // and the shown indexes are always marked for rebuilding.
                indexDirty = true;
                if (treeView != null)
                {
                    ShownIndexDirty(treeView);
                    treeView.EndUpdate();
                }
            }
        }

        /// <summary>
        /// Adds the input node to the collection.
        /// </summary>
        /// <param name="item">Node to be added</param>
        public int Add(GTreeNode item)
        {
            // The parent is set before the node joins the list, so TreeView lookups through the
            // node work by the time the view is notified.
            item.parent = owner;
            int ret = list.Add(item);
            // ArrayList.Add returns the new position, which is always the last one, so the cache
            // stays exact without marking it dirty.
            item.cachedIndex = ret;
            GTreeView treeView = TreeView;
            if (treeView != null)
            {
                ShownIndexDirty(treeView);
                UpdateMaxItemWidth(treeView, item, false);
            }
            if (owner != null)
            {
                owner.InvokeNodeAdded(item);
            }
            return ret;
        }

        /// <summary>
        /// Adds a new node at the specified position 
        /// </summary>
        /// <param name="index">Position for insertion</param>
        /// <param name="item">Node to be added</param>
        public void Insert(int index, GTreeNode item)
        {
            item.parent = owner;
            // The cached index is the insertion point. Only nodes after it move, and the flag
            // below marks those for rebuilding when the node is not placed last.
            item.cachedIndex = index;
            list.Insert(index, item);
            // Count already includes the new node, so index == Count - 1 means it was appended;
            // for example, inserting at 3 into 3 nodes leaves nothing after it to shift.
            if (index < Count - 1)
            {
                indexDirty = true;
            }
            GTreeView treeView = TreeView;
            if (treeView != null)
            {
                ShownIndexDirty(treeView);
                UpdateMaxItemWidth(treeView, item, false);
            }
            if (owner != null)
            {
                owner.InvokeNodeAdded(item);
            }

        }
        #endregion

        #region Remove Methods
        /// <summary>
        /// Removes the node from the collection
        /// </summary>
        /// <param name="item">Node to be removed.</param>
        public void Remove(GTreeNode item)
        {
            int index = IndexOf(item);
            RemoveNode(index, item);
        }

        void RemoveChildNodes(GTreeView treeView, GTreeNode node)
        {
            if (node.nodes != null)
            {
                // Children are walked from the end and recursed before the view is told about each
                // one, so a whole subtree is reported bottom-up.
                for (int i = node.nodes.Count - 1; i >= 0; i--)
                {
                    GTreeNode childNode = node.nodes[i];
                    RemoveChildNodes(treeView, childNode);
                    treeView.OnRemoveNode(childNode);
                }
            }
        }
        void RemoveNode(int index, GTreeNode node)
        {
             // An index out of range, such as the -1 IndexOf can give, makes the removal a no-op,
             // so removing a node that is not in the collection changes nothing.
             if (index >= 0 && index < Count)
             {
                // Only removing the last node leaves the cached indexes of the remaining nodes
                // correct; any earlier removal shifts the later nodes down by one.
                if (index < Count - 1)
                {
                    indexDirty = true;
                }
                list.Remove(node);
                GTreeView treeView = TreeView;
                // While the control is being torn down, the view is not notified or relaid out;
                // the node is still taken out of the list and detached below.
                if (treeView != null && !treeView.Disposing && !treeView.IsDisposed) 
                {
                    treeView.OnRemoveNode(node);
                    // The tree view is told about the node itself first, then about every
                    // descendant, deepest first, so no view state keeps pointing at a detached
                    // subtree.
                    RemoveChildNodes(treeView, node);
                    ShownIndexDirty(treeView);
                    UpdateMaxItemWidth(treeView, node, true);
                }
                if (owner != null)
                {
                    owner.InvokeNodeRemoved(node);
                }
                // The parent link is cleared last, so the view notifications and the owner's
                // removed event still see the node attached where it was.
                node.parent = null;
            }
        }
        #endregion

        /// <summary>
        /// Determines if the given node is in the collection
        /// </summary>
        /// <param name="item">Node to be searched.</param>
        /// <returns>True if the node is in the collection</returns>
        public bool Contains(GTreeNode item)
        {
            return list.Contains(item);
        }

        /// <summary>
        /// Rebuilding happens only when an operation has shifted positions. Appending at the end
        /// keeps the cache valid, so Add never sets the flag.
        /// </summary>
        internal void FixCachedIndexes()
        {
            if (indexDirty)
            {
                for (int i = 0; i < Count; i++)
                {
                    GTreeNode node = this[i];
                    node.cachedIndex = i;
                }
                indexDirty = false;
            }
        }

        /// <summary>
        /// Gets the index of the node
        /// </summary>
        /// <param name="item">Node to get the index.</param>
        /// <returns>The index of the node</returns>
        /// <remarks>May be slow on the first call if we need to reorder the node indexes (then it caches the index)</remarks>
        public int IndexOf(GTreeNode item)
        {
            // Cached indexes are rebuilt lazily here, so the first call after a removal, insert,
            // sort or reverse costs one pass over the collection; later calls read the cached
            // value directly.
            FixCachedIndexes();
            return item.cachedIndex;
        }

        /// <summary>
        /// Clear the nodes collection.
        /// </summary>
        public void Clear()
        {
            // Nodes are removed from the end backwards, so each removal leaves the indexes of the
            // nodes not yet removed unchanged.
            for (int i = list.Count - 1; i >= 0; i--)
            {
                RemoveNode(i, (GTreeNode)list[i]);
            }
            // Once the list is empty, no cached index needs rebuilding, so the flag that earlier
            // removals set is cleared.
            indexDirty = false;
            ShownIndexDirty();
        }

        /// <summary>
        /// Copies the nodes to an array.
        /// </summary>
        public void CopyTo(Array destination, int arrayIndex)
        {
            list.CopyTo(destination, arrayIndex);
        }

        /// <summary>
        /// Gets an enumerator for the collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Gets or sets the node at the specified index position.
        /// </summary>
        public GTreeNode this[int index]
        {
            get
            {
                return (GTreeNode)list[index];
            }
            set
            {
                // Replacing a slot does not set the new node's parent or notify the view about the
                // old node; it only marks indexes and the view as dirty.
                list[index] = value;
                indexDirty = true;
                ShownIndexDirty();
            }
        }

        /// <summary>
        /// Gets the number of nodes in the collection.
        /// </summary>
        public int Count { get { return list.Count; } }
        
        /// <summary>
        /// Number of visible elements in the nodes collection.
        /// </summary>
        /// <returns>Number of child visible elements</returns>
        internal int VisCount
        {
            get
            {
                // Counts visible nodes plus, recursively, the visible descendants of expanded
                // nodes that have children; hidden nodes hide their whole subtree.
                int count = 0;
                foreach (GTreeNode node in this)
                {
                    if (node.Visible)
                    {
                        count++;
                        if (node.IsExpanded && node.HasChildrenCore)
                        {
                            count += node.Nodes.VisCount;
                        }
                    }
                }
                return count;
            }
        }

        /// <summary>
        /// Gets the sum of the height of all nodes.
        /// </summary>
        internal int VisSize
        {
            get
            {
                int size = 0;
				// TreeView is read without a null check here, so this relies on the collection
				// being attached to a tree view.
				GTreeView treeView = TreeView;
				// Fixed-height mode multiplies by ItemHeight; otherwise each node's own NodeHeight
				// is summed. Both ways add the heights of visible nodes in expanded subtrees.
				if (treeView.SizeMode == NodeSizeMode.FixedHeight)
				{
					int itemHeight = treeView.ItemHeight;
					foreach (GTreeNode node in this)
					{
						if (node.Visible)
						{
							size += itemHeight;
							if (node.IsExpanded && node.HasChildrenCore)
							{
								size += node.Nodes.VisSize;
							}
						}
					}
				}
				else
				{
					foreach (GTreeNode node in this)
					{
						if (node.Visible)
						{
							size += node.NodeHeight;
							if (node.IsExpanded && node.HasChildrenCore)
							{
								size += node.Nodes.VisSize;
							}
						}
					}
				}
				return size;
			}
        }
        #region Internal Interface Implementation
        /// <summary>
        /// <see cref="IList.SyncRoot"/> for information
        /// </summary>
	    public object SyncRoot
	    {
            get { return list.SyncRoot; }
	    }

        /// <summary>
        /// <see cref="IList.IsSynchronized"/> for information
        /// </summary>
        public bool IsSynchronized
	    {
            get { return list.IsSynchronized; }
	    }

        /// <summary>
        /// <see cref="IList.IsFixedSize"/> for information
        /// </summary>
	    public bool IsFixedSize
	    {
            get { return list.IsFixedSize; }
	    }

        /// <summary>
        /// <see cref="IList.IsReadOnly"/> for information
        /// </summary>
	    public bool IsReadOnly
	    {
            get { return list.IsReadOnly; }
	    }

        /// <summary>
        /// The explicit IList members cast the object to GTreeNode, so a value of another type
        /// throws InvalidCastException.
        /// </summary>
        int IList.Add(object value)
        {
            return Add((GTreeNode)value);
        }

        bool IList.Contains(object value)
        {
            return Contains((GTreeNode)value);
        }

        int IList.IndexOf(object value)
        {
            return IndexOf((GTreeNode)value);
        }

        void IList.Insert(int index, object value)
        {
            Insert(index, (GTreeNode)value);
        }

        void IList.Remove(object value)
        {
            Remove((GTreeNode)value);
        }

        /// <summary>
        /// <see cref="IList.RemoveAt"/> for information
        /// </summary>
        public void RemoveAt(int index)
        {
            GTreeNode node = this[index];
            RemoveNode(index, node);
        }

        object IList.this[int index]
        {
            get
            {
                return this[index];
            }

            set
            {
                this[index] = (GTreeNode)value;
            }
        }

        /// <summary>
        /// Null when there is no owner or the owner is not in a tree view; in that case all view
        /// updates in this class are skipped.
        /// </summary>
        GTreeView TreeView
        {
            get 
            {
                if (owner != null)
                {
                    return owner.TreeView;
                }
                return null;
            }
        }
        #endregion


        class DefaultTreeNodeSortComparer : IComparer
        {
            public int Compare(object x, object y)
            {
                // Null sorts before any node, and two nulls compare equal.
                if (x == null)
                {
                    return y == null ? 0 : -1;
                }
                else if (y == null)
                {
                    return 1;
                }
                GTreeNode t1 = (GTreeNode)x;
                GTreeNode t2 = (GTreeNode)y;

                // NOTE: this doesn't handle numbers embedded in strings 
                return System.Windows.Forms.Application.CurrentCulture.CompareInfo.Compare(
                    t1.Text, t2.Text, CompareOptions.StringSort);
            }
        }

    }
}
