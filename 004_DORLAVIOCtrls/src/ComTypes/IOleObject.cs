namespace DORLAVIO.Ctrls.ComTypes {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using DORLAVIO.Ctrls.Rich;

	#pragma warning disable 1591
	/// <summary>
	/// An embedded OLE object. Slots follow IUnknown in the native order up to Close, the one the
	/// code calls; the three before it keep their places.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00000112-0000-0000-C000-000000000046")]
	public interface IOleObject {
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 SetClientSite(IntPtr pClientSite);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 GetClientSite(out IntPtr ppClientSite);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 SetHostNames([MarshalAs(UnmanagedType.LPWStr)] String szContainerApp, [MarshalAs(UnmanagedType.LPWStr)] String szContainerObj);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 Close(OleClose dwSaveOption);
	}
	#pragma warning restore 1591
}
