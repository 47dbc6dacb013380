/*
 * A Windows Forms text label that measures, sizes and paints its own text, with optional
 * shadow-style text effects and an automatic tooltip that shows the full text when it does not
 * fit. Size requests go through SetBoundsCore and AdjustSize, which call GetPreferredSize and
 * GetPreferredSizeCore. Those measure with GDI+ and a StringFormat when UseCompatibleTextRendering
 * is set, and with GDI and TextFormatFlags through a measurement cache otherwise, then add shadow
 * extents, borders and padding. PaintLabel draws along the same two paths. Any setting that
 * changes measurement clears the cache before AdjustSize re-fits the control, so stale sizes are
 * not reused.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using DORLAVIO.GDI;
using DORLAVIO.Ctrls.Design;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    [DefaultProperty("Text")]
    [DefaultEvent("Click")]
    [ToolboxItem(typeof(AutoSizeToolboxItem))]
    [Designer("DORLAVIO.Ctrls.Design.GLabelDesigner, DORLAVIO.Ctrls.Design")]
    [ToolboxBitmap(typeof(System.Windows.Forms.Label))]
    public class GLabel : GControl
    {
        #region Fields
        /// <summary>
        /// Boolean label options packed into the single styles field and read or written only
        /// through GetLabelStyle and SetLabelStyle. All four bits together give 15, which fits in
        /// an sbyte.
        /// </summary>
        [Flags]
        private enum GLabelStyles : sbyte
        {
            AutoEllipsis    = 1,
            WordWrap        = 2,
            AutoHeight      = 4,
            AutoToolTip     = 8
        }
        /// <summary>
        /// Key object for the TextAlignChanged handler list kept in Events. Lookups match on the
        /// object's identity, so this one shared instance must be used for both adding and raising
        /// handlers.
        /// </summary>
        private static readonly object EVENT_TEXTALIGNCHANGED = new object();

        /// <summary>
        /// Created on first use by the MeasureTextCache property and null until then.
        /// InvalidateMeasureCache checks for null, so clearing before the first measurement does
        /// nothing.
        /// </summary>
        private LayoutUtils.MeasureTextCache textMeasurementCache;
        private EllipsisPosition             ellipsisPosition;
        private ContentAlignment             textAlign = ContentAlignment.TopLeft;
        private GLabelStyles                 styles;
        /// <summary>
        /// The width and height last given explicitly to SetBoundsCore, kept apart from the actual
        /// Size. Auto-fitting re-measures against this requested width, so a label that has shrunk
        /// to fit can grow again when its text gets longer.
        /// </summary>
        private Size                         requestedSize; 
        private TextEffect                   textEffect;
        #endregion 

        #region Constructors

        /// <summary>
        /// Keys into the inherited Properties store, created once per type and shared by every
        /// GLabel. The shadow getters return defaults when no value has been stored under a key.
        /// </summary>
        static readonly int PropShadowColor1    = GPropertyStore.CreateKey();
        static readonly int PropShadowColor2    = GPropertyStore.CreateKey();
        static readonly int PropShadowOffset1   = GPropertyStore.CreateKey();
        static readonly int PropShadowOffset2   = GPropertyStore.CreateKey();

        public static readonly Size MaxSize     = new Size(Int32.MaxValue, Int32.MaxValue);
        public static readonly Size InvalidSize = new Size(Int32.MinValue, Int32.MinValue);

        /// <summary>
        /// 基本构造函数
        /// </summary>
        public GLabel()
        {
            // A label never takes focus: it is not selectable, not a tab stop and not pressable.
            // Word wrap and auto tooltip start on and auto ellipsis and auto height start off,
            // which matches the DefaultValue attributes on those properties.
            SetStyle(ControlStyles.Selectable, false);
            this.SetLabelStyle(GLabelStyles.WordWrap | GLabelStyles.AutoToolTip, true);
            TabStop = false;
            Pressable = false;
            // save the specified size
            requestedSize = Size;
        }

        /// <summary>
        /// Sets or clears the bits of flag and leaves the other bits alone. For example, with
        /// styles = WordWrap|AutoToolTip (10), clearing AutoToolTip gives 10 &amp; ~8 = 2.
        /// </summary>
        private void SetLabelStyle(GLabelStyles flag, bool value)
        {
            styles = (GLabelStyles)(value ? ((sbyte)styles | (sbyte)flag) : ((sbyte)styles & ~(sbyte)flag));
        }

        /// <summary>
        /// True only when every bit of flag is set, so a combined flag asks whether all of its
        /// options are on at once.
        /// </summary>
        private bool GetLabelStyle(GLabelStyles flag)
        {
            return ((sbyte)styles & (sbyte)flag) == (sbyte)flag;
        }

        /// <summary>
        /// Space around the text area: the padding on both sides plus whatever SizeFromClientSize
        /// adds to an empty client area for borders. For example, padding of 3 on every side with
        /// no border gives 6 x 6.
        /// </summary>
        private Size GetBordersAndPadding()
        {
            Size handleBorderSize = Padding.Size;
            handleBorderSize += SizeFromClientSize(Size.Empty);

            return handleBorderSize;
        }
        #endregion

        #region Functions

        /// <summary>
        /// Union of sizes, this is a helper function since Size does not expose Max
        /// </summary>
        public static Size UnionSizes(Size a, Size b)
        {
            return new Size(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height));
        }
        #endregion

        #region Methods

        /// <summary>
        /// A proposed width or height of exactly 1 is turned into 0 before base sizing. For
        /// example, (1, 1) becomes (0, 0), while (1, 40) becomes (0, 40).
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size prefSize = proposedSize;

            if (prefSize.Width == 1)
            {
                prefSize.Width = 0;
            }
            if (prefSize.Height == 1)
            {
                prefSize.Height = 0;
            }

            return base.GetPreferredSize(prefSize);
        }

        /// <summary>
        /// Takes borders and padding off the constraint, measures the text in what remains, adds
        /// the extra extent the text effect needs and then adds borders and padding back. The
        /// result therefore covers the whole control and not just the text.
        /// </summary>
        protected override Size GetPreferredSizeCore(Size proposedConstraints)
        {
            Size preferredSize;
            String text = Text;
            Font renderFont = Font;

            Size bordersAndPadding = GetBordersAndPadding();

            proposedConstraints -= bordersAndPadding;  //为了之后生成文字显示区域而计算的大小
            // make sure there's no negative size making it to the MeasureText.
            proposedConstraints = UnionSizes(proposedConstraints, Size.Empty);

            // Empty or null text still measures one line, using the height of "0" in the current
            // font, with zero width. An empty auto-sized label therefore keeps the height of a
            // line of text.
            if (String.IsNullOrEmpty(text))
            {
                using (WindowsFont font = WindowsFont.FromFont(renderFont))
                {
                    preferredSize = WindowsGraphicsCacheManager.MeasurementGraphics.GetTextExtent("0", font);
                    preferredSize.Width = 0;
                }
            }
            else
            {
                // GDI+ measuring path, using the same StringFormat settings that PaintLabel uses
                // for drawing.
                if (UseCompatibleTextRendering)
                {
                    using (Graphics measurementGraphics = GPTextRenderer.CreateMeasurementGraphics())
                    {
                        using (StringFormat stringFormat = CreateStringFormat())
                        {
                            // A real width limit between 2 and Int32.MaxValue - 1 is passed as a
                            // wrap width, so the height grows with the number of wrapped lines.
                            // For example, with a limit of 80 the text wraps at 80 pixels.
                            if ((proposedConstraints.Width > 1) &&
                                (proposedConstraints.Width < Int32.MaxValue))
                            {
                                SizeF textSize = measurementGraphics.MeasureString(text, renderFont, proposedConstraints.Width, stringFormat);
                                preferredSize = new Size((int)Math.Ceiling(textSize.Width), (int)Math.Ceiling(textSize.Height));
                            }
                            else
                            {
                                // With no usable width (0, 1 or Int32.MaxValue), a width of 1
                                // becomes 0 and the height constraint is passed as the layout
                                // area. Partial pixels are rounded up so the text is never
                                // clipped.
                                SizeF proposedSizeF = (proposedConstraints.Width == 1) ?
                                                                    new SizeF(0.0f, proposedConstraints.Height) :
                                                                    new SizeF(proposedConstraints.Width, proposedConstraints.Height);
                                preferredSize = Size.Ceiling(measurementGraphics.MeasureString(text, renderFont, proposedSizeF, stringFormat));
                            }
                        }
                    }
                }
                else
                {
                    // GDI path: the flags decide whether word breaking is needed at this
                    // constraint, and the cached measurement is then made with those same flags.
                    TextFormatFlags flags = CreateTextFormatFlags(proposedConstraints, text, renderFont);
                    preferredSize = GetTextSize(text, renderFont, proposedConstraints, flags);
                }
            }
            // Extra width and height that GControlPaint reports for the current text effect and
            // both shadow offsets. This is why changing TextEffect or a shadow offset triggers
            // AdjustSize.
            Point p = GControlPaint.GetMaxPlusOffset(
                                textEffect,
                                ShadowOffset,
                                ShadowOffset2);

            preferredSize.Width += p.X; //考虑额外添加的阴影的大小
            preferredSize.Height += p.Y;
            preferredSize += bordersAndPadding; //设置最终计算大小

            return preferredSize;
        }

        /// <summary>
        /// Records the explicitly given dimensions in requestedSize before any auto-fitting changes
        /// them. Only calls that include a size and have non-null text are re-fitted. Docking
        /// decides which dimension may change: Top and Bottom allow only height, Left and Right
        /// only width, None both, and any other style neither.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if ((specified & BoundsSpecified.Height) != 0)
            {
                requestedSize.Height = height;
            }
            if ((specified & BoundsSpecified.Width) != 0)
            {
                requestedSize.Width = width;
            }

            // labels can change their size, and we need to mimic that support.
            // Specifically, we need to adjust the height to accomodate multi-line text 
            // at the specified width - and we must do this only if the control is being
            // AutoSized.
            if ((specified & BoundsSpecified.Size) != 0)
            {
                if (TextInternal != null)
                {
                    bool adjustHeight = false, adjustWidth = false;

                    switch (Dock)
                    {
                        case DockStyle.Top:
                        case DockStyle.Bottom:
                            adjustHeight = true;
                            break;
                        case DockStyle.Left:
                        case DockStyle.Right:
                            adjustWidth = true;
                            break;
                        case DockStyle.None:
                            adjustHeight = true;
                            adjustWidth = true;
                            break;
                    }

                    // AutoHeight takes priority over AutoSize and changes only the height, so the
                    // width stays as requested. For example, a request of 100 x 23 whose text
                    // wraps into three 15-pixel lines at 100 pixels gets a height of 45 plus
                    // borders and padding.
                    if (AutoHeight)
                    {
                        Size adjusted = GetPreferredSize(requestedSize);
                        if (adjustHeight)
                        {
                            height = adjusted.Height;
                        }
                    }
                    else if (AutoSize)
                    {
                        Size adjusted = GetPreferredSize(requestedSize);
                        if (adjustWidth)
                        {
                            width = adjusted.Width;
                        }
                        if (adjustHeight)
                        {
                            height = adjusted.Height;
                        }
                    }
                }
            }

            // The base receives the possibly adjusted width and height together with the caller's
            // original specified flags.
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Re-fits the control after a text, font or layout setting changes. An auto dimension that
        /// anchoring already stretches is left alone: with AutoSize and both Left and Right
        /// anchors, the anchors own the width, so nothing is done.
        /// </summary>
        public override void AdjustSize()
        {
            // If we're adding a control to a WTLayout, we don't want to check the width or height of the control because 
            // it has not yet been initialized. If the layout is not suspended then we can assume the controls dimensions
            // are valid.
            if (TextInternal == null && parent != null && parent.LayoutSuspended)
            {
                // While a parent's layout is suspended and there is no text yet, the current
                // dimensions are not yet meaningful, so fitting waits.
                return;
            }

            if ((AutoSize && ((Anchor & (AnchorStyles.Left | AnchorStyles.Right)) != (AnchorStyles.Left | AnchorStyles.Right))) ||
                (AutoHeight && ((Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) != (AnchorStyles.Top | AnchorStyles.Bottom))))
            {
                // The cache is cleared first so that the measurements below reflect the new
                // settings rather than old cached sizes.
                InvalidateMeasureCache();

                //recalculate the preferred size, keeping the current width and height in mind.
                Size savedRequestedSize = requestedSize;

                // requestedSize is put back in the finally block, so the auto-fitted bounds never
                // replace the size the user asked for, even if the resize throws.
                try
                {
                    int x = Left;
                    int y = Top;
                    int origX = x;
                    int origY = y;
                    int width = Width;
                    int height = Height;
                    int origWidth = width;
                    int origHeight = height;
                    DockStyle dockStyle = Dock;

                    // AutoHeight changes only the height. Undocked labels measure against the
                    // requested width and also restore that width, Top or Bottom docked labels
                    // measure against the current width, and other dock styles are left unchanged.
                    if (AutoHeight) //自动上下调整
                    {
                        // we're changing our Width or Height, so we always treat it as None when we
                        // GetPreferredSize.
                        switch (dockStyle)
                        {
                            case DockStyle.None:
                            case DockStyle.Top:
                            case DockStyle.Bottom:
                                Size prefsize;
                                if (dockStyle == DockStyle.None)
                                {
                                    // A height of 0 puts no limit on height, so the text wraps at
                                    // the requested width and its full height is returned.
                                    prefsize = GetPreferredSize(new Size(savedRequestedSize.Width, 0));
                                    width = savedRequestedSize.Width;
                                }
                                else
                                {
                                    prefsize = GetPreferredSize(new Size(width, 0));
                                }
                                height = prefsize.Height;
                                // Candidate bounds pass through ApplyBoundsConstrains by
                                // reference, and the alignment step below works from whatever
                                // values come back.
                                ApplyBoundsConstrains(ref x, ref y, ref width, ref height);
                                // For an undocked label, the vertical position is shifted so the
                                // text stays where its alignment puts it. For example, with origY
                                // 10, origHeight 40 and a new height of 20, middle alignment gives
                                // y = 20 and bottom alignment gives y = 30; top alignment keeps y
                                // = 10.
                                if (HaveTop && HaveHeight && dockStyle == DockStyle.None)
                                {
                                    switch (textAlign)
                                    {
                                        case ContentAlignment.MiddleLeft:
                                        case ContentAlignment.MiddleCenter:
                                        case ContentAlignment.MiddleRight:
                                            y = origY + (origHeight - height) / 2;
                                            break;
                                        case ContentAlignment.BottomLeft:
                                        case ContentAlignment.BottomCenter:
                                        case ContentAlignment.BottomRight:
                                            y = origY + (origHeight - height);
                                            break;
                                    }
                                }
                                break;
                        }
                    }
                    else if (AutoSize)
                    {
                        // AutoSize uses the unconstrained PreferredSize. The width is taken for
                        // None, Left and Right, the height for None, Top and Bottom, and a
                        // Fill-docked label keeps both.
                        Size prefSize = PreferredSize;
                        switch (dockStyle)
                        {
                            case DockStyle.None:
                            case DockStyle.Left:
                            case DockStyle.Right:
                                width = prefSize.Width;
                                break;
                        }
                        switch (dockStyle)
                        {
                            case DockStyle.None:
                            case DockStyle.Top:
                            case DockStyle.Bottom:
                                height = prefSize.Height;
                                break;
                        }

                        ApplyBoundsConstrains(ref x, ref y, ref width, ref height);
                        // For an undocked label, the left edge is moved so the text stays put
                        // horizontally. For example, with origX 50, origWidth 100 and a new width
                        // of 60, center alignment gives x = 70 and right alignment gives x = 90.
                        if (HaveLeft && HaveWidth && dockStyle == DockStyle.None)
                        {
                            switch (textAlign)
                            {
                                case ContentAlignment.TopCenter:
                                case ContentAlignment.MiddleCenter:
                                case ContentAlignment.BottomCenter:
                                    x = origX + (origWidth - width) / 2;
                                    break;
                                case ContentAlignment.TopRight:
                                case ContentAlignment.MiddleRight:
                                case ContentAlignment.BottomRight:
                                    x = origX + (origWidth - width);
                                    break;
                            }
                        }
                    }
                    // Calls the base directly with BoundsSpecified.None, skipping this class's
                    // SetBoundsCore so that the fitted size is not recorded as a requested size.
                    base.SetBoundsCore(x, y, width, height, BoundsSpecified.None);
                }
                finally
                {
                    requestedSize = savedRequestedSize;
                }
            }
        }

        #region 画文字
        /// <summary>
        /// Draws the text inside the client area minus padding. A disabled label starts from
        /// DisabledColor. The GDI+ or GDI path is chosen by UseCompatibleTextRendering, and each
        /// path draws either plain text or the configured effect.
        /// </summary>
        protected void PaintLabel(SkinPaintEventArgs e, Font font, Color foreColor)
        {
            bool isEnable = Enabled;
            Color textColor = isEnable ? foreColor : DisabledColor;
            Rectangle rectangle = ClientRectangle;
            rectangle.X += Padding.Left;
            rectangle.Y += Padding.Top;
            rectangle.Width -= Padding.Horizontal;
            rectangle.Height -= Padding.Vertical;
            String text = Text;
            // The GDI flags are built even on the GDI+ path because DrawTextEffect takes them on
            // both paths.
            TextFormatFlags flags = CreateTextFormatFlags(rectangle.Size, text, font);
            if (UseCompatibleTextRendering)
            {
                using (StringFormat format = CreateStringFormat())
                {
                    if (isEnable)
                    {
                        if (textEffect == TextEffect.None)
                        {
                            using (Brush brush = new SolidBrush(textColor))
                            {
                                e.Graphics.DrawString(text, font, brush, rectangle, format);
                            }
                        }
                        else
                        {
                            GControlPaint.DrawTextEffect(
                                e.Graphics,
                                text,
                                font,
                                rectangle,
                                textEffect,
                                textColor,
                                ShadowColor,
                                ShadowColor2,
                                ShadowOffset,
                                ShadowOffset2,
                                flags);
                        }
                    }
                    else
                    {//无效状态
                        // When disabled, GDI+ draws the disabled look with the already substituted
                        // DisabledColor, and no text effect is applied.
                        ControlPaint.DrawStringDisabled(e.Graphics, text, font, textColor, rectangle, format);
                    }
                }
                // On the GDI+ path the alpha fix-up runs only for fully opaque text while
                // rendering transparency. On the GDI path below it runs whenever transparency is
                // rendered.
                if (textColor.A == 255 && e.RenderTransparency)
                {
                    e.FixAlphaChannel(rectangle);
                }
            }
            else
            {
                if (!isEnable)
                {
                    // On the GDI path a disabled label's color is passed once more through
                    // GDITextRenderer.DisabledTextColor before drawing.
                    textColor = GDITextRenderer.DisabledTextColor(textColor);
                }
                if (textEffect == TextEffect.None)
                {
                    GDITextRenderer.DrawText(e.WinGraphics, text, font, rectangle, textColor, flags);

                }
                else
                {
                    GControlPaint.DrawTextEffect(e, text, font, rectangle, textEffect, textColor, ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2, flags);
                }
                if (e.RenderTransparency)
                {
                    e.FixAlphaChannel(rectangle);
                }
            }
        }

        /// <summary>
        /// Uses the control's own Font and ForeColor. Derived classes can call PaintLabel with a
        /// different font or color.
        /// </summary>
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            PaintLabel(e, Font, ForeColor);
        }
        #endregion

        /// <summary>
        /// 控件自身 OnTextChanged
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            // The cache is cleared before the base raises TextChanged, so handlers that measure
            // see fresh sizes. Only then does AdjustSize re-fit the control, and the repaint comes
            // last.
            InvalidateMeasureCache();
            base.OnTextChanged(e);
            AdjustSize();
            Invalidate();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            InvalidateMeasureCache();
            base.OnFontChanged(e);
            AdjustSize();
            Invalidate();
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            // Padding feeds GetBordersAndPadding, so cached sizes are dropped and the control is
            // re-fitted.
            InvalidateMeasureCache();
            base.OnPaddingChanged(e);
            AdjustSize();
        }

        protected override void OnMinimumSizeChange(EventArgs e)
        {
            // Size limits change what ApplyBoundsConstrains and the base allow, so cached
            // measurements are dropped. Re-fitting is left to the base.
            InvalidateMeasureCache();
            base.OnMinimumSizeChange(e);
        }

        protected override void OnMaximumSizeChange(EventArgs e)
        {
            InvalidateMeasureCache();
            base.OnMaximumSizeChange(e);
        }

        /// <summary>
        /// Hook raised after the AutoEllipsis flag has changed and before the control is re-fitted.
        /// It does nothing here.
        /// </summary>
        protected virtual void OnAutoEllipsisChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Hook raised after the WordWrap flag has changed and before the control is re-fitted. It
        /// does nothing here.
        /// </summary>
        protected virtual void OnWordWrapChanged(EventArgs e)
        {
        }

        /// <summary>
        /// Runs from the TextAlign setter before AdjustSize, so handlers still see the old bounds.
        /// </summary>
        protected virtual void OnTextAlignChanged(EventArgs e)
        {//该事件触发时， textAlign已经更改
            EventHandler eh = Events[EVENT_TEXTALIGNCHANGED] as EventHandler;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            // The current size is the constraint CreateTextFormatFlags(string, Font) uses to
            // decide on word breaking, so a resize drops cached measurements.
            InvalidateMeasureCache();
            base.OnSizeChanged(e);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Re-declared so that AutoSize is shown in the property grid. Behavior is unchanged.
        /// </summary>
        [Browsable(true)]
        public override bool AutoSize
        {
            get { return base.AutoSize; }
            set
            {
                base.AutoSize = value;
            }
        }

        /// <summary>
        /// Lets the inherited UseCompatibleTextRendering switch take effect for this control.
        /// </summary>
        protected override bool SupportsUseCompatibleTextRendering
        {
            get { return true; }
        }

        //是否将自动调整高度
        [DefaultValue(false)]
        [Category("Layout")]
        public bool AutoHeight
        {
            // Stored as a bit in styles. Setting the same value does nothing; a change clears the
            // cache, re-fits and repaints.
            get
            {
                return GetLabelStyle(GLabelStyles.AutoHeight);
            }
            set
            {
                if (value != AutoHeight)
                {
                    SetLabelStyle(GLabelStyles.AutoHeight, value);
                    InvalidateMeasureCache();
                    AdjustSize();
                    Invalidate();
                }
            }
        }

        //当鼠标悬停时，是否显示提示对话框
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool AutoToolTip
        {
            // Stored as a bit in styles. Turning it off also closes any tooltip currently shown
            // through SendCloseToolTip.
            get
            {
                return GetLabelStyle(GLabelStyles.AutoToolTip);
            }
            set
            {
                if (value != AutoToolTip)
                {
                    SetLabelStyle(GLabelStyles.AutoToolTip, value);
                    if (!value)
                    {
                        SendCloseToolTip();
                    }
                }
            }
        }

        //获取控件关联的文字
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
        public override string Text
        {
            // Passes through to the base. Text changes reach OnTextChanged, which re-measures and
            // re-fits.
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        //当控件自身文本完全显示需要更大的空间时，应当显示提示对话框
        public override bool HasToolTip
        {
            // A tooltip the base already wants is kept. Otherwise, when AutoToolTip is on, the
            // text is measured the same way OnGetToolTip does and a tooltip is reported only if
            // the text overflows by more than 3 pixels. For example, at width 100 a text width of
            // 103 gives no tooltip and 104 does.
            get
            {
                bool bToolTip = base.HasToolTip;
                if (AutoToolTip)
                {
                    Size textSize;
                    if (AutoSize || !WordWrap)
                    {
                        textSize = PreferredSize;
                    }
                    else
                    {
                        textSize = GetPreferredSize(new Size(Width, 0));
                    }

                    if (!bToolTip)
                    {
                        if (textSize.Width > this.Width + 3 || textSize.Height > this.Height + 3)
                        {
                            return true;
                        }
                    }
                }
                return bToolTip;
            }
        }

        [DefaultValue(ContentAlignment.TopLeft)]
        [Category("Appearance")]
        public ContentAlignment TextAlign
        {
            // The alignment decides both where the text is drawn and, in AdjustSize, which edge of
            // the control stays fixed when it is re-fitted.
            get { return textAlign; }
            set
            {
                if (value != textAlign)
                {
                    textAlign = value;
                    OnTextAlignChanged(EventArgs.Empty);
                    AdjustSize();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether a specially formatted ellipsis is display in the label text when the complete text is to large to fit within the label bounds.
        /// </summary>
        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AutoEllipsis
        {
            // Stored as a bit in styles. It controls ellipsis flags on the GDI path and trimming
            // on the GDI+ path.
            get
            {
                return GetLabelStyle(GLabelStyles.AutoEllipsis);
            }
            set
            {
                if (value != AutoEllipsis)
                {
                    SetLabelStyle(GLabelStyles.AutoEllipsis, value);
                    InvalidateMeasureCache();
                    OnAutoEllipsisChanged(EventArgs.Empty);

                    AdjustSize();
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value defining where the "..." should occur when the text exceeds the region
        /// </summary>
        [DefaultValue(EllipsisPosition.End)]
        [Category("Behavior")]
        public EllipsisPosition EllipsisPosition
        {
            // A change only repaints, and only while AutoEllipsis is on, because neither flag
            // builder reads the position otherwise.
            get
            {
                return ellipsisPosition;
            }
            set
            {
                if (value != ellipsisPosition)
                {
                    ellipsisPosition = value;

                    if (AutoEllipsis)
                    {
                        Invalidate();
                    }
                }
            }
        }


        /// <summary>
        /// Gets or sets a value indicating whether control's text wraps whenever it is exceeds the width of the control in a Label control.
        /// </summary>
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool WordWrap
        {
            // Stored as a bit in styles. It adds WordBreak on the GDI path and removes NoWrap on
            // the GDI+ path.
            get
            {
                return GetLabelStyle(GLabelStyles.WordWrap);
            }
            set
            {
                if (value != WordWrap)
                {
                    SetLabelStyle(GLabelStyles.WordWrap, value);
                    InvalidateMeasureCache();
                    OnWordWrapChanged(EventArgs.Empty);
                    AdjustSize();
                    Invalidate();
                }
            }
        }

        protected override Size DefaultSize
        {
            // Width 100. The height is the measured preferred height when AutoSize is on and 23
            // otherwise.
            get
            {
                return new Size(100, AutoSize ? PreferredSize.Height : 23);
            }
        }

        protected override ImeMode DefaultImeMode
        {
            // The input method editor is off by default, and the ImeMode property below is hidden
            // from the designer and from IntelliSense.
            get
            {
                return ImeMode.Disable;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new ImeMode ImeMode
        {
            get
            {
                return base.ImeMode;
            }
            set
            {
                base.ImeMode = value;
            }
        }

        /// <summary>
        /// Re-declared with new so the base text rendering hint is shown in the property grid.
        /// </summary>
        [Browsable(true)]
        public new System.Drawing.Text.TextRenderingHint TextRenderingHint
        {
            get { return base.TextRenderingHint; }
            set { base.TextRenderingHint = value; }
        }

        /// <summary>
        /// Re-declared so that the rendering switch is shown in the property grid. It picks the
        /// measuring and painting path throughout this class.
        /// </summary>
        [Browsable(true)]
        public override bool UseCompatibleTextRendering
        {
            get
            {
                return base.UseCompatibleTextRendering;
            }
            set
            {
                base.UseCompatibleTextRendering = value;
            }
        }

        internal LayoutUtils.MeasureTextCache MeasureTextCache
        {
            // Created on first access. The rendering mode is copied in on every access, so the
            // cache always measures in the current mode.
            get
            {
                if (textMeasurementCache == null)
                {
                    textMeasurementCache = new LayoutUtils.MeasureTextCache();
                }
                textMeasurementCache.UseCompatibleTextRendering = UseCompatibleTextRendering;
                return textMeasurementCache;
            }
        }

        /// <summary>
        /// Virtual switches that derived classes can override. UseGDIMeasuring is simply the
        /// inverse of UseCompatibleTextRendering.
        /// </summary>
        internal virtual bool CanUseTextRenderer
        {
            get
            {
                return true;
            }
        }

        internal virtual bool UseGDIMeasuring()
        {
            return !this.UseCompatibleTextRendering;
        }

        #region 附加的绘图内容
        /// <summary>
        /// 文字特效
        /// </summary>
        [Description("文本特效")]
        [Category("Appearance")]
        [Browsable(true)]
        [DefaultValue(TextEffect.None)]
        public TextEffect TextEffect
        {
            // A change re-fits the control because GetPreferredSizeCore adds the effect's extra
            // extent, and then repaints.
            get
            {
                return textEffect;
            }
            set
            {
                if (value != textEffect)
                {
                    textEffect = value;
                    AdjustSize();
                    Invalidate();
                }
            }
        }

        [DefaultValue(typeof(Point), "1,1")]
        [Category("Appearance")]
        public Point ShadowOffset
        {
            // Returns (1, 1) when nothing is stored. Because the setter compares against the
            // getter, setting the default on a fresh control stores nothing. A change re-fits and
            // repaints only while an effect is active.
            get
            {
                return Properties.GetPoint(PropShadowOffset1, new Point(1, 1));
            }
            set
            {
                if (value != this.ShadowOffset)
                {
                    Properties.SetPoint(PropShadowOffset1, value);
                    if (textEffect != TextEffect.None)
                    {
                        AdjustSize();
                        Invalidate();
                    }
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Point), "-1,-1")]
        public Point ShadowOffset2
        {
            // Returns (-1, -1) when nothing is stored. It follows the same store, re-fit and
            // repaint rules as ShadowOffset.
            get
            {
                return Properties.GetPoint(PropShadowOffset2, new Point(-1, -1));
            }
            set
            {
                if (value != this.ShadowOffset2)
                {
                    Properties.SetPoint(PropShadowOffset2, value);
                    if (textEffect != TextEffect.None)
                    {
                        AdjustSize();
                        Invalidate();
                    }
                }
            }
        }

        [DefaultValue(typeof(Color), "Gray")]
        [Category("Appearance")]
        public Color ShadowColor
        {
            // Returns Gray when nothing is stored. A color change only repaints, since colors play
            // no part in measurement.
            get
            {
                return Properties.GetColor(PropShadowColor1, Color.Gray);
            }
            set
            {
                if (value != ShadowColor)
                {
                    Properties.SetColor(PropShadowColor1, value);
                    if (textEffect != TextEffect.None)
                    {
                        Invalidate();
                    }
                }
            }
        }

        [DefaultValue(typeof(Color), "")]
        [Category("Appearance")]
        public Color ShadowColor2
        {
            // Returns Color.Empty when nothing is stored. A change repaints only while an effect
            // is active.
            get
            {
                return Properties.GetColor(PropShadowColor2, Color.Empty);
            }
            set
            {
                if (value != this.ShadowColor2)
                {
                    Properties.SetColor(PropShadowColor2, value);
                    if (textEffect != TextEffect.None)
                    {
                        Invalidate();
                    }
                }
            }
        }
        #endregion

        [DefaultValue(false)]
        public bool TabStop
        {
            get { return base.TabStop; }
            set { base.TabStop = value; }
        }
        #endregion
        #region 事件
        [Category("Property Changed")]
        public event EventHandler TextAlignChanged
        {
            add { Events.AddHandler(EVENT_TEXTALIGNCHANGED, value); }
            remove { Events.RemoveHandler(EVENT_TEXTALIGNCHANGED, value); }
        }
        #endregion

        #region 附加
        /// <summary>
        /// Builds a StringFormat that does not process mnemonics, so an ampersand in the text is
        /// drawn as an ampersand.
        /// </summary>
        internal virtual StringFormat CreateStringFormat()
        {
            StringFormat stringFormat = CreateStringFormat(false);
            return stringFormat;
        }

        /// <summary>
        /// Uses the current size minus borders and padding as the constraint, which is the same
        /// text area that PaintLabel draws into.
        /// </summary>
        private TextFormatFlags CreateTextFormatFlags(string text, Font font)
        {
            return CreateTextFormatFlags(Size - GetBordersAndPadding(),
                                         text,
                                         font);
        }

        /// <summary>
        /// Returns the left margin GDI would put before the text, using the padding option implied
        /// by the label's flags, or 0 when there is no window handle yet. NoPadding is checked
        /// before LeftAndRightPadding; with neither flag set, the graphics object's own padding
        /// setting is used.
        /// </summary>
        public int GetLeadingTextPaddingFromTextFormatFlags()
        {
            if (!IsHandleCreated)
            {
                return 0;
            }

            Font renderFont = this.Font;

            using (WindowsGraphics wg = WindowsGraphics.FromHwnd(this.ContainerHandle))
            {
                TextFormatFlags flags = CreateTextFormatFlags(Text, renderFont);
                if ((flags & TextFormatFlags.NoPadding) == TextFormatFlags.NoPadding)
                {
                    wg.TextPadding = TextPaddingOptions.NoPadding;
                }
                else if ((flags & TextFormatFlags.LeftAndRightPadding) == TextFormatFlags.LeftAndRightPadding)
                {
                    wg.TextPadding = TextPaddingOptions.LeftAndRightPadding;
                }
                using (WindowsFont wf = WindowsGraphicsCacheManager.GetWindowsFont(renderFont))
                {
                    IntNativeMethods.DRAWTEXTPARAMS dtp = wg.GetTextMargins(wf);
                    return dtp.iLeftMargin;
                }
            }
        }

        #region Measuring

        /// <summary>
        /// Vertical placement: any bottom alignment maps to Bottom, any middle alignment to
        /// VerticalCenter, and top alignment to Default, which GDI draws at the top.
        /// </summary>
        internal static TextFormatFlags TranslateAlignmentForGDI(ContentAlignment align)
        {
            if ((align & GWindowsFormsUtils.AnyBottomAlign) != 0)
            {
                return TextFormatFlags.Bottom;
            }
            else if ((align & GWindowsFormsUtils.AnyMiddleAlign) != 0)
            {
                return TextFormatFlags.VerticalCenter;
            }
            return TextFormatFlags.Default;
        }

        /// <summary>
        /// Horizontal placement: any right alignment maps to Right, any center alignment to
        /// HorizontalCenter, and left alignment to Default.
        /// </summary>
        internal static TextFormatFlags TranslateLineAlignmentForGDI(ContentAlignment align)
        {
            if ((align & GWindowsFormsUtils.AnyRightAlign) != 0)
            {
                return TextFormatFlags.Right;
            }
            else if ((align & GWindowsFormsUtils.AnyCenterAlign) != 0)
            {
                return TextFormatFlags.HorizontalCenter;
            }
            return TextFormatFlags.Default;
        }

        /// <summary>
        /// Combines the two translations. For example, MiddleRight gives VerticalCenter | Right,
        /// and TopLeft gives Default.
        /// </summary>
        internal static TextFormatFlags TextFormatFlagsForAlignmentGDI(ContentAlignment align)
        {
            TextFormatFlags flags = TextFormatFlags.Default;
            flags |= TranslateAlignmentForGDI(align);
            flags |= TranslateLineAlignmentForGDI(align);

            return flags;
        }

        //文本格式化标记转换
        internal TextFormatFlags CreateTextFormatFlags(ContentAlignment textAlign, bool showEllipsis, bool useMnemonic)
        {
            // TextBoxControl is always included. WordBreak, an ellipsis style, RightToLeft and a
            // prefix option are added to match the label's settings.
            TextFormatFlags flags = TextFormatFlagsForAlignmentGDI(textAlign) | TextFormatFlags.TextBoxControl;
            if (WordWrap)
            {
                flags |= TextFormatFlags.WordBreak;
            }
            if (showEllipsis)
            {
                switch (EllipsisPosition)
                {
                    case DORLAVIO.Ctrls.EllipsisPosition.End:
                        flags |= TextFormatFlags.EndEllipsis;
                        break;
                    case DORLAVIO.Ctrls.EllipsisPosition.Path:
                        flags |= TextFormatFlags.PathEllipsis;
                        break;
                    case DORLAVIO.Ctrls.EllipsisPosition.Word:
                        flags |= TextFormatFlags.WordEllipsis;
                        break;
                }
            }
            if (RightToLeft == RightToLeft.Yes)
            {
                flags |= TextFormatFlags.RightToLeft;
            }
            // Without mnemonics, NoPrefix draws ampersands literally. With mnemonics, HidePrefix
            // hides underscores while keyboard cues are off.
            if (!useMnemonic)
            {
                flags |= TextFormatFlags.NoPrefix;
            }
            else
            {
                if (!ShowKeyboardCues)
                {
                    flags |= TextFormatFlags.HidePrefix;
                }
            }

            return flags;
        }

        protected virtual TextFormatFlags CreateTextFormatFlags(Size constrainingSize, string text, Font font)
        {
            // Mnemonics are always off here. When wrapping is enabled but the cache finds the text
            // fits on one line within the constraint, WordBreak and TextBoxControl are removed, so
            // measuring and drawing treat it as a single line.
            TextFormatFlags flags = CreateTextFormatFlags(TextAlign, AutoEllipsis, false);
            if (WordWrap && !MeasureTextCache.TextRequiresWordBreak(text,
                                                                    font,
                                                                    constrainingSize,
                                                                    flags,
                                                                    ActualTextRenderingHint))
            {
                flags &= ~(TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
            }
            return flags;
        }

        void InvalidateMeasureCache()
        {
            // Does nothing when no cache has been created yet.
            if (textMeasurementCache != null)
            {
                textMeasurementCache.InvalidateCache();
            }
        }

        public Size GetTextSize(string text, Font font, Size proposedConstraints, TextFormatFlags flags)
        {
            // The cache property is used rather than the field, so the cache exists and is set to
            // the current rendering mode before measuring. The actual text rendering hint is
            // passed along.
            return MeasureTextCache.GetTextSize(text, font, proposedConstraints, flags, ActualTextRenderingHint);
        }
        #endregion

        protected Rectangle CalcImageRenderBounds(Image image, Rectangle r, ContentAlignment align)
        {
            // Places an image inside r by alignment, inset 2 pixels from the left and top and 4
            // pixels from the right and bottom. For example, r = (0, 0, 100, 50) with a 16 x 16
            // image gives (42, 17) for MiddleCenter and (80, 30) for BottomRight.
            Size imageSize = image.Size;
            int xLoc = r.X + 2;
            int yLoc = r.Y + 2;

            if ((align & GWindowsFormsUtils.AnyRightAlign) != 0)
            {
                xLoc = (r.X + r.Width - 4) - imageSize.Width;
            }
            else if ((align & GWindowsFormsUtils.AnyCenterAlign) != 0)
            {
                xLoc = r.X + (r.Width - imageSize.Width) / 2;
            }

            if ((align & GWindowsFormsUtils.AnyBottomAlign) != 0)
            {
                yLoc = (r.Y + r.Height - 4) - imageSize.Height;
            }
            else if ((align & GWindowsFormsUtils.AnyTopAlign) != 0)
            {
                yLoc = r.Y + 2;
            }
            else
            {
                yLoc = r.Y + (r.Height - imageSize.Height) / 2;
            }

            return new Rectangle(xLoc, yLoc, imageSize.Width, imageSize.Height);
        }

        public StringFormat CreateStringFormat(bool useMnemonic)
        {
            // GDI+ counterpart of the flag builder. With an ellipsis set, LineLimit keeps a partly
            // visible last line from being drawn, and AutoSize counts trailing spaces in
            // measurements.
            StringFormat stringFormat = SkinControlPaint.StringFormatForAlignment(textAlign);
            if (this.RightToLeft == RightToLeft.Yes)
            {
                stringFormat.FormatFlags |= StringFormatFlags.DirectionRightToLeft;
            }
            if (!this.WordWrap)
            {
                stringFormat.FormatFlags |= StringFormatFlags.NoWrap;
            }
            if (this.AutoEllipsis)
            {
                switch (this.EllipsisPosition)
                {
                    case EllipsisPosition.End:
                        stringFormat.Trimming = StringTrimming.EllipsisCharacter;
                        break;

                    case EllipsisPosition.Path:
                        stringFormat.Trimming = StringTrimming.EllipsisPath;
                        break;

                    case EllipsisPosition.Word:
                        stringFormat.Trimming = StringTrimming.EllipsisWord;
                        break;
                }
                stringFormat.FormatFlags |= StringFormatFlags.LineLimit;
            }
            // Without mnemonics, ampersands are drawn as-is. With mnemonics, the underline is
            // shown or hidden according to ShowKeyboardCues.
            if (!useMnemonic)
            {
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.None;
            }
            else if (this.ShowKeyboardCues)
            {
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
            }
            else
            {
                stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Hide;
            }
            if (this.AutoSize)
            {
                stringFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
            }
            return stringFormat;
        }

        protected override void OnGetToolTip(GControlToolTipEventArgs e)
        {
            // The base runs first. The label fills in its text only when AutoToolTip is on, the
            // request is not cancelled and no tooltip text is set yet.
            base.OnGetToolTip(e);
            if (AutoToolTip && !e.Cancel && string.IsNullOrEmpty(e.ToolTipText))
            {
                Size textSize;
                // Text is measured as in HasToolTip, except that any overflow of the client area
                // counts here, with no 3-pixel tolerance.
                if (AutoSize || !WordWrap)
                {
                    textSize = PreferredSize;
                }
                else
                {
                    textSize = GetPreferredSize(new Size(this.Width, 0));
                }

                Rectangle rcDisplay = ClientRectangle;
                if (textSize.Width > rcDisplay.Width || textSize.Height > rcDisplay.Height)
                {
                    // The tip rectangle has the text's full measured size at the control's screen
                    // position. The tip is shifted back by TipTextOffset so that its text lines up
                    // with the label's text, and the rectangle is also used as the cursor area.
                    Rectangle rcAbs = rcDisplay;
                    rcAbs.Size = textSize;
                    rcAbs.Location = PointToScreen(rcAbs.Location);
                    e.ToolTipText = this.Text;
                    Point location = new Point(rcAbs.Left, rcAbs.Top);
                    switch (this.textAlign)
                    {
                        case ContentAlignment.MiddleLeft:
                        case ContentAlignment.MiddleCenter:
                        case ContentAlignment.MiddleRight:
                            location.Y += (rcAbs.Height - textSize.Height) / 2;
                            break;
                    }
                    Point offSet = e.TipTextOffset;
                    location.Offset(-offSet.X, -e.TipTextOffset.Y);
                    e.Position = location;
                    e.CursorRect = rcAbs;
                }
            }
        }
        #endregion
    }
}
