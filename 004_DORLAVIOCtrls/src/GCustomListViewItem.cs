/*
 * A list item control that lays itself out and paints itself according to the View of the
 * GCustomListView it sits in, or according to its own stored view when it has no such parent. In
 * LargeIcon mode it computes an icon box and a label box from the list's large image size,
 * IconPadding, iconBorder and spacing values. It paints cover skins, the image, the state image,
 * an outline and a border, then the label text, and it places label editors over the label box and
 * resizes them as the text grows. In Details mode its sub items are docked left to right as child
 * controls, the first sub item carries Text and hosts the check box, and editors go into a sub
 * item's label portion. DockControls records the view on each layout and calls OnViewChanged when
 * it differs, which moves the check box and disposes any open label editor.
 */
using System;
using System.Globalization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Design;
	
namespace DORLAVIO.Ctrls
{
	public partial class GCustomListViewItem : GCustomListItem
	{

		public GCustomListViewItem( )
		{
			// Created here because the CoverSkin property and LoadCoverSkin use coverSkin without
			// a null check.
			coverSkin = new GSmartSkinHelper( this );
		}

		public GCustomListViewItem( string text, int imageIndex ) : this( )
		{
			Text = text;
			ImageIndex = imageIndex;
		}

		public GCustomListViewItem( string text, string imageKey ) : this( )
		{
			Text = text;
			ImageKey = imageKey;
		}

		/// <summary>
		/// In Details view with an inner check box, the box moves into the first sub item (see
		/// CheckBoxParent) and is placed by GetCheckBoxRect inside that sub item's padded client
		/// area instead of on the item itself.
		/// </summary>
		protected override void InitCheckBox( GCheckBox checkBox )
		{
			base.InitCheckBox ( checkBox );
			GCustomListView p = ListView;
			if ( ( p != null ) && ( p.View == View.Details ) && this.UseInnerCheckBox )
			{
				GScrollableControl parent = CheckBoxParent as GScrollableControl;
				Rectangle rect = GetCheckBoxRect( parent.PaddingClientRectangle );
				checkBox.Bounds = rect;
				checkBox.Parent = parent;
			}
		}

		#region Icon View

		/// <summary>
		/// Editor placement for LargeIcon view: the editor is added to the owner's non-client
		/// controls, so the label box is converted from item coordinates to owner coordinates.
		/// </summary>
		private void InitIconLabelEditor( GControl editor, int subItemIndex )
		{
			GCustomListBox p = Owner;
			p.NCControls.Add( editor );

			Rectangle rect = GetLabelRect( this.Text );

			//当项目过于窄小无法编辑时
			Rectangle maxRect = GetLabelRect( null );
			// Labels narrower than 30 pixels are widened around their centre so there is room to
			// type, e.g. width 20 inflates by 5 per side to 30, while width 21 inflates by 4 per
			// side to 29 because of integer division.
			if ( rect.Width < 30 )
				rect.Inflate( ( 30 - rect.Width ) / 2, 0 );

			//由于编辑器的父是列表视图容器，所以需要将编辑器坐标转换为相对列表视图容器的坐标
			rect.Location = PointToControl( p, rect.Location );
			editor.Bounds = rect;

			//对高度不做修改,只修改最大宽度
			editor.MaximumSize = new Size( maxRect.Width, editor.MaximumSize.Height );

			editor.AutoSize = false;
		}

		private void InitIconLabelEditor( GTextBox editor, int subItemIndex )
		{
			GCustomListBox p = Owner;
			p.NCControls.Add( editor );

			Rectangle rect = GetLabelRect( this.Text );

			//当项目过于窄小无法编辑时
			Rectangle maxRect = GetLabelRect( null );
			if ( rect.Width < 30 )
				rect.Inflate( ( 30 - rect.Width ) / 2, 0 );

			//由于编辑器的父是列表视图容器，所以需要将编辑器坐标转换为相对列表视图容器的坐标
			rect.Location = PointToControl( p, rect.Location );
			// The text box is grown by its border on each side so its text area lines up with the
			// painted label, and its maximum width allows the full available label width plus both
			// borders.
			rect.Inflate( editor.BorderSize );
			editor.Bounds = rect;
			editor.MaximumSize = new Size( maxRect.Width + editor.BorderSize.Width * 2, editor.MaximumSize.Height );

			//编辑器应该比Label宽,并且在标签编辑的过程中，文本编辑器会根据输入的大小自动修改编辑器文本区域大小

			editor.Multiline = true;
			editor.WordWrap = true;
			editor.AutoSize = false;
			editor.TextAlign = HorizontalAlignment.Center;
			// Removing before adding keeps a single subscription when the same editor is
			// initialised more than once.
			editor.ContentsResized -= new ContentsResizedEventHandler( this.OnEditorContentsResized );
			editor.ContentsResized += new ContentsResizedEventHandler( this.OnEditorContentsResized );
		}

