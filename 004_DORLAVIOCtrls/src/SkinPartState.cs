namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Part ids of a control's skin item by state. Normal is the item's first part, id 0.
    /// </summary>
    public static class SkinPartState
    {
        public const int Normal = 0;
    }
}
