using System;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Represents parameters for EM_SETTEXTEX message.
  /// </summary>
  public unsafe struct SetTextEx
  {
    /// <summary>
    /// Field order follows the native structure: flags first, then the code page.
    /// </summary>
    public Int32 flags;
    public Int32 codepage;
  }
}
