/*
 * Selection-change event data for an item and its new state. When it is built without an index,
 * the stored value is -1, and Index is looked up from the item's owner list on every read.
 */
namespace DORLAVIO.Ctrls
{
	using System;

	public class GCustomListSelectItemEventArgs : EventArgs
	{
		private int index;
		private GCustomListItem item;
		private bool newState;

		public GCustomListSelectItemEventArgs(int index, GCustomListItem item, bool newState)
		{
			this.index = index;
			this.item = item;
			this.newState = newState;
		}

		public GCustomListSelectItemEventArgs(GCustomListItem item, bool newState)
		{
			this.index = -1;
			this.item = item;
			this.newState = newState;
		}

		public int Index
		{
			get 
			{
				// An index of 0 or more given at construction wins; otherwise the lookup needs the
				// item to be hosted, because it reads Owner.Items.
				if (this.index >= 0)
				{
					return this.index;
				}
				return this.item.Owner.Items.IndexOf(this.item);
			}
		}


		public GCustomListItem Item
		{
			get { return this.item; }
			internal set { this.item = value; }
		}

		public bool NewState
		{
			get { return this.newState; }
			internal set { this.newState = value; }
		}
	}
}
