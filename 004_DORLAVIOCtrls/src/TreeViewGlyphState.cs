namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The expand glyph of a tree node: Closed (plus, the node can be expanded) or Opened (minus).
    /// </summary>
    public enum TreeViewGlyphState
    {
        Closed,
        Opened,
    }
}
