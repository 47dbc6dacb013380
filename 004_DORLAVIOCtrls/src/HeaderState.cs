namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The look of a header item; the values are the visual-style states of the header item part
    /// (HeaderRenderer passes them to the theme as they are).
    /// </summary>
    public enum HeaderState
    {
        Normal = 1,
        Hot = 2,
        Pressed = 3,
    }
}
