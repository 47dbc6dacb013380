namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Win32 window message numbers under their short names, as the host form's window procedure
    /// names them.
    /// </summary>
    public static class WM
    {
        public const int ACTIVATE = 0x0006;
        public const int SETCURSOR = 0x0020;
        public const int MOUSEACTIVATE = 0x0021;
        public const int CANCELMODE = 0x001F;
        public const int NCHITTEST = 0x0084;
        public const int NCLBUTTONDOWN = 0x00A1;
        public const int KEYDOWN = 0x0100;
        public const int CHAR = 0x0102;
        public const int SYSKEYDOWN = 0x0104;
        public const int SYSKEYUP = 0x0105;
        public const int SYSCHAR = 0x0106;
        public const int SYSDEADCHAR = 0x0107;
        public const int LBUTTONDOWN = 0x0201;
        public const int LBUTTONUP = 0x0202;
        public const int MOUSEWHEEL = 0x020A;
        public const int IME_SETCONTEXT = 0x0281;
    }
}
