/*
 * Declares the TOM text-range interface for COM interop, so each member is called through the
 * function-table slot that its position gives it. Members are matched by order, not by name.
 * Inserting, removing or reordering any declaration shifts every later slot and sends calls to the
 * wrong native method. A read-only property such as Duplicate, StoryLength or StoryType takes a
 * single slot.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Security;

	// A dual TOM interface: its slots follow IDispatch's in the native order, each property's getter
	// before its setter. Every slot up to ScrollIntoView (the last one the code calls) is declared so
	// that the ones the code calls keep their places.
	[ComImport]
	[Guid("8CC497C2-A1DF-11CE-8098-00AA0047BE5D")]
	[SuppressUnmanagedCodeSecurity]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	#pragma warning disable 1591
	public interface ITextRange {
		/// <summary>
		/// BStr marshalling converts the engine's BSTR to a managed string and back; setting this
		/// replaces the text the range covers.
		/// </summary>
		String	Text							{ [return: MarshalAs(UnmanagedType.BStr)] get; [param: In, MarshalAs(UnmanagedType.BStr)] set; }
		Int32	Char							{ get; set; }
		/// <summary>
		/// Returns a new range over the same span, so moving the copy leaves this range where it
		/// is.
		/// </summary>
		ITextRange Duplicate					{ [return: MarshalAs(UnmanagedType.Interface)] get; }
		ITextRange FormattedText				{ [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
		/// <summary>
		/// Start and End are character positions, with End the position after the last character,
		/// as in CharRange.cpMax.
		/// </summary>
		Int32	Start							{ get; set; }
		Int32	End								{ get; set; }
		ITextFont Font							{ [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
		/// <summary>
		/// An ITextPara, which the code never uses, so it is not declared.
		/// </summary>
		Object	Para							{ [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
		Int32	StoryLength						{ get; }
		Int32	StoryType						{ get; }
		/// <summary>
		/// bStart is a TOM boolean carried as Int32. Nonzero collapses the range to its start, and
		/// zero collapses it to its end.
		/// </summary>
		void	Collapse([In] Int32 bStart);
		Int32	Expand([In] Int32 Unit);
		Int32	GetIndex([In] Int32 Unit);
		void	SetIndex([In] Int32 Unit, [In] Int32 Index, [In] Int32 Extend);
		void	SetRange([In] Int32 cpActive, [In] Int32 cpOther);
		Int32	InRange([In, MarshalAs(UnmanagedType.Interface)] ITextRange pRange);
		Int32	InStory([In, MarshalAs(UnmanagedType.Interface)] ITextRange pRange);
		Int32	IsEqual([In, MarshalAs(UnmanagedType.Interface)] ITextRange pRange);
		void	Select();
		Int32	StartOf([In] Int32 Unit, [In] Int32 Extend);
		Int32	EndOf([In] Int32 Unit, [In] Int32 Extend);
		Int32	Move([In] Int32 Unit, [In] Int32 Count);
		Int32	MoveStart([In] Int32 Unit, [In] Int32 Count);
		Int32	MoveEnd([In] Int32 Unit, [In] Int32 Count);
		/// <summary>
		/// Cset is passed by reference as a VARIANT (UnmanagedType.Struct), so a boxed string
		/// marshals as a BSTR variant.
		/// </summary>
		Int32	MoveWhile([In, MarshalAs(UnmanagedType.Struct)] ref Object Cset, [In] Int32 Count);
		Int32	MoveStartWhile([In, MarshalAs(UnmanagedType.Struct)] ref Object Cset, [In] Int32 Count);
		Int32	MoveEndWhile([In, MarshalAs(UnmanagedType.Struct)] ref Object Cset, [In] Int32 Count);
		Int32	MoveUntil([In, MarshalAs(UnmanagedType.Struct)] ref Object Cset, [In] Int32 Count);
		Int32	MoveStartUntil([In, MarshalAs(UnmanagedType.Struct)] ref Object Cset, [In] Int32 Count);
		Int32	MoveEndUntil([In, MarshalAs(UnmanagedType.Struct)] ref Object Cset, [In] Int32 Count);
		/// <summary>
		/// Returns the length of the text matched, or 0 when nothing is found. On a match, the
		/// range moves onto the found text.
		/// </summary>
		Int32	FindText([In, MarshalAs(UnmanagedType.BStr)] String bstr, [In] Int32 cch, [In] Int32 Flags);
		Int32	FindTextStart([In, MarshalAs(UnmanagedType.BStr)] String bstr, [In] Int32 cch, [In] Int32 Flags);
		Int32	FindTextEnd([In, MarshalAs(UnmanagedType.BStr)] String bstr, [In] Int32 cch, [In] Int32 Flags);
		Int32	Delete([In] Int32 Unit, [In] Int32 Count);
		void	Cut([Out, MarshalAs(UnmanagedType.Struct)] out Object pVar);
		void	Copy([Out, MarshalAs(UnmanagedType.Struct)] out Object pVar);
		void	Paste([In, MarshalAs(UnmanagedType.Struct)] ref Object pVar, [In] Int32 Format);
		Int32	CanPaste([In, MarshalAs(UnmanagedType.Struct)] ref Object pVar, [In] Int32 Format);
		Int32	CanEdit();
		void	ChangeCase([In] Int32 Type);
		/// <summary>
		/// Both coordinates come back through out parameters because the native method's return
		/// carries only its HRESULT.
		/// </summary>
		void	GetPoint([In] Int32 Type, out Int32 px, out Int32 py);
		void	SetPoint([In] Int32 x, [In] Int32 y, [In] Int32 Type, [In] Int32 Extend);
		/// <summary>
		/// Value chooses whether the range's start or its end is scrolled into view.
		/// </summary>
		void	ScrollIntoView([In] Int32 Value);
	}
	#pragma warning restore 1591
}
