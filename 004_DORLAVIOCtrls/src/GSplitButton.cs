/*
 * Provides a button control derived from GButton whose client area is divided into a main area and
 * a drop-down strip. Mouse handlers recompute both rectangles from SplitStyle and
 * DropDownButtonWidth, update a per-area SplitButtonState, then invalidate. A press in the strip
 * goes through OnButtonMouseDown, which opens DropDownMenu below the control. For SplitRight,
 * painting and background loading fall back to GButton; other styles read skin part 0 for the main
 * area, and parts 1 and 2 for the strip highlight and arrow. The mouseClosing flag, set when the
 * menu closes and cleared after the next mouse-down, stops a click on the button from reopening
 * the menu it just closed.
 */
namespace DORLAVIO.Ctrls
{
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using DORLAVIO.Engine;
using DORLAVIO.Forms;

// Summary:
//     Specifies whether the button main area and the drop-down button are stacked
//     horizontally or vertically.
public enum SplitButtonStyle {
    /// <summary>
    /// SplitRight is the field default, and it is the only value for which DrawSystemButton,
    /// LoadBackgroundSkin and OnPaintForeground hand over to the base GButton.
    /// </summary>
    SplitRight = 0,
    SplitBottom,
    SplitLeft,
    SplitTop
}
// Summary:
//     Represents a button with a separate drop-down button area.
public class GSplitButton : GButton {
    //
    // Default-Style
    //
    public new const string DefaultSkin = "SplitButton";

    // Summary:
    //     Initializes a new instance of the GSplitButton class.
    public GSplitButton() {
        // The SplitButton skin must supply part 0 for the main area and parts 1 and 2 for the
        // strip highlight and arrow, which LoadBackgroundSkin and PaintDropDownButton read for the
        // non-SplitRight styles.
        this.backgroundPart.SkinName = GSplitButton.DefaultSkin;
    }

    //
    // Private methods
    //

    private void UpdateDropDownState(Point mousePos) {
        // The hover flag is recorded before the Enabled check, so it stays current even while the
        // control is disabled. When the pointer is outside the strip and SeparateStyle is false,
        // the strip turns Hot if the control is Hot; otherwise it keeps whatever state it already
        // had.
        this.mouseInDropDownButton = this.DropDownButtonRectangle.Contains(mousePos);
        if(!this.Enabled) {
            this.dropDownState = SplitButtonState.Disabled;
            return;
        }

        if(this.mouseInDropDownButton) {
            if(this.Pressed)
                this.dropDownState = SplitButtonState.Pressed;
            else if(this.Hot)
                this.dropDownState = SplitButtonState.Hot;
            else
                this.dropDownState = SplitButtonState.Normal;
        } else if(this.SeparateStyle)
            this.dropDownState = SplitButtonState.Normal;
        else if(this.Hot)
            this.dropDownState = SplitButtonState.Hot;
    }

    /// <summary>
    /// Mirrors UpdateDropDownState for the main area and uses the same precedence: Disabled, then
    /// Pressed/Hot/Normal under the pointer, then SeparateStyle, then Hot.
    /// </summary>
    private void UpdateSplitButtonState(Point mousePos) {
        this.mouseInMainButton = this.MainButtonRectangle.Contains(mousePos);
        if(!this.Enabled) {
            this.mainButtonState = SplitButtonState.Disabled;
            return;
        }

        if(this.mouseInMainButton) {
            if(this.Pressed)
                this.mainButtonState = SplitButtonState.Pressed;
            else if(this.Hot)
                this.mainButtonState = SplitButtonState.Hot;
            else
                this.mainButtonState = SplitButtonState.Normal;
        } else if(this.SeparateStyle)
            this.mainButtonState = SplitButtonState.Normal;
        else if(this.Hot)
            this.mainButtonState = SplitButtonState.Hot;
    }

    //
    // Input event handlers
    //

