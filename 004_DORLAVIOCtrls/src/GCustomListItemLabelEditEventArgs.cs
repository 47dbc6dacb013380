/*
 * Label-edit event data that carries the item, a label and a CancelEdit flag; the one-argument
 * constructor leaves Label null. Handlers can change Label and set CancelEdit to reject the edit.
 */
using System;

namespace DORLAVIO.Ctrls
{
	public class GCustomListItemLabelEditEventArgs : EventArgs
	{
        private GCustomListItem item;
		private string label;

		public GCustomListItemLabelEditEventArgs(GCustomListItem item)
		{
            this.item = item;
		}

        public GCustomListItemLabelEditEventArgs(GCustomListItem item, string label)
		{
            this.item = item;
			this.label = label;
		}

		public bool CancelEdit
		{ get; set; }

        public GCustomListItem Item
		{
            get { return item; }
		}

		public string Label
		{
			get { return label; }
			set { label = value; }
		}
	}
}
