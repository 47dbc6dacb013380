using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using Microsoft.Win32;
using Microsoft.Win32.SafeHandles;
using DORLAVIO.Drawing;
using System.IO;
namespace DORLAVIO.Forms
{
    public static partial class Win32NativeMethods
    {
        /// <summary>
        /// Sentinel handles hold fixed pointer values and never wrap a managed owner, so each
        /// HandleRef here has a null wrapper object.
        /// </summary>
        public static readonly IntPtr InvalidIntPtr = new IntPtr(-1);
        public static readonly IntPtr LPSTR_TEXTCALLBACK = new IntPtr(-1);
        public static readonly HandleRef NullHandleRef = new HandleRef(null, IntPtr.Zero);
        public static readonly HandleRef HWND_TOP = new HandleRef(null, IntPtr.Zero);
        /// <summary>
        /// These HWND_* values are pseudo-handles for z-order placement rather than real windows.
        /// Several of them share raw values with other fields here, so HWND_TOP and NullHandleRef
        /// both carry zero.
        /// </summary>
        public static readonly HandleRef HWND_BOTTOM = new HandleRef(null, (IntPtr)1);
        public static readonly HandleRef HWND_TOPMOST = new HandleRef(null, new IntPtr(-1));
        public static readonly HandleRef HWND_NOTOPMOST = new HandleRef(null, new IntPtr(-2));
        public static readonly HandleRef HWND_MESSAGE = new HandleRef(null, new IntPtr(-3));
        /// <summary>
        /// These three fields get no initializer here. The static constructor assigns them, so they
        /// are ready before any member of the class is first used.
        /// </summary>
        public static readonly int LOCALE_USER_DEFAULT;
        public static readonly int LANG_USER_DEFAULT;
        public static readonly int START_PAGE_GENERAL;
        /// <summary>
        /// The static constructor runs once. It derives the locale fields, then picks ANSI or
        /// Unicode message and notification codes for every character-set-dependent field, based on
        /// the platform's default character size.
        /// </summary>
        static Win32NativeMethods()
        {
            // LANG_USER_DEFAULT is assigned first, because LOCALE_USER_DEFAULT is built from it.
            LANG_USER_DEFAULT = MAKELANGID(0, 1);
            // MAKELANGID(0, 1) yields 1 << 10 = 0x400, and MAKELCID(0x400) keeps it as 0x400 with
            // sort 0.
            LOCALE_USER_DEFAULT = MAKELCID(LANG_USER_DEFAULT);
            START_PAGE_GENERAL = -1;
            wmMouseEnterMessage = -1;
            wmUnSubclass = -1;
            // A default character size of 1 byte means an ANSI platform, so the *A codes are
            // chosen; otherwise the *W codes are. Each field must be set in both branches, or it
            // keeps its earlier value on one kind of platform. Some entries use literal numbers
            // and others use named A/W fields, so a new field can follow either form.
            if (Marshal.SystemDefaultCharSize == 1)
            {
                BFFM_SETSELECTION = BFFM_SETSELECTIONA;
                CBEM_GETITEM = 0x404;
                CBEM_SETITEM = 0x405;
                CBEN_ENDEDIT = CBEN_ENDEDITA;
                CBEM_INSERTITEM = 0x401;
                LVM_GETITEMTEXT = LVM_GETITEMTEXTA;
                LVM_SETITEMTEXT = LVM_SETITEMTEXTA;
                ACM_OPEN = ACM_OPENA;
                DTM_SETFORMAT = 0x1005;
                DTN_USERSTRING = DTN_USERSTRINGA;
                DTN_WMKEYDOWN = DTN_WMKEYDOWNA;
                DTN_FORMAT = DTN_FORMATA;
                DTN_FORMATQUERY = DTN_FORMATQUERYA;
                EMR_POLYTEXTOUT = EMR_POLYTEXTOUTA;
                HDM_INSERTITEM = HDM_INSERTITEMA;
                HDM_GETITEM = HDM_GETITEMA;
                HDM_SETITEM = HDM_SETITEMA;
                HDN_ITEMCHANGING = HDN_ITEMCHANGINGA;
                HDN_ITEMCHANGED = HDN_ITEMCHANGEDA;
                HDN_ITEMCLICK = HDN_ITEMCLICKA;
                HDN_ITEMDBLCLICK = HDN_ITEMDBLCLICKA;
                HDN_DIVIDERDBLCLICK = HDN_DIVIDERDBLCLICKA;
                HDN_BEGINTRACK = HDN_BEGINTRACKA;
                HDN_ENDTRACK = HDN_ENDTRACKA;
                HDN_TRACK = HDN_TRACKA;
                HDN_GETDISPINFO = HDN_GETDISPINFOA;
                LVM_SETBKIMAGE = LVM_SETBKIMAGEA;
                LVM_GETITEM = 0x1005;
                LVM_SETITEM = 0x1006;
                LVM_INSERTITEM = 0x1007;
                LVM_FINDITEM = 0x100d;
                LVM_GETSTRINGWIDTH = LVM_GETSTRINGWIDTHA;
                LVM_EDITLABEL = LVM_EDITLABELA;
                LVM_GETCOLUMN = LVM_GETCOLUMNA;
                LVM_SETCOLUMN = LVM_SETCOLUMNA;
                LVM_GETISEARCHSTRING = LVM_GETISEARCHSTRINGA;
                LVM_INSERTCOLUMN = LVM_INSERTCOLUMNA;
                LVN_BEGINLABELEDIT = LVN_BEGINLABELEDITA;
                LVN_ENDLABELEDIT = LVN_ENDLABELEDITA;
                LVN_ODFINDITEM = LVN_ODFINDITEMA;
                LVN_GETDISPINFO = LVN_GETDISPINFOA;
                LVN_GETINFOTIP = LVN_GETINFOTIPA;
                LVN_SETDISPINFO = LVN_SETDISPINFOA;
                PSM_SETTITLE = PSM_SETTITLEA;
                PSM_SETFINISHTEXT = 0x473;
                RB_INSERTBAND = 0x401;
                SB_SETTEXT = 0x401;
                SB_GETTEXT = 0x402;
                SB_GETTEXTLENGTH = 0x403;
                SB_SETTIPTEXT = 0x410;
                SB_GETTIPTEXT = 0x412;
                TB_SAVERESTORE = 0x41a;
                TB_ADDSTRING = 0x41c;
                TB_GETBUTTONTEXT = TB_GETBUTTONTEXTA;
                TB_MAPACCELERATOR = TB_MAPACCELERATORA;
                TB_GETBUTTONINFO = TB_GETBUTTONINFOA;
                TB_SETBUTTONINFO = TB_SETBUTTONINFOA;
                TB_INSERTBUTTON = 0x415;
                TB_ADDBUTTONS = 0x414;
                TBN_GETBUTTONINFO = TBN_GETBUTTONINFOA;
                TBN_GETINFOTIP = TBN_GETINFOTIPA;
                TBN_GETDISPINFO = TBN_GETDISPINFOA;
                TTM_ADDTOOL = 0x404;
                TTM_SETTITLE = TTM_SETTITLEA;
                TTM_DELTOOL = 0x405;
                TTM_NEWTOOLRECT = 0x406;
                TTM_GETTOOLINFO = 0x408;
                TTM_SETTOOLINFO = 0x409;
                TTM_HITTEST = 0x40a;
                TTM_GETTEXT = 0x40b;
                TTM_UPDATETIPTEXT = 0x40c;
                TTM_ENUMTOOLS = TTM_ENUMTOOLSA;
                TTM_GETCURRENTTOOL = 0x40f;
                TTN_GETDISPINFO = -520;
                TTN_NEEDTEXT = -520;
                TVM_INSERTITEM = 0x1100;
                TVM_GETITEM = TVM_GETITEMA;
                TVM_SETITEM = TVM_SETITEMA;
                TVM_EDITLABEL = TVM_EDITLABELA;
                TVM_GETISEARCHSTRING = TVM_GETISEARCHSTRINGA;
                TVN_SELCHANGING = TVN_SELCHANGINGA;
                TVN_SELCHANGED = TVN_SELCHANGEDA;
                TVN_GETDISPINFO = TVN_GETDISPINFOA;
                TVN_SETDISPINFO = TVN_SETDISPINFOA;
                TVN_ITEMEXPANDING = TVN_ITEMEXPANDINGA;
                TVN_ITEMEXPANDED = TVN_ITEMEXPANDEDA;
                TVN_BEGINDRAG = TVN_BEGINDRAGA;
                TVN_BEGINRDRAG = TVN_BEGINRDRAGA;
                TVN_BEGINLABELEDIT = TVN_BEGINLABELEDITA;
                TVN_ENDLABELEDIT = TVN_ENDLABELEDITA;
                TCM_GETITEM = TCM_GETITEMA;
                TCM_SETITEM = TCM_SETITEMA;
                TCM_INSERTITEM = TCM_INSERTITEMA;
            }
            else
            {
                BFFM_SETSELECTION = 0x467;
                CBEM_GETITEM = 0x40d;
                CBEM_SETITEM = 0x40c;
                CBEN_ENDEDIT = CBEN_ENDEDITW;
                CBEM_INSERTITEM = 0x40b;
                LVM_GETITEMTEXT = LVM_GETITEMTEXTW;
                LVM_SETITEMTEXT = LVM_SETITEMTEXTW;
                ACM_OPEN = 0x467;
                DTM_SETFORMAT = 0x1032;
                DTN_USERSTRING = DTN_USERSTRINGW;
                DTN_WMKEYDOWN = DTN_WMKEYDOWNW;
                DTN_FORMAT = DTN_FORMATW;
                DTN_FORMATQUERY = DTN_FORMATQUERYW;
                EMR_POLYTEXTOUT = EMR_POLYTEXTOUTW;
                HDM_INSERTITEM = HDM_INSERTITEMW;
                HDM_GETITEM = HDM_GETITEMW;
                HDM_SETITEM = HDM_SETITEMW;
                HDN_ITEMCHANGING = HDN_ITEMCHANGINGW;
                HDN_ITEMCHANGED = HDN_ITEMCHANGEDW;
                HDN_ITEMCLICK = HDN_ITEMCLICKW;
                HDN_ITEMDBLCLICK = HDN_ITEMDBLCLICKW;
                HDN_DIVIDERDBLCLICK = HDN_DIVIDERDBLCLICKW;
                HDN_BEGINTRACK = HDN_BEGINTRACKW;
                HDN_ENDTRACK = HDN_ENDTRACKW;
                HDN_TRACK = HDN_TRACKW;
                HDN_GETDISPINFO = HDN_GETDISPINFOW;
                LVM_SETBKIMAGE = LVM_SETBKIMAGEW;
                LVM_GETITEM = LVM_GETITEMW;
                LVM_SETITEM = LVM_SETITEMW;
                LVM_INSERTITEM = LVM_INSERTITEMW;
                LVM_FINDITEM = LVM_FINDITEMW;
                LVM_GETSTRINGWIDTH = LVM_GETSTRINGWIDTHW;
                LVM_EDITLABEL = LVM_EDITLABELW;
                LVM_GETCOLUMN = LVM_GETCOLUMNW;
                LVM_SETCOLUMN = LVM_SETCOLUMNW;
                LVM_GETISEARCHSTRING = LVM_GETISEARCHSTRINGW;
                LVM_INSERTCOLUMN = LVM_INSERTCOLUMNW;
                LVN_BEGINLABELEDIT = LVN_BEGINLABELEDITW;
                LVN_ENDLABELEDIT = LVN_ENDLABELEDITW;
                LVN_ODFINDITEM = LVN_ODFINDITEMW;
                LVN_GETDISPINFO = LVN_GETDISPINFOW;
                LVN_GETINFOTIP = LVN_GETINFOTIPW;
                LVN_SETDISPINFO = LVN_SETDISPINFOW;
                PSM_SETTITLE = PSM_SETTITLEW;
                PSM_SETFINISHTEXT = PSM_SETFINISHTEXTW;
                RB_INSERTBAND = 0x40a;
                SB_SETTEXT = 0x40b;
                SB_GETTEXT = 0x40d;
                SB_GETTEXTLENGTH = 0x40c;
                SB_SETTIPTEXT = 0x411;
                SB_GETTIPTEXT = 0x413;
                TB_SAVERESTORE = TB_SAVERESTOREW;
                TB_ADDSTRING = TB_ADDSTRINGW;
                TB_GETBUTTONTEXT = TB_GETBUTTONTEXTW;
                TB_MAPACCELERATOR = TB_MAPACCELERATORW;
                TB_GETBUTTONINFO = TB_GETBUTTONINFOW;
                TB_SETBUTTONINFO = TB_SETBUTTONINFOW;
                TB_INSERTBUTTON = 0x443;
                TB_ADDBUTTONS = TB_ADDBUTTONSW;
                TBN_GETBUTTONINFO = TBN_GETBUTTONINFOW;
                TBN_GETINFOTIP = TBN_GETINFOTIPW;
                TBN_GETDISPINFO = TBN_GETDISPINFOW;
                TTM_ADDTOOL = TTM_ADDTOOLW;
                TTM_SETTITLE = 0x421;
                TTM_DELTOOL = 0x433;
                TTM_NEWTOOLRECT = TTM_NEWTOOLRECTW;
                TTM_GETTOOLINFO = TTM_GETTOOLINFOW;
                TTM_SETTOOLINFO = TTM_SETTOOLINFOW;
                TTM_HITTEST = TTM_HITTESTW;
                TTM_GETTEXT = TTM_GETTEXTW;
                TTM_UPDATETIPTEXT = TTM_UPDATETIPTEXTW;
                TTM_ENUMTOOLS = 0x43a;
                TTM_GETCURRENTTOOL = TTM_GETCURRENTTOOLW;
                TTN_GETDISPINFO = -530;
                TTN_NEEDTEXT = -530;
                TVM_INSERTITEM = TVM_INSERTITEMW;
                TVM_GETITEM = TVM_GETITEMW;
                TVM_SETITEM = TVM_SETITEMW;
                TVM_EDITLABEL = TVM_EDITLABELW;
                TVM_GETISEARCHSTRING = TVM_GETISEARCHSTRINGW;
                TVN_SELCHANGING = TVN_SELCHANGINGW;
                TVN_SELCHANGED = TVN_SELCHANGEDW;
                TVN_GETDISPINFO = TVN_GETDISPINFOW;
                TVN_SETDISPINFO = TVN_SETDISPINFOW;
                TVN_ITEMEXPANDING = TVN_ITEMEXPANDINGW;
                TVN_ITEMEXPANDED = TVN_ITEMEXPANDEDW;
                TVN_BEGINDRAG = TVN_BEGINDRAGW;
                TVN_BEGINRDRAG = TVN_BEGINRDRAGW;
                TVN_BEGINLABELEDIT = TVN_BEGINLABELEDITW;
                TVN_ENDLABELEDIT = TVN_ENDLABELEDITW;
                TCM_GETITEM = TCM_GETITEMW;
                TCM_SETITEM = TCM_SETITEMW;
                TCM_INSERTITEM = TCM_INSERTITEMW;
            }
        }
        #region IsHr