		/// <summary>
		/// Refits the LargeIcon editor to its text as the user types: it measures the text wrapped
		/// to the available label width, converts that to a control size and keeps the editor
		/// horizontally centred on the label area.
		/// </summary>
		private void OnEditorContentsResized( object sender, ContentsResizedEventArgs e )
		{
			if ( ( View == View.LargeIcon ) && ( !IsSizeChanging ) )
			{
				Rectangle labelRect = GetLabelRect( null );
				GTextBox editor = (GTextBox)sender;
				labelRect.Inflate( editor.BorderSize );
				labelRect.Location = PointToControl( editor.Parent, labelRect.Location );

				string text = editor.Text;
				// An empty editor is measured as "0" so it keeps the height of one line instead of
				// collapsing.
				if ( string.IsNullOrEmpty( text ) )
					text = "0";

				Rectangle rect = labelRect;
				Size size;
				if ( UseCompatibleTextRendering )
					size = GPTextRenderer.MeasureText( text, editor.Font, new Size( rect.Width, 0 ), TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak, editor.ActualTextRenderingHint );
				else
					size = GDITextRenderer.MeasureText( text, editor.Font, new Size( rect.Width, 0 ), TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak, editor.ActualTextRenderingHint );
				size = editor.RichTextSizeToControlSize( size );

				// Once text is wider than the label area or taller than one preferred line, the
				// editor takes the full label width and grows in height only; the width never goes
				// below 30.
				bool isAdjust = ( size.Width > labelRect.Width ) || ( size.Height > editor.PreferredHeight );
				if ( isAdjust )
					size.Width = labelRect.Width;

				size.Width = Math.Max( 30, size.Width );

				// Unhooked during SetBounds so that a ContentsResized raised by this resize does
				// not re-enter the handler.
				editor.ContentsResized -= new ContentsResizedEventHandler( this.OnEditorContentsResized );
				editor.SetBounds( labelRect.Left + ( labelRect.Width - size.Width ) / 2, editor.Top, size.Width, size.Height );
				editor.ContentsResized += new ContentsResizedEventHandler( this.OnEditorContentsResized );
			}
		}

		/// <summary>
		/// Icon and label boxes for LargeIcon layout, in item client coordinates. Example: bounds
		/// 80x100, 48x48 images and IconPadding 4+4 give a 52x52 icon; X = (80 - 52) / 2 = 14 and Y
		/// = iconBorder. Without a parent list the Icon case falls through to Rectangle.Empty.
		/// </summary>
		public virtual Rectangle GetPortionRect( ItemBoundsPortion portion )
		{
			Size iconSize = Size.Empty;
			int iconYOffset;
			Rectangle bounds = ClientRectangle;

			switch ( portion )
			{
				case ItemBoundsPortion.Entire:
					return bounds;
				case ItemBoundsPortion.Icon:
					GCustomListView p = ListView;

					if ( p != null )
					{
						iconYOffset = p.iconBorder;
						if ( p.LargeImageList != null )
							iconSize = p.LargeImageList.ImageSize;

						iconSize += p.IconPadding.Size;
						int X = bounds.X + ( bounds.Width - iconSize.Width ) / 2;
						int Y = bounds.Y + iconYOffset;
						return new Rectangle( X, Y, iconSize.Width, iconSize.Height );
					}
					break;
				case ItemBoundsPortion.Label:
					string txt = this.Text;
					return GetLabelRect( txt );
				case ItemBoundsPortion.ItemOnly:
				default:
					return bounds;
			}

			return Rectangle.Empty;
		}

		/// <summary>
		/// Passing null returns the whole area available for text below the icon; passing text
		/// returns the box that text occupies, clipped to that area unless clip is false.
		/// </summary>
		private Rectangle GetLabelRect( string text )
		{
			return GetLabelRect( text, true );
		}

		private Rectangle GetLabelRect( string text, bool clip )
		{
			GCustomListView p = ListView;
			if ( p != null )
			{
				Size iconSize = Size.Empty;
				Rectangle bounds = ClientRectangle;

				int iconBorder = p.iconBorder;
				Point textOffset = p.TextOffset;
				int textIconSpacing = p.textIconSpacing;

				if ( p.LargeImageList != null )
					iconSize = p.LargeImageList.ImageSize;

				iconSize += p.IconPadding.Size;

				// Text starts below the icon, both icon borders and the spacing. Example: a
				// 52-pixel icon, iconBorder 2 and textIconSpacing 3 give textYStart = 59, and with
				// a zero TextOffset an 80x100 item yields an available area of (2, 59, 76, 41).
				int textYStart = bounds.Y + iconSize.Height + iconBorder * 2 + textIconSpacing;

				Rectangle labelBound = new Rectangle( bounds.X + iconBorder + textOffset.X, textYStart + textOffset.Y, bounds.Width - textOffset.X - iconBorder * 2, bounds.Bottom - textYStart - textOffset.Y );

				//字符串为空，返回可用区大小
				if ( text != null )
				{

					TextFormatFlags flags = TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
					if ( clip )
						flags |= TextFormatFlags.EndEllipsis;
					if ( p.LabelWrap )
						flags |= TextFormatFlags.WordBreak;

					Font stdFont = this.Font;
					Size oneLineSize;
					Size rectSize;

					if ( UseCompatibleTextRendering )
					{
						// The single "O" gives the height of one line and a minimum width, so
						// short labels are never narrower than one character.
						oneLineSize = GPTextRenderer.MeasureText( "O", stdFont, labelBound.Size, flags, this.ActualTextRenderingHint );
						rectSize = GPTextRenderer.MeasureText( text, stdFont, labelBound.Size, flags, this.ActualTextRenderingHint );
					}
					else
					{
						oneLineSize = GDITextRenderer.MeasureText( "O", stdFont, labelBound.Size, flags, this.ActualTextRenderingHint );
						rectSize = GDITextRenderer.MeasureText( text, stdFont, labelBound.Size, flags, this.ActualTextRenderingHint );
					}

					//不是单行时
					if ( clip )
						rectSize.Height = Math.Min( rectSize.Height, labelBound.Height );

					// Text that wraps onto more than one line takes the full available width, so a
					// multi-line label stays centred as a block.
					if ( rectSize.Height > oneLineSize.Height )
						rectSize.Width = labelBound.Width;

					if ( rectSize.Width < oneLineSize.Width )
						rectSize.Width = oneLineSize.Width;

					Rectangle r = new Rectangle( labelBound.Left + ( labelBound.Width - rectSize.Width ) / 2, labelBound.Y, rectSize.Width, rectSize.Height );

					// Two extra pixels of height, then clipping trims anything that would pass the
					// bottom of the available area.
					r.Height += 2;

					//此项目不是只有一行,需要进行尺寸限制
					if ( clip )
					{
						if ( r.Bottom > labelBound.Bottom )
							r.Height -= r.Bottom - labelBound.Bottom;
					}

					return r;
				}
				return labelBound;
			}
			return Rectangle.Empty;
		}

