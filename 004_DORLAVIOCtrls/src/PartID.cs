namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Skin part ids of the list controls. PNull is no particular part: the skin item's part 0.
    /// </summary>
    public static class PartID
    {
        public const int PNull = 0;
    }
}
