/*
 * Hooks the process-wide DispatchMessageA and DispatchMessageW calls so that WM_TIMER messages for
 * certain windows are dispatched while drawing to that window is locked. InstallHook replaces both
 * user32 exports through APIHooker and keeps the returned originals. Each hook procedure either
 * wraps the original call in a LockWindowUpdate lock and unlock or simply forwards to it.
 * RemoveHook restores both. The class is static, so one hook pair serves the whole process, and
 * InstallHook must run before the procedures can be reached.
 */
using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    internal static class DispatchMessageAPIHookHelper
    {
        // fields
        private static DispatchMessageHook m_dispatchMessageAHook;
        /// <summary>
        /// The two ...Delegate fields keep the managed callbacks reachable while native code holds
        /// pointers to them; without these references the garbage collector could reclaim the
        /// delegates and hooked calls would jump into freed thunks.
        /// </summary>
        private static DispatchMessageHook m_dispatchMessageAHookDelegate;

        /// <summary>
        /// Guards against installing twice, which would hook the already hooked exports and
        /// overwrite the saved originals.
        /// </summary>
        private static bool m_hasInstalled = false;

        private static DispatchMessageHook m_dispatchMessageWHook;
        private static DispatchMessageHook m_dispatchMessageWHookDelegate;

        /// <summary>
        /// Matches the native DispatchMessage shape: the MSG is passed by reference and the LRESULT
        /// comes back as uint, so one delegate type serves both the A and W exports.
        /// </summary>
        private delegate uint DispatchMessageHook(ref Win32NativeMethods.MSG lpMsg);

        // methods
        private static uint DispatchMessageAHookProc(ref Win32NativeMethods.MSG lpMsg)
        {
            const int WM_TIMER = 0x0113;
            int msg = lpMsg.message;
            // Only timer messages carrying a non-zero lParam, which for WM_TIMER is a callback
            // pointer, take the locked path; every other message falls through to the plain
            // forward at the end.
            if (msg == WM_TIMER)
                if (lpMsg.lParam != System.IntPtr.Zero)
                {
                    HandleRef hwnd = new HandleRef(null, lpMsg.hwnd);
                    // A zero result means the window has no data registered through
                    // ScrollBarAPIHookHelper, so the message is forwarded unchanged.
                    IntPtr nSaveRgn = ScrollBarAPIHookHelper.GetProp(hwnd);
                    if (nSaveRgn != System.IntPtr.Zero)
                    {
                        // Copies the native structure behind the property pointer into a managed g
                        // value, and only its b field decides whether to lock.
                        g hw = (g)Marshal.PtrToStructure(nSaveRgn, typeof(g));
                        if (hw.b == true)
                        {
                            // Locking suppresses redrawing of the window while the original
                            // dispatch runs the timer callback, so its painting does not reach the
                            // screen until the unlock.
                            Win32NativeMethods.LockWindowUpdate(hwnd);
                            uint n = m_dispatchMessageAHook(ref lpMsg);
                            // Unlocking with the null handle releases the lock; the original
                            // dispatch result is kept and returned so the caller sees the same
                            // value as without the hook.
                            Win32NativeMethods.LockWindowUpdate(Win32NativeMethods.NullHandleRef);
                            return n;
                        }
                    }
                }

            // Every message not caught above goes straight to the original DispatchMessageA.
            return m_dispatchMessageAHook(ref lpMsg);
        }

        /// <summary>
        /// Same logic as DispatchMessageAHookProc, but forwards to the saved DispatchMessageW so
        /// Unicode message loops are covered as well.
        /// </summary>
        private static uint DispatchMessageWHookProc(ref Win32NativeMethods.MSG lpMsg)
        {
            const int WM_TIMER = 0x0113;
            int msg = lpMsg.message;
            if (msg == WM_TIMER)
                if (lpMsg.lParam != System.IntPtr.Zero)
                {
                    HandleRef hwnd = new HandleRef(null, lpMsg.hwnd);
                    IntPtr nSaveRgn = ScrollBarAPIHookHelper.GetProp(hwnd);
                    if (nSaveRgn != System.IntPtr.Zero)
                    {
                        g hw = (g)Marshal.PtrToStructure(nSaveRgn, typeof(g));
                        if (hw.b == true)
                        {
                            Win32NativeMethods.LockWindowUpdate(hwnd);
                            uint n = m_dispatchMessageWHook(ref lpMsg);
                            Win32NativeMethods.LockWindowUpdate(Win32NativeMethods.NullHandleRef);
                            
                            return n;
                        }
                    }
                }
            
            return m_dispatchMessageWHook(ref lpMsg);
        }

        public static void InstallHook()
        {
            // Hooks only when running as a 32-bit process (pointer size 4); in a 64-bit process,
            // or on a second call, nothing is installed and m_hasInstalled stays as it was.
            if (m_hasInstalled == false && System.IntPtr.Size == 4)
            {
                m_dispatchMessageAHookDelegate = new DispatchMessageHook(DispatchMessageAHookProc);
                m_dispatchMessageAHook = (DispatchMessageHook)APIHooker.HookModuleProc("user32.dll", "DispatchMessageA", typeof(DispatchMessageHook), m_dispatchMessageAHookDelegate);
                m_dispatchMessageWHookDelegate = new DispatchMessageHook(DispatchMessageWHookProc);
                m_dispatchMessageWHook = (DispatchMessageHook)APIHooker.HookModuleProc("user32.dll", "DispatchMessageW", typeof(DispatchMessageHook), m_dispatchMessageWHookDelegate);
                m_hasInstalled = true;
            }
        }

        public static void RemoveHook()
        {
            // After removal the flag is cleared, so a later InstallHook call hooks both exports
            // again from scratch.
            if (m_hasInstalled)
            {
                APIHooker.UnHookMuduleProc(m_dispatchMessageAHook);
                APIHooker.UnHookMuduleProc(m_dispatchMessageWHook);

                m_hasInstalled = false;
            }
        }


    }
}