		/// <summary>
		/// In LargeIcon view with labels shown, when the unclipped label is wider or taller than
		/// the available area the full text becomes the tip. It is placed over the label, no
		/// further left than the available area, shifted by TipTextOffset, and is as wide as the
		/// area plus that offset on both sides.
		/// </summary>
		protected override void OnGetToolTip( GControlToolTipEventArgs e )
		{
			base.OnGetToolTip ( e );
			if ( !e.Cancel && String.IsNullOrEmpty( e.ToolTipText ) )			//显示名称
			{
				string text = this.Text;
				GCustomListView p = ListView;
				if ( ( p != null ) && ( p.View == View.LargeIcon ) && !p.HideLabels && !string.IsNullOrEmpty( text ) )
				{
					Rectangle rect = GetLabelRect( text, false );
					Rectangle maxRect = GetLabelRect( null );
					if ( ( rect.Width > maxRect.Width ) || ( rect.Height > maxRect.Height ) )
					{
						e.ToolTipText = text;
						Point pt = new Point( Math.Max( rect.Left, maxRect.X ), rect.Top );
						pt.Offset( -e.TipTextOffset.X, -e.TipTextOffset.Y );
						e.Position = PointToScreen( pt );
						e.Size = new Size( maxRect.Width + e.TipTextOffset.X * 2, e.Size.Height );
					}
				}
			}
		}

		/// <summary>
		/// Paints four strips of thickness iconBorder around rect. Example: rect (10, 10, 32, 32)
		/// with border 2 gives left (8, 8, 2, 36), top (10, 8, 32, 2), right (42, 8, 2, 36) and
		/// bottom (8, 42, 34, 2); the bottom reuses the right strip's position to find its span.
		/// </summary>
		protected virtual void DrawIconBorder( SkinPaintEventArgs e, Rectangle rect, int iconBorder, Color clrBorder )
		{
			int iconL = rect.X, iconT = rect.Y, iconWidth = rect.Width, iconHeight = rect.Height;
			Rectangle borderRc = Rectangle.Empty;

			//左
			borderRc.X = iconL - iconBorder;
			borderRc.Y = iconT - iconBorder;
			borderRc.Width = iconBorder;
			borderRc.Height = iconHeight + iconBorder * 2;
			GControlPaint.PaintBackColor( e, borderRc, clrBorder );

			//上
			borderRc.X = borderRc.Right;
			borderRc.Width = iconWidth;
			borderRc.Height = iconBorder;
			GControlPaint.PaintBackColor( e, borderRc, clrBorder );

			//右
			borderRc.X = borderRc.Right;
			borderRc.Width = iconBorder;
			borderRc.Height = iconHeight + iconBorder * 2;
			GControlPaint.PaintBackColor( e, borderRc, clrBorder );

			//下
			borderRc.Y = borderRc.Bottom - iconBorder;
			int tmpRight = borderRc.Left;
			borderRc.X = borderRc.Left - iconWidth - iconBorder;
			borderRc.Width = tmpRight - borderRc.X; ;
			borderRc.Height = iconBorder;
			GControlPaint.PaintBackColor( e, borderRc, clrBorder );
		}

		/// <summary>
		/// Part 0 of the item's cover skin is used in LargeIcon view and part 1 otherwise, falling
		/// back to part 0 when part 1 has no state; the background cover always comes from the list
		/// view.
		/// </summary>
		private void LoadCoverSkin( GCustomListView listView, bool enabled, bool hot, bool selected, bool focused, out SkinItemState backCover, out SkinItemState iconCover )
		{
			int partType = 0;
			if ( View != View.LargeIcon )
				partType = 1;
			iconCover = coverSkin.LoadSkinState( partType, enabled, hot, selected, focused );
			if ( ( iconCover == null ) && ( partType != 0 ) )
				iconCover = coverSkin.LoadSkinState( 0, enabled, hot, selected, focused );

			backCover = listView.LoadCoverSkin( enabled, hot, selected, focused );
		}

