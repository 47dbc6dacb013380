/*
 * Stand-in for the Windows dwmapi.dll (the host is Windows; this is Linux): there is no desktop
 * composition here, so DwmIsCompositionEnabled succeeds (S_OK) and reports it off.
 */
#include "win32stub.h"

NEUTRAL HRESULT DwmIsCompositionEnabled(BOOL *enabled) { if (enabled) *enabled = FALSE; return 0; }
