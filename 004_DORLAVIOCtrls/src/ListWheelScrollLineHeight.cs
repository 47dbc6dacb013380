namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// What one mouse-wheel line scrolls a GCustomListBox by: the size of an item, or the height
    /// (width, when laid out from the left) of a character of the list's font.
    /// </summary>
    public enum ListWheelScrollLineHeight
    {
        Item = 0,
        Char,
    }
}
