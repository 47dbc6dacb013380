/*
 * Declares the dual Text Object Model font interface, whose properties read and set character
 * formatting such as bold, size and colors; failures surface as exceptions because no member uses
 * PreserveSig.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Security;

	[ComImport]
	[DefaultMember("Duplicate")]
	[Guid("8CC497C3-A1DF-11CE-8098-00AA0047BE5D")]
	[SuppressUnmanagedCodeSecurity]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FNonExtensible | TypeLibTypeFlags.FDispatchable)]
	#pragma warning disable 1591
	public interface ITextFont {
		/// <summary>
		/// The getter and the setter are both marshalled as interfaces; DefaultMember makes
		/// Duplicate the default member for late-bound access.
		/// </summary>
		ITextFont	Duplicate					{ [return: MarshalAs(UnmanagedType.Interface)] get; [param: In, MarshalAs(UnmanagedType.Interface)] set; }
		tom			CanChange();
		tom			IsEqual([In, MarshalAs(UnmanagedType.Interface)] ITextFont pFont);
		void		Reset([In] Int32 Value);
		/// <summary>
		/// Property and method order sets each getter and setter slot, so inserting or moving a
		/// member shifts every later call.
		/// </summary>
		Int32		Style							{ get; set; }
		tom			AllCaps							{ get; set; }
		tom			Animation						{ get; set; }
		Int32		BackColor						{ get; set; }
		tom			Bold							{ get; set; }
		tom			Emboss							{ get; set; }
		Int32		ForeColor						{ get; set; }
		tom			Hidden							{ get; set; }
		tom			Engrave							{ get; set; }
		tom			Italic							{ get; set; }
		Single		Kerning							{ get; set; }
		Int32		LanguageID						{ get; set; }
		String		Name							{ get; set; }
		tom			Outline							{ get; set; }
		Single		Position						{ get; set; }
		tom			Protected						{ get; set; }
		tom			Shadow							{ get; set; }
		Single		Size							{ get; set; }
		tom			SmallCaps						{ get; set; }
		Single		Spacing							{ get; set; }
		tom			StrikeThrough					{ get; set; }
		tom			Subscript						{ get; set; }
		tom			Superscript						{ get; set; }
		tom			Underline						{ get; set; }
		Int32		Weight							{ get; set; }
	}
	#pragma warning restore 1591
}
