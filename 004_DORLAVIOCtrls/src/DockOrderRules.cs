namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The order in which docked children take their edges: ZOrder (the default) follows the
    /// order of the child list, TBLRF takes top, bottom, left and right docks first and fills last.
    /// </summary>
    public enum DockOrderRules
    {
        ZOrder = 0,
        TBLRF = 1,
    }
}
