/*
 * Declares the host interface that windowless text services call back into for device contexts,
 * scroll bars, caret, timers, focus, coordinates, formats and notifications. It is IUnknown-based,
 * so declaration order fixes the vtable slots and must not change. Every method is PreserveSig, so
 * the raw return value reaches the caller without exception translation; Boolean results are
 * marshalled as 4-byte Win32 BOOLs and IntPtr results as raw handles.
 */
namespace DORLAVIO.Ctrls.Rich {
	using System;
	using System.Runtime.InteropServices;
	using System.Runtime.CompilerServices;
	using DORLAVIO.Ctrls.ComTypes;
	using DORLAVIO.Forms;

	#pragma warning disable 1591
	[ComImport]
	[Guid("13E670F4-1A5A-11CF-ABEB-00AA00B65EA2")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
	public interface ITextHost {
		/// <summary>
		/// A DC obtained here is given back through TxReleaseDC, so the two calls pair up.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		IntPtr TxGetDC();
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxReleaseDC(IntPtr hdc);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxShowScrollBar(Int32 fnBar, Boolean fShow);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxEnableScrollBar(Int32 fuSBFlags, Int32 fuArrowflags);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxSetScrollRange(Int32 fnBar, Int32 nMinPos, Int32 nMaxPos, Boolean fRedraw);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxSetScrollPos(Int32 fnBar, Int32 nPos, Boolean fRedraw);
		/// <summary>
		/// Passing prc by ref maps it to the RECT pointer the caller supplies.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxInvalidateRect(ref Win32NativeMethods.RECT prc, Boolean fMode);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxViewChange(Boolean fUpdate);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxCreateCaret(IntPtr hbmp, Int32 xWidth, Int32 yHeight);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxShowCaret(Boolean fShow);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxSetCaretPos(Int32 x, Int32 y);
		/// <summary>
		/// A timer set with an id keeps running until TxKillTimer is called with that same id.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxSetTimer(Int32 idTimer, Int32 uTimeout);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxKillTimer(Int32 idTimer);
		/// <summary>
		/// The three COMRECT arguments arrive as separate rectangles for the scroll area, the clip
		/// area and the update area.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxScrollWindowEx(Int32 dx, Int32 dy, Win32NativeMethods.COMRECT lprcScroll, Win32NativeMethods.COMRECT lprcClip, IntPtr hrgnUpdate, Win32NativeMethods.COMRECT lprcUpdate, Int32 fuScroll);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxSetCapture(Boolean fCapture);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxSetFocus();
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxSetCursor(IntPtr hcur, Boolean fText);
		/// <summary>
		/// [In, Out] lets the converted point flow back to the caller.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxScreenToClient([In, Out] Win32NativeMethods.POINT lppt);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Boolean TxClientToScreen([In, Out] Win32NativeMethods.POINT lppt);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxActivate(out Int32 plOldState);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxDeactivate(Int32 lNewState);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetClientRect([In,Out] ref Win32NativeMethods.RECT prc);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetViewInset([In,Out] ref Win32NativeMethods.RECT prc);
		/// <summary>
		/// CharFormat and ParaFormat are passed by ref here, but by value to the
		/// OnTxCharFormatChange and OnTxParaFormatChange notifications below.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetCharFormat(ref CharFormat ppCF);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetParaFormat(ref ParaFormat ppPF);
		/// <summary>
		/// Returns the color value itself, not a status code, for the system color index nIndex.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetSysColor(Int32 nIndex);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetBackStyle(out TXTBACKSTYLE pstyle);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetMaxLength(out Int32 plength);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetScrollBars(out Int32 pdwScrollBar);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetPasswordChar(out UInt16 pch);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetAcceleratorPos(out Int32 pcp);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetExtent([In, Out] Win32NativeMethods.SIZE lpExtent);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnTxCharFormatChange(CharFormat pcf);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 OnTxParaFormatChange(ParaFormat ppf);
		/// <summary>
		/// dwMask names the property bits being asked about, and pdwBits returns their current
		/// values.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetPropertyBits(Int32 dwMask, out Int32 pdwBits);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxNotify(Int32 iNotify, IntPtr pv);
		/// <summary>
		/// An input context obtained from TxImmGetContext is handed back through
		/// TxImmReleaseContext.
		/// </summary>
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		IntPtr TxImmGetContext();
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		void TxImmReleaseContext(IntPtr himc);
		[  MethodImpl(MethodImplOptions.PreserveSig)]
		Int32 TxGetSelectionBarWidth(out Int32 lSelBarWidth);
	}
	#pragma warning restore 1591
}
