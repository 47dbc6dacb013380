namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The rich-edit engine's OLE interface, handed out through GRichTextBox.RichOle. The code calls
	/// none of its methods, so none is declared.
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00020D00-0000-0000-C000-000000000046")]
	public interface IRichEditOle {
	}
}
