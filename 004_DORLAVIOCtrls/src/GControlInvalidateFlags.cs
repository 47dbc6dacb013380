using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Options of GControl.Invalidate: DiscardCache also drops the control's cached bitmap,
    /// NoCheckVisible invalidates even a hidden control, NoClipToBounds lets the area reach past
    /// the control's bounds.
    /// </summary>
    [Flags]
    public enum GControlInvalidateFlags
    {
        None = 0,
        DiscardCache = 1,
        NoCheckVisible = 2,
        NoClipToBounds = 4,
    }
}
