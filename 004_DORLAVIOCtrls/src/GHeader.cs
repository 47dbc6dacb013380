/*
 * Implements a column-header strip whose columns are child GHeaderItem controls kept in the
 * header's GControls list and exposed through the typed GHeaderItemCollection. DockControls lays
 * the items left to right by their widths. Mouse handling on the header finds column edges and
 * resizes the column on the left of the grabbed edge. Each item paints itself from the header's
 * skin, from visual styles, or as a plain button, and reports clicks and width changes through the
 * header's ItemClick and ItemWidthChanged events. With FullLastColumnWidth set, the last item is
 * widened when painted and hit-tested so it reaches the header's right edge.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Forms;
using DORLAVIO.Engine;
using DORLAVIO.Localization;

namespace DORLAVIO.Ctrls
{
	/// <summary>
	/// Tablica definicji kolumn.
	/// </summary>
	/// <include file='Include/GHeader/BlockGHeader.xml' path='GControls/GHeader/GHeader[@name="CLASS"]/*'/>
	[System.ComponentModel.Designer("DORLAVIO.Ctrls.Design.GControlDesigner, DORLAVIO.Ctrls.Design")]
	[System.ComponentModel.ToolboxItem(true)]
	public class GHeader : GScrollableControl
	{
		/// <summary>
		/// Skin name the header's skin helper starts with; it is also the designer default of
		/// SkinName.
		/// </summary>
		public const string DefaultSkin = "Header";
		/// <summary>
		/// Width in pixels of the grab zone on each side of a column edge, used by the split hit
		/// test and to widen the filler cell past the right edge.
		/// </summary>
		private const int splitOffset = 6;

		// --
		private GSmartSkinHelper skinHelper;		// skórka

		/// <summary>
		/// Item zakładki
		/// </summary>
		/// <include file='Include/GHeader/BlockGHeader.xml' path='GControls/GHeader/GHeaderItem[@name="CLASS"]/*'/>
		public class GHeaderItem : GScrollableControl
		{
			/// <summary>
			/// Alignment of the caption; OnPaintForeground turns it into text flags and margins.
			/// </summary>
			private HorizontalAlignment textAlign;
			/// <summary>
			/// Size seen at the last OnResize, so width changes can be told apart from height-only
			/// changes.
			/// </summary>
			private Size saveSize;
			private SortOrder sortDirection;
			/// <summary>
			/// When false, HitTestSplit drops this item's edge, so the user cannot drag it.
			/// </summary>
			private bool allowResize = true;

			/// <summary>
			/// Items take no focus and no tab stop, and are pressable so they can show a pressed
			/// look.
			/// </summary>
			public GHeaderItem()
			{
				SetStyle(ControlStyles.Selectable, false);	// nie można zaznaczyć jako kontrolka, gdyż zaznaczony element, miał by aktywną obwódkę EditFocus.
				Pressable = true;
				TabStop = false;
			}

			public GHeaderItem(string text) : this()
			{
				Text = text;
			}

			public GHeaderItem(string text, int width) : this()
			{
				Text = text;
				Width = width;
			}

			/// <summary>
			/// In FullLastColumnWidth mode, runtime items turn ClipToBounds off, which pairs with
			/// the widened rectangle used for the last column. This runs only when the control is
			/// created, so toggling FullLastColumnWidth later does not change it.
			/// </summary>
			protected override void OnCreateControl()
			{
				base.OnCreateControl();
				if (Header != null && Header.FullLastColumnWidth && !DesignMode)
					ClipToBounds = false;
			}

			protected override void OnResize(EventArgs e)
			{
				base.OnResize (e);
				// Only width changes are reported; saveSize starts empty, so the first resize to a
				// non-zero width is reported as well.
				if ((Size.Width != saveSize.Width) && Header != null)
					Header.OnItemWidthChanged(new ColumnWidthChangedEventArgs(Index));
				saveSize = Size;
			}

			/// <summary>
			/// Key object for this item's SortDirectionChanged handlers in the Events list.
			/// </summary>
			private static readonly object EventSortDirection = new object();
			/// <summary>
			/// Wywoływane wraz ze zmianą kierunku sortowania kolumny.
			/// </summary>
			[Category("Layout")]
			public event ColumnSortDirectionChangedEventHandler SortDirectionChanged
			{
				add		{ Events.AddHandler(EventSortDirection, value); }
				remove	{ Events.RemoveHandler(EventSortDirection, value); }
			}

			public override GControlHitTestCode HitTest(Point pt)
			{
				GControlHitTestCode test = base.HitTest (pt);
				// Points the base test misses still count as a hit inside RenderClientRectangle,
				// so the widened area of the last column answers the mouse too.
				if (test == GControlHitTestCode.None)
				{
					if (RenderClientRectangle.Contains(pt))
						test = GControlHitTestCode.AnyWhere;
				}
				return test;
			}

			/// <summary>
			/// Prostokąt klienta (wykorzystywany do rysowania).
			/// </summary>
			/// <remarks>
			/// Implementacja zmienia długość prostokąta ClientRectangle ostatniego elementu kolumny, gdy zaznaczono pełne wypełnienie kolumny.
			/// </remarks>
			public override System.Drawing.Rectangle RenderClientRectangle
			{
				// Widens only the last item, and only when FullLastColumnWidth is set and its
				// right edge falls short of the header's client right. Example: header right 200,
				// item Left 100, width 60: 100+60 is less than 200, so the width becomes
				// 200-0-100+2 = 102, reaching 2 px past the edge.
				get	{
					Rectangle rect = base.RenderClientRectangle;
					GHeader owner = Header;
					if (owner != null && owner.fullLastColumnWidth)
					{
						if ((this.Left + rect.Right) < owner.ClientRectangle.Right && Index == owner.Items.Count - 1)
							rect.Width = owner.ClientRectangle.Right - rect.Left - this.Left + 2;
					}
					return rect;
				}
			}

			/// <summary>
			/// Clicks are forwarded to the header with this item's index.
			/// </summary>
			protected override void OnClick(EventArgs e)
			{
				base.OnClick (e);
				if (Header != null)
					Header.OnItemClick(new ColumnClickEventArgs(Index));
			}

			/// <summary>
			/// A double click also raises the header's ItemClick, not a separate event.
			/// </summary>
			protected override void OnDoubleClick(EventArgs e)
			{
				base.OnDoubleClick (e);
				if (Header != null)
					Header.OnItemClick(new ColumnClickEventArgs(Index));
			}

			/// <summary>
			/// Rysuje zawartość kontrolki.
			/// </summary>
			protected override void OnPaintForeground(SkinPaintEventArgs e)
			{
				// Uses the same widening rule as RenderClientRectangle, so painting and hit
				// testing cover the same area.
				Rectangle ClientRect = ClientRectangle;
				GHeader owner = Header;
				if (owner != null && owner.fullLastColumnWidth)
				{
					if (((Left + ClientRect.Right) < owner.ClientRectangle.Right) && Index == owner.Items.Count - 1)
						ClientRect.Width = owner.ClientRectangle.Right - ClientRect.Left - this.Left + 2;
				}
				// Keeps the widened rectangle before the text margins below change ClientRect; the
				// sort arrow is placed from it.
				Rectangle rect = ClientRect;

				bool enabled = Enabled;
				// Hot and pressed looks are used only when the header's Style is Clickable;
				// otherwise the item always paints as Normal.
				bool hot = false, pressed = false;
				if (owner.Style == ColumnHeaderStyle.Clickable)
				{
					hot = this.Hot;
					pressed = this.Pressed;
				}

				SkinItemState state = null;
				if (owner != null)
					state = owner.LoadSkinState(SkinPartHeaderItem.Normal, enabled, hot, pressed);

				// The font and color can be replaced by skin states; font keeps the control's own
				// font so the text font can be disposed later only if a state replaced it.
				Font font = Font; Font textFont = Font; Color foreColor = this.ForeColor;
				if (state != null)
				{
					// The Normal skin part draws the background and may supply the font and text
					// color; the SortArrow part, when present, is then drawn against the right
					// edge at the width the state gives.
					textFont = state.GetFont(textFont, ref foreColor);
					state.Draw(e.WinGraphics, ClientRect);

					// strzałka kierunku sortowania
					state = owner.LoadSkinState(SkinPartHeaderItem.SortArrow, enabled, hot, pressed);
					if (state != null)
					{
						// When the SortArrow state swaps the font again, the font it replaces is
						// disposed here.
						Font old = textFont;
						textFont = state.GetFont(textFont, ref foreColor);
						if (textFont != old)
							old.Dispose();

						int width = state.Width;
						Rectangle arrowRect = new Rectangle(ClientRect.Right - width, ClientRect.Top, width, ClientRect.Height);
						state.Draw(e.WinGraphics, arrowRect);
					}
				}
				else
				{
					// Visual Styles
					if (Application.RenderWithVisualStyles)
					{
						// Without a skin, the visual styles header renderer is used with pressed
						// taking priority over hot.
						HeaderState itemState;
						if (pressed)
							itemState = HeaderState.Pressed;
						else if (hot)
							itemState = HeaderState.Hot;
						else
							itemState = HeaderState.Normal;
						HeaderRenderer.DrawItem(e.WinGraphics, ClientRect, itemState);
					}
					// System Default
					else
					{
						// Classic drawing has no hot state, only pushed or normal.
						ButtonState itemState;
						if (pressed)
							itemState = ButtonState.Pushed;
						else
							itemState = ButtonState.Normal;
						GControlPaint.DrawButton(e.WinGraphics, ClientRect, itemState);
						e.NeedFixAlpha = true;
					}
				}

				// Text
				// NOTE: parametry poniżej odpowiadają zachowaniu kolumn z ListViewa
				TextFormatFlags format = TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
				// Left text gets a 6 px left margin, right text loses 6 px on the right, and
				// centered text keeps the whole width.
				switch (this.TextAlign)
				{
					case HorizontalAlignment.Left:
						ClientRect.X+=6;
						ClientRect.Width-=6;
						break;

					case HorizontalAlignment.Right:
						ClientRect.Width-=6;
						format |= TextFormatFlags.Right;
						break;

					case HorizontalAlignment.Center:
						format |= TextFormatFlags.HorizontalCenter;
						break;
				}

				// When pressed, the text shifts 1 px down and, except for right-aligned text, 1 px
				// right, which gives a sunken look.
				if (pressed)
				{
					if (this.TextAlign == HorizontalAlignment.Right)
					{
						ClientRect.Y += 1;
						ClientRect.Width += 1;
					}
					else
					{
						ClientRect.X += 1;
						ClientRect.Y += 1;
						ClientRect.Width -= 1;
					}
				}

				Rectangle textRect = ClientRect;
				// The arrow drawn at the end of this method takes 14 px at the right, so the text
				// is cut short there.
				if (this.SortDirection != SortOrder.None)
				{
					// 14=(margines 6)+(szerokość strzałki 8)
					textRect.Width -= 14;
				}

				// With compatible rendering, text goes through GPTextRenderer on the Graphics
				// object, and NeedFixAlpha is set only for a fully opaque color; the GDI path
				// always sets it.
				if (UseCompatibleTextRendering)
				{
					GPTextRenderer.DrawText(e.Graphics, this.Text, textFont, textRect, foreColor, format);
					if (foreColor.A == 255)
						e.NeedFixAlpha = true;
				}
				else
				{
					GDITextRenderer.DrawText(e.WinGraphics, this.Text, textFont, textRect, foreColor, format);
					e.NeedFixAlpha = true;
				}

				// textFont is disposed only when a skin state replaced the control's own font.
				if (textFont != font)
					textFont.Dispose();

				// Arrow
				if (sortDirection != SortOrder.None)
				{
					// Ascending uses an up arrow and the AscendingSortArrow part; descending uses
					// a down arrow and DescendingSortArrow.
					ArrowDirection dir;
					if (sortDirection == SortOrder.Ascending)
					{
						dir = ArrowDirection.Up;
						state = owner.LoadSkinState(SkinPartHeaderItem.AscendingSortArrow, Enabled, hot, pressed);
					}
					else
					{
						dir = ArrowDirection.Down;
						state = owner.LoadSkinState(SkinPartHeaderItem.DescendingSortArrow, Enabled, hot, pressed);
					}
					if (state != null)
					{
						// The arrow box is 8x8 at 14 px from the right of the unmargined rectangle
						// and a little above center. Example: width 60, height 17 gives the point
						// (46, 6).
						state.Draw(e.WinGraphics, new Rectangle(rect.Width - 14, (rect.Height / 2)-2, 8, 8));
					}
					else
					{
						// Without a skin state, a gray arrow of size 4 is drawn at the same point.
						Point arrow = new Point(rect.Width - 14, (rect.Height / 2)-2);
						SkinControlPaint.DrawArrow(e.WinGraphics, dir, arrow, 4, Color.Gray);
					}
				}
			}

			/// <summary>
			/// Calls this item's SortDirectionChanged handlers, if any, from the Events list.
			/// </summary>
			protected virtual void OnSortDirectionChanged(ColumnSortDirectionChangedEventArgs e)
			{
				ColumnSortDirectionChangedEventHandler handler = (ColumnSortDirectionChangedEventHandler)Events[EventSortDirection];
				if (handler != null)
					handler(this, e);
			}

			/// <summary>
			/// Zmienia kolejność sortowania wybranej kolumny.
			/// </summary>
			/// <remarks>
			/// Kolejność sortowania: Ascending, Descending, Ascending...
			/// </remarks>
			/// <returns>Zwraca nową kolejność sortowania strzałki.</returns>
			public SortOrder SpinSortDirection()
			{
				// None and Ascending both go to Ascending's successor rules: None becomes
				// Ascending, Ascending becomes Descending, Descending becomes Ascending. The field
				// is written directly, so unlike the SortDirection setter this neither repaints
				// nor raises SortDirectionChanged.
				switch (sortDirection)
				{
					case SortOrder.Ascending:
						sortDirection = SortOrder.Descending;
						break;

					case SortOrder.Descending:
						sortDirection = SortOrder.Ascending;
						break;

					default:
						sortDirection = SortOrder.Ascending;
						break;
				}
				return sortDirection;
			}

			/// <summary>
			/// Określ sposób wyrównania tekstu kontrolki.
			/// </summary>
			[Category("Appearance")]
			[DefaultValue(HorizontalAlignment.Left)]
			public HorizontalAlignment TextAlign
			{
				set
				{
					// Repaints only on a real change.
					if (value != textAlign)
					{
						textAlign = value;
						Invalidate();
					}
				}
				get
				{
					return textAlign;
				}
			}

			/// <include file='Include/GHeader/BlockGHeader.xml' path='GControls/GHeader/GHeaderItem/SortDirection[@name="FIELD"]/*'/>
			[DefaultValue(SortOrder.None)]
			[Category("Appearance")]
			public SortOrder SortDirection
			{
				set
				{
					// A real change repaints the item and raises SortDirectionChanged with the
					// item's index and the new order.
					if (value != sortDirection)
					{
						sortDirection = value;
						Invalidate();
						OnSortDirectionChanged(new ColumnSortDirectionChangedEventArgs(Index, sortDirection));
					}
				}
				get
				{
					return sortDirection;
				}
			}

			// --

			/// <summary>
			/// Pozwala zmniejsić kolumnę za pomocą myszki w trakcie działania programu.
			/// </summary>
			[DefaultValue(true)]
			[Category("Behavior")]
			public bool AllowResize
			{
				set
				{
					// Only stores the flag; it takes effect the next time the header hit-tests an
					// edge.
					if (value != allowResize)
                    {
						allowResize = value;
					}
				}
				get
				{
					return allowResize;
				}
			}

			/// <summary>
			/// The parent is cast to GHeader, so an item placed in any other kind of parent makes
			/// this cast fail.
			/// </summary>
			[Browsable(false)]
			public GHeader Header { get { return (GHeader)Parent; } }


			/// <summary>
			/// The index is looked up in the header's Items on each call and is -1 when the item
			/// has no header.
			/// </summary>
			[Browsable(false)]
			public int Index { get { return Header==null ? -1 : Header.Items.IndexOf(this); } }

			

			/// <summary>
			/// The 60 px default width matches the DefaultValue on Width.
			/// </summary>
			protected override Size DefaultSize { get	{ return new Size(60, 17); } }
			
			// --
			[Browsable(false)]
			public new bool Visible
			{
				// The layout and appearance properties below are hidden from the property grid and
				// only pass through to the base.
				get
				{
					return base.Visible;
				}
				set
				{
					base.Visible = value;
				}
			}

			[Browsable(false)]
			public new bool Enabled
			{
				get
				{
					return base.Enabled;
				}
				set
				{
					base.Enabled = value;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			[DefaultValue(false)]
			public new bool TabStop
			{
				get
				{
					return base.TabStop;
				}
				set
				{
					base.TabStop = value;
				}
			}

			[Browsable(false)]
			[DefaultValue(0)]
			public new int TabIndex
			{
				get
				{
					return base.TabIndex;
				}
				set
				{
					base.TabIndex = value;
				}
			}

			[Browsable(false)]
			public new AnchorStyles Anchor
			{
				get
				{
					return base.Anchor;
				}
				set
				{
					base.Anchor = value;
				}
			}

			[Browsable(false)]
			public new DockStyle Dock
			{
				get
				{
					return base.Dock;
				}
				set
				{
					base.Dock = value;
				}
			}

			[Browsable(false)]
			public new Color BackColor
			{
				get
				{
					return base.BackColor;
				}
				set
				{
					base.BackColor = value;
				}
			}

			/// <summary>
			/// Width stays visible and serialized, since it is the one layout value a column keeps;
			/// the header sets the position.
			/// </summary>
			[Browsable(true)]
			[Category("Layout")]
			[DefaultValue(60)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
			public new int Width
			{
				get
				{
					return base.Width;
				}
				set
				{
					base.Width = value;
				}
			}

			/// <summary>
			/// Size and Location are hidden and not serialized, since DockControls places each
			/// item.
			/// </summary>
			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public new Size Size
			{
				get
				{
					return base.Size;
				}
				set
				{
					base.Size = value;
				}
			}

			[Browsable(false)]
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public new Point Location
			{
				get
				{
					return base.Location;
				}
				set
				{
					base.Location = value;
				}
			}
		}

		/// <summary>
		/// Kolekcja wszystkich item-ów w katalogu
		/// </summary>
		public class GHeaderItemCollection : IList, ICollection, IEnumerable
		{
			/// <summary>
			/// The collection keeps no list of its own; every member works on the owner's
			/// GControls.
			/// </summary>
			private GHeader owner;

			public GHeaderItemCollection(GHeader owner)
			{
				this.owner = owner;
			}

			/// <summary>
			/// Dodaje zakładkę o podanym tytule do katalogu.
			/// </summary>
			/// <param name="text">Tytuł zakładki.</param>
			/// <returns>Zwraca nowo utworzną zakładkę</returns>
			public GHeaderItem Add(string text)
			{
				GHeaderItem item = new GHeaderItem (text);
				this.Add(item);
				return item;
			}

			/// <summary>
			/// Dodaje zakładkę do katalogu.
			/// </summary>
			/// <param name="value">Zakładka, którą chcesz dodać do katalogu.</param>
			/// <returns>Zwraca indeks dodanej zakładki.</returns>
			public int Add(GHeaderItem value)
			{
				// Adding to GControls makes the item a child of the header; the returned index is
				// the one GControls gives.
				int index = owner.GControls.Add(value);
				return index;
			}

			/// <summary>
			/// Dodaje zakładki do katalogu.
			/// </summary>
			/// <param name="items">Tablica zakładek, które chcesz dodać do katalogu.</param>
			public void AddRange(GHeaderItem[] items)
			{
				// Layout is suspended around the loop so adding many items lays out once, and the
				// finally block resumes it even if an Add throws.
				owner.BeginUpdate();
				try
				{
					foreach (GHeaderItem item in items)
					{
						Add(item);
					}
				}
				finally
				{
					owner.EndUpdate();
				}
			}

			/// <summary>
			/// Dodaje zakładki z podanej kolekcji do katalogu.
			/// </summary>
			/// <param name="items">Kolekcja zakładek, które chcesz dodać do katalogu.</param>
			[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
			public void AddRange(GHeaderItemCollection items)
			{
				owner.BeginUpdate();
				try
				{
					foreach (GHeaderItem item in items)
					{
						Add(item);
					}
				}
				finally
				{
					owner.EndUpdate();
				}
			}
			
			/// <summary>
			/// Usuwa wszystkie zakładki z katalogu.
			/// </summary>
			public void Clear()
			{
				// Clearing runs inside BeginUpdate and EndUpdate like AddRange.
				owner.BeginUpdate();
				try
				{
					owner.GControls.Clear();
				}
				finally
				{
					owner.EndUpdate();
				}
			}

			/// <summary>
			/// Sprawdza czy dana zakładka znajduje się w katalogu.
			/// </summary>
			/// <param name="value">Zakładka, którą chcesz sprawdzić, czy znajduje się w katalogu.</param>
			/// <returns>Zwraca wartość true, jeżeli zakładka znajduje w katalogu, w przeciwnym przypadku zwraca wartość false.</returns>
			public bool Contains(GHeaderItem value)
			{
				return owner.GControls.Contains(value);
			}

			/// <summary>
			/// Zwraca indeks podanej zakładki w katalogu. Jeżeli w katalogu nie ma takiej zakładki, zwróci wartość -1.
			/// </summary>
			/// <param name="value">Zakładka, którą chcesz sprawdzić, czy znajduje się w katalogu.</param>
			/// <returns>Zwraca indeks zakładki w katalogu lub wartość -1.</returns>
			public int IndexOf(GHeaderItem value)
			{
				return owner.GControls.IndexOf (value);
			}

			/// <summary>
			/// Wstawia zakładkę w wyznaczonym miejscu.
			/// </summary>
			/// <param name="index">Numer porządkowy zakładki.</param>
			/// <param name="value">Zakładka, którą chcesz wstawić w katalogu.</param>
			public void Insert(int index, GHeaderItem value)
			{
				owner.GControls.Insert(index, value);
			}

			public bool IsFixedSize
			{
				get	{ return false;	}
			}

			public bool IsReadOnly
			{
				get	{ return false;	}
			}

			/// <summary>
			/// Usuwa wyznaczoną zakładkę z katalogu.
			/// </summary>
			/// <param name="value">Zakładka, którą chcesz usnąć z katalogu.</param>
			public void Remove(GHeaderItem value)
			{
				owner.GControls.Remove(value);
			}

			/// <summary>
			/// Usuwa zakładkę z katalogu na podanym miejscu.
			/// </summary>
			/// <param name="index">Numer porządkowy zakładki, którą chcesz usunąć z katalogu.</param>
			public void RemoveAt(int index)
			{
				GHeaderItem item = this[index];
				owner.GControls.RemoveAt(index);
			}

			/// <summary>
			/// Items can be read by index but not replaced; setting throws NotSupportedException.
			/// </summary>
			public GHeaderItem this[int index]
			{
				get	{ return (GHeaderItem)owner.GControls[index]; }
				set	{ throw new NotSupportedException(); }
			}


			int IList.Add(object item)
			{
				return Add((GHeaderItem)item);
			}

			void IList.Remove(object item)
			{
				Remove((GHeaderItem)item);
			}

			/// <summary>
			/// Unlike the other IList members, this cast is to GControl, so any GControl can be
			/// checked.
			/// </summary>
			bool IList.Contains(object value)
			{
				return owner.GControls.Contains((GControl)value);
			}

			int IList.IndexOf(object value)
			{
				return IndexOf((GHeaderItem)value);
			}

			void IList.Insert(int index, object value)
			{
				Insert(index, (GHeaderItem)value);
			}

			object IList.this[int index]
			{
				get	{ return owner.GControls[index] ;}
				set	{ throw new NotSupportedException(); }
			}

			/// <summary>
			/// Copies straight from GControls, so the array receives whatever that list holds.
			/// </summary>
			public void CopyTo(Array array, int index)
			{
				((ICollection)owner.GControls).CopyTo(array, index);
			}

			public int Count
			{
				get	{ return owner.GControls.Count; }
			}

			public bool IsSynchronized
			{
				get { return true; }
			}

			public object SyncRoot
			{
				get { return this; }
			}

			/// <summary>
			/// Zwraca obiekt IEnumerator, którego można użyć w celu wykonania iteracji w kolekcji GHeaderItemCollection.
			/// </summary>
			public IEnumerator GetEnumerator()
			{
				// The enumerator walks GControls; the header's foreach loops cast each entry to
				// GHeaderItem.
				return owner.GControls.GetEnumerator();
			}
		}

		// param 
		int sizingIndex;		// indeks zakładki (Items), którą aktualnie zmieniamy jej wymiary.
		/// <summary>
		/// Width of the column when a drag starts; OnMouseMove adds the mouse offset to it.
		/// </summary>
		int saveItemWidth;		// szerokość zakładki przed rozpoczęciem Zmiany wymiarów
		/// <summary>
		/// True from a mouse-down on a column edge until mouse-up; while set, OnSetCursor stops
		/// hit-testing edges.
		/// </summary>
		bool isMouseSizing;		// determinuje w jakim stanie znajduje się kursor
		/// <summary>
		/// Master switch for edge hit testing, message interception and drag resizing.
		/// </summary>
		bool itemResizable = true;
		
		/// <summary>
		/// Key object for ItemClick handlers in the Events list.
		/// </summary>
		private static readonly object EventItemClick = new object();
		/// <summary>
		/// Zdarzenie występuje wraz z ustawieniem kursora na wybranej kolumnie, chwyciu (kliku) pozycji i/lub jego zwolnieniu.
		/// </summary>
		[Category("Action")]
		public event ColumnClickEventHandler ItemClick
		{
			add    { Events.AddHandler(EventItemClick, value); }
			remove { Events.RemoveHandler(EventItemClick, value); }
		}

		/// <summary>
		/// Key object for ItemWidthChanged handlers, raised from each item's OnResize.
		/// </summary>
		private static readonly object EventItemWidthChanged = new object();
		/// <summary>
		/// Wywoływane wraz ze zmianą wielkości kolumny.
		/// </summary>
		[Category("Layout")]
		public event ColumnWidthChangedEventHandler ItemWidthChanged
		{
			add    { Events.AddHandler(EventItemWidthChanged, value); }
			remove { Events.RemoveHandler(EventItemWidthChanged, value); }
		}

		/// <summary>
		/// The header takes no focus, handles messages itself and shows no scroll bars by default.
		/// </summary>
		public GHeader()
		{
			skinHelper = new GSmartSkinHelper(this, DefaultSkin);
			SetStyle(ControlStyles.Selectable, false);	// nie można zaznaczyć jako kontrolka, gdyż zaznaczony element, miał by aktywną obwódkę EditFocus.
			TabStop = false;
			HandleMessage = true;
			ScrollBars = GScrollBars.None;

			DockAllControl = true;	// dockowanie wszystkich kontrolek, a nie tylko widocznych (kolumn).
		}

		protected override void InitNCControls()
		{
			base.InitNCControls();

			// The collection is created through a virtual factory so a derived header can supply
			// its own collection type.
			items = this.CreateItemCollection();
		}

		protected virtual GHeaderItemCollection CreateItemCollection()
		{
			return new GHeaderItemCollection(this);
		}

		/// <summary>
		/// The skin helper is disposed whatever the value of disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			skinHelper.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Clears the skin helper's cache so the next paint loads states anew.
		/// </summary>
		public void OnSkinChanged()
		{
			skinHelper.ClearCache();
		}
		
		/// <summary>
		/// BeginUpdate and EndUpdate map to SuspendLayout and ResumeLayout and must be paired.
		/// </summary>
		public void BeginUpdate()
		{
			SuspendLayout();
		}

		public void EndUpdate()
		{
			ResumeLayout();
		}

		// --
		
		// Ustawia rozłożenie Items
		protected override void DockControls()
		{
			// Items are laid out in the padded client area, one after another from its left edge.
			Rectangle r = PaddingClientRectangle;
			Rectangle rect = r;
			// Without virtual scrolling the start point is offset by the negated
			// AutoScrollPosition.
			if (!VirtualScroll) // location is virtual scroll?
			{
				Point pt = AutoScrollPosition;
				rect.Offset(-pt.X, -pt.Y);
			}
			
			// Each item keeps its own width and takes the full height of the area. Example: widths
			// 60 and 80 from X 0 put the items at X 0 and 60, and the next would start at 140.
			foreach (GHeaderItem item in Items)
			{
				int width = item.Width;
				rect.Width = width;
				item.SetBoundsInternal(rect.X, rect.Y, rect.Width, rect.Height, BoundsSpecified.X);
				// The width is read again after positioning, so the next item starts at this
				// item's width as it then stands.
				width = item.Width;
				rect.Offset(width, 0);
			}
		}

		/// <summary>
		/// Okresla indeks zakładki (sprawdzając wszystkie włącznie z wklęsłościami)
		/// </summary>
		private int HitTestSplit(Point pt)
		{
			// Edges of items with AllowResize off are turned into -1 (no edge).
			int index = InnerHitTestSplit(pt);
			if (index >= 0 && items[index].AllowResize == false)
				return -1;
			return index;
		}
		
		private int InnerHitTestSplit(Point pt)
		{
			// Returns the index of the column whose right edge is under the point, or -1;
			// lastWidth tracks the right of the last item seen.
			int i = 0;
			int lastWidth = 0;
			Point scroll = Point.Empty;
			if (VirtualScroll)
				scroll = AutoScrollPosition;
			foreach (GHeaderItem item in Items)
			{
				// Item bounds are shifted by the scroll position only with virtual scrolling.
				Rectangle itemBounds = item.Bounds;
				itemBounds.Offset(-scroll.X, -scroll.Y);
				if (itemBounds.Contains(pt))
				{
					// In FullLastColumnWidth mode, neither edge of the last column can be grabbed.
					if (fullLastColumnWidth && i == items.Count - 1)
					{
						// ostatnia kolumna nie jest chwytana za żadną krawędź
					}
					else if (pt.X < itemBounds.Left + splitOffset)
					{
						// The left 6 px of a column belong to the previous column's right edge.
						// Example: columns 0..60 and 60..140, point X 62 returns 0. In the first
						// column there is no previous column, so it returns -1 unless that column
						// is 6 px or narrower, when it returns 0.
						return i>0 ? i - 1 : itemBounds.Width>splitOffset ? -1 : i;
					}
					else if (pt.X >= itemBounds.Right - splitOffset)
					{
						// The right 6 px of a column return that column. Example: X 136 in the
						// 60..140 column returns 1.
						return i;
					}
				}
				// A point in the middle of a column does not return; the loop goes on to the
				// remaining items.
				lastWidth = itemBounds.Right;
				i++;
			}
			Rectangle rect = FullClientRectangle;
			// When the items end before the client width, the last 6 px of the client area also
			// grab the last column; with no items i-1 is -1.
			if (rect.Contains(pt) && (lastWidth < FullClientRectangle.Width) && pt.X > FullClientRectangle.Right - splitOffset)
				return i - 1;
			return -1;
		}
		
		protected override void OnSetCursor(GControlSetCursorEventArgs e)
		{
			// While a drag runs the hit test is skipped, so the stored sizingIndex stays fixed.
			if (itemResizable && !isMouseSizing)
			{
				Point local = e.Location;
				// Over an edge the split cursor is shown and the event marked handled; elsewhere
				// the base sets the cursor.
				sizingIndex = HitTestSplit(local);
				if (sizingIndex >= 0)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.VSplit;
					e.Handle = true;
					return;
				}
			}
			base.OnSetCursor (e);
		}
		
		/// <summary>
		/// Left-button down and up messages over an edge are not passed on to the base, so the item
		/// under the mouse does not get the press or click while an edge is grabbed.
		/// </summary>
		protected override void DispatchChildMsg(ref Message m, ref bool handled)
		{
			switch (m.Msg)
			{
				case Win32.WM_LBUTTONDOWN:
				case Win32.WM_LBUTTONUP:
					if (itemResizable)
					{
						// The message's LParam holds the point, which is hit-tested the same way
						// as the cursor.
						Point pt = new Point((int)m.LParam);
						sizingIndex = HitTestSplit(pt);
						if (sizingIndex != -1)
						{
							// bezpośrednio po OnMouseDown
							return;
						}
					}
					break;
			}

			base.DispatchChildMsg (ref m, ref handled);
		}

		/// <summary>
		/// A press on an edge starts a drag and saves the column's current width.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (itemResizable)
			{
				sizingIndex = HitTestSplit(e.Location);
				if (sizingIndex != -1)
				{
					isMouseSizing = true;
					saveItemWidth = items[sizingIndex].Width;
				}
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (itemResizable)
			{
				// zmiana szerokości headerItem
				if (isMouseSizing && sizingIndex != -1)
				{
					// New width is the saved width plus the horizontal distance from
					// DragStartMousePos, never below zero. Example: saved 60, moved +25 gives 85;
					// moved -80 gives 0.
					Point pos = MousePosition;
					int i = pos.X - DragStartMousePos.X;
					GHeaderItem item = Items[sizingIndex];
					int w = saveItemWidth;
					w += i;
					// Setting Width makes the item's OnResize raise ItemWidthChanged.
					item.Width = Math.Max(0, w);
				}
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			// The drag ends before the base handles the release.
			isMouseSizing = false;
			base.OnMouseUp (e);
		}

		protected override void OnPaintForeground(SkinPaintEventArgs e)
		{
			base.OnPaintForeground(e);
			// Paints an empty header cell to the right of the last column; width starts at that
			// column's right edge, or 0 with no items.
			int numItems = items.Count;
			int width = 0;
			if (numItems > 0)
				width = this.Items[numItems - 1].Right;

			// nie rysuj, gdy:
			if (fullLastColumnWidth && (numItems <= 0 || items[numItems - 1].Width > 0))
				return;

			// With virtual scrolling the start point is shifted by AutoScrollPosition.X.
			if (VirtualScroll)
				width -= AutoScrollPosition.X;
			// The filler is painted only if it starts inside the clip rectangle.
			if (width <= e.ClipRectangle.Right)
			{
				Rectangle rect = ClientRectangle;
				// The filler spans from the last column to the client right plus splitOffset.
				// Example: client right 200, last column ends at 140: X 140, width 66.
				Rectangle r = new Rectangle(width, rect.Top, rect.Right - width + splitOffset, rect.Height);
				// Part 0 is used with no hot or pressed state; without a skin state, the visual
				// styles header or a normal push button is drawn instead.
				SkinItemState state = LoadSkinState(0, Enabled, false, false);
				if (state != null)
				{
					state.Draw(e.DC, r);
				}
				else
				{
					if (Application.RenderWithVisualStyles)
					{
						HeaderRenderer.DrawItem(e.WinGraphics, r, HeaderState.Normal);
					}
					else
					{
						ButtonRenderer.DrawButton(e.WinGraphics, r, PushButtonState.Normal);
					}
				}
			}
		}

		/// <summary>
		/// Calls the ItemWidthChanged handlers, if any; items call this from their OnResize.
		/// </summary>
		protected virtual void OnItemWidthChanged(ColumnWidthChangedEventArgs e)
		{
			ColumnWidthChangedEventHandler handler = (ColumnWidthChangedEventHandler)Events[EventItemWidthChanged];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Calls the ItemClick handlers, if any; items call this on click and double click.
		/// </summary>
		protected virtual void OnItemClick(ColumnClickEventArgs e)
		{
			ColumnClickEventHandler handler = (ColumnClickEventHandler)Events[EventItemClick];
			if (handler != null)
				handler(this, e);
		}

		/// <summary>
		/// Private, yet items call it through their Header, which nested classes are allowed to do.
		/// </summary>
		private SkinItemState LoadSkinState(int partidx, bool enabled, bool hot, bool pressed)
		{
			return skinHelper.LoadSkinState(partidx, enabled, hot, pressed);
		}

		// --
		protected override Size DefaultSize	{ get { return new Size(100, 17); } }

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Layout")]
		public virtual int PreferredHeight
		{
			get
			{
				// Font height plus vertical padding plus 8 px. Example: font height 13 and no
				// padding give 21.
				int offset = FontHeight;
				offset += Padding.Vertical + 8;
				return offset;
			}
		}

		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Layout")]
		public virtual int PreferredWidth
		{
			get
			{
				// Sum of all item widths, with no padding or spacing added.
				int sum = 0;
				foreach (GHeaderItem item in Items)
				{
					sum += item.Width;
				}
				return sum;
			}
		}

		/// <summary>
		/// Input method editing is off by default for the header.
		/// </summary>
		protected override ImeMode DefaultImeMode { get	{ return ImeMode.Disable; } }

		// --

		/// <summary>
		/// Nazwa stylu skórki bloku.
		/// </summary>
		[Browsable(true)]
		[Category("DORLAVIO")]
		[Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[DefaultValue(DefaultSkin)]
		public string SkinName
		{
			get
			{
				return skinHelper.SkinName;
			}
			// A new skin name repaints the header.
			set
			{
				skinHelper.SkinName = value;
				Invalidate();
			}
		}

		// --- items

		private ColumnHeaderStyle style = ColumnHeaderStyle.Clickable;
		/// <summary>
		/// Określa czy kontrolka posiada efekty podczas kliknięcia na item (Style kontrolki ListView udostępnia tylko ColumnHeaderStyle.Clickable i ColumnHeaderStyle.None).
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(ColumnHeaderStyle.Clickable)]
		public ColumnHeaderStyle Style
		{
			get
			{
				return this.style;
			}
			// Items read this while painting to decide whether hot and pressed looks apply; the
			// header repaints on change.
			set
			{
				if (value != this.style)
				{
					this.style = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Items read this field directly for their widened rectangle; the header paint also skips
		/// its filler cell while it is set, unless the last column has zero width.
		/// </summary>
		private bool fullLastColumnWidth;
		/// <summary>
		/// Wypełnia pozostałą przestrzeń ostatniej kolumny paska.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool FullLastColumnWidth
		{
			get
			{
				return fullLastColumnWidth;
			}
			// A change repaints the header only.
			set
			{
				if (value != fullLastColumnWidth)
				{
					fullLastColumnWidth = value;
					Invalidate();
				}
			}
		}

		/// <summary>
		/// Created in InitNCControls through CreateItemCollection.
		/// </summary>
		private GHeaderItemCollection items;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("Behavior")]
		[Browsable(true)]
		public GHeaderItemCollection Items
		{
			get { return items; }
		}

		/// <summary>
		/// Pobiera pole (cell) z tablicą elementów.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GControlCollection GControls
		{
			// Hidden from the grid and not serialized, since Items serializes the columns.
			get { return base.GControls; }
		}

		/// <summary>
		/// Pozwala zmieniać rozmiar kolumn.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool ItemResizable
		{
			// Only stores the flag; the cursor, message and mouse handlers read it on their next
			// call.
			set {
				if (value != itemResizable)
                {
					itemResizable = value;
				}
			}
			get
			{
				return itemResizable;
			}
		}


		// --
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string Text
		{
			// Text and the border and scroll bar properties below are hidden from the property
			// grid and only pass through to the base.
			get { return base.Text; }
			set	{ base.Text = value; }
		}

		[Browsable(false)]
		public new Color BorderColor
		{
			get { return base.BorderColor; }
			set	{ base.BorderColor = value; }
		}

		[Browsable(false)]
		public new BorderStyle BorderStyle
		{
			get { return base.BorderStyle; }
			set	{ base.BorderStyle = value; }
		}

		/// <summary>
		/// The default None matches what the constructor sets.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(GScrollBars.None)]
		public new GScrollBars ScrollBars
		{
			get { return base.ScrollBars; }
			set	{ base.ScrollBars = value; }
		}

		/// <summary>
		/// Shown in the property grid; each item picks GPTextRenderer or GDITextRenderer from its
		/// own UseCompatibleTextRendering when painting.
		/// </summary>
		[Browsable(true)]
		public override bool UseCompatibleTextRendering
		{
			get	{ return base.UseCompatibleTextRendering; }
			set { base.UseCompatibleTextRendering = value; }
		}

		/// <summary>
		/// Reports that the control supports UseCompatibleTextRendering.
		/// </summary>
		protected override bool SupportsUseCompatibleTextRendering { get { return true; } }
	}
}
