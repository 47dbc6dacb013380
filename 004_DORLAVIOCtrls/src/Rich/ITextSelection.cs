namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Security;

	// The TOM selection: a text range with more slots of its own after ITextRange's. The code uses
	// only the range members (Start, End, Text, Font), which reach the object through ITextRange,
	// so none of the selection's own slots is declared.
	[ComImport]
	[Guid("8CC497C1-A1DF-11CE-8098-00AA0047BE5D")]
	[SuppressUnmanagedCodeSecurity]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	public interface ITextSelection : ITextRange {
	}
}
