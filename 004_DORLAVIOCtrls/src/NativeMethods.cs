using System;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The Win32 constants, structures and functions the controls call by these names. The
    /// project keeps its own class because the Windows Forms one is internal; declaring it in
    /// this namespace makes the code's unqualified NativeMethods bind here.
    /// </summary>
    internal static partial class NativeMethods
    {
        public const int DLGC_WANTARROWS = 0x0001;
        public const int DLGC_WANTTAB = 0x0002;
        public const int DLGC_WANTALLKEYS = 0x0004;
        public const int DLGC_WANTCHARS = 0x0080;

        public const int DFC_SCROLL = 3;

        public const int WM_SETCURSOR = 0x0020;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_KEYDOWN = 0x0100;
        public const int WM_KEYUP = 0x0101;
        public const int WM_CHAR = 0x0102;
        public const int WM_SYSKEYDOWN = 0x0104;
        public const int WM_SYSKEYUP = 0x0105;
        public const int WM_SYSCHAR = 0x0106;
        public const int WM_UNICHAR = 0x0109;
        public const int WM_CONTEXTMENU = 0x007B;
        public const int WM_GETDLGCODE = 0x0087;
        public const int WM_SETTINGCHANGE = 0x001A;
        public const int WM_UPDATEUISTATE = 0x0128;
        public const int WM_IME_STARTCOMPOSITION = 0x010D;
        public const int WM_IME_ENDCOMPOSITION = 0x010E;
        public const int WM_IME_COMPOSITION = 0x010F;
        public const int WM_IME_CHAR = 0x0286;
        public const int WM_MOUSEMOVE = 0x0200;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_MBUTTONDOWN = 0x0207;
        public const int WM_MBUTTONUP = 0x0208;
        public const int WM_MOUSEWHEEL = 0x020A;
        public const int WM_CAPTURECHANGED = 0x0215;
        public const int WM_MOUSEHOVER = 0x02A1;
        public const int WM_MOUSELEAVE = 0x02A3;
        public const int WM_THEMECHANGED = 0x031A;

        /// <summary>
        /// Where the IME shows its candidate list (imm32 CANDIDATEFORM).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct CANDIDATEFORM
        {
            public int dwIndex;
            public int dwStyle;
            public Win32NativeMethods.POINT ptCurrentPos;
            public Win32NativeMethods.RECT rcArea;
        }

        [DllImport("imm32.dll", CharSet = CharSet.Auto)]
        public static extern bool ImmSetCandidateWindow(HandleRef hIMC, ref CANDIDATEFORM candidateForm);

        /// <summary>
        /// Runs the OLE drag loop; finalEffect[0] receives the effect that was performed.
        /// </summary>
        [DllImport("ole32.dll", ExactSpelling = true)]
        public static extern int DoDragDrop(System.Runtime.InteropServices.ComTypes.IDataObject dataObject, IOleDropSource dropSource, int allowedEffects, int[] finalEffect);
    }
}
