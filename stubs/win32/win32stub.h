/* Shared declarations of the Windows API stand-in (see kernel32.c). */
#ifndef WIN32STUB_H
#define WIN32STUB_H
#include <limits.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

#define EXPORT __attribute__((visibility("default")))
/* Neutral entry points are weak, so that a file here that does the real work for one of them
 * (with a plain EXPORT definition) takes its place when the library is linked. */
#define NEUTRAL EXPORT __attribute__((weak))
typedef int BOOL;
typedef int32_t INT;
typedef uint32_t UINT;
typedef int32_t LONG;
typedef int16_t SHORT;
typedef uint8_t BYTE;
typedef uint32_t DWORD;
typedef uint32_t COLORREF;
typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef intptr_t LONG_PTR;
typedef uintptr_t UINT_PTR;
typedef void *HANDLE;
typedef HANDLE HWND, HDC, HRGN, HBITMAP, HGDIOBJ, HCURSOR, HIMC;
#define FALSE 0
#define TRUE 1

typedef struct { LONG left, top, right, bottom; } RECT;
typedef struct { LONG x, y; } POINT;
typedef struct { LONG cx, cy; } SIZE;
typedef struct { BYTE BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat; } BLENDFUNCTION;
typedef struct {
    HWND hwnd;
    UINT message;
    UINT_PTR wParam;
    LONG_PTR lParam;
    DWORD time;
    POINT pt;
} MSG;

#endif
