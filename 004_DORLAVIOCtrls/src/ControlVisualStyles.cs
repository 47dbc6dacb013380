namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// How a control draws itself: not yet known, from its skin, through the system's visual
    /// styles, or in the classic look.
    /// </summary>
    public enum ControlVisualStyles
    {
        None,
        Skined,
        Themed,
        Default
    }
}
