using System;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Wraps the pointer of ThisCall managed object.
  /// </summary>
  public unsafe struct IThisCallTextHost
  {
    /// <summary>
    /// Layout must stay pvtbl first: native callers treat a pointer to this struct as the interface
    /// pointer.
    /// </summary>
    public IntPtr pvtbl; // Points to the handle of object's virtual table
    public IntPtr value; // Its equal to the pointer of the object itself
  }
}
