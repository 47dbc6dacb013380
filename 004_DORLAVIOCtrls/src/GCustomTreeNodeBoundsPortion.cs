namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A part of a tree node's row: the whole row, the image, the label, the check box (state
    /// image) or the plus/minus glyph.
    /// </summary>
    public enum GCustomTreeNodeBoundsPortion
    {
        Entire,
        Icon,
        Label,
        State,
        Plus,
    }
}
