using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The SW_* flags of ScrollWindowEx, with the same values so they can be passed straight on.
    /// </summary>
    [Flags]
    public enum ScrollWindowFlags
    {
        ScrollChildren = 0x0001,
        Invalidate = 0x0002,
        Erase = 0x0004,
    }
}
