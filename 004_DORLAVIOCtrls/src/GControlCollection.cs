/*
 * Keeps an ordered list of GControl children for one owner container, backed by an untyped
 * ArrayList. Add, Insert and Remove also maintain each child's parent link: they detach it from
 * its previous parent, set its container agent and parent, and create it when the owner is created
 * and the child is visible. When agent.IsClientContainer is true, these calls also raise the
 * owner's adding, added, removing and removed hooks and suspend layout; otherwise they detach
 * through NCGControls and raise no hooks. Sort, Reverse and MoveItem report the new order through
 * OnGControlZOrderChanged. Both indexer setters throw, so order changes only through these
 * methods.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls {
	/// <summary>
	/// LControlCollection 描述。
	/// </summary>
	public class GControlCollection : ICloneable, IList<GControl> ,IGControlCollection  {

		/// <summary>
		/// Add, Insert and RemoveItem check this for null, but Sort, Reverse, MoveItem and Clear
		/// call it unconditionally.
		/// </summary>
		private IGControlContainer owner;
		// 子物件之父容器屬性
		private GContainerAgent agent=null;
		/// <summary>
		/// Holds children in the order reported to the owner as z-order; reads cast each entry back
		/// to GControl or IGControl.
		/// </summary>
		private ArrayList innerList;

		/// <summary>
		/// 建構 LControlCollection 實例
		/// </summary>
		/// <param name="owner"></param>
		public GControlCollection(IGControlContainer owner,GContainerAgent agent) {
			this.owner = owner;
			this.agent=agent;
			
			this.innerList = new ArrayList();

		}

		/// <summary>
		/// 將內部清單 Clear！
		/// </summary>
		internal void InnerClear() {
			// Empties the list without clearing parent links or notifying the owner, unlike Clear.
			if (innerList != null) {
				innerList.Clear();
			}
		}

		/// <summary>
		/// 重新安排所有子物件的位置
		/// </summary>
		public void Sort(IComparer comparer) {
			// Only owners implementing IGSortableContainer get before and after notifications;
			// every owner gets the z-order change.
			IGSortableContainer sc=owner as IGSortableContainer;
			if(sc!=null){
				sc.OnGControlBeforeSort(EventArgs.Empty);
			}
			
			// The finally block resumes layout with a forced pass and sends the after-sort hook
			// even if the comparer throws, but then OnGControlZOrderChanged is skipped.
			owner.SuspendLayout();
			try {
				innerList.Sort(comparer);
				owner.OnGControlZOrderChanged(EventArgs.Empty);
			}
			finally {
				owner.ResumeLayout(true);
				if(sc!=null){
					sc.OnGControlAfterSort(EventArgs.Empty);
				}
			}
		
		}

		/// <summary>
		/// 顛倒所有子物件的佈置
		/// </summary>
		public void Reverse() {
			// Follows the same notification and layout order as Sort.
			IGSortableContainer sc=owner as IGSortableContainer;
			if(sc!=null){
				sc.OnGControlBeforeSort(EventArgs.Empty);
			}
			owner.SuspendLayout();
			try {
				innerList.Reverse();
				owner.OnGControlZOrderChanged(EventArgs.Empty);
			}
			finally {
				owner.ResumeLayout(true);
				if(sc!=null){
					sc.OnGControlAfterSort(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// 進行子物件複製！
		/// </summary>
		/// <param name="sourceList"></param>
		/// <param name="sourceIndex"></param>
		/// <param name="destinationList"></param>
		/// <param name="destinationIndex"></param>
		/// <param name="length"></param>
		private static void Copy(ArrayList sourceList, int sourceIndex, ArrayList destinationList, int destinationIndex,
			int length) {
			// When the destination starts after the source in the same list, a forward copy would
			// overwrite items before they are read, so it copies from the end back. Example:
			// source 2, destination 3, length 2 writes [4]=[3], then [3]=[2].
			if (sourceIndex < destinationIndex) {
				sourceIndex += length;
				destinationIndex += length;
				while (length > 0) {
					destinationList[--destinationIndex] = sourceList[--sourceIndex];
					length--;
				}
			}
			else {
				while (length > 0) {
					destinationList[destinationIndex++] = sourceList[sourceIndex++];
					length--;
				}
			}
		}



		/// <summary>
		/// 移動子物件項目至指定的 toIndex！
		/// </summary>
		/// <param name="item"></param>
		/// <param name="fromIndex"></param>
		/// <param name="toIndex"></param>
		public void MoveItem(IGControl item, int fromIndex, int toIndex) {
			// The signed distance picks the shift direction. From 1 to 4 gives length 3: [2..4]
			// moves to [1..3], then [4]=item. From 4 to 1 gives -3: [1..3] moves to [2..4], copied
			// backwards, then [1]=item.
			int length = toIndex - fromIndex;
			switch (length) {
				// For neighbours, the other item just takes fromIndex's slot, and item then fills
				// toIndex, which makes a swap.
				case -1:
				case 1:
					this.innerList[fromIndex] = this.innerList[toIndex];
					break;
				default:
					int sourceIndex = 0;
					int destinationIndex = 0;
					if (length > 0) {
						sourceIndex = fromIndex + 1;
						destinationIndex = fromIndex;
					}
					else {
						sourceIndex = toIndex;
						destinationIndex = toIndex + 1;
						length = -length;
					}
					Copy(this.innerList, sourceIndex, this.innerList, destinationIndex, length);
					break;
			}
			// item is written rather than read from fromIndex, so callers must pass the item that
			// actually sits at fromIndex.
			this.innerList[toIndex] = item;
			owner.OnGControlZOrderChanged(EventArgs.Empty);
			owner.Invalidate();
		}


		/// <summary>
		/// 設定指定的物件的 index 於指定的位置
		/// </summary>
		/// <param name="child">子控制項</param>
		/// <param name="newIndex">新位置</param>
		public virtual void SetChildIndex(IGControl child, int newIndex) {
			if (child == null) {
				throw new ArgumentNullException("child");
			}
			// Throws ArgumentException when child is not in this collection.
			int currentIndex = this.GetChildIndex(child);
			if (currentIndex != newIndex) {
				int count = this.Count;
				// -1 and any index at or past Count mean the last slot. Example: with Count 5,
				// newIndex 9 becomes 4.
				if (newIndex >= count || newIndex == -1) {
					newIndex = count - 1;
				}
				this.MoveItem(child, currentIndex, newIndex);
			}
		}



		/// <summary>
		/// 取得指定子物件的 index
		/// </summary>
		/// <param name="child"></param>
		/// <param name="throwException"></param>
		public virtual int GetChildIndex(GControl child, bool throwException) {
			// Returns -1 for an absent child only when throwException is false.
			int index = this.IndexOf(child);
			if (index == -1 && throwException) {
				throw new ArgumentException("Control Not Child");
			}
			return index;
		}

		/// <summary>
		/// 取得指定子物件的 index
		/// </summary>
		public int GetChildIndex(GControl child) {
			return GetChildIndex(child, true);
		}

		/// <summary>
		/// Add
		/// </summary>
		/// <param name="value"></param>
		void IGControlCollection.Add(IGControl value){
			// The cast throws InvalidCastException for an IGControl that is not a GControl.
			this.Add((GControl)value);
		}

		/// <summary>
		/// Add
		/// </summary>
		/// <param name="value"></param>
		void ICollection<GControl>.Add(GControl value){
			this.Add(value);
		}



		/// <summary>
		/// 取得指定子物件的 index
		/// </summary>
		public int GetChildIndex(IGControl child) {
			return GetChildIndex(child, true);
		}

		/// <summary>
		/// 取得指定子物件的 index
		/// </summary>
		/// <param name="child"></param>
		/// <param name="throwException"></param>
		public int GetChildIndex(IGControl child, bool throwException) {
			int index = this.IndexOf(child);
			if (index == -1 && throwException) {
				throw new ArgumentException("Control Not Child");
			}
			return index;
		}

		/// <summary>
		/// 設定指定的物件的 index 於指定的位置
		/// </summary>
		/// <param name="child">子控制項</param>
		/// <param name="newIndex">新位置</param>
		public void SetChildIndex(GControl child, int newIndex) {
			// Routing through the virtual IGControl overload lets subclass overrides apply to both
			// overloads.
			this.SetChildIndex((IGControl)child, newIndex);
		}

		/// <summary>
		/// 移動子物件項目至指定的 toIndex！
		/// </summary>
		/// <param name="item"></param>
		/// <param name="fromIndex"></param>
		/// <param name="toIndex"></param>
		public void MoveItem(GControl item, int fromIndex, int toIndex) {
			this.MoveItem((IGControl)item, fromIndex, toIndex);
		}


		#region  IList<GControl> 成員

		/// <summary>
		/// Insert
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public void Insert(int index, IGControl value) {
			// Casts to GControl, so other IGControl implementations throw here.
			this.Insert(index,(GControl)value);
		}

		#endregion

		#region  ICollection<GControl> 成員

		/// <summary>
		/// CopyTo
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(IGControl[] array, int index) {
			this.innerList.CopyTo(array, index);
		}

		/// <summary>
		/// CopyTo
		/// </summary>
		/// <param name="array"></param>
		/// <param name="index"></param>
		public void CopyTo(GControl[] array, int index) {
			this.innerList.CopyTo(array, index);
		}

		#endregion

		#region IList<GControl> 成員

		/// <summary>
		/// IndexOf
		/// </summary>
		/// <param name="item"></param>
		public int IndexOf(IGControl control) {
			return this.innerList.IndexOf(control);
		}

		/// <summary>
		/// Contains
		/// </summary>
		/// <param name="item"></param>
		public bool Contains(IGControl control) {
			return this.innerList.Contains(control);
		}

		/// <summary>
		/// Remove 子物件
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool Remove(IGControl value) {

			// A null or absent value returns false without touching the owner.
			bool removed = false;
			if (value != null) {
				int index = this.innerList.IndexOf(value);
				if (index >= 0) {
					this.RemoveItem(index, value);
					removed = true;
				}
			}
			return removed;
		}
		#endregion


		/// <summary>
		/// 於末端新增控制項
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual int Add(GControl value) {
			
			// Null is ignored and reported as -1 instead of throwing.
			if (value == null) {
				return -1;
			}

			// Re-adding a child of this owner does not append a second entry; it calls SendToBack
			// and returns the child's index.
			if (value.Parent == this.owner) {
				value.SendToBack();
				return this.innerList.IndexOf(value);
			}

			int count;

			if (agent.IsClientContainer) {

				//＊＊＊＊先進行舊容器物件的查詢與移除＊＊＊＊
				if (value.Parent != null) {
					// The child leaves its old parent's GControls first, so it is never listed in
					// two containers.
					value.Parent.GControls.Remove(value);
				}
			

				// The event args carry the index the child will get, which is the count before the
				// add.
				count = this.innerList.Count;
				GControlEventArgs e = new GControlEventArgs(value, count);

				if (owner != null) {
					owner.OnGControlAdding(e);
				}

				// ArrayList.Add returns the new index, which becomes the return value.
				count = this.innerList.Add(value);
				if (owner != null) {
					owner.SuspendLayout();
					try {
						// The agent is set before AssignParent, inside a layout suspension.
						// ResumeLayout(false) then skips the forced layout pass, and Added fires
						// last.
						value.ParentContainerAgent=this.agent;
						value.AssignParent(owner);
						if (owner.Created && value.Visible){
							value.CreateControl();
						}
							
					}
					finally {
						owner.ResumeLayout(false);
					}
					owner.OnGControlAdded(e);
				}

			} else {

				//＊＊＊＊先進行舊容器物件的查詢與移除＊＊＊＊
				if (value.Parent != null) {
					// The non-client path detaches from the old parent's NCGControls and raises no
					// hooks or layout suspension.
					value.Parent.NCGControls.Remove(value);
				}

				count = this.innerList.Add(value);
				if (owner != null) {
					value.ParentContainerAgent=this.agent;
					value.AssignParent(owner);
					if (value.Visible && owner.Created) {
						value.CreateControl();
					}
				}

			}

			// In both paths this is the index from innerList.Add.
			return count;


		}

		/// <summary>
		/// 將控制項插入指定的索引位置
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		public virtual void Insert(int index, GControl value) {

			if(value==null){
				return;
			}

			// A child already present is moved instead, so SetChildIndex's clamping applies: -1 or
			// a too-large index means last.
			if (this.innerList.Contains(value)) {
				this.SetChildIndex(value, index);
				return;
			}

			if (agent.IsClientContainer) {

				if (value.Parent != null) {
					value.Parent.GControls.Remove(value);
				}

				// Unlike Add, the args carry the requested index.
				GControlEventArgs e = new GControlEventArgs(value, index);
				if (owner != null) {
					owner.OnGControlAdding(e);
				}
				// ArrayList.Insert throws for an index below 0 or above Count. By then the child
				// has already left its old parent and Adding has fired.
				innerList.Insert(index, value);
				if (owner != null) {
					owner.SuspendLayout();
					try {
						value.ParentContainerAgent=this.agent;
						value.AssignParent(owner);
						if (value.Visible && owner.Created){
							value.CreateControl();
						}
					}
					finally {
						owner.ResumeLayout(false);
					}
					owner.OnGControlAdded(e);
				}
			} else {

				if (value.Parent != null) {
					value.Parent.NCGControls.Remove(value);
				}

				innerList.Insert(index, value);
				if (owner != null) {
					value.ParentContainerAgent=this.agent;
					value.AssignParent(owner);
					if (value.Visible && owner.Created) {
						value.CreateControl();
					}
				}

			}
		}

		/// <summary>
		/// 移除指定的項目
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		private void RemoveItem(int index, IGControl value) {

			// On the client path, Removing fires before removal, and Removed fires after the
			// parent and agent are cleared; those are cleared only when owner is non-null. The
			// non-client path clears them before removal and fires nothing.
			if (agent.IsClientContainer) {
				GControlEventArgs e = new GControlEventArgs(value, index);
				if (owner != null) {
					owner.OnGControlRemoving(e);
				}
				this.innerList.RemoveAt(index);
				if (owner != null) {
					value.AssignParent(null);
					value.ParentContainerAgent=null;
					owner.OnGControlRemoved(e);
				}
			} else {
				value.AssignParent(null);
				value.ParentContainerAgent=null;
				this.innerList.RemoveAt(index);
			}
		}

		/// <summary>
		/// 移除指定的項目
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public virtual bool Remove(GControl value) {
			bool removed = false;
			if (value != null) {
				int index = this.innerList.IndexOf(value);
				if (index >= 0) {
					this.RemoveItem(index, value);
					removed = true;
				}
			}
			return removed;
		}

		/// <summary>
		/// 移除指定索引的項目
		/// </summary>
		/// <param name="index"></param>
		public virtual void RemoveAt(int index) {
			// The indexer cast runs first, so an out-of-range index throws from the ArrayList
			// before anything is removed.
			this.RemoveItem(index, this[index]);
		}

		/// <summary>
		/// 清除所有子物件！
		/// </summary>
		public virtual void Clear() {
			// Removes from the end so no entries shift. All removals share one layout suspension
			// that ends with a single forced pass, while each still raises Removing and Removed.
			if (agent.IsClientContainer) {


				owner.SuspendLayout();

				int innerLastIndex;
				GControl c;
				try {
					while ((innerLastIndex = innerList.Count) > 0) {
						innerLastIndex--;
						c = (GControl)innerList[innerLastIndex];
						RemoveItem(innerLastIndex, c);
					}
				}
				finally {
					owner.ResumeLayout(true);
				}

			} else {

				// Each child goes through the virtual Remove, last first.
				while (this.Count > 0) {

					int index = this.Count - 1;
					GControl child = this[index];

					Remove(child);

				}

			}

		}


		#region IList 成員

		/// <summary>
		/// Anything that is not a GControl, including null, returns -1 instead of throwing.
		/// </summary>
		int System.Collections.IList.Add(object control) {

			if (control is GControl) {
				return this.Add((GControl)control);
			}
			return -1;
		}

		#endregion


		
		#region IList 成員

	
		public void CopyTo(Array array, int index) {
			this.innerList.CopyTo(array, index);
		}

		#endregion


		#region ICollection 成員

		/// <summary>
		/// 批次加入子物件
		/// </summary>
		/// <param name="controls"></param>
		[DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
		public virtual void AddRange(System.Collections.ICollection controls) {
			// A null collection throws. Each element is cast to GControl by the foreach, so other
			// types throw InvalidCastException partway through.
			if (controls == null) {
				throw new ArgumentNullException("controls");
			}

			// On the client path, one outer layout suspension wraps all the Adds and ends with a
			// forced layout pass; an empty input skips it.
			if (agent.IsClientContainer) {
				if (controls.Count > 0) {
					owner.SuspendLayout();
					try {
						foreach (GControl c in controls) {
							Add(c);
						}
					}
					finally {
						owner.ResumeLayout(true);
					}
				}
			} else {
				foreach (GControl c in controls) {
					Add(c);
				}
			}
		}


		/// <summary>
		/// 進行 Clone
		/// </summary>
		/// <returns></returns>
		object ICloneable.Clone() {
			// The new collection shares owner and agent, and the same control instances are copied
			// straight into its list, so they are not reparented and no hooks fire.
			GControlCollection gc=new GControlCollection(this.owner,this.agent);
			gc.innerList.AddRange(this);
			return gc;
		}


        #endregion

        #region ICollection 成員

	
		/// <summary>
		/// 子物件是否含有指定物件
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		public bool Contains(GControl control) {
			return this.innerList.Contains(control);
		}

		#endregion

		#region IEnumerable 成員

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return new GControlCollectionEnumerator(this);
		}

		#endregion

		#region IEnumerable<GControl> 成員

		/// <summary>
		/// 取得列舉器
		/// </summary>
		/// <returns></returns>
		public IEnumerator<GControl> GetEnumerator() {
			return new GControlCollectionEnumerator(this);
		}

		#endregion

		#region IEnumerable<GControl> 成員

		/// <summary>
		/// 取得列舉器
		/// </summary>
		/// <returns></returns>
		IEnumerator<IGControl> IEnumerable<IGControl>.GetEnumerator() {
			return new GControlCollectionEnumerator(this);
		}

		#endregion

		#region IList 成員

	
		/// <summary>
		/// 子物件是否含有指定物件
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		bool IList.Contains(object value) {
			return this.innerList.Contains(value);
		}

		/// <summary>
		/// 取得控制項於集合中的 index
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		int IList.IndexOf(object value) {
			return this.innerList.IndexOf(value);
		}

		/// <summary>
		/// 新增控制項於指定的 index 處
		/// </summary>
		/// <param name="index"></param>
		/// <param name="value"></param>
		void IList.Insert(int index, object value) {
			// Casts to IGControl, then to GControl, so other types throw InvalidCastException.
			this.Insert(index, (IGControl)value);
		}

		/// <summary>
		/// 取得控制項於集合中的 index
		/// </summary>
		/// <param name="control"></param>
		/// <returns></returns>
		public int IndexOf(GControl control) {
			return this.innerList.IndexOf(control);
		}

		/// <summary>
		/// 移除控制項
		/// </summary>
		/// <param name="value"></param>
		void IList.Remove(object value) {
			// A null value reaches Remove and returns false; a non-IGControl throws
			// InvalidCastException.
			this.Remove((IGControl)value);
		}

		#endregion

        #region ICollection<GControl> 成員

		/// <summary>
		/// 是否唯讀
		/// </summary>
		public virtual bool IsReadOnly {
			// This and the IsSynchronized, SyncRoot and IsFixedSize properties report the plain
			// ArrayList, which is writable, unsynchronized and growable.
			get { return this.innerList.IsReadOnly; }
		}

        #endregion

        #region ICollection 成員


		/// <summary>
		/// 是否同步存取
		/// </summary>
		public bool IsSynchronized {
			get { return this.innerList.IsSynchronized; }
		}

		/// <summary>
		/// SyncRoot
		/// </summary>
		public object SyncRoot {
			get { return this.innerList.SyncRoot; }
		}

		#endregion

		#region IList 成員

		/// <summary>
		/// 是否定長
		/// </summary>
		public bool IsFixedSize {
			get { return this.innerList.IsFixedSize; }
		}

		object IList.this[int index] {
			get {
				return this.innerList[index];
			}
			set {
				// Direct replacement is refused; order changes go through Insert, Remove or
				// SetChildIndex.
				throw new NotSupportedException();
			}
		}

		#endregion

		/// <summary>
		/// 子物件個數
		/// </summary>
		public virtual int Count {
			get { return innerList.Count; }
		}

		/// <summary>
		/// 取得控制項集合的擁有者
		/// </summary>
		public IGControlContainer Owner {
			get { return owner; }
		}


		/// <summary>
		/// 是否為合法的 index
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		private bool IsValidIndex(int index) {
			// Accepts 0 through Count-1. Example: Count 3 accepts 0, 1 and 2.
			return ((index >= 0) && (index < this.Count));
		}

		/// <summary>
		/// 存取子物件
		/// </summary>
		public GControl this[int index] {
			get {
				// Reads cast the untyped entry. An out-of-range index throws
				// ArgumentOutOfRangeException from the ArrayList.
				GControl gc = (GControl)innerList[index];
				return gc;
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// 存取子物件
		/// </summary>
		IGControl IGControlCollection.this[int index] {
			get {
				IGControl gc = (IGControl)innerList[index];
				return gc;
			}
			set {
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// 自訂 List Enumerator
		/// </summary>
		private class GControlCollectionEnumerator : IEnumerator<IGControl>,IEnumerator<GControl> {
			private GControlCollection controls;
			private int current;
			/// <summary>
			/// Count when the enumerator was created; items added later are never visited.
			/// </summary>
			private int originalCount;

			/// <summary>
			/// 建構 GControlCollectionEnumerator
			/// </summary>
			/// <param name="controls"></param>
			public GControlCollectionEnumerator(GControlCollection controls) {
				this.controls = controls;
				this.originalCount = controls.Count;
				this.current = -1;
			}

			/// <summary>
			/// Dispose
			/// </summary>
			public void Dispose() {
				// There is no state to release, so this only suppresses finalization.
				this.Dispose(true);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// Dispose
			/// </summary>
			/// <param name="disposing"></param>
			private void Dispose(bool disposing) {
			}

			/// <summary>
			/// 移動
			/// </summary>
			/// <returns></returns>
			public Boolean MoveNext() {
				// Stops at the smaller of the current and the original count. Example: created at
				// Count 3, then one child is removed after the first step, leaving Count 2. The
				// next call moves to index 1, and the one after ends.
				if (this.current < this.controls.Count - 1 && this.current < this.originalCount - 1) {
					this.current++;
					return true;
				}
				return false;
			}

			/// <summary>
			/// reset
			/// </summary>
			public void Reset() {
				this.current = -1;
			}

			/// <summary>
			/// current 子物件
			/// </summary>
			public GControl Current {
				get {
					// Returns null before the first MoveNext or after Reset instead of throwing.
					// Once MoveNext returns false, it keeps returning the last element.
					if (this.current == -1) {
						return null;
					}
					return this.controls[this.current];
				}
			}

			/// <summary>
			/// current 子物件
			/// </summary>
			GControl System.Collections.Generic.IEnumerator<GControl>.Current {
				get {
					return Current;
				}
			}

			/// <summary>
			/// current 子物件
			/// </summary>
			IGControl System.Collections.Generic.IEnumerator<IGControl>.Current {
				get {
					return Current;
				}
			}

			/// <summary>
			/// 當前物件
			/// </summary>
			object System.Collections.IEnumerator.Current {
				get { return Current; }
			}
		}


	}


}
