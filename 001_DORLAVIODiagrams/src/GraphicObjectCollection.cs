/*
 * Holds an ordered list of graphic objects for one owning scrollable control and exposes it as a
 * non-generic IList. Adding an object sets its Parent to the owner. The list order is the z-order
 * used elsewhere for hit testing and painting, and SetChildIndex reorders it in place. Untyped
 * IList insertion and assignment through the indexer are rejected, so the typed Add and Insert are
 * the ways to put items in.
 */
using System;
using System.Collections;
using DORLAVIO.Ctrls;

namespace DORLAVIO.Diagrams
{
	public class GraphicObjectCollection : IList, ICollection, IEnumerable, ICloneable
	{
		private GScrollableControl owner;
		private ArrayList innerList;

		public GraphicObjectCollection(GScrollableControl owner)
		{
			this.owner = owner;
			innerList = new ArrayList();
		}

		/// <summary>
		/// Copies within one list even when the ranges overlap: if the source lies before the
		/// destination it copies backward from the end, so no element is overwritten before it is
		/// read.
		/// </summary>
		private static void Copy(ArrayList sourceList, int sourceIndex, ArrayList destinationList, int destinationIndex, int length)
		{
			if (sourceIndex < destinationIndex)
			{
				sourceIndex = (sourceIndex + length);
				destinationIndex = (destinationIndex + length);
				while (length > 0)
				{
					destinationList[--destinationIndex] = sourceList[--sourceIndex];
					length--;
				}
			}
			else
			{
				while (length > 0)
				{
					destinationList[destinationIndex++] = sourceList[sourceIndex++];
					length--;
				}
			}
		}

		/// <summary>
		/// Shifts the items between the two indexes by one slot toward fromIndex and then writes
		/// item at toIndex. Moving from 1 to 4 copies slots 2..4 into 1..3 and then sets slot 4.
		/// Moving from 4 to 1 copies slots 1..3 into 2..4, backward, and then sets slot 1. For
		/// adjacent indexes a single assignment does the swap.
		/// </summary>
		private void MoveItem(GraphicObject item, int fromIndex, int toIndex)
		{
			int distance = toIndex - fromIndex;
			if (distance == -1 || distance == 1)
			{
				innerList[fromIndex] = innerList[toIndex];
			}
			else
			{
				int sourceIndex = 0;
				int destinationIndex = 0;
				if (distance > 0)
				{
					sourceIndex = fromIndex + 1;
					destinationIndex = fromIndex;
				}
				else
				{
					sourceIndex = toIndex;
					destinationIndex = toIndex + 1;
					distance = -distance;
				}
				Copy(innerList, sourceIndex, innerList, destinationIndex, distance);
			}
			innerList[toIndex] = item;
		}

		/// <summary>
		/// GetChildIndex throws if child is not in the list; a newIndex of -1 or any index at or
		/// past Count moves the child to the last slot.
		/// </summary>
		public void SetChildIndex(GraphicObject child, int newIndex)
		{
			if (child == null)
			{
				throw new ArgumentNullException("child");
			}
			int childIndex = GetChildIndex(child);
			if (childIndex != newIndex)
			{
				if (newIndex >= Count || newIndex == -1)
				{
					newIndex = Count - 1;
				}
				MoveItem(child, childIndex, newIndex);
			}
		}

		public virtual int GetChildIndex(GraphicObject child, bool throwException)
		{
			int index = IndexOf(child);
			if (index == -1 & throwException)
			{
				throw new ArgumentException("Control Not Child");
			}
			return index;
		}

		public int GetChildIndex(GraphicObject child)
		{
			return GetChildIndex(child, true);
		}

		/// <summary>
		/// A null value is not added, and -1 is returned; otherwise the owner becomes the item's
		/// Parent before it is appended.
		/// </summary>
		public virtual int Add(GraphicObject value)
		{
			if (value == null)
			{
				return -1;
			}
			value.Parent = owner;
			return innerList.Add(value);
		}

		public virtual void Insert(int index, GraphicObject value)
		{
			if (value == null)
			{
				return;
			}
			value.Parent = owner;
			innerList.Insert(index, value);
		}

