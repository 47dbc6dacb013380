namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Where a single-line tab header puts its scroll buttons: both at the far end, or one at each
    /// end.
    /// </summary>
    public enum TabScrollBtnStyle
    {
        OneSide,
        BothSides
    }
}
