/*
 * Declares the contracts for a control framework built on Windows Forms, plus COM interop
 * interfaces for service lookup, downloads, shell drag images and OLE drag sources. IControl is
 * the base surface: properties, layout, coordinate conversion, hit testing and keyboard routing,
 * with its events split out into IControlEvents. IGControl, IFocusableGControl and
 * IGToolTipControl extend it step by step, while IGControlContainer, IGControlTopContainer and
 * IGControlCollection describe the objects that hold those controls. No state or call order is
 * fixed here beyond what the signatures require, such as ref parameters that hand results back to
 * the caller. The ComImport interfaces must keep their Guid and method order, because the runtime
 * requests each interface by that Guid and maps each method to a native vtable slot by its
 * position.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
  /// <summary>
  /// The Guid is the identifier used in QueryInterface when a COM object is cast to this type.
  /// InterfaceIsIUnknown means the vtable starts with the three IUnknown slots, so QueryService
  /// takes the fourth. Renaming members is harmless, but changing the Guid or inserting a method
  /// breaks the binding.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown), global::System.Runtime.InteropServices.Guid("6d5140c1-7436-11ce-8034-00aa006009fa")]
  public interface ICOMServiceProvider
  {
    /// <summary>
    /// PreserveSig hands back the raw HRESULT instead of throwing, so callers test it (negative
    /// means failure) before using ppvObject. LPStruct passes each Guid as a pointer to a GUID, as
    /// native code expects. A pointer returned in ppvObject is a COM reference the caller owns and
    /// must free with Marshal.Release once done with it.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.PreserveSig)]
    int QueryService([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPStruct)] Guid guidService, [global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPStruct)] Guid riid, out IntPtr ppvObject);
  }
  /// <summary>
  /// Routes caret operations through a host object. Create, show and move each name the requesting
  /// IControl, but GetCaretPos takes no control, so the host reports one position whichever control
  /// set it.
  /// </summary>
  public interface ICaretHostControl
  {
    /// <summary>
    /// hbmp is passed as a raw handle and caretSize gives the caret's width and height. A false
    /// result means the call did not succeed, so callers should not go on as if the caret existed.
    /// </summary>
    bool CreateCaret(IControl control, IntPtr hbmp, System.Drawing.Size caretSize);
    bool ShowCaret(IControl control, bool fShow);
    bool SetCaretPos(IControl control, System.Drawing.Point pt);
    System.Drawing.Point GetCaretPos();
  }
  /// <summary>
  /// IComponent already includes IDisposable, so listing both adds nothing. IDropTarget supplies
  /// the Windows Forms drag methods, while the matching drag events come from IControlEvents.
  /// </summary>
  public interface IControl : System.ComponentModel.IComponent, System.IDisposable, System.Windows.Forms.IWin32Window, System.ComponentModel.ISynchronizeInvoke, System.Windows.Forms.IDropTarget, IControlEvents
  {
    /// <summary>
    /// Parent is typed as IComponent rather than IControl, so it can hold a Windows Forms Control
    /// as well as an object of this framework. Callers check the runtime type before using control
    /// members on it.
    /// </summary>
    System.ComponentModel.IComponent Parent
    {
      get;
      set;
    }
    string Text
    {
      get;
      set;
    }
    string Name
    {
      get;
      set;
    }
    System.Drawing.Font Font
    {
      get;
      set;
    }
    System.Drawing.Color ForeColor
    {
      get;
      set;
    }
    System.Drawing.Color BackColor
    {
      get;
      set;
    }
    System.Windows.Forms.Cursor Cursor
    {
      get;
      set;
    }
    System.Windows.Forms.ImeMode ImeMode
    {
      get;
      set;
    }
    int TabIndex
    {
      get;
      set;
    }
    System.Windows.Forms.AnchorStyles Anchor
    {
      get;
      set;
    }
    System.Windows.Forms.DockStyle Dock
    {
      get;
      set;
    }
    bool Visible
    {
      get;
      set;
    }
    bool Enabled
    {
      get;
      set;
    }
    bool Created
    {
      get;
    }
    bool Focused
    {
      get;
    }
    bool Disposing
    {
      get;
    }
    bool IsDisposed
    {
      get;
    }
    bool IsMirrored
    {
      get;
    }
    bool IsHandleCreated
    {
      get;
    }
    bool Capture
    {
      get;
      set;
    }
    bool ShowFocusCues
    {
      get;
    }
    bool ShowKeyboardCues
    {
      get;
    }
    bool CanSelect
    {
      get;
    }
    bool CanFocus
    {
      get;
    }
    bool CanEnableIme
    {
      get;
    }
    bool AllowDrop
    {
      get;
      set;
    }
    bool TabStop
    {
      get;
      set;
    }
    bool UseWaitCursor
    {
      get;
      set;
    }
    bool DesignMode
    {
      get;
    }
    bool AutoSize
    {
      get;
      set;
    }
    System.Drawing.Rectangle Bounds
    {
      get;
      set;
    }
    System.Drawing.Rectangle ClientRectangle
    {
      get;
    }
    System.Drawing.Rectangle DisplayRectangle
    {
      get;
    }
    System.Drawing.Point Location
    {
      get;
      set;
    }
    System.Drawing.Size Size
    {
      get;
      set;
    }
    int Left
    {
      get;
      set;
    }
    int Top
    {
      get;
      set;
    }
    int Right
    {
      get;
    }
    int Bottom
    {
      get;
    }
    int Width
    {
      get;
      set;
    }
    int Height
    {
      get;
      set;
    }
    System.Windows.Forms.Padding Padding
    {
      get;
      set;
    }
    System.Windows.Forms.Padding Margin
    {
      get;
      set;
    }

    void CreateControl();
    /// <summary>
    /// The rectangle is passed by ref so an implementation can adjust the proposed bounds in place.
    /// Callers must read newBounds back after the call rather than reuse their original values.
    /// </summary>
    void ApplyBoundsConstrains(ref System.Drawing.Rectangle newBounds);
    void SetBounds(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified);
    void Scale(System.Drawing.SizeF includedFactor, System.Drawing.SizeF excludedFactor, IControl requestingControl);
    void NotifyPreviewKeyDown(System.Windows.Forms.PreviewKeyDownEventArgs e);
    void Show();
    void Hide();
    void BringToFront();
    void SendToBack();
    void Invalidate();
    void Invalidate(System.Drawing.Rectangle rect);
    void Update();
    void UpdateBounds();
    void PaintControl(DORLAVIO.Forms.SkinPaintEventArgs args, System.Drawing.Rectangle destRect, System.Drawing.Rectangle clipRectangle);
    bool Focus();
    void Select();
    /// <summary>
    /// Both take the Message by ref, so a value such as m.Result set inside the call is visible to
    /// the caller afterwards.
    /// </summary>
    void PerformBase(ref System.Windows.Forms.Message m);
    void Perform(ref System.Windows.Forms.Message m);
    System.Drawing.Point PointToScreen(System.Drawing.Point pt);
    System.Drawing.Point PointToClient(System.Drawing.Point pt);
    System.Drawing.Rectangle RectangleToScreen(System.Drawing.Rectangle rect);
    System.Drawing.Rectangle RectangleToClient(System.Drawing.Rectangle rect);
    System.Drawing.Point PointToParent(System.Drawing.Point pt);
    System.Drawing.Point ParentToClient(System.Drawing.Point pt);
    System.Drawing.Point ClientToWindow(System.Drawing.Point pt);
    System.Drawing.Point WindowToClient(System.Drawing.Point pt);
    GControlHitTestCode HitTest(System.Drawing.Point pt);
    bool HitOnBody(System.Drawing.Point pt);
    bool PointOnBody(System.Drawing.Point pt);
    GControlHitTestCode ParentHitTest(System.Drawing.Point pt);
    /// <summary>
    /// The ref Message parameters let each stage change the message for later stages. In Windows
    /// Forms, a true result from these Process methods signals that the key was consumed and should
    /// go no further.
    /// </summary>
    bool ProcessKeyPreview(ref System.Windows.Forms.Message m);
    bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData);
    bool ProcessDialogKey(System.Windows.Forms.Keys keyData);
    bool ProcessDialogChar(char charCode);
    bool ProcessKeyMessage(ref System.Windows.Forms.Message m, bool parentPreview);
    System.Windows.Forms.DragDropEffects DoDragDrop(object data, System.Windows.Forms.DragDropEffects allowedEffects);
    bool IsDescendant(IControl control);
    bool IsAncestor(IControl ancestor);
  }
  /// <summary>
  /// Keeps the events apart from IControl, so code that only subscribes can hold this narrower
  /// type. IControl inherits every one of them.
  /// </summary>
  public interface IControlEvents
  {
    event System.EventHandler LocationChanged;
    event System.EventHandler SizeChanged;
    event System.EventHandler ClientSizeChanged;
    event System.EventHandler ParentChanged;
    event System.EventHandler VisibleChanged;
    event System.EventHandler EnabledChanged;
    event System.EventHandler FontChanged;
    event System.EventHandler ForeColorChanged;
    event System.EventHandler BackColorChanged;
    event System.EventHandler DockChanged;
    event System.EventHandler CursorChanged;
    event System.EventHandler TabIndexChanged;
    event System.EventHandler TabStopChanged;
    event System.EventHandler PaddingChanged;
    event System.EventHandler MarginChanged;
    event System.EventHandler AutoSizeChanged;
    event System.EventHandler TextChanged;
    event System.EventHandler GotFocus;
    event System.EventHandler LostFocus;
    event System.EventHandler Enter;
    event System.EventHandler Leave;
    event System.EventHandler Click;
    event System.EventHandler DoubleClick;
    event System.Windows.Forms.MouseEventHandler MouseDoubleClick;
    event System.Windows.Forms.MouseEventHandler MouseDown;
    event System.Windows.Forms.MouseEventHandler MouseMove;
    event System.Windows.Forms.MouseEventHandler MouseUp;
    event System.Windows.Forms.MouseEventHandler MouseWheel;
    event System.EventHandler MouseEnter;
    event System.EventHandler MouseLeave;
    event System.EventHandler MouseCaptureChanged;
    event System.Windows.Forms.PreviewKeyDownEventHandler PreviewKeyDown;
    event System.Windows.Forms.KeyEventHandler KeyDown;
    event System.Windows.Forms.KeyPressEventHandler KeyPress;
    event System.Windows.Forms.KeyEventHandler KeyUp;
    event System.Windows.Forms.InvalidateEventHandler Invalidated;
    event System.Windows.Forms.PaintEventHandler Paint;
    event System.Windows.Forms.DragEventHandler DragEnter;
    event System.Windows.Forms.DragEventHandler DragOver;
    event System.Windows.Forms.DragEventHandler DragDrop;
    event System.EventHandler DragLeave;
    event System.Windows.Forms.GiveFeedbackEventHandler GiveFeedback;
    event System.Windows.Forms.QueryContinueDragEventHandler QueryContinueDrag;
    event System.Windows.Forms.UICuesEventHandler ChangeUICues;
  }
  /// <summary>
  /// The Guid and IUnknown layout bind this type to a native interface whose only method after the
  /// IUnknown slots is Download.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("988934A4-064B-11D3-BB80-00104B35E7F9"), global::System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDownloadManager
  {
    /// <summary>
    /// PreserveSig keeps the HRESULT as the return value. pBindInfo stays a raw pointer, so any
    /// structure behind it must be read with Marshal methods. Both strings are marshaled as
    /// null-terminated UTF-16, and a null native pointer arrives as a null string.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.PreserveSig)]
    int Download(System.Runtime.InteropServices.ComTypes.IMoniker pmk, System.Runtime.InteropServices.ComTypes.IBindCtx pbc, int dwBindVerb, int grfBINDF, IntPtr pBindInfo, [global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPWStr)]string pszHeaders, [global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.LPWStr)]string pszRedir, int uiCP);
  }
  /// <summary>
  /// CoClass lets C# code write new IDragSourceHelper(), which creates a CoDragDropHelper and casts
  /// it to this interface. IDropTargetHelper names the same coclass, so either new expression
  /// creates the same class.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("DE5BF786-477A-11D2-839D-00C04FD918D0")]
  [global::System.Runtime.InteropServices.CoClass(typeof(CoDragDropHelper))]
  [global::System.Runtime.InteropServices.ComVisible(true)]
  [global::System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  public interface IDragSourceHelper
  {
    /// <summary>
    /// These methods are not PreserveSig, so a failing HRESULT surfaces as a COMException.
    /// dragImage is [In] ref: it is passed by pointer but never copied back. dataObject is the
    /// ComTypes IDataObject, not the Windows Forms one, so a Windows Forms DataObject is passed
    /// through its COM interface.
    /// </summary>
    void InitializeFromBitmap([global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.Struct)] ref ShDragImage dragImage, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject);
    /// <summary>
    /// pt is passed by pointer. A System.Drawing.Point holds two ints in order, which gives it the
    /// same layout as a Win32 POINT.
    /// </summary>
    void InitializeFromWindow([global::System.Runtime.InteropServices.In] IntPtr hwnd, [global::System.Runtime.InteropServices.In] ref System.Drawing.Point pt, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject);
  }
  [global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [global::System.Runtime.InteropServices.Guid("4657278B-411B-11D2-839A-00C04FD918D0"), global::System.Runtime.InteropServices.CoClass(typeof(CoDragDropHelper))]
  [global::System.Runtime.InteropServices.ComVisible(true)]
  public interface IDropTargetHelper
  {
    /// <summary>
    /// Failing HRESULTs throw here as well. DragDropEffects is an int-based enum, so it crosses the
    /// boundary as a plain 32-bit value. pt is [In] ref, so native code reads the point but cannot
    /// change it for the caller.
    /// </summary>
    void DragEnter([global::System.Runtime.InteropServices.In] IntPtr hwndTarget, [global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, [global::System.Runtime.InteropServices.In] ref System.Drawing.Point pt, [global::System.Runtime.InteropServices.In] DragDropEffects effect);
    void DragLeave();
    void DragOver([global::System.Runtime.InteropServices.In] ref System.Drawing.Point pt, [global::System.Runtime.InteropServices.In] DragDropEffects effect);
    void Drop([global::System.Runtime.InteropServices.In, global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.Interface)] System.Runtime.InteropServices.ComTypes.IDataObject dataObject, [global::System.Runtime.InteropServices.In] ref System.Drawing.Point pt, [global::System.Runtime.InteropServices.In] DragDropEffects effect);
    void Show([global::System.Runtime.InteropServices.In] bool show);
  }
  /// <summary>
  /// Adds focus and keyboard hooks to IGControl. The four Notify methods share their names with the
  /// Enter, Leave, GotFocus and LostFocus events, and Select(bool, bool) overloads
  /// IControl.Select() with the directed/forward pair that Windows Forms uses for tab navigation.
  /// </summary>
  public interface IFocusableGControl : IGControl, IControl, System.ComponentModel.IComponent, System.IDisposable, System.Windows.Forms.IWin32Window, System.ComponentModel.ISynchronizeInvoke, System.Windows.Forms.IDropTarget, IControlEvents, IGControlEvents
  {
    void NotifyEnter();
    void NotifyLeave();
    void NotifyGotFocus();
    void NotifyLostFocus();
    void Select(bool directed, bool forward);
    bool PreProcessMessage(ref System.Windows.Forms.Message msg);
    /// <summary>
    /// DoCancelMode accepts any IGControl as sender, unlike IGControlTopContainer.SendCancelMode,
    /// which requires the concrete GControl class.
    /// </summary>
    void DoCancelMode(IGControl sender);
    bool InvokeIsInputChar(char charCode);
    bool InvokeIsInputKey(System.Windows.Forms.Keys key);
    bool FocusedCore
    {
      get;
    }
  }
  /// <summary>
  /// Extends IControl with what hosting in a container involves: a link to the
  /// IGControlTopContainer and a settable parent agent, Core variants of Visible and Enabled next
  /// to the IControl ones, pointer state (Hot, Pressed, MouseCapture, MouseFocus) and layout hooks.
  /// It inherits both IControlEvents and IGControlEvents.
  /// </summary>
  public interface IGControl : IControl, System.ComponentModel.IComponent, System.IDisposable, System.Windows.Forms.IWin32Window, System.ComponentModel.ISynchronizeInvoke, System.Windows.Forms.IDropTarget, IControlEvents, IGControlEvents
  {
    IGControlTopContainer TopContainer
    {
      get;
    }
    IGControlContainerAgent ParentContainerAgent
    {
      get;
      set;
    }
    IntPtr ContainerHandle
    {
      get;
    }
    bool VisibleCore
    {
      get;
      set;
    }
    bool EnabledCore
    {
      get;
      set;
    }
    bool Pressable
    {
      get;
      set;
    }
    bool Hot
    {
      get;
    }
    bool Pressed
    {
      get;
    }
    bool HandleMessage
    {
      get;
    }
    bool IsClientControl
    {
      get;
    }
    bool ClipToBounds
    {
      get;
      set;
    }
    bool HasToolTip
    {
      get;
    }
    bool CanHitTest
    {
      get;
      set;
    }
    bool ParentNotify
    {
      get;
      set;
    }
    bool MouseCapture
    {
      get;
      set;
    }
    bool MouseFocus
    {
      get;
      set;
    }
    bool DockWithMargin
    {
      get;
      set;
    }

    /// <summary>
    /// AssignParent takes an IGControlContainer, a narrower type than the IComponent used by
    /// IControl.Parent.
    /// </summary>
    void AssignParent(IGControlContainer newParent);
    void SetBoundsInternal(int x, int y, int width, int height, System.Windows.Forms.BoundsSpecified specified);
    void OffsetBy(int xdelta, int ydelta);
    void NotifyLocationChanged(EventArgs e);
    System.Drawing.Bitmap GetBitmap(System.Drawing.Color fillColor);
  }
  /// <summary>
  /// The typed members overload the IList ones (Add, Contains, IndexOf, Insert, Remove), so an
  /// implementer supplies both sets and usually implements the object-based IList members
  /// explicitly. The typed Add returns nothing and Remove returns bool, whereas IList.Add returns
  /// an index and IList.Remove returns nothing.
  /// </summary>
  public interface IGControlCollection : System.Collections.Generic.IEnumerable<IGControl>, System.Collections.IList, System.Collections.ICollection, System.Collections.IEnumerable
  {
    void Add(IGControl item);
    void AddRange(System.Collections.ICollection items);
    bool Contains(IGControl item);
    void CopyTo(IGControl[] array, int arrayIndex);
    bool Remove(IGControl item);
    /// <summary>
    /// new hides the object indexer inherited from IList. Through IGControlCollection, indexing
    /// yields an IGControl; through IList, it yields object. An implementing class needs both, with
    /// one of them implemented explicitly.
    /// </summary>
    new IGControl this[int index]
    {
      get;
      set;
    }
    int IndexOf(IGControl item);
    void Insert(int index, IGControl item);
    void MoveItem(IGControl item, int fromIndex, int toIndex);
    void Reverse();
    void SetChildIndex(IGControl child, int newIndex);
    int GetChildIndex(IGControl child);
    int GetChildIndex(IGControl child, bool throwException);
  }
  /// <summary>
  /// Contract for objects that keep child IGControl instances in two collections, GControls and
  /// NCGControls, track one FocusedControl, lay children out by anchor and dock, and get notified
  /// around adds, removals and z-order changes. Scrolling comes from IGScrollableContainer and the
  /// add/remove events from IGControlContainerEvents.
  /// </summary>
  public interface IGControlContainer : IControl, System.ComponentModel.IComponent, System.IDisposable, System.Windows.Forms.IWin32Window, System.ComponentModel.ISynchronizeInvoke, System.Windows.Forms.IDropTarget, IControlEvents, IGScrollableContainer, IGControlContainerEvents
  {
    IGControlCollection GControls
    {
      get;
    }
    IGControlCollection NCGControls
    {
      get;
    }
    bool IsFocusContainer
    {
      get;
    }
    IGControl FocusedControl
    {
      get;
      set;
    }

    IGControl GetControlAtPoint(System.Drawing.Point pt);
    IGControl GetNextControl(IGControl ctl, bool forward);
    bool Contains(IGControl control);
    void AdjustClientRect();
    bool LayoutSuspended
    {
      get;
    }
    /// <summary>
    /// SuspendLayout and ResumeLayout bracket a batch of changes, and LayoutSuspended reports
    /// whether that bracket is open. The bool passed to ResumeLayout says whether to lay out at
    /// once.
    /// </summary>
    void SuspendLayout();
    void ResumeLayout(bool performLayout);
    void PerformAnchorLayout();
    void PerformDockLayout();
    void RequestReLayout(IGControl childControl, bool force);
    /// <summary>
    /// These come in before/after pairs (Adding/Added, Removing/Removed). Because they are public
    /// interface members, any holder of the container can call them, not only the container itself.
    /// </summary>
    void OnGControlAdding(GControlEventArgs e);
    void OnGControlAdded(GControlEventArgs e);
    void OnGControlRemoving(GControlEventArgs e);
    void OnGControlRemoved(GControlEventArgs e);
    void OnGControlZOrderChanged(EventArgs e);
    /// <summary>
    /// handled is passed by ref so the implementation can report back through it. As with any C#
    /// ref argument, the caller must assign it before the call.
    /// </summary>
    void DispatchGControlMessage(ref System.Windows.Forms.Message m, ref bool handled);
    void OnFormClosing(System.Windows.Forms.FormClosingEventArgs e);
    void OnFormClosed(System.Windows.Forms.FormClosedEventArgs e);
  }
  /// <summary>
  /// VirtualScroll here is unrelated to the property of the same name on IGScrollableContainer. The
  /// two interfaces share no base type, so a class implementing both satisfies each with one member
  /// unless it implements them explicitly.
  /// </summary>
  public interface IGControlContainerAgent
  {
    bool VirtualScroll
    {
      get;
    }
    bool IsClientContainer
    {
      get;
    }
  }
  public interface IGControlContainerEvents
  {
    event GControlEventHandler GControlAdded;
    event GControlEventHandler GControlRemoved;
  }
  public interface IGControlEvents
  {
    event System.EventHandler BeforePaint;
    /// <summary>
    /// This Paint uses SkinPaintEventHandler, while IControlEvents declares a Paint event with
    /// PaintEventHandler. IGControl inherits both, so code holding an IGControl must cast to one of
    /// the two event interfaces to reach Paint, and an implementing class has to implement at least
    /// one of them explicitly.
    /// </summary>
    event DORLAVIO.Forms.SkinPaintEventHandler Paint;
    event System.EventHandler AfterPaint;
    event System.EventHandler PreferredSizeChanged;
    event System.EventHandler OpacityChanged;
    event GControlToolTipHandler GetToolTip;
    event System.EventHandler ToolTipShown;
    event System.EventHandler ToolTipClosed;
    event System.EventHandler ToolTipChanged;
    event GControlEventHandler DragStart;
    event System.Windows.Forms.DragEventHandler DragStarted;
    event System.Windows.Forms.DragEventHandler DragEnd;
    event GLayoutEventHandler Layout;
    event DORLAVIO.Forms.WndProcHandler WindowProc;
    event System.EventHandler CancelMode;
  }
  /// <summary>
  /// Root of a control tree. It joins IControl with IGraphicContextControl for drawing access,
  /// carries auto-scale settings and the ModalingControl, and can look up the Windows Forms Control
  /// and Form it belongs to.
  /// </summary>
  public interface IGControlTopContainer : IControl, System.ComponentModel.IComponent, System.IDisposable, System.ComponentModel.ISynchronizeInvoke, System.Windows.Forms.IDropTarget, IControlEvents, IGraphicContextControl, System.Windows.Forms.IWin32Window
  {
    System.Drawing.SizeF CurrentAutoScaleDimensions
    {
      get;
    }
    System.Drawing.SizeF AutoScaleDimensions
    {
      get;
      set;
    }
    System.Windows.Forms.AutoScaleMode AutoScaleMode
    {
      get;
      set;
    }
    bool IsTransparencyForm
    {
      get;
    }

    /// <summary>
    /// Takes the concrete GControl class rather than IGControl, so only instances of that class or
    /// its subclasses can be passed.
    /// </summary>
    void SendCancelMode(GControl sender);
    IGControl ModalingControl
    {
      get;
      set;
    }
    System.Windows.Forms.Control FindControl();
    System.Windows.Forms.Form FindForm();
  }
  public interface IGScrollableContainer
  {
    bool AutoScroll
    {
      get;
      set;
    }
    System.Drawing.Point AutoScrollPosition
    {
      get;
      set;
    }
    System.Drawing.Size AutoScrollMinSize
    {
      get;
      set;
    }
    bool VirtualScroll
    {
      get;
    }

    /// <summary>
    /// The parameters follow the shape of Win32 ScrollWindowEx. offset packs both deltas into one
    /// Point, and an update rectangle and an update region handle travel together with the flags.
    /// </summary>
    void ScrollWindow(System.Drawing.Point offset, System.Drawing.Rectangle scrollRect, System.Drawing.Rectangle clipRect, System.Drawing.Rectangle updateRect, IntPtr hrgnUpdate, ScrollWindowFlags flags);
  }
  public interface IGSortableContainer
  {
    void OnGControlBeforeSort(EventArgs e);
    void OnGControlAfterSort(EventArgs e);
  }
  /// <summary>
  /// CurrentTipControl is a single slot, so the container tracks one tooltip control at a time. The
  /// four callbacks let tooltip controls report mouse enter and leave, closing and tip changes to
  /// it.
  /// </summary>
  public interface IGToolTipContainer
  {
    IGToolTipControl CurrentTipControl
    {
      get;
      set;
    }

    void OnControlCloseToolTip(IGToolTipControl sender);
    void OnToolTipChanged(IGToolTipControl sender);
    void OnControlMouseEnter(IGToolTipControl enterControl);
    void OnControlMouseLeave(IGToolTipControl leaveControl);
  }
  /// <summary>
  /// The three Invoke methods take the argument types of the GetToolTip, ToolTipShown and
  /// ToolTipClosed events in IGControlEvents. ToolTip is read-only here, so changes reach the
  /// container only through IGToolTipContainer.OnToolTipChanged.
  /// </summary>
  public interface IGToolTipControl : IGControl, IControl, System.ComponentModel.IComponent, System.IDisposable, System.Windows.Forms.IWin32Window, System.ComponentModel.ISynchronizeInvoke, System.Windows.Forms.IDropTarget, IControlEvents, IGControlEvents
  {
    string ToolTip
    {
      get;
    }

    void InvokeToolTipShown(EventArgs e);
    void InvokeToolTipClosed(EventArgs e);
    void InvokeGetToolTip(GControlToolTipEventArgs e);
  }
  public interface IGraphicContextControl
  {
    System.Drawing.Graphics CreateGraphics();
    DORLAVIO.GDI.WindowsGraphics CreateWinGraphics();
    /// <summary>
    /// GetDC returns a raw handle that ReleaseDC takes back. A caller that gets a DC through this
    /// interface hands it back through the same object rather than releasing it any other way.
    /// </summary>
    IntPtr GetDC();
    void ReleaseDC(IntPtr dc);
  }
  public interface IImeContext
  {
    /// <summary>
    /// The input context is exposed as a raw IntPtr handle. Nothing in this type ties its lifetime
    /// to the object that returns it.
    /// </summary>
    IntPtr HIMC
    {
      get;
    }

    void InitImeContext();
    void SetImeStatus(System.Windows.Forms.ImeMode imeMode);
    void SetOpenStatus(bool open);
    System.Windows.Forms.ImeMode GetImeMode();
  }
  /// <summary>
  /// Internal ComImport view of a drop-source interface with the IUnknown layout. Its two methods
  /// fill the first slots after IUnknown in the declared order, so their order must not change.
  /// </summary>
  [global::System.Runtime.InteropServices.ComImport, global::System.Runtime.InteropServices.Guid("00000121-0000-0000-C000-000000000046"), global::System.Runtime.InteropServices.InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  internal interface IOleDropSource
  {
    /// <summary>
    /// fEscapePressed is a Win32 BOOL carried as an int, so any nonzero value means true.
    /// grfKeyState is marshaled as an unsigned 32-bit value of key-state flags. The int returned is
    /// an HRESULT, which the caller reads directly because of PreserveSig.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.PreserveSig)]
    int OleQueryContinueDrag(int fEscapePressed, [global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.U4), global::System.Runtime.InteropServices.In]int grfKeyState);
    /// <summary>
    /// dwEffect carries DragDropEffects bits as an unsigned 32-bit value, and the HRESULT result is
    /// returned unchanged.
    /// </summary>
    [global::System.Runtime.CompilerServices.MethodImpl(MethodImplOptions.PreserveSig)]
    int OleGiveFeedback([global::System.Runtime.InteropServices.MarshalAs(UnmanagedType.U4), global::System.Runtime.InteropServices.In]int dwEffect);
  }
  /// <summary>
  /// Pairs with IOleDropSource: its two callbacks take the Windows Forms event-args types matching
  /// OleGiveFeedback and OleQueryContinueDrag. A drop source can therefore turn the raw ints into
  /// these objects for handlers and read the handlers' choices back out.
  /// </summary>
  internal interface ISupportOleDropSource
  {
    void OnGiveFeedback(GiveFeedbackEventArgs gfbevent);
    void OnQueryContinueDrag(QueryContinueDragEventArgs qcdevent);
  }
}
