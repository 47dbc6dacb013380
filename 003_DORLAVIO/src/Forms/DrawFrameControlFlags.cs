using System;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Control kinds for the DrawFrameControl type argument.
    /// </summary>
    public enum DFC
    {
        DFC_SCROLL = 3,
        DFC_BUTTON = 4,
    }

    /// <summary>
    /// Part and state flags for the DrawFrameControl state argument.
    /// </summary>
    [Flags]
    public enum DFCS
    {
        SCROLLUP = 0x0000,
        SCROLLDOWN = 0x0001,
        SCROLLLEFT = 0x0002,
        SCROLLRIGHT = 0x0003,
        BUTTONPUSH = 0x0010,
        INACTIVE = 0x0100,
        PUSHED = 0x0200,
        HOT = 0x1000,
        FLAT = 0x4000,
    }
}
