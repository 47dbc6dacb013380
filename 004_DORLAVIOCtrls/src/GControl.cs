/*
 * Implements a lightweight control that draws, takes input and shows its caret through a host "top
 * container" and converts its own coordinates to that host's. It keeps its settings in three sets
 * of flag bits and a sparse property store keyed by integers. The constructor sets the default
 * flags, stores margin and size limits only when they differ from the system defaults, then sizes
 * the bounds and client rectangle. Some state is static and shared by every instance, such as the
 * captured control and the control that owns an open context menu. Cross-thread calls go to the
 * host's handle when there is one, otherwise to the dispatcher captured at construction. Disposal
 * releases capture, hover and focus, detaches the control from its parent and clears the store.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using DORLAVIO.GDI;
using DORLAVIO.Threading;

namespace DORLAVIO.Ctrls
{
    [DesignerCategory("Code")]
    [Designer("DORLAVIO.Ctrls.Design.GControlDesigner, DORLAVIO.Ctrls.Design")]
    [ToolboxItem(false)]
    public partial class GControl : Component, ISupportOleDropSource, IGToolTipControl, IFocusableGControl, IGControl, IControl, IComponent, IDisposable, IWin32Window, ISynchronizeInvoke, IDropTarget, IControlEvents, IGControlEvents
    {
        /// <summary>
        /// Filled in by the static constructor from the WinForms field of the same name. It stays
        /// false if that field can't be read. ShouldSerializeUseCompatibleTextRendering compares
        /// against it.
        /// </summary>
        public static bool UseCompatibleTextRenderingDefault;
        /// <summary>
        /// Static, so only one control in the process can hold the mouse capture at a time.
        /// KillCapture clears it when it points at this control or at one of its descendants.
        /// </summary>
        internal static IGControl captured;
        /// <summary>
        /// The control whose native menu is open, if any. CloseContextMenu ends that menu and
        /// resets this field only when it points at the instance being closed.
        /// </summary>
        internal static GControl contextMenuControl;
        private static Point mouseDownPt;
        internal static Point messagePos;
        internal static Point mouseLocation;
        private static bool dragStarted;
        /// <summary>
        /// Public and static, so changing it affects every control. It starts from the system drag
        /// rectangle, as the double-click threshold below starts from the system double-click size.
        /// </summary>
        public static Size DragThreshold = SystemInformation.DragSize;
        public static Size DoubleClickThreshold = SystemInformation.DoubleClickSize;
        private static bool ignoreWmImeNotify;
        private static Font defaultFont;
        /// <summary>
        /// A counter that CreateStateMask reads and then increments. It is shared by all instances.
        /// </summary>
        private static int stateMask;
        private static GCaretControl caretControl;
        private static ImeMode propagatingImeMode;
        private static bool modelMouseClosing;
        protected static readonly Color DefaultControlTextColor = SystemColors.ControlText;
        protected static readonly Color DefaultWindowTextColor = SystemColors.WindowText;
        protected static readonly Color DefaultWindowColor = SystemColors.Window;
        /// <summary>
        /// Scaled to the screen in the static constructor. The instance constructor compares
        /// DefaultMargin against it, so a margin is stored only when a subclass asks for a
        /// different default.
        /// </summary>
        private static readonly Padding SysDefaultMargin;
        private static readonly Padding SysDefaultPadding = Padding.Empty;
        private static readonly Size SysDefaultMinimumSize = Size.Empty;
        private static readonly Size SysDefaultMaximumSize = Size.Empty;

        /// <summary>
        /// Read by ShouldSerializeLocation for its left and top. Its size starts at DefaultSize,
        /// clamped to the minimum and maximum sizes when either is set.
        /// </summary>
        private Rectangle bounds;
        /// <summary>
        /// Starts at the origin with the size of bounds. AdjustClientRect may then change it in
        /// place at the end of the constructor.
        /// </summary>
        private Rectangle clientRectangle;
        private Size originalParentSize;
        internal IGControlContainer parent;
        private IGControlContainerAgent containerAgent;
        /// <summary>
        /// Sparse storage for properties that most instances never set. A key has an entry only
        /// after it is written, and a Reset method removes the entry again.
        /// </summary>
        private GPropertyStore propertyStore;
        /// <summary>
        /// Three independent bit sets. SetStyle/GetStyle, SetStyles2/GetStyles2 and
        /// SetState/GetState each touch only their own field.
        /// </summary>
        private ControlStyles controlStyle;
        private GControlStyles controlStyle2;
        private GControlStates controlStates2;
        /// <summary>
        /// Captured from the constructing thread. Invoke, BeginInvoke and CheckAccess use it when
        /// no top container with a handle is available.
        /// </summary>
        private Dispatcher dispatcher;

        /// <summary>
        /// Each new object() has its own identity, so every field in this block can serve as a
        /// distinct key even though none of them carries data.
        /// </summary>
        protected static readonly object EventAutoSizeChanged = new object();
        protected static readonly object EventKeyDown = new object();
        protected static readonly object EventKeyPress = new object();
        protected static readonly object EventKeyUp = new object();
        protected static readonly object EventMouseDown = new object();
        protected static readonly object EventMouseEnter = new object();
        protected static readonly object EventMouseLeave = new object();
        protected static readonly object EventMouseHover = new object();
        protected static readonly object EventMouseMove = new object();
        protected static readonly object EventMouseUp = new object();
        protected static readonly object EventMouseWheel = new object();
        protected static readonly object EventClick = new object();
        protected static readonly object EventClientSize = new object();
        protected static readonly object EventDoubleClick = new object();
        protected static readonly object EventMouseClick = new object();
        protected static readonly object EventMouseDoubleClick = new object();
        protected static readonly object EventMouseCaptureChanged = new object();
        protected static readonly object EventCancelMode = new object();
        protected static readonly object EventMove = new object();
        protected static readonly object EventResize = new object();
        protected static readonly object EventLayout = new object();
        protected static readonly object EventGotFocus = new object();
        protected static readonly object EventLostFocus = new object();
        protected static readonly object EventEnabledChanged = new object();
        protected static readonly object EventEnter = new object();
        protected static readonly object EventLeave = new object();
        protected static readonly object EventHandleCreated = new object();
        protected static readonly object EventHandleDestroyed = new object();
        protected static readonly object EventVisibleChanged = new object();
        protected static readonly object EventChangeUICues = new object();
        protected static readonly object EventImeModeChanged = new object();
        protected static readonly object EventPaint = new object();
        protected static readonly object EventSkinPaint = new object();
        private static readonly object EventBeforePaint = new object();
        private static readonly object EventAfterPaint = new object();
        protected static readonly object EventInvalidated = new object();
        protected static readonly object EventQueryContinueDrag = new object();
        protected static readonly object EventGiveFeedback = new object();
        protected static readonly object EventDragEnter = new object();
        protected static readonly object EventDragLeave = new object();
        protected static readonly object EventDragOver = new object();
        protected static readonly object EventDragDrop = new object();
        protected static readonly object EventBackColor = new object();
        protected static readonly object EventParent = new object();
        protected static readonly object EventVisible = new object();
        protected static readonly object EventText = new object();
        protected static readonly object EventTabStop = new object();
        protected static readonly object EventTabIndex = new object();
        protected static readonly object EventSize = new object();
        protected static readonly object EventLocation = new object();
        protected static readonly object EventForeColor = new object();
        protected static readonly object EventFont = new object();
        protected static readonly object EventEnabled = new object();
        protected static readonly object EventDock = new object();
        protected static readonly object EventCursor = new object();
        protected static readonly object EventContextMenu = new object();
        protected static readonly object EventContextMenuStrip = new object();
        protected static readonly object EventCausesValidation = new object();
        protected static readonly object EventMarginChanged = new object();
        internal static readonly object EventPaddingChanged = new object();
        protected static readonly object EventPreviewKeyDown = new object();
        private static readonly object EventGetToolTip = new object();
        private static readonly object EventToolTipShown = new object();
        private static readonly object EventToolTipClosed = new object();
        private static readonly object EventToolTipChanged = new object();
        internal static readonly object EventGControlAdded = new object();
        internal static readonly object EventGControlRemoved = new object();
        private static readonly object EventDragStart = new object();
        private static readonly object EventDragStarted = new object();
        private static readonly object EventDragEnd = new object();
        private static readonly object EventWindowProc = new object();
        private static readonly object EventOpacity = new object();
        private static readonly object EventTransform = new object();
        private static readonly object EventPreferredSizeChanged = new object();
        private static readonly object EventHitTesting = new object();
        private static readonly object EventGetDragImage = new object();

        /// <summary>
        /// Each call to CreateKey yields the key for one property. The Properties calls in this
        /// class (GetInteger, GetObject, RemoveObject) use these keys.
        /// </summary>
        private static readonly int PropName = GPropertyStore.CreateKey();
        private static readonly int PropText = GPropertyStore.CreateKey();
        private static readonly int PropTabIndex = GPropertyStore.CreateKey();
        private static readonly int PropFontHeight = GPropertyStore.CreateKey();
        private static readonly int PropBackColor = GPropertyStore.CreateKey();
        private static readonly int PropForeColor = GPropertyStore.CreateKey();
        private static readonly int PropFont = GPropertyStore.CreateKey();
        private static readonly int PropFontHandleWrapper = GPropertyStore.CreateKey();
        private static readonly int PropUserData = GPropertyStore.CreateKey();
        private static readonly int PropContextMenu = GPropertyStore.CreateKey();
        private static readonly int PropDragStartLocation = GPropertyStore.CreateKey();
        private static readonly int PropCursor = GPropertyStore.CreateKey();
        private static readonly int PropContextMenuStrip = GPropertyStore.CreateKey();
        private static readonly int PropAutoScrollOffset = GPropertyStore.CreateKey();
        private static readonly int PropUseCompatibleTextRendering = GPropertyStore.CreateKey();
        private static readonly int PropImeWmCharsToIgnore = GPropertyStore.CreateKey();
        private static readonly int PropImeMode = GPropertyStore.CreateKey();
        private static readonly int PropMinimumSize = GPropertyStore.CreateKey();
        private static readonly int PropMaximumSize = GPropertyStore.CreateKey();
        private static readonly int PropMargin = GPropertyStore.CreateKey();
        private static readonly int PropPadding = GPropertyStore.CreateKey();
        private static readonly int PropAnchor = GPropertyStore.CreateKey();
        private static readonly int PropDock = GPropertyStore.CreateKey();
        private static readonly int PropParentSize = GPropertyStore.CreateKey();
        private static readonly int PropAnchorRules = GPropertyStore.CreateKey();
        private static readonly int PropToolTip = GPropertyStore.CreateKey();
        private static readonly int PropOpacity = GPropertyStore.CreateKey();
        private static readonly int PropBitmapCache = GPropertyStore.CreateKey();
        private static readonly int PropTransform = GPropertyStore.CreateKey();
        private static readonly int PropRotation = GPropertyStore.CreateKey();
        private static readonly int PropTextRenderingHint = GPropertyStore.CreateKey();
        private static readonly int PropParentTextRenderingHint = GPropertyStore.CreateKey();
        private static readonly int PropDisableImeModeChangedCount = GPropertyStore.CreateKey();
        private static readonly int PropLastCanEnableIme = GPropertyStore.CreateKey();
        private static readonly int PropRenderExtension = GPropertyStore.CreateKey();
        private static readonly int PropFadeAnimator = GPropertyStore.CreateKey();
        private static readonly int PropBitmapEffect = GPropertyStore.CreateKey();
        private static readonly int PropRenderer = GPropertyStore.CreateKey();
        private static readonly int PropRegion = GPropertyStore.CreateKey();

        /// <summary>
        /// Runs once per process, before the first instance is built, so both static defaults are
        /// ready when the constructor compares against them.
        /// </summary>
        static GControl()
        {
            SysDefaultMargin = new Padding(DORLAVIO.Forms.SkinUtils.ScaleVarToScreen(3));
            try
            {
                // The field is looked up through reflection with public and non-public static
                // binding. If it is absent or isn't a bool, the default keeps its false value. Any
                // exception from the lookup is swallowed for the same result.
                FieldInfo field = typeof(Control).GetField("UseCompatibleTextRenderingDefault", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
                if (field != null && field.FieldType == typeof(bool))
                {
                    UseCompatibleTextRenderingDefault = (bool)field.GetValue(null);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The order matters: flags come before the size logic, because the AutoSize flag and the
        /// size limits are in place before bounds are clamped, and the client rectangle is derived
        /// from the final bounds.
        /// </summary>
        public GControl()
        {
            // Recorded on the creating thread, so later cross-thread calls are marshaled to that
            // thread when the host has no handle.
            dispatcher = Dispatcher.CurrentDispatcher;
            propertyStore = new GPropertyStore();
            SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.StandardClick | ControlStyles.Selectable | ControlStyles.UserMouse | ControlStyles.SupportsTransparentBackColor | ControlStyles.StandardDoubleClick, true);
            SetStyles2(GControlStyles.Visible | GControlStyles.Enabled | GControlStyles.TabStop | GControlStyles.ClipToBounds | GControlStyles.ParentNotify | GControlStyles.Pressable | GControlStyles.MouseFocus | GControlStyles.MouseCapture | GControlStyles.CanHitTest, true);
            // DefaultMargin and the limits below are written only when they differ from the system
            // defaults. This keeps the property store empty for controls that use the defaults.
            Padding defaultMargin = DefaultMargin;
            if (defaultMargin != SysDefaultMargin)
            {
                MarginInternal = defaultMargin;
            }
            Size defaultMinimumSize = DefaultMinimumSize;
            bool hasMinimumSize = defaultMinimumSize != SysDefaultMinimumSize;
            if (hasMinimumSize)
            {
                MinimumSizeInternal = defaultMinimumSize;
            }
            Size defaultMaximumSize = DefaultMaximumSize;
            bool hasMaximumSize = defaultMaximumSize != SysDefaultMaximumSize;
            if (hasMaximumSize)
            {
                MaximumSizeInternal = defaultMaximumSize;
            }
            // AutoSize can be turned on or off here, unlike the earlier flags, which are only
            // turned on.
            SetStyles2(GControlStyles.AutoSize, DefaultAutoSize);
            // Marks X, Y, width, height and scaling itself as still needing scaling. InitScaling
            // later sets bits in this same field.
            SetState(GControlStates.RequiredScalingX | GControlStates.RequiredScalingY | GControlStates.RequiredScalingWidth | GControlStates.RequiredScalingHeight | GControlStates.RequiredScalingEnabled, true);
            bounds.Size = DefaultSize;
            // With no limits set, DefaultSize is used as is and the clamp is skipped.
            if (hasMinimumSize || hasMaximumSize)
            {
                ApplyBoundsConstrains(ref bounds);
            }
            clientRectangle = new Rectangle(0, 0, bounds.Width, bounds.Height);
            // Called before AdjustClientRect. Non-client parts a subclass creates here already
            // exist when the client rectangle is reduced.
            InitNCControls();
            AdjustClientRect(ref clientRectangle);
        }

        public GControl(string text)
            : this()
        {
            Text = text;
        }

        /// <summary>
        /// Text is set before Parent, so the control already carries its text when it is attached
        /// to the container.
        /// </summary>
        public GControl(IGControlContainer parent, string text)
            : this()
        {
            Text = text;
            Parent = parent;
        }

        /// <summary>
        /// SetBounds runs after the constructor chain, so the given bounds replace DefaultSize.
        /// </summary>
        public GControl(string text, int left, int top, int width, int height)
            : this(text)
        {
            SetBounds(left, top, width, height);
        }

        public GControl(IGControlContainer parent, string text, int left, int top, int width, int height)
            : this(parent, text)
        {
            SetBounds(left, top, width, height);
        }

        protected virtual void InitNCControls()
        {
        }

        /// <summary>
        /// Returns at once on a second call. The Disposing state is set for the whole teardown and
        /// cleared only after Disposed is set.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }
            SetState(GControlStates.Disposing, true);
            if (disposing)
            {
                CloseContextMenu();
                IGControlContainer parentContainer = parent;
                if (parentContainer != null)
                {
                    // Invalidating first lets the parent repaint the area the control covered.
                    // UpdateCursor refreshes the cursor shown over that area.
                    if (Visible)
                    {
                        Invalidate();
                        UpdateCursor();
                    }
                    // Capture, hover and focus are released while parent is still set, because
                    // these helpers find the host and the focused control through it.
                    KillCapture();
                    KillHot();
                    // In design mode focus is left alone and the control is not removed from the
                    // parent's collections.
                    if (!DesignMode)
                    {
                        KillFocus();
                    }
                    // If the parent is being torn down itself, the removal is skipped and the
                    // control is left in the parent's collection.
                    if (!parentContainer.Disposing && !parentContainer.IsDisposed && !DesignMode)
                    {
                        // A control sits in either the client collection or the non-client
                        // collection, and it is removed from the one that matches IsClientControl.
                        if (IsClientControl)
                        {
                            parentContainer.GControls.Remove(this);
                        }
                        else
                        {
                            parentContainer.NCGControls.Remove(this);
                        }
                    }
                }
                if (CaretControl != null)
                {
                    CaretControl = null;
                }
                // Raised once, as part of a managed dispose, so subscribers see it even though the
                // control owns no window.
                OnHandleDestroyed(EventArgs.Empty);
            }
            // These fields are cleared even when disposing is false.
            parent = null;
            containerAgent = null;
            if (propertyStore != null)
            {
                // Each resource is set to null through its property before the store is cleared,
                // so the setters can run their own handling of the old value. Clearing the store
                // first would drop the values without that handling.
                BitmapCache = null;
                FadeAnimator = null;
                Transform = null;
                Renderer = null;
                propertyStore.Clear();
            }
            base.Dispose(disposing);
            // Disposed is set only after base.Dispose returns. Code run from base.Dispose
            // therefore sees Disposing without Disposed.
            SetState(GControlStates.Disposed, true);
            SetState(GControlStates.Disposing, false);
        }

        /// <summary>
        /// Closes both kinds of menu the control may have open: the native menu tracked by the
        /// static field, and a visible ContextMenuStrip.
        /// </summary>
        private void CloseContextMenu()
        {
            if (contextMenuControl == this)
            {
                // EndMenu ends the menu that is active on the calling thread. The static field is
                // then cleared so that no other control treats the menu as its own.
                DORLAVIO.Forms.Win32NativeMethods.EndMenu();
                contextMenuControl = null;
            }
            ContextMenuStrip menuStrip = ContextMenuStrip;
            if (menuStrip != null && menuStrip.Visible)
            {
                menuStrip.Close();
            }
        }

        protected void ResetText()
        {
            Text = string.Empty;
        }

        protected void ResetCursor()
        {
            Cursor = null;
        }

        /// <summary>
        /// Like the other ShouldSerialize and Reset members, this follows the naming pattern the
        /// WinForms designer looks for when it decides what to write to code and what to reset.
        /// </summary>
        protected virtual bool ShouldSerializeText()
        {
            return Text.Length != 0;
        }

        protected bool ShouldSerializeUseCompatibleTextRendering()
        {
            return UseCompatibleTextRendering != UseCompatibleTextRenderingDefault;
        }

        /// <summary>
        /// Writes the IME mode only if one was stored and it differs from DefaultImeMode. An unset
        /// mode is never serialized.
        /// </summary>
        protected virtual bool ShouldSerializeImeMode()
        {
            bool found;
            ImeMode imeMode = (ImeMode)Properties.GetInteger(PropImeMode, out found);
            return found && imeMode != DefaultImeMode;
        }

        /// <summary>
        /// Removing the stored value and clearing HaveBackColor together returns the color to its
        /// unset state. ShouldSerializeBackColor then reports false.
        /// </summary>
        protected void ResetBackColor()
        {
            Properties.RemoveObject(PropBackColor);
            SetState(GControlStates.HaveBackColor, false);
        }

        protected void ResetForeColor()
        {
            Properties.RemoveObject(PropForeColor);
            SetState(GControlStates.HaveForeColor, false);
        }

        protected void ResetFont()
        {
            Properties.RemoveObject(PropFont);
            SetState(GControlStates.HaveFont, false);
        }

        protected void ResetSize()
        {
            Size = DefaultSize;
        }

        /// <summary>
        /// Checks the alpha byte. With SupportsTransparentBackColor cleared, a color with alpha 128
        /// is rejected and alpha 255 is accepted. Color.Empty is always accepted.
        /// </summary>
        private bool IsValidBackColor(Color c)
        {
            if (!c.IsEmpty && !GetStyle(ControlStyles.SupportsTransparentBackColor) && c.A < 255)
            {
                return false;
            }
            return true;
        }

        protected virtual bool ShouldSerializeBackColor()
        {
            return GetState(GControlStates.HaveBackColor);
        }

        protected virtual bool ShouldSerializeForeColor()
        {
            return GetState(GControlStates.HaveForeColor);
        }

        protected virtual bool ShouldSerializeCursor()
        {
            bool found;
            object cursor = Properties.GetObject(PropCursor, out found);
            return found && cursor != null;
        }

        internal bool ShouldSerializeFontInternal()
        {
            return GetState(GControlStates.HaveFont);
        }

        protected virtual bool ShouldSerializeFont()
        {
            return ShouldSerializeFontInternal();
        }

        /// <summary>
        /// Serialized only when the control is off the origin. For example, (0, 5) is written but
        /// (0, 0) is not.
        /// </summary>
        protected virtual bool ShouldSerializeLocation()
        {
            return bounds.Left != 0 || bounds.Top != 0;
        }

        protected bool ShouldSerializeAutoSize()
        {
            return AutoSize != DefaultAutoSize;
        }

        protected virtual bool ShouldSerializeSize()
        {
            Size defaultSize = DefaultSize;
            return Width != defaultSize.Width || Height != defaultSize.Height;
        }

        /// <summary>
        /// The constructor turns on Visible, so only a hidden control differs from the default and
        /// gets serialized. ShouldSerializeEnabled works the same way.
        /// </summary>
        protected bool ShouldSerializeVisible()
        {
            return !GetStyles2(GControlStyles.Visible);
        }

        protected bool ShouldSerializeEnabled()
        {
            return !GetStyles2(GControlStyles.Enabled);
        }

        protected virtual bool ShouldSerializeMinimumSize()
        {
            return MinimumSize != DefaultMinimumSize;
        }

        protected virtual bool ShouldSerializeMaximumSize()
        {
            return MaximumSize != DefaultMaximumSize;
        }

        protected bool ShouldSerializeMargin()
        {
            return !Margin.Equals(DefaultMargin);
        }

        protected bool ShouldSerializePadding()
        {
            return !Padding.Equals(DefaultPadding);
        }

        /// <summary>
        /// Sets the field only. It doesn't add the control to a collection or raise a parent-change
        /// event, unlike a normal Parent assignment.
        /// </summary>
        internal void SetParentInner(IGControlContainer value)
        {
            parent = value;
        }

        /// <summary>
        /// Has the signature of an event handler, so it can be subscribed to an event of the menu
        /// strip, and clearing the property detaches the strip.
        /// </summary>
        private void DetachContextMenuStrip(object sender, EventArgs e)
        {
            ContextMenuStrip = null;
        }

        private void DetachContextMenu(object sender, EventArgs e)
        {
            ContextMenu = null;
        }

        /// <summary>
        /// The Graphics comes from the host and is shifted by the control's offset inside it, so
        /// drawing at (0,0) lands at the control's top-left. The caller owns the Graphics.
        /// </summary>
        public virtual Graphics CreateGraphics()
        {
            Graphics graphics = null;
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null)
            {
                graphics = topContainer.CreateGraphics();
                Point offset = PointToTopContainer(Point.Empty);
                graphics.TranslateTransform(offset.X, offset.Y);
            }
            else
            {
                // Without a host, FromHwnd with a zero handle returns a Graphics for the desktop.
                // This is useful for measuring but not for drawing into the control.
                graphics = Graphics.FromHwnd(IntPtr.Zero);
            }
            return graphics;
        }

        public WindowsGraphics CreateWinGraphics()
        {
            WindowsGraphics graphics = null;
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null)
            {
                graphics = WindowsGraphics.FromHwnd(topContainer.Handle);
                Rectangle rect = FullClientRectangle;
                // The full client rectangle is converted to host coordinates and its position is
                // used as the window origin offset. For example, a client area at (10,20) in the
                // host moves the origin so that (0,0) draws at (10,20).
                rect.Location = PointToTopContainer(rect.Location);
                graphics.DeviceContext.OffsetWindowOrg(rect.X, rect.Y);
                // The clip is intersected with FullClientRectangle after the origin has moved, so
                // output stays inside the client area.
                graphics.IntersectClip(FullClientRectangle);
            }
            else
            {
                // Without a host, the measurement graphics returned here can measure text but not
                // draw into the control.
                graphics = WindowsGraphics.CreateMeasurementWindowsGraphics();
            }
            return graphics;
        }

        /// <summary>
        /// The caret is recorded on the control first. The host caret is created hidden and stays
        /// hidden until ShowCaret(true) is called while the control is focused. The method returns
        /// true even when the host doesn't take carets.
        /// </summary>
        public virtual bool CreateCaret(IntPtr hbmp, Size caretSize)
        {
            CaretControl = new GCaretControl(this, hbmp, caretSize);
            ICaretHostControl caretHost = TopContainer as ICaretHostControl;
            if (caretHost != null)
            {
                caretHost.CreateCaret(this, hbmp, caretSize);
                caretHost.ShowCaret(this, false);
            }
            return true;
        }

        public virtual bool ShowCaret(bool fShow)
        {
            // Showing is refused when the control lacks focus, while hiding is always allowed.
            // Both return false if no caret has been created.
            if (fShow && !Focused)
            {
                return false;
            }
            GCaretControl caret = CaretControl;
            if (caret != null)
            {
                caret.Show(fShow);
                return true;
            }
            return false;
        }

        /// <summary>
        /// The control's copy keeps the position in local coordinates. The host is told only once
        /// its handle exists, and only after the point is converted to host coordinates. The method
        /// returns true as long as a caret exists, even if the host wasn't updated.
        /// </summary>
        public virtual bool SetCaretPos(Point pt)
        {
            GCaretControl caret = CaretControl;
            if (caret != null)
            {
                caret.Position = pt;
                IGControlTopContainer topContainer = TopContainer;
                if (topContainer != null && topContainer.IsHandleCreated)
                {
                    ICaretHostControl caretHost = topContainer as ICaretHostControl;
                    if (caretHost != null)
                    {
                        pt = PointToTopContainer(pt);
                        caretHost.SetCaretPos(this, pt);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the stored local position, or Point.Empty when no caret exists. GetCaretSize
        /// below returns Size.Empty in the same case.
        /// </summary>
        public virtual Point GetCaretPos()
        {
            GCaretControl caret = CaretControl;
            if (caret != null)
            {
                return caret.Position;
            }
            return Point.Empty;
        }

        public virtual Size GetCaretSize()
        {
            GCaretControl caret = CaretControl;
            if (caret != null)
            {
                return caret.Size;
            }
            return Size.Empty;
        }

        public void LockWindowUpdate(bool lockUpdate)
        {
            LockingUpdate = lockUpdate;
        }

        /// <summary>
        /// Walks up from the descendant's parent through IControl parents. The control is not its
        /// own descendant, and a null argument gives false.
        /// </summary>
        public bool IsDescendant(IControl descendant)
        {
            if (descendant == null)
            {
                return false;
            }
            for (IControl ancestor = descendant.Parent as IControl; ancestor != null; ancestor = ancestor.Parent as IControl)
            {
                if (ancestor == this)
                {
                    return true;
                }
            }
            return false;
        }

        public bool IsDescendant(GControl descendant)
        {
            return IsDescendant((IControl)descendant);
        }

        /// <summary>
        /// Walks up the control's own parent chain and compares each ancestor with the argument. A
        /// null argument gives false.
        /// </summary>
        public bool IsAncestor(IControl ancestor)
        {
            if (ancestor != null)
            {
                for (IControl current = Parent; current != null; current = current.Parent as IControl)
                {
                    if (current == ancestor)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Delegates to the host. It returns null when there is no host or when the control is its
        /// own host, which avoids asking itself.
        /// </summary>
        public Control FindControl()
        {
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null && topContainer != this)
            {
                return topContainer.FindControl();
            }
            return null;
        }

        public Form FindForm()
        {
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null && topContainer != this)
            {
                return topContainer.FindForm();
            }
            return null;
        }

        /// <summary>
        /// Unlike IsDescendant, the walk follows only IGControlContainer parents. It stops at the
        /// first parent that isn't one, so a control nested inside a non-container ancestor isn't
        /// found.
        /// </summary>
        public bool Contains(IGControl ctl)
        {
            if (ctl == null)
            {
                return false;
            }
            for (IGControlContainer container = ctl.Parent as IGControlContainer; container != null; container = container.Parent as IGControlContainer)
            {
                if (container == this)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hooks called on mouse down. A subclass can override them to avoid taking focus or
        /// capture.
        /// </summary>
        internal virtual void MouseDownFocus()
        {
            Focus();
        }

        internal virtual void MouseDownCapture()
        {
            Capture = true;
        }

        /// <summary>
        /// Returns the resulting focus state, so the result is false when CanFocus is false or when
        /// selection didn't take effect.
        /// </summary>
        public virtual bool Focus()
        {
            if (CanFocus)
            {
                Select(false, false);
            }
            return Focused;
        }

        /// <summary>
        /// Releases capture when it is held by this control or by anything inside it.
        /// IsDescendant(null) is false, so an empty capture is left alone. The host's capture is
        /// dropped too.
        /// </summary>
        public void KillCapture()
        {
            IGControlTopContainer topContainer = TopContainer;
            IGControl capturedControl = CapturedControl;
            if (capturedControl == this || IsDescendant(capturedControl))
            {
                CapturedControl = null;
                if (topContainer != null)
                {
                    topContainer.Capture = false;
                }
            }
        }

        public void KillFocus()
        {
            if (parent != null)
            {
                IGControl focusedControl = parent.FocusedControl;
                // Clears the parent's focused control when that control is this one or one of its
                // descendants. A null focused control matches neither, so nothing changes.
                if (focusedControl != null && focusedControl == this || IsDescendant(focusedControl))
                {
                    parent.FocusedControl = null;
                }
            }
        }

        /// <summary>
        /// A WM_MOUSELEAVE message is built and passed through Perform, so the control's normal
        /// leave handling clears the hover state.
        /// </summary>
        protected virtual void KillHot()
        {
            if (Hot)
            {
                const int WM_MOUSELEAVE = 0x02A3;
                Message msg = Message.Create(IntPtr.Zero, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
                Perform(ref msg);
            }
        }

        public void Select()
        {
            Select(false, false);
        }

        void IFocusableGControl.Select(bool directed, bool forward)
        {
            Select(directed, forward);
        }

        /// <summary>
        /// A focus request goes through the host window first, then the parent container records
        /// this control as focused.
        /// </summary>
        protected virtual void Select(bool directed, bool forward)
        {
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null && !topContainer.IsDisposed)
            {
                bool focusChanged = false;
                if (topContainer != this)
                {
                    focusChanged = !topContainer.Focused;
                    // The host window is focused only when it has a handle, its form is missing or
                    // is a child form, or its form already has focus. A top-level form without
                    // focus is not activated.
                    if (topContainer.IsHandleCreated && focusChanged)
                    {
                        Form form = topContainer.FindForm();
                        if (form == null || form.Parent != null || form.Focused)
                        {
                            topContainer.Select();
                        }
                    }
                }
                // The FocusedControl setter below already notifies a change of focused control, so
                // the notices here are sent only when the control stays the same and the host
                // window's focus changed. Note that parent is read without a null check here.
                focusChanged = focusChanged && parent.FocusedControl == this;
                parent.FocusedControl = this;
                // Clears the WinForms ActiveControl of the host, so no native child of the host
                // stays active alongside this control.
                ContainerControl containerControl = topContainer as ContainerControl;
                if (containerControl != null)
                {
                    containerControl.ActiveControl = null;
                }
                if (focusChanged)
                {
                    GContainerAgent.UpdateActiveControlInner(null, this);
                }
            }
        }

        /// <summary>
        /// The mask may hold several bits. GetStyle returns true only if all of them are set, so
        /// GetStyle(UserPaint | Selectable) is false when only UserPaint is on. The same holds for
        /// the two other flag pairs below.
        /// </summary>
        protected void SetStyle(ControlStyles flag, bool value)
        {
            controlStyle = value ? controlStyle | flag : controlStyle & ~flag;
        }

        protected bool GetStyle(ControlStyles flag)
        {
            return (controlStyle & flag) == flag;
        }

        internal void SetStyles2(GControlStyles flag, bool value)
        {
            controlStyle2 = value ? controlStyle2 | flag : controlStyle2 & ~flag;
        }

        internal bool GetStyles2(GControlStyles flag)
        {
            return (controlStyle2 & flag) == flag;
        }

        internal void SetState(GControlStates flag, bool value)
        {
            controlStates2 = value ? controlStates2 | flag : controlStates2 & ~flag;
        }

        internal bool GetState(GControlStates flag)
        {
            return (controlStates2 & flag) == flag;
        }

        /// <summary>
        /// Only the low four bits of BoundsSpecified are kept: X=1, Y=2, Width=4 and Height=8.
        /// Location (3) therefore sets the X and Y bits in the state field. These bits are only
        /// ORed in and never cleared here.
        /// </summary>
        private void InitScaling(BoundsSpecified specified)
        {
            controlStates2 |= (GControlStates)((int)specified & 15);
        }

        /// <summary>
        /// Returns the counter and then increments it, so the first call returns 0, the next 1, and
        /// so on.
        /// </summary>
        private static int CreateStateMask()
        {
            return stateMask++;
        }

        public object Invoke(MethodInvoker method)
        {
            return Invoke((Delegate)method);
        }

        public object Invoke(WaitCallback method, params object[] args)
        {
            return Invoke((Delegate)method, args);
        }

        public object Invoke(EventHandler method, params object[] args)
        {
            return Invoke((Delegate)method, args);
        }

        public object Invoke(Delegate method)
        {
            // The cast to object[] makes the null reach the parameter as a null array, rather than
            // as a one-element array holding null.
            return Invoke(method, (object[])null);
        }

        /// <summary>
        /// Uses the host's handle-based Invoke when there is a host other than this control and it
        /// has a handle. Otherwise the dispatcher recorded at construction is used. With neither
        /// available, it throws InvalidOperationException.
        /// </summary>
        public object Invoke(Delegate method, params object[] args)
        {
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null && topContainer != this && topContainer.IsHandleCreated)
            {
                return topContainer.Invoke(method, args);
            }
            Dispatcher currentDispatcher = dispatcher;
            if (currentDispatcher != null)
            {
                return currentDispatcher.Invoke(this, DispatcherPriority.Normal, method, args);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// Follows the same order as Invoke: the host's InvokeRequired when a host with a handle
        /// exists, otherwise the dispatcher. With no dispatcher, access is assumed to be allowed.
        /// </summary>
        public bool CheckAccess()
        {
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null && topContainer != this && topContainer.IsHandleCreated)
            {
                return !topContainer.InvokeRequired;
            }
            bool hasAccess = true;
            Dispatcher currentDispatcher = dispatcher;
            if (currentDispatcher != null)
            {
                hasAccess = currentDispatcher.CheckAccess();
            }
            return hasAccess;
        }

        public void VerifyAccess()
        {
            if (!CheckAccess())
            {
                throw new InvalidOperationException("The calling thread cannot access this object because a different thread owns it.");
            }
        }

        /// <summary>
        /// Runs the delegate directly on the owning thread and marshals it otherwise. It returns
        /// null when CanInvoke is false or when the call fails.
        /// </summary>
        public object SafeInvoke(Delegate method, params object[] args)
        {
            try
            {
                if (CanInvoke)
                {
                    if (CheckAccess())
                    {
                        return method.DynamicInvoke(args);
                    }
                    // CanInvoke is checked again before marshaling, because the state it reflects
                    // can change between the first check and this point.
                    if (CanInvoke)
                    {
                        return Invoke(method, args);
                    }
                }
            }
            catch (TargetParameterCountException)
            {
                // A wrong argument count is passed on to the caller. Other exceptions, including a
                // TargetInvocationException from DynamicInvoke, are only traced.
                throw;
            }
            catch (Exception ex)
            {
                Trace.WriteLine("SafeInvoke Error: " + ex.ToString());
            }
            return null;
        }

        public object SafeInvoke(EventHandler method, params object[] args)
        {
            return SafeInvoke((Delegate)method, args);
        }

        public object SafeInvoke(WaitCallback method, params object[] args)
        {
            return SafeInvoke((Delegate)method, args);
        }

        public object SafeInvoke(MethodInvoker method)
        {
            return SafeInvoke((Delegate)method, (object[])null);
        }

        public IAsyncResult BeginInvoke(MethodInvoker method)
        {
            return BeginInvoke((Delegate)method);
        }

        public IAsyncResult BeginInvoke(WaitCallback method, params object[] args)
        {
            return BeginInvoke((Delegate)method, args);
        }

        public IAsyncResult BeginInvoke(EventHandler method, params object[] args)
        {
            return BeginInvoke((Delegate)method, args);
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginInvoke(Delegate method)
        {
            return BeginInvoke(method, (object[])null);
        }

        /// <summary>
        /// Chooses its target the same way as Invoke, but returns at once with an IAsyncResult
        /// instead of waiting for the result.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            IGControlTopContainer topContainer = TopContainer;
            if (topContainer != null && topContainer != this && topContainer.IsHandleCreated)
            {
                return topContainer.BeginInvoke(method, args);
            }
            Dispatcher currentDispatcher = dispatcher;
            if (currentDispatcher != null)
            {
                return currentDispatcher.BeginInvoke(this, DispatcherPriority.Normal, method, args);
            }
            throw new InvalidOperationException();
        }

        /// <summary>
        /// These overloads only cast and forward to the Delegate overload, passing an explicit null
        /// array when there are no arguments.
        /// </summary>
        public IAsyncResult SafeBeginInvoke(MethodInvoker method)
        {
            return SafeBeginInvoke((Delegate)method, (object[])null);
        }

        public IAsyncResult SafeBeginInvoke(EventHandler method, params object[] args)
        {
            return SafeBeginInvoke((Delegate)method, args);
        }

        public IAsyncResult SafeBeginInvoke(WaitCallback method, params object[] args)
        {
            return SafeBeginInvoke((Delegate)method, args);
        }
    }
}
