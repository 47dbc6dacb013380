/*
 * Stand-in for the Windows user32.dll (the host is Windows; this is Linux): the entry points
 * that Win32NativeMethods declares, with their Windows signatures. No window, DC, caret, timer or
 * message exists here, so each one answers "nothing happened": 0 / FALSE / NULL, and the
 * getters hand back an empty rectangle or point; GetCursorPos answers where the pointer is.
 *
 * Where the managed declaration reads a LONG as an IntPtr (GetWindowLong, SetWindowLong,
 * SetClassLong), the result is declared pointer-sized here so that it fills the whole register.
 */
#include "win32stub.h"
#include <dlfcn.h>
#include <pthread.h>

/* Windows and window data */
NEUTRAL LONG_PTR CallWindowProc(void *wndProc, HWND hwnd, UINT msg, UINT_PTR wParam, LONG_PTR lParam)
{ (void)wndProc; (void)hwnd; (void)msg; (void)wParam; (void)lParam; return 0; }
NEUTRAL LONG_PTR GetWindowLong(HWND hwnd, INT index) { (void)hwnd; (void)index; return 0; }
NEUTRAL LONG_PTR GetWindowLongPtr(HWND hwnd, INT index) { (void)hwnd; (void)index; return 0; }
NEUTRAL LONG_PTR SetWindowLong(HWND hwnd, INT index, LONG_PTR value) { (void)hwnd; (void)index; (void)value; return 0; }
NEUTRAL LONG_PTR SetWindowLongPtr(HWND hwnd, INT index, LONG_PTR value) { (void)hwnd; (void)index; (void)value; return 0; }
NEUTRAL LONG_PTR SetClassLong(HWND hwnd, INT index, LONG_PTR value) { (void)hwnd; (void)index; (void)value; return 0; }
NEUTRAL LONG_PTR SetClassLongPtr(HWND hwnd, INT index, LONG_PTR value) { (void)hwnd; (void)index; (void)value; return 0; }
NEUTRAL BOOL GetWindowPlacement(HWND hwnd, void *placement) { (void)hwnd; (void)placement; return FALSE; }
NEUTRAL BOOL GetWindowRect(HWND hwnd, RECT *rect) { (void)hwnd; if (rect) memset(rect, 0, sizeof(*rect)); return FALSE; }
NEUTRAL BOOL GetClientRect(HWND hwnd, RECT *rect) { (void)hwnd; if (rect) memset(rect, 0, sizeof(*rect)); return FALSE; }
NEUTRAL BOOL GetUpdateRect(HWND hwnd, RECT *rect, BOOL erase) { (void)hwnd; (void)erase; if (rect) memset(rect, 0, sizeof(*rect)); return FALSE; }
NEUTRAL BOOL ClientToScreen(HWND hwnd, POINT *pt) { (void)hwnd; (void)pt; return FALSE; }
NEUTRAL BOOL IsWindow(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL IsWindowVisible(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL IsWindowEnabled(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL IsWindowUnicode(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL IsChild(HWND parent, HWND hwnd) { (void)parent; (void)hwnd; return FALSE; }
NEUTRAL HWND WindowFromPoint(POINT pt) { (void)pt; return NULL; }
NEUTRAL HWND WindowFromDC(HDC hdc) { (void)hdc; return NULL; }
NEUTRAL HWND GetWindow(HWND hwnd, UINT cmd) { (void)hwnd; (void)cmd; return NULL; }
NEUTRAL HWND GetParent(HWND hwnd) { (void)hwnd; return NULL; }
NEUTRAL HWND SetParent(HWND child, HWND parent) { (void)child; (void)parent; return NULL; }
NEUTRAL HWND GetAncestor(HWND hwnd, UINT flags) { (void)hwnd; (void)flags; return NULL; }
NEUTRAL HWND GetFocus(void) { return NULL; }
NEUTRAL HWND GetActiveWindow(void) { return NULL; }
NEUTRAL HWND SetActiveWindow(HWND hwnd) { (void)hwnd; return NULL; }
NEUTRAL HWND GetForegroundWindow(void) { return NULL; }
NEUTRAL BOOL SetForegroundWindow(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL ShowWindow(HWND hwnd, INT cmdShow) { (void)hwnd; (void)cmdShow; return FALSE; }
NEUTRAL BOOL SetWindowPos(HWND hwnd, HWND after, INT x, INT y, INT cx, INT cy, UINT flags)
{ (void)hwnd; (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags; return FALSE; }
NEUTRAL BOOL AnimateWindow(HWND hwnd, DWORD time, DWORD flags) { (void)hwnd; (void)time; (void)flags; return FALSE; }
NEUTRAL BOOL EndMenu(void) { return FALSE; }
NEUTRAL BOOL PrintWindow(HWND hwnd, HDC hdc, UINT flags) { (void)hwnd; (void)hdc; (void)flags; return FALSE; }

/* DCs, regions, painting and coordinates */
NEUTRAL HDC GetDC(HWND hwnd) { (void)hwnd; return NULL; }
NEUTRAL HDC GetDCEx(HWND hwnd, HRGN clip, DWORD flags) { (void)hwnd; (void)clip; (void)flags; return NULL; }
NEUTRAL HDC GetWindowDC(HWND hwnd) { (void)hwnd; return NULL; }
NEUTRAL INT ReleaseDC(HWND hwnd, HDC hdc) { (void)hwnd; (void)hdc; return 0; }
NEUTRAL INT GetWindowRgn(HWND hwnd, HRGN rgn) { (void)hwnd; (void)rgn; return 0; }
NEUTRAL INT SetWindowRgn(HWND hwnd, HRGN rgn, BOOL redraw) { (void)hwnd; (void)rgn; (void)redraw; return 0; }
NEUTRAL BOOL ValidateRgn(HWND hwnd, HRGN rgn) { (void)hwnd; (void)rgn; return FALSE; }
NEUTRAL BOOL InvalidateRect(HWND hwnd, const RECT *rect, BOOL erase) { (void)hwnd; (void)rect; (void)erase; return FALSE; }
NEUTRAL BOOL LockWindowUpdate(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL INT MapWindowPoints(HWND from, HWND to, POINT *points, UINT count) { (void)from; (void)to; (void)points; (void)count; return 0; }
NEUTRAL INT ScrollWindowEx(HWND hwnd, INT dx, INT dy, const RECT *scroll, const RECT *clip, HRGN update, RECT *updateRect, UINT flags)
{ (void)hwnd; (void)dx; (void)dy; (void)scroll; (void)clip; (void)update; (void)updateRect; (void)flags; return 0; }
NEUTRAL BOOL DrawEdge(HDC hdc, RECT *rect, UINT edge, UINT flags) { (void)hdc; (void)rect; (void)edge; (void)flags; return FALSE; }
NEUTRAL BOOL DrawFocusRect(HDC hdc, const RECT *rect) { (void)hdc; (void)rect; return FALSE; }
NEUTRAL BOOL DrawFrameControl(HDC hdc, RECT *rect, UINT type, UINT state) { (void)hdc; (void)rect; (void)type; (void)state; return FALSE; }
NEUTRAL DWORD GetSysColor(INT index) { (void)index; return 0; }
NEUTRAL HCURSOR SetCursor(HCURSOR cursor) { (void)cursor; return NULL; }

/* The pointer is the X display's (DISPLAY), read as Mono's Windows Forms reads it: XQueryPointer
 * on the root window, through libX11 loaded at the first call. Without a display: (0,0), FALSE. */
typedef void *(*XOpenDisplayFn)(const char *);
typedef unsigned long (*XDefaultRootWindowFn)(void *);
typedef int (*XQueryPointerFn)(void *, unsigned long, unsigned long *, unsigned long *, int *, int *, int *, int *, unsigned int *);
EXPORT BOOL GetCursorPos(POINT *pt)
{
    static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
    static void *display;
    static XDefaultRootWindowFn rootWindow;
    static XQueryPointerFn queryPointer;
    unsigned long root, child;
    int x = 0, y = 0, wx, wy;
    unsigned int mask;
    BOOL ok = FALSE;
    pthread_mutex_lock(&lock);
    if (display == NULL) {
        void *x11 = dlopen("libX11.so.6", RTLD_NOW);
        XOpenDisplayFn openDisplay = x11 ? (XOpenDisplayFn)dlsym(x11, "XOpenDisplay") : NULL;
        rootWindow = x11 ? (XDefaultRootWindowFn)dlsym(x11, "XDefaultRootWindow") : NULL;
        queryPointer = x11 ? (XQueryPointerFn)dlsym(x11, "XQueryPointer") : NULL;
        display = openDisplay && rootWindow && queryPointer ? openDisplay(NULL) : NULL;
    }
    if (display != NULL)
        ok = queryPointer(display, rootWindow(display), &root, &child, &x, &y, &wx, &wy, &mask) != 0;
    pthread_mutex_unlock(&lock);
    if (pt) {
        pt->x = ok ? x : 0;
        pt->y = ok ? y : 0;
    }
    return ok;
}

/* Caret, keyboard and timers */
NEUTRAL BOOL CreateCaret(HWND hwnd, HBITMAP bitmap, INT width, INT height) { (void)hwnd; (void)bitmap; (void)width; (void)height; return FALSE; }
NEUTRAL BOOL ShowCaret(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL HideCaret(HWND hwnd) { (void)hwnd; return FALSE; }
NEUTRAL BOOL SetCaretPos(INT x, INT y) { (void)x; (void)y; return FALSE; }
NEUTRAL BOOL GetCaretPos(POINT *pt) { if (pt) pt->x = pt->y = 0; return FALSE; }
NEUTRAL SHORT GetKeyState(INT key) { (void)key; return 0; }
/* The managed side passes the timer id as a 32-bit int and reads the result as one. */
NEUTRAL INT SetTimer(HWND hwnd, INT id, UINT elapse, void *proc) { (void)hwnd; (void)id; (void)elapse; (void)proc; return 0; }
NEUTRAL BOOL KillTimer(HWND hwnd, INT id) { (void)hwnd; (void)id; return FALSE; }

/* Messages: no window receives them and the queue holds no message, but for one: there is no
 * mouse here, so no button is ever held down, and a loop that takes messages until the left button
 * is let go (a scroll bar's thumb drag) gets that release at once, at the point GetCursorPos gives. */
#define WM_LBUTTONUP 0x0202
#define PM_REMOVE 0x0001
NEUTRAL LONG_PTR SendMessage(HWND hwnd, UINT msg, UINT_PTR wParam, LONG_PTR lParam) { (void)hwnd; (void)msg; (void)wParam; (void)lParam; return 0; }
NEUTRAL BOOL PeekMessage(MSG *msg, HWND hwnd, UINT min, UINT max, UINT remove)
{
    if (msg == NULL || hwnd != NULL || !(remove & PM_REMOVE) || ((min || max) && (min > WM_LBUTTONUP || max < WM_LBUTTONUP)))
        return FALSE;
    memset(msg, 0, sizeof(*msg));
    msg->message = WM_LBUTTONUP;
    GetCursorPos(&msg->pt);
    return TRUE;
}
NEUTRAL BOOL TranslateMessage(const MSG *msg) { (void)msg; return FALSE; }
NEUTRAL LONG_PTR DispatchMessage(const MSG *msg) { (void)msg; return 0; }
NEUTRAL LONG_PTR DispatchMessageA(const MSG *msg) { (void)msg; return 0; }
NEUTRAL LONG_PTR DispatchMessageW(const MSG *msg) { (void)msg; return 0; }
NEUTRAL BOOL WaitMessage(void) { return FALSE; }
NEUTRAL LONG GetMessageTime(void) { return 0; }
NEUTRAL DWORD GetMessagePos(void) { return 0; }

/* Layered windows and system parameters */
NEUTRAL BOOL SetLayeredWindowAttributes(HWND hwnd, COLORREF key, BYTE alpha, DWORD flags) { (void)hwnd; (void)key; (void)alpha; (void)flags; return FALSE; }
NEUTRAL BOOL UpdateLayeredWindow(HWND hwnd, HDC dst, POINT *ptDst, SIZE *size, HDC src, POINT *ptSrc, COLORREF key, BLENDFUNCTION *blend, DWORD flags)
{ (void)hwnd; (void)dst; (void)ptDst; (void)size; (void)src; (void)ptSrc; (void)key; (void)blend; (void)flags; return FALSE; }
NEUTRAL BOOL UpdateLayeredWindowIndirect(HWND hwnd, const void *info) { (void)hwnd; (void)info; return FALSE; }
NEUTRAL BOOL SystemParametersInfo(UINT action, UINT param, void *value, UINT winIni) { (void)action; (void)param; (void)value; (void)winIni; return FALSE; }

/* Window properties (ScrollBarAPIHookHelper): no window has one. */
NEUTRAL HANDLE GetProp(HWND hwnd, const void *name) { (void)hwnd; (void)name; return NULL; }
