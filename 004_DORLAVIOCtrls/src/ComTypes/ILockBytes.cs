namespace DORLAVIO.Ctrls.ComTypes {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The byte array under a storage (here one on an HGLOBAL). The code only hands it on, so no
	/// method is declared.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("0000000A-0000-0000-C000-000000000046")]
	public interface ILockBytes {
	}
}
