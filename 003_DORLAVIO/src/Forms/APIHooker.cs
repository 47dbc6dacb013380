using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// Redirects an exported function of a loaded module (for example user32's DispatchMessageW)
    /// to a managed delegate, in this process, by hot-patching: the function's first instruction
    /// "mov edi, edi" becomes a short jump back into the five free bytes before the entry, which
    /// take a jump to the hook. The returned delegate calls the original function past that first
    /// instruction. Only x86 code laid out this way can be patched; otherwise nothing is hooked
    /// and null is returned.
    /// </summary>
    internal static class APIHooker
    {
        private class HookedProc
        {
            public IntPtr Patch;
            public byte[] SavedCode;
            public Delegate Hook;
        }

        private const int PatchSize = 7;

        // Keyed by the original's delegate, which keeps the hook delegate alive as well.
        private static readonly Dictionary<Delegate, HookedProc> hooked = new Dictionary<Delegate, HookedProc>();

        public static Delegate HookModuleProc(string moduleName, string procName, Type delegateType, Delegate hook)
        {
            IntPtr module = Win32NativeMethods.GetModuleHandle(moduleName);
            IntPtr proc = module == IntPtr.Zero ? IntPtr.Zero : Win32NativeMethods.GetProcAddress(module, procName);
            if (proc == IntPtr.Zero || Marshal.ReadByte(proc) != 0x8B || Marshal.ReadByte(proc, 1) != 0xFF)
            {
                return null;
            }
            IntPtr patch = IntPtr.Add(proc, -5);
            byte[] saved = new byte[PatchSize];
            Marshal.Copy(patch, saved, 0, PatchSize);

            byte[] code = new byte[PatchSize];
            // jmp rel32 to the hook, relative to the end of the jump, which is the entry itself.
            code[0] = 0xE9;
            BitConverter.GetBytes(Marshal.GetFunctionPointerForDelegate(hook).ToInt32() - proc.ToInt32()).CopyTo(code, 1);
            // jmp short -7: from the entry back to the long jump.
            code[5] = 0xEB;
            code[6] = 0xF9;
            if (!WriteCode(patch, code))
            {
                return null;
            }
            Delegate original = Marshal.GetDelegateForFunctionPointer(IntPtr.Add(proc, 2), delegateType);
            HookedProc info = new HookedProc();
            info.Patch = patch;
            info.SavedCode = saved;
            info.Hook = hook;
            hooked[original] = info;
            return original;
        }

        /// <summary>
        /// Puts back the code that HookModuleProc replaced; original is the delegate it returned.
        /// </summary>
        public static void UnHookMuduleProc(Delegate original)
        {
            HookedProc info;
            if (original != null && hooked.TryGetValue(original, out info))
            {
                WriteCode(info.Patch, info.SavedCode);
                hooked.Remove(original);
            }
        }

        private static bool WriteCode(IntPtr address, byte[] code)
        {
            uint oldProtect;
            if (!Win32NativeMethods.VirtualProtect(address, (UIntPtr)code.Length, Win32NativeMethods.PAGE_EXECUTE_READWRITE, out oldProtect))
            {
                return false;
            }
            Marshal.Copy(code, 0, address, code.Length);
            Win32NativeMethods.VirtualProtect(address, (UIntPtr)code.Length, oldProtect, out oldProtect);
            return true;
        }
    }
}
