using System.Runtime.CompilerServices;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Specifies possible actions when closing an embedded object.
  /// </summary>
  public enum OleClose
  {
    /// <summary>Saves the object if it is dirty (modified).</summary>
    SaveIfDirty = 0,
    /// <summary>Omits the save operation.</summary>
    NoSave = 1,
    /// <summary>Displays a dialog box asking the user whether to save the object.</summary>
    PromptSave = 2
  }
}
