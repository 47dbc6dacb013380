using System.Runtime.CompilerServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Specifies how text's background will be painted.
  /// </summary>
  public enum TXTBACKSTYLE : int
  {
    /// <summary>Transparent.</summary>
    TXTBACK_TRANSPARENT = 0,
    /// <summary>With background color.</summary>
    TXTBACK_OPAQUE = 1
  }
}
