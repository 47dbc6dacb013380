using System;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Specifies possible flags for OLE rich edit objects.
  /// </summary>
  [Serializable]
  [Flags]
  public enum RichEditObjectFlags : uint
  {
    None = 0,
    /// <summary>
    /// ReadWriteMask covers the low six bits, 0x01 through 0x20, the only flags a caller may set;
    /// the high bits report object state.
    /// </summary>
    ReadWriteMask = 0x03F,
    DontNeedPalette = 0x020,
    Blank = 0x010,
    DynamicSize = 0x008,
    InvertedSelect = 0x004,
    BelowBaseline = 0x002,
    Resizable = 0x001,
    /// <summary>
    /// Link uses the sign bit, which is why the underlying type is uint.
    /// </summary>
    Link = 0x80000000,
    Static = 0x40000000,
    Selected = 0x08000000,
    /// <summary>Open for editing.</summary>
    Open = 0x04000000,
    InPlaceActive = 0x02000000,
    Hilited = 0x01000000,
    LinkAvailable = 0x00800000,
    /// <summary>Get metafile from object.</summary>
    GetMetafile = 0x00400000,
  }
}
