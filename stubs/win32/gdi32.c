/*
 * Stand-in for the Windows gdi32.dll (the host is Windows; this is Linux): the entry points
 * that Win32NativeMethods declares, with their Windows signatures. No DC, bitmap, region or
 * other GDI object exists here, so each one answers "nothing happened": 0 / FALSE / NULL, and
 * the getters hand back an empty rectangle. GetDeviceCaps answers the screen resolution, 96 dots
 * per inch, which SkinUtils reads to scale the skin.
 */
#include "win32stub.h"

#define LOGPIXELSX 88
#define LOGPIXELSY 90

/* Regions */
NEUTRAL INT CombineRgn(HRGN dst, HRGN src1, HRGN src2, INT mode) { (void)dst; (void)src1; (void)src2; (void)mode; return 0; }
NEUTRAL HRGN CreateEllipticRgn(INT x1, INT y1, INT x2, INT y2) { (void)x1; (void)y1; (void)x2; (void)y2; return NULL; }
NEUTRAL HRGN CreateRectRgn(INT x1, INT y1, INT x2, INT y2) { (void)x1; (void)y1; (void)x2; (void)y2; return NULL; }
NEUTRAL HRGN CreateRoundRectRgn(INT x1, INT y1, INT x2, INT y2, INT w, INT h) { (void)x1; (void)y1; (void)x2; (void)y2; (void)w; (void)h; return NULL; }
NEUTRAL INT OffsetRgn(HRGN rgn, INT x, INT y) { (void)rgn; (void)x; (void)y; return 0; }
NEUTRAL HRGN ExtCreateRegion(const void *xform, DWORD count, const void *data) { (void)xform; (void)count; (void)data; return NULL; }
NEUTRAL DWORD GetRegionData(HRGN rgn, DWORD count, void *data) { (void)rgn; (void)count; (void)data; return 0; }

/* DCs and bitmaps */
NEUTRAL HBITMAP CreateCompatibleBitmap(HDC hdc, INT width, INT height) { (void)hdc; (void)width; (void)height; return NULL; }
NEUTRAL HDC CreateCompatibleDC(HDC hdc) { (void)hdc; return NULL; }
NEUTRAL HBITMAP CreateDIBSection(HDC hdc, const void *bmi, UINT usage, void **bits, HANDLE section, DWORD offset)
{ (void)hdc; (void)bmi; (void)usage; (void)section; (void)offset; if (bits) *bits = NULL; return NULL; }
NEUTRAL BOOL DeleteDC(HDC hdc) { (void)hdc; return FALSE; }
NEUTRAL BOOL DeleteObject(HGDIOBJ obj) { (void)obj; return FALSE; }
EXPORT INT GetDeviceCaps(HDC hdc, INT index)
{
    (void)hdc;
    return (index == LOGPIXELSX || index == LOGPIXELSY) ? 96 : 0;
}
NEUTRAL INT GetObject(HGDIOBJ obj, INT size, void *buffer) { (void)obj; (void)size; (void)buffer; return 0; }
NEUTRAL HGDIOBJ GetStockObject(INT index) { (void)index; return NULL; }
NEUTRAL INT SaveDC(HDC hdc) { (void)hdc; return 0; }
NEUTRAL BOOL RestoreDC(HDC hdc, INT saved) { (void)hdc; (void)saved; return FALSE; }
NEUTRAL HGDIOBJ SelectObject(HDC hdc, HGDIOBJ obj) { (void)hdc; (void)obj; return NULL; }
NEUTRAL COLORREF SetDCBrushColor(HDC hdc, COLORREF color) { (void)hdc; (void)color; return 0; }
NEUTRAL COLORREF SetBkColor(HDC hdc, COLORREF color) { (void)hdc; (void)color; return 0; }
NEUTRAL COLORREF SetTextColor(HDC hdc, COLORREF color) { (void)hdc; (void)color; return 0; }
NEUTRAL INT SetStretchBltMode(HDC hdc, INT mode) { (void)hdc; (void)mode; return 0; }

/* Drawing and clipping */
NEUTRAL INT ExcludeClipRect(HDC hdc, INT left, INT top, INT right, INT bottom) { (void)hdc; (void)left; (void)top; (void)right; (void)bottom; return 0; }
NEUTRAL INT GetClipBox(HDC hdc, RECT *rect) { (void)hdc; if (rect) memset(rect, 0, sizeof(*rect)); return 0; }
NEUTRAL BOOL OffsetWindowOrgEx(HDC hdc, INT x, INT y, POINT *old) { (void)hdc; (void)x; (void)y; (void)old; return FALSE; }
NEUTRAL BOOL PatBlt(HDC hdc, INT x, INT y, INT w, INT h, DWORD rop) { (void)hdc; (void)x; (void)y; (void)w; (void)h; (void)rop; return FALSE; }
NEUTRAL BOOL RectVisible(HDC hdc, const RECT *rect) { (void)hdc; (void)rect; return FALSE; }
NEUTRAL BOOL StretchBlt(HDC dst, INT xd, INT yd, INT wd, INT hd, HDC src, INT xs, INT ys, INT ws, INT hs, DWORD rop)
{ (void)dst; (void)xd; (void)yd; (void)wd; (void)hd; (void)src; (void)xs; (void)ys; (void)ws; (void)hs; (void)rop; return FALSE; }

/* SkinPaintEventArgs.FixAlphaChannel: no bitmap is selected into any DC here. */
NEUTRAL HGDIOBJ GetCurrentObject(HDC dc, UINT type) { (void)dc; (void)type; return NULL; }
NEUTRAL BOOL LPtoDP(HDC dc, POINT *points, INT count) { (void)dc; (void)points; (void)count; return FALSE; }
