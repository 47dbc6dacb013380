/*
 * Implements a skinned list-view control on top of a list box: a column header control sits above
 * the rows, and the list shrinks its client rectangle to make room for it. Items live in a typed
 * collection that caches each item's position. The add, remove and reorder hooks mark that cache
 * dirty, and it is rebuilt only on IndexOf or just before a sort. The default sort comparer uses
 * those cached positions to keep rows with equal text in order. Painting runs in layers: the base
 * paints items, each item paints itself with list-view state flags, and grid lines are drawn over
 * them from header column widths and row heights. Header clicks and width changes pass through the
 * nested header class into the list view's own events, and tooltips show a cell's full text when
 * it is too wide for its column.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    [System.ComponentModel.Designer("DORLAVIO.Ctrls.Design.GListViewDesigner, DORLAVIO.Ctrls.Design")]
    [System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.ListView))]
    public class GListView : GListBox
    {
        #region Private Fields

        /// <summary>
        /// Left inset in pixels from a row's edge to its first content (checkbox, icon or label).
        /// ScaleControl multiplies it by the vertical scale factor and rounds it back into a short.
        /// </summary>
        private short contentBorder = 4;
        /// <summary>
        /// Gap in pixels between the checkbox, the icon and the label. It is scaled and rounded the
        /// same way as contentBorder.
        /// </summary>
        private short iconTextSpacing = 2;

        #endregion

        /// <summary>
        /// Created in InitNCControls rather than in the constructor, so members that can run before
        /// that point, such as AdjustClientRect and SyncScrollBars, test it for null first.
        /// </summary>
        private GListViewHeader header;

        private ImageList imageList;
        private ImageList stateImageList;
        /// <summary>
        /// An explicit header height. Zero means HeaderHeight falls back to the header's preferred
        /// height, and only a positive value is serialized by the designer.
        /// </summary>
        private int headerHeight;

        private ListViewGridLines gridLines = ListViewGridLines.None;
        /// <summary>
        /// Bit set of ListViewStyles flags. It is read and written only through GetListViewStyle
        /// and SetListViewStyle.
        /// </summary>
        private ListViewStyles styles;

        /// <summary>
        /// Column under the mouse within the hot row, kept by OnMouseMoveHandler. It equals
        /// Columns.Count when the pointer is to the right of every column.
        /// </summary>
        private short hotColumn;
        #region Public Constructors

        /// <summary>
        /// Initializes an instance of <see cref="GListView"/> class.
        /// </summary>
        public GListView()
        {
            // Turns the FullRowSelect bit on so the initial state matches that property's
            // DefaultValue(true).
            SetListViewStyle(ListViewStyles.FullRowSelect,true);
        }

        #endregion


        #region Protected Methods

        /// <summary>
        /// Builds the header and adds it to NCGControls after whatever the base class registers
        /// there; header is null until this runs.
        /// </summary>
        protected override void InitNCControls()
        {
            base.InitNCControls();

            this.header = new GListViewHeader();
            this.header.ParentNotify = false;

            this.NCGControls.Add(this.header);
        }

        /// <summary>
        /// The header is disposed only when disposing is true and it was actually created.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing && this.header != null )
            {
                this.header.Dispose();
            }
        }

        /// <summary>
        /// Makes the base item store a GListViewItemCollection; the Items property and the
        /// index-cache logic cast to that type and depend on it.
        /// </summary>
        protected override GListBox.ObjectCollection CreateItemCollection()
        {
            return new GListViewItemCollection(this);
        }

        /// <summary>
        /// Sets or clears the flag bits without touching the others. For example, with styles = 3,
        /// clearing FullRowSelect (1) gives 3 &amp; ~1 = 2.
        /// </summary>
        void SetListViewStyle(ListViewStyles flag,bool value)
        {
            this.styles = value ? this.styles | flag : this.styles & ~flag;
        }

        /// <summary>
        /// True only when every bit of flag is set, so passing a combined mask asks whether all of
        /// its bits are on.
        /// </summary>
        bool GetListViewStyle(ListViewStyles flag)
        {
            return (this.styles & flag) == flag;
        }


        /// <summary>
        /// Places the header across the top, inside the border and the horizontal padding, and
        /// removes its height from rect before the base adjusts the rest. Example: rect
        /// (0,0,200,150), a 2x2 border, 3 px left and right padding and a header height of 20 put
        /// the header at (5,2,190,20) and leave rect.Y = 20 and Height = 130.
        /// </summary>
        protected override void AdjustClientRect(ref Rectangle rect)
        {
            if (this.header != null )
            {
                ColumnHeaderStyle style = this.header.Style;
                if ( style!= ColumnHeaderStyle.None)
                {
                    Size nonClientSize = Size.Empty;
                    if (this.BorderStyle != System.Windows.Forms.BorderStyle.None)
                    {
                        nonClientSize = this.BorderSize;
                    }

                    // Uses the HeaderHeight property, which is either the explicit height or the
                    // header's preferred height.
                    int heightDelta = this.HeaderHeight;
                    this.header.SetBounds(rect.X + nonClientSize.Width + this.Padding.Left,
                        rect.Y + nonClientSize.Height,
                        rect.Width - nonClientSize.Width * 2 - this.Padding.Horizontal,
                        heightDelta);
                    this.header.Show();
                    rect.Y += heightDelta;
                    rect.Height -= heightDelta;
                }
                else
                {
                    // With Style set to None the header is hidden and rect keeps its full height.
                    this.header.Hide();
                }
            }

            base.AdjustClientRect(ref rect);
        }


        void ResetHeaderHeight()
        {
            this.headerHeight = 0;
        }

        bool ShouldSerializeHeaderHeight()
        {
            return this.headerHeight > 0;
        }

        #endregion


        #region Public Methods


        /// <summary>
        /// IndexFromPoint returns a negative index when no row is under the point, and that case
        /// yields null.
        /// </summary>
        public GListViewItem GetItemAt(Point pt)
        {
            int index = this.IndexFromPoint(pt);
            if (index >= 0)
            {
                return this.Items[index];
            }

            return null;
        }

        public GListViewItem GetItemAt(int x, int y)
        {
            return this.GetItemAt(new Point(x, y));
        }

        /// <summary>
        /// Splits a row rectangle into portions. Icon and Label both start past contentBorder and,
        /// when CheckBoxes is on, past the checkbox width plus spacing. Example: row x=10, width
        /// 200, height 20, border 4, checkbox 13, spacing 2 and a 16x16 image put the icon at x=29
        /// with y centred 2 px down. The label then starts at 47 and is 163 wide.
        /// </summary>
        public virtual Rectangle GetItemClientPortionRect(Rectangle itemRect, ItemBoundsPortion portion)
        {
            switch (portion)
            {
                case ItemBoundsPortion.Entire:
                    return itemRect;

                case ItemBoundsPortion.Icon:
                    int left = itemRect.X + this.contentBorder;
                    if (this.CheckBoxes)
                    {
                        left += this.idealCheckSize.Width + this.iconTextSpacing;
                    }

                    if (this.imageList != null)
                    {
                        Size imageSize = this.imageList.ImageSize;
                        Rectangle imageRect =
                            new Rectangle(left,
                                          itemRect.Y + (itemRect.Height - imageSize.Height)/2,
                                          imageSize.Width,
                                          imageSize.Height);
                        return imageRect;
                    }
                    // Without an image list the Icon portion is empty, while Label still starts
                    // right after the checkbox.
                    return Rectangle.Empty;

                case ItemBoundsPortion.Label:
                    left = itemRect.X + this.contentBorder;
                    if (this.CheckBoxes)
                    {
                        left += this.idealCheckSize.Width + this.iconTextSpacing;
                    }

                    if (this.imageList != null)
                    {
                        left += this.imageList.ImageSize.Width + this.iconTextSpacing;
                    }

                    // The width runs to the row's right edge, so it equals itemRect.Right minus
                    // left.
                    Rectangle rect = new Rectangle(left,
                                                   itemRect.Y,
                                                   itemRect.Width + itemRect.X - left,
                                                   itemRect.Height);
                    return rect;

                // ItemOnly returns the whole row just like Entire, and any other value falls
                // through to the final return with the same result.
                case ItemBoundsPortion.ItemOnly:
                    return itemRect;
            }

            return itemRect;
        }

        /// <summary>
        /// A negative index gives Rectangle.Empty; otherwise the row comes from GetItemRect and is
        /// split by the overridable GetItemClientPortionRect.
        /// </summary>
        public Rectangle GetItemPortionRect(int index, ItemBoundsPortion portion)
        {
            if (index >= 0)
            {
                Rectangle itemRect = this.GetItemRect(index);
                return this.GetItemClientPortionRect(itemRect, portion);
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// Centres the checkbox vertically, contentBorder pixels in from the row's left edge. It
        /// returns Empty when CheckBoxes is off, so callers can test IsEmpty.
        /// </summary>
        public override Rectangle GetCheckBoxRect(Rectangle itemRect)
        {
            int x = itemRect.Left + this.contentBorder;
            if (this.CheckBoxes)
            {
                Rectangle rect =
                    new Rectangle(x,
                        itemRect.Y + (itemRect.Height - this.idealCheckSize.Height)/2,
                        this.idealCheckSize.Width,
                        this.idealCheckSize.Height);
                return rect;
            }

            return Rectangle.Empty;
        }

        public override Rectangle GetItemCheckBoxRect(int index)
        {
            if (index >= 0)
            {
                Rectangle itemRect = this.GetItemRect(index);
                return this.GetCheckBoxRect(itemRect);
            }

            return Rectangle.Empty;
        }

        /// <summary>
        /// State is read from the item object rather than from base bookkeeping, which makes the
        /// item the source of truth for queries.
        /// </summary>
        protected override bool GetItemState(int index, int stateMask)
        {
            GListViewItem item = this.Items[index];
            return item.GetState(stateMask);
        }

        /// <summary>
        /// The base is updated first, and the item then records the same change, so GetItemState,
        /// which reads the item, agrees with the base.
        /// </summary>
        protected override void SetItemState(int index, int stateMask, bool value)
        {
            base.SetItemState(index, stateMask, value);

            GListViewItem item = this.Items[index];
            item.SetState(stateMask, value);
        }

        /// <summary>
        /// Keeps the base height but takes the width from the header's total column width, so
        /// horizontal scrolling follows the columns.
        /// </summary>
        protected override Size CalcExtent()
        {
            Size size = base.CalcExtent();
            size.Width = this.header.PreferredWidth;
            return size;
        }

        /// <summary>
        /// After the base syncs its scroll bars, the header's scroll range is set to the total
        /// column width plus the vertical scroll bar width when that bar is visible. This lets the
        /// header scroll as far as the rows, whose view that bar narrows.
        /// </summary>
        protected override void SyncScrollBars(bool autoScroll)
        {
            base.SyncScrollBars(autoScroll);
            if (this.header != null )
            {
                Size size = new Size(this.header.PreferredWidth, 0);
                if (this.VScroll)
                {
                    size.Width += this.VerticalScroll.Width;
                }

                this.header.AutoScrollMinSize = size;
            }
        }

        /// <summary>
        /// When AutoScroll is off, the horizontal scroll extent is reset to the new total column
        /// width and the height is kept. The control then repaints, because cell and grid-line
        /// positions depend on widths, and finally raises ColumnWidthChanged.
        /// </summary>
        protected virtual void OnColumnWidthChanged(ColumnWidthChangedEventArgs e)
        {
            if (!this.AutoScroll )
            {
                Size size =
                    new Size(this.header.PreferredWidth,
                        this.AutoScrollMinSize.Height);
                this.AutoScrollMinSize = size;
            }
            this.Invalidate();

            var eh = (ColumnWidthChangedEventHandler)this.Events[EventColumnWidthChanged];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected virtual void OnColumnClick(ColumnClickEventArgs e)
        {
            var eh = (ColumnClickEventHandler)this.Events[EventColumnClick];
            if (eh != null )
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Copies the horizontal scroll position to the header before the base raises Scroll, so
        /// the columns stay aligned with the cells.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                this.header.AutoScrollPosition = new Point(this.AutoScrollPosition.X, 0);
            }
            base.OnScroll(se);
        }
        #endregion

        /// <summary>
        /// Keys into the Events handler list; static, so every instance shares the same key
        /// objects.
        /// </summary>
        private static readonly object EventColumnClick = new object();
        private static readonly object EventColumnWidthChanged = new object();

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

        /// <summary>
        /// A header subclass that forwards its clicks and width changes to the GListView that hosts
        /// it.
        /// </summary>
        [ToolboxItem(false)]
        public class GListViewHeader:GHeader
        {
            /// <summary>
            /// A new font changes the header's preferred height, so the parent lays out its client
            /// area again to move the rows.
            /// </summary>
            protected override void OnFontChanged(EventArgs e)
            {    
                base.OnFontChanged(e);
                if (this.parent != null )
                {
                    this.parent.AdjustClientRect();
                }
            }

            /// <summary>
            /// The base header handling runs first; the list view's ColumnClick is raised only when
            /// the header is hosted.
            /// </summary>
            protected override void OnItemClick(ColumnClickEventArgs e)
            {
                base.OnItemClick(e);
                if (this.ListView != null )
                {
                    this.ListView.OnColumnClick(e);
                }
            }

            protected override void OnItemWidthChanged(ColumnWidthChangedEventArgs e)
            {
                base.OnItemWidthChanged(e);
                if (this.ListView != null)
                {
                    this.ListView.OnColumnWidthChanged(e);
                }
            }

            /// <summary>
            /// Overriding with an empty body means the header does nothing with mouse wheel input.
            /// </summary>
            protected override void OnMouseWheelHandler(HandledMouseEventArgs e)
            {
            }

            /// <summary>
            /// Returns null when the header has no parent; a parent of another control type would
            /// make the cast throw.
            /// </summary>
            public GListView ListView
            {
                get
                {
                    return (GListView)this.Parent;
                }
            }
        }

        /// <summary>
        /// Encapsulates a collection of <see cref="GListViewItem"/>.
        /// </summary>
        public class GListViewItemCollection : ObjectCollection
        {
            /// <summary>
            /// True when some item's cachedIndex may no longer match its position. The owner's add,
            /// remove and reorder hooks set it, and FixCachedIndexes and Clear reset it.
            /// </summary>
            internal bool indexDirty;

            /// <summary>
            /// Initializes a instance of <see cref="GListViewItemCollection"/> class.
            /// </summary>
            /// <param name="owner"></param>
            public GListViewItemCollection(GListView owner)
                : base(owner)
            {
            }

            #region Public Properties

            [Browsable(false)]
            public new GListView Owner
            {
                get
                {
                    return (GListView)base.Owner;
                }
            }

            /// <summary>
            /// Typed view over the base indexer; the getter's cast assumes every stored object is a
            /// GListViewItem.
            /// </summary>
            public new GListViewItem this[int index]
            {
                get
                {
                    return (GListViewItem)base[index];
                }

                set
                {
                    base[index] = value;
                }
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// The convenience overloads create an item, append it through the typed Add and return
            /// the item so callers can set more properties on it.
            /// </summary>
            public GListViewItem Add(string text)
            {
                GListViewItem item = new GListViewItem(text);
                this.Add(item);
                return item;
            }

            public GListViewItem Add(string text, int imageIndex)
            {
                GListViewItem item = new GListViewItem(text, imageIndex);
                this.Add(item);
                return item;
            }

            public GListViewItem Add(string text, string imageKey)
            {
                GListViewItem item = new GListViewItem(text, imageKey);
                this.Add(item);
                return item;
            }

            public void AddRange(GListViewItem[] items)
            {
                base.AddRange(items);
            }

            public new int Add(GListViewItem item)
            {
                return base.Add(item);
            }

            public void Insert(int index, GListViewItem item)
            {
                base.Insert(index, item);
            }

            public void Remove(GListViewItem item)
            {
                base.Remove(item);
            }

            public bool Contains(GListViewItem item)
            {
                return base.Contains(item);
            }

            /// <summary>
            /// Answers from the item's cached position instead of searching, rebuilding every index
            /// first if the cache is dirty. The cast means a non-GListViewItem argument throws.
            /// </summary>
            public override int IndexOf(object item)
            {
                if (this.indexDirty)
                {
                    this.FixCachedIndexes();
                }

                return ((GListViewItem)item).cachedIndex;
            }

            /// <summary>
            /// Renumbers every item in one O(n) pass and does nothing when the cache is already
            /// clean.
            /// </summary>
            internal void FixCachedIndexes()
            {
                if (this.indexDirty)
                {
                    for (int i = 0; i < this.Count; i++)
                    {
                        GListViewItem item = this[i];
                        item.cachedIndex = i;
                    }

                    this.indexDirty = false;
                }
            }

            /// <summary>
            /// An empty collection has no stale positions, so the dirty flag is reset after the
            /// base clears it.
            /// </summary>
            public override void Clear()
            {
                base.Clear();
                this.indexDirty = false;
            }

            #endregion
        }

        /// <summary>
        /// Orders items by the text of the subitem in one column; GListView uses one on column 0 as
        /// its default sorter.
        /// </summary>
        public class GListViewItemComparer : IComparer
        {
            private GListView listView;
            private int columnIndex;
            private int asc;


            public GListViewItemComparer(GListView listView, int columnIndex, bool asc)
            {
                this.listView = listView;
                this.columnIndex = columnIndex;
                // Stored as +1 or -1 so that multiplying the string comparison by it reverses a
                // descending sort.
                this.asc = asc ? 1 : -1;
            }
            #region IComparer Members

            /// <summary>
            /// Null items sort first. An item with too few subitems compares with null text, which
            /// string.Compare places before any string. Ties fall back to the cached positions when
            /// they are clean: equal texts at positions 5 and 2 give 5 - 2 = 3, so the item at 2
            /// stays first. The tie-break is not multiplied by asc, so equal rows keep their order
            /// in descending sorts too.
            /// </summary>
            public int Compare(object x, object y)
            {
                if ( x == null )
                {
                    if (y == null)
                    {
                        return 0 ;
                    }
                    
                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                GListViewItem xItem = (GListViewItem)x;
                GListViewItem yItem = (GListViewItem)y;

                string xText = null;
                string yText = null;
                if (this.columnIndex < xItem.SubItemCount)
                {
                    xText = xItem.SubItems[this.columnIndex].Text;
                }

                if (this.columnIndex < yItem.SubItemCount)
                {
                    yText = yItem.SubItems[this.columnIndex].Text;
                }

                int compareResult = string.Compare(xText, yText)*this.asc;

                // OnBeforeSort rebuilds the cache, so the tie-break normally sees current
                // positions; while the cache is dirty, ties stay 0.
                if (compareResult == 0 && !this.listView.Items.indexDirty)
                {
                    compareResult = xItem.cachedIndex - yItem.cachedIndex;
                }
                return compareResult;
            }

            #endregion
        }

        /// <summary>
        /// Power-of-two values so the flags can be combined in the styles field.
        /// </summary>
        [Flags]
        private enum ListViewStyles
        {
            FullRowSelect=1,
            FullHorizontalLines = 2,
            FullVerticalLines =4
        }

        [Category("Behavior")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GHeader.GHeaderItemCollection Columns
        {
            // Columns are the header's own item collection, so changes made here show up directly
            // in the header.
            get {
                return header.Items;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Behavior")]
        public GListViewItemCollection Items
        {
            get
            {
                return (GListViewItemCollection) base.Items;
            }
        }

        [Browsable(false)]
        [Category("Header")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GHeader Header
        {
            get
            {
                return this.header;
            }
        }

        /// <summary>
        /// The getter returns the explicit height when it is positive and the header's preferred
        /// height otherwise. The setter compares against the stored field, so a value equal to the
        /// preferred height is still stored and becomes explicit.
        /// </summary>
        [Category("Behavior")]
        public int HeaderHeight
        {
            get
            {
                if (this.headerHeight > 0)
                {
                    return this.headerHeight;
                }
                return this.header.PreferredHeight;
            }
            set
            {
                if (value != this.headerHeight)
                {
                    this.headerHeight = value;
                    AdjustClientRect();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Changing the style re-runs layout, and AdjustClientRect then shows or hides the header
        /// and moves the rows.
        /// </summary>
        [Category("Behavior")]
        [ DefaultValue(ColumnHeaderStyle.Clickable)]
        public ColumnHeaderStyle HeaderStyle
        {
            get { return this.header.Style; }
            set
            {
                if (value != this.header.Style)
                {
                    this.header.Style = value;
                    AdjustClientRect();
                }
            }
        }

        /// <summary>
        /// Gets or sets the image List to use when displaying the items.
        /// </summary>
        [DefaultValue((string)null)]
        [Category("Behavior")]
        public ImageList ImageList
        {
            get
            {
                return imageList;
            }
            // Moves the Disposed subscription from the old list to the new one. A new delegate for
            // the same method and target compares equal, so -= removes the one added earlier. If
            // the list is disposed, DetachImageList clears this field.
            set
            {
                if (value != this.imageList)
                {
                    EventHandler handler = new EventHandler(this.DetachImageList);
                    if (this.imageList != null)
                    {
                        this.imageList.Disposed -= handler;
                    }
                    this.imageList = value;
                    if (value != null)
                    {
                        value.Disposed += handler;
                    }
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// LargeImageList and SmallImageList both alias ImageList, so there is only one image list
        /// and setting either replaces it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public ImageList LargeImageList
        {
            get
            {
                return this.ImageList;
            }
            set
            {
                this.ImageList = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageList SmallImageList
        {
            get
            {
                return this.ImageList;
            }
            set
            {
                this.ImageList = value;
            }
        }

        /// <summary>
        /// Gets or sets the ImageList to use for displaying item state icons.
        /// </summary>
        [DefaultValue((string)null)]
        [Category("Behavior")]
        public ImageList StateImageList
        {
            get
            {
                return this.stateImageList;
            }
            // Same subscription swap as ImageList; DetachStateImageList clears the field if the
            // list is disposed.
            set
            {
                if (value != this.stateImageList)
                {
                    EventHandler handler = new EventHandler(this.DetachStateImageList);
                    if (this.stateImageList != null)
                    {
                        this.stateImageList.Disposed -= handler;
                    }
                    this.stateImageList = value;
                    if (value != null)
                    {
                        value.Disposed += handler;
                    }

                    this.Invalidate();
                }
            }
        }


        /// <summary>
        /// Without FullRowSelect the fill width is limited to the total column width;
        /// PaintGridLines uses it for the length of horizontal lines.
        /// </summary>
        protected override int FillWidth
        {
            get
            {
                if (!FullRowSelect)
                {
                    return this.header.PreferredWidth;
                }

                return base.FillWidth;
            }
        }


        /// <summary>
        /// Gets or sets the skin wich used for display header of the <see cref="GListView"/>.
        /// </summary>
        [Category("DORLAVIO")]
        [Editor( typeof(DORLAVIO.Design.SkinNameTypeEditor),typeof(System.Drawing.Design.UITypeEditor))]
        [Browsable(true)]
        [DefaultValue("Header")]
        public string HeaderSkin
        {
            // Passes the skin name straight through to the header.
            get
            {
                return this.header.SkinName;
            }
            set
            {
                this.header.SkinName = value;
            }
        }

        /// <summary>
        /// Gets or sets a value whether user can resize headers' column width by drag and drop.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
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

        [DefaultValue(true)]
        [Category("Behavior")]
        public bool FullRowSelect
        {
            get
            {
                return GetListViewStyle(ListViewStyles.FullRowSelect);
            }

            set
            {
                if (value != FullRowSelect)
                {
                    SetListViewStyle(ListViewStyles.FullRowSelect, value);
                    this.Invalidate();
                }
            }
        }


        // Use the Grid Line style
        [Category("Appearance")]
        [DefaultValue(ListViewGridLines.None)]
        public ListViewGridLines GridLines
        {
            get
            {
                return this.gridLines;
            }
            set
            {
                if (value != this.gridLines)
                {
                    this.gridLines = value;
                    this.Invalidate();
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(false)]
        [Category("Appearance")]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("Please use FullHorizontalLines instead.")]
        public bool FullGridLines
        {
            get
            {
                // Reports true only when both the horizontal and the vertical full-line flags are
                // set.
                return FullHorizontalLines && FullVerticalLines;
            }
            set
            {
                if (value)
                {
                    FullHorizontalLines = true;
                    FullVerticalLines = true;
                }
                else
                { 
                    FullHorizontalLines = false;
                    FullVerticalLines = true;
                }
            }
        }

        /// <summary>
        /// A change repaints only when horizontal grid lines are shown, because the flag has no
        /// visible effect otherwise.
        /// </summary>
        [DefaultValue(false)]
        [Category("Appearance")]
        public  bool FullHorizontalLines
        {
            get
            {
                return GetListViewStyle(ListViewStyles.FullHorizontalLines);
            }
            set
            {
                if (value != FullHorizontalLines)
                {
                    SetListViewStyle(ListViewStyles.FullHorizontalLines, value);
                    if (HorizontalLines) Invalidate();
                }
            }
        }

        [DefaultValue(false)]
        [Category("Appearance")]
        public bool FullVerticalLines
        {
            // As with FullHorizontalLines, a repaint happens only when vertical grid lines are
            // shown.
            get
            {
                return GetListViewStyle(ListViewStyles.FullVerticalLines);
            }
            set
            {
                if (value != FullVerticalLines)
                {
                    SetListViewStyle(ListViewStyles.FullVerticalLines, value);
                    if (VerticalLines) Invalidate();
                }
            }
        }

        /// <summary>
        /// Stored in the header; PaintGridLines also reads it to skip the line at the last column's
        /// right edge.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool FullLastColumnWidth
        {
            get
            {
                return this.header.FullLastColumnWidth;
            }
            set
            {
                if (value != this.header.FullLastColumnWidth)
                {
                    this.header.FullLastColumnWidth = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// True for GridLines Horizontal or Both; VerticalLines below is true for Vertical or Both.
        /// </summary>
        [Browsable(false)]
        protected internal bool HorizontalLines
        {
            get
            {
                return this.gridLines == ListViewGridLines.Horizontal 
                    || this.gridLines == ListViewGridLines.Both;
            }
        }

        [Browsable(false)]
        protected internal bool VerticalLines 
        {
            get
            { 
                return this.gridLines == ListViewGridLines.Vertical 
                    || this.gridLines == ListViewGridLines.Both;
            }
        }

        /// <summary>
        /// A tooltip is offered only while a row is hot, that is while HotLightIndex is 0 or more.
        /// </summary>
        public override bool HasToolTip
        {
            get
            {
                return this.HotLightIndex >= 0;
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Control")]
        public Color GridLinesColor
        {
            get
            {
                return this.gridLinesColor;
            }

            set
            {
                if (value != this.gridLinesColor)
                {
                    this.gridLinesColor = value;
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Starts as SystemColors.Control, matching the property's DefaultValue.
        /// </summary>
        private Color gridLinesColor = SystemColors.Control;

        /// <summary>
        /// Each read builds a new comparer for column 0 in ascending order.
        /// </summary>
        protected override IComparer DefaultItemSorter
        {
            get
            {
                return new GListViewItemComparer(this,0,true);
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new GListViewItem SelectedItem
        {
            get
            {
                return (GListViewItem)base.SelectedItem;
            }

            set
            {
                base.SelectedItem = value;
            }
        }
        
        /// <summary>
        /// Padding affects the header's position and width in AdjustClientRect, so the layout is
        /// redone after the base handles the change.
        /// </summary>
        protected override void OnPaddingChanged( EventArgs e )
        {
            base.OnPaddingChanged( e );
            this.AdjustClientRect();
        }
        
        protected override void PaintItems(SkinPaintEventArgs e)
        {
            base.PaintItems(e);
        }

        /// <summary>
        /// Grid lines are painted after the foreground so they overlay the items.
        /// </summary>
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            base.OnPaintForeground(e);

            this.PaintGridLines(e);

        }

        /// <summary>
        /// Returns early when grid lines are off or the colour is fully transparent. topItemY, the
        /// top of the first visible row, is read right after CalcTopItem runs.
        /// </summary>
        private void PaintGridLines( SkinPaintEventArgs e )
        {
            if( this.gridLines == ListViewGridLines.None
                || this.gridLinesColor.A == 0 )
                return;

            this.CalcTopItem();

            Rectangle rc = this.PaddingClientRectangle;
            Rectangle rcClient= this.ClientRectangle;

            Point scrollPos = this.AutoScrollPosition;
            // A zero-width strip whose X is rc.Left minus the horizontal scroll position, so
            // vertical lines follow the scrolled columns.
            Rectangle rcStart = new Rectangle(rc.Left - scrollPos.X, this.topItemY, 0, rc.Height);

            WindowsPen pen = null;
            Pen gdiPlusPen = null;
            // An opaque colour without transparency rendering uses a GDI WindowsPen; otherwise a
            // GDI+ Pen, which can blend alpha, is used. DrawLine receives both pens, and one of
            // them is always null.
            if (this.gridLinesColor.A==255 && !e.RenderTransparency)
            {
                pen = new WindowsPen(e.DC, WindowsPenStyle.Solid, 1, this.gridLinesColor);
            }
            else
            {
                gdiPlusPen = new Pen(gridLinesColor, 1);
            }

            // Records the y of the last horizontal line drawn, which can end the vertical lines
            // when there is no vertical scroll bar.
            int lastDrawY = 0;
            if (HorizontalLines)
            {
                // The horizontal span starts one pixel left of the scrolled start and covers
                // FillWidth, or the padded width when that is not positive, clipped to the client
                // area. Example: left 5 with a FillWidth of 300 gives right 305, which is clamped
                // to 250 when the client's right edge is 250.
                int left = rcStart.X - 1;
                int fillWidth = this.FillWidth;
                if (fillWidth <= 0)
                {
                    fillWidth = rc.Width;
                }
                
                int right = left + fillWidth;

                if (left < rcClient.X)
                {
                    left = rcClient.X;
                }

                if (right > rcClient.Right)
                {
                    right = rcClient.Right;
                }
                
                int y = rcStart.Y - 1;
                int itemCount = this.Items.Count;
                bool fullHorizontalLines = this.FullHorizontalLines;

                // The line above the first row is drawn only when scrolled to the top and the top
                // padding leaves room above that row.
                if (itemCount > 0 || fullHorizontalLines)
                {
                    if (this.TopIndex == 0)
                    {
                        if (this.Padding.Top > 0)
                        {
                            var start = new Point(left, y);
                            var end = new Point(right, y);
                            GControlPaint.DrawLine(e, pen, gdiPlusPen, start, end);
                        }
                    }
                }

                // With full horizontal lines the loop has no item limit and keeps drawing rows of
                // ItemHeight past the last item, until it passes the client bottom; otherwise it
                // stops at the last item.
                int rightBounding;
                if (fullHorizontalLines)
                {
                    rightBounding = int.MaxValue;
                }
                else 
                {
                    rightBounding = itemCount;
                }

                for (int i = this.TopIndex; i < rightBounding; i++)
                {
                    int itemHeight;
                    if (i < itemCount) 
                    {
                        itemHeight = this.GetItemHeight(i);
                    }
                    else
                    {
                        itemHeight = this.ItemHeight;
                    }
                    // A zero or negative height would never move y forward, and with an
                    // int.MaxValue bound the loop would not end, so it breaks.
                    if (itemHeight <= 0)
                    {
                        break;
                    }

                    // Each line lies one pixel above the next row's top. With topItemY 0 and
                    // 20-pixel rows, y starts at -1 and lines fall at 19, 39, 59 and so on.
                    y += itemHeight;
                    if (y > rcClient.Bottom)
                    {
                        break;
                    }
                    
                    Point start = new Point(left, y);
                    Point end = new Point(right, y);
                    
                    // Lines below the client bottom have already ended the loop, so this test
                    // mainly skips lines above the top.
                    if (y >= rcClient.Top && y <= rcClient.Bottom)
                    {
                        GControlPaint.DrawLine(e, pen, gdiPlusPen, start, end);
                        lastDrawY= y;
                    }
                }
            }

            // Vertical lines run at the left edge and then at every column boundary, found by
            // adding column widths.
            if (this.VerticalLines )
            {
                int x = rcStart.X - 1;
                int y = rcStart.Y - 1;
                if( y < rcClient.Y )
                {
                    y = rcClient.Y;
                }

                // With a vertical scroll bar, lines run to the end of the scrolled content.
                // Otherwise full vertical lines reach at least the padded bottom, and normal ones
                // stop at whichever is higher, the last horizontal line or the padded bottom.
                int bottom;
                if (this.VScroll)
                {
                    bottom = rc.Y + (this.AutoScrollMinSize.Height - scrollPos.Y);
                }
                else
                {
                    if (this.FullVerticalLines)
                    {
                        bottom = Math.Max(lastDrawY, rc.Bottom - 1);
                    }
                    else
                    {
                        bottom = Math.Min(lastDrawY, rc.Bottom - 1);
                    }
                }
                if( bottom > rcClient.Bottom )
                {
                    bottom = rcClient.Bottom;
                }
            
                Point start = new Point(x, y);
                Point end = new Point(x, bottom);

                if (x >= rcClient.Left && x <= rcClient.Right)
                {
                    GControlPaint.DrawLine(e, pen, gdiPlusPen, start, end);
                }
                // With FullLastColumnWidth the loop skips the last column, so no line is drawn at
                // its right edge.
                int columnCount = this.Columns.Count;
                
                if( this.FullLastColumnWidth )
                {
                    columnCount --;
                }

                // x adds up column widths from the start line. Starting at 9 with widths 100 and
                // 80, lines fall at 109 and 189 after the one at 9.
                for( int i = 0; i < columnCount; i ++ )
                {
                    GHeader.GHeaderItem column = this.Columns[ i ];
                    x += column.Width;
                    
                    start = new Point( x, y );
                    end = new Point( x, bottom );
                    if( x >= rcClient.Left && x <= rcClient.Right )
                    {
                        GControlPaint.DrawLine(e, pen, gdiPlusPen, start, end);
                    }
                }
            }

            // Both pens were created in this method and are disposed here; each null check covers
            // the pen that was not chosen.
            if (gdiPlusPen != null)
            {
                gdiPlusPen.Dispose();
            }
            if (pen != null)
            {
                pen.Dispose();
            }
        }

        /// <summary>
        /// Converts DrawItemState to ListViewItemStates by casting the bits by value. Inactive is
        /// cleared before the cast and shown as Indeterminate, and a disabled item adds Grayed. The
        /// list-view overload handles drawing only when the base left DrawDefault set.
        /// </summary>
        protected override void OnDrawItem(SkinDrawItemEventArgs e)
        {
            base.OnDrawItem(e);

            if (e.DrawDefault)
            {
                GListViewItem item = (GListViewItem)e.Item;

                ListViewItemStates state = (ListViewItemStates)(e.State & ~DrawItemState.Inactive);
                if ((e.State & DrawItemState.Inactive) == DrawItemState.Inactive)
                {
                    state |= ListViewItemStates.Indeterminate;
                }
                if (!item.Enabled)
                {
                    state |= ListViewItemStates.Grayed;
                }

                Rectangle bounds = e.Bounds;
                int headwidth = this.Header.PreferredWidth;

                // Without FullRowSelect the item bounds are narrowed to the total column width, so
                // selection highlights stop at the last column.
                if (!FullRowSelect)
                {
                    bounds.Width = headwidth;
                }

                SkinDrawListViewItemEventArgs listviewEventArgs = new SkinDrawListViewItemEventArgs(e.Args, item, bounds, e.Index, state);
                // DrawDefault from the list-view arguments is copied back so the caller of this
                // override sees whether default drawing is still wanted.
                OnDrawItem(listviewEventArgs);
                e.DrawDefault = listviewEventArgs.DrawDefault;
            }
        }

        /// <summary>
        /// By default the item paints itself and DrawDefault is cleared so no other default drawing
        /// follows.
        /// </summary>
        protected virtual void OnDrawItem(SkinDrawListViewItemEventArgs e)
        {
            e.DrawDefault = false;
            e.Item.InvokePaint(e);
        }

        protected virtual void OnDrawSubItem(SkinDrawListViewSubItemEventArgs e)
        {
            var eh = (SkinDrawListViewSubItemEventHandler)this.Events[EventDrawSubItem];
            if (eh != null)
            {
                eh(this, e);
            }
        }

        private static readonly object EventDrawSubItem = new object();

        public event SkinDrawListViewSubItemEventHandler DrawSubItem
        {
            add
            {
                this.Events.AddHandler(EventDrawSubItem, value);
            }

            remove
            {
                this.Events.RemoveHandler(EventDrawSubItem, value);
            }
        }

        /// <summary>
        /// Internal entry point for raising DrawSubItem through the overridable OnDrawSubItem.
        /// </summary>
        internal void InvokeDrawSubItem(SkinDrawListViewSubItemEventArgs e)
        {
            this.OnDrawSubItem(e);
        }

        /// <summary>
        /// An insert before the last position shifts later items, so the cache becomes dirty;
        /// appending at the end leaves existing positions valid. The item is then hosted with its
        /// owner and index, and the cast throws for objects of other types.
        /// </summary>
        protected override void OnItemAdded(object item, int index)
        {
            if (index < this.Items.Count - 1)
            {
                this.Items.indexDirty = true;
            }
            base.OnItemAdded(item, index);

            GListViewItem i = (GListViewItem)item;
            if (i != null)
            {
                i.Host(this, index);
            }
        }

        /// <summary>
        /// A removal below Count means later items moved down, and an empty collection is also
        /// marked dirty. The removed item is unhosted and, except in design mode, disposed.
        /// </summary>
        protected override void OnItemRemoved(object item, int index)
        {
            int itemCount = this.Items.Count;
            if (index < this.Items.Count)
            {
                this.Items.indexDirty = true;
            }
            else if (itemCount == 0)
            {
                this.Items.indexDirty = true;
            }
            base.OnItemRemoved(item, index);

            GListViewItem i = item as GListViewItem;
            if (i != null )
            {
                i.UnHost(index);
                if (!this.DesignMode)
                {
                    i.Dispose();
                }
            }
        }

        /// <summary>
        /// Any reorder makes cached positions unreliable, so the cache is marked dirty before the
        /// base reacts.
        /// </summary>
        protected override void OnItemIndexChanged(EventArgs e)
        {
            this.Items.indexDirty = true;
            base.OnItemIndexChanged(e);
        }

        /// <summary>
        /// Rebuilds cached positions before sorting so the comparer's tie-break uses current order.
        /// </summary>
        protected override void OnBeforeSort(EventArgs e)
        {
            base.OnBeforeSort(e);
            this.Items.FixCachedIndexes();
        }

        /// <summary>
        /// Called when the image list is disposed; drops the reference and repaints without icons.
        /// </summary>
        private void DetachImageList(object sender, EventArgs e)
        {
            this.imageList = null;
            this.Invalidate();
        }

        private void DetachStateImageList(object sender, EventArgs e)
        {
            this.stateImageList = null;
            this.Invalidate();
        }

        
        /// <summary>
        /// Scales by the vertical factor only, including the horizontal insets. An explicit height
        /// of 20 at factor 1.5 becomes 30, while 0 stays 0 and keeps following the preferred
        /// height. Math.Round rounds halves to even, so 2 x 1.25 = 2.5 becomes 2.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            if (this.headerHeight > 0 )
            {
                this.HeaderHeight = (int)(Math.Round(this.headerHeight * factor.Height));
            }
            this.contentBorder = (short)Math.Round(this.contentBorder * factor.Height);
            this.iconTextSpacing = (short)Math.Round(this.iconTextSpacing * factor.Height);
        }
        
        /// <summary>
        /// Leaving and re-entering the tooltip makes it ask for text again for the new hot row.
        /// </summary>
        protected override void OnHotLightIndexChanged(EventArgs e)
        {
            base.OnHotLightIndexChanged(e);
            this.SendToolTipMouseLeave();
            this.SendToolTipMouseEnter();
        }

        /// <summary>
        /// Within the same hot row, finds the column under the pointer by adding widths from the
        /// row's left edge. When the column changes, the tooltip is cycled so that each cell can
        /// show its own text.
        /// </summary>
        protected override void OnMouseMoveHandler(HandledMouseEventArgs e)
        {
            var lastHotColumn = this.hotColumn;
            var lastHotLightIndex = this.HotLightIndex;
            base.OnMouseMoveHandler(e);
            var hotLightIndex = this.HotLightIndex;
            if (hotLightIndex == lastHotLightIndex && hotLightIndex >= 0)
            {
                var itemRect = this.GetItemRect(hotLightIndex);
                int column = 0;
                int left = itemRect.X;
                foreach (GHeader.GHeaderItem h in this.Columns)
                {
                    int width = h.Width;
                    var rc = new Rectangle(left, itemRect.Y, width, itemRect.Height);
                    if (rc.Contains(e.Location))
                    {
                        break;
                    }
                    column++;
                    left += width;
                }

                if (column != lastHotColumn)
                {
                    this.SendToolTipMouseLeave();
                    this.hotColumn = (short)column;
                    this.SendToolTipMouseEnter();
                }
            }
        }

        /// <summary>
        /// Runs only when the base left the tooltip empty and did not cancel. It walks the hot
        /// row's cells, using the label portion for column 0 so the checkbox and icon are skipped,
        /// and insetting other cells by 4 px. If the pointer is over a cell whose text is wider
        /// than the cell, the tooltip shows that full text over the cell; otherwise it falls back
        /// to the item's own tooltip.
        /// </summary>
        protected override void OnGetToolTip(GControlToolTipEventArgs e)
        {
            base.OnGetToolTip(e);
            
            if (!e.Cancel && string.IsNullOrEmpty(e.ToolTipText))
            {
                Point p = this.PointToClient(GControl.MousePosition);
                var itemIndex = this.HotLightIndex;
                if (itemIndex >= 0)
                {
                    var item = this.Items[itemIndex];
                    var itemRect = this.GetItemRect(itemIndex);
                    int left = itemRect.X;
                    int column = 0;
                    foreach (GHeader.GHeaderItem h in this.Columns)
                    {
                        int width = h.Width;
                        var rc = new Rectangle(left, itemRect.Y, width, itemRect.Height);
                        if (column == 0)
                        {
                            rc = this.GetItemPortionRect(itemIndex, ItemBoundsPortion.Label);
                            rc.Width = left + width - rc.X;
                        }
                        else
                        {
                            rc.X += 4;
                            rc.Width -= 4;
                        }
                        if (rc.Contains(p) && column < item.SubItemCount)
                        {
                            var subitem = item.SubItems[column];
                            // Single-line measuring without prefix handling, so the width matches
                            // a cell that shows one line of text.
                            var textFlags = TextFormatFlags.NoPrefix|TextFormatFlags.SingleLine|TextFormatFlags.TextBoxControl;
                            Size textSize;
                            // Measures with the GDI+ or GDI renderer to match
                            // UseCompatibleTextRendering, so the width is compared in the same
                            // terms the text is drawn in.
                            if (this.UseCompatibleTextRendering)
                            {
                                textSize = GPTextRenderer.MeasureText(subitem.Text, subitem.Font, rc.Size, textFlags, this.ActualTextRenderingHint);
                            }
                            else
                            {
                                textSize = GDITextRenderer.MeasureText(subitem.Text, subitem.Font, rc.Size, textFlags, this.ActualTextRenderingHint);
                            }
                            if (textSize.Width > rc.Width)
                            {
                                e.ToolTipText = subitem.Text;
                                rc = this.RectangleToScreen(rc);
                                e.CursorRect = rc;
                                // Centres the tip text vertically on the cell; a cell top of 100,
                                // height 20 and text height 14 give y = 103. TipTextOffset is then
                                // subtracted so the tooltip's text lands on the cell text.
                                p = new Point(rc.Left,rc.Top+(rc.Height-textSize.Height)/2);
                                p.Offset(-e.TipTextOffset.X, -e.TipTextOffset.Y);
                                e.Position = p;
                                return;
                            }
                        }
                        column++;
                        left += width;
                    }
                    // Reached when the pointer is over no truncated cell; the item's own ToolTip
                    // is used, even if it is null.
                    e.ToolTipText = item.ToolTip;
                }
            }
        }
    }
}
