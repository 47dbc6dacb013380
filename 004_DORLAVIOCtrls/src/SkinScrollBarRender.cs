namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The part ids of a scroll bar skin, as GScrollBar asks GControlSkinHelper for them: the
    /// background, the two arrow buttons, the two track ends and the thumb with its grip, for the
    /// horizontal and for the vertical bar.
    /// </summary>
    public static class SkinScrollBarRender
    {
        public const int HorBackground = 0;
        public const int HorLeftArrow = 1;
        public const int HorRightArrow = 2;
        public const int HorLeftTail = 3;
        public const int HorRightTail = 4;
        public const int HorThumbNormal = 5;
        public const int HorThumbGrip = 6;
        public const int VerBackground = 7;
        public const int VerTopArrow = 8;
        public const int VerBottomArrow = 9;
        public const int VerTopTail = 10;
        public const int VerBottomTail = 11;
        public const int VerThumbNormal = 12;
        public const int VerThumbGrip = 13;
    }
}
