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
typedef int BOOL;
typedef uint32_t DWORD;
typedef uint16_t WCHAR;
typedef void *HANDLE;
#define FALSE 0
#define TRUE 1

#endif
