namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The direction in which a GCustomListBox lays out its items: Top stacks them from the top
    /// down, Left places them from left to right.
    /// </summary>
    public enum GListBoxAlignment
    {
        Top = 0,
        Left,
    }
}
