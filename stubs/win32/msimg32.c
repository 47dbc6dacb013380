/*
 * Stand-in for the Windows msimg32.dll (the host is Windows; this is Linux): the blits that
 * Win32NativeMethods declares, with their Windows signatures. Nothing is drawn; they answer FALSE.
 */
#include "win32stub.h"

NEUTRAL BOOL AlphaBlend(HDC dst, INT xd, INT yd, INT wd, INT hd, HDC src, INT xs, INT ys, INT ws, INT hs, BLENDFUNCTION blend)
{ (void)dst; (void)xd; (void)yd; (void)wd; (void)hd; (void)src; (void)xs; (void)ys; (void)ws; (void)hs; (void)blend; return FALSE; }
NEUTRAL BOOL TransparentBlt(HDC dst, INT xd, INT yd, INT wd, INT hd, HDC src, INT xs, INT ys, INT ws, INT hs, UINT transparent)
{ (void)dst; (void)xd; (void)yd; (void)wd; (void)hd; (void)src; (void)xs; (void)ys; (void)ws; (void)hs; (void)transparent; return FALSE; }
