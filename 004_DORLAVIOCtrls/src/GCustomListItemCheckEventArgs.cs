/*
 * Item-check event data that adds the GCustomListItem to the standard index, new value and current
 * value; ChecBoxCheckedChanged reads NewValue back after handlers run.
 */
namespace DORLAVIO.Ctrls
{
	using System.Windows.Forms;

	public class GCustomListItemCheckEventArgs : ItemCheckEventArgs
	{
		private GCustomListItem item;

		public GCustomListItemCheckEventArgs(GCustomListItem item, int index, CheckState newCheckValue, CheckState currentValue)
			: base(index, newCheckValue, currentValue)
		{
			this.item = item;
		}

		public GCustomListItem Item
		{
			get { return this.item; }
		}
	}
}
