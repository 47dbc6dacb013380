/*
 * Stand-in for the Windows entry points that DORLAVIO.Ctrls.dll declares itself (its
 * NativeMethods class): ole32 DoDragDrop and imm32 ImmSetCandidateWindow. The host is Windows;
 * here there is no OLE drag loop and no input method, so each answers "nothing happened".
 */
#include "win32stub.h"

#define DRAGDROP_S_CANCEL 0x00040101
#define DROPEFFECT_NONE 0

/* ole32: no drag loop runs; the drag ends at once as cancelled, with no effect performed. */
EXPORT int DoDragDrop(void *dataObject, void *dropSource, DWORD okEffects, DWORD *effect)
{
    (void)dataObject; (void)dropSource; (void)okEffects;
    if (effect)
        *effect = DROPEFFECT_NONE;
    return DRAGDROP_S_CANCEL;
}

/* imm32: there is no input method whose candidate window could be placed. */
EXPORT BOOL ImmSetCandidateWindow(HANDLE himc, void *candidateForm)
{
    (void)himc; (void)candidateForm;
    return FALSE;
}
