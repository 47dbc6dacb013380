/*
 * A skinned list control with two views: Details stacks items as rows whose sub-items sit under
 * the columns of a header kept among the non-client controls, and LargeIcon flows equal-sized
 * cells in a grid, row by row for Top alignment or column by column for Left. Most entry points
 * (hit testing, nearest-item search, lasso selection, visible range, top index, insert mark,
 * preferred size, docking) check View and either run the grid arithmetic here or defer to the list
 * box base. All grid code derives the cell pitch from the cached ItemSize plus IconSpacing, and
 * the cells per line from GetSlotCount. Anything that changes either must clear the size cache and
 * call PerformDockLayout. Column width changes bump a version counter, which makes each item
 * re-lay its sub-items lazily just before it is painted.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.Engine;
using DORLAVIO;
using DORLAVIO.GDI;
using DORLAVIO.Design;
using System.Drawing.Design;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Shown in the toolbox with the standard ListView bitmap and edited through the named designer
	/// type.
	/// </summary>
	[ToolboxBitmap(typeof(ListView))]
	[Designer("DORLAVIO.Ctrls.Design.GCustomListViewDesigner, DORLAVIO.Ctrls.Design")]
	public class GCustomListView:GCustomListBox
	{
		#region Cover Skin
		#region - Fields -
		/// <summary>
		/// Skin helper for the frame drawn around icons; the constructor wires its SkinChanged
		/// event to OnCoverSkinLoad.
		/// </summary>
		private GSmartSkinHelper coverSkin;
		#endregion

		#region - Methods -
		/// <summary>
		/// Copies the loaded skin part's padding into IconPadding, or empties it when no part is
		/// loaded; the IconPadding setter then clears the item size cache and re-lays the grid, so
		/// cells grow to fit the cover margins.
		/// </summary>
		private void OnCoverSkinLoad(object sender, EventArgs e)
		{
			SkinItemPart part = coverSkin.SkinPart;
			if(part != null)
				IconPadding = part.Padding.ToPadding();
			else
				IconPadding = Padding.Empty;
		}

		/// <summary>
		/// Group 0 of the cover skin serves LargeIcon view and group 1 any other view. When group 1
		/// has no state for the given flags, group 0 is tried as well, so a skin with one group
		/// still draws. Returns null when neither group has a state.
		/// </summary>
		internal SkinItemState LoadCoverSkin(bool enabled, bool hot, bool selected, bool focused)
		{
			int groupIndex = 0;

			if(View != View.LargeIcon)
				groupIndex = 1;

			SkinItemState state = coverSkin.LoadSkinState(groupIndex, enabled, hot, selected, focused);

			if(state == null && groupIndex != 0)
				state = coverSkin.LoadSkinState(0, enabled, hot, selected, focused);

			return state;
		}
		#endregion

		#region - Properties -
		[Browsable(true),
		Category("DORLAVIO"),
		DefaultValue(""),
		Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
		public string CoverSkin
		{
			get
			{
				return coverSkin.SkinName;
			}
			set
			{
				coverSkin.SkinName = value;
			}
		}
		#endregion
		#endregion

		#region ItemSize
		/// <summary>
		/// Last computed ItemSize; Size.Empty means it is recomputed on the next read.
		/// </summary>
		private Size itemSizeCache = Size.Empty;

		/// <summary>
		/// A negative index returns Rectangle.Empty without touching Items; non-negative indices
		/// are looked up directly, so they must be below Items.Count.
		/// </summary>
		public Rectangle GetItemRect(int index, ItemBoundsPortion portion)
		{
			if(index >= 0)
			{
				GCustomListViewItem item = Items[index];
				return GetItemRect(item, portion);
			}
			else
			{
				return Rectangle.Empty;
			}
		}
		/// <summary>
		/// Entire and ItemOnly both return the item's Bounds, which are already in list
		/// coordinates. Icon and Label portions come back in the item's own coordinates and are
		/// moved into list coordinates with PointToParent. A null item or any other portion gives
		/// Rectangle.Empty.
		/// </summary>
		public virtual Rectangle GetItemRect(GCustomListViewItem item, ItemBoundsPortion portion)
		{
			if(item != null)
			{
				switch(portion)
				{
					case ItemBoundsPortion.Entire:
					case ItemBoundsPortion.ItemOnly:
					return item.Bounds;

					case ItemBoundsPortion.Icon:
					Rectangle iconRect = item.GetPortionRect(ItemBoundsPortion.Icon);
					iconRect.Location = item.PointToParent(iconRect.Location);
					return iconRect;

					case ItemBoundsPortion.Label:
					Rectangle labelRect = item.GetPortionRect(ItemBoundsPortion.Label);
					labelRect.Location = item.PointToParent(labelRect.Location);
					return labelRect;
				}
			}
			return Rectangle.Empty;
		}

		#endregion

		#region IndexFromPoint
		/// <summary>
		/// Hit-tests the LargeIcon grid by arithmetic rather than by asking each item. Example with
		/// cells 70x77, spacing 1x8 and four slots per row: ptView (150, 90) gives 150 % 71 = 8 and
		/// 90 % 85 = 5, both inside a cell, so col 2, row 1 and index 1*4+2 = 6. Returns -1 for an
		/// empty list, points outside the client area, points in gaps and slots past the last item.
		/// </summary>
		private int IconIndexFromPoint(Point pt)
		{
			int count = Items.Count;

			if(count == 0)
				return -1; // -1 wont be found, anything else gets checked.

			Rectangle rect = ClientRectangle;

			if(!rect.Contains(pt))
				return -1; // point is outside list.

			// Strip the padding so the grid origin is the first cell's top-left corner.
			rect.X += Padding.Left;
			rect.Y += Padding.Top;
			rect.Width -= Padding.Horizontal;
			rect.Height -= Padding.Vertical;

			Point pos = rect.Location;
			// Shifting the origin by the scroll position makes ptView a coordinate in the whole
			// scrolled content, so lines scrolled out of view still count.
			Point offs = AutoScrollPosition;
			pos.Offset(-offs.X, -offs.Y);
			Point ptView = new Point(pt.X - pos.X, pt.Y - pos.Y);
			
			// Get the size of the items to work out the initial guess
			Size iconSize = ItemSize;
			
			// Work out how many items can fit onto a single line (depends on view mode)
			int lineItemCount = GetSlotCount();
			
			// Work out the number of lines
			int lineCount = (count + lineItemCount - 1) / lineItemCount;

			// Work out the width/height of one slot in the grid
			int iGridWidth = iconSize.Width + iconSpacing.Width;
			int iGridHeight = iconSize.Height + iconSpacing.Height;

			// ignore points that lie in the padding or outside the spacing gaps
			if (ptView.X < 0 || ptView.Y < 0)
				return -1;
			// A remainder at or past the cell size means the point lies in the spacing between
			// cells.
			if (ptView.X % iGridWidth >= iconSize.Width)
				return -1;
			if (ptView.Y % iGridHeight >= iconSize.Height)
				return -1;

			// Find the indices of the row and column into which the point falls
			int col = ptView.X / iGridWidth;
			int row = ptView.Y / iGridHeight;

			switch (Alignment)
			{
				case ListViewAlignment.Top:
				// For horizontal alignments, the item index is calculated as:
				// index = row * number_of_items_per_row + col
				if (col < lineItemCount)
				{
					// In Top alignment lineItemCount is the number of columns, so a column at or
					// past it lies to the right of the row's last cell.
					int index = row * lineItemCount + col;
					if (index < count)
						return index;
				}
				break;
				case ListViewAlignment.Left:
				// For vertical alignments, the item index is calculated as:
				// index = col * number_of_items_per_column + row
				if (row < lineItemCount)
				{
					// Here lineItemCount is the number of rows per column, so a row at or past it
					// lies below the column's last cell.
					int index = col * lineItemCount + row;
					if (index < count)
						return index;
				}
				break;
			}

			return -1;
		}
		#endregion

		#region GetVisibleRange
		/// <summary>
		/// Cells on one line: columns per row for Top alignment, rows per column for Left. One
		/// spacing is added to the available length because n cells need only n-1 gaps; width 300,
		/// cell 70 and spacing 1 give (300+1)/71 = 4. The result never drops below 1, so callers
		/// can divide by it even when the client area is smaller than a cell. Other alignments give
		/// 1.
		/// </summary>
		public int GetSlotCount()
		{
			Rectangle rect = ClientRectangle;
			rect.X += Padding.Left;
			rect.Y += Padding.Top;
			rect.Width -= Padding.Horizontal;
			rect.Height -= Padding.Vertical;

			switch(alignment)
			{
				case ListViewAlignment.Top:
				return Math.Max(1, (rect.Width + IconSpacing.Width) / (ItemSize.Width + iconSpacing.Width));
				case ListViewAlignment.Left:
				return Math.Max(1, (rect.Height + IconSpacing.Height) / (ItemSize.Height + iconSpacing.Height));
				default:
				return 1;
			}
		}

		/// <summary>
		/// Finds the first index on the line crossed by the client area's top (or left) edge, using
		/// only the scroll offset. When that index is a real item, its Location goes into
		/// topItemLocation, and topIndexDirty is cleared, which lets PaintGridLines draw again. The
		/// result is capped at Items.Count; other alignments return 0 without touching either
		/// field.
		/// </summary>
		private int GetTopIconIndex()
		{
			int count = Items.Count;

			Rectangle rect = ClientRectangle;
			Rectangle clientRect = PaddingClientRectangle;
			Point pos = clientRect.Location;
			Point offs = AutoScrollPosition;
			pos.Offset(-offs.X, -offs.Y);

			// Get the size of the items to work out the initial guess
			Size iconSize = ItemSize;
			
			// Work out how many items can fit onto a single line (depends on view mode)
			int lineItemCount = GetSlotCount();

			// Work out the height/width of one slot in the grid
			int iGridWidth = iconSize.Width + iconSpacing.Width;
			int iGridHeight = iconSize.Height + iconSpacing.Height;
			
			int row, col, index;

			switch (Alignment)
			{
				case ListViewAlignment.Top:
				// NOTE: I found that item.Top can lead to incorrect results
				// during a mouse drag operation so I'm avoiding it completey
				row = (rect.Top - pos.Y) / iGridHeight;
				// row * lineItemCount is the first index of that row; with no padding, content
				// scrolled 170 px, a pitch of 85 and four per row give row 2 and index 8.
				index = Math.Min(count, row * lineItemCount);
				if (index >= 0 && index < count)
					this.topItemLocation = Items[index].Location;
				this.topIndexDirty = false;
				return index;

				case ListViewAlignment.Left:
				// For vertical alignments, the item index is calculated as:
				// index = col * number_of_items_per_column + row
				col = (rect.Left - pos.X) / iGridWidth;
				index = Math.Min(count, col * lineItemCount);
				if (index >= 0 && index < count)
					this.topItemLocation = Items[index].Location;
				this.topIndexDirty = false;
				return index;
			}

			return 0;
		}
		
		/// <summary>
		/// Computes the index range for the part of the client area left after clipping to the
		/// parent. startIndex is the first index of the line at the near edge. endIndex is the
		/// first index of the line reached by the far edge plus one cell. Both are capped at
		/// Items.Count - 1. Returns false for an empty list, where both stay -1, or when the range
		/// is reversed.
		/// </summary>
		private bool GetVisibleIconRange(out int startIndex, out int endIndex)
		{
			Rectangle rect = ClientRectangle;
			IntersectParentClipRect(ref rect);
			Rectangle clientRect = PaddingClientRectangle;

			Point pos = clientRect.Location;
			Point offs = AutoScrollPosition;
			pos.Offset(-offs.X, -offs.Y);

			// Get the size of the items to work out the initial guess
			Size iconSize = ItemSize;
			
			int total = Items.Count;
			
			// Work out how many items can fit onto a single line (depends on view mode)
			int lineItemCount = GetSlotCount();

			// Work out the height/width of one slot in the grid
			int iGridWidth = iconSize.Width + iconSpacing.Width;
			int iGridHeight = iconSize.Height + iconSpacing.Height;

			startIndex = -1;
			endIndex = -1;

			int col, row;
			int max = total - 1;

			switch (Alignment)
			{
				case ListViewAlignment.Top:
				row = (rect.Top - pos.Y) / iGridHeight; // start
				startIndex = Math.Min(max, row * lineItemCount);

				// Adding one cell height before dividing reaches the line that follows a partly
				// visible last line.
				row = (rect.Bottom - pos.Y + iconSize.Height) / iGridHeight; // end
				endIndex = Math.Min(max, row * lineItemCount);
				break;

				case ListViewAlignment.Left:
				col = (rect.Left - pos.X) / iGridWidth; // start
				startIndex = Math.Min(max, col * lineItemCount);

				col = (rect.Right - pos.X + iconSize.Width) / iGridWidth; // end
				endIndex = Math.Min(max, col * lineItemCount);
				break;
			}
			
			return ((startIndex >= 0) && (endIndex >= startIndex));
		}
		#endregion

		#region FindNearest
		/// <summary>
		/// Maps a point to a grid cell, then steps one cell in the given direction, clamped at the
		/// grid edges and at the last item. For Left and Up the column or row is rounded up, so
		/// stepping back lands on the cell at or before the point. With pitch 71, ptView.X = 150
		/// rounds up to 3 and Left steps to column 2; Right takes 150/71 = 2 and steps to 3 if the
		/// line has a column 3.
		/// </summary>
		private int FindNearestIconIndex(SearchDirectionHint dir, Point pt)
		{
			int count = Items.Count;
			
			if(count == 0)
				return -1; // -1 wont be found, anything else gets checked.

			Rectangle rect = PaddingClientRectangle;

			Point pos = rect.Location;
			Point offs = AutoScrollPosition;
			pos.Offset(-offs.X, -offs.Y);

			Point ptView = new Point(pt.X - pos.X, pt.Y - pos.Y);
			
			// Get the size of the items to work out the initial guess
			Size iconSize = ItemSize;
			
			// Work out how many items can fit onto a single line (depends on view mode)
			int lineItemCount = GetSlotCount();
			
			// Work out the number of lines
			int lineCount = (count + lineItemCount - 1) / lineItemCount;
			
			// Work out the width/height of one slot in the grid
			int iGridWidth = iconSize.Width + iconSpacing.Width;
			int iGridHeight = iconSize.Height + iconSpacing.Height;
			
			// Find the closest item
			int col;

			if(dir == SearchDirectionHint.Left)
				col = (ptView.X + iGridWidth - 1)/iGridWidth;
			else
				col = ptView.X/iGridWidth;
			
			int row;
			if(dir == SearchDirectionHint.Up)
				row = (ptView.Y + iGridHeight - 1)/iGridHeight;
			else
				row = ptView.Y/iGridHeight;
			
			if(ptView.X < iconSpacing.Width)
				col = -1;
			if(ptView.Y < iconSpacing.Height)
				row = -1;
			
			switch(Alignment)
			{
				case ListViewAlignment.Top:
				// Past the end of a row only a Left search can still reach a cell; every other
				// direction reports -1.
				if(col >= lineItemCount && dir != SearchDirectionHint.Left)
					return -1;
				switch(dir)
				{
					case SearchDirectionHint.Left: if(col > 0) col--; break;
					case SearchDirectionHint.Right: if(col < lineItemCount-1) col++;  break;
					case SearchDirectionHint.Up: if(row > 0) row--; break;
					// Down also clamps the column to 0, so a point left of the grid moves into the
					// first column.
					case SearchDirectionHint.Down: if(row < lineCount-1) row++; col = Math.Max(0, col); break;
				}
				// Min keeps the result inside Items when the target slot lies past the last item
				// of a partial final row.
				return Math.Min(count-1, row*lineItemCount + col);

				case ListViewAlignment.Left:
				if(row >= lineItemCount && dir != SearchDirectionHint.Up)
					return -1;
				switch(dir)
				{
					case SearchDirectionHint.Left: if(col > 0) col--; break;
					// Right also clamps the row to 0, mirroring the Down case of Top alignment.
					case SearchDirectionHint.Right: if(col < lineCount-1) col++; row = Math.Max(0, row); break;
					case SearchDirectionHint.Up: if(row > 0) row--; break;
					case SearchDirectionHint.Down: if(row < lineItemCount-1) row++; break;
				}
				return Math.Min(count-1, col*lineItemCount + row);
			}
			
			return -1;
		}
		
		/// <summary>
		/// Keyboard step from an existing index: the index becomes the column and row of the
		/// current alignment, moves one cell, and is turned back, clamped to the last item.
		/// Example, Top alignment, four per row, ten items (three lines): index 6 is col 2, row 1;
		/// Down gives row 2 and slot 10, clamped to 9. A negative index or an empty list returns
		/// -1.
		/// </summary>
		public int FindNearestIndex(SearchDirectionHint dir, int index)
		{
			int count = index;
			
			if(count < 0)
				return -1;

			count = Items.Count;

			if(count == 0)
				return -1; // -1 wont be found, anything else gets checked.

			Rectangle rect = PaddingClientRectangle;

			Point pos = rect.Location;
			Point offs = AutoScrollPosition;
			pos.Offset(-offs.X, -offs.Y);
			
			// Get the size of the items to work out the initial guess
			Size iconSize = ItemSize;
			
			// Work out how many items can fit onto a single line (depends on view mode)
			int lineItemCount = GetSlotCount();
			
			// Work out the number of lines
			int lineCount = (count + lineItemCount - 1) / lineItemCount;

			// Find the closest item
			int col, row;

			switch(Alignment)
			{
				case ListViewAlignment.Top:
				col = index % lineItemCount;
				row = index / lineItemCount;

				if(col >= lineItemCount && dir != SearchDirectionHint.Left)
					return -1;

				switch(dir)
				{
					case SearchDirectionHint.Left: if(col > 0) col--; break;
					case SearchDirectionHint.Right: if(col < lineItemCount-1) col++;  break;
					case SearchDirectionHint.Up: if(row > 0) row--; break;
					case SearchDirectionHint.Down: if(row < lineCount-1) row++; break;
				}

				return Math.Min(count-1, row*lineItemCount+col);

				case ListViewAlignment.Left:
				col = index / lineItemCount;
				row = index % lineItemCount;

				if(row >= lineItemCount && dir != SearchDirectionHint.Up)
					return -1;

				switch(dir)
				{
					case SearchDirectionHint.Left: if(col > 0) col--; break;
					case SearchDirectionHint.Right: if(col < lineCount-1) col++; break;
					case SearchDirectionHint.Up: if(row > 0) row--; break;
					case SearchDirectionHint.Down: if(row < lineItemCount-1) row++; break;
				}

				return Math.Min(count-1, col*lineItemCount+row);
			}
			
			return -1;
		}

		/// <summary>
		/// Wraps the point overload, which LargeIcon view routes to FindNearestIconIndex, and turns
		/// -1 into null.
		/// </summary>
		public GCustomListItem FindNearestItem(SearchDirectionHint dir, Point pt)
		{
			int index = FindNearestIndex(dir, pt);

			if(index >= 0)
			{
				return Items[index];
			}

			return null;
		}

		/// <summary>
		/// Same wrapper for a starting index; the result is typed as the base item class.
		/// </summary>
		public GCustomListItem FindNearestItem(SearchDirectionHint dir, int index)
		{
			int itemIndex = FindNearestIndex(dir, index);

			if(itemIndex >= 0)
			{
				return Items[itemIndex];
			}

			return null;
		}
		#endregion

		#region SelectByRect
		/// <summary>
		/// Lasso selection for LargeIcon view. Both lasso corners are hit-tested, and a corner in a
		/// gap falls back to nearest-cell searches: for Top the start searches Right then Down and
		/// the end Left then Up, and Left alignment swaps the axes. Items outside the resulting
		/// index range are deselected. Items inside are selected exactly when their rectangle
		/// touches the lasso. Without a valid range the whole selection is cleared.
		/// </summary>
		private void SelectIconByRect(Rectangle rect)
		{
			int iFocusedIndex = -1;
			int iFrom = 0;
			int iTo = 0;

			Point ptFrom = rect.Location;
			Point ptTo = new Point(rect.Right, rect.Bottom);

			switch (Alignment)
			{
				case ListViewAlignment.Top:
				// find the first selected icon, searching right, then down
				iFrom = IndexFromPoint(ptFrom);
				if(iFrom < 0)
					iFrom = FindNearestIndex(SearchDirectionHint.Right, ptFrom);
				if(iFrom < 0)
					iFrom = FindNearestIndex(SearchDirectionHint.Down, ptFrom);

				// find the last selected icon, searching left, then up
				iTo = IndexFromPoint(ptTo);
				if(iTo < 0)
					iTo = FindNearestIndex(SearchDirectionHint.Left, ptTo);
				if(iTo < 0)
					iTo = FindNearestIndex(SearchDirectionHint.Up, ptTo);
				break;

				case ListViewAlignment.Left:

				// find the first selected icon, searching down, then right
				iFrom = IndexFromPoint(ptFrom);
				if(iFrom < 0)
					iFrom = FindNearestIndex(SearchDirectionHint.Down, ptFrom);
				if(iFrom < 0)
					iFrom = FindNearestIndex(SearchDirectionHint.Right, ptFrom);

				// find the last selected icon, searching up, then left
				iTo = IndexFromPoint(ptTo);
				if(iTo < 0)
					iTo = FindNearestIndex(SearchDirectionHint.Up, ptTo);
				if(iTo < 0)
					iTo = FindNearestIndex(SearchDirectionHint.Left, ptTo);
				break;
			}

			if(iTo >= iFrom && iFrom >= 0)
			{
				bool selectionChanged = false;

				// BeginUpdate and EndUpdate in try/finally batch the per-item changes and restore
				// updating even if a selection call throws; the Invalidate at the end repaints
				// once.
				this.BeginUpdate();
		
				try
				{
					// Unselect any items we deselected by shrinking the block
					for (int i = 0; i < iFrom; ++i)
					{
						if(this.GetSelected(i))
						{
							selectionChanged = true;
							// Items change state one by one with false as the second argument; a
							// single SelectionChanged is raised afterwards, and only when some
							// item changed.
							this.Items[i].SetSelected(false, false);
						}
					}
				
					for (int i = iFrom; i <= iTo; i++)
					{
						// Check if the icon rect intersects the lasso
						Rectangle itemRect = GetItemRect(i);
						Rectangle test = itemRect;
						// Contains covers a lasso lying inside the cell; IntersectsWith covers any
						// other overlap, including a cell lying inside the lasso.
						bool selected = test.Contains(rect);
						if(!selected)
							selected = test.IntersectsWith(rect);

						if(this.GetSelected(i) != selected)
						{
							this.Items[i].SetSelected(selected, false);
							selectionChanged = true;
						}

						if(selected && iFocusedIndex == -1)
							iFocusedIndex = i;
					}

					// Unselect any items we deselected by shrinking the block
					for (int i = iTo+1; i < Items.Count; ++i)
					{
						if(this.GetSelected(i))
						{
							selectionChanged = true;
							this.Items[i].SetSelected(false, false);
						}
					}

					// iFocusedIndex stays -1 when no cell in the range touches the lasso.
					this.SetSelectedIndex(iFocusedIndex, false, false, false);
					if(selectionChanged)
						this.OnSelectionChanged(EventArgs.Empty);
				}
				finally
				{
					this.EndUpdate(false);
				}
			}
			else
			{
				ClearSelected();
			}

			Invalidate();
		}
		#endregion

		#region Keyboard Navigation
		/// <summary>
		/// With no current selection (index below 0), nextIndex stays 0, so an arrow key selects
		/// the first item. Nothing changes when the search fails or lands on the current item.
		/// Otherwise, in multi-selection mode with clearSelected set, earlier selections are
		/// dropped before the new index is selected.
		/// </summary>
		private void SelectNextItem(SearchDirectionHint dir, int index, bool clearSelected)
		{
			int nextIndex = 0;

			if(index >= 0)
				nextIndex = FindNearestIndex(dir, index);

			if(nextIndex >= 0 && nextIndex != SelectedIndex)
			{
				if(clearSelected && IsMultiSelectionMode)
					ClearSelected();

				SelectedIndex = nextIndex;
			}
		}

		/// <summary>
		/// Arrow keys walk the icon grid only in LargeIcon view, and only when the key is
		/// unhandled, no child control has focus and Shift is up. Holding Ctrl keeps the existing
		/// selection because clearSelected is passed as false. Handled arrows return early, so the
		/// base list box never sees them; every other key, and every key in Details view, goes to
		/// the base handler.
		/// </summary>
		protected override void OnKeyDownHandler(KeyEventArgs e)
		{
			if(viewStyle == View.LargeIcon && !e.Handled && FocusedControl == null &&
				(e.Modifiers & Keys.Shift) != Keys.Shift)
			{
				int selectedIndex = SelectedIndex;
				bool control = (e.Modifiers & Keys.Control) == Keys.Control;

				switch(e.KeyCode)
				{
					case Keys.Left:
					SelectNextItem(SearchDirectionHint.Left, selectedIndex, !control);
					e.Handled = true;
					return;

					case Keys.Right:
					SelectNextItem(SearchDirectionHint.Right, selectedIndex, !control);
					e.Handled = true;
					return;

					case Keys.Up:
					SelectNextItem(SearchDirectionHint.Up, selectedIndex, !control);
					e.Handled = true;
					return;

					case Keys.Down:
					SelectNextItem(SearchDirectionHint.Down, selectedIndex, !control);
					e.Handled = true;
					return;
				}
			}

			base.OnKeyDownHandler(e);
		}
		#endregion

		#region DockChildren
		/// <summary>
		/// Places visible items row by row in equal cells and wraps when the next cell would cross
		/// the right edge. A row wraps only once it holds an item (maxHeight &gt; 0), so a cell
		/// wider than the client area still takes a row of its own. Example, width 150, cells
		/// 70x77, spacing 1x8: items land at x 0 and 71; the third would end at 212, so it wraps to
		/// y 85.
		/// </summary>
		private Size PerformLeftRightToBottomLayout(Rectangle clientRect)
		{
			Point pos = clientRect.Location;
			int maxHeight = 0;
			Size itemSize = ItemSize;
			int visibleIndex = 0;
			int visibleChildIndex = 0;

			GCustomListViewItem item;

			foreach(GControl ctrl in GControls)
			{
				item = ctrl as GCustomListViewItem;
				if(item != null)
				{
					// cachedControlIndex counts every child control, item or not, while
					// cachedIndex counts only visible items and is -1 for hidden ones; both are
					// rewritten on every layout pass.
					item.cachedControlIndex = visibleChildIndex;
					if(item.VisibleCore)
					{
						item.cachedIndex = visibleIndex;

						int bLeft = pos.X;
						int bTop = pos.Y;
						int bWidth = itemSize.Width;
						int bHeight = itemSize.Height;

						if(maxHeight > 0 && pos.X + bWidth > clientRect.Right)
						{
							pos.X = clientRect.Left;
							bLeft = pos.X;
							pos.Y += maxHeight + iconSpacing.Height;
							bTop += maxHeight + iconSpacing.Height;

							maxHeight = 0;
						}
				
						ctrl.SetBoundsInternal(bLeft, bTop, itemSize.Width, itemSize.Height);
				
						pos.X += bWidth + iconSpacing.Width;
						maxHeight = Math.Max(bHeight, maxHeight);
						visibleIndex++;
					}
					else
					{
						item.cachedIndex = -1;
					}
				}
				visibleChildIndex++;
			}
			// The collection's stateDirty flag is cleared once every cachedIndex has been
			// rewritten.
			Items.stateDirty = false;
			// Width 0 gives no horizontal scroll range; the height runs to the bottom of the last
			// row, measured from the layout origin.
			return new Size(0, pos.Y - clientRect.Top + maxHeight);
		}

		/// <summary>
		/// Column-wise twin of the row layout: items go down a column and wrap to the next column
		/// when the next cell would cross the bottom edge, again only once the column holds an
		/// item. It returns only a width, so this grid scrolls horizontally.
		/// </summary>
		private Size PerformTopDownToRightLayout(Rectangle clientRect)
		{
			Point pos = new Point(clientRect.Left, clientRect.Top);
			int maxWidth = 0;
			Size itemSize = ItemSize;
			int visibleIndex = 0;
			int visibleChildIndex = 0;
			GCustomListViewItem item;

			foreach(GControl ctrl in GControls)
			{
				item = ctrl as GCustomListViewItem;
				if(item != null)
				{
					item.cachedControlIndex = visibleChildIndex;
					if(item.VisibleCore)
					{
						item.cachedIndex = visibleIndex;
						int bLeft = pos.X;
						int bTop = pos.Y;
						int bWidth = itemSize.Width;
						int bHeight = itemSize.Height;
						
						if (maxWidth > 0 && pos.Y + bHeight > clientRect.Bottom)
						{
							pos.Y = clientRect.Top;
							bTop = pos.Y;
							pos.X += maxWidth + iconSpacing.Width;
							bLeft += maxWidth + iconSpacing.Width;
							maxWidth = 0;
						}
				
						ctrl.SetBoundsInternal(bLeft, bTop, itemSize.Width, itemSize.Height);
				
						pos.Y += bHeight + iconSpacing.Height;
						maxWidth = Math.Max(bWidth, maxWidth);
						visibleIndex++;
					}
					else
					{
						item.cachedIndex = -1;
					}
				}
				visibleChildIndex++;
			}
			Items.stateDirty = false;
			return new Size(pos.X - clientRect.Left + maxWidth, 0);
		}

		/// <summary>
		/// LargeIcon docking lays the grid inside the padded client area. When AutoSize is off, it
		/// hands the layout's extent to AutoScrollMinSize so the scroll range covers every line.
		/// With virtual scrolling off, the layout origin is shifted by the scroll position, so
		/// child positions include the offset; in virtual mode items are laid out unshifted.
		/// Alignments other than Top and Left place nothing and give an empty scroll size.
		/// </summary>
		private void DockIconControls()
		{
			Rectangle rect = ClientRectangle;
			rect.X += Padding.Left;
			rect.Y += Padding.Top;
			rect.Width -= Padding.Horizontal;
			rect.Height -= Padding.Vertical;
			
			Rectangle insets = rect;
			Point offs = Point.Empty;

			// If not virtual, the control locations
			// are dependend on the current AutoScrollPosition.
			if(!VirtualScroll)
			{
				offs = AutoScrollPosition;
				insets.Offset(-offs.X, -offs.Y);
			}

			// Which layoyt should be used?
			Size autoScrollSize;
			switch(alignment)
			{
				case ListViewAlignment.Top:
				autoScrollSize = PerformLeftRightToBottomLayout(insets);
				break;

				case ListViewAlignment.Left:
				autoScrollSize = PerformTopDownToRightLayout(insets);
				break;

				default:
				autoScrollSize = Size.Empty;
				break;
			}
				
			if(!AutoSize)
				AutoScrollMinSize = autoScrollSize;
		}
		#endregion

		#region GetPreferredSize
		/// <summary>
		/// Runs the same wrapping walk as PerformLeftRightToBottomLayout without moving any item,
		/// to measure the grid for a proposed area. pos.X ends past the last item of the final row,
		/// and one spacing step is taken back from each coordinate that moved, so the trailing gap
		/// is not counted.
		/// </summary>
		private Size GetLeftRightToBottomRange(Rectangle clientRect)
		{
			Point pos = clientRect.Location;
			int maxHeight = 0;
			Size itemSize = ItemSize;

			GCustomListViewItem item;

			foreach(GControl ctrl in GControls)
			{
				item = ctrl as GCustomListViewItem;
				if(item != null)
				{
					if(item.VisibleCore)
					{
						int bLeft = pos.X;
						int bTop = pos.Y;
						int bWidth = itemSize.Width;
						int bHeight = itemSize.Height;

						if(maxHeight > 0 && pos.X + bWidth > clientRect.Right)
						{
							pos.X = clientRect.Left;
							bLeft = pos.X;
							pos.Y += maxHeight + iconSpacing.Height;
							bTop += maxHeight + iconSpacing.Height;

							maxHeight = 0;
						}

						pos.X += bWidth + iconSpacing.Width;
						maxHeight = Math.Max(bHeight, maxHeight);
					}
				}
			}

			if(pos.X > clientRect.X)
				pos.X -= iconSpacing.Width;

			if(pos.Y > clientRect.Y)
				pos.Y -= iconSpacing.Height;

			return new Size(pos.X - clientRect.X, pos.Y - clientRect.Y + maxHeight);
		}

		/// <summary>
		/// Column-wise counterpart of the measurement above, mirroring PerformTopDownToRightLayout
		/// without moving items.
		/// </summary>
		private Size GetTopDownToRightRange(Rectangle clientRect)
		{
			Point pos = new Point(clientRect.Left, clientRect.Top);
			int maxWidth = 0;
			Size itemSize = ItemSize;

			GCustomListViewItem item;

			foreach(GControl ctrl in GControls)
			{
				item = ctrl as GCustomListViewItem;
				if(item != null)
				{
					if(item.VisibleCore)
					{
						int bLeft = pos.X;
						int bTop = pos.Y;
						int bWidth = itemSize.Width;
						int bHeight = itemSize.Height;
						
						if (maxWidth > 0 && pos.Y + bHeight > clientRect.Bottom)
						{
							pos.Y = clientRect.Top;
							bTop = pos.Y;
							pos.X += maxWidth + iconSpacing.Width;
							bLeft += maxWidth + iconSpacing.Width;
							maxWidth = 0;
						}
				
						pos.Y += bHeight + iconSpacing.Height;
						maxWidth = Math.Max(bWidth, maxWidth);
					}
				}
			}
			
			if(pos.X > clientRect.X)
				pos.X -= iconSpacing.Width;

			if(pos.Y > clientRect.Y)
				pos.Y -= iconSpacing.Height;
			
			return new Size(pos.X - clientRect.X + maxWidth, pos.Y - clientRect.Y);
		}

		/// <summary>
		/// SizeFromClientSize(Size.Empty) yields only the non-client overhead. Subtracting it and
		/// the padding from the proposed size gives the area the grid may fill, and the measured
		/// extent gets the same overhead added back. Example: 400 proposed, overhead 4 and padding
		/// 10 per side leave a 376-wide layout area.
		/// </summary>
		private Size GetLargeIconPreferredSize(Size proposedSize)
		{
			// This is to get the Border and Padding size
			// without working out that stuff manually.
			Size conclientSize = SizeFromClientSize(Size.Empty);

			Rectangle bounds = new Rectangle(0, 0, 
				proposedSize.Width - conclientSize.Width - Padding.Horizontal, 
				proposedSize.Height - conclientSize.Height - Padding.Vertical);

			Size range;

			switch(alignment)
			{
				case ListViewAlignment.Top:
				range = GetLeftRightToBottomRange(bounds);
				break;

				case ListViewAlignment.Left:
				range = GetTopDownToRightRange(bounds);
				break;

				default:
				range = PaddingClientRectangle.Size;
				break;
			}

			return new Size(
				range.Width + conclientSize.Width + Padding.Horizontal, 
				range.Height + conclientSize.Height + Padding.Vertical);
		}
		#endregion

		#region Large ImageList
		/// <summary>
		/// Property-store keys are created once per type; each instance keeps its own value under
		/// the key in Properties.
		/// </summary>
		private static readonly int KeyLargeImageList = GPropertyStore.CreateKey();

		/// <summary>
		/// Disposed handler: forgets an image list disposed while still attached and repaints.
		/// </summary>
		private void DetachLargeImageList(object sender, EventArgs e)
		{
			Properties.SetObject(KeyLargeImageList, null);
			Invalidate();
		}

		/// <summary>
		/// RecreateHandle handler: the image size feeds ItemSize, so the cached size is dropped and
		/// the grid re-laid.
		/// </summary>
		protected virtual void RecreateLargeImageListHandle(object sender, EventArgs e)
		{
			// Reset item size cache.
			ClearItemSizeCache();

			PerformDockLayout();
		}

		[DefaultValue(null), 
		Category("Behavior")]
		public ImageList LargeImageList
		{
			get
			{
				return (ImageList)Properties.GetObject(KeyLargeImageList);
			}
			set
			{
				// Handlers move from the old list to the new one; a newly built delegate over the
				// same method and target compares equal, so the removals match the earlier
				// additions. While disposing, relayout is skipped but the repaint request is still
				// made.
				ImageList old = LargeImageList;

				if(value != old)
				{
					EventHandler handler = new EventHandler(DetachLargeImageList);
					if(old != null)
					{
						old.Disposed -= handler;
						old.RecreateHandle -= new EventHandler(RecreateLargeImageListHandle);
					}
					Properties.SetObject(KeyLargeImageList, value);
					if (value != null)
					{
						value.Disposed += handler;
						value.RecreateHandle += new EventHandler(RecreateLargeImageListHandle); 
					}

					// Refresh large image list only if necessary
					if (!Disposing)
					{
						ClearItemSizeCache();
						PerformDockLayout();
					}

					Invalidate();
				}
			}
		}
		#endregion

		#region SmallImageList
		private static readonly int KeySmallImageList = GPropertyStore.CreateKey();
	
		private void DetachSmallImageList(object sender, EventArgs e)
		{
			Properties.SetObject(KeySmallImageList, null);
			Invalidate();
		}

		protected virtual void RecreateSmallImageListHandle(object sender, EventArgs e)
		{
			Invalidate();
		}

		[DefaultValue(null),
		Category("Behavior")]
		public ImageList SmallImageList
		{
			get
			{
				return (ImageList)Properties.GetObject(KeySmallImageList);
			}
			set
			{
				ImageList old = SmallImageList;

				if(value != old)
				{
					// The small list does not enter ItemSize, so its RecreateHandle handler only
					// repaints; the setter calls that handler directly unless the control is
					// disposing or disposed.
					EventHandler handler = new EventHandler(DetachSmallImageList);
					if(old != null)
					{
						old.Disposed -= handler;
						old.RecreateHandle -= new EventHandler(RecreateSmallImageListHandle);
					}
					Properties.SetObject(KeySmallImageList, value);
					if (value != null)
					{
						value.Disposed += handler;
						value.RecreateHandle += new EventHandler(RecreateSmallImageListHandle);
					}

					if (!Disposing && !IsDisposed)
					{
						RecreateSmallImageListHandle(value, EventArgs.Empty);
					}

					Invalidate();
				}
			}
		}

		/// <summary>
		/// Routes to the list that the current view uses: LargeImageList in LargeIcon,
		/// SmallImageList in Details. Setting it in an unlisted view does nothing.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false), 
		Category("Behavior")]
		public ImageList ImageList
		{
			get
			{
				switch(viewStyle)
				{
					case View.LargeIcon:
					return LargeImageList;
					
					case View.SmallIcon:
					case View.Details:
					case View.List:
					return SmallImageList;
					
					default:
					return null;
				}
			}
			set
			{
				switch(viewStyle)
				{
					case View.LargeIcon:
					LargeImageList = value;
					break;
					
					case View.SmallIcon:
					case View.Details:
					case View.List:
					SmallImageList = value;
					break;
				}
			}
		}
		#endregion

		#region StateImageList
		private static readonly int KeyStateImageList = GPropertyStore.CreateKey();
		
		private void DetachStateImageList(object sender, EventArgs e)
		{
			Properties.SetObject(KeyStateImageList, null);
			Invalidate();
		}
		
		[DefaultValue(null), 
		Category("Behavior")]
		public ImageList StateImageList
		{
			get
			{
				return (ImageList)Properties.GetObject(KeyStateImageList);
			}
			set
			{
				ImageList old = StateImageList;

				if(value != old)
				{
					// Only the Disposed event is tracked here; the state list takes no part in the
					// cell size, so a change just repaints.
					EventHandler handler = new EventHandler(DetachStateImageList);
					if(old != null)
					{
						old.Disposed -= handler;
					}
					Properties.SetObject(KeyStateImageList, value);
					if (value != null)
					{
						value.Disposed += handler;
					}
					Invalidate();
				}
			}
		}
		#endregion

		#region Item Spacing
		/// <summary>
		/// Gap between grid cells: Width between neighbours on a line, Height between rows. It
		/// forms part of the cell pitch used by every grid calculation and is rescaled in
		/// ScaleControl.
		/// </summary>
		private Size iconSpacing = new Size(1, 8);

		[DefaultValue(typeof(Size), "1, 8"),
		Category("Appearance")]
		public Size IconSpacing
		{
			get
			{
				return iconSpacing;
			}
			set
			{
				// Details layout ignores this spacing, so only LargeIcon view re-lays and
				// repaints. The size cache is left alone because ItemSize does not include
				// spacing.
				if(value != iconSpacing)
				{
					iconSpacing = value;

					if(View == View.LargeIcon)
					{
						PerformDockLayout();
						Invalidate();
					}
				}
			}
		}
		#endregion

		#region IconPadding
		private static readonly int KeyIconPadding = GPropertyStore.CreateKey();

		/// <summary>
		/// Cover margin around the icon in each cell, normally taken from the cover skin. The
		/// setter clears the size cache before PerformDockLayout, so the layout sees the new cell
		/// size.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false)]
		public Padding IconPadding
		{
			get
			{
				return Properties.GetPadding(KeyIconPadding, Padding.Empty);
			}
			set
			{
				if(value != IconPadding)
				{
					Properties.SetPadding(KeyIconPadding, value);
					
					// Invalidate the item size cache
					ClearItemSizeCache();

					// Relayout
					PerformDockLayout();
				}
			}
		}
		#endregion

		#region IconBorder and TextIconSpacing
		/// <summary>
		/// iconBorder is added on each side of the image in ItemSize, and textIconSpacing between
		/// the image area and the label; ScaleControl rescales both.
		/// </summary>
		internal int iconBorder = 3;
		internal int textIconSpacing = 3;
		#endregion

		#region TextOffset
		private static readonly int KeyTextOffset = GPropertyStore.CreateKey();

		/// <summary>
		/// Kept in the property store with Point.Empty as default; a change only repaints because
		/// the offset does not alter the cell size.
		/// </summary>
		[DefaultValue(typeof(Point), "0, 0"),
		Category("Behavior")]
		public Point TextOffset
		{
			get
			{
				return Properties.GetPoint(KeyTextOffset, Point.Empty);
			}
			set
			{
				if(value != TextOffset)
				{
					Properties.SetPoint(KeyTextOffset, value);
					Invalidate();
				}
			}
		}
		#endregion

		#region HideLabels
		/// <summary>
		/// Hidden labels remove the text lines from ItemSize, so in LargeIcon view the setter
		/// clears the cache and re-lays; in Details only the flag changes.
		/// </summary>
		[DefaultValue(false),
		Category("Behavior")]
		public bool HideLabels
		{
			get
			{
				return GetListViewStyle(CustomListViewStyles.HideLabels);
			}
			set
			{
				if(value != HideLabels)
				{
					SetListViewStyle(CustomListViewStyles.HideLabels, value);
				
					// Relayout
					if(View == View.LargeIcon)
					{
						// Invalidate the item size cache
						ClearItemSizeCache();

						PerformDockLayout();
						Invalidate();
					}
				}
			}
		}
		#endregion
		
		#region LabelWrap
		/// <summary>
		/// With wrapping on, ItemSize reserves LabelLines text lines instead of one.
		/// </summary>
		[DefaultValue(true),
		Category("Behavior")]
		public bool LabelWrap
		{
			get
			{
				return GetListViewStyle(CustomListViewStyles.LabelWrap);
			}
			set
			{
				if(value != LabelWrap)
				{
					SetListViewStyle(CustomListViewStyles.LabelWrap, value);
					
					// Relayout
					if(View == View.LargeIcon)
					{
						// Invalidate the item size cache
						ClearItemSizeCache();

						PerformDockLayout();
						Invalidate();
					}
				}
			}
		}
		#endregion

		#region LabelLines
		private static readonly int KeyLabelLines = GPropertyStore.CreateKey();

		/// <summary>
		/// Zero or negative values become 2, the default; a change in LargeIcon view resizes every
		/// cell.
		/// </summary>
		[DefaultValue(2),
		Category("Behavior")]
		public int LabelLines
		{
			get
			{
				return Properties.GetInteger(KeyLabelLines, 2);
			}
			set
			{
				if(value <= 0)
					value = 2;

				if(value != LabelLines)
				{
					Properties.SetInteger(KeyLabelLines, value);
					
					// Relayout
					if(View == View.LargeIcon)
					{
						// Invalidate the item size cache
						ClearItemSizeCache();

						PerformDockLayout();
						Invalidate();
					}
				}
			}
		}
		#endregion

		#region AlwaysShowCover
		/// <summary>
		/// Paint-only flag: repaints in LargeIcon view without touching layout.
		/// </summary>
		[DefaultValue(false),
		Category("Behavior")]
		public bool AlwaysShowCover
		{
			get
			{
				return GetListViewStyle(CustomListViewStyles.AlwaysShowCover);
			}
			set
			{
				if(value != AlwaysShowCover)
				{
					SetListViewStyle(CustomListViewStyles.AlwaysShowCover, value);

					// Relayout
					if(View == View.LargeIcon)
					{
						Invalidate();
					}
				}
			}
		}
		#endregion

		#region OutlineColor
		private static readonly int KeyOutlineColor = GPropertyStore.CreateKey();
		
		/// <summary>
		/// Silver is returned until a colour is stored; changes repaint only in LargeIcon view.
		/// </summary>
		[DefaultValue(typeof(Color), "Silver"),
		Category("Appearance"),
		Browsable(true)]
		public Color OutlineColor
		{
			get
			{
				return Properties.GetColor(KeyOutlineColor, Color.Silver);
			}
			set
			{
				if(value != OutlineColor)
				{
					Properties.SetColor(KeyOutlineColor, value);

					// Invalidate
					if(View == View.LargeIcon)
						Invalidate();
				}
			}
		}
		#endregion

		#region ItemSize
		/// <summary>
		/// Cell size shared by every item in the LargeIcon grid, computed once and kept until
		/// ClearItemSizeCache. It is the image size (32x32 without a large list) plus iconBorder on
		/// each side and IconPadding. Unless labels are hidden, it then adds one text line plus
		/// textIconSpacing, LabelLines - 1 more lines when wrapping, and 2 pixels. Example, no
		/// list, border 3, no padding, 13-pixel lines: 38x38, then 38 + 13 + 3 + 13 + 2 = 69 high
		/// for two lines.
		/// </summary>
		[Browsable(false)]
		public virtual Size ItemSize
		{
			get
			{
				// Use the cached value
				if(!itemSizeCache.IsEmpty)
					return itemSizeCache;
				
				// Get the image size of the large icon image list
				Size itemSize;
				
				ImageList imageList = LargeImageList;
				if (imageList != null)
				{
					itemSize = imageList.ImageSize;
				}
				else
				{
					itemSize = new Size(32, 32);
				}

				// Add Borders
				itemSize.Width += iconBorder * 2;
				itemSize.Height += iconBorder * 2;
				
				// Add the margin of the cover
				Padding padding = IconPadding;
				itemSize += padding.Size;

				if(!HideLabels)
				{
					// The size of one line of text
					Size textSize;
					
					// The sample string is measured with the renderer used for drawing (GDI+ or
					// GDI); its height sets the line height and its width the minimum cell width.
					if(UseCompatibleTextRendering)
						textSize = GPTextRenderer.MeasureText("OOOOOO", Font,
							ActualTextRenderingHint);
					else
						textSize = GDITextRenderer.MeasureText("OOOOOO", Font,
							ActualTextRenderingHint);

					// Max spacing between Text and Icon
					itemSize.Height += textSize.Height + textIconSpacing;

					if(LabelWrap)
					{
						itemSize.Height += textSize.Height * (LabelLines - 1);
					}

					// Max padding between Label bottom and control bottom
					itemSize.Height += 2;

					itemSize.Width = Math.Max(itemSize.Width, textSize.Width);
				}
				
				// Cache the value
				itemSizeCache = itemSize;
				
				return itemSize;
			}
		}
		#endregion

		#region Border
		/// <summary>
		/// Paint-only style flag; repaints only in LargeIcon view.
		/// </summary>
		[DefaultValue(false),
		Category("Behavior")]
		public bool BorderSelect
		{
			get
			{
				return GetListViewStyle(CustomListViewStyles.BorderSelect);
			}
			set
			{
				if(value != BorderSelect)
				{
					SetListViewStyle(CustomListViewStyles.BorderSelect, value);

					// Invalidate
					if(View == View.LargeIcon)
						Invalidate();
				}
			}
		}
		#endregion

		#region InsertMark
		/// <summary>
		/// ItemSize recomputes lazily on its next read; callers follow this with PerformDockLayout
		/// so items pick up the new size.
		/// </summary>
		protected void ClearItemSizeCache()
		{
			itemSizeCache = Size.Empty;
		}

		/// <summary>
		/// Turns the target item's rectangle into a thin band on one edge: for Left alignment a
		/// horizontal band at its top or bottom, otherwise a vertical band at its left or right,
		/// chosen by InsertMarkAfter. The band reaches 6 pixels before that edge and 4 after it.
		/// Example, Top alignment, item (71,0,70,77) with InsertMarkAfter: left = right = 141,
		/// giving 135 to 145. Out-of-range indices and empty item rectangles give Rectangle.Empty.
		/// </summary>
		private Rectangle IconInsertMarkRect
		{
			get
			{
				Rectangle result = Rectangle.Empty;
				int insertMarkIndex = InsertMarkIndex;
			
				if( insertMarkIndex >= 0 && insertMarkIndex < Items.Count )
				{
					result = GetItemRect(insertMarkIndex);
				
					if(!result.IsEmpty)
					{
						int left = result.Left;
						int top = result.Top;
						int right = result.Right;
						int bottom = result.Bottom;
					
						switch(Alignment)
						{
							case ListViewAlignment.Left:
							// In the before case, Bottom minus Height equals Top, so the band
							// collapses onto the item's top edge.
							if(this.InsertMarkAfter)
								top = result.Bottom;
							else
								bottom = result.Bottom - result.Height;
							top -= 6;
							bottom += 4;
							break;
						
							default:
							if(this.InsertMarkAfter)
								left = result.Right;
							else
								right = result.Right - result.Width;
							left -= 6;
							right += 4;
							break;
						}
					
						result = Rectangle.FromLTRB(left, top, right, bottom);
					}
				}
			
				return result;
			}
		}
		#endregion

		#region GetImageIndex
		/// <summary>
		/// Empty hook for derived lists; items reach it through RaiseGetImageIndex because it is
		/// protected.
		/// </summary>
		protected virtual void OnGetImageIndex(GCustomListViewItem item)
		{
		}

		internal void RaiseGetImageIndex(GCustomListViewItem item)
		{
			OnGetImageIndex(item);
		}
		#endregion

		#region CustomListView
		#region Designer
		/// <summary>
		/// Keys into the Events handler list, one shared object per event.
		/// </summary>
		private static readonly object EventColumnClick = new object();
		private static readonly object EventColumnWidthChanged = new object();
		#endregion
		
		#region - Construct -
		/// <summary>
		/// FullRowSelect and LabelWrap start on, matching their DefaultValue(true) attributes;
		/// every other style flag starts off.
		/// </summary>
		public GCustomListView()
		{
			// Default styles
			SetListViewStyle(CustomListViewStyles.FullRowSelect | CustomListViewStyles.LabelWrap, true);

			this.coverSkin = new GSmartSkinHelper(this);
			this.coverSkin.SkinChanged += new EventHandler(OnCoverSkinLoad);
		}
		#endregion

		#region Header
		#region - Fields -
		private GCustomListViewHeader header;
		private int headerHeight;
		#endregion

		#region - Construct -
		/// <summary>
		/// The header lives among the non-client controls, outside the scrolled item area, with
		/// ParentNotify off; AdjustClientRect later places it and shrinks the client rectangle
		/// below it.
		/// </summary>
		protected override void InitNCControls()
		{
			base.InitNCControls ();

			this.header = new GCustomListViewHeader();
			this.header.ParentNotify = false;
			this.NCGControls.Add(header);
		}
		#endregion

		#region - Methods -
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);
			if(this.header != null)
				this.header.Dispose();
		}
		#endregion
		#endregion

		#region Items
		/// <summary>
		/// Typed facade over the list box collection: each member forwards to the base and only
		/// narrows the item and owner types.
		/// </summary>
		public class GCustomListViewItemCollection : GCustomListBox.GListItemCollection
		{
			[Browsable(false)]
			public new GCustomListView Owner
			{
				get
				{
					return (GCustomListView)base.Owner;
				}
			}
			
			public int Add(GCustomListViewItem item)
			{
				return base.Add(item);
			}

			/// <summary>
			/// The convenience overloads build the item, add it and return the item rather than its
			/// index.
			/// </summary>
			public GCustomListViewItem Add(string text, int imageIndex)
			{
				GCustomListViewItem item = new GCustomListViewItem(text, imageIndex);
				Add(item);
				return item;
			}

			public GCustomListViewItem Add(string text, string imageKey)
			{
				GCustomListViewItem item = new GCustomListViewItem(text, imageKey);
				Add(item);
				return item;
			}

			public GCustomListViewItem Add(string text)
			{
				GCustomListViewItem item = new GCustomListViewItem(text);
				Add(item);
				return item;
			}

			public void Insert(int index, GCustomListViewItem item)
			{
				base.Insert(index, item);
			}

			public void Remove(GCustomListViewItem item)
			{
				base.Remove(item);
			}

			public bool Contains(GCustomListViewItem item)
			{
				return base.Contains(item);
			}

			public int IndexOf(GCustomListViewItem item)
			{
				return base.IndexOf(item);
			}

			public override void Clear()
			{
				base.Clear();
			}
		
			/// <summary>
			/// The getter casts, so an element that is not a GCustomListViewItem throws
			/// InvalidCastException.
			/// </summary>
			public new GCustomListViewItem this[int index]
			{
				get
				{
					return (GCustomListViewItem)base[index];
				}
				set
				{
					base[index] = value;
				}
			}
		
			public GCustomListViewItemCollection(GCustomListView owner) : base(owner)
			{
			}
		}

		/// <summary>
		/// Factory called by the base list box, which lets the Items property cast base.Items to
		/// this type.
		/// </summary>
		protected override GCustomListBox.GListItemCollection CreateItemCollection()
		{
			return new GCustomListViewItemCollection(this);
		}
		#endregion
		
		#region ListViewStyles
		/// <summary>
		/// Bit flags held in the styles field; each public boolean property reads and writes one
		/// bit.
		/// </summary>
		[Flags]
		private enum CustomListViewStyles
		{
			FullRowSelect = 0x0001,
			BorderSelect = 0x0002,
			FullHorizontalLines = 0x0004,
			FullVerticalLines = 0x0008,
			HideLabels = 0x0010,
			LabelWrap = 0x0020,
			AlwaysShowCover = 0x0040
		}
		
		private CustomListViewStyles styles;

		/// <summary>
		/// Sets or clears the given bits without disturbing the others.
		/// </summary>
		private void SetListViewStyle(CustomListViewStyles flag, bool value) 
		{
			styles = value ? styles | flag : styles & ~flag;
		}

		/// <summary>
		/// True only when every bit of flag is set, so a combined flag asks for all of them.
		/// </summary>
		private bool GetListViewStyle(CustomListViewStyles flag) 
		{
			return (styles & flag) == flag;
		}
		#endregion
		
		#region Size
		/// <summary>
		/// When the header's Style is not None, reserves a band at the top of the client rectangle:
		/// the header is placed inside the border and horizontal padding, HeaderHeight tall, and
		/// the rectangle passed on starts below it. Example: border 2, padding 5, width 300 put the
		/// header at x + 7, 300 - 4 - 10 = 286 wide. With Style None the header is hidden and the
		/// rectangle left unchanged.
		/// </summary>
		protected override void AdjustClientRect(ref Rectangle rect)
		{
			if(this.header != null)
			{
				if(this.header.Style != ColumnHeaderStyle.None)
				{
					Size border = Size.Empty;
					if(this.BorderStyle != BorderStyle.None)
						border = BorderSize;

					int height = HeaderHeight;
					
					header.SetBounds(
						rect.X + border.Width + Padding.Left, rect.Y + border.Height,
						rect.Width - border.Width * 2 - Padding.Horizontal, height);

					header.Show();

					rect.Y += height;
					rect.Height -= height;
				}
				else
				{
					header.Hide();
				}
			}
			base.AdjustClientRect(ref rect);
		}
		#endregion
		#endregion

		#region Header
		#region - Fields -
		internal short contentBorder = 4;
		internal short iconTextSpacing = 3;
		internal short idealCheckWidth = 14;
		internal short idealCheckHeight = 14;
		#endregion

		#region - Methods -
		/// <summary>
		/// Designer Reset/ShouldSerialize pair: a height of 0 means automatic and is not
		/// serialized.
		/// </summary>
		private void ResetHeaderHeight()
		{
			this.headerHeight = 0;
		}

		private bool ShouldSerializeHeaderHeight()
		{
			return this.headerHeight > 0;
		}
		#endregion

		#region - Properties -
		/// <summary>
		/// The header's item collection doubles as the column list used for sub-item layout and
		/// vertical grid lines.
		/// </summary>
		[Category("Behavior"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public GHeader.GHeaderItemCollection Columns
		{
			get
			{
				return this.header.Items;
			}
		}

		[Category("Behavior"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public new GCustomListViewItemCollection Items
		{
			get
			{
				return (GCustomListViewItemCollection)base.Items;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
		Browsable(false),
		Category("Header")]
		public GHeader Header
		{
			get
			{
				return this.header;
			}
		}

		/// <summary>
		/// Zero means the header's PreferredHeight is used; any positive value overrides it. The
		/// setter re-runs AdjustClientRect, so the header band and client area resize together.
		/// </summary>
		[Category("Behavior")]
		public int HeaderHeight
		{
			get
			{
				if(this.headerHeight > 0)
					return this.headerHeight;

				return this.header.PreferredHeight;
			}
			set
			{
				if(value != this.headerHeight)
				{
					this.headerHeight = value;
					AdjustClientRect();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Stored on the header itself; a change re-runs AdjustClientRect, which shows or hides the
		/// header band.
		/// </summary>
		[Category("Behavior"),
		DefaultValue(ColumnHeaderStyle.Clickable)]
		public ColumnHeaderStyle HeaderStyle
		{
			get
			{
				return this.header.Style;
			}
			set
			{
				if(value != this.header.Style)
				{
					this.header.Style = value;
					AdjustClientRect();
				}
			}
		}

		[DefaultValue("Header"),
		Browsable(true),
		Category("DORLAVIO"),
		Editor(typeof(SkinNameTypeEditor), typeof(UITypeEditor))]
		public string HeaderSkin
		{
			get
			{
				return this.header.SkinName;
			}
			set
			{
				this.header.SkinName = value;
			}
		}

		[DefaultValue(true),
		Category("Behavior")]
		public bool AllowColumnResize
		{
			get
			{
				return this.header.ItemResizable;
			}
			set
			{
				this.header.ItemResizable = value;
			}
		}
		#endregion
		#endregion

		#region Protected Methods
		#region DockControls
		/// <summary>
		/// Only Details and LargeIcon have layouts here, and the View setter admits no other view.
		/// </summary>
		protected override void DockControls()
		{
			switch(viewStyle)
			{
				case View.Details:
				DockDetailsControls();
				break;

				case View.LargeIcon:
				DockIconControls();
				break;
			}
		}
		#endregion

		#region GetPreferredSize
		/// <summary>
		/// Only LargeIcon measures its own grid; Details uses the base list box measurement.
		/// </summary>
		protected override Size GetPreferredSizeCore(Size proposedSize)
		{
			switch(viewStyle)
			{
				case View.LargeIcon:
				return GetLargeIconPreferredSize(proposedSize);

				default:
				return base.GetPreferredSizeCore(proposedSize);
			}
		}
		#endregion
		
		#region SyncScrollBars
		/// <summary>
		/// Gives the header the same horizontal range as the rows: its preferred width, plus the
		/// vertical scroll bar width when one is shown. OnScroll then keeps the two horizontal
		/// offsets equal.
		/// </summary>
		protected override void SyncScrollBars(bool autoScroll)
		{
			base.SyncScrollBars(autoScroll);

			if(header != null && header.VisibleCore)
			{
				Size top = new Size(header.PreferredWidth, 0);
				if(VScroll)
					top.Width += VerticalScroll.Width;
				header.AutoScrollMinSize = top;
			}
		}
		#endregion

		#region PaintBackground
		/// <summary>
		/// Sub-item bounds are refreshed just before an item paints, so column changes cost nothing
		/// for items that are never painted.
		/// </summary>
		protected override void OnPrePaintItem(GCustomListItem item, SkinPaintEventArgs e)
		{
			UpdateItemColumnsWidth((GCustomListViewItem)item, e);
			base.OnPrePaintItem(item, e);
		}
		#endregion

		#region PaintForeground
		/// <summary>
		/// Grid lines are drawn over the painted items, in Details view only.
		/// </summary>
		protected override void OnAfterPaintControls(DORLAVIO.Forms.SkinPaintEventArgs e)
		{
			if(viewStyle == View.Details)
				PaintGridLines(e);

			base.OnAfterPaintControls(e);
		}
		#endregion

		#region PaintZebras
		/// <summary>
		/// LargeIcon view paints no zebra stripes.
		/// </summary>
		protected override void PaintZebras(DORLAVIO.Forms.SkinPaintEventArgs e)
		{
			if(viewStyle == View.Details)
				base.PaintZebras (e);
		}
		#endregion
		#endregion
		
		#region Colum Width
		/// <summary>
		/// Generation counter for column widths. Each item stores the value it was last laid out
		/// with, and a mismatch makes UpdateItemColumnsWidth recompute its sub-items. Starts at -1
		/// and is bumped by DoColumnWidthChanged.
		/// </summary>
		private int columnVersion = -1;

		/// <summary>
		/// Lays sub-items side by side under the columns. Each takes the item's client rectangle
		/// cut to its column width, and the next starts where it ended, so columns 100 and 80 wide
		/// put sub-items at x 0 and 100. Sub-items past the column count are left untouched.
		/// layoutSuspendCount is raised meanwhile so sub-item bounds do not trigger item layout,
		/// and the version is stored even if an exception escapes. Outside Details the sub-items
		/// are hidden instead.
		/// </summary>
		protected void UpdateItemColumnsWidth(GCustomListViewItem item, SkinPaintEventArgs args)
		{
			if(viewStyle == View.Details)
			{
				if(item.columnVersion != columnVersion)
				{
					item.layoutSuspendCount++; // suspend item's layout logic

					try
					{
						Rectangle b = item.ClientRectangle;
						int columnCount = Columns.Count;

						for(int i = 0; i < item.SubItems.Count; i++)
						{
							if(i == columnCount)
								break;

							GCustomListViewSubItem subitem = item.SubItems[i];
							GHeader.GHeaderItem headerItem = Columns[i];
							
							int width = headerItem.Width;
							b.Width = width;
							subitem.Bounds = b;
							// The next column starts after the width the sub-item actually took,
							// which its Bounds setter may have changed.
							width = subitem.Width;
							b.Offset(width, 0);
							
							subitem.headerItem = headerItem;
						}
					}
					finally
					{
						item.layoutSuspendCount--; // resume item's layout logic
						item.columnVersion = this.columnVersion;
					}
				}
			}
			else
			{
				item.HideDetailsSubItems();
			}
		}

		/// <summary>
		/// Bumping the version marks every item's sub-item layout as stale at once. With AutoScroll
		/// off, the horizontal scroll range follows the header's preferred width and the height is
		/// kept.
		/// </summary>
		internal void DoColumnWidthChanged()
		{
			columnVersion++;

			if(!AutoScroll)
			{
				Size size = new Size(header.PreferredWidth, AutoScrollMinSize.Height);
				AutoScrollMinSize = size;
			}

			Invalidate();
		}

		/// <summary>
		/// Raises the handlers stored in Events; the header forwards its width and click
		/// notifications here and to OnColumnClick.
		/// </summary>
		protected virtual void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
		{
			ColumnWidthChangedEventHandler handler = (ColumnWidthChangedEventHandler)Events[EventColumnWidthChanged];
			if (handler != null) handler(this, e);
		}

		protected virtual void OnColumnClick(ColumnClickEventArgs e)
		{
			ColumnClickEventHandler handler = (ColumnClickEventHandler)Events[EventColumnClick];
			if (handler != null) handler(this, e);
		}

		/// <summary>
		/// Horizontal scrolling of the rows is copied to the header so column titles stay over
		/// their columns.
		/// </summary>
		protected override void OnScroll(ScrollEventArgs se)
		{
			if(se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
				header.AutoScrollPosition = new Point(AutoScrollPosition.X, 0);

			base.OnScroll (se);
		}
		#endregion

		#region Layout
		/// <summary>
		/// Padding moves the header band, so the client rectangle is recomputed.
		/// </summary>
		protected override void OnPaddingChanged(EventArgs e)
		{
			base.OnPaddingChanged (e);
			AdjustClientRect();
		}

		/// <summary>
		/// Rescales the pixel measures kept in this class: spacings, text offset, icon border, icon
		/// padding and any explicit header height. Math.Round rounds halves to even, so factor 1.5
		/// turns an icon spacing of 1x8 into 2x12 and textIconSpacing 3 into 4 (from 4.5).
		/// iconSpacing and iconBorder are written directly, skipping relayout; the IconPadding
		/// setter at the end re-lays only if the scaled padding differs.
		/// </summary>
		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl (factor, specified);

			// TextIconSpacing
			textIconSpacing = (int)Math.Round(textIconSpacing * factor.Height);

			// TextOffset
			Point textOffset = TextOffset;
			textOffset.X = (int)Math.Round(textOffset.X * factor.Width);
			textOffset.Y = (int)Math.Round(textOffset.Y * factor.Height);
			TextOffset = textOffset;

			// IconSpacing
			iconSpacing.Width = (int)Math.Round(iconSpacing.Width * factor.Width);
			iconSpacing.Height = (int)Math.Round(iconSpacing.Height * factor.Height);

			// Invalidate ItemSize
			ClearItemSizeCache();
			
			// HeaderHeight
			if(headerHeight > 0)
				HeaderHeight = (int)Math.Round(headerHeight * factor.Height);

			// IconBorder
			iconBorder = (int)Math.Round(iconBorder * factor.Width);

			// IconPadding
			Padding iconPadding = IconPadding;
			int padLeft = (int)Math.Round(iconPadding.Left * factor.Width);
			int padTop = (int)Math.Round(iconPadding.Top * factor.Height);
			int padRight = (int)Math.Round(iconPadding.Right * factor.Width);
			int padBottom = (int)Math.Round(iconPadding.Bottom * factor.Height);
			IconPadding = new Padding(padLeft, padTop, padRight, padBottom);
		}

		/// <summary>
		/// Line height is part of ItemSize, so LargeIcon view drops the cache and re-lays the grid.
		/// </summary>
		protected override void OnFontChanged(EventArgs e)
		{
			base.OnFontChanged (e);

			// Invalidate ItemSize
			if(View == View.LargeIcon)
			{
				ClearItemSizeCache();
				PerformDockLayout();
			}
		}
		#endregion

		#region IndexFromPoint
		/// <summary>
		/// LargeIcon uses the grid lasso and Details the base behaviour; the overrides below repeat
		/// this View switch.
		/// </summary>
		public override void SelectByRect(Rectangle rect)
		{
			if(View == View.LargeIcon)
			{
				SelectIconByRect(rect);
			}
			else
			{
				base.SelectByRect (rect);
			}
		}

		public override int FindNearestIndex(SearchDirectionHint dir, Point pt)
		{
			if(View == View.LargeIcon)
			{
				return FindNearestIconIndex(dir, pt);
			}
			else
			{
				return base.FindNearestIndex (dir, pt);
			}
		}
		#endregion

		#region GetVisibleRange
		public override bool GetVisibleRange(out int startIndex, out int endIndex)
		{
			if(View == View.LargeIcon)
				return GetVisibleIconRange(out startIndex, out endIndex);
			else
				return base.GetVisibleRange (out startIndex, out endIndex);
		}

		protected override int GetTopIndex()
		{
			if(View == View.LargeIcon)
				return GetTopIconIndex();
			else
				return base.GetTopIndex ();
		}

		public override int IndexFromPoint(Point pt)
		{
			if(View == View.LargeIcon)
				return IconIndexFromPoint(pt);
			else
				return base.IndexFromPoint (pt);
		}
		#endregion

		#region InsertMark
		protected override void OnPaintInsertMark(SkinPaintEventArgs e)
		{
			if(View == View.LargeIcon)
				OnPaintIconInsertMark(e);
			else
				base.OnPaintInsertMark (e);
		}

		/// <summary>
		/// horz is true except for Left alignment and is passed with the band to DrawInsertMark;
		/// nothing is drawn when the band misses the clip rectangle.
		/// </summary>
		private void OnPaintIconInsertMark(SkinPaintEventArgs e)
		{
			Rectangle insertMarkRect = this.InsertMarkRect;

			if(!insertMarkRect.IsEmpty)
			{
				if(e.ClipRectangle.IntersectsWith(insertMarkRect))
				{
					bool horz = true;

					switch(Alignment)
					{
						case ListViewAlignment.Left:
						horz = false;
						break;
					}

					GControlPaint.DrawInsertMark(e, insertMarkRect, horz, InsertMarkColor);
				}
			}
		}

		#region InsertMark (Using InsertMarkIndex and InsertMarkAfter)
		[Browsable(false)]
		public override Rectangle InsertMarkRect
		{
			get
			{
				if(View == View.LargeIcon)
					return IconInsertMarkRect;
				else
					return base.InsertMarkRect;
			}
		}
		#endregion
		#endregion

		#region OnOptimizedMouseWheel
		/// <summary>
		/// At run time in LargeIcon view both scroll optimisations report off, while the stored
		/// value stays, so returning to Details restores it; design mode keeps them on.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never),
		Browsable(false)]
		protected override bool OptimizeScroll
		{
			get
			{
				return base.OptimizeScroll && (View != View.LargeIcon || this.DesignMode);
			}
			set
			{
				base.OptimizeScroll = value;
			}
		}

		public override bool LineScroll
		{
			get
			{
				return base.LineScroll && (View != View.LargeIcon || this.DesignMode);
			}
			set
			{
				base.LineScroll = value;
			}
		}
		#endregion

		#region Designer
		#region - Fields -
		/// <summary>
		/// Backing fields for View and Alignment; their setters restrict them to LargeIcon or
		/// Details and to Top or Left.
		/// </summary>
		private View viewStyle = View.Details;
		private ListViewAlignment alignment = ListViewAlignment.Top;

		private static readonly object EventViewChanged = new object();
		#endregion

		#region - Methods -
		protected virtual void OnViewChanged(EventArgs e)
		{
			EventHandler handler = (EventHandler)Events[EventViewChanged];
			if (handler != null) handler(this, e);
		}
		#endregion

		#region - Properties -
		[DefaultValue(View.Details), 
		Category("Behavior")]
		public View View
		{
			get
			{
				return this.viewStyle;
			}
			// Values other than LargeIcon and Details are ignored. The top index is read before
			// switching and restored with EnsureTopVisible after ResumeLayout. topIndexDirty is
			// set so PaintGridLines skips drawing until the top index is recomputed. The scroll
			// position is reset and the cell cache cleared. The finally block raises ViewChanged
			// and resumes layout even if a step throws.
			set
			{
				if(value != View.LargeIcon && value != View.Details)
					value = this.viewStyle;

				if(value != this.viewStyle)
				{
					int topIndex = TopIndex;
					this.viewStyle = value;
					
					SuspendLayout();
					try
					{
						switch(this.viewStyle)
						{
							case View.Details:
							// Details rows stack top to bottom, so the base alignment is forced to
							// Top there and the previous base alignment is kept in SaveAlignment.
							SaveAlignment = base.Alignment;
							base.alignment = GListBoxAlignment.Top;
							break;

							default:
							SaveAlignment = base.Alignment;
							base.alignment = SaveAlignment;
							break;
						}

						topItemLocation = Point.Empty;
						topIndexDirty = true;

						// reset item size
						ClearItemSizeCache();

						AutoScrollPosition = Point.Empty;
					}
					finally
					{
						OnViewChanged(EventArgs.Empty);
						ResumeLayout(true);
						EnsureTopVisible(topIndex);
					}
				}
			}
		}
	
		[DefaultValue(ListViewAlignment.Top),
		Category("Behavior")]
		public ListViewAlignment Alignment
		{
			get
			{
				return this.alignment;
			}
			// Only Top and Left are accepted; other values keep the current one. The choice is
			// mirrored into the base list box alignment before the grid is re-laid.
			set
			{
				if(value != ListViewAlignment.Left && value != ListViewAlignment.Top)
					value = this.alignment;

				if(value != this.alignment)
				{
					this.alignment = value;

					switch(value)
					{
						case ListViewAlignment.Default:
						case ListViewAlignment.Top:
						base.Alignment = GListBoxAlignment.Top;
						break;

						case ListViewAlignment.Left:
						base.Alignment = GListBoxAlignment.Left;
						break;
					}

					PerformDockLayout();
				}
			}
		}
		#endregion
		#endregion

		#region Events
		/// <summary>
		/// Handlers live in the component's Events list under the static keys and are invoked by
		/// the matching On methods.
		/// </summary>
		public event ColumnClickEventHandler ColumnClick
		{
			add
			{
				this.Events.AddHandler(EventColumnClick, value);
			}
			remove
			{
				this.Events.RemoveHandler(EventColumnClick, value);
			}
		}

		public event ColumnWidthChangedEventHandler ColumnWidthChanged
		{
			add
			{
				this.Events.AddHandler(EventColumnWidthChanged, value);
			}
			remove
			{
				this.Events.RemoveHandler(EventColumnWidthChanged, value);
			}
		}

		[Category("Property Changed")]
		public event EventHandler ViewChanged
		{
			add
			{
				this.Events.AddHandler(EventViewChanged, value);
			}
			remove
			{
				this.Events.RemoveHandler(EventViewChanged, value);
			}
		}
		#endregion

		#region Dock Controls
		/// <summary>
		/// Stacks visible items as rows from the top of the padded client area. Row width is the
		/// header's preferred width, widened to the client width when FullRowSelect is on and the
		/// header is narrower. Rows use FixedItemSize when it is positive, otherwise each item's
		/// own Height. With AutoScroll off, AutoScrollMinSize becomes header width by content
		/// height; adding offs.Y back undoes the scroll shift, so three 20-pixel rows give 60 at
		/// any scroll offset.
		/// </summary>
		protected void DockDetailsControls()
		{
			Rectangle clientRect = PaddingClientRectangle;
			Rectangle insets = clientRect;
			Point offs = Point.Empty;

			// If not virtual, the control locations
			// are dependend on the current AutoScrollPosition.
			if(!VirtualScroll)
			{
				offs = AutoScrollPosition;
				insets.Offset(-offs.X, -offs.Y);
			}

			int maxWidth = 0;
			if(header != null)
			{
				maxWidth = header.PreferredWidth;

				if(FullRowSelect && maxWidth < clientRect.Width)
					insets.Width = clientRect.Width;
				else
					insets.Width = maxWidth;
			}
			
			int fixedItemSize = FixedItemSize;

			int posY = insets.Top;

			int index = 0;
			int visibleChildIndex = 0;

			GCustomListViewItem item;
			
			if(fixedItemSize > 0)
			{
				foreach(GControl ctrl in GControls)
				{
					item = ctrl as GCustomListViewItem;
					if(item != null)
					{
						// Index bookkeeping matches the icon layouts: cachedControlIndex counts
						// every child, cachedIndex only visible items, with -1 for hidden ones.
						item.cachedControlIndex = visibleChildIndex;

						if(item.VisibleCore)
						{
							item.cachedIndex = index;
							item.SetBoundsInternal(insets.X, posY, insets.Width, fixedItemSize);
							posY += fixedItemSize;
							index++;
						}
						else
						{
							item.cachedIndex = -1;
						}
					}
					visibleChildIndex++;
				}
			}
			else
			{
				foreach(GControl ctrl in GControls)
				{
					item = ctrl as GCustomListViewItem;
					if(item != null)
					{
						item.cachedControlIndex = visibleChildIndex;

						if(item.VisibleCore)
						{
							item.cachedIndex = index;
							item.SetBoundsInternal(insets.X, posY, insets.Width, item.Height);
							posY += item.Height;
							index++;
						}
						else
						{
							item.cachedIndex = -1;
						}
					}
					visibleChildIndex++;
				}
			}

			if(!AutoScroll)
				AutoScrollMinSize = new Size(maxWidth, posY + offs.Y - clientRect.Top);
		}

		#region - Selection -
		[DefaultValue(true),
		Category("Behavior")]
		public bool FullRowSelect
		{
			get
			{
				return GetListViewStyle (CustomListViewStyles.FullRowSelect);
			}
			set
			{
				if(value != FullRowSelect)
				{
					SetListViewStyle(CustomListViewStyles.FullRowSelect, value);
					Invalidate ();
				}
			}
		}

		/// <summary>
		/// In Details without full-row selection the fill width is the whole display rectangle
		/// instead of the base value.
		/// </summary>
		protected override int FillWidth
		{
			get
			{
				if(viewStyle == View.Details && !FullRowSelect)
					return DisplayRectangle.Width;

				return base.FillWidth;
			}
		}
		#endregion

		#region - Grid Lines -
		/// <summary>
		/// Grid line mode and colour for Details view; a colour with alpha 0 draws nothing.
		/// </summary>
		private ListViewGridLines gridLines;
		private Color gridLinesColor = SystemColors.Control;
				
		[DefaultValue(ListViewGridLines.None), 
		Category("Appearance")]
        public ListViewGridLines GridLines
        {
            get { return gridLines; }
            set 
			{
				if (value != gridLines)
				{
					gridLines = value;
					Invalidate();
				}
			}
        }

		/// <summary>
		/// Kept for old designer code and never serialized; it reads true only when both full-line
		/// flags are set.
		/// </summary>
		[Browsable(false),
		DefaultValue(false)]
		[Obsolete("Please use FullHorizontalLines instead.")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool FullGridLines
		{
			get
			{
				return FullHorizontalLines && FullVerticalLines;
			}
			set
			{
				if(value)
				{
					FullHorizontalLines = true;
					FullVerticalLines = true;
				}
				else
				{
					FullVerticalLines = true;
					FullHorizontalLines = false;
				}
			}
		}

		/// <summary>
		/// Horizontal lines continue below the last item using FixedItemSize steps; a change
		/// repaints only while horizontal lines are shown.
		/// </summary>
		[DefaultValue(false),
		Category("Appearance")]
		public bool FullHorizontalLines
		{
			get
			{
				return GetListViewStyle (CustomListViewStyles.FullHorizontalLines);
			}
			set
			{
				if(value != FullHorizontalLines)
				{
					SetListViewStyle(CustomListViewStyles.FullHorizontalLines, value);
					if(HorizontalLines)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// Vertical lines reach at least the client bottom instead of stopping at the last row
		/// line; a change repaints only while vertical lines are shown.
		/// </summary>
		[DefaultValue(false),
		Category("Appearance")]
		public bool FullVerticalLines
		{
			get
			{
				return GetListViewStyle (CustomListViewStyles.FullVerticalLines);
			}
			set
			{
				if(value != FullVerticalLines)
				{
					SetListViewStyle(CustomListViewStyles.FullVerticalLines, value);
					if(VerticalLines)
						Invalidate();
				}
			}
		}

		/// <summary>
		/// True for GridLines Horizontal or Both; VerticalLines below is the same test for Vertical
		/// or Both.
		/// </summary>
		[Browsable(false)]
		protected internal bool HorizontalLines
		{
			get
			{
				return ((gridLines == ListViewGridLines.Horizontal) || (gridLines == ListViewGridLines.Both));
			}
		}

		[Browsable(false)]
		protected internal bool VerticalLines
		{
			get
			{
				return ((gridLines == ListViewGridLines.Vertical) || (gridLines == ListViewGridLines.Both));
			}
		}

		/// <summary>
		/// Forwarded to the header; when on, PaintGridLines leaves out the divider after the last
		/// column.
		/// </summary>
		[DefaultValue(false),
		Category("Behavior")]
		public bool FullLastColumnWidth
		{
			get
			{
				return header.FullLastColumnWidth;
			}
			set
			{
				if (value != header.FullLastColumnWidth)
				{
					header.FullLastColumnWidth = value;
					Invalidate();
				}
			}
		}

		[DefaultValue(typeof(Color), "Control"), 
		Category("Appearance")]
		public Color GridLinesColor
		{
			get
			{
				return gridLinesColor;
			}
			set
			{
				if (value != gridLinesColor)
				{
					gridLinesColor = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Draws the Details grid lines from the stored top item position. It does nothing while
		/// topIndexDirty is set, because topItemLocation could be stale. An opaque colour without
		/// transparent rendering uses a GDI WindowsPen; any other case uses a GDI+ Pen. DrawLine
		/// receives both, with one of them null.
		/// </summary>
		private void PaintGridLines(SkinPaintEventArgs e)
		{
			if(topIndexDirty)
				return;

			if (gridLines != ListViewGridLines.None && gridLinesColor.A > 0)
			{
				int iFirstItemIndex = this.TopIndex;

				Rectangle rect = this.PaddingClientRectangle;
				Rectangle clip = this.ClientRectangle;
				Point offs = this.AutoScrollPosition;
				// first.X is the content's left edge after scrolling and first.Y the top of the
				// first visible row; its width is unused.
				Rectangle first = new Rectangle(rect.Left - offs.X, topItemLocation.Y, 0, rect.Height);
				
				WindowsPen pen = null;
				Pen drawingPen = null;
				if(gridLinesColor.A == 255 && !e.RenderTransparency)
				{
					pen = new WindowsPen(e.DC, WindowsPenStyle.Solid, 1, gridLinesColor);
				}
				else
				{
					drawingPen = new Pen(gridLinesColor, 1);
				}
				
				int iBottom = 0;

				if (HorizontalLines)
				{
					int iLeft = first.X - 1;
					// Lines span the content width from AutoScrollMinSize, widened to the client's
					// right edge with full-row selection, then cut to the clip.
					int iRight = iLeft + AutoScrollMinSize.Width;
					if (FullRowSelect)
					{
						iRight = Math.Max(iRight, rect.Right - 1);
					}

					if (iLeft < clip.X) iLeft = clip.X;
					if (iRight > clip.Right) iRight = clip.Right;

					int iTop = first.Y - 1;

					int itemCount = Items.Count;
					bool fullHorizontalLines = FullHorizontalLines;
					if ( itemCount > 0 || fullHorizontalLines )
					{
						// A line above the first row is drawn only at the very top of the list,
						// and only when Padding.Top is positive.
						if (this.TopIndex == 0)
						{
							if (Padding.Top > 0)
							{
								Point pt1 = new Point(iLeft, iTop);
								Point pt2 = new Point(iRight, iTop);
								GControlPaint.DrawLine(e, pen, drawingPen, pt1, pt2);
							}
						}
					}

					// With FullHorizontalLines the loop runs past the items, using FixedItemSize
					// as the row height until the clip bottom, and stops at once if that height is
					// not positive.
					int lastIndex = fullHorizontalLines ? int.MaxValue : itemCount;
					for (int i = this.TopIndex; i < lastIndex; i++)
					{
						int height = (i < itemCount) ? GetItemHeight(i) : FixedItemSize;
						if (height <= 0) break;
					
						iTop += height;
						if (iTop > clip.Bottom) break;

						Point pt1 = new Point(iLeft, iTop);
						Point pt2 = new Point(iRight, iTop);
						if (iTop >= clip.Top && iTop <= clip.Bottom)
						{
							GControlPaint.DrawLine(e, pen, drawingPen, pt1, pt2);
							// iBottom remembers the last line drawn, so the vertical lines can end
							// there.
							iBottom = iTop;
						}
					}
				}

				if (VerticalLines)
				{
					int iLeft = first.X - 1;
					int iTop = first.Y - 1;
					if (iTop < clip.Y) iTop = clip.Y;
				
					int iBottom2;
					// Vertical line length: with a vertical scroll bar, to the end of the scrolled
					// content; with FullVerticalLines, at least to the client bottom; otherwise no
					// further than the last horizontal line. The result is always cut to the clip
					// bottom.
					if (VScroll) {
						iBottom2 = rect.Y + (AutoScrollMinSize.Height - offs.Y);
					}
					else if (FullVerticalLines)
					{
						iBottom2 = Math.Max(iBottom, rect.Bottom - 1);
					}
					else
					{
						iBottom2 = Math.Min(iBottom, rect.Bottom - 1);
					}

					if (iBottom2 > clip.Bottom) iBottom2 = clip.Bottom;

					Point pt1 = new Point(iLeft, iTop);
					Point pt2 = new Point(iLeft, iBottom2);

					if(iLeft >= clip.Left && iLeft <= clip.Right)
						GControlPaint.DrawLine(e, pen, drawingPen, pt1, pt2);

					// A divider is drawn at the running right edge of each column;
					// FullLastColumnWidth drops the last one.
					int columnCount = Columns.Count;
					if (FullLastColumnWidth)
						columnCount -= 1;

					for (int i = 0; i < columnCount; i++)
					{
						GHeader.GHeaderItem item = Columns[i];

						iLeft += item.Width;
						pt1 = new Point(iLeft, iTop);
						pt2 = new Point(iLeft, iBottom2);
						if(iLeft >= clip.Left && iLeft <= clip.Right)
							GControlPaint.DrawLine(e, pen, drawingPen, pt1, pt2);
					}
				}
				
				if(drawingPen != null)
					drawingPen.Dispose();

				if(pen != null)
					pen.Dispose();
			}
		}
		#endregion
		#endregion

		#region Nested Types
		/// <summary>
		/// Header held in the list's non-client area; it passes its layout, click and width events
		/// on to the owning list.
		/// </summary>
		[ToolboxItem(false)]
		public class GCustomListViewHeader : GHeader
		{
			public GCustomListViewHeader()
			{
			}

			public GCustomListView ListView
			{
				get
				{
					return (GCustomListView)Parent;
				}
			}

			/// <summary>
			/// Any header layout counts as a column width change for the list, unless
			/// layoutSuspendCount is above one.
			/// </summary>
			protected override void OnLayout(GLayoutEventArgs e)
			{
				base.OnLayout(e);

				if(ListView != null && layoutSuspendCount <= 1)
					ListView.DoColumnWidthChanged();
			}

			protected override void OnFontChanged(EventArgs e)
			{
				base.OnFontChanged(e);

				// The parent recomputes the header band and client area after a font change.
				if(parent != null)
					parent.AdjustClientRect();
			}

			protected override void OnItemClick(ColumnClickEventArgs e)
			{
				base.OnItemClick(e);

				if(ListView != null)
					ListView.OnColumnClick(e);
			}

			protected override void OnItemWidthChanged(ColumnWidthChangedEventArgs e)
			{
				base.OnItemWidthChanged(e);

				if(ListView != null)
					ListView.OnColumnWidthChanged(e);
			}

			/// <summary>
			/// Empty override: wheel input over the header skips the base handler.
			/// </summary>
			protected override void OnMouseWheelHandler(HandledMouseEventArgs e)
			{
			}
		}

		/// <summary>
		/// Orders items by the text of one sub-item column, ascending or descending.
		/// </summary>
		public class GCustomListViewItemComparer : IComparer
		{
			private GCustomListView listView;
			private int columnIndex;
			private int asc;

			public GCustomListViewItemComparer(GCustomListView listView, int columnIndex, bool asc)
			{
				this.listView = listView;
				this.columnIndex = columnIndex;
				// Stored as +1 or -1 so it can multiply the string comparison result.
				this.asc = asc ? 1 : -1;
			}

			/// <summary>
			/// Null items sort first in both directions. An item with no sub-item at columnIndex
			/// compares as null text, which string.Compare puts before any string. Equal texts fall
			/// back to the current visible index while the collection's indices are up to date,
			/// which keeps the sort stable: indices 3 and 5 give -2, so the earlier item stays
			/// first.
			/// </summary>
			public int Compare(object x, object y)
			{
				if(x == null)
				{
					if(y == null)
						return 0;

					return -1;
				}

				if(y == null)
					return 1;

				GCustomListViewItem itemX = (GCustomListViewItem)x;
				GCustomListViewItem itemY = (GCustomListViewItem)y;

				string textX = null;
				string textY = null;

				if(columnIndex < itemX.SubItemCount)
					textX = itemX.SubItems[columnIndex].Text;

				if(columnIndex < itemY.SubItemCount)
					textY = itemY.SubItems[columnIndex].Text;

				int result = string.Compare(textX, textY) * asc;

				// Keep the current order of equal items
				if(result == 0 && !listView.Items.indexDirty)
					result = itemX.cachedIndex - itemY.cachedIndex;

				return result;
			}
		}
		#endregion
	}
}
