/*
 * Stand-in for the Windows gdi32.dll, user32.dll and comctl32.dll entry points that only the
 * GDI layer declares (DORLAVIO.GDI.IntSafeNativeMethods). The host is Windows; this is Linux.
 * Nothing is drawn: each call answers "nothing happened" (0 / FALSE / NULL, an empty rectangle).
 */
#include "win32stub.h"

#define DT_CALCRECT 0x400

/* Device context modes, transform and clipping. */
NEUTRAL COLORREF GetNearestColor(HDC dc, COLORREF color) { (void)dc; (void)color; return 0; }
NEUTRAL int SetGraphicsMode(HDC dc, int mode) { (void)dc; (void)mode; return 0; }
NEUTRAL int GetGraphicsMode(HDC dc) { (void)dc; return 0; }
NEUTRAL int GetStretchBltMode(HDC dc) { (void)dc; return 0; }
NEUTRAL BOOL SetWorldTransform(HDC dc, const void *xform) { (void)dc; (void)xform; return FALSE; }
NEUTRAL int IntersectClipRect(HDC dc, int left, int top, int right, int bottom)
{
    (void)dc; (void)left; (void)top; (void)right; (void)bottom;
    return 0;
}
NEUTRAL int SelectClipRgn(HDC dc, HGDIOBJ rgn) { (void)dc; (void)rgn; return 0; }
NEUTRAL int ExtSelectClipRgn(HDC dc, HGDIOBJ rgn, int mode) { (void)dc; (void)rgn; (void)mode; return 0; }
NEUTRAL BOOL BitBlt(HDC dest, int x, int y, int width, int height, HDC src, int srcX, int srcY, DWORD rop)
{
    (void)dest; (void)x; (void)y; (void)width; (void)height; (void)src; (void)srcX; (void)srcY; (void)rop;
    return FALSE;
}

/* Brushes, pens, fonts and bitmaps: none is made. */
NEUTRAL HGDIOBJ CreateSolidBrush(COLORREF color) { (void)color; return NULL; }
NEUTRAL HGDIOBJ CreateBrushIndirect(const void *logBrush) { (void)logBrush; return NULL; }
NEUTRAL HGDIOBJ CreateHatchBrush(int style, COLORREF color) { (void)style; (void)color; return NULL; }
NEUTRAL HGDIOBJ CreatePatternBrush(HGDIOBJ bitmap) { (void)bitmap; return NULL; }
NEUTRAL HGDIOBJ CreatePen(int style, int width, COLORREF color) { (void)style; (void)width; (void)color; return NULL; }
NEUTRAL HGDIOBJ CreateFontIndirectW(const void *logFont) { (void)logFont; return NULL; }
NEUTRAL HGDIOBJ CreateBitmap(int width, int height, unsigned planes, unsigned bitsPerPixel, const void *bits)
{
    (void)width; (void)height; (void)planes; (void)bitsPerPixel; (void)bits;
    return NULL;
}

/* Drawing. */
NEUTRAL BOOL MoveToEx(HDC dc, int x, int y, POINT *old) { (void)dc; (void)x; (void)y; (void)old; return FALSE; }
NEUTRAL BOOL LineTo(HDC dc, int x, int y) { (void)dc; (void)x; (void)y; return FALSE; }
NEUTRAL BOOL Rectangle(HDC dc, int left, int top, int right, int bottom)
{
    (void)dc; (void)left; (void)top; (void)right; (void)bottom;
    return FALSE;
}
NEUTRAL BOOL RoundRect(HDC dc, int left, int top, int right, int bottom, int width, int height)
{
    (void)dc; (void)left; (void)top; (void)right; (void)bottom; (void)width; (void)height;
    return FALSE;
}
NEUTRAL BOOL Ellipse(HDC dc, int left, int top, int right, int bottom)
{
    (void)dc; (void)left; (void)top; (void)right; (void)bottom;
    return FALSE;
}
NEUTRAL BOOL Polygon(HDC dc, const POINT *points, int count) { (void)dc; (void)points; (void)count; return FALSE; }
NEUTRAL BOOL Polyline(HDC dc, const POINT *points, int count) { (void)dc; (void)points; (void)count; return FALSE; }
NEUTRAL int FillRect(HDC dc, const RECT *rect, HGDIOBJ brush) { (void)dc; (void)rect; (void)brush; return 0; }
NEUTRAL BOOL DrawIconEx(HDC dc, int x, int y, void *icon, int width, int height, unsigned step, HGDIOBJ brush, unsigned flags)
{
    (void)dc; (void)x; (void)y; (void)icon; (void)width; (void)height; (void)step; (void)brush; (void)flags;
    return FALSE;
}
NEUTRAL BOOL ImageList_DrawEx(void *list, int index, HDC dc, int x, int y, int dx, int dy, COLORREF back, COLORREF fore, unsigned style)
{
    (void)list; (void)index; (void)dc; (void)x; (void)y; (void)dx; (void)dy; (void)back; (void)fore; (void)style;
    return FALSE;
}

/* Text: nothing is drawn, and text measures as empty. */
NEUTRAL int SetBkMode(HDC dc, int mode) { (void)dc; (void)mode; return 0; }
NEUTRAL BOOL GetTextExtentPoint32W(HDC dc, const WCHAR *text, int count, SIZE *size)
{
    (void)dc; (void)text; (void)count; (void)size;
    return FALSE;
}
NEUTRAL int DrawTextExW(HDC dc, WCHAR *text, int count, RECT *rect, unsigned format, void *params)
{
    (void)dc; (void)text; (void)count; (void)params;
    if ((format & DT_CALCRECT) && rect) {
        rect->right = rect->left;
        rect->bottom = rect->top;
    }
    return 0;
}
