namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// When a rich text box shows its place-holder text while empty. TypeHide is 0, the value an
    /// unset PlaceHolderStyle property reads, which is the property's declared default.
    /// </summary>
    public enum PlaceHolderStyle
    {
        /// <summary>Shown while the box is empty, focused or not.</summary>
        TypeHide = 0,
        /// <summary>Shown while the box is empty and not focused.</summary>
        FocusHide = 1
    }
}
