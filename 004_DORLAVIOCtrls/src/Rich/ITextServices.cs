/*
 * Wraps a raw text services pointer and calls its native methods through delegates read from the
 * object's function table. The constructor copies that table into ITextServicesVtbl once. Every Tx
 * method then passes the stored pointer first and returns the engine's HRESULT unchanged, where 0
 * means success. Release gives back both held references and zeroes the pointers, so a second
 * Release does nothing.
 */
using System;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// The engine's text services object, called through its function table (ITextServicesVtbl):
  /// each method passes the object pointer as This. Made by RichConstants.CreateTextServices and
  /// let go by RichConstants.DisposeComObject.
  /// </summary>
  public class ITextServices
  {
    /// <summary>
    /// The ITextServices interface pointer obtained by QueryInterface; it is zero once released.
    /// </summary>
    private IntPtr pUnk;
    /// <summary>
    /// The host's COM interface pointer, kept until Release so that it lives as long as this
    /// wrapper.
    /// </summary>
    private IntPtr host;
    private ITextServicesVtbl vtbl;

    /// <summary>
    /// Takes over one reference on the object and one on the host's interface pointer; both are
    /// released by Release.
    /// </summary>
    internal ITextServices(IntPtr pUnk, IntPtr host)
    {
      this.pUnk = pUnk;
      this.host = host;
      // The first pointer-sized word of a COM object points at its function table. PtrToStructure
      // copies that table once, and later calls go through the copied delegates.
      vtbl = (ITextServicesVtbl)Marshal.PtrToStructure(Marshal.ReadIntPtr(pUnk), typeof(ITextServicesVtbl));
    }

    public int TxSendMessage(int msg, IntPtr wparam, IntPtr lparam, out IntPtr result)
    {
      return vtbl.SendMessage(pUnk, msg, wparam, lparam, out result);
    }

    public int TxDraw(int dwDrawAspect, int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcDraw, IntPtr hicTargetDev,
      Win32NativeMethods.COMRECT lprcBounds, Win32NativeMethods.COMRECT lprcWBounds, Win32NativeMethods.COMRECT lprcUpdate,
      TTxDrawContinue callback, int dwContinue, int lViewId)
    {
      return vtbl.Draw(pUnk, dwDrawAspect, lindex, pvAspect, ptd, hdcDraw, hicTargetDev,
        lprcBounds, lprcWBounds, lprcUpdate, callback, dwContinue, lViewId);
    }

    /// <summary>
    /// Fills the horizontal scroll range, position, page and enabled flag in one call; the return
    /// value is the HRESULT, not a scroll value.
    /// </summary>
    public int TxGetHScroll(out int plMin, out int plMax, out int plPos, out int plPage, out bool pfEnabled)
    {
      return vtbl.GetHScroll(pUnk, out plMin, out plMax, out plPos, out plPage, out pfEnabled);
    }

    public int TxGetVScroll(out int plMin, out int plMax, out int plPos, out int plPage, out bool pfEnabled)
    {
      return vtbl.GetVScroll(pUnk, out plMin, out plMax, out plPos, out plPage, out pfEnabled);
    }

    public int OnTxSetCursor(int dwDrawAspect, int lindex, IntPtr pvAspect, IntPtr ptd, IntPtr hdcDraw,
      IntPtr hicTargetDev, ref Win32NativeMethods.RECT lprcClient, int x, int y)
    {
      return vtbl.OnSetCursor(pUnk, dwDrawAspect, lindex, pvAspect, ptd, hdcDraw, hicTargetDev, ref lprcClient, x, y);
    }

    public int OnTxInPlaceActivate(ref Win32NativeMethods.RECT prcClient)
    {
      return vtbl.OnInPlaceActivate(pUnk, ref prcClient);
    }

    public int TxGetText(out string pbstrText)
    {
      return vtbl.GetText(pUnk, out pbstrText);
    }

    public int TxGetNaturalSize(int dwAspect, IntPtr hdcDraw, IntPtr hicTargetDev, IntPtr ptd, int dwMode,
      Win32NativeMethods.SIZE psizelExtent, ref int pwidth, ref int pheight)
    {
      return vtbl.GetNaturalSize(pUnk, dwAspect, hdcDraw, hicTargetDev, ptd, dwMode, psizelExtent, ref pwidth, ref pheight);
    }

    public int OnTxPropertyBitsChange(int dwMask, int dwBits)
    {
      return vtbl.OnPropertyBitsChange(pUnk, dwMask, dwBits);
    }

    public int TxGetCachedSize(out int pdwWidth, out int pdwHeight)
    {
      return vtbl.GetCachedSize(pUnk, out pdwWidth, out pdwHeight);
    }

    internal void Release()
    {
      if (pUnk != IntPtr.Zero)
      {
        // Calling the table's own Release slot drops the reference that
        // RichConstants.CreateTextServices obtained through QueryInterface.
        vtbl.Release(pUnk);
        pUnk = IntPtr.Zero;
        // The host is released only inside the pUnk check, so it is given back just once even if
        // Release runs again.
        Marshal.Release(host);
        host = IntPtr.Zero;
      }
    }
  }
}
