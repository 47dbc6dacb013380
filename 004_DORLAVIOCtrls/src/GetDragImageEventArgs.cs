/*
 * Extends drag event data with a bitmap, an offset and a color key that handlers may set; they
 * start null, (0,0) and Color.Empty, and nothing here checks them.
 */
using System.Windows.Forms;
using System.Drawing;

namespace DORLAVIO.Ctrls
{
	public class GetDragImageEventArgs : DragEventArgs
	{
		private Bitmap image;
		private Point offset;
		private Color colorKey;

		public GetDragImageEventArgs(IDataObject dataObject, int keyState, int x, int y, DragDropEffects allowedEffect, DragDropEffects effect)
			: base(dataObject, keyState, x, y, allowedEffect, effect)
		{
		}

		public Bitmap Image
		{
			get { return image; }
			set { image = value; }
		}

		public Point Offset
		{
			get { return offset; }
			set { offset = value; }
		}

		public Color ColorKey
		{
			get { return colorKey; }
			set { colorKey = value; }
		}
	}
}
