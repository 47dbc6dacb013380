namespace DORLAVIO.Ctrls {
	using System;
	using System.ComponentModel;
	using System.Collections;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;

	/// <summary>
	///    Maintains a collection of tree nodes.
	/// </summary>
	public class GCustomTreeNodeCollection : IList {
		private GCustomTreeNode owner;
		private ArrayList list;
		internal bool indexDirty;

		/// <summary>
		///    Initializes a new instance of the <see cref='GCustomTreeNodeCollection'/> class.
		/// </summary>
		public GCustomTreeNodeCollection(GCustomTreeNode owner) {
			this.owner = owner;
			list = new ArrayList();
		}

		public void Reverse() {
			list.Reverse();
			indexDirty = true;
			UpdateChildsShownIndex();
		}

		class DefaultTreeNodeSortComparer : System.Collections.IComparer {
			public int Compare(Object x, Object y) {
				// Nulls sort before any node and two nulls compare equal, so a list holding nulls
				// can still be sorted.
				if (x == null) {
					return y == null ? 0 : -1;
				}
				else if (y == null) {
					return 1;
				}

				GCustomTreeNode nodeX = (GCustomTreeNode)x;
				GCustomTreeNode nodeY = (GCustomTreeNode)y;
				// StringSort makes hyphens and apostrophes count like other symbols instead of
				// being mostly ignored as in word sort.
				return System.Windows.Forms.Application.CurrentCulture.CompareInfo.Compare(nodeX.Text, nodeY.Text, CompareOptions.StringSort);
			} // Compare
		}


		public void Sort() {
			Sort(new DefaultTreeNodeSortComparer());
		}

		public void Sort(IComparer comparer) {
			list.Sort(comparer);
			indexDirty = true;
			UpdateChildsShownIndex();
		}

		private void UpdateChildsShownIndex() {
			GCustomTreeView tv = this.TreeView;
			if (tv != null) {
				tv.UpdateChildsShownIndex(owner);
			}
		}

		private void ShownIndexDirty() {
			GCustomTreeView tv = this.TreeView;
			if (tv != null) {
				ShownIndexDirty(tv);
			}
		}

		private void ShownIndexDirty(GCustomTreeView treeView) {
			treeView.ShownIndexDirty = true;
			// While layout is suspended only the flag is set; extent and repaint are left to
			// happen when layout resumes.
			if (!treeView.LayoutSuspended) {
				treeView.UpdateExtent();
				treeView.Invalidate();
			}
		}

		private void UpdateMaxItemWidth(GCustomTreeNode node, bool removing) {
			GCustomTreeView tv = this.TreeView;
			if (tv != null) {
				UpdateMaxItemWidth(tv, node, removing);
			}
		}

		private void UpdateMaxItemWidth(GCustomTreeView treeView, GCustomTreeNode node, bool removing) {
			// The widest-item width is only tracked when a horizontal scrollbar is enabled and
			// layout is not suspended.
			if (treeView.HorizontalScrollbar && !treeView.LayoutSuspended) {
				treeView.UpdateMaxItemWidth(node, removing);
				treeView.UpdateHorizontalExtent();
			}
		}

		internal int ComputeMaxItemWidth(int oldMax) {
			GCustomTreeView treeView = this.TreeView;
			// Only the owner's own visible run is scanned, starting at the first child and
			// following NextVisibleNode; with no tree view or no children the previous maximum
			// comes back unchanged.
			if (treeView!=null && Count>0) {
				int max = 0;
				Rectangle effBounds = treeView.TopNodeBounds;
				GCustomTreeNode firstVisible = this[0];
				GCustomTreeNode lastVisible = this[Count-1];

				while (firstVisible != null) {
					if (treeView.SizeMode != TreeViewSizeMode.Fixed) {
						effBounds.Height = firstVisible.Height;
					}

					int width = firstVisible.GetMaxWidth(treeView, effBounds, false);
					if (width > max) {
						max = width;
					}

					// The loop stops once the last child is measured; any expanded descendants of
					// earlier children that come before it are measured too.
					if (firstVisible == lastVisible) {
						break;
					}
					firstVisible = firstVisible.NextVisibleNode;
				}

				// The width can only grow here, so a caller that passes 0 gets this collection's
				// own maximum.
				return Math.Max(oldMax, max);
			}
			return oldMax;
		}

		/// <summary>
		///    Gets the parent tree node of the tree nodes in the collection.
		/// </summary>
		[Browsable(false)]
		public GCustomTreeNode Owner {
			get {
				return owner;
			}
		}			

		/// <summary>
		///    Creates a new tree node with the specified node text and adds it to
		///    the <see cref='GCustomTreeNodeCollection'/>.
		/// </summary>
		public GCustomTreeNode Add(string text) {
			GCustomTreeNode node = new GCustomTreeNode(text);
			Add(node);
			return node;
		}

		public GCustomTreeNode Add(string key, string text) {
			GCustomTreeNode node = new GCustomTreeNode(text);
			node.Name = key;
			Add(node);
			return node;
		}

		public GCustomTreeNode Add(string key, string text, int imageIndex) {
			GCustomTreeNode node = new GCustomTreeNode(text);
			node.Name = key;
			node.ImageIndex = imageIndex;
			Add(node);
			return node;
		}
		public GCustomTreeNode Add(string key, string text, string imageKey) {
			GCustomTreeNode node = new GCustomTreeNode(text);
			node.Name = key;
			node.ImageKey = imageKey;
			Add(node);
			return node;
		}

		public GCustomTreeNode Add(string key, string text, int imageIndex, int selectedImageIndex) {
			GCustomTreeNode node = new GCustomTreeNode(text, imageIndex, selectedImageIndex);
			node.Name = key;
			Add(node);
			return node;
		}


		/// <summary>
		///    Adds an array of tree nodes to the end of the collection.
		/// </summary>
		public void AddRange(GCustomTreeNode[] items) {
			GCustomTreeView treeView = this.TreeView;
			if (treeView != null) {
				treeView.BeginUpdate();
			}
			try {
				foreach (GCustomTreeNode node in items) {
					// Each Add still updates the layout and widest-item width, but BeginUpdate
					// holds back repainting until the whole batch is in.
					Add(node);
				}
			}
			finally {
				// This runs in finally so a failed Add partway through still leaves cached indexes
				// flagged and the update scope closed.
				indexDirty = true;
				if (treeView != null) {
					ShownIndexDirty(treeView);
					treeView.EndUpdate();
				}
			}
		}


		/// <summary>
		///    Adds a <see cref='GCustomTreeNode'/> to the <see cref='GCustomTreeNodeCollection'/>.
		/// </summary>
		public int Add(GCustomTreeNode item) {
			item.parentNode = owner;

			// Appending never shifts existing nodes, so the returned position is stored directly
			// and indexDirty is left as it was.
			int result = list.Add(item);
			((GCustomTreeNode)item).cachedIndex = result;
			
			GCustomTreeView treeView = this.TreeView;
			if (treeView != null) {
				treeView.DoAddNode(item);
				ShownIndexDirty(treeView);

				UpdateMaxItemWidth(treeView, item, false);
			}
			
			if (owner != null) {
				owner.InvokeNodeAdded(item);
			}
			return result;
		}

		/// <summary>
		///    Inserts a <see cref='GCustomTreeNode'/> into the <see cref='GCustomTreeNodeCollection'/> at the specified location.
		/// </summary>
		public void Insert(int index, GCustomTreeNode item) {
			item.parentNode = owner;
			((GCustomTreeNode)item).cachedIndex = index;

			list.Insert(index, item);
			// Inserting at the end leaves every other node's cached index correct, so the full
			// reindex is only requested when later nodes shift.
			if (index < Count - 1) {
				indexDirty = true;
			}

			GCustomTreeView treeView = this.TreeView;
			if (treeView != null) {
				treeView.DoAddNode(item);
				ShownIndexDirty(treeView);

				UpdateMaxItemWidth(treeView, item, false);
			}
			if (owner != null) {
				owner.InvokeNodeAdded(item);
			}
		}

		/// <summary>
		///    Removes a <see cref='GCustomTreeNode'/>
		///    from the <see cref='GCustomTreeNodeCollection'/>.
		/// </summary>
		public void Remove(GCustomTreeNode item) {
			int index = IndexOf(item);
			RemoveNode(index, item);
		}

		private void RemoveChildNodes(GCustomTreeView treeView, GCustomTreeNode node) {
			if (node.nodes != null) {
				for (int i = node.nodes.Count - 1; i >= 0; i--) {
					GCustomTreeNode n = node.nodes[i];
					RemoveChildNodes(treeView, n);
					treeView.DoRemoveNode(n);
				}
			}
		}

		private void RemoveNode(int index, GCustomTreeNode node) {
			// An index outside the list makes the whole removal a no-op, including for a node that
			// belongs to no collection.
			if ((index >= 0) && (index < Count)) {
				// Removing the last node shifts nothing, so only earlier removals mark the cached
				// indexes stale.
				if (index < Count - 1) {
					indexDirty = true;
				}

				list.Remove(node);

				GCustomTreeView treeView = this.TreeView;
				// Tree view bookkeeping is skipped while the control is disposing or disposed; the
				// node is still taken out of the list and detached.
				if (treeView != null && !treeView.Disposing && !treeView.IsDisposed) {
					treeView.DoRemoveNode(node);	
					// Descendants are removed from the tree view after the node itself, deepest
					// first and from the last child back, so the removal never reaches a node
					// whose descendants are still registered.
					RemoveChildNodes(treeView, node);
					ShownIndexDirty(treeView);
					UpdateMaxItemWidth(treeView, node, true);
				}

				if (owner != null) {
					owner.InvokeNodeRemoved(node);
				}
				// The parent link is cleared only after InvokeNodeRemoved, so the handler still
				// sees where the node was.
				node.parentNode = null;
			}
		}

		/// <summary>
		///    Indicates whether the specified <see cref='GCustomTreeNode'/> is located in
		///    the <see cref='GCustomTreeNodeCollection'/>.
		/// </summary>
		public bool Contains(GCustomTreeNode item) {
			return list.Contains(item);
		}

		internal void FixCachedIndexes() {
			if (indexDirty) {
				for (int i = 0; i < Count; i++) {
					GCustomTreeNode node = this[i];
					((GCustomTreeNode)node).cachedIndex = i;
				}
				indexDirty = false;
			}
		}

		/// <summary>
		///     returns the index of the child node
		/// </summary>
		/// <returns>
		///     the index of the child node
		/// </returns>
		/// <param name="item">
		///     the node for which the index is wanted.
		/// </param>
		public int IndexOf(GCustomTreeNode item) {
			// Nodes per design may be removed/inserted in non-consecutive fashion 
			// so don't optimize this...
			// Simply lazy-update the cachedIndexes.
			FixCachedIndexes();
			// The value is read straight from the node without checking membership, so a node that
			// is not in this list returns whatever index it last held.
			return item.cachedIndex;
		}
		
		internal void Dispose() {
			list.Clear();
			// The list is emptied without detaching nodes or notifying the tree view or owner,
			// unlike Clear.
			indexDirty = false;
		}

		/// <summary>
		///    Removes all tree nodes from the tree node collection.
		/// </summary>
		public void Clear() {
			// Removing from the end means each removal shifts nothing, so no reindex is needed per
			// step and indexDirty can be reset afterwards.
			for (int i = list.Count - 1; i >= 0; i--) {
				RemoveNode(i, (GCustomTreeNode)list[i]);
			}
			indexDirty = false;
			ShownIndexDirty();
		}

		/// <summary>
		///     Copies all of the items from the current <see cref='GCustomTreeNodeCollection'/> into, starting at a particular
		///     index in, a destination array.
		/// </summary>
		public void CopyTo(Array destination, int arrayIndex) {
			list.CopyTo(destination, arrayIndex);
		}

		public IEnumerator GetEnumerator() {
			return new NodeCollectionEnumerator(this);
		}


		/// <summary>
		///    Represents the tree node at the specified index in the <see cref='GCustomTreeNodeCollection'/>.
		/// </summary>
		public GCustomTreeNode this[int index] {
			get {
				return (GCustomTreeNode) list[index];
			}
			set {
				GCustomTreeNode node = (GCustomTreeNode)list[index];
				// Assigning the same node again does nothing, so it is not removed from and
				// re-added to the tree view.
				if (value != node) {
					list[index] = value;
					indexDirty = true;
	
					GCustomTreeView treeView = this.TreeView;
					if (treeView != null) {

						// Null is accepted both as the old and the new value; the stored node's
						// parentNode and cachedIndex are not set here.
						if (node != null) {
							treeView.DoRemoveNode(node);
						}

						if (value != null) {
							treeView.DoAddNode(value);
						}
						ShownIndexDirty();
					}
				}
			}
		}

		/// <summary>
		///    Returns the number of tree node in the <see cref='GCustomTreeNodeCollection'/>.
		/// </summary>
		public int Count {
			get {
				return list.Count;
			}
		}

		internal int VisCount {
			[ System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Vis")]
			get {
				int result = 0;
				foreach (GCustomTreeNode node in this) {
					// Hidden nodes are skipped along with their whole subtree; an expanded visible
					// node adds its visible descendants recursively.
					if (node.VisibleCore) {
						result ++;
						if (node.IsExpanded && node.HasChildrenCore) {
							result += node.Nodes.VisCount;
						}
					}
				}
				return result;
			}
		}

		internal int VisSize {
			[ System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "Vis")]
			get {
				int result = 0;
				GCustomTreeView tv = this.TreeView;
				// In Fixed size mode every row is assumed to be ItemHeight tall; other modes add
				// each node's own Height. This needs an attached tree view, as TreeView is read
				// without a null check.
				if (tv.SizeMode == TreeViewSizeMode.Fixed) {
					int itemHeight = tv.ItemHeight;
					foreach (GCustomTreeNode node in this) {
						if (node.VisibleCore) {
							result += itemHeight;
							if (node.IsExpanded && node.HasChildrenCore) {
								result += node.Nodes.VisSize;
							}
						}
					}
				}
				else {
					foreach (GCustomTreeNode node in this) {
						if (node.VisibleCore) {
							result += node.Height;
							if (node.IsExpanded && node.HasChildrenCore) {
								result += node.Nodes.VisSize;
							}
						}
					}
				}
				return result;
			}
		}


		public object SyncRoot {
			get {
				return list.SyncRoot;
			}
		}

		public bool IsSynchronized {
			get {
				return list.IsSynchronized;
			}
		}

		public bool IsFixedSize {
			get {
				return list.IsFixedSize;
			}
		}

		public bool IsReadOnly {
			get {
				return list.IsReadOnly;
			}
		}

		int IList.Add(Object value) {
			return Add((GCustomTreeNode)value);
		}

		bool IList.Contains(Object value) {
			return Contains((GCustomTreeNode)value);
		}

		int IList.IndexOf(Object value) {
			return IndexOf((GCustomTreeNode)value);
		}

		void IList.Insert(int index, Object value) {
			Insert(index, (GCustomTreeNode)value);
		}

		void IList.Remove(Object value) {
			Remove((GCustomTreeNode)value);
		}

		public void RemoveAt(int index) {
			GCustomTreeNode node = this[index];
			RemoveNode(index, node);
		}

		Object IList.this[int index] {
			get { return this[index]; }
			set { this[index] = (GCustomTreeNode)value; }
		}	

		private GCustomTreeView TreeView {
			get {
				if (owner != null) {
					return owner.TreeView;
				}
				return null;
			}
		}


		class NodeCollectionEnumerator : IEnumerator {
			private GCustomTreeNodeCollection nodes;
			private int			current;
			private int 		originalCount; // detect structural changes in collection
			public NodeCollectionEnumerator(GCustomTreeNodeCollection nodes) {
				this.nodes = nodes;
				this.originalCount = nodes.Count;
				this.current = -1;
			}
			public bool MoveNext() {
				// Enumeration stops at the smaller of the count at creation and the current count,
				// so removing nodes while looping ends early instead of indexing past the end.
				if ((current < (nodes.Count-1)) && (current < (originalCount-1))) {
					current++;
					return true;
				} else {
					return false;
				}
			}
			public void Reset() {
				current = -1;
			}
			public Object Current {
				get {
					// Before the first MoveNext, Current returns null rather than throwing.
					if (current == -1) {
						return null;
					} else {
						return nodes[current];
					}
				}
			}
		}
	}
}