		protected virtual void OnPaintIconImage( SkinPaintEventArgs e, Rectangle iconRect, Padding iconPadding )
		{
			GCustomListView listView = ListView;
			if ( listView != null )
			{
				ImageList iml = listView.ImageList;
				if ( iml != null )
				{
					Rectangle realIconRect = LayoutUtils.DeflateRect( iconRect, iconPadding );

					int idx = ImageIndex;

					// A negative index lets the list view supply one through RaiseGetImageIndex
					// before the index is checked against the image list.
					if ( idx < 0 )
					{
						listView.RaiseGetImageIndex( this );
						idx = ImageIndex;
					}

					bool selected = Selected;
					bool idxIsVld = ( idx >= 0 ) && ( idx < iml.Images.Count );

					// Covers are drawn when there is no usable image, or always when
					// AlwaysShowCover is set. The background cover is skipped only when an icon
					// cover exists and IconPadding is empty; the icon cover is drawn only in place
					// of a missing image.
					if ( ( !idxIsVld ) || ( listView.AlwaysShowCover ) )
					{
						SkinItemState backCover, iconCover;
						LoadCoverSkin( listView, Enabled, Hot, selected, Focused, out backCover, out iconCover );
						if ( backCover != null )
						{
							if ( ( iconCover == null ) || ( iconRect != realIconRect ) )
								backCover.Draw( e.WinGraphics, iconRect );
						}
						if ( ( iconCover != null ) && ( !idxIsVld ) )
						{
							iconCover.Draw( e.WinGraphics, realIconRect );
						}
					}

					//高亮层 阴影层
					if ( idxIsVld )
					{
						int hotLightStyle = 0;
						int replacingColor = -1;
						int actualColor = -1;
						bool border = listView.BorderSelect;

						// Highlight flags are applied to the image only when BorderSelect is off;
						// with BorderSelect, OnPaintIcon marks selected and hot items by drawing a
						// border instead.
						if ( !border )
						{
							if ( selected )
							{
								hotLightStyle |= 0x04;
								actualColor = unchecked( (int)0xFF000000 );
							}
							else if ( Hot )
							{
								hotLightStyle |= 0x02;
								actualColor = unchecked( (int)0xFF000000 );
							}
						}

						WindowsGraphics wg = e.WinGraphics;
						wg.DrawImageList( iml, realIconRect, idx, replacingColor, actualColor, hotLightStyle );
					}
				}
			}
		}

		protected virtual void OnPaintIcon( SkinPaintEventArgs e, Rectangle iconBounds )
		{
			GCustomListView listView = this.ListView;
			bool selected = Selected;
			bool hot = Hot;
			int iconBorder = listView.iconBorder;
			bool alwaysBorder = listView.BorderSelect;
			Color clrOutline = listView.OutlineColor;
			Padding iconPadding = listView.IconPadding;

			Rectangle iconRect = LayoutUtils.DeflateRect( iconBounds, iconPadding );

			int iconL = iconBounds.X, iconT = iconBounds.Y;

			ImageList iml = ImageList;
			if ( iml != null )
			{
				// A fully opaque outline without transparency rendering uses a GDI pen; otherwise
				// a GDI+ pen is used with width and height reduced by one, because GDI+
				// DrawRectangle covers one pixel more to the right and bottom than the GDI call.
				if ( clrOutline.A > 0 )
				{
					Rectangle outlineRc = iconBounds;
					outlineRc.Inflate( 1, 1 );
					if ( ( clrOutline.A == 0xff ) && ( !e.RenderTransparency ) )
					{
						WindowsGraphics wg = e.WinGraphics;
						using ( WindowsPen pen = new WindowsPen( wg.DeviceContext, WindowsPenStyle.Solid, 1, clrOutline ) )
						{
							wg.DrawRectangle( pen, outlineRc );
						}
					}
					else
					{
						outlineRc.Width -= 1;
						outlineRc.Height -= 1;
						Pen pen = new Pen( clrOutline, 1 );
						e.Graphics.DrawRectangle( pen, outlineRc );
						pen.Dispose( );
					}
				}

				OnPaintIconImage( e, iconBounds, iconPadding );
			}

			ImageList stateIml = StateImageList;
			if ( stateIml != null )
			{
				int idx = StateImageIndex;
				if ( ( idx >= 0 ) && ( idx < stateIml.Images.Count ) )
				{
					// A state image the same size as the padded icon is drawn from the icon
					// bounds' top-left corner; any other size is aligned to the padded icon's
					// bottom-right corner at its own size.
					if ( iconRect.Size == stateIml.ImageSize )
						e.WinGraphics.DrawImageList( stateIml, new Rectangle( iconL, iconT, iconRect.Width, iconRect.Height ), idx );
					else
						e.WinGraphics.DrawImageList( stateIml, iconRect.Right - stateIml.ImageSize.Width, iconRect.Bottom - stateIml.ImageSize.Height, 0, 0, idx );
				}
			}

			//边框层
			if ( alwaysBorder )
			{
				Color clrBorder;
				// Selected items get a border only when the highlight colour has some alpha, and
				// return early; hot items that are not selected get a border in the hotlight
				// colour under the same alpha rule.
				if ( selected )
				{
					clrBorder = listView.ActualHighlightBackColor;
					//Win7的ListView无论如何,貌似都有边框效果
					if ( clrBorder.A > 0 )
					{
						DrawIconBorder( e, iconBounds, iconBorder, clrBorder );
						return;
					}
				}
				else if ( hot )
				{
					clrBorder = listView.HotlightBackColor;
					if ( clrBorder.A > 0 )
					{
						DrawIconBorder( e, iconBounds, iconBorder, clrBorder );
					}
				}
			}

		}

