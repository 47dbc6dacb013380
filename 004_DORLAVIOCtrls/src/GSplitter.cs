/*
 * Implements a skinned splitter that resizes the sibling control docked against it when dragged
 * with the left mouse button. SplitBegin finds the target sibling and sets size limits. Each mouse
 * move then goes through OnSplitterMoving and SplitMove, which keep the clamped new size in
 * splitSize and move a halftone preview bar placed in the parent. SplitEnd removes the bar and
 * either applies the size through SplitPosition or restores the starting size. A message filter
 * installed for the drag lets Escape cancel it, and painting layers a background skin and a glyph
 * skin chosen by the enabled, hot and pressed states.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DORLAVIO.Design;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

using KeysHelper = System.Windows.Forms.Keys;
using CursorsHelper = System.Windows.Forms.Cursors;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Represents an GControl whose color and drag behavior can be configured.
    /// </summary>
    [
    ToolboxItem(true),
    ToolboxBitmap(typeof(Splitter)),
    Designer("DORLAVIO.Ctrls.Design.DefaultGControlDesigner, DORLAVIO.Ctrls.Design")
    ]
    public class GSplitter : GControl, ISkinControl
    {
        /// <summary>
        /// Keys into the inherited Events list, so handlers for both events are stored per instance
        /// without a delegate field of their own.
        /// </summary>
        private static readonly object EventMoving = new object();
        private static readonly object EventMoved = new object();
        public const string DefaultSkin = "Splitter";
        /// <summary>
        /// Serves as the default size in both dimensions and as the fallback when SetBoundsCore
        /// receives a thickness below 1.
        /// </summary>
        private const int defaultWidth = 3;
        GSmartSkinHelper backSkinHelper;
        GSmartSkinHelper glyphSkinHelper;
        /// <summary>
        /// Modes for DrawSplitBar: START shows the bar at splitSize, MOVE redraws it at splitSize,
        /// and END redraws it at the last drawn position and clears lastDrawSplit.
        /// </summary>
        const int DRAW_START = 1;
        const int DRAW_MOVE = 2;
        const int DRAW_END = 3;
        /// <summary>
        /// Mouse position, in splitter client coordinates, where the drag began; GetSplitSize
        /// measures the drag delta from it, and SplitEnd resets it to Point.Empty.
        /// </summary>
        Point anchor;
        /// <summary>
        /// Extent of the target along the split axis when bounds were last computed; a cancelled
        /// drag restores it.
        /// </summary>
        int initTargetSize;
        /// <summary>
        /// Split size at which the preview bar was last drawn, or -1 when nothing is pending.
        /// </summary>
        int lastDrawSplit;
        /// <summary>
        /// Size limits in pixels: minSize is the lower clamp, maxSize is recomputed by
        /// CalcSplitBounds from the parent's free space, and minExtra is the room kept free beside
        /// the target.
        /// </summary>
        int maxSize, minExtra, minSize;
        /// <summary>
        /// Target extent along the split axis; -1 means unknown, so the SplitPosition getter
        /// measures it lazily.
        /// </summary>
        int splitSize;
        SplitBarHelper splitBarHelper;
        /// <summary>
        /// Sibling being resized. It is non-null only while a drag runs, and the mouse and key
        /// handlers test it to see whether one is active.
        /// </summary>
        GControl splitTarget;
        SplitterMessageFilter splitterMessageFilter;
        /// <summary>
        /// Last thickness across the split axis, recorded by SetBoundsCore and reapplied by
        /// OnDockChanged.
        /// </summary>
        int splitterThickness;

        /// <summary>
        /// Creates a new GSplitter with the default settings.
        /// </summary>
        public GSplitter()
            : base()
        {
            // The background helper starts with the default skin name and reports skin changes to
            // OnLoadSkin; the glyph helper starts without a name.
            backSkinHelper = new GSmartSkinHelper(this, DefaultSkin);
            backSkinHelper.SkinChanged += new EventHandler(OnLoadSkin);
            glyphSkinHelper = new GSmartSkinHelper(this);

            // The splitter cannot take focus by click or Tab, so Escape during a drag is caught by
            // the message filter rather than by focus.
            SetStyle(ControlStyles.Selectable, false);
            minSize = 25;
            minExtra = 25;
            anchor = Point.Empty;
            // The -1 markers leave splitSize and lastDrawSplit unknown until a drag or a
            // SplitPosition read sets them.
            splitSize = -1;
            splitterThickness = defaultWidth;
            lastDrawSplit = -1;
            TabStop = false;

            // Cursor and dock start out matched for a vertical bar; OnDockChanged keeps them in
            // step afterwards.
            Cursor = CursorsHelper.VSplit;
            Dock = DockStyle.Left;
        }

        /// <summary>
        /// Whenever the background skin reloads, the render extension is taken from the helper's
        /// first entry.
        /// </summary>
        void OnLoadSkin(object sender, EventArgs e)
        {
            RenderExtension = backSkinHelper.GetRenderExtension(0);
        }

        /// <summary>
        /// Drops both helpers' cached skin states, so the next paint loads them again.
        /// </summary>
        public void OnSkinChanged()
        {
            backSkinHelper.ClearCache();
            glyphSkinHelper.ClearCache();
        }

        /// <summary>
        /// Free the resources used by this object.
        /// </summary>
        /// <param name="disposing">
        /// Is true if and only if the references owned by this object should be
        /// released.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The preview bar and the filter exist only from a drag onward. Removing the filter
            // stops application messages from reaching this splitter after disposal.
            if (splitBarHelper != null)
            {
                splitBarHelper.Dispose();
            }

            if (splitterMessageFilter != null)
            {
                Application.RemoveMessageFilter(splitterMessageFilter);
                splitterMessageFilter = null;
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Each helper picks a state from Enabled, Hot and Pressed; a null state skips that layer.
        /// The background fills the client area, and the glyph is drawn in fixed stretch mode over
        /// it.
        /// </summary>
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            SkinItemState backState = backSkinHelper.LoadSkinState(Enabled, Hot, Pressed);
            SkinItemState glyphState = glyphSkinHelper.LoadSkinState(Enabled, Hot, Pressed);

            if (backState != null)
                backState.Draw( e.WinGraphics, ClientRectangle);
            if (glyphState != null)
                glyphState.Draw(e.WinGraphics, ClientRectangle, 0, SkinStretchMode.Fixed, true, true);

        }

        /// <summary>
        /// Changes the value of the splitter's dock position. This overridden method
        /// attempts to change the cursor when you change the value of Dock to a
        /// horizontally based value.
        /// </summary>
        /// <param name="e">
        /// The arguments for the event.
        /// </param>
        protected override void OnDockChanged(EventArgs e)
        {
            // Left and Right docking make a vertical bar, so the stored thickness becomes Width;
            // Top and Bottom apply it to Height instead.
            switch (Dock)
            {
                case DockStyle.Left:
                case DockStyle.Right:
                    Cursor = CursorsHelper.VSplit;
                    if (splitterThickness != -1)
                    {
                        Width = splitterThickness;
                    }
                    break;
                case DockStyle.Top:
                case DockStyle.Bottom:
                    Cursor = CursorsHelper.HSplit;
                    if (splitterThickness != -1)
                    {
                        Height = splitterThickness;
                    }
                    break;
                // Fill and None are not supported; assigning Left re-enters this method with a
                // supported value.
                default:
                    Dock = DockStyle.Left;
                    break;
            }
            base.OnDockChanged(e);
        }

        /// <summary>
        /// Raises a KeyDown event for the Splitter.
        /// </summary>
        /// <param name="e">
        /// The KeyEventArgs part of the KeyDown event.
        /// </param>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Escape cancels an active drag and puts the target back to its starting size.
            if (splitTarget != null && e.KeyCode == KeysHelper.Escape)
            {
                SplitEnd(false);
            }
        }

        /// <summary>
        /// Raises a MouseDown event for the Splitter.
        /// </summary>
        /// <param name="e">
        /// The MouseEventArgs part of the MouseDown event.
        /// </param>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);

            // Only a single left click starts a drag; a double click reports Clicks of 2 and is
            // ignored.
            if (e.Button == MouseButtons.Left && e.Clicks == 1)
            {
                SplitBegin(e.X, e.Y);
            }
        }

        /// <summary>
        /// Raises a MouseMove event for the Splitter.
        /// </summary>
        /// <param name="e">
        /// The MouseEventArgs part of the MouseMove event.
        /// </param>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            if (splitTarget != null)
            {
                // x and y are the mouse position in parent coordinates; cx and cy are the top-left
                // corner of the preview bar for the clamped size. Both pairs go out through
                // SplitterMoving.
                int x = e.X + Left;
                int y = e.Y + Top;
                Rectangle rect = CalcSplitLine(GetSplitSize(e.X, e.Y), 0);
                int cx = rect.X;
                int cy = rect.Y;

                OnSplitterMoving(new SplitterEventArgs(x, y, cx, cy));
            }
        }

        /// <summary>
        /// Raises a MouseUp event for the Splitter.
        /// </summary>
        /// <param name="e">
        /// The MouseEventArgs part of the MouseUp event.
        /// </param>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Releasing the button accepts the drag, and SplitEnd applies splitSize to the target.
            base.OnMouseUp(e);

            if (splitTarget != null)
            {
                int x = e.X;
                int left = Left;
                int y = e.Y;
                int top = Top;
                Rectangle rect = CalcSplitLine(GetSplitSize(e.X, e.Y), 0);
                int cx = rect.X;
                int cy = rect.Y;
                SplitEnd(true);
            }
        }

        /// <summary>
        /// Converts a bar position in parent coordinates back to splitter client coordinates by
        /// subtracting Left and adding the anchor, so GetSplitSize returns the size the bar was
        /// drawn for. Example: the splitter is at Left 100, the anchor X is 1 and the bar is at
        /// 120, which gives 120 - 100 + 1 = 21, the mouse X that produced it. The bar is redrawn
        /// only when the size changes.
        /// </summary>
        void SplitMove(int x, int y)
        {
            int size = GetSplitSize(x - Left + anchor.X, y - Top + anchor.Y);

            if (splitSize != size)
            {
                splitSize = size;
                DrawSplitBar(DRAW_MOVE);
            }
        }

        /// <summary>
        /// Raises SplitterMoved, then moves the preview bar only if a drag is still active. When
        /// the SplitPosition setter is reached through SplitEnd, splitTarget is already null, so
        /// only the event fires.
        /// </summary>
        protected virtual void OnSplitterMoved(SplitterEventArgs sevent)
        {
            SplitterEventHandler handler = (SplitterEventHandler)Events[EventMoved];

            if (handler != null)
            {
                handler(this, sevent);
            }

            if (splitTarget != null)
            {
                SplitMove(sevent.SplitX, sevent.SplitY);
            }
        }

        /// <summary>
        /// Handlers run before the bar moves, so a subscriber that changes SplitX or SplitY in the
        /// shared arguments changes where the bar is drawn.
        /// </summary>
        protected virtual void OnSplitterMoving(SplitterEventArgs sevent)
        {
            SplitterEventHandler handler = (SplitterEventHandler)Events[EventMoving];

            if (handler != null)
            {
                handler(this, sevent);
            }

            if (splitTarget != null)
            {
                SplitMove(sevent.SplitX, sevent.SplitY);
            }
        }
        
        /// <summary>
        /// Processes any new bounds.
        /// </summary>
        /// <param name="x">
        /// The new position of the left edge of the splitter.
        /// </param>
        /// <param name="y">
        /// The new position of the top edge of the splitter.
        /// </param>
        /// <param name="width">
        /// The new width of the splitter.
        /// </param>
        /// <param name="height">
        /// The new height of the splitter.
        /// </param>
        /// <param name="specified">
        /// One of the BoundsSpecified values that specifies the bounds of the control
        /// to use when defining its size and position.
        /// </param>
        protected override void SetBoundsCore(int x, int y, int width, int height,
                                              BoundsSpecified specified)
        {
            // The dimension across the split axis is recorded as splitterThickness, with values
            // below 1 replaced by the default of 3, so a later dock change restores the same
            // thickness.
            if (Horizontal)
            {
                if (width < 1)
                {
                    width = defaultWidth;
                }
                splitterThickness = width;
            }
            else 
            {
                if (height < 1)
                {
                    height = defaultWidth;
                }
                splitterThickness = height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// CalcSplitBounds finds the target and sets maxSize. A drag starts only when a target
        /// exists and maxSize is above minSize. Example: parent width 400 with left-docked siblings
        /// totalling 103 (the splitter included) gives maxSize 400 - 103 - 25 = 272.
        /// </summary>
        void SplitBegin(int x, int y)
        {
            SplitData data = CalcSplitBounds();

            if (data.target != null && minSize < maxSize)
            {
                anchor = new Point(x, y);
                splitTarget = data.target;
                // At the anchor the delta is zero, so this is the target's current extent clamped
                // to the limits.
                splitSize = GetSplitSize(x, y);

                // SplitEnd removes the filter and nulls it, so each drag creates and adds a new
                // one.
                if (splitterMessageFilter == null)
                {
                    splitterMessageFilter = new SplitterMessageFilter(this);
                }
                Application.AddMessageFilter(splitterMessageFilter);

                DrawSplitBar(DRAW_START);
            }
        }

        /// <summary>
        /// The bar is redrawn at its last position and disposed, and splitTarget is cleared before
        /// the size is applied. That order keeps OnSplitterMoved, called from the setter, from
        /// moving the bar again. On cancel, the target is reset to initTargetSize only if the
        /// tracked size differs from it.
        /// </summary>
        void SplitEnd(bool accept)
        {
            DrawSplitBar(DRAW_END);

            if (splitBarHelper != null)
            {
                splitBarHelper.Dispose();
                splitBarHelper = null;
            }

            splitTarget = null;

            if (splitterMessageFilter != null)
            {
                Application.RemoveMessageFilter(splitterMessageFilter);
                splitterMessageFilter = null;
            }

            if (accept)
            {
                ApplySplitPosition();
            }
            else if (splitSize != initTargetSize)
            {
                SplitPosition = initTargetSize;
            }
            anchor = Point.Empty;
        }

        /// <summary>
        /// Goes through the setter, so clamping, the target resize and SplitterMoved all take
        /// place.
        /// </summary>
        void ApplySplitPosition()
        {
            SplitPosition = splitSize;
        }

        /// <summary>
        /// Returns the splitter's bounds moved to where they would sit if the target measured
        /// splitSize along the split axis, with the thickness raised to at least minWeight.
        /// Example, right dock: target X 300, width 100, splitter width 3 and size 120 give X = 300
        /// + 100 - 120 - 3 = 277. Other dock values return the bounds unchanged.
        /// </summary>
        private Rectangle CalcSplitLine(int splitSize, int minWeight)
        {
            Rectangle splitterBounds = Bounds;
            Rectangle target = splitTarget.Bounds;

            switch (Dock)
            {
                case DockStyle.Top:
                    if (splitterBounds.Height < minWeight)
                    {
                        splitterBounds.Height = minWeight;
                    }
                    splitterBounds.Y = target.Y + splitSize;
                    break;
                case DockStyle.Bottom:
                    if (splitterBounds.Height < minWeight)
                    {
                        splitterBounds.Height = minWeight;
                    }
                    splitterBounds.Y = target.Y + target.Height - splitSize - splitterBounds.Height;
                    break;
                case DockStyle.Left:
                    if (splitterBounds.Width < minWeight)
                    {
                        splitterBounds.Width = minWeight;
                    }
                    splitterBounds.X = target.X + splitSize;
                    break;
                case DockStyle.Right:
                    if (splitterBounds.Width < minWeight)
                    {
                        splitterBounds.Width = minWeight;
                    }
                    splitterBounds.X = target.X + target.Width - splitSize - splitterBounds.Width;
                    break;
            }
            return splitterBounds;
        }

        /// <summary>
        /// Returns the first sibling, in collection order, whose edge facing the splitter lies
        /// within the splitter's span; for a Left dock, that is a sibling whose Right falls between
        /// the splitter's Left and Right. Returns null when there is no parent or no match.
        /// </summary>
        private GControl FindTarget()
        {
            IGControlContainer container = Parent;

            // if we're empty and just snuck in here through reentrancy we very well may not have
            // a parent yet. Check for this.
            if ( container != null )
            {
                
                IGControlCollection controls = Parent.GControls;
                int controlCount = controls.Count;
                DockStyle dock = Dock;

                for (int i = 0; i < controlCount; i++)
                {
                    GControl c = (GControl)controls[i];

                    // the splitter itself is never its own target.
                    if (c != this)
                    {
                        switch (dock)
                        {
                            case DockStyle.Top:
                                if (c.Bottom >= Top && c.Bottom <= Bottom)
                                {
                                    return c;
                                }
                                break;
                            case DockStyle.Bottom:
                                if (c.Top <= Bottom && c.Top >= Top)
                                {
                                    return c;
                                }
                                break;
                            case DockStyle.Left:
                                if (c.Right >= Left && c.Right <= Right)
                                {
                                    return c;
                                }
                                break;
                            case DockStyle.Right:
                                if (c.Left <= Right && c.Left >= Left)
                                {
                                    return c;
                                }
                                break;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Sets initTargetSize from the target's own Dock; a Fill or None target leaves it
        /// unchanged. Widths of Left and Right docked siblings and heights of Top and Bottom docked
        /// ones are summed, the splitter included and the target excluded. maxSize is the parent's
        /// client extent minus that sum minus minExtra. With no target, maxSize keeps its previous
        /// value.
        /// </summary>
        private SplitData CalcSplitBounds()
        {
            SplitData data = new SplitData();
            GControl target = FindTarget();

            data.target = target;
            if (target != null)
            {
                switch (target.Dock)
                {
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        initTargetSize = target.Bounds.Height;
                        break;
                    case DockStyle.Left:
                    case DockStyle.Right:
                        initTargetSize = target.Bounds.Width;
                        break;
                }

                IGControlContainer parent = Parent;
                IGControlCollection parentControls = parent.GControls;
                int controlCount = parentControls.Count;
                int dockWidth = 0;
                int dockHeight = 0;

                for (int i = 0; i < controlCount; i++)
                {
                    IGControl c = parentControls[i];

                    if (c != target)
                    {
                        switch (c.Dock)
                        {
                            case DockStyle.Top:
                            case DockStyle.Bottom:
                                dockHeight += c.Height;
                                break;
                            case DockStyle.Left:
                            case DockStyle.Right:
                                dockWidth += c.Width;
                                break;
                        }
                    }
                }

                Size size = parent.ClientRectangle.Size;

                if (Horizontal)
                {
                    maxSize = size.Width - dockWidth - minExtra;
                }
                else
                {
                    maxSize = size.Height - dockHeight - minExtra;
                }

                data.dockWidth = dockWidth;
                data.dockHeight = dockHeight;
            }
            return data;
        }

        /// <summary>
        /// Moves the preview control to the split line for the given size, at least 3 pixels thick,
        /// adds it to the splitter's parent if it is not already a child there, and shows it.
        /// Nothing happens without an active drag and a top container.
        /// </summary>
        private void DrawSplitHelper(int splitSize)
        {
            IGControlTopContainer container = TopContainer;

            if (splitTarget != null && container != null)
            {
                Rectangle rect = CalcSplitLine(splitSize, 3);

                if (splitBarHelper == null)
                {
                    splitBarHelper = new SplitBarHelper();
                }
                splitBarHelper.Bounds = rect;

                if ((splitBarHelper.Parent) != Parent)
                {
                    Parent.GControls.Add(splitBarHelper);
                }
                splitBarHelper.Show();
            }
        }

        /// <summary>
        /// START draws at splitSize and remembers it. MOVE first redraws at the remembered
        /// position, then at splitSize, and returns early if nothing is remembered. END redraws at
        /// the remembered position and clears it. Trace: START at 100 stores 100; MOVE to 120 draws
        /// at 100 then 120 and stores 120; END draws once at 120 and stores -1.
        /// </summary>
        private void DrawSplitBar(int mode)
        {
            if (mode != DRAW_START && lastDrawSplit != -1)
            {
                DrawSplitHelper(lastDrawSplit);
                lastDrawSplit = -1;
            }
            else if (mode != DRAW_START && lastDrawSplit == -1)
            {
                return;
            }

            if (mode != DRAW_END)
            {
                DrawSplitHelper(splitSize);
                lastDrawSplit = splitSize;
            }
            else
            {
                if (lastDrawSplit != -1)
                {
                    DrawSplitHelper(lastDrawSplit);
                }
                lastDrawSplit = -1;
            }
        }

        /// <summary>
        /// Measures the target's extent along the splitter's axis, or returns -1 when no target is
        /// found.
        /// </summary>
        private int CalcSplitSize()
        {
            GControl target = FindTarget();
            if (target != null)
            {
                Rectangle rect = target.Bounds;
                switch (Dock)
                {
                    case DockStyle.Top:
                    case DockStyle.Bottom:
                        return rect.Height;
                    case DockStyle.Left:
                    case DockStyle.Right:
                        return rect.Width;
                }
            }
            return -1;
        }

        /// <summary>
        /// Turns a mouse position in splitter client coordinates into a target size. The delta from
        /// the anchor is added for Top and Left docking and subtracted for Bottom and Right,
        /// because dragging toward a far-side target shrinks it. Example, right dock: target width
        /// 150, anchor X 1 and x -19 give delta -20 and size 170 before clamping. Math.Max is
        /// applied last, so minSize wins when maxSize is smaller. splitTarget must be set.
        /// </summary>
        private int GetSplitSize(int x, int y)
        {
            int delta;

            if (Horizontal)
            {
                delta = x - anchor.X;
            }
            else
            {
                delta = y - anchor.Y;
            }

            int size = 0;
            switch (Dock)
            {
                case DockStyle.Top:
                    size = splitTarget.Height + delta;
                    break;
                case DockStyle.Bottom:
                    size = splitTarget.Height - delta;
                    break;
                case DockStyle.Left:
                    size = splitTarget.Width + delta;
                    break;
                case DockStyle.Right:
                    size = splitTarget.Width - delta;
                    break;
            }

            return Math.Max(Math.Min(size, maxSize), minSize);
        }

        /// <summary>
        /// True for Left and Right docking, where the bar stands vertically and drags along X.
        /// </summary>
        private bool Horizontal
        {
            get
            {
                switch (Dock)
                {
                    case DockStyle.Left:
                    case DockStyle.Right:
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Square default of 3 by 3; docking and SetBoundsCore settle the actual size.
        /// </summary>
        protected override Size DefaultSize
        {
            get
            {
                return new Size(defaultWidth, defaultWidth);
            }
        }

        /// <summary>
        /// The input method editor is turned off for this control.
        /// </summary>
        protected override ImeMode DefaultImeMode
        {
            get
            {
                return ImeMode.Disable;
            }
        }

        /// <summary>
        /// The getter measures lazily while splitSize is -1. The setter recomputes limits, clamps
        /// the value with minSize taking priority, and ends any preview. Without a target it resets
        /// splitSize to -1 and stops. For Bottom and Right the target's far edge stays put;
        /// example: X 300, width 100 and value 120 give X 280 and width 120. SplitterMoved then
        /// fires with the splitter's corner and a point offset by half the target's new size.
        /// </summary>
        [
        Browsable(false),
        Category("Layout"),
        Description("SplitterSplitPositionDescr"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public int SplitPosition
        {
            get
            {
                if (splitSize == -1)
                {
                    splitSize = CalcSplitSize();
                }
                return splitSize;
            }
            set
            {
                SplitData data = CalcSplitBounds();

                if (value > maxSize)
                {
                    value = maxSize;
                }
                if (value < minSize)
                {
                    value = minSize;
                }

                splitSize = value;
                DrawSplitBar(DRAW_END);

                if (data.target == null)
                {
                    splitSize = -1;
                    return;
                }

                Rectangle splitBounds = data.target.Bounds;

                switch (Dock)
                {
                    case DockStyle.Top:
                        splitBounds.Height = value;
                        break;
                    case DockStyle.Bottom:
                        splitBounds.Y = splitBounds.Y + splitBounds.Height - splitSize;
                        splitBounds.Height = value;
                        break;
                    case DockStyle.Left:
                        splitBounds.Width = value;
                        break;
                    case DockStyle.Right:
                        splitBounds.X = splitBounds.X + splitBounds.Width - splitSize;
                        splitBounds.Width = value;
                        break;
                }

                data.target.Bounds = splitBounds;
                OnSplitterMoved(new SplitterEventArgs(Left, Top, Left + splitBounds.Width / 2, Top + splitBounds.Height / 2));
            }
        }

        /// <summary>
        /// The default matches DefaultSkin, the name given to the background helper in the
        /// constructor; assigning a name repaints the control.
        /// </summary>
        [
        Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor)),
        Category("DORLAVIO"),
        Browsable(true),
        DefaultValue(DefaultSkin)
        ]
        public string BackgroundSkin
        {
            get
            {
                return backSkinHelper.SkinName;
            }

            set
            {
                backSkinHelper.SkinName = value;
                Invalidate();
            }
        }


        /// <summary>
        /// Names the skin for the glyph layer drawn over the background; empty by default, and
        /// assigning it repaints.
        /// </summary>
        [
        Category("DORLAVIO"),
        DefaultValue(""),
        Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor)),
        Browsable(true),
        ]
        public string GlyphSkin
        {
            get
            {
                return glyphSkinHelper.SkinName;
            }

            set
            {
                glyphSkinHelper.SkinName = value;
                Invalidate();
            }
        }


        /// <summary>
        /// Occurs when the splitter control is moved.
        /// </summary>
        [Category("Behavior")]
        public event SplitterEventHandler SplitterMoved
        {
            // Handlers are kept in the Events list under EventMoved and raised by OnSplitterMoved
            // after SplitPosition resizes the target.
            add
            {
                Events.AddHandler(EventMoved, value);
            }
            remove
            {
                Events.RemoveHandler(EventMoved, value);
            }
        }
        /// <summary>
        /// Occurs when the splitter control is moving.
        /// </summary>
        [Category("Behavior")]
        public event SplitterEventHandler SplitterMoving
        {
            // Raised by OnSplitterMoving on each mouse move while a drag is active.
            add
            {
                Events.AddHandler(EventMoving, value);
            }
            remove
            {
                Events.RemoveHandler(EventMoving, value);
            }
        }

        /// <summary>
        /// Hidden from the property grid and from designer serialization; the value passes straight
        /// to the base.
        /// </summary>
        [
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)
        ]
        public override string Text
        {
            get
            {
                return base.Text;
            }
            set
            {
                base.Text = value;
            }
        }

        /// <summary>
        /// Indicates whether the user can give the focus to
        /// this control using the TAB key. This property is read-only.
        /// </summary>
        [DefaultValue(false)]
        public new bool TabStop
        {
            // Redeclared so that DefaultValue(false) matches the false the constructor assigns,
            // keeping the designer from serializing it.
            get
            {
                return base.TabStop;
            }
            set
            {
                base.TabStop = value;
            }
        }

        /// <summary>
        /// Added application-wide for the length of a drag. Messages whose IDs fall in the range
        /// checked below are consumed and never reach their window, and an Escape key-down among
        /// them cancels the drag. All other messages pass through.
        /// </summary>
        private sealed class SplitterMessageFilter : IMessageFilter
        {
            private GSplitter owner;

            public SplitterMessageFilter(GSplitter splitter)
            {
                owner = splitter;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (m.Msg < 0x0100 || m.Msg > 0x0109)
                {
                    return false;
                }
                // WParam is narrowed through long so the cast does not throw on 64-bit.
                if (m.Msg == WM.KEYDOWN && unchecked((int)(long)m.WParam) == (int)KeysHelper.Escape)
                {
                    owner.SplitEnd(false);
                }
                return true;
            }
        }

        /// <summary>
        /// Result of CalcSplitBounds; a null target means there is no sibling to resize, and the
        /// dock sums then stay at -1.
        /// </summary>
        private sealed class SplitData
        {
            internal GControl target;
            public int dockHeight = -1;
            public int dockWidth = -1;
        }

        /// <summary>
        /// Preview bar shown during a drag: a plain control filled with the halftone brush and
        /// positioned by DrawSplitHelper.
        /// </summary>
        private sealed class SplitBarHelper : GControl
        {
            public SplitBarHelper()
                : base() { }

            protected override void OnPaintForeground(SkinPaintEventArgs e)
            {
                // A new brush is created and disposed on every paint.
                using (WindowsHalftoneBrush brush = new WindowsHalftoneBrush(null))
                {
                    e.WinGraphics.FillRectangle(brush, ClientRectangle);
                }
            }

            /// <summary> 
            /// 根据情况绘制交替图像
            /// </summary>
            public class WindowsHalftoneBrush : WindowsBrush
            {

                /// <summary>
                /// A null device context is passed, the same as Clone uses.
                /// </summary>
                public WindowsHalftoneBrush(DeviceContext dc)
                    : base(dc)
                {
                }

                /// <summary> 
                /// 创建画刷对象
                /// </summary>
                protected override void CreateBrush()
                {
                    // Builds an 8 by 8 one-bit bitmap in which odd rows hold the base value
                    // shifted left by one bit. A brush is then created from a LOGBRUSH that refers
                    // to that bitmap by handle, and the bitmap handle is deleted once the brush
                    // exists.
                    short[] grayPattern = new short[8];
                    for (int i = 0; i < 8; i++)
                    {
                        grayPattern[i] = (short)(0x5555 << (i & 1));
                    }

                    IntPtr grayBitmap = IntSafeNativeMethods.IntCreateBitmapShort(8, 8, 1, 1, grayPattern);

                    IntNativeMethods.LOGBRUSH lb = new IntNativeMethods.LOGBRUSH();
                    lb.lbColor = ColorTranslator.ToWin32(Color.Black);
                    lb.lbStyle = 3;
                    lb.lbHatch = (int)grayBitmap;

                    NativeHandle = IntSafeNativeMethods.CreateBrushIndirect(lb);

                    Win32NativeMethods.DeleteObject(new HandleRef(null, grayBitmap));
                }

                /// <summary>
                /// Returns a new brush with no device context rather than sharing this one's
                /// handle.
                /// </summary>
                public override object Clone()
                {
                    return new WindowsHalftoneBrush(null);
                }
            }
        }
    }    
}
