/*
 * Describes a native QueryInterface call: the Guid goes by pointer and the result comes back as an
 * interface.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;

	public delegate int ComQueryInterface(IntPtr This, [param: MarshalAs(UnmanagedType.LPStruct)] Guid riid, [param: MarshalAs(UnmanagedType.Interface)] out Object ppvObject);
}
