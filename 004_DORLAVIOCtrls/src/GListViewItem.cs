/*
 * Models one row of a GListView as a plain object holding its text, per-column cells, colours,
 * font, image reference and state bits, and paints that row when the list view calls InvokePaint.
 * The list view attaches the item with Host, which records the owner and position, and detaches it
 * with UnHost. While attached, the appearance setters call the owner's Invalidate so the list
 * repaints. Cells are GListViewSubItem objects in a GListViewSubItemCollection whose entry 0 backs
 * the item's Text. Each cell falls back to the item's colour and font, which in turn fall back to
 * the list view's.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A row of a <see cref="GListView"/>: a plain object in the list's items (not a control), with
    /// its text as sub-item 0 and one further sub-item per column. The list view paints it through
    /// InvokePaint: the row's fill, check box and image, then one cell per column.
    /// </summary>
    public class GListViewItem : IDisposable
    {
        private GListView listView;
        /// <summary>
        /// Position given by Host; it is -1 while the item is in no list view, and being internal
        /// it can be read from elsewhere in the assembly.
        /// </summary>
        internal int cachedIndex = -1;
        /// <summary>
        /// Bit set read and written only through GetState and SetState; what each bit means comes
        /// from the masks the callers pass.
        /// </summary>
        private int state;
        private readonly GListViewSubItemCollection subItems;
        /// <summary>
        /// Holds either an index or a key; InvokePaint hands it the list's current ImageList before
        /// asking for ActualIndex.
        /// </summary>
        private readonly ImageListIndexer imageIndexer = new ImageListIndexer();
        /// <summary>
        /// Color.Empty in these two fields means the item sets no colour of its own.
        /// </summary>
        private Color foreColor = Color.Empty;
        private Color backColor = Color.Empty;
        private Font font;
        private bool enabled = true;
        private string toolTip;

        /// <summary>
        /// Every item starts with one empty sub-item, so subItems[0] exists for Text before any
        /// text is set; the Add's repaint does nothing because no list view is attached yet.
        /// </summary>
        public GListViewItem()
        {
            subItems = new GListViewSubItemCollection(this);
            subItems.Add(string.Empty);
        }

        public GListViewItem(string text) : this()
        {
            Text = text;
        }

        public GListViewItem(string text, int imageIndex) : this(text)
        {
            // Written to the indexer directly, since a new item has no list view to invalidate.
            imageIndexer.Index = imageIndex;
        }

        public GListViewItem(string text, string imageKey) : this(text)
        {
            imageIndexer.Key = imageKey;
        }

        /// <summary>
        /// The list view that holds the item, null while it is in none.
        /// </summary>
        public GListView ListView
        {
            get { return listView; }
        }

        public string Text
        {
            get { return subItems[0].Text; }
            set { subItems[0].Text = value; }
        }

        /// <summary>
        /// The item's text colour; empty means the list view's.
        /// </summary>
        public Color ForeColor
        {
            get
            {
                if (!foreColor.IsEmpty)
                {
                    return foreColor;
                }
                // Without a list view the system window text colour is used.
                return listView != null ? listView.ForeColor : SystemColors.WindowText;
            }
            set
            {
                foreColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The item's fill; empty (the default) leaves the list's background.
        /// </summary>
        public Color BackColor
        {
            // Returns the stored value without fallback, so Empty reaches InvokePaint, which skips
            // the item's own fill because Empty has alpha 0.
            get { return backColor; }
            set
            {
                backColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The item's font; null means the list view's.
        /// </summary>
        public Font Font
        {
            get
            {
                if (font != null)
                {
                    return font;
                }
                return listView != null ? listView.Font : Control.DefaultFont;
            }
            set
            {
                font = value;
                Invalidate();
            }
        }

        /// <summary>
        /// A disabled item is painted greyed.
        /// </summary>
        public bool Enabled
        {
            get { return enabled; }
            set
            {
                enabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Only stored; setting it causes no repaint.
        /// </summary>
        public string ToolTip
        {
            get { return toolTip; }
            set { toolTip = value; }
        }

        public int ImageIndex
        {
            get { return imageIndexer.Index; }
            set
            {
                imageIndexer.Index = value;
                Invalidate();
            }
        }

        public string ImageKey
        {
            get { return imageIndexer.Key; }
            set
            {
                imageIndexer.Key = value;
                Invalidate();
            }
        }

        public GListViewSubItemCollection SubItems
        {
            get { return subItems; }
        }

        public int SubItemCount
        {
            get { return subItems.Count; }
        }

        /// <summary>
        /// The list keeps its state bits (selected, checked …) in the item too; see GListBox's
        /// item states.
        /// </summary>
        internal bool GetState(int stateMask)
        {
            // True only when every bit of the mask is set: state 0b0101 with mask 0b0110 gives
            // false, and a mask of 0 always gives true.
            return (state & stateMask) == stateMask;
        }

        /// <summary>
        /// Sets or clears all bits of the mask together and keeps the rest: clearing mask 0b0010
        /// from 0b0111 gives 0b0101.
        /// </summary>
        internal void SetState(int stateMask, bool value)
        {
            if (value)
            {
                state |= stateMask;
            }
            else
            {
                state &= ~stateMask;
            }
        }

        internal void Host(GListView listView, int index)
        {
            this.listView = listView;
            cachedIndex = index;
        }

        /// <summary>
        /// Resets the owner to null and cachedIndex to -1, so later setters stop invalidating any
        /// list view.
        /// </summary>
        internal void UnHost(int index)
        {
            listView = null;
            cachedIndex = -1;
        }

        /// <summary>
        /// Only drops the reference to the list view; the sub-items and font stay as they are.
        /// </summary>
        public void Dispose()
        {
            listView = null;
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// Repaints the whole list view, not just this row's bounds, and does nothing while the
        /// item is unhosted.
        /// </summary>
        private void Invalidate()
        {
            if (listView != null)
            {
                listView.Invalidate();
            }
        }

        /// <summary>
        /// Paints the row: the selection (or hot, or the item's own) fill, the check box and the
        /// image, then each column's cell. A cell is offered to the list view's DrawSubItem
        /// handlers when the list is owner drawn; otherwise, or when a handler sets DrawDefault,
        /// it gets its background and its text. The focus rectangle comes last.
        /// </summary>
        internal void InvokePaint(SkinDrawListViewItemEventArgs e)
        {
            // An unhosted item has nowhere to paint, so it returns before drawing anything.
            GListView lv = listView;
            if (lv == null)
            {
                return;
            }
            Rectangle bounds = e.Bounds;
            ListViewItemStates itemState = e.State;
            // Hot wins over selected only when the list defines a hotlight back colour; otherwise
            // a hot row is judged by its other states.
            bool hot = (itemState & ListViewItemStates.Hot) == ListViewItemStates.Hot && !lv.HotlightBackColor.IsEmpty;
            // A selected row shows as selected only if the list allows selection and, when
            // HotHideSelection is on, no row is hot (HotLightIndex below 0).
            bool selected = !hot && (itemState & ListViewItemStates.Selected) == ListViewItemStates.Selected
                && lv.SelectionMode != SelectionMode.None && !(lv.HotHideSelection && lv.HotLightIndex >= 0);
            // Stays Empty for a plain enabled row, which later lets each cell use its own default
            // drawing.
            Color textColor = Color.Empty;
            if (hot)
            {
                GControlPaint.PaintBackColor(e.Args, bounds, lv.HotlightBackColor);
                textColor = lv.HotlightForeColor;
            }
            else if (selected)
            {
                GControlPaint.PaintBackColor(e.Args, bounds, lv.ActualHighlightBackColor);
                textColor = lv.ActualHighlightForeColor;
            }
            else if (backColor.A > 0)
            {
                GControlPaint.PaintBackColor(e.Args, bounds, backColor);
            }
            // Grey text overrides any hot or selected text colour, but the fill already painted
            // above is kept.
            if (!enabled)
            {
                textColor = SystemColors.GrayText;
            }

            if (lv.CheckBoxes)
            {
                // Checked adds the Checked flag, and checked plus indeterminate adds Inactive as
                // well; an unchecked row stays Normal even if the Indeterminate bit is set.
                ButtonState checkState = ButtonState.Normal;
                if ((itemState & ListViewItemStates.Checked) == ListViewItemStates.Checked)
                {
                    checkState |= ButtonState.Checked;
                    if ((itemState & ListViewItemStates.Indeterminate) == ListViewItemStates.Indeterminate)
                    {
                        checkState |= ButtonState.Inactive;
                    }
                }
                // The box is drawn hot only when the row is hot and the pointer is inside the box,
                // and drawn pressed only when it is also hot.
                bool checkHot = (itemState & ListViewItemStates.Hot) == ListViewItemStates.Hot && lv.MouseInCheckBox;
                lv.DrawCheckBox(e.Args, lv.GetCheckBoxRect(bounds), checkState, lv.Enabled && enabled, checkHot, checkHot && lv.Pressed);
            }

            ImageList imageList = lv.ImageList;
            if (imageList != null)
            {
                // The indexer gets the current list on every paint, so a key is resolved against
                // whatever ImageList the list view holds now.
                imageIndexer.ImageList = imageList;
                int index = imageIndexer.ActualIndex;
                // Indexes outside the list's images draw no image.
                if (index >= 0 && index < imageList.Images.Count)
                {
                    Rectangle iconRect = lv.GetItemClientPortionRect(bounds, ItemBoundsPortion.Icon);
                    e.Graphics.DrawImage(imageList.Images[index], iconRect);
                }
            }

            Rectangle labelRect = lv.GetItemClientPortionRect(bounds, ItemBoundsPortion.Label);
            // Cells are laid side by side from the row's left edge, each as wide as its column
            // header.
            int left = bounds.X;
            for (int column = 0; column < lv.Columns.Count; column++)
            {
                GHeader.GHeaderItem header = lv.Columns[column];
                Rectangle cell = new Rectangle(left, bounds.Y, header.Width, bounds.Height);
                left += header.Width;
                if (column == 0)
                {
                    // The first cell starts after the check box and the image.
                    cell.Width = cell.Right - labelRect.X;
                    // Example: a header of width 100 at X 0 with the label starting at 40 gives a
                    // cell from 40 to 100, width 60; the width must be computed before X moves,
                    // because Right depends on X.
                    cell.X = labelRect.X;
                }
                // Columns with no matching sub-item, and cells squeezed to zero or negative width,
                // are skipped; left has already moved past them, so later columns keep their
                // positions.
                if (column >= subItems.Count || cell.Width <= 0)
                {
                    continue;
                }
                SkinDrawListViewSubItemEventArgs se = new SkinDrawListViewSubItemEventArgs(e.Args, cell, this,
                    subItems[column], e.ItemIndex, column, header, itemState);
                // In any draw mode other than Normal the DrawSubItem handlers decide, and they
                // must set DrawDefault to get the standard painting.
                if (lv.DrawMode != DrawMode.Normal)
                {
                    lv.InvokeDrawSubItem(se);
                }
                else
                {
                    se.DrawDefault = true;
                }
                if (se.DrawDefault)
                {
                    // With no state colour, the cell paints its own background and text. Otherwise
                    // the row fill painted above stays, and only the text is drawn in the state
                    // colour.
                    if (textColor.IsEmpty)
                    {
                        se.DrawBackground();
                        se.DrawText();
                    }
                    else
                    {
                        DrawCellText(se, cell, textColor);
                    }
                }
            }
            // Drawn after the cells so it lies on top of them.
            if (lv.Focused && lv.ShowFocusCues)
            {
                e.DrawFocusRectangle();
            }
        }

        /// <summary>
        /// A cell's text in the row's state colour (selected, hot or disabled), placed as
        /// SkinDrawListViewSubItemEventArgs.DrawText places it.
        /// </summary>
        private void DrawCellText(SkinDrawListViewSubItemEventArgs se, Rectangle cell, Color color)
        {
            // Narrows the cell by 4 pixels on the left: a cell at X 40 with width 60 becomes X 44
            // with width 56.
            const int padding = 4;
            cell.X += padding;
            cell.Width -= padding;
            // Compatible rendering draws through Graphics; otherwise the text goes through
            // WinGraphics, and the args are then marked with NeedFixAlpha.
            if (listView.UseCompatibleTextRendering)
            {
                GPTextRenderer.DrawText(se.Graphics, se.SubItem.Text, se.SubItem.Font, cell, color, se.TextFormatFlags);
            }
            else
            {
                GDITextRenderer.DrawText(se.WinGraphics, se.SubItem.Text, se.SubItem.Font, cell, color, se.TextFormatFlags);
                se.Args.NeedFixAlpha = true;
            }
        }

        /// <summary>
        /// A cell of the row: its text, and its own colours and font (empty or null: the item's).
        /// </summary>
        public class GListViewSubItem
        {
            /// <summary>
            /// Set by the collection's Add; while null, the getters below return the cell's own
            /// values unchanged.
            /// </summary>
            private GListViewItem owner;
            private string text = string.Empty;
            private Color foreColor = Color.Empty;
            private Color backColor = Color.Empty;
            private Font font;

            public GListViewSubItem()
            {
            }

            public GListViewSubItem(string text)
            {
                // Null text becomes empty here and in the setter, so Text and ToString never
                // return null.
                this.text = text ?? string.Empty;
            }

            internal GListViewItem Owner
            {
                get { return owner; }
                set { owner = value; }
            }

            public string Text
            {
                get { return text; }
                set
                {
                    text = value ?? string.Empty;
                    if (owner != null)
                    {
                        owner.Invalidate();
                    }
                }
            }

            public Color ForeColor
            {
                get
                {
                    // Falls back to the item's ForeColor, which itself falls back to the list view
                    // and then to the system colour.
                    if (foreColor.IsEmpty && owner != null)
                    {
                        return owner.ForeColor;
                    }
                    return foreColor;
                }
                // Unlike Text, the colour and font setters here do not repaint the list.
                set { foreColor = value; }
            }

            public Color BackColor
            {
                get
                {
                    // Falls back to the item's stored BackColor, which may itself be Empty.
                    if (backColor.IsEmpty && owner != null)
                    {
                        return owner.BackColor;
                    }
                    return backColor;
                }
                set { backColor = value; }
            }

            public Font Font
            {
                get
                {
                    if (font == null && owner != null)
                    {
                        return owner.Font;
                    }
                    return font;
                }
                set { font = value; }
            }

            public override string ToString()
            {
                return text;
            }
        }

        /// <summary>
        /// The cells of an item, sub-item 0 being the item's own text.
        /// </summary>
        public class GListViewSubItemCollection : IEnumerable
        {
            private readonly GListViewItem owner;
            /// <summary>
            /// Untyped ArrayList; the indexer casts each entry back to GListViewSubItem.
            /// </summary>
            private readonly ArrayList list = new ArrayList();

            internal GListViewSubItemCollection(GListViewItem owner)
            {
                this.owner = owner;
            }

            public int Count
            {
                get { return list.Count; }
            }

            public GListViewSubItem this[int index]
            {
                get { return (GListViewSubItem)list[index]; }
            }

            public GListViewSubItem Add(string text)
            {
                return Add(new GListViewSubItem(text));
            }

            /// <summary>
            /// Claims the cell for this item, appends it and repaints. A cell added to two items is
            /// owned by the last one it was added to.
            /// </summary>
            public GListViewSubItem Add(GListViewSubItem item)
            {
                item.Owner = owner;
                list.Add(item);
                owner.Invalidate();
                return item;
            }

            /// <summary>
            /// Enumerates the cells in order, sub-item 0 first.
            /// </summary>
            public IEnumerator GetEnumerator()
            {
                return list.GetEnumerator();
            }
        }
    }
}
