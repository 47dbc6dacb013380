/*
 * Provides a combo-box-like control that draws the selected color as a small swatch followed by
 * its name, with a drop-down button on the right. A palette panel created in the constructor holds
 * all the color state. The picker's color and visibility properties and its ColorChanged event
 * pass straight through to that panel. A left click toggles DroppedDown, which creates the popup
 * window on first use and shows it just below the control with the panel inside. The popup relays
 * its open and close back through OnDropDown and OnDropDownClosed. Picking a color in the panel
 * closes the popup and repaints the control.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using GDropDownCloseReason = System.Windows.Forms.ToolStripDropDownCloseReason;

namespace DORLAVIO.Ctrls
{
    [ToolboxBitmap (typeof (ComboBox))]
    [DesignerCategory ("Code")]
    [ToolboxItem (true)]
    [DefaultEvent ("ColorChanged")]
    public class GColorPicker : GControl, ISkinControl
    {
        /// <summary>
        /// This name is given to the skin helper at construction and is also the designer default
        /// for SkinName.
        /// </summary>
        public const string DefaultSkin = "ComboBox";

        /// <summary>
        /// Looks up skin states for the body, the button background and the button icon; its
        /// SkinChanged event refreshes RenderExtension.
        /// </summary>
        private GSmartSkinHelper skinPart;

        /// <summary>
        /// Backing field of ButtonIsHot.
        /// </summary>
        private bool btnIsHot = false;
        /// <summary>
        /// Size of the color swatch, drawn at Padding.Left and centred vertically.
        /// </summary>
        private Size colorSize;
        private int spacing;
        /// <summary>
        /// Cached button area, used both for hit testing in OnMouseMove and for painting. It is
        /// recomputed on every resize and whenever ButtonWidth is set.
        /// </summary>
        private Rectangle btnRect;
        private int buttonWidth;
        /// <summary>
        /// Becomes true when the popup closed because of a click inside this control, so that the
        /// same click does not reopen it when it reaches OnMouseDown; both mouse handlers clear it.
        /// </summary>
        private bool mouseClosing;

        /// <summary>
        /// Stays null until the first drop-down, then is reused for every later one.
        /// </summary>
        private PopupWindow popupWnd;
        private GColorPalettePanel colorPanel;

        public GColorPicker ()
        {
            skinPart = new GSmartSkinHelper (this, DefaultSkin);
            skinPart.SkinChanged += OnLoadSkin;

            Padding = new Padding (4, 0, 0, 0);
            colorSize = new Size (12, 12);
            spacing = 2;
            // The button starts as wide as the system vertical scroll bar.
            buttonWidth = SystemInformation.VerticalScrollBarWidth;

            colorPanel = new GColorPalettePanel ();
            // Both a normal selection and a click on the custom color close the popup and repaint.
            colorPanel.ColorChanged += colorPanel_ColorChanged;
            colorPanel.CustomColorMouseClick += colorPanel_ColorChanged;
            colorPanel.MouseCapture = false;
            colorPanel.MouseFocus = false;

            // Setting Size raises OnResize when the size changes, which is what fills btnRect.
            Size = new Size (121, 21);

            // Keeps an already created popup at the same opacity as the control.
            OpacityChanged += GColorPicker_OpacityChanged;
        }

        private void GColorPicker_OpacityChanged (object sender, EventArgs e)
        {
            if (popupWnd != null)
                popupWnd.Opacity = Opacity;
        }

        protected override void Dispose (bool disposing)
        {
            base.Dispose (disposing);
            colorPanel.Dispose ();
            // The popup exists only if the control was ever dropped down.
            if (popupWnd != null)
                popupWnd.Dispose ();
        }

        private void OnLoadSkin (object sender, EventArgs e)
        {
            // After a skin change, the render extension is taken from index 0 of the new skin.
            RenderExtension = skinPart.GetRenderExtension (0);
        }

        public void OnSkinChanged ()
        {
            // Drops cached skin states so that the next paint loads them again.
            skinPart.ClearCache ();
            Invalidate ();
        }

        #region on mouse

        protected override void OnMouseLeave (EventArgs e)
        {
            base.OnMouseLeave (e);
            ButtonIsHot = false;
        }

        protected override void OnMouseMove (MouseEventArgs e)
        {
            base.OnMouseMove (e);
            // The setter only repaints when the hot state actually flips, so plain mouse movement
            // stays cheap.
            ButtonIsHot = btnRect.Contains (e.Location);
        }

        /// <summary>
        /// Places the button flush right inside a one-pixel inset. For example, with a 121 by 21
        /// control and ButtonWidth 17, the inset gives (1,1,119,19), Right is 120, so the result is
        /// (103,1,17,19).
        /// </summary>
        private Rectangle GetButtonRect ()
        {
            Rectangle rt = new Rectangle (0, 0, Width, Height);
            rt.Inflate (-1, -1);
            rt.X = rt.Right - ButtonWidth;
            rt.Width = ButtonWidth;
            return rt;
        }

        protected override void OnResize (EventArgs e)
        {
            base.OnResize (e);
            btnRect = GetButtonRect ();
        }

        protected override void OnMouseDown (MouseEventArgs e)
        {
            // Skips the toggle when this press just closed the popup; otherwise one click would
            // close it and immediately reopen it.
            if (!mouseClosing && e.Button == MouseButtons.Left)
                DroppedDown = !DroppedDown;

            base.OnMouseDown (e);
            mouseClosing = false;
        }

        protected override void OnMouseUp (MouseEventArgs e)
        {
            mouseClosing = false;
            base.OnMouseUp (e);
        }

        #endregion on mouse

        protected virtual void OnDropDown (EventArgs e)
        {
            // Handlers are kept in the component's Events list under a static key; this is called
            // from the popup's OnOpened.
            EventHandler handler = (EventHandler)Events[EventDropDown];
            if (handler != null)
                handler (this, e);
        }

        protected virtual void OnDropDownClosed (GDropDownClosedEventArgs e)
        {
            // This is true only for an application click whose cursor position lies inside this
            // control; closes for any other reason leave it false.
            mouseClosing = (e.CloseReason == GDropDownCloseReason.AppClicked) &&
                FullClientRectangle.Contains (PointToClient (GControl.MousePosition));

            GDropDownClosedEventHandler handler = (GDropDownClosedEventHandler)Events[EventDropDownClosed];

            if (handler != null)
                handler (this, e);
        }

        private void colorPanel_ColorChanged (object sender, EventArgs e)
        {
            // Closes the popup only if it is showing, then repaints so the swatch and name show
            // the new color.
            if (DroppedDown) DroppedDown = false;
            Invalidate ();
        }

        /// <summary>
        /// Paints the body border, then the drop-down button, then the swatch and name, then the
        /// focus rectangle. The body and the button each use a skin state when one exists,
        /// otherwise the visual-style renderer, otherwise classic drawing.
        /// </summary>
        protected override void OnPaintForeground (SkinPaintEventArgs args)
        {
            bool dropDown = DroppedDown;
            SkinItemState itemState = skinPart.LoadSkinState (Enabled, Hot, dropDown, Focused);
            if (itemState != null) {
                itemState.Draw (args.WinGraphics, ClientRectangle);
            } else if (Application.RenderWithVisualStyles) {
                ComboBoxState state;
                if (!Enabled)
                    state = ComboBoxState.Disabled;
                else if (dropDown)
                    state = ComboBoxState.Pressed;
                else if (Focused)
                    state = ComboBoxState.Hot;
                else state = ComboBoxState.Normal;
                ComboBoxRenderer.DrawBorder (args.WinGraphics, ClientRectangle, state);
            } else {
                GControlPaint.DrawBorder3D (args.WinGraphics, ClientRectangle, Border3DStyle.Sunken);
            }

            // The button icon is only looked up and drawn when a skinned button background exists.
            itemState = skinPart.LoadSkinState (SkinNamePart.BtnBackground, Enabled, ButtonIsHot, dropDown, Focused);
            if (itemState != null) {
                itemState.Draw (args.WinGraphics, btnRect);

                itemState = skinPart.LoadSkinState (SkinNamePart.BtnIcon, Enabled, ButtonIsHot, dropDown, Focused);
                if (itemState != null) {
                    // Centres the icon in the button. For example, a 17-wide button and a 9-wide
                    // icon give x = 4; a wider icon would give a negative x, which is clamped to 0
                    // so the icon aligns left. The y value is not clamped.
                    int x = (btnRect.Width - itemState.Width) / 2;
                    int y = (btnRect.Height - itemState.Height) / 2;
                    if (x < 0)
                        x = 0;
                    x += btnRect.X;
                    y += btnRect.Y;
                    itemState.Draw (args.WinGraphics, x, y, 0, SkinStretchMode.Title);
                }
            } else if (Application.RenderWithVisualStyles) {
                ComboBoxState state;
                if (!Enabled)
                    state = ComboBoxState.Disabled;
                else if (dropDown)
                    state = ComboBoxState.Pressed;
                else if (ButtonIsHot)
                    state = ComboBoxState.Hot;
                else state = ComboBoxState.Normal;
                ComboBoxRenderer.DrawDropDownButton (args.WinGraphics, btnRect, state);
            } else {
                ButtonState state;
                if (!Enabled)
                    state = ButtonState.Inactive;
                else if (dropDown)
                    state = ButtonState.Pushed;
                else
                    state = ButtonState.Normal;
                // The classic combo button is drawn one pixel shorter at the top and bottom and
                // one pixel further left than btnRect.
                Rectangle rtBtn = btnRect;
                rtBtn.Y += 1;
                rtBtn.Height -= 2;
                rtBtn.X -= 1;
                ControlPaint.DrawComboButton (args.Graphics, rtBtn, state);
            }

            // With Height 21 and a 12-pixel swatch, integer division puts the swatch at y = 4.
            Rectangle rt = new Rectangle (Padding.Left, (Height - colorSize.Height) / 2, colorSize.Width, colorSize.Height);
            SolidBrush brush = new SolidBrush (Selected);
            Pen pen = new Pen (Color.Black);
            args.Graphics.FillRectangle (brush, rt);
            args.Graphics.DrawRectangle (pen, rt.X, rt.Y, rt.Width, rt.Height);
            pen.Dispose ();
            brush.Dispose ();

            // The name fills the gap from the swatch's right edge plus Spacing up to the button.
            // For example, Padding.Left 4 and a 12-wide swatch give Right 16, so x = 18; with the
            // button at 103, the width is 85.
            rt = new Rectangle (rt.Right + Spacing, 0, btnRect.Left - (rt.Right + Spacing), Height);
            TextFormatFlags textFmt = TextFormatFlags.VerticalCenter;

            // Color.Name gives a known color's name, or a hex ARGB string for colors built from
            // component values.
            GDITextRenderer.DrawText (args.WinGraphics, Selected.Name, Font, rt, ForeColor, textFmt);

            args.NeedFixAlpha = true;

            if (Focused && ShowFocusCues)
            {
                Rectangle rectangle = ClientRectangle;
                // The focus rectangle leaves out the button area and is inset by 2 pixels.
                rectangle.Width = rectangle.Width - btnRect.Width;
                rectangle.Inflate (-2, -2);
                GControlPaint.DrawFocusRectangle (args.WinGraphics, rectangle);
            }
        }

        protected override ImeMode DefaultImeMode
        {
            get { return ImeMode.Disable; }
        }

        public override Color ForeColor
        {
            get {
                // Falls back to the system window text color unless a ForeColor was set
                // explicitly.
                if (ShouldSerializeForeColor ())
                    return base.ForeColor;
                return SystemColors.WindowText;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        public override Color BackColor
        {
            get {
                // Uses an explicit value first, then the skin part's back color, and the system
                // window color only when neither exists.
                if (ShouldSerializeBackColor ())
                    return base.BackColor;
                SkinItemPart part = skinPart.SkinPart;
                if (part != null)
                    return part.BackColor;
                return SystemColors.Window;
            }
            set
            {
                base.BackColor = value;
            }
        }

        #region properties

        [Browsable (true)]
        [Category ("DORLAVIO")]
        [Editor (typeof (DORLAVIO.Design.SkinNameTypeEditor), typeof (System.Drawing.Design.UITypeEditor))]
        [DefaultValue (DefaultSkin)]
        [Description ("贴图皮肤")]
        public string SkinName
        {
            get { return skinPart.SkinName; }
            set
            {
                // Invalidate repaints with the new skin.
                skinPart.SkinName = value;
                Invalidate ();
            }
        }

        [Browsable (false)]
        public bool ButtonIsHot
        {
            get { return btnIsHot; }
            private set {
                if (btnIsHot != value) {
                    btnIsHot = value;
                    // Only the button area is repainted, since only the button depends on hover.
                    Invalidate (btnRect);
                }
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [Description ("文字和图标的间隔区域")]
        [DefaultValue (2)]
        public int Spacing
        {
            get { return spacing; }
            set
            {
                spacing = value;
                Invalidate ();
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (20)]
        [Description ("按钮默认宽度")]
        public int ButtonWidth
        {
            get { return buttonWidth; }
            set
            {
                buttonWidth = value;
                // Recomputes the button area immediately so that hit testing matches the new width
                // before the next resize.
                btnRect = GetButtonRect ();
                Invalidate ();
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (typeof (Color), "Transparent")]
        [Description ("置空色")]
        public Color None
        {
            // This property and the following color and visibility properties keep no state in the
            // picker; they read and write the palette panel.
            get { return colorPanel.None; }
            set { colorPanel.None = value; }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (typeof (Color), "Black")]
        [Description ("默认色")]
        public Color Default
        {
            get { return colorPanel.Default; }
            set { colorPanel.Default = value; }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (typeof (Color), "White")]
        [Description ("如果选择色为 Custom类型，禁止修改")]
        public Color Custom
        {
            get { return colorPanel.Custom; }
            set { colorPanel.Custom = value; }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (typeof (Color), "Black")]
        [Description ("选择色")]
        public Color Selected
        {
            get { return colorPanel.Selected; }
            set { colorPanel.Selected = value; }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (true)]
        [Description ("是否显示空颜色选项")]
        public bool IsShowNone
        {
            get { return colorPanel.IsShowNone; }
            set {
                colorPanel.IsShowNone = value;
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (true)]
        [Description ("是否显示默认颜色选项")]
        public bool IsShowDefault
        {
            get { return colorPanel.IsShowDefault; }
            set {
                colorPanel.IsShowDefault = value;
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (true)]
        [Description ("是否显示系统颜色面板")]
        public bool IsShowSys
        {
            get { return colorPanel.IsShowSys; }
            set {
                colorPanel.IsShowSys = value;
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (true)]
        [Description ("是否显示自定义颜色选项")]
        public bool IsShowCustom
        {
            get { return colorPanel.IsShowCustom; }
            set {
                colorPanel.IsShowCustom = value;
            }
        }

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [DefaultValue (true)]
        [Description ("是否显示颜色名称提示")]
        public bool IsShowColorHint
        {
            get { return colorPanel.IsShowColorHint; }
            set {
                colorPanel.IsShowColorHint = value;
            }
        }

        [Browsable (false)]
        public GColorPalettePanel ColorPanel
        {
            get { return colorPanel; }
        }

        [Browsable (false)]
        public bool DroppedDown
        {
            // False both before the popup is first created and while it is hidden.
            get { return popupWnd != null && popupWnd.Visible; }
            private set {
                // The setter is private; false is set only from OnMouseDown or
                // colorPanel_ColorChanged, and only while the popup is showing, so popupWnd is
                // never null on that path.
                if (value) {
                    if (popupWnd == null)
                        popupWnd = new PopupWindow (this);

                    // The font and opacity are copied on every opening, so changes made while the
                    // popup was closed take effect.
                    colorPanel.Font = Font;
                    popupWnd.Opacity = Opacity;
                    // Opens directly below the control, in screen coordinates, as the control's
                    // drop-down: it gives the focus back to the control when it closes.
                    popupWnd.Show (this, PointToScreen (new Point (0, Height)));
                } else
                    popupWnd.Hide ();
            }
        }
        #endregion properties

        #region events

        /// <summary>
        /// These are the lookup keys for the DropDown and DropDownClosed handlers in the Events
        /// list.
        /// </summary>
        private static readonly object EventDropDown = new object ();
        private static readonly object EventDropDownClosed = new object ();

        [Category ("DORLAVIO")]
        [Browsable (true)]
        [Description ("下拉事件")]
        public event EventHandler DropDown
        {
            add { Events.AddHandler (EventDropDown, value); }
            remove { Events.RemoveHandler (EventDropDown, value); }
        }

        [Category ("DORLAVIO")]
        [Description ("下拉关闭事件")]
        public event GDropDownClosedEventHandler DropDownClosed
        {
            add { Events.AddHandler (EventDropDownClosed, value); }
            remove { Events.RemoveHandler (EventDropDownClosed, value); }
        }

        [Category ("DORLAVIO")]
        [Description ("选择颜色改变事件")]
        public event EventHandler ColorChanged
        {
            // Handlers attach to the panel's own event; the picker stores none of them.
            add { colorPanel.ColorChanged += value; }
            remove { colorPanel.ColorChanged -= value; }
        }

        #region hide base props and event

        /// <summary>
        /// Hides Text from the designer and offers only a getter through this type; the control
        /// draws the color name, not Text.
        /// </summary>
        [Browsable (false)]
        public new string Text
        {
            get { return base.Text; }
        }

        [Browsable (false)]
        public new RightToLeft RightToLeft
        {
            get { return base.RightToLeft; }
        }

        [Browsable (false)]
        public new event EventHandler TextChanged
        {
            add { base.TextChanged += value; }
            remove { base.TextChanged -= value; }
        }
        #endregion hide base props and event

        #endregion events

        /// <summary>
        /// The drop-down form that hosts the owner's palette panel and forwards its opened and
        /// closed notifications to the owner.
        /// </summary>
        private class PopupWindow : GDropDownForm
        {
            private GColorPicker owner;

            public PopupWindow (GColorPicker pOwner)
            {
                owner = pOwner;

                // ShowAlways makes tooltips appear even when the popup form is not the active
                // window.
                ToolTip.ShowAlways = true;
                ToolTip.Active = true;

                // The same panel instance is hosted for the popup's whole lifetime.
                GControls.Add (owner.colorPanel);
                Padding = new Padding (1, 1, 1, 1);
            }

            protected override void OnOpened (EventArgs e)
            {
                base.OnOpened (e);

                owner.OnDropDown (e);
            }

            protected override void OnClosed (GDropDownClosedEventArgs e)
            {
                base.OnClosed (e);

                // The base close runs first, then the owner is told; that call is where
                // mouseClosing gets set.
                owner.OnDropDownClosed (e);
            }
        }
    }
}
