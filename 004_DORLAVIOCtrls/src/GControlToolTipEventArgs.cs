/*
 * Passes tooltip text, position, size and cursor area to handlers, which may change any of them,
 * choose colors or set Cancel.
 */
using System;
using System.Drawing;

namespace DORLAVIO.Ctrls
{
	[Serializable]
	public class GControlToolTipEventArgs : EventArgs
	{
		private string toolTipText;
		private Point position;
		private Size size;
		private Rectangle cursorRect;

		/// <summary>
		/// Both colors stay Color.Empty until a handler sets them.
		/// </summary>
		private Color backColor;
		private Color foreColor;

		public GControlToolTipEventArgs(string tipText, Point pos, Rectangle cursorRect, Size size)
		{
			this.toolTipText = tipText;
			this.position = pos;
			this.cursorRect = cursorRect;
			this.size = size;
		}

		public bool Cancel
		{
			get;
			set;
		}

		public Point Position
		{
			get { return position; }
			set { position = value; }
		}

		public Color BackColor
		{
			get { return backColor; }
			set { backColor = value; }
		}

		public Color ForeColor
		{
			get { return foreColor; }
			set { foreColor = value; }
		}

		public Rectangle CursorRect
		{
			get { return cursorRect; }
			set { cursorRect = value; }
		}

		public Point TipTextOffset
		{
			// A fixed offset of (3,3), built anew on each read and not settable.
			get { return new Point(3, 3); }
		}

		public Size Size
		{
			get { return size; }
			set { size = value; }
		}

		public string ToolTipText
		{
			get { return toolTipText; }
			set { toolTipText = value; }
		}
	}
}
