/*
 * Paints and provides tooltips for one cell of a GCustomListView row, nested inside a
 * GCustomListViewItem. The cell draws only in Details view and only when it is linked to a header
 * column. The cell with cacheIndex 0 draws the row's small icon, the state icon and then the label
 * in the label portion; other cells draw text across their padded client area. The text is aligned
 * by the column's TextAlign and drawn with the GDI+ or the GDI renderer. When the single-line text
 * does not fit the padded client area, HasToolTip reports true and OnGetToolTip supplies the full
 * text placed over the cell.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// 扩展列表树状图的子列表项的Item
    /// </summary>
    [Designer("DORLAVIO.Ctrls.Design.GCustomListViewSubItemDesigner, DORLAVIO.Ctrls.Design")]
    public class GCustomListViewSubItem : GScrollableControl
    {
        #region Constructors

        public GCustomListViewSubItem()
        {
            HandleMessage = true;
        }

        public GCustomListViewSubItem(string text)
            : this()
        {
            // Null or empty text leaves TextInternal at its default.
            if (!string.IsNullOrEmpty(text))
            {
                this.TextInternal = text;
            }
        }

        #endregion Constructors

        #region Protected Members

        /// <summary>
        /// The header column this cell is drawn against; while it is null, OnPaintForeground draws
        /// nothing of its own.
        /// </summary>
        internal DORLAVIO.Ctrls.GHeader.GHeaderItem headerItem;
        /// <summary>
        /// Zero selects the first-column painting path with icons; any other value draws text only.
        /// </summary>
        internal int cacheIndex;

        #endregion Protected Members

        #region Methods

        /// <summary>
        /// The 4-pixel left inset shrinks PaddingClientRectangle, which sets both the text area and
        /// the tooltip overflow test.
        /// </summary>
        protected override Padding DefaultPadding
        {
            get
            {
                return new Padding(4, 0, 0, 0);
            }
        }

        protected override void OnPaintForeground(DORLAVIO.Forms.SkinPaintEventArgs e)
        {
            base.OnPaintForeground(e);

            GCustomListViewItem li = this.Parent as GCustomListViewItem;
            GCustomListView parentListView = li.Parent as GCustomListView;
            // All three conditions must hold: a linked column, a list view two levels up, and
            // Details view.
            if (this.headerItem == null || parentListView == null || parentListView.View != System.Windows.Forms.View.Details)
            {
                // Not details view or matching objects - kick back
                return;
            }

            // Get our member rect
            Rectangle textRect = this.PaddingClientRectangle;

            // Only the first column carries the row's icons, so it computes separate icon and
            // label portions inside the cell.
            if (cacheIndex == 0)
            {
                bool fullRowSelect = parentListView.FullRowSelect;
                ImageList il = parentListView.SmallImageList;
                if (il != null)
                {
                    int ii = li.ImageIndex;
                    // A negative or out-of-range image index skips both icons but still draws the
                    // label below.
                    if (ii >= 0 && ii < il.Images.Count)
                    {
                        int backColor = -16777216;// 0xFF000000
                        int foreColor = -16777216;// 0xFF000000


                        int styleFlags = 0;
                        if (li.Selected)
                        {
                            styleFlags |= 0x2;
                            foreColor = -16777216;
                        }

                        // The icon rectangle comes from the item, and the state image is drawn
                        // into the same rectangle after the small icon.
                        Rectangle drawRect = li.GetItemClientPortionRect(textRect, ItemBoundsPortion.Icon);

                        // Draw icon
                        e.WinGraphics.DrawImageList(il, drawRect, ii, backColor, foreColor, styleFlags);

                        int ssi = li.StateImageIndex;
                        ImageList ssil = li.StateImageList;
                        // The state image is drawn only when its own list exists and its index is
                        // in range, independent of the small-icon index.
                        if (ssil != null && ssi >= 0 && ssi < ssil.Images.Count)
                        {
                            e.WinGraphics.DrawImageList(ssil, drawRect, ssi, backColor, foreColor, styleFlags);
                        }
                    }
                }

                string text = this.Text;
                if (!string.IsNullOrEmpty(text))
                {
                    // The text rect is narrowed to the label portion, so the text starts after the
                    // icon instead of under it.
                    textRect = li.GetItemClientPortionRect(textRect, ItemBoundsPortion.Label);
                    PaintText(parentListView, textRect, e);
                }
                return;
            }
            else
            {
                // Non-first columns use the whole padded client area for text.
                PaintText(parentListView, textRect, e);
            }
        }

        private void PaintText(GCustomListView listView, Rectangle textRect, DORLAVIO.Forms.SkinPaintEventArgs e)
        {
            string text = this.Text;
            if (!string.IsNullOrEmpty(text))
            {
                // The alignment comes from the column, not the cell: Center maps to
                // HorizontalCenter, Left to Left, and any other value to Right.
                System.Windows.Forms.HorizontalAlignment horizontalAlignment = headerItem.TextAlign;

                TextFormatFlags textFormatFlags = 
                (horizontalAlignment == HorizontalAlignment.Center)
                    ? TextFormatFlags.HorizontalCenter:
                    ((horizontalAlignment == HorizontalAlignment.Left)
                        ? TextFormatFlags.Left
                        : TextFormatFlags.Right);

                // NoPrefix keeps '&' literal, and WordEllipsis cuts long text with an ellipsis
                // instead of wrapping, since the text is single-line.
                textFormatFlags |= TextFormatFlags.NoPrefix
                                | TextFormatFlags.SingleLine				// single line 
                                | TextFormatFlags.TextBoxControl			//单行的Control的Edit
                                | TextFormatFlags.VerticalCenter		//垂直居中
                                | TextFormatFlags.WordEllipsis	;		//在右侧Btrim
                

                // The list view's UseCompatibleTextRendering picks the renderer. The
                // GPTextRenderer path draws on e.Graphics; the GDITextRenderer path draws on
                // e.WinGraphics and is the only path that sets NeedFixAlpha.
                if (listView.UseCompatibleTextRendering)
                {
                    DORLAVIO.Forms.GPTextRenderer.DrawText(e.Graphics,
                                                            text,
                                                            this.Font,
                                                            textRect,
                                                            this.ForeColor,
                                                            textFormatFlags);
                }
                else
                {
                    DORLAVIO.Forms.GDITextRenderer.DrawText(e.WinGraphics,
                                                            text,
                                                            this.Font,
                                                            textRect,
                                                            this.ForeColor,
                                                            textFormatFlags);
                    e.NeedFixAlpha = true;
                }
            }
        }

        #endregion

        #region Ctrls

        /// <summary>
        /// Fills in a tooltip only when the base left it uncancelled and empty. The text is
        /// measured in an unbounded single line, using this cell's UseCompatibleTextRendering
        /// rather than the list view's. If the measured size exceeds the padded client area, the
        /// full text is shown. Example: client area at top 0, 56 wide and 20 high, with text
        /// measuring 80 by 14: the text overflows, so ttPos.Y = 0 + (20 - 14) / 2 = 3.
        /// TipTextOffset is then subtracted and the point converted to screen coordinates.
        /// </summary>
        protected override void OnGetToolTip(GControlToolTipEventArgs e)
        {
            base.OnGetToolTip(e);

            if (!e.Cancel && string.IsNullOrEmpty(e.ToolTipText))
            {
                string text = this.Text;
                GCustomListViewItem li = this.Parent as GCustomListViewItem;
                // Unlike painting, this checks the item's View rather than the list view's.
                if (li != null && li.View == System.Windows.Forms.View.Details && !string.IsNullOrEmpty(text))
                {
                    TextFormatFlags textFormatFlags = TextFormatFlags.NoPrefix
                                | TextFormatFlags.SingleLine;

                    System.Drawing.Rectangle clientArea = this.PaddingClientRectangle;
                    Size size;
                    if (this.UseCompatibleTextRendering)
                    {
                        size = DORLAVIO.Forms.GPTextRenderer.MeasureText(text,
                        this.Font,
                        new Size(int.MaxValue, int.MaxValue), textFormatFlags,this.ActualTextRenderingHint);
                    }
                    else
                    {
                        size = DORLAVIO.Forms.GDITextRenderer.MeasureText(text,
                        this.Font,
                        new Size(int.MaxValue, int.MaxValue), textFormatFlags, this.ActualTextRenderingHint);
                    }

                    if (size.Width > clientArea.Width || size.Height > clientArea.Height)
                    {
                        e.ToolTipText = text;

                        // Vertical centering matches the VerticalCenter flag used in painting, so
                        // the tip lines up with the drawn text.
                        Point ttPos = new Point(clientArea.Left, clientArea.Top
                        + ((clientArea.Height - size.Height) / 2));

                        Point offset = e.TipTextOffset;
                        ttPos.Offset(-offset.X, -e.TipTextOffset.Y);

                        // Done
                        e.Position = this.PointToScreen(ttPos);
                    }

                }
            }
        }

        /// <summary>
        /// The layout and state properties below are re-declared only to hide them from the
        /// property grid, while their values still come from the base.
        /// </summary>
        [Browsable(false)]
        public new bool Visible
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [Browsable(false)]
        new public bool TabStop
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
        new public int TabIndex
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
        new public AnchorStyles Anchor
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
        new public DockStyle Dock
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

        /// <summary>
        /// Width is the one size value kept browsable and serialized; Size and Location are hidden
        /// from serialization.
        /// </summary>
        [Browsable(true)]
        [Category("Layout")]
        [DefaultValue(60)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        new public int Width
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        new public System.Drawing.Size Size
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

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        new public System.Drawing.Point Location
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

        /// <summary>
        /// Uses the same measurement and overflow test as OnGetToolTip, so it reports a tooltip
        /// exactly when that method would supply one. A true result from the base is returned
        /// unchanged, and the measurement then is skipped.
        /// </summary>
        public override bool HasToolTip
        {
            get
            {
                bool has = base.HasToolTip;
                string text = this.Text;
                GCustomListViewItem li = this.Parent as GCustomListViewItem;
                if (li != null && li.View == System.Windows.Forms.View.Details && !has && !string.IsNullOrEmpty(text))
                {
                    TextFormatFlags textFormatFlags = TextFormatFlags.NoPrefix
                                | TextFormatFlags.SingleLine;

                    System.Drawing.Size clientSize = this.PaddingClientRectangle.Size;
                    System.Drawing.Size textSize;
                    if (this.UseCompatibleTextRendering)
                    {
                        textSize = DORLAVIO.Forms.GPTextRenderer.MeasureText(text,
                        this.Font,
                        new Size(int.MaxValue, int.MaxValue), textFormatFlags, this.ActualTextRenderingHint);
                    }
                    else
                    {
                        textSize = DORLAVIO.Forms.GDITextRenderer.MeasureText(text,
                        this.Font,
                        new Size(int.MaxValue, int.MaxValue), textFormatFlags, this.ActualTextRenderingHint);
                    }

                    if (textSize.Width > clientSize.Width || textSize.Height > clientSize.Height)
                    {
                        return true;
                    }
                }

                return has;
            }
        }
        #endregion Ctrls
    }
}
