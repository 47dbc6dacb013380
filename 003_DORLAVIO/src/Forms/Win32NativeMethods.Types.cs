/*
 * Win32 constants, flag and message enums, callback delegates and sequential-layout structures
 * that the platform-invoke declarations and message handling in Win32NativeMethods pass to or read
 * from native code. Each structure lays out its fields in the native order, with nested points and
 * rectangles sometimes flattened into separate int fields. Classes are for parameters where native
 * code gets a pointer or where null can mean absent, and structs are for by-value use and
 * embedding. The nested Util class packs and unpacks the 16-bit words of WPARAM and LPARAM values.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    public static partial class Win32NativeMethods
    {
        #region Constants
        /// <summary>
        /// BlendOp and AlphaFormat values that BLENDFUNCTION.GetBlend puts into a blend.
        /// </summary>
        public const int AC_SRC_OVER = 0x00;
        public const int AC_SRC_ALPHA = 0x01;
        public const int BI_RGB = 0;
        public const int ERROR = 0;
        public const int LOGPIXELSX = 88;
        public const int SRCCOPY = 0x00CC0020;

        /// <summary>
        /// Negative indexes select the system's own window data rather than extra bytes the window
        /// class reserves.
        /// </summary>
        public const int GWL_WNDPROC = -4;
        public const int GWL_HWNDPARENT = -8;
        public const int GWL_STYLE = -16;
        public const int GWL_EXSTYLE = -20;

        public const int WS_HSCROLL = 0x00100000;
        public const int WS_VSCROLL = 0x00200000;
        public const int WS_EX_LEFTSCROLLBAR = 0x00004000;
        public const int WS_EX_LAYERED = 0x00080000;

        /// <summary>
        /// Bits that are ORed together; for example SWP_NOSIZE | SWP_NOMOVE | SWP_NOZORDER is
        /// 0x0007, which changes neither size, position nor z-order.
        /// </summary>
        public const int SWP_NOSIZE = 0x0001;
        public const int SWP_NOMOVE = 0x0002;
        public const int SWP_NOZORDER = 0x0004;
        public const int SWP_NOACTIVATE = 0x0010;
        public const int SWP_HIDEWINDOW = 0x0080;
        public const int SWP_NOOWNERZORDER = 0x0200;

        public const int SW_SHOWMINIMIZED = 2;

        public const int SC_MINIMIZE = 0xF020;
        public const int SC_MAXIMIZE = 0xF030;
        public const int SC_CLOSE = 0xF060;
        public const int SC_RESTORE = 0xF120;

        public const int HTSYSMENU = 3;

        public const int WM_PAINT = 0x000F;
        public const int WM_ERASEBKGND = 0x0014;
        public const int WM_NCHITTEST = 0x0084;
        public const int WM_NCMOUSEMOVE = 0x00A0;
        public const int WM_NCLBUTTONDOWN = 0x00A1;
        public const int WM_NCLBUTTONUP = 0x00A2;
        public const int WM_NCLBUTTONDBLCLK = 0x00A3;
        public const int WM_SYSCOMMAND = 0x0112;
        public const int WM_NCMOUSELEAVE = 0x02A2;
        public const int WM_PRINT = 0x0317;

        /// <summary>
        /// Bits ORed into the lParam of WM_PRINT to choose which parts of the window are drawn.
        /// </summary>
        public const int PRF_NONCLIENT = 0x00000002;
        public const int PRF_CLIENT = 0x00000004;
        public const int PRF_ERASEBKGND = 0x00000008;
        public const int PRF_CHILDREN = 0x00000010;

        /// <summary>
        /// Each SET action is its GET action plus one.
        /// </summary>
        public const int SPI_GETANIMATION = 0x0048;
        public const int SPI_SETANIMATION = 0x0049;
        public const int SPI_GETFONTSMOOTHING = 0x004A;
        public const int SPI_SETFONTSMOOTHING = 0x004B;

        public const int RGN_DIFF = 4;
        public const int RGN_COPY = 5;

        /// <summary>
        /// These share the value 2 but belong to different functions: LWA_ALPHA to
        /// SetLayeredWindowAttributes, ULW_ALPHA to UpdateLayeredWindow.
        /// </summary>
        public const int LWA_ALPHA = 0x00000002;
        public const int ULW_ALPHA = 0x00000002;

        /// <summary>
        /// The low values name one arrow and are not combined with each other; the state bits from
        /// 0x0100 up are ORed onto one of them, so DFCS_SCROLLDOWN | DFCS_PUSHED is 0x0201.
        /// </summary>
        public const int DFCS_SCROLLDOWN = 0x0001;
        public const int DFCS_SCROLLLEFT = 0x0002;
        public const int DFCS_SCROLLRIGHT = 0x0003;
        public const int DFCS_INACTIVE = 0x0100;
        public const int DFCS_PUSHED = 0x0200;
        public const int DFCS_HOT = 0x1000;
        #endregion

        #region Flag sets and message groups
        public enum LayeredWindowFlags
        {
            ULW_ALPHA = 0x00000002,
        }

        public enum RegionDataType
        {
            RDH_RECTANGLES = 1,
        }

        public enum PeekMessageFlags
        {
            PM_REMOVE = 0x0001,
        }

        public enum MoveFileFlags : uint
        {
            MOVEFILE_DELAY_UNTIL_REBOOT = 0x00000004,
        }

        /// <summary>
        /// Holds the same values as the matching MessageConstants, as an enum type.
        /// </summary>
        public enum Msgs
        {
            WM_KEYDOWN = 0x0100,
            WM_KEYUP = 0x0101,
            WM_CHAR = 0x0102,
        }

        public static class WM
        {
            public const int LBUTTONDOWN = 0x0201;
            public const int LBUTTONUP = 0x0202;
            public const int LBUTTONDBLCLK = 0x0203;
        }

        public static class MessageConstants
        {
            public const int WM_KEYDOWN = 0x0100;
            public const int WM_CHAR = 0x0102;
            public const int WM_SYSKEYDOWN = 0x0104;
            public const int WM_SYSCHAR = 0x0106;
            public const int WM_LBUTTONDBLCLK = 0x0203;
            public const int WM_RBUTTONDBLCLK = 0x0206;
            public const int WM_MBUTTONDBLCLK = 0x0209;
            public const int WM_MOUSEWHEEL = 0x020A;
            public const int WM_IME_SETCONTEXT = 0x0281;
        }

        /// <summary>
        /// Word helpers for message parameters. A pointer-sized value keeps only its low 32 bits.
        /// </summary>
        public static class Util
        {
            /// <summary>
            /// The low word is masked but the high one is not, so a negative high word gives a
            /// negative result: high -1 and low 2 give 0xFFFF0002, which is -65534.
            /// </summary>
            public static int MAKELONG(int low, int high)
            {
                return (high << 16) | (low & 0xffff);
            }

            /// <summary>
            /// The int becomes an IntPtr with sign extension, so a high word of 0x8000 or above
            /// gives a negative pointer-sized value on a 64-bit process.
            /// </summary>
            public static IntPtr MAKELPARAM(int low, int high)
            {
                return (IntPtr)((high << 16) | (low & 0xffff));
            }

            /// <summary>
            /// The mask strips the sign bits the arithmetic shift brings in: for n = -1, n &gt;&gt;
            /// 16 is -1 and the result is 65535.
            /// </summary>
            public static int HIWORD(int n)
            {
                return (n >> 16) & 0xffff;
            }

            public static int HIWORD(IntPtr n)
            {
                // The unchecked cast to int keeps only the low 32 bits and throws no overflow
                // exception on a 64-bit value with high bits set.
                return HIWORD(unchecked((int)(long)n));
            }

            public static int LOWORD(int n)
            {
                return n & 0xffff;
            }

            public static int LOWORD(IntPtr n)
            {
                return LOWORD(unchecked((int)(long)n));
            }

            /// <summary>
            /// The cast to short reads 0x8000 through 0xFFFF as negative, as packed coordinates can
            /// be: 0xFFFE0000 gives -2.
            /// </summary>
            public static int SignedHIWORD(int n)
            {
                return (short)((n >> 16) & 0xffff);
            }

            public static int SignedHIWORD(IntPtr n)
            {
                return SignedHIWORD(unchecked((int)(long)n));
            }

            /// <summary>
            /// Same sign reading for the low word: 0x0000FFFF gives -1.
            /// </summary>
            public static int SignedLOWORD(int n)
            {
                return (short)(n & 0xffff);
            }

            public static int SignedLOWORD(IntPtr n)
            {
                return SignedLOWORD(unchecked((int)(long)n));
            }
        }
        #endregion

        #region Delegates
        /// <summary>
        /// A delegate handed to native code as a callback must stay referenced from managed code
        /// for as long as native code may call it, or the garbage collector can free it.
        /// </summary>
        public delegate IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public delegate void Win32TimerProc(IntPtr hwnd, int uMsg, int nIDEvent, int dwTimer);

        /// <summary>
        /// cb is the number of bytes the buffer can take, transferred is the number actually moved;
        /// a nonzero return ends the stream.
        /// </summary>
        public delegate int EditStreamCallback(IntPtr dwCookie, IntPtr buf, int cb, out int transferred);
        #endregion

        #region Structures
        /// <summary>
        /// right and bottom lie one past the last pixel, as in Rectangle, so width is right - left.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;

            public RECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public RECT(Rectangle r)
            {
                this.left = r.Left;
                this.top = r.Top;
                this.right = r.Right;
                this.bottom = r.Bottom;
            }

            /// <summary>
            /// Turns a size into far edges: x 10, y 20, width 30, height 40 give right 40 and
            /// bottom 60.
            /// </summary>
            public static RECT FromXYWH(int x, int y, int width, int height)
            {
                return new RECT(x, y, x + width, y + height);
            }

            public Rectangle ToRectangle()
            {
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        /// <summary>
        /// A RECT passed by reference as a class, so that null can stand for "no rectangle".
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class COMRECT
        {
            /// <summary>
            /// Same field order as RECT, so native code reads it as a RECT through the pointer it
            /// gets.
            /// </summary>
            public int left;
            public int top;
            public int right;
            public int bottom;

            public COMRECT()
            {
            }

            public COMRECT(Rectangle r)
            {
                this.left = r.X;
                this.top = r.Y;
                this.right = r.Right;
                this.bottom = r.Bottom;
            }

            public COMRECT(int left, int top, int right, int bottom)
            {
                this.left = left;
                this.top = top;
                this.right = right;
                this.bottom = bottom;
            }

            public static COMRECT FromXYWH(int x, int y, int width, int height)
            {
                return new COMRECT(x, y, x + width, y + height);
            }

            public Rectangle ToRectangle()
            {
                return Rectangle.FromLTRB(left, top, right, bottom);
            }
        }

        /// <summary>
        /// As a formatted class, a POINT parameter reaches native code as a pointer to its two
        /// ints.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class POINT
        {
            public int x;
            public int y;

            public POINT()
            {
            }

            public POINT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }

            public POINT(Point pt)
            {
                this.x = pt.X;
                this.y = pt.Y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public class SIZE
        {
            public int cx;
            public int cy;

            public SIZE()
            {
            }

            public SIZE(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        /// <summary>
        /// The value-type counterpart of POINT, for by-value parameters and fields.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct POINTSTRUCT
        {
            public int x;
            public int y;

            public POINTSTRUCT(int x, int y)
            {
                this.x = x;
                this.y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SIZESTRUCT
        {
            public int cx;
            public int cy;

            public SIZESTRUCT(int cx, int cy)
            {
                this.cx = cx;
                this.cy = cy;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct MSG
        {
            /// <summary>
            /// pt is flattened into pt_x and pt_y; the layout is the same as an embedded POINT.
            /// </summary>
            public IntPtr hwnd;
            public int message;
            public IntPtr wParam;
            public IntPtr lParam;
            public int time;
            public int pt_x;
            public int pt_y;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct NMHDR
        {
            public IntPtr hwndFrom;
            /// <summary>
            /// Pointer-sized, so its offset and the struct's size differ between 32- and 64-bit
            /// processes.
            /// </summary>
            public IntPtr idFrom;
            public int code;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct BLENDFUNCTION
        {
            /// <summary>
            /// The four bytes in native order, passed by value as one 32-bit block.
            /// </summary>
            public byte BlendOp;
            public byte BlendFlags;
            public byte SourceConstantAlpha;
            public byte AlphaFormat;

            /// <summary>
            /// Source-over with the given constant alpha, on top of the source's own per-pixel
            /// alpha.
            /// </summary>
            public static BLENDFUNCTION GetBlend(byte alpha)
            {
                // With per-pixel alpha the two multiply: a pixel with alpha 200 under constant
                // alpha 128 is drawn at about 200 × 128 / 255 ≈ 100.
                BLENDFUNCTION blend = new BLENDFUNCTION();
                blend.BlendOp = AC_SRC_OVER;
                blend.BlendFlags = 0;
                blend.SourceConstantAlpha = alpha;
                blend.AlphaFormat = AC_SRC_ALPHA;
                return blend;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct RGNDATAHEADER
        {
            /// <summary>
            /// Four ints and a RECT give 32 bytes; nCount is the number of rectangles and nRgnSize
            /// the byte size of their buffer.
            /// </summary>
            public int cbSizeOfStruct;
            public int iType;
            public int nCount;
            public int nRgnSize;
            public RECT rcBound;
        }

        /// <summary>
        /// The header and the first rectangle of the native RGNDATA. The rest of the rectangles
        /// follow it in native memory; the GetRegionData and ExtCreateRegion wrappers copy them
        /// between that memory and Buffer.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class RGNDATA : ICloneable
        {
            public RGNDATAHEADER rdh;
            /// <summary>
            /// SizeConst = 1 makes the marshaled array exactly one RECT; a longer array is not
            /// marshaled past it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
            public RECT[] Buffer;

            /// <summary>
            /// The header is a value and is copied whole; cloning the array copies the RECT values,
            /// so the clone shares no rectangles, and a null Buffer stays null.
            /// </summary>
            public object Clone()
            {
                RGNDATA result = new RGNDATA();
                result.rdh = this.rdh;
                if (this.Buffer != null)
                {
                    result.Buffer = (RECT[])this.Buffer.Clone();
                }
                return result;
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        public class BITMAP
        {
            /// <summary>
            /// bmWidthBytes is the byte length of one scan line; bmBits is a pointer to the pixels,
            /// which GetObject fills only for a DIB section.
            /// </summary>
            public int bmType;
            public int bmWidth;
            public int bmHeight;
            public int bmWidthBytes;
            public short bmPlanes;
            public short bmBitsPixel;
            public IntPtr bmBits;
        }

        /// <summary>
        /// The BITMAPINFOHEADER fields of a BITMAPINFO, with no colour table, so its size is the
        /// header size (40 bytes).
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct BITMAPINFO_FLAT
        {
            /// <summary>
            /// bmiHeader_biSize must hold 40, the header size; a negative bmiHeader_biHeight makes
            /// the rows top-down.
            /// </summary>
            public int bmiHeader_biSize;
            public int bmiHeader_biWidth;
            public int bmiHeader_biHeight;
            public short bmiHeader_biPlanes;
            public short bmiHeader_biBitCount;
            public int bmiHeader_biCompression;
            public int bmiHeader_biSizeImage;
            public int bmiHeader_biXPelsPerMeter;
            public int bmiHeader_biYPelsPerMeter;
            public int bmiHeader_biClrUsed;
            public int bmiHeader_biClrImportant;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ANIMATIONINFO
        {
            /// <summary>
            /// Used with SPI_GETANIMATION and SPI_SETANIMATION; cbSize must be 8, and a nonzero
            /// iMinAnimate turns minimize and restore animation on.
            /// </summary>
            public int cbSize;
            public int iMinAnimate;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct UPDATELAYEREDWINDOWINFO
        {
            /// <summary>
            /// The IntPtr fields point to native copies of the POINT, SIZE, BLENDFUNCTION and RECT
            /// structures, which the caller allocates and frees; cbSize must hold this structure's
            /// marshaled size.
            /// </summary>
            public int cbSize;
            public IntPtr hdcDst;
            public IntPtr pptDst;
            public IntPtr psize;
            public IntPtr hdcSrc;
            public IntPtr pptSrc;
            public int crKey;
            public IntPtr pblend;
            public int dwFlags;
            public IntPtr prcDirty;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct WINDOWPLACEMENT
        {
            /// <summary>
            /// Eleven ints, 44 bytes; length must be set to 44 before the structure goes to
            /// GetWindowPlacement or SetWindowPlacement.
            /// </summary>
            public int length;
            public int flags;
            public int showCmd;
            public int ptMinPosition_x;
            public int ptMinPosition_y;
            public int ptMaxPosition_x;
            public int ptMaxPosition_y;
            public int rcNormalPosition_left;
            public int rcNormalPosition_top;
            public int rcNormalPosition_right;
            public int rcNormalPosition_bottom;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class LOGFONT
        {
            public int lfHeight;
            public int lfWidth;
            public int lfEscapement;
            public int lfOrientation;
            public int lfWeight;
            public byte lfItalic;
            public byte lfUnderline;
            public byte lfStrikeOut;
            public byte lfCharSet;
            public byte lfOutPrecision;
            public byte lfClipPrecision;
            public byte lfQuality;
            public byte lfPitchAndFamily;
            /// <summary>
            /// 32 characters including the terminating NUL, so a face name keeps at most 31;
            /// CharSet.Auto makes them wide characters on Windows.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string lfFaceName;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CompositionForm
        {
            public int dwStyle;
            public POINT ptCurrentPos;
            public RECT rcArea;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct GETTEXTLENGTHEX
        {
            public int flags;
            public int codepage;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct CHARRANGE
        {
            /// <summary>
            /// cpMin 0 with cpMax -1 covers the whole text.
            /// </summary>
            public int cpMin;
            public int cpMax;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class ENPROTECTED
        {
            /// <summary>
            /// The NMHDR comes first, so a notification pointer can be read as an NMHDR before it
            /// is read as this class.
            /// </summary>
            public NMHDR nmhdr;
            public int msg;
            public IntPtr wParam;
            public IntPtr lParam;
            public CHARRANGE chrg;
        }

        [StructLayout(LayoutKind.Sequential)]
        public class EDITSTREAM
        {
            /// <summary>
            /// With default sequential packing on a 64-bit process, dwError is followed by four
            /// bytes of padding and pfnCallback lands at offset 16, where EDITSTREAM64 puts it at
            /// 12.
            /// </summary>
            public IntPtr dwCookie = IntPtr.Zero;
            public int dwError;
            public EditStreamCallback pfnCallback;
        }

        /// <summary>
        /// The 64-bit EDITSTREAM as a packed 20-byte block: cookie at 0, error at 8, callback
        /// pointer at 12.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public class EDITSTREAM64
        {
            /// <summary>
            /// The bytes are filled by hand at the offsets above: the 8-byte cookie at index 0, the
            /// 4-byte error at 8 and the 8-byte callback pointer at 12.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 20)]
            public byte[] contents = new byte[20];
        }
        #endregion
    }
}
