/*
 * Stand-in for the Windows shell32.dll and user32.dll entry points that the app (005) declares
 * (FileShell32, User32). The host is Windows; here there is no shell, so they answer "nothing
 * happened": SHGetFileInfo finds no icon or type name and DestroyIcon frees nothing.
 */
#include "win32stub.h"

/* SHGetFileInfoW(path, attributes, SHFILEINFOW *info, size, flags): 0, info left as it was. */
EXPORT uintptr_t SHGetFileInfoW(const WCHAR *path, DWORD attributes, void *info, uint32_t size, uint32_t flags)
{
    (void)path; (void)attributes; (void)info; (void)size; (void)flags;
    return 0;
}

EXPORT BOOL DestroyIcon(HANDLE icon) { (void)icon; return FALSE; }
