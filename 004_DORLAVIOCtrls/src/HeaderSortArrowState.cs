namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The direction of a header's sort arrow; the values are the visual-style states of the sort
    /// arrow part.
    /// </summary>
    public enum HeaderSortArrowState
    {
        SortedUp = 1,
        SortedDown = 2,
    }
}
