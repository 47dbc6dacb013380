/*
 * Paints combo box pieces through one per-thread VisualStyleRenderer that each drawing method
 * re-targets before use. Each public method picks a theme element, takes its ClassName and Part,
 * and passes the ComboBoxState value cast to int as the state, creating the renderer on the first
 * call in a thread and calling SetParameters on later calls. The COMBOBOX border, read-only
 * button, cue banner and left/right drop-down parts are drawn only when SkinUtils.IsVistaOrUp and
 * visual styles are both on; the border and the two drop-down variants fall back to text box and
 * standard drop-down button drawing otherwise. Text drawing runs through a chain of DrawTextBox
 * overloads that ends in the one taking both text bounds and flags.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DORLAVIO.Forms;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls {
  /// <summary>
  /// <para>Defines client area renderer for Vista-style, flat-look ComboBox.</para>
  /// <para>There is no capability in sight to create themed-control renderer for
  /// arbitrary custom controls, - which is a bad stuff, because no renderer;
  /// hence all, thus maintainig graphics design by hands - is a very tedious task</para>
  /// </summary>
  public sealed class ComboBoxRenderer {
    /// <summary>
    /// Private constructor keeps the class from being instantiated; every member is static.
    /// </summary>
    private ComboBoxRenderer() {
    }

    // Vista\Theming
    private static readonly VisualStyleElement ComboBoxElement = VisualStyleElement.ComboBox.DropDownButton.Normal;
    /// <summary>
    /// Only ClassName and Part of these elements are used; the state comes from the caller's
    /// ComboBoxState or a fixed 1, so choosing the Normal element here does not limit which state
    /// gets drawn.
    /// </summary>
    private static readonly VisualStyleElement TextBoxElement = VisualStyleElement.TextBox.TextEdit.Normal;
    /// <summary>
    /// Reading these ComboBoxBorderElement properties during this type's static initialization
    /// triggers their lazy creation there.
    /// </summary>
    private static readonly VisualStyleElement BorderElement = ComboBoxBorderElement.Border.Normal;
    private static readonly VisualStyleElement DropDownButtonLeftElement = ComboBoxBorderElement.DropDownButtonLeft.Normal;
    private static readonly VisualStyleElement DropDownButtonRightElement = ComboBoxBorderElement.DropDownButtonRight.Normal;
    private static readonly VisualStyleElement CueBannerElement = ComboBoxBorderElement.CueBanner.Normal;
    private static readonly VisualStyleElement ReadOnlyButtonElement = ComboBoxBorderElement.ReadOnlyButton.Normal;

    /// <summary>
    /// ThreadStatic gives each thread its own slot; the initializer runs only once, so other
    /// threads also start with null, which is why every method tests for null before use.
    /// </summary>
    [ThreadStatic]
    private static VisualStyleRenderer visualStyleRenderer = null;

    /// <summary>
    /// Draws with whatever class, part and state were last set on the renderer; the state argument
    /// is ignored, so the caller must create or re-target the renderer first, as the DrawTextBox
    /// variants do.
    /// </summary>
    private static void DrawBackground(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      visualStyleRenderer.DrawBackground(g, bounds);
    }

    /// <summary>
    /// Returns the area inside the COMBOBOX border part, always with state 1; unlike DrawBorder it
    /// checks only RenderWithVisualStyles, and without visual styles it asks TextBoxRenderer
    /// instead.
    /// </summary>
    public static Rectangle GetBackgroundContentRectangle(IDeviceContext dc, Rectangle bounds) {
      if (Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          // Creating or re-targeting here leaves the shared renderer on the border part, so the
          // next drawing call must set its own parameters, which each public method does.
          visualStyleRenderer = new VisualStyleRenderer(BorderElement.ClassName, BorderElement.Part, 1);
        }
        else {
          visualStyleRenderer.SetParameters(BorderElement.ClassName, BorderElement.Part, 1);
        }
        return visualStyleRenderer.GetBackgroundContentRectangle(dc, bounds);
      }
      else
        return TextBoxRenderer.GetBackgroundContentRectangle(dc, bounds);
    }

    public static void DrawBorder(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      // Both conditions are needed for the COMBOBOX border part; otherwise the text box frame is
      // drawn in the same bounds and state.
      if (SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          // The enum value is the theme state number, for example ComboBoxState.Hot casts to 2 and
          // Disabled to 4.
          visualStyleRenderer = new VisualStyleRenderer(BorderElement.ClassName, BorderElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(BorderElement.ClassName, BorderElement.Part, (int)state);
        }
        visualStyleRenderer.DrawBackground(g, bounds);
      }
      else
        // Take as-is on XP;
        DrawTextBox(g, bounds, state);
    }

    /// <summary>
    /// Draws nothing when the Vista check or visual styles fail; there is no fallback for this
    /// part.
    /// </summary>
    public static void DrawReadOnlyButton(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      if (SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(ReadOnlyButtonElement.ClassName, ReadOnlyButtonElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(ReadOnlyButtonElement.ClassName, ReadOnlyButtonElement.Part, (int)state);
        }
        visualStyleRenderer.DrawBackground(g, bounds);
      }
    }

    /// <summary>
    /// Like DrawReadOnlyButton, paints the cue banner part only under the Vista and visual style
    /// checks and otherwise nothing.
    /// </summary>
    public static void DrawCueBanner(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      if (SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(CueBannerElement.ClassName, CueBannerElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(CueBannerElement.ClassName, CueBannerElement.Part, (int)state);
        }
        visualStyleRenderer.DrawBackground(g, bounds);
      }
    }

    /// <summary>
    /// Uses the standard ComboBox drop-down button element with no Vista check; it also serves as
    /// the fallback for the left and right variants, and draws nothing without visual styles.
    /// </summary>
    public static void DrawDropDownButton(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      if (Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(ComboBoxElement.ClassName, ComboBoxElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(ComboBoxElement.ClassName, ComboBoxElement.Part, (int)state);
        }
        visualStyleRenderer.DrawBackground(g, bounds);
      }
    }

    /// <summary>
    /// Draws the COMBOBOX part-7 element; when the Vista path is off it draws the standard
    /// drop-down button in the same bounds and state.
    /// </summary>
    public static void DrawDropDownButtonLeft(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      if (SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(DropDownButtonLeftElement.ClassName, DropDownButtonLeftElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(DropDownButtonLeftElement.ClassName, DropDownButtonLeftElement.Part, (int)state);
        }
        visualStyleRenderer.DrawBackground(g, bounds);
      }
      else
        // Take as-is on XP;
        DrawDropDownButton(g, bounds, state);
    }

    /// <summary>
    /// Draws the COMBOBOX part-6 element, with the same fallback to the standard drop-down button
    /// as the left variant.
    /// </summary>
    public static void DrawDropDownButtonRight(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      if (SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(DropDownButtonRightElement.ClassName, DropDownButtonRightElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(DropDownButtonRightElement.ClassName, DropDownButtonRightElement.Part, (int)state);
        }
        visualStyleRenderer.DrawBackground(g, bounds);
      }
      else
        // Take as-is on XP;
        DrawDropDownButton(g, bounds, state);
    }

    /// <summary>
    /// Frame-only drawing: the theme content rectangle is passed to ExcludeClip before the
    /// background is painted over the full bounds, so the inner area is left as it was.
    /// </summary>
    public static void DrawTextBox(IDeviceContext g, Rectangle bounds, ComboBoxState state) {
      if (Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(TextBoxElement.ClassName, TextBoxElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(TextBoxElement.ClassName, TextBoxElement.Part, (int)state);
        }
        // These flags keep the Graphics clip and translate transform in effect on the wrapped
        // device context, so the frame lands where the caller's Graphics expects.
        using (var wrappedGraphics = new WindowsGraphicsWrapper(g,
              TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform)) {
          DeviceContext dc = wrappedGraphics.WindowsGraphics.DeviceContext;
          Rectangle r = visualStyleRenderer.GetBackgroundContentRectangle(wrappedGraphics.WindowsGraphics, bounds);
          // SaveHdc here and RestoreHdc in finally bracket the clip change, so the exclusion does
          // not outlive this call even if drawing throws.
          dc.SaveHdc();
          try {
            dc.ExcludeClip(r);
            // Goes through the private DrawBackground, which relies on the SetParameters call
            // above having selected the text box element.
            DrawBackground(wrappedGraphics.WindowsGraphics, bounds, state);
          }
          finally {
            dc.RestoreHdc();
          }
        }
      }
    }

    /// <summary>
    /// Uses the default TextBoxControl flags; the next overload derives the text bounds from the
    /// theme content area.
    /// </summary>
    public static void DrawTextBox(IDeviceContext g, Rectangle bounds, string comboBoxText, System.Drawing.Font font, ComboBoxState state) {
      DrawTextBox(g, bounds, comboBoxText, font, TextFormatFlags.TextBoxControl, state);
    }

    /// <summary>
    /// Takes caller-given text bounds with the default TextBoxControl flags and goes straight to
    /// the final overload.
    /// </summary>
    public static void DrawTextBox(IDeviceContext g, Rectangle bounds, string comboBoxText, System.Drawing.Font font, Rectangle textBounds, ComboBoxState state) {
      DrawTextBox(g, bounds, comboBoxText, font, textBounds, TextFormatFlags.TextBoxControl, state);
    }

    /// <summary>
    /// Derives text bounds from the text box content area shrunk by 2 pixels per side; a content
    /// area at (2,2) sized 100x20 becomes (4,4) sized 96x16.
    /// </summary>
    public static void DrawTextBox(IDeviceContext g, Rectangle bounds, string comboBoxText, System.Drawing.Font font, TextFormatFlags flags, ComboBoxState state) {
      if (Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(TextBoxElement.ClassName, TextBoxElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(TextBoxElement.ClassName, TextBoxElement.Part, (int)state);
        }
        Rectangle textBounds = visualStyleRenderer.GetBackgroundContentRectangle(g, bounds);
        textBounds.Inflate(-2, -2);
        // The final overload re-targets the renderer to the same element and state before drawing.
        DrawTextBox(g, bounds, comboBoxText, font, textBounds, flags, state);
      }
    }

    /// <summary>
    /// Paints the full text box background over bounds, then the text in the theme text colour for
    /// this state; nothing at all is drawn when visual styles are off.
    /// </summary>
    public static void DrawTextBox(IDeviceContext g, Rectangle bounds, string comboBoxText, System.Drawing.Font font, Rectangle textBounds, TextFormatFlags flags, ComboBoxState state) {
      if (Application.RenderWithVisualStyles) {
        if (visualStyleRenderer == null) {
          visualStyleRenderer = new VisualStyleRenderer(TextBoxElement.ClassName, TextBoxElement.Part, (int)state);
        }
        else {
          visualStyleRenderer.SetParameters(TextBoxElement.ClassName, TextBoxElement.Part, (int)state);
        }
        DrawBackground(g, bounds, state);
        // The colour is read after the parameters are set, so it follows the theme colour for the
        // current state.
        Color textColor = visualStyleRenderer.GetColor(ColorProperty.TextColor);
        GDITextRenderer.DrawText(g, comboBoxText, font, textBounds, textColor, flags);
      }
    }

    /// <summary>
    /// Reports VisualStyleRenderer.IsSupported directly, while the drawing methods test
    /// Application.RenderWithVisualStyles instead.
    /// </summary>
    public static Boolean IsSupported {
      get { return VisualStyleRenderer.IsSupported; }
    }
  }
}