		protected virtual void OnPaintLabel( SkinPaintEventArgs e, Rectangle textBounds, Font textFont, Color textBackColor, Color textForeColor )
		{
			bool focused = Selectable && Focused;
			GCustomListView listView = ListView;
			string itemText = Text;


			if ( !String.IsNullOrEmpty( itemText ) )
			{
				TextFormatFlags flags;
				flags = TextFormatFlags.EndEllipsis | TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.TextBoxControl;
				if ( ( listView != null ) && ( listView.LabelWrap ) )
					flags |= TextFormatFlags.WordBreak;

				// The label background is filled only for a non-transparent colour, and the focus
				// rectangle is drawn only for a focused, selectable item with focus cues on.
				if ( textBackColor.A > 0 )
				{
					GControlPaint.PaintBackColor( e, textBounds, textBackColor );
				}

				if ( UseCompatibleTextRendering )
				{
					GPTextRenderer.DrawText( e.Graphics, itemText, textFont, textBounds, textForeColor, flags );
				}
				else
				{
					GDITextRenderer.DrawText( e.WinGraphics, itemText, textFont, textBounds, textForeColor, flags );
					// GDI text drawing goes through NeedFixAlpha so the alpha channel is restored
					// afterwards.
					e.NeedFixAlpha = true;
				}

				//绘制焦点矩形
				if ( ( focused ) && ( ShowFocusCues ) )
					GControlPaint.DrawFocusRectangle( e.WinGraphics, textBounds );
			}
		}

		/// <summary>
		/// Paints a LargeIcon item: it chooses back and fore colours from the list's highlight or
		/// hotlight colours, lets the item skin paint the whole client area and override the
		/// background and font, then draws the icon and, unless labels are hidden or the item is
		/// being edited, the label.
		/// </summary>
		protected virtual void DrawIconDefault( SkinPaintEventArgs e )
		{
			GCustomListView listView = ListView;
			bool focused = Selectable && Focused;
			bool selected = Selectable && ( Selected || Pressed );
			bool hot = Hot;
			// The skin is asked for a hot state only when the item is hot but not focused.
			SkinItemState state = skinHelper.LoadSkinState( Enabled, hot && ( !focused ), selected, focused );

			Color foreColor = ForeColor;
			Color backColor = Color.Empty;
			Font font = Font;
			Font tmpFont = font;

			Rectangle iconBounds = GetPortionRect( ItemBoundsPortion.Icon );
			Color color;

			if ( listView != null )
			{
				if ( selected )
				{
					color = listView.ActualHighlightBackColor;
					// A colour with alpha 0 counts as unset and keeps the default.
					if ( color.A > 0 )
						backColor = color;

					color = listView.ActualHighlightForeColor;
					if ( color.A > 0 )
						foreColor = color;
				}
				else if ( hot )
				{
					color = listView.HotlightBackColor;
					if ( color.A > 0 )
						backColor = color;

					color = listView.HotlightForeColor;
					if ( color.A > 0 )
						foreColor = color;
				}
			}

			if ( state != null )
			{
				state.Draw( e.DC, ClientRectangle );

				if ( state.BackColor.A > 0 )
					backColor = state.BackColor;

				tmpFont = state.GetFont( tmpFont, ref foreColor );
			}

			if ( listView != null )
			{

				OnPaintIcon( e, iconBounds );

				if ( ( !listView.HideLabels ) && !IsEditing )
				{
					Rectangle labelBounds = GetPortionRect( ItemBoundsPortion.Label );
					OnPaintLabel( e, labelBounds, tmpFont, backColor, foreColor );
				}
			}

			// The skin may return a different font; only such a font is disposed here, never the
			// item's own Font.
			if ( tmpFont != font )
				tmpFont.Dispose( );
		}

		#endregion

		#region 成员变量及属性

		/// <summary>
		/// Held in an sbyte, so only values from -128 through 127 come back unchanged from
		/// StateImageIndex.
		/// </summary>
		private sbyte stateIndex = -1;


		/// <summary>
		/// Created on first use; it resolves ImageIndex and ImageKey against the parent list's
		/// ImageList.
		/// </summary>
		internal GIconListViewItemImageIndexer ImageIndexer
		{
			get
			{
				if ( imageIndexer == null )
					imageIndexer = new GIconListViewItemImageIndexer( this );
				return imageIndexer;
			}
		}
		private GIconListViewItemImageIndexer imageIndexer;

		[Category( "DORLAVIO" )]
		[DefaultValue( "" )]
		[Editor( typeof( SkinNameAndPartTypeEditor ), typeof( UITypeEditor ) )]
		[Browsable( true )]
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

		[Browsable( false )]
		public ImageList ImageList
		{
			get
			{
				GCustomListView p = ListView;
				if ( p != null )
					return p.ImageList;
				return null;
			}
		}

		private GSmartSkinHelper coverSkin;

