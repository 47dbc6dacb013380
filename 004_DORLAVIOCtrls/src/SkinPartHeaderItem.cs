namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Part ids of the header skin item: the item's background, the arrow drawn at the right of
    /// every item, and the arrows of a column sorted up or down.
    /// </summary>
    public static class SkinPartHeaderItem
    {
        public const int Normal = 0;
        public const int SortArrow = 1;
        public const int AscendingSortArrow = 2;
        public const int DescendingSortArrow = 3;
    }
}
