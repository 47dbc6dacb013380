/*
 * Lazily creates and caches VisualStyleElement descriptors for the COMBOBOX theme class, with one
 * nested static class per theme part number. Every property follows the same path: it checks its
 * own static field, calls VisualStyleElement.CreateElement on first use with the shared class
 * name, its class's part constant and a fixed state number, and then returns the stored object on
 * later reads. Nothing resets the fields, so after the first read each property hands back the
 * same instance. ComboBoxRenderer reads the Normal element of these groups only for ClassName and
 * Part, and supplies its own state number when drawing.
 */
using System;
using System.Windows.Forms.VisualStyles;

namespace DORLAVIO.Ctrls {
  public static class ComboBoxBorderElement {
    /// <summary>
    /// Theme class name shared by every CreateElement call in all nested groups; changing it
    /// re-targets every element built here.
    /// </summary>
    static readonly String className = "COMBOBOX";

    /// <summary>
    /// Elements for theme part 4 of the COMBOBOX class; the four properties differ only in the
    /// state number passed, 1 to 4 in the order Normal, Hot, Pressed, Disabled.
    /// </summary>
    public static class Border {
      /// <summary>
      /// Part number shared by all four properties below; changing it moves every state of this
      /// group to another theme part.
      /// </summary>
      const Int32 part = 4;

      /// <summary>
      /// Cache fields start as null and are filled on the first read of the matching property;
      /// nothing clears them afterwards.
      /// </summary>
      static VisualStyleElement normal;
      static VisualStyleElement hot;
      static VisualStyleElement pressed;
      static VisualStyleElement disabled;

      /// <summary>
      /// Returns the part-4, state-1 element, building it on the first read and returning the same
      /// instance on every later read.
      /// </summary>
      public static VisualStyleElement Normal {
        get {
          if (normal == null) {
            // The element is stored before it is returned, so later reads skip CreateElement
            // entirely.
            normal = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 1);
          }
          return normal;
        }
      }

      public static VisualStyleElement Hot {
        get {
          if (hot == null) {
            hot = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 2);
          }
          return hot;
        }
      }

      public static VisualStyleElement Pressed {
        get {
          if (pressed == null) {
            pressed = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 3);
          }
          return pressed;
        }
      }

      public static VisualStyleElement Disabled {
        get {
          if (disabled == null) {
            disabled = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 4);
          }
          return disabled;
        }
      }
    }

    /// <summary>
    /// Same lazy pattern as Border for part 5, with states 1 to 4 for Normal through Disabled.
    /// </summary>
    public static class ReadOnlyButton {
      const Int32 part = 5;

      static VisualStyleElement normal;
      static VisualStyleElement hot;
      static VisualStyleElement pressed;
      static VisualStyleElement disabled;

      public static VisualStyleElement Normal {
        get {
          if (normal == null) {
            normal = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 1);
          }
          return normal;
        }
      }

      public static VisualStyleElement Hot {
        get {
          if (hot == null) {
            hot = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 2);
          }
          return hot;
        }
      }

      public static VisualStyleElement Pressed {
        get {
          if (pressed == null) {
            pressed = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 3);
          }
          return pressed;
        }
      }

      public static VisualStyleElement Disabled {
        get {
          if (disabled == null) {
            disabled = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 4);
          }
          return disabled;
        }
      }
    }

    /// <summary>
    /// Same lazy pattern for part 6, with states 1 to 4 for Normal through Disabled.
    /// </summary>
    public static class DropDownButtonRight {
      const Int32 part = 6;

      static VisualStyleElement normal;
      static VisualStyleElement hot;
      static VisualStyleElement pressed;
      static VisualStyleElement disabled;

      public static VisualStyleElement Normal {
        get {
          if (normal == null) {
            normal = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 1);
          }
          return normal;
        }
      }

      public static VisualStyleElement Hot {
        get {
          if (hot == null) {
            hot = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 2);
          }
          return hot;
        }
      }

      public static VisualStyleElement Pressed {
        get {
          if (pressed == null) {
            pressed = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 3);
          }
          return pressed;
        }
      }

      public static VisualStyleElement Disabled {
        get {
          if (disabled == null) {
            disabled = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 4);
          }
          return disabled;
        }
      }
    }

    /// <summary>
    /// Same lazy pattern for part 7; Pressed and Disabled use states 3 and 4.
    /// </summary>
    public static class DropDownButtonLeft {
      const Int32 part = 7;
      
      static VisualStyleElement normal;
      static VisualStyleElement hot;
      static VisualStyleElement pressed;
      static VisualStyleElement disabled;

      public static VisualStyleElement Normal {
        get {
          if (normal == null) {
            normal = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 2);
          }
          return normal;
        }
      }

      public static VisualStyleElement Hot {
        get {
          if (hot == null) {
            hot = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 2);
          }
          return hot;
        }
      }

      public static VisualStyleElement Pressed {
        get {
          if (pressed == null) {
            pressed = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 3);
          }
          return pressed;
        }
      }

      public static VisualStyleElement Disabled {
        get {
          if (disabled == null) {
            disabled = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 4);
          }
          return disabled;
        }
      }
    }

    /// <summary>
    /// Same lazy pattern for part 8, with states 1 to 4 for Normal through Disabled.
    /// </summary>
    public static class CueBanner {
      const Int32 part = 8;

      static VisualStyleElement normal;
      static VisualStyleElement hot;
      static VisualStyleElement pressed;
      static VisualStyleElement disabled;

      public static VisualStyleElement Normal {
        get {
          if (normal == null) {
            normal = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 1);
          }
          return normal;
        }
      }

      public static VisualStyleElement Hot {
        get {
          if (hot == null) {
            hot = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 2);
          }
          return hot;
        }
      }

      public static VisualStyleElement Pressed {
        get {
          if (pressed == null) {
            pressed = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 3);
          }
          return pressed;
        }
      }

      public static VisualStyleElement Disabled {
        get {
          if (disabled == null) {
            disabled = VisualStyleElement.CreateElement(ComboBoxBorderElement.className, part, 4);
          }
          return disabled;
        }
      }
    }
  }
}
