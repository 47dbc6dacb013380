/*
 * Exposes a text control's window procedure both as a COM interface and as a hand-built vtable of
 * delegates for calling the native slots directly.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;

	#pragma warning disable 1591
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("f6642620-d266-11ce-a89e-00aa006cadc6")]
    public interface ITextEditControl {
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        IntPtr TxWindowProc(IntPtr hwnd, Int32 msg, IntPtr wparam, IntPtr lparam);
    }
    /// <summary>
    /// Slots follow COM order: QueryInterface, AddRef, Release, then WindowProc; WindowProc uses
    /// thiscall and takes the object pointer first.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ITextEditControlVtbl {
        public ComQueryInterface QueryInterface;
        public ComAddRef AddRef;
        public ComRelease Release;
        public TxWindowProc WindowProc;
        [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
        public delegate IntPtr TxWindowProc(IntPtr This, IntPtr hwnd, Int32 msg, IntPtr wparam, IntPtr lparam);
    }
	#pragma warning restore 1591
}