		[Category( "Behavior" )]
		[DefaultValue( -1 )]
		[Localizable( true )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof( UITypeEditor ) )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual int ImageIndex
		{
			get
			{
				//如果绑定了图像列表,而ImageIndex 大于图像列表的计数,则返回图像列表的最后一项
				if ( ( ImageIndexer.Index != -1 ) && ( ImageList != null ) && ( ImageIndexer.Index >= ImageList.Images.Count ) )
				{
					return ImageList.Images.Count - 1;
				}
				return ImageIndexer.Index;
			}
			set
			{
				// -1 means no image; anything lower throws ArgumentOutOfRangeException.
				if ( value < -1 )
				{
					throw new ArgumentOutOfRangeException( "ImageIndex", string.Format( "Value of '{1}' is not valid for '{0}'. '{0}' should be greater than {2} and less than {3}.", "ImageIndex", value.ToString( CultureInfo.CurrentCulture ), ( -1 ).ToString( CultureInfo.CurrentCulture ), Int32.MaxValue.ToString( CultureInfo.CurrentCulture ) ) );
				}
				ImageIndexer.Index = value;

				if ( CanInvoke )
					this.Invalidate( );
			}
		}

		[Category( "Behavior" )]
		[DefaultValue( "" )]
		[Localizable( true )]
		[TypeConverter( typeof( ImageKeyConverter ) )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, SystemDesign", typeof( UITypeEditor ) )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public virtual string ImageKey
		{
			get
			{
				return this.ImageIndexer.Key;
			}
			set
			{
				this.ImageIndexer.Key = value;
				this.Invalidate( );
			}
		}

		[Browsable( false )]
		public ImageList StateImageList
		{
			get
			{
				return this.ListView.StateImageList;
			}
		}

		[Category( "Behavior" )]
		[DefaultValue( -1 )]
		[Localizable( true )]
		[TypeConverter( typeof( NoneExcludedImageIndexConverter ) )]
		[Editor( "System.Windows.Forms.Design.ImageIndexEditor, SystemDesign", typeof( UITypeEditor ) )]
		public int StateImageIndex
		{
			get
			{
				return stateIndex;
			}
			set
			{
				if ( value != stateIndex )
				{
					stateIndex = (sbyte)value;
					this.Invalidate( );
				}
			}
		}

		internal class GIconListViewItemImageIndexer : ImageListIndexer
		{
			private GCustomListViewItem owner;

			public GIconListViewItemImageIndexer( GCustomListViewItem item )
			{
				owner = item;
			}

			/// <summary>
			/// Always follows the owning item's list view ImageList; assignments are ignored.
			/// </summary>
			public override ImageList ImageList
			{
				get
				{
					if ( owner != null )
						return owner.ImageList;
					return null;
				}
				set
				{
				}
			}
		}

		/// <summary>
		/// Also reports a tip when, in LargeIcon view with labels shown, the unclipped label
		/// exceeds the area available for it, matching the condition OnGetToolTip uses to supply
		/// the text.
		/// </summary>
		public override bool HasToolTip
		{
			get
			{
				bool hasToolTip = base.HasToolTip;
				string text = Text;
				GCustomListView p = ListView;

				if ( ( p != null ) && ( p.View == View.LargeIcon ) && !p.HideLabels && ( !hasToolTip ) && !string.IsNullOrEmpty( text ) )
				{
					Rectangle rect = GetLabelRect( Text, false );
					Rectangle maxRect = GetLabelRect( null );
					if ( ( rect.Width > maxRect.Width ) || ( rect.Height > maxRect.Height ) )
					{
						return true;
					}
				}
				return hasToolTip;
			}
		}

		#endregion

		#region Detail View

		public GCustomListViewItem( string text ) : this( )
		{
			Text = text;
		}

		public override string Text
		{
			get
			{
				// In Details view with sub items, the text lives in the first sub item; the setter
				// writes both it and the base text so the value survives a switch to another view.
				if ( ( View == View.Details ) && ( subItems != null ) && ( subItems.Count > 0 ) && ( View == View.Details ) )
				{
					return subItems[0].Text;
				}
				return base.Text;
			}
			set
			{
				if ( ( subItems != null ) && ( subItems.Count > 0 ) && ( View == View.Details ) )
				{
					subItems[0].Text = value;
				}
				base.Text = value;
			}
		}
		protected override IGControlContainer CheckBoxParent
		{
			get
			{
				if ( ( View == View.Details ) && ( subItems != null ) && ( subItems.Count > 0 ) )
				{
					return subItems[0];
				}
				return this;
			}
		}

		/// <summary>
		/// The previous view is captured before ViewInternal is refreshed from View, so a change
		/// made on the parent list is detected here; OnViewChanged runs after sub items are docked
		/// or hidden.
		/// </summary>
		protected override void DockControls( )
		{
			View v = ViewInternal;
			View view = View;
			this.ViewInternal = view;

			base.DockControls( );
			if ( view == View.Details )
				DockDetailsSubItems( );
			else
				HideDetailsSubItems( );

			if ( v != view )
				this.OnViewChanged( EventArgs.Empty );
		}

		/// <summary>
		/// Moves the check box to the parent for the new view and initialises it again there, then
		/// closes any label editor, whose placement depended on the old view.
		/// </summary>
		protected virtual void OnViewChanged( EventArgs e )
		{
			GCheckBox cb = this.CheckBoxInternal;
			IGControlContainer c = this.CheckBoxParent;

			if ( ( cb != null ) && ( cb.Parent != c ) )
			{
				cb.Parent = c;
				InitCheckBox( cb );
			}

			DisposeLabelEditor( );
		}

		/// <summary>
		/// LargeIcon and Details get their own editor placement; every other view uses the base
		/// placement.
		/// </summary>
		protected override void InitLabelEditor( GTextBox editor, int subItemIndex )
		{
			switch ( View )
			{
				case View.LargeIcon:
					InitIconLabelEditor( editor, subItemIndex );
					break;
				case View.Details:
					InitDetailsLabelEditor( editor, subItemIndex );
					break;
				default:
					base.InitLabelEditor ( editor, subItemIndex );
					break;
			}
		}

		protected override void InitLabelEditor( GControl editor, int subItemIndex )
		{
			switch ( View )
			{
				case View.LargeIcon:
					InitIconLabelEditor( editor, subItemIndex );
					break;
				case View.Details:
					InitDetailsLabelEditor( editor, subItemIndex );
					break;
				default:
					base.InitLabelEditor ( editor, subItemIndex );
					break;
			}
		}

		protected override void OnPaintForeground( SkinPaintEventArgs e )
		{
			switch ( View )
			{
				case View.LargeIcon:
					DrawIconDefault( e );
					break;
				case View.Details:
				default:
					base.OnPaintForeground ( e );
					break;
			}
		}

		#endregion

		#region 成员变量及属性

		private View viewStyle;
		internal int columnVersion;
		private View ViewInternal
		{
			get
			{
				return viewStyle;
			}
			set
			{
				viewStyle = value;
			}
		}

		[DefaultValue( View.Details )]
		[Category( "Behavior" )]
		public View View
		{
			// An attached item always reports the list's view; ViewInternal matters only when
			// there is no parent list.
			get
			{
				GCustomListView p = ListView;
				if ( p != null )
					return p.View;
				return this.ViewInternal;
			}
			set
			{
				// When attached, the change goes to the list view. A detached item stores it
				// itself, re-lays out its sub items, raises OnViewChanged and repaints.
				GCustomListView p = ListView;
				if ( p != null )
				{
					p.View = value;
				}
				else if ( value != ViewInternal )
				{
					ViewInternal = value;
					PerformDockLayout( );
					this.OnViewChanged( EventArgs.Empty );
					this.Invalidate( );
				}
			}
		}

		[Browsable( false )]
		public GCustomListView ListView
		{
			get
			{
				// Null when the parent is not a GCustomListView, which the members above treat as
				// having no list.
				return this.Parent as GCustomListView;
			}
		}

		private GCustomListViewSubItemCollection subItems;
		[Browsable( false )]
		public int SubItemCount
		{
			get
			{
				if ( subItems != null )
					return subItems.Count;
				return 0;
			}
		}

		[DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
		public GCustomListViewSubItemCollection SubItems
		{
			// Created on first access; SubItemCount reports 0 without creating it.
			get
			{
				if ( subItems == null )
					subItems = new GCustomListViewSubItemCollection( this );
				return subItems;
			}
		}

		[Browsable( false )]
		public bool Visible
		{
			get
			{
				return base.Visible;
			}
			set
			{
				base.Visible = value;
			}
		}

		[DefaultValue( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		[Browsable( false )]
		public bool TabStop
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

		[DefaultValue( 0 )]
		[Browsable( false )]
		public int TabIndex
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

		[Browsable( false )]
		public AnchorStyles Anchor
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

		[Browsable( false )]
		public DockStyle Dock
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

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public Point Location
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

		[Browsable( false )]
		[DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
		public new Padding Padding
		{
			get
			{
				return base.Padding;
			}
			set
			{
				base.Padding = value;
			}
		}

		#endregion

		protected override void Dispose( bool disposing )
		{
			base.Dispose ( disposing );
			this.subItems = null;
		}

		protected override void InitNCControls( )
		{
			base.InitNCControls( );
			// Every child control is docked only at design time.
			DockAllControl = DesignMode;
		}

		protected override void OnGControlRemoved( GControlEventArgs e )
		{
			base.OnGControlRemoved ( e );
			GCustomListViewSubItem subItem = e.Control as GCustomListViewSubItem;
			// At run time, sub items removed from the child controls (for example by the
			// collection's Remove or Clear) are disposed; in design mode they are kept.
			if ( ( subItem != null ) && ( !DesignMode ) )
			{
				subItem.Dispose( );
			}
		}

		#region 详细选项相关

		/// <summary>
		/// Places sub items side by side at their own widths and full item height, recording each
		/// one's position in cacheIndex. Example: widths 100 and 60 put them at x 0 and 100, and in
		/// design mode the item is widened to at least 180.
		/// </summary>
		private void DockDetailsSubItems( )
		{
			if ( ( subItems != null ) && ( subItems.Count > 0 ) )
			{
				Rectangle rect = ClientRectangle;
				Rectangle r = rect;
				int left = r.Left;
				int cacheIndex = 0;
				foreach ( GCustomListViewSubItem subItem in subItems )
				{
					subItem.Show( );
					subItem.SetBoundsInternal( left, r.Y, subItem.Width, r.Height );
					subItem.cacheIndex = cacheIndex;
					cacheIndex++;
					left += subItem.Width;
				}

				//设计时限制宽度
				if ( DesignMode )
				{
					if ( Width < ( left + 20 ) )
						Width = ( left + 20 );
				}
			}
		}

		internal void HideDetailsSubItems( )
		{
			if ( subItems != null )
			{
				foreach ( GCustomListViewSubItem subItem in subItems )
				{
					subItem.Hide( );
				}
			}
		}

		private void InitDetailsLabelEditor( GControl editor, int subItemIndex )
		{
			// Indexes outside the sub item range leave the editor unplaced.
			if ( subItems != null && ( subItemIndex >= 0 ) && ( subItemIndex < subItems.Count ) )
			{
				GCustomListViewSubItem subItem = subItems[subItemIndex];
                this.InitLabelEditor(editor, subItem);
			}
		}

		private void InitDetailsLabelEditor( GTextBox editor, int subItemIndex )
		{
			if ( subItems != null && ( subItemIndex >= 0 ) && ( subItemIndex < subItems.Count ) )
			{
				GCustomListViewSubItem subItem = subItems[subItemIndex];
                this.InitLabelEditor(editor, subItem);
			}
		}

		protected virtual void InitLabelEditor( GTextBox editor, GCustomListViewSubItem subItem )
		{
			InitLabelEditorInner( editor, subItem );
		}
		protected virtual void InitLabelEditor( GControl editor, GCustomListViewSubItem subItem )
		{
			InitLabelEditorInner( editor, subItem );
		}

		/// <summary>
		/// The editor becomes a child of the sub item, is clipped to the sub item's padded height
		/// and is centred vertically in its label portion. Example: padded height 20 and editor
		/// height 24 give height 20 at offset 0.
		/// </summary>
		private void InitLabelEditorInner( GControl editor, GCustomListViewSubItem subItem )
		{
			subItem.GControls.Add( editor );
			Rectangle rect = subItem.PaddingClientRectangle;
			int height = editor.Height;
			if ( height > rect.Height )
				height = rect.Height;

			Rectangle labelRect = GetItemClientPortionRect( rect, ItemBoundsPortion.Label );
			editor.Bounds = new Rectangle( labelRect.Left, labelRect.Top + ( labelRect.Height - height ) / 2, labelRect.Width, height );
		}

		/// <summary>
		/// Details-view portions of a row, measured from the left. Example: itemRect (0, 0, 100,
		/// 20), contentBorder 2, check width 13, iconTextSpacing 3 and 16-pixel small images give a
		/// label at x = 2 + 13 + 3 + 16 + 3 = 37, width 63. Icon returns Rectangle.Empty without a
		/// small image list, and every portion does so without a parent list.
		/// </summary>
		public virtual Rectangle GetItemClientPortionRect( Rectangle itemRect, ItemBoundsPortion portion )
		{
			int portionTmp;
			GCustomListView p = ListView;
			if ( p != null )
			{
				ImageList imageList = p.SmallImageList;

				switch ( portion )
				{
					case ItemBoundsPortion.Entire:
						return itemRect;
					case ItemBoundsPortion.Icon:
						{
							portionTmp = itemRect.X + p.contentBorder;

							if ( p.CheckBoxes )
								portionTmp += p.idealCheckWidth + p.iconTextSpacing;

							if ( imageList != null )
							{
								Size iconSize = imageList.ImageSize;
								Rectangle r = new Rectangle( portionTmp, itemRect.Y + ( itemRect.Height - iconSize.Height ) / 2, iconSize.Width, iconSize.Height );
								return r;
							}
						}
						break;
					case ItemBoundsPortion.Label:
						{

							portionTmp = itemRect.X + p.contentBorder;
							if ( p.CheckBoxes )
								portionTmp += p.idealCheckWidth + p.iconTextSpacing;

							if ( imageList != null )
							{
								portionTmp += imageList.ImageSize.Width + p.iconTextSpacing;
							}
							Rectangle r = new Rectangle( portionTmp, itemRect.Y, itemRect.Width + itemRect.X - portionTmp, itemRect.Height );
							return r;
						}
					case ItemBoundsPortion.ItemOnly:
					default:
						return itemRect;
				}
			}
			return Rectangle.Empty;
		}

		public Rectangle GetCheckBoxRect( Rectangle itemRect )
		{
			GCustomListView p = ListView;
			int portionTmp;
			portionTmp = itemRect.Left + p.contentBorder;

			// With CheckBoxes off there is no box and Rectangle.Empty is returned; otherwise the
			// ideal-size box is centred vertically.
			if ( p.CheckBoxes )
			{
				Rectangle r = new Rectangle( portionTmp, itemRect.Y + ( itemRect.Height - p.idealCheckHeight ) / 2, p.idealCheckWidth, p.idealCheckHeight );
				return r;
			}
			return Rectangle.Empty;
		}

		protected override Rectangle FillRectangle
		{
			get
			{
				Rectangle rect = base.FillRectangle;
				GCustomListView p = ListView;

				// Without FullRowSelect, the painted fill stops at the header's preferred width
				// instead of spanning the item.
				if ( ( p != null ) && ( !p.FullRowSelect ) )
				{
					rect.Width = p.Header.PreferredWidth;
				}
				return rect;
			}
		}

		#endregion
	}
}
