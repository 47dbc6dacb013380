namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Where text that does not fit is cut and the ellipsis placed (GLabel, GListBox). End is the
    /// default, so it is the zero value.
    /// </summary>
    public enum EllipsisPosition
    {
        End = 0,
        Path,
        Word,
    }
}
