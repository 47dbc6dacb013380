using System;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Defines a size.
  /// </summary>
  public unsafe struct SIZEL
  {
    /// <summary>
    /// Two consecutive 32-bit fields match the native SIZEL layout of width then height.
    /// </summary>
    public Int32 x;
    public Int32 y;
  }
}
