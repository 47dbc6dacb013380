/*
 * A list box control whose items are the container's child controls of type GCustomListItem, laid
 * out end to end either top to bottom or left to right. GListItemCollection keeps a lazily rebuilt
 * cache of the visible items. Each item's cachedIndex and cachedControlIndex map a list position
 * to a position among all child controls. The two selection collections are read-only views that
 * recompute themselves from the owner whenever SelectedDirty marks them. DockControls places the
 * items and sets the scroll extent, and TopIndex, the hit tests and the scroll handlers turn pixel
 * positions into item indices. Mouse and keyboard input reaches SetSelectedIndex and item flags
 * through MouseSelectItem and OnKeyDownHandler, which raise the item and list events.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.ComponentModel;
using System.Collections;
using System.Collections.Generic;
//
using DORLAVIO.Engine;
using DORLAVIO.GDI;
using DORLAVIO.Forms;
using DORLAVIO.Design;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Selection is held in two places. The selectedIndex field is the current item in every mode
	/// and the whole selection in single mode. In the multi modes each item's Selected flag holds
	/// membership. Boolean options and transient mouse state share one flags field.
	/// </summary>
	[ToolboxItem(true)]
	[Designer("DORLAVIO.Ctrls.Design.GCustomListBoxDesigner, DORLAVIO.Ctrls.Design")]
	[ToolboxBitmap(typeof(ListBox))]
	public class GCustomListBox : GContainerControl, ISkinControl, IGSortableContainer
	{
		/// <summary>
		/// 默认 Skin 名称。
		/// </summary>
		private const string DefaultSkin = "";

		/// <summary>
		/// 插入点标记的大小。
		/// </summary>
		protected const int InsertMarkSize = 6;

		/// <summary>
		/// Keys into the inherited Events handler list. Each object is distinct by reference, so
		/// each event gets its own slot.
		/// </summary>
		private static readonly object EventSelectedIndexChanged = new object ();
		private static readonly object EventSelectedValueChanged = new object ();
		private static readonly object EventHotlightIndexChanged = new object ();
		/// <summary>
		/// SelectedItem属性值改变时，触发此事件。
		/// </summary>
		private static readonly object EventSelectItem = new object ();
		/// <summary>
		/// Label edit events are raised through DoBeforeLabelEdit and DoAfterLabelEdit, which the
		/// item classes call.
		/// </summary>
		private static readonly object EventBeforeLabelEdit = new object ();
		private static readonly object EventAfterLabelEdit = new object ();
		private static readonly object EventItemCheck = new object();

		/// <summary>
		/// Keys into the Properties store. A colour is kept only once it has been set. The colour
		/// getters treat an empty Color as unset and fall back to a system colour, and the
		/// ShouldSerialize methods test the same emptiness.
		/// </summary>
		private static readonly int KeyHighlightForeColor = GPropertyStore.CreateKey();
		private static readonly int KeyHighlightBackColor = GPropertyStore.CreateKey();
		private static readonly int KeyHighlightNoFocusForeColor = GPropertyStore.CreateKey();
		private static readonly int KeyHighlightNoFocusBackColor = GPropertyStore.CreateKey();
		private static readonly int KeyHotlightForeColor = GPropertyStore.CreateKey();
		private static readonly int KeyHotlightBackColor = GPropertyStore.CreateKey();
		private static readonly int KeyOddLineColor = GPropertyStore.CreateKey();
		private static readonly int KeyEvenLineColor = GPropertyStore.CreateKey();
		private static readonly int KeyInsertMarkColor = GPropertyStore.CreateKey();
		/// <summary>
		/// Holds the IComparer that the parameterless Sort uses. It is read back through
		/// ListBoxItemSorter.
		/// </summary>
		private static readonly int KeyItemSorter = GPropertyStore.CreateKey();

		/// <summary>
		/// Read through SaveAlignment, which returns the current alignment when nothing has been
		/// stored under this key.
		/// </summary>
		private static readonly int KeySaveAlignment = GPropertyStore.CreateKey();
		/// <summary>
		/// Holds the selected item across a sort. OnGControlBeforeSort stores it, and
		/// OnGControlAfterSort finds it again and clears the key.
		/// </summary>
		private static readonly int KeySaveSelectedItem = GPropertyStore.CreateKey();

		/// <summary>
		/// 列表框的样式标签。
		/// </summary>
		[Flags]
		private enum GCustomListBoxStyles
		{
			/// <summary>
			/// 显示复选框。
			/// </summary>
			CheckBoxes = 0x0001,
			/// <summary>
			/// 显示三态复选框。
			/// </summary>
			CheckBoxThreeState = 0x0002,
			/// <summary>
			/// 是否需要对数据项排序。
			/// </summary>
			Sorted = 0x0004,
			/// <summary>
			/// 斑马纹效果。
			/// </summary>
			ShowZebras = 0x0008,
			/// <summary>
			/// 单击空白区域清除选择。
			/// </summary>
			CanClickRemoveSelection = 0x0010,
			/// <summary>
			/// 是否支持编辑标签。
			/// </summary>
			LabelEdit = 0x0020,
			/// <summary>
			/// ListBox专用样式。选取了一个项。用来处理鼠标单击选择多个项。
			/// </summary>
			SelectedPressed = 0x0040,
			/// <summary>
			/// 开启复选框选择模式。
			/// </summary>
			CheckBoxSelectMode = 0x0080,
			/// <summary>
			/// 当DataItem被Remove时，是否Dispose该DataItem。
			/// </summary>
			DisposeRemovedItem = 0x0100,
			/// <summary>
			/// 插入点是否在后面。
			/// </summary>
			InsertMarkAfter = 0x0200,
			/// <summary>
			/// ListBox专用样式。处理优化的鼠标滚动。
			/// </summary>
			OptimizeScroll = 0x0400,
			/// <summary>
			/// ListBox专用样式。支持按行滚动。
			/// </summary>
			LineScroll = 0x0800,
			/// <summary>
			/// ListBox专用样式。斑马效果，填充所有空间。
			/// </summary>
			FullZebras = 0x1000,
			/// <summary>
			/// ListBox专用样式，用于处理复选框选择模式。
			/// </summary>
			SelectionChanged = 0x2000,
			/// <summary>
			/// 隐藏选择状态。
			/// </summary>
			HideSelection = 0x4000,
			/// <summary>
			/// ListBox专用标志。鼠标是否在选择的项上单击下去。
			/// </summary>
			MouseDownOnSelected = 0x8000,
		}
		
		/// <summary>
		/// 列表框的数据项容器类。不允许直接从Control.ControlCollection派生，因此间接实现之。
		/// </summary>
		public class GListItemCollection : IList, ICollection, IEnumerable
		{
			// Runtime
			private GCustomListBox owner;
			/// <summary>
			/// Holds only the visible items, in control order. Positions in this list are the list
			/// indices used across the control, so a hidden item has no list index.
			/// </summary>
			private ArrayList cacheList;	// 缓存的列表

			/// <summary>
			/// 数据项必须重新定位。通常当移动数据项时发生。
			/// </summary>
			internal bool indexDirty;
			/// <summary>
			/// 状态是否不协调。状态不协调的场合：1-初始状态，所有的数据项都存放在列表中；
			/// 2-执行FixIndexes()函数以后；3-当添加、插入、移动、删除数据项时。
			/// 标记不协调以后，下次访问EnsureUpToDate()时，就会重新刷新缓存的列表。
			/// </summary>
			internal bool stateDirty;

			/// <summary>
			/// 获取 ListboxDataItemCollection 类的总实例构造函数。
			/// </summary>
			/// <param name="owner">创建该列表的Listbox。</param>
			public GListItemCollection(GCustomListBox owner)
			{
				// stateDirty starts false, so the empty cache counts as current until Dirty or
				// Refresh is called or an edit marks it.
				this.owner = owner;
				cacheList = new ArrayList ();
			}

			/// <summary>
			/// Only empties the cache. The items remain in owner.GControls and are not disposed
			/// here.
			/// </summary>
			internal void Dispose()
			{
				cacheList.Clear();
			}

			/// <summary>
			/// 当数据项集合突然改变时，调用该函数。在下次访问EnsureUpToDate()时，会立即刷新数据项集合。
			/// </summary>
			internal void Dirty()
			{
				// Only sets the flag. The rebuild waits for the next read through Count, the
				// indexer, Contains, CopyTo or enumeration.
				stateDirty = true;
			}

			/// <summary>
			/// 立即刷新数据项集合缓存列表。
			/// </summary>
			internal void Refresh()
			{
				// Unlike Dirty, the rebuild happens now. OnAfterDock uses this so that the cache
				// matches the layout just produced.
				stateDirty = true;
				EnsureUpToDate();
			}

			/// <summary>
			/// 刷新数据项集合缓存列表。
			/// </summary>
			internal void EnsureUpToDate()
			{
				// Rebuilds in one pass over owner.GControls. Every list item gets its position
				// among all controls, non-item controls counted, while only visible items get a
				// list index and a cache slot. Example: controls [A visible, X non-item, B hidden,
				// C visible] give A control 0 list 0, B control 2 list -1, C control 3 list 1.
				if (stateDirty) 
				{
					// The flag is cleared before the loop, so one dirty mark causes exactly one
					// rebuild.
					stateDirty = false;
					cacheList.Clear();
					int controlIndex = 0;
					int index = 0;
					GCustomListItem item;
					foreach (GControl ctrl in owner.GControls) 
					{
						item = ctrl as GCustomListItem;
						if (item != null) 
						{
							item.cachedControlIndex = controlIndex;
							if (item.VisibleCore) 
							{
								item.cachedIndex = index;
								cacheList.Add (item);
								index++;
							}
							else
							{
								item.cachedIndex = -1;
							}
						}
						// Counts every child control, items or not, so cachedControlIndex can be
						// passed straight to GControls.Insert, RemoveAt and MoveItem.
						controlIndex++;
					}
				}
			}

			/// <summary>
			/// 对数据项集合进行排序。
			/// </summary>
			/// <param name="comparer">排序比较器接口。</param>
			public void Sort(IComparer comparer)
			{
				// Sorts the control collection itself, so every child control takes part, not only
				// the visible items held in the cache.
				owner.GControls.Sort(comparer);
			}

			/// <summary>
			/// 对数据项集合反序排序。
			/// </summary>
			public void Reverse()
			{
				// Reverses the order of all child controls, hidden items included.
				owner.GControls.Reverse();
			}

			// IList members
			/// <summary>
			/// 添加数据项到集合中，返回索引。
			/// </summary>
			/// <param name="value">要添加到集合的数据项。</param>
			/// <returns>数据项在集合中的索引。</returns>
			public int Add(GCustomListItem value)
			{
				// A visible item is appended to the cache at once, so its list index is the cache
				// count before the append. A hidden item gets no cache slot, and the return value
				// is whatever cachedIndex it already carried.
				int index;
				if (value.VisibleCore)
				{
					index = cacheList.Add(value);
					value.cachedIndex = index;
				}

				int controlIndex;
				if (stateDirty)
				{
					controlIndex = owner.GControls.Add(value);
				}
				else
				{
					controlIndex = owner.GControls.Add(value);
					stateDirty = false;
				}
				// Records the control position returned by GControls.Add. Insert, MoveItem and
				// RemoveAt later use it to map a list index back to a control.
				value.cachedControlIndex = controlIndex;
				return value.cachedIndex;
			}

			/// <summary>
			/// Layout is suspended around the loop, so it resumes once after the whole batch
			/// instead of after every Add.
			/// </summary>
			public void AddRange(GCustomListItem[] items)
			{
				owner.BeginUpdate();
				try
				{
					foreach (GCustomListItem item in items)
						Add(item);
				}
				finally
				{
					owner.EndUpdate();
				}
			}

			/// <summary>
			/// Enumerating the source collection brings its cache up to date first, so only its
			/// visible items are copied in.
			/// </summary>
			public void AddRange(GCustomListBox.GListItemCollection items)
			{
				owner.BeginUpdate();
				try
				{
					foreach (GCustomListItem item in items)
						Add(item);
				}
				finally
				{
					owner.EndUpdate();
				}
			}

			/// <summary>
			/// 清空数据项集合。
			/// </summary>
			virtual public void Clear()
			{
				// Clears the owner's anchor, pressed and top indices as well, because they refer
				// to list positions that no longer exist. The try/finally keeps BeginUpdate and
				// EndUpdate paired even if removal throws.
				owner.BeginUpdate();
				try 
				{
					cacheList.Clear();
					owner.GControls.Clear();

					// With no items left, the empty cache is accurate, so neither dirty flag needs
					// to stay set.
					indexDirty = false;
					stateDirty = false;
					owner.extendStartIndex = -1;
					owner.pressedIndex = -1;
					owner.topIndex = 0;
				}
				finally 
				{
					owner.EndUpdate();
				}
			}

			/// <summary>
			/// 检查给定的数据项是否在集合中。
			/// </summary>
			/// <param name="value">要检查的数据项。</param>
			/// <returns>如果给定数据项存在，返回 true， 否则返回 false。</returns>
			public bool Contains(GCustomListItem value)
			{
				// A linear search of the cache. Hidden items never enter it, so Contains is false
				// for them.
				EnsureUpToDate();
				return cacheList.Contains (value);
			}

			/// <summary>
			/// 获取给定数据项在集合中的索引。
			/// </summary>
			/// <param name="value">要查找的数据项。</param>
			/// <returns>用零为起点的索引值。如果在列表中找不到该数据项，则为 -1。</returns>
			public int IndexOf(GCustomListItem value)
			{
				// Reads the item's own cachedIndex after the indices are brought up to date, so
				// there is no search. The cache rebuild stores -1 for hidden items, so they report
				// -1.
				FixCachedIndexes();
				return value.cachedIndex;
			}

			/// <summary>
			/// Works in two stages. EnsureUpToDate first rebuilds the cache if membership changed.
			/// Then, if only the order changed (indexDirty, set by removals before the end and by
			/// z-order changes), each cached item is renumbered by its cache position.
			/// OnGControlBeforeSort calls this so that indices are consistent before the order
			/// changes.
			/// </summary>
			internal void FixCachedIndexes()
			{
				EnsureUpToDate();
				if (indexDirty) 
				{
					// this.Count and this[i] each call EnsureUpToDate. That is a no-op here
					// because the state flag was cleared just above.
					for (int i = 0; i < this.Count; ++ i)
					{
						GCustomListItem item = this[i];
						item.cachedIndex = i;
					}
					indexDirty = false;
				}
			}

			/// <summary>
			/// 在集合中的指定索引位置处插入数据项。
			/// </summary>
			/// <param name="index">插入数据项的从零开始的索引。</param>
			/// <param name="value">要插入到集合中的数据项。</param>
			public void Insert(int index, GCustomListItem value)
			{
				EnsureUpToDate();
				int realIndex = owner.GControls.Count;
				// Insertion maps a list index to the control index of the item currently there. An
				// index past the end goes after the last control, and a hidden item is not cached.
				if (index >= 0 && index < cacheList.Count)
				{
					GCustomListItem item = this[index];
					realIndex = item.cachedControlIndex;
					if (value.VisibleCore)
					{
						value.cachedIndex = index;
						cacheList.Insert (index, value);
					}
					// The cache was edited in place, but items after the insertion point still
					// carry their old cachedIndex. A full rebuild is therefore requested.
					stateDirty = true;
				}
				owner.GControls.Insert(realIndex, value);
			}

			/// <summary>
			/// 获取一个值，该值指示集合的大小是否固定。
			/// </summary>
			/// <value>如果集合带有固定的大小，则为 true；否则为 false。</value>
			public bool IsFixedSize
			{
				get { return false; }
			}

			/// <summary>
			/// 获取一个值，该值指示集合是否为只读。
			/// </summary>
			/// <value>如果集合为只读，则为 true；否则为 false。</value>
			public bool IsReadOnly
			{
				get { return owner.GControls.IsReadOnly; }
			}

			/// <summary>
			/// 将集合中指定索引处的数据项移动到新的索引位置。
			/// </summary>
			/// <param name="fromIndex">要移动的数据项的原始索引。</param>
			/// <param name="toIndex">数据项的目标索引位置。</param>
			public void MoveItem(int fromIndex, int toIndex)
			{
				// Both list indices are turned into control positions through cachedControlIndex,
				// so the move happens among all child controls. The target is the control position
				// of the item now at toIndex. Both indices must be valid list indices, because the
				// ArrayList indexer throws ArgumentOutOfRangeException otherwise.
				EnsureUpToDate();
				GCustomListItem fromItem = this[fromIndex];
				GCustomListItem toItem = this[toIndex];
				int fromControlIndex = fromItem.cachedControlIndex;
				int toControlIndex = toItem.cachedControlIndex;

				owner.GControls.MoveItem(fromItem, fromControlIndex, toControlIndex);
			}

			/// <summary>
			/// 从集合中移除给定的项。
			/// </summary>
			/// <param name="value">要移除的数据项。</param>
			public void Remove(GCustomListItem value)
			{
				// Removes by reference and only marks the cache. The removed item's slot and every
				// later list index change, so a full rebuild is needed.
				owner.GControls.Remove(value);
				stateDirty = true;
			}

			/// <summary>
			/// 从集合中移除指定索引的数据项。
			/// </summary>
			/// <param name="index">要移除的数据项的从零开始的索引。</param>
			public void RemoveAt(int index)
			{
				// Records the cache count before the control is removed. If the count is unchanged
				// afterwards, nothing has rebuilt the cache in the meantime, so the slot is
				// removed here directly.
				EnsureUpToDate();
				int count = cacheList.Count;
				GCustomListItem item = this[index];
				int realIndex = item.cachedControlIndex;
				// A negative control position means no position was recorded, so the item is
				// removed from the controls by reference instead.
				if (realIndex >= 0)
					owner.GControls.RemoveAt(realIndex);
				else
					owner.GControls.Remove(item);

				if (cacheList.Count == count) 
				{
					cacheList.RemoveAt(index);
					// Removing the last slot shifts no other item, so only removals before the end
					// force a renumbering rebuild. Example: with 5 items, RemoveAt(4) keeps the
					// cache as it is, while RemoveAt(1) marks it dirty.
					if (index < count - 1)
						stateDirty = true;
				}
			}

			/// <summary>
			/// 从集合中指定索引处获取数据项的引用，或将数据项设置为指定的索引。注意：不允许设置值。
			/// </summary>
			/// <value>指定索引处的数据项。</value>
			public GCustomListItem this[int index] 
			{
				get 
				{
					EnsureUpToDate();
					return (GCustomListItem) cacheList[index];
				}
				set 
				{
					// Items cannot be replaced by index. Order changes go through Insert,
					// MoveItem, Sort or Reverse.
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// The untyped IList members cast and forward. An object that is not a GCustomListItem
			/// throws InvalidCastException at the cast.
			/// </summary>
			int IList.Add(object item)
			{
				return Add((GCustomListItem) item);
			}

			void IList.Remove(object item)
			{
				Remove((GCustomListItem) item);
			}

			bool IList.Contains(object value)
			{
				return Contains((GCustomListItem) value);
			}

			int IList.IndexOf(object value)
			{
				return IndexOf((GCustomListItem) value);
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, (GCustomListItem) value);
			}

			/// <summary>
			/// 从列表中获取数据项的引用，或将数据项设置为指定的索引。
			/// </summary>
			object IList.this[int index]
			{
				get { return this[index]; }
				// Routes to the typed setter, so a valid item still ends in NotSupportedException.
				set { this[index] = (GCustomListItem) value; }
			}

			// ICollection members
			/// <summary>
			/// 将数据项复制到一维 Array 实例中，从数据项的指定索引开始。
			/// </summary>
			/// <param name="array">从 ArrayList 复制的元素的目标 Array。</param>
			/// <param name="index">从零开始的起始索引位置，&lt;paramref name="array"/&gt; 将在此处开始添加数据项。</param>
			public void CopyTo(System.Array array, int index)
			{
				EnsureUpToDate();
				// Copies only the visible items, in list order, because the cache holds nothing
				// else.
				cacheList.CopyTo(array, index);
			}

			/// <summary>
			/// 获取该集合的拥有者ListBox对象。
			/// </summary>
			[Browsable(false)]
			public GCustomListBox Owner
			{
				get { return this.owner; }
			}

			/// <summary>
			/// 获取集合中包含的数据项的个数。
			/// </summary>
			public int Count
			{
				get
				{
					EnsureUpToDate();
					// Counts visible items only. The number of child controls can be larger.
					return cacheList.Count;
				}
			}

			/// <summary>
			/// 获取一个值，该值指示对 ICollection 的访问是否是线程安全的。
			/// </summary>
			/// <value>如果对 <see cref="GCustomListBox.GListItemCollection"/> 的访问是线程安全的，则为 true；否则为 false。</value>
			public bool IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// 获取一个对象，可用该对象来同步对 ICollection 的访问。
			/// </summary>
			/// <value>用于同步对 <see cref="GCustomListBox.GListItemCollection"/> 访问的对象。</value>
			public object SyncRoot
			{
				get { return this; }
			}

			// IEnumerable members
			/// <summary>
			/// 返回集合的枚举器，此枚举器可用于迭代集合。
			/// </summary>
			/// <returns><see cref="IEnumerator"/>，可用于迭代集合。</returns>
			public IEnumerator GetEnumerator()
			{
				EnsureUpToDate();
				// Enumerates the cache directly. Any change to the cache during enumeration,
				// including a rebuild that clears it, makes the ArrayList enumerator throw
				// InvalidOperationException on its next step.
				return cacheList.GetEnumerator();
			}
		}

		/// <summary>
		/// 列表框选择的数据项的容器类。不允许直接从Control.ControlCollection派生，因此间接实现之。
		/// 只读。
		/// </summary>
		public class SelectedObjectCollection : IList, ICollection, IEnumerable
		{
			private GCustomListBox owner;
			internal bool stateDirty;	// 状态不协调
			private ArrayList cacheList;	// 缓存的列表

			public SelectedObjectCollection(GCustomListBox owner)
			{
				this.owner = owner;
				// Starts dirty, so the first read builds the list from the owner's current
				// selection.
				this.stateDirty = true;
				this.cacheList = new ArrayList ();
			}

			// =========================================================
			// IList 成员
			// =========================================================
			#region IList members

			/// <summary>
			/// 获取集合中包含的数据项的个数。
			/// </summary>
			public int Count
			{
				get
				{
					EnsureUpToDate();
					return this.cacheList.Count;
				}
			}

			/// <summary>
			/// 获取一个对象，可用该对象来同步对 ICollection 的访问。
			/// </summary>
			object ICollection.SyncRoot
			{
				get { return this;}
			}
			/// <summary>
			/// 获取一个值，该值指示对 ICollection 的访问是否是线程安全的。
			/// </summary>
			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// Get whether or not this object has the fixed size.
			/// </summary>
			bool IList.IsFixedSize
			{
				// Reported as fixed size because every IList mutator on this view throws.
				get { return true; }
			}

			/// <summary>
			/// 当数据项集合突然改变时，调用该函数。在下次访问EnsureUpToDate()时，会立即刷新数据项集合。
			/// </summary>
			internal void Dirty()
			{
				this.stateDirty = true;
			}

			/// <summary>
			/// 刷新数据项集合缓存列表。
			/// </summary>
			internal void EnsureUpToDate()
			{
				// Rebuilds from the owner according to SelectionMode. Single mode holds at most
				// SelectedItem. The multi modes hold every visible item whose Selected flag is
				// set, in list order. None, and any other value, leave the list empty.
				if (this.stateDirty) 
				{
					this.stateDirty = false;
					this.cacheList.Clear();
					
					GCustomListItem item;
					switch (owner.SelectionMode) 
					{
						default:
							return;
						case SelectionMode.None:
							break;
						case SelectionMode.One:
							item = owner.SelectedItem;
							if (item != null) 
							{
								this.cacheList.Add(item);
							}
							break;
						case SelectionMode.MultiSimple:
						case SelectionMode.MultiExtended:
							// owner.Items enumerates only visible items, so a hidden item whose
							// Selected flag is set is not reported.
							foreach (GCustomListItem current in owner.Items) 
							{
								if (current.Selected)
								{
									this.cacheList.Add(current);
								}
							}
							break;
					}
				}
			}

			/// <summary>
			/// 获取一个值，该值指示 SelectedObjectCollection 是否为只读。
			/// 此属性总是返回 true。
			/// </summary>
			public bool IsReadOnly
			{
				get { return true; }
			}

			/// <summary>
			/// 检查给定的数据项是否在集合中。
			/// </summary>
			/// <param name="value">要检查的数据项。</param>
			/// <returns>如果给定数据项存在，返回 true， 否则返回 false。</returns>
			bool IList.Contains(object value)
			{
				return Contains((GCustomListItem) value);
			}

			/// <summary>
			/// 获取给定数据项在集合中的索引。
			/// </summary>
			/// <param name="value">要查找的数据项。</param>
			/// <returns>用零为起点的索引值。如果在列表中找不到该数据项，则为 -1。</returns>
			int IList.IndexOf(object value)
			{
				return IndexOf((GCustomListItem) value);
			}

			/// <summary>
			/// 检查给定的数据项是否在集合中。
			/// </summary>
			/// <param name="value">要检查的数据项。</param>
			/// <returns>如果给定数据项存在，返回 true， 否则返回 false。</returns>
			public bool Contains(GCustomListItem value)
			{
				// Goes through IndexOf, so the cache is brought up to date before the search.
				return IndexOf(value) != -1;
			}

			/// <summary>
			/// 获取给定数据项在集合中的索引。
			/// </summary>
			/// <param name="value">要查找的数据项。</param>
			/// <returns>用零为起点的索引值。如果在列表中找不到该数据项，则为 -1。</returns>
			public int IndexOf(GCustomListItem value)
			{
				EnsureUpToDate();
				return this.cacheList.IndexOf(value);
			}

			/// <summary>
			/// 将数据项添加至集合中。
			/// 此方法始终引发异常（不允许添加数据项）。
			/// </summary>
			/// <param name="value">要添加到集合的数据项。</param>
			/// <returns>数据项在集合中的索引。</returns>
			int IList.Add(object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 清空数据项集合。
			/// </summary>
			void IList.Clear()
			{
				// Clearing acts on the owner's selection, not on this list. The view refills once
				// the owner marks it dirty.
				if (owner != null)
					owner.ClearSelected();
			}

			/// <summary>
			/// 在集合中的指定索引位置处插入数据项。
			/// 此方法总是引发异常。不正允许插入数据项。
			/// </summary>
			/// <param name="index">插入数据项的从零开始的索引。</param>
			/// <param name="value">要插入到集合中的数据项。</param>
			void IList.Insert (int index, object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 从集合中移除给定的项。
			/// 此方法总是引发异常。不允许移除数据项。
			/// </summary>
			/// <param name="value">要移除的数据项。</param>
			void IList.Remove (object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 从集合中移除指定索引的数据项。
			/// 此方法总是引发异常。不允许移除数据项。
			/// </summary>
			/// <param name="index">要移除的数据项的从零开始的索引。</param>
			void IList.RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 从集合中指定索引处获取数据项的引用，或将数据项设置为指定的索引。注意：不允许设置值。
			/// </summary>
			/// <value>指定索引处的数据项。</value>
			object IList.this[int index] 
			{
				get { return this[index]; }
				set { throw new NotSupportedException(); }
			}

			/// <summary>
			/// 从集合中指定索引处获取数据项的引用，或将数据项设置为指定的索引。注意：不允许设置值。
			/// </summary>
			/// <value>指定索引处的数据项。</value>
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public GCustomListItem this[int index]
			{
				get
				{
					EnsureUpToDate();
					return (GCustomListItem) this.cacheList[index];
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// 将数据项复制到一维 Array 实例中，从数据项的指定索引开始。
			/// </summary>
			/// <param name="destination">
			/// 从 ArrayList 复制的元素的目标 Array。
			/// </param>
			/// <param name="index">
			/// 从零开始的起始索引位置，指定数据项将在此处开始添加。
			/// </param>
			public void CopyTo(Array destination, int index)
			{
				EnsureUpToDate();
				// In the multi modes the cached items are copied. In single mode at most one
				// element, the owner's SelectedItem, is written at index, and nothing is written
				// when there is no selection.
				if (owner.IsMultiSelectionMode)
				{
					this.cacheList.CopyTo(destination, index);
				}
				else
				{
					if (owner.SelectedIndex >= 0)
						destination.SetValue(owner.SelectedItem, index);
				}
			}

			/// <summary>
			/// 返回集合的枚举器，此枚举器可用于迭代集合。
			/// </summary>
			/// <returns><see cref="IEnumerator"/>，可用于迭代集合。</returns>
			public IEnumerator GetEnumerator()
			{
				EnsureUpToDate();
				return this.cacheList.GetEnumerator();
			}
			#endregion

			/// <summary>
			/// 释放缓存的列表。
			/// </summary>
			public void Dispose()
			{
				// Only empties the cache. The owner's selection is not changed.
				this.cacheList.Clear();
			}

			/// <summary>
			/// 从列表中移除所有选择的项集合。
			/// </summary>
			public void Clear()
			{
				// Empties the cache and then clears the owner's selection. The empty cache matches
				// the cleared state without another rebuild.
				this.cacheList.Clear();
				if (owner != null)
					owner.ClearSelected();
			}

			/// <summary>
			/// 将数据项添加至集合中。
			/// 此方法始终引发异常（不允许添加数据项）。
			/// </summary>
			/// <param name="value">要添加到集合的数据项。</param>
			public void Add(GCustomListItem value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 从集合中移除给定的项。
			/// 此方法总是引发异常。不允许移除数据项。
			/// </summary>
			/// <param name="value">要移除的数据项。</param>
			public void Remove (GCustomListItem value)
			{
				throw new NotSupportedException();
			}
		}

		/// <summary>
		/// 数据项选择序号的容器类。
		/// 不允许直接从Control.ControlCollection派生，因此间接实现之。
		/// 只读。
		/// </summary>
		public class SelectedIndexCollection : IList, ICollection, IEnumerable
		{
			private GCustomListBox owner;
			private bool stateDirty;	// 状态不协调
			/// <summary>
			/// Holds list indices (positions among visible items), not control positions.
			/// </summary>
			private List<int> cacheList;	// 缓存的列表

			public SelectedIndexCollection(GCustomListBox owner)
			{
				this.owner = owner;
				this.stateDirty = true;
				this.cacheList = new List<int> ();
			}

			/// <summary>
			/// 释放缓存的列表。
			/// </summary>
			internal void Dispose()
			{
				this.cacheList.Clear();
			}

			// =========================================================
			// IList 成员
			// =========================================================
			#region IList members

			/// <summary>
			/// 获取集合中包含的数据项的个数。
			/// </summary>
			public int Count
			{
				get
				{
					EnsureUpToDate();
					return this.cacheList.Count;
				}
			}

			/// <summary>
			/// Reads the size without a rebuild. OnGControlRemoved uses it to avoid dirtying a view
			/// that holds nothing.
			/// </summary>
			internal int CacheCount
			{
				get
				{
					return this.cacheList.Count;
				}
			}	

			/// <summary>
			/// 获取一个对象，可用该对象来同步对 ICollection 的访问。
			/// Object to synchronize access to the collection.
			/// </summary>
			object ICollection.SyncRoot
			{
				get { return this;}
			}
			/// <summary>
			/// 获取一个值，该值指示对 ICollection 的访问是否是线程安全的。
			/// </summary>
			bool ICollection.IsSynchronized
			{
				get { return false; }
			}

			/// <summary>
			/// Get whether or not this object has the fixed size.
			/// </summary>
			bool IList.IsFixedSize
			{
				get { return true; }
			}

			/// <summary>
			/// 当数据项集合突然改变时，调用该函数。在下次访问EnsureUpToDate()时，会立即刷新数据项集合。
			/// </summary>
			internal void Dirty()
			{
				this.stateDirty = true;
			}

			/// <summary>
			/// 刷新数据项集合缓存列表。
			/// </summary>
			internal void EnsureUpToDate()
			{
				// Same scheme as the item view, but it stores indices. In the multi modes it scans
				// 0 to Count-1 through owner.Items, so the values are visible-list positions.
				// Example: five visible items with 1 and 3 selected give [1, 3].
				if (this.stateDirty) 
				{
					this.stateDirty = false;
					this.cacheList.Clear();
					int selectedIndex;
					switch (owner.SelectionMode) 
					{
						case SelectionMode.None:
							break;
						default:
							return;
						case SelectionMode.One:
							selectedIndex = owner.SelectedIndex;
							if (selectedIndex >= 0) 
							{
								this.cacheList.Add(selectedIndex);
							}
							break;
						case SelectionMode.MultiSimple:
						case SelectionMode.MultiExtended:
							for (int i = 0; i < owner.Items.Count; i ++)
							{
								if (owner.Items[i].Selected)
									this.cacheList.Add(i);
							}
							break;
					}
				}
			}

			/// <summary>
			/// 获取一个值，该值指示 SelectedIndexCollection 是否为只读。
			/// 此属性总是返回 true。
			/// </summary>
			public bool IsReadOnly
			{
				get { return true; }
			}

			/// <summary>
			/// 检查给定的数据项是否在集合中。
			/// </summary>
			/// <param name="selectedIndex">要检查的数据项。</param>
			/// <returns>如果给定数据项存在，返回 true， 否则返回 false。</returns>
			public bool Contains(int selectedIndex)
			{
				return IndexOf(selectedIndex) != -1;
			}

			/// <summary>
			/// 获取给定数据项在集合中的索引。
			/// </summary>
			/// <param name="selectedIndex">要查找的数据项。</param>
			/// <returns>用零为起点的索引值。如果在列表中找不到该数据项，则为 -1。</returns>
			public int IndexOf(int selectedIndex)
			{
				EnsureUpToDate();
				return this.cacheList.IndexOf (selectedIndex);
			}

			/// <summary>
			/// 将数据项添加至集合中。
			/// 此方法始终引发异常（不允许添加数据项）。
			/// </summary>
			/// <param name="value">要添加到集合的数据项。</param>
			/// <returns>数据项在集合中的索引。</returns>
			int IList.Add(object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 清空数据项集合。
			/// </summary>
			void IList.Clear()
			{
				if (owner != null)
					owner.ClearSelected();
			}

			/// <summary>
			/// 在集合中的指定索引位置处插入数据项。
			/// 此方法总是引发异常。不正允许插入数据项。
			/// </summary>
			/// <param name="index">插入数据项的从零开始的索引。</param>
			/// <param name="value">要插入到集合中的数据项。</param>
			void IList.Insert (int index, object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 从集合中移除给定的项。
			/// 此方法总是引发异常。不允许移除数据项。
			/// </summary>
			/// <param name="value">要移除的数据项。</param>
			void IList.Remove (object value)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 从集合中移除指定索引的数据项。
			/// 此方法总是引发异常。不允许移除数据项。
			/// </summary>
			/// <param name="index">要移除的数据项的从零开始的索引。</param>
			void IList.RemoveAt(int index)
			{
				throw new NotSupportedException();
			}

			/// <summary>
			/// 检查给定的数据项是否在集合中。
			/// </summary>
			/// <param name="selectedIndex">要检查的数据项。</param>
			/// <returns>如果给定数据项存在，返回 true， 否则返回 false。</returns>
			public bool Contains(object selectedIndex)
			{
				// Unboxes to int. A boxed value of any other type throws InvalidCastException.
				return IndexOf((int) selectedIndex) != -1;
			}

			/// <summary>
			/// 获取给定数据项在集合中的索引。
			/// </summary>
			/// <param name="value">要查找的数据项。</param>
			/// <returns>用零为起点的索引值。如果在列表中找不到该数据项，则为 -1。</returns>
			int IList.IndexOf(object value)
			{
				return IndexOf ((int) value);
			}

			/// <summary>
			/// 从集合中指定索引处获取数据项的引用，或将数据项设置为指定的索引。注意：不允许设置值。
			/// </summary>
			/// <value>指定索引处的数据项。</value>
			object IList.this[int index] 
			{
				get { return this[index]; }
				// Routes to the typed setter, which always throws NotSupportedException.
				set { this[index] = (int) value; }
			}

			/// <summary>
			/// 从集合中指定索引处获取数据项的引用，或将数据项设置为指定的索引。注意：不允许设置值。
			/// </summary>
			/// <value>指定索引处的数据项。</value>
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public int this[int index]
			{
				get
				{
					EnsureUpToDate();
					return this.cacheList[index];
				}
				set
				{
					throw new NotSupportedException();
				}
			}

			/// <summary>
			/// 将数据项复制到一维 Array 实例中，从数据项的指定索引开始。
			/// </summary>
			/// <param name="destination">
			/// 从 Collection 复制的元素的目标 Array。
			/// </param>
			/// <param name="index">
			/// 从零开始的起始索引位置，用户索引将在此处开始添加。
			/// </param>
			public void CopyTo(Array destination, int index)
			{
				// In the multi modes each cached index is written from position index onward. In
				// single mode only SelectedIndex is written, and only when it is not negative.
				EnsureUpToDate();
				if (owner.IsMultiSelectionMode)
				{
					for (int i = 0; i < this.cacheList.Count; i ++)
					{
						destination.SetValue(this.cacheList[i], index + i);
					}
				}
				else
				{
					if (owner.SelectedIndex >= 0)
						destination.SetValue(owner.SelectedIndex, index);
				}
			}

			/// <summary>
			/// 返回集合的枚举器，此枚举器可用于迭代集合。
			/// </summary>
			/// <returns><see cref="IEnumerator"/>，可用于迭代集合。</returns>
			public IEnumerator GetEnumerator()
			{
				EnsureUpToDate();
				return this.cacheList.GetEnumerator();
			}
			#endregion

			/// <summary>
			/// 从列表中移除所有选择的项集合。
			/// </summary>
			public void Clear()
			{
				// Clears through the owner. The next read rebuilds the view once the owner marks
				// it dirty.
				if (owner != null)
					owner.ClearSelected();
			}

			/// <summary>
			/// 添加值项集合。
			/// 向集合中添加指定的行项。如果指定的值项是 -1 或者选择集合中已经包含，该方法不可添加。
			/// </summary>
			/// <param name="value">要添加到此集合的数据项。</param>
			public void Add(int value)
			{
				// Adding selects the item on the owner instead of editing the cache. -1 and
				// already selected indices are ignored, and SetSelected itself ignores indices
				// outside the list.
				if (owner != null && value != -1)
				{
					if (!owner.GetSelected (value))
						owner.SetSelected(value, true);
				}
			}

			/// <summary>
			/// 移除值项集合。
			/// 从集合中移除指定的行项。如果指定的值项是 -1 或者选择集合中不包含，该方法不可移除。
			/// </summary>
			/// <param name="value">要从集合中移除选择的数据项。</param>
			public void Remove (int value) 
			{
				// Deselects on the owner only if the index is currently selected. -1 is ignored.
				if (owner != null && value != -1)
				{
					if (owner.GetSelected (value))
						owner.SetSelected(value, false);
				}
			}
		}

		private GCustomListBox.GListItemCollection items;
		/// <summary>
		/// Size along the layout axis shared by all items when positive. Zero or less means each
		/// item keeps its own Height (Top) or Width (Left). A positive value enables the arithmetic
		/// fast paths in hit testing, top-index search and the visible range.
		/// </summary>
		private int fixedItemSize;
		/// <summary>
		/// First item that reaches the leading client edge. TopIndex recomputes it when
		/// topIndexDirty is set, and OnScroll can advance it step by step instead.
		/// </summary>
		private int topIndex;
		/// <summary>
		/// Client position of the top item with the scroll offset applied. Its Y (Top) or X (Left)
		/// is exposed as TopItemOffset.
		/// </summary>
		protected Point topItemLocation;
		private SelectionMode selectionMode = SelectionMode.One;
		private GSmartSkinHelper skinHelper;
		private SelectedObjectCollection selectedItems;
		private SelectedIndexCollection selectedIndices;
		/// <summary>
		/// Skin name pushed to every item by ResetItemsCheckBoxSkin whenever CheckBoxSkin changes.
		/// </summary>
		private string checkBoxSkin = "CheckBox";

		/// <summary>
		/// The current item. In single mode it is the whole selection. In the multi modes it is
		/// where keyboard moves start, while item flags hold membership.
		/// </summary>
		internal int selectedIndex = -1;					// 选择项的序号。
		private int hotlightIndex = -1;						// 热点项的序号。
		/// <summary>
		/// Anchor for Shift range selection by mouse and keyboard. -1 means none has been set yet.
		/// </summary>
		private int extendStartIndex = -1;					// 记录选择多项时的起止点。
		/// <summary>
		/// Item under the mouse at press. A release completes the click only over the same index,
		/// and release, capture loss and SetSelectedIndex's event path reset it to -1.
		/// </summary>
		private int pressedIndex = -1;						// 鼠标键压下时的项序号。

		/// <summary>
		/// -1 hides the insert mark. Any value outside the list also yields an empty
		/// InsertMarkRect.
		/// </summary>
		private int insertMarkIndex = -1;					// 插入点项序号。
		internal GListBoxAlignment alignment;				// 数据项排列方向。
		protected bool topIndexDirty;							// 顶部项将会被重新定位。
		/// <summary>
		/// All boolean options and transient mouse or selection state packed into one flags field,
		/// read and written through GetListStyle and SetListStyle.
		/// </summary>
		private GCustomListBox.GCustomListBoxStyles listBoxtyles;
		/// <summary>
		/// Chooses how OnMouseWheelHandler converts one wheel line into pixels.
		/// </summary>
		private ListWheelScrollLineHeight scrollLineHeight;	// 鼠标滚轮滚动的一行高度。

		/// <summary>
		/// 构造函数。
		/// </summary>
		public GCustomListBox()
		{
			// The skin helper starts with an empty skin name. Its SkinChanged event refreshes
			// RenderExtension through OnLoadSkin.
			skinHelper = new GSmartSkinHelper(this, DefaultSkin);
			skinHelper.SkinChanged += new EventHandler(OnLoadSkin);

			// 设置显示样式
			this.SetListStyle (GCustomListBoxStyles.CanClickRemoveSelection | GCustomListBoxStyles.DisposeRemovedItem
				| GCustomListBoxStyles.OptimizeScroll | GCustomListBoxStyles.LineScroll | GCustomListBoxStyles.FullZebras, true);
			// The flags set above match the DefaultValue(true) attributes on
			// CanClickRemoveSelection, DisposeRemovedItem, LineScroll and FullZebras, so designer
			// defaults agree with a new control.
			this.scrollLineHeight = ListWheelScrollLineHeight.Item;

			// 设置控件样式
			this.AutoScroll = false;
			// With virtual scrolling, DockControls places items at unscrolled positions, and
			// GetItemRect, hit testing and painting apply the scroll offset themselves.
			this.VirtualScroll = true;
			this.HandleMessage = true;
			this.TabSelectable = true;
			this.DockAllControl = true;
			this.MouseFocus = true;
		}

		/// <summary>
		/// Creates the item collection through the virtual CreateItemCollection, so a derived list
		/// can supply its own collection type.
		/// </summary>
		protected override void InitNCControls()
		{
			base.InitNCControls();

			// 创建数据项集合
			this.items = this.CreateItemCollection ();
		}

		protected virtual GCustomListBox.GListItemCollection CreateItemCollection()
		{
			return new GCustomListBox.GListItemCollection (this);
		}

		private void SetListStyle (GCustomListBoxStyles flag, bool value) 
		{
			// Example: value true with flag 0x0010 ORs that bit in. Value false clears it with AND
			// NOT and leaves the other bits as they were.
			listBoxtyles = value ? listBoxtyles | flag : listBoxtyles & ~flag;
		}


		private bool GetListStyle (GCustomListBoxStyles flag) 
		{
			// Requires every bit of flag to be set, so a combined flag reads true only when all of
			// its parts are set.
			return (listBoxtyles & flag) == flag;
		}

		/// <summary>
		/// 响应从 SkinLibrary.DefaultInstance 管理器触发的 SkinChanged 事件。
		/// </summary>
		/// <param name="sender">事件源。</param>
		/// <param name="e">事件参数。</param>
		private void OnLoadSkin(object sender, EventArgs e)
		{
			// Re-reads the render extension from the helper whenever the skin changes.
			this.RenderExtension = skinHelper.GetRenderExtension(PartID.PNull);
		}

		/// <summary>
		/// 响应皮肤库通知事件。由皮肤库自动调用。
		/// </summary>
		public virtual void OnSkinChanged()
		{
			// Dropping the helper's cache makes the next skin state lookup load fresh data.
			skinHelper.ClearCache();
		}

		/// <summary>
		/// 释放托管与非托管资源。
		/// </summary>
		/// <param name="disposing">是否释放托管资源。</param>
		protected override void Dispose(bool disposing)
		{
			// Disposing is set first, so OnPaintControls stops painting items while teardown is in
			// progress.
			this.Disposing = true;

			// The skin helper is disposed on both the disposing and the finalizer path. The
			// collections below are released only when disposing.
			this.skinHelper.Dispose();

			if (disposing) 
			{
				if (items != null) 
				{
					items.Dispose();
				}
				if (selectedItems != null) 
				{
					selectedItems.Dispose();
				}
				if (selectedIndices != null) 
				{
					selectedIndices.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// 激活选择控件。
		/// </summary>
		/// <param name="directed">ListBox控件的方向键导航。</param>
		/// <param name="forward">沿Z顺序顺序导航。</param>
		protected override void Select(bool directed, bool forward)
		{
			// Directed focus (Tab or arrow navigation) with no selection selects item 0.
			// SetSelectedIndex turns that into -1 if item 0 cannot be selected.
			if (directed && this.SelectedIndex == -1)
			{
				this.SelectedIndex = 0;
			}

			base.Select(directed, forward);
		}

		/// <summary>
		/// 按照设置的条件对数据项进行排序。
		/// </summary>
		public void Sort()
		{
			// Reading SelectedItems creates the view on first use, and EnsureUpToDate captures the
			// selected items before the order changes. The view holds item references, so it stays
			// valid through the reorder.
			SelectedObjectCollection keepSelected = SelectedItems;

			keepSelected.EnsureUpToDate();
			IComparer itemSorter = ListBoxItemSorter;

			// Sorts only when Sorted is on and a comparer has been set through ListBoxItemSorter.
			// Otherwise nothing happens.
			if (Sorted && items != null && itemSorter != null) 
			{
				items.Sort(itemSorter);
			}
		}

		/// <summary>
		/// 按照参数指定的比较器对数据项进行排序。
		/// </summary>
		/// <param name="comparer">排序比较函数。</param>
		public void Sort(IComparer comparer)
		{
			SelectedObjectCollection keepSelected = SelectedItems;

			keepSelected.EnsureUpToDate();
			// This overload acts only when Sorted is off, so an explicit comparer never replaces
			// the configured automatic order.
			if (!Sorted && items != null && comparer != null) 
			{
				this.items.Sort(comparer);
			}
		}

		/// <summary>
		/// 数据项反序。
		/// </summary>
		public void Reverse()
		{
			SelectedObjectCollection keepSelected = SelectedItems;
			
			keepSelected.EnsureUpToDate();
			// Like Sort(IComparer), reversing is refused while Sorted is on.
			if (!Sorted && items != null) 
			{
				this.items.Reverse();
			}
		}

		/// <summary>
		/// 设置/删除拖拽插入点。
		/// </summary>
		/// <param name="index">插入点数据项的索引。-1为移除插入点。</param>
		/// <param name="after">插入点是在数据项的前边还是后边。</param>
		public void SetInsertMark(int index, bool after)
		{
			// The index and the side are compared separately, and the list is invalidated if
			// either changed. -1 hides the mark, since InsertMarkRect is then empty.
			bool changed = false;
			if (index != insertMarkIndex)
			{
				insertMarkIndex = index;
				changed= true;
			}

			if (after != this.InsertMarkAfter)
			{
				this.InsertMarkAfter = after;
				changed = true;
			}

			if (changed)
				Invalidate();
		}

		/// <summary>
		/// 获取顶部数据项的索引。
		/// </summary>
		/// <returns>顶部数据项的索引。</returns>
		protected virtual int GetTopIndex()
		{
			// Finds the first item that reaches the leading client edge, stores it with its
			// position in topIndex and topItemLocation, and clears topIndexDirty. TopIndex and
			// TopItemLocation call it lazily.
			Rectangle rect = ClientRectangle;
			Rectangle padRect = PaddingClientRectangle;
			Point autoPos = this.AutoScrollPosition;
			int count = this.Items.Count;

			switch (alignment) 
			{
				case GListBoxAlignment.Top:			// 确定顶部的项的序号。从上往下。
					// Client Y of the first item's top: the padded top shifted up by the vertical
					// scroll position.
					int offset = padRect.Top - autoPos.Y;
					if (fixedItemSize > 0)
					{
						// Example: padded top 2, scroll 100, size 20, client top 0. Offset is -98
						// and (0 + 98) / 20 = 4, so item 4 starts at 2 - 100 + 80 = -18 and spans
						// the edge. The result is clamped to 0..count-1.
						this.topIndex = Math.Max(0, Math.Min((rect.Top - offset) / fixedItemSize, count - 1));
						this.topItemLocation = new Point(padRect.Left, padRect.Top - autoPos.Y + fixedItemSize * this.topIndex);
						topIndexDirty = false;
						return this.topIndex;
					}
					else
					{
						// Adds up heights. The first item whose bottom reaches the client top
						// becomes the top item, and its top is the running offset minus its
						// height.
						for (int i = 0; i < count; ++i) 
						{
							GCustomListItem item = Items[i];
							int ih = item.Height;
							offset += ih;
							if (offset >= rect.Top) 
							{
								this.topIndex = i;
								topIndexDirty = false;
								this.topItemLocation = new Point(item.Left, offset - ih);
								return i;
							}
						}
					}
					break;

				case GListBoxAlignment.Left:		// 确定顶部的项的序号。从左往右。
					int offsetX = padRect.Left - autoPos.X;
					if (fixedItemSize > 0)
					{
						// The horizontal layout uses the same arithmetic with X, the padded left
						// and the item size along X.
						this.topIndex = Math.Max(Math.Min((rect.Left - offsetX) / fixedItemSize, count - 1), 0);
						this.topIndexDirty = false;
						this.topItemLocation = new Point(padRect.Left - autoPos.X + fixedItemSize * this.topIndex, padRect.Top);
						return this.topIndex;
					}
					else
					{
						for (int i = 0; i < count; ++i) 
						{
							GCustomListItem item = Items[i];
							int iw = item.Width;
							offsetX += iw;
							if (offsetX >= rect.Left) 
							{
								this.topIndex = i;
								this.topIndexDirty = false;
								this.topItemLocation = new Point(offsetX - iw, item.Top);
								return i;
							}
						}
					}
					break;
			}

			// 缺省情况
			this.topIndex = 0;
			this.topIndexDirty = false;
			this.topItemLocation = new Point(padRect.Left, padRect.Top);
			return 0;
		}

		/// <summary>
		/// 获取Item可见的索引范围。
		/// </summary>
		/// <param name="startIndex">可视范围开始的Item索引。</param>
		/// <param name="endIndex">可视范围结束的Item索引。</param>
		/// <returns>true，成功；false，失败。</returns>
		public virtual bool GetVisibleRange(out int startIndex, out int endIndex)
		{
			// Returns the first and last item that overlap the client area along the layout axis.
			// It uses the same origin as GetTopIndex and ItemHeight or ItemWidth for variable
			// sizes.
			Rectangle rect = ClientRectangle;
			Rectangle padRect = PaddingClientRectangle;

			startIndex = -1;
			endIndex = -1;

			int count = Items.Count;
			switch (alignment) 
			{
				case GListBoxAlignment.Top:			// 确定顶部的项的序号。从上往下。
					int offset = padRect.Top - this.AutoScrollPosition.Y;
					GCustomListItem item;
					int itemHeight;
					if (fixedItemSize > 0)
					{
						// Example: size 20, origin -98, client 0..100. Start is 98 / 20 = 4 and
						// end is (20 + 100 + 98) / 20 = 10, both clamped to the last item. Adding
						// one size to the end counts a partly visible last item.
						startIndex = Math.Min((rect.Top - offset) / fixedItemSize, count - 1);
						endIndex = Math.Min((fixedItemSize + rect.Bottom - offset) / fixedItemSize, count - 1);
					}
					else
					{
						for (int i = 0; i < count; ++i) 
						{
							item = Items[i];
							itemHeight = item.ItemHeight;

							// The end is found when an item starts past the bottom; a list that
							// ends inside the view ends with its last item (after the loop).
							if (offset > rect.Bottom)	// rect的底部已经被超过，找到了结尾。
							{
								endIndex = i - 1;
								break;
							}

							// The first item that reaches the top edge is the first visible one.
							if (startIndex == -1 && offset + itemHeight >= rect.Top) 
							{
								startIndex = i;
							}

							offset += itemHeight;
						}
						if (endIndex == -1 && startIndex >= 0)
							endIndex = count - 1;
					}
					break;

				case GListBoxAlignment.Left:		// 确定顶部的项的序号。从左往右。
					// Horizontal counterpart of the scan above, using ItemWidth and the right
					// client edge.
					int offsetX = padRect.Left - this.AutoScrollPosition.X;
					GCustomListItem ctrl;
					if (fixedItemSize > 0)
					{
						startIndex = Math.Min((rect.Left - offsetX) / fixedItemSize, count - 1);
						endIndex = Math.Min((fixedItemSize + rect.Right - offsetX) / fixedItemSize, count - 1);
					}
					else
					{
						for (int i = 0; i < count; ++i) 
						{
							ctrl = Items[i];
							int iw = ctrl.ItemWidth;

							if (offsetX > rect.Right)	// rect的右部已经被超过，找到了结尾。
							{
								endIndex = i - 1;
								break;
							}

							if (startIndex == -1 && offsetX + iw >= rect.Left) 
							{
								startIndex = i;
							}

							offsetX += iw;
						}
						if (endIndex == -1 && startIndex >= 0)
							endIndex = count - 1;
					}
					break;
			}
			// Succeeds only when a non-empty range was found. An empty list leaves both indices at
			// -1 and returns false.
			return endIndex >= 0 && endIndex >= startIndex;
		}

		/// <summary>
		/// 检索列表中指定的数据项的边界矩形。
		/// </summary>
		/// <param name="index">需要检索的项的从零开始的索引。</param>
		/// <returns>
		/// 项的边界矩形。如果 <paramref name="index"/> 是 -1，则返回值是空的。
		/// </returns>
		public virtual Rectangle GetItemRect(int index)
		{
			// Item bounds are stored unscrolled under virtual scrolling, so the scroll offset is
			// subtracted to get client coordinates. Example: bounds Y 200 with scroll Y 150 gives
			// Y 50.
			if (Items.Count == 0)
			{
				return Rectangle.Empty;
			}

			if (index >= 0 && index < Items.Count)
			{
				Rectangle rect = Items[index].Bounds;
				if (this.VirtualScroll)
				{
					Point scroll = this.AutoScrollPosition;
					rect.Offset(-scroll.X, -scroll.Y);
					return rect;
				}
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// 检索包含指定点的数据项。
		/// </summary>
		/// <param name="pt">相对于工作区的 Point。</param>
		/// <returns>包含指定点的 GControl；如果没有对应控件，则返回 null。</returns>
		public override GControl GetControlAtPoint(Point pt)
		{
			// Hit testing uses list positions, so only visible items can be returned.
			int index = IndexFromPoint(pt);
			if (index >= 0)
			{
				return Items[index];
			}
			return null;
		}

		/// <summary>
		/// 获取指定坐标处的数据项的索引。
		/// </summary>
		/// <param name="pt">要检索其索引的位置。</param>
		/// <returns>指定坐标处项的从零开始的索引。如果该项未位于指定坐标处，则为 -1。</returns>
		public virtual int IndexFromPoint(Point pt)
		{
			// Points outside the client area are rejected. The area is then shrunk by the padding,
			// and the hit test runs along the layout axis, with both cross-axis padded edges
			// counted as inside.
			Rectangle rect = ClientRectangle;
			if (!rect.Contains(pt))
				return -1;		// 出界了。

			rect.X += Padding.Left;
			rect.Y += Padding.Top;
			rect.Width -= Padding.Horizontal;
			rect.Height -= Padding.Vertical;

			int count = Items.Count;
			switch (alignment)
			{
				case GListBoxAlignment.Top:
					// py is the distance from the first item's top in unscrolled coordinates.
					// Example: padded top 2, scroll 100, point Y 30 gives py 128, so with size 20
					// the hit is item 6 if the list has more than six items.
					int py = pt.Y - rect.Top + this.AutoScrollPosition.Y;
					if (py >= 0 && pt.X >= rect.X && pt.X <= rect.Right)	// x 方向上匹配。
					{
						if (fixedItemSize > 0)
						{
							int ret = py / fixedItemSize;
							if (ret < count)
								return ret;
						}
						else
						{
							// For variable sizes the scan works in client coordinates and returns
							// the first item whose far edge lies beyond the point. A point past
							// the last item yields -1.
							int offset = rect.Top;
							offset -= this.AutoScrollPosition.Y;

							for (int i = 0; i < count; ++i)
							{
								GCustomListItem item = Items[i];
								int ih = item.ItemHeight;
								if (pt.Y < offset + ih)
									return i;

								offset += ih;
							}
						}
					}
					break;
				case GListBoxAlignment.Left:
					// Horizontal counterpart, measuring along X and checking the padded top and
					// bottom on the cross axis.
					int px = pt.X - rect.Left + this.AutoScrollPosition.X;
					if (px >= 0 && pt.Y >= rect.Y && pt.Y <= rect.Bottom)	// Y 方向上匹配。
					{
						if (fixedItemSize > 0)
						{
							int ret = px / fixedItemSize;
							if (ret < count)
								return ret;
						}
						else
						{
							int offsetX = rect.Left;
							offsetX -= this.AutoScrollPosition.X;

							for (int i = 0; i < count; ++i)
							{
								GCustomListItem item = Items[i];
								int iw = item.ItemWidth;
								if (pt.X < offsetX + iw)
									return i;

								offsetX += iw;
							}
						}
					}
					break;
			}
			return -1;
		}

		/// <summary>
		/// 查找沿着&lt;paramref name="dir"/&gt;方向偏离指定点最近的Item的索引。
		/// </summary>
		/// <param name="dir">方向。</param>
		/// <param name="pt">起始点(客户坐标)。</param>
		/// <returns>Item的索引。-1，没有找到。</returns>
		public virtual int FindNearestIndex(SearchDirectionHint dir, Point pt)
		{
			// Maps a point to an item. When the point falls before the first item or after the
			// last, it steps toward dir: Up or Left gives the item just before the point, Down or
			// Right the item just after. SelectByRect uses Down for a box's leading edge and Up
			// for its trailing edge.
			int count = Items.Count;
			if (count == 0)
			{
				return -1;
			}

			Rectangle rect = PaddingClientRectangle;		// 填充客户区
			Point offset = rect.Location;
			Point auto = this.AutoScrollPosition;
			offset.Offset(-auto.X, -auto.Y);				// 原点

			// The test point is relative to the first item's origin, in unscrolled content
			// coordinates.
			Point test = new Point(pt.X - offset.X, pt.Y - offset.Y);

			int sizeHeight = this.FixedItemSize;
			if (sizeHeight > 0)								// 使用此快速算法。
			{
				int index = -1;
				switch (this.alignment)
				{
					case GListBoxAlignment.Top:

						// A point beside the list on the cross axis returns -1 right away, because
						// index is still -1 here.
						if (test.X < 0 || test.X > rect.Width)
							return index;

						// A point before the first item leaves index at -1, which the direction
						// switch handles.
						if (test.Y >= 0)
							index = test.Y / sizeHeight;

						if (index >= 0 && index < count)
						{
							return index;
						}

						// Example: 5 items of size 20. test.Y 130 gives index 6, out of range: Up
						// returns Max(0, Min(6, 5) - 1) = 4, and Down returns -1. test.Y -10 gives
						// index -1: Up returns -1, and Down returns Min(4, 0) = 0.
						switch (dir)
						{
							case SearchDirectionHint.Left:
							case SearchDirectionHint.Up:
								if (index < 0)
									return -1;
								return Math.Max(0, Math.Min(index, count) - 1);
							case SearchDirectionHint.Right:
							case SearchDirectionHint.Down:
								if (index >= count - 1)
									return -1;
								return Math.Min(count - 1, index + 1);
						}
						break;
					case GListBoxAlignment.Left:

						// Horizontal fixed-size counterpart. Despite its name, sizeHeight is the
						// item width here.
						if (test.Y < 0 || test.Y > rect.Height)
							return index;

						if (test.X >= 0)
							index = test.X / sizeHeight;

						if (index >= 0 && index < count)
						{
							return index;
						}

						switch (dir)
						{
							case SearchDirectionHint.Left:
							case SearchDirectionHint.Up:
								if (index < 0)
									return -1;
								return Math.Max(0, Math.Min(index, count) - 1);
							case SearchDirectionHint.Right:
							case SearchDirectionHint.Down:
								if (index >= count - 1)
									return -1;
								return Math.Min(count - 1, index + 1);
						}
						break;
				}
				return -1;
			}

			// 一定是从上往下，或者从左往右线性排列，否则这个算法不适用。
			int ret = -1;
			switch (this.alignment)
			{
				case GListBoxAlignment.Top:

					if (test.X < 0 || test.X > rect.Width)
						return ret;

					if (test.Y >= 0)
					{
						int offsetY = rect.Top;
						offsetY -= this.AutoScrollPosition.Y;

						// When no item contains the point, ret ends at count, so Up gives the last
						// item and Down gives -1. A point before the list keeps ret at -1, so Up
						// gives -1 and Down gives item 0.
						for (ret = 0; ret < count; ++ret)
						{
							GCustomListItem item = Items[ret];
							int ih = item.ItemHeight;
							if (pt.Y < offsetY + ih)
								break;

							offsetY += ih;
						}
					}

					if (ret >= 0 && ret < count)
					{
						return ret;
					}

					switch (dir)
					{
						case SearchDirectionHint.Left:
						case SearchDirectionHint.Up:
							if (ret >= 0)
								return Math.Max(0, Math.Min(ret, count) - 1);
							break;
						case SearchDirectionHint.Right:
						case SearchDirectionHint.Down:
							if (ret < count - 1)
								return Math.Min(count - 1, ret + 1);
							break;
					}
					break;
				case GListBoxAlignment.Left:

					if (test.Y < 0 || test.Y > rect.Height)
						return ret;

					if (test.X >= 0)
					{
						int offsetX = rect.Left;
						offsetX -= this.AutoScrollPosition.X;

						// Horizontal variable-size scan with the same end cases as the vertical
						// one.
						for (ret = 0; ret < count; ++ret)
						{
							GCustomListItem item = Items[ret];
							int iw = item.ItemWidth;
							if (pt.X < offsetX + iw)
								break;

							offsetX += iw;
						}
					}

					if (ret >= 0 && ret < count)
					{
						return ret;
					}

					switch (dir)
					{
						case SearchDirectionHint.Left:
						case SearchDirectionHint.Up:
							if (ret >= 0)
								return Math.Max(0, Math.Min(ret, count) - 1);
							break;
						case SearchDirectionHint.Right:
						case SearchDirectionHint.Down:
							if (ret < count - 1)
								return Math.Min(count - 1, ret + 1);
							break;
					}
					break;
			}
			return -1;
		}

		/// <summary>
		/// 获取指定坐标处的数据项。
		/// </summary>
		/// <param name="x">要检索之项的水平位置<b>在 X 坐标处</b>。</param>
		/// <param name="y">要检索之项的垂直位置<b>在 Y 坐标处</b>。</param>
		/// <returns>指定坐标处的数据项；没有则为 null。</returns>
		public GCustomListItem GetItemAt(int x, int y)
		{
			return GetItemAt (new Point (x, y));
		}

		/// <summary>
		/// 获取指定坐标处的数据项。
		/// </summary>
		/// <param name="pt">要检索其数据项的位置。</param>
		/// <returns>指定坐标处的数据项；没有则为 null。</returns>
		public GCustomListItem GetItemAt(Point pt)
		{
			// Only visible items can be found, since the index is a list position.
			int index = IndexFromPoint (pt);
			if (index >= 0)
				return Items [index];

			return null;
		}

		/// <summary>
		/// 挂起控件的绘制逻辑。
		/// </summary>
		public void BeginUpdate()
		{
			// Only suspends layout, so calls must be paired with EndUpdate. A selection change
			// deferred in the meantime is delivered from OnResumeLayout.
			this.SuspendLayout();
		}

		/// <summary>
		/// 继续正常的绘制逻辑。
		/// </summary>
		public void EndUpdate()
		{
			this.ResumeLayout();
		}

		protected void EndUpdate(bool updateLayout)
		{
			this.ResumeLayout(updateLayout, updateLayout, true);
		}

		/// <summary>
		/// 在开始重绘以后，处理状态改变事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnResumeLayout(System.EventArgs e)
		{
			base.OnResumeLayout(e);

			// Delivers, once, a selection change that was deferred while layout was suspended. The
			// flag is cleared before the event, so a handler that suspends and resumes layout
			// again does not repeat it.
			if (GetListStyle(GCustomListBoxStyles.SelectionChanged))
			{
				SetListStyle(GCustomListBoxStyles.SelectionChanged, false);
				OnSelectionChanged(e);
			}
		}

		/// <summary>
		/// 确定指定列表项是否处于选定状态。
		/// </summary>
		/// <param name="index">要检查的项的索引。</param>
		/// <returns>
		/// 如果指定的项已选择，则为 true；否则为 false。
		/// </returns>
		public bool GetSelected(int index)
		{
			// In single mode the answer comes from selectedIndex, not the item flag. In the multi
			// modes and None it is the item's Selected flag. Indices outside the list, including
			// -1, are never selected.
			if (index < 0 || index >= items.Count)
				return false;

			if (SelectionMode == SelectionMode.One)
				return index == selectedIndex;

			return items[index].Selected;
		}

		/// <summary>
		/// 获取指定希引处的数据项是否可以被选择。默认令每一个项都可以被选择。
		/// </summary>
		/// <param name="index">索引号。</param>
		/// <returns>true，可以被选择，false，不可以被选择。</returns>
		public bool GetSelectable(int index)
		{
			if (index < 0 || index >= items.Count)
				return false;

			// Selectability belongs to the item. SetSelectedIndex, HotLightIndex and keyboard
			// navigation all honour it.
			return items[index].Selectable;
		}

		/// <summary>
		/// 将指定的项从当前选定内容中选择或取消选择。
		/// </summary>
		/// <param name="index">指定项的索引。</param>
		/// <param name="selected">操作模式，如果为 true 则为选择，否则为取消选择。</param>
		public void SetSelected(int index, bool selected)
		{
			if (index < 0 || index >= items.Count)
				return;

			// Single mode goes through SelectedIndex so that events fire and the item scrolls into
			// view. The other modes, None included, set the item flag directly.
			if (selectionMode == SelectionMode.One)
			{
				if (selected)
					SelectedIndex = index;
				else SelectedIndex = -1;
			}
			else
			{
				items[index].Selected = selected;
			}
		}

		/// <summary>
		/// 通过应用中指定的索引处的数据项获取高度。
		/// </summary>
		/// <param name="index">要返回其高度的数据项的索引。</param>
		/// <returns>以像素为单位的指定项的高度值。</returns>
		public int GetItemHeight(int index)
		{
			// A fixed size is reported only on the layout axis, and in that case even for an index
			// outside the list. Otherwise the item's own Height is used, with 0 for a bad index.
			if (this.alignment == GListBoxAlignment.Top && fixedItemSize > 0)
				return fixedItemSize;

			if (index < 0 || index >= Items.Count)
				return 0;

			return Items[index].Height;
		}

		/// <summary>
		/// Size along the layout axis taken from the item itself, ignoring fixedItemSize. It
		/// returns 0 for an index outside the list, and OnScroll and OnScrolling use it to step
		/// across items.
		/// </summary>
		private int GetItemArrangeSize(int index)
		{
			if (index < 0 || index >= Items.Count)
				return 0;

			if (this.alignment == GListBoxAlignment.Top)
				return Items[index].Height;
			else return Items[index].Width;
		}

		/// <summary>
		/// 通过应用中指定的索引处的数据项获取宽度。
		/// </summary>
		/// <param name="index">要返回其宽度的数据项的索引。</param>
		/// <returns>以像素为单位的指定项的宽度值。</returns>
		public int GetItemWidth(int index)
		{
			if (this.alignment == GListBoxAlignment.Left && fixedItemSize > 0)
				return fixedItemSize;

			if (index < 0 || index >= Items.Count)
				return 0;

			return Items[index].Width;
		}

		/// <summary>
		/// 设置指定索引处给定数据项的高度。
		/// </summary>
		/// <param name="index">要设置其高度的数据项的索引。</param>
		/// <param name="newItemHeight">指定项在垂直方向上的高度（以像素为单位）。</param>
		public void SetItemHeight(int index, int newItemHeight)
		{
			// Takes effect only in the vertical layout without a fixed size, because otherwise
			// DockControls sets every item's height itself.
			if (this.alignment == GListBoxAlignment.Top && fixedItemSize <= 0)
			{
				if (index < 0 || index >= Items.Count)
					return;

				Items[index].Height = newItemHeight;
			}
		}

		/// <summary>
		/// 设置指定索引处给定数据项的宽度。
		/// </summary>
		/// <param name="index">要设置其宽度的数据项的索引。</param>
		/// <param name="newItemWidth">指定项在水平方向上的宽度（以像素为单位）。</param>
		public void SetItemWidth(int index, int newItemWidth)
		{
			// Horizontal counterpart: widths can only be set per item when the layout is
			// horizontal and no fixed size is used.
			if (this.alignment == GListBoxAlignment.Left && fixedItemSize <= 0)
			{
				if (index < 0 || index >= Items.Count)
					return;

				Items[index].Width = newItemWidth;
			}
		}

		/// <summary>
		/// 如果必要则刷新选择的项集合缓存。
		/// </summary>
		internal void SelectedDirty()
		{
			// Both views are created lazily, so either may still be null.
			if (this.selectedItems != null)
				this.selectedItems.Dirty();
			if (this.selectedIndices != null)
				this.selectedIndices.Dirty();
		}

		/// <summary>
		/// 设置选择状态改变标志。这个函数会导致OnResumeLayout会触发OnSelectionChanged事件。
		/// 主要用于某些场合需要特殊处理。
		/// </summary>
		/// <param name="changed">选择状态改变标志。</param>
		internal void SetSelectionChangedFlag(bool changed)
		{
			// Used when a caller defers notification while layout is suspended. OnResumeLayout
			// raises the event and clears the flag.
			SetListStyle (GCustomListBoxStyles.SelectionChanged, changed);
		}

		/// <summary>
		/// 选中列表中的所有數據項。
		/// </summary>
		public void SelectAll() 
		{
			// Acts only in the multi modes. Items are flagged in bulk, and one SelectionChanged is
			// raised at the end if any item changed. When there is no current item, item 0 becomes
			// current without moving the anchor.
			if (IsMultiSelectionMode) 
			{
				bool clear = false;

				BeginUpdate();
				try
				{
					foreach (GCustomListItem current in Items) 
					{
						if (!current.Selected)
						{
							clear = true;
							current.SetSelected(true, false);
						}
					}
					if (SelectedIndex < 0 && Items.Count > 0) 
					{
						SetSelectedIndex(0, false, false, false);
					}
					if (clear) 
					{
						OnSelectionChanged(EventArgs.Empty);
					}
				}
				finally
				{
					EndUpdate(false);
				}
			}
		}

		/// <summary>
		/// 清空選擇內容。
		/// </summary>
		public void ClearSelected() 
		{
			InnerClearSelected(true);
		}

		/// <summary>
		/// None and One clear through SelectedIndex, which raises its own events whatever
		/// raiseSelectionChanged says. The multi modes clear item flags in bulk, reset the current
		/// item and the anchor without an event, and then raise one event only if something was
		/// cleared and the caller asked for it.
		/// </summary>
		private void InnerClearSelected(bool raiseSelectionChanged) 
		{
			switch (SelectionMode) 
			{
				case SelectionMode.None:
				case SelectionMode.One:
					SelectedIndex = -1;
					break;
				case SelectionMode.MultiSimple:
				case SelectionMode.MultiExtended:
					bool clear = false;

					BeginUpdate();
					try
					{
						foreach (GCustomListItem current in items) 
						{
							if (current.Selected)
							{
								clear = true;
								current.SetSelected(false, false);
							}
						}
						SetSelectedIndex(-1, false, false, true);

						if (raiseSelectionChanged)
						{
							if (clear) 
							{
								OnSelectionChanged(EventArgs.Empty);
							}
						}
					}
					finally
					{
						this.EndUpdate(false);
					}

					break;
			}
		}

		/// <summary>
		/// 确保选择的ITEM出现在可见区域内。本函数参考WTL类。
		/// </summary>
		/// <param name="index">ITEM的序号。</param>
		public void EnsureVisible(int index)
		{
			this.MakeItemVisible (index, false);
		}

		/// <summary>
		/// 移动滚动条，使用户可以查看指定索引处的数据项。
		/// 本函数参考WTL实现。
		/// </summary>
		/// <param name="index">要滚动到工作区中的数据项的从零开始的索引。</param>
		public void MakeItemVisible(int index)
		{
			MakeItemVisible (index, false);
		}

		/// <summary>
		/// 将指定的数据项滚动到控件的可视区域中。
		/// 本函数参考WTL实现。
		/// </summary>
		/// <param name="index">要滚动到工作区中的数据项的从零开始的索引。</param>
		/// <param name="partialOk">是否允许部分条目可见时不进行滚动位置改变。</param>
		public void MakeItemVisible(int index, bool partialOk)
		{
			// Scrolls the least distance along the layout axis. LineScroll is off during the move,
			// which disables the snapping branch of OnScrolling, and finally restores it.
			Rectangle itemRect = GetItemRect(index);
			if (!itemRect.IsEmpty)
			{
				Point scroll = this.AutoScrollPosition;
				Rectangle ctrlRect = ClientRectangle;

				bool temp = LineScrollInternal;
				LineScroll = false;
				try
				{
					switch (alignment) 
					{
						case GListBoxAlignment.Top:
							if (itemRect.Top < ctrlRect.Top)
							{
								// An item above the view scrolls into place unless partialOk is
								// set and part of it still shows. Example: a 20-pixel item at Y
								// -15 in client 0..100 gives yMove = Max(-15, 5 - 100) = -15, so
								// its top lands on the client top.
								if (itemRect.Bottom < ctrlRect.Bottom && (!partialOk || itemRect.Bottom <= ctrlRect.Top))
								{
									int yMove = Math.Max(itemRect.Top - ctrlRect.Top, itemRect.Bottom - ctrlRect.Bottom);
									int newPos = Math.Max(0, scroll.Y + yMove);
									this.AutoScrollPosition = new Point(scroll.X, newPos);
								}
							}
							else if (itemRect.Bottom > ctrlRect.Bottom && itemRect.Top > ctrlRect.Top)
							{
								if (!partialOk || itemRect.Top >= ctrlRect.Bottom)
								{
									int yMove = Math.Min(itemRect.Top - ctrlRect.Top, itemRect.Bottom - ctrlRect.Bottom);
									this.AutoScrollPosition = new Point(scroll.X, scroll.Y + yMove);
								}
							}
							break;
						case GListBoxAlignment.Left:
							// Horizontal counterpart using left and right edges and the X scroll
							// position.
							if (itemRect.Left < ctrlRect.Left)
							{
								if (itemRect.Right < ctrlRect.Right && (!partialOk || itemRect.Right <= ctrlRect.Left))
								{
									int xMove = Math.Max(itemRect.Left - ctrlRect.Left, itemRect.Right - ctrlRect.Right);
									int newPos = Math.Max(0, scroll.X + xMove);
									this.AutoScrollPosition = new Point(newPos, scroll.Y);
								}
							}
							else if (itemRect.Right > ctrlRect.Right && itemRect.Left > ctrlRect.Left)
							{
								if (!partialOk || itemRect.Left >= ctrlRect.Right)
								{
									int xMove = Math.Min(itemRect.Left - ctrlRect.Left, itemRect.Right - ctrlRect.Right);
									this.AutoScrollPosition = new Point(scroll.X + xMove, scroll.Y);
								}
							}
							break;
					}
				}
				finally
				{
					LineScroll = temp;
				}
			}
		}

		/// <summary>
		/// 将指定的数据项滚动到控件可视区域的顶部。
		/// 本函数参考WTL实现。
		/// </summary>
		/// <param name="index">要滚动到工作区中的数据项的从零开始的索引。</param>
		public void EnsureTopVisible(int index)
		{
			// Same tests as MakeItemVisible with partialOk fixed to false, but when the item is
			// out of view it always moves by the item's distance from the leading edge, so the
			// item becomes the first one shown. An item already fully in view is left where it is.
			Rectangle itemRect = GetItemRect(index);
			if (!itemRect.IsEmpty)
			{
				bool partialOk = false;
				Point scroll = this.AutoScrollPosition;
				Rectangle ctrlRect = ClientRectangle;

				bool temp = LineScrollInternal;
				LineScroll = false;
				try
				{
					switch (alignment) 
					{
						case GListBoxAlignment.Top:
							if (itemRect.Top < ctrlRect.Top)
							{
								if (itemRect.Bottom < ctrlRect.Bottom && (!partialOk || itemRect.Bottom <= ctrlRect.Top))
								{
									int yMove = itemRect.Top - ctrlRect.Top;
									int newPos = Math.Max(0, scroll.Y + yMove);
									this.AutoScrollPosition = new Point(scroll.X, newPos);
								}
							}
							else if (itemRect.Bottom > ctrlRect.Bottom && itemRect.Top > ctrlRect.Top)
							{
								if (!partialOk || itemRect.Top >= ctrlRect.Bottom)
								{
									int yMove = itemRect.Top - ctrlRect.Top;
									this.AutoScrollPosition = new Point(scroll.X, scroll.Y + yMove);
								}
							}
							break;
						case GListBoxAlignment.Left:
							if (itemRect.Left < ctrlRect.Left)
							{
								if (itemRect.Right < ctrlRect.Right && (!partialOk || itemRect.Right <= ctrlRect.Left))
								{
									int xMove = itemRect.Left - ctrlRect.Left;
									int newPos = Math.Max(0, scroll.X + xMove);
									this.AutoScrollPosition = new Point(newPos, scroll.Y);
								}
							}
							else if (itemRect.Right > ctrlRect.Right && itemRect.Left > ctrlRect.Left)
							{
								if (!partialOk || itemRect.Left >= ctrlRect.Right)
								{
									int xMove = itemRect.Left - ctrlRect.Left;
									this.AutoScrollPosition = new Point(scroll.X + xMove, scroll.Y);
								}
							}
							break;
					}
				}
				finally
				{
					LineScroll = temp;
				}
			}
		}

		/// <summary>
		/// 获取皮肤背景的内容区。
		/// <para>
		/// 盒子内容区是盒子矩形的一个子区域，如果图像元素为绘制提供了必要的空间，图像元素就被画在这个区域里面。
		/// </para>
		/// </summary>
		/// <param name="dc">绘制表面。</param>
		/// <returns>盒子内容区，客户坐标。</returns>
		protected override Rectangle GetBackgroundContentRectangle(IDeviceContext dc)
		{
			// The skin state depends on Enabled, Hot and Focused, and its destination margins are
			// removed from the full control rectangle. Example: a 120x96 control with margins of 2
			// on each side gives (2, 2, 116, 92).
			SkinItemState skin = skinHelper.LoadSkinState(this.Enabled, this.Hot, this.Focused);
			if (skin != null)
			{
				Rectangle rect = new Rectangle (0, 0, Width, Height);
				rect.X += skin.DestMargins.Left;
				rect.Y += skin.DestMargins.Top;
				rect.Width -= skin.DestMargins.Left + skin.DestMargins.Right;
				rect.Height -= skin.DestMargins.Top + skin.DestMargins.Bottom;
				return rect;
			}
			return base.GetBackgroundContentRectangle(dc);
		}

		/// <summary>
		/// 引发 PaintBorder 事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnPaintBorder(SkinPaintEventArgs e)
		{
			// A loaded skin paints the whole control rectangle as the border. Without one the base
			// border is used.
			Rectangle rect = new Rectangle(0, 0, Width, Height);
			SkinItemState skin = skinHelper.LoadSkinState(this.Enabled, this.Hot, this.Focused);
			if (skin != null)
			{
				skin.Draw(e.DC, rect);
			}
			else base.OnPaintBorder(e);
		}

		/// <summary>
		/// 在绘制项目之前发生。
		/// </summary>
		/// <param name="item">被绘制的项目。</param>
		/// <param name="e">事件参数。</param>
		protected virtual void OnPrePaintItem(GCustomListItem item, SkinPaintEventArgs e)
		{
		}

		/// <summary>
		/// 绘制项目。
		/// </summary>
		/// <param name="item">被绘制的项目。</param>
		/// <param name="e">绘制用的设备环境等。</param>
		/// <param name="destRect">在客户坐标系中的绘制区域。</param>
		/// <param name="clipRect">在客户坐标系中的剪裁区域。</param>
		protected virtual void OnPaintItem(GCustomListItem item, SkinPaintEventArgs e, Rectangle destRect, Rectangle clipRect)
		{
			// Painting is left to the item. PaintItems re-reads Bounds after OnPrePaintItem, so a
			// pre-paint override may still move the item before this runs.
			item.PaintControl(e, destRect, clipRect);
		}

		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged(e);
			// Padding shifts every item's origin, so the top item must be found again.
			topIndexDirty = true;
		}

		/// <summary>
		/// 绘制表格条纹背景。
		/// </summary>
		/// <param name="e">绘制事件参数。</param>
		protected virtual void PaintZebras(SkinPaintEventArgs e)
		{
			// Stripes are drawn only with a fixed item size, and only for the vertical layout.
			// Each stripe is fixedItemSize tall.
			int itemWidth, itemHeight;

			itemHeight = itemWidth = fixedItemSize;
			if (itemWidth == 0)
				return;

			Color oddColor = OddLineColor;
			Color evenColor = EvenLineColor;
			// An alpha of 0, which includes the empty default colour, skips that stripe. When both
			// colours are transparent nothing is painted.
			if (oddColor.A == 0 && evenColor.A == 0)		// 不需要绘制
				return;

			if (Alignment == GListBoxAlignment.Top)
			{
				Rectangle padRect = this.PaddingClientRectangle;
				Rectangle ctrlRect = ClientRectangle;

				Point offset = this.AutoScrollPosition;

				// Stripes start at the padded left shifted by the horizontal scroll and span
				// FillWidth, so they cover the whole scrolled width.
				Rectangle rect = new Rectangle (padRect.Left - offset.X, padRect.Top, 0, padRect.Height);
				int top = TopIndex;
				int itemCount = Items.Count;
				if (top >= 0)
				{
					int x = rect.X;
					int right = x + this.FillWidth;
					// Starting from the top item's location aligns the stripes exactly with the
					// items drawn over them.
					int y = this.TopItemLocation.Y;
					rect.Width = right - x;

					// The GDI+ path is taken when rendering with transparency or when both colours
					// are partly transparent. Otherwise the Windows brush path fills the stripes.
					if (e.RenderTransparency || (oddColor.A < 255 && oddColor.A > 0 && evenColor.A < 255 && evenColor.A > 0))
					{
						// The graphics container restores SmoothingMode and other state when
						// EndContainer runs in finally.
						GraphicsContainer save = e.Graphics.BeginContainer();
						Brush oddBrush = null;
						if (oddColor.A > 0)
						{
							oddBrush = new SolidBrush(oddColor);
						}
						Brush evenBrush = null;
						if (evenColor.A > 0)
						{
							evenBrush = new SolidBrush(evenColor);
						}
						try
						{
							e.Graphics.SmoothingMode = SmoothingMode.None;
							// Runs past the last item when FullZebras is on, filling the empty
							// area with stripes, and always stops at the client bottom. Even
							// indices use OddLineColor, so item 0, the first line, gets the odd
							// colour.
							for (int i = top; i < int.MaxValue; i++)
							{
								if (y > ctrlRect.Bottom)
									break;

								// Beyond the last item, striping stops once a stripe would begin
								// at or below the padded bottom.
								if (i > itemCount - 1 && y + 1 >= padRect.Bottom)
									break;

								if (!this.FullZebras && i > itemCount - 1)
									break;

								Rectangle stripeRect = new Rectangle(x, y, rect.Width, itemHeight);
								Brush brush = (i & 1) == 0 ? oddBrush : evenBrush;
								if (brush != null)
									e.Graphics.FillRectangle(brush, stripeRect);
								y += itemHeight;
							}
						}
						finally
						{
							e.Graphics.EndContainer(save);
							if (oddBrush != null)
								oddBrush.Dispose();
							if (evenBrush != null)
								evenBrush.Dispose();
						}
					}
					else
					{
						// Brushes made here are disposed in finally. Filling goes through
						// e.WinGraphics, not the GDI+ Graphics.
						DeviceContext dc = e.DC;
						WindowsBrush oddBrush = null;
						if (oddColor.A > 0)
						{
							oddBrush = new WindowsSolidBrush (dc, oddColor);
						}
						WindowsBrush evenBrush = null;
						if (evenColor.A > 0)
						{
							evenBrush = new WindowsSolidBrush (dc, evenColor);
						}

						try
						{
							for (int i = top; i < int.MaxValue; i++)
							{
								if (y > ctrlRect.Bottom)
									break;

								if (i > itemCount - 1 && y + 1 >= padRect.Bottom)
									break;

								if (!this.FullZebras && i > itemCount - 1)
									break;

								Rectangle stripeRect = new Rectangle(x, y, rect.Width, itemHeight);
								WindowsBrush brush = (i & 1) == 0 ? oddBrush : evenBrush;
								if (brush != null)
									e.WinGraphics.FillRectangle (brush, stripeRect);
								y += itemHeight;
							}
						}
						finally
						{
							if (oddBrush != null)
								oddBrush.Dispose();
							if (evenBrush != null)
								evenBrush.Dispose();
						}
					}
				}
			}
		}

		/// <summary>
		/// 绘制数据项。
		/// </summary>
		/// <param name="e">绘制事件参数。</param>
		protected virtual void PaintItems(SkinPaintEventArgs e)
		{
			e.DisableHotFade = true;

			Rectangle clipRect = e.ClipRectangle;
			// Painting starts at the top item and walks forward, so items before it are never
			// visited.
			int top = this.TopIndex;
			if(top >= 0)
			{
				int itemCount = items.Count;
				switch(this.alignment)
				{
					case GListBoxAlignment.Top:
						for (int i = top; i < itemCount; i++)
						{
							GCustomListItem item = items[i];

							Rectangle rect = item.Bounds;
							// Items are in layout order, so the first item starting beyond the
							// clip edge ends the loop.
							if (rect.Top > clipRect.Bottom)
								break;

							// Skips items outside the clip on the cross axis, with empty bounds,
							// or hidden.
							if (rect.Right >= clipRect.Left && rect.Left <= clipRect.Right
								&& rect.Width > 0 && rect.Height > 0 && item.VisibleCore)
							{
								// The painted item's cachedIndex is refreshed to its list
								// position, so painting code that reads it sees the current index.
								item.cachedIndex = i;
								OnPrePaintItem(item, e);
								rect = item.Bounds;
								OnPaintItem(item, e, rect, clipRect);
							}
						}
						break;
					case GListBoxAlignment.Left:
						for (int i = top; i < itemCount; i++)
						{
							GCustomListItem item = items[i];

							Rectangle rect = item.Bounds;
							if (rect.Left > clipRect.Right)
								break;

							if (rect.Bottom >= clipRect.Top && rect.Top <= clipRect.Bottom
								&& rect.Width > 0 && rect.Height > 0 && item.VisibleCore)
							{
								item.cachedIndex = i;
								OnPrePaintItem(item, e);
								rect = item.Bounds;
								OnPaintItem(item, e, rect, clipRect);
							}
						}
						break;
				}
			}
		}

		/// <summary>
		/// Raises the <see cref="E:PaintControls"/> event.
		/// </summary>
		/// <param name="e">A <see cref="SkinPaintEventArgs"/> that contains the event data.</param>
		protected override void OnPaintControls(SkinPaintEventArgs e)
		{
			// Nothing is painted during or after disposal, which Dispose signals by setting
			// Disposing first.
			if (!Disposing && !IsDisposed)
			{
				this.PaintItems (e);
			}
		}

		/// <summary>
		/// Raise before the controls is painted.
		/// </summary>
		/// <param name="e">Event Argument.</param>
		protected override void OnBeforePaintControls(SkinPaintEventArgs e)
		{
			base.OnBeforePaintControls (e);

			// 绘制斑马纹效果。
			if (this.ShowZebras)
			{
				// Stripes are painted before the items, so items draw over them.
				this.PaintZebras(e);
			}
		}

		/// <summary>
		/// Raise after the controls is painted.
		/// </summary>
		/// <param name="e">Event Argument.</param>
		protected override void OnAfterPaintControls(SkinPaintEventArgs e)
		{
			base.OnAfterPaintControls (e);

			// The insert mark is drawn after the items, so it stays on top of them.
			OnPaintInsertMark(e);
		}

		/// <summary>
		/// 负责绘制插入标记。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected virtual void OnPaintInsertMark(SkinPaintEventArgs e)
		{
			Rectangle rect = InsertMarkRect;
			if (!rect.IsEmpty)
			{
				// Drawn only when the mark overlaps the area being repainted.
				if (e.ClipRectangle.IntersectsWith(rect))
				{
					GControlPaint.DrawInsertMark (e, rect, false, this.InsertMarkColor);
				}
			}
		}

		/// <summary>
		/// 鼠标单击选中项。
		/// </summary>
		/// <param name="index">选中的项索引。</param>
		/// <param name="isMouseDown">true，鼠标按下；false，鼠标弹起。</param>
		private void MouseSelectItem(int index, bool isMouseDown)
		{
			// Called twice per click, with isMouseDown true on press and false on release, and
			// each mode decides which call acts.
			if (index < 0)
			{
				return;
			}

			switch (this.SelectionMode)
			{
				case SelectionMode.None:
					return;
				case SelectionMode.One:
					// Single mode acts on both calls. The release finds the index already
					// selected, and SetSelectedIndex does nothing.
					this.SetSelectedIndex(index, true, true, true, true, true);
					break;
				case SelectionMode.MultiSimple:
					// MultiSimple toggles on press only, so the release changes nothing.
					if (isMouseDown)
					{
						SetSelected (index, !GetSelected (index));
					}
					break;
				case SelectionMode.MultiExtended:
					int itemCount = items.Count;

					BeginUpdate();
					try
					{
						// 1. 鼠标单击时如果按下了Shift键则选择多个项。
						// 2. 鼠标单击时如果没有按下Shift键且选择时按下了Ctrl键则选择切换选择模式。
						// 3. 鼠标单击时如果没有按下Shift键且选择时没有按下Ctrl键则选择切换选择模式。
						if ((GControl.ModifierKeys & Keys.Shift) == Keys.Shift)
						{
							// Shift-click on press selects exactly the range between the anchor
							// and the clicked item and deselects everything else, without moving
							// the anchor. Example: anchor 2, click 5, 8 items: 0..1 off, 2..5 on,
							// 6..7 off.
							if (isMouseDown)
							{
								bool changed = false;
								// 确定选择的项集合
								if (extendStartIndex >= itemCount)
								{
									extendStartIndex = itemCount - 1;
								}
								else if (extendStartIndex < 0)
								{
									extendStartIndex = 0;
								}

								GCustomListItem item;
								
								if (extendStartIndex < index)
								{
									for (int i = 0; i < extendStartIndex; i ++)
									{
										item = items[i];
										if (item.Selected)
										{
											item.SetSelected(false, false);
											changed = true;
										}
									}

									for (int i = extendStartIndex; i <= index; i ++)
									{
										item = items[i];
										if (!item.Selected)
										{
											item.SetSelected(true, false);
											changed = true;
										}
									}

									for (int i = index + 1; i < itemCount; i ++)
									{
										item = items[i];
										if (item.Selected)
										{
											item.SetSelected(false, false);
											changed = true;
										}
									}
								}
								else
								{
									for (int i = 0; i < index; i ++)
									{
										item = items[i];
										if (item.Selected)
										{
											item.SetSelected(false, false);
											changed = true;
										}
									}

									for (int i = index; i <= extendStartIndex; i ++)
									{
										item = items[i];
										if (!item.Selected)
										{
											item.SetSelected(true, false);
											changed = true;
										}
									}

									for (int i = extendStartIndex + 1; i < itemCount; i ++)
									{
										item = items[i];
										if (item.Selected)
										{
											item.SetSelected(false, false);
											changed = true;
										}
									}
								}
								// Moves the current item to the clicked one without changing flags
								// or the anchor. paritialOk true avoids scrolling a partly visible
								// item.
								SetSelectedIndex(index, false, false, false, false, true);
								if (changed)
								{
									OnSelectionChanged(EventArgs.Empty);
								}
							}
						}
						else
						{
							// Without Shift, every press and release makes the clicked item the
							// new anchor.
							extendStartIndex = index;
							if ((ModifierKeys & Keys.Control) == Keys.Control)
							{
								// Ctrl toggles on release. SelectedPressed recorded whether the
								// item was selected at press, so the release sets the opposite
								// state.
								if (!isMouseDown)
								{
									this.SetSelectedIndex(index, false, false, true, false, true);
									SetSelected(index, !GetListStyle(GCustomListBoxStyles.SelectedPressed));
								}
							}
							else if (isMouseDown ^ GetListStyle(GCustomListBoxStyles.SelectedPressed))
							{
								// A plain click acts on press when the item was unselected and on
								// release when it was already selected. Pressing on a selected
								// item therefore keeps the multi-selection until release, which
								// leaves room to drag. Acting leaves only the clicked item
								// selected.
								bool changed = false;

								GCustomListItem item;

								for (int index2 = 0; index2 < index; index2++)
								{
									item = items[index2];
									if (item.Selected)
									{
										item.SetSelected(false, false);
										changed = true;
									}
								}

								for (int i = index + 1; i < itemCount; i++)
								{
									item = items[i];
									if (item.Selected)
									{
										item.SetSelected(false, false);
										changed = true;
									}
								}

								item = items[index];
								if (!item.Selected)
								{
									item.SetSelected(true, false);
									changed = true;
								}
								
								SetSelectedIndex(index, false, false, true, false, true);
								if (changed)
								{
									OnSelectionChanged(EventArgs.Empty);
								}
							}
						}
					}
					finally
					{
						EndUpdate(false);
					}
					break;
			}
		}

		/// <summary>
		/// 设置选择项的序号。
		/// </summary>
		/// <param name="index">选择项的序号。</param>
		/// <param name="setItemState">是否设置项的状态标志。</param>
		/// <param name="fireSelectionChanged">是否立即引发SelectionChanged事件。</param>
		/// <param name="changeSelStartIndex">是否改变扩展选择起止点。应避免在处理扩展选择
		/// 起止点的函数里调用，以防止效果无法预料。</param>
		protected void SetSelectedIndex(int index, bool setItemState, bool fireSelectionChanged, bool changeSelStartIndex)
		{
			// Keeps the other items' flags (clearItemState false) and lets the item scroll fully
			// into view (paritialOk false).
			this.SetSelectedIndex(index, setItemState, fireSelectionChanged, changeSelStartIndex, false, false);
		}

		/// <summary>
		/// 设置选择项的序号。
		/// </summary>
		/// <param name="index">选择项的序号。</param>
		/// <param name="changeItemState">是否改变项的状态标志（限于多列表控件）。</param>
		/// <param name="fireSelectionChanged">是否立即引发SelectionChanged事件。</param>
		/// <param name="changeSelStartIndex">是否改变扩展选择起止点。应避免在处理扩展选择
		/// 起止点的函数里调用，以防止效果无法预料。</param>
		/// <param name="clearItemState">是否清空选择项的状态标志（只限于多列表控件）。</param>
		/// <param name="paritialOk">当选中的项移动到控件的可见范围外时是否自动对控件重新滚动。但是
		/// 如果该项完全没有显示出来时，无论如何都会重新滚动以确保用户可以看到该项。</param>
		protected internal void SetSelectedIndex(int index, bool changeItemState, bool fireSelectionChanged, bool changeSelStartIndex, bool clearItemState, bool paritialOk)
		{
			// Clamps to -1..Count-1, so a value past the end selects the last item and a negative
			// one selects none. An unselectable item also becomes -1. Example: 3 items, 7 gives 2
			// and -5 gives -1.
			index = Math.Max (-1, index);
			index = Math.Min(index, items.Count - 1);

			// 检查选择项是否支持被选择。
			// 如果不支持，则强制不选择任何项。
			if (index >= 0 && index < items.Count && !items [index].Selectable)
			{
				index = -1;
			}

			// An unchanged index does nothing at all: no flags, events or scrolling.
			if (index != selectedIndex) 
			{
				bool multiSelection = IsMultiSelectionMode;

				int affectedIndex = selectedIndex;
				// In single mode the old item is always unselected and SelectItem fires with
				// false. In the multi modes its flag is cleared only when clearItemState is set,
				// which leaves range selections intact.
				if (affectedIndex >= 0 && selectedIndex < items.Count) 
				{
					GCustomListItem item = items[affectedIndex];
					if (multiSelection)
					{
						if (clearItemState)
							item.SetSelected(false, false);
					}
					else
					{
						item.SetSelected(false, false);

						// SSelectedItem 值改变事件。
						GCustomListSelectItemEventArgs e = new GCustomListSelectItemEventArgs(
							affectedIndex, items[affectedIndex], false);
						e.Item.FireSelectedChanged(e);
						OnSelectItem (e);
					}
				}

				selectedIndex = index;
				affectedIndex = selectedIndex;

				// The anchor follows only when requested. Range-selection code passes false so its
				// anchor survives.
				if (changeSelStartIndex)
				{
					extendStartIndex = index;
				}

				// Views are dirtied before the item and list events, so handlers reading
				// SelectedItems or SelectedIndices see the new state.
				SelectedDirty();
				if (affectedIndex >= 0) 
				{
					GCustomListItem item = items[affectedIndex];
					if (multiSelection)
					{
						if (changeItemState)
							item.SetSelected(true, false);
					}
					else
					{
						// In single mode the new item's flag is always set and SelectItem fires
						// with true. In the multi modes changeItemState decides.
						item.SetSelected(true, false);
						GCustomListSelectItemEventArgs e = new GCustomListSelectItemEventArgs(
							affectedIndex, items [affectedIndex], true);
						e.Item.FireSelectedChanged(e);
						OnSelectItem (e);
					}

					// Skipped while a frame selection is active. Otherwise the new current item is
					// scrolled into view.
					if (!FrameSelecting)
						MakeItemVisible(index, paritialOk);
				}

				if (fireSelectionChanged) 
				{
					// Clearing pressedIndex means a later release no longer completes a click on
					// the pressed item.
					pressedIndex = -1;
					OnSelectionChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// 失去鼠标捕获。重置鼠标压下记录。
		/// </summary>
		/// <param name="e">event arg。</param>
		protected override void OnLostCapture(EventArgs e)
		{
			base.OnLostCapture (e);
			// After losing capture no release can complete the pending click.
			this.pressedIndex = -1;
		}

		/// <summary>
		/// 鼠标按下。
		/// </summary>
		/// <param name="e">此鼠标事件的参数。</param>
		protected override void OnMouseDownHandler(HandledMouseEventArgs e)
		{
			// Records the pressed item and whether it was already selected (MouseDownOnSelected,
			// read by CanDragStart), then applies press-time selection. Pressing empty space or an
			// unselectable item clears the selection when CanClickRemoveSelection is on.
			if (!e.Handled)
			{
				if (this.ClientRectangle.Contains (e.Location))
				{
					// 取得鼠标当前位于哪一个项上。
					bool multiSelection = IsMultiSelectionMode;
					int index = IndexFromPoint(e.Location);
					// A local flag that shadows the field: whether the item under the press was
					// already selected.
					bool selectedIndex = GetSelected (index);

					// ListBox用这个标记判断是否干掉了一个已经选中的项。
					SetListStyle (GCustomListBoxStyles.MouseDownOnSelected, selectedIndex);
					this.pressedIndex = index;

					if (GetSelectable(this.pressedIndex))
					{
						if (index >= 0)
						{
							// SelectedPressed keeps the pre-press state for MouseSelectItem's
							// release and Ctrl logic.
							SetListStyle(GCustomListBoxStyles.SelectedPressed, this.GetSelected(index));
							MouseSelectItem(index, true);
						}
						else
						{
							// 如果鼠标没有选择到一个项上，则立即清空以前的选择。
							if (CanClickRemoveSelection)
							{
								ClearSelected();
							}
						}
					}
					else
					{
						if (CanClickRemoveSelection)
						{
							ClearSelected();
						}
					}

					// Frame selection starts only on a single left click in a multi mode, and only
					// when the press was not on an already selected item.
					if (FrameSelection && !selectedIndex)	// 鼠标按下时，没有选中已经选中的项。才会导致出现Frame。
					{
						FrameSelecting = (e.Clicks == 1 && e.Button == MouseButtons.Left && multiSelection);
					}

					// Marked handled before the base handler runs, so the base sees that the list
					// consumed the press.
					e.Handled = true;
				}
			}

			base.OnMouseDownHandler(e);
		}

		/// <summary>
		/// 请求拖拽操作。
		/// </summary>
		/// <param name="pt">按下鼠标时的坐标(客户坐标)。</param>
		/// <returns>true，强制拖拽；false，不拖拽。</returns>
		protected override bool CanDragStart(Point pt)
		{
			// Dragging can start only when the press landed on an item that was already selected.
			return GetListStyle(GCustomListBoxStyles.MouseDownOnSelected) && base.CanDragStart (pt);
		}

		/// <summary>
		/// 鼠标弹起。
		/// </summary>
		/// <param name="e">此鼠标事件的参数。</param>
		protected override void OnMouseUpHandler(HandledMouseEventArgs e)
		{
			if (!e.Handled)
			{
				if (!IsDisposed)
				{
					// 鼠标左键的默认单击行为
					if (e.Button == MouseButtons.Left)
					{
						// Completes a left click only when released over the same item that was
						// pressed. Moving off it first cancels the release-time selection.
						int index = IndexFromPoint(e.Location);
						if (index >= 0 && index == this.pressedIndex)
						{
							if (GetSelectable(index))
							{
								MouseSelectItem(index, false);
							}
							e.Handled = true;
						}
					}
				}
			}
			// Any release ends frame selection, handled or not.
			FrameSelecting = false;

			base.OnMouseUpHandler(e);
			// Cleared after the base handler, so the pressed index stays set while the base runs.
			this.pressedIndex = -1;
		}

		/// <summary>
		/// 处理 Control 及其父级控件中成为命令键的键。
		/// </summary>
		/// <param name="e">
		/// 一个 PreviewKeyDownEventArgs，其中包含事件数据。
		/// </param>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			switch (e.KeyCode) 
			{
				case Keys.Up:
				case Keys.Left:
				case Keys.Down:
				case Keys.Right:
					// Marking arrows as input keys keeps them in OnKeyDown instead of being used
					// for focus navigation.
					e.IsInputKey = true;
					break;
			}
		}

		/// <summary>
		/// 响应键盘按下事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnKeyDownHandler(KeyEventArgs e)
		{
			// Runs only when no control inside an item has focus. Arrows move the current item,
			// and Home and End jump to the first or last selectable item.
			if (!e.Handled && FocusedControl == null)
			{
				int index = SelectedIndex;
				// The first keyboard move anchors at the current item.
				if (extendStartIndex == -1)
				{
					extendStartIndex = index;
				}

				int j;
				int itemCount = items.Count;
				bool shift = (e.Modifiers & Keys.Shift) == Keys.Shift;
				bool control = (e.Modifiers & Keys.Control) == Keys.Control;
				Keys keyCode = e.KeyCode;

				// 根据数据项Z轴的方向来决定重定位。
				int i;
				switch (this.Alignment)
				{
					// The horizontal layout maps Left and Right onto Up and Down, so one code path
					// handles both layouts. In the vertical layout Left and Right do nothing here.
					case GListBoxAlignment.Left:
						switch (e.KeyCode)
						{
							case Keys.Left:
								keyCode = Keys.Up;
								break;
							case Keys.Right:
								keyCode = Keys.Down;
								break;
						}
						break;
				}

				switch (keyCode)	// 重定位
				{
					case Keys.Up:
						// Scans backward from the previous item for a selectable one, and j
						// becomes -1 when none is found. At index 0 the scan starts at 0 itself,
						// so j equals index and nothing moves. With no current item (-1) it starts
						// at 0 and may select it.
						for (j = Math.Max(0, index - 1); j >= 0; -- j) 
						{
							if (GetSelectable (j))
							{
								break;
							}
						}
						if (j != index && j >= 0)
						{
							BeginUpdate();
							try
							{
								if (IsMultiSelectionMode)
								{
									// A plain arrow clears every flag first, without its own
									// event. Shift moving back toward the anchor deselects the
									// item being left, shrinking the range. Example: anchor 2,
									// current 5, Up: 5 is deselected and 4 becomes current.
									if (!shift && !control)
									{
										InnerClearSelected (false);
									}
									else if (shift && j < index && index >= 0 && index > extendStartIndex)
									{
										Items[index].SetSelected(false, false);
									}
								}
								// changeItemState is true unless Ctrl is held without Shift, so
								// Ctrl+arrow moves the current item without selecting it.
								SetSelectedIndex(j, control ? shift : true, false, false);
								// One notification per key, after all flag changes.
								OnSelectionChanged(EventArgs.Empty);
							}
							finally
							{
								EndUpdate(false);
							}
							e.Handled = true;
						}
						break;
					case Keys.Down:
						// Scans forward from the next item, and j reaches itemCount when none is
						// selectable. On the last item the scan starts at that item, so j equals
						// index and nothing moves.
						for (j = Math.Min(index + 1, itemCount - 1); j < itemCount; ++ j) 
						{
							if (GetSelectable(j))
							{
								break;
							}
						}
						if (j != index && j < itemCount)
						{
							BeginUpdate();
							try
							{
								if (IsMultiSelectionMode)
								{
									if (!shift && !control)
									{
										InnerClearSelected(false);
									}
									else if (shift && j > index && index >= 0 && index < extendStartIndex)
									{
										// Shift moving forward toward the anchor deselects the
										// item being left. Example: anchor 6, current 3, Down: 3
										// is deselected and 4 becomes current.
										Items[index].SetSelected(false, false);
									}
								}
								SetSelectedIndex(j, control ? shift : true, false, false);
								OnSelectionChanged(EventArgs.Empty);
							}
							finally
							{
								EndUpdate(false);
							}
							e.Handled = true;
						}
						break;
					case Keys.Home:
						// The scan also stops at the current item, so when no selectable item
						// comes before it, j equals index and nothing moves.
						for (j = 0; j < itemCount && j != this.SelectedIndex; ++j)
						{
							if (this.GetSelectable(j)) 
							{
								break;
							}
						}
						if (j != index && j < itemCount) 
						{
							BeginUpdate();
							try
							{
								if (IsMultiSelectionMode)
								{
									if (!shift && !control)
									{
										InnerClearSelected(false);
									}
									else if (shift && extendStartIndex >= 0)
									{
										// Shift+Home selects every item up to the anchor and
										// deselects every item after it.
										for (i = 0; i <= extendStartIndex; ++ i)
										{
											items[i].SetSelected(true, false);
										}
										for (i = extendStartIndex + 1; i < itemCount; ++ i)
										{
											items[i].SetSelected(false, false);
										}
									}
								}
								SetSelectedIndex(j, control ? shift : true, false, false);
								OnSelectionChanged(EventArgs.Empty);
							}
							finally
							{
								EndUpdate();
							}
							e.Handled = true;
						}
						break;
					case Keys.End:
						// The scan stops at the current item, so End does nothing when no
						// selectable item follows it.
						for (j = itemCount - 1; j >= 0 && j != index; --j)
						{
							if (GetSelectable (j)) 
							{
								break;
							}
						}
						if (j != index && j >= 0)
						{
							BeginUpdate();
							try
							{
								if (IsMultiSelectionMode)
								{
									if (!shift && !control)
									{
										InnerClearSelected(false);
									}
									else if (shift && extendStartIndex >= 0)
									{
										// Shift+End deselects the items before the anchor and
										// selects the anchor through the end.
										for (i = 0; i < extendStartIndex; ++ i)
										{
											items[i].SetSelected(false, false);
										}
										for (i = extendStartIndex; i < itemCount; ++ i)
										{
											items[i].SetSelected(true, false);
										}
									}
								}
								SetSelectedIndex(j, control ? shift : true, false, false);
								OnSelectionChanged(EventArgs.Empty);
							}
							finally
							{
								EndUpdate(false);
							}
							e.Handled = true;
						}
						break;
				}
			}
			base.OnKeyDownHandler(e);
		}

		/// <summary>
		/// Handles mouse scroll wheel move.
		/// </summary>
		/// <param name="e">A <see cref="HandledMouseEventArgs"/> that contains the event data. </param>
		protected override void OnMouseWheelHandler(HandledMouseEventArgs e)
		{
			// Converts the wheel delta into pixels. Item mode scrolls the fixed size or the top
			// item's size per line, and Char mode the font height or the width of "W". Integer
			// division means a delta below one notch becomes 0.
			if (!e.Handled && SystemInformation.MouseWheelScrollLines > 0)
			{
				int mouseWheelOffset = e.Delta;
				if (scrollLineHeight == ListWheelScrollLineHeight.Item)		// 滚动一行，按数据项大小转换
				{
					int lineHeight = FixedItemSize;
					if (lineHeight == 0)
					{
						int index = TopIndex;
						if (index >= 0 && index < items.Count)
						{
							if (this.alignment == GListBoxAlignment.Top)
								lineHeight = items[index].Height;
							else lineHeight = items[index].Width;
						}
					}
					// Example: size 20, delta 120, notch 120, 3 lines gives 20 x 1 x 3 = 60 pixels
					// per notch.
					mouseWheelOffset = lineHeight * (e.Delta / SystemInformation.MouseWheelScrollDelta) * SystemInformation.MouseWheelScrollLines;
				}
				else if (scrollLineHeight == ListWheelScrollLineHeight.Char)	// 滚动一行，按字符大小转换
				{
					int width;
					if (this.alignment == GListBoxAlignment.Top)
						width = Math.Abs(Font.Height);
					else width = TextRenderer.MeasureText("W", Font).Width;
					mouseWheelOffset = width * (e.Delta / SystemInformation.MouseWheelScrollDelta) * SystemInformation.MouseWheelScrollLines;
				}

				// The converted delta goes to the base in a new args object, and its Handled state
				// is copied back.
				HandledMouseEventArgs arg = new HandledMouseEventArgs(
					e.Button, e.Clicks, e.X, e.Y, mouseWheelOffset);
				base.OnMouseWheelHandler(arg);
				e.Handled = arg.Handled;
			}
			if (!e.Handled)						// 如果没有处理滚动行为，则滚动行为由基类处理。
			{
				base.OnMouseWheelHandler(e);
			}

			// The list moved under the pointer, so the hot item is recomputed from the current
			// mouse position.
			Point pt = PointToClient(MousePosition);
			HotLightIndex = IndexFromPoint(pt);
		}

		/// <summary>
		/// 鼠标移动。
		/// </summary>
		/// <param name="e">此鼠标事件的参数。</param>
		protected override void OnMouseMoveHandler(HandledMouseEventArgs e)
		{
			if (this.ClientRectangle.Contains(e.Location))
			{
				// 鼠标位于控件的客户区内时，设置HotLight项。
				HotLightIndex = IndexFromPoint(e.Location);
			}
			else
				HotLightIndex = -1;

			// 调整滚动条位置等，需要基类来完成。
			base.OnMouseMoveHandler (e);
		}

		/// <summary>
		/// 鼠标离开GListBox控件的工作区域。
		/// 取消HotLight状态。
		/// </summary>
		/// <param name="e">event arg。</param>
		protected override void OnMouseLeave (System.EventArgs e)
		{
			// Leaving the control clears the hot item, which invalidates the item that was hot.
			HotLightIndex = -1;
			base.OnMouseLeave (e);
		}

		/// <summary>
		/// Runs after the base, so the Effect set by drag handlers decides whether the target item
		/// is highlighted.
		/// </summary>
		protected override void OnDragEnter (System.Windows.Forms.DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);

			UpdateDragHotLightItem (drgevent);
		}

		protected override void OnDragOver (System.Windows.Forms.DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);

			UpdateDragHotLightItem (drgevent);
		}

		private void UpdateDragHotLightItem(DragEventArgs drgevent)
		{
			// Highlights only when the effect chosen by the handlers is allowed. Drag coordinates
			// are in screen space, hence PointToClient.
			if ((drgevent.Effect & drgevent.AllowedEffect) != DragDropEffects.None)
			{
				int index = IndexFromPoint (PointToClient (new Point (drgevent.X, drgevent.Y)));
				HotLightIndex = index;
			}
		}

		/// <summary>
		/// 当修改选择集合后引发。必须引发。客户代码可以覆盖本函数或者订阅事件以响应选择集合改变。
		/// </summary>
		/// <param name="e">EventArgs对象。</param>
		internal void OnSelectionChanged(EventArgs e)
		{
			// Views are dirtied before both events, so handlers see the new selection, and the
			// control then repaints. Every path that finishes a selection change comes through
			// here.
			SelectedDirty();
			OnSelectedIndexChanged(e);
			OnSelectedValueChanged(e);

			Invalidate ();
		}

		/// <summary>
		/// 响应控件获得焦点事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);

			// One args object is reused for each selected item, and only Item changes between
			// calls.
			GCustomListSelectItemEventArgs arg = new GCustomListSelectItemEventArgs(null, true);
			foreach (GCustomListItem item in SelectedItems)
			{
				arg.Item = item;
				item.FireOwnerFocusChanged(arg);
			}
		}

		/// <summary>
		/// 响应控件失去焦点事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);

			GCustomListSelectItemEventArgs arg = new GCustomListSelectItemEventArgs(null, false);
			foreach (GCustomListItem item in SelectedItems)
			{
				arg.Item = item;
				item.FireOwnerFocusChanged(arg);
			}
		}

		/// <summary>
		/// 根据矩形框选择项。
		/// </summary>
		/// <param name="rect">框选矩形，客户坐标。</param>
		public override void SelectByRect(Rectangle rect)
		{
			// A rectangle with zero width or height does nothing.
			if (rect.Width > 0 && rect.Height > 0)			// 避免某些微小的不可靠的漂移。
			{
				int startIndex = 0, endIndex = 0;
				Point first, last;

				if (this.Alignment == GListBoxAlignment.Top)
				{
					// 处理从上往下的，ListBox不支持从下往上的逆向情形。
					first = new Point (rect.X + rect.Width / 2, rect.Top);
					// Probe points sit on the box's centre line across the layout axis, at its
					// leading and trailing edges.
					last = new Point (rect.X + rect.Width / 2, rect.Bottom);
				}
				else
				{
					// 处理从左往右的，ListBox不支持从右往左的逆向情形。
					first = new Point (rect.X, rect.Top + rect.Height / 2);
					last = new Point (rect.Right, rect.Top + rect.Height / 2);
				}

				// Down for the start and Up for the end snap each edge inward to the nearest item.
				// An edge beside the list returns -1, and SelectByRange then rejects the range.
				startIndex = this.FindNearestIndex (SearchDirectionHint.Down, first);
				endIndex = this.FindNearestIndex (SearchDirectionHint.Up, last);

				SelectByRange (startIndex, endIndex);
			}
		}

		public void SelectByRange(int startIndex, int endIndex)
		{
			// Makes the selection exactly startIndex..endIndex inclusive and deselects everything
			// outside it. startIndex then becomes current without moving the anchor, and one event
			// follows if anything changed. An endIndex past the last item is harmless, since
			// GetSelected and SetSelected ignore bad indices.
			if(!IsMultiSelectionMode)
				return;

			if(endIndex >= startIndex && startIndex >= 0)
			{
				bool changed = false;

				BeginUpdate();
				try
				{
					for(int i = 0; i < startIndex; i ++)
					{
						if(GetSelected(i))
						{
							changed = true;
							SetSelected(i, false);
						}
					}
					for(int i = startIndex; i <= endIndex; i ++)
					{
						if(!GetSelected(i))
						{
							changed = true;
							SetSelected(i, true);
						}
					}
					for(int i = endIndex + 1; i < Items.Count; i ++)
					{
						if(GetSelected(i))
						{
							changed = true;
							SetSelected(i, false);
						}
					}
					SetSelectedIndex(startIndex, false, false, false);
					if(changed)
					{
						OnSelectionChanged(EventArgs.Empty);
					}
				}
				finally
				{
					EndUpdate(false);
				}
			}
		}

		#region 客户代码可覆盖

		/// <summary>
		/// 引发 SelectedValueChanged 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 EventArgs。</param>
		protected virtual void OnSelectedValueChanged(EventArgs e)
		{
			// The handler is looked up by key in the Events list. With no subscriber nothing is
			// invoked.
			EventHandler eh = Events [EventSelectedValueChanged] as EventHandler;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// 引发 SelectedIndexChanged 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 System.EventArgs。</param>
		protected virtual void OnSelectedIndexChanged(EventArgs e) 
		{
			EventHandler eh = Events[EventSelectedIndexChanged] as EventHandler;
			if(eh != null)
				eh(this, e);
		}

		/// <summary>
		/// 触发 HotlightIndexChanged 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 System.EventArgs 。</param>
		protected virtual void OnHotLightIndexChanged(EventArgs e)
		{
			EventHandler eh = Events[EventHotlightIndexChanged] as EventHandler;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// 触发 SelectItem 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 GCustomListSelectItemEventArgs 。</param>
		protected virtual void OnSelectItem(GCustomListSelectItemEventArgs e)
		{
			// SetSelectedIndex raises this in single mode for both the old and the new item.
			// FireSelectItem lets item code raise it too.
			GCustomListSelectItemHandler eh = Events[EventSelectItem] as GCustomListSelectItemHandler;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// 内部调用 OnSelectItem 事件触发函数。
		/// </summary>
		/// <param name="e">OnSelectItem事件参数。</param>
		internal void FireSelectItem(GCustomListSelectItemEventArgs e)
		{
			OnSelectItem (e);
		}

		/// <summary>
		/// 触发 ItemCheck 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 GCustomListItemCheckEventArgs 。</param>
		protected virtual void OnItemCheck(GCustomListItemCheckEventArgs e)
		{
			GCustomListItemCheckEventHandler eh = Events[EventItemCheck] as GCustomListItemCheckEventHandler;
			if(eh != null)
				eh(this, e);
		}

		/// <summary>
		/// Entry point for item code to raise ItemCheck on the list.
		/// </summary>
		internal void FireItemCheck(GCustomListItemCheckEventArgs e)
		{
			OnItemCheck (e);
		}

		/// <summary>
		/// 处理 GControl 的子节点被添加的事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnGControlAdded(GControlEventArgs e)
		{
			GCustomListItem item = e.Control as GCustomListItem;
			if (item != null)
			{
				// Hosts the item with the cachedIndex set by Add or Insert. Only visible items
				// dirty the caches and the top index, because hidden ones take no list slot.
				item.Host (this, item.cachedIndex);
				if (item.VisibleCore)
				{
					items.Dirty ();
					// Later indices shift, so the index view is always refreshed. The item view
					// changes only if the new item is itself selected.
					if (this.selectedIndices != null)
						this.selectedIndices.Dirty();
					if (item.Selected && this.selectedItems != null)
						this.selectedItems.Dirty ();
					topIndexDirty = true;
				}
			}

			base.OnGControlAdded (e);
		}

		/// <summary>
		/// 处理 GControl 的子节点被删除的事件。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnGControlRemoved(GControlEventArgs e)
		{
			// List bookkeeping is adjusted before the base removal, and the item is unhosted and
			// disposed after it.
			int index = -1;
			bool refreshSelectItem = false;
			GCustomListItem item = e.Control as GCustomListItem;
			if (item != null)
			{
				index = item.cachedIndex;

				int count = Items.Count;
				// Removing any item except the last shifts later indices, so renumbering is
				// flagged. The index view is dirtied only if it holds something.
				if (index >= 0 && index < count - 1)
				{
					this.Items.indexDirty = true;
					if (selectedIndices != null && selectedIndices.CacheCount > 0)
						selectedIndices.Dirty();
				}

				if (item.Selected)
					refreshSelectItem = true;

				topIndexDirty = true;

				// Keeps selectedIndex on the same item. Removing the selected item clears it, and
				// removing an earlier item shifts it down. Example: selected 4, remove 2 gives 3.
				if (this.selectedIndex == index)
				{
					refreshSelectItem = true;
					this.selectedIndex = -1;
				}
				else if (index >= 0 && index < selectedIndex)
				{
					this.selectedIndex --;
				}
			}

			base.OnGControlRemoved (e);

			if (item != null)
			{
				item.UnHost (index);
				// Disposal is skipped in design mode and when DisposeRemovedItem is off.
				if (DisposeRemovedItem && !DesignMode)
					item.Dispose ();

				if (refreshSelectItem)
				{
					if (selectedItems != null)
						selectedItems.Dirty ();
					// While layout is suspended the notification is deferred to OnResumeLayout
					// through the SelectionChanged flag, so a batch of removals raises one event.
					if (this.LayoutSuspended) 
					{
						this.SetListStyle (GCustomListBoxStyles.SelectionChanged, true);
					}
					else
					{
						OnSelectionChanged (EventArgs.Empty);
					}
				}
			}
		}

		protected override void OnGControlZOrderChanged(EventArgs e)
		{
			// A reorder keeps the set of items but changes their list positions, so the cache is
			// rebuilt, indices are renumbered and the index view is refreshed.
			this.topIndexDirty = true;
			this.Items.indexDirty = true;
			this.Items.Dirty();
			if (this.selectedIndices != null)
				selectedIndices.Dirty();

			base.OnGControlZOrderChanged (e);
		}

		protected virtual void OnGControlBeforeSort(EventArgs e)
		{
			// 保存已经选中的元素，用来在排序完成后重定位。
			Properties.SetObject (KeySaveSelectedItem, SelectedItem);

			// An open label editor is closed and indices are made current before the order
			// changes.
			GCustomListItem.DisposeLabelEditor ();
			this.Items.FixCachedIndexes ();
		}

		protected virtual void OnGControlAfterSort(EventArgs e)
		{
			GCustomListItem item = (GCustomListItem)Properties.GetObject (KeySaveSelectedItem);
			if (item != null)
			{
				Properties.SetObject (KeySaveSelectedItem, null);
				// selectedIndex is written directly, so a reorder restores the selection by item
				// without raising selection events.
				selectedIndex = items.IndexOf(item);
				this.EnsureVisible (selectedIndex);
			}
		}

		void IGSortableContainer.OnGControlBeforeSort (EventArgs e)
		{
			this.OnGControlBeforeSort (e);
		}

		void IGSortableContainer.OnGControlAfterSort (EventArgs e)
		{
			this.OnGControlAfterSort (e);
		}

		/// <summary>
		/// 滚动前发生。
		/// </summary>
		/// <param name="se">event arg。</param>
		protected override void OnScrolling(ScrollEventArgs se)
		{
			base.OnScrolling (se);

			// 如果启用了LineScroll，限制它的滚动。
			// 允许鼠标拖拽滚动的过程中，滚动一个条目。
			// 每次重新滚动至少一个完整的条目。
			if (LineScroll && (se.ScrollOrientation == ScrollOrientation.HorizontalScroll 
				^ (alignment == GListBoxAlignment.Top)))
			{
				// The XOR above picks the layout axis bar: vertical for Top, horizontal for Left.
				// The line size is the fixed size, or else the top item's size when scrolling
				// forward and the previous item's size when scrolling back.
				int lineHeight = FixedItemSize;
				if (lineHeight <= 0)
				{
					int index = TopIndex;
					if (index >= 0)
					{
						if (se.NewValue >= se.OldValue)
						{
							lineHeight = GetItemArrangeSize (index);
						}
						else
						{
							lineHeight = GetItemArrangeSize (index - 1);
						}
					}
				}

				if (lineHeight > 0)
				{
					Rectangle ctrlRect = this.ClientRectangle;
					Padding padding = Padding;

					int offset = se.NewValue - se.OldValue;
					int topIndex = TopIndex;
					int topLocation = TopItemOffset;
					// prevLocation is where the top item stood before this step.
					int prevLocation = topLocation - offset;

					switch (alignment)
					{
						case GListBoxAlignment.Top:
							if (se.NewValue > padding.Top)
							{
								if (se.NewValue < this.MaxScrollPosition.Y - padding.Bottom)
								{
									int pixelRemainder = ((prevLocation - ctrlRect.Top) / lineHeight) * lineHeight - prevLocation;
									se.NewValue -= pixelRemainder + ctrlRect.Top;
								}
							}
							break;
						case GListBoxAlignment.Left:
							if (se.NewValue > padding.Left)
							{
								if (se.NewValue < this.MaxScrollPosition.X - padding.Right)
								{
									int pixelRemainder = ((prevLocation - ctrlRect.Left) / lineHeight) * lineHeight - prevLocation;
									se.NewValue -= pixelRemainder + ctrlRect.Left;
								}
							}
							break;
					}
				}
			}
		}

		protected override void OnScroll(ScrollEventArgs se)
		{
			// When the top index is current and the scroll is along the layout axis, it is updated
			// step by step. Scrolls along the other axis go straight to the base.
			if (!this.topIndexDirty)
			{
				switch (alignment)
				{
					case GListBoxAlignment.Top:
						if (se.ScrollOrientation != ScrollOrientation.VerticalScroll)
						{
							base.OnScroll(se);
							return;
						}
						break;
					case GListBoxAlignment.Left:
						if (se.ScrollOrientation != ScrollOrientation.HorizontalScroll)
						{
							base.OnScroll(se);
							return;
						}
						break;
				}

				int delta = se.NewValue - se.OldValue;
				if (delta != 0)
				{
					int fixedHeight = FixedItemSize;
					// Step-by-step tracking is used only for variable-size items with
					// OptimizeScroll. Otherwise the top index is marked dirty and recomputed on
					// the next read.
					if (OptimizeScroll && fixedHeight <= 0)
					{
						Rectangle padRect = this.PaddingClientRectangle;

						int topIndex = this.TopIndex;
						int topLocation = this.TopItemOffset;
						int data;
						if (alignment == GListBoxAlignment.Top)
						{
							data = padRect.Top;
						}
						else
						{
							data = padRect.Left;
						}

						// The old top item is shifted by the delta, then the walk goes forward
						// past items ending before the edge, or backward while the top starts
						// after it. Example: edge 0, top item 3 at -5, size 20, delta 30: -35,
						// then item 4 at -15, which ends at 5, so the top is 4.
						topLocation -= delta;
						if (delta > 0)
						{
							while (true)
							{
								int itemSize = GetItemArrangeSize(topIndex);
								if (topLocation + itemSize >= data)
									break;

								// 当前项已经超出顶部窗口。
								topIndex ++;
								topLocation += itemSize;
							}
						}
						else
						{
							while (topLocation > data)
							{
								int itemSize = GetItemArrangeSize (topIndex - 1);
								topLocation -= itemSize;

								if (topIndex <= 0)
									break;
								topIndex --;
							}
						}

						// Clamped so the stored top position never lies after the leading edge.
						TopItemOffset = Math.Min(topLocation, data);
						this.topIndex = topIndex;
					}
					else topIndexDirty = true;
				}
			}

			// 调整编辑框的位置。
			GControl labelEditor = GCustomListItem.LabelEditor;
			// An open label editor placed directly on this list is moved against the scroll, so it
			// stays over its item.
			if (labelEditor != null && labelEditor.Parent == this && !labelEditor.IsClientControl)
			{
				if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
					labelEditor.OffsetBy (se.OldValue - se.NewValue, 0);
				else labelEditor.OffsetBy (0, se.OldValue - se.NewValue);
			}

			base.OnScroll (se);
		}

		protected override void OnClientSizeChanged(EventArgs e)
		{
			// A new client size changes which item reaches the edge, so the top index is
			// recomputed lazily.
			topIndexDirty = true;
			base.OnClientSizeChanged (e);
		}

		/// <summary>
		/// Entry points for item code to raise the label edit events on the list.
		/// </summary>
		internal void DoBeforeLabelEdit(LabelEditEventArgs e)
		{
			OnBeforeLabelEdit(e);
		}

		internal void DoAfterLabelEdit(LabelEditEventArgs e)
		{
			OnAfterLabelEdit (e);
		}

		/// <summary>
		/// 触发 BeforeLabelEdit 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 System.EventArgs 。</param>
		protected virtual void OnBeforeLabelEdit(LabelEditEventArgs e)
		{
			LabelEditEventHandler eh = Events[EventBeforeLabelEdit] as LabelEditEventHandler;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// 触发 AfterLabelEdit 事件。
		/// </summary>
		/// <param name="e">包含事件数据的 System.EventArgs 。</param>
		protected virtual void OnAfterLabelEdit(LabelEditEventArgs e)
		{
			LabelEditEventHandler eh = Events[EventAfterLabelEdit] as LabelEditEventHandler;
			if (eh != null)
				eh(this, e);
		}

		/// <summary>
		/// 不进行任何动作，终止其父类的实现。
		/// </summary>
		protected override void AnchorControls()
		{
			// 终止原始布局算法。
			// 因为不定高度项的布局管理算法很困难。
		}

		/// <summary>
		/// 同时根据虚拟滚动和自身所提供的滚动状态信息来同同步设置滚动条。
		/// </summary>
		/// <param name="autoScroll">自动更新工作区范围和滚动条。</param>
		protected override void SyncScrollBars(bool autoScroll)
		{
			base.SyncScrollBars(autoScroll);

			int fixedItemSize = this.FixedItemSize;
			// With a fixed size, one scroll-bar arrow step equals one item.
			if (fixedItemSize > 0)
			{
				switch (alignment)
				{
					case GListBoxAlignment.Top:
						if (VerticalScroll != null)
							VerticalScroll.SmallChange = fixedItemSize;
						break;
					case GListBoxAlignment.Left:
						if (HorizontalScroll != null)
							HorizontalScroll.SmallChange = fixedItemSize;
						break;
				}
			}
		}

		/// <summary>
		/// 按照排列方向依次排列所有数据项，并更新滚动范围。
		/// </summary>
		protected override void DockControls()
		{
			// Lays out every visible item end to end from the padded origin, updates both cached
			// indices just as the collection rebuild does, and sets the scroll extent. Example:
			// heights 20, 30 and 25 under padded top 2 land at Y 2, 22 and 52, and the extent is
			// 77 - 2 = 75.
			GCustomListItem selectedItem = SelectedItem;
			int newSelectedIndex = SelectedIndex;
			Rectangle padRect = PaddingClientRectangle;
			Rectangle dockRect = padRect;
			Point scroll = Point.Empty;
			// Without virtual scrolling, items are placed at scrolled positions, and the scroll is
			// added back when the extent is computed.
			if (!VirtualScroll)
			{
				scroll = AutoScrollPosition;
				dockRect.Offset(-scroll.X, -scroll.Y);
			}
			topIndexDirty = true;

			int index = 0;
			int controlIndex = 0;
			int itemSize = fixedItemSize;
			switch (alignment)
			{
				case GListBoxAlignment.Top:
					int y = dockRect.Y;
					foreach (GControl ctrl in GControls)
					{
						GCustomListItem item = ctrl as GCustomListItem;
						if (item != null)
						{
							item.cachedControlIndex = controlIndex;
							if (item.VisibleCore)
							{
								if (selectedItem == item)
									newSelectedIndex = index;
								item.cachedIndex = index;
								if (itemSize > 0)
								{
									// A fixed size overrides each item's height. The width always
									// fills the padded area.
									item.SetBoundsInternal(dockRect.X, y, dockRect.Width, itemSize);
									y += itemSize;
								}
								else
								{
									item.SetBoundsInternal(dockRect.X, y, dockRect.Width, item.Height);
									y += item.Height;
								}
								index++;
							}
							else
							{
								item.cachedIndex = -1;
							}
						}
						controlIndex++;
					}
					if (!AutoScroll)
					{
						AutoScrollMinSize = new Size(0, y + scroll.Y - padRect.Top);
					}
					// The loop just renumbered every item, so no renumbering is pending.
					Items.indexDirty = false;
					break;
				case GListBoxAlignment.Left:
					int x = dockRect.X;
					foreach (GControl ctrl in GControls)
					{
						GCustomListItem item = ctrl as GCustomListItem;
						if (item != null)
						{
							item.cachedControlIndex = controlIndex;
							if (item.VisibleCore)
							{
								if (selectedItem == item)
									newSelectedIndex = index;
								item.cachedIndex = index;
								if (itemSize > 0)
								{
									item.SetBoundsInternal(x, dockRect.Y, itemSize, dockRect.Height);
									x += itemSize;
								}
								else
								{
									item.SetBoundsInternal(x, dockRect.Y, item.Width, dockRect.Height);
									x += item.Width;
								}
								index++;
							}
							else
							{
								item.cachedIndex = -1;
							}
						}
						controlIndex++;
					}
					if (!AutoScroll)
					{
						AutoScrollMinSize = new Size(x + scroll.X - padRect.Left, 0);
					}
					Items.indexDirty = false;
					break;
			}

			// selectedIndex follows the previously selected item to its new position with no
			// events. If that item became hidden, the old index is kept. It then scrolls into
			// view, where partly visible is enough.
			selectedIndex = newSelectedIndex;
			MakeItemVisible(selectedIndex, true);
		}

		/// <summary>
		/// 排列完成后刷新数据项集合。
		/// </summary>
		/// <param name="e">事件参数。</param>
		protected override void OnAfterDock(EventArgs e)
		{
			base.OnAfterDock(e);
			// After docking the collection cache is rebuilt at once to match the new layout.
			Items.Refresh();
		}

		/// <summary>
		/// 处理对话框键。
		/// </summary>
		/// <param name="keyData">按键。</param>
		/// <returns>true，已处理；否则为 false。</returns>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			// A plain Tab or Shift+Tab first cycles focus among the controls inside the selected
			// item. Other keys, or a Tab with nothing to focus, go to ParentProcessDialogKey.
			if ((keyData & (Keys.Control | Keys.Alt)) == Keys.None)
			{
				Keys keyCode = keyData & Keys.KeyCode;
				if (keyCode == Keys.Tab && ProcessTabKey((keyData & Keys.Shift) == Keys.None))
				{
					return true;
				}
			}
			return ParentProcessDialogKey(keyData);
		}

		/// <summary>
		/// 在选中项的子控件之间切换焦点。
		/// </summary>
		/// <param name="forward">是否向前切换。</param>
		/// <returns>true，已切换；否则为 false。</returns>
		protected bool ProcessTabKey(bool forward)
		{
			GCustomListItem item = SelectedItem;
			// Without a selected item, Tab is never handled here.
			if (item != null && item.SelectNextControl(FocusedControl, forward, false, true))
			{
				return true;
			}
			return false;
		}

		private void ResetItemsShowCheckBox()
		{
			// These helpers push a list-wide setting onto every item control, hidden ones
			// included, because they iterate GControls rather than Items.
			foreach (GControl ctrl in GControls)
			{
				GCustomListItem item = ctrl as GCustomListItem;
				if (item != null)
				{
					item.ShowCheckBox = CheckBoxes;
				}
			}
		}

		private void ResetItemsCheckBoxSkin()
		{
			foreach (GControl ctrl in GControls)
			{
				GCustomListItem item = ctrl as GCustomListItem;
				if (item != null)
				{
					item.CheckBoxSkin = checkBoxSkin;
				}
			}
		}

		private void ResetItemsCheckBoxThreeState()
		{
			foreach (GControl ctrl in GControls)
			{
				GCustomListItem item = ctrl as GCustomListItem;
				if (item != null)
				{
					item.CheckBoxThreeState = CheckBoxThreeState;
				}
			}
		}

		private void ResetItemsCheckBoxSelect()
		{
			// Called only when the mode is switched on: each item's check state is set to mirror
			// its current selection.
			if (CheckBoxSelectMode)
			{
				foreach (GControl ctrl in GControls)
				{
					GCustomListItem item = ctrl as GCustomListItem;
					if (item != null)
					{
						item.Checked = item.Selected;
					}
				}
			}
		}

		private bool ShouldSerializeHighlightForeColor()
		{
			// The designer writes a colour only when one was stored. An unset colour reads back as
			// a system default and is not serialized.
			return !Properties.GetColor(KeyHighlightForeColor).IsEmpty;
		}

		private bool ShouldSerializeHighlightBackColor()
		{
			return !Properties.GetColor(KeyHighlightBackColor).IsEmpty;
		}

		private bool ShouldSerializeHighlightNoFocusForeColor()
		{
			return !Properties.GetColor(KeyHighlightNoFocusForeColor).IsEmpty;
		}

		private bool ShouldSerializeHighlightNoFocusBackColor()
		{
			return !Properties.GetColor(KeyHighlightNoFocusBackColor).IsEmpty;
		}

		private bool ShouldSerializeHotlightForeColor()
		{
			return !Properties.GetColor(KeyHotlightForeColor).IsEmpty;
		}

		private bool ShouldSerializeHotlightBackColor()
		{
			return !Properties.GetColor(KeyHotlightBackColor).IsEmpty;
		}

		/// <summary>
		/// 根据给定的情形重新精确计算子控件的坐标，计算用时约0.01ms。
		/// </summary>
		/// <param name="factor">缩放倍数。</param> 
		/// <param name="specified">要设置的边界值。</param> 
		protected override void ScaleControl(System.Drawing.SizeF factor, System.Windows.Forms.BoundsSpecified specified)
		{
			base.ScaleControl (factor, specified);

			// Scales the fixed size on the layout axis only. Example: 20 at a factor of 1.25 gives
			// Math.Round(25.0) = 25. Setting FixedItemSize then re-docks the items.
			if (this.fixedItemSize > 0)
			{
				switch (alignment)
				{
					case GListBoxAlignment.Top:
						this.FixedItemSize = (int) Math.Round(fixedItemSize * factor.Height);
						break;
					case GListBoxAlignment.Left:
						this.FixedItemSize = (int) Math.Round(fixedItemSize * factor.Width);
						break;
				}
			}
		}

		/// <summary>
		/// 返回用在初始化中首选的大小。
		/// </summary>
		protected override System.Drawing.Size DefaultSize
		{
			get { return new Size (120, 96); }
		}

		/// <summary>
		/// 获取按当前的定布局完成布局后的Size。
		/// 算法实现上采用了先从全局分析总的宽度和高度，然后再将总宽度和总高度按照对齐方式进行了平均分配的思路。
		/// </summary>
		/// <param name="proposedSize">提议的大小。如果是此界的参数，则被获取的理想的话布局后的实际大小会受此参数影响。</param>
		/// <returns>此属性是假定当运行当前布局算法后本控件的客户数据区将占据的大小。虽然客户客户数据区的布局没有进行，但是这个属性可以供参考。</returns>
		protected override Size GetPreferredSizeCore(Size proposedSize)
		{
			// Sums the Height (Top) or Width (Left) of every visible item, ignoring fixedItemSize,
			// keeps the proposed cross size and converts the client size to a control size.
			Rectangle rect = new Rectangle(Point.Empty, proposedSize);
			switch (alignment)
			{
				case GListBoxAlignment.Top:
					int height = 0;
					foreach (GCustomListItem item in Items)
					{
						height += item.Height;
					}

					if (proposedSize.Width == int.MaxValue)
						proposedSize.Width = rect.Width;
					return SizeFromClientSize(new Size(proposedSize.Width, height));
				case GListBoxAlignment.Left:
					int width = 0;
					foreach (GCustomListItem item in Items)
					{
						width += item.Width;
					}

					if (proposedSize.Height == int.MaxValue)
						proposedSize.Height = rect.Height;
					return SizeFromClientSize(new Size (width, proposedSize.Height));
				default:
					return base.GetPreferredSizeCore (proposedSize);
			}
		}

		/// <summary>
		/// 调整控件大小。
		/// </summary>
		public override void AdjustSize()
		{
			// Resizes to the preferred size only when AutoSize is on.
			if (AutoSize)
				AdjustSize(Size);
		}

		#endregion

		#region 属性

		/// <summary>
		/// 获取或设置一个值，该值指示列表框是否允许优化滚动。
		/// </summary>
		[Browsable (false)]
		[EditorBrowsable (EditorBrowsableState.Never)]
		protected virtual bool OptimizeScroll
		{
			// A hidden switch for the step-by-step top-index tracking in OnScroll.
			set { SetListStyle (GCustomListBoxStyles.OptimizeScroll, value); }
			get { return GetListStyle (GCustomListBoxStyles.OptimizeScroll); }
		}

		/// <summary>
		/// Non-virtual flag access. The scroll-into-view methods read it to save LineScroll and
		/// restore it afterwards.
		/// </summary>
		private bool LineScrollInternal
		{
			set { SetListStyle (GCustomListBoxStyles.LineScroll, value); }
			get { return GetListStyle (GCustomListBoxStyles.LineScroll); }
		}

		[Category ("Behavior")]
		[DefaultValue (true)]
		public virtual bool LineScroll
		{
			set { this.LineScrollInternal = value; }
			get { return this.LineScrollInternal; }
		}

		[Browsable (false)]
		[DesignerSerializationVisibility (DesignerSerializationVisibility.Hidden)]
		public new Size AutoScrollMinSize
		{
			set { base.AutoScrollMinSize = value; }
			get { return base.AutoScrollMinSize; }
		}

		/// <summary>
		/// Reads fall back to the current alignment when nothing has been stored.
		/// </summary>
		internal GListBoxAlignment SaveAlignment
		{
			set { Properties.SetInteger (KeySaveAlignment, (int) value); }
			get { return (GListBoxAlignment) Properties.GetInteger (KeySaveAlignment, (int) alignment); }
		}

		/// <summary>
		/// 获取/设置数据项的对齐方向。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(GListBoxAlignment.Top)]
		public GListBoxAlignment Alignment
		{
			get { return alignment; }
			set
			{
				// Changing the axis re-docks all items, since every position and the scroll extent
				// depend on it.
				if (value != alignment) 
				{
					alignment = value;
					this.PerformDockLayout();
				}
			}
		}

		/// <summary>
		/// 获取/设置背景皮肤名称。
		/// </summary>
		[DefaultValue("")]
		[Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
		[Category("DORLAVIO")]
		[Browsable(true)]
		public string BackgroundSkin
		{
			get { return skinHelper.SkinName; }
			set
			{
				// The helper looks the new skin up on the next paint, and Invalidate triggers that
				// paint.
				skinHelper.SkinName = value;
				this.Invalidate ();
			}
		}

		/// <summary>
		/// 获取/设置是否显示Item前面的复选框。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool CheckBoxes
		{
			get { return GetListStyle(GCustomListBoxStyles.CheckBoxes); }
			set
			{
				// The new value is pushed to every item so that each one shows or hides its
				// checkbox.
				if (value != CheckBoxes) 
				{
					SetListStyle(GCustomListBoxStyles.CheckBoxes, value);
					ResetItemsShowCheckBox();
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置复选框皮肤，默认"CheckBox"。
		/// </summary>
		[DefaultValue("CheckBox")]
		[Browsable(true)]
		[Category("DORLAVIO")]
		[Editor(typeof(SkinNameTypeEditor), typeof(UITypeEditor))]
		public string CheckBoxSkin
		{
			get { return this.checkBoxSkin; }
			set
			{
				if (value != checkBoxSkin) 
				{
					checkBoxSkin = value;
					ResetItemsCheckBoxSkin();
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置复选框是否有第三状态。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool CheckBoxThreeState
		{
			get { return GetListStyle(GCustomListBoxStyles.CheckBoxThreeState); }
			set
			{
				if(value != CheckBoxThreeState)
				{
					SetListStyle(GCustomListBoxStyles.CheckBoxThreeState, value);
					ResetItemsCheckBoxThreeState();
				}
			}
		}

		/// <summary>
		/// 获取/设置复选框选择模式。
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool CheckBoxSelectMode
		{
			get { return GetListStyle(GCustomListBoxStyles.CheckBoxSelectMode); }
			set
			{
				if (value != this.CheckBoxSelectMode)
				{
					SetListStyle(GCustomListBoxStyles.CheckBoxSelectMode, value);
					// Switching the mode on copies the current selection into the checkboxes.
					// Switching it off leaves the check states as they are.
					if (value)
					{
						ResetItemsCheckBoxSelect();
					}
				}
			}
		}

		protected override Color DefaultBackColor
		{
			get { return DefaultWindowColor; }
		}

		protected override Color DefaultForeColor
		{
			get { return DefaultWindowTextColor; }
		}

		public override Color ForeColor
		{
			get 
			{
				// Unless set explicitly, the colour is the window text colour rather than a value
				// inherited from a parent.
				if (ShouldSerializeForeColor())
				{
					return base.ForeColor;
				}
				return DefaultWindowTextColor;
			}
			set
			{
				base.ForeColor = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string Text 
		{
			get { return base.Text; }
			set { base.Text = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public new bool AutoScroll
		{
			get { return base.AutoScroll; }
			set { base.AutoScroll = value; }
		}

		protected override BorderStyle DefaultBorderStyle
		{
			get { return BorderStyle.Fixed3D; }
		}

		/// <summary>
		/// 获取或设置固定项大小。
		/// </summary>
		[Category("Behavior")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[DefaultValue(0)]
		public virtual int FixedItemSize
		{
			get { return fixedItemSize; }
			set
			{
				if (fixedItemSize != value)
				{
					fixedItemSize = value;
					this.PerformDockLayout();
				}
			}
		}

		/// <summary>
		/// 获取顶层数据项的填充宽度。
		/// </summary>
		protected virtual int FillWidth
		{
			get
			{
				// Stripes span the display rectangle's width, which can exceed the client width
				// when scrolled.
				return DisplayRectangle.Width;
			}
		}

		/// <summary>
		/// 获取顶部数据项的索引。
		/// </summary>
		[Browsable(false)]
		public int TopIndex
		{
			get
			{
				// Recomputed only when something marked it dirty: padding, size, docking, item
				// changes or a non-incremental scroll.
				if (this.topIndexDirty)
				{
					topIndex = GetTopIndex();
					topIndexDirty = false;
				}
				return topIndex;
			}
		}

		/// <summary>
		/// 获取顶部数据项的偏移量(即，数据项的头部到节点头部的长度)。
		/// </summary>
		[Browsable(false)]
		public int TopItemOffset
		{
			get
			{
				Point pt = TopItemLocation;
				// Reading goes through TopItemLocation, so a dirty top index is recomputed first.
				// The private setter is used only by OnScroll.
				if (this.alignment == GListBoxAlignment.Top)
					return pt.Y;
				else return pt.X;
			}
			private set
			{
				if (this.alignment == GListBoxAlignment.Top)
					topItemLocation.Y = value;
				else topItemLocation.X = value;
			}
		}

		/// <summary>
		/// 获取顶部Item的位置。客户坐标，偏移了滚动条。
		/// </summary>
		[Browsable(false)]
		public Point TopItemLocation
		{
			get
			{
				// Shares the lazy recompute with TopIndex, so both values always come from the
				// same GetTopIndex run.
				if (this.topIndexDirty)
				{
					topIndex = GetTopIndex();
					topIndexDirty = false;
				}
				return topItemLocation;
			}
		}

		/// <summary>
		/// 获取或设置热点项的序号。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int HotLightIndex
		{
			get { return hotlightIndex; }

			set
			{
				// Unselectable items cannot be hot. Only the old and new hot items are
				// invalidated, so the repaint is limited to them.
				if (value >= 0 && value < items.Count && !items [value].Selectable)
				{
					value = -1;
				}

				if (value != hotlightIndex) 
				{
					int oldHotIndex = hotlightIndex;
					if (oldHotIndex >= 0 && oldHotIndex < Items.Count) 
					{
						items[oldHotIndex].Invalidate ();
					}
					hotlightIndex = value;
					if (value >= 0 && value < Items.Count) 
					{
						items[value].Invalidate ();
					}
					OnHotLightIndexChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// 获取或设置热点项。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public GCustomListItem HotlightItem
		{
			set
			{
				if (value != null)
				{
					// Uses the item's cached list index, so a hidden item becomes -1.
					HotLightIndex = items.IndexOf (value);
				}
				else
				{
					HotLightIndex = -1;
				}
			}
			get
			{
				int index = hotlightIndex;
				if (index >= 0 && index < items.Count)
				{
					return items[index];
				}
				else
					return null;
			}
		}

		/// <summary>
		/// 获取或设置列表框中当前选定项的从零开始的索引。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int SelectedIndex
		{
			get { return selectedIndex; }

			set
			{
				// Full path: sets item state, raises the event, moves the anchor, clears the old
				// item's flag and scrolls the item fully into view.
				SetSelectedIndex(value, true, true, true, true, false);
			}
		}

		/// <summary>
		/// 获取/设置当前选中的项。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public GCustomListItem SelectedItem
		{
			get
			{
				int index = selectedIndex;
				if (index >= 0 && index < items.Count)
				{
					return items[index];
				}
				else
					return null;
			}

			set
			{
				if (value != null)
				{
					// Resolved through the cached list index. A hidden item therefore clears the
					// selection.
					SelectedIndex = items.IndexOf(value);
				}
				else
				{
					this.SelectedIndex = -1;
				}
			}
		}

		/// <summary>
		/// 获取选定项的集合。此属性总是不能被修改。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GCustomListBox.SelectedObjectCollection SelectedItems
		{
			get 
			{
				// Created on first access. SelectedDirty skips it until then.
				if (selectedItems == null) 
				{
					selectedItems = new GCustomListBox.SelectedObjectCollection (this);
				}
				return selectedItems;
			}
		}

		/// <summary>
		/// 获取所选列表项索引的集合。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GCustomListBox.SelectedIndexCollection SelectedIndices
		{
			get
			{
				if (selectedIndices == null) 
				{
					selectedIndices = new GCustomListBox.SelectedIndexCollection (this);
				}
				return selectedIndices;
			}
		}

		/// <summary>
		/// 获取或设置一个值，指示列表框是否支持多项选择。
		/// </summary>
		[DefaultValue(SelectionMode.One)]
		[Category("Behavior")]
		public SelectionMode SelectionMode
		{
			get { return selectionMode;	}
			set
			{
				if (value != selectionMode) 
				{
					// Changing the mode discards the anchor, and switching to single or none also
					// clears all selection, before the new mode is stored.
					extendStartIndex = -1;
					if (value == SelectionMode.One || value == SelectionMode.None)
						ClearSelected ();
					selectionMode = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取是否是允许多项选择模式。
		/// </summary>
		[Browsable(false)]
		public bool IsMultiSelectionMode
		{
			// Decides between item flags and selectedIndex throughout the selection code.
			get { return selectionMode == SelectionMode.MultiSimple || selectionMode == SelectionMode.MultiExtended; }
		}

		/// <summary>
		/// 获取/设置是否允许单击空白区域取消选择已经选择的项。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool CanClickRemoveSelection
		{
			get { return GetListStyle(GCustomListBoxStyles.CanClickRemoveSelection); }
			set
			{
				if (value != CanClickRemoveSelection)
				{
					SetListStyle(GCustomListBoxStyles.CanClickRemoveSelection, value);
				}
			}
		}

		/// <summary>
		/// 获取/设置插入点的项序号。-1为移除插入点。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public int InsertMarkIndex
		{
			get { return insertMarkIndex; }
			// Protected because SetInsertMark is the public way to move the mark.
			protected set 
			{
				if (value != insertMarkIndex) 
				{
					insertMarkIndex = value;
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 插入点是否应插入到指定项的后边。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool InsertMarkAfter
		{
			get { return GetListStyle(GCustomListBoxStyles.InsertMarkAfter); }
			protected set 
			{
				if (value != InsertMarkAfter) 
				{
					SetListStyle(GCustomListBoxStyles.InsertMarkAfter, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 返回插入点的矩形。
		/// </summary>
		[Browsable(false)]
		public virtual Rectangle InsertMarkRect
		{
			get
			{
				// A strip around the item's leading edge (or trailing edge when InsertMarkAfter is
				// set) running to the client's right edge, InsertMarkSize above the edge and 4
				// below. Example: item (0, 40, 100, 20) gives Y 34..44 before it and 54..64 after
				// it. The strip is horizontal whatever the alignment.
				Rectangle rect = Rectangle.Empty;
				if (insertMarkIndex >= 0 && insertMarkIndex < Items.Count)
				{
					rect = GetItemRect(insertMarkIndex);
					if (!rect.IsEmpty)
					{
						int left = rect.Left;
						int top = rect.Top;
						int right = rect.Right;
						int bottom = rect.Bottom;
						
						if (InsertMarkAfter)
						{
							top = rect.Bottom;
						}
						else
						{
							bottom = rect.Bottom - rect.Height;
						}

						top -= GCustomListBox.InsertMarkSize;
						bottom += 4;
						right = ClientRectangle.Right;

						rect = Rectangle.FromLTRB(left, top, right, bottom);
					}
				}
				return rect;
			}
		}

		/// <summary>
		/// 插入点颜色。
		/// </summary>
		[DefaultValue(typeof(Color), "Black")]
		[Category("Appearance")]
		public Color InsertMarkColor
		{
			// Black unless a colour has been stored.
			get { return Properties.GetColor(KeyInsertMarkColor, Color.Black); }
			set 
			{
				if (value != InsertMarkColor)
				{
					Properties.SetColor(KeyInsertMarkColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置是否隐藏选择状态背景。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool HideSelection
		{
			get { return GetListStyle(GCustomListBoxStyles.HideSelection); }
			set
			{
				if (value != HideSelection)
				{
					SetListStyle(GCustomListBoxStyles.HideSelection, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置选择状态和焦点状态前景颜色。
		/// </summary>
		[Category("Appearance")]
		public Color HighlightForeColor
		{
			// An empty stored colour means unset, and the system highlight text colour is returned
			// instead.
			get { Color c = Properties.GetColor (KeyHighlightForeColor); if (c.IsEmpty) return SystemColors.HighlightText; else return c; }
			set
			{
				if (value != HighlightForeColor)
				{
					Properties.SetColor(KeyHighlightForeColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取当前有效的焦点状态前景颜色。
		/// </summary>
		[Browsable(false)]
		public Color ActualHighlightForeColor
		{
			get 
			{
				// Focused lists use the highlight colour. Unfocused lists use the no-focus colour,
				// or the plain fore colour when HideSelection is on.
				if (this.Focused)
				{
					return HighlightForeColor;
				}
				else
				{
					if (!HideSelection)
						return HighlightNoFocusForeColor;
					return ForeColor;
				}
			}
		}

		/// <summary>
		/// 获取当前有效的焦点状态背景颜色。
		/// </summary>
		[Browsable(false)]
		public Color ActualHighlightBackColor
		{
			get 
			{
				// Same choice for the background: highlight, then the no-focus colour, then the
				// plain back colour when HideSelection is on.
				if (Focused)
				{
					return HighlightBackColor;
				}
				else
				{
					if (!HideSelection)
						return HighlightNoFocusBackColor;
					return BackColor;
				}
			}
		}

		/// <summary>
		/// 获取/设置选择状态和焦点状态背景颜色。
		/// </summary>
		[Category("Appearance")]
		public Color HighlightBackColor
		{
			get { Color c = Properties.GetColor (KeyHighlightBackColor); if (c.IsEmpty) return SystemColors.Highlight; else return c; }
			set
			{
				if (value != HighlightBackColor)
				{
					Properties.SetColor(KeyHighlightBackColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置选择状态和无焦点状态前景颜色。
		/// </summary>
		[Category("Appearance")]
		public Color HighlightNoFocusForeColor
		{
			get { Color c = Properties.GetColor (KeyHighlightNoFocusForeColor); if (c.IsEmpty) return SystemColors.ControlText; else return c; }
			set
			{
				if (value != HighlightNoFocusForeColor)
				{
					Properties.SetColor(KeyHighlightNoFocusForeColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置选择状态和无焦点状态背景颜色。
		/// </summary>
		[Category("Appearance")]
		public Color HighlightNoFocusBackColor
		{
			get { Color c = Properties.GetColor (KeyHighlightNoFocusBackColor); if (c.IsEmpty) return SystemColors.ButtonFace; else return c; }
			set
			{
				if (value != HighlightNoFocusBackColor)
				{
					Properties.SetColor(KeyHighlightNoFocusBackColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置热点项的前景色。
		/// </summary>
		[Category("Appearance")]
		public Color HotlightForeColor
		{
			// No fallback here. An unset hot colour reads back as Color.Empty.
			get { Color c = Properties.GetColor (KeyHotlightForeColor); return c; }
			set
			{
				if (value != HotlightForeColor)
				{
					Properties.SetColor(KeyHotlightForeColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// 获取/设置热点项的背景色。
		/// </summary>
		[Category("Appearance")]
		public Color HotlightBackColor
		{
			get { Color c = Properties.GetColor (KeyHotlightBackColor); return c; }
			set
			{
				if (value != HotlightBackColor)
				{
					Properties.SetColor(KeyHotlightBackColor, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// Re-exposes the inherited frame selection options in the designer.
		/// </summary>
		[Browsable (true)]
		public new bool FrameSelection
		{
			get { return base.FrameSelection; }
			set { base.FrameSelection = value; }
		}

		[Browsable (true)]
		public new Color FrameSelectionFillColor
		{
			get { return base.FrameSelectionFillColor; }
			set { base.FrameSelectionFillColor = value; }
		}

		[Browsable (true)]
		public new Color FrameSelectionBorderColor
		{
			get { return base.FrameSelectionBorderColor; }
			set { base.FrameSelectionBorderColor = value; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new GControlCollection GControls
		{
			// Hidden from the designer. Items, marked Content, is what gets serialized.
			get { return base.GControls; }
		}

		/// <summary>
		/// 数据项集合。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Behavior")]
		[Browsable(false)]
		public GListItemCollection Items
		{
			// Set once in InitNCControls through CreateItemCollection.
			get { return items; }
		}

		[Browsable(true)]
		public override bool UseCompatibleTextRendering
		{
			set { base.UseCompatibleTextRendering = value; }
			get { return base.UseCompatibleTextRendering; }
		}

		protected override bool SupportsUseCompatibleTextRendering
		{
			get { return true; }
		}

		/// <summary>
		/// 获取或设置各项是否按字母顺序排序。
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool Sorted
		{
			get	{ return GetListStyle(GCustomListBoxStyles.Sorted); }
			set
			{
				// Turning the option on sorts at once with the current ListBoxItemSorter. Turning
				// it off leaves the current order.
				if (value != Sorted) 
				{
					SetListStyle(GCustomListBoxStyles.Sorted, value);
					if (value) 
					{
						if (items != null && items.Count >= 1) 
						{
							Sort();
						}
					}
				}
			}
		}

		/// <summary>
		/// 获取或设置对 ListboxDataItemCollection 排序的比较器。
		/// </summary>
		[Category("Behavior")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IComparer ListBoxItemSorter
		{
			get
			{
				return (IComparer) Properties.GetObject(KeyItemSorter);
			}
			set
			{
				// A new comparer re-sorts at once, but Sort only acts while Sorted is on.
				if (value != ListBoxItemSorter) 
				{
					Properties.SetObject(KeyItemSorter, value);
					Sort();
				}
			}
		}

		/// <summary>
		/// 获取或设置控件是否显示表格条纹背景。
		/// </summary>
		[DefaultValue(false)]
		[Category ("Appearance")]
		public bool ShowZebras
		{
			get { return GetListStyle (GCustomListBoxStyles.ShowZebras); }
			set
			{
				if (value != ShowZebras) 
				{
					SetListStyle (GCustomListBoxStyles.ShowZebras, value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 获取或设置控件是否自动扩展表格条纹背景。
		/// </summary>
		[DefaultValue (true)]
		[Category ("Appearance")]
		public bool FullZebras
		{
			get { return GetListStyle (GCustomListBoxStyles.FullZebras); }
			set
			{
				if (value != FullZebras) 
				{
					// Repaints only when stripes are shown, since otherwise nothing visible
					// changes.
					SetListStyle (GCustomListBoxStyles.FullZebras, value);
					if (ShowZebras)
					{
						Invalidate ();
					}
				}
			}
		}

		/// <summary>
		/// 获取/设置奇数行的背景色。
		/// </summary>
		[DefaultValue (typeof (Color), "")]
		[Category ("Appearance")]
		public Color OddLineColor
		{
			get { return Properties.GetColor (KeyOddLineColor); }
			set
			{
				if (value != OddLineColor)
				{
					// Both stripe colours repaint only while ShowZebras is on.
					Properties.SetColor (KeyOddLineColor, value);
					if (ShowZebras)
					{
						Invalidate ();
					}
				}
			}
		}

		/// <summary>
		/// 获取/设置偶数行的背景色。
		/// </summary>
		[DefaultValue (typeof (Color), "")]
		[Category ("Appearance")]
		public Color EvenLineColor
		{
			get { return Properties.GetColor (KeyEvenLineColor); }
			set
			{
				if (value != EvenLineColor)
				{
					Properties.SetColor (KeyEvenLineColor, value);
					if (ShowZebras)
					{
						Invalidate ();
					}
				}
			}
		}

		/// <summary>
		/// 获取一个值，该值是当DataItem被Remove时，是否Dispose该DataItem。
		/// </summary>
		[Category ("Behavior")]
		[DefaultValue (true)]
		[Browsable (false)]
		public bool DisposeRemovedItem
		{
			// OnGControlRemoved reads this on every removal to decide whether the item is
			// disposed.
			get { return GetListStyle (GCustomListBoxStyles.DisposeRemovedItem); }
			set
			{
				if (value != DisposeRemovedItem)
				{
					SetListStyle (GCustomListBoxStyles.DisposeRemovedItem, value);
				}
			}
		}

		/// <summary>
		/// 获取/设置列表框鼠标滚轮滚动一行的大小。
		/// </summary>
		[DefaultValue (ListWheelScrollLineHeight.Item)]
		[Category ("Behavior")]
		public ListWheelScrollLineHeight MouseWheelScrollLineHeight
		{
			get { return scrollLineHeight; }
			set
			{
				// Read on each wheel event, so a change applies to the next notch.
				if (value != scrollLineHeight)
				{
					scrollLineHeight = value;
				}
			}
		}
		#endregion

		#region 事件

		[Category("Property Changed")]
		public event EventHandler SelectedIndexChanged
		{
			// Handlers are stored in the inherited Events list under the static keys, so no field
			// is used per event.
			add { Events.AddHandler(EventSelectedIndexChanged, value); }
			remove { Events.RemoveHandler(EventSelectedIndexChanged, value); }
		}

		[Category("Property Changed")]
		public event EventHandler SelectedValueChanged
		{
			add { Events.AddHandler(EventSelectedValueChanged, value); }
			remove { Events.RemoveHandler(EventSelectedValueChanged, value); }
		}

		/// <summary>
		/// HotlightIndex 属性值改变时，触发此事件。
		/// </summary>
		[Category("Property Changed")]
		public event EventHandler HotlightIndexChanged
		{
			add { base.Events.AddHandler(EventHotlightIndexChanged, value); }
			remove { base.Events.RemoveHandler(EventHotlightIndexChanged, value); }
		}

		/// <summary>
		/// 某项即将被选择或取消选择。
		/// </summary>
		[Category("Behavior")]
		public event GCustomListSelectItemHandler SelectItem
		{
			// Raised by SetSelectedIndex only in single mode, and by items through FireSelectItem.
			add { base.Events.AddHandler(EventSelectItem, value); }
			remove { base.Events.RemoveHandler(EventSelectItem, value); }
		}

		/// <summary>
		/// 编辑标签前发生。
		/// </summary>
		[Category ("Behavior")]
		public event LabelEditEventHandler BeforeLabelEdit
		{
			add { Events.AddHandler (EventBeforeLabelEdit, value); }
			remove { Events.RemoveHandler (EventBeforeLabelEdit, value); }
		}

		/// <summary>
		/// 编辑标签后发生。
		/// </summary>
		[Category ("Behavior")]
		public event LabelEditEventHandler AfterLabelEdit
		{
			add { Events.AddHandler (EventAfterLabelEdit, value); }
			remove { Events.RemoveHandler (EventAfterLabelEdit, value); }
		}

		[Category ("Behavior")]
		public event GCustomListItemCheckEventHandler ItemCheck
		{
			// Raised when item code calls FireItemCheck.
			add { Events.AddHandler (EventItemCheck, value); }
			remove { Events.RemoveHandler (EventItemCheck, value); }
		}
		#endregion
	}
}
