using System.Runtime.CompilerServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Specifies how the natural size of a text is calculated.
  /// </summary>
  public enum TXTNATURALSIZE : int
  {
    /// <summary>Size control to fit the text.</summary>
    TXTNS_FITTOCONTENT = 1,
    /// <summary>Round the size to whole lines.</summary>
    TXTNS_ROUNDTOLINE = 2
  }
}
