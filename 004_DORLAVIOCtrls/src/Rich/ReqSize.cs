/*
 * Lays out a notification header followed by a rectangle, in native field order.
 */
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls.Rich
{
  public unsafe struct ReqSize
  {
    public Win32NativeMethods.NMHDR nmhdr;
    public Win32NativeMethods.RECT rc;
  }
}
