namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Which grid lines a list view draws between its rows and columns.
    /// </summary>
    public enum ListViewGridLines
    {
        None,
        Horizontal,
        Vertical,
        Both,
    }
}