        /// <summary>
        /// HRESULTs signal failure through the sign bit alone. A value such as 1 succeeds, and any
        /// value with bit 31 set fails, whatever its lower bits. Failed and Succeeded are exact
        /// complements.
        /// </summary>
        public static bool Failed(int hr)
        {
            return ((((uint)hr) & 0x80000000L) != 0);
        }

        public static bool Succeeded(int hr)
        {
            return ((((uint)hr) & 0x80000000L) == 0);
        }
        #endregion

        #region Calculate LCID

        /// <summary>
        /// Only the low 16 bits of the language id and the low 4 bits of the sort id are kept, with
        /// sort placed at bits 16 to 19. For example, lgid 0x12345 with sort 0x13 gives 0x2345 |
        /// (0x3 &lt;&lt; 16) = 0x32345.
        /// </summary>
        public static int MAKELCID(int lgid, int sort)
        {
            return ((0xffff & lgid) | ((0xf & sort) << 0x10));
        }

        public static int MAKELCID(int lgid)
        {
            return MAKELCID(lgid, 0);
        }

        /// <summary>
        /// The sublanguage goes above bit 10 and the primary id stays in the low bits. Each is
        /// truncated to 16 bits first, so MAKELANGID(0x07, 0x01) = 0x0407.
        /// </summary>
        public static int MAKELANGID(int primary, int sub)
        {
            return ((ushort)sub << 10) | (ushort)primary;
        }
        #endregion
        #region Declare Functions 
        /// <summary>
        /// Builds the native point structure from the two coordinates and hands it to the
        /// underlying entry point, so callers need not construct POINTSTRUCT themselves.
        /// </summary>
        public static unsafe IntPtr WindowFromPoint(int x, int y)
        {
            POINTSTRUCT pt = new POINTSTRUCT(x, y);
            return Win32NativeMethods._WindowFromPoint(pt);
        }


