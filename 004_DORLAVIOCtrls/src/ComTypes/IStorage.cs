namespace DORLAVIO.Ctrls.ComTypes {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The OLE structured storage that holds an embedded object. The code only hands it on, so no
	/// method is declared.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("0000000B-0000-0000-C000-000000000046")]
	public interface IStorage {
	}
}
