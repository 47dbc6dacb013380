namespace DORLAVIO.Forms
{
    /// <summary>
    /// Win32 window message numbers under their Windows names.
    /// </summary>
    public static class Win32
    {
        public const int WM_SETCURSOR = 0x0020;
        public const int WM_KEYFIRST = 0x0100;
        public const int WM_MOUSEFIRST = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
    }

    /// <summary>
    /// WM_NCHITTEST results (the low word of WM_SETCURSOR's lParam).
    /// </summary>
    public enum HitTestValues
    {
        HTCLIENT = 1,
    }
}
