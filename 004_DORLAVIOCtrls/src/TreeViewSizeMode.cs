namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// How tall a tree view's rows are: all ItemHeight (Fixed), or each node its own height
    /// (Variable).
    /// </summary>
    public enum TreeViewSizeMode
    {
        Fixed,
        Variable,
    }
}
