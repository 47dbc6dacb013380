/*
 * Event data for owner-drawing list view items and subitems on a skinned paint surface. Each class
 * wraps a SkinPaintEventArgs and exposes its Graphics, WinGraphics or DC. Each also offers helpers
 * that draw the background, the focus rectangle and the text using the row's or cell's own colors
 * and fonts. DrawDefault is the only settable member, so a handler can report a choice back to the
 * code that raised the event.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Security;

using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	public class SkinDrawListViewSubItemEventArgs : EventArgs
	{
		readonly SkinPaintEventArgs args;
		readonly Rectangle				bounds;
		readonly GListViewItem				item;
		readonly GListViewItem.GListViewSubItem	subItem;

		readonly int			itemIndex;
		readonly int			columnIndex;
		readonly GHeader.GHeaderItem	header;
		readonly ListViewItemStates	itemState;
		bool							drawDefault;

		public SkinDrawListViewSubItemEventArgs(SkinPaintEventArgs args, Rectangle bounds, GListViewItem item, GListViewItem.GListViewSubItem subItem, int itemIndex, int columnIndex, GHeader.GHeaderItem header, ListViewItemStates itemState)
		{
			this.args = args;
			this.bounds = bounds;
			this.item = item;
			this.subItem = subItem;

			this.itemIndex = itemIndex;
			this.columnIndex = columnIndex;
			this.header = header;
			this.itemState = itemState;
		}
			
		public bool DrawDefault {					get { return drawDefault; }				set { drawDefault = value; } }

		public SkinPaintEventArgs Args {			get { return args; } }
		public Graphics Graphics {					get { return args.Graphics; } }
		public WindowsGraphics WinGraphics {		get { return args.WinGraphics; } }
		public DeviceContext DC {					get { return args.DC; } }

		public Rectangle Bounds {					get { return bounds; } }
		public GListViewItem Item {						get { return item; } }
		public GListViewItem.GListViewSubItem SubItem {	get { return subItem; } }

		public int ItemIndex {						get { return itemIndex; } }
		public int ColumnIndex {					get { return columnIndex; } }
		public GHeader.GHeaderItem Header {				get { return header; } }
		public ListViewItemStates ItemState {		get { return itemState; } }

		public void DrawBackground()
		{
			DrawBackground(bounds);
		}

		public void DrawBackground(Rectangle bounds)
		{
			// An itemIndex of -1 uses the item's own colors instead of the subitem's. A fully
			// transparent color (alpha 0) paints nothing.
			Color color = itemIndex == -1 ? item.BackColor : subItem.BackColor;
			if (color.A > 0) GControlPaint.PaintBackColor(args, bounds, color);
		}

		public void DrawFocusRectangle(Rectangle bounds)
		{
			// Drawn only for the focused state, inset by one pixel so it stays inside the cell.
			if ((itemState & ListViewItemStates.Focused) == ListViewItemStates.Focused) {
				GControlPaint.DrawFocusRectangle(DC, Rectangle.Inflate(bounds, -1, -1));
			}
		}

		public void DrawText()
		{
			DrawText(TextFormatFlags);
		}

		public void DrawText(Rectangle textBounds)
		{
			DrawText(textBounds, TextFormatFlags);
		}

		public void DrawText(TextFormatFlags flags)
		{
			// Leaves a gap on the left side only; e.g. bounds at X 10, width 100 become X 14,
			// width 96.
			const int padding = 4;
			Rectangle textBounds = bounds;
			textBounds.X += padding;
			textBounds.Width -= padding;

			DrawText(textBounds, flags);
		}

		public void DrawText(Rectangle textBounds, TextFormatFlags flags)
		{
			// The same -1 rule picks whether the text, font and color come from the item or the
			// subitem.
			string text = itemIndex == -1 ? item.Text : subItem.Text;
			Font font = itemIndex == -1 ? item.Font : subItem.Font;
			Color color = itemIndex == -1 ? item.ForeColor : subItem.ForeColor;
			GListView listView = item.ListView;
			// Compatible rendering draws with GDI+ on Graphics. Otherwise GDI draws on
			// WinGraphics, and that path alone sets NeedFixAlpha.
			if (listView.UseCompatibleTextRendering) {
				GPTextRenderer.DrawText(Graphics, text, font, textBounds, color, flags);
			} else {
				GDITextRenderer.DrawText(WinGraphics, text, font, textBounds, color, flags);
				args.NeedFixAlpha = true;
			}
		}

		public TextFormatFlags TextFormatFlags {
			get {
				HorizontalAlignment align = header.TextAlign;

				// Center maps to HorizontalCenter and Left to Left; any other alignment maps to
				// Right.
				TextFormatFlags textFormatFlags =
					(align == HorizontalAlignment.Center) ? TextFormatFlags.HorizontalCenter :
					(align == HorizontalAlignment.Left) ? TextFormatFlags.Left : TextFormatFlags.Right;

				// NoPrefix shows an ampersand as plain text. Long text stays on one vertically
				// centred line, cut off with an ellipsis at a word break.
				textFormatFlags |= TextFormatFlags.NoPrefix |
					TextFormatFlags.SingleLine |
					TextFormatFlags.VerticalCenter |
					TextFormatFlags.WordEllipsis;

				return textFormatFlags;
			}
		}
	}

	public class SkinDrawListViewItemEventArgs : EventArgs
	{
		readonly SkinPaintEventArgs	args;
		readonly GListViewItem			item;
		readonly Rectangle			bounds;
		readonly int				itemIndex;
		readonly ListViewItemStates	state;
		bool						drawDefault;

		public SkinDrawListViewItemEventArgs(SkinPaintEventArgs args, GListViewItem item, Rectangle bounds, int itemIndex, ListViewItemStates state)
		{
			this.args = args;
			this.item = item;
			this.bounds = bounds;
			this.itemIndex = itemIndex;
			this.state = state;
			this.drawDefault = false;
		}
			
		public bool DrawDefault {
			get { return drawDefault; }
			set { drawDefault = value; }
		}

		public SkinPaintEventArgs Args {
			get { return args; }
		}

		public Graphics Graphics {
			get { return args.Graphics; }
		}

		public DeviceContext DC {
			get { return args.DC; }
		}

		public GListViewItem Item {
			get { return item; }
		}

		public Rectangle Bounds {
			get { return bounds; }
		}

		public int ItemIndex {
			get { return itemIndex; }
		}

		public ListViewItemStates State {
			get { return state; }
		}


		public void DrawBackground()
		{
			// Unlike the subitem version, this fills even when BackColor is transparent, and it
			// draws through Graphics rather than the skin helper.
			Brush b = new SolidBrush(item.BackColor);
			Graphics.FillRectangle(b, bounds);
			b.Dispose();
		}

		public void DrawFocusRectangle()
		{
			if ((state & ListViewItemStates.Focused) == ListViewItemStates.Focused) {
				Rectangle focusRect = bounds;
				focusRect.Inflate(-1, -1);
				// The inset focus rectangle is passed through UpdateBounds, so without full-row
				// select it shrinks to the size of the first subitem's text.
				GControlPaint.DrawFocusRectangle(DC, UpdateBounds(focusRect, false));
			}
		}

		public void DrawText()
		{
			// Flags default to TextFormatFlags.Default, not the alignment-based flags that the
			// subitem class uses.
			DrawText(TextFormatFlags.Default);
		}

		public void DrawText(TextFormatFlags flags)
		{
			GDITextRenderer.DrawText(args.WinGraphics, item.Text, item.Font, UpdateBounds(bounds, true), item.ForeColor, flags);
		}

		/// <summary>
		/// When full-row select is off and subitems exist, the result keeps the original top-left
		/// corner but takes the measured size of the first subitem's text. For example, text
		/// measuring 40 by 15 gives (X, Y, 40, 15). Otherwise the bounds are returned unchanged.
		/// </summary>
		private Rectangle UpdateBounds(Rectangle originalBounds, bool drawText)
		{
			Rectangle result = originalBounds;
			if (!item.ListView.FullRowSelect && item.SubItems.Count > 0) {
				GListViewItem.GListViewSubItem subItem = item.SubItems[0];
				Size s = GDITextRenderer.MeasureText(args.WinGraphics, subItem.Text, subItem.Font);
				result = new Rectangle(originalBounds.X, originalBounds.Y, s.Width, s.Height);
			}
			return result;
		}
	}
}
