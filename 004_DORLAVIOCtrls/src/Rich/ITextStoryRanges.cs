using System;
using System.Collections;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// COM wrapper for for the ITextStoryRanges interface.
  /// </summary>
  [Guid("8CC497C5-A1DF-11CE-8098-00AA0047BE5D")]
  [ComImport()]
  [DefaultMember("Item")]
  [SuppressUnmanagedCodeSecurity()]
  public interface ITextStoryRanges : IEnumerable
  {
    /// <summary>
    /// Returns an enumerator over the story ranges; occupies the first slot of the native interface.
    /// </summary>
    [DispId(-4)]
    new IEnumerator GetEnumerator();

    /// <summary>
    /// The default member is Item, so indexing the interface maps to this method.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)]
    ITextRange Item([In] Int32 Index);

    /// <summary>
    /// Count gives the number of story ranges enumerable through this collection.
    /// </summary>
    Int32 Count { get; }
  }
}