    protected override void OnMouseDown(MouseEventArgs e) {
        // Base handling runs first, so the state recomputation that follows reads the Pressed and
        // Hot values it leaves behind.
        base.OnMouseDown(e);
        this.UpdateSplitButtonState(e.Location);
        this.UpdateDropDownState(e.Location);
        this.Invalidate();

        // Only a press inside the strip reaches the menu logic. mouseClosing is cleared
        // afterwards, so it affects only the first press after the menu closes.
        if(this.DropDownButtonRectangle.Contains(e.Location))
            this.OnButtonMouseDown(e);
        this.mouseClosing = false;
    }

    protected override void OnMouseMove(MouseEventArgs e) {
        base.OnMouseMove(e);
        this.UpdateSplitButtonState(e.Location);
        this.UpdateDropDownState(e.Location);
        this.Invalidate();
    }

    protected override void OnMouseUp(MouseEventArgs e) {
        // Both area states are refreshed before base handling runs.
        this.mouseClosing = false;
        this.UpdateSplitButtonState(e.Location);
        this.UpdateDropDownState(e.Location);
        this.Invalidate();
        // A release outside the main area clears Pressed before base.OnMouseUp, so base handling
        // does not see the button as still pressed.
        if(!this.mouseInMainButton)
            this.Pressed = false;

        base.OnMouseUp(e);
        if(this.DropDownButtonRectangle.Contains(e.Location)) {
            // The DoubleClicked control state decides between ButtonDoubleClick and ButtonClick.
            // ButtonMouseUp is raised after either one, and only for releases inside the strip.
            if(this.GetState(GControl.GControlStates.DoubleClicked))
                this.OnButtonDoubleClick(e);
            else
                this.OnButtonClick(e);
            this.OnButtonMouseUp(e);
        }
    }

    protected override void OnMouseLeave(EventArgs e) {
        base.OnMouseLeave(e);
        // The fields are written directly instead of through the state setters, so these
        // assignments do not trigger their own Invalidate.
        this.mouseInDropDownButton = false;
        this.mouseInMainButton = false;
        this.mainButtonState = SplitButtonState.Normal;
        this.dropDownState = SplitButtonState.Normal;
    }

    //
    // Rendering
    //

    protected override void DrawSystemButton(SkinPaintEventArgs e, Rectangle clientRect) {
        // Non-SplitRight styles draw the two areas separately with the toolbar split-button
        // renderers, each using its own area state.
        if(this.splitStyle != SplitButtonStyle.SplitRight) {
            SplitButtonRenderer.DrawButton(e.WinGraphics, this.MainButtonRectangle, this.MainButtonState);
            SplitButtonDropDownRenderer.DrawButton(e.WinGraphics, this.DropDownButtonRectangle, this.DropDownButtonState);
        } else base.DrawSystemButton(e, clientRect);
    }

