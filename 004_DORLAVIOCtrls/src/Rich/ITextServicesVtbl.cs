/*
 * Mirrors the native ITextServices function table as a sequential struct of delegate fields, one
 * per slot, so managed code can call a text services object through its vtable pointer. The three
 * IUnknown entries come first, followed by the text-services methods in native slot order. Each
 * field's position, not its name, decides which native function it invokes. Every delegate type
 * uses the ThisCall convention and takes the object pointer, This, as its first argument.
 */
using System;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Represents ITextServices COM interface function declarations.
  /// </summary>
  public unsafe struct ITextServicesVtbl
  {
    /// <summary>
    /// Slots 0 to 2 repeat the layout of IUnknownVtbl; moving or inserting any field shifts every
    /// later delegate onto the wrong native function.
    /// </summary>
    public ComQueryInterface QueryInterface;
    public ComAddRef AddRef;
    public ComRelease Release;
    /// <summary>
    /// Every slot returns an HRESULT as int, so the message's own result comes back separately
    /// through the out parameter.
    /// </summary>
    public TxSendMessage SendMessage;
    public TxDraw Draw;
    public TxGetHScroll GetHScroll;
    public TxGetVScroll GetVScroll;
    public OnTxSetCursor OnSetCursor;
    public TxQueryHitPoint QueryHitPoint;
    public OnTxInPlaceActivate OnInPlaceActivate;
    public OnTxInPlaceDeactivate OnInPlaceDeactivate;
    public OnTxUIActivate OnUIActivate;
    public OnTxUIDeactivate OnUIDeactivate;
    public TxGetText GetText;
    public TxSetText SetText;
    public TxGetCurTargetX GetCurTargetX;
    public TxGetBaseLinePos GetBaseLinePos;
    public TxGetNaturalSize GetNaturalSize;
    public TxGetDropTarget GetDropTarget;
    public OnTxPropertyBitsChange OnPropertyBitsChange;
    public TxGetCachedSize GetCachedSize;

    #region Delegates

    /// <summary>
    /// ThisCall passes This in the ECX register on 32-bit x86; declaring any other convention would
    /// misplace every argument.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int OnTxInPlaceActivate(IntPtr This, ref Win32NativeMethods.RECT prcClient);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int OnTxInPlaceDeactivate(IntPtr This);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public delegate int OnTxPropertyBitsChange(IntPtr This, int dwMask, int dwBits);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int OnTxSetCursor(IntPtr This, int dwDrawAspect,
      int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcDraw, IntPtr hicTargetDev,
      ref Win32NativeMethods.RECT lprcClient, int x, int y);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int OnTxUIActivate(IntPtr This);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int OnTxUIDeactivate(IntPtr This);

    /// <summary>
    /// The callback is marshaled as a raw function pointer, so the delegate passed in must stay
    /// referenced until the call returns, or the garbage collector may free its thunk.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxDraw(IntPtr This, int dwDrawAspect, int lindex,
      IntPtr pvAspect, IntPtr ptd, IntPtr hdcDraw, IntPtr hicTargetDev,
      Win32NativeMethods.COMRECT lprcBounds,
      Win32NativeMethods.COMRECT lprcWBounds,
      Win32NativeMethods.COMRECT lprcUpdate,
      [MarshalAs(UnmanagedType.FunctionPtr)] TTxDrawContinue callback,
      int dwContinue, int lViewId);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetBaseLinePos(IntPtr This, out int lBaseLinePos);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetCachedSize(IntPtr This, out int pdwWidth, out int pdwHeight);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetCurTargetX(IntPtr This, out int lCurTargetX);

    /// <summary>
    /// The returned interface pointer is wrapped by the runtime as an IComDropTarget object.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetDropTarget(IntPtr This,
      [Out, MarshalAs(UnmanagedType.Interface)] out IComDropTarget ppDropTarget);

    /// <summary>
    /// The out bool uses default marshaling as a 4-byte Win32 BOOL, not a 1-byte value.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetHScroll(IntPtr This, out int plMin, out int plMax, out int plPos, out int plPage, out bool pfEnabled);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetNaturalSize(IntPtr This, int dwAspect, IntPtr hdcDraw, IntPtr hicTargetDev, IntPtr ptd, int dwMode,
      [In, Out] Win32NativeMethods.SIZE psizelExtent, ref int pwidth, ref int pheight);

    /// <summary>
    /// The marshaler converts the BSTR written by native code into a managed string and frees the
    /// BSTR.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetText(IntPtr This, [Out, MarshalAs(UnmanagedType.BStr)] out string pbstrText);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxGetVScroll(IntPtr This, out int plMin, out int plMax, out int plPos, out int plPage, out bool pfEnabled);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxQueryHitPoint(IntPtr This, int dwDrawAspect, int lindex,
      IntPtr pvAspect, IntPtr ptd, IntPtr hdcDraw, IntPtr hicTargetDev,
      ref Win32NativeMethods.RECT lprcClient, int x, int y, out int pHitResult);

    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxSendMessage(IntPtr This, int msg, IntPtr wparam, IntPtr lparam, out IntPtr result);

    /// <summary>
    /// pszText is passed to native code as a null-terminated UTF-16 buffer.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.ThisCall)]
    public unsafe delegate int TxSetText(IntPtr This, [MarshalAs(UnmanagedType.LPWStr)] String pszText);

    #endregion
  }
}
