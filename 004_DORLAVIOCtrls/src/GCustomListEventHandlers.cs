namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// An item of a GCustomListBox is about to be selected or unselected, or its selection has
    /// changed.
    /// </summary>
    public delegate void GCustomListSelectItemHandler(object sender, GCustomListSelectItemEventArgs e);

    /// <summary>
    /// The check state of an item of a GCustomListBox is about to change.
    /// </summary>
    public delegate void GCustomListItemCheckEventHandler(object sender, GCustomListItemCheckEventArgs e);
}
