namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Where a point falls on a control, ranked: callers compare codes, so the order matters.
    /// Codes from AnyWhere up are hits on the control's body (HitOnBody); a drag can start only
    /// from AnyWhere, and the search for a drag handler walks up through codes from Moving up
    /// (FindParentDragStartHandler). Transparent is a point inside the bounds that the control
    /// lets through to what lies beneath it. None is the same as NoWhere.
    /// </summary>
    public enum GControlHitTestCode
    {
        NoWhere = 0,
        None = NoWhere,
        Transparent = 1,
        NoneClient = 2,
        Moving = 3,
        Normal = 4,
        AnyWhere = 5,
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
