using System;
using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Creates the rich-edit engine's windowless text services (msftedit.dll) for a host, and lets
  /// them go.
  /// </summary>
  public static class RichConstants
  {
    /// <summary>
    /// IID_ITextServices, the interface asked of the object CreateTextServices makes.
    /// </summary>
    public static readonly Guid IID_ITextServices = new Guid("8D33F740-CF58-11CE-A89D-00AA006CADC5");

    [DllImport("msftedit.dll", EntryPoint = "CreateTextServices")]
    private static extern int CreateTextServices(IntPtr punkOuter, IntPtr pITextHost, out IntPtr ppUnk);

    /// <summary>
    /// Makes text services for host and asks them for their interfaces. The TOM document and the
    /// OLE interface are null where the engine has none; textServices is null when creation fails.
    /// Returns the engine's HRESULT.
    /// </summary>
    public static int CreateTextServices(object punkOuter, ITextHost host,
      out ITextServices textServices, out ITextDocument textDocument, out IRichEditOle richOle)
    {
      textServices = null;
      textDocument = null;
      richOle = null;
      IntPtr outer = punkOuter != null ? Marshal.GetIUnknownForObject(punkOuter) : IntPtr.Zero;
      IntPtr pHost = Marshal.GetComInterfaceForObject(host, typeof(ITextHost));
      IntPtr unk;
      int hr = CreateTextServices(outer, pHost, out unk);
      if (outer != IntPtr.Zero)
        Marshal.Release(outer);
      if (hr != 0 || unk == IntPtr.Zero)
      {
        Marshal.Release(pHost);
        return hr;
      }
      Guid iid = IID_ITextServices;
      IntPtr p;
      hr = Marshal.QueryInterface(unk, ref iid, out p);
      if (hr == 0)
        textServices = new ITextServices(p, pHost);
      else
        Marshal.Release(pHost);
      textDocument = (ITextDocument)QueryObject(unk, typeof(ITextDocument));
      richOle = (IRichEditOle)QueryObject(unk, typeof(IRichEditOle));
      Marshal.Release(unk);
      return hr;
    }

    private static object QueryObject(IntPtr unk, Type type)
    {
      Guid iid = type.GUID;
      IntPtr p;
      if (Marshal.QueryInterface(unk, ref iid, out p) != 0)
        return null;
      object o = Marshal.GetObjectForIUnknown(p);
      Marshal.Release(p);
      return o;
    }

    /// <summary>
    /// Releases the text services object and the host pointer it was given.
    /// </summary>
    public static void DisposeComObject(ITextServices textServices)
    {
      textServices.Release();
    }
  }
}
