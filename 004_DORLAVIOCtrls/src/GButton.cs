/*
 * A skinnable push button that can also act as a check box or as a radio-style toggle. Painting
 * runs through PaintButton. LoadBackgroundSkin and LoadGlyphSkin pick a skin state from the
 * enabled, hot, pressed, focus and checked flags, CalcButtonTextGlyphPos places the glyph and the
 * text, and the system button renderer is used when no background skin state loads.
 * GetPreferredSizeCore measures the same glyph and text pieces so that auto-sizing matches what is
 * painted, and each setter that changes layout calls AdjustSize. The static fields
 * globalFocusButton and globalDefaultButton are shared by every instance, so a default button
 * draws its focused look only while no GButton holds focus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Design;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    [Designer("DORLAVIO.Ctrls.Design.GButtonBaseDesigner, DORLAVIO.Ctrls.Design"), ToolboxBitmap(typeof(Button))]
    [ToolboxItem(true), DefaultEvent("Click")]
    public partial class GButton : GControl, ISkinControl, IButtonControl
    {
        #region "Fields and Constants"
        // Fields
        public const string DefaultSkin = "Button";
        /// <summary>
        /// Alignment of the whole glyph-and-text block inside the client area. GetTextFormatFlags
        /// also turns it into horizontal text flags.
        /// </summary>
        private System.Drawing.ContentAlignment contentLayout = System.Drawing.ContentAlignment.MiddleCenter;
        /// <summary>
        /// Copied to the owning form's DialogResult on every click, including when it is None.
        /// </summary>
        private DialogResult dialogResult;
        /// <summary>
        /// Static key object for the CheckedChanged handler in the Events list. Every instance uses
        /// the same key.
        /// </summary>
        private static readonly object EVENT_CHECKEDCHANGED = new object();
        /// <summary>
        /// Skin helper for the button face, created with DefaultSkin. Its SkinChanged event updates
        /// RenderExtension and the size.
        /// </summary>
        internal GControlSkinHelper backgroundPart;
        /// <summary>
        /// Chooses side-by-side stacking (the "Before" values) or vertical stacking (the "Above"
        /// values) when measuring and when positioning.
        /// </summary>
        private TextGlyphRelation textGlyphRelation = TextGlyphRelation.TextBeforeGlyph;
        /// <summary>
        /// Skin helper for the icon. It starts without a skin name and is consulted only while
        /// ImageKey is empty; otherwise a named slice is loaded from it.
        /// </summary>
        private GControlSkinHelper glyphPart;
        /// <summary>
        /// Stored as short. Zero makes an AutoCheck click toggle Checked; any other value makes a
        /// click only set Checked, like a radio button.
        /// </summary>
        private short groupIndex;
        /// <summary>
        /// Bit field of GButtonStates. It backs all the boolean options and is read and written
        /// only through GetState and SetState.
        /// </summary>
        private GButtonStates states;
        private Image image;
        private String imageKey;
        /// <summary>
        /// Gap in pixels between glyph and text. Layout adds it only when Text is non-empty.
        /// </summary>
        private short spacing = 4;
        /// <summary>
        /// The GButton that most recently received focus. Losing focus or disposal clears it, and
        /// it suppresses the default button's focused look.
        /// </summary>
        internal static GButton globalFocusButton;
        /// <summary>
        /// The GButton whose IsDefault was most recently set to true. It draws as focused while
        /// globalFocusButton is null.
        /// </summary>
        internal static GButton globalDefaultButton;

        /// <summary>
        /// Property-store keys, created once per type. Until a setter stores a value, the getters
        /// return the defaults written in them.
        /// </summary>
        private static readonly int PropShadowColor1 = GPropertyStore.CreateKey();
        private static readonly int PropShadowColor2 = GPropertyStore.CreateKey();
        private static readonly int PropShadowOffset1 = GPropertyStore.CreateKey();
        private static readonly int PropShadowOffset2 = GPropertyStore.CreateKey();
        private TextEffect textEffect;
        /// <summary>
        /// Shift applied to the glyph and the text while the button is pressed, so the face looks
        /// pushed in.
        /// </summary>
        private Point pressOffset = new Point(1, 1);
        #endregion

        #region "Overrides"
        // Methods
        public GButton()
        {
            // Both skin helpers get SkinChanged handlers before any skin loads, so the first load
            // already updates RenderExtension and the size.
            this.backgroundPart = new GControlSkinHelper(this, DefaultSkin);
            this.backgroundPart.SkinChanged += this.OnLoadSkin;
            this.glyphPart = new GControlSkinHelper(this);
            this.glyphPart.SkinChanged += this.OnLoadGlyphSkin;
            // With StandardClick and StandardDoubleClick off, the base does not raise Click by
            // itself. OnMouseUp and the key handlers raise it under their own conditions.
            base.SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, false);
            // Default options: system background when no skin, animation, checked drawn as
            // pressed, and FirstFocus set so the first group update clears sibling tab stops.
            this.SetState(
                GButtonStates.UseSysBackground 
                | GButtonStates.Animated 
                | GButtonStates.CheckAsPressed 
                | GButtonStates.FirstFocus, 
                true);
            this.TabStop = true;
            // HotFade starts off, so OnCreateControl preloads the background skin only when
            // UseBitmapCache is on.
            this.HotFade = false;
        }
        private void SetState(GButtonStates mask, bool value)
        {
            // Sets or clears every bit in mask at once. Other bits are kept.
            this.states = value ? (this.states | mask) : (this.states & ~mask);
        }
        private bool GetState(GButtonStates mask)
        {
            // True only when all bits of mask are set. Example: states 0x0041 with mask 0x0040
            // gives true, and with mask 0x0042 gives false.
            return ((short)(this.states & mask) == (short)mask);
        }
        protected override void Dispose(bool disposing)
        {
            // Clears the static references first so that the focus and default checks in other
            // buttons stop pointing at this instance.
            if (this == globalDefaultButton)
            {
                globalDefaultButton = null;
            }
            if (this == globalFocusButton)
            {
                globalFocusButton = null;
            }
            this.backgroundPart.Dispose();
            this.glyphPart.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Designer serialization hook: Image is written only when it is non-null. ResetImage
        /// clears it without repainting.
        /// </summary>
        private bool ShouldSerializeImage()
        {
            return (this.image != null);
        }
        private void ResetImage()
        {
            this.image = null;
        }
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Loads the background skin state ahead of painting. The returned state and focus flag
            // are discarded.
            if (this.HotFade || this.UseBitmapCache)
            {
                bool focus;
                LoadBackgroundSkin(out focus);
            }
        }
        private void OnLoadSkin(object sender, EventArgs e)
        {
            // The render extension comes from index 0 of the background skin, and the size is
            // recomputed for the new skin.
            RenderExtension = this.backgroundPart.GetRenderExtension(0);

            AdjustSize();
        }
        private void OnLoadGlyphSkin(object sender, EventArgs e)
        {
            AdjustSize();
        }
        public void OnSkinChanged()
        {
            // Drops cached skin data in both helpers before repainting, so the next paint reloads
            // states from the current skin.
            this.backgroundPart.ClearCache();
            this.glyphPart.ClearCache();
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);

            // Reads the previous focus holder before overwriting it. If none existed, the default
            // button was drawing its focused look, so it is repainted without it.
            GButton buttonFocused = globalFocusButton;
            globalFocusButton = this;
            if ((buttonFocused == null)
                && (globalDefaultButton != null)
                    && (this != globalDefaultButton)
                        && !globalDefaultButton.IsDisposed
                        )
            {
                globalDefaultButton.Invalidate();
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);

            // A button left pressed while hot is released when it loses focus, so the pressed face
            // does not stay drawn.
            if (Pressed && Hot)
            {
                Pressed = false;
            }
            if (this == globalFocusButton)
            {
                globalFocusButton = null;
            }
            // If no other GButton took focus meanwhile, the default button gets its focused look
            // back and is repainted.
            if ((globalFocusButton == null)
                && (globalDefaultButton != null)
                    && (this != globalDefaultButton)
                        && !globalDefaultButton.IsDisposed
                        )
            {
                globalDefaultButton.Invalidate();
            }
        }

        /// <summary>
        /// IButtonControl entry point. The IsDefault setter updates globalDefaultButton and
        /// repaints.
        /// </summary>
        public virtual void NotifyDefault(bool value)
        {
            // for IButtonControl
            if (this.IsDefault != value)
            {
                this.IsDefault = value;
            }
        }
        /// <summary>
        /// Radio-group upkeep, run only for AutoCheck buttons. The Checked and AutoCheck setters
        /// call it with false, and OnEnter calls it with true after a Tab key entry.
        /// </summary>
        private void PerformAutoUpdates(bool tabbedInto)
        {
            // Wipe out other RadioButton tabstops in the parent
            if (this.AutoCheck)
            {
                // While FirstFocus is set, all same-group tab stops are wiped first, this button's
                // own included.
                if (this.FirstFocus)
                {
                    WipeTabStops(tabbedInto);
                }

                // Only the checked member of a group keeps a tab stop. An unchecked AutoCheck
                // button ends with TabStop false.
                this.TabStop = this.Checked;
                if (this.Checked)
                {
                    // Uncheck all other GuiRadioButtons in the container
                    IGControlContainer parent = this.Parent;
                    if (parent != null)
                    {
                        IGControlCollection controls = parent.GControls;
                        // Setting a sibling's Checked to false runs its setter, which calls its
                        // own PerformAutoUpdates. Being unchecked, that sibling only loses its tab
                        // stop and does not uncheck others.
                        for (int i = 0; i < controls.Count; i++)
                        {
                            IGControl control = controls[i];
                            if ((control != this) && (control is GButton))
                            {
                                GButton button = (GButton)control;
                                if (button.AutoCheck && button.Checked && (button.GroupIndex == this.GroupIndex))
                                {
                                    button.Checked = false;
                                }
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clears TabStop on every AutoCheck GButton in the parent that shares GroupIndex, this one
        /// included. Unless tabbedInto, it also clears their FirstFocus so later updates skip this
        /// wipe.
        /// </summary>
        private void WipeTabStops(bool tabbedInto)
        {
            IGControlContainer parent = Parent;
            if (parent != null)
            {
                IGControlCollection siblings = parent.GControls;
                for (int i = 0; i < siblings.Count; i++)
                {
                    IGControl sibling = siblings[i];
                    GButton rb = sibling as GButton;
                    if (rb != null && rb.AutoCheck && rb.GroupIndex == GroupIndex)
                    {
                        if (!tabbedInto)
                        {
                            rb.FirstFocus = false;
                        }
                        if (rb.AutoCheck)
                        {
                            rb.TabStop = false;
                        }
                    }
                }

            }
        }

        protected override void OnEnter(EventArgs e)
        {
            // Runs only when no mouse button is down and GetKeyState reports Tab down (high bit
            // set, so negative), meaning focus arrived by keyboard. The wipe is followed by
            // restoring this button's TabStop.
            if (MouseButtons == MouseButtons.None &&
                Win32NativeMethods.GetKeyState((int)Keys.Tab) < 0)
            {
                PerformAutoUpdates(true);
                TabStop = true;
            }
            base.OnEnter(e);
        }
        protected override void OnClick(EventArgs e)
        {

            // The form's DialogResult is set before toggling and before Click handlers run.
            Form f = FindForm();
            if (f != null)
            {
                f.DialogResult = dialogResult;
            }
            if (AutoCheck)
            {
                // Example: with GroupIndex 0, clicking a checked button unchecks it. With
                // GroupIndex 2 it stays checked, and the Checked setter unchecks other group
                // members.
                if (groupIndex == 0)
                {
                    Checked = !Checked;
                }
                else
                {
                    Checked = true;
                }
            }
            base.OnClick(e);
        }
        public void PerformClick()
        {
            // Refresh paints at once before the click logic runs. A button that cannot be selected
            // ignores the call.
            if (CanSelect)
            {
                Refresh();
                OnClick(EventArgs.Empty);
            }
        }
        public override GControlHitTestCode HitTest(Point pt)
        {
            // For codes at or above Normal, a point outside the background skin's region is
            // reported as Transparent, so shaped skins pass clicks through their empty corners.
            GControlHitTestCode code = base.HitTest(pt);
            if (code >= GControlHitTestCode.Normal && !this.backgroundPart.HitInRegion(Size, pt))
            {
                return GControlHitTestCode.Transparent;
            }
            return code;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Raises Click itself because StandardClick is off. It requires a pressed state, the
            // left button, and a release point inside ClientRectangle.
            if (Pressed && !GetStyle(ControlStyles.StandardClick) && e.Button == MouseButtons.Left)
            {
                if (ClientRectangle.Contains(e.Location))
                {
                    Point mousePosNow = MousePosition;
                    // The double-click path also needs the StandardDoubleClick style, the
                    // DoubleClicked state, and pointer movement since DragStartMousePos within
                    // DoubleClickThreshold on both axes.
                    if (GetStyle(ControlStyles.StandardDoubleClick) && base.GetState(GControlStates.DoubleClicked)
                        && Math.Abs(mousePosNow.X - DragStartMousePos.X) <= DoubleClickThreshold.Width
                            && Math.Abs(mousePosNow.Y - DragStartMousePos.Y) <= DoubleClickThreshold.Height)
                    {
                        // Built with a click count of 2 and a delta of 0, then passed to both
                        // double-click events.
                        MouseEventArgs hme = new HandledMouseEventArgs(e.Button, 2, e.X, e.Y, 0);
                        OnDoubleClick(hme);
                        OnMouseDoubleClick(hme);
                    }
                    else
                    {
                        OnClick(e);
                        OnMouseClick(e);
                    }
                }
            }
            base.OnMouseUp(e);
        }

        protected override void OnMouseDownHandler(HandledMouseEventArgs e)
        {
            base.OnMouseDownHandler(e);
            // Marks mouse down and mouse up as handled whenever any click handler is attached.
            if (HasAnyClickEvent)
            {
                e.Handled = true;
            }
        }
        protected override void OnMouseUpHandler(HandledMouseEventArgs e)
        {
            base.OnMouseUpHandler(e);
            if (HasAnyClickEvent)
            {
                e.Handled = true;
            }
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            // Text, font and padding all change the measured size, so each change re-runs
            // AdjustSize.
            this.AdjustSize();
        }
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.AdjustSize();
        }
        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            this.AdjustSize();
        }

        #endregion

        #region "Static Utilities"
        // Methods
        private Size GetBordersAndPadding()
        {
            // Padding plus the non-client border, which SizeFromClientSize of an empty size
            // yields. Example: padding 2 on every side and no border gives (4,4).
            Size size = this.Padding.Size;
            size += base.SizeFromClientSize(Size.Empty);
            return size;
        }
        public static Size UnionSizes(Size a, Size b)
        {
            // Takes the larger value per axis. GetPreferredSizeCore uses it with Size.Empty to
            // clamp negatives, for example (-3,10) becomes (0,10).
            return new Size(Math.Max(a.Width, b.Width), Math.Max(a.Height, b.Height));
        }
        private TextFormatFlags GetTextFormatFlags()
        {
            TextFormatFlags flags = TextFormatFlags.Default;
            // With keyboard cues hidden, the mnemonic underline is not drawn.
            if (!base.ShowKeyboardCues)
            {
                flags |= TextFormatFlags.HidePrefix;
            }
            if (this.AutoEllipsis)
            {
                flags |= TextFormatFlags.EndEllipsis;
            }
            if (this.WordWrap)
            {
                flags |= TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
            }
            // Only horizontal flags are derived. Left alignments add nothing because left is the
            // default. Vertical placement comes from the rectangle that CalcButtonTextGlyphPos
            // computes.
            switch (this.contentLayout)
            {
                case System.Drawing.ContentAlignment.MiddleCenter:
                case System.Drawing.ContentAlignment.TopCenter:
                case System.Drawing.ContentAlignment.BottomCenter:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
            }
            switch (this.contentLayout)
            {
                case System.Drawing.ContentAlignment.MiddleRight:
                case System.Drawing.ContentAlignment.TopRight:
                case System.Drawing.ContentAlignment.BottomRight:
                    flags |= TextFormatFlags.Right;
                    break;
            }
            return flags;
        }
        private Size GetTextSize(SkinPaintEventArgs args, Font textFont, Size glyphSize, TextFormatFlags textFlags)
        {
            Size textSize;
            // Without WordWrap the text is measured unconstrained. GDI+ or GDI is chosen by
            // UseCompatibleTextRendering, as in drawing. With null args, the measurement uses
            // ActualTextRenderingHint and no paint graphics.
            if (!WordWrap)
            {
                if (UseCompatibleTextRendering)
                {
                    if (args != null)
                    {
                        textSize = GPTextRenderer.MeasureText(args.Graphics, Text, textFont);
                    }
                    else
                    {
                        textSize = GPTextRenderer.MeasureText(Text, textFont, ActualTextRenderingHint);
                    }
                }
                else
                {
                    if (args != null)
                    {
                        textSize = GDITextRenderer.MeasureText(args.WinGraphics, Text, textFont);
                    }
                    else
                    {
                        textSize = GDITextRenderer.MeasureText(Text, textFont, ActualTextRenderingHint);
                    }
                }
            }
            else
            {
                // With WordWrap, the glyph is removed from the client size along the stacking
                // axis. Example: client 100x40 with a 16x16 glyph before the text gives a 84x40
                // bound.
                Size constraintBounds = Size.Empty;
                switch (this.textGlyphRelation)
                {
                    case TextGlyphRelation.TextBeforeGlyph:
                    case TextGlyphRelation.GlyphBeforeText:
                        constraintBounds.Width = ClientSize.Width - glyphSize.Width;
                        constraintBounds.Height = ClientSize.Height;
                        break;
                    case TextGlyphRelation.TextAboveGlyph:
                    case TextGlyphRelation.GlyphAboveText:
                        constraintBounds.Width = ClientSize.Width;
                        constraintBounds.Height = ClientSize.Height - glyphSize.Height;
                        break;
                }

                if (UseCompatibleTextRendering)
                {
                    if (args != null)
                    {
                        textSize = GPTextRenderer.MeasureText(args.Graphics, Text, textFont, constraintBounds, textFlags);
                    }
                    else
                    {
                        textSize = GPTextRenderer.MeasureText(Text, textFont,
                            constraintBounds, textFlags, ActualTextRenderingHint);
                    }
                }
                else
                {
                    if (args != null)
                    {
                        textSize = GDITextRenderer.MeasureText(args.WinGraphics, Text, textFont, constraintBounds, textFlags);
                    }
                    else
                    {
                        textSize = GDITextRenderer.MeasureText(Text, textFont,
                            constraintBounds, textFlags, ActualTextRenderingHint);
                    }
                }
            }
            // Extra room for the text effect's shadow or outline, taken from the effect and both
            // offsets, is added so effect drawing fits in the measured box.
            Point oft = GControlPaint.GetMaxPlusOffset(this.textEffect, this.ShadowOffset, this.ShadowOffset2);
            textSize.Width += oft.X;
            textSize.Height += oft.Y;
            return textSize;
        }
        #endregion

        #region "Properties"

        /// <summary>
        /// Size used for auto-sizing. It repeats PaintButton's glyph choice, font choice and
        /// stacking so the result matches the painted layout.
        /// </summary>
        protected override Size GetPreferredSizeCore(Size proposedConstraints)
        {
            //adjust for padding
            Size padBorder = GetBordersAndPadding();
            proposedConstraints -= padBorder;

            // make sure negative constraints are 0
            proposedConstraints = UnionSizes(proposedConstraints, Size.Empty);

            Font font = Font;
            Font textFont = font;
            bool hasFocus;
            Color defColor = Color.Empty;
            // The background skin state may supply a font, and a color into defColor. Only the
            // font is used here.
            SkinItemState state = this.LoadBackgroundSkin(out hasFocus);
            if (state != null)
            {
                textFont = state.GetFont(textFont, ref defColor);
            }

            SkinItemSlice imageSlice = null;
            SkinItemState glyphSkin = null;
            // Glyph source priority, the same as in PaintButton: named slice from ImageKey, then
            // glyph skin state, then Image, else no glyph.
            if (!String.IsNullOrEmpty(imageKey))
            {
                imageSlice = this.glyphPart.LoadSkinSlice(imageKey);
            }
            else
            {
                glyphSkin = this.glyphPart.LoadSkinState(0);
            }
            Size glyphSize;

            if (imageSlice != null)
            {
                glyphSize = imageSlice.DisplaySize;
            }
            else if (glyphSkin != null)
            {
                glyphSize = glyphSkin.DisplaySize;
                // A glyph skin's font takes precedence over the background skin's font.
                textFont = glyphSkin.GetFont(textFont, ref defColor);
            }
            else if (image != null)
            {
                glyphSize = image.Size;
            }
            else
            {
                glyphSize = Size.Empty;
            }

            // An explicitly set Font beats any skin font. A font that GetFont returned other than
            // Font belongs to this method and is disposed.
            if (this.ShouldSerializeFont())
            {
                if (textFont != font)
                {
                    textFont.Dispose();
                }
                textFont = font;
            }

            // Measured with null paint args, so no live Graphics is needed while computing the
            // size.
            Size textSize = GetTextSize(null, textFont, glyphSize, GetTextFormatFlags());

            if (textFont != font)
            {
                textFont.Dispose();
            }

            // Example: text 40x15, glyph 16x16, non-empty Text, spacing 4 gives width 40+16+4+2=62
            // and height max(16,15+4)=19, before padding and border are added.
            switch (this.textGlyphRelation)
            {
                case TextGlyphRelation.TextBeforeGlyph:
                case TextGlyphRelation.GlyphBeforeText:
                    textSize.Width += glyphSize.Width;
                    if (!String.IsNullOrEmpty(Text))
                    {
                        textSize.Width += Spacing;
                    }
                    textSize.Width += 2;
                    textSize.Height = Math.Max(glyphSize.Height, textSize.Height + 4);
                    break;
                // Example: text 40x15, glyph 32x32, spacing 4 gives height 15+32+4+2=53 and width
                // max(32,40+4)=44.
                case TextGlyphRelation.TextAboveGlyph:
                case TextGlyphRelation.GlyphAboveText:
                    textSize.Height += glyphSize.Height;
                    if (!String.IsNullOrEmpty(Text))
                    {
                        textSize.Height += Spacing;
                    }
                    textSize.Height += 2;
                    textSize.Width = Math.Max(glyphSize.Width, textSize.Width + 4);
                    break;
            }
            textSize += padBorder;
            return textSize;
        }
        #endregion

        #region "DrawItem Methods"

        /// <summary>
        /// Classic or themed push button drawn when no background skin state exists. State
        /// priority: disabled, then pressed or checked, then hot, then focused or default, then
        /// normal.
        /// </summary>
        protected virtual void DrawSystemButton(SkinPaintEventArgs args, Rectangle rect)
        {
            bool check = (Checked || Pressed);
            PushButtonState state = PushButtonState.Default;


            if (!Enabled)
            {
                state = PushButtonState.Disabled;
            }
            else if (check)
            {
                state = PushButtonState.Pressed;
            }
            else if (Hot)
            {
                state = PushButtonState.Hot;
            }
            else if (Focused || (IsDefault && globalFocusButton == null))
            {
                state = PushButtonState.Default;
            }
            else
            {
                state = PushButtonState.Normal;
            }

            ButtonRenderer.DrawButton(args.WinGraphics, rect, state);

            // Without visual styles, the paint args are flagged with NeedFixAlpha after drawing,
            // as the GDI text path also does.
            if (!Application.RenderWithVisualStyles)
            {
                args.NeedFixAlpha = true;
            }
        }

        /// <summary>
        /// With CheckAsPressed, Checked is drawn as pressed from a single state set. Otherwise
        /// index 0 (checked) or 1 (unchecked) picks the set. hasFocusSkin tells PaintButton whether
        /// to skip the dotted focus rectangle.
        /// </summary>
        internal virtual SkinItemState LoadBackgroundSkin(out bool hasFocusSkin)
        {
            bool enabled = Enabled;
            bool hot = Hot;
            bool pressed = Pressed;

            // Focused look: this button has focus, or it is the default button and no GButton
            // holds focus.
            bool focus = (Focused || (IsDefault && globalFocusButton == null));
            SkinItemState state;
            if (CheckAsPressed)
            {
                pressed |= Checked;
                state = this.backgroundPart.LoadSkinState(enabled, hot, pressed, focus);
                hasFocusSkin = this.backgroundPart.HasFocusState();
            }
            else
            {
                int idx = Checked ? 0 : 1;
                state = this.backgroundPart.LoadSkinState(idx, enabled, hot, pressed, focus);
                hasFocusSkin = this.backgroundPart.HasFocusState(idx);
            }
            return state;
        }

        /// <summary>
        /// Same selection rules as LoadBackgroundSkin, applied to the glyph helper.
        /// </summary>
        internal virtual SkinItemState LoadGlyphSkin(out bool hasFocusSkin)
        {
            bool enabled = Enabled;
            bool hot = Hot;
            bool pressed = Pressed;

            bool focus = (Focused || (IsDefault && globalFocusButton == null));
            SkinItemState state;
            if (CheckAsPressed)
            {
                pressed |= Checked;
                state = this.glyphPart.LoadSkinState(enabled, hot, pressed, focus);
                hasFocusSkin = this.glyphPart.HasFocusState();
            }
            else
            {
                int idx = Checked ? 0 : 1;
                state = this.glyphPart.LoadSkinState(idx, enabled, hot, pressed, focus);
                hasFocusSkin = this.glyphPart.HasFocusState(idx);
            }
            return state;
        }

        /// <summary>
        /// Full opacity (0xFF) with the press offset enabled.
        /// </summary>
        protected void PaintButton(SkinPaintEventArgs e, Rectangle clientRectangle)
        {
            PaintButton(e, clientRectangle, 0xFF, true);
        }
        /// <summary>
        /// Order: load skins, start animations, find the glyph size, resolve font and color,
        /// measure, position, then draw background, glyph, hook, clipped text and focus rectangle.
        /// </summary>
        protected void PaintButton(SkinPaintEventArgs args, Rectangle clientRectangle, byte sourceConstantAlpha, bool offsetit)
        {
            bool enabled = Enabled;
            bool pressed = Pressed;
            bool hot = Hot;
            bool focus = !Focused && IsDefault && globalFocusButton == null;
            bool createAnimate = Animated;
            bool hasFocusSkin;
            bool focusGlyph;

            SkinItemState state = LoadBackgroundSkin(out hasFocusSkin);
            SkinItemSlice imageSlice = null;
            SkinItemState glyphSkin = null;

            if (!String.IsNullOrEmpty(imageKey))
            {
                imageSlice = this.glyphPart.LoadSkinSlice(imageKey);
            }
            else
            {
                glyphSkin = LoadGlyphSkin(out focusGlyph);
            }
            // Animation for each part is set up from its current state before frames are read
            // while drawing.
            this.backgroundPart.InitAnimate(state, createAnimate);
            this.glyphPart.InitAnimate(glyphSkin, createAnimate);

            int glyphWidth = 0;
            int glyphHeight = 0;
            Point pOffset = Point.Empty;
            int marginGap = Spacing;
            // The gap is dropped when there is no text or no glyph, so a single item is not pushed
            // off center.
            if (String.IsNullOrEmpty(Text))
            {
                marginGap = 0;
            }

            // The press offset applies only when offsetit is true and the button is pressed.
            // Otherwise both items stay in place.
            if (offsetit)
            {
                if (pressed)
                {
                    pOffset = pressOffset;
                }
            }
            
            if (imageSlice != null)
            {
                Size displaySize = imageSlice.DisplaySize;
                glyphWidth = displaySize.Width;
                glyphHeight = displaySize.Height;
            }
            else if (glyphSkin != null)
            {
                Size displaySize = glyphSkin.DisplaySize;
                glyphWidth = displaySize.Width;
                glyphHeight = displaySize.Height;
            }
            else if (image != null)
            {
                glyphWidth = image.Width;
                glyphHeight = image.Height;
            }
            else
            {
                marginGap = 0;
            }

            // text skin related
            Color textColor = ForeColor;
            Font font = Font;
            Font textFont = font;
            if (state != null)
            {
                textFont = state.GetFont(textFont, ref textColor);
            }
            if (glyphSkin != null)
            {
                // The background skin's font is disposed when the glyph skin replaces it, unless
                // it is the control's own Font.
                Font f = textFont;
                textFont = glyphSkin.GetFont(textFont, ref textColor);
                if (f != font)
                {
                    f.Dispose();
                }
            }
            // Same rule as in sizing: an explicitly set Font overrides skin fonts, and a replaced
            // skin font is disposed.
            if (this.ShouldSerializeFont())
            {
                if (textFont != font)
                {
                    textFont.Dispose();
                }
                textFont = font;
            }

            TextFormatFlags textFlags = GetTextFormatFlags();

            Size textSize = GetTextSize(args, textFont, new Size(glyphWidth, glyphHeight), textFlags);
            
            int textWidth = textSize.Width;
            int textHeight = textSize.Height;
            int glyphX = 0;
            int glyphY = 0;
            int textX = 0;
            int textY = 0;

            // Fills the glyph and text origins from the relation, alignment, client size, item
            // sizes, press offset, padding and gap.
            SkinControlPaint.CalcButtonTextGlyphPos(this.textGlyphRelation, this.contentLayout, clientRectangle.Width, clientRectangle.Height,
                glyphWidth, glyphHeight, textWidth, textHeight, pOffset, Padding, marginGap,
                ref glyphX, ref glyphY, ref textX, ref textY);

            Rectangle rectText = new Rectangle(textX, textY, textWidth, textHeight);
            Rectangle rectGlyph = new Rectangle(glyphX, glyphY, glyphWidth, glyphHeight);

            // A skin state is drawn with the current animation frame and the requested alpha.
            // Without one, the system button is drawn only if UseSysBackground is on.
            if (state != null)
            {
                state.Draw(args.WinGraphics, clientRectangle, this.backgroundPart.AnimationFrame, sourceConstantAlpha);
            }
            else if (this.UseSysBackground)
            {
                DrawSystemButton(args, clientRectangle);
            }

            if (imageSlice != null)
            {
                imageSlice.Draw(args.WinGraphics, rectGlyph);
            }
            else if (glyphSkin != null)
            {
                glyphSkin.Draw(args.WinGraphics, rectGlyph, this.glyphPart.AnimationFrame);
            }
            else if (image != null)
            {
                args.Graphics.DrawImage(image, rectGlyph);
            }
            // Subclass hook, called even when no glyph was drawn, then with an empty rectangle.
            OnAfterPaintButtonGlyph(args, rectGlyph);

            if (!String.IsNullOrEmpty(Text))
            {
                // Text is clipped to the padded client area, widened by a positive press offset.
                // Example: width 75, right padding 2, pressed offset (1,1) gives right 74, so text
                // at left 10 with width 70 is cut to 64.
                int right = clientRectangle.Right - this.Padding.Right;
                int bottom = clientRectangle.Bottom - this.Padding.Bottom;

                if (pressed)
                {
                    right += Math.Max(0, pOffset.X);
                    bottom += Math.Max(0, pOffset.Y);
                }

                if (rectText.Right > right)
                {
                    rectText.Width = right - rectText.Left;
                }
                if (rectText.Bottom > bottom)
                {
                    rectText.Height = bottom - rectText.Top;
                }

                if (UseCompatibleTextRendering)
                {
                    if (this.textEffect == TextEffect.Normal)
                    {
                        GPTextRenderer.DrawText(args.Graphics, Text, textFont, rectText, textColor, textFlags);
                    }
                    else
                    {
                        GControlPaint.DrawTextEffect(args.Graphics, Text, textFont, rectText, this.textEffect, textColor,
                            ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2, textFlags);
                    }
                    // The GDI+ path flags alpha fixing only for fully opaque text color. The GDI
                    // path below always flags it.
                    if (textColor.A == 255)
                    {
                        args.NeedFixAlpha = true;
                    }
                }
                else
                {
                    if (this.textEffect == TextEffect.Normal)
                    {
                        GDITextRenderer.DrawText(args.WinGraphics, Text, textFont, rectText, textColor, textFlags);
                    }
                    else
                    {
                        GControlPaint.DrawTextEffect(args, Text, textFont, rectText, this.textEffect, textColor,
                            ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2, textFlags);
                    }
                    args.NeedFixAlpha = true;
                }
            }
            // A skin-supplied font still held at this point is owned by this method and is
            // disposed after drawing.
            if (textFont != font)
            {
                textFont.Dispose();
            }
            // Drawn only when focused, focus cues are shown, and the chosen background skin has no
            // focus state. Example: a 75x23 client gives a rectangle at (3,3) sized 69x17.
            if (!hasFocusSkin && Focused && ShowFocusCues)
            {
                Rectangle focusRect = clientRectangle;
                focusRect.Inflate(-3, -3);
                GControlPaint.DrawFocusRectangle(args.WinGraphics, focusRect);
            }
        }
        protected virtual void OnAfterPaintButtonGlyph(SkinPaintEventArgs e, Rectangle rect)
        {
        }
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            PaintButton(e, ClientRectangle);
        }
        #endregion

        #region "Events"

        /// <summary>
        /// Return without Ctrl or Alt becomes an input key when a DialogResult or Click handler
        /// exists, so OnKeyDownHandler receives it. AutoCheck buttons also claim the arrow keys for
        /// group navigation.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            Keys key = keyData & Keys.KeyCode;
            if (
                ((keyData & (Keys.Control | Keys.Alt)) == Keys.None)
                && (key == Keys.Return)
                && ((this.DialogResult != DialogResult.None) || this.HasClickEvent)
                )
            {
                return true;
            }

            if (this.AutoCheck)
            {
                switch (key)
                {
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        return true;
                }
            }

            return base.IsInputKey(keyData);
        }

        /// <summary>
        /// Enter clicks at once and marks the key handled. Space only presses and captures the
        /// mouse, and the click follows on key up.
        /// </summary>
        protected override void OnKeyDownHandler(KeyEventArgs e)
        {
            base.OnKeyDownHandler(e);

            if ((e.KeyData & (Keys.Control | Keys.Alt)) == 0 && e.KeyCode == Keys.Return)
            {
                if ((this.DialogResult != DialogResult.None) || this.HasClickEvent)
                {
                    OnClick(EventArgs.Empty);
                    e.Handled = true;
                }
            }
            else if (e.KeyCode == Keys.Space)
            {
                this.Pressed = true;
                Capture = true;
            }
           
            if (this.AutoCheck)
            {
                // Left and Up move to the previous group member, Right and Down to the next one,
                // by TabIndex.
                switch (e.KeyCode)
                {
                    case Keys.Left:
                    case Keys.Up:
                        SelectNextRadioButton(false);
                        break;
                    case Keys.Right:
                    case Keys.Down:
                        SelectNextRadioButton(true);
                        break;
                    case Keys.Space:
                        this.Pressed = true;
                        break;
                }
            }
        }

        /// <summary>
        /// A Space release clicks only if the button is still pressed and still focused. Pressed is
        /// cleared and capture released either way.
        /// </summary>
        protected override void OnKeyUpHandler(KeyEventArgs e)
        {
            base.OnKeyUpHandler(e);
            if (e.KeyCode == Keys.Space)
            {
                if (this.Pressed)
                {
                    this.Pressed = false;
                    Capture = false;
                    if (Focused)
                    {
                        OnClick(e);
                    }
                }
            }
        }

        /// <summary>
        /// Selects the same-group AutoCheck sibling with the nearest TabIndex in the given
        /// direction. Example: this button at 3 and siblings at 1, 5 and 7 give 5 going forward and
        /// 1 going back.
        /// </summary>
        private void SelectNextRadioButton(bool forward)
        {
            if (Parent != null && this.AutoCheck)
            {
                int tabIndex = TabIndex;
                // The bound starts at the extreme value and shrinks to each better candidate's
                // TabIndex, so the closest one wins.
                int delta = forward ? Int32.MaxValue : Int32.MinValue;
                IGControl next = null;
                IGControlCollection controls = Parent.GControls;

                for (int i = 0; i < controls.Count; i++)
                {
                    IGControl ctl = controls[i];

                    if (ctl != this && ctl is GButton)
                    {
                        GButton rb = (GButton)ctl;
                        if (rb.AutoCheck && (rb.GroupIndex == GroupIndex))
                        {
                            // && binds tighter than ||, so one half handles the forward case and
                            // the other the backward case.
                            if (forward && (rb.TabIndex > tabIndex && rb.TabIndex <= delta) ||
                                !forward && (rb.TabIndex < tabIndex && rb.TabIndex >= delta))
                            {
                                next = ctl;
                                delta = rb.TabIndex;
                            }
                        }
                    }
                }
                if (next != null)
                {
                    // Only moves selection. Nothing here changes Checked. If no candidate exists,
                    // nothing happens.
                    next.Select();
                }
            }
        }

        /// <summary>
        /// Handlers live in the Events list under the shared key. OnCheckedChanged reads them back
        /// and invokes them.
        /// </summary>
        public event EventHandler CheckedChanged
        {
            add
            {
                this.Events.AddHandler(EVENT_CHECKEDCHANGED, value);
            }
            remove
            {
                this.Events.RemoveHandler(EVENT_CHECKEDCHANGED, value);
            }
        }
        protected virtual void OnCheckedChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)this.Events[EVENT_CHECKEDCHANGED];
            if (handler != null)
            {
                handler(this, e);
            }
        }
        /// <summary>
        /// Spacing scales with the horizontal factor through its setter, which also resizes.
        /// Example: 4 at factor 1.5 becomes 6. A spacing of 0 is left as is.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);

            if (spacing != 0)
            {
                Spacing = (short)Math.Round(spacing * factor.Width);
            }

        }

        #endregion

        #region Children
        /// <summary>
        /// Backed by short so that GetState can compare masked values as short. Each member is a
        /// single bit.
        /// </summary>
        [Flags]
        private enum GButtonStates : short
        {
            // Fields
            UseSysBackground = 0x0001,
            IsChecked = 0x0002,
            AutoCheck = 0x0004,
            AutoEllipsis = 0x0008,
            Animated = 0x10,
            IsDefault = 0x0020,
            CheckAsPressed = 0x0040,
            WordWrap = 0x0080,
            FirstFocus = 0x0100
        }
        #endregion

        #region Proxy

        /// <summary>
        /// Set from the constructor and cleared by WipeTabStops when a group update runs without
        /// tabbing.
        /// </summary>
        private bool FirstFocus
        {
            get { return this.GetState(GButtonStates.FirstFocus); }
            set { this.SetState(GButtonStates.FirstFocus, value); }
        }
        /// <summary>
        /// 75x23 pixels when no size is given.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(75, 23);
            }
        }
        protected override ImeMode DefaultImeMode
        {
            get
            {
                // Input method editing is off by default, and the ImeMode property below is hidden
                // from the designer and from IntelliSense.
                return ImeMode.Disable;
            }
        }
        /// <summary>
        /// Re-declared only to attach DefaultValue(true), which matches the constructor's setting.
        /// </summary>
        [DefaultValue(true)]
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
        [EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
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
        #endregion

        #region "Method properties"

        #region Layout
        [Category("Appearance"), Browsable(true),
        Description("文本和图标的位置布局"), DefaultValue(System.Drawing.ContentAlignment.MiddleCenter)]
        public System.Drawing.ContentAlignment ContentLayout
        {
            get
            {
                return contentLayout;
            }
            set
            {
                // Setters in this region act only on a changed value, so AdjustSize and repainting
                // are skipped for repeated assignments.
                if (value != contentLayout)
                {
                    contentLayout = value;
                    AdjustSize();
                    Invalidate();
                }
            }
        }
        [Browsable(true), Description("文本和图标之间的间隔")]
        [Category("Appearance"), DefaultValue(4)]
        public int Spacing
        {
            get
            {
                return spacing;
            }
            set
            {
                if (value != spacing)
                {
                    // The cast keeps 16 bits. In the default unchecked context, 40000 would be
                    // stored as -25536.
                    this.spacing = (short)value;
                    AdjustSize();
                    Invalidate();
                }
            }
        }

        #endregion

        #region Appearance
        [Category("DORLAVIO"), Browsable(true)]
        [Editor(typeof(SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("按钮贴图皮肤"), DefaultValue(DefaultSkin)]
        public string BackgroundSkin
        {
            get
            {
                // Assigning a name to the helper can raise its SkinChanged event, which runs
                // OnLoadSkin and resizes.
                return this.backgroundPart.SkinName;
            }
            set
            {
                this.backgroundPart.SkinName = value;
                Invalidate();
            }
        }

        [Category("DORLAVIO"), Browsable(true)]
        [Editor(typeof(SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        [Description("图标贴图皮肤"), DefaultValue("")]
        public string GlyphSkin
        {
            get
            {
                return this.glyphPart.SkinName;
            }
            set
            {
                this.glyphPart.SkinName = value;
                Invalidate();
            }
        }

        [Browsable(true), Localizable(false), Category("Appearance")]
        [DefaultValue("")]
        public string ImageKey
        {
            get
            {
                // Never returns null. An unset key reads as an empty string, and an empty key
                // falls back to the glyph skin or Image.
                if (imageKey == null)
                {
                    return "";
                }
                return imageKey;
            }
            set
            {
                // A non-empty key makes the named glyph slice win over GlyphSkin and Image in both
                // layout and painting.
                if (value != imageKey)
                {
                    imageKey = value;
                    AdjustSize();
                    Invalidate();
                }
            }
        }
        [Category("Appearance")]
        [Browsable(true)]
        public Image Image
        {
            get
            {
                return image;
            }
            set
            {
                // Changing the image repaints the button.
                if (value != image)
                {
                    image = value;
                    Invalidate();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSkinValid
        {
            get
            {
                // Reflects only the background skin helper. The glyph helper is not consulted.
                return this.backgroundPart.IsSkinValid;
            }
        }

        [Category("Appearance"), Browsable(true), Description("图标和文本的位置关系"), DefaultValue(TextGlyphRelation.TextBeforeGlyph)]
        public TextGlyphRelation TextGlyphRelation
        {
            get
            {
                return textGlyphRelation;
            }
            set
            {
                if (value != textGlyphRelation)
                {
                    textGlyphRelation = value;
                    AdjustSize();
                    Invalidate();
                }
            }
        }
        [Description("当没有贴图时，是否显示系统默认的按钮边框")]
        [Browsable(true), Category("Appearance"),
        DefaultValue(true)]
        public bool UseSysBackground
        {
            get
            {
                // Consulted only when no background skin state loads.
                return GetState(GButtonStates.UseSysBackground);
            }
            set
            {
                if (value != UseSysBackground)
                {
                    SetState(GButtonStates.UseSysBackground, value);
                    Invalidate();
                }
            }
        }
        #endregion

        #region Behavior

        [Category("Behavior"), DefaultValue(false)]
        public bool Checked
        {
            get
            {
                return GetState(GButtonStates.IsChecked);
            }
            set
            {
                // Order: set the bit, run group updates that uncheck siblings and fix tab stops,
                // repaint, then raise CheckedChanged, so handlers see the group already updated.
                if (value != Checked)
                {
                    SetState(GButtonStates.IsChecked, value);
                    PerformAutoUpdates(false);
                    Invalidate();
                    OnCheckedChanged(EventArgs.Empty);
                }
            }
        }
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool CheckAsPressed
        {
            // Chooses between the single state set with Checked shown as pressed, and separate
            // checked and unchecked state sets in both skin helpers.
            get
            {
                return GetState(GButtonStates.CheckAsPressed);
            }
            set
            {
                if (value != CheckAsPressed)
                {
                    SetState(GButtonStates.CheckAsPressed, value);
                    Invalidate();
                }
            }
        }

        [DefaultValue(false)]
        [Category("Behavior")]
        public bool AutoCheck
        {
            get
            {
                return GetState(GButtonStates.AutoCheck);
            }
            set
            {
                // Turning AutoCheck on or off runs the group updates immediately, which sets
                // TabStop from Checked when on.
                if (value != AutoCheck)
                {
                    SetState(GButtonStates.AutoCheck, value);
                    PerformAutoUpdates(false);
                }
            }
        }
        /// <summary>
        /// Overridden only to attach the multiline string editor.
        /// </summary>
        [Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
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

        [Browsable(true), Category("Appearance"), DefaultValue(TextEffect.Normal), Description("文本特效")]
        public TextEffect TextEffect
        {
            get
            {
                return textEffect;
            }
            set
            {
                if (value != textEffect)
                {
                    // The effect changes the measured text size through GetMaxPlusOffset, so the
                    // size is recomputed.
                    textEffect = value;
                    this.AdjustSize();
                    Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(typeof(Color), "Gray")]
        public Color ShadowColor
        {
            get
            {
                // Defaults to Gray. A change repaints only when an effect other than Normal is
                // active.
                return Properties.GetColor(PropShadowColor1, Color.Gray);
            }
            set
            {
                if (value != ShadowColor)
                {
                    Properties.SetColor(PropShadowColor1, value);
                    if (textEffect != TextEffect.Normal)
                    {
                        Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// ShadowEffect=Outline，用于形容空心字的外框颜色，
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "")]
        public Color ShadowColor2
        {
            get
            {
                // Defaults to Color.Empty. Like ShadowColor, it repaints only when an effect is
                // active.
                return Properties.GetColor(PropShadowColor2, Color.Empty);
            }
            set
            {
                if (value != ShadowColor2)
                {
                    Properties.SetColor(PropShadowColor2, value);
                    if (textEffect != TextEffect.Normal)
                    {
                        Invalidate();
                    }
                }
            }
        }

        [DefaultValue(typeof(Point), "1,1")]
        [Category("Appearance")]
        public Point ShadowOffset
        {
            get
            {
                // Defaults to (1,1). The offset enters size measurement, so it resizes and
                // repaints only when an effect is active.
                return Properties.GetPoint(PropShadowOffset1, new Point(1, 1));
            }
            set
            {
                if (value != ShadowOffset)
                {
                    Properties.SetPoint(PropShadowOffset1, value);
                    if (textEffect != TextEffect.Normal)
                    {
                        this.AdjustSize();
                        Invalidate();
                    }
                }
            }
        }

        [DefaultValue(typeof(Point), "-1,-1"), Category("Appearance")]
        public Point ShadowOffset2
        {
            get
            {
                // Defaults to (-1,-1). It follows the same resize rule as ShadowOffset.
                return Properties.GetPoint(PropShadowOffset2, new Point(-1, -1));
            }
            set
            {
                if (value != ShadowOffset2)
                {
                    Properties.SetPoint(PropShadowOffset2, value);
                    if (textEffect != TextEffect.Normal)
                    {
                        this.AdjustSize();
                        Invalidate();
                    }
                }
            }
        }
        [Category("Behavior"), DefaultValue(false)]
        public bool WordWrap
        {
            get
            {
                // Controls both the word-break flags and the constrained measurement in
                // GetTextSize.
                return GetState(GButtonStates.WordWrap);
            }
            set
            {
                if (value != WordWrap)
                {
                    SetState(GButtonStates.WordWrap, value);
                    this.AdjustSize();
                    Invalidate();
                }
            }
        }
        [Category("Behavior"), DefaultValue(false)]
        public bool AutoEllipsis
        {
            get
            {
                // Adds the end-ellipsis flag to text formatting for measurement and drawing.
                return GetState(GButtonStates.AutoEllipsis);
            }
            set
            {
                if (value != AutoEllipsis)
                {
                    SetState(GButtonStates.AutoEllipsis, value);
                    this.AdjustSize();
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// Re-declared only to make AutoSize visible in the property grid.
        /// </summary>
        [Browsable(true)]
        public new bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }
        [DefaultValue(0), Category("Behavior"), Description("控件分组互斥"), Browsable(true)]
        public int GroupIndex
        {
            get
            {
                // Zero means no radio behaviour on click. Group lookups compare this value between
                // siblings in the same parent.
                return groupIndex;
            }
            set
            {
                if (value != groupIndex)
                {
                    groupIndex = (short)value;
                    Invalidate();
                }
            }
        }

        [Category("Behavior"), DefaultValue(typeof(Point), "1,1")]
        public Point PressOffset
        {
            get
            {
                return this.pressOffset;
            }
            set
            {
                // The offset is used only while pressed, so a repaint happens only in that case.
                if (value != pressOffset)
                {
                    this.pressOffset = value;
                    AdjustSize();
                    if (this.Pressed)
                    {
                        Invalidate();
                    }
                }
            }
        }
        #endregion

        #region Misc

        [DefaultValue(true), Category("Appearance")]
        public bool Animated
        {
            get
            {
                // Passed to InitAnimate for both skin helpers each time the button paints.
                return this.GetState(GButtonStates.Animated);
            }
            set
            {
                if (value != Animated)
                {
                    SetState(GButtonStates.Animated, value);
                    Invalidate();
                }
            }
        }

        [Category("Behavior"), DefaultValue(DialogResult.None)]
        public virtual DialogResult DialogResult
        {
            get
            {
                return dialogResult;
            }
            set
            {
                // Accepts only values from None to No in the DialogResult enumeration, and throws
                // InvalidEnumArgumentException for any other.
                if (!ClientUtils.IsEnumValid(value, (int)value, (int)DialogResult.None, (int)DialogResult.No))
                {
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(DialogResult));
                }
                dialogResult = value;
            }
        }
        /// <summary>
        /// Read by the focus tests in the skin loaders and the system renderer. Setting true
        /// registers this as globalDefaultButton.
        /// </summary>
        protected internal bool IsDefault
        {
            get
            {
                return GetState(GButtonStates.IsDefault);
            }
            set
            {
                if (value != IsDefault)
                {
                    SetState(GButtonStates.IsDefault, value);
                    if (value)
                    {
                        globalDefaultButton = this;
                    }
                    else
                    {
                        // Clears the shared reference only when it still points at this button.
                        if (this == globalDefaultButton)
                        {
                            globalDefaultButton = null;
                        }
                    }
                    Invalidate();
                }
            }
        }

        #endregion

        #endregion

        #region "统一控件体验"
        /// <summary>
        /// Visual Studio 中，UseCompatibleTextRendering  每次重新打开项目无法保存，故需要添加 Browsable(true)
        /// </summary>
        [Browsable(true)]
        public new TextRenderingHint TextRenderingHint
        {
            get 
            {
                return base.TextRenderingHint;
            }
            set 
            {
                base.TextRenderingHint = value;
            }
        }


        /// <summary>
        /// Chooses GDI+ (true) or GDI (false) for both measuring and drawing text.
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
        /// <summary>
        /// True, so the base honours UseCompatibleTextRendering for this control.
        /// </summary>
        protected override bool SupportsUseCompatibleTextRendering
        {
            get
            {
                return true;
            }
        }


        /// <summary>
        /// 是否具有 Hot状态画面
        /// </summary>
        [Browsable(true), DefaultValue(false)]
        public new bool HotFade
        {
            // When true, OnCreateControl preloads the background skin.
            get 
            {
                return base.HotFade;
            }
            set 
            {
                base.HotFade = value;
            }
        }
        #endregion

        #region Future

        [Browsable(false), DefaultValue(false)]
        [Obsolete]
        public bool UseVisualStyleBackColor
        {
            // Always reads false. Assigned values are discarded.
            get
            {
                return false;
            }
            set { }
        }
        #endregion




    }
}
