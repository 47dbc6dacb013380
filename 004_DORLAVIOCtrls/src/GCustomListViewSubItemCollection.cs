/*
 * Holds a list item's Details-view sub items in an ArrayList and keeps them mirrored as child
 * controls of the owning item, adding, inserting and removing on both sides together. The first
 * sub item stands for the item's own text. Replacing an element by index is not supported.
 */
using System;
using System.Collections;

namespace DORLAVIO.Ctrls
{
	public partial class GCustomListViewItem
	{
		public class GCustomListViewSubItemCollection : IList
		{
			GCustomListViewItem owner;
			ArrayList list;

			public GCustomListViewSubItemCollection( GCustomListViewItem owner )
			{
				this.owner = owner;
				this.list = new ArrayList( );
			}

			public int Add( string text )
			{
				GCustomListViewSubItem sItem;
				//第一次添加时,添加一个标题项
				if ( ( this.Count == 0 ) && ( owner != null ) )
				{
					sItem = new GCustomListViewSubItem( owner.Text );
					owner.GControls.Add( sItem );
					list.Add( sItem );
				}
				GCustomListViewSubItem item = new GCustomListViewSubItem( text );
				return Add( item );
			}

			public int Add( GCustomListViewSubItem item )
			{
				// A first sub item with empty text takes the owner's Text.
				if ( ( this.Count == 0 ) && ( owner != null ) && ( string.IsNullOrEmpty( item.Text ) ) )
				{
					item.Text = owner.Text;
				}

				// A sub item already parented to the owner is not added to its child controls a
				// second time.
				if ( ( item.parent == null ) || ( item.parent != owner ) )
					owner.GControls.Add( item );

				return list.Add( item );
			}

			public void Insert( int index, GCustomListViewSubItem item )
			{
				if ( ( item.parent == null ) || ( item.parent != owner ) )
					owner.GControls.Insert( index, item );

				list.Insert( index, item );
			}

			public void Remove( GCustomListViewSubItem item )
			{
				// Removal from the child controls leads OnGControlRemoved to dispose the sub item
				// at run time.
				owner.GControls.Remove( item );
				list.Remove( item );
			}

			public void RemoveAt( int index )
			{
				GCustomListViewSubItem item = (GCustomListViewSubItem)list[index];
				owner.GControls.Remove( item );
				list.RemoveAt( index );
			}

			public bool Contains( GCustomListViewSubItem item )
			{
				return this.list.Contains( item );
			}

			public int IndexOf( GCustomListViewSubItem item )
			{
				return list.IndexOf( item );
			}

			public void Clear( )
			{
				// Removes from the end so the indexes still to visit stay valid.
				for ( int Cnt = list.Count - 1; Cnt >= 0; Cnt-- )
				{
					RemoveAt( Cnt );
				}
				list.Clear( );
			}

			public int Count
			{
				get
				{
					return list.Count;
				}
			}

			public IEnumerator GetEnumerator( )
			{
				return list.GetEnumerator( );
			}

			public GCustomListViewSubItem this[int index]
			{
				get
				{
					return ( (GCustomListViewSubItem)list[index] );
				}
				set
				{
					// Replacing by index always throws NotSupportedException, through IList as
					// well.
					throw new NotSupportedException( );
				}
			}

			#region IList 接口实现

			/// <summary>
			/// The IList members cast directly, so an element of another type throws
			/// InvalidCastException.
			/// </summary>
			int IList.Add( object value )
			{
				return Add( (GCustomListViewSubItem)value );
			}

			bool IList.Contains( object value )
			{
				return Contains( (GCustomListViewSubItem)value );
			}

			int IList.IndexOf( object value )
			{
				return this.IndexOf( (GCustomListViewSubItem)value );
			}

			void IList.Insert( int index, object value )
			{
				Insert( index, (GCustomListViewSubItem)value );
			}

			bool IList.IsFixedSize
			{
				get
				{
					return false;
				}
			}

			bool IList.IsReadOnly
			{
				get
				{
					return false;
				}
			}

			void IList.Remove( object value )
			{
				Remove( (GCustomListViewSubItem)value );
			}

			object IList.this[int index]
			{
				get
				{
					return ( this[index] );
				}
				set
				{
					this[index] = (GCustomListViewSubItem)value;
				}
			}

			#endregion

			#region ICollection 接口实现

			void System.Collections.ICollection.CopyTo( Array array, int index )
			{
				list.CopyTo( array, index );
			}

			bool ICollection.IsSynchronized
			{
				get
				{
					return list.IsSynchronized;
				}
			}

			object ICollection.SyncRoot
			{
				get
				{
					return list.SyncRoot;
				}
			}

			#endregion
		}
	}

}
