/*
 * Draws a group box, either from a named skin or, when no skin state is available, with the system
 * GroupBoxRenderer. GSmartSkinHelper holds the skin name; when the skin changes, the control takes
 * its Normal-state render extension from it. Painting measures the caption, cuts the caption's
 * rectangle out of the clip, draws the border starting half a text line down so the caption sits
 * on the top edge, and then draws the text with GDI+ or GDI. DisplayRectangle reserves one font
 * height at the top, plus Padding, so child controls are laid out below the caption. The font
 * height is cached and read again only when the Font instance changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
    [ToolboxItem(true), ToolboxBitmap(typeof(GroupBox))]
    public class GGroupBox : GScrollableControl, ISkinControl
    {
        /// <summary>
        /// Skin name used by the helper at construction and shown as the designer default for
        /// SkinName.
        /// </summary>
        public const string DefaultSkin = "GroupBox";

        private GSmartSkinHelper skinHelper;

        public GGroupBox()
        {
            skinHelper = new GSmartSkinHelper(this, DefaultSkin);
            // Each skin load updates RenderExtension from the helper.
            skinHelper.SkinChanged += OnLoadSkin;
        }

        private void OnLoadSkin(object sender, EventArgs e)
        {
            RenderExtension = skinHelper.GetRenderExtension(SkinPartState.Normal);
        }

        /// <summary>
        /// Drops the helper's cached skin data and repaints, so the next paint loads the current
        /// skin.
        /// </summary>
        public void OnSkinChanged()
        {
            skinHelper.ClearCache();
            this.Invalidate();
        }

        [Category("DORLAVIO")]
        [DefaultValue(DefaultSkin)]
        [Browsable(true)]
        [Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string SkinName
        {
            get { return skinHelper.SkinName; }
            set { skinHelper.SkinName = value; }
        }

        protected override Size DefaultSize
        {
            get { return new Size(200, 100); }
        }

        /// <summary>
        /// Re-declared only to make the inherited property visible in the property grid.
        /// </summary>
        [Browsable(true)]
        public override bool UseCompatibleTextRendering
        {
            get { return base.UseCompatibleTextRendering; }
            set { base.UseCompatibleTextRendering = value; }
        }

        /// <summary>
        /// Returning true makes WinForms honour UseCompatibleTextRendering for this control, which
        /// selects the GDI+ or GDI branch in OnPaintForeground.
        /// </summary>
        protected override bool SupportsUseCompatibleTextRendering
        {
            get { return true; }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // The caption is painted by this control, so a text change needs a repaint.
            Invalidate();
            base.OnTextChanged(e);
        }

        private TextFormatFlags GetTextFormatFlags()
        {
            TextFormatFlags formatFlags = (TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak | TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform);
            // With keyboard cues hidden, the mnemonic prefix is not shown underlined.
            if (!ShowKeyboardCues)
            {
                formatFlags |= TextFormatFlags.HidePrefix;
            }
            if (RightToLeft == RightToLeft.Yes)
            {
                formatFlags |= TextFormatFlags.Right | TextFormatFlags.RightToLeft;
            }
            return formatFlags;
        }

        /// <summary>
        /// Returns a rectangle sized exactly to the measured caption. Text is measured against the
        /// client width minus (textMargin + 1) * 2; for example a 200 px width with margin 6 gives
        /// 186 px. With a measured width of 50, Left puts X at 6, Center at (200 - 50) / 2 = 75,
        /// and Right at 200 - 50 - 6 = 144.
        /// </summary>
        private Rectangle CalcTextRectangle(SkinPaintEventArgs args, Font textFont, TextFormatFlags textFormatFlags)
        {
            var rect = this.ClientRectangle;
            rect.Width -= (textMargin + 1) * 2;
            HorizontalAlignment mAlign = alignment;
            // In right-to-left layout a Left alignment is mirrored to Right; Center and Right stay
            // as they are.
            if ((RightToLeft == RightToLeft.Yes) && (mAlign == ((int)HorizontalAlignment.Left)))
            {
                mAlign = HorizontalAlignment.Right;
            }

            Size preferredSize = SkinControlPaint.MeasureText(args.WinGraphics, this.Text, textFont, new Size(rect.Width, 0), this.ShowKeyboardCues).ToSize();
            switch (mAlign)
            {
                case HorizontalAlignment.Left:
                    rect.X += this.textMargin;
                    break;
                case HorizontalAlignment.Center:
                    rect.X = rect.X + (this.ClientRectangle.Width - preferredSize.Width) / 2;
                    break;
                case HorizontalAlignment.Right:
                    rect.X = this.ClientRectangle.Right - preferredSize.Width - this.textMargin;
                    break;
            }

            // Y stays at the client top, so the caption always starts on the first row.
            rect.Size = preferredSize;
            return rect;
        }

        protected override void OnPaintForeground(SkinPaintEventArgs args)
        {
            string text = this.Text;
            Font winFont = this.Font;
            Font textFont = winFont;
            Color textColor = this.ForeColor;
            // Null when no skin state is available, which selects the system-renderer branch
            // below.
            SkinItemState skinState = skinHelper.LoadSkinState(this.Enabled, false, false, false);
            if (skinState != null)
            {
                // May return a different Font and change textColor; that Font is disposed at the
                // end of this branch.
                textFont = skinState.GetFont(textFont, ref textColor);
                TextFormatFlags textFormatFlags = GetTextFormatFlags();
                var textRect = CalcTextRectangle(args, textFont, textFormatFlags);
                DeviceContext dc = args.DC;
                // The saved DC state is restored in finally, so the clip exclusion affects only
                // the border and not the caption drawn afterwards.
                dc.SaveHdc();
                try
                {
                    // 从边框绘制中排除文本区域
                    dc.ExcludeClip(textRect);

                    int textHeight = textFont.Height;
                    Rectangle rect = this.ClientRectangle;
                    // Moves the border down by half the text height; with a 15 px font, (int)(15 /
                    // 2f) = 7, so a 100 px tall control gets a border from y = 7 that is 93 px
                    // high.
                    Rectangle borderRect = new Rectangle(rect.X, rect.Y + (int)(textHeight / 2f), rect.Width, rect.Height - (int)(textHeight / 2f));
                    skinState.Draw(args.WinGraphics, borderRect);
                }
                finally
                {
                    dc.RestoreHdc();
                }

                if (this.UseCompatibleTextRendering)
                {
                    GPTextRenderer.DrawText(args.Graphics, text, textFont, textRect, textColor, textFormatFlags);
                    // On the GDI+ path, NeedFixAlpha is set only for a fully opaque text color;
                    // the GDI path below always sets it.
                    if (textColor.A == 255)
                    {
                        args.NeedFixAlpha = true;
                    }
                }
                else
                {
                    GDITextRenderer.DrawText(args.WinGraphics, text, textFont, textRect, textColor, textFormatFlags);
                    args.NeedFixAlpha = true;
                }

                // Only a font created by the skin state is disposed; the control's own Font must
                // stay usable.
                if (!ReferenceEquals(textFont, winFont))
                {
                    textFont.Dispose();
                }
            }
            else
            {
                GroupBoxState groupBoxState;
                if (!this.Enabled)
                {
                    groupBoxState = GroupBoxState.Disabled;
                }
                else
                {
                    groupBoxState = GroupBoxState.Normal;
                }
                // The fallback uses the same alignment and margin as the skinned path, but always
                // the control's Font and system colors.
                GroupBoxRenderer.DrawGroupBox(args.WinGraphics, this.ClientRectangle, text, textFont, groupBoxState, alignment, textMargin);
                args.NeedFixAlpha = true;
            }
        }

        /// <summary>
        /// For example, a 200x100 client area, a 15 px font and Padding of 3 on every side give (3,
        /// 18, 194, 79). Width and height are clamped at 0 when the control is too small.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Size size = ClientSize;
                if (fontHeight == -1)
                {
                    fontHeight = Font.Height;
                    cachedFont = Font;
                }
                else if (!ReferenceEquals(cachedFont, Font))
                {
                    fontHeight = Font.Height;
                    cachedFont = Font;
                }

                Padding p = Padding;
                return new Rectangle(p.Left, fontHeight + p.Top,
                                     Math.Max(size.Width - p.Horizontal, 0), Math.Max(size.Height - fontHeight - p.Vertical, 0));
            }
        }

        /// <summary>
        /// The font height and the Font instance it was read from, kept together so the height is
        /// read again only when the font changes.
        /// </summary>
        private int fontHeight;
        private Font cachedFont;

        private HorizontalAlignment alignment = HorizontalAlignment.Left;

        [Category("Layout")]
        [DefaultValue(HorizontalAlignment.Left)]
        public HorizontalAlignment Alignment
        {
            get
            {
                return alignment;
            }
            set
            {
                // Repaints only on an actual change.
                if (value != alignment)
                {
                    alignment = value;
                    Invalidate();
                }
            }
        }

        private Color borderColor = Color.White;

        /// <summary>
        /// Pixel gap between the box edge and the caption for Left and Right alignment; it is also
        /// reserved on both sides when the caption is measured.
        /// </summary>
        private int textMargin = 6;

        [Category("Layout")]
        [DefaultValue(6)]
        public int TextMargin
        {
            get
            {
                return textMargin;
            }
            set
            {
                if (value != textMargin)
                {
                    textMargin = value;
                    Invalidate();
                }
            }
        }
    }
}
