/*
 * Stand-in for the Windows ole32.dll (the host is Windows; this is Linux): OleDraw and the
 * storage-on-memory functions, with their Windows signatures. No object is drawn and no storage
 * is made; they answer E_NOTIMPL.
 */
#include "win32stub.h"

#define E_NOTIMPL ((HRESULT)0x80004001)

NEUTRAL HRESULT OleDraw(void *unknown, DWORD aspect, HDC hdc, const RECT *bounds) { (void)unknown; (void)aspect; (void)hdc; (void)bounds; return E_NOTIMPL; }
NEUTRAL HRESULT CreateILockBytesOnHGlobal(HANDLE hGlobal, BOOL deleteOnRelease, void **lockBytes) { (void)hGlobal; (void)deleteOnRelease; *lockBytes = NULL; return E_NOTIMPL; }
NEUTRAL HRESULT StgCreateDocfileOnILockBytes(void *lockBytes, DWORD mode, DWORD reserved, void **storage) { (void)lockBytes; (void)mode; (void)reserved; *storage = NULL; return E_NOTIMPL; }
