/*
 * Implements an owner-painted tree view on top of GScrollableControl: nodes are child GControls
 * under an invisible root, created expanded, whose collection is exposed as Nodes, and painting
 * walks the visible rows from a cached top node down to the bottom of the clip rectangle. The top
 * node, the 1-based shownIndex numbering of visible rows and the widest-item width are caches.
 * They are marked stale (TopNodeDirty, ShownIndexDirty, maxWidth = -1) when options, fonts, images
 * or the tree change, and rebuilt on the next read. The scroll range is pushed into
 * AutoScrollMinSize from the collection's visible size and that width. Mouse and keyboard handlers
 * hit-test rows and then route selection changes through ChangeSelectedNode and SetSelected, which
 * raise the cancellable BeforeSelect, AfterSelect and SelectedNodeChanged events kept in the
 * Events list. Boolean options and transient press and hover state share one flag field,
 * treeStyles.
 */
using System;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Text;
using System.ComponentModel;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security.Permissions;
using DORLAVIO.GDI;
using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.Design;

namespace DORLAVIO.Ctrls
{
    /// <summary>表示具有自定义样式显示的 Windows 树视图控件。</summary>
    [Designer("DORLAVIO.Ctrls.Design.GCustomTreeViewDesigner, DORLAVIO.Ctrls.Design")]
    [ToolboxItem(true), ToolboxBitmap(typeof(TreeView))]
    public class GCustomTreeView : GScrollableControl, ISkinControl
    {
        private const string DefaultSkin = "";
        /// <summary>
        /// Name of the check box skin that the constructor gives to checkBoxSkin; it matches the
        /// DefaultValue on CheckBoxSkin, so the designer writes that property only when another
        /// skin name is chosen.
        /// </summary>
        private const string DefaultCheckBoxSkin = "CheckBox";
        /// <summary>
        /// Upper bound for Indent: the setter throws ArgumentOutOfRangeException above this value,
        /// as it does for negative values.
        /// </summary>
        private const int MaxIndent = 32000;
        /// <summary>
        /// Lower clamp for Indent: a non-negative value below it is raised to it, so 2 becomes 5 at
        /// the unscaled size. It is static and is scaled once per process by ScaleControl, so every
        /// tree view shares the scaled value.
        /// </summary>
        private static int MinIndent = 5;
        /// <summary>
        /// Set by the first ScaleControl call in the process so that MinIndent and InsertMarkSize
        /// are multiplied by the scale factor once, not once per control.
        /// </summary>
        private static bool staticSizesScaled;
        /// <summary>
        /// Padding in pixels around the insertion line: InsertMarkRect extends the mark this far
        /// upward and half of it plus one downward, and stops this far short of the client's right
        /// edge.
        /// </summary>
        protected static int InsertMarkSize = 6;
        /// <summary>
        /// Packed on/off state, read and written only through GetTreeStyle and SetTreeStyle; it
        /// holds both the public options and transient values such as TopNodeDirty, MouseInCheckBox
        /// and PressedCheckBox.
        /// </summary>
        private GCustomTreeView.GCustomTreeViewStyles treeStyles;
        private TreeViewDrawMode drawMode;
        private TreeViewSizeMode sizeMode;
        /// <summary>
        /// Invisible root created and expanded in the constructor; its Nodes collection is the
        /// public Nodes, and FirstVisibleNode, LastVisibleNode, ExpandAll, CollapseAll and
        /// GetNodeCount delegate to it.
        /// </summary>
        internal GCustomTreeNode rootNode;
        /// <summary>
        /// First row painted and the starting point of each hit test; it is current only while
        /// TopNodeDirty is false, which is why TopNode, TopShownIndex and TopNodeBounds call
        /// UpdateTopNode first.
        /// </summary>
        private GCustomTreeNode topNode;
        /// <summary>
        /// Node under the mouse pointer, or under the drag position during drag and drop; normally
        /// set through HotLightNode so that repainting and HotlightNodeChanged follow, while
        /// OnMouseWheelHandler and OnRemoveNode clear the field directly.
        /// </summary>
        private GCustomTreeNode hotLightNode;
        /// <summary>
        /// Focused node that SelectedNode returns; in the multi-selection modes other nodes can
        /// also carry IsSelectedInternal, so this field alone does not describe the whole
        /// selection.
        /// </summary>
        private GCustomTreeNode selectedNode;
        /// <summary>
        /// Node that took the last left mouse press; OnMouseUpHandler acts only when the release
        /// lands on this same node. It is cleared after every mouse up, on lost capture and on
        /// removal, and drag start, click and double click report it.
        /// </summary>
        private GCustomTreeNode pressedNode;
        /// <summary>
        /// Node whose label is being edited; OnRemoveNode ends its edit before the node leaves the
        /// tree.
        /// </summary>
        internal GCustomTreeNode editNode;
        private GCustomTreeNodeCollection nodes;
        /// <summary>
        /// Node the insert mark is drawn against, paired with insertMarkPos; null means no mark,
        /// which makes InsertMarkRect empty.
        /// </summary>
        private GCustomTreeNode insertMarkNode;
        /// <summary>
        /// Anchor of Shift-range selection, shared by keyboard navigation and MultiExtended mouse
        /// selection; ranges run between this node's shownIndex and the target's. It is dropped
        /// when SelectionMode changes or the node is removed.
        /// </summary>
        private GCustomTreeNode extendStartNode;
        private ImageList imageList;
        private ImageList stateImageList;
        private Color lineColor;
        private GCustomTreeViewInsertMarkPos insertMarkPos;
        private string pathSeparator;
        /// <summary>
        /// Fixed scroll width in pixels; zero means the width is measured from the nodes, while a
        /// positive value skips measuring in MaxItemWidth, CalcExtent and UpdateHorizontalExtent.
        /// </summary>
        private int horizontalExtent;
        private SelectionMode selectionMode;
        private GSmartSkinHelper skinHelper;
        internal GSmartSkinHelper plusMinusSkin;
        internal GSmartSkinHelper checkBoxSkin;
        /// <summary>
        /// Cached width of the widest visible item; -1 marks it stale, so the next MaxItemWidth or
        /// CalcExtent call walks the visible nodes again. Each option that can change item widths
        /// resets it.
        /// </summary>
        private int maxWidth;
        /// <summary>
        /// Spacing values read by node layout through these internal fields; ScaleControl
        /// multiplies both by the horizontal factor, and AutoSetItemHeight adds iconSpacing to the
        /// image width to get a minimum indent.
        /// </summary>
        internal short checkBoxSpacing;
        internal byte iconSpacing;
        /// <summary>
        /// Explicit indent in pixels, or -1 for the default that Indent computes as 19 scaled to
        /// the screen; ShouldSerializeIndent writes it only when it is not -1.
        /// </summary>
        private short indent;
        /// <summary>
        /// Explicit row height, or -1 to let ActualItemHeight derive it from images, plus/minus
        /// glyph and font; ShouldSerializeItemHeight and ScaleControl both treat -1 as the
        /// automatic setting.
        /// </summary>
        private short itemHeight;
        /// <summary>
        /// Cached glyph sizes measured from visual styles when no skin part is valid; zero makes
        /// CheckBoxSize and PlusMinusSize measure again, which OnSkinChanged and OnThemeChanged
        /// request.
        /// </summary>
        private short checkBoxWidth;
        private short checkBoxHeight;
        private short plusMinusWidth;
        private short plusMinusHeight;
        /// <summary>
        /// Vertical position in pixels where the top node's row starts: padding top minus the
        /// scroll position plus the node's content position. It is negative when the top row is
        /// partly scrolled off, and it is stored as a short.
        /// </summary>
        private short topNodeOffset;
        /// <summary>
        /// Content position of the top node in Variable size mode, the sum of the heights of the
        /// visible rows above it; UpdateTopNode and UpdateTopNodeBackward start their height walks
        /// from it, so it has to match topNode.
        /// </summary>
        private int topNodePos;
        /// <summary>
        /// Identity keys for the Events handler list; each event's add and remove accessors and its
        /// On method use the same key, and the static constructor creates them.
        /// </summary>
        private static readonly object EventDrawNode;
        private static readonly object EventBeforeCheck;
        private static readonly object EventAfterCheck;
        private static readonly object EventSelectedNodeChanged;
        private static readonly object EventHotlightNodeChanged;
        private static readonly object EventBeforeCollapse;
        private static readonly object EventBeforeExpand;
        private static readonly object EventBeforeSelect;
        private static readonly object EventAfterCollapse;
        private static readonly object EventAfterExpand;
        private static readonly object EventAfterSelect;
        private static readonly object EventNodeMouseHover;
        private static readonly object EventNodeMouseClick;
        private static readonly object EventNodeMouseDoubleClick;
        private static readonly object EventBeforeEdit;
        private static readonly object EventAfterEdit;
        private static readonly object EventItemDrag;
        /// <summary>
        /// Keys into the control's property store, allocated in the static constructor; the
        /// highlight, hot-light and insert-mark colours and the label-edit timer are kept there
        /// rather than in fields.
        /// </summary>
        private static readonly int KeyHighlightForeColor;
        private static readonly int KeyHighlightBackColor;
        private static readonly int KeyHighlightNoFocusForeColor;
        private static readonly int KeyHighlightNoFocusBackColor;
        private static readonly int KeyHotlightForeColor;
        private static readonly int KeyHotlightBackColor;
        private static readonly int KeyInsertMarkColor;
        private static readonly int KeyEditTimer;
        /// <summary>
        /// Position of the insert mark relative to InsertMarkNode; the setter is protected, so
        /// outside code goes through SetInsertMark, and both paths repaint only on an actual
        /// change.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GCustomTreeViewInsertMarkPos InsertMarkPos {
            get {
                return this.insertMarkPos;
            }
            protected set {
                if (value != this.insertMarkPos) {
                    this.insertMarkPos = value;
                    this.Invalidate();
                }
            }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GCustomTreeNode InsertMarkNode {
            get {
                return this.insertMarkNode;
            }
            protected set {
                if (value != this.insertMarkNode) {
                    this.insertMarkNode = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Rectangle the insert mark is painted in, built from the node's Entire rectangle. After
        /// and Child start at the row's bottom, Child also shifted right; Before collapses to the
        /// row's top. The edges are then padded: for a row from y 40 to 56 with InsertMarkSize 6,
        /// After gives 50 to 60 and Before gives 34 to 44. The right edge is the client's right
        /// minus 6. It is empty when there is no mark node or the node has no rectangle.
        /// </summary>
        [Browsable(false)]
        public Rectangle InsertMarkRect {
            get {
                Rectangle result = Rectangle.Empty;
                if (this.insertMarkNode != null) {
                    result = this.insertMarkNode.GetItemPortionRect(GCustomTreeNodeBoundsPortion.Entire);
                    if (!result.IsEmpty) {
                        int left = result.Left;
                        int top = result.Top;
                        int right = result.Right;
                        int bottom = result.Bottom;
                        switch (this.insertMarkPos) {
                            case GCustomTreeViewInsertMarkPos.Before:
                                bottom = result.Bottom - result.Height;
                                break;
                            case GCustomTreeViewInsertMarkPos.After:
                                top = result.Bottom;
                                break;
                            case GCustomTreeViewInsertMarkPos.Child:
                                top = result.Bottom;
                                left += this.indent;
                                break;
                        }
                        top -= GCustomTreeView.InsertMarkSize;
                        bottom += GCustomTreeView.InsertMarkSize / 2 + 1;
                        right = this.ClientRectangle.Right - GCustomTreeView.InsertMarkSize;
                        result = Rectangle.FromLTRB(left, top, right, bottom);
                    }
                }
                return result;
            }
        }
        /// <summary>
        /// Each axis is the larger of the padded client size and AutoScrollMinSize, so a short tree
        /// still reports the full client height; a 200x150 padded area with a minimum of 180x400
        /// gives 200x400.
        /// </summary>
        protected Size ScrollRange {
            get {
                Rectangle paddingClientRectangle = this.PaddingClientRectangle;
                int scrollWidth = paddingClientRectangle.Width;
                int scrollHeight = paddingClientRectangle.Height;
                Size autoScrollMinSize = this.AutoScrollMinSize;
                if (autoScrollMinSize.Width > scrollWidth) {
                    scrollWidth = autoScrollMinSize.Width;
                }
                if (autoScrollMinSize.Height > scrollHeight) {
                    scrollHeight = autoScrollMinSize.Height;
                }
                return new Size(scrollWidth, scrollHeight);
            }
        }
        protected override Size DefaultSize {
            get {
                return new Size(120, 96);
            }
        }
        protected override ImeMode DefaultImeMode {
            get {
                return ImeMode.Disable;
            }
        }
        /// <summary>获取或设置一个值，该值指示是由 Windows 还是您的应用程序绘制 TreeView 控件的节点。</summary>
        /// <returns>TreeViewDrawMode 值之一。默认值是 Normal，指示以常规方式绘制控件的节点，显示节点图像和节点文本。</returns>
        [DefaultValue(TreeViewDrawMode.Normal), Category("Behavior")]
        public TreeViewDrawMode DrawMode {
            get {
                return this.drawMode;
            }
            // Only a real change repaints; MaxItemWidth stops measuring items and returns -1
            // whenever this is not Normal.
            set {
                bool modeChanged = value != this.drawMode;
                if (modeChanged) {
                    this.drawMode = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>指定控件节点的大小相同（Fixed）还是可在水平和垂直方向调整（Variable）</summary>
        [Category("Behavior"), DefaultValue(TreeViewSizeMode.Fixed)]
        public TreeViewSizeMode SizeMode {
            get {
                return this.sizeMode;
            }
            // Row heights switch between ItemHeight and each node's own Height, so the scroll
            // extent and the top node are recomputed before repainting.
            set {
                if (value != this.sizeMode) {
                    this.sizeMode = value;
                    this.UpdateExtent();
                    this.UpdateTopNode();
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Set by CalcExtent, UpdateExtent, node removal and child renumbering whenever the row at
        /// the top may have moved; while it is set, the TopNode family of getters rebuilds the top
        /// node on read.
        /// </summary>
        internal bool TopNodeDirty {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.TopNodeDirty);
            }
            set {
                this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.TopNodeDirty, value);
            }
        }
        /// <summary>
        /// When set, the next UpdateTopNode first renumbers every visible row from 1 through
        /// UpdateShownIndex().
        /// </summary>
        internal bool ShownIndexDirty {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShownIndexDirty);
            }
            set {
                this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShownIndexDirty, value);
            }
        }
        /// <summary>获取树视图的第一个节点。</summary>
        /// 
        /// <returns>一个 GCustomTreeNode，它表示树视图的第一个节点。</returns>
        [Browsable(false)]
        public GCustomTreeNode FirstNode {
            // Returns the first root-level node, or null when the collection is missing or empty;
            // it is the start of the NextAnyNode walks that also visit collapsed branches.
            get {
                GCustomTreeNode result;
                if (this.nodes != null && this.nodes.Count > 0) {
                    result = this.nodes[0];
                } else {
                    result = null;
                }
                return result;
            }
        }
        /// <summary>获取树视图控件中第一个可见的节点。</summary>
        /// 
        /// <returns>一个 GCustomTreeNode 对象，它表示树视图控件的第一个可见节点。如果没有任何节点包含在树视图中，则返回 null。</returns>
        [Browsable(false)]
        public GCustomTreeNode FirstVisibleNode {
            get {
                return this.rootNode.FirstVisibleNode;
            }
        }
        /// <summary>获取树视图控件中最后一个可见的节点。</summary>
        /// 
        /// <returns>一个 GCustomTreeNode 对象，它表示树视图的最后一个可见节点。如果没有任何节点包含在树视图中，则返回 null。</returns>
        [Browsable(false)]
        public GCustomTreeNode LastVisibleNode {
            get {
                return this.rootNode.LastVisibleNode;
            }
        }
        /// <summary>获取树中最上面的显示节点的索引值。</summary>
        /// 
        /// <returns>在 GCustomTreeView 中顶级节点的 ShownIndex 值(如果节点存在的话)；否则为 -1。</returns>
        [Browsable(false)]
        public int TopShownIndex {
            // Recomputes the top node first if it is stale; -1 means there is no top node, as in
            // an empty tree.
            get {
                if (this.TopNodeDirty) {
                    this.UpdateTopNode();
                }
                int result;
                if (this.topNode != null) {
                    result = this.topNode.shownIndex;
                } else {
                    result = -1;
                }
                return result;
            }
        }
        /// <summary>获取树中最上面的显示节点。</summary>
        /// 
        /// <returns>一个 GCustomTreeNode，它表示树视图控件中最上面的显示节点。当控件滚动时，TopNode 属性的值会相应地更改。</returns>
        [Browsable(false)]
        public GCustomTreeNode TopNode {
            get {
                if (this.TopNodeDirty) {
                    this.UpdateTopNode();
                }
                return this.topNode;
            }
        }
        /// <summary>
        /// Row rectangle at the top node's position, which ComputeMaxItemWidth uses as the
        /// placement for measuring every node. The y is topNodeOffset, plus AutoScrollPosition.Y
        /// when VirtualScroll is on; the height is the node's own height in Variable mode and
        /// ItemHeight otherwise, including when node is null.
        /// </summary>
        private Rectangle GetBounds(GCustomTreeNode node) {
            Rectangle displayRectangle = this.DisplayRectangle;
            Point autoScrollPosition = this.AutoScrollPosition;
            int y;
            if (this.VirtualScroll) {
                y = this.topNodeOffset + autoScrollPosition.Y;
            } else {
                y = this.topNodeOffset;
            }
            int height;
            if (this.sizeMode != TreeViewSizeMode.Fixed && node != null) {
                height = node.Height;
            } else {
                height = this.ItemHeight;
            }
            return new Rectangle(displayRectangle.Left, y, displayRectangle.Width, height);
        }
        /// <summary>获取树中最上面的节点的边界。</summary>
        /// 
        /// <returns>Rectangle，它表示 TopNode 的边界，或者如果没有节点，则返回 Rectangle.Empty。</returns>
        [Browsable(false)]
        public Rectangle TopNodeBounds {
            // Same placement as GetBounds for the top node, but returns Rectangle.Empty when
            // TopShownIndex is 0 or less, so an empty tree yields a zero-size rectangle at the
            // origin. GetNodeAt, OnPaintControls and UpdateMaxItemWidth step downward from this
            // rectangle one row at a time.
            get {
                if (this.TopNodeDirty) {
                    this.UpdateTopNode();
                }
                int topShownIndex = this.TopShownIndex;
                Rectangle result;
                if (topShownIndex <= 0) {
                    result = Rectangle.Empty;
                } else {
                    Rectangle displayRectangle = this.DisplayRectangle;
                    Rectangle paddingClientRectangle = this.PaddingClientRectangle;
                    Rectangle clientRectangle = this.ClientRectangle;
                    int nodeHeight = this.ItemHeight;
                    Point autoScrollPosition = this.AutoScrollPosition;
                    int y;
                    if (this.VirtualScroll) {
                        y = this.topNodeOffset + autoScrollPosition.Y;
                    } else {
                        y = this.topNodeOffset;
                    }
                    if (this.sizeMode != TreeViewSizeMode.Fixed && this.topNode != null) {
                        nodeHeight = this.topNode.Height;
                    }
                    Rectangle topBounds = new Rectangle(displayRectangle.Left, y, displayRectangle.Width, nodeHeight);
                    result = topBounds;
                }
                return result;
            }
        }
        /// <summary>获取或设置当前位于鼠标指针下的节点。</summary>
        /// 
        /// <returns>当前位于鼠标指针下的节点。</returns>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public GCustomTreeNode HotLightNode {
            get {
                return this.hotLightNode;
            }
            // Repaints only when the change can show: the old or new node has a background skin,
            // HotTracking is on, or both hot-light colours are set. HotlightNodeChanged is raised
            // on every real change, whether or not anything was repainted.
            set {
                if (value != this.hotLightNode) {
                    bool skinnedNodeChanged = false;
                    if (this.hotLightNode != null && this.hotLightNode.HasBackgroundSkin) {
                        skinnedNodeChanged = true;
                    }
                    this.hotLightNode = value;
                    if (this.hotLightNode != null && this.hotLightNode.HasBackgroundSkin) {
                        skinnedNodeChanged = true;
                    }
                    if (skinnedNodeChanged || this.HotTracking || (!this.HotlightBackColor.IsEmpty && !this.HotlightForeColor.IsEmpty)) {
                        this.Invalidate();
                    }
                    this.OnHotLightNodeChanged(EventArgs.Empty);
                }
            }
        }
        /// <summary>获取或设置树视图中的当前选定节点。</summary>
        /// 
        /// <returns>一个 GCustomTreeNode，它表示当前选定节点。</returns>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public GCustomTreeNode SelectedNode {
            get {
                return this.selectedNode;
            }
            // Goes through ChangeSelectedNode with the node-state update, SelectedNodeChanged and
            // anchor move all enabled; a non-selectable node is treated as null, and a
            // BeforeSelect handler can cancel, leaving the old node selected.
            set {
                this.ChangeSelectedNode(value, TreeViewAction.Unknown, true, true, true);
            }
        }
        /// <summary>获取或设置控件显示背景的皮肤。</summary>
        [Editor(typeof(SkinNameAndPartTypeEditor), typeof(UITypeEditor)), Browsable(true), Category("DORLAVIO"), DefaultValue("")]
        public string BackgroundSkin {
            get {
                return this.skinHelper.SkinName;
            }
            // Repaints on every assignment, unlike most setters here, which compare with the
            // current value first.
            set {
                this.skinHelper.SkinName = value;
                this.Invalidate();
            }
        }
        /// <summary>获取或设置一个选定节点左边的复选框的图标皮肤。</summary>
        [Editor(typeof(SkinNameTypeEditor), typeof(UITypeEditor)), DefaultValue("CheckBox"), Browsable(true), Category("DORLAVIO")]
        public string CheckBoxSkin {
            get {
                return this.checkBoxSkin.SkinName;
            }
            set {
                this.checkBoxSkin.SkinName = value;
                this.Invalidate();
            }
        }
        /// <summary>编辑控件节点的正负号（+ 和 -）</summary>
        [Editor(typeof(SkinNameTypeEditor), typeof(UITypeEditor)), DefaultValue(""), Browsable(true), Category("DORLAVIO")]
        public string PlusMinusSkin {
            get {
                return this.plusMinusSkin.SkinName;
            }
            // Assigning a name does not touch the cached glyph size; PlusMinusSize reads the skin
            // part's size whenever the skin is valid.
            set {
                this.plusMinusSkin.SkinName = value;
                this.Invalidate();
            }
        }
        public override Color BackColor {
            // Reports SystemColors.Window until a colour has been set, judged by
            // ShouldSerializeBackColor, so an unset control follows the system colour.
            get {
                Color result;
                if (this.ShouldSerializeBackColor()) {
                    result = base.BackColor;
                } else {
                    result = SystemColors.Window;
                }
                return result;
            }
            set {
                base.BackColor = value;
            }
        }
        /// <summary>获取或设置控件的前景色。</summary>
        /// <returns>一个 Color，它表示控件的前景色。</returns>
        public override Color ForeColor {
            // Same pattern, with SystemColors.WindowText as the unset value.
            get {
                Color result;
                if (this.ShouldSerializeForeColor()) {
                    result = base.ForeColor;
                } else {
                    result = SystemColors.WindowText;
                }
                return result;
            }
            set {
                base.ForeColor = value;
            }
        }
        /// <summary>不支持此属性。</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text {
            get {
                return base.Text;
            }
            set {
                base.Text = value;
            }
        }
        /// <summary>获取或设置一个值，该值指示在树视图控件中是否显示节点的 ToolTips。</summary>
        /// 
        /// <returns>如果需要显示节点的 ToolTips，则为 true；否则为 false。默认是 true。</returns>
        [DefaultValue(true), Category("Behavior")]
        public bool ShowNodeToolTips {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowNodeToolTips);
            }
            set {
                bool changed = value != this.ShowNodeToolTips;
                if (changed) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowNodeToolTips, value);
                }
            }
        }
        protected override BorderStyle DefaultBorderStyle {
            get {
                return BorderStyle.Fixed3D;
            }
        }
        /// <summary>This property is not relevant to this class.</summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(false)]
        public bool AutoScroll {
            get {
                return base.AutoScroll;
            }
            set {
                base.AutoScroll = value;
            }
        }
        /// <summary>This property is not relevant to this class.</summary>
        [Browsable(false), DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Size AutoScrollMinSize {
            get {
                return base.AutoScrollMinSize;
            }
            set {
                base.AutoScrollMinSize = value;
            }
        }
        // 获取节点的实际高度：未设置时由图像、正负号和字体高度计算得出。
        protected int ActualItemHeight {
            // With no explicit height, a 16-pixel ImageList and a 20-pixel StateImageList give 20,
            // a 9-pixel plus/minus glyph leaves 20, and a font height of 15 plus 3 scaled pixels
            // gives 18, so the row is 20 pixels. Without image lists the font term decides.
            get {
                int contentHeight = this.itemHeight;
                int result;
                // A positive stored height wins outright, even when images or the font are taller.
                if (contentHeight > 0) {
                    result = contentHeight;
                } else {
                    if (this.imageList != null && this.stateImageList != null) {
                        Size imageSize = this.imageList.ImageSize;
                        contentHeight = Math.Max(imageSize.Height, this.stateImageList.ImageSize.Height);
                    } else {
                        if (this.imageList != null) {
                            Size imageListSize = this.imageList.ImageSize;
                            contentHeight = imageListSize.Height;
                        } else {
                            if (this.stateImageList != null) {
                                Size stateImageSize = this.stateImageList.ImageSize;
                                contentHeight = stateImageSize.Height;
                            }
                        }
                    }
                    if (this.ShowPlusMinus) {
                        Size plusMinusSize = this.PlusMinusSize;
                        contentHeight = Math.Max(contentHeight, plusMinusSize.Height);
                    }
                    result = Math.Max(contentHeight, base.FontHeight + SkinUtils.ScaleVarToScreen(3));
                }
                return result;
            }
        }
        // 获取或设置控件中节点的高度。
        [DefaultValue(16), Category("Behavior"), RefreshProperties(RefreshProperties.Repaint)]
        public virtual int ItemHeight {
            // Returns the computed height, so reading it does not yield the -1 automatic marker.
            get {
                return this.ActualItemHeight;
            }
            // Rejects 0 and anything below -1; -1 returns to automatic height. The comparison is
            // against the stored field, so writing back a value just read turns an automatic
            // height into a fixed one. Extent and top node are recomputed because every row below
            // the first moves.
            set {
                if (this.itemHeight != value) {
                    if (value == 0) {
                        throw new ArgumentOutOfRangeException("ItemHeight");
                    }
                    if (value < -1) {
                        throw new ArgumentOutOfRangeException("ItemHeight");
                    }
                    this.itemHeight = (short)value;
                    this.UpdateExtent();
                    this.UpdateTopNode();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置 TreeView 控件中节点的水平范围值。</summary>
        /// 
        /// <returns>控件中节点的水平滚动宽度（以像素为单位）。</returns>
        [Localizable(true), DefaultValue(0), Category("Behavior")]
        public int HorizontalExtent {
            get {
                return this.horizontalExtent;
            }
            // Only the horizontal extent is refreshed; row heights are unaffected.
            set {
                if (value != this.horizontalExtent) {
                    this.horizontalExtent = value;
                    this.UpdateHorizontalExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示是否显示水平滚动条。</summary>
        /// 
        /// <returns>如果显示水平滚动条，则为 true；否则为 false。</returns>
        [DefaultValue(true), Localizable(true), Category("Behavior")]
        public bool HorizontalScrollbar {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.HorizontalScrollbar);
            }
            // Drops the width cache and recomputes the whole extent; with the flag off CalcExtent
            // reports a width of 0, so no horizontal scroll range is requested.
            set {
                if (value != this.HorizontalScrollbar) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.HorizontalScrollbar, value);
                    this.maxWidth = -1;
                    this.UpdateExtent();
                }
            }
        }
        /// <summary>	获取或设置一个值，该值指示当用户将鼠标指针放在 TreeView 控件中的节点上并暂停时是否突出显示节点标签。</summary>
        [DefaultValue(false), Category("Behavior")]
        public bool HotTracking {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.HotTracking);
            }
            // Repaints only if a node is currently hot, since only that node's look changes.
            set {
                if (value != this.HotTracking) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.HotTracking, value);
                    if (this.hotLightNode == null) {
                        return;
                    }
                    this.Invalidate();
                }
            }
        }
        // 获取所有节点中最宽的节点的宽度。  
        protected virtual int MaxItemWidth {
            // Precedence: a positive HorizontalExtent wins; owner-draw modes return -1 because
            // item widths are not measured; otherwise the cache is used or rebuilt. Passing the
            // stale -1 to ComputeMaxItemWidth means an empty tree yields 0 rather than -1.
            get {
                int result;
                if (this.horizontalExtent > 0) {
                    result = this.horizontalExtent;
                } else {
                    if (this.DrawMode != TreeViewDrawMode.Normal) {
                        result = -1;
                    } else {
                        if (this.maxWidth > -1) {
                            result = this.maxWidth;
                        } else {
                            this.maxWidth = this.ComputeMaxItemWidth(this.maxWidth, false);
                            result = this.maxWidth;
                        }
                    }
                }
                return result;
            }
        }
        /// <summary>获取一个值，该值指示树视图控件是否允许多个节点被选中。</summary>
        /// 
        /// <returns>如果树视图控件允许多个节点被选中，则为 true；否则为 false。默认是 false。</returns>
        [Browsable(false)]
        public bool IsMultiSelectionMode {
            get {
                return this.selectionMode == SelectionMode.MultiExtended || this.selectionMode == SelectionMode.MultiSimple;
            }
        }
        /// <summary>获取或设置一个值，该值指示用户是否可以同时选择多个节点。</summary>
        /// 
        /// <returns>SelectionMode 值之一。默认是 One。</returns>
        [DefaultValue(SelectionMode.One), Category("Behavior")]
        public SelectionMode SelectionMode {
            get {
                return this.selectionMode;
            }
            set {
                if (value != this.selectionMode) {
                    // The Shift-range anchor from the old mode is dropped.
                    this.extendStartNode = null;
                    // 在设置新值之前执行清除操作,以便清除所有多选节点
                    if (value == SelectionMode.One || value == SelectionMode.None) {
                        this.ClearSelected();
                    }
                    this.selectionMode = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示滚动操作是否一次滚动一行。</summary>
        /// 
        /// <returns>如果滚动操作一次滚动一行，则为 true；否则为 false。默认是 true。</returns>
        [Category("Behavior"), DefaultValue(true)]
        public bool LineScroll {
            // Read by OnScrolling, which snaps vertical scroll targets to row boundaries while it
            // is set; changing it needs no repaint.
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.LineScroll);
            }
            set {
                this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.LineScroll, value);
            }
        }
        /// <summary>获取或设置一个值，该值指示选择突出显示是否跨越树视图控件的整个宽度。</summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool FullRowSelect {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.FullRowSelect);
            }
            set {
                if (value != this.FullRowSelect) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.FullRowSelect, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示是否在树视图控件中的根节点之间画线。</summary>
        /// 
        /// <returns>如果在根节点之间画线，则为 true；否则为 false。默认是 true。</returns>
        [Category("Behavior"), DefaultValue(true)]
        public bool ShowRootLines {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowRootLines);
            }
            // Treated as a width change, like ShowPlusMinus, CheckBoxes, CheckBoxAtFirst and
            // Indent: the width cache is dropped and only the horizontal extent is refreshed
            // before repainting.
            set {
                if (value != this.ShowRootLines) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowRootLines, value);
                    this.maxWidth = -1;
                    this.UpdateHorizontalExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示是否在树视图控件中节点之间画线。</summary>
        /// 
        /// <returns>如果在节点之间画线，则为 true；否则为 false。默认是 true。</returns>
        [DefaultValue(true), Category("Behavior")]
        public bool ShowLines {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowLines);
            }
            set {
                if (value != this.ShowLines) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowLines, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示是否在包含子节点的节点旁显示加、减号。</summary>
        /// 
        /// <returns>如果显示加、减号，则为 true；否则为 false。默认是 true。</returns>
        [Category("Behavior"), DefaultValue(true)]
        public bool ShowPlusMinus {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowPlusMinus);
            }
            // The flag also feeds ActualItemHeight when the row height is automatic.
            set {
                if (value != this.ShowPlusMinus) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowPlusMinus, value);
                    this.maxWidth = -1;
                    this.UpdateHorizontalExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示树视图的节点旁边是否显示复选框。</summary>
        [Category("Appearance"), DefaultValue(false)]
        public bool CheckBoxes {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxes);
            }
            set {
                if (value != this.CheckBoxes) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxes, value);
                    this.maxWidth = -1;
                    this.UpdateHorizontalExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Consumed by the node layout code; the setter handles it as a width change, like
        /// CheckBoxes.
        /// </summary>
        [Category("Behavior"), DefaultValue(false)]
        public bool CheckBoxAtFirst {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxAtFirst);
            }
            set {
                if (value != this.CheckBoxAtFirst) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxAtFirst, value);
                    this.maxWidth = -1;
                    this.UpdateHorizontalExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示当树节点处于选定状态时是否选中其复选框。</summary>
        [DefaultValue(false), Category("Behavior")]
        public bool CheckBoxSelectMode {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxSelectMode);
            }
            // Turning it on copies each node's selected state into Checked at once, collapsed
            // nodes included; turning it off leaves the check marks as they are.
            set {
                if (value != this.CheckBoxSelectMode) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxSelectMode, value);
                    if (value) {
                        this.ResetItemsCheckBoxSelect();
                    }
                }
            }
        }
        /// <summary>获取正负号的大小。</summary>
        [Browsable(false)]
        public Size PlusMinusSize {
            // A valid skin part's size wins. Otherwise the closed glyph is measured through
            // TreeViewRenderer on a screen-compatible device context and cached; a zero in either
            // cached dimension triggers a new measurement, which OnSkinChanged and OnThemeChanged
            // force.
            get {
                if (this.plusMinusSkin.IsSkinValid) {
                    return this.plusMinusSkin.SkinPart.SkinSize;
                }
                if (this.plusMinusWidth <= 0 || this.plusMinusHeight <= 0) {
                    using (DeviceContext deviceContext = DeviceContext.FromCompatibleDC(IntPtr.Zero)) {
                        Size glyphSize = TreeViewRenderer.GetGlyphSize(deviceContext, TreeViewGlyphState.Closed);
                        this.plusMinusWidth = (short)glyphSize.Width;
                        this.plusMinusHeight = (short)glyphSize.Height;
                    }
                }
                return new Size(this.plusMinusWidth, this.plusMinusHeight);
            }
        }
        /// <summary>获取CheckBox的大小。</summary>
        [Browsable(false)]
        public Size CheckBoxSize {
            // Same scheme for the check box, measured in the unchecked normal state through
            // CheckBoxRenderer.
            get {
                if (this.checkBoxSkin.IsSkinValid) {
                    return this.checkBoxSkin.SkinPart.SkinSize;
                }
                if (this.checkBoxWidth <= 0 || this.checkBoxHeight <= 0) {
                    using (DeviceContext deviceContext = DeviceContext.FromCompatibleDC(IntPtr.Zero)) {
                        Size glyphSize = CheckBoxRenderer.GetGlyphSize(deviceContext, CheckBoxState.UncheckedNormal);
                        this.checkBoxWidth = (short)glyphSize.Width;
                        this.checkBoxHeight = (short)glyphSize.Height;
                    }
                }
                return new Size(this.checkBoxWidth, this.checkBoxHeight);
            }
        }
        /// <summary>获取或设置一个值，该值指示单击复选框时是否可以切换到不确定状态。</summary>
        /// 
        /// <returns>如果复选框支持三种状态，则为 true；否则为 false。默认是 false。</returns>
        [DefaultValue(false), Category("Behavior")]
        public bool CheckBoxThreeState {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxThreeState);
            }
            // Changes the click and Space cycle: Checked then moves to Indeterminate instead of
            // Unchecked.
            set {
                if (value != this.CheckBoxThreeState) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckBoxThreeState, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取一个值，该值指示 TreeView 控件是否已经停止更新动作。</summary>
        /// 
        /// <returns>如果 TreeView 已停止更新动作，则为 false；否则为 true。</returns>
        [Browsable(false)]
        public bool CanUpdate {
            // False between BeginUpdate and EndUpdate, since those suspend and resume layout;
            // while it is false, the width-cache updaters drop the cache instead of adjusting it.
            get {
                return !this.LayoutSuspended;
            }
        }
        /// <summary>获取或设置一个值，该值指示当用户单击树视图中的节点旁边的复选框时，是否检查节点。</summary>
        /// 
        /// <returns>如果要自动检查用户点击的节点，则为 true；否则为 false。默认是 true。</returns>
        [DefaultValue(true), Category("Behavior")]
        public bool CheckOnClick {
            // The control-wide switch for click and Space toggling; the node's own CheckBoxEnabled
            // and CheckOnClick must also allow it.
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckOnClick);
            }
            set {
                if (value != this.CheckOnClick) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.CheckOnClick, value);
                }
            }
        }
        /// <summary>
        /// Set by mouse moves and cleared on mouse leave; the hot node is repainted so its check
        /// box can show the hover state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool MouseInCheckBox {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.MouseInCheckBox);
            }
            protected set {
                if (value != this.MouseInCheckBox) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.MouseInCheckBox, value);
                    GCustomTreeNode hotLightNode = this.HotLightNode;
                    if (hotLightNode != null) {
                        hotLightNode.Invalidate();
                    }
                }
            }
        }
        /// <summary>
        /// Expansion state recorded at each mouse press on a node row; the next press with a click
        /// count of 2 sets IsExpanded to the opposite of this recorded value, so a double click
        /// toggles relative to the state at the first press.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        private bool PressedNodeIsExpanded {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.PressedNodeIsExpanded);
            }
            set {
                this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.PressedNodeIsExpanded, value);
            }
        }
        /// <summary>
        /// True only when the last left press landed in a node's check box; OnMouseUpHandler
        /// toggles the check only if it is still set, and resets it after every release.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool PressedCheckBox {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.PressedCheckBox);
            }
            protected set {
                if (value != this.PressedCheckBox) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.PressedCheckBox, value);
                    GCustomTreeNode hotLightNode = this.HotLightNode;
                    if (hotLightNode != null) {
                        hotLightNode.Invalidate();
                    }
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示用户是否可以编辑 TreeView 节点的标签。</summary>
        /// 
        /// <returns>如果用户可以编辑节点标签，则为 true；否则为 false。默认是 false。</returns>
        [DefaultValue(false), Category("Behavior")]
        public bool LabelEdit {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.LabelEdit);
            }
            // Checked on mouse up before the edit timer is armed; turning it off does not end an
            // edit already in progress.
            set {
                if (this.LabelEdit != value) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.LabelEdit, value);
                }
            }
        }
        /// <summary>获取或设置每个子节点级别的缩进距离。</summary>
        /// 
        /// <returns>一个 int 值，它表示子节点级别的缩进距离，按像素计。</returns>
        /// <exception cref="ArgumentOutOfRangeException">属性值小于 0。- 或 -属性值大于 32,000。</exception>
        [Category("Behavior")]
        public int Indent {
            // -1 reports the default of 19 pixels scaled to the screen.
            get {
                int result;
                if (this.indent != -1) {
                    result = this.indent;
                } else {
                    result = SkinUtils.ScaleVarToScreen(19);
                }
                return result;
            }
            // Negative values and values over MaxIndent throw; values below MinIndent are raised
            // to it. The comparison is against the stored field, so assigning the default value
            // read from the getter stores it explicitly.
            set {
                if (value != this.indent) {
                    if (value < 0) {
                        throw new ArgumentOutOfRangeException("Indent");
                    }
                    if (value > GCustomTreeView.MaxIndent) {
                        throw new ArgumentOutOfRangeException("Indent");
                    }
                    if (value < GCustomTreeView.MinIndent) {
                        value = GCustomTreeView.MinIndent;
                    }
                    this.indent = (short)value;
                    this.maxWidth = -1;
                    this.UpdateHorizontalExtent();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置一个值，该值指示当树视图控件失去焦点时，选定节点是否不再突出显示。</summary>
        /// 
        /// <returns>如果控件失去焦点时选定节点不突出显示，则为 true；否则为 false。默认是 true。</returns>
        [DefaultValue(true), Category("Behavior")]
        public bool HideSelection {
            get {
                return this.GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.HideSelection);
            }
            set {
                if (value != this.HideSelection) {
                    this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.HideSelection, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>
        /// Resolves to the focused or the no-focus highlight colour from the current focus;
        /// ActualHighlightBackColor does the same for the background.
        /// </summary>
        [Browsable(false)]
        public Color ActualHighlightForeColor {
            get {
                if (this.Focused) {
                    return this.HighlightForeColor;
                }
                return this.HighlightNoFocusForeColor;
            }
        }
        [Browsable(false)]
        public Color ActualHighlightBackColor {
            get {
                if (this.Focused) {
                    return this.HighlightBackColor;
                }
                return this.HighlightNoFocusBackColor;
            }
        }
        /// <summary>获取或设置树视图控件中突出显示节点的请求颜色。</summary>
        /// 
        /// <returns>SystemColors.ControlText 将返回一个 Color，它表示响应树视图控件中的选择而绘制的节点标签的颜色。默认是 ControlText 系统颜色 。</returns>
        [Category("Appearance")]
        public Color HighlightNoFocusForeColor {
            // An empty stored colour stands for the default, so assigning Color.Empty restores
            // ControlText; the other highlight colours follow the same pattern with their own
            // defaults.
            get {
                Color color = this.Properties.GetColor(GCustomTreeView.KeyHighlightNoFocusForeColor);
                Color result;
                if (color.IsEmpty) {
                    result = SystemColors.ControlText;
                } else {
                    result = color;
                }
                return result;
            }
            // The comparison uses the resolved colour, so assigning the current default while
            // nothing is stored writes nothing, and the property stays out of serialization.
            set {
                if (value != this.HighlightNoFocusForeColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyHighlightNoFocusForeColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置树视图控件中突出显示节点的背景色。</summary>
        /// 
        /// <returns>一个 Color，它表示树视图控件中选定节点的背景色。如果没有将值赋给颜色，则默认颜色为 SystemColors.ButtonFace。</returns>
        [Category("Appearance")]
        public Color HighlightNoFocusBackColor {
            get {
                Color color = this.Properties.GetColor(GCustomTreeView.KeyHighlightNoFocusBackColor);
                Color result;
                if (color.IsEmpty) {
                    result = SystemColors.ButtonFace;
                } else {
                    result = color;
                }
                return result;
            }
            set {
                if (value != this.HighlightNoFocusBackColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyHighlightNoFocusBackColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置树视图控件中选定节点的请求颜色。</summary>
        [Category("Appearance")]
        public Color HighlightForeColor {
            get {
                Color color = this.Properties.GetColor(GCustomTreeView.KeyHighlightForeColor);
                Color result;
                if (color.IsEmpty) {
                    result = SystemColors.HighlightText;
                } else {
                    result = color;
                }
                return result;
            }
            set {
                if (value != this.HighlightForeColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyHighlightForeColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置树视图控件中的选定节点的背景色。</summary>
        /// 
        /// <returns>一个 Color，它表示树视图控件中选定节点的背景色。如果没有将值赋给颜色，则默认颜色为 SystemColors.Highlight。</returns>
        [Category("Appearance")]
        public Color HighlightBackColor {
            get {
                Color color = this.Properties.GetColor(GCustomTreeView.KeyHighlightBackColor);
                Color result;
                if (color.IsEmpty) {
                    result = SystemColors.Highlight;
                } else {
                    result = color;
                }
                return result;
            }
            set {
                if (value != this.HighlightBackColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyHighlightBackColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置树视图控件的颜色，随着鼠标指针永久在树视图节点上移动，树视图节点将突出显示该颜色。</summary>
        /// 
        /// <returns>Empty 将返回一个 Color，在鼠标指针永久在树视图控件的节点上移动时，树视图节点将突出显示该颜色。默认是 Empty。</returns>
        [Category("Appearance")]
        public Color HotlightForeColor {
            // No default is substituted: Empty means the hot-light colour is not used, and the
            // HotLightNode setter repaints on colour grounds only when both hot-light colours are
            // non-empty.
            get {
                Color color = this.Properties.GetColor(GCustomTreeView.KeyHotlightForeColor);
                return color;
            }
            set {
                if (value != this.HotlightForeColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyHotlightForeColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置树视图控件的颜色，随着鼠标指针永久在树视图节点上移动，树视图节点将突出显示该颜色。</summary>
        /// 
        /// <returns>Empty 将返回一个 Color，在鼠标指针永久在树视图控件的节点上移动时，树视图节点将突出显示该颜色。默认是 Empty。</returns>
        [Category("Appearance")]
        public Color HotlightBackColor {
            get {
                Color color = this.Properties.GetColor(GCustomTreeView.KeyHotlightBackColor);
                return color;
            }
            set {
                if (value != this.HotlightBackColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyHotlightBackColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置连接树视图控件节点的线条的颜色。</summary>
        [DefaultValue(typeof(Color), "Control"), Category("Appearance")]
        public Color LineColor {
            get {
                return this.lineColor;
            }
            set {
                if (value != this.lineColor) {
                    this.lineColor = value;
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置伸长线的颜色以表示伸长位置。</summary>
        [DefaultValue(typeof(Color), "Black"), Category("Appearance")]
        public Color InsertMarkColor {
            // Black is passed as the fallback that the property store returns when nothing is
            // stored.
            get {
                return this.Properties.GetColor(GCustomTreeView.KeyInsertMarkColor, Color.Black);
            }
            set {
                if (value != this.InsertMarkColor) {
                    this.Properties.SetColor(GCustomTreeView.KeyInsertMarkColor, value);
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置树视图控件中的节点使用的图像。</summary>
        /// 
        /// <returns>要在 TreeView 节点中显示的 ImageList。</returns>
        [Category("Behavior"), DefaultValue(null), RefreshProperties(RefreshProperties.All)]
        public ImageList ImageList {
            get {
                return this.imageList;
            }
            // Moves the Disposed subscription from the old list to the new one, so disposing the
            // list drops it from the control; a fresh delegate still removes the old subscription
            // because delegates compare by target and method. AutoSetItemHeight then widens the
            // indent if needed and refreshes the extent.
            set {
                if (value != this.imageList) {
                    EventHandler detachHandler = new EventHandler(this.DetachImageList);
                    if (this.imageList != null) {
                        this.imageList.Disposed -= detachHandler;
                    }
                    this.imageList = value;
                    if (value != null) {
                        value.Disposed += detachHandler;
                    }
                    this.AutoSetItemHeight();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置 TreeView 控件节点所显示的状态图像列表。</summary>
        /// 
        /// <returns>要在 TreeView 节点中显示的 ImageList。</returns>
        [DefaultValue(null), Category("Behavior"), RefreshProperties(RefreshProperties.All)]
        public ImageList StateImageList {
            get {
                return this.stateImageList;
            }
            // Same subscription handling as ImageList; this list's image height also feeds
            // ActualItemHeight.
            set {
                if (value != this.stateImageList) {
                    EventHandler detachHandler = new EventHandler(this.DetachStateImageList);
                    if (this.stateImageList != null) {
                        this.stateImageList.Disposed -= detachHandler;
                    }
                    this.stateImageList = value;
                    if (value != null) {
                        value.Disposed += detachHandler;
                    }
                    this.AutoSetItemHeight();
                    this.Invalidate();
                }
            }
        }
        /// <summary>获取或设置用于树视图控件中节点的路径分隔符。</summary>
        /// 
        /// <returns>用作分隔符的 String。默认情况下，这将返回反斜杠（"\"）。</returns>
        [Category("Behavior"), DefaultValue("\\")]
        public string PathSeparator {
            get {
                return this.pathSeparator;
            }
            set {
                this.pathSeparator = value;
            }
        }
        /// <summary>
        /// Hidden from the designer; OnAddNode places nodes in this collection.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new GControlCollection GControls {
            get {
                return base.GControls;
            }
        }

        /// <summary>获取为树视图控件分配的节点集合。</summary>
        /// 
        /// <returns>一个 GCustomTreeNodeCollection，它表示为树视图分配的节点。</returns>
        [Category("Behavior"), MergableProperty(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public GCustomTreeNodeCollection Nodes {
            // The same collection object as the root node's, assigned in the constructor.
            get {
                return this.nodes;
            }
        }
        /// <summary>获取或设置一个值，该值指定用于使用 GDI+ 绘制文本的呈现模式。</summary>
        [Browsable(true)]
        public TextRenderingHint TextRenderingHint {
            get {
                return base.TextRenderingHint;
            }
            set {
                base.TextRenderingHint = value;
            }
        }
        /// <summary>获取或设置一个值，该值指示控件是使用 GDI+ 呈现还是使用 GDI 呈现来呈现文本。</summary>
        [Browsable(true)]
        public override bool UseCompatibleTextRendering {
            get {
                return base.UseCompatibleTextRendering;
            }
            set {
                base.UseCompatibleTextRendering = value;
            }
        }
        protected override bool SupportsUseCompatibleTextRendering {
            get {
                return true;
            }
        }
        /// <summary>获取控件的 Dock 规则。</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new DockOrderRules DockRules {
            get {
                return base.DockRules;
            }
            protected set {
                base.DockRules = value;
            }
        }
        /// <summary>在绘制树视图控件中的节点之前发生。</summary>
        [Category("Behavior")]
        public event DrawGCustomTreeNodeEventHandler DrawNode {
            // Handlers are stored in the Events list under EventDrawNode; OnDrawNode fetches and
            // invokes them, and node painting reaches it through InvokeDrawNode. Every event below
            // uses the same pattern with its own key.
            add {
                base.Events.AddHandler(GCustomTreeView.EventDrawNode, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventDrawNode, value);
            }
        }
        /// <summary>当选中树视图的节点和子节点旁边的复选框之前发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewCancelEventHandler BeforeCheck {
            add {
                base.Events.AddHandler(GCustomTreeView.EventBeforeCheck, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventBeforeCheck, value);
            }
        }
        /// <summary>选中树视图节点和子节点旁边的复选框后发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewEventHandler AfterCheck {
            add {
                base.Events.AddHandler(GCustomTreeView.EventAfterCheck, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventAfterCheck, value);
            }
        }
        /// <summary>在 TreeView 控件中的 SelectedNode 属性值发生了更改时发生。</summary>
        [Category("Property Changed")]
        public event EventHandler SelectedNodeChanged {
            add {
                base.Events.AddHandler(GCustomTreeView.EventSelectedNodeChanged, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventSelectedNodeChanged, value);
            }
        }
        /// <summary>当 TreeView 控件的 HotlightNode 属性值发生变化时发生。</summary>
        [Category("Property Changed")]
        public event EventHandler HotlightNodeChanged {
            add {
                base.Events.AddHandler(GCustomTreeView.EventHotlightNodeChanged, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventHotlightNodeChanged, value);
            }
        }
        /// <summary>当某一节点在树视图控件中折叠前发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewCancelEventHandler BeforeCollapse {
            add {
                base.Events.AddHandler(GCustomTreeView.EventBeforeCollapse, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventBeforeCollapse, value);
            }
        }
        /// <summary>当某一节点在树视图控件中展开前发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewCancelEventHandler BeforeExpand {
            add {
                base.Events.AddHandler(GCustomTreeView.EventBeforeExpand, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventBeforeExpand, value);
            }
        }
        /// <summary>在树视图控件中选择节点之前发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewCancelEventHandler BeforeSelect {
            add {
                base.Events.AddHandler(GCustomTreeView.EventBeforeSelect, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventBeforeSelect, value);
            }
        }
        /// <summary>当某一节点在树视图控件中折叠后发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewEventHandler AfterCollapse {
            add {
                base.Events.AddHandler(GCustomTreeView.EventAfterCollapse, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventAfterCollapse, value);
            }
        }
        /// <summary>在某一节点于树视图控件中展开之后发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewEventHandler AfterExpand {
            add {
                base.Events.AddHandler(GCustomTreeView.EventAfterExpand, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventAfterExpand, value);
            }
        }
        /// <summary>在 TreeView 控件中选择节点之后发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeViewEventHandler AfterSelect {
            add {
                base.Events.AddHandler(GCustomTreeView.EventAfterSelect, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventAfterSelect, value);
            }
        }
        /// <summary>在鼠标指针暂停于某一节点上时发生。</summary>
        [Category("Action")]
        public event GCustomTreeNodeMouseHoverEventHandler NodeMouseHover {
            add {
                base.Events.AddHandler(GCustomTreeView.EventNodeMouseHover, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventNodeMouseHover, value);
            }
        }
        /// <summary>在用户单击由 TreeView 控件所提供的区域中的 GCustomTreeNode 之后发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeNodeMouseClickEventHandler NodeMouseClick {
            add {
                base.Events.AddHandler(GCustomTreeView.EventNodeMouseClick, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventNodeMouseClick, value);
            }
        }
        /// <summary>在用户双击由 TreeView 控件所提供的区域中的 GCustomTreeNode 之后发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeNodeMouseClickEventHandler NodeMouseDoubleClick {
            add {
                base.Events.AddHandler(GCustomTreeView.EventNodeMouseDoubleClick, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventNodeMouseDoubleClick, value);
            }
        }
        /// <summary>当用户开始编辑某一文本标签并开始生成事件时发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeNodeLabelEditEventHandler BeforeLabelEdit {
            add {
                base.Events.AddHandler(GCustomTreeView.EventBeforeEdit, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventBeforeEdit, value);
            }
        }
        /// <summary>当用户完成树视图节点的文本标签的编辑时发生。</summary>
        [Category("Behavior")]
        public event GCustomTreeNodeLabelEditEventHandler AfterLabelEdit {
            add {
                base.Events.AddHandler(GCustomTreeView.EventAfterEdit, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventAfterEdit, value);
            }
        }
        /// <summary>当用户开始拖动树视图节点时发生。</summary>
        [Category("Action")]
        public event ItemDragEventHandler ItemDrag {
            add {
                base.Events.AddHandler(GCustomTreeView.EventItemDrag, value);
            }
            remove {
                base.Events.RemoveHandler(GCustomTreeView.EventItemDrag, value);
            }
        }
        /// <summary>
        /// Creates one identity object per event and one property-store key per stored value; these
        /// must exist before any instance uses Events or Properties.
        /// </summary>
        static GCustomTreeView()
        {
            GCustomTreeView.EventDrawNode = new object();
            GCustomTreeView.EventBeforeCheck = new object();
            GCustomTreeView.EventAfterCheck = new object();
            GCustomTreeView.EventSelectedNodeChanged = new object();
            GCustomTreeView.EventHotlightNodeChanged = new object();
            GCustomTreeView.EventBeforeCollapse = new object();
            GCustomTreeView.EventBeforeExpand = new object();
            GCustomTreeView.EventBeforeSelect = new object();
            GCustomTreeView.EventAfterCollapse = new object();
            GCustomTreeView.EventAfterExpand = new object();
            GCustomTreeView.EventAfterSelect = new object();
            GCustomTreeView.EventNodeMouseHover = new object();
            GCustomTreeView.EventNodeMouseClick = new object();
            GCustomTreeView.EventNodeMouseDoubleClick = new object();
            GCustomTreeView.EventBeforeEdit = new object();
            GCustomTreeView.EventAfterEdit = new object();
            GCustomTreeView.EventItemDrag = new object();
            GCustomTreeView.KeyHighlightForeColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyHighlightBackColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyHighlightNoFocusForeColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyHighlightNoFocusBackColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyHotlightForeColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyHotlightBackColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyInsertMarkColor = GPropertyStore.CreateKey();
            GCustomTreeView.KeyEditTimer = GPropertyStore.CreateKey();
        }
        /// <summary>初始化 GCustomTreeView 类的一个新实例。</summary>
        public GCustomTreeView()
        {
            // The -1 values select the automatic indent and item height and mark the width cache
            // stale.
            this.indent = -1;
            this.lineColor = SystemColors.Control;
            this.checkBoxSpacing = 4;
            this.iconSpacing = 3;
            this.pathSeparator = "\\";
            this.selectionMode = SelectionMode.One;
            this.itemHeight = -1;
            this.maxWidth = -1;
            // The background skin helper reports changes to OnLoadSkin, which copies its render
            // extension into the control.
            this.skinHelper = new GSmartSkinHelper(this, "");
            this.skinHelper.SkinChanged += new EventHandler(this.OnLoadSkin);
            this.checkBoxSkin = new GSmartSkinHelper(this, "CheckBox");
            this.plusMinusSkin = new GSmartSkinHelper(this, string.Empty);
            // The root must exist before CreateNodeCollection runs, because the default
            // implementation returns the root's own collection; the result is stored both as Nodes
            // and as the root's child list. Because this virtual call is made from the
            // constructor, an override runs before its own class's constructor body.
            this.rootNode = new GCustomTreeNode(this);
            this.rootNode.nodes = (this.nodes = this.CreateNodeCollection());
            // The root is expanded so its children count as visible rows.
            this.rootNode.IsExpanded = true;
            this.SetStyle(ControlStyles.Selectable, true);
            // The defaults match the DefaultValue attributes; TopNodeDirty and ShownIndexDirty
            // start set, so the first TopNode read numbers the rows and finds the top node.
            this.SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles.ShowLines | GCustomTreeView.GCustomTreeViewStyles.ShowPlusMinus | GCustomTreeView.GCustomTreeViewStyles.ShowRootLines | GCustomTreeView.GCustomTreeViewStyles.CheckOnClick | GCustomTreeView.GCustomTreeViewStyles.HorizontalScrollbar | GCustomTreeView.GCustomTreeViewStyles.HideSelection | GCustomTreeView.GCustomTreeViewStyles.TopNodeDirty | GCustomTreeView.GCustomTreeViewStyles.ShownIndexDirty | GCustomTreeView.GCustomTreeViewStyles.ShowNodeToolTips | GCustomTreeView.GCustomTreeViewStyles.LineScroll, true);
            base.TabStop = true;
            base.Pressable = true;
            this.HandleMessage = true;
            // With VirtualScroll on, positions are handled in content coordinates: hit tests add
            // AutoScrollPosition to incoming points and row tops include AutoScrollPosition.Y.
            this.VirtualScroll = true;
        }
        /// <summary>添加一个控件到子控件集合。 </summary>
        protected override void OnGControlAdded(GControlEventArgs e)
        {
            // A node added as a child control is linked into the tree through OnAddNode; other
            // controls get only the base behaviour.
            base.OnGControlAdded(e);
            GCustomTreeNode node = e.Control as GCustomTreeNode;
            if (node != null) {
                this.OnAddNode(node);
            }
        }
        /// <summary>移除一个已存在的子控件集合 </summary>
        protected override void OnGControlRemoved(GControlEventArgs e)
        {
            base.OnGControlRemoved(e);
            GCustomTreeNode node = e.Control as GCustomTreeNode;
            if (node != null) {
                this.OnRemoveNode(node);
            }
        }
        /// <summary>在树视图中添加一个节点 </summary>
        /// <param name="node">GCustomTreeNode 被添加到本节点</param>
        protected virtual void OnAddNode(GCustomTreeNode node)
        {
            // A node with no control parent is added to GControls, and its existing children are
            // registered the same way, depth first. A node that already has a control parent but
            // no parent node is a top-level node and is added to Nodes. A node with both parents
            // needs nothing here.
            if (node.parent == null) {
                base.GControls.Add(node);
                if (node.HasChildrenCore) {
                    foreach (GCustomTreeNode child in node.nodes) {
                        this.OnAddNode(child);
                    }
                    return;
                }
            } else {
                if (node.parentNode == null) {
                    this.nodes.Add(node);
                }
            }
        }
        /// <summary>
        /// Internal entry points so node and collection code can reach the protected virtual add
        /// and remove hooks.
        /// </summary>
        internal void DoAddNode(GCustomTreeNode node)
        {
            this.OnAddNode(node);
        }
        internal void DoRemoveNode(GCustomTreeNode node)
        {
            this.OnRemoveNode(node);
        }
        /// <summary>从树视图中删除一个节点</summary>
        /// <param name="node">GCustomTreeNode 从本 GCustomTreeNodeCollection 中删除</param>
        protected virtual void OnRemoveNode(GCustomTreeNode node)
        {
            // References to the node are cleared before it leaves: the insert mark is removed, a
            // running edit is ended with true, and the hot, selected, pressed and anchor fields
            // are nulled without raising events. The top node is only marked stale and rebuilt on
            // its next read.
            if (node == this.insertMarkNode) {
                this.SetInsertMark(null, this.InsertMarkPos);
            }
            if (node == this.editNode) {
                node.EndEdit(true);
                this.editNode = null;
            }
            if (node == this.hotLightNode) {
                this.hotLightNode = null;
            }
            if (node == this.topNode) {
                this.TopNodeDirty = true;
            }
            if (node == this.selectedNode) {
                this.selectedNode = null;
            }
            if (node == this.pressedNode) {
                this.pressedNode = null;
            }
            if (node == this.extendStartNode) {
                this.extendStartNode = null;
            }
            // Removal from GControls happens only for a node that still has a control parent; the
            // TreeView link is cut in every case.
            if (node.parent != null) {
                base.GControls.Remove(node);
            }
            node.TreeView = null;
        }
        protected override void Dispose(bool disposing)
        {
            // Disposing is set and the label-edit timer stopped first; the background and check
            // box skin helpers are disposed on both paths, while the node collection and the node
            // references are released only when disposing is true.
            this.Disposing = true;
            this.KillEditTimer();
            this.skinHelper.Dispose();
            this.checkBoxSkin.Dispose();
            if (disposing) {
                if (this.nodes != null) {
                    this.nodes.Dispose();
                }
                this.selectedNode = null;
                this.topNode = null;
                this.hotLightNode = null;
                this.pressedNode = null;
                this.editNode = null;
                this.insertMarkNode = null;
                this.extendStartNode = null;
            }
            base.Dispose(disposing);
        }
        /// <summary>创建树视图的节点集合。</summary>
        protected virtual GCustomTreeNodeCollection CreateNodeCollection()
        {
            // Called once from the constructor after rootNode exists; the default hands back the
            // root's own child collection.
            return this.rootNode.Nodes;
        }
        /// <summary>
        /// Passes a node's plus/minus painting request to the plus/minus skin helper, which
        /// resolves the part and state.
        /// </summary>
        internal SkinItemState LoadPlusMinusSkin(int partIndex, bool isEnabled, bool isHot, bool isPressed)
        {
            return this.plusMinusSkin.LoadSkinState(partIndex, isEnabled, isHot, isPressed);
        }
        private void OnLoadSkin(object sender, EventArgs e)
        {
            // Handler for the background skin helper's SkinChanged; it takes the render extension
            // from part 0 of the new skin.
            base.RenderExtension = this.skinHelper.GetRenderExtension(0);
        }
        /// <summary>当控件要设置新标记时调用此方法</summary>
        public virtual void OnSkinChanged()
        {
            // Zeroes the cached glyph sizes and the width cache, empties all three skin caches,
            // then recomputes the extent, since glyph and item sizes can differ under the new
            // skin.
            this.checkBoxWidth = 0;
            this.checkBoxHeight = 0;
            this.plusMinusWidth = 0;
            this.plusMinusHeight = 0;
            this.maxWidth = -1;
            this.skinHelper.ClearCache();
            this.checkBoxSkin.ClearCache();
            this.plusMinusSkin.ClearCache();
            this.UpdateExtent();
            this.Invalidate();
        }
        protected override void OnThemeChanged(EventArgs e)
        {
            // A theme change can change visual-style glyph sizes, so only the glyph caches are
            // zeroed; they are measured again on next read.
            this.checkBoxWidth = 0;
            this.checkBoxHeight = 0;
            this.plusMinusWidth = 0;
            this.plusMinusHeight = 0;
            base.OnThemeChanged(e);
        }
        /// <summary>获取是否为指定点的控件</summary>
        public override GControl GetControlAtPoint(Point pt)
        {
            // Point lookups on this control resolve to node rows rather than other child controls;
            // null when no row contains the point.
            return this.GetNodeAt(pt);
        }
        private bool GetTreeStyle(GCustomTreeView.GCustomTreeViewStyles flag)
        {
            // True only when every bit of flag is set, so a combined flag needs all of its parts;
            // SetTreeStyle sets or clears all bits of flag together.
            return (this.treeStyles & flag) == flag;
        }
        private void SetTreeStyle(GCustomTreeView.GCustomTreeViewStyles flag, bool value)
        {
            this.treeStyles = ((!value) ? (this.treeStyles & ~flag) : (this.treeStyles | flag));
        }
        /// <summary>
        /// Designer reset and serialize pairs: -1 is the automatic value, so a reset stores it and
        /// it is left out of serialization.
        /// </summary>
        private void ResetIndent()
        {
            this.indent = -1;
        }
        private void ResetItemHeight()
        {
            this.itemHeight = -1;
        }
        private bool ShouldSerializeIndent()
        {
            return this.indent != -1;
        }
        private bool ShouldSerializeItemHeight()
        {
            return this.itemHeight != -1;
        }
        /// <summary>
        /// Colours are serialized only when a non-empty value is stored; the defaults are computed
        /// in the getters and are not written.
        /// </summary>
        private bool ShouldSerializeHighlightForeColor()
        {
            return !this.Properties.GetColor(GCustomTreeView.KeyHighlightForeColor).IsEmpty;
        }
        private bool ShouldSerializeHighlightBackColor()
        {
            return !this.Properties.GetColor(GCustomTreeView.KeyHighlightBackColor).IsEmpty;
        }
        private bool ShouldSerializeHighlightNoFocusForeColor()
        {
            return !this.Properties.GetColor(GCustomTreeView.KeyHighlightNoFocusForeColor).IsEmpty;
        }
        private bool ShouldSerializeHighlightNoFocusBackColor()
        {
            return !this.Properties.GetColor(GCustomTreeView.KeyHighlightNoFocusBackColor).IsEmpty;
        }
        private bool ShouldSerializeHotlightForeColor()
        {
            return !this.Properties.GetColor(GCustomTreeView.KeyHotlightForeColor).IsEmpty;
        }
        private bool ShouldSerializeHotlightBackColor()
        {
            return !this.Properties.GetColor(GCustomTreeView.KeyHotlightBackColor).IsEmpty;
        }
        /// <summary>
        /// Disposed handler of the image list: drops the reference and repaints, leaving indent and
        /// extent as they were; the state image list has its own handler that does the same.
        /// </summary>
        private void DetachImageList(object sender, EventArgs e)
        {
            this.imageList = null;
            this.Invalidate();
        }
        private void DetachStateImageList(object sender, EventArgs e)
        {
            this.stateImageList = null;
            this.Invalidate();
        }
        /// <summary>
        /// The only field changed directly is indent: it is widened to the image width plus
        /// iconSpacing, so with 16-pixel images and spacing 3 it becomes at least 19, and an
        /// automatic -1 indent becomes an explicit 19. Row height stays automatic through
        /// ActualItemHeight, and the width cache and extent are refreshed to pick up the new sizes.
        /// </summary>
        private void AutoSetItemHeight()
        {
            if (this.imageList != null && this.indent < this.imageList.ImageSize.Width + this.iconSpacing) {
                this.indent = (short)(this.imageList.ImageSize.Width + this.iconSpacing);
            }
            this.maxWidth = -1;
            this.UpdateExtent();
        }
        /// <summary>展开树视图控件中的所有节点。</summary>
        public void ExpandAll()
        {
            this.rootNode.ExpandAll();
        }
        /// <summary>折叠树视图控件中的所有节点。</summary>
        public void CollapseAll()
        {
            this.rootNode.CollapseAll();
        }
        /// <summary>
        /// Does nothing unless CheckBoxSelectMode is on; then it walks every node with NextAnyNode,
        /// collapsed branches included, and assigns Checked from IsSelectedInternal.
        /// </summary>
        private void ResetItemsCheckBoxSelect()
        {
            if (!this.CheckBoxSelectMode) {
                return;
            }
            GCustomTreeNode node = this.FirstNode;
            while (node != null) {
                node.Checked = node.IsSelectedInternal;
                node = node.NextAnyNode;
            }
        }
        /// <summary>
        /// Single-selection modes clear through the SelectedNode setter, which raises its own
        /// events, and the second test sends any other mode value the same way.
        /// raiseSelectionChanged lets keyboard navigation clear silently and raise one event itself
        /// later.
        /// </summary>
        protected void InnerClearSelected(bool raiseSelectionChanged)
        {
            if (this.SelectionMode == SelectionMode.One || this.SelectionMode == SelectionMode.None) {
                this.SelectedNode = null;
                return;
            }
            if (this.SelectionMode != SelectionMode.MultiSimple && this.SelectionMode != SelectionMode.MultiExtended) {
                this.SelectedNode = null;
                return;
            }
            // Layout is suspended for the batch and resumed with false, so no extent recomputation
            // follows; clearing selection flags does not change sizes.
            this.BeginUpdate();
            try {
                bool changed = false;
                // Multi-select: the current node is dropped first without events, then each
                // selected node is cleared; SelectedNodeChanged fires once at the end, and
                // only if something changed.
                this.ChangeSelectedNode(null, TreeViewAction.Unknown, false, false, false);
                GCustomTreeNode node = this.FirstNode;
                while (node != null) {
                    if (node.IsSelectedInternal) {
                        changed = true;
                        node.IsSelectedInternal = false;
                    }
                    // Every node is walked, collapsed branches included, so no hidden node keeps
                    // its selection.
                    node = node.NextAnyNode;
                }
                if (raiseSelectionChanged && changed) {
                    this.OnSelectedNodeChanged(EventArgs.Empty);
                }
            } finally {
                this.EndUpdate(false);
            }
        }
        /// <summary>
        /// Public form that raises SelectedNodeChanged once when anything was cleared.
        /// </summary>
        public void ClearSelected()
        {
            this.InnerClearSelected(true);
        }
        /// <summary>
        /// Does nothing outside the multi-selection modes. Only visible, selectable rows are
        /// flagged, by writing IsSelectedInternal directly, so BeforeSelect and AfterSelect are not
        /// raised and cannot cancel; SelectedNodeChanged is raised once if anything changed, and
        /// the focused node stays as it was.
        /// </summary>
        public void SelectAll()
        {
            if (!this.IsMultiSelectionMode) {
                return;
            }
            this.BeginUpdate();
            try {
                GCustomTreeNode node = this.FirstVisibleNode;
                bool changed = false;
                while (node != null) {
                    if (!node.IsSelectedInternal && node.Selectable) {
                        changed = true;
                        node.IsSelectedInternal = true;
                    }
                    node = node.NextVisibleNode;
                }
                if (changed) {
                    this.OnSelectedNodeChanged(EventArgs.Empty);
                }
            } finally {
                this.EndUpdate(false);
            }
        }
        /// <summary>
        /// The guards require check boxes and CheckOnClick on the view, and an enabled node whose
        /// CheckBoxEnabled and CheckOnClick are both true. Then unchecked goes to checked, checked
        /// goes to unchecked or, with CheckBoxThreeState, to indeterminate, and indeterminate goes
        /// back to unchecked.
        /// </summary>
        private void ToggleCheckState(GCustomTreeNode node, TreeViewAction action)
        {
            if (node == null || !this.CheckBoxes || !this.CheckOnClick || !node.Enabled || !node.CheckBoxEnabled || !node.CheckOnClick) {
                return;
            }
            CheckState checkState = node.CheckState;
            CheckState newState;
            switch (checkState) {
                case CheckState.Unchecked:
                    newState = CheckState.Checked;
                    break;
                case CheckState.Checked:
                    if (!this.CheckBoxThreeState) {
                        newState = CheckState.Unchecked;
                    } else {
                        newState = CheckState.Indeterminate;
                    }
                    break;
                default:
                    newState = CheckState.Unchecked;
                    break;
            }
            this.ToggleCheckState(node, action, newState);
        }
        /// <summary>
        /// A BeforeCheck handler can cancel; otherwise the state is written through
        /// CheckStateInternal and AfterCheck is raised with arguments that carry only the node, not
        /// the action.
        /// </summary>
        internal void ToggleCheckState(GCustomTreeNode node, TreeViewAction action, CheckState newState)
        {
            bool cancel = false;
            GCustomTreeViewCancelEventArgs e = new GCustomTreeViewCancelEventArgs(node, cancel, action);
            this.OnBeforeCheck(e);
            if (!e.Cancel) {
                node.CheckStateInternal = newState;
                GCustomTreeViewEventArgs afterCheckArgs = new GCustomTreeViewEventArgs(node);
                this.OnAfterCheck(afterCheckArgs);
            }
        }
        /// <summary>
        /// Renumbers all visible rows only when flagged, then clears the flag.
        /// </summary>
        internal void UpdateShownIndex()
        {
            if (this.ShownIndexDirty) {
                this.UpdateShownIndex(null);
                this.ShownIndexDirty = false;
            }
        }
        /// <summary>
        /// Numbers visible rows 1, 2, 3 and so on in display order. A null or root start restarts
        /// at the first visible node with 1; any other start continues from its own stored index,
        /// so it must already be numbered. Returns the last index assigned, 3 for three visible
        /// rows, or -1 when there are no visible rows or the start index is 0 or less.
        /// </summary>
        internal int UpdateShownIndex(GCustomTreeNode node)
        {
            if (node == null || node == this.rootNode) {
                node = this.rootNode.FirstVisibleNode;
                if (node != null) {
                    node.shownIndex = 1;
                } else {
                    return -1;
                }
            }
            int currentIndex = node.shownIndex;
            if (currentIndex <= 0) {
                return -1;
            }
            while ((node = node.NextVisibleNode) != null) {
                node.shownIndex = ++currentIndex;
            }
            return currentIndex;
        }
        /// <summary>
        /// Renumbers a parent's visible descendants: the first child gets the parent's index plus
        /// one and each later visible row counts up, stopping at the parent's next node, or running
        /// to the end of the visible list when there is none. A parent at 4 with three visible
        /// children gives 5, 6 and 7. Nothing happens when the parent has no visible child or that
        /// child was never numbered.
        /// </summary>
        internal void UpdateChildsShownIndex(GCustomTreeNode parentNode)
        {
            GCustomTreeNode child = parentNode.FirstVisibleNode;
            GCustomTreeNode nextNode = parentNode.NextNode;
            if (child == null) {
                return;
            }
            if (child.shownIndex <= 0) {
                return;
            }
            int childIndex = child.shownIndex = parentNode.shownIndex + 1;
            // If the current top node's index lies in the renumbered range it is marked stale; the
            // range end is the next node's index as it stood before renumbering.
            if (this.topNode != null && !this.TopNodeDirty) {
                int endIndex;
                if (nextNode != null) {
                    endIndex = nextNode.shownIndex;
                } else {
                    endIndex = int.MaxValue;
                }
                if (this.topNode.shownIndex >= childIndex && this.topNode.shownIndex <= endIndex) {
                    this.TopNodeDirty = true;
                }
            }
            if (nextNode == null) {
                while ((child = child.NextVisibleNode) != null) {
                    childIndex++;
                    child.shownIndex = childIndex;
                }
                return;
            }
            while ((child = child.NextVisibleNode) != null) {
                if (child == nextNode) {
                    return;
                }
                childIndex++;
                child.shownIndex = childIndex;
            }
        }
        /// <summary>
        /// Full rebuild from the first visible row with topNodePos reset to 0; with no visible rows
        /// the state is cleared and marked current.
        /// </summary>
        private void UpdateTopNode()
        {
            this.topNode = null;
            this.topNodePos = 0;
            this.topNodeOffset = 0;
            GCustomTreeNode firstVisibleNode = this.FirstVisibleNode;
            if (firstVisibleNode != null) {
                this.UpdateTopNode(firstVisibleNode, 0);
            } else {
                this.topNodeOffset = 0;
                this.TopNodeDirty = false;
            }
        }
        /// <summary>
        /// Forward search from startNode; dy is not read. In Fixed mode the target row comes from
        /// the scroll position: with rows of 16 and AutoScrollPosition.Y of 50, (50 - 17) / 16 = 2,
        /// so the top node is shown index 3 and topNodeOffset is padding top minus 50 plus 32, 18
        /// pixels above the padding. With Y at most the row height the top node is row 1. If the
        /// walk does not reach the target index, the state is cleared.
        /// </summary>
        private void UpdateTopNode(GCustomTreeNode startNode, int dy)
        {
            this.UpdateShownIndex();
            Rectangle paddingClientRectangle = this.PaddingClientRectangle;
            Rectangle clientRectangle = this.ClientRectangle;
            Point autoScrollPosition = this.AutoScrollPosition;
            GCustomTreeNode node = startNode;
            if (this.sizeMode == TreeViewSizeMode.Fixed) {
                int rowHeight = this.ItemHeight;
                int targetIndex = 0;
                if (autoScrollPosition.Y > rowHeight) {
                    targetIndex = (autoScrollPosition.Y - rowHeight - 1) / rowHeight;
                }
                this.topNodeOffset = (short)(paddingClientRectangle.Top - autoScrollPosition.Y + targetIndex * rowHeight);
                targetIndex++;
                // Indexes are counted up from the start node's stored index, so startNode must be
                // numbered and at or above the target row.
                int index = node.shownIndex;
                while (node != null) {
                    if (index == targetIndex) {
                        this.topNode = node;
                        this.TopNodeDirty = false;
                        return;
                    }
                    index++;
                    node = node.NextVisibleNode;
                }
            } else {
                // Variable mode adds node heights starting at topNodePos, so startNode must be the
                // node at that position. The first node whose bottom reaches the scroll position
                // becomes the top: heights 20, 30 and 25 from position 0 with Y 45 pick the second
                // node, at position 20 and offset padding top minus 25.
                int index = node.shownIndex;
                int nodePos = this.topNodePos;
                while (node != null) {
                    int height = node.Height;
                    if (nodePos + height >= autoScrollPosition.Y) {
                        this.topNode = node;
                        this.TopNodeDirty = false;
                        this.topNodePos = nodePos;
                        this.topNodeOffset = (short)(paddingClientRectangle.Top - autoScrollPosition.Y + nodePos);
                        return;
                    }
                    nodePos += height;
                    index++;
                    node = node.NextVisibleNode;
                }
            }
            this.topNode = null;
            this.topNodeOffset = 0;
            this.topNodePos = 0;
            this.TopNodeDirty = false;
        }
        /// <summary>
        /// Backward counterpart used when scrolling up, starting from the current top node. Fixed
        /// mode computes the same target index as the forward search and walks PrevVisibleNode down
        /// to it.
        /// </summary>
        private void UpdateTopNodeBackward(GCustomTreeNode startNode, int dy)
        {
            Rectangle paddingClientRectangle = this.PaddingClientRectangle;
            Rectangle clientRectangle = this.ClientRectangle;
            Point autoScrollPosition = this.AutoScrollPosition;
            GCustomTreeNode node = startNode;
            if (this.sizeMode == TreeViewSizeMode.Fixed) {
                int rowHeight = this.ItemHeight;
                int targetIndex = 0;
                if (autoScrollPosition.Y > rowHeight) {
                    targetIndex = (autoScrollPosition.Y - rowHeight - 1) / rowHeight;
                }
                this.topNodeOffset = (short)(paddingClientRectangle.Top - autoScrollPosition.Y + targetIndex * rowHeight);
                targetIndex++;
                int index = node.shownIndex;
                while (node != null) {
                    if (index == targetIndex) {
                        this.topNode = node;
                        this.TopNodeDirty = false;
                        return;
                    }
                    index--;
                    node = node.PrevVisibleNode;
                }
            } else {
                // Variable mode steps to previous rows while the current top's position is not
                // above the scroll position, moving topNodePos up by each previous row's height. A
                // top at 50 with previous heights 30 and 20, scrolled from Y 50 to 35, moves to
                // the row at 20 and stops. If the first step already stops, the top stays and
                // topNodeOffset is shifted by -dy, so dy -5 moves the row 5 pixels down. This
                // branch leaves only through its returns.
                int startPos = this.topNodePos;
                int topShownIndex = node.shownIndex;
                int index = topShownIndex;
                int nodePos = startPos;
                while (node != null) {
                    node = node.PrevVisibleNode;
                    if (node == null) {
                        if (index == topShownIndex) {
                            this.topNodeOffset = (short)(this.topNodeOffset - dy);
                        }
                        return;
                    }
                    int height = node.Height;
                    if (nodePos < autoScrollPosition.Y) {
                        if (index == topShownIndex) {
                            this.topNodeOffset = (short)(this.topNodeOffset - dy);
                        }
                        return;
                    }
                    this.topNode = node;
                    this.TopNodeDirty = false;
                    this.topNodePos = nodePos - height;
                    this.topNodeOffset = (short)(paddingClientRectangle.Top - autoScrollPosition.Y + nodePos - height);
                    nodePos -= height;
                    index--;
                }
            }
            this.topNode = null;
            this.topNodeOffset = 0;
            this.topNodePos = 0;
            this.TopNodeDirty = false;
        }
        /// <summary>获取树视图控件上指定位置处的节点。</summary>
        /// <returns>GCustomTreeNode，它表示树视图控件中的指定位置。</returns>
        /// <param name="pt">要处理的 Point。可以使用 MousePosition 属性获取鼠标当前所在的点。</param>
        public GCustomTreeNode GetNodeAt(Point pt)
        {
            Rectangle clientRectangle = this.ClientRectangle;
            int bottom = clientRectangle.Bottom;
            if (this.VirtualScroll) {
                Point autoScrollPosition = this.AutoScrollPosition;
                pt.Offset(autoScrollPosition.X, autoScrollPosition.Y);
                bottom += autoScrollPosition.Y;
            }
            Rectangle rowBounds = this.TopNodeBounds;
            int height = this.ItemHeight;
            for (GCustomTreeNode node = this.TopNode; node != null; node = node.NextVisibleNode) {
                if (rowBounds.Top > bottom) {
                    break;
                }
                if (this.sizeMode != TreeViewSizeMode.Fixed) {
                    rowBounds.Height = node.Height;
                }
                if (rowBounds.Contains(pt)) {
                    return node;
                }
                if (this.sizeMode == TreeViewSizeMode.Fixed) {
                    rowBounds.Y += height;
                } else {
                    rowBounds.Y += node.Height;
                }
            }
            return null;
        }
        /// <summary>获取树视图控件上指定位置处的节点。</summary>
        /// <returns>GCustomTreeNode，它表示树视图控件中的指定位置。</returns>
        /// <param name="x">X 坐标。</param>
        /// <param name="y">Y 坐标。</param>
        public GCustomTreeNode GetNodeAt(int x, int y)
        {
            return this.GetNodeAt(new Point(x, y));
        }
        /// <summary>返回有关树视图控件中的指定的坐标处是什么部分的信息。</summary>
        /// <returns>GCustomTreeViewHitTestInfo 它包含关于特定位置的信息。</returns>
        /// <param name="pt">一个 Point，它指定要命中测试的右上角位置。</param>
        public GCustomTreeViewHitTestInfo HitTest(Point pt)
        {
            GCustomTreeNode nodeAt = this.GetNodeAt(pt);
            TreeViewHitTestLocations treeViewHitTestLocations = TreeViewHitTestLocations.None;
            if (nodeAt != null) {
                // The point is moved into content coordinates here again because GetNodeAt shifted
                // only its own copy of the Point value.
                if (this.VirtualScroll) {
                    Point autoScrollPosition = this.AutoScrollPosition;
                    pt.Offset(autoScrollPosition.X, autoScrollPosition.Y);
                }
                Rectangle itemBounds = nodeAt.GetItemBounds(this);
                Rectangle plusMinusRect;
                Rectangle stateRect;
                Rectangle iconRect;
                Rectangle textRect;
                Rectangle itemRect;
                nodeAt.CalcItemRects(this, itemBounds, out plusMinusRect, out stateRect, out iconRect, out textRect, out itemRect);
                if (plusMinusRect.Contains(pt)) {
                    treeViewHitTestLocations = TreeViewHitTestLocations.PlusMinus;
                } else {
                    if (iconRect.Contains(pt)) {
                        treeViewHitTestLocations = TreeViewHitTestLocations.Image;
                    } else {
                        if (stateRect.Contains(pt)) {
                            treeViewHitTestLocations = TreeViewHitTestLocations.StateImage;
                        } else {
                            if (textRect.Contains(pt)) {
                                treeViewHitTestLocations = TreeViewHitTestLocations.Label;
                            } else {
                                if (pt.X < textRect.Left) {
                                    treeViewHitTestLocations = TreeViewHitTestLocations.Indent;
                                } else {
                                    if (pt.X > textRect.Right) {
                                        treeViewHitTestLocations = TreeViewHitTestLocations.RightOfLabel;
                                    }
                                }
                            }
                        }
                    }
                }
            } else {
                Rectangle paddingClientRectangle = this.PaddingClientRectangle;
                if (pt.Y < paddingClientRectangle.Top) {
                    treeViewHitTestLocations |= TreeViewHitTestLocations.AboveClientArea;
                } else {
                    if (pt.Y > paddingClientRectangle.Bottom) {
                        treeViewHitTestLocations |= TreeViewHitTestLocations.BelowClientArea;
                    }
                }
                if (pt.X < paddingClientRectangle.Left) {
                    treeViewHitTestLocations |= TreeViewHitTestLocations.LeftOfClientArea;
                } else {
                    if (pt.X > paddingClientRectangle.Right) {
                        treeViewHitTestLocations |= TreeViewHitTestLocations.RightOfClientArea;
                    }
                }
            }
            // The node found is returned together with the hit location flags.
            return new GCustomTreeViewHitTestInfo(nodeAt, treeViewHitTestLocations);
        }
        /// <summary>返回有关树视图控件中的指定的坐标处是什么部分的信息。</summary>
        /// <returns>GCustomTreeViewHitTestInfo 它包含关于特定位置的信息。</returns>
        /// <param name="x">要计算的右上角点的 x 坐标。</param>
        /// <param name="y">要计算的右上角点的 Y 坐标。</param>
        public GCustomTreeViewHitTestInfo HitTest(int x, int y)
        {
            return this.HitTest(new Point(x, y));
        }
        /// <summary>设置一个插入节点之前或之后的标记。</summary>
        /// <param name="node">用于插入标记的节点。</param>
        /// <param name="after">如果 true 则在标记前显示，否则在其后显示。</param>
        public void SetInsertMark(GCustomTreeNode node, bool after)
        {
            GCustomTreeViewInsertMarkPos insertPos = GCustomTreeViewInsertMarkPos.Before;
            if (after) {
                insertPos = GCustomTreeViewInsertMarkPos.After;
            }
            this.SetInsertMark(node, insertPos);
        }
        /// <summary>设置一个插入节点之前或之后的标记。</summary>
        /// <param name="node">用于插入标记的节点。.</param>
        /// <param name="insertPos">GCustomTreeViewInsertMarkPos 标记的位置。</param>
        public void SetInsertMark(GCustomTreeNode node, GCustomTreeViewInsertMarkPos insertPos)
        {
            // Repaints only when node or position changes; passing null removes the mark.
            if (node != this.insertMarkNode || insertPos != this.insertMarkPos) {
                this.insertMarkNode = node;
                this.insertMarkPos = insertPos;
                this.Invalidate();
            }
        }
        /// <summary>获取树视图控件中节点的数目。</summary>
        /// <returns>一个 Integer，表示树视图控件中节点的数目。</returns>
        /// <param name="includeSubTrees">是否包含 GCustomTreeView 控件中的节点的子控件。true 计算所有的子节点。否则为 false。</param>
        public int GetNodeCount(bool includeSubTrees)
        {
            return this.rootNode.GetNodeCount(includeSubTrees);
        }
        /// <summary>
        /// In Fixed mode the vertical small change is set to one row height, so one scroll arrow
        /// step moves one row.
        /// </summary>
        protected override void SyncScrollBars(bool autoScroll)
        {
            base.SyncScrollBars(autoScroll);
            if (this.VerticalScroll != null && this.SizeMode == TreeViewSizeMode.Fixed) {
                this.VerticalScroll.SmallChange = this.ItemHeight;
            }
        }
        internal void InvokeUpdateExtent()
        {
            this.UpdateExtent();
        }
        /// <summary>
        /// Adjusts the scroll height by whole rows without a full recount; a negative count shrinks
        /// it, so -3 rows of 16 subtract 48. It is skipped while layout is suspended, and
        /// EndUpdate(true) recomputes the whole extent afterwards.
        /// </summary>
        internal void InvokeExpandLineCount(int lineCount)
        {
            if (this.LayoutSuspended || lineCount == 0) {
                return;
            }
            Size autoScrollMinSize = this.AutoScrollMinSize;
            autoScrollMinSize.Height += lineCount * this.ItemHeight;
            this.AutoScrollMinSize = autoScrollMinSize;
        }
        /// <summary>
        /// Pixel version of the same adjustment, with the same suspension rule.
        /// </summary>
        internal void InvokeExpandSize(int size)
        {
            if (this.LayoutSuspended || size == 0) {
                return;
            }
            Size autoScrollMinSize = this.AutoScrollMinSize;
            autoScrollMinSize.Height += size;
            this.AutoScrollMinSize = autoScrollMinSize;
        }
        /// <summary>
        /// Computes, without applying, the scroll size: height is the collection's VisSize, not
        /// below 0; width is 0 without a horizontal scroll bar, the fixed HorizontalExtent when
        /// set, and otherwise the cached or freshly measured widest item, where 0 or less counts as
        /// 0. forceRecalc clears the cache and is passed on so nodes measure again. The top node is
        /// marked stale on entry.
        /// </summary>
        protected virtual Size CalcExtent(bool forceRecalc)
        {
            this.TopNodeDirty = true;
            if (this.nodes == null) {
                return Size.Empty;
            }
            int height = Math.Max(0, this.nodes.VisSize);
            int extentWidth = 0;
            if (this.HorizontalScrollbar) {
                extentWidth = this.horizontalExtent;
                if (extentWidth == 0) {
                    if (forceRecalc) {
                        this.maxWidth = -1;
                    }
                    if (this.maxWidth > -1) {
                        extentWidth = this.maxWidth;
                    } else {
                        this.maxWidth = this.ComputeMaxItemWidth(this.maxWidth, forceRecalc);
                        if (this.maxWidth > 0) {
                            extentWidth = this.maxWidth;
                        } else {
                            extentWidth = 0;
                        }
                    }
                }
            }
            return new Size(extentWidth, height);
        }
        public void UpdateExtent()
        {
            this.UpdateExtent(false);
        }
        /// <summary>
        /// Does nothing while layout is suspended. Otherwise it applies CalcExtent to
        /// AutoScrollMinSize and marks the top node stale again after the assignment, so the next
        /// TopNode read reflects the new range.
        /// </summary>
        public void UpdateExtent(bool recalcHorizontal)
        {
            if (this.LayoutSuspended) {
                return;
            }
            if (recalcHorizontal) {
                this.maxWidth = -1;
            }
            Size autoScrollMinSize = this.CalcExtent(false);
            this.AutoScrollMinSize = autoScrollMinSize;
            this.TopNodeDirty = true;
        }
        /// <summary>
        /// Replaces only the width of AutoScrollMinSize and keeps the current height; MaxItemWidth
        /// may measure here, and a negative result such as the owner-draw -1 is clamped to 0.
        /// </summary>
        internal void UpdateHorizontalExtent()
        {
            if (!this.HorizontalScrollbar || this.LayoutSuspended) {
                return;
            }
            int extentWidth = this.horizontalExtent;
            if (extentWidth == 0) {
                extentWidth = Math.Max(this.MaxItemWidth, 0);
            }
            this.AutoScrollMinSize = new Size(extentWidth, this.AutoScrollMinSize.Height);
        }
        /// <summary>
        /// Measures every visible row with one placement rectangle taken from the top row, changing
        /// only its height in Variable mode, and returns the widest result or oldMax if that is
        /// larger. Collapsed children are not measured; with no visible rows and oldMax -1 the
        /// result is 0.
        /// </summary>
        internal int ComputeMaxItemWidth(int oldMax, bool forceRecalc)
        {
            int widest = 0;
            GCustomTreeNode node = this.FirstVisibleNode;
            Rectangle bounds = this.GetBounds(node);
            while (node != null) {
                if (this.sizeMode != TreeViewSizeMode.Fixed) {
                    bounds.Height = node.Height;
                }
                int maxWidth = node.GetMaxWidth(this, bounds, forceRecalc);
                if (maxWidth > widest) {
                    widest = maxWidth;
                }
                node = node.NextVisibleNode;
            }
            return Math.Max(oldMax, widest);
        }
        /// <summary>
        /// Drops the width cache and refreshes the horizontal extent, which measures again.
        /// </summary>
        internal void RecalcMaxWidth()
        {
            this.maxWidth = -1;
            this.UpdateHorizontalExtent();
        }
        /// <summary>
        /// Incremental width update after an expand or collapse. While layout is suspended, or when
        /// widths are not measured at all, the cache is dropped. On expand the cache grows if the
        /// children are wider; on collapse it is dropped when a collapsing child was as wide as the
        /// cache or wider, because the widest row may be gone: cache 200 and a 200-pixel child give
        /// -1 and a later full measure.
        /// </summary>
        internal void UpdateMaxItemWidthExpandCollapse(GCustomTreeNode node, bool isExpand)
        {
            if (!this.CanUpdate) {
                this.maxWidth = -1;
                return;
            }
            if (!this.HorizontalScrollbar || this.horizontalExtent > 0) {
                this.maxWidth = -1;
                return;
            }
            if (this.maxWidth > -1) {
                int childrenWidth = 0;
                if (node.HasChildrenCore) {
                    childrenWidth = node.Nodes.ComputeMaxItemWidth(0);
                }
                if (!isExpand) {
                    if (childrenWidth >= this.maxWidth) {
                        this.maxWidth = -1;
                    }
                } else {
                    if (childrenWidth > this.maxWidth) {
                        this.maxWidth = childrenWidth;
                    }
                }
            }
            // Runs with either a valid or a stale cache; a stale one is measured by MaxItemWidth
            // inside this call.
            this.UpdateHorizontalExtent();
        }
        /// <summary>
        /// Same idea for one node being added or removed, measured at the top row's placement.
        /// Unlike the expand variant it only adjusts the cache and does not refresh the horizontal
        /// extent.
        /// </summary>
        internal void UpdateMaxItemWidth(GCustomTreeNode node, bool removing)
        {
            if (!this.CanUpdate) {
                this.maxWidth = -1;
                return;
            }
            if (!this.HorizontalScrollbar || this.horizontalExtent > 0) {
                this.maxWidth = -1;
                return;
            }
            if (this.maxWidth > -1) {
                Rectangle topNodeBounds = this.TopNodeBounds;
                if (this.sizeMode != TreeViewSizeMode.Fixed) {
                    topNodeBounds.Height = node.Height;
                }
                int nodeWidth = node.GetMaxWidth(this, topNodeBounds, false);
                if (removing) {
                    if (nodeWidth >= this.maxWidth) {
                        this.maxWidth = -1;
                        return;
                    }
                } else {
                    if (nodeWidth > this.maxWidth) {
                        this.maxWidth = nodeWidth;
                    }
                }
            }
        }
        /// <summary>在树视图节点发生变化之前，标记绘制操作的一个瞬间暂停。</summary>
        public void BeginUpdate()
        {
            this.SuspendLayout();
        }
        /// <summary>在控件更新完成后，恢复绘图。</summary>
        public void EndUpdate()
        {
            this.EndUpdate(true);
        }
        /// <summary>绘图操作的一个即时的恢复正常。</summary>
        /// <param name="updateLayout">restore</param>
        public void EndUpdate(bool updateLayout)
        {
            this.ResumeLayout(updateLayout);
            if (!this.LayoutSuspended && updateLayout) {
                this.UpdateExtent(true);
            }
        }
        /// <summary>
        /// The font feeds automatic row height and text widths, so the indent check and extent
        /// refresh run, and node widths are measured again with forceRecalc.
        /// </summary>
        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            this.AutoSetItemHeight();
            this.maxWidth = -1;
            this.CalcExtent(true);
        }
        /// <summary>
        /// With LineScroll on, snaps a vertical scroll target to a row boundary before it is
        /// applied. The line height is ItemHeight in Fixed mode, or in Variable mode the top node's
        /// height going down and the previous node's going up; no height, a target within the top
        /// padding or a target near the maximum leaves the value unchanged.
        /// </summary>
        protected override void OnScrolling(ScrollEventArgs se)
        {
            base.OnScrolling(se);
            if (!this.LineScroll) {
                return;
            }
            if (se.ScrollOrientation != ScrollOrientation.VerticalScroll) {
                return;
            }
            int lineHeight = 0;
            if (this.SizeMode == TreeViewSizeMode.Fixed) {
                lineHeight = this.ItemHeight;
            } else {
                GCustomTreeNode node = this.TopNode;
                if (node != null) {
                    if (se.NewValue >= se.OldValue) {
                        lineHeight = node.Height;
                    } else {
                        node = node.PrevVisibleNode;
                        if (node != null) {
                            lineHeight = node.Height;
                        }
                    }
                }
            }
            if (lineHeight <= 0) {
                return;
            }
            Rectangle clientRectangle = this.ClientRectangle;
            Padding padding = this.Padding;
            int scrollDelta = se.NewValue - se.OldValue;
            GCustomTreeNode topNode = this.TopNode;
            int topOffset = this.topNodeOffset;
            int newTopOffset = topOffset - scrollDelta;
            if (se.NewValue <= padding.Top) {
                return;
            }
            if (se.NewValue >= this.MaxScrollPosition.Y - padding.Bottom) {
                return;
            }
            // With client top 0, rows of 16 and topNodeOffset -4, OldValue 100 to NewValue 120
            // gives a new offset of -24, which truncates to -16, an adjustment of 8, so the target
            // becomes 112 and the top row lands on the edge. Integer division truncates toward
            // zero, so a small step such as 100 to 110 rounds back to 96.
            se.NewValue = se.NewValue - ((newTopOffset - clientRectangle.Top) / lineHeight * lineHeight - newTopOffset) - clientRectangle.Top;
        }
        /// <summary>
        /// Moves the cached top node incrementally before the base class scrolls: forward from the
        /// current top for a downward change and backward for an upward one, passing the change as
        /// dy. Horizontal scrolling and a zero change leave it alone.
        /// </summary>
        protected override void OnScroll(ScrollEventArgs se)
        {
            if (se.ScrollOrientation == ScrollOrientation.VerticalScroll) {
                int height = se.NewValue - se.OldValue;
                if (height != 0) {
                    GCustomTreeNode topNode = this.TopNode;
                    if (topNode != null) {
                        if (height > 0) {
                            this.UpdateTopNode(topNode, height);
                        } else {
                            this.UpdateTopNodeBackward(topNode, height);
                        }
                    }
                }
            }
            base.OnScroll(se);
        }
        /// <summary>
        /// With a background skin state, content is the control rectangle minus the skin's
        /// destination margins, so a 100 by 80 control with margins of 2 on each side gives (2, 2,
        /// 96, 76). Without one the base rectangle applies.
        /// </summary>
        protected override Rectangle GetBackgroundContentRectangle(IDeviceContext dc)
        {
            SkinItemState skinItemState = this.skinHelper.LoadSkinState(this.Enabled, this.Hot, this.Focused);
            if (skinItemState != null) {
                Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
                rect.X += skinItemState.DestMargins.Left;
                rect.Y += skinItemState.DestMargins.Top;
                rect.Width -= skinItemState.DestMargins.Left + skinItemState.DestMargins.Right;
                rect.Height -= skinItemState.DestMargins.Top + skinItemState.DestMargins.Bottom;
                return rect;
            }
            return base.GetBackgroundContentRectangle(dc);
        }
        /// <summary>
        /// A skin state paints the whole control rectangle in place of the standard border.
        /// </summary>
        protected override void OnPaintBorder(SkinPaintEventArgs e)
        {
            Rectangle rect = new Rectangle(0, 0, this.Width, this.Height);
            SkinItemState skinItemState = this.skinHelper.LoadSkinState(this.Enabled, this.Hot, this.Focused);
            if (skinItemState != null) {
                skinItemState.Draw(e.DC, rect);
                return;
            }
            base.OnPaintBorder(e);
        }
        /// <summary>
        /// Sets NeedFixAlpha whenever there are nodes, except when compatible text rendering is on,
        /// the fore colour is not fully opaque, and check boxes are not being drawn without visual
        /// styles.
        /// </summary>
        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            base.OnPaintForeground(e);
            if (this.Nodes.Count <= 0) {
                return;
            }
            if (!this.UseCompatibleTextRendering || (this.ForeColor.A == 255 || (this.CheckBoxes && !Application.RenderWithVisualStyles))) {
                e.NeedFixAlpha = true;
            }
        }
        /// <summary>
        /// Paints from the top node downward, stopping at the first row that starts below the clip,
        /// and stores each row's bounds on its node before painting it; rows above the clip are
        /// still painted. The insert mark is drawn last so it sits over the rows, and the saved
        /// device context state is restored even if painting throws.
        /// </summary>
        protected override void OnPaintControls(SkinPaintEventArgs e)
        {
            e.DC.SaveHdc();
            try {
                Rectangle clipRectangle = e.ClipRectangle;
                Rectangle topNodeBounds = this.TopNodeBounds;
                int itemHeight = this.ItemHeight;
                GCustomTreeNode node = this.TopNode;
                while (node != null) {
                    if (topNodeBounds.Top > clipRectangle.Bottom) {
                        break;
                    }
                    int nodeHeight = (this.sizeMode != TreeViewSizeMode.Fixed) ? node.Height : topNodeBounds.Height;
                    topNodeBounds.Height = nodeHeight;
                    node.SetBoundsInternal(topNodeBounds.X, topNodeBounds.Y, topNodeBounds.Width, nodeHeight);
                    this.DoPaintNode(e, node, topNodeBounds);
                    topNodeBounds.Y += nodeHeight;
                    node = node.NextVisibleNode;
                }
                this.OnPaintInsertMark(e);
            } finally {
                e.DC.RestoreHdc();
            }
        }
        /// <summary>
        /// Sets the node's TreeView link again before painting it with its row bounds and the clip
        /// rectangle.
        /// </summary>
        private void DoPaintNode(SkinPaintEventArgs e, GCustomTreeNode node, Rectangle itemBounds)
        {
            node.TreeView = this;
            node.PaintControl(e, itemBounds, e.ClipRectangle);
        }
        /// <summary>
        /// Draws only when a mark exists and overlaps the area being repainted.
        /// </summary>
        protected virtual void OnPaintInsertMark(SkinPaintEventArgs e)
        {
            Rectangle insertMarkRect = this.InsertMarkRect;
            if (!insertMarkRect.IsEmpty && e.ClipRectangle.IntersectsWith(insertMarkRect)) {
                GControlPaint.DrawInsertMark(e, insertMarkRect, false, this.InsertMarkColor);
            }
        }
        internal void InvokeDrawNode(DrawGCustomTreeNodeEventArgs e)
        {
            this.OnDrawNode(e);
        }
        protected virtual void OnDrawNode(DrawGCustomTreeNodeEventArgs e)
        {
            DrawGCustomTreeNodeEventHandler drawGCustomTreeNodeEventHandler = (DrawGCustomTreeNodeEventHandler)base.Events[GCustomTreeView.EventDrawNode];
            if (drawGCustomTreeNodeEventHandler != null) {
                drawGCustomTreeNodeEventHandler(this, e);
            }
        }
        /// <summary>
        /// Tracks the hot node only while no press is in progress and nothing else handled the
        /// move; outside the client area the hot node is cleared. NodeMouseHover fires on every
        /// move over a hot row, not only when the hot node changes.
        /// </summary>
        protected override void OnMouseMoveHandler(HandledMouseEventArgs e)
        {
            if (!e.Handled && !this.Pressed) {
                if (this.ClientRectangle.Contains(e.Location)) {
                    bool mouseInCheckBox = false;
                    GCustomTreeNode hotNode = this.GetNodeAt(e.Location);
                    // A disabled node under the pointer still becomes hot, but skips the check box
                    // and item-area tests.
                    if (hotNode != null && hotNode.Enabled) {
                        Point location = e.Location;
                        if (this.VirtualScroll) {
                            Point autoScrollPosition = this.AutoScrollPosition;
                            location.Offset(autoScrollPosition.X, autoScrollPosition.Y);
                        }
                        Rectangle itemBounds = hotNode.GetItemBounds(this);
                        Rectangle plusMinusRect;
                        Rectangle stateRect;
                        Rectangle iconRect;
                        Rectangle textRect;
                        Rectangle itemRect;
                        hotNode.CalcItemRects(this, itemBounds, out plusMinusRect, out stateRect, out iconRect, out textRect, out itemRect);
                        // Check box hover counts only when both the view and the node allow click
                        // toggling, the same test used on press and release.
                        if (this.CheckBoxes && this.CheckOnClick && hotNode.CheckBoxEnabled && hotNode.CheckOnClick) {
                            mouseInCheckBox = stateRect.Contains(location);
                        }
                        // Without a background skin or full-row select, a node is hot only when
                        // the mouse is over the itemRect area returned by CalcItemRects, not
                        // over the empty part of the row.
                        if (!hotNode.HasBackgroundSkin && !this.FullRowSelect && !itemRect.Contains(location)) {
                            hotNode = null;
                        }
                    }
                    this.HotLightNode = hotNode;
                    if (hotNode != null) {
                        this.OnNodeMouseHover(new GCustomTreeNodeMouseHoverEventArgs(hotNode));
                    }
                    this.MouseInCheckBox = mouseInCheckBox;
                } else {
                    this.HotLightNode = null;
                }
            }
            base.OnMouseMoveHandler(e);
        }
        /// <summary>
        /// Leaving the control clears both the check box hover and the hot node.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            this.MouseInCheckBox = false;
            this.HotLightNode = null;
            base.OnMouseLeave(e);
        }
        /// <summary>
        /// Left presses inside the client area are resolved in priority order: a check box press is
        /// only recorded and toggles on release; a plus/minus press toggles expansion at once; a
        /// press on the item area, or anywhere on the row with full-row select or a selectable
        /// skinned node, selects. Disabled nodes and empty space leave no pressed node.
        /// </summary>
        protected override void OnMouseDownHandler(HandledMouseEventArgs e)
        {
            if (!e.Handled && e.Button == MouseButtons.Left) {
                if (this.ClientRectangle.Contains(e.Location)) {
                    // A second click cancels a pending label edit.
                    if (e.Clicks > 1) {
                        this.KillEditTimer();
                    }
                    Point location = e.Location;
                    GCustomTreeNode nodeAt = this.GetNodeAt(location);
                    this.pressedNode = null;
                    bool pressedCheckBox = false;
                    if (nodeAt != null && nodeAt.Enabled) {
                        if (this.VirtualScroll) {
                            Point autoScrollPosition = this.AutoScrollPosition;
                            location.Offset(autoScrollPosition.X, autoScrollPosition.Y);
                        }
                        Rectangle itemBounds = nodeAt.GetItemBounds(this);
                        Rectangle plusMinusRect;
                        Rectangle stateRect;
                        Rectangle iconRect;
                        Rectangle textRect;
                        Rectangle itemRect;
                        nodeAt.CalcItemRects(this, itemBounds, out plusMinusRect, out stateRect, out iconRect, out textRect, out itemRect);
                        // The plus/minus hit area is widened to the full row height and 3 pixels
                        // on either side, so a 9-pixel glyph at x 20 covers 17 to 32.
                        plusMinusRect.Y = itemBounds.Y;
                        plusMinusRect.Height = itemBounds.Height;
                        plusMinusRect.Inflate(3, 0);
                        textRect.Y = itemBounds.Y;
                        textRect.Height = itemBounds.Height;
                        if (this.CheckBoxes && this.CheckOnClick && nodeAt.CheckBoxEnabled && nodeAt.CheckOnClick && stateRect.Contains(location)) {
                            this.pressedNode = nodeAt;
                            pressedCheckBox = stateRect.Contains(location);
                            e.Handled = true;
                        } else {
                            if (this.ShowPlusMinus && nodeAt.HasChildren && plusMinusRect.Contains(location)) {
                                this.pressedNode = nodeAt;
                                if (nodeAt.ClickExpand) {
                                    nodeAt.IsExpanded = !nodeAt.IsExpanded;
                                }
                                e.Handled = true;
                            } else {
                                if ((nodeAt.Selectable && nodeAt.HasBackgroundSkin) || this.FullRowSelect || (location.X >= itemRect.Left && location.X <= itemRect.Right)) {
                                    // Selection below runs with isMouseDown true; MouseSelectItem
                                    // decides per mode whether anything changes before the
                                    // release.
                                    if (e.Clicks == 2 && nodeAt.HasChildren && nodeAt.ClickExpand) {
                                        nodeAt.IsExpanded = !this.PressedNodeIsExpanded;
                                    }
                                    if (nodeAt != null) {
                                        this.MouseSelectItem(nodeAt, true);
                                    }
                                    this.pressedNode = nodeAt;
                                    this.PressedNodeIsExpanded = nodeAt.IsExpanded;
                                }
                            }
                        }
                    }
                    // Written on every left press inside the client area, so a press elsewhere
                    // clears an earlier check box press.
                    this.PressedCheckBox = pressedCheckBox;
                }
            }
            base.OnMouseDownHandler(e);
        }
        /// <summary>
        /// Losing capture forgets the pressed node, so a later release completes no click.
        /// </summary>
        protected override void OnLostCapture(EventArgs e)
        {
            base.OnLostCapture(e);
            this.pressedNode = null;
        }
        /// <summary>
        /// Notifies each visible selected node through FireOwnerFocusChanged, reusing one arguments
        /// object and swapping its Node; selected nodes inside collapsed branches are not visited.
        /// OnLostFocus does the same with the focus flag false.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            GCustomTreeNodeStateChangedEventArgs stateArgs = new GCustomTreeNodeStateChangedEventArgs(null, true);
            GCustomTreeNode node = this.FirstVisibleNode;
            while (node != null) {
                if (node.IsSelectedInternal) {
                    stateArgs.Node = node;
                    node.FireOwnerFocusChanged(stateArgs);
                }
                node = node.NextVisibleNode;
            }
        }
        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            GCustomTreeNodeStateChangedEventArgs stateArgs = new GCustomTreeNodeStateChangedEventArgs(null, false);
            GCustomTreeNode node = this.FirstVisibleNode;
            while (node != null) {
                if (node.IsSelectedInternal) {
                    stateArgs.Node = node;
                    node.FireOwnerFocusChanged(stateArgs);
                }
                node = node.NextVisibleNode;
            }
        }
        /// <summary>
        /// A release completes an action only on the same enabled node that took the press, with
        /// the same part tests as on press. The pressed state is reset after every release, handled
        /// or not, whatever the button.
        /// </summary>
        protected override void OnMouseUpHandler(HandledMouseEventArgs e)
        {
            if (!e.Handled && e.Button == MouseButtons.Left) {
                Point location = e.Location;
                GCustomTreeNode nodeAt = this.GetNodeAt(location);
                if (nodeAt != null && nodeAt == this.pressedNode && nodeAt.Enabled) {
                    if (this.VirtualScroll) {
                        Point autoScrollPosition = this.AutoScrollPosition;
                        location.Offset(autoScrollPosition.X, autoScrollPosition.Y);
                    }
                    Rectangle itemBounds = nodeAt.GetItemBounds(this);
                    Rectangle plusMinusRect;
                    Rectangle stateRect;
                    Rectangle iconRect;
                    Rectangle textRect;
                    Rectangle itemRect;
                    nodeAt.CalcItemRects(this, itemBounds, out plusMinusRect, out stateRect, out iconRect, out textRect, out itemRect);
                    plusMinusRect.Y = itemBounds.Y;
                    plusMinusRect.Height = itemBounds.Height;
                    plusMinusRect.Inflate(3, 0);
                    textRect.Y = itemBounds.Y;
                    textRect.Height = itemBounds.Height;
                    // An empty label gets an 8-pixel target so clicking it can still arm label
                    // editing.
                    if (textRect.Width == 0) {
                        textRect.Width = 8;
                    }
                    // The check toggles only if the release is inside the node's CheckBoxBounds
                    // and the press was in the check box as well.
                    if (this.CheckBoxes && this.CheckOnClick && nodeAt.CheckBoxEnabled && nodeAt.CheckOnClick && stateRect.Contains(location)) {
                        bool inCheckBox = nodeAt.CheckBoxBounds.Contains(location);
                        if (inCheckBox && this.PressedCheckBox) {
                            this.ToggleCheckState(nodeAt, TreeViewAction.ByMouse);
                        }
                        e.Handled = true;
                    } else {
                        if (this.ShowPlusMinus && nodeAt.HasChildren && plusMinusRect.Contains(location)) {
                            e.Handled = true;
                        } else {
                            if ((nodeAt.Selectable && nodeAt.HasBackgroundSkin) || this.FullRowSelect || (location.X >= itemRect.Left && location.X <= itemRect.Right)) {
                                // Label editing is armed by a plain single click, without
                                // dragging, on the text of the already selected node while
                                // focused; the timer waits one double-click interval, and a second
                                // press within it kills the timer.
                                if (!this.DoubleClicked && GControl.ModifierKeys == Keys.None && nodeAt == this.selectedNode && this.LabelEdit && textRect.Contains(location) && this.Focused && !this.IsMouseDraged) {
                                    this.KillEditTimer();
                                    Timer timer = new Timer();
                                    this.EditTimer = timer;
                                    timer.Interval = SystemInformation.DoubleClickTime;
                                    timer.Tick += new EventHandler(this.editTimer_Tick);
                                    timer.Start();
                                }
                                this.MouseSelectItem(nodeAt, false);
                            } else {
                                // A release outside the selectable area clears nodeAt, which leads
                                // to the selection flags being restored below.
                                nodeAt = null;
                            }
                        }
                    }
                    // Clears the pressed node's selected flag and sets the focused node's again,
                    // undoing any flag the press set on the pressed node.
                    if (nodeAt == null || nodeAt != this.pressedNode) {
                        this.KillEditTimer();
                        if (this.pressedNode != null) {
                            this.pressedNode.IsSelectedInternal = false;
                        }
                        GCustomTreeNode selectedNode = this.SelectedNode;
                        if (selectedNode != null) {
                            selectedNode.IsSelectedInternal = true;
                        }
                    }
                }
            }
            this.PressedCheckBox = false;
            this.pressedNode = null;
            base.OnMouseUpHandler(e);
        }
        /// <summary>
        /// Turns wheel notches into a pixel delta of rows: 16-pixel rows, one 120 notch and 3 lines
        /// per notch give 48. Integer division drops partial notches, and a lines setting of 0 or
        /// less, such as the page-scroll value -1, goes to the base handler unchanged.
        /// </summary>
        protected override void OnMouseWheelHandler(HandledMouseEventArgs e)
        {
            // The field is cleared without an event, so setting the same node again afterwards
            // counts as a change and raises HotlightNodeChanged.
            this.hotLightNode = null;
            int rowHeight = this.ItemHeight;
            if (!e.Handled && SystemInformation.MouseWheelScrollLines > 0 && rowHeight > 0) {
                HandledMouseEventArgs handledMouseEventArgs = new HandledMouseEventArgs(e.Button, e.Clicks, e.X, e.Y, rowHeight * (e.Delta / SystemInformation.MouseWheelScrollDelta) * SystemInformation.MouseWheelScrollLines);
                base.OnMouseWheelHandler(handledMouseEventArgs);
                e.Handled = handledMouseEventArgs.Handled;
            } else {
                base.OnMouseWheelHandler(e);
            }
            GCustomTreeNode nodeAt = this.GetNodeAt(base.PointToClient(GControl.MousePosition));
            // A non-selectable node under the pointer is not made hot after the scroll.
            if (nodeAt == null || nodeAt.Selectable) {
                this.HotLightNode = nodeAt;
            }
        }
        private void KillEditTimer()
        {
            Timer editTimer = this.EditTimer;
            if (editTimer != null) {
                this.EditTimer = null;
                editTimer.Stop();
                editTimer.Dispose();
            }
        }
        /// <summary>
        /// The timer removes itself first, so it fires once; editing then starts on the selected
        /// node only if the control still has focus.
        /// </summary>
        private void editTimer_Tick(object sender, EventArgs e)
        {
            this.KillEditTimer();
            GCustomTreeNode selectedNode = this.SelectedNode;
            if (selectedNode != null && this.Focused) {
                selectedNode.BeginEdit();
            }
        }
        /// <summary>
        /// Stored in the property store rather than a field; null means no edit is pending.
        /// </summary>
        [Browsable(false)]
        private Timer EditTimer {
            get {
                return (Timer)this.Properties.GetObject(GCustomTreeView.KeyEditTimer);
            }
            set {
                this.Properties.SetObject(GCustomTreeView.KeyEditTimer, value);
            }
        }
        /// <summary>
        /// An ItemDrag subscription counts as a drag handler alongside the base class's own check.
        /// </summary>
        protected override bool DragStartHandlerIsPresent()
        {
            return base.Events[GCustomTreeView.EventItemDrag] != null || base.DragStartHandlerIsPresent();
        }
        /// <summary>
        /// ItemDrag reports the node that took the press and the buttons held at that moment;
        /// nothing is raised when no node was pressed.
        /// </summary>
        protected override void OnDragStart(GControlEventArgs drgevent)
        {
            base.OnDragStart(drgevent);
            if (this.pressedNode != null) {
                this.OnItemDrag(new ItemDragEventArgs(GControl.MouseButtons, this.pressedNode));
            }
        }
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            this.UpdateDragHotLightNode(drgevent);
        }
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);
            this.UpdateDragHotLightNode(drgevent);
        }
        /// <summary>
        /// While the drag's current effect is one the source allows, the hot node follows the
        /// pointer, converted from screen to client coordinates; otherwise the hot node is left as
        /// it is.
        /// </summary>
        private void UpdateDragHotLightNode(DragEventArgs drgevent)
        {
            if ((drgevent.Effect & drgevent.AllowedEffect) != DragDropEffects.None) {
                Point p = new Point(drgevent.X, drgevent.Y);
                GCustomTreeNode nodeAt = this.GetNodeAt(base.PointToClient(p));
                this.HotLightNode = nodeAt;
            }
        }
        /// <summary>
        /// Arrow keys are declared input keys so they arrive at the key handlers instead of moving
        /// focus to another control.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            Keys keys = keyData & Keys.KeyCode;
            switch (keys) {
                case Keys.Left:
                case Keys.Up:
                case Keys.Right:
                case Keys.Down:
                    return true;
            }
            return base.IsInputKey(keyData);
        }
        /// <summary>
        /// Navigation starts from the selected node, or the first visible node when nothing is
        /// selected, and the Shift anchor is taken from it if none is set. Up, Down, Home and End
        /// move focus with ChangeSelectedNode told not to touch flags or raise events; the handler
        /// then sets the flag itself unless only Ctrl is held, so Ctrl moves focus without
        /// selecting, and raises SelectedNodeChanged once.
        /// </summary>
        protected override void OnKeyDownHandler(KeyEventArgs e)
        {
            if (!e.Handled) {
                GCustomTreeNode currentNode = this.SelectedNode;
                if (currentNode == null) {
                    currentNode = this.FirstVisibleNode;
                }
                if (currentNode != null) {
                    if (this.extendStartNode == null) {
                        this.extendStartNode = currentNode;
                    }
                    int shownIndex = this.extendStartNode.shownIndex;
                    bool shiftPressed = (e.Modifiers & Keys.Shift) == Keys.Shift;
                    bool ctrlPressed = (e.Modifiers & Keys.Control) == Keys.Control;
                    switch (e.KeyCode) {
                        case Keys.Up: {
                            GCustomTreeNode targetNode = currentNode.PrevVisibleNode;
                            while (targetNode != null && !targetNode.Selectable) {
                                targetNode = targetNode.PrevVisibleNode;
                            }
                            if (targetNode != null) {
                                if (this.IsMultiSelectionMode) {
                                    if (!shiftPressed && !ctrlPressed) {
                                        this.InnerClearSelected(false);
                                    } else {
                                        // With Shift, moving back toward the anchor deselects the
                                        // row being left: the current row is below the anchor
                                        // here, so stepping up shrinks the range. Down mirrors
                                        // this for rows above the anchor.
                                        if (shiftPressed && currentNode.shownIndex > shownIndex) {
                                            this.SetSelected(currentNode, TreeViewAction.ByKeyboard, false, false);
                                        }
                                    }
                                }
                                this.ChangeSelectedNode(targetNode, TreeViewAction.ByKeyboard, false, false, !ctrlPressed && !shiftPressed);
                                if (!ctrlPressed || shiftPressed) {
                                    targetNode.IsSelectedInternal = true;
                                }
                                this.OnSelectedNodeChanged(EventArgs.Empty);
                                e.Handled = true;
                            }
                            break;
                        }
                        case Keys.Down: {
                            GCustomTreeNode targetNode = currentNode.NextVisibleNode;
                            while (targetNode != null && !targetNode.Selectable) {
                                targetNode = targetNode.NextVisibleNode;
                            }
                            if (targetNode != null) {
                                if (this.IsMultiSelectionMode) {
                                    if (!shiftPressed && !ctrlPressed) {
                                        this.InnerClearSelected(false);
                                    } else {
                                        if (shiftPressed && currentNode.shownIndex < shownIndex) {
                                            this.SetSelected(currentNode, TreeViewAction.ByKeyboard, false, false);
                                        }
                                    }
                                }
                                this.ChangeSelectedNode(targetNode, TreeViewAction.ByKeyboard, false, false, !ctrlPressed && !shiftPressed);
                                if (!ctrlPressed || shiftPressed) {
                                    targetNode.IsSelectedInternal = true;
                                }
                                this.OnSelectedNodeChanged(EventArgs.Empty);
                                e.Handled = true;
                            }
                            break;
                        }
                        // Right expands a collapsed parent if its ClickExpand allows; otherwise it
                        // moves to the first selectable row from the node's first visible child
                        // onward, with a full selection change that does not clear other
                        // multi-selected rows.
                        case Keys.Right: {
                            GCustomTreeNode targetNode = currentNode;
                            if (targetNode == null) {
                                this.ChangeSelectedNode(this.FirstVisibleNode, TreeViewAction.ByKeyboard, true, true, true);
                                break;
                            }
                            if (!targetNode.IsExpanded && targetNode.HasChildren) {
                                if (targetNode.ClickExpand) {
                                    targetNode.Expand();
                                    break;
                                }
                                break;
                            } else {
                                targetNode = targetNode.FirstVisibleNode;
                                while (targetNode != null && !targetNode.Selectable) {
                                    targetNode = targetNode.NextVisibleNode;
                                }
                                if (targetNode != null) {
                                    this.ChangeSelectedNode(targetNode, TreeViewAction.ByKeyboard, true, true, true);
                                    break;
                                }
                            }
                            break;
                        }
                        // Left collapses an expanded node if its ClickExpand allows; otherwise it
                        // moves to the parent when that parent is selectable.
                        case Keys.Left: {
                            GCustomTreeNode targetNode = currentNode;
                            if (targetNode == null) {
                                this.ChangeSelectedNode(this.FirstVisibleNode, TreeViewAction.ByKeyboard, true, true, true);
                                break;
                            }
                            if (targetNode.IsExpanded) {
                                if (targetNode.IsExpanded && targetNode.ClickExpand) {
                                    targetNode.Collapse();
                                    break;
                                }
                                break;
                            } else {
                                GCustomTreeNode parentNode = targetNode.ParentNode;
                                if (parentNode != null && parentNode.Selectable) {
                                    this.ChangeSelectedNode(parentNode, TreeViewAction.ByKeyboard, true, true, true);
                                    break;
                                }
                            }
                            break;
                        }
                        case Keys.Home: {
                            GCustomTreeNode targetNode = this.FirstVisibleNode;
                            while (targetNode != null && !targetNode.Selectable) {
                                targetNode = targetNode.NextVisibleNode;
                            }
                            if (targetNode != null && targetNode != this.selectedNode) {
                                if (this.IsMultiSelectionMode) {
                                    if (!shiftPressed && !ctrlPressed) {
                                        this.InnerClearSelected(false);
                                    } else {
                                        // Home with Shift selects each row from the first through
                                        // the anchor and deselects each row after it, so an anchor
                                        // at 5 leaves rows 1 to 5 selected. End does the reverse,
                                        // deselecting rows above the anchor and selecting from the
                                        // anchor to the last row.
                                        if (shiftPressed && shownIndex > 0) {
                                            for (GCustomTreeNode rangeNode = this.FirstVisibleNode; rangeNode != null && rangeNode.shownIndex <= shownIndex; rangeNode = rangeNode.NextVisibleNode) {
                                                if (rangeNode.Selectable) {
                                                    this.SetSelected(rangeNode, TreeViewAction.ByKeyboard, true, false);
                                                }
                                            }
                                            for (GCustomTreeNode rangeNode = this.extendStartNode.NextVisibleNode; rangeNode != null; rangeNode = rangeNode.NextVisibleNode) {
                                                if (rangeNode.Selectable) {
                                                    this.SetSelected(rangeNode, TreeViewAction.ByKeyboard, false, false);
                                                }
                                            }
                                        }
                                    }
                                }
                                this.ChangeSelectedNode(targetNode, TreeViewAction.ByKeyboard, false, false, !ctrlPressed && !shiftPressed);
                                if (!ctrlPressed || shiftPressed) {
                                    targetNode.IsSelectedInternal = true;
                                }
                                this.OnSelectedNodeChanged(EventArgs.Empty);
                                e.Handled = true;
                            }
                            break;
                        }
                        case Keys.End: {
                            GCustomTreeNode targetNode = this.LastVisibleNode;
                            while (targetNode != null && !targetNode.Selectable) {
                                targetNode = targetNode.PrevVisibleNode;
                            }
                            if (targetNode != null && targetNode != this.selectedNode) {
                                if (this.IsMultiSelectionMode) {
                                    if (!shiftPressed && !ctrlPressed) {
                                        this.InnerClearSelected(false);
                                    } else {
                                        if (shiftPressed && shownIndex > 0) {
                                            for (GCustomTreeNode rangeNode = this.FirstVisibleNode; rangeNode != null && rangeNode.shownIndex < shownIndex; rangeNode = rangeNode.NextVisibleNode) {
                                                if (rangeNode.Selectable) {
                                                    this.SetSelected(rangeNode, TreeViewAction.ByKeyboard, false, false);
                                                }
                                            }
                                            for (GCustomTreeNode rangeNode = this.extendStartNode; rangeNode != null; rangeNode = rangeNode.NextVisibleNode) {
                                                if (rangeNode.Selectable) {
                                                    this.SetSelected(rangeNode, TreeViewAction.ByKeyboard, true, false);
                                                }
                                            }
                                        }
                                    }
                                }
                                this.ChangeSelectedNode(targetNode, TreeViewAction.ByKeyboard, false, false, !ctrlPressed && !shiftPressed);
                                if (!ctrlPressed || shiftPressed) {
                                    targetNode.IsSelectedInternal = true;
                                }
                                this.OnSelectedNodeChanged(EventArgs.Empty);
                                e.Handled = true;
                            }
                            break;
                        }
                        // Space toggles the selected node's check box through the same guarded
                        // cycle as a click.
                        case Keys.Space:
                            if (this.CheckBoxes && this.CheckOnClick) {
                                GCustomTreeNode selectedNode = this.SelectedNode;
                                if (selectedNode != null) {
                                    this.ToggleCheckState(selectedNode, TreeViewAction.ByKeyboard);
                                    e.Handled = true;
                                    break;
                                }
                            }
                            break;
                    }
                }
            }
            base.OnKeyDownHandler(e);
        }
        protected override void OnKeyPressHandler(KeyPressEventArgs e)
        {
            // Space is also marked handled on key press and key up, so only the key-down toggle
            // acts on it.
            if (!e.Handled && e.KeyChar == ' ') {
                e.Handled = true;
            }
            base.OnKeyPressHandler(e);
        }
        protected override void OnKeyUpHandler(KeyEventArgs e)
        {
            if (!e.Handled && (e.KeyData & Keys.KeyCode) == Keys.Space) {
                e.Handled = true;
            }
            base.OnKeyUpHandler(e);
        }
        protected virtual void OnItemDrag(ItemDragEventArgs e)
        {
            ItemDragEventHandler itemDragEventHandler = (ItemDragEventHandler)base.Events[GCustomTreeView.EventItemDrag];
            if (itemDragEventHandler != null) {
                itemDragEventHandler(this, e);
            }
        }
        protected virtual void OnHotLightNodeChanged(EventArgs e)
        {
            EventHandler eventHandler = (EventHandler)base.Events[GCustomTreeView.EventHotlightNodeChanged];
            if (eventHandler != null) {
                eventHandler(this, e);
            }
        }
        protected virtual void OnSelectedNodeChanged(EventArgs e)
        {
            EventHandler eventHandler = (EventHandler)base.Events[GCustomTreeView.EventSelectedNodeChanged];
            if (eventHandler != null) {
                eventHandler(this, e);
            }
        }
        /// <summary>
        /// Returns true when a handler cancelled, the reverse sense of DoBeforeCollapse and
        /// DoBeforeExpand.
        /// </summary>
        internal bool TreeViewBeforeCheck(GCustomTreeNode node, TreeViewAction actionTaken)
        {
            GCustomTreeViewCancelEventArgs e = new GCustomTreeViewCancelEventArgs(node, false, actionTaken);
            this.OnBeforeCheck(e);
            return e.Cancel;
        }
        internal void TreeViewAfterCheck(GCustomTreeNode node, TreeViewAction actionTaken)
        {
            this.OnAfterCheck(new GCustomTreeViewEventArgs(node, actionTaken));
        }
        protected virtual void OnBeforeCheck(GCustomTreeViewCancelEventArgs e)
        {
            GCustomTreeViewCancelEventHandler gCustomTreeViewCancelEventHandler = (GCustomTreeViewCancelEventHandler)base.Events[GCustomTreeView.EventBeforeCheck];
            if (gCustomTreeViewCancelEventHandler != null) {
                gCustomTreeViewCancelEventHandler(this, e);
            }
        }
        protected virtual void OnAfterCheck(GCustomTreeViewEventArgs e)
        {
            GCustomTreeViewEventHandler gCustomTreeViewEventHandler = (GCustomTreeViewEventHandler)base.Events[GCustomTreeView.EventAfterCheck];
            if (gCustomTreeViewEventHandler != null) {
                gCustomTreeViewEventHandler(this, e);
            }
        }
        /// <summary>
        /// Returns true when the collapse should go ahead; an already collapsed node returns false
        /// without raising BeforeCollapse.
        /// </summary>
        internal bool DoBeforeCollapse(GCustomTreeNode node)
        {
            if (node.IsExpanded) {
                GCustomTreeViewCancelEventArgs e = new GCustomTreeViewCancelEventArgs(node, false, TreeViewAction.Collapse);
                this.OnBeforeCollapse(e);
                return !e.Cancel;
            }
            return false;
        }
        internal void DoAfterCollapse(GCustomTreeNode node)
        {
            this.OnAfterCollapse(new GCustomTreeViewEventArgs(node));
        }
        protected virtual void OnBeforeCollapse(GCustomTreeViewCancelEventArgs e)
        {
            GCustomTreeViewCancelEventHandler gCustomTreeViewCancelEventHandler = (GCustomTreeViewCancelEventHandler)base.Events[GCustomTreeView.EventBeforeCollapse];
            if (gCustomTreeViewCancelEventHandler != null) {
                gCustomTreeViewCancelEventHandler(this, e);
            }
        }
        protected virtual void OnAfterCollapse(GCustomTreeViewEventArgs e)
        {
            GCustomTreeViewEventHandler gCustomTreeViewEventHandler = (GCustomTreeViewEventHandler)base.Events[GCustomTreeView.EventAfterCollapse];
            if (gCustomTreeViewEventHandler != null) {
                gCustomTreeViewEventHandler(this, e);
            }
        }
        /// <summary>
        /// Mirror for expansion: false, with no event, when the node is already expanded.
        /// </summary>
        internal bool DoBeforeExpand(GCustomTreeNode node)
        {
            if (!node.IsExpanded) {
                GCustomTreeViewCancelEventArgs e = new GCustomTreeViewCancelEventArgs(node, false, TreeViewAction.Expand);
                this.OnBeforeExpand(e);
                return !e.Cancel;
            }
            return false;
        }
        internal void DoAfterExpand(GCustomTreeNode node)
        {
            this.OnAfterExpand(new GCustomTreeViewEventArgs(node));
        }
        protected virtual void OnBeforeExpand(GCustomTreeViewCancelEventArgs e)
        {
            GCustomTreeViewCancelEventHandler gCustomTreeViewCancelEventHandler = (GCustomTreeViewCancelEventHandler)base.Events[GCustomTreeView.EventBeforeExpand];
            if (gCustomTreeViewCancelEventHandler != null) {
                gCustomTreeViewCancelEventHandler(this, e);
            }
        }
        protected virtual void OnAfterExpand(GCustomTreeViewEventArgs e)
        {
            GCustomTreeViewEventHandler gCustomTreeViewEventHandler = (GCustomTreeViewEventHandler)base.Events[GCustomTreeView.EventAfterExpand];
            if (gCustomTreeViewEventHandler != null) {
                gCustomTreeViewEventHandler(this, e);
            }
        }
        /// <summary>
        /// Called on press with isMouseDown true and on release with false. One mode selects only
        /// on release. MultiSimple toggles on press with SetSelected, after moving focus without
        /// touching flags. MultiExtended handles Shift ranges on press, Ctrl toggles on release,
        /// and plain clicks in both phases.
        /// </summary>
        private void MouseSelectItem(GCustomTreeNode curNode, bool isMouseDown)
        {
            if (curNode == null) {
                return;
            }
            switch (this.SelectionMode) {
                case SelectionMode.One:
                    if (!isMouseDown) {
                        this.ChangeSelectedNode(curNode, TreeViewAction.ByMouse, true, true, true);
                        return;
                    }
                    break;
                case SelectionMode.MultiSimple:
                    if (isMouseDown) {
                        this.BeginUpdate();
                        try {
                            this.ChangeSelectedNode(curNode, TreeViewAction.ByMouse, false, false, true);
                            this.SetSelected(curNode, TreeViewAction.ByMouse, !curNode.IsSelectedInternal, true);
                        } finally {
                            this.EndUpdate(false);
                        }
                    }
                    break;
                case SelectionMode.MultiExtended:
                    this.BeginUpdate();
                    try {
                        if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) {
                            if (isMouseDown) {
                                bool raiseSelectionChanged = false;
                                // An anchor with a negative shownIndex is discarded; the anchor
                                // then falls back to the focused node and then to the first
                                // visible row.
                                if (this.extendStartNode != null && this.extendStartNode.shownIndex < 0) {
                                    this.extendStartNode = null;
                                }
                                if (this.extendStartNode == null) {
                                    this.extendStartNode = this.selectedNode;
                                }
                                if (this.extendStartNode == null) {
                                    this.extendStartNode = this.FirstVisibleNode;
                                }
                                if (this.extendStartNode != null) {
                                    int shownIndex = this.extendStartNode.shownIndex;
                                    // The range between anchor and clicked row is selected and
                                    // everything outside it deselected: anchor at 3 and click at 6
                                    // leave rows 3 to 6 selected and rows 1, 2 and 7 onward
                                    // cleared. Only rows whose state changes go through
                                    // SetSelected, and any accepted change raises one
                                    // SelectedNodeChanged at the end.
                                    if (shownIndex < curNode.shownIndex) {
                                        for (GCustomTreeNode node = this.FirstVisibleNode; node != null && node.shownIndex < shownIndex; node = node.NextVisibleNode) {
                                            if (node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, false, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                        for (GCustomTreeNode node = this.extendStartNode; node != null && node.shownIndex <= curNode.shownIndex; node = node.NextVisibleNode) {
                                            if (!node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, true, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                        for (GCustomTreeNode node = curNode.NextVisibleNode; node != null; node = node.NextVisibleNode) {
                                            if (node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, false, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                    } else {
                                        for (GCustomTreeNode node = this.FirstVisibleNode; node != null && node.shownIndex < curNode.shownIndex; node = node.NextVisibleNode) {
                                            if (node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, false, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                        for (GCustomTreeNode node = curNode; node != null && node.shownIndex <= shownIndex; node = node.NextVisibleNode) {
                                            if (!node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, true, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                        for (GCustomTreeNode node = this.extendStartNode.NextVisibleNode; node != null; node = node.NextVisibleNode) {
                                            if (node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, false, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                    }
                                    // Focus moves to the clicked row by writing the field
                                    // directly, so BeforeSelect is not raised for the focus move
                                    // itself.
                                    if (curNode != this.selectedNode && curNode.Selectable) {
                                        raiseSelectionChanged = true;
                                        this.selectedNode = curNode;
                                        curNode.EnsureVisible(true);
                                    }
                                    if (raiseSelectionChanged) {
                                        this.OnSelectedNodeChanged(EventArgs.Empty);
                                    }
                                }
                            }
                        } else {
                            // A click without Shift makes the clicked row the new anchor.
                            this.extendStartNode = curNode;
                            if ((Control.ModifierKeys & Keys.Control) == Keys.Control) {
                                if (!isMouseDown && this.SetSelected(curNode, TreeViewAction.ByMouse, !curNode.IsSelectedInternal, false)) {
                                    this.selectedNode = curNode;
                                    curNode.EnsureVisible(true);
                                    this.OnSelectedNodeChanged(EventArgs.Empty);
                                }
                            } else {
                                if (curNode.Selectable) {
                                    // On press pressedNode is still null, and on release it equals
                                    // the clicked row, so this test holds in both phases; the row
                                    // becomes the only selected one, and focus moves only on
                                    // release.
                                    bool isPressedNode = this.pressedNode == curNode;
                                    if (isMouseDown ^ isPressedNode) {
                                        bool raiseSelectionChanged = false;
                                        for (GCustomTreeNode node = this.FirstVisibleNode; node != null && node.shownIndex < curNode.shownIndex; node = node.NextVisibleNode) {
                                            if (node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, false, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                        for (GCustomTreeNode node = curNode.NextVisibleNode; node != null; node = node.NextVisibleNode) {
                                            if (node.IsSelectedInternal && this.SetSelected(node, TreeViewAction.ByMouse, false, false)) {
                                                raiseSelectionChanged = true;
                                            }
                                        }
                                        if (!curNode.IsSelectedInternal && this.SetSelected(curNode, TreeViewAction.ByMouse, true, false)) {
                                            raiseSelectionChanged = true;
                                        }
                                        if (!isMouseDown && curNode != this.selectedNode && curNode.Selectable) {
                                            raiseSelectionChanged = true;
                                            this.selectedNode = curNode;
                                            curNode.EnsureVisible(true);
                                        }
                                        if (raiseSelectionChanged) {
                                            this.OnSelectedNodeChanged(EventArgs.Empty);
                                        }
                                    }
                                }
                            }
                        }
                    } finally {
                        this.EndUpdate(false);
                    }
                    break;
            }
        }
        /// <summary>
        /// Central focus change. changeNodeState also moves the selected flag from the old node to
        /// the new one, which single-selection mode does in any case; raiseSelectionChanged adds
        /// SelectedNodeChanged; changeSelStartIndex moves the Shift anchor. A non-selectable target
        /// counts as null, and the same node returns at once.
        /// </summary>
        private void ChangeSelectedNode(GCustomTreeNode node, TreeViewAction action, bool changeNodeState, bool raiseSelectionChanged, bool changeSelStartIndex)
        {
            if (node != null && !node.Selectable) {
                node = null;
            }
            if (node == this.selectedNode) {
                return;
            }
            // Clearing raises neither BeforeSelect nor AfterSelect and cannot be cancelled.
            if (node == null) {
                if (changeNodeState && this.selectedNode != null) {
                    this.selectedNode.IsSelectedInternal = false;
                }
                this.selectedNode = node;
                this.Invalidate();
                if (raiseSelectionChanged) {
                    this.OnSelectedNodeChanged(EventArgs.Empty);
                    return;
                }
            } else {
                if (node.Selectable) {
                    // A cancelled BeforeSelect leaves everything unchanged. Otherwise the node is
                    // scrolled into view, passing whether the change came from the mouse, and
                    // AfterSelect fires before SelectedNodeChanged.
                    GCustomTreeViewCancelEventArgs e = new GCustomTreeViewCancelEventArgs(node, false, action);
                    this.OnBeforeSelect(e);
                    if (!e.Cancel) {
                        if (changeNodeState || !this.IsMultiSelectionMode) {
                            if (this.selectedNode != null) {
                                this.selectedNode.IsSelectedInternal = false;
                            }
                        }
                        this.selectedNode = node;
                        if (changeSelStartIndex) {
                            this.extendStartNode = node;
                        }
                        if (this.selectedNode != null) {
                            if (changeNodeState || !this.IsMultiSelectionMode) {
                                this.selectedNode.IsSelectedInternal = true;
                            }
                            if (this.selectedNode != null) {
                                this.selectedNode.EnsureVisible(action == TreeViewAction.ByMouse);
                            }
                        }
                        this.Invalidate();
                        this.OnAfterSelect(new GCustomTreeViewEventArgs(node));
                        if (raiseSelectionChanged) {
                            this.OnSelectedNodeChanged(EventArgs.Empty);
                            return;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Flips one node's selected flag without moving focus, only when the value differs and the
        /// node is selectable, and only if BeforeSelect is not cancelled. The return value reports
        /// whether the flag changed, which the range code uses to raise a single
        /// SelectedNodeChanged afterwards.
        /// </summary>
        internal bool SetSelected(GCustomTreeNode node, TreeViewAction action, bool value, bool raiseSelectionChanged)
        {
            if (node.IsSelectedInternal != value && node.Selectable) {
                GCustomTreeViewCancelEventArgs e = new GCustomTreeViewCancelEventArgs(node, false, action);
                this.OnBeforeSelect(e);
                if (!e.Cancel) {
                    node.IsSelectedInternal = value;
                    this.OnAfterSelect(new GCustomTreeViewEventArgs(node));
                    if (raiseSelectionChanged) {
                        this.OnSelectedNodeChanged(EventArgs.Empty);
                    }
                    return true;
                }
            }
            return false;
        }
        protected virtual void OnBeforeSelect(GCustomTreeViewCancelEventArgs e)
        {
            GCustomTreeViewCancelEventHandler gCustomTreeViewCancelEventHandler = (GCustomTreeViewCancelEventHandler)base.Events[GCustomTreeView.EventBeforeSelect];
            if (gCustomTreeViewCancelEventHandler != null) {
                gCustomTreeViewCancelEventHandler(this, e);
            }
        }
        protected virtual void OnAfterSelect(GCustomTreeViewEventArgs e)
        {
            GCustomTreeViewEventHandler gCustomTreeViewEventHandler = (GCustomTreeViewEventHandler)base.Events[GCustomTreeView.EventAfterSelect];
            if (gCustomTreeViewEventHandler != null) {
                gCustomTreeViewEventHandler(this, e);
            }
        }
        /// <summary>
        /// NodeMouseClick reports the pressed node, so it is raised only when pressedNode is still
        /// set as the click arrives; the double-click handler below follows the same rule.
        /// </summary>
        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            if (this.pressedNode != null) {
                this.OnNodeMouseClick(new GCustomTreeNodeMouseClickEventArgs(this.pressedNode, e.Button, e.Clicks, e.X, e.Y));
            }
        }
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (this.pressedNode != null) {
                this.OnNodeMouseDoubleClick(new GCustomTreeNodeMouseClickEventArgs(this.pressedNode, e.Button, e.Clicks, e.X, e.Y));
            }
        }
        protected virtual void OnNodeMouseHover(GCustomTreeNodeMouseHoverEventArgs e)
        {
            GCustomTreeNodeMouseHoverEventHandler gCustomTreeNodeMouseHoverEventHandler = (GCustomTreeNodeMouseHoverEventHandler)base.Events[GCustomTreeView.EventNodeMouseHover];
            if (gCustomTreeNodeMouseHoverEventHandler != null) {
                gCustomTreeNodeMouseHoverEventHandler(this, e);
            }
        }
        protected virtual void OnNodeMouseClick(GCustomTreeNodeMouseClickEventArgs e)
        {
            GCustomTreeNodeMouseClickEventHandler gCustomTreeNodeMouseClickEventHandler = (GCustomTreeNodeMouseClickEventHandler)base.Events[GCustomTreeView.EventNodeMouseClick];
            if (gCustomTreeNodeMouseClickEventHandler != null) {
                gCustomTreeNodeMouseClickEventHandler(this, e);
            }
        }
        protected virtual void OnNodeMouseDoubleClick(GCustomTreeNodeMouseClickEventArgs e)
        {
            GCustomTreeNodeMouseClickEventHandler gCustomTreeNodeMouseClickEventHandler = (GCustomTreeNodeMouseClickEventHandler)base.Events[GCustomTreeView.EventNodeMouseDoubleClick];
            if (gCustomTreeNodeMouseClickEventHandler != null) {
                gCustomTreeNodeMouseClickEventHandler(this, e);
            }
        }
        /// <summary>
        /// Internal routes so node editing code can raise the label-edit events.
        /// </summary>
        internal void DoBeforeLabelEdit(GCustomTreeNodeLabelEditEventArgs e)
        {
            this.OnBeforeLabelEdit(e);
        }
        internal void DoAfterLabelEdit(GCustomTreeNodeLabelEditEventArgs e)
        {
            this.OnAfterLabelEdit(e);
        }
        protected virtual void OnBeforeLabelEdit(GCustomTreeNodeLabelEditEventArgs e)
        {
            GCustomTreeNodeLabelEditEventHandler gCustomTreeNodeLabelEditEventHandler = (GCustomTreeNodeLabelEditEventHandler)base.Events[GCustomTreeView.EventBeforeEdit];
            if (gCustomTreeNodeLabelEditEventHandler != null) {
                gCustomTreeNodeLabelEditEventHandler(this, e);
            }
        }
        protected virtual void OnAfterLabelEdit(GCustomTreeNodeLabelEditEventArgs e)
        {
            GCustomTreeNodeLabelEditEventHandler gCustomTreeNodeLabelEditEventHandler = (GCustomTreeNodeLabelEditEventHandler)base.Events[GCustomTreeView.EventAfterEdit];
            if (gCustomTreeNodeLabelEditEventHandler != null) {
                gCustomTreeNodeLabelEditEventHandler(this, e);
            }
        }
        /// <summary>
        /// Only explicit sizes are scaled; automatic -1 values are skipped, since their getters
        /// derive sizes from the font, images and ScaleVarToScreen. ItemHeight, HorizontalExtent
        /// and Indent go through their setters and so refresh the extent. At a factor of 1.5 an
        /// item height of 16 becomes 24, checkBoxSpacing 4 becomes 6, and iconSpacing 3 becomes 4,
        /// since Math.Round rounds 4.5 to the even number.
        /// </summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            if (this.itemHeight > 0) {
                this.ItemHeight = (short)Math.Round((double)((float)this.itemHeight * factor.Height));
            }
            this.topNodeOffset = (short)Math.Round((double)((float)this.topNodeOffset * factor.Height));
            this.topNodePos = (int)Math.Round((double)((float)this.topNodePos * factor.Height));
            if (this.horizontalExtent > 0) {
                this.HorizontalExtent = (int)Math.Round((double)((float)this.horizontalExtent * factor.Width));
            }
            if (this.indent > 0) {
                this.Indent = (short)Math.Round((double)((float)this.indent * factor.Width));
            }
            this.iconSpacing = (byte)Math.Round((double)((float)this.iconSpacing * factor.Width));
            this.checkBoxSpacing = (short)Math.Round((double)((float)this.checkBoxSpacing * factor.Width));
            // InsertMarkSize and MinIndent are static and shared by all tree views in the
            // process, so they are scaled only once.
            if (!GCustomTreeView.staticSizesScaled) {
                GCustomTreeView.staticSizesScaled = true;
                GCustomTreeView.InsertMarkSize = (int)Math.Round((double)((float)GCustomTreeView.InsertMarkSize * factor.Width));
                GCustomTreeView.MinIndent = (int)Math.Round((double)((float)GCustomTreeView.MinIndent * factor.Width));
            }
        }

        /// <summary>
        /// Bit flags, one power of two per option, combined in treeStyles; the constructor sets the
        /// defaults in one SetTreeStyle call. Besides options it carries transient state: check box
        /// hover and press, the expansion recorded at a press, and the two dirty markers for the
        /// top node and the row numbering.
        /// </summary>
        [Flags]
        private enum GCustomTreeViewStyles :int
        {
            FullRowSelect = 1,
            ShowLines = 2,
            ShowPlusMinus = 4,
            ShowRootLines = 8,
            CheckBoxes = 16,
            CheckBoxAtFirst = 32,
            CheckBoxThreeState = 64,
            CheckOnClick = 128,
            HorizontalScrollbar = 256,
            LabelEdit = 512,
            HideSelection = 1024,
            HotTracking = 2048,
            MouseInCheckBox = 4096,
            PressedCheckBox = 8192,
            CheckBoxSelectMode = 16384,
            TopNodeDirty = 32768,
            ShownIndexDirty = 65536,
            ShowNodeToolTips = 131072,
            LineScroll = 262144,
            PressedNodeIsExpanded = 524288
        }
    }
}
