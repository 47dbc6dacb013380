/*
 * Redeclares the OLE drop-target interface so managed code can receive drag enter, over, leave and
 * drop calls; each returns its HRESULT as an Int32 instead of throwing.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.InteropServices.ComTypes;
	using System.Runtime.CompilerServices;
	using DORLAVIO.Forms;

	#pragma warning disable 1591
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00000122-0000-0000-C000-000000000046")]
	public interface IComDropTarget {
		/// <summary>
		/// pdwEffect is both read and written: the callee gets the allowed effects and returns the
		/// one it picks.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 DragEnter(IDataObject pDataObject, [In] Int32 grfKeyState, [In] Win32NativeMethods.POINT pt, [In][Out] ref Int32 pdwEffect);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 DragOver(Int32 grfKeyState, [In] Win32NativeMethods.POINT pt, [In][Out] ref Int32 pdwEffect);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 DragLeave();
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 Drop([In] IDataObject pDataObject, Int32 grfKeyState, [In] Win32NativeMethods.POINT pt, [In][Out] ref Int32 pdwEffect);
	}
	#pragma warning restore 1591
}
