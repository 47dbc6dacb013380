using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Character formatting (the native CHARFORMAT2W). A class, so that a reference marshals as a
  /// pointer to the structure, as the engine passes it. Field order and sizes are the native
  /// layout; cbSize tells the engine which version it gets.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public class CharFormat
  {
    public int cbSize;
    public int dwMask;
    public int dwEffects;
    /// <summary>Character height in twips (1/20 point).</summary>
    public int yHeight;
    public int yOffset;
    public int crTextColor;
    public byte bCharSet;
    public byte bPitchAndFamily;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
    public string szFaceName;
    public short wWeight;
    public short sSpacing;
    public int crBackColor;
    public int lcid;
    public int dwReserved;
    public short sStyle;
    public short wKerning;
    public byte bUnderlineType;
    public byte bAnimation;
    public byte bRevAuthor;
    public byte bReserved1;
  }
}
