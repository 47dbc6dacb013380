/*
 * Gathers Win32 message numbers as plain int constants that compare directly with a message's Msg
 * value, plus two single-member enums that hold some of the same numbers as typed values. Nothing
 * here has state or behaviour.
 */
namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Win32 window message numbers, as constants for switch statements.
    /// </summary>
    internal static class NativeWindowMessage
    {
        public const int WM_PAINT = 0x000F;
        public const int WM_ERASEBKGND = 0x0014;
        public const int WM_CANCELMODE = 0x001F;
        public const int WM_MOUSEACTIVATE = 0x0021;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_CHAR = 0x0102;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSCHAR = 0x0106;
        /// <summary>
        /// The colour-request messages from WM_CTLCOLORMSGBOX to WM_CTLCOLORSTATIC are consecutive,
        /// 0x0132 to 0x0138.
        /// </summary>
        public const int WM_CTLCOLORMSGBOX = 0x0132;
        public const int WM_CTLCOLOREDIT = 0x0133;
        public const int WM_CTLCOLORLISTBOX = 0x0134;
        public const int WM_CTLCOLORBTN = 0x0135;
        public const int WM_CTLCOLORDLG = 0x0136;
        public const int WM_CTLCOLORSCROLLBAR = 0x0137;
        public const int WM_CTLCOLORSTATIC = 0x0138;
        public const int WM_SETCURSOR = 0x0020;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_MOUSEWHEEL = 0x020A;
        public const int WM_PRINTCLIENT = 0x0318;
    }

    /// <summary>
    /// Win32 window messages as an enum.
    /// </summary>
    internal enum WindowsMessages
    {
        /// <summary>
        /// Equals NativeWindowMessage.WM_CANCELMODE, so both must be kept in step.
        /// </summary>
        WM_CANCELMODE = 0x001F,
    }

    /// <summary>
    /// Win32 window messages as an enum.
    /// </summary>
    internal enum WindowMessages
    {
        /// <summary>
        /// Equals WM_SETCURSOR in NativeWindowMessage and NativeMethods, so all three must be kept
        /// in step.
        /// </summary>
        WM_SETCURSOR = 0x0020,
    }
}
