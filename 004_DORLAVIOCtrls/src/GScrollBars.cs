using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Which scroll bars a scrollable control may show. The Forced values keep their bar visible
    /// even when there is nothing to scroll; each includes the plain value of its bar.
    /// </summary>
    [Flags]
    public enum GScrollBars
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = Horizontal | Vertical,
        ForcedHorizontalOnly = 0x10 | Horizontal,
        ForcedVerticalOnly = 0x10 | Vertical,
    }

    /// <summary>
    /// A scroll bar, or both, of a scrollable control.
    /// </summary>
    public enum GScrollBarType
    {
        Horizontal,
        Vertical,
        Both,
    }
}
