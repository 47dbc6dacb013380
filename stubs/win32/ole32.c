/*
 * Stand-in for the Windows ole32.dll (the host is Windows; this is Linux): OleDraw, with its
 * Windows signature. No object is drawn; it answers E_NOTIMPL.
 */
#include "win32stub.h"

#define E_NOTIMPL ((HRESULT)0x80004001)

NEUTRAL HRESULT OleDraw(void *unknown, DWORD aspect, HDC hdc, const RECT *bounds) { (void)unknown; (void)aspect; (void)hdc; (void)bounds; return E_NOTIMPL; }
