/*
 * Stand-in for the Windows gdi32.dll (the host is Windows; this is Linux): the entry points
 * that Win32NativeMethods declares, with their Windows signatures. No DC, region or other GDI
 * object exists here, so each one answers "nothing happened": 0 / FALSE / NULL, and the getters
 * hand back an empty rectangle. GetDeviceCaps answers the screen resolution, 96 dots per inch,
 * which SkinUtils reads to scale the skin. DIB sections are the exception: WindowsBitmap reads
 * and writes their pixels, so CreateDIBSection makes the pixel memory for real, GetObject
 * describes it and DeleteObject frees it.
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
NEUTRAL BOOL DeleteDC(HDC hdc) { (void)hdc; return FALSE; }
EXPORT INT GetDeviceCaps(HDC hdc, INT index)
{
    (void)hdc;
    return (index == LOGPIXELSX || index == LOGPIXELSY) ? 96 : 0;
}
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

/* DIB sections. Each is kept in a list, so GetObject and DeleteObject tell their own handles
 * from any other, for which they answer 0 / FALSE. */
typedef struct { LONG bmType, bmWidth, bmHeight, bmWidthBytes; uint16_t bmPlanes, bmBitsPixel; void *bmBits; } BITMAP;
typedef struct dib { struct dib *next; BITMAP bm; } DIB;
static DIB *dibs;
static char dibs_lock;
static void lock_dibs(void) { while (__atomic_test_and_set(&dibs_lock, __ATOMIC_ACQUIRE)) ; }
static void unlock_dibs(void) { __atomic_clear(&dibs_lock, __ATOMIC_RELEASE); }

/* The DIB section with this handle, taken off the list when unlink is set; call it locked. */
static DIB *find_dib(HGDIOBJ obj, int unlink)
{
    for (DIB **p = &dibs; *p; p = &(*p)->next)
        if (*p == obj) {
            DIB *d = *p;
            if (unlink)
                *p = d->next;
            return d;
        }
    return NULL;
}

EXPORT HBITMAP CreateDIBSection(HDC hdc, const void *bmi, UINT usage, void **bits, HANDLE section, DWORD offset)
{
    /* BITMAPINFOHEADER: biSize, biWidth, biHeight (negative for top-down rows), biPlanes, biBitCount. */
    const BYTE *header = bmi;
    LONG width, height;
    uint16_t bpp;
    (void)hdc; (void)usage; (void)section; (void)offset;
    if (bits)
        *bits = NULL;
    if (!header)
        return NULL;
    memcpy(&width, header + 4, 4);
    memcpy(&height, header + 8, 4);
    memcpy(&bpp, header + 14, 2);
    if (width <= 0 || height == 0 || height == INT32_MIN ||
        !(bpp == 1 || bpp == 4 || bpp == 8 || bpp == 16 || bpp == 24 || bpp == 32))
        return NULL;
    LONG rows = height < 0 ? -height : height;
    /* Rows are padded to whole DWORDs, as in Windows. */
    size_t stride = (((size_t)width * bpp + 31) & ~(size_t)31) / 8;
    DIB *d = calloc(1, sizeof(DIB));
    void *pixels = d ? calloc((size_t)rows, stride) : NULL;
    if (!pixels) {
        free(d);
        return NULL;
    }
    d->bm.bmWidth = width;
    d->bm.bmHeight = rows;
    d->bm.bmWidthBytes = (LONG)stride;
    d->bm.bmPlanes = 1;
    d->bm.bmBitsPixel = bpp;
    d->bm.bmBits = pixels;
    lock_dibs();
    d->next = dibs;
    dibs = d;
    unlock_dibs();
    if (bits)
        *bits = pixels;
    return d;
}

EXPORT INT GetObject(HGDIOBJ obj, INT size, void *buffer)
{
    INT n = 0;
    lock_dibs();
    DIB *d = find_dib(obj, 0);
    if (d) {
        n = (INT)sizeof(BITMAP);
        if (buffer) {
            if (size < n)
                n = size > 0 ? size : 0;
            memcpy(buffer, &d->bm, (size_t)n);
        }
    }
    unlock_dibs();
    return n;
}

EXPORT BOOL DeleteObject(HGDIOBJ obj)
{
    lock_dibs();
    DIB *d = find_dib(obj, 1);
    unlock_dibs();
    if (!d)
        return FALSE;
    free(d->bm.bmBits);
    free(d);
    return TRUE;
}