    /// <summary>
    /// The strip state is downgraded when the skin part has too few states. With 4 states,
    /// HotChecked (5) becomes Checked (6), which also exceeds 4 and becomes Pressed (3), loading
    /// index 2. With 5 states, HotChecked stays and loads index 4. The highlight comes from part 1
    /// and the arrow from part 2.
    /// </summary>
    private void PaintDropDownButton(SkinPaintEventArgs e, Rectangle rect) {
        // Output "Highlighted" skin part
        SplitButtonState state = this.DropDownButtonState;
        SplitButtonState skinState = state;
        int skinStates = this.backgroundPart.GetStateCount(1);
        if(skinState == SplitButtonState.HotChecked && (int) skinState > skinStates)
            skinState = SplitButtonState.Checked;
        if(skinState == SplitButtonState.Checked && (int) skinState > skinStates)
            skinState = SplitButtonState.Pressed;
        SkinItemState skin = this.backgroundPart.LoadSkinState(1, (int) skinState - 1, true);
        if(skin != null) {
            // Draw highlight
            byte alpha = (byte) (this.mouseInDropDownButton ? 255 : 127);
            skin.Draw(e.WinGraphics, rect, alpha);

            // Draw arrow
            skinState = state;
            skinStates = this.backgroundPart.GetStateCount(2);
            if(skinState == SplitButtonState.HotChecked && (int) skinState > skinStates)
                skinState = SplitButtonState.Checked;
            if(skinState == SplitButtonState.Checked && (int) skinState > skinStates)
                skinState = SplitButtonState.Pressed;
            skin = this.backgroundPart.LoadSkinState(2, (int) skinState - 1, true);
            if(skin != null) {
                Rectangle newRect = rect;
                // When pressed, the arrow rectangle is shifted by PressOffset and then clipped
                // back to rect, so it never spills outside the strip.
                if(state == SplitButtonState.Pressed) {
                    newRect.Offset(PressOffset);
                    newRect.Intersect(rect);
                }
                skin.Draw(e.WinGraphics, newRect, 0, SkinStretchMode.Default, true, true);
            } else {
                // Fallback gray arrow
                Point ptPos = new Point(
                    rect.Left + (rect.Width - 8 - 1) / 2,
                    rect.Y + (rect.Height - 4 - 1) / 2);
                // This fallback applies when part 1 loads but part 2 does not. For a 12x20 strip
                // the arrow origin is (Left+1, Y+7), and it shifts by PressOffset while pressed.
                if(state == SplitButtonState.Pressed)
                    ptPos.Offset(PressOffset);
                SkinControlPaint.DrawArrow(e.WinGraphics,
                    ArrowDirection.Down, ptPos, 4, Color.Gray);
            }
        } else {
            // When no highlight skin state loads, the whole strip is drawn by the system drop-down
            // renderer instead.
            SplitButtonDropDownRenderer.DrawButton(e.WinGraphics,
                rect, state);
        }
    }

    /// <summary>
    /// hasFocusSkin is always false for the non-SplitRight styles. The main area state goes through
    /// the same HotChecked, Checked, Pressed downgrade as the strip, but against part 0.
    /// </summary>
    internal override SkinItemState LoadBackgroundSkin(out bool hasFocusSkin) {
        if(this.splitStyle != SplitButtonStyle.SplitRight) {
            hasFocusSkin = false;
            // Select State
            SplitButtonState state = this.MainButtonState;
            int skinStates = this.backgroundPart.GetStateCount(0);
            if(state == SplitButtonState.HotChecked && (int) state > skinStates)
                state = SplitButtonState.Checked;
            if(state == SplitButtonState.Checked && (int) state > skinStates)
                state = SplitButtonState.Pressed;
            // Load Skin
            return this.backgroundPart.LoadSkinState(0, (int) state - 1, true);
        }
        return base.LoadBackgroundSkin(out hasFocusSkin);
    }

    // Summary:
    //     Paints the foreground layer.
    // Parameters:
    //   e:
    //     A SkinPaintEventArgs parameter containing information about the painting
    //     request.
    protected override void OnPaintForeground(SkinPaintEventArgs e) {
        // The main button is painted across the whole client area, at alpha 255 while the pointer
        // is over the main area and 127 otherwise. The strip is painted afterwards, so it lies on
        // top.
        if(this.splitStyle != SplitButtonStyle.SplitRight) {
            // Paint Internal Button
            this.PaintButton(e, this.ClientRectangle, (byte) (this.mouseInMainButton ? 255 : 127), this.MainButtonState == SplitButtonState.Pressed);

            // Paint Drop-Down Button
            this.PaintDropDownButton(e, this.DropDownButtonRectangle);
        } else base.OnPaintForeground(e);
    }

    //
    // Notify events
    //

    private static readonly object EventButtonClick = new object();
    /// <summary>
    /// These static objects serve only as identity keys into the Events handler list, one per
    /// custom event.
    /// </summary>
    private static readonly object EventButtonDoubleClick = new object();
    private static readonly object EventButtonMouseDown = new object();
    private static readonly object EventButtonMouseUp = new object();

    /// <summary>
    /// Looks up the handler chain under its key and invokes it if any handler is attached.
    /// </summary>
    protected virtual void OnButtonClick(EventArgs e) {
        EventHandler h = (EventHandler) this.Events[GSplitButton.EventButtonClick];
        if(h != null)
            h(this, e);
    }

