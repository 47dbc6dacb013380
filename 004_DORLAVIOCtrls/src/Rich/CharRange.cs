using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// A range of character positions (the native CHARRANGE): cpMin is the first position and cpMax
  /// the one after the last.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct CharRange
  {
    public int cpMin;
    public int cpMax;

    /// <summary>
    /// The number of characters in the range.
    /// </summary>
    public int Length
    {
      get { return cpMax - cpMin; }
    }
  }
}
