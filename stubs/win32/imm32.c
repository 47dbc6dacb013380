/*
 * Stand-in for the Windows imm32.dll (the host is Windows; this is Linux): the input-method
 * entry points that Win32NativeMethods declares, with their Windows signatures. There is no
 * input method context here; each one answers 0 / FALSE / NULL.
 */
#include "win32stub.h"

NEUTRAL HIMC ImmCreateContext(void) { return NULL; }
NEUTRAL BOOL ImmDestroyContext(HIMC himc) { (void)himc; return FALSE; }
NEUTRAL HIMC ImmGetContext(HWND hwnd) { (void)hwnd; return NULL; }
NEUTRAL BOOL ImmReleaseContext(HWND hwnd, HIMC himc) { (void)hwnd; (void)himc; return FALSE; }
NEUTRAL HIMC ImmAssociateContext(HWND hwnd, HIMC himc) { (void)hwnd; (void)himc; return NULL; }
NEUTRAL BOOL ImmGetOpenStatus(HIMC himc) { (void)himc; return FALSE; }
NEUTRAL BOOL ImmSetOpenStatus(HIMC himc, BOOL open) { (void)himc; (void)open; return FALSE; }
NEUTRAL BOOL ImmGetConversionStatus(HIMC himc, DWORD *conversion, DWORD *sentence) { (void)himc; (void)conversion; (void)sentence; return FALSE; }
NEUTRAL BOOL ImmSetCompositionFont(HIMC himc, void *logFont) { (void)himc; (void)logFont; return FALSE; }
NEUTRAL BOOL ImmSetCompositionWindow(HIMC himc, void *compForm) { (void)himc; (void)compForm; return FALSE; }
