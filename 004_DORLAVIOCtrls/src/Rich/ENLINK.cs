using System;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// The EN_LINK notification: the mouse or key message that met a link, and the link's range.
  /// Field order is the native layout.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct ENLINK
  {
    public Win32NativeMethods.NMHDR nmhdr;
    public int msg;
    public IntPtr wParam;
    public IntPtr lParam;
    public CharRange charrange;
  }
}