        /// <summary>
        /// The pointer size chooses the entry point. On 32-bit processes the 32-bit export is used,
        /// because user32 on 32-bit Windows does not export the *Ptr functions. 64-bit processes
        /// need the *Ptr variants to keep full pointer-sized values.
        /// </summary>
        public static IntPtr GetWindowLong(HandleRef hWnd, int nIndex)
        {
            if (IntPtr.Size == 4)
            {
                return Win32NativeMethods.GetWindowLong32(hWnd, nIndex);
            }
            return Win32NativeMethods.GetWindowLongPtr64(hWnd, nIndex);
        }

        public static IntPtr SetWindowLong(HandleRef hWnd, int nIndex, HandleRef dwNewLong)
        {
            if (IntPtr.Size == 4)
            {
                return Win32NativeMethods.SetWindowLongPtr32(hWnd, nIndex, dwNewLong);
            }
            return Win32NativeMethods.SetWindowLongPtr64(hWnd, nIndex, dwNewLong);
        }

        /// <summary>
        /// The delegate is marshaled to a native function pointer. The caller must keep the WndProc
        /// instance referenced for as long as it is installed, or the garbage collector may reclaim
        /// it while Windows still calls it.
        /// </summary>
        public static IntPtr SetWindowLong(HandleRef hWnd, int nIndex, WndProc wndproc)
        {
            if (IntPtr.Size == 4)
            {
                return Win32NativeMethods.SetWindowLongPtr32(hWnd, nIndex, wndproc);
            }
            return Win32NativeMethods.SetWindowLongPtr64(hWnd, nIndex, wndproc);
        }