    protected virtual void OnButtonDoubleClick(EventArgs e) {
        EventHandler h = (EventHandler) this.Events[GSplitButton.EventButtonDoubleClick];
        if(h != null)
            h(this, e);
    }

    /// <summary>
    /// Only a left press with mouseClosing false toggles the menu. A visible menu is closed with
    /// AppClicked; a hidden one is shown at the control's bottom-left corner in screen coordinates.
    /// ButtonMouseDown handlers run whether or not the menu changed.
    /// </summary>
    protected virtual void OnButtonMouseDown(MouseEventArgs e) {
        // Open Drop-Down menu
        if(!this.mouseClosing && e.Button == MouseButtons.Left) {
            ContextMenuStrip contextMenu = this.DropDownMenu;
            if(contextMenu != null) {
                if(!contextMenu.Visible) {
                    // Set drop-down position
                    if(this.GroupIndex == 0)
                        this.Checked = true;
                    // OwnerItem is cleared before showing, so the menu is not tied to any tool
                    // strip item.
                    contextMenu.OwnerItem = null;
                    // Transparency is enabled on the menu when the top container is a transparency
                    // form.
                    if(this.TopContainer != null && this.TopContainer.IsTransparencyForm)
                        contextMenu.AllowTransparency = true;
                    // Each show adds one Closed handler and OnDropDownMenuClosed removes it, so
                    // handlers do not pile up across repeated opens.
                    contextMenu.Closed += new ToolStripDropDownClosedEventHandler(this.OnDropDownMenuClosed);
                    contextMenu.Show(this.PointToScreen(new Point(0, this.Height)));
                } else contextMenu.Close(ToolStripDropDownCloseReason.AppClicked);
            }
        }

        MouseEventHandler h = (MouseEventHandler) this.Events[GSplitButton.EventButtonMouseDown];
        if(h != null)
            h(this, e);
    }

    /// <summary>
    /// Unchecks the button when GroupIndex is 0, matching the check set when the menu opened.
    /// </summary>
    private void OnDropDownMenuClosed(object sender, ToolStripDropDownClosedEventArgs e) {
        if(this.GroupIndex == 0)
            this.Checked = false;

        // Removing a freshly created delegate works because delegate equality compares target and
        // method.
        ContextMenuStrip contextMenu = sender as ContextMenuStrip;
        if(contextMenu != null)
            contextMenu.Closed -= new ToolStripDropDownClosedEventHandler(this.OnDropDownMenuClosed);

        // Clean-Up
        this.mouseClosing = e.CloseReason == ToolStripDropDownCloseReason.AppClicked
            && this.ClientRectangle.Contains(this.PointToClient(MousePosition));
    }

    /// <summary>
    /// Raises ButtonMouseUp handlers; OnMouseUp calls it only for releases inside the strip.
    /// </summary>
    protected virtual void OnButtonMouseUp(MouseEventArgs e) {
        MouseEventHandler h = (MouseEventHandler) this.Events[GSplitButton.EventButtonMouseUp];
        if(h != null)
            h(this, e);
    }

    //
    // Events
    //

    [Category("Action")]
    public event EventHandler ButtonClick {
        // Handlers are stored in the shared Events list under the static key rather than in a
        // delegate field.
        add {
            this.Events.AddHandler(GSplitButton.EventButtonClick, value);
        }
        remove {
            this.Events.RemoveHandler(GSplitButton.EventButtonClick, value);
        }
    }

    [Category("Action")]
    public event EventHandler ButtonDoubleClick {
        add {
            this.Events.AddHandler(GSplitButton.EventButtonDoubleClick, value);
        }
        remove {
            this.Events.RemoveHandler(GSplitButton.EventButtonDoubleClick, value);
        }
    }

    [Category("Mouse")]
    public event MouseEventHandler ButtonMouseDown {
        add {
            this.Events.AddHandler(GSplitButton.EventButtonMouseDown, value);
        }
        remove {
            this.Events.RemoveHandler(GSplitButton.EventButtonMouseDown, value);
        }
    }

