/*
 * Declares the callback interface a rich edit control calls for OLE object storage, clipboard,
 * drag-drop and context menu decisions. It is IUnknown-based, so methods map to vtable slots in
 * declared order, and reordering them would call the wrong native entry. Every method keeps its
 * HRESULT as an Int32 result, and IStorage is aliased to the DORLAVIO.Ctrls.ComTypes type.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices.ComTypes;
	using DORLAVIO.Ctrls.ComTypes;

	using IStorage = DORLAVIO.Ctrls.ComTypes.IStorage;

	#pragma warning disable 1591
	[ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	[Guid("00020d03-0000-0000-c000-000000000046")]
	public interface IRichEditOleCallback {
    	/// <summary>
    	/// The storage handed back here is where a newly inserted object is kept.
    	/// </summary>
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 GetNewStorage([MarshalAs(UnmanagedType.Interface)] out IStorage lplpstg);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 GetInPlaceContext(out IntPtr lplpFrame, out IntPtr lplpDoc, IntPtr lpFrameInfo);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 ShowContainerUI(Boolean fShow);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 QueryInsertObject(Guid lpclsid, [MarshalAs(UnmanagedType.Interface)] IStorage lpstg, Int32 cp);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 DeleteObject([MarshalAs(UnmanagedType.Interface)]IOleObject lpoleobj);
    	/// <summary>
    	/// lpcfFormat is passed by ref so the callee can change the clipboard format the control
    	/// will use.
    	/// </summary>
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 QueryAcceptData([MarshalAs(UnmanagedType.Interface)] IDataObject lpdataobj, ref Int16 lpcfFormat, Int32 reco, Boolean fReally, IntPtr hMetaPict);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 ContextSensitiveHelp(Boolean fEnterMode);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 GetClipboardData(CharRange lpchrg, Int32 reco, [MarshalAs(UnmanagedType.Interface)] ref IDataObject lplpdataobj);
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 GetDragDropEffect(Boolean fDrag, Int32 grfKeyState, ref Int32 pdwEffect);
    	/// <summary>
    	/// lphmenu is passed by ref so the callee can hand back a menu handle.
    	/// </summary>
    	[  MethodImpl(MethodImplOptions.PreserveSig)]
        Int32 GetContextMenu(UInt16 seltype, [MarshalAs(UnmanagedType.Interface)] IOleObject lpoleobj, CharRange lpchrg, ref IntPtr lphmenu);
	};
	#pragma warning restore 1591
}
