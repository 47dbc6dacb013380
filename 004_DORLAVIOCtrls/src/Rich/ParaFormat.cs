using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Paragraph formatting (the native PARAFORMAT). A class, so that a reference marshals as a
  /// pointer to the structure, as the engine passes it. Field order and sizes are the native
  /// layout; cbSize tells the engine which version it gets.
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public class ParaFormat
  {
    public int cbSize;
    public int dwMask;
    public short wNumbering;
    public short wReserved;
    public int dxStartIndent;
    public int dxRightIndent;
    public int dxOffset;
    /// <summary>1 left, 2 right, 3 centre.</summary>
    public short wAlignment;
    public short cTabCount;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public int[] rgxTabs = new int[32];
  }
}
