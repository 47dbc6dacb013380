/*
 * Keeps the control's event handlers in the Events list inherited from Component, each under its
 * own Event* key, and the On* methods read those same keys to raise them, so subscribing and
 * raising must agree on the key. Alongside the events sit properties that either resolve values
 * through the parent chain or top container, or read press and drag state kept in static mouse
 * fields. Drop, mirroring and keyboard-cue answers all defer to TopContainer, and the caret and
 * bitmap cache are replaced through setters that hide or dispose the previous object.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The events of IControlEvents and IGControlEvents, kept in Events under the Event* keys
    /// that the On* methods of the other parts raise, and the members callers use that the other
    /// parts do not declare.
    /// </summary>
    public partial class GControl
    {
        /// <summary>
        /// Backing field for AllowDrop; false until set, matching the DefaultValue attribute.
        /// </summary>
        private bool allowDrop;
        /// <summary>
        /// Holds only the explicitly assigned value; Inherit here means the getter resolves the
        /// value from the parent chain on every read rather than caching it.
        /// </summary>
        private RightToLeft rightToLeft = RightToLeft.Inherit;
        /// <summary>
        /// Only derived classes can change this flag, through the protected setter of
        /// HandleMessage.
        /// </summary>
        private bool handleMessage;

        #region IControlEvents
        /// <summary>
        /// OnLocationChanged raises this by reading Events[EventLocation].
        /// </summary>
        public event EventHandler LocationChanged
        {
            add { Events.AddHandler(EventLocation, value); }
            remove { Events.RemoveHandler(EventLocation, value); }
        }

        /// <summary>
        /// OnSizeChanged calls OnResize first, so Resize subscribers always run before SizeChanged
        /// subscribers for the same change.
        /// </summary>
        public event EventHandler SizeChanged
        {
            add { Events.AddHandler(EventSize, value); }
            remove { Events.RemoveHandler(EventSize, value); }
        }

        public event EventHandler ClientSizeChanged
        {
            add { Events.AddHandler(EventClientSize, value); }
            remove { Events.RemoveHandler(EventClientSize, value); }
        }

        public event EventHandler ParentChanged
        {
            add { Events.AddHandler(EventParent, value); }
            remove { Events.RemoveHandler(EventParent, value); }
        }

        public event EventHandler VisibleChanged
        {
            add { Events.AddHandler(EventVisible, value); }
            remove { Events.RemoveHandler(EventVisible, value); }
        }

        public event EventHandler EnabledChanged
        {
            add { Events.AddHandler(EventEnabled, value); }
            remove { Events.RemoveHandler(EventEnabled, value); }
        }

        public event EventHandler FontChanged
        {
            add { Events.AddHandler(EventFont, value); }
            remove { Events.RemoveHandler(EventFont, value); }
        }

        public event EventHandler ForeColorChanged
        {
            add { Events.AddHandler(EventForeColor, value); }
            remove { Events.RemoveHandler(EventForeColor, value); }
        }

        public event EventHandler BackColorChanged
        {
            add { Events.AddHandler(EventBackColor, value); }
            remove { Events.RemoveHandler(EventBackColor, value); }
        }

        public event EventHandler DockChanged
        {
            add { Events.AddHandler(EventDock, value); }
            remove { Events.RemoveHandler(EventDock, value); }
        }

        public event EventHandler CursorChanged
        {
            add { Events.AddHandler(EventCursor, value); }
            remove { Events.RemoveHandler(EventCursor, value); }
        }

        public event EventHandler TabIndexChanged
        {
            add { Events.AddHandler(EventTabIndex, value); }
            remove { Events.RemoveHandler(EventTabIndex, value); }
        }

        public event EventHandler TabStopChanged
        {
            add { Events.AddHandler(EventTabStop, value); }
            remove { Events.RemoveHandler(EventTabStop, value); }
        }

        public event EventHandler PaddingChanged
        {
            add { Events.AddHandler(EventPaddingChanged, value); }
            remove { Events.RemoveHandler(EventPaddingChanged, value); }
        }

        public event EventHandler MarginChanged
        {
            add { Events.AddHandler(EventMarginChanged, value); }
            remove { Events.RemoveHandler(EventMarginChanged, value); }
        }

        public event EventHandler AutoSizeChanged
        {
            add { Events.AddHandler(EventAutoSizeChanged, value); }
            remove { Events.RemoveHandler(EventAutoSizeChanged, value); }
        }

        /// <summary>
        /// OnTextChanged invalidates the control and discards the bitmap cache before these
        /// handlers run, so a handler already sees the control marked for a fresh repaint.
        /// </summary>
        public event EventHandler TextChanged
        {
            add { Events.AddHandler(EventText, value); }
            remove { Events.RemoveHandler(EventText, value); }
        }

        public event EventHandler GotFocus
        {
            add { Events.AddHandler(EventGotFocus, value); }
            remove { Events.RemoveHandler(EventGotFocus, value); }
        }

        public event EventHandler LostFocus
        {
            add { Events.AddHandler(EventLostFocus, value); }
            remove { Events.RemoveHandler(EventLostFocus, value); }
        }

        public event EventHandler Enter
        {
            add { Events.AddHandler(EventEnter, value); }
            remove { Events.RemoveHandler(EventEnter, value); }
        }

        public event EventHandler Leave
        {
            add { Events.AddHandler(EventLeave, value); }
            remove { Events.RemoveHandler(EventLeave, value); }
        }

        /// <summary>
        /// WmMouseUp raises Click only for a release inside FullClientRectangle after a press on
        /// this control; HasClickEvent and HasAnyClickEvent test this key for a subscriber.
        /// </summary>
        public event EventHandler Click
        {
            add { Events.AddHandler(EventClick, value); }
            remove { Events.RemoveHandler(EventClick, value); }
        }

        public event EventHandler DoubleClick
        {
            add { Events.AddHandler(EventDoubleClick, value); }
            remove { Events.RemoveHandler(EventDoubleClick, value); }
        }

        public event MouseEventHandler MouseDoubleClick
        {
            add { Events.AddHandler(EventMouseDoubleClick, value); }
            remove { Events.RemoveHandler(EventMouseDoubleClick, value); }
        }

        /// <summary>
        /// Subscribers run before OnMouseDownHandler; setting Handled on a HandledMouseEventArgs
        /// skips that virtual handler.
        /// </summary>
        public event MouseEventHandler MouseDown
        {
            add { Events.AddHandler(EventMouseDown, value); }
            remove { Events.RemoveHandler(EventMouseDown, value); }
        }

        public event MouseEventHandler MouseMove
        {
            add { Events.AddHandler(EventMouseMove, value); }
            remove { Events.RemoveHandler(EventMouseMove, value); }
        }

        public event MouseEventHandler MouseUp
        {
            add { Events.AddHandler(EventMouseUp, value); }
            remove { Events.RemoveHandler(EventMouseUp, value); }
        }

        public event MouseEventHandler MouseWheel
        {
            add { Events.AddHandler(EventMouseWheel, value); }
            remove { Events.RemoveHandler(EventMouseWheel, value); }
        }

        public event EventHandler MouseEnter
        {
            add { Events.AddHandler(EventMouseEnter, value); }
            remove { Events.RemoveHandler(EventMouseEnter, value); }
        }

        public event EventHandler MouseLeave
        {
            add { Events.AddHandler(EventMouseLeave, value); }
            remove { Events.RemoveHandler(EventMouseLeave, value); }
        }

        public event EventHandler MouseCaptureChanged
        {
            add { Events.AddHandler(EventMouseCaptureChanged, value); }
            remove { Events.RemoveHandler(EventMouseCaptureChanged, value); }
        }

        public event PreviewKeyDownEventHandler PreviewKeyDown
        {
            add { Events.AddHandler(EventPreviewKeyDown, value); }
            remove { Events.RemoveHandler(EventPreviewKeyDown, value); }
        }

        /// <summary>
        /// If a handler sets SuppressKeyPress, ProcessKeyEventArgs removes pending WM_CHAR,
        /// WM_SYSCHAR and IME char messages, so no KeyPress follows.
        /// </summary>
        public event KeyEventHandler KeyDown
        {
            add { Events.AddHandler(EventKeyDown, value); }
            remove { Events.RemoveHandler(EventKeyDown, value); }
        }

        public event KeyPressEventHandler KeyPress
        {
            add { Events.AddHandler(EventKeyPress, value); }
            remove { Events.RemoveHandler(EventKeyPress, value); }
        }

        public event KeyEventHandler KeyUp
        {
            add { Events.AddHandler(EventKeyUp, value); }
            remove { Events.RemoveHandler(EventKeyUp, value); }
        }

        public event InvalidateEventHandler Invalidated
        {
            add { Events.AddHandler(EventInvalidated, value); }
            remove { Events.RemoveHandler(EventInvalidated, value); }
        }

        /// <summary>
        /// Handlers added through the IControlEvents interface are stored under EventPaint, a
        /// different key from the public Paint, so the two subscriber lists never mix.
        /// </summary>
        event PaintEventHandler IControlEvents.Paint
        {
            add { Events.AddHandler(EventPaint, value); }
            remove { Events.RemoveHandler(EventPaint, value); }
        }

        public event DragEventHandler DragEnter
        {
            add { Events.AddHandler(EventDragEnter, value); }
            remove { Events.RemoveHandler(EventDragEnter, value); }
        }

        public event DragEventHandler DragOver
        {
            add { Events.AddHandler(EventDragOver, value); }
            remove { Events.RemoveHandler(EventDragOver, value); }
        }

        public event DragEventHandler DragDrop
        {
            add { Events.AddHandler(EventDragDrop, value); }
            remove { Events.RemoveHandler(EventDragDrop, value); }
        }

        public event EventHandler DragLeave
        {
            add { Events.AddHandler(EventDragLeave, value); }
            remove { Events.RemoveHandler(EventDragLeave, value); }
        }

        public event GiveFeedbackEventHandler GiveFeedback
        {
            add { Events.AddHandler(EventGiveFeedback, value); }
            remove { Events.RemoveHandler(EventGiveFeedback, value); }
        }

        public event QueryContinueDragEventHandler QueryContinueDrag
        {
            add { Events.AddHandler(EventQueryContinueDrag, value); }
            remove { Events.RemoveHandler(EventQueryContinueDrag, value); }
        }

        public event UICuesEventHandler ChangeUICues
        {
            add { Events.AddHandler(EventChangeUICues, value); }
            remove { Events.RemoveHandler(EventChangeUICues, value); }
        }

        #endregion

        #region IGControlEvents
        // IGControlEvents.Paint is the public Paint (SkinPaintEventHandler); IControlEvents.Paint
        // (PaintEventHandler) is implemented explicitly above.
        public event EventHandler BeforePaint
        {
            add { Events.AddHandler(EventBeforePaint, value); }
            remove { Events.RemoveHandler(EventBeforePaint, value); }
        }

        /// <summary>
        /// OnPaint reads Events[EventSkinPaint], so only handlers added here are raised by it.
        /// </summary>
        public event SkinPaintEventHandler Paint
        {
            add { Events.AddHandler(EventSkinPaint, value); }
            remove { Events.RemoveHandler(EventSkinPaint, value); }
        }

        public event EventHandler AfterPaint
        {
            add { Events.AddHandler(EventAfterPaint, value); }
            remove { Events.RemoveHandler(EventAfterPaint, value); }
        }

        public event EventHandler PreferredSizeChanged
        {
            add { Events.AddHandler(EventPreferredSizeChanged, value); }
            remove { Events.RemoveHandler(EventPreferredSizeChanged, value); }
        }

        public event EventHandler OpacityChanged
        {
            add { Events.AddHandler(EventOpacity, value); }
            remove { Events.RemoveHandler(EventOpacity, value); }
        }

        public event GControlToolTipHandler GetToolTip
        {
            add { Events.AddHandler(EventGetToolTip, value); }
            remove { Events.RemoveHandler(EventGetToolTip, value); }
        }

        public event EventHandler ToolTipShown
        {
            add { Events.AddHandler(EventToolTipShown, value); }
            remove { Events.RemoveHandler(EventToolTipShown, value); }
        }

        public event EventHandler ToolTipClosed
        {
            add { Events.AddHandler(EventToolTipClosed, value); }
            remove { Events.RemoveHandler(EventToolTipClosed, value); }
        }

        public event EventHandler ToolTipChanged
        {
            add { Events.AddHandler(EventToolTipChanged, value); }
            remove { Events.RemoveHandler(EventToolTipChanged, value); }
        }

        /// <summary>
        /// OnDragStart is called on the ancestor found by FindParentDragStartHandler, with a
        /// GControlEventArgs wrapping the control that was pressed, not necessarily this one.
        /// </summary>
        public event GControlEventHandler DragStart
        {
            add { Events.AddHandler(EventDragStart, value); }
            remove { Events.RemoveHandler(EventDragStart, value); }
        }

        public event DragEventHandler DragStarted
        {
            add { Events.AddHandler(EventDragStarted, value); }
            remove { Events.RemoveHandler(EventDragStarted, value); }
        }

        public event DragEventHandler DragEnd
        {
            add { Events.AddHandler(EventDragEnd, value); }
            remove { Events.RemoveHandler(EventDragEnd, value); }
        }

        public event GLayoutEventHandler Layout
        {
            add { Events.AddHandler(EventLayout, value); }
            remove { Events.RemoveHandler(EventLayout, value); }
        }

        public event WndProcHandler WindowProc
        {
            add { Events.AddHandler(EventWindowProc, value); }
            remove { Events.RemoveHandler(EventWindowProc, value); }
        }

        public event EventHandler CancelMode
        {
            add { Events.AddHandler(EventCancelMode, value); }
            remove { Events.RemoveHandler(EventCancelMode, value); }
        }
        #endregion

        /// <summary>
        /// Lets the control take drops. Once the control is created, allowing drops also lets the
        /// top container take them, since drops arrive through its window.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public virtual bool AllowDrop
        {
            get { return allowDrop; }
            // Only a true value on an already created control calls ResetTopContainerAllowDrop;
            // setting false, or setting before creation, just stores the flag.
            set
            {
                allowDrop = value;
                if (value && Created)
                {
                    ResetTopContainerAllowDrop();
                }
            }
        }

        /// <summary>
        /// Inherit takes the parent's value; a control with no parent is left to right.
        /// </summary>
        [Category("Appearance"), Localizable(true), AmbientValue(RightToLeft.Inherit)]
        public virtual RightToLeft RightToLeft
        {
            // Resolution order is the explicit value, then a GControl parent's resolved value,
            // then a WinForms parent's value, then DefaultRightToLeft; for example a child and
            // GControl parent both on Inherit under a Form set to Yes return Yes.
            get
            {
                if (rightToLeft != RightToLeft.Inherit)
                {
                    return rightToLeft;
                }
                // GControl derives from Component, not Control, so a windowless parent and a
                // window parent are tested separately; a parent of any other type falls through to
                // the default.
                GControl parentControl = parent as GControl;
                if (parentControl != null)
                {
                    return parentControl.RightToLeft;
                }
                Control parentWindow = parent as Control;
                if (parentWindow != null)
                {
                    return parentWindow.RightToLeft;
                }
                return DefaultRightToLeft;
            }
            set { rightToLeft = value; }
        }

        /// <summary>
        /// A windowless control is mirrored when the window that hosts it is.
        /// </summary>
        [Browsable(false)]
        public bool IsMirrored
        {
            // A control that is its own top container returns false here; without the topContainer
            // != this check the getter would call itself without end.
            get
            {
                IGControlTopContainer topContainer = TopContainer;
                return topContainer != null && topContainer != this && topContainer.IsMirrored;
            }
        }

        [Browsable(false)]
        public virtual bool ShowKeyboardCues
        {
            // Virtual, so a derived control can force cues on or off regardless of the top
            // container.
            get
            {
                IGControlTopContainer topContainer = TopContainer;
                // Without a distinct top container keyboard cues are always shown.
                return topContainer == null || topContainer == this || topContainer.ShowKeyboardCues;
            }
        }

        /// <summary>
        /// A control with HandleMessage set is also given the messages of its children (mouse,
        /// key and drag notices passed up by the container agent).
        /// </summary>
        [Browsable(false)]
        public bool HandleMessage
        {
            get { return handleMessage; }
            protected set { handleMessage = value; }
        }

        [Category("Data"), DefaultValue(null), Localizable(false), Bindable(true), TypeConverter(typeof(StringConverter))]
        public object Tag
        {
            // Stored in the property store under PropUserData rather than in a field, so unused
            // Tags cost no per-instance field.
            get { return Properties.GetObject(PropUserData); }
            set { Properties.SetObject(PropUserData, value); }
        }

        /// <summary>
        /// The caret of this control. There is one caret per thread, kept in a static field; the
        /// getter gives it only to the control that created it. Clearing it hides it.
        /// </summary>
        internal GCaretControl CaretControl
        {
            get
            {
                // A caret owned by another control reads as null here, so code on this control
                // never drives someone else's caret.
                GCaretControl caret = caretControl;
                return caret != null && caret.Owner == this ? caret : null;
            }
            set
            {
                // Unlike the getter, the setter does not check Owner; only assigning null hides
                // the stored caret, while assigning a new caret replaces the old one without
                // hiding it.
                GCaretControl oldCaret = caretControl;
                if (value == null && oldCaret != null)
                {
                    oldCaret.Hide();
                }
                caretControl = value;
            }
        }

        /// <summary>
        /// The bitmap of the last rendering, if kept. Replacing it disposes the old one.
        /// </summary>
        internal GControlBitmapCache BitmapCache
        {
            // Read straight from propertyStore under PropBitmapCache each time.
            get { return (GControlBitmapCache)propertyStore.GetObject(PropBitmapCache); }
            set
            {
                // The old cache is read before storing the new one, so it can be disposed once it
                // is no longer referenced.
                GControlBitmapCache oldCache = BitmapCache;
                // Reassigning the same instance is skipped, so a cache is never disposed while it
                // is still the stored one; assigning null disposes the old cache and stores null.
                if (value != oldCache)
                {
                    if (oldCache != null)
                    {
                        oldCache.Dispose();
                    }
                    propertyStore.SetObject(PropBitmapCache, value);
                }
            }
        }

        internal bool HasBitmapCache
        {
            // Reads through BitmapCache, so it turns false as soon as the cache is cleared or
            // discarded.
            get { return BitmapCache != null; }
        }

        /// <summary>
        /// True once the mouse has moved, since the last left press, farther than DragThreshold
        /// (both in screen coordinates).
        /// </summary>
        protected bool IsMouseDraged
        {
            // The check is strict and per axis; with DragThreshold 4×4 and a press at (100,100), a
            // message position of (104,102) is not a drag, but (105,100) is. WmMouseMove uses
            // this, together with Capture, to start a drag.
            get
            {
                return Math.Abs(messagePos.X - mouseDownPt.X) > DragThreshold.Width
                    || Math.Abs(messagePos.Y - mouseDownPt.Y) > DragThreshold.Height;
            }
        }

        /// <summary>
        /// Where the last press on this control was, in client coordinates.
        /// </summary>
        [Browsable(false)]
        public Point DragStartLocation
        {
            // Point.Empty when no press has been recorded; WmMouseDown sets it only for presses
            // inside FullClientRectangle.
            get { return Properties.GetPoint(PropDragStartLocation, Point.Empty); }
            set { Properties.SetPoint(PropDragStartLocation, value); }
        }

        /// <summary>
        /// Where the last left press was, in screen coordinates.
        /// </summary>
        protected static Point DragStartMousePos
        {
            // Returns the same value mouseDownPt holds, which OnMouseDown sets from messagePos for
            // left presses only, so it stays at the last left press even after right or middle
            // presses.
            get { return mouseDownPt; }
        }

        public static Point MousePosition
        {
            // Screen coordinates at the time of the call; WmMouseUp compares this with mouseDownPt
            // against DoubleClickThreshold.
            get { return Control.MousePosition; }
        }

        public static Keys ModifierKeys
        {
            // Read live at each call; ProcessKeyEventArgs ORs it into the key code when building
            // KeyEventArgs.
            get { return Control.ModifierKeys; }
        }

        public static MouseButtons MouseButtons
        {
            // Read live; WmMouseDown compares this before and after focusing and capturing to
            // detect that the buttons changed and abandon the press, and WmMouseUp clears Pressed
            // and Capture from it.
            get { return Control.MouseButtons; }
        }
    }
}
