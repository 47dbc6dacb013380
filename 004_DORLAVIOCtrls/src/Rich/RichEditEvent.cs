using System;

namespace DORLAVIO.Ctrls.Rich
{
  /// <summary>
  /// Specifies possible events in RTF control.
  /// </summary>
  [Serializable]
  [Flags]
  public enum RichEditEvent : int
  {
    /// <summary>No events.</summary>
    None = 0,
    /// <summary>Content of the RTF control changed.</summary>
    Change = 0x0001,
    /// <summary>Content of the RTF control updated.</summary>
    Update = 0x0002,
    /// <summary>Scroll action invoked.</summary>
    Scroll = 0x0004,
    /// <summary>Scroll events.</summary>
    ScrollEvents = 0x0008,
    /// <summary>Drag-and-drop operation completed.</summary>
    DragDropDone = 0x0010,
    /// <summary>Paragraph expanded.</summary>
    ParagraphExpanded = 0x0020,
    /// <summary>Page changed.</summary>
    PageChage = 0x0040,
    /// <summary>The desired keyboard events.</summary>
    KeyEvents = 0x10000,
    /// <summary>The desired mouse events.</summary>
    MouseEvents = 0x20000,
    /// <summary>Request resize RTF control.</summary>
    RequestResize = 0x40000,
    /// <summary>Selection changed.</summary>
    SelChange = 0x80000,
    /// <summary>Drop file(s).</summary>
    DropFiles = 0x100000,
    /// <summary>Attempt to modify protected text.</summary>
    Protected = 0x200000,
    /// <summary>Correct the current text.</summary>
    CorrectText = 0x400000,
    /// <summary>Switching input methods.</summary>
    ImeChange = 0x800000,
    /// <summary>Switching input language.</summary>
    LangChange = 0x1000000,
    /// <summary>Switching OLE object position.</summary>
    ObjectPositions = 0x2000000,
    /// <summary>The link.</summary>
    Link = 0x4000000
  }
}
