/*
 * Stand-in for the Windows kernel32.dll (the host is Windows; this is Linux): the entry points
 * that the project declares, with their Windows signatures. They answer "nothing happened"
 * (0 / FALSE / NULL) except where a job needs the data: the module file name, the INI profile
 * functions and the memory copies do the real work.
 */
#include "win32stub.h"

/* GetModuleFileName(NULL, ...) names the program. Under Mono the process is mono itself, so the
 * program is the first ".exe" on the command line; without one, the process image. */
static int module_path(char *out, size_t size)
{
    char cmd[8192];
    FILE *f = fopen("/proc/self/cmdline", "rb");
    size_t n = f ? fread(cmd, 1, sizeof(cmd) - 1, f) : 0;
    if (f)
        fclose(f);
    cmd[n] = 0;
    for (size_t i = 0; i < n; i += strlen(cmd + i) + 1) {
        size_t len = strlen(cmd + i);
        if (len > 4 && strcasecmp(cmd + i + len - 4, ".exe") == 0 && realpath(cmd + i, out))
            return (int)strlen(out);
    }
    ssize_t r = readlink("/proc/self/exe", out, size - 1);
    if (r < 0)
        r = 0;
    out[r] = 0;
    return (int)r;
}

EXPORT DWORD GetModuleFileName(HANDLE module, char *fileName, DWORD size)
{
    char path[PATH_MAX];
    if (module != NULL || size == 0)
        return 0;
    module_path(path, sizeof(path));
    strncpy(fileName, path, size - 1);
    fileName[size - 1] = 0;
    return (DWORD)strlen(fileName);
}

EXPORT void GetNativeSystemInfo(void *systemInfo) { (void)systemInfo; }
EXPORT BOOL GetVersionEx(void *versionInfo) { (void)versionInfo; return FALSE; }
EXPORT HANDLE LoadLibrary(const void *name) { (void)name; return NULL; }
EXPORT void *GetProcAddress(HANDLE module, const char *name) { (void)module; (void)name; return NULL; }
EXPORT BOOL FreeLibrary(HANDLE module) { (void)module; return FALSE; }

/* RtlMoveMemory (CopyMemory) copies for real; the areas may overlap. The managed side passes the
 * length as a 32-bit int, so it is read as one. */
EXPORT void RtlMoveMemory(void *dst, const void *src, INT length)
{
    if (length > 0)
        memmove(dst, src, (size_t)length);
}

/* No file is opened: NULL, not INVALID_HANDLE_VALUE, so a caller asking whether another program
 * holds the file open (Win32NativeMethods.FileIsLocked) hears "no", which is what Linux's
 * advisory locking gives, and a SafeFileHandle around NULL is never closed. */
NEUTRAL HANDLE CreateFile(const char *name, DWORD access, DWORD share, void *security, DWORD disposition, DWORD flags, HANDLE templ)
{ (void)name; (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)templ; return NULL; }
NEUTRAL BOOL MoveFileEx(const char *from, const char *to, DWORD flags) { (void)from; (void)to; (void)flags; return FALSE; }
NEUTRAL DWORD GetVersion(void) { return 0; }
NEUTRAL INT MultiByteToWideChar(UINT codePage, DWORD flags, const char *src, INT srcLength, WCHAR *dst, INT dstLength)
{ (void)codePage; (void)flags; (void)src; (void)srcLength; (void)dst; (void)dstLength; return 0; }
NEUTRAL INT WideCharToMultiByte(UINT codePage, DWORD flags, const WCHAR *src, INT srcLength, char *dst, INT dstLength, const char *defaultChar, BOOL *usedDefault)
{ (void)codePage; (void)flags; (void)src; (void)srcLength; (void)dst; (void)dstLength; (void)defaultChar; (void)usedDefault; return 0; }

/* No Windows module is loaded here, so no code is there to patch (APIHooker). */
NEUTRAL HANDLE GetModuleHandle(const char *name) { (void)name; return NULL; }
NEUTRAL BOOL VirtualProtect(void *address, size_t size, DWORD newProtect, DWORD *oldProtect)
{ (void)address; (void)size; (void)newProtect; if (oldProtect) *oldProtect = 0; return FALSE; }
