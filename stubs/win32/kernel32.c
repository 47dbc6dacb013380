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
