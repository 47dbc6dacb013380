/*
 * Declares the dual Text Object Model document interface without PreserveSig, so a failing HRESULT
 * surfaces as an exception rather than as a return value.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Security;

	[ComImport]
	[Guid("8CC497C0-A1DF-11CE-8098-00AA0047BE5D")]
	[SuppressUnmanagedCodeSecurity]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	#pragma warning disable 1591
	public interface ITextDocument {
		/// <summary>
		/// Members must stay in this order because getters, setters and methods fill vtable slots
		/// in declaration order.
		/// </summary>
		String	Name							{ get; }
		ITextSelection Selection				{ get; }
		Int32	StoryCount						{ get; }
		ITextStoryRanges StoryRanges			{ get; }
		Int32	Saved							{ get; set; }
		Single	DefaultTabStop					{ get; set; }
		void	New();
		/// <summary>
		/// UnmanagedType.Struct passes the object as a VARIANT, so any value that fits a VARIANT
		/// can go through this parameter.
		/// </summary>
		void	Open([In, MarshalAs(UnmanagedType.Struct)] ref Object pVar, [In] Int32 Flags, [In] Int32 CodePage);
		void	Save([In, MarshalAs(UnmanagedType.Struct)] ref Object pVar, [In] Int32 Flags, [In] Int32 CodePage);
		Int32	Freeze();
		Int32	Unfreeze();
		void	BeginEditCollection();
		void	EndEditCollection();
		Int32	Undo([In] Int32 Count);
		Int32	Redo([In] Int32 Count);
		ITextRange Range([In] Int32 cp1, [In] Int32 cp2);
		ITextRange  RangeFromPoint([In] Int32 x, [In] Int32 y);
	}
	#pragma warning restore 1591
}