		/// <summary>
		/// A value that is not a GraphicObject is ignored, and -1 is returned.
		/// </summary>
		int IList.Add(object control)
		{
			if (control is GraphicObject)
			{
				return Add((GraphicObject) control);
			}
			return -1;
		}

		public void CopyTo(Array array, int index)
		{
			innerList.CopyTo(array, index);
		}

		/// <summary>
		/// Layout of the owner is suspended for the whole batch and resumed even if an Add throws;
		/// null entries are skipped by Add.
		/// </summary>
		public virtual void AddRange(GraphicObject[] controls)
		{
			if (controls == null)
			{
				throw new ArgumentNullException("controls");
			}
			if (controls.Length != 0)
			{
				owner.SuspendLayout();
				try
				{
					for (int i = 0; i < controls.Length; i++)
					{
						Add(controls[i]);
					}
				}
				finally
				{
					owner.ResumeLayout(true);
				}
			}
		}

		/// <summary>
		/// The clone shares the same item instances, filled through this collection's enumerator,
		/// and does not set Parent again.
		/// </summary>
		object ICloneable.Clone()
		{
			GraphicObjectCollection controls = new GraphicObjectCollection(owner);
			controls.innerList.AddRange(this);
			return controls;
		}

		public bool Contains(GraphicObject control)
		{
			return innerList.Contains(control);
		}

		public IEnumerator GetEnumerator()
		{
			return new GraphicControlCollectionEnumerator(this);
		}

		public int IndexOf(GraphicObject control)
		{
			return innerList.IndexOf(control);
		}

		private bool IsValidIndex(int index)
		{
			return ((index >= 0) && (index < Count));
		}

		public GScrollableControl Owner
		{
			get { return owner; }
		}

		public virtual void Remove(GraphicObject value)
		{
			innerList.Remove(value);
		}

		public void RemoveAt(int index)
		{
			innerList.RemoveAt(index);
		}

		public int Count
		{
			get { return innerList.Count; }
		}

		public GraphicObject this[int index]
		{
			get
			{
				if ((index < 0) || (index >= Count))
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return (GraphicObject)innerList[index];
			}
		}

		//~~~~~~~~~~~~~~~~~

		public void Clear()
		{
			while (Count != 0)
			{
				RemoveAt(Count - 1);
			}
		}
		bool IList.Contains(object value)
		{
			return innerList.Contains(value);
		}

		int IList.IndexOf(object value)
		{
			return innerList.IndexOf(value);
		}

		/// <summary>
		/// Untyped insertion is refused; callers must use the typed Insert.
		/// </summary>
		void IList.Insert(int index, object value)
		{
			throw new NotSupportedException();
		}

		void IList.Remove(object value)
		{
			innerList.Remove(value);
		}

		void IList.RemoveAt(int index)
		{
			innerList.RemoveAt(index);
		}

		public virtual bool IsReadOnly
		{
			get { return innerList.IsReadOnly; }
		}

		bool ICollection.IsSynchronized
		{
			get { return innerList.IsSynchronized; }
		}

		object ICollection.SyncRoot
		{
			get { return innerList.SyncRoot; }
		}
		
		bool IList.IsFixedSize
		{
			get { return innerList.IsFixedSize; }
		}
		
		object IList.this[int index] 
		{
			get { return innerList[index]; }
			set { throw new NotSupportedException(); }
		}
                                                   

		/// <summary>
		/// Iteration stops at the smaller of the count when the enumerator was created and the
		/// current count, so items added during a loop are not visited and removals end it early.
		/// </summary>
		private class GraphicControlCollectionEnumerator : IEnumerator
		{
			private GraphicObjectCollection controls;
			private int current;
			private int originalCount;

			public GraphicControlCollectionEnumerator(GraphicObjectCollection controls)
			{
				this.controls = controls;
				originalCount = controls.Count;
				current = -1;
			}

			public bool MoveNext()
			{
				if ((current < (controls.Count - 1)) && (current < (originalCount - 1)))
				{
					current++;
					return true;
				}
				return false;
			}

			public void Reset()
			{
				current = -1;
			}

			public object Current
			{
				get
				{
					// Before the first MoveNext, and after Reset, Current yields null instead of
					// throwing.
					if (current == -1)
					{
						return null;
					}
					return controls[current];
				}
			}
		}
	}
}