        public static IntPtr SetClassLong(HandleRef hWnd, int index, IntPtr dwNewLong)
        {
            if (IntPtr.Size == 4)
            {
                return Win32NativeMethods.SetClassLongPtr32(hWnd, index, dwNewLong);
            }
            return Win32NativeMethods.SetClassLongPtr64(hWnd, index, dwNewLong);
        }

        /// <summary>
        /// Region handle values of 1 or below, including 0, are not treated as real regions. The DC
        /// is then fetched with no clip region and one flag set. Larger values pass the region with
        /// a different flag set.
        /// </summary>
        public static IntPtr GetWindowDCWithRgn(HandleRef Handle, HandleRef rgn)
        {
            if ((int)rgn.Handle <= 1)
            {
                return GetDCEx(Handle, NullHandleRef, 0x10401);
            }
            return GetDCEx(Handle, rgn, 0x50481);
        }

        /// <summary>
        /// Uses the same threshold on the raw region value as GetWindowDCWithRgn, but with its own
        /// pair of GetDCEx flag sets.
        /// </summary>
        public static IntPtr BeginPaintWindow(HandleRef Handle, IntPtr hrgn)
        {
            if ((int)hrgn <= 1)
            {
                return GetDCEx(Handle, NullHandleRef, 0x10001);
            }
            return GetDCEx(Handle, new HandleRef(null, hrgn), 0x10081);
        }

        /// <summary>
        /// Rectangle.Right and Bottom already lie one past the last pixel, which matches the
        /// exclusive right and bottom edges GDI expects. No adjustment is made.
        /// </summary>
        public static int ExcludeClipRect(HandleRef DC, Rectangle rect)
        {
            return ExcludeClipRect(DC, rect.Left, rect.Top, rect.Right, rect.Bottom);
        }

        /// <summary>
        /// The brush object and brush color in effect before the call are saved. PatBlt paints with
        /// stock object 18 after its DC brush color is set to the converted color. The color is
        /// then restored before the old brush is reselected, so the DC is left as it was found. The
        /// PatBlt result is returned unchanged.
        /// </summary>
        public static bool PatRect(HandleRef DestDC, int x, int y, int Width, int Height, int Rop, Color color)
        {
            IntPtr WhiteBrush = Win32NativeMethods.GetStockObject(18);
            IntPtr OldBrush = Win32NativeMethods.SelectObject(DestDC, new HandleRef(null, WhiteBrush));
            int OldBrushColor = Win32NativeMethods.SetDCBrushColor(DestDC, ColorTranslator.ToWin32(color));

            bool res = Win32NativeMethods.PatBlt(DestDC, x, y, Width, Height, Rop);

            Win32NativeMethods.SetDCBrushColor(DestDC, OldBrushColor);
            Win32NativeMethods.SelectObject(DestDC, new HandleRef(null, OldBrush));
            return res;

        }