    [Category("Mouse")]
    public event MouseEventHandler ButtonMouseUp {
        add {
            this.Events.AddHandler(GSplitButton.EventButtonMouseUp, value);
        }
        remove {
            this.Events.RemoveHandler(GSplitButton.EventButtonMouseUp, value);
        }
    }

    //
    // Private fields
    //

    private bool mouseInDropDownButton = false;
    /// <summary>
    /// Hover flags and area states are rewritten by every mouse event through the Update methods.
    /// </summary>
    private bool mouseInMainButton = false;
    /// <summary>
    /// Set by OnDropDownMenuClosed only when the menu closed from an app click while the pointer
    /// was over this control.
    /// </summary>
    private bool mouseClosing = false;
    private bool separateStyle = false;
    private SplitButtonStyle splitStyle = SplitButtonStyle.SplitRight;
    private SplitButtonState mainButtonState = SplitButtonState.Normal;
    private SplitButtonState dropDownState = SplitButtonState.Normal;
    /// <summary>
    /// Thickness of the strip in pixels. It is a width for SplitLeft and SplitRight and a height
    /// for SplitTop and SplitBottom.
    /// </summary>
    private int buttonWidth = 12;

    //
    // Public properties
    //

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public SplitButtonState DropDownButtonState {
        // Disabled overrides everything. When the control is Checked, the strip reports HotChecked
        // or Checked depending on the whole control's Hot flag, ignoring the tracked field.
        get {
            SplitButtonState state = this.dropDownState;
            if(!this.Enabled)
                state = SplitButtonState.Disabled;
            else if(this.Checked) {
                if(this.Hot)
                    state = SplitButtonState.HotChecked;
                else
                    state = SplitButtonState.Checked;
            }
            return state;
        }
        protected set {
            if(value != this.dropDownState) {
                this.dropDownState = value;
                this.Invalidate();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public SplitButtonState MainButtonState {
        // Unlike the strip, the main area never reports Checked or HotChecked; only Disabled
        // overrides the tracked field.
        get {
            if(!this.Enabled)
                return SplitButtonState.Disabled;
            return this.mainButtonState;
        }
        protected set {
            if(value != this.mainButtonState) {
                this.mainButtonState = value;
                this.Invalidate();
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Rectangle MainButtonRectangle {
        // Splits the client area by SplitStyle. For a 100x24 client area with width 12 and
        // SplitRight, main is (0,0,88,24) and the strip is (88,0,12,24).
        get {
            Rectangle bounds = this.ClientRectangle;
            switch(this.splitStyle) {
                case SplitButtonStyle.SplitLeft:
                    return new Rectangle(bounds.X + this.buttonWidth, bounds.Y, bounds.Width - this.buttonWidth, bounds.Height);
                case SplitButtonStyle.SplitRight:
                    return new Rectangle(bounds.X, bounds.Y, bounds.Right - this.buttonWidth, bounds.Height);
                case SplitButtonStyle.SplitBottom:
                    return new Rectangle(bounds.X, bounds.Y, bounds.Width, bounds.Height - this.buttonWidth);
                case SplitButtonStyle.SplitTop:
                    return new Rectangle(bounds.X, bounds.Y + this.buttonWidth, bounds.Width, bounds.Height - this.buttonWidth);
                default:
                    // An undefined style makes the whole client area the main button, and
                    // DropDownButtonRectangle returns Rectangle.Empty.
                    return bounds;
            }
        }
    }

    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public Rectangle DropDownButtonRectangle {
        get {
            Rectangle bounds = this.ClientRectangle;
            switch(this.splitStyle) {
                case SplitButtonStyle.SplitLeft:
                    return new Rectangle(bounds.X, bounds.Y, this.buttonWidth, bounds.Height);
                case SplitButtonStyle.SplitRight:
                    return new Rectangle(bounds.Right - this.buttonWidth, bounds.Y, this.buttonWidth, bounds.Height);
                case SplitButtonStyle.SplitBottom:
                    return new Rectangle(bounds.X, bounds.Bottom - this.buttonWidth, bounds.Width, this.buttonWidth);
                case SplitButtonStyle.SplitTop:
                    return new Rectangle(bounds.X, bounds.Y, bounds.Width, this.buttonWidth);
                default:
                    return Rectangle.Empty;
            }
        }
    }

    /// <summary>
    /// When true, the area not under the pointer returns to Normal instead of following the
    /// control's Hot state.
    /// </summary>
    [DefaultValue(false)]
    [Category("Behavior")]
    public bool SeparateStyle {
        get {
            return this.separateStyle;
        }
        set {
            if(value != this.separateStyle) {
                this.separateStyle = value;
                this.Invalidate();
            }
        }
    }

    [DefaultValue(12)]
    [Category("Layout")]
    public int DropDownButtonWidth {
        get {
            return this.buttonWidth;
        }
        set {
            if(value != this.buttonWidth) {
                this.buttonWidth = value;
                this.Invalidate();
            }
        }
    }

    [DefaultValue(SplitButtonStyle.SplitRight)]
    [Category("Layout")]
    public SplitButtonStyle SplitStyle {
        get {
            return this.splitStyle;
        }
        set {
            if(value != this.splitStyle) {
                this.splitStyle = value;
                this.Invalidate();
            }
        }
    }

    //
    // Additional drop-down button props
    //

    private static readonly int PropDropDownMenu = GPropertyStore.CreateKey();

    [DefaultValue(null)]
    [Category("Behavior")]
    public ContextMenuStrip DropDownMenu {
        get {
            // Returns null when no menu has been stored.
            return (ContextMenuStrip)this.Properties.GetObject(GSplitButton.PropDropDownMenu);
        }
        set {
            // The Disposed subscription moves from the old menu to the new one. Disposing the
            // assigned menu then calls DetachDropDownMenu, which clears this property.
            ContextMenuStrip menu = this.DropDownMenu;
            if(value != menu) {
                EventHandler handler = new EventHandler(this.DetachDropDownMenu);
                if(menu != null)
                    menu.Disposed -= handler;
                this.Properties.SetObject(GSplitButton.PropDropDownMenu, value);
                if(value != null)
                    value.Disposed += handler;
            }
        }
    }

    /// <summary>
    /// Going through the setter also unsubscribes from the disposed menu.
    /// </summary>
    private void DetachDropDownMenu(object sender, EventArgs e) {
        this.DropDownMenu = null;
    }

    //
    // Scaling
    //

    protected override void ScaleControl(SizeF factor, BoundsSpecified specified) {
        // The strip thickness scales by the horizontal factor for every SplitStyle, rounded: 12 at
        // 1.25 gives 15. A zero or negative width is left unscaled.
        base.ScaleControl(factor, specified);
        if(this.buttonWidth > 0)
            this.DropDownButtonWidth = (int) Math.Round(this.buttonWidth * factor.Width);
    }
}

#region GS Button Renderers

/// <summary>
/// Values start at 1, so value - 1 is the zero-based skin state index, and the raw integer is also
/// passed as the visual-style state. The downgrade logic relies on HotChecked and Checked being the
/// two highest values.
/// </summary>
public enum SplitButtonState {
    Normal = 1,
    Hot,
    Pressed,
    Disabled,
    HotChecked,
    Checked
}

/// <summary>
/// Draws the toolbar split-button element when visual styles apply, and otherwise draws a classic
/// button through GControlPaint.
/// </summary>
public static class SplitButtonRenderer {
    // Fields
    private static readonly VisualStyleElement ButtonElement = VisualStyleElement.ToolBar.SplitButton.Normal;
    private static bool renderMatchingApplicationState = true;
    /// <summary>
    /// Each thread lazily creates its own renderer on first draw and reuses it by resetting its
    /// parameters.
    /// </summary>
    [ThreadStatic]
    private static VisualStyleRenderer visualStyleRenderer;

    /// <summary>
    /// Only Pressed and Disabled have classic equivalents; Normal, Hot, Checked and HotChecked all
    /// draw as Normal.
    /// </summary>
    internal static ButtonState ConvertToButtonState(SplitButtonState state) {
        switch(state) {
            case SplitButtonState.Pressed:
                return ButtonState.Pushed;
            case SplitButtonState.Disabled:
                return ButtonState.Inactive;
        }
        return ButtonState.Normal;
    }

    public static void DrawButton(IDeviceContext dc, Rectangle bounds, SplitButtonState state) {
        if(RenderWithVisualStyles) {
            // The SplitButtonState integer is used directly as the visual-style state id.
            InitializeRenderer((int) state);
            visualStyleRenderer.DrawBackground(dc, bounds);
        } else {
            GControlPaint.DrawButton(dc, bounds, ConvertToButtonState(state));
        }
    }

    private static void InitializeRenderer(int state) {
        if(visualStyleRenderer == null) {
            visualStyleRenderer = new VisualStyleRenderer(ButtonElement.ClassName, ButtonElement.Part, state);
        } else {
            visualStyleRenderer.SetParameters(ButtonElement.ClassName, ButtonElement.Part, state);
        }
    }

    // Properties
    public static bool RenderMatchingApplicationState {
        get {
            return renderMatchingApplicationState;
        }
        set {
            renderMatchingApplicationState = value;
        }
    }

    private static bool RenderWithVisualStyles {
        get {
            // Turning RenderMatchingApplicationState off forces visual styles even when the
            // application has not enabled them.
            return (!renderMatchingApplicationState || Application.RenderWithVisualStyles);
        }
    }
}
/// <summary>
/// Same pattern as SplitButtonRenderer, but for the toolbar drop-down element. The classic path
/// adds a grey arrow, which it places at (2,8) for a 12x20 strip at the origin.
/// </summary>
public static class SplitButtonDropDownRenderer {
    // Fields
    private static readonly VisualStyleElement ButtonElement = VisualStyleElement.ToolBar.SplitButtonDropDown.Normal;
    private static bool renderMatchingApplicationState = true;
    [ThreadStatic]
    private static VisualStyleRenderer visualStyleRenderer;

    /// <summary>
    /// Maps states the same way as SplitButtonRenderer.ConvertToButtonState.
    /// </summary>
    internal static ButtonState ConvertToButtonState(SplitButtonState state) {
        switch(state) {
            case SplitButtonState.Pressed:
                return ButtonState.Pushed;
            case SplitButtonState.Disabled:
                return ButtonState.Inactive;
        }
        return ButtonState.Normal;
    }

    public static void DrawButton(IDeviceContext dc, Rectangle bounds, SplitButtonState state) {
        if(RenderWithVisualStyles) {
            // Shares nothing with SplitButtonRenderer: this class keeps its own thread-static
            // renderer and setting.
            InitializeRenderer((int) state);
            visualStyleRenderer.DrawBackground(dc, bounds);
        } else {
            GControlPaint.DrawButton(dc, bounds, ConvertToButtonState(state));
            SkinControlPaint.DrawArrow(dc, ArrowDirection.Down,
                new Point(bounds.Left + (bounds.Width - 8) / 2, bounds.Y + bounds.Height / 2 - 2),
                4, Color.Gray);
        }
    }

    private static void InitializeRenderer(int state) {
        if(visualStyleRenderer == null) {
            visualStyleRenderer = new VisualStyleRenderer(ButtonElement.ClassName, ButtonElement.Part, state);
        } else {
            visualStyleRenderer.SetParameters(ButtonElement.ClassName, ButtonElement.Part, state);
        }
    }

    // Properties
    public static bool RenderMatchingApplicationState {
        get {
            return renderMatchingApplicationState;
        }
        set {
            renderMatchingApplicationState = value;
        }
    }

    private static bool RenderWithVisualStyles {
        get {
            // Same rule as SplitButtonRenderer, controlled separately by this class's own
            // RenderMatchingApplicationState.
            return (!renderMatchingApplicationState || Application.RenderWithVisualStyles);
        }
    }
}

#endregion
}
