/*
 * Implements a skinnable tab control whose header strip is a separate non-client Header control
 * holding one HeaderButton per GTabPage child, kept in the same order as the pages. Adding or
 * removing a page creates or removes the button at the same index, and the Page* methods copy
 * later page text and image changes onto that button. A click flows from HeaderButton through
 * Header.SelectControl and SetSelectIndex, which raise SelectedChanging (turned here into
 * PageChanging, hiding the old page and showing the new one) and then SelectedChanged (turned into
 * PageChanged and SelectedIndexChanged). Header arranges its buttons in lines for the chosen
 * alignment, moves the line holding the selected button next to the page area, and caches a
 * preferred size; when that size changes the tab control recomputes the header bounds and
 * panelBounds, the page area that DisplayRectangle returns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORLAVIO.Forms;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using DORLAVIO.Engine;
using DORLAVIO.GDI;
using System.Drawing.Text;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls
{
    [ToolboxBitmap(typeof(TabControl))]
    [ToolboxItem(true)]
    [Designer("DORLAVIO.Ctrls.Design.GTabControlDesigner, DORLAVIO.Ctrls.Design")]
    public partial class GTabControl : GScrollableControl,ISkinControl
    {
        /// <summary>
        /// Skin name handed to the GSmartSkinHelper in the constructor; it is also the declared
        /// default of SkinName, so the designer only serializes a different name.
        /// </summary>
        public const string DefaultSkin = "TabControl";
        /// <summary>
        /// A tab in the header strip, created only by GTabControl.OnGControlAdded, one per page. It
        /// measures itself from its text, the tab control's text padding, its image and FixSize.
        /// When selected it grows by activeExpand and moves its location so the growth is spread
        /// around its old bounds.
        /// </summary>
        [Browsable(false)]
        private class HeaderButton : GControl, ITabHeaderItem, ISelectable, ITabAlignment
        {
            private static readonly object EVENT_CHECKEDCHANGED = new object();
            /// <summary>
            /// FixSize lives in the property store under this key, so a button that never had a
            /// fixed size stores nothing and FixSize reads back as Size.Empty.
            /// </summary>
            private static readonly int PropFixSize = GPropertyStore.CreateKey();
            public event EventHandler CheckedChanged
            {
                add { Events.AddHandler(EVENT_CHECKEDCHANGED, value); }
                remove { Events.RemoveHandler(EVENT_CHECKEDCHANGED, value); }
            }
            /// <summary>
            /// Bit flags changed through SetState and read through GetState by mask; one int holds
            /// every flag.
            /// </summary>
            private int state;
            /// <summary>
            /// Starts as Top; Header assigns its own alignment when the button is added, and
            /// SetAligment swaps width and height when the orientation family changes.
            /// </summary>
            private TabAlignment alignment = TabAlignment.Top;
            private bool selected;
            private GTabControl tabControl;
            private GTabButtonImageIndexer imageIndexer;
            /// <summary>
            /// Default growth of 2 on each side while selected; OnGControlAdded replaces it with
            /// the tab control's ActiveExpand before the button is inserted.
            /// </summary>
            private Padding activeExpand = new Padding(2);
            public HeaderButton(GTabControl tabControl)
            {
                // Selectable is switched off so the button never takes focus away from the tab
                // control, and StandardClick is switched off so the click is raised by the
                // OnMouseUp override below rather than by the base click logic.
                this.SetStyle(ControlStyles.Selectable | ControlStyles.StandardClick, false);
                this.TabStop = false;
                this.GTabControl = tabControl;
            }
            /// <summary>
            /// Text width feeds GetPreferredSizeCore, so every text change re-measures the button.
            /// </summary>
            protected override void OnTextChanged(EventArgs e)
            {
                base.OnTextChanged(e);
                this.AdjustSize();
            }
            /// <summary>
            /// Font drives the text measurement as well, so a font change needs the same re-measure
            /// as a text change.
            /// </summary>
            protected override void OnFontChanged(EventArgs e)
            {
                base.OnFontChanged(e);
                this.AdjustSize();
            }
            protected override void OnMouseDown(MouseEventArgs e)
            {
                base.OnMouseDown(e);
                // Selection happens when the left button is pressed, not when it is released;
                // Owner is null until the button sits inside a Header, so a detached button
                // ignores the press.
                if (e.Button == MouseButtons.Left && this.Owner != null)
                    this.Owner.SelectControl(this);
            }
            /// <summary>
            /// Returns the control's Padding plus the thickness the non-client area adds, because
            /// SizeFromClientSize of an empty client size yields only that extra border size.
            /// </summary>
            private Size GetBordersAndPadding()
            {
                Size size = this.Padding.Size;
                size += this.SizeFromClientSize(Size.Empty);
                return size;
            }
            /// <summary>
            /// Component-wise maximum of two sizes. GetPreferredSizeCore uses it with Size.Empty to
            /// clamp negative components to zero.
            /// </summary>
            public static Size UnionSizes(Size a, Size b)
            {
                return new Size(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height));
            }
            /// <summary>
            /// Builds the preferred size in text orientation: text extent plus twice the tab
            /// control's padding, then the image, then any FixSize override; it swaps the axes for
            /// Left and Right tabs and finally adds borders, padding and, when selected,
            /// activeExpand. For example, text measuring 20x13 with padding (6,3) gives 32x19; a
            /// 16x16 image with an index set gives 48x19; a selected Top button with activeExpand 2
            /// on every side then adds 4 to each axis plus its borders and padding.
            /// </summary>
            protected override Size GetPreferredSizeCore(Size proposedConstraints)
            {
                Size size = GetBordersAndPadding();

                // Only positive constraints are reduced, since 0 means unconstrained. If borders
                // exceed the constraint the result goes negative, and the UnionSizes call with
                // Size.Empty just below brings it back to 0.
                if (proposedConstraints.Width > 0)
                    proposedConstraints.Width -= size.Width;
                if (proposedConstraints.Height > 0)
                    proposedConstraints.Height -= size.Height;
                proposedConstraints = HeaderButton.UnionSizes(proposedConstraints, Size.Empty);
                Size ret;
                // An empty caption is measured as the single character "0", so an untitled tab
                // still gets the height and a minimal width of one text line instead of collapsing
                // to zero.
                if (string.IsNullOrEmpty(this.Text))
                {
                    using (WindowsFont wf = WindowsFont.FromFont(this.Font))
                    {
                        ret = WindowsGraphicsCacheManager.MeasurementGraphics.GetTextExtent("0", wf);
                    }
                }
                else
                {
                    ret = GDITextRenderer.MeasureText(Text, Font, proposedConstraints, TextRenderingHint);
                }

                // The tab control's Point padding is applied on both sides of each axis: with the
                // default (6,3) before screen scaling, a 40x13 text extent becomes 52x19.
                Point paddings = tabControl.padding;
                ret.Width += paddings.X * 2;
                ret.Height += paddings.Y * 2;

                // ImageSize is empty when there is no image list, so this block is skipped. The
                // image height can raise the height, while its width is added only when ImageIndex
                // is not -1.
                var imageSz = this.ImageSize;
                if (!imageSz.IsEmpty)
                {
                    ret.Height = Math.Max(imageSz.Height, ret.Height);
                    ret.Width = this.ImageIndex != -1 ? ret.Width + imageSz.Width : ret.Width;
                }
                // Each positive FixSize component overrides the measured value on that axis; a
                // component of 0 keeps the measurement. With ItemSize (100,0) every tab is 100
                // wide and keeps its text-based height.
                var fixsz = this.FixSize;
                if (fixsz.Width > 0)
                    ret.Width = fixsz.Width;
                if (fixsz.Height > 0)
                    ret.Height = fixsz.Height;

                // Up to here width runs along the text. Left and Right tabs show vertical text, so
                // the axes swap: a 75x23 measurement becomes 23x75.
                if (this.alignment == TabAlignment.Right || this.alignment == TabAlignment.Left)
                {
                    int t = ret.Width;
                    ret.Width = ret.Height;
                    ret.Height = t;
                }

                // The selected button is larger by activeExpand's horizontal and vertical totals.
                // The Selected setter moves its location by the matching leading amount, so the
                // growth surrounds the old bounds.
                if (this.selected)
                {
                    ret = ret + size + new Size(this.activeExpand.Horizontal, this.activeExpand.Vertical);
                }
                else
                {
                    ret = ret + size;
                }
                return ret;
            }
            /// <summary>
            /// Coming from Left or Right, the current bounds are still in vertical shape; swapping
            /// width and height restores the horizontal shape a Top tab needs. Bottom uses the same
            /// test below.
            /// </summary>
            private void SetTopAlignment(TabAlignment alignment)
            {
                if (this.alignment == TabAlignment.Left || this.alignment == TabAlignment.Right)
                {
                    int oldWidth = this.Width;
                    this.Width = this.Height;
                    this.Height = oldWidth;
                }
                this.alignment = alignment;
            }

            /// <summary>
            /// Coming from Top or Bottom the button is horizontal, so the swap turns it vertical;
            /// from Right no swap is needed since both are vertical.
            /// </summary>
            private void SetLeftAlignment(TabAlignment alignment)
            {
                if (this.alignment == TabAlignment.Top || this.alignment == TabAlignment.Bottom)
                {
                    int oldWidth = this.Width;
                    this.Width = this.Height;
                    this.Height = oldWidth;
                }
                this.alignment = alignment;
            }
            private void SetBottomAlignment(TabAlignment alignment)
            {
                if (this.alignment == TabAlignment.Left || this.alignment == TabAlignment.Right)
                {
                    int oldWidth = this.Width;
                    this.Width = this.Height;
                    this.Height = oldWidth;
                }
                this.alignment = alignment;
            }
            private void SetRightAlignment(TabAlignment alignment)
            {
                if (this.alignment == TabAlignment.Top || this.alignment == TabAlignment.Bottom)
                {
                    int oldWidth = this.Width;
                    this.Width = this.Height;
                    this.Height = oldWidth;
                }
                this.alignment = alignment;
            }
            /// <summary>
            /// Returns early when the alignment is unchanged, so the width and height swap can
            /// never be applied twice for the same value.
            /// </summary>
            private void SetAligment(TabAlignment alignment)
            {
                if (alignment == this.alignment)
                    return;

                switch (alignment)
                {
                    case TabAlignment.Top:
                        SetTopAlignment(alignment);
                        break;
                    case TabAlignment.Left:
                        SetLeftAlignment(alignment);
                        break;
                    case TabAlignment.Bottom:
                        SetBottomAlignment(alignment);
                        break;
                    case TabAlignment.Right:
                        SetRightAlignment(alignment);
                        break;
                }

                Invalidate();
            }
            /// <summary>
            /// Sets the mask bits when value is true and clears them otherwise, leaving other bits
            /// untouched.
            /// </summary>
            private void SetState(int mask, bool value)
            {
                this.state = value ? this.state | mask : this.state & ~mask;
            }

            /// <summary>
            /// True only when every bit of the mask is set, not just some of them.
            /// </summary>
            private bool GetState(int mask)
            {
                return (this.state & mask) == mask;
            }
            /// <summary>
            /// Replacement for the standard click: while StandardClick stays off as set in the
            /// constructor, a left-button release on a pressed button raises Click only if the
            /// pointer is still inside FullClientRectangle, so dragging off the tab before
            /// releasing cancels the click.
            /// </summary>
            protected override void OnMouseUp(MouseEventArgs e)
            {
                if (this.Pressed && !this.GetStyle(ControlStyles.StandardClick) && e.Button == MouseButtons.Left)
                {
                    if (this.FullClientRectangle.Contains(e.Location))
                        this.OnClick(e);
                }
                base.OnMouseUp(e);
            }
            /// <summary>
            /// Classic look: a raised 3D border on every side except the one that faces the page
            /// area, so the tab appears to open into the pane. For Top alignment the bottom side is
            /// left out, and so on for the others.
            /// </summary>
            private void DrawDefault(SkinPaintEventArgs args)
            {
                Border3DSide borderside = Border3DSide.All;
                switch (this.alignment)
                {
                    case TabAlignment.Top:
                        borderside = borderside & ~Border3DSide.Bottom;
                        break;
                    case TabAlignment.Left:
                        borderside = borderside & ~Border3DSide.Right;
                        break;
                    case TabAlignment.Bottom:
                        borderside = borderside & ~Border3DSide.Top;
                        break;
                    case TabAlignment.Right:
                        borderside = borderside & ~Border3DSide.Left;
                        break;
                }
                GControlPaint.DrawBorder3D(args.WinGraphics, this.ClientRectangle, Border3DStyle.Raised, borderside);
            }
            /// <summary>
            /// Visual-styles look. The state number sent to the renderer checks disabled first,
            /// then selected, then hot, so a selected tab under the mouse still draws as selected
            /// and a disabled tab never shows hot.
            /// </summary>
            private void DrawTheme(SkinPaintEventArgs args)
            {
                int state;
                if (!this.Enabled)
                    state = 4;
                else if (this.selected)
                    state = 3;
                else if (this.Hot)
                    state = 2;
                else
                    state = 1;
                if (this.parent is Header)
                {
                    Header parentHeader = this.parent as Header;
                    if (parentHeader != null)
                    {
                        // The edge variants are only chosen for Top alignment: a button flush with
                        // the header's left edge and bottom edge draws as the left end of the
                        // strip, one flush with the right edge as the right end. Every other case,
                        // including all other alignments, uses the plain item drawing.
                        if (parentHeader.Alignment == TabAlignment.Top && Left == 0 && Bottom == parentHeader.Height)
                        {
                            TabControlRenderer.DrawTopTabItemLeftEdge(args.WinGraphics, ClientRectangle, state);
                            return;
                        }

                        if (parentHeader.Alignment == TabAlignment.Top && Right == parentHeader.Width && Bottom == parentHeader.Height)
                        {
                            TabControlRenderer.DrawTopTabItemRightEdge(args.WinGraphics, ClientRectangle, state);
                            return;
                        }
                        TabControlRenderer.DrawTopTabItem(args.WinGraphics, ClientRectangle, state);
                        return;
                    }
                }
                else
                {
                    TabControlRenderer.DrawTopTabItem(args.WinGraphics, ClientRectangle, state);
                }
            }
            /// <summary>
            /// Skin look. One skin state is chosen from hot and selected, and its bounds are nudged
            /// by one or two pixels at the edge that faces the pages, depending on the alignment
            /// and on selection.
            /// </summary>
            private void DrawSkin(SkinPaintEventArgs args)
            {
                SkinItemState ssa = SkinHelper.LoadSkinState(1, true, this.Hot, this.Selected, false);

                if (ssa != null)
                {
                    Rectangle bounds = ClientRectangle;
                    switch (alignment)
                    {
                        case TabAlignment.Top:
                            // Top: an unselected tab is drawn one pixel taller toward the pages,
                            // while a selected tab is drawn one pixel shorter.
                            if (!Selected)
                                bounds.Height += 1;
                            else
                                bounds.Height -= 1;
                            break;
                        // Bottom: the pages are above, so an unselected tab starts one pixel
                        // higher. A selected tab starts one lower and loses two in height, which
                        // moves its bottom edge up by one.
                        case TabAlignment.Bottom:
                            if (!Selected)
                                bounds.Y -= 1;
                            else
                            {
                                bounds.Y += 1;
                                bounds.Height -= 2;
                            }
                            break;
                        // Left: the pages are to the right, so the width changes by one pixel the
                        // same way the height does for Top.
                        case TabAlignment.Left:
                            if (!Selected)
                                bounds.Width += 1;
                            else
                                bounds.Width -= 1;
                            break;
                        // Right mirrors Bottom horizontally: unselected moves one pixel left,
                        // selected moves one right and loses two in width.
                        case TabAlignment.Right:
                            if (!Selected)
                                bounds.X -= 1;
                            else
                            {
                                bounds.X += 1;
                                bounds.Width -= 2;
                            }
                            break;
                    }
                    ssa.Draw(args.WinGraphics, bounds);
                }
            }
            /// <summary>
            /// Draws the tab background (skin, visual styles or classic, in that order of
            /// preference), then the caption and image placed for the alignment, then the focus
            /// cue. The caption and image are only drawn when the text is not empty.
            /// </summary>
            protected override void OnPaintForeground(SkinPaintEventArgs args)
            {
                if (this.IsSkinValid)
                {
                    DrawSkin(args);
                }
                else
                {
                    if (Application.RenderWithVisualStyles)
                        DrawTheme(args);
                    else
                        DrawDefault(args);
                }
                string text = this.Text;
                Font font = this.Font;
                int imageIndex = this.ImageIndex;
                // Any exception while drawing text or image is written to the trace and swallowed,
                // so one bad tab does not break painting of the header; the focus cue below is
                // still drawn.
                try
                {
                    if (!string.IsNullOrEmpty(text))
                    {
                        Rectangle baseRect = this.ClientRectangle;
                        Rectangle textRect = baseRect;
                        PointF textPoint = PointF.Empty;
                        Point imagePoint = Point.Empty;
                        TextFormatFlags textFormat = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter;
                        // Caption-only case: no image space is reserved.
                        if (imageIndex == -1)
                        {
                            // Centre of the tab, used only by the vertical DrawString calls. The
                            // Top and Bottom cases centre through textRect and the centring format
                            // flags.
                            textPoint = new PointF(baseRect.Width / 2, baseRect.Height / 2);
                            switch (alignment)
                            {
                                case TabAlignment.Top:
                                    // Top: a selected tab's text is raised by 2 pixels. In the
                                    // Bottom case it is the unselected tab's text that is raised
                                    // by 2.
                                    if (this.selected)
                                        textRect.Offset(0, -2);
                                    // UseCompatibleTextRendering selects GDI+ drawing through
                                    // args.Graphics; otherwise GDI draws through WinGraphics and
                                    // NeedFixAlpha is set, which happens every time GDI output is
                                    // produced in this method.
                                    if (UseCompatibleTextRendering)
                                    {
                                        GPTextRenderer.DrawText(args.Graphics, text, font, textRect, this.ForeColor, textFormat);
                                    }
                                    else
                                    {
                                        GDITextRenderer.DrawText(args.WinGraphics, text, font, textRect, this.ForeColor, textFormat);
                                        args.NeedFixAlpha = true;
                                    }
                                    break;
                                case TabAlignment.Bottom:
                                    if (!this.selected)
                                        textRect.Offset(0, -2);
                                    if (UseCompatibleTextRendering)
                                    {
                                        GPTextRenderer.DrawText(args.Graphics, text, font, textRect, this.ForeColor, textFormat);
                                    }
                                    else
                                    {
                                        GDITextRenderer.DrawText(args.WinGraphics, text, font, textRect, this.ForeColor, textFormat);
                                        args.NeedFixAlpha = true;
                                    }
                                    break;
                                case TabAlignment.Left:
                                    {
                                        // Left: the scale of -1,-1 followed by a translate of
                                        // minus the size maps each point p to (Width - p.x, Height
                                        // - p.y), a half turn about the centre. DirectionVertical
                                        // text therefore reads the opposite way to Right tabs. The
                                        // centre point maps to itself, and a selected tab's +2 on
                                        // X lands 2 pixels to the left on screen. Restore drops
                                        // the transform for later drawing.
                                        GraphicsState state = args.Graphics.Save();
                                        if (this.selected)
                                            textPoint = new PointF(textPoint.X + 2, textPoint.Y);
                                        args.Graphics.ScaleTransform(-1, -1);
                                        GPTextRenderer.MeasureText(args.Graphics, text, font);
                                        args.Graphics.TranslateTransform(-baseRect.Width, -baseRect.Height);
                                        using (StringFormat format = new StringFormat())
                                        {
                                            format.Alignment |= StringAlignment.Center;
                                            format.LineAlignment |= StringAlignment.Center;
                                            format.FormatFlags |= StringFormatFlags.DirectionVertical;
                                            using (var brush = new SolidBrush(this.ForeColor))
                                                args.Graphics.DrawString(text, font, brush, textPoint, format);
                                        }
                                        args.Graphics.Restore(state);
                                    }

                                    break;
                                // Right: no transform, so the selected shift of +2 moves the text
                                // 2 pixels to the right, toward the pages.
                                case TabAlignment.Right:
                                    if (this.selected)
                                        textPoint = new PointF(textPoint.X + 2, textPoint.Y);

                                    using (StringFormat format = new StringFormat())
                                    {
                                        format.Alignment |= StringAlignment.Center;
                                        format.LineAlignment |= StringAlignment.Center;
                                        format.FormatFlags |= StringFormatFlags.DirectionVertical;
                                        using (var brush = new SolidBrush(this.ForeColor))
                                            args.Graphics.DrawString(text, font, brush, textPoint, format);

                                    }
                                    break;
                            }
                        }
                        else
                        {
                            // Image case. space is the margin that centres the image across the
                            // tab's thickness, and textSpace reserves the image plus that margin
                            // on both sides. For a Top tab 23 high and 100 wide with a 16x16
                            // image: space = 3, textSpace = 22, textPoint.X = (100-22)/2+22 = 61.
                            int space = 0;
                            textPoint = PointF.Empty;
                            int textSpace = 0;
                            // With no image list, or an index of -1, space and textSpace stay 0
                            // and the text is centred over the whole tab.
                            if (ImageIndexer.ImageList != null && -1 != imageIndex)
                            {
                                // Vertical tabs centre across their width, comparing it with the
                                // image height; for square images this gives the same margin as
                                // the horizontal case.
                                if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                                    space = (this.Height - ImageSize.Height) / 2;
                                else
                                    space = (this.Width - ImageSize.Height) / 2;

                                textSpace = space * 2 + ImageSize.Width;
                            }


                            // Text centre within the part of the tab that is left after the
                            // reserved image area, measured along the text direction.
                            if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                                textPoint = new PointF((baseRect.Width - textSpace) / 2 + textSpace, baseRect.Height / 2);
                            else
                                textPoint = new PointF(baseRect.Width / 2, (baseRect.Height - textSpace) / 2 + textSpace);
                            imagePoint = Point.Empty;

                            // imagePoint is the image's top-left in client coordinates. For
                            // selected tabs it moves by 2 in the same direction as the text nudge
                            // of that alignment.
                            switch (alignment)
                            {
                                case TabAlignment.Top:
                                    if (this.selected)
                                    {
                                        textRect.Offset(0, -2);
                                        imagePoint = new Point(space, space - 2);
                                    }
                                    else
                                        imagePoint = new Point(space, space);

                                    if (UseCompatibleTextRendering)
                                    {
                                        GPTextRenderer.DrawText(args.Graphics, text, font, textRect, this.ForeColor, textFormat);
                                    }
                                    else
                                    {
                                        GDITextRenderer.DrawText(args.WinGraphics, text, font, textRect, this.ForeColor, textFormat);
                                        args.NeedFixAlpha = true;
                                    }
                                    break;
                                case TabAlignment.Bottom:
                                    if (this.selected)
                                        imagePoint = new Point(space, space + 2);
                                    else
                                    {
                                        textRect.Offset(0, -2);
                                        imagePoint = new Point(space, space);
                                    }

                                    if (UseCompatibleTextRendering)
                                    {
                                        GPTextRenderer.DrawText(args.Graphics, text, font, textRect, this.ForeColor, textFormat);
                                    }
                                    else
                                    {
                                        GDITextRenderer.DrawText(args.WinGraphics, text, font, textRect, this.ForeColor, textFormat);
                                        args.NeedFixAlpha = true;
                                    }
                                    break;
                                case TabAlignment.Left:
                                    {
                                        GraphicsState state = args.Graphics.Save();
                                        if (this.selected)
                                        {
                                            textPoint = new PointF( textPoint.X + 2, textPoint.Y);
                                            // Left tabs read upward after the half turn, so the
                                            // image goes at the bottom end: Y = height - space -
                                            // image height. A tab 75 high with a 16-pixel image
                                            // and space 3 puts it at Y 56.
                                            imagePoint = new Point(space - 2, baseRect.Height - space - ImageSize.Height);
                                        }
                                        else
                                            imagePoint = new Point(space, baseRect.Height - space - ImageSize.Height);
                                        args.Graphics.ScaleTransform(-1, -1);
                                        GPTextRenderer.MeasureText(args.Graphics, text, font);
                                        args.Graphics.TranslateTransform(-baseRect.Width, -baseRect.Height);
                                        using (StringFormat format = new StringFormat())
                                        {
                                            format.Alignment |= StringAlignment.Center;
                                            format.LineAlignment |= StringAlignment.Center;
                                            format.FormatFlags |= StringFormatFlags.DirectionVertical;
                                            using (var brush = new SolidBrush(this.ForeColor))
                                                args.Graphics.DrawString(text, font, brush, textPoint, format);
                                        }
                                        args.Graphics.Restore(state);
                                    }
                                    break;
                                case TabAlignment.Right:
                                    if (this.selected)
                                    {
                                        textPoint = new PointF( textPoint.X + 2, textPoint.Y);
                                        imagePoint = new Point(space + 2, space);
                                    }
                                    else
                                        imagePoint = new Point(space, space);
                                    using (StringFormat format = new StringFormat())
                                    {
                                        format.Alignment |= StringAlignment.Center;
                                        format.LineAlignment |= StringAlignment.Center;
                                        format.FormatFlags |= StringFormatFlags.DirectionVertical;
                                        using (var brush = new SolidBrush(this.ForeColor))
                                            args.Graphics.DrawString(text, font, brush, textPoint, format);

                                    }
                                    break;
                            }

                            // The image is drawn only when a list exists and the index is within
                            // its Images; an index past the end draws nothing rather than
                            // throwing.
                            if (ImageIndexer.ImageList != null && ImageIndexer.ImageList.Images != null &&
                                ImageIndexer.ImageList.Images.Count > imageIndex)
                            {
                                args.WinGraphics.DrawImageList(ImageIndexer.ImageList, new Rectangle(imagePoint,ImageSize),imageIndex);
                                args.NeedFixAlpha = true;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.TraceError("GTabControl:" + ex.StackTrace);
                }

                // The focus rectangle appears only on the selected tab, only while the tab control
                // itself has focus and wants focus cues, inset by 3 pixels on every side.
                if (tabControl.Focused && this.Selected && tabControl.ShowFocusCues)
                {
                    var sr = this.ClientRectangle;
                    sr.Inflate(-3, -3);
                    GControlPaint.DrawFocusRectangle(args.WinGraphics, sr);
                }
            }
            /// <summary>
            /// 75x23 is only the size before AutoSize measurement takes over.
            /// </summary>
            protected override Size DefaultSize { get { return new Size(75, 23); } }
            protected override ImeMode DefaultImeMode { get { return ImeMode.Disable; } }
            /// <summary>
            /// Routed through SetAligment so that width and height are swapped when the orientation
            /// changes.
            /// </summary>
            public TabAlignment Alignment
            {
                get { return alignment; }
                set { this.SetAligment(value); }
            }
            /// <summary>
            /// Selecting re-measures the button, which now includes activeExpand, and moves it by
            /// the leading part of activeExpand for its alignment; deselecting undoes the same
            /// move. With expand 2 on all sides on a Top tab, selecting moves it 2 left and 2 up
            /// while it grows by 4 each way.
            /// </summary>
            public bool Selected
            {
                get { return this.selected; }
                set
                {
                    if (value != this.selected)
                    {
                        this.selected = value;
                        this.AdjustSize();
                        Point offset = Point.Empty;
                        switch (alignment)
                        {
                            // The leading sides are rotated per alignment: Left uses Top and
                            // Right, Bottom uses Right and Bottom, Right uses Bottom and Left.
                            case TabAlignment.Top: offset = new Point(-this.activeExpand.Left, -this.activeExpand.Top); break;
                            case TabAlignment.Left: offset = new Point(-this.activeExpand.Top, -this.activeExpand.Right); break;
                            case TabAlignment.Bottom: offset = new Point(-this.activeExpand.Right, -this.activeExpand.Bottom); break;
                            case TabAlignment.Right: offset = new Point(-this.activeExpand.Bottom, -this.activeExpand.Left); break;
                        }

                        Point location = this.Location;
                        if (this.selected)
                            location.Offset(offset);
                        else
                            location.Offset(-offset.X, -offset.Y);
                        this.Location = location;

                        this.Invalidate();
                    }
                }
            }
            /// <summary>
            /// For a selected button the selection is dropped and restored around the change, so
            /// the move made with the old padding is undone and a new move is made with the new
            /// one; otherwise the button would drift by the difference.
            /// </summary>
            public Padding ActiveExpand
            {
                get { return this.activeExpand; }
                set
                {
                    if (value != this.activeExpand)
                    {
                        if (this.selected)
                        {
                            this.Selected = false;
                            this.activeExpand = value;
                            this.Selected = true;
                        }
                        else
                        {
                            this.activeExpand = value;
                        }
                        this.AdjustSize();
                    }
                }
            }
            /// <summary>
            /// Getter returns Size.Empty when nothing was stored; in GetPreferredSizeCore only the
            /// positive components act as overrides.
            /// </summary>
            public Size FixSize
            {
                get
                {
                    var storedSize = Properties.GetObject(PropFixSize);
                    if (storedSize == null)
                        return Size.Empty;
                    else
                        return (Size)storedSize;
                }
                set
                {
                    // Stores only on change, and re-measures only when AutoSize is on; buttons
                    // made by OnGControlAdded always have AutoSize on.
                    if (value != this.FixSize)
                    {
                        Properties.SetObject(PropFixSize, value);
                        if (AutoSize)
                            AdjustSize();
                    }
                }
            }
            /// <summary>
            /// Size of each image in the shared list, or empty when there is none; the empty case
            /// makes GetPreferredSizeCore and painting skip image space.
            /// </summary>
            private Size ImageSize
            {
                get
                {
                    if(this.ImageIndexer != null && this.ImageIndexer.ImageList != null)
                    {
                        return this.ImageIndexer.ImageList.ImageSize;
                    }
                    return Size.Empty;
                }
            }

            /// <summary>
            /// Every button reads the same list from its tab control, so changing
            /// GTabControl.ImageList affects all tabs at once.
            /// </summary>
            internal ImageList ImageList
            {
                get
                {
                    if (tabControl != null && this.tabControl != null)
                        return this.tabControl.ImageList;
                    return null;
                }
            }
            /// <summary>
            /// Created on first use, bound to this button so its ImageList always follows the tab
            /// control's current list.
            /// </summary>
            internal GTabButtonImageIndexer ImageIndexer
            {
                get
                {
                    if (imageIndexer == null)
                        imageIndexer = new GTabButtonImageIndexer(this);
                    return imageIndexer;
                }
            }
            /// <summary>
            /// -1 means no image and anything lower throws. The button is re-measured and repainted
            /// only when an image list is present, since without one the index has no visual
            /// effect.
            /// </summary>
            public int ImageIndex
            {
                get { return ImageIndexer.Index; }
                set
                {
                    if (value < -1)
                    {
                        throw new ArgumentOutOfRangeException("ImageIndex InvalidLowBoundArgumentEx");
                    }
                    ImageIndexer.Index = value;
                    if (ImageIndexer.ImageList != null)
                    {
                        AdjustSize();
                        Invalidate();
                    }
                }
            }
            /// <summary>
            /// Key-based counterpart of ImageIndex; it also only re-measures when a list exists.
            /// </summary>
            public string ImageKey
            {
                get { return ImageIndexer.Key; }
                set
                {
                    ImageIndexer.Key = value;
                    if (ImageIndexer.ImageList != null)
                    {
                        AdjustSize();
                        Invalidate();
                    }
                }
            }
            /// <summary>
            /// Back-reference set by the constructor; padding, image list, skin helper and focus
            /// state are all read through it.
            /// </summary>
            internal GTabControl GTabControl
            {
                get { return this.tabControl; }
                set
                {
                    tabControl = value;
                }
            }
            #region Private Properties
            /// <summary>
            /// The Header this button sits in, or null while it is not inside one.
            /// </summary>
            private Header Owner
            {
                get { return this.parent as Header; }
            }
            /// <summary>
            /// Reports no valid skin when the button has no tab control, which makes painting fall
            /// back to visual styles or classic drawing.
            /// </summary>
            private bool IsSkinValid
            {
                get
                {
                    if (this.GTabControl != null)
                        return this.GTabControl.SkinHelper.IsSkinValid;
                    else
                        return false;
                }
            }
            /// <summary>
            /// Assumes the tab control reference is set; IsSkinValid is checked before this is used
            /// for drawing.
            /// </summary>
            private GSmartSkinHelper SkinHelper
            {
                get { return this.GTabControl.SkinHelper; }
            }
            #endregion

        }

        /// <summary>
        /// Index and key holder whose ImageList is always read from the owning button, so lookups
        /// follow the tab control's current list; assigning ImageList has no effect.
        /// </summary>
        private class GTabButtonImageIndexer : ImageListIndexer
        {
            private HeaderButton owner;
            public GTabButtonImageIndexer(HeaderButton item)
            {
                owner = item;
            }
            public override ImageList ImageList
            {
                get
                {
                    if (owner != null)
                        return owner.ImageList;
                    return null;
                }
                set { }
            }
        }

        /// <summary>
        /// Header uses this to mark buttons selected or not without depending on the HeaderButton
        /// type.
        /// </summary>
        private interface ISelectable
        {
            bool Selected { get; set; }
        }
        /// <summary>
        /// Header pushes its alignment to each child through this, both when a child is added and
        /// when the alignment changes.
        /// </summary>
        private interface ITabAlignment
        {
            TabAlignment Alignment { get; set; }
        }

        /// <summary>
        /// List facade over the tab control's GControls: Count, the indexers and the enumerator all
        /// read that list, and the only state kept here is the lookup cache used by IndexOfKey.
        /// </summary>
        public class GTabPageCollection : IList, ICollection, IEnumerable
        {
            private GTabControl owner;
            /// <summary>
            /// Index of the last page IndexOfKey found, tried first on the next lookup; -1 when
            /// there is no cached hit.
            /// </summary>
            private int lastAccessedIndex = -1;
            public GTabPageCollection(GTabControl owner)
            {
                if (owner == null)
                    throw new ArgumentNullException("owner");
                this.owner = owner;
            }

            /// <summary>
            /// The string overloads create a GTabPage, set its properties and funnel into
            /// Add(GTabPage), so every page is added the same way.
            /// </summary>
            public void Add(string text)
            {
                GTabPage tabPage = new GTabPage();

                tabPage.Text = text;
                this.Add(tabPage);
            }

            /// <summary>
            /// Pages go into owner.GControls. The tab control's OnGControlAdded override is where
            /// each page gets Dock Fill, is hidden and receives its matching header button at the
            /// same index.
            /// </summary>
            public void Add(GTabPage value)
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.owner.GControls.Add(value);
            }

            public void Add(string key, string text)
            {
                GTabPage tabPage = new GTabPage();

                tabPage.Name = key;
                tabPage.Text = text;

                this.Add(tabPage);
            }

            public void Add(string key, string text, int imageIndex)
            {
                GTabPage tabPage = new GTabPage();

                tabPage.Name = key;
                tabPage.Text = text;
                tabPage.ImageIndex = imageIndex;

                this.Add(tabPage);
            }

            public void Add(string key, string text, string imageKey)
            {
                GTabPage tabPage = new GTabPage();
                tabPage.Name = key;
                tabPage.Text = text;
                tabPage.ImageKey = imageKey;

                this.Add(tabPage);
            }

            /// <summary>
            /// Pages are added one at a time in enumeration order; a null entry throws from Add
            /// after the earlier pages have already been added.
            /// </summary>
            public void AddRange(ICollection<GTabPage> pages)
            {
                if (pages == null)
                    throw new ArgumentNullException("pages");
                foreach (GTabPage page in pages)
                    Add(page);
            }

            public virtual void Clear()
            {
                this.owner.GControls.Clear();
            }

            /// <summary>
            /// Null throws even though the answer would simply be false; the parameter name in the
            /// exception is "value".
            /// </summary>
            public bool Contains(GTabPage page)
            {
                if (page == null)
                    throw new ArgumentNullException("value");
                return IndexOf(page) != -1;
            }

            public virtual bool ContainsKey(string key)
            {
                return IsValidIndex(IndexOfKey(key));
            }

            public System.Collections.IEnumerator GetEnumerator()
            {
                return this.owner.GControls.GetEnumerator();
            }

            /// <summary>
            /// Linear scan by reference over the pages; returns the first match or -1.
            /// </summary>
            public int IndexOf(GTabPage page)
            {
                if (page == null)
                    throw new ArgumentNullException("value");
                for (int i = 0; i < Count; ++i)
                {
                    if (this[i] == page)
                        return i;
                }
                return -1;
            }

            /// <summary>
            /// Case-insensitive search by Name. With pages named "General" and "Advanced",
            /// IndexOfKey("ADVANCED") scans, caches and returns 1; an immediate repeat returns 1
            /// from the cache; a miss resets the cache to -1. A null or empty key returns -1 and
            /// leaves the cache alone.
            /// </summary>
            public virtual int IndexOfKey(string key)
            {
                if (!string.IsNullOrEmpty(key))
                {
                    if (IsValidIndex(this.lastAccessedIndex) &&
                        string.Compare(this[this.lastAccessedIndex].Name, key, true) == 0)
                    {
                        return this.lastAccessedIndex;
                    }
                    for (int i = 0; i < Count; i++)
                    {
                        if (string.Compare(this[i].Name, key, true) == 0)
                        {
                            this.lastAccessedIndex = i;
                            return i;
                        }
                    }
                    this.lastAccessedIndex = -1;
                }
                return -1;
            }

            public void Insert(int index, string text)
            {
                GTabPage tabPage = new GTabPage();

                tabPage.Text = text;

                this.Insert(index, tabPage);
            }

            /// <summary>
            /// Inserts into GControls at the index, then also adds the page to Controls and sets
            /// its child index there to the same position.
            /// </summary>
            public void Insert(int index, GTabPage tabPage)
            {
                this.owner.GControls.Insert(index, tabPage);
                this.owner.Controls.Add(tabPage);
                this.owner.Controls.SetChildIndex(tabPage, index);
            }

            public void Insert(int index, string key, string text)
            {
                GTabPage tabPage = new GTabPage();

                tabPage.Name = key;
                tabPage.Text = text;

                this.Insert(index, tabPage);
            }

            public void Insert(int index, string key, string text, int imageIndex)
            {
                GTabPage tabPage = new GTabPage();

                tabPage.Name = key;
                tabPage.Text = text;
                tabPage.ImageIndex = imageIndex;

                this.Insert(index, tabPage);
            }

            /// <summary>
            /// Unlike the other overloads, this one sets ImageKey after insertion, when the page is
            /// already in the collection.
            /// </summary>
            public void Insert(int index, string key, string text, string imageKey)
            {
                GTabPage tabPage = new GTabPage();
                tabPage.Name = key;
                tabPage.Text = text;

                this.Insert(index, tabPage);
                tabPage.ImageKey = imageKey;
            }


            /// <summary>
            /// True only for 0 through Count - 1, so it rejects the -1 that lookups return on a
            /// miss.
            /// </summary>
            private bool IsValidIndex(int index)
            {
                return ((index >= 0) && (index < this.Count));
            }

            /// <summary>
            /// Removal goes through owner.Controls; the tab control's OnGControlRemoving override
            /// takes the matching header button out.
            /// </summary>
            public void Remove(GTabPage value)
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                this.owner.Controls.Remove(value);
            }

            /// <summary>
            /// Index is passed through unchecked, so range errors come from the owner's Controls.
            /// </summary>
            public void RemoveAt(int index)
            {
                this.owner.Controls.RemoveAt(index);
            }

            /// <summary>
            /// A key that matches no page is ignored rather than raising an error.
            /// </summary>
            public virtual void RemoveByKey(string key)
            {
                int index = IndexOfKey(key);
                if (IsValidIndex(index))
                {
                    RemoveAt(index);
                }
            }

            #region IList Members

            void ICollection.CopyTo(Array dest, int index)
            {
                int count = this.Count;
            }

            /// <summary>
            /// Anything that is not a GTabPage is rejected; the returned index is looked up after
            /// the add, so it reflects the page's final position.
            /// </summary>
            int IList.Add(object value)
            {
                if (!(value is GTabPage))
                    throw new ArgumentException("value");
                Add(value as GTabPage);
                return IndexOf(value as GTabPage);
            }

            /// <summary>
            /// Returns false for non-pages and null instead of throwing, unlike the typed Contains.
            /// </summary>
            bool IList.Contains(object page)
            {
                return (page is GTabPage) && Contains((GTabPage)page);
            }

            int IList.IndexOf(object page)
            {
                if (page is GTabPage)
                    return IndexOf((GTabPage)page);
                return -1;
            }

            void IList.Insert(int index, object tabPage)
            {
                if (!(tabPage is GTabPage))
                    throw new ArgumentException("tabPage");
                Insert(index, (GTabPage)tabPage);
            }

            /// <summary>
            /// Non-page values are silently ignored.
            /// </summary>
            void IList.Remove(object value)
            {
                if (value is GTabPage)
                    this.Remove(value as GTabPage);
            }

            [Browsable(false)]
            public int Count
            {
                get { return this.owner.GControls.Count; }
            }

            bool IList.IsFixedSize
            {
                get { return false; }
            }

            public bool IsReadOnly
            {
                get { return false; }
            }

            /// <summary>
            /// The getter uses an "as" cast, so a child that is not a GTabPage reads as null. The
            /// setter does not replace anything: it moves the given page to that position in
            /// GControls.
            /// </summary>
            public virtual GTabPage this[int index]
            {
                get { return this.owner.GControls[index] as GTabPage; }
                set
                {
                    this.owner.GControls.SetChildIndex(value, index);
                }
            }

            /// <summary>
            /// Null or empty keys and keys with no match all return null.
            /// </summary>
            public virtual GTabPage this[string key]
            {
                get
                {
                    if (!string.IsNullOrEmpty(key))
                    {
                        int index = IndexOfKey(key);
                        if (IsValidIndex(index))
                        {
                            return this[index];
                        }
                    }
                    return null;
                }

            }

            bool ICollection.IsSynchronized
            {
                get { return false; }
            }

            /// <summary>
            /// The collection itself is the lock object.
            /// </summary>
            object ICollection.SyncRoot
            {
                get { return this; }
            }

            object IList.this[int index]
            {
                get { return this[index]; }
                set
                {
                    if (!(value is GTabPage))
                        throw new ArgumentException("value");
                    this[index] = value as GTabPage;
                }
            }
            #endregion
        }

        /// <summary>
        /// Header strip hosted as a non-client child of GTabControl. It flows its HeaderButtons
        /// into lines for the current alignment, tracks the selected index, moves the selected line
        /// next to the pages, paints the selected tab last, and shows one of two pairs of scroll
        /// buttons when the single-line strip overflows.
        /// </summary>
        [Browsable(false)]
        private class Header : GScrollableControl, ITabAlignment
        {
            /// <summary>
            /// Scroll button thickness: 13 passed through ScaleVarToScreen once at type
            /// initialisation.
            /// </summary>
            private static int DEFAULT_SCROLL_BTN_WIDTH = SkinUtils.ScaleVarToScreen(13);
            /// <summary>
            /// Keys into the Events list for the five custom events below.
            /// </summary>
            protected static readonly object EVENT_PREBTNDRAW = new object();
            protected static readonly object EVENT_NEXTBTNDRAW = new object();
            protected static readonly object EVENT_SELECTEDCHANGED = new object();
            protected static readonly object EVENT_SELECTECHHANGING = new object();
            protected static readonly object EVENT_PREFERREDSIZECHANGE = new object();

            public event SkinPaintEventHandler PreBtnDraw
            {
                add { Events.AddHandler(EVENT_PREBTNDRAW, value); }
                remove { Events.RemoveHandler(EVENT_PREBTNDRAW, value); }
            }
            public event SkinPaintEventHandler NextBtnDraw
            {
                add { Events.AddHandler(EVENT_NEXTBTNDRAW, value); }
                remove { Events.RemoveHandler(EVENT_NEXTBTNDRAW, value); }
            }
            public event EventHandler SelectedChanged
            {
                add { Events.AddHandler(EVENT_SELECTEDCHANGED, value); }
                remove { Events.RemoveHandler(EVENT_SELECTEDCHANGED, value); }
            }
            public event GSelectChangingEventHandler SelectedChanging
            {
                add { Events.AddHandler(EVENT_SELECTECHHANGING, value); }
                remove { Events.RemoveHandler(EVENT_SELECTECHHANGING, value); }
            }
            public event EventHandler PreferredSizeChange
            {
                add { Events.AddHandler(EVENT_PREFERREDSIZECHANGE, value); }
                remove { Events.RemoveHandler(EVENT_PREFERREDSIZECHANGE, value); }
            }
            private static readonly int PropPreferredSize = GPropertyStore.CreateKey();
            private static readonly int PropScrollBtnStyle = GPropertyStore.CreateKey();
            private static readonly int PropCompactStyle = GPropertyStore.CreateKey();
            /// <summary>
            /// Current alignment, also pushed to each child in OnGControlAdded and in the Alignment
            /// setter.
            /// </summary>
            private TabAlignment alignment;
            /// <summary>
            /// Re-entrancy counter: PerformFlowLayout only lays out when it is 0.
            /// </summary>
            private int dockingLevel;
            /// <summary>
            /// The OneSide pair sits together at the far end of the strip; the BothSides pair sits
            /// at opposite ends. SyncNavigator shows at most one pair.
            /// </summary>
            private GControl preBtnOneSide;
            private GControl nextBtnOneSide;
            private GControl preBtnBothSides;
            private GControl nextBtnBothSides;
            /// <summary>
            /// Selected button remembered across an add or remove, so selectedIndex can be
            /// recomputed after the indices shift.
            /// </summary>
            private GControl beforeAddOrRemoveSelectedItem = null;
            /// <summary>
            /// Child reported as focused; the setter also passes focus up to the parent.
            /// </summary>
            private GControl focusedControl;
            /// <summary>
            /// Multiline flow is the default here, but GTabControl switches it off in its
            /// InitNCControls.
            /// </summary>
            private bool wrapContents = true;
            /// <summary>
            /// -1 means nothing is selected; HasSelected treats every value outside 0..Count-1 the
            /// same way.
            /// </summary>
            private int selectedIndex = -1;
            //
            //Line index
            //
            private List<Line> lines = new List<Line>(); //in current view
            /// <summary>
            /// Size computed by the last PerformFlowLayout and returned as is by
            /// GetPreferredSizeCore.
            /// </summary>
            private Size perferredSize = Size.Empty;
            /// <summary>
            /// Scrolling is driven by the navigation buttons rather than by scroll bars, so
            /// automatic scrolling and scroll bars are switched off.
            /// </summary>
            public Header()
            {
                this.AutoScroll = false;
                this.ScrollBars = GScrollBars.None;
                this.DockAllControl = true;
            }
            /// <summary>
            /// The four navigation buttons are created hidden and added to NCGControls rather than
            /// GControls, so they are not part of the button flow, the selected index or the line
            /// building. Each pair shares the same paint and click handlers.
            /// </summary>
            protected override void InitNCControls()
            {
                base.InitNCControls();
                this.preBtnOneSide = new GControl();
                preBtnOneSide.Paint += new SkinPaintEventHandler(foreBtn_Paint);
                preBtnOneSide.ParentNotify = false;
                preBtnOneSide.Visible = false;
                preBtnOneSide.Click += new EventHandler(foreBtn_Click);

                this.nextBtnOneSide = new GControl();
                nextBtnOneSide.Paint += new SkinPaintEventHandler(nextBtn_Paint);
                nextBtnOneSide.ParentNotify = false;
                nextBtnOneSide.Visible = false;
                nextBtnOneSide.Click += new EventHandler(nextBtn_Click);

                this.preBtnBothSides = new GControl();
                preBtnBothSides.Paint += new SkinPaintEventHandler(foreBtn_Paint);
                preBtnBothSides.ParentNotify = false;
                preBtnBothSides.Visible = false;
                preBtnBothSides.Click += new EventHandler(foreBtn_Click);

                this.nextBtnBothSides = new GControl();
                nextBtnBothSides.Paint += new SkinPaintEventHandler(nextBtn_Paint);
                nextBtnBothSides.ParentNotify = false;
                nextBtnBothSides.Visible = false;
                nextBtnBothSides.Click += new EventHandler(nextBtn_Click);

                this.NCGControls.Add(preBtnOneSide);
                this.NCGControls.Add(nextBtnOneSide);
                this.NCGControls.Add(preBtnBothSides);
                this.NCGControls.Add(nextBtnBothSides);
            }

            private void nextBtn_Paint(object sender, SkinPaintEventArgs e)
            {
                OnNextBtnDraw(e);
            }
            private void foreBtn_Paint(object sender, SkinPaintEventArgs e)
            {
                OnForeBtnDraw(e);
            }
            /// <summary>
            /// Three-level drawing for a navigation button: skin images if the skin provides them,
            /// otherwise a visual-styles scroll arrow, otherwise a classic DrawFrameControl arrow.
            /// The arrow direction follows the alignment and whether the sender is nextBtnOneSide.
            /// </summary>
            private void Button_Paint(object sender, SkinPaintEventArgs args)
            {
                GControl btn = (GControl)sender;

                // On Vista or later with visual styles and a border, the drawing rectangle moves
                // one pixel down and one left and loses one pixel of height.
                bool isVistaOsUp = SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles;
                Rectangle rect = btn.ClientRectangle;
                if (isVistaOsUp && this.BorderStyle != BorderStyle.None)
                {
                    rect.Y += 1;
                    rect.X -= 1;
                    rect.Height -= 1;
                }

                SkinItemState upState = null;
                SkinItemState downState = null;
                // Two skin layers are drawn over the same rectangle; which pair of skin states is
                // loaded depends only on whether the sender is nextBtnOneSide.
                if (IsSkinValid)
                {
                    //绘制Skin中的向下。。。的图示
                    if (sender == nextBtnOneSide)
                    {
                        upState = this.SkinHelper.LoadSkinState(3, this.Enabled, btn.Hot, btn.Pressed, true);
                    }
                    else
                        upState = SkinHelper.LoadSkinState(5, Enabled, btn.Hot, btn.Pressed, true);
                    if (upState != null)
                        upState.Draw(args.WinGraphics, rect);


                    //绘制Skin中的向上。。。的图示
                    if (sender == nextBtnOneSide)
                    {
                        downState = this.SkinHelper.LoadSkinState(4, Enabled, btn.Hot, btn.Pressed, true);
                    }
                    else
                        downState = SkinHelper.LoadSkinState(6, Enabled, btn.Hot, btn.Pressed, true);
                    if (downState != null)
                        downState.Draw(args.WinGraphics, rect);
                }

                // Falls back to system drawing whenever the skin drew nothing, which also covers
                // an invalid skin.
                if (upState == null && downState == null)
                {
                    if (Application.RenderWithVisualStyles)
                    {
                        System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.LeftNormal;
                        // lineDirect 1 marks the forward button and 0 every other sender;
                        // GetArrowButtonState turns that into left/right or up/down from the
                        // alignment.
                        if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                        {
                            if (sender == nextBtnOneSide)
                                state = GetArrowButtonState(btn, Enabled, 1);
                            else
                                state = GetArrowButtonState(btn, Enabled, 0);
                        }
                        else
                        {
                            if (sender == nextBtnOneSide)
                                state = GetArrowButtonState(btn, Enabled, 1);
                            else
                                state = GetArrowButtonState(btn, Enabled, 0);
                        }
                        ScrollBarRenderer.DrawArrowButton(args.WinGraphics, rect, state);
                    }
                    else
                    {
                        // Classic path with a border: the rectangle moves one pixel down and one
                        // left and loses two pixels of height.
                        if (BorderStyle != BorderStyle.None)
                        {
                            rect.Y += 1;
                            rect.X -= 1;
                            rect.Height -= 2;
                        }
                        var hdc = new HandleRef(args.WinGraphics, args.HDC);
                        int xState = GetButtonState(btn, Enabled);
                        Win32NativeMethods.RECT win32Rect = Win32NativeMethods.RECT.FromXYWH(rect.X, rect.Y, rect.Width, rect.Height);

                        // Horizontal strips use left and right arrows. In the vertical branch the
                        // backward button passes xState alone, since the Win32 DFCS_SCROLLUP value
                        // is 0 and adds no flag.
                        if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                        {
                            if (sender == nextBtnOneSide)
                                Win32NativeMethods.DrawFrameControl(hdc, ref win32Rect, NativeMethods.DFC_SCROLL, xState | DORLAVIO.Forms.Win32NativeMethods.DFCS_SCROLLRIGHT);
                            else
                                Win32NativeMethods.DrawFrameControl(hdc, ref win32Rect, NativeMethods.DFC_SCROLL, xState | DORLAVIO.Forms.Win32NativeMethods.DFCS_SCROLLLEFT);
                        }
                        else
                        {
                            if (sender == nextBtnOneSide)
                                Win32NativeMethods.DrawFrameControl(hdc, ref win32Rect, NativeMethods.DFC_SCROLL, xState | DORLAVIO.Forms.Win32NativeMethods.DFCS_SCROLLDOWN);
                            else
                                Win32NativeMethods.DrawFrameControl(hdc, ref win32Rect, NativeMethods.DFC_SCROLL, xState);
                        }
                    }
                }
            }
            /// <summary>
            /// Classic state flags with the priority disabled, then pressed, then hot; 0 is the
            /// normal state.
            /// </summary>
            private int GetButtonState(GControl btn, bool enabled)
            {
                int state;
                if (!enabled)
                {
                    state = DORLAVIO.Forms.Win32NativeMethods.DFCS_INACTIVE;
                }
                else if (btn.Pressed)
                {
                    state = DORLAVIO.Forms.Win32NativeMethods.DFCS_PUSHED;
                }
                else if (btn.Hot)
                {
                    state = DORLAVIO.Forms.Win32NativeMethods.DFCS_HOT;
                }
                else
                {
                    state = 0;
                }
                return state;
            }
            /// <summary>
            /// Horizontal alignments give Left or Right states and vertical ones Up or Down, with
            /// lineDirect 0 for backward and 1 for forward; any other lineDirect leaves LeftNormal.
            /// Within a direction the priority is disabled, pressed, hot, normal.
            /// </summary>
            private System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState GetArrowButtonState(GControl btn, bool enabled, int lineDirect)
            {
                var state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.LeftNormal;
                if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                {
                    switch (lineDirect)
                    {
                        case 0:
                            if (!btn.Enabled)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.LeftDisabled;
                            }
                            else if (btn.Pressed)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.LeftPressed;
                            }
                            else if (btn.Hot)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.LeftHot;
                            }
                            else
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.LeftNormal;
                            }
                            break;
                        case 1:
                            if (!btn.Enabled)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.RightDisabled;
                            }
                            else if (btn.Pressed)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.RightPressed;
                            }
                            else if (btn.Hot)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.RightHot;
                            }
                            else
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.RightNormal;
                            }
                            break;
                    }
                }
                else
                {
                    switch (lineDirect)
                    {
                        case 0:
                            if (!btn.Enabled)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.UpDisabled;
                            }
                            else if (btn.Pressed)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.UpPressed;
                            }
                            else if (btn.Hot)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.UpHot;
                            }
                            else
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.UpNormal;
                            }
                            break;
                        case 1:
                            if (!btn.Enabled)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.DownDisabled;
                            }
                            else if (btn.Pressed)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.DownPressed;
                            }
                            else if (btn.Hot)
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.DownHot;
                            }
                            else
                            {
                                state = System.Windows.Forms.VisualStyles.ScrollBarArrowButtonState.DownNormal;
                            }
                            break;
                    }
                }
                return state;
            }
            /// <summary>
            /// Scrolls forward by one button. FirstShowControlIndex finds the first visible button
            /// starting right of the origin, and the next one is scrolled to the start. With
            /// padding 2 and 60-wide buttons at 2, 62, 122: index 0 qualifies, index 1 is next,
            /// offset = 62 - 2 = 60. After that scroll the positions are -58, 2, 62, so index 2 is
            /// next and offset = 122 - 2 = 120.
            /// </summary>
            private void nextBtn_Click(object sender, EventArgs e)
            {
                IGControl lastVisible = FindLastVisibleControl();
                if (lastVisible != null)
                {
                    int firstIndex = this.FirstShowControlIndex;
                    firstIndex++;
                    if (firstIndex < GControls.Count)
                    {
                        Point offset = Point.Empty;
                        if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                        {
                            Rectangle rect = lastVisible.Bounds;
                            // Only scrolls while the last visible button still reaches past the
                            // padded client edge; otherwise offset stays empty and nothing moves.
                            if (rect.Right > PaddingClientRectangle.Right)
                            {
                                // Both locations are current, already scrolled coordinates, so
                                // their difference is the absolute content offset regardless of
                                // the present scroll position.
                                offset = new Point(GControls[firstIndex].Location.X - GControls[0].Location.X, 0);
                            }
                        }
                        else
                        {
                            Rectangle rect = lastVisible.Bounds;
                            if (rect.Bottom > PaddingClientRectangle.Bottom)
                            {
                                offset = new Point(0, GControls[firstIndex].Location.Y - GControls[0].Location.Y);
                            }
                        }

                        // If the position read back differs from the one requested, the request
                        // was not accepted as is, and the strip jumps to MaxScrollPosition
                        // instead.
                        if (offset != Point.Empty)
                        {
                            AutoScrollPosition = offset;
                            if (AutoScrollPosition != offset)
                            {
                                offset = MaxScrollPosition;
                                offset.X -= 1;
                                offset.Y -= 1;
                                offset.X = Math.Max(0, offset.X);
                                offset.Y = Math.Max(0, offset.Y);
                                AutoScrollPosition = MaxScrollPosition;
                            }
                        }
                    }
                }
                // Which BothSides button is visible depends on the new scroll position, so
                // visibility and the client area are recomputed after each scroll.
                if (this.ScrollBtnStyle == TabScrollBtnStyle.BothSides)
                {
                    SyncNavigator();
                    AdjustClientRect();
                }
            }
            /// <summary>
            /// Scrolls back by one button: the visible button before the first one starting right
            /// of the origin is scrolled to the start. At index 0 nothing scrolls, but the
            /// BothSides refresh still runs.
            /// </summary>
            private void foreBtn_Click(object sender, EventArgs e)
            {
                int firstIndex = this.FirstShowControlIndex;
                if (firstIndex >= 1)
                {
                    firstIndex--;
                    Point offset = Point.Empty;
                    if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                    {
                        Point point = this.GControls[firstIndex].Location;
                        offset = new Point(point.X - GControls[0].Location.X, 0);
                    }
                    else
                    {
                        offset = new Point(0, this.GControls[firstIndex].Location.Y - GControls[0].Location.Y);
                    }
                    AutoScrollPosition = offset;
                }
                if (this.ScrollBtnStyle == TabScrollBtnStyle.BothSides)
                {
                    SyncNavigator();
                    AdjustClientRect();
                }
            }
            /// <summary>
            /// A PreBtnDraw subscriber replaces the default drawing entirely; without one,
            /// Button_Paint draws with preBtnOneSide as the sender whichever backward button is
            /// being painted.
            /// </summary>
            protected virtual void OnForeBtnDraw(SkinPaintEventArgs e)
            {
                SkinPaintEventHandler handler = Events[EVENT_PREBTNDRAW] as SkinPaintEventHandler;

                if (handler != null)
                {
                    handler(this, e);
                }
                else
                    Button_Paint(preBtnOneSide, e);
            }
            /// <summary>
            /// Same as OnForeBtnDraw for the forward button, with nextBtnOneSide as the default
            /// sender.
            /// </summary>
            protected virtual void OnNextBtnDraw(SkinPaintEventArgs e)
            {
                SkinPaintEventHandler handler = Events[EVENT_NEXTBTNDRAW] as SkinPaintEventHandler;

                if (handler != null)
                {
                    handler(this, e);
                }
                else
                    Button_Paint(nextBtnOneSide, e);
            }
            protected virtual void OnSelectedChanged(EventArgs e)
            {
                EventHandler handler = Events[EVENT_SELECTEDCHANGED] as EventHandler;

                if (handler != null)
                {
                    handler(this, e);
                }
            }
            protected virtual void OnSelectedChanging(GSelectChangingEventArgs e)
            {
                GSelectChangingEventHandler handler = Events[EVENT_SELECTECHHANGING] as GSelectChangingEventHandler;

                if (handler != null)
                {
                    handler(this, e);
                }
            }
            protected virtual void OnPreferredSizeChange(EventArgs e)
            {
                EventHandler handler = Events[EVENT_PREFERREDSIZECHANGE] as EventHandler;

                if (handler != null)
                {
                    handler(this, e);
                }
            }
            /// <summary>
            /// Places buttons left to right from the padded, scroll-adjusted client origin and
            /// returns the content size. In multiline mode a button that would pass the right edge
            /// starts a new row below the tallest button of the current one: with a width of 200
            /// and 80-wide buttons, the first two go at 0 and 80, and the third wraps to x 0 one
            /// row lower.
            /// </summary>
            private Size PerformTopLayout(Rectangle dockingClientRect)
            {
                Point dockingStart = dockingClientRect.Location;
                int maxHeight = 0;
                if (this.wrapContents)
                {
                    List<Line> newLines = new List<Line>();
                    Rectangle newLineRect = Rectangle.Empty;
                    newLineRect.Location = dockingClientRect.Location;
                    List<IGControl> items = new List<IGControl>();
                    int newIndex = 0;
                    foreach (IGControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            // transY holds the x coordinate and transX the y coordinate, in that
                            // order as SetBoundsInternal expects them.
                            int transY = dockingStart.X + control.Margin.Left;
                            int transX = dockingStart.Y + control.Margin.Top;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            // Wrapping only happens once the current row holds something
                            // (maxHeight > 0), so a button wider than the strip sits alone on its
                            // row instead of wrapping forever. The right margin is left out of the
                            // overflow test.
                            if (maxHeight > 0 && this.wrapContents)
                            {
                                if (dockingStart.X + requestWidth - control.Margin.Right > dockingClientRect.Right)
                                {
                                    dockingStart.X = dockingClientRect.Left;
                                    transY = dockingStart.X + control.Margin.Left;
                                    dockingStart.Y += maxHeight;
                                    transX += maxHeight;
                                    // The finished row's rectangle starts at the left edge and at
                                    // the y where that row began, with the height of its tallest
                                    // button.
                                    newLineRect.Location = new Point(dockingStart.X, dockingStart.Y - maxHeight);
                                    newLineRect.Height = maxHeight;
                                    newLines.Add(new Line(newIndex++, newLineRect, this, items));
                                    items = new List<IGControl>();
                                    newLineRect = Rectangle.Empty;
                                    maxHeight = 0;
                                }
                            }
                            newLineRect.Width += requestWidth;
                            items.Add(control);
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.X += requestWidth;
                            maxHeight = Math.Max(requestHeight, maxHeight);
                        }
                    }
                    // Closes the last row, which the loop never closes itself.
                    if (items.Count > 0)
                    {
                        newLineRect.Location = new Point(dockingClientRect.Left, dockingStart.Y);
                        newLineRect.Height = maxHeight;
                        newLines.Add(new Line(newIndex++, newLineRect, this, items));
                    }

                    //调整现有的Line
                    for (int i = 0; i < lines.Count; i++)
                    {
                        // Existing lines keep their display order: each is replaced by the new
                        // line with the same Index and placed after the previous one, and lines
                        // whose Index no longer exists are dropped. The order set by
                        // SetTopSelectIndex, selected row last, therefore survives the relayout.
                        if (lines[i].Index >= newLines.Count)
                        {
                            lines.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            Line newLine = newLines[lines[i].Index];
                            Point pos = i == 0 ? dockingClientRect.Location : new Point(lines[i - 1].Rect.X, lines[i - 1].Rect.Y + lines[i - 1].Rect.Height);
                            newLine.MoveTo(pos);
                            lines[i] = newLine;
                        }
                    }
                    //增加新的Line
                    for (int i = lines.Count; i < newLines.Count; i++)
                    {
                        // Rows that did not exist before are appended after the last kept row.
                        Line newLine = newLines[i];
                        Point pos = lines.Count == 0 ? dockingClientRect.Location : new Point(lines[lines.Count - 1].Rect.X, lines[lines.Count - 1].Rect.Y + lines[lines.Count - 1].Rect.Height);
                        newLine.MoveTo(pos);
                        lines.Add(newLine);
                    }
                    // Width is the x reached on the last row; height runs from the top to the
                    // bottom of the last row.
                    return new Size(dockingStart.X - dockingClientRect.X, (dockingStart.Y - dockingClientRect.Y) + maxHeight);
                }
                else
                {
                    //
                    // One Line Display
                    //
                    List<IGControl> items = new List<IGControl>();
                    // Single-line mode: every visible button goes on one row and lines is rebuilt
                    // with that single Line, or left empty when nothing is visible.
                    Rectangle rect = Rectangle.Empty;
                    rect.Location = dockingClientRect.Location;
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X + control.Margin.Left;
                            int transX = dockingStart.Y + control.Margin.Top;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.X += requestWidth;
                            maxHeight = Math.Max(requestHeight, maxHeight);
                            rect.Width += requestWidth;
                            items.Add(control);
                        }
                    }
                    lines.Clear();
                    rect.Location = new Point(dockingClientRect.Left, dockingStart.Y);
                    rect.Height = maxHeight;
                    if (items.Count > 0)
                        lines.Add(new Line(0, rect, this, items));
                    return new Size(dockingStart.X - dockingClientRect.X, (dockingStart.Y - dockingClientRect.Y) + maxHeight);
                }
            }
            /// <summary>
            /// Vertical counterpart of PerformTopLayout: buttons flow top to bottom, and in
            /// multiline mode a button that would pass the bottom edge starts a new column to the
            /// right, as wide as the widest button of the previous one.
            /// </summary>
            private Size PerformLeftLayout(Rectangle dockingClientRect)
            {
                Point dockingStart = new Point(dockingClientRect.Left, dockingClientRect.Top);
                int maxWidth = 0;
                if (this.wrapContents)
                {
                    List<Line> newLines = new List<Line>();
                    Rectangle newLineRect = Rectangle.Empty;
                    newLineRect.Location = dockingClientRect.Location;
                    List<IGControl> items = new List<IGControl>();
                    int newIndex = 0;
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X + control.Margin.Left;
                            int transX = dockingStart.Y + control.Margin.Top;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            // As in the top layout, a new column only starts once the current one
                            // holds something, and the bottom margin is left out of the overflow
                            // test.
                            if (maxWidth > 0)
                            {
                                if (dockingStart.Y + requestHeight - control.Margin.Bottom > dockingClientRect.Bottom)
                                {
                                    dockingStart.Y = dockingClientRect.Top;
                                    transX = dockingStart.Y + control.Margin.Top;
                                    dockingStart.X += maxWidth;
                                    transY += maxWidth;
                                    newLineRect.Location = new Point(dockingStart.X - maxWidth, dockingStart.Y);
                                    newLineRect.Width = maxWidth;
                                    newLines.Add(new Line(newIndex++, newLineRect, this, items));
                                    items = new List<IGControl>();
                                    newLineRect = Rectangle.Empty;
                                    maxWidth = 0;
                                }
                            }
                            newLineRect.Height += requestHeight;
                            items.Add(control);
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.Y += requestHeight;
                            maxWidth = Math.Max(requestWidth, maxWidth);
                        }
                    }
                    if (items.Count > 0)
                    {
                        newLineRect.Location = new Point(dockingStart.X, dockingClientRect.Top);
                        newLineRect.Width = maxWidth;
                        newLines.Add(new Line(newIndex++, newLineRect, this, items));
                    }

                    //调整现有的Line
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (lines[i].Index >= newLines.Count)
                        {
                            lines.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            Line newLine = newLines[lines[i].Index];
                            // Kept columns are placed left to right in display order, each one
                            // right after the previous column's right edge.
                            Point pos = i == 0 ? dockingClientRect.Location : new Point(lines[i - 1].Rect.X + lines[i - 1].Rect.Width, lines[i - 1].Rect.Y);
                            newLine.MoveTo(pos);
                            lines[i] = newLine;
                        }
                    }
                    //增加新的Line
                    for (int i = lines.Count; i < newLines.Count; i++)
                    {
                        Line newLine = newLines[i];
                        Point pos = lines.Count == 0 ? dockingClientRect.Location : new Point(lines[lines.Count - 1].Rect.X + lines[lines.Count - 1].Rect.Width, lines[lines.Count - 1].Rect.Y);
                        newLine.MoveTo(pos);
                        lines.Add(newLine);
                    }
                    // Width reaches to the right edge of the last column; height is the y reached
                    // in that column.
                    return new Size((dockingStart.X - dockingClientRect.X) + maxWidth, (dockingStart.Y - dockingClientRect.Y));
                }
                else
                {
                    //
                    // One Line Display
                    //
                    Rectangle lineRect = Rectangle.Empty;
                    lineRect.Location = dockingClientRect.Location;
                    List<IGControl> items = new List<IGControl>();
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X + control.Margin.Left;
                            int transX = dockingStart.Y + control.Margin.Top;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.Y += requestHeight;
                            maxWidth = Math.Max(requestWidth, maxWidth);
                            lineRect.Height += requestHeight;
                            items.Add(control);
                        }
                    }
                    lines.Clear();
                    lineRect.Location = new Point(dockingStart.X, dockingClientRect.Top);
                    lineRect.Width = maxWidth;
                    if (items.Count > 0)
                        lines.Add(new Line(0, lineRect, this, items));
                    return new Size((dockingStart.X - dockingClientRect.X) + maxWidth, (dockingStart.Y - dockingClientRect.Y));
                }
            }
            /// <summary>
            /// Rows are built upward from the bottom of the client area, so the first row sits
            /// lowest. At the end all rows are shifted so the highest one begins at the client top.
            /// </summary>
            private Size PerformBottomLayout(Rectangle dockingClientRect)
            {
                Point dockingStart = new Point(dockingClientRect.Left, dockingClientRect.Bottom);
                int maxHeight = 0;
                if (this.wrapContents)
                {
                    List<Line> newLines = new List<Line>();
                    Rectangle newLineRect = Rectangle.Empty;
                    newLineRect.Location = dockingClientRect.Location;
                    List<IGControl> items = new List<IGControl>();
                    int newIndex = 0;
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X + control.Margin.Left;
                            // y is placed above the running bottom edge, leaving room for the
                            // button and both of its vertical margins.
                            int transX = dockingStart.Y - control.Margin.Vertical - control.Height;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            if (maxHeight > 0)
                            {
                                if (dockingStart.X + requestWidth - control.Margin.Right > dockingClientRect.Right)
                                {
                                    dockingStart.X = dockingClientRect.Left;
                                    transY = dockingStart.X + control.Margin.Left;
                                    // A new row begins maxHeight above the previous one.
                                    dockingStart.Y -= maxHeight;
                                    transX = dockingStart.Y - control.Margin.Vertical - control.Height;
                                    newLineRect.Location = new Point(dockingStart.X, dockingStart.Y);
                                    newLineRect.Height = maxHeight;
                                    newLines.Add(new Line(newIndex++, newLineRect, this, items));
                                    items = new List<IGControl>();
                                    newLineRect = Rectangle.Empty;
                                    maxHeight = 0;
                                }
                            }
                            newLineRect.Width += requestWidth;
                            items.Add(control);
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.X += requestWidth;
                            maxHeight = Math.Max(requestHeight, maxHeight);
                        }
                    }
                    if (items.Count > 0)
                    {
                        newLineRect.Location = new Point(dockingClientRect.Left, dockingStart.Y - maxHeight);
                        newLineRect.Height = maxHeight;
                        newLines.Add(new Line(newIndex++, newLineRect, this, items));
                    }

                    //调整现有的Line
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (lines[i].Index >= newLines.Count)
                        {
                            lines.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            Line newLine = newLines[lines[i].Index];
                            Point pos = i == 0 ? new Point(dockingClientRect.Left, newLines[0].Rect.Bottom - newLine.Rect.Height) : new Point(dockingClientRect.Left, lines[i - 1].Rect.Y - newLine.Rect.Height);
                            newLine.MoveTo(pos);
                            lines[i] = newLine;
                        }
                    }
                    //增加新的Line
                    for (int i = lines.Count; i < newLines.Count; i++)
                    {
                        Line newLine = newLines[i];
                        Point pos = lines.Count == 0 ? new Point(dockingClientRect.Left, newLines[0].Rect.Bottom - newLine.Rect.Height) : new Point(dockingClientRect.Left, lines[lines.Count - 1].Rect.Y - newLine.Rect.Height);
                        newLine.MoveTo(pos);
                        lines.Add(newLine);
                    }
                }
                else
                {
                    //
                    // One Line Display
                    //

                    List<IGControl> items = new List<IGControl>();
                    Rectangle lineRect = Rectangle.Empty;
                    lineRect.Location = dockingClientRect.Location;
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X + control.Margin.Left;
                            int transX = dockingStart.Y - control.Margin.Vertical - control.Height;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.X += requestWidth;
                            maxHeight = Math.Max(requestHeight, maxHeight);
                            lineRect.Width += requestWidth;
                            items.Add(control);
                        }
                    }
                    lineRect.Height = maxHeight;
                    lineRect.Location = new Point(dockingClientRect.Left, dockingStart.Y - lineRect.Height);
                    Line newLine = new Line(0, lineRect, this, items);
                    lines.Clear();
                    if (items.Count > 0)
                        lines.Add(newLine);
                }
                // Moves everything so the top row starts at the client top. With a client area
                // from 0 to 100 and two rows 23 high, dockingStart.Y ends at 77, the top row
                // begins at 54, and the offset of -54 puts the rows at 0 to 46.
                Point offset = new Point(0, dockingClientRect.Top - (dockingStart.Y - maxHeight));
                foreach (Line line in lines)
                {
                    line.Offset(offset);
                }

                // Height is the total of all rows: in the example above (100 - 77) + 23 = 46.
                return new Size(dockingStart.X - dockingClientRect.X, (dockingClientRect.Bottom - dockingStart.Y) + maxHeight);
            }
            /// <summary>
            /// Columns are built leftward from the right edge of the client area. In multiline mode
            /// positions are collected first and only applied after the total width is known, so
            /// the leftmost column can be moved to the client's left edge.
            /// </summary>
            private Size PerformRightLayout(Rectangle dockingClientRect)
            {
                Point dockingStart = new Point(dockingClientRect.Right, dockingClientRect.Top);
                int maxWidth = 0;
                if (wrapContents)
                {
                    // One slot per child, filled only for visible children in GControls order; the
                    // placement loop below reads them back in the same order.
                    Point[] connectedPoints = new Point[this.GControls.Count];
                    int pointIndex = 0;


                    List<Line> newLines = new List<Line>();
                    Rectangle newLineRect = Rectangle.Empty;
                    newLineRect.Location = dockingClientRect.Location;
                    List<IGControl> items = new List<IGControl>();
                    int newIndex = 0;
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X - control.Margin.Horizontal - control.Width;
                            int transX = dockingStart.Y + control.Margin.Top;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            if (maxWidth > 0)
                            {
                                if (dockingStart.Y + requestHeight - control.Margin.Bottom > dockingClientRect.Bottom)
                                {
                                    dockingStart.Y = dockingClientRect.Top;
                                    transX = dockingStart.Y + control.Margin.Top;
                                    dockingStart.X -= maxWidth;
                                    transY = dockingStart.X - control.Margin.Horizontal - control.Width;
                                    newLineRect.Location = new Point(dockingStart.X, dockingStart.Y);
                                    newLineRect.Width = maxWidth;
                                    newLines.Add(new Line(newIndex++, newLineRect, this, items));
                                    items = new List<IGControl>();
                                    newLineRect = Rectangle.Empty;
                                    maxWidth = 0;
                                }
                            }
                            newLineRect.Height += requestHeight;
                            items.Add(control);
                            connectedPoints[pointIndex++] = new Point(transY, transX);
                            dockingStart.Y += requestHeight;
                            maxWidth = Math.Max(requestWidth, maxWidth);
                        }
                    }
                    if (items.Count > 0)
                    {
                        newLineRect.Location = new Point(dockingStart.X - maxWidth, dockingClientRect.Top);
                        newLineRect.Width = maxWidth;
                        newLines.Add(new Line(newIndex++, newLineRect, this, items));
                    }

                    // Moves the leftmost column to the client left. With client x from 0 to 100
                    // and two 30-wide columns, the first column is at 70, the second at 40, and
                    // the offset is -40, giving columns at 30 and 0.
                    Point offset = new Point(dockingClientRect.Left - (dockingStart.X - maxWidth), 0);

                    pointIndex = 0;
                    Point point = Point.Empty;
                    // Second pass over the same visible children in the same order, so each one
                    // gets its own stored point.
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            point = connectedPoints[pointIndex++];
                            point.Offset(offset);
                            control.SetBoundsInternal(point.X, point.Y, control.Width, control.Height);
                        }
                    }
                    // Rect is a field, so Offset changes the stored rectangle itself rather than a
                    // copy.
                    foreach (Line line in newLines)
                    {
                        line.Rect.Offset(offset);
                    }

                    //调整现有的Line
                    for (int i = 0; i < lines.Count; i++)
                    {
                        if (lines[i].Index >= newLines.Count)
                        {
                            lines.RemoveAt(i);
                            i--;
                        }
                        else
                        {
                            Line newLine = newLines[lines[i].Index];
                            // Kept columns are placed right to left in display order, each to the
                            // left of the previous one.
                            Point pos = i == 0 ? new Point(newLines[0].Rect.Right - newLine.Rect.Width, dockingClientRect.Top) : new Point(lines[i - 1].Rect.X - newLine.Rect.Width, dockingClientRect.Top);
                            newLine.MoveTo(pos);
                            lines[i] = newLine;
                        }
                    }
                    //增加新的Line
                    for (int i = lines.Count; i < newLines.Count; i++)
                    {
                        Line newLine = newLines[i];
                        Point pos = lines.Count == 0 ? new Point(newLines[0].Rect.Right - newLine.Rect.Width, dockingClientRect.Top) : new Point(lines[lines.Count - 1].Rect.X - newLine.Rect.Width, dockingClientRect.Top);
                        newLine.MoveTo(pos);
                        lines.Add(newLine);
                    }
                }
                else
                {
                    //                    
                    // One Line Display
                    //
                    Rectangle lineRect = Rectangle.Empty;
                    lineRect.Location = dockingClientRect.Location;
                    List<IGControl> items = new List<IGControl>();
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            int transY = dockingStart.X - control.Margin.Horizontal - control.Width;
                            int transX = dockingStart.Y + control.Margin.Top;
                            int requestWidth = control.Width + control.Margin.Horizontal;
                            int requestHeight = control.Height + control.Margin.Vertical;
                            control.SetBoundsInternal(transY, transX, control.Width, control.Height, BoundsSpecified.All);
                            dockingStart.Y += requestHeight;
                            maxWidth = Math.Max(requestWidth, maxWidth);
                            lineRect.Height += requestHeight;
                            items.Add(control);
                        }
                    }
                    lineRect.Location = new Point(dockingStart.X - maxWidth, dockingClientRect.Top);
                    lineRect.Width = maxWidth;
                    Line newLine = new Line(0, lineRect, this, items);
                    lines.Clear();
                    if (items.Count > 0)
                        lines.Add(newLine);
                }
                // This is applied only in single-line mode. In wrap mode the buttons and
                // rectangles were already moved by the same amount before the reordering.
                Point lineOffset = new Point(dockingClientRect.Left - (dockingStart.X - maxWidth), 0);
                if (!wrapContents)
                    foreach (Line line in lines)
                        line.Offset(lineOffset);
                // Total width of all columns: in the example above 100 - 70 + 30 = 60.
                return new Size(dockingClientRect.Right - dockingStart.X + maxWidth, dockingStart.Y - dockingClientRect.Y);
            }
            /// <summary>
            /// Full header layout. It deselects the current button so every button is measured and
            /// placed at normal size, runs the layout for the alignment, updates the cached
            /// preferred size, sets the scroll extent and navigation buttons, then reselects and
            /// moves the selected line next to the pages.
            /// </summary>
            protected void PerformFlowLayout()
            {
                // Nested calls made while a layout is running are ignored, because selection
                // changes and navigation updates during the layout can ask for layout again.
                if (this.dockingLevel == 0)
                {
                    try
                    {
                        this.RecoverPreSelectedAppearance();

                        this.dockingLevel++;
                        Rectangle dockingClientRect = this.PaddingClientRectangle;
                        // Unless VirtualScroll is on, the layout area is shifted by the scroll
                        // position, so buttons are placed in scrolled coordinates.
                        if (!this.VirtualScroll)
                        {
                            Point scroll = AutoScrollPosition;
                            dockingClientRect.Offset(-scroll.X, -scroll.Y);
                        }
                        Size contentArea = Size.Empty;
                        switch (this.alignment)
                        {
                            case TabAlignment.Top:
                                contentArea = PerformTopLayout(dockingClientRect);
                                break;
                            case TabAlignment.Left:
                                contentArea = PerformLeftLayout(dockingClientRect);
                                break;
                            case TabAlignment.Bottom:
                                contentArea = PerformBottomLayout(dockingClientRect);
                                break;
                            case TabAlignment.Right:
                                contentArea = PerformRightLayout(dockingClientRect);
                                break;
                        }
                        // Only the stacking axis changes with content: a Top header 300 wide with
                        // 46 of content and padding 2 top and bottom prefers 300x50; a Left header
                        // keeps its height and takes the content width plus horizontal padding.
                        var oldSz = this.perferredSize;
                        //计算预定义长度
                        //顶对齐或者底对齐时宽度不定长
                        switch (this.alignment)
                        {
                            case TabAlignment.Top:
                            case TabAlignment.Bottom:
                                this.perferredSize = new Size(this.Width, contentArea.Height + this.Padding.Vertical);
                                break;
                            //左对齐或者右对齐时高度不定长
                            case TabAlignment.Left:
                            case TabAlignment.Right:
                                this.perferredSize = new Size(contentArea.Width + this.Padding.Horizontal, this.Height);
                                break;
                        }
                        //测量长度改变后产生事件
                        if (oldSz != this.perferredSize)
                        {
                            // Raised only when the preferred size really changed; the tab
                            // control's handler answers by running AdjustClientRect, which resizes
                            // the header.
                            this.OnPreferredSizeChange(EventArgs.Empty);
                        }
                        // With AutoScroll off, as set in the constructor, the content size becomes
                        // AutoScrollMinSize, which SyncNavigator compares with the client area to
                        // decide on scroll buttons.
                        if (!AutoScroll)
                        {
                            AutoScrollMinSize = contentArea;
                        }
                        else
                            AutoScrollMinSize = Size.Empty;
                        if (this.AutoScrollMinSize != Size.Empty)
                        {
                            SyncNavigator();
                            AdjustClientRect();
                        }

                        // Moving the selected line next to the pages and reapplying the selected
                        // size come after layout, undoing the RecoverPreSelectedAppearance done at
                        // the start.
                        if (this.HasSelected())
                        {
                            this.CoreSetSelectIndex();
                            this.SetSelectedAppearance();
                        }
                    }
                    finally
                    {
                        // The counter is restored and the strip repainted even if a layout step
                        // throws.
                        this.dockingLevel--;
                        Invalidate();
                    }
                }
            }
            /// <summary>
            /// All docking of children is replaced by the flow layout.
            /// </summary>
            protected override void DockControls()
            {
                PerformFlowLayout();
            }
            #region Scale
            /// <summary>
            /// After the base scaling, every child is cast to HeaderButton and re-measured with
            /// layout suspended, so positions are computed once when layout resumes.
            /// </summary>
            public override void Scale(SizeF includedFactor, SizeF excludedFactor, GControl requestingControl)
            {
                base.Scale(includedFactor, excludedFactor, requestingControl);

                SuspendLayout();
                try
                {
                    foreach (HeaderButton gbtn in this.GControls)
                        gbtn.AdjustSize();
                }
                finally
                {
                    ResumeLayout();
                }
            }
            #endregion

            /// <summary>
            /// Returns the size cached by the last PerformFlowLayout, ignoring proposedSize.
            /// </summary>
            protected override Size GetPreferredSizeCore(Size proposedSize)
            {
                return this.perferredSize;
            }
            /// <summary>
            /// True only for an index within the current children.
            /// </summary>
            private bool HasSelected()
            {
                return (selectedIndex >= 0 && selectedIndex < GControls.Count);
            }


            /// <summary>
            /// 设置当前行将其移动到最上方
            /// </summary>
            private void SetTopSelectIndex()
            {
                // Top alignment: the row holding the selected button moves to the bottom slot,
                // next to the pages, and the rows after it move up. With rows A, B, C, each 23
                // high, and the selection in A: B and C move up by 23 to 0 and 23, and A moves to
                // 69 - 23 = 46. If no line holds the button, curLine stays Line.Empty and MoveTo
                // throws because its Items is null.
                if (!HasSelected()) throw new ArgumentOutOfRangeException("SelectIndex is Out of Range");
                var ctrl = GControls[this.selectedIndex];
                if (this.wrapContents)
                {
                    int lineIndex = 0;
                    Line curLine = Line.Empty;
                    foreach (Line line in lines)
                    {
                        if (line.Items.Contains(ctrl))
                        {
                            curLine = line;
                            lineIndex = lines.IndexOf(line);
                            break;
                        }
                    }
                    var beginPoint = new Point(curLine.Rect.X, lines[lines.Count - 1].Rect.Bottom - curLine.Rect.Height);
                    for (int i = lineIndex + 1; i < this.lines.Count; i++)
                    {
                        var prevLine = lines[i - 1];
                        var line = lines[i];
                        line.Offset(new Point(0, -prevLine.Rect.Height));
                        lines[i - 1] = line;
                    }
                    curLine.MoveTo(beginPoint);
                    lines[lines.Count - 1] = curLine;
                }
            }
            /// <summary>
            /// 设置当前行将其移动到最左边
            /// </summary>
            private void SetLeftSelectIndex()
            {
                // Left alignment: the column holding the selection moves to the rightmost slot,
                // next to the pages, and later columns shift left by the width of the column
                // before them.
                if (!HasSelected()) throw new ArgumentOutOfRangeException("SelectIndex is Out of Range");
                var ctrl = GControls[selectedIndex];
                if (wrapContents)
                {
                    int lineIndex = 0;
                    Line curLine = Line.Empty;
                    foreach (Line line in lines)
                    {
                        if (line.Items.Contains(ctrl))
                        {
                            curLine = line;
                            lineIndex = lines.IndexOf(line);
                            break;
                        }
                    }
                    var beginPoint = new Point(lines[lines.Count - 1].Rect.Right - curLine.Rect.Width, curLine.Rect.Y);
                    for (int i = lineIndex + 1; i < lines.Count; i++)
                    {
                        var prevLine = lines[i - 1];
                        var line = lines[i];
                        line.Offset(new Point(-prevLine.Rect.Width, 0));
                        lines[i - 1] = line;
                    }
                    curLine.MoveTo(beginPoint);
                    lines[lines.Count - 1] = curLine;
                }
            }
            /// <summary>
            /// 设置当前行将其移动到最下方
            /// </summary>
            private void SetBottomSelectIndex()
            {
                // Bottom alignment: the row holding the selection moves to the slot of the last
                // line in the list, next to the pages above the header, and later rows shift down
                // by the height of the row before them.
                if (!HasSelected()) throw new ArgumentOutOfRangeException("SelectIndex is Out of Range");
                var ctrl = GControls[selectedIndex];
                if (wrapContents)
                {
                    int lineIndex = 0;
                    Line curLine = Line.Empty;
                    foreach (Line line in lines)
                    {
                        if (line.Items.Contains(ctrl))
                        {
                            curLine = line;
                            lineIndex = lines.IndexOf(line);
                            break;
                        }
                    }
                    var beginPoint = new Point(lines[lines.Count - 1].Rect.Left, lines[lines.Count - 1].Rect.Top);
                    for (int i = lineIndex + 1; i < lines.Count; i++)
                    {
                        var prevLine = lines[i - 1];
                        var line = lines[i];
                        line.Offset(new Point(0, prevLine.Rect.Height));
                        lines[i - 1] = line;
                    }
                    curLine.MoveTo(beginPoint);
                    lines[lines.Count - 1] = curLine;
                }
            }
            /// <summary>
            /// 设置当前行将其移动到最右边
            /// </summary>
            private void SetRightSelectIndex()
            {
                // Right alignment: the column holding the selection moves to the slot of the last
                // line in the list, the leftmost one, next to the pages, and later columns shift
                // right by the width of the column before them.
                if (!HasSelected()) throw new ArgumentOutOfRangeException("SelectIndex is Out of Range");
                var ctrl = GControls[selectedIndex];
                if (wrapContents)
                {
                    int lineIndex = 0;
                    Line curLine = Line.Empty;
                    foreach (Line line in lines)
                    {
                        if (line.Items.Contains(ctrl))
                        {
                            curLine = line;
                            lineIndex = lines.IndexOf(line);
                            break;
                        }
                    }
                    var beginPoint = new Point(lines[lines.Count - 1].Rect.Left, lines[0].Rect.Top);
                    for (int i = lineIndex + 1; i < lines.Count; i++)
                    {
                        var prevLine = lines[i - 1];
                        var line = lines[i];
                        line.Offset(new Point(prevLine.Rect.Width, 0));
                        lines[i - 1] = line;
                    }
                    curLine.MoveTo(beginPoint);
                    lines[lines.Count - 1] = curLine;
                }
            }

            /// <summary>
            /// Deselects the current button with layout suspended and resumed without a layout
            /// pass, so the size change from Selected does not start another layout.
            /// </summary>
            private void RecoverPreSelectedAppearance()
            {
                if (this.HasSelected())
                {
                    SuspendLayout();
                    var selectable = GControls[this.selectedIndex] as ISelectable;
                    selectable.Selected = false;
                    ResumeLayout(false);
                }
            }
            /// <summary>
            /// Counterpart of RecoverPreSelectedAppearance: reapplies the selected size and
            /// position, again without a layout pass.
            /// </summary>
            private void SetSelectedAppearance()
            {
                if (this.HasSelected())
                {
                    SuspendLayout();
                    var selectable = GControls[this.selectedIndex] as ISelectable;
                    selectable.Selected = true;
                    ResumeLayout(false);
                }
            }
            /// <summary>
            /// SelectedChanging receives the old and new buttons; if a handler clears AllowChange
            /// nothing changes. Otherwise the old button is deselected, the index stored, the
            /// selected line moved next to the pages, the new button enlarged, and SelectedChanged
            /// raised. GControls[index] is read before any check, so the index must be in range.
            /// </summary>
            private void SetSelectIndex(int index)
            {
                GSelectChangingEventArgs e = new GSelectChangingEventArgs(SelectedItem, GControls[index]);
                OnSelectedChanging(e);
                if (e.AllowChange)
                {
                    SuspendLayout();
                    this.RecoverPreSelectedAppearance();
                    selectedIndex = index;
                    this.CoreSetSelectIndex();
                    this.SetSelectedAppearance();
                    OnSelectedChanged(EventArgs.Empty);
                    ResumeLayout(false);
                }
            }
            /// <summary>
            /// Does nothing when no valid selection exists; the Set*SelectIndex methods only
            /// reorder lines in multiline mode.
            /// </summary>
            private void CoreSetSelectIndex()
            {
                if (HasSelected())
                {
                    switch (alignment)
                    {
                        case TabAlignment.Top: SetTopSelectIndex(); break;
                        case TabAlignment.Left: SetLeftSelectIndex(); break;
                        case TabAlignment.Bottom: SetBottomSelectIndex(); break;
                        case TabAlignment.Right: SetRightSelectIndex(); break;
                    }
                }
            }
            /// <summary>
            /// After the base adjustment the navigation buttons are positioned, and in single-line
            /// mode the client rectangle is shortened so buttons do not run under them.
            /// </summary>
            protected override void AdjustClientRect(ref Rectangle rect)
            {
                base.AdjustClientRect(ref rect);
                SyncNavigator();
                if (!wrapContents)
                {
                    switch (ScrollBtnStyle)
                    {
                        case TabScrollBtnStyle.OneSide:
                            if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                            {
                                if (nextBtnOneSide.Visible || preBtnOneSide.Visible)
                                {
                                    // OneSide: the usable width ends where the backward button
                                    // starts, since both buttons sit together at the far end.
                                    rect.Width = preBtnOneSide.Location.X - rect.X;
                                }
                            }
                            else
                            {
                                if (nextBtnOneSide.Visible || preBtnOneSide.Visible)
                                {
                                    // The expression reduces to the distance from the client top
                                    // to the backward button's top.
                                    rect.Height = (rect.Height - (rect.Height - (preBtnOneSide.Location.Y - rect.Y)));
                                }
                            }
                            break;
                        case TabScrollBtnStyle.BothSides:
                            // BothSides: each visible button takes DefaultScrollBtnWidth from the
                            // length, and a visible backward button also moves the start past
                            // itself.
                            if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                            {
                                if (nextBtnBothSides.Visible)
                                {
                                    rect.Width -= DefaultScrollBtnWidth;
                                }
                                if (preBtnBothSides.Visible)
                                {
                                    rect.Width -= DefaultScrollBtnWidth;
                                    rect.Location = new Point(rect.Left + DefaultScrollBtnWidth, rect.Top);
                                }
                            }
                            else
                            {
                                if (nextBtnBothSides.Visible)
                                {
                                    rect.Height -= DefaultScrollBtnWidth;
                                }
                                if (preBtnBothSides.Visible)
                                {
                                    rect.Height -= DefaultScrollBtnWidth;
                                    rect.Location = new Point(rect.Left, rect.Top + DefaultScrollBtnWidth);
                                }
                            }
                            break;
                    }
                }
            }
            /// <summary>
            /// Only tab items are accepted. The selected button is remembered and the index
            /// cleared, because inserting shifts the indices after the insertion point.
            /// </summary>
            protected override void OnGControlAdding(GControlEventArgs e)
            {
                if (!(e.Control is ITabHeaderItem))
                    throw new ArgumentException("Only ITabAlignmentItem GControl Can be Add");
                base.OnGControlAdding(e);
                beforeAddOrRemoveSelectedItem = SelectedItem;
                if (beforeAddOrRemoveSelectedItem != null)
                    selectedIndex = -1;
            }
            /// <summary>
            /// The index is recovered by looking up the remembered button after the insertion, and
            /// the new child takes the header's alignment before the layout that ResumeLayout(true)
            /// triggers.
            /// </summary>
            protected override void OnGControlAdded(GControlEventArgs e)
            {
                SuspendLayout();
                if (beforeAddOrRemoveSelectedItem != null)
                {
                    selectedIndex = GControls.IndexOf(beforeAddOrRemoveSelectedItem);
                    beforeAddOrRemoveSelectedItem = null;
                }
                base.OnGControlAdded(e);
                (e.Control as ITabAlignment).Alignment = alignment;
                ResumeLayout(true);

                // The first button added becomes selected, which through the tab control's
                // handlers also shows the first page.
                if (GControls.Count == 1)
                {
                    SelectedIndex = 0;
                }
            }
            /// <summary>
            /// The removal version of the same pattern follows. If the selected button itself is
            /// removed, the selection is cleared to -1, and the tab control then selects index 0.
            /// </summary>
            protected override void OnGControlRemoving(GControlEventArgs e)
            {
                base.OnGControlRemoving(e);
                beforeAddOrRemoveSelectedItem = SelectedItem;
                if (beforeAddOrRemoveSelectedItem != null)
                    selectedIndex = -1;
            }
            /// <summary>
            /// If the remembered button is still present its new index is restored; if it was the
            /// one removed the selection becomes -1.
            /// </summary>
            protected override void OnGControlRemoved(GControlEventArgs e)
            {
                SuspendLayout();
                if (beforeAddOrRemoveSelectedItem != null)
                {
                    if (this.GControls.Contains(beforeAddOrRemoveSelectedItem))
                        selectedIndex = GControls.IndexOf(beforeAddOrRemoveSelectedItem);
                    else
                        selectedIndex = -1;
                    beforeAddOrRemoveSelectedItem = null;
                }
                base.OnGControlRemoved(e);
                ResumeLayout(true);
            }
            /// <summary>
            /// With a valid skin, the header background comes from skin state 2; without a skin
            /// state nothing is drawn. With no valid skin the base background is drawn.
            /// </summary>
            protected override void OnPaintBackground(SkinPaintEventArgs e)
            {
                if (IsSkinValid)
                {
                    SkinItemState borderFirst = SkinHelper.LoadSkinState(2, 0);

                    if (borderFirst != null)
                    {
                        borderFirst.Draw(e.WinGraphics, FullClientRectangle);
                    }
                }
                else
                    base.OnPaintBackground(e);

            }
            /// <summary>
            /// Paints line by line, skipping the selected button in its line, then paints the
            /// selected button last so its enlarged bounds overlap its neighbours.
            /// </summary>
            protected override void OnPaintControls(SkinPaintEventArgs args)
            {
                Rectangle clipRect = args.ClipRectangle;
                foreach (Line line in lines)
                {
                    if (line.StartIndex <= this.selectedIndex && line.EndIndex >= this.selectedIndex)
                    {
                        //draw before the selected
                        for (int index = line.StartIndex; index < this.selectedIndex; index++)
                        {
                            DrawItem(GControls[index], clipRect, args);
                        }
                        for (int index = this.selectedIndex + 1; index <= line.EndIndex; index++)
                        {
                            DrawItem(GControls[index], clipRect, args);
                        }
                    }
                    else
                    {
                        for (int index = line.StartIndex; index <= line.EndIndex; index++)
                            DrawItem(GControls[index], clipRect, args);
                    }
                }
                if (this.HasSelected()) DrawItem(GControls[selectedIndex], clipRect, args);
            }

            /// <summary>
            /// Empty override: the base wheel handling is not run, so the wheel does nothing over
            /// the header.
            /// </summary>
            protected override void OnMouseWheelHandler(System.Windows.Forms.HandledMouseEventArgs e)
            {
            }
            /// <summary>
            /// Skips disposed, hidden and zero-sized controls and those entirely outside the clip
            /// rectangle.
            /// </summary>
            private void DrawItem(IGControl control, Rectangle clipRect, SkinPaintEventArgs args)
            {
                Rectangle bounds = control.Bounds;
                if (!control.IsDisposed && control.VisibleCore && bounds.Width > 0 && bounds.Height > 0 &&
                      bounds.Top <= clipRect.Bottom &&
                      bounds.Bottom >= clipRect.Top &&
                      bounds.Left <= clipRect.Right &&
                      bounds.Right >= clipRect.Left)
                {

                    control.PaintControl(args, bounds, clipRect);
                }
            }

            /// <summary>
            /// The button's index in GControls becomes the selection, going through the same
            /// changing and changed events as any other selection change.
            /// </summary>
            internal void SelectControl(GControl control)
            {

                SetSelectIndex(this.GControls.IndexOf(control));
                Invalidate();
            }
            /// <summary>
            /// Recomputes visibility and bounds of the navigation buttons from the current content
            /// size and scroll position. The selected appearance is removed first and restored at
            /// the end, so measurements use normal sizes. In multiline mode every button stays
            /// hidden.
            /// </summary>
            internal void SyncNavigator()
            {
                this.RecoverPreSelectedAppearance();
                preBtnOneSide.Visible = false;
                preBtnBothSides.Visible = false;
                nextBtnOneSide.Visible = false;
                nextBtnBothSides.Visible = false;
                Rectangle clientArea = this.PaddingClientRectangle;
                if (!wrapContents)
                {
                    switch (ScrollBtnStyle)
                    {
                        case TabScrollBtnStyle.OneSide:
                            if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                            {
                                Size size = this.AutoScrollMinSize;
                                if (size.Width > clientArea.Width)
                                {
                                    // When there are no lines the fallback rectangle uses the
                                    // header's height as its width and its width as its height,
                                    // and only its height is used below.
                                    Rectangle lastLine = (lines.Count > 0 ? lines[0].Rect : new Rectangle(0, 0, Height, Width));
                                    int height = lastLine.Height - 1;
                                    // The buttons are squares one pixel smaller than the line
                                    // thickness, placed at the far end. With a 27-high line in a
                                    // 300-wide header: side 26, forward button at x 273 and
                                    // backward button at 247.
                                    nextBtnOneSide.SetBoundsInternal(this.Bounds.Width - lastLine.Height, alignment == TabAlignment.Top ? lastLine.Top - 1 : lastLine.Bottom + 1 - height, height, height);
                                    preBtnOneSide.SetBoundsInternal(nextBtnOneSide.Location.X - height, nextBtnOneSide.Location.Y, height, height);
                                    nextBtnOneSide.Visible = true;
                                    preBtnOneSide.Visible = true;
                                }
                                else
                                {
                                    preBtnOneSide.Visible = false;
                                    nextBtnOneSide.Visible = false;
                                }
                            }
                            else
                            {
                                Size size = this.AutoScrollMinSize;
                                if (size.Height > clientArea.Height)
                                {
                                    int width = lines[0].Rect.Width - 1;
                                    nextBtnOneSide.SetBoundsInternal(alignment == TabAlignment.Left ? lines[0].Rect.Left - 1 : lines[0].Rect.Right + 1 - width, this.Bounds.Height - width, width, width);
                                    preBtnOneSide.SetBoundsInternal(nextBtnOneSide.Location.X, nextBtnOneSide.Location.Y - width, width, width);
                                    nextBtnOneSide.Visible = true;
                                    preBtnOneSide.Visible = true;
                                }
                                else
                                {
                                    preBtnOneSide.Visible = false;
                                    nextBtnOneSide.Visible = false;
                                }
                            }
                            break;
                        case TabScrollBtnStyle.BothSides:
                            if (alignment == TabAlignment.Top || alignment == TabAlignment.Bottom)
                            {
                                Size size = this.AutoScrollMinSize;
                                // BothSides compares the content with the client size minus
                                // padding; both buttons get positioned even if neither ends up
                                // visible.
                                if (size.Width > ClientSize.Width - Padding.Horizontal)
                                {
                                    int height = lines[0].Rect.Height - 1;

                                    preBtnBothSides.SetBoundsInternal(0, 0, DefaultScrollBtnWidth, height + Padding.Vertical);
                                    nextBtnBothSides.SetBoundsInternal(Width - DefaultScrollBtnWidth, 0, DefaultScrollBtnWidth, height + Padding.Vertical);
                                    var first = this.FindFirstVisibleControl();
                                    var last = this.FindLastVisibleControl();
                                    // Forward is shown only while the last visible button still
                                    // reaches past the padded client edge.
                                    if (last != null && last.Right > clientArea.Right)
                                    {
                                        nextBtnBothSides.Visible = true;
                                    }
                                    // Backward is shown only once the first visible button has
                                    // been scrolled off the start (its Left below 0).
                                    if (first != null && first.Left < 0)
                                    {
                                        this.preBtnBothSides.Visible = true;
                                    }
                                }
                                else
                                {
                                    nextBtnBothSides.Visible = false;
                                    preBtnBothSides.Visible = false;
                                }
                            }
                            else
                            {
                                Size size = this.AutoScrollMinSize;
                                if (size.Height > ClientSize.Height - Padding.Vertical)
                                {
                                    int width = lines[0].Rect.Width - 1;
                                    preBtnBothSides.SetBoundsInternal(0, 0, width + Padding.Horizontal, DefaultScrollBtnWidth);
                                    nextBtnBothSides.SetBoundsInternal(0, Height - DefaultScrollBtnWidth, width + Padding.Horizontal, DefaultScrollBtnWidth);
                                    var first = this.FindFirstVisibleControl();
                                    var last = this.FindLastVisibleControl();
                                    if (last != null && last.Bottom > clientArea.Bottom)
                                    {
                                        nextBtnBothSides.Visible = true;
                                    }
                                    if (first != null && first.Top < 0)
                                    {
                                        preBtnBothSides.Visible = true;
                                    }
                                }
                                else
                                {
                                    nextBtnBothSides.Visible = false;
                                    preBtnBothSides.Visible = false;
                                }
                            }
                            break;
                    }
                }
                SetSelectedAppearance();
            }
            /// <summary>
            /// First child whose VisibleCore is true, or null when none is.
            /// </summary>
            private IGControl FindFirstVisibleControl()
            {
                foreach (IGControl control in this.GControls)
                {
                    if (control.VisibleCore)
                        return control;
                }
                return null;
            }
            /// <summary>
            /// Searches from the end; null when no child is visible.
            /// </summary>
            private IGControl FindLastVisibleControl()
            {
                for (int i = this.GControls.Count - 1; i >= 0; i--)
                {
                    if (this.GControls[i].VisibleCore)
                        return this.GControls[i];
                }
                return null;
            }
            #region Auto layout
            /// <summary>
            /// One row or column of buttons in the current layout. Index is its position in build
            /// order and links it to the matching new line in later layouts; Rect is its bounds;
            /// Items are its buttons in order.
            /// </summary>
            private class Line
            {
                public int Index;
                public Rectangle Rect;
                private IGControlContainer owner;
                public IList<IGControl> Items;
                /// <summary>
                /// Both ends are looked up in the owner's GControls each time, so they follow
                /// insertions; an empty or unowned line throws.
                /// </summary>
                public int StartIndex
                {
                    get
                    {
                        if (Items != null && Items.Count > 0 && owner != null)
                            return owner.GControls.IndexOf(Items[0]);
                        else
                            throw new InvalidOperationException();
                    }
                }
                public int EndIndex
                {
                    get
                    {
                        if (Items != null && Items.Count > 0 && owner != null)
                            return owner.GControls.IndexOf(Items[Items.Count - 1]);
                        else
                            throw new InvalidOperationException();

                    }
                }
                public Line() { }
                public Line(int index, Rectangle rect, IGControlContainer owner, IList<IGControl> items)
                {
                    this.Index = index;
                    this.Rect = rect;
                    this.Items = items;
                    this.owner = owner;
                }
                /// <summary>
                /// Moves every button and the rectangle by the same amount. A null Items list
                /// throws, and a zero offset returns early without touching the controls.
                /// </summary>
                public void Offset(Point offset)
                {
                    if (Items == null)
                        throw new ArgumentException("Items Can not be null");
                    else if (offset == Point.Empty)
                        return;
                    foreach (GControl control in Items)
                    {
                        var pos = control.Location;
                        pos.Offset(offset);
                        control.Location = pos;
                    }
                    Rect.Offset(offset);
                }
                /// <summary>
                /// Moves the line so its rectangle starts at point, by offsetting from the current
                /// corner.
                /// </summary>
                public void MoveTo(Point point)
                {
                    Point offset = new Point(point.X - this.Rect.X, point.Y - this.Rect.Y);
                    Offset(offset);
                }
                /// <summary>
                /// One shared empty line, with null Items, used as the "not found" value.
                /// </summary>
                static Line empty = new Line();
                public static Line Empty { get { return empty; } }
            }
            #endregion

            /// <summary>
            /// Changing the flow mode forces a full dock layout, since line building and navigation
            /// button visibility depend on it.
            /// </summary>
            [Category("Layout")]
            [DefaultValue(true)]
            [Localizable(true)]
            public bool WrapContents
            {
                get { return this.wrapContents; }
                set
                {
                    if (value != this.wrapContents)
                    {
                        this.wrapContents = value;
                        PerformDockLayout();
                    }
                }
            }
            /// <summary>
            /// Redeclared so the designer default reads false, matching the constructor.
            /// </summary>
            [DefaultValue(false)]
            public new bool AutoScroll { get { return base.AutoScroll; } set { base.AutoScroll = value; } }
            /// <summary>
            /// The new alignment is stored before the children are updated, so any layout they
            /// cause already sees it; ResumeLayout(true) then lays the strip out again.
            /// </summary>
            public TabAlignment Alignment
            {
                get { return alignment; }
                set
                {
                    if (value != this.alignment)
                    {
                        this.alignment = value;
                        SuspendLayout();
                        foreach (GControl control in this.GControls)
                        {
                            if (control is ITabHeaderItem)
                            {
                                (control as ITabHeaderItem).Alignment = this.alignment;
                            }
                            else
                                throw new ArgumentException("Only ITabAlignmentItem GControl Can be Add");
                        }
                        ResumeLayout(true);
                    }
                }
            }
            /// <summary>
            /// Setting the current value again does nothing, so no changing or changed events are
            /// raised for it.
            /// </summary>
            public int SelectedIndex { get { return selectedIndex; } set { if (value != selectedIndex) SetSelectIndex(value); } }
            /// <summary>
            /// The getter returns null when nothing is selected. The setter ignores controls that
            /// are not children and the current selection.
            /// </summary>
            public GControl SelectedItem
            {
                get
                {
                    if (selectedIndex < GControls.Count && selectedIndex >= 0)
                        return GControls[selectedIndex];
                    return null;
                }
                set
                {
                    if (this.GControls.Contains(value) && this.GControls.IndexOf(value) != this.selectedIndex)//选中的Item
                    {
                        SelectedIndex = this.GControls.IndexOf(value);
                    }
                }
            }

            /// <summary>
            /// The visible BothSides button wins; otherwise the OneSide one is returned, even when
            /// it is hidden too.
            /// </summary>
            internal GControl ForeBtn { get { return this.preBtnBothSides.Visible ? preBtnBothSides : preBtnOneSide; } }
            internal GControl NextBtn { get { return this.nextBtnBothSides.Visible ? nextBtnBothSides : nextBtnOneSide; } }

            /// <summary>
            /// A change is passed to GContainerAgent with old and new controls; setting a non-null
            /// value also makes this header the parent's focused control.
            /// </summary>
            public override GControl FocusedControl
            {
                get
                {
                    return this.focusedControl;
                }
                set
                {
                    if (value != this.focusedControl && this.focusedControl != this)
                    {
                        GControl oldControl = this.focusedControl;
                        this.focusedControl = value;
                        GContainerAgent.UpdateActiveControlInner(oldControl, value);

                    }

                    IGControlContainer parent = this.Parent;
                    if (value != null && parent != null)
                    {
                        parent.FocusedControl = this;
                    }

                }
            }
            /// <summary>
            /// Stored in the property store only when set, with OneSide as the default. Changing it
            /// recomputes the client area before relayout, because the buttons take space from it.
            /// </summary>
            public TabScrollBtnStyle ScrollBtnStyle
            {
                get
                {
                    object storedStyle = Properties.GetObject(PropScrollBtnStyle);
                    if (storedStyle == null)
                        return DefaultScrollBtnStyle;
                    else
                        return (TabScrollBtnStyle)storedStyle;
                }
                set
                {
                    if (this.ScrollBtnStyle != value)
                    {
                        this.Properties.SetObject(PropScrollBtnStyle, value);
                        this.AdjustClientRect();
                        this.PerformLayout();
                    }
                }
            }
            /// <summary>
            /// Virtual defaults that derived headers can override.
            /// </summary>
            protected virtual TabScrollBtnStyle DefaultScrollBtnStyle { get { return TabScrollBtnStyle.OneSide; } }
            protected virtual bool DefaultCompactStyle { get { return false; } }
            protected virtual int DefaultScrollBtnWidth { get { return DEFAULT_SCROLL_BTN_WIDTH; } }
            protected override ImeMode DefaultImeMode { get { return ImeMode.Disable; } }
            /// <summary>
            /// Index of the first visible button whose leading edge lies past the origin (Left for
            /// horizontal strips, Top for vertical ones), or 0 if none does. The navigation clicks
            /// step from it.
            /// </summary>
            private int FirstShowControlIndex
            {
                get
                {
                    int ret = 0;
                    bool found = false;
                    foreach (GControl control in GControls)
                    {
                        if (control.VisibleCore)
                        {
                            switch (alignment)
                            {
                                case TabAlignment.Top:
                                case TabAlignment.Bottom:
                                    if (control.Left > 0)
                                    {
                                        ret = Math.Max(GControls.IndexOf(control), 0);
                                        found = true;
                                    }
                                    break;
                                case TabAlignment.Left:
                                case TabAlignment.Right:
                                    if (control.Top > 0)
                                    {
                                        ret = Math.Max(GControls.IndexOf(control), 0);
                                        found = true;
                                    }
                                    break;
                            }
                        }
                        if (found) break;
                    }
                    return ret;
                }
            }
            /// <summary>
            /// The parent cast to GTabControl; a header placed in any other parent throws here.
            /// </summary>
            private GTabControl Owner
            {
                get
                {
                    if (this.parent != null)
                        return (GTabControl)this.parent;
                    return null;
                }
            }
            /// <summary>
            /// False when the header has no owner, so it falls back to the base background.
            /// </summary>
            private bool IsSkinValid
            {
                get
                {
                    if (this.Owner != null)
                        return this.Owner.SkinHelper.IsSkinValid;
                    else
                        return false;
                }
            }
            private GSmartSkinHelper SkinHelper
            {
                get { return this.Owner.SkinHelper; }
            }
        }
        #region Constructor
        /// <summary>
        /// Defaults scaled once for the screen: text padding of 6 by 3 and an active expansion of
        /// 2.
        /// </summary>
        static GTabControl()
        {
            DEFAULT_PADDING = new Point(SkinUtils.ScaleVarToScreen(6), SkinUtils.ScaleVarToScreen(3));
            DEFAULT_ACTIVEEXPAND = new Padding(SkinUtils.ScaleVarToScreen(2));
        }
        #endregion

        /// <summary>
        /// Skin source shared by the tab control, its header and every button.
        /// </summary>
        private GSmartSkinHelper skinHelper;

        /// <summary>
        /// Fixed tab size passed to each button as FixSize; components of 0 keep the measured size.
        /// </summary>
        private Size itemSize = Size.Empty;
        /// <summary>
        /// Created in InitNCControls; most properties below go through it.
        /// </summary>
        private Header header;
        private ImageList imageList;
        private GTabPageCollection tabCollection;
        /// <summary>
        /// Pushed to each new button and, rotated per alignment, used as header padding.
        /// </summary>
        private Padding activeExpand = DEFAULT_ACTIVEEXPAND;
        /// <summary>
        /// Page area computed by AdjustClientRect; returned by DisplayRectangle and used to paint
        /// the pane.
        /// </summary>
        private Rectangle panelBounds = Rectangle.Empty;

        public static readonly Padding DEFAULT_ACTIVEEXPAND;
        public static readonly Point DEFAULT_PADDING;
        /// <summary>
        /// Text padding per side that each HeaderButton adds around its caption; separate from the
        /// control's Padding.
        /// </summary>
        private Point padding = DEFAULT_PADDING;
        /// <summary>
        /// Guard so a nested AdjustClientRect returns without changes while one is running.
        /// </summary>
        private bool adjustClientSizing = false;
        /// <summary>
        /// Only stored and repainted here.
        /// </summary>
        private TextGlyphRelation textGlyphRelation = TextGlyphRelation.Default;

        #region Constructor
        /// <summary>
        /// The collection wraps this control; the header is not made here but in InitNCControls.
        /// </summary>
        public GTabControl()
        {
            this.SetStyle(ControlStyles.Selectable, true);
            skinHelper = new GSmartSkinHelper(this, DefaultSkin);
            this.TabStop = true;
            tabCollection = new GTabPageCollection(this);
        }
        #endregion
        /// <summary>
        /// TabStop defaults to true in the constructor, so only false is worth serializing.
        /// </summary>
        private bool ShouldSerializeTabStop()
        {
            return !TabStop;
        }

        /// <summary>
        /// Bounds of a tab button translated from header coordinates to tab control coordinates.
        /// Indices outside the header's children throw ArgumentException.
        /// </summary>
        public Rectangle GetHeaderButtonBounds(int index)
        {
            if (index < 0 || index >= header.GControls.Count)
                throw new ArgumentException("Out of range");
            Rectangle bounds = header.GControls[index].Bounds;
            return new Rectangle(header.PointToParent(bounds.Location), bounds.Size);
        }

        /// <summary>
        /// Repaints and clears the skin helper's cache.
        /// </summary>
        public void OnSkinChanged()
        {
            this.Invalidate();
            this.skinHelper.ClearCache();
        }
        /// <summary>
        /// Designer reset and serialization test for the Point padding, compared with the scaled
        /// default.
        /// </summary>
        private void ResetPadding()
        {
            padding = DEFAULT_PADDING;
        }
        protected bool ShouldSerializePadding()
        {
            return !padding.Equals(DEFAULT_PADDING);
        }
        /// <summary>
        /// Arrow keys are treated as input keys, so they reach OnKeyDownHandler instead of moving
        /// focus.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
                default:
                    return base.IsInputKey(keyData);
            }
        }
        /// <summary>
        /// Runs only when base handling left the key unhandled: Left or Up selects the previous
        /// tab, Right or Down the next, and Space sets Pressed.
        /// </summary>
        protected override void OnKeyDownHandler(KeyEventArgs e)
        {
            base.OnKeyDownHandler(e);
            if (!e.Handled)
            {
                switch (e.KeyCode)
                {
                    case Keys.Left:
                    case Keys.Up:
                        SelectNextTab(false);
                        break;
                    case Keys.Right:
                    case Keys.Down:
                        SelectNextTab(true);
                        break;
                    case Keys.Space:
                        Pressed = true;
                        break;
                }
            }
        }
        /// <summary>
        /// Moves by one without wrapping; at the first or last tab the key does nothing.
        /// </summary>
        private void SelectNextTab(bool forward)
        {
            int index = this.SelectedIndex;
            if (forward)
                index++;
            else
                index--;
            if (index >= 0 && index < this.TabPages.Count)
                this.SelectedIndex = index;
        }
        /// <summary>
        /// Scales text padding, item size and active expansion before the base scaling. Math.Round
        /// rounds half to even, so for a factor of 1.5 the padding (6,3) becomes (9,4), since 4.5
        /// rounds to 4, and an expansion of 2 becomes 3. An item size of 0 stays 0.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            Point scaledPadding = padding;
            scaledPadding.X = (int)Math.Round((double)(padding.X * factor.Width));
            scaledPadding.Y = (int)Math.Round((double)(padding.Y * factor.Height));
            Size scaledItemSize = itemSize;
            scaledItemSize.Width = (int)Math.Round((double)(itemSize.Width * factor.Width));
            scaledItemSize.Height = (int)Math.Round((double)(itemSize.Height * factor.Height));
            Padding scaledExpand = activeExpand;
            scaledExpand.Left = (int)Math.Round((double)(scaledExpand.Left * factor.Width));
            scaledExpand.Top = (int)Math.Round((double)(scaledExpand.Top * factor.Height));
            scaledExpand.Right = (int)Math.Round((double)(scaledExpand.Right * factor.Width));
            scaledExpand.Bottom = (int)Math.Round((double)(scaledExpand.Bottom * factor.Height));
            this.ActiveExpand = scaledExpand;
            this.ItemSize = scaledItemSize;
            this.Padding = scaledPadding;
            base.ScaleControl(factor, specified);
        }
        /// <summary>
        /// Negative components are ignored without error. Every button is re-measured under one
        /// suspended layout.
        /// </summary>
        [Category("Behavior")]
        public Point Padding
        {
            get { return padding; }
            set
            {
                if (value.X >= 0 && value.Y >= 0)
                {
                    padding = value;
                    this.header.SuspendLayout();
                    try
                    {
                        foreach (HeaderButton ctrl in this.header.GControls)
                            ctrl.AdjustSize();
                    }
                    finally
                    {
                        this.header.ResumeLayout();
                    }
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// The page area, so docked pages fill panelBounds instead of the whole control.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get { return this.panelBounds; }
        }
        [DefaultValue(null)]
        [Category("Appearance")]
        [Description("TabBaseImageListDescr")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public ImageList ImageList
        {
            get { return imageList; }
            // The handlers from the old list are detached, and new ones are attached to the new
            // list. Disposing the list clears the property. IniImageList also attaches handlers,
            // so the setter detaches first and each list keeps one of each.
            set
            {
                if (imageList != value && this.imageList != value)
                {
                    EventHandler recreateHandler = new EventHandler(ImageListRecreateHandle);
                    EventHandler disposedHandler = new EventHandler(DetachImageList);
                    if (imageList != null)
                    {
                        imageList.RecreateHandle -= recreateHandler;
                        imageList.Disposed -= disposedHandler;
                    }
                    imageList = value;
                    IniImageList();
                    //强制自动调整
                    this.header.SuspendLayout();
                    foreach (GControl control in this.header.GControls)
                        control.AdjustSize();
                    this.header.ResumeLayout(true);
                    if (value != null)
                    {
                        value.RecreateHandle -= recreateHandler;
                        value.Disposed -= disposedHandler;
                        value.RecreateHandle += recreateHandler;
                        value.Disposed += disposedHandler;
                    }
                }
            }
        }

        [Category("Layout")]
        [DefaultValue(TextGlyphRelation.Default)]
        public TextGlyphRelation TextGlyphRelation
        {
            get
            {
                return this.textGlyphRelation;
            }
            set
            {
                if (value != this.textGlyphRelation)
                {
                    this.textGlyphRelation = value;
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Each button gets the new FixSize; setting Size.Empty hands back to measured sizes. The
        /// client area is recomputed because the header's size may change.
        /// </summary>
        [Category("Behavior")]
        [Browsable(true)]
        [DefaultValue(typeof(Size), "0, 0")]
        public Size ItemSize
        {
            get { return this.itemSize; }
            set
            {
                if (value != this.itemSize)
                {
                    this.itemSize = value;
                    this.header.SuspendLayout();
                    foreach (HeaderButton btn in header.GControls)
                    {
                        btn.FixSize = value;
                    }
                    this.header.ResumeLayout();
                    AdjustClientRect();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Every button updates its own expansion, and AdjustClientRect then recomputes the header
        /// padding and page area from the new value.
        /// </summary>
        [DefaultValue(typeof(Padding), "2,2,2,2")]
        [Browsable(true)]
        [Description("TabBtn 被选中的时候放大的大小")]
        [Category("Behavior")]
        public Padding ActiveExpand
        {
            get
            {
                return this.activeExpand;
            }
            set
            {
                if (value != this.activeExpand)
                {
                    this.activeExpand = value;
                    this.header.SuspendLayout();
                    foreach (HeaderButton btn in header.GControls)
                        btn.ActiveExpand = value;
                    this.header.ResumeLayout();
                    this.AdjustClientRect();
                }
            }
        }
        /// <summary>
        /// Editing goes through a collection editor; the collection itself is not serialized as a
        /// property.
        /// </summary>
        [Category("Behavior")]
        [Editor("DORLAVIO.Ctrls.Design.GTabPageCollectionEditor, DORLAVIO.Ctrls.Design", typeof(UITypeEditor))]
        [Description("TabControlTabsDescr")]
        [MergableProperty(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GTabPageCollection TabPages
        {
            get { return this.tabCollection; }
        }
        /// <summary>
        /// Values are range-checked against Top through Right, which covers every TabAlignment
        /// member, before the header relays out and the client area is recomputed.
        /// </summary>
        [Localizable(true)]
        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.All)]
        [DefaultValue(TabAlignment.Top)]
        [Description("Tab标题布局")]
        public TabAlignment Alignment
        {
            get { return header.Alignment; }
            set
            {
                if (this.Alignment != value)
                {
                    if(!IsEnumValid(value, (int)value, (int)TabAlignment.Top, (int)TabAlignment.Right)){
                        throw new InvalidEnumArgumentException("value", (int)value, typeof(TabAlignment));
                    }
                    header.Alignment = value;
                    AdjustClientRect();
                }
            }
        }
        /// <summary>
        /// Maps to the header's WrapContents, which InitNCControls sets false, so tabs start on one
        /// line.
        /// </summary>
        [Category("Behavior")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool Multiline
        {
            get { return header.WrapContents; }
            set { if (this.Multiline != value) header.WrapContents = value; }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Category("Behavior")]
        public int TabCount
        {
            get { return this.TabPages.Count; }
        }
        [Category("Behavior")]
        [DefaultValue(TabScrollBtnStyle.OneSide)]
        [Browsable(true)]
        public TabScrollBtnStyle ScrollBtnStyle { get { return header.ScrollBtnStyle; } set { header.ScrollBtnStyle = value; } }



        /// <summary>
        /// The header margin is part of the header and page area geometry, so a change recomputes
        /// the client area.
        /// </summary>
        [DefaultValue(typeof(Padding), "0,0,0,0")]
        [Browsable(true)]
        [Category("Layout")]
        public Padding HeaderMargin
        {
            get
            {
                return this.header.Margin;
            }
            set
            {
                if (value != this.header.Margin)
                {
                    this.header.Margin = value;
                    AdjustClientRect();
                }
            }
        }

        #region ISkinControl members

        /// <summary>
        /// Setting the name repaints; the skin cache is only cleared by OnSkinChanged.
        /// </summary>
        [DefaultValue(DefaultSkin)]
        [Category("DORLAVIO")]
        [Browsable(true)]
        [Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SkinName
        {
            get
            {
                return skinHelper.SkinName;
            }
            set
            {
                skinHelper.SkinName = value; Invalidate();
            }
        }
        #endregion
        /// <summary>
        /// Reads and writes the header's selection, so the page switch comes from the header
        /// events.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get { return header.SelectedIndex; }
            set
            {
                header.SelectedIndex = value;
            }
        }
        [Category("Appearance")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public GTabPage SelectedTab
        {
            get { return this.SelectedTabInternal; }
            set { this.SelectedTabInternal = value; }
        }

        /// <summary>
        /// Hidden from the designer and only settable by derived classes; the default is no border.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new BorderStyle BorderStyle
        {
            get { return base.BorderStyle; }
            protected set { base.BorderStyle = value; }
        }
        protected override BorderStyle DefaultBorderStyle
        {
            get { return BorderStyle.None; }
        }
        /// <summary>
        /// The getter returns null when nothing is selected. The setter selects the page's index,
        /// and a null page throws from IndexOf.
        /// </summary>
        internal GTabPage SelectedTabInternal
        {
            get
            {
                int selectIndex = this.SelectedIndex;
                if (selectIndex == -1)
                    return null;
                return this.TabPages[selectIndex];
            }
            set
            {
                GTabPage page = value;
                int pageIndex = this.TabPages.IndexOf(page);
                this.SelectedIndex = pageIndex;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        private GSmartSkinHelper SkinHelper
        {
            get { return skinHelper; }
        }

        /// <summary>
        /// When the assigned list is disposed the property goes back to null, which re-measures
        /// every button without image space.
        /// </summary>
        private void DetachImageList(object sender, EventArgs e)
        {
            ImageList = null;
        }
        private void CreateImageList()
        {
            if (imageList == null)
                ImageList = new ImageList();
            IniImageList();
        }
        private void IniImageList()
        {
            if (this.ImageList != null)
            {
                EventHandler recreateHandler = new EventHandler(ImageListRecreateHandle);
                EventHandler disposedHandler = new EventHandler(DetachImageList);
                this.ImageList.RecreateHandle += recreateHandler;
                this.ImageList.Disposed += disposedHandler;
            }
        }
        private void ImageListRecreateHandle(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// Copies the caption and image references from a page onto its new button; null for either
        /// argument does nothing.
        /// </summary>
        private void AssignGTabButtonByGTabPage(HeaderButton tabBtn, GTabPage tabPage)
        {
            if (tabBtn != null && tabPage != null)
            {
                tabBtn.Text = tabPage.Text;
                tabBtn.ImageKey = tabPage.ImageKey;
                tabBtn.ImageIndex = tabPage.ImageIndex;
            }
        }
        /// <summary>
        /// A page's index among the children is the index of its button in the header; pages not
        /// found or beyond the buttons are ignored.
        /// </summary>
        internal void PageTextChanged(GTabPage page)
        {
            int pageIndex = this.GControls.IndexOf(page);
            if (pageIndex >= 0 && pageIndex < this.header.GControls.Count)
            {
                this.header.GControls[pageIndex].Text = page.Text;
            }
        }
        /// <summary>
        /// Same index mapping as PageTextChanged, for the image key.
        /// </summary>
        internal void PageImageKeyChange(GTabPage page)
        {
            int pageIndex = this.GControls.IndexOf(page);
            if (pageIndex >= 0 && this.header.GControls.Count > pageIndex)
            {
                (this.header.GControls[pageIndex] as HeaderButton).ImageKey = page.ImageKey;
            }
        }
        /// <summary>
        /// Same index mapping, for the image index; the button re-measures only when an image list
        /// exists.
        /// </summary>
        internal void PageImageIndexChange(GTabPage page)
        {
            int pageIndex = this.GControls.IndexOf(page);
            if (pageIndex >= 0 && this.header.GControls.Count > pageIndex)
            {
                (this.header.GControls[pageIndex] as HeaderButton).ImageIndex = page.ImageIndex;
            }
        }
        /// <summary>
        /// Inclusive range check on the integer value only.
        /// </summary>
        private static bool IsEnumValid(Enum enumValue, int value, int minValue, int maxValue)
        {
            return value >= minValue && value <= maxValue;
        }

        [Category("Behavior")]
        public event EventHandler SelectedIndexChanged
        {
            add { Events.AddHandler(EVENT_SELECTEDINDEXCHANGED, value); }
            remove { Events.RemoveHandler(EVENT_SELECTEDINDEXCHANGED, value); }
        }
        [Category("Layout")]
        public event GPageChangingEventHandler PageChanging
        {
            add { Events.AddHandler(EventPageChanging, value); }
            remove { Events.RemoveHandler(EventPageChanging, value); }
        }
        [Category("Layout")]
        public event EventHandler PageChanged
        {
            add { Events.AddHandler(EventPageChanged, value); }
            remove { Events.RemoveHandler(EventPageChanged, value); }
        }
        [Category("Layout")]
        public event GLayoutEventHandler HeaderLayout
        {
            add { Events.AddHandler(EventHeaderLayout, value); }
            remove { Events.RemoveHandler(EventHeaderLayout, value); }
        }
        /// <summary>
        /// Keys for the Events list behind the public events above.
        /// </summary>
        private static object EVENT_SELECTEDINDEXCHANGED = new object();
        private static readonly object EventPageChanging = new object();
        private static readonly object EventPageChanged = new object();
        private static readonly object EventHeaderLayout = new object();
        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_SELECTEDINDEXCHANGED];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnPageChanging(GPageChangingEventArgs e)
        {
            GPageChangingEventHandler handler = (GPageChangingEventHandler)Events[EventPageChanging];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        protected virtual void OnPageChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventPageChanged];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Forwards the header's own Layout event to HeaderLayout subscribers, with the header as
        /// sender.
        /// </summary>
        protected virtual void OnHeaderLayout(object sender, GLayoutEventArgs e)
        {
            GLayoutEventHandler handler = (GLayoutEventHandler)Events[EventHeaderLayout];
            if (handler != null)
            {
                handler(sender, e);
            }
        }
        #region GTabControl's Template methods
        /// <summary>
        /// Creates the header as a non-client child with no border or margin, a transparent
        /// background, single-line flow and the active expansion as padding. It also subscribes to
        /// its events and adds it without a layout pass.
        /// </summary>
        protected override void InitNCControls()
        {
            base.InitNCControls();
            header = new Header();
            header.SuspendLayout();
            header.BorderStyle = BorderStyle.None;
            header.Padding = this.ActiveExpand;
            header.Margin = System.Windows.Forms.Padding.Empty;
            header.WrapContents = false;
            header.BackColor = System.Drawing.Color.Transparent;
            header.SelectedChanging += new GSelectChangingEventHandler(header_SelectedChanging);
            header.SelectedChanged += new EventHandler(header_SelectedChanged);
            header.PreferredSizeChange += new EventHandler(header_PreferredSizeChange);
            header.Layout += new GLayoutEventHandler(header_Layout);
            this.NCGControls.Add(header);
            header.ResumeLayout(false);
        }
        /// <summary>
        /// Puts the header on the aligned side at its preferred thickness and sets panelBounds to
        /// the rest, overlapping the header's inner padding so the selected tab can reach into the
        /// pane. Top example: rect (0,0,300,200), no margin, preferred height 27, expansion 2:
        /// header (0,0,300,27), panel from y 25 with height 175.
        /// </summary>
        protected override void AdjustClientRect(ref Rectangle rect)
        {
            // A nested call, for example one coming from the header's PreferredSizeChange handler,
            // would see the flag set and return without changes.
            if (!adjustClientSizing)
            {
                adjustClientSizing = true;
                Size prefer = header.PreferredSize;
                base.AdjustClientRect(ref rect);
                switch (header.Alignment)
                {
                    case TabAlignment.Top:
                        {
                            Point location = rect.Location;
                            location.Offset(header.Margin.Left, header.Margin.Top);
                            // Header padding comes from activeExpand with its sides rotated to
                            // match the direction the tabs face, for example Top keeps the order
                            // while Bottom starts with Right.
                            header.Padding = new Padding(activeExpand.Left, activeExpand.Top, activeExpand.Right, activeExpand.Bottom);
                            header.SetBounds(location.X, location.Y, rect.Width - header.Margin.Horizontal, prefer.Height);
                            this.panelBounds.Location = new Point(rect.X, header.Bounds.Bottom - header.Padding.Bottom + header.Margin.Bottom);
                            this.panelBounds.Size = new Size(rect.Width,
                                rect.Height - header.Bounds.Height + header.Padding.Bottom - header.Margin.Vertical);
                            rect = this.panelBounds;
                        }
                        break;
                    case TabAlignment.Left:
                        {
                            Point point = rect.Location;
                            point.Offset(header.Margin.Left, header.Margin.Top);
                            header.Padding = new Padding(activeExpand.Top, activeExpand.Right, activeExpand.Bottom, activeExpand.Left);
                            header.SetBounds(point.X, point.Y, prefer.Width, rect.Height - header.Margin.Vertical);
                            this.panelBounds.Location = new Point(header.Bounds.Right - header.Padding.Right + header.Margin.Left, rect.Y);
                            this.panelBounds.Size = new Size(rect.Width - header.Width + header.Padding.Right - header.Margin.Horizontal,
                                rect.Height);
                            rect = this.panelBounds;
                        }
                        break;
                    case TabAlignment.Bottom:
                        {
                            // The header is placed from the preferred height it is resized to
                            // just below.
                            Point location = new Point(rect.X, rect.Bottom - prefer.Height);
                            location.Offset(header.Margin.Left, -header.Margin.Bottom);
                            header.Padding = new Padding(activeExpand.Right, activeExpand.Bottom, activeExpand.Left, activeExpand.Top);
                            header.SetBounds(location.X, location.Y, rect.Width - header.Margin.Horizontal, prefer.Height);
                            this.panelBounds.Location = rect.Location;
                            this.panelBounds.Size = new Size(rect.Width,
                                rect.Height - header.Bounds.Height - header.Margin.Vertical + header.Padding.Top);
                            rect = this.panelBounds;
                        }
                        break;
                    case TabAlignment.Right:
                        {
                            // The x position uses the header's current width before SetBounds
                            // gives it the preferred width, offset by the left margin, with y
                            // offset by the bottom margin.
                            Point point = new Point(rect.Width - header.Width, rect.Y);
                            point.Offset(header.Margin.Left, header.Margin.Bottom);
                            header.Padding = new Padding(activeExpand.Bottom, activeExpand.Right, activeExpand.Left, activeExpand.Top);
                            header.SetBounds(point.X, point.Y, prefer.Width, rect.Height - header.Margin.Vertical);
                            this.panelBounds.Location = rect.Location;
                            this.panelBounds.Size = new Size(rect.Width - header.Width + header.Padding.Left - header.Margin.Horizontal,
                                rect.Height);
                            rect = this.panelBounds;
                        }
                        break;
                }
                adjustClientSizing = false;
            }
        }
        /// <summary>
        /// Changes to the same item or to nothing are passed through. Otherwise the button indices
        /// are mapped to pages, PageChanging may veto, and its answer is copied back so the header
        /// keeps or drops the change. On approval the old page is hidden and the new one shown
        /// before the header updates its selection.
        /// </summary>
        private void header_SelectedChanging(object sender, GSelectChangingEventArgs e)
        {
            if (e.OldItem != e.NewItem && e.NewItem != null)
            {
                int oldindex = this.header.GControls.IndexOf(e.OldItem);
                int newindex = this.header.GControls.IndexOf(e.NewItem);
                GControl oldpage = this.GControls.Count > oldindex && oldindex>=0 ? this.GControls[oldindex] : null;
                GControl newpage = this.GControls.Count > newindex && newindex >= 0 ? this.GControls[newindex] : null;
                GPageChangingEventArgs args = new GPageChangingEventArgs(oldpage, newpage);
                OnPageChanging(args);
                e.AllowChange = args.AllowChange;
                if (args.AllowChange == true)
                {
                    if (oldpage != null)
                    {
                        oldpage.Hide();
                    }
                    if (newpage != null)
                    {
                        newpage.Show();
                    }
                }
            }
        }
        /// <summary>
        /// PageChanged fires before SelectedIndexChanged, both after the header has stored the new
        /// index.
        /// </summary>
        private void header_SelectedChanged(object sender, EventArgs e)
        {
            this.OnPageChanged(EventArgs.Empty);
            this.OnSelectedIndexChanged(EventArgs.Empty);
        }
        /// <summary>
        /// The header's thickness changed, so header bounds and the page area must be recomputed.
        /// </summary>
        private void header_PreferredSizeChange(object sender, EventArgs e)
        {
            AdjustClientRect();
        }
        private void header_Layout(object sender, GLayoutEventArgs e)
        {
            OnHeaderLayout(sender, e);
        }
        /// <summary>
        /// Each page is docked to fill, hidden until selected, and gets a button with no margin,
        /// AutoSize on, the current item size and expansion, and the page's text and image. The
        /// button is inserted at the page's index so indices stay aligned.
        /// </summary>
        protected override void OnGControlAdded(GControlEventArgs e)
        {
            base.OnGControlAdded(e);
            if (!(e.Control is GTabPage)) throw new ArgumentException("Only GTabPage can be Added");
            GTabPage tabPage = e.Control as GTabPage;
            tabPage.Dock = DockStyle.Fill;
            tabPage.Hide();
            HeaderButton tabBtn = new HeaderButton(this);
            tabBtn.Margin = new Padding(0);
            tabBtn.AutoSize = true;
            if (this.itemSize != Size.Empty)
                tabBtn.FixSize = this.itemSize;
            tabBtn.ActiveExpand = this.activeExpand;
            //Assign value
            AssignGTabButtonByGTabPage(tabBtn, e.Control as GTabPage);
            header.GControls.Insert(this.GControls.IndexOf(e.Control), tabBtn);
        }
        /// <summary>
        /// The button is removed at the page's index before the page leaves, while that index still
        /// matches.
        /// </summary>
        protected override void OnGControlRemoving(GControlEventArgs e)
        {
            base.OnGControlRemoving(e);
            header.GControls.RemoveAt(this.GControls.IndexOf(e.Control));
        }
        /// <summary>
        /// When the removal cleared the selection and pages remain, the first page is selected.
        /// </summary>
        protected override void OnGControlRemoved(GControlEventArgs e)
        {
            base.OnGControlRemoved(e);
            if (this.SelectedIndex == -1 && this.TabCount > 0)
                this.SelectedIndex = 0;
        }
        /// <summary>
        /// After the base background, the pane is drawn in panelBounds using the skin, visual
        /// styles or classic renderer, in that order of preference.
        /// </summary>
        protected override void OnPaintBackground(SkinPaintEventArgs e)
        {
            base.OnPaintBackground(e);
            if (skinHelper.IsSkinValid)
            {
                DrawSkin(e);
            }
            else
            {
                if (Application.RenderWithVisualStyles)
                    DrawTheme(e);
                else
                    DrawDefault(e);
            }
        }
        /// <summary>
        /// The pane skin is state 0; nothing is drawn when the skin lacks it.
        /// </summary>
        private void DrawSkin(SkinPaintEventArgs e)
        {
            SkinItemState skinBg = skinHelper.LoadSkinState(0, 0);
            if (skinBg != null)
            {
                skinBg.Draw(e.WinGraphics, this.panelBounds);
            }
        }
        private void DrawTheme(SkinPaintEventArgs e)
        {
            TabControlRenderer.DrawPane(e.WinGraphics, this.panelBounds);
        }
        private void DrawDefault(SkinPaintEventArgs e)
        {
            Renderers.TabControlDefaultRenderer.DrawPane(e.WinGraphics, this.panelBounds);
        }
        #endregion
        #region Private 

        /// <summary>
        /// Same priority as Header.GetButtonState: disabled, then pressed, then hot, then normal.
        /// </summary>
        private int GetButtonState(GControl btn, bool enabled)
        {
            int state;
            if (!enabled)
            {
                state = 256; //DFCS_INACTIVE;
            }
            else if (btn.Pressed)
            {
                state = 512; //DFCS_PUSHED;
            }
            else if (btn.Hot)
            {
                state = 4096;// DFCS_HOT;
            }
            else
            {
                state = 0; //normal
            }
            return state;
        }

        /// <summary>
        /// The Disposed handler is removed from the image list so a later disposal of the list does
        /// not call back into this control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.Disposing = true;
            if (disposing && imageList != null)
                imageList.Disposed -= new EventHandler(DetachImageList);
            base.Dispose(disposing);
        }

        #endregion

    }
}
