namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Where a point falls on a control, ranked: callers compare codes, so the order matters.
    /// Codes from AnyWhere up are hits on the control's body (HitOnBody); a drag can start only
    /// from AnyWhere, and the search for a drag handler walks up through codes from Moving up
    /// (FindParentDragStartHandler). Transparent is a point inside the bounds that the control
    /// lets through to what lies beneath it. None is the same as NoWhere. NoneClient (the
    /// control's own non-client area, where its scroll bars or a tab header sit) ranks above
    /// AnyWhere: the container passes a mouse message only to a child hit on its body, and the
    /// child passes it on to its non-client controls.
    /// </summary>
    public enum GControlHitTestCode
    {
        NoWhere = 0,
        None = NoWhere,
        Transparent = 1,
        Moving = 2,
        Normal = 3,
        AnyWhere = 4,
        NoneClient = 5,
    }

    /// <summary>
    /// The window-level answer that goes with a control hit (the Win32 HT* value).
    /// </summary>
    public enum GWindowHitTestCode
    {
        NoWhere = 0,
        Client = 1,
    }
}
