namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Where a tree view's insert mark is drawn for its node: at the top of the node's row, at its
    /// bottom, or at its bottom one indent level in (as the node's first child).
    /// </summary>
    public enum GCustomTreeViewInsertMarkPos
    {
        Before,
        After,
        Child,
    }
}
