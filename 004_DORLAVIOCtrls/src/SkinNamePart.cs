namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Part ids of a drop-down control's skin item ("ComboBox"): part 0 is the box, then the drop
    /// button's back and the icon drawn on it.
    /// </summary>
    public static class SkinNamePart
    {
        public const int BtnBackground = 1;
        public const int BtnIcon = 2;
    }
}
