/*
 * Stand-in for the device-independent bitmaps of the Windows gdi32.dll: CreateDIBSection,
 * GetObject and DeleteObject. The skin engine turns its images into 32-bit DIBs and reads and
 * writes their pixels itself (DORLAVIO.GDI.WindowsBitmap), so a DIB here is real pixel memory
 * that GetObject describes and DeleteObject frees. Nothing draws into it: the drawing functions
 * stay neutral. Any other object is unknown here (GetObject 0, DeleteObject FALSE).
 */
#include "win32stub.h"
#include <pthread.h>

typedef struct {
    DWORD biSize;
    LONG biWidth, biHeight;
    SHORT biPlanes, biBitCount;
    DWORD biCompression, biSizeImage;
} DIBHEADER;

typedef struct {
    LONG bmType, bmWidth, bmHeight, bmWidthBytes;
    SHORT bmPlanes, bmBitsPixel;
    void *bmBits;
} BITMAPDESC;

typedef struct dib {
    struct dib *next;
    BITMAPDESC desc;
} DIB;

static DIB *dibs;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static DIB **find(const void *obj)
{
    DIB **p = &dibs;
    while (*p && *p != obj)
        p = &(*p)->next;
    return p;
}

EXPORT HBITMAP CreateDIBSection(HDC hdc, const DIBHEADER *bmi, UINT usage, void **bits, HANDLE section, DWORD offset)
{
    (void)hdc; (void)usage; (void)section; (void)offset;
    if (bits)
        *bits = NULL;
    if (!bmi || bmi->biWidth <= 0 || bmi->biHeight == 0 || bmi->biBitCount <= 0)
        return NULL;
    LONG height = bmi->biHeight < 0 ? -bmi->biHeight : bmi->biHeight;
    /* Rows are padded to 4 bytes, as in Windows. */
    LONG stride = (LONG)((((size_t)bmi->biWidth * bmi->biBitCount + 31) & ~(size_t)31) >> 3);
    DIB *d = calloc(1, sizeof(DIB) + (size_t)stride * height);
    if (!d)
        return NULL;
    d->desc.bmWidth = bmi->biWidth;
    d->desc.bmHeight = height;
    d->desc.bmWidthBytes = stride;
    d->desc.bmPlanes = 1;
    d->desc.bmBitsPixel = bmi->biBitCount;
    d->desc.bmBits = d + 1;
    pthread_mutex_lock(&lock);
    d->next = dibs;
    dibs = d;
    pthread_mutex_unlock(&lock);
    if (bits)
        *bits = d->desc.bmBits;
    return d;
}

EXPORT INT GetObject(HGDIOBJ obj, INT size, void *buffer)
{
    INT n = 0;
    pthread_mutex_lock(&lock);
    DIB *d = obj ? *find(obj) : NULL;
    if (d) {
        n = (INT)sizeof(BITMAPDESC);
        if (buffer) {
            if (size < n)
                n = size;
            memcpy(buffer, &d->desc, (size_t)n);
        }
    }
    pthread_mutex_unlock(&lock);
    return n;
}

EXPORT BOOL DeleteObject(HGDIOBJ obj)
{
    pthread_mutex_lock(&lock);
    DIB **p = obj ? find(obj) : NULL;
    DIB *d = p ? *p : NULL;
    if (d)
        *p = d->next;
    pthread_mutex_unlock(&lock);
    free(d);
    return d != NULL;
}