        /// <summary>
        /// Both Rectangles are copied into RECT structures passed by reference. The caller's
        /// Rectangles are not modified by whatever the native call writes.
        /// </summary>
        public static bool ScrollWindowEx(HandleRef hWnd, int dx, int dy, Rectangle prcScroll, Rectangle prcClip, IntPtr hrgnUpdate, IntPtr prcUpdate, int flags)
        {
            Win32NativeMethods.RECT rect = new Win32NativeMethods.RECT(prcScroll);
            Win32NativeMethods.RECT clip = new Win32NativeMethods.RECT(prcClip);
            return ScrollWindowEx(hWnd, dx, dy, ref rect, ref clip, hrgnUpdate, prcUpdate, flags);
        }

        /// <summary>
        /// r starts as all zeros, so on failure rect comes back as an empty rectangle at the origin
        /// rather than being left unset. The bool result tells the two cases apart.
        /// </summary>
        public static bool GetWindowRect(HandleRef hwnd, out Rectangle rect)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT(0, 0, 0, 0);
            bool res = Win32NativeMethods.GetWindowRect(hwnd, ref r);
            rect = Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            return res;
        }

        public static bool GetClientRect(HandleRef hwnd, out Rectangle rect)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT(0, 0, 0, 0);
            bool res = Win32NativeMethods.GetClientRect(hwnd, ref r);
            rect = Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            return res;
        }

        /// <summary>
        /// With zero size or no target object, the call passes straight through, which is how the
        /// required buffer size is queried first. Otherwise the region data is read into unmanaged
        /// memory of exactly size bytes, the header is copied into lpRgnData, and the rectangles
        /// that follow the header are copied one by one.
        /// </summary>
        public static unsafe int GetRegionData(HandleRef hRgn, int size, [Out] Win32NativeMethods.RGNDATA lpRgnData)
        {
            int res;
            int i;
            if ((size == 0) || (lpRgnData == null))
            {
                return Win32NativeMethods.IntGetRegionData(hRgn, size, lpRgnData);
            }
            IntPtr pByte = Marshal.AllocCoTaskMem(size);
            res = Win32NativeMethods.IntGetRegionData(hRgn, size, pByte);

            // A Buffer is allocated only when none exists, sized from the nCount just read. A
            // caller-supplied Buffer must hold at least nCount entries, or the copy loop below
            // throws.
            if (lpRgnData.Buffer == null)
            {
                Marshal.PtrToStructure(pByte, lpRgnData);
                lpRgnData.Buffer = new Win32NativeMethods.RECT[lpRgnData.rdh.nCount];
            }
            else
            {
                Marshal.PtrToStructure(pByte, lpRgnData);
            }

            int headerSize = Marshal.SizeOf(typeof(Win32NativeMethods.RGNDATAHEADER));

            for (i = 0; i < lpRgnData.rdh.nCount; i++)
            {

                // Rectangle i sits at headerSize + i * sizeof(RECT) past the start of the block.
                // With a 32-byte header and 16-byte RECTs, rectangle 2 is read from offset 64.
                Win32NativeMethods.RECT* pArray = (Win32NativeMethods.RECT*)((long)pByte + headerSize);
                lpRgnData.Buffer[i] = pArray[i];
            }


            Marshal.FreeCoTaskMem(pByte);
            return res;

        }

        /// <summary>
        /// Count is the total byte size of header plus rectangles, not the rectangle count. It must
        /// cover rdh.nCount RECTs after the header, and RgnData.Buffer must hold that many, or the
        /// writes below overrun. A Count of 0 or less returns IntPtr.Zero without calling the API.
        /// </summary>
        public static unsafe IntPtr ExtCreateRegion(IntPtr XForm, int Count, [In] Win32NativeMethods.RGNDATA RgnData)
        {
            if (Count > 0)
            {
                IntPtr lpRgnData = Marshal.AllocCoTaskMem(Count);
                // The block is freshly allocated, so there is no old content to release, hence
                // false for the delete-old flag. Rectangles are then written after the marshaled
                // header at the same offsets GetRegionData reads from.
                Marshal.StructureToPtr(RgnData, lpRgnData, false);
                int size = Marshal.SizeOf(typeof(Win32NativeMethods.RGNDATAHEADER));
                int i;
                Win32NativeMethods.RECT* pArray;

                for (i = 0; i < RgnData.rdh.nCount; i++)
                {
                    pArray = ((Win32NativeMethods.RECT*)((long)lpRgnData + size));
                    pArray[i] = RgnData.Buffer[i];
                }

                // The region handle returned by GDI belongs to the caller, who must delete it.
                // Only the temporary unmanaged copy is freed here.
                IntPtr m = Win32NativeMethods.ExtCreateRegion(XForm, Count, lpRgnData);
                Marshal.FreeCoTaskMem(lpRgnData);
                return m;
            }
            return IntPtr.Zero;

        }

        /// <summary>
        /// Reads only the header at Data and sizes the block as the header's own size plus one RECT
        /// more than nCount. With cbSizeOfStruct 32, nCount 3 and 16-byte RECTs, that is 32 + 4 *
        /// 16 = 96. A zero pointer or a non-rectangle type yields 0.
        /// </summary>
        public static int CalcRegionDataSize(IntPtr Data)
        {
            int Result = 0;
            if (Data != IntPtr.Zero)
            {
                Win32NativeMethods.RGNDATAHEADER header =
                    (Win32NativeMethods.RGNDATAHEADER)Marshal.PtrToStructure(Data,
                    typeof(Win32NativeMethods.RGNDATAHEADER));

                if (header.iType == (int)Win32NativeMethods.RegionDataType.RDH_RECTANGLES)
                {
                    return (header.cbSizeOfStruct + (header.nCount + 1) *
                        Marshal.SizeOf(typeof(Win32NativeMethods.RECT)));
                }
            }
            return Result;
        }

        /// <summary>
        /// Same formula as the pointer overload, applied to an already marshaled object. A null
        /// object or a non-rectangle type returns 0.
        /// </summary>
        public static int CalcRegionDataSize(Win32NativeMethods.RGNDATA Data)
        {
            int Result = 0;
            if (Data != null && Data.rdh.iType == (int)Win32NativeMethods.RegionDataType.RDH_RECTANGLES)
            {
                return Data.rdh.cbSizeOfStruct + (Data.rdh.nCount + 1) *
                        Marshal.SizeOf(typeof(Win32NativeMethods.RECT));
            }
            return Result;
        }


        /// <summary>
        /// Width and height are saved first because MapWindowPoints moves both corners to screen
        /// space. Left and top are then made relative to the window's screen origin, and right and
        /// bottom are rebuilt from the saved size. With the window at (100,50) and the client
        /// corner mapping to (108,81), a client rect (0,0,200,100) becomes (8,31,208,131). ARect is
        /// untouched if GetWindowRect fails.
        /// </summary>
        public static bool MapClientToWindow(HandleRef Handle, ref Win32NativeMethods.RECT ARect)
        {
            Win32NativeMethods.RECT R = new Win32NativeMethods.RECT();
            bool Result = GetWindowRect(Handle, ref R);
            if (Result)
            {
                int w = ARect.right - ARect.left;
                int h = ARect.bottom - ARect.top;
                MapWindowPoints(Handle, Win32NativeMethods.NullHandleRef, ref ARect, 2);
                ARect.left = ARect.left - R.left;
                ARect.top = ARect.top - R.top;
                ARect.right = ARect.left + w;
                ARect.bottom = ARect.top + h;
            }

            return Result;

        }



        /// <summary>
        /// Only the top-left point is converted; size is kept. POINT is a class here, so
        /// ClientToScreen fills p in place, and the result is p minus the window's screen origin.
        /// If GetWindowRect fails, ARect is returned as given.
        /// </summary>
        public static Rectangle MapClientToWindow(HandleRef Handle, Rectangle ARect)
        {
            Win32NativeMethods.RECT R = new Win32NativeMethods.RECT();
            if (GetWindowRect(Handle, ref R))
            {
                Win32NativeMethods.POINT p = new Win32NativeMethods.POINT(ARect.X, ARect.Y);
                ClientToScreen(Handle, p);
                return new Rectangle(p.x - R.left, p.y - R.top, ARect.Width, ARect.Height);
            }
            return ARect;
        }

        /// <summary>
        /// Only the top-left corner is mapped, so width and height never change. rect is updated
        /// only when the mapping returns a positive value, and a zero return leaves it exactly as
        /// passed.
        /// </summary>
        public static int MapWindowRect(HandleRef Handle, HandleRef hWndTo, ref Rectangle rect)
        {
            Win32NativeMethods.POINT point = new Win32NativeMethods.POINT(rect.X, rect.Y);

            int ret = MapWindowPoints(Handle, hWndTo, point, 1);
            if (ret > 0)
            {
                rect.X = point.x;
                rect.Y = point.y;
            }
            return ret;
        }

        public static int MapWindowPoints(HandleRef hwndFrom, HandleRef hwndTo, ref Point pt)
        {
            Win32NativeMethods.POINT point = new Win32NativeMethods.POINT(pt);

            int ret = MapWindowPoints(hwndFrom, hwndTo, point, 1);
            if (ret > 0)
            {
                pt.X = point.x;
                pt.Y = point.y;
            }
            return ret;
        }

        /// <summary>
        /// Subtracting the window's screen origin gives coordinates relative to the window's outer
        /// top-left, including the non-client area. On failure the point is returned unchanged.
        /// </summary>
        public static Point ScreenToWindow(HandleRef hwnd, Point pt)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT();
            if (GetWindowRect(hwnd, ref r))
            {
                pt.X -= r.left;
                pt.Y -= r.top;
            }
            return pt;
        }

        /// <summary>
        /// The packed value is split into signed 16-bit halves first, so coordinates left of or
        /// above the primary monitor stay negative. A low word of 0xFFF6, for example, becomes X =
        /// -10.
        /// </summary>
        public static Point ScreenToWindow(HandleRef hwnd, IntPtr smallPt)
        {
            Point result = Win32NativeMethods.SmallPointToPoint(smallPt);
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT();
            if (GetWindowRect(hwnd, ref r))
            {
                result.X -= r.left;
                result.Y -= r.top;
            }
            return result;
        }

        /// <summary>
        /// Inverse of ScreenToWindow(Point): it adds the window origin instead of subtracting it.
        /// </summary>
        public static Point WindowToScreen(HandleRef hwnd, Point pt)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT();
            if (GetWindowRect(hwnd, ref r))
            {
                pt.X += r.left;
                pt.Y += r.top;
            }
            return pt;
        }

        public static Point SmallPointToPoint(IntPtr pt)
        {
            return new Point(Util.SignedLOWORD(pt), Util.SignedHIWORD(pt));
        }


        /// <summary>
        /// The Vista check keeps pre-Vista systems, which lack the DWM, from calling into it, and
        /// reports false there. The HRESULT of the native call is not checked, so Result stays
        /// false if the call does not set it.
        /// </summary>
        public static bool DwmIsCompositionEnabled()
        {
            if (SkinUtils.IsVistaOrUp)
            {
                bool Result = false;
                DwmIsCompositionEnabled(out Result);
                return Result;
            }
            else
                return false;
        }


        /// <summary>
        /// The message position comes packed like a mouse lParam and is split with the same signed
        /// LOWORD and HIWORD helpers, so negative screen coordinates survive.
        /// </summary>
        public static Point GetMessagePos()
        {
            int ret = Win32NativeMethods.IntGetMessagePos();
            return new Point(Win32NativeMethods.Util.SignedLOWORD(ret), Win32NativeMethods.Util.SignedHIWORD(ret));
        }

        /// <summary>
        /// rect seeds the RECT but is always overwritten with whatever the native call leaves in
        /// it, whether or not an update region exists.
        /// </summary>
        public static bool GetUpdateRect(HandleRef hWnd, ref Rectangle rect, bool bErase)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT(rect);
            bool result = Win32NativeMethods.GetUpdateRect(hWnd, ref r, bErase);
            rect = r.ToRectangle();
            return result;
        }

        /// <summary>
        /// The int returned is the native region-complexity result; rect is built from the RECT
        /// left zero-initialised if nothing was written.
        /// </summary>
        public static int GetClipBox(HandleRef hdc, out Rectangle rect)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT();
            int res = GetClipBox(hdc, ref r);
            rect = Rectangle.FromLTRB(r.left, r.top, r.right, r.bottom);
            return res;
        }

        /// <summary>
        /// Inverse of MapClientToWindow(Rectangle). The client origin's screen position is
        /// subtracted from the window origin's. With the window at (100,50) and the client origin
        /// at (108,81), a window-relative (8,31) maps to client (0,0). Size is unchanged.
        /// </summary>
        public static Rectangle MapWindowToClient(HandleRef Handle, Rectangle ARect)
        {
            Win32NativeMethods.RECT R = new Win32NativeMethods.RECT();
            if (GetWindowRect(Handle, ref R))
            {
                Win32NativeMethods.POINT p = new Win32NativeMethods.POINT(0, 0);
                ClientToScreen(Handle, p);
                return new Rectangle(ARect.X + R.left - p.x, ARect.Y + R.top - p.y, ARect.Width, ARect.Height);
            }
            return ARect;
        }


        /// <summary>
        /// Empty names and files that do not exist count as not locked. Otherwise the file is
        /// opened with only read sharing, and an invalid handle result (-1) is reported as locked.
        /// The handle is closed in both cases.
        /// </summary>
        public static bool FileIsLocked(string FileName)
        {
            if (string.IsNullOrEmpty(FileName))
                return false;

            if (!System.IO.File.Exists(FileName))
                return false;

            SafeFileHandle f = CreateFile(FileName, int.MinValue, FileShare.Read,
                IntPtr.Zero, FileMode.Open, 0x80, IntPtr.Zero);


            bool result = ((int)f.DangerousGetHandle() == -1);
            f.Close();
            return result;
        }

        /// <summary>
        /// With no source DC, the SIZE and source POINT stay null instead of being built from
        /// destRect and pptSrc, so only position, color key and blend are passed. With a source DC,
        /// destRect's size and pptSrc are sent as well.
        /// </summary>
        public static bool UpdateLayeredWindow(IntPtr hwnd,
            IntPtr hdcDst,
            Rectangle destRect,
            IntPtr hdcSrc,
            Point pptSrc,
            uint crKey,
            [In]ref Win32NativeMethods.BLENDFUNCTION pblend,
            uint dwFlags)
        {
            Win32NativeMethods.POINT p = new Win32NativeMethods.POINT(destRect.X, destRect.Y);
            Win32NativeMethods.SIZE s = null;
            Win32NativeMethods.POINT srcPoint = null;

            if (hdcSrc != IntPtr.Zero)
            {
                s = new Win32NativeMethods.SIZE(destRect.Width, destRect.Height);
                srcPoint = new Win32NativeMethods.POINT(pptSrc.X, pptSrc.Y);
            }
            return UpdateLayeredWindow(hwnd, hdcDst, p, s, hdcSrc, srcPoint, crKey, ref pblend, dwFlags);
        }

        /// <summary>
        /// Builds the BLENDFUNCTION from its parts, with BlendFlags fixed at 0. Unlike the other
        /// overload, it always passes a size and source point, even when hdcSrc is zero.
        /// </summary>
        public static bool UpdateLayeredWindow(IntPtr hwnd,
            IntPtr hdcDst,
            Rectangle destRect,
            IntPtr hdcSrc,
            Point pptSrc,
            uint crKey,
            byte BlendOp, byte SourceConstantAlpha,
            byte AlphaFormat,
            uint dwFlags)
        {
            Win32NativeMethods.BLENDFUNCTION bld = new Win32NativeMethods.BLENDFUNCTION();
            bld.BlendOp = BlendOp;
            bld.BlendFlags = 0;
            bld.SourceConstantAlpha = SourceConstantAlpha;
            bld.AlphaFormat = AlphaFormat;

            return UpdateLayeredWindow(hwnd, hdcDst, new Win32NativeMethods.POINT(destRect.X, destRect.Y),
                new Win32NativeMethods.SIZE(destRect.Width, destRect.Height),
                hdcSrc, new Win32NativeMethods.POINT(pptSrc.X, pptSrc.Y),
                crKey, ref bld, dwFlags);
        }

        public static bool RectVisible(HandleRef hdc, Rectangle rc)
        {
            Win32NativeMethods.RECT r = new Win32NativeMethods.RECT(rc);
            return RectVisible(hdc, ref r);
        }


        /// <summary>
        /// POINT is a class, so the native call fills p in place, and pt is assigned from it
        /// whether or not the call succeeds.
        /// </summary>
        public static bool GetCaretPos(out Point pt)
        {
            Win32NativeMethods.POINT p = new Win32NativeMethods.POINT();
            bool Result = Win32NativeMethods.GetCaretPos(p);
            pt = new Point(p.x, p.y);
            return Result;
        }

        /// <summary>
        /// Point version of MapClientToWindow: client to screen through ClientToScreen, then
        /// relative to the window's screen origin. It falls back to pt if GetWindowRect fails.
        /// </summary>
        public static Point MapClientToWindow(HandleRef Handle, Point pt)
        {
            Win32NativeMethods.RECT R = new Win32NativeMethods.RECT();
            if (GetWindowRect(Handle, ref R))
            {
                Win32NativeMethods.POINT p = new Win32NativeMethods.POINT(pt.X, pt.Y);
                ClientToScreen(Handle, p);
                return new Point(p.x - R.left, p.y - R.top);
            }
            return pt;
        }

        /// <summary>
        /// Same arithmetic as ScreenToWindow(Point), but called through the MapScreenToWindow name.
        /// </summary>
        public static Point MapScreenToWindow(HandleRef Handle, Point pt)
        {
            Win32NativeMethods.RECT R = new Win32NativeMethods.RECT();
            if (GetWindowRect(Handle, ref R))
            {
                return new Point(pt.X - R.left, pt.Y - R.top);
            }
            return pt;
        }


        /// <summary>
        /// cbSize must be set before the call, because SystemParametersInfo checks it for
        /// ANIMATIONINFO. The method returns false whenever iMinAnimate is zero after the call, and
        /// the bool result is not used.
        /// </summary>
        public static bool GetAnimationEnabled()
        {
            Win32NativeMethods.ANIMATIONINFO Info = new Win32NativeMethods.ANIMATIONINFO();
            Info.cbSize = Marshal.SizeOf(Info);

            bool Result = SystemParametersInfo(Win32NativeMethods.SPI_GETANIMATION, Info.cbSize, ref Info, 0);

            return Info.iMinAnimate != 0;
        }

        /// <summary>
        /// The last argument of 0 applies the change for the current session only. It is neither
        /// saved to the user profile nor broadcast as a setting change.
        /// </summary>
        public static void SetAnimationEnabled(bool value)
        {
            Win32NativeMethods.ANIMATIONINFO Info = new Win32NativeMethods.ANIMATIONINFO();
            Info.cbSize = Marshal.SizeOf(Info);
            Info.iMinAnimate = value ? 1 : 0;

            bool Result = SystemParametersInfo(Win32NativeMethods.SPI_SETANIMATION, Info.cbSize, ref Info, 0);

        }

        /// <summary>
        /// Before Windows XP no query is made and false is returned. Otherwise the native call
        /// writes its setting into Result, and any nonzero value means enabled.
        /// </summary>
        public static bool GetFontSmoothingEnabled()
        {
            int Result = 0;
            if (SkinUtils.IsWindowsXPOrUp)
            {
                SystemParametersInfo(Win32NativeMethods.SPI_GETFONTSMOOTHING, 0, ref Result, 0);
            }
            return (Result != 0);
        }

        /// <summary>
        /// The flag travels in the uiParam argument as 1 or 0. As with the getter, nothing is
        /// called on systems older than XP, and the change is not persisted.
        /// </summary>
        public static void SetFontSmoothingEnabled(bool smoothEnabled)
        {
            if (SkinUtils.IsWindowsXPOrUp)
            {
                int SmoothEnabledValue = smoothEnabled ? 1 : 0;
                SystemParametersInfo(Win32NativeMethods.SPI_SETFONTSMOOTHING, SmoothEnabledValue, ref SmoothEnabledValue, 0);
            }
        }
        #endregion
    }
}
