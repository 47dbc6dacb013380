/*
 * Implements a skinned, self-painted tree control. A hidden, always-expanded root node owns the
 * top-level collection, and the view tracks the selected, hot, pressed, editing and insert-mark
 * nodes plus a range-selection anchor. Option bits and lazy-recompute markers share one flags
 * field, so visible nodes are renumbered and the top node is located for the scroll position only
 * when marked dirty. CalcExtent rebuilds AutoScrollMinSize from the nodes' visible height and a
 * cached widest width, and this is skipped while BeginUpdate suspends layout. Mouse and keyboard
 * input goes through MouseSelectItem, ChangeSelectedNode and SetSelected, which raise cancellable
 * before/after events, and nodes call back through internal members.
 */
#pragma warning disable 108
namespace DORLAVIO.Ctrls {
  using System.Drawing;
  using System.ComponentModel;
  using System.Windows.Forms;
  using System;
  using DORLAVIO.Design;
  using System.Windows.Forms.VisualStyles;
  using System.Drawing.Design;
  using System.Drawing.Text;
  using DORLAVIO.Generic;
  using DORLAVIO.Engine;
  using DORLAVIO.Forms;
  using DORLAVIO.GDI;

  /// <summary>
  /// The designer is named by an assembly-qualified string, so the design assembly is only needed
  /// when the designer loads it. The public OnSkinChanged below is what clears every cached skin
  /// and glyph size and recomputes the scroll extent.
  /// </summary>
  [ToolboxItem( true )]
  [Designer( "DORLAVIO.Ctrls.Design.GTreeViewDesigner, DORLAVIO.Ctrls.Design" )]
  [ToolboxBitmap( typeof( TreeView ) )]
  public class GTreeView : GScrollableControl, ISkinControl {
    #region Constants
    /// <summary>
    /// An empty name leaves the background unskinned, while checkboxes get a named skin by default.
    /// The DefaultValue attributes on BackgroundSkin and CheckBoxSkin reuse these constants, so the
    /// designer only serializes names that differ from them.
    /// </summary>
    private const string DefaultSkin = "";
    private const string DefaultCheckBoxSkin = "CheckBox";
    #endregion

    /// <summary>
    /// One bit per value, read with GetTreeStyle and written with SetTreeStyle. The field holds
    /// public options and also transient state: mouse-in-checkbox, pressed-checkbox, the two dirty
    /// markers and the expansion state remembered at the last press.
    /// </summary>
    [Flags]
    private enum GTreeViewStyles {
      FullRowSelect = 0x0001,
      ShowLines = 0x0002, // Use ShowLines instead of just Lines
      ShowPlusMinus = 0x0004,
      ShowRootLines = 0x0008,
      CheckBoxes = 0x0010,
      CheckBoxAtFirst = 0x0020,
      CheckBoxThreeState = 0x0040,
      CheckOnClick = 0x0080,
      HorizontalScrollbar = 0x0100,
      LabelEdit = 0x0200,
      HideSelection = 0x0400,
      HotTracking = 0x0800,
      MouseInCheckBox = 0x1000,
      PressedCheckBox = 0x2000,
      CheckBoxSelectMode = 0x4000,
      /// <summary>
      /// Set whenever layout, item height or scrolling may have moved rows, so topNode,
      /// topNodeOffset and topNodePos are stale. TopNode, TopShownIndex and TopNodeBounds recompute
      /// them on the next read.
      /// </summary>
      TopNodeDirty = 0x8000,
      /// <summary>
      /// While set, the parameterless UpdateShownIndex renumbers every visible node from 1 before
      /// the top node is searched by index.
      /// </summary>
      ShownIndexDirty = 0x10000,
      ShowNodeToolTips = 0x20000,
      /// <summary>
      /// When on, OnScrolling snaps vertical scroll targets to whole rows, so the top row is not
      /// left half cut off.
      /// </summary>
      LineScroll = 0x40000,
      /// <summary>
      /// Holds the node's expansion state after the previous press, so the second press of a
      /// double-click can set expansion relative to it.
      /// </summary>
      PressedNodeIsExpanded = 0x80000,
    }

    /// <summary>
    /// Indent throws above this. The value is stored in a short, so it must also stay below 32767.
    /// </summary>
    private const int MaxIndent = 32000;

    // PROPERTIES
    private GTreeViewStyles treeStyles;
    private Color lineColor = SystemColors.Control;
    private TreeViewDrawMode drawMode;
    /// <summary>
    /// The setter stores any value without a check, including null or an empty string.
    /// </summary>
    private string pathSeparator = @"\";
    private SelectionMode selectionMode = SelectionMode.One;
    private TreeViewSizeMode sizeMode = TreeViewSizeMode.Fixed;

    /// <summary>
    /// Lower bound that Indent clamps to rather than rejecting. Like InsertMarkSize, it is static,
    /// so ScaleControl scales it once for every tree view in the process.
    /// </summary>
    private static int MinIndent = 5;
    private static bool staticSizesScaled;
    /// <summary>
    /// Thickness in pixels of the insert mark. InsertMarkRect grows the node's edge upward by this
    /// and downward by half of it plus one.
    /// </summary>
    protected static int InsertMarkSize = 6;

    // NODES
    private GTreeNodeCollection nodes;
    /// <summary>
    /// Never painted itself and kept expanded from construction. FirstVisibleNode, LastVisibleNode,
    /// ExpandAll, CollapseAll and GetNodeCount all start their walks from it.
    /// </summary>
    internal GTreeNode rootNode;
    /// <summary>
    /// First visible node drawn at the top of the client area, possibly partly scrolled off. Its
    /// row starts at topNodeOffset, and in variable-height mode topNodePos is its distance from the
    /// top of the content.
    /// </summary>
    private GTreeNode topNode;
    /// <summary>
    /// Node under the mouse. It is also the node whose tooltip is computed, and it is set directly,
    /// without events, around wheel scrolling.
    /// </summary>
    private GTreeNode hotLightNode;
    private GTreeNode selectedNode;
    /// <summary>
    /// Node that got the last left press. Mouse-up acts only if the release lands on the same node,
    /// and it is the item passed to ItemDrag, NodeMouseClick and NodeMouseDoubleClick.
    /// </summary>
    private GTreeNode pressedNode;
    internal GTreeNode editNode;

    private GTreeNode insertMarkNode;
    private GTreeViewInsertMarkPos insertMarkPos;
    /// <summary>
    /// Anchor for Shift range selection by mouse or keyboard. It is cleared when the selection mode
    /// changes or the node is removed, and discarded on a Shift-click when its shownIndex is
    /// negative.
    /// </summary>
    private GTreeNode extendStartNode;

    // IMAGES
    private ImageList imageList;
    private ImageList stateImageList;

    // SKINS
    private GSmartSkinHelper skinHelper;

    /// <summary>
    /// Internal so nodes can draw their checkbox and plus/minus glyphs with the view's skins. An
    /// invalid skin makes CheckBoxSize and PlusMinusSize fall back to theme glyph sizes.
    /// </summary>
    internal GSmartSkinHelper checkBoxSkin;

    internal GSmartSkinHelper plusMinusSkin;

    /// <summary>
    /// When positive, this fixed width replaces the computed widest-item width as the horizontal
    /// scroll range. Zero means the width is computed.
    /// </summary>
    private int horizontalExtent = 0;

    // CheckBox and PlusMinus Size
    private short checkBoxWidth = 0;
    private short checkBoxHeight = 0;
    private short plusMinusWidth = 0;
    private short plusMinusHeight = 0;

    /// <summary>
    /// Of these four spacings, ScaleControl rescales checkBoxSpacing and iconSpacing for DPI, while
    /// textIconSpacing and treeListItemOrg keep their pixel values.
    /// </summary>
    internal short checkBoxSpacing = 4; // Space before chekcbox
    internal byte iconSpacing = 3;      // Space before icon
    internal byte textIconSpacing = 2;  // Space between icon and text
    internal byte treeListItemOrg = 7;  // Origin from parent node for child lines

    /// <summary>
    /// Cached width of the widest visible item, where -1 means unknown. Setters that change item
    /// geometry reset it, and MaxItemWidth or CalcExtent compute it again lazily.
    /// </summary>
    private int maxWidth = -1;
    /// <summary>
    /// -1 means use the default (Indent's scaled 19, ItemHeight's computed height). The
    /// ShouldSerialize and Reset methods test for -1, so only explicit values are written by the
    /// designer.
    /// </summary>
    private short indent = -1;
    private short itemHeight = -1;
    /// <summary>
    /// Y of the top node's row in client coordinates. It is negative while that row is partly above
    /// the viewport, and it is a short, so very tall content can exceed its range.
    /// </summary>
    private short topNodeOffset = 0;
    /// <summary>
    /// Only used when rows have variable heights: it is the sum of heights of visible nodes above
    /// topNode, and the forward and backward searches resume from it instead of walking from the
    /// first node.
    /// </summary>
    private int topNodePos = 0;

    public GTreeView() {
      // skins need early setup
      skinHelper = new GSmartSkinHelper( this, DefaultSkin );
      checkBoxSkin = new GSmartSkinHelper( this, DefaultCheckBoxSkin );
      plusMinusSkin = new GSmartSkinHelper( this, string.Empty );

      // The root is marked expanded so its children count as visible. The collection comes from
      // the virtual CreateNodeCollection, which runs here before any derived constructor body.
      rootNode = new GTreeNode( this );
      rootNode.IsExpanded = true;
      // With the default CreateNodeCollection this assigns rootNode.Nodes back to rootNode.nodes,
      // so the view's nodes field and the root share one collection.
      rootNode.nodes = this.nodes = CreateNodeCollection();

      SetStyle( ControlStyles.Selectable, true );

      // Both dirty markers start set, so the first read of TopNode numbers the nodes and finds the
      // top row. CheckBoxes, FullRowSelect, LabelEdit and HotTracking start off.
      SetTreeStyle( GTreeViewStyles.ShowLines | GTreeViewStyles.ShowPlusMinus |
                    GTreeViewStyles.ShowRootLines |
                    GTreeViewStyles.CheckOnClick | GTreeViewStyles.HorizontalScrollbar |
                    GTreeViewStyles.HideSelection | GTreeViewStyles.TopNodeDirty |
                    GTreeViewStyles.ShownIndexDirty | GTreeViewStyles.ShowNodeToolTips |
                    GTreeViewStyles.LineScroll, true );

      TabStop = true;
      Pressable = true;

      VirtualScroll = false;
    }

    /// <summary>
    /// Called as a node leaves the tree. Every reference the view holds to that node is dropped, so
    /// later painting, input or editing cannot touch a detached node.
    /// </summary>
    internal void OnRemoveNode( GTreeNode node ) {
      if( node == insertMarkNode ) {
        // Goes through SetInsertMark, so the mark disappears with a repaint and keeps its position
        // setting for the next mark.
        SetInsertMark( null, insertMarkPos );
      }
      if( node == editNode ) {
        // Ends the in-place edit on this node before it is detached.
        node.EndEdit( true );
        editNode = null;
      }
      if( node == hotLightNode ) {
        hotLightNode = null;
      }
      if( node == topNode ) {
        // Only marks the top node stale; the next TopNode read searches again from the first
        // visible node.
        TopNodeDirty = true;
      }
      if( node == selectedNode ) {
        selectedNode = null;
      }
      if( node == pressedNode ) {
        pressedNode = null;
      }
      if( node == extendStartNode ) {
        extendStartNode = null;
      }

      // The treeView link is cleared last, after the checks above, because EndEdit may still need
      // it.
      node.treeView = null;
    }

    /// <summary>
    /// Disposing is set and the edit timer stopped before anything else, so a pending tick cannot
    /// start an edit during teardown. Skins are disposed in both paths, while nodes only when
    /// disposing is true.
    /// </summary>
    protected override void Dispose( bool disposing ) {
      Disposing = true;
      KillEditTimer();
      skinHelper.Dispose();
      checkBoxSkin.Dispose();

      if( disposing && nodes != null ) {
        nodes.Dispose();
      }

      base.Dispose( disposing );
    }

    /// <summary>
    /// Override point for substituting the top-level collection. It is called from the constructor
    /// while rootNode exists but derived fields are not yet initialized.
    /// </summary>
    protected virtual GTreeNodeCollection CreateNodeCollection() {
      return rootNode.Nodes;
    }

    /// <summary>
    /// Lets nodes fetch the plus/minus skin image for a part and a state without reaching into the
    /// skin helper.
    /// </summary>
    internal SkinItemState LoadPlusMinusSkin( int partIndex,
                                              bool isEnabled,
                                              bool isHot,
                                              bool isPressed ) {
      return plusMinusSkin.LoadSkinState( partIndex, isEnabled, isHot, isPressed );
    }

    /// <summary>
    /// Skin parts can have different sizes. Zeroing the glyph sizes and setting maxWidth to -1
    /// makes sizes and widths be measured again, and UpdateExtent then rebuilds the scroll range
    /// from them.
    /// </summary>
    public virtual void OnSkinChanged() {

      // Size of CheckBox and PlusMinus may be changed.
      checkBoxWidth = 0;
      checkBoxHeight = 0;
      plusMinusWidth = 0;
      plusMinusHeight = 0;
      maxWidth = -1;

      // Clear cached skin onfo.
      skinHelper.ClearCache();
      checkBoxSkin.ClearCache();
      plusMinusSkin.ClearCache();

      UpdateExtent();

      // 다시 그린다.
      Invalidate();
    }

    /// <summary>
    /// A theme change only invalidates the measured theme glyph sizes. The skin caches and maxWidth
    /// stay as they are.
    /// </summary>
    protected override void OnThemeChanged( EventArgs e ) {

      // 테마가 변경될 때도, CheckBox와 PlusMinus 의 크기가 변경된다.
      checkBoxWidth = 0;
      checkBoxHeight = 0;
      plusMinusWidth = 0;
      plusMinusHeight = 0;

      base.OnThemeChanged( e );
    }
    #region 속성들
    /// <summary>
    /// True only when every bit of flag is set. All callers here pass one bit.
    /// </summary>
    private bool GetTreeStyle( GTreeViewStyles flag ) {
      return ( treeStyles & flag ) == flag;
    }

    private void SetTreeStyle( GTreeViewStyles flag, bool value ) {
      treeStyles = value ? treeStyles | flag : treeStyles & ~flag;
    }

    /// <summary>
    /// The designer calls these by naming convention. Resetting to -1 makes Indent and ItemHeight
    /// fall back to their computed defaults.
    /// </summary>
    private void ResetIndent() {
      indent = -1;
    }

    private void ResetItemHeight() {
      itemHeight = -1;
    }

    private bool ShouldSerializeIndent() {
      return indent != -1;
    }

    private bool ShouldSerializeItemHeight() {
      return itemHeight != -1;
    }

    /// <summary>
    /// An empty color in the property store means not set, so the getters substitute system colors
    /// and nothing is serialized.
    /// </summary>
    private bool ShouldSerializeHighlightForeColor() {
      return !Properties.GetColor( KeyHighlightForeColor ).IsEmpty;
    }

    private bool ShouldSerializeHighlightBackColor() {
      return !Properties.GetColor( KeyHighlightBackColor ).IsEmpty;
    }

    private bool ShouldSerializeHighlightNoFocusForeColor() {
      return !Properties.GetColor( KeyHighlightNoFocusForeColor ).IsEmpty;
    }

    private bool ShouldSerializeHighlightNoFocusBackColor() {
      return !Properties.GetColor( KeyHighlightNoFocusBackColor ).IsEmpty;
    }

    private bool ShouldSerializeHotlightForeColor() {
      return !Properties.GetColor( KeyHotlightForeColor ).IsEmpty;
    }

    private bool ShouldSerializeHotlightBackColor() {
      return !Properties.GetColor( KeyHotlightBackColor ).IsEmpty;
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public GTreeViewInsertMarkPos InsertMarkPos {
      get {
        return insertMarkPos;
      }
      // Only derived classes can move the mark this way, and a change repaints the whole control
      // rather than the mark's band.
      protected set {
        if( value != insertMarkPos ) {
          insertMarkPos = value;
          Invalidate();
        }
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public GTreeNode InsertMarkNode {
      get {
        return insertMarkNode;
      }
      protected set {
        if( value != insertMarkNode ) {
          insertMarkNode = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// A band around the insertion edge. Example with the default mark size 6, node Top 40, Height
    /// 20, Bottom 60: Before gives top 34 and bottom 44, After gives top 54 and bottom 64, Child
    /// gives the same as After shifted right by indent.
    /// </summary>
    [Browsable( false )]
    public Rectangle InsertMarkRect {
      get {
        Rectangle bounds = Rectangle.Empty;
        if( insertMarkNode != null ) {
          bounds = insertMarkNode.GetItemPortionRect( GTreeItemBoundsPortion.Entire );
          if( !bounds.IsEmpty ) {
            int left = bounds.Left;
            int top = bounds.Top;
            int right = bounds.Right;
            int bottom = bounds.Bottom;

            switch( insertMarkPos ) {
            case GTreeViewInsertMarkPos.Before:
              // Bottom minus Height equals Top, so Before collapses the band onto the node's upper
              // edge.
              bottom = bounds.Bottom - bounds.Height;
              break;
            case GTreeViewInsertMarkPos.After:
              top = bounds.Bottom;
              break;
            case GTreeViewInsertMarkPos.Child:
              top = bounds.Bottom;
              left += indent;
              break;
            }

            top -= InsertMarkSize;
            bottom += InsertMarkSize / 2 + 1;
            // The band always runs to near the client's right edge, whatever the node's own width.
            right = ClientRectangle.Right - InsertMarkSize;

            bounds = Rectangle.FromLTRB( left, top, right, bottom );
          }
        }
        return bounds;
      }
    }
    /// <summary>
    /// Per axis, the larger of the padded client size and AutoScrollMinSize. Example: client
    /// 200x100 and min size 350x80 give 350x100.
    /// </summary>
    protected Size ScrollRange {
      get {
        Rectangle clientRect = PaddingClientRectangle;
        int width = clientRect.Width;
        int height = clientRect.Height;

        Size scrollRange = AutoScrollMinSize;
        if( scrollRange.Width > width ) {
          width = scrollRange.Width;
        }
        if( scrollRange.Height > height ) {
          height = scrollRange.Height;
        }

        return new Size( width, height );
      }
    }

    protected override Size DefaultSize {
      get {
        return new Size( 120, 96 );
      }
    }

    protected override ImeMode DefaultImeMode {
      get {
        return ImeMode.Disable;
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( TreeViewDrawMode.Normal )]
    public TreeViewDrawMode DrawMode {
      get {
        return drawMode;
      }
      set {
        if( value != drawMode ) {
          drawMode = value;
          Invalidate();
        }
      }
    }

    /// <summary>
    /// With Fixed, every row is ItemHeight tall and the top node is found by index. Other modes use
    /// each node's NodeHeight and search by accumulated position.
    /// </summary>
    public TreeViewSizeMode SizeMode {
      get {
        return sizeMode;
      }
      set {
        if( value != sizeMode ) {
          sizeMode = value;
          // The extent is rebuilt before the top node is searched, because the search reads the
          // scroll position that the new extent may clamp.
          UpdateExtent();
          UpdateTopNode();
          Invalidate();
        }
      }
    }

    internal bool TopNodeDirty {
      get {
        return GetTreeStyle( GTreeViewStyles.TopNodeDirty );
      }
      set {
        SetTreeStyle( GTreeViewStyles.TopNodeDirty, value );
      }
    }

    internal bool ShownIndexDirty {
      get {
        return GetTreeStyle( GTreeViewStyles.ShownIndexDirty );
      }
      set {
        SetTreeStyle( GTreeViewStyles.ShownIndexDirty, value );
      }
    }

    /// <summary>
    /// First top-level node, whether or not it is scrolled into view. Null for an empty tree.
    /// </summary>
    [Browsable( false )]
    public GTreeNode FirstNode {
      get {
        if( nodes.Count > 0 ) {
          return nodes[0];
        }
        else {
          return null;
        }
      }
    }

    [Browsable( false )]
    public GTreeNode FirstVisibleNode {
      get {
        return rootNode.FirstVisibleNode;
      }
    }

    [Browsable( false )]
    public GTreeNode LastVisibleNode {
      get {
        return rootNode.LastVisibleNode;
      }
    }

    /// <summary>
    /// One-based position of the top row among visible nodes, or -1 when nothing is visible.
    /// </summary>
    [Browsable( false )]
    public int TopShownIndex {
      get {
        if( TopNodeDirty ) {
          UpdateTopNode();
        }
        if( topNode != null ) {
          return topNode.shownIndex;
        }
        return -1;
      }
    }

    [Browsable( false )]
    public GTreeNode TopNode {
      get {
        if( TopNodeDirty ) {
          UpdateTopNode();
        }
        return topNode;
      }
    }

    /// <summary>
    /// Rectangle of the top row: x starts at the padded left minus the horizontal scroll (left 2
    /// scrolled 30 gives -28), and width is the full scroll range. GetNodeAt, painting and width
    /// computation step it downward row by row.
    /// </summary>
    [Browsable( false )]
    public Rectangle TopNodeBounds {
      get {
        if( TopNodeDirty ) {
          UpdateTopNode();
        }

        Rectangle clientRect = PaddingClientRectangle;
        Rectangle controlRect = ClientRectangle;
        Size scrollRange = ScrollRange;
        Point scrollPos = AutoScrollPosition;

        int itemHeight = ItemHeight;
        // In non-fixed modes the first row takes the top node's own height. Callers adjust the
        // height for each following row.
        if( sizeMode != TreeViewSizeMode.Fixed && topNode != null ) {
          itemHeight = topNode.NodeHeight;
        }

        // Adjust for AutoScroll
        Rectangle bounds = new Rectangle( clientRect.Left - scrollPos.X,
                                          topNodeOffset,
                                          scrollRange.Width,
                                          itemHeight );
        return bounds;
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public GTreeNode HotLightNode {
      get {
        return hotLightNode;
      }
      // The tooltip is told the mouse left before the node changes and entered afterwards. The
      // repaint happens only if hot tracking is on or both hotlight colors are set.
      set {
        if( value != hotLightNode ) {
          SendToolTipMouseLeave();
          hotLightNode = value;
          if( HotTracking || ( !HotlightBackColor.IsEmpty && !HotlightForeColor.IsEmpty ) ) {
            Invalidate();
          }
          if( value != null ) {
            SendToolTipMouseEnter();
          }
          OnHotLightNodeChanged( EventArgs.Empty );
        }
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public GTreeNode SelectedNode {
      get {
        return selectedNode;
      }
      // Routed through ChangeSelectedNode with all flags true, so BeforeSelect can cancel it.
      // Setting null clears the focus node's flag and raises SelectedNodeChanged without
      // BeforeSelect.
      set {
        ChangeSelectedNode( value,
                            TreeViewAction.Unknown,
                            true,
                            true,
                            true );
      }
    }
    #endregion

    #region DORLAVIO 전용 속성들
    [Editor( typeof( SkinNameAndPartTypeEditor ), typeof( UITypeEditor ) )]
    [Browsable( true )]
    [Category( "DORLAVIO" )]
    [DefaultValue( DefaultSkin )]
    public string BackgroundSkin {
      get {
        return skinHelper.SkinName;
      }
      // The view repaints even when the name is unchanged, and the glyph-size caches are not
      // cleared here.
      set {
        skinHelper.SkinName = value;
        Invalidate();
      }
    }

    [Browsable( true )]
    [Category( "DORLAVIO" )]
    [DefaultValue( DefaultCheckBoxSkin )]
    [Editor( typeof( SkinNameTypeEditor ), typeof( UITypeEditor ) )]
    public string CheckBoxSkin {
      get {
        return checkBoxSkin.SkinName;
      }
      set {
        checkBoxSkin.SkinName = value;
        Invalidate();
      }
    }

    [Browsable( true )]
    [Category( "DORLAVIO" )]
    [Editor( typeof( SkinNameTypeEditor ), typeof( UITypeEditor ) )]
    [DefaultValue( "" )]
    public string PlusMinusSkin {
      get {
        return plusMinusSkin.SkinName;
      }
      set {
        plusMinusSkin.SkinName = value;
        Invalidate();
      }
    }

    public override Color BackColor {
      // When BackColor has not been set explicitly, this returns the window color instead of an
      // inherited ambient color. ForeColor does the same with the window text color.
      get {
        if( ShouldSerializeBackColor() )
          return base.BackColor;
        else
          return SystemColors.Window;
      }
      set {
        base.BackColor = value;
      }
    }

    public override Color ForeColor {
      get {
        if( ShouldSerializeForeColor() )
          return base.ForeColor;
        else
          return SystemColors.WindowText;
      }
      set {
        base.ForeColor = value;
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public override string Text {
      get {
        return base.Text;
      }
      set {
        base.Text = value;
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public new GControlCollection GControls {
      get {
        return base.GControls;
      }
    }

    /// <summary>
    /// Applies only when no background skin state loads. In that case OnPaintBorder draws the skin
    /// over the whole bounds instead of a border.
    /// </summary>
    protected override BorderStyle DefaultBorderStyle {
      get {
        return BorderStyle.Fixed3D;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [DefaultValue( false )]
    [Browsable( false )]
    public new bool AutoScroll {
      get {
        return base.AutoScroll;
      }
      set {
        base.AutoScroll = value;
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [DefaultValue( false )]
    [Browsable( false )]
    public new Size AutoScrollMinSize {
      get {
        return base.AutoScrollMinSize;
      }
      set {
        base.AutoScrollMinSize = value;
      }
    }

    /// <summary>
    /// An explicit itemHeight wins. Otherwise the height is the largest of the image heights, the
    /// plus/minus glyph height when shown, and font height plus a scaled 3. Example at scale 1:
    /// 16px images, 9px glyph, 13px font give 16; a 15px font gives 18.
    /// </summary>
    protected int ActualItemHeight {
      get {
        int height = itemHeight;
        if( height > 0 ) {
          return height;
        }

        // Actual Height depends on ImageList and FontHeight
        if( imageList != null && stateImageList != null ) {
          height = Math.Max( imageList.ImageSize.Height,
                             stateImageList.ImageSize.Height );
        }
        else if( imageList != null ) {
          height = imageList.ImageSize.Height;
        }
        else if( stateImageList != null ) {
          height = stateImageList.ImageSize.Height;
        }
        if( ShowPlusMinus ) {
          height = Math.Max( height, PlusMinusSize.Height );
        }
        return Math.Max( height, FontHeight + SkinUtils.ScaleVarToScreen( 3 ) );
      }
    }

    [RefreshProperties( RefreshProperties.Repaint )]
    [DefaultValue( 16 )]
    [Category( "Behavior" )]
    public virtual int ItemHeight {
      get {
        return ActualItemHeight;
      }
      // Accepts -1 (back to computed height) or a positive value; 0 and values below -1 throw. The
      // extent is rebuilt before the top node, as in SizeMode.
      set {
        if( itemHeight != value ) {
          if( value == 0 || value < ( -1 ) ) {
            throw new ArgumentOutOfRangeException( "ItemHeight" );
          }
          itemHeight = (short) value;
          UpdateExtent();
          UpdateTopNode();
          Invalidate();
        }
      }
    }

    [DefaultValue( 0 )]
    [Category( "Behavior" )]
    [Localizable( true )]
    public int HorizontalExtent {
      get {
        return horizontalExtent;
      }
      // The new value is not validated. UpdateHorizontalExtent pushes it straight into the scroll
      // width, and zero means the widest item is measured instead.
      set {
        if( value != horizontalExtent ) {
          horizontalExtent = value;
          UpdateHorizontalExtent();
          Invalidate();
        }
      }
    }

    [DefaultValue( true )]
    [Category( "Behavior" )]
    [Localizable( true )]
    public bool HorizontalScrollbar {
      get {
        return GetTreeStyle( GTreeViewStyles.HorizontalScrollbar );
      }
      // Turning it off makes CalcExtent report width 0 and UpdateHorizontalExtent do nothing, so
      // no horizontal scroll range remains.
      set {
        if( value != HorizontalScrollbar ) {
          SetTreeStyle( GTreeViewStyles.HorizontalScrollbar, value );
          maxWidth = -1;
          UpdateExtent();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool HotTracking {
      get {
        return GetTreeStyle( GTreeViewStyles.HotTracking );
      }
      set {
        if( value != HotTracking ) {
          SetTreeStyle( GTreeViewStyles.HotTracking, value );
          // Without a hot node, nothing drawn depends on the flag, so the repaint is skipped.
          if( hotLightNode != null ) { // Invalidate only when the node is hot tracked.
            Invalidate();
          }
        }
      }
    }

    /// <summary>
    /// Checked in order: a fixed extent, then -1 for owner-drawn modes whose widths cannot be
    /// known, then the cache, then a full walk of visible nodes. An empty tree yields -1, which
    /// leaves the cache unknown, so the walk repeats on every call.
    /// </summary>
    protected virtual int MaxItemWidth {
      get {
        if( horizontalExtent > 0 ) {
          // just use the HorizontalExtent property
          return horizontalExtent;
        }

        if( DrawMode != TreeViewDrawMode.Normal ) {
          // Don't know how wide the user might make items
          return -1;
        }

        if( maxWidth > -1 ) {
          return maxWidth;
        }

        maxWidth = ComputeMaxItemWidth( maxWidth, false );
        return maxWidth;
      }
    }

    [Browsable( false )]
    public bool IsMultiSelectionMode {
      get {
        return selectionMode == SelectionMode.MultiExtended ||
               selectionMode == SelectionMode.MultiSimple;
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( SelectionMode.One )]
    public SelectionMode SelectionMode {
      get {
        return selectionMode;
      }
      // ClearSelected runs while the old mode is still set. Leaving a multi mode therefore clears
      // every visible node's selection flag, not just the focus node.
      set {
        if( value != selectionMode ) {
          extendStartNode = null;
          if( value == SelectionMode.One ||
              value == SelectionMode.None ) {
            ClearSelected();
          }
          selectionMode = value;
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool LineScroll {
      get {
        return GetTreeStyle( GTreeViewStyles.LineScroll );
      }
      set {
        // No repaint is needed, because the flag only affects how the next scroll is snapped.
        SetTreeStyle( GTreeViewStyles.LineScroll, value );
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool FullRowSelect {
      get {
        return GetTreeStyle( GTreeViewStyles.FullRowSelect );
      }
      set {
        if( value != FullRowSelect ) {
          SetTreeStyle( GTreeViewStyles.FullRowSelect, value );
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool ShowRootLines {
      get {
        return GetTreeStyle( GTreeViewStyles.ShowRootLines );
      }
      // Root lines change how far items are indented, so the cached width is dropped and the
      // horizontal range rebuilt. The plus/minus, checkbox and checkbox-position setters do the
      // same.
      set {
        if( value != ShowRootLines ) {
          SetTreeStyle( GTreeViewStyles.ShowRootLines, value );
          maxWidth = -1;
          UpdateHorizontalExtent();
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool ShowLines {
      get {
        return GetTreeStyle( GTreeViewStyles.ShowLines );
      }
      set {
        if( value != ShowLines ) {
          SetTreeStyle( GTreeViewStyles.ShowLines, value );
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool ShowPlusMinus {
      get {
        return GetTreeStyle( GTreeViewStyles.ShowPlusMinus );
      }
      set {
        if( value != ShowPlusMinus ) {
          SetTreeStyle( GTreeViewStyles.ShowPlusMinus, value );
          maxWidth = -1;
          UpdateHorizontalExtent();
          Invalidate();
        }
      }
    }

    [DefaultValue( false )]
    [Category( "Behavoir" )]
    public bool CheckBoxes {
      get {
        return GetTreeStyle( GTreeViewStyles.CheckBoxes );
      }
      set {
        if( value != CheckBoxes ) {
          SetTreeStyle( GTreeViewStyles.CheckBoxes, value );
          maxWidth = -1;
          UpdateHorizontalExtent();
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool CheckBoxAtFirst {
      get {
        return GetTreeStyle( GTreeViewStyles.CheckBoxAtFirst );
      }
      set {
        if( value != CheckBoxAtFirst ) {
          SetTreeStyle( GTreeViewStyles.CheckBoxAtFirst, value );
          maxWidth = -1;
          UpdateHorizontalExtent();
          Invalidate();
        }
      }
    }

    [Browsable( false )]
    public Size PlusMinusSize {
      get {
        if( plusMinusSkin.IsSkinValid ) {
          return plusMinusSkin.SkinPart.SkinSize;
        }
        else {
          if( plusMinusWidth <= 0 || plusMinusHeight <= 0 ) {
            TreeViewGlyphState state = TreeViewGlyphState.Closed;
            using( DeviceContext dc = DeviceContext.FromCompatibleDC( IntPtr.Zero ) ) {
              Size size = TreeViewRenderer.GetGlyphSize( dc, state );
              plusMinusWidth = (short) size.Width;
              plusMinusHeight = (short) size.Height;
            }
          }
          return new Size( plusMinusWidth, plusMinusHeight );
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool CheckBoxSelectMode {
      get {
        return GetTreeStyle( GTreeViewStyles.CheckBoxSelectMode );
      }
      // Turning it on copies each node's selection into its Checked state. Turning it off leaves
      // the checks as they are.
      set {
        if( value != CheckBoxSelectMode ) {
          SetTreeStyle( GTreeViewStyles.CheckBoxSelectMode, value );
          if( value ) {
            ResetItemsCheckBoxSelect();
          }
        }
      }
    }

    /*
     * CheckBox 사이즈를 구한다.
     */
    [Browsable( false )]
    public Size CheckBoxSize {
      // Same scheme as PlusMinusSize, measured with the unchecked-normal checkbox glyph and stored
      // as shorts.
      get {
        if( checkBoxSkin.IsSkinValid ) {
          return checkBoxSkin.SkinPart.SkinSize;
        }
        else {
          if( checkBoxWidth <= 0 || checkBoxHeight <= 0 ) {
            using( DeviceContext dc = DeviceContext.FromCompatibleDC( IntPtr.Zero ) ) {
              Size size = CheckBoxRenderer.GetGlyphSize( dc, CheckBoxState.UncheckedNormal );
              checkBoxWidth = (short) size.Width;
              checkBoxHeight = (short) size.Height;
            }
          }

          return new Size( checkBoxWidth, checkBoxHeight );
        }
      }
    }

    [DefaultValue( false )]
    [Category( "Behavior" )]
    public bool CheckBoxThreeState {
      get {
        return GetTreeStyle( GTreeViewStyles.CheckBoxThreeState );
      }
      set {
        if( value != CheckBoxThreeState ) {
          SetTreeStyle( GTreeViewStyles.CheckBoxThreeState, value );
          Invalidate();
        }
      }
    }

    /// <summary>
    /// False between BeginUpdate and the matching EndUpdate. The incremental width updaters then
    /// drop the cache instead of maintaining it.
    /// </summary>
    [Browsable( false )]
    public bool CanUpdate {
      get {
        return !LayoutSuspended;
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( true )]
    public bool CheckOnClick {
      get {
        return GetTreeStyle( GTreeViewStyles.CheckOnClick );
      }
      set {
        if( value != CheckOnClick ) {
          SetTreeStyle( GTreeViewStyles.CheckOnClick, value );
        }
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool MouseInCheckBox {
      get {
        return GetTreeStyle( GTreeViewStyles.MouseInCheckBox );
      }
      // Only the hot node is repainted, because the checkbox hover look appears on that node.
      protected set {
        if( value != MouseInCheckBox ) {
          SetTreeStyle( GTreeViewStyles.MouseInCheckBox, value );
          GTreeNode node = HotLightNode;
          if( node != null ) {
            node.Invalidate();
          }
        }
      }
    }

    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    private bool PressedNodeIsExpanded {
      get {
        return GetTreeStyle( GTreeViewStyles.PressedNodeIsExpanded );
      }
      set {
        SetTreeStyle( GTreeViewStyles.PressedNodeIsExpanded, value );
      }
    }

    [Browsable( false )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    public bool PressedCheckBox {
      get {
        return GetTreeStyle( GTreeViewStyles.PressedCheckBox );
      }
      // Set by a press that started on an enabled checkbox. Mouse-up toggles the check only while
      // it is still set, and each release clears it.
      protected set {
        if( value != PressedCheckBox ) {
          SetTreeStyle( GTreeViewStyles.PressedCheckBox, value );
          GTreeNode node = HotLightNode;
          if( node != null ) {
            node.Invalidate();
          }
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( false )]
    public bool LabelEdit {
      get {
        return GetTreeStyle( GTreeViewStyles.LabelEdit );
      }
      // When on, a plain click on the label of the node that is already selected starts a timer
      // that begins editing after the double-click interval.
      set {
        if( LabelEdit != value ) {
          SetTreeStyle( GTreeViewStyles.LabelEdit, value );
        }
      }
    }

    /// <summary>
    /// Unset reads as 19 scaled to the screen. The setter throws for negative values or values
    /// above MaxIndent and raises values below MinIndent; with the unscaled minimum, 3 becomes 5.
    /// </summary>
    [Category( "Behavior" )]
    public int Indent {
      get {
        if( indent != -1 ) {
          return indent;
        }
        return SkinUtils.ScaleVarToScreen( 19 );
      }
      set {
        if( value != indent ) {
          if( value < 0 ) {
            throw new ArgumentOutOfRangeException( "Indent" );
          }
          if( value > MaxIndent ) {
            throw new ArgumentOutOfRangeException( "Indent" );
          }
          if( value < MinIndent ) {
            value = MinIndent;
          }
          indent = (short) value;
          maxWidth = -1;
          UpdateHorizontalExtent();
          Invalidate();
        }
      }
    }

    [DefaultValue( true )]
    [Category( "Behavior" )]
    public bool HideSelection {
      get {
        return GetTreeStyle( GTreeViewStyles.HideSelection );
      }
      set {
        if( value != HideSelection ) {
          SetTreeStyle( GTreeViewStyles.HideSelection, value );
          Invalidate();
        }
      }
    }
    [Browsable( false )]
    public Color ActualHighlightForeColor {
      // Picks the focused or unfocused highlight pair, so the selection look changes with focus.
      get {
        return Focused ? HighlightForeColor : HighlightNoFocusForeColor;
      }
    }

    [Browsable( false )]
    public Color ActualHighlightBackColor {
      get {
        return Focused ? HighlightBackColor : HighlightNoFocusBackColor;
      }
    }

    [Category( "Appearance" )]
    public Color HighlightNoFocusForeColor {
      get {
        Color color = Properties.GetColor( KeyHighlightNoFocusForeColor );
        return ( color.IsEmpty ? SystemColors.ControlText : color );
      }
      set {
        if( value != HighlightNoFocusForeColor ) {
          Properties.SetColor( KeyHighlightNoFocusForeColor, value );
          Invalidate();
        }
      }
    }

    [Category( "Appearance" )]
    public Color HighlightNoFocusBackColor {
      get {
        Color color = Properties.GetColor( KeyHighlightNoFocusBackColor );
        return ( color.IsEmpty ? SystemColors.ButtonFace : color );
      }
      set {
        if( value != HighlightNoFocusBackColor ) {
          Properties.SetColor( KeyHighlightNoFocusBackColor, value );
          Invalidate();
        }
      }
    }

    [Category( "Appearance" )]
    public Color HighlightForeColor {
      get {
        Color color = Properties.GetColor( KeyHighlightForeColor );
        return ( color.IsEmpty ? SystemColors.HighlightText : color );
      }
      set {
        if( value != HighlightForeColor ) {
          Properties.SetColor( KeyHighlightForeColor, value );
          Invalidate();
        }
      }
    }

    [Category( "Appearance" )]
    public Color HighlightBackColor {
      get {
        Color color = Properties.GetColor( KeyHighlightBackColor );
        return ( color.IsEmpty ? SystemColors.Highlight : color );
      }
      set {
        if( value != HighlightBackColor ) {
          Properties.SetColor( KeyHighlightBackColor, value );
          Invalidate();
        }
      }
    }

    /// <summary>
    /// No default color: empty means no hotlight color. HotLightNode repaints on hover changes only
    /// when both hotlight colors are set, unless HotTracking is on.
    /// </summary>
    [Category( "Appearance" )]
    public Color HotlightForeColor {
      get {
        Color color = Properties.GetColor( KeyHotlightForeColor );
        return color;
      }
      set {
        if( value != HotlightForeColor ) {
          Properties.SetColor( KeyHotlightForeColor, value );
          Invalidate();
        }
      }
    }

    [Category( "Appearance" )]
    public Color HotlightBackColor {
      get {
        Color color = Properties.GetColor( KeyHotlightBackColor );
        return color;
      }
      set {
        if( value != HotlightBackColor ) {
          Properties.SetColor( KeyHotlightBackColor, value );
          Invalidate();
        }
      }
    }

    [DefaultValue( typeof( Color ), "Control" )]
    [Category( "Appearance" )]
    public Color LineColor {
      get {
        return lineColor;
      }
      set {
        if( value != lineColor ) {
          lineColor = value;
          Invalidate();
        }
      }
    }

    [DefaultValue( typeof( Color ), "Black" )]
    [Category( "Appearance" )]
    public Color InsertMarkColor {
      get {
        // Read through the property store with Black as the fallback, which matches the
        // DefaultValue attribute.
        return Properties.GetColor( KeyInsertMarkColor, Color.Black );
      }
      set {
        if( value != InsertMarkColor ) {
          Properties.SetColor( KeyInsertMarkColor, value );
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( null )]
    [RefreshProperties( RefreshProperties.All )]
    public ImageList ImageList {
      get {
        return imageList;
      }
      // A new delegate for the same instance method compares equal to the one added earlier, so
      // the -= reliably unsubscribes from the previous list. When a list is disposed,
      // DetachImageList drops the reference.
      set {
        if( value != imageList ) {
          EventHandler handleRecreate = new EventHandler( DetachImageList );
          if( imageList != null ) {
            imageList.Disposed -= handleRecreate;
          }
          imageList = value;
          if( value != null ) {
            value.Disposed += handleRecreate;
          }
          // Despite its name, AutoSetItemHeight widens the indent to fit the images and rebuilds
          // the extent; ActualItemHeight already reads the image heights.
          AutoSetItemHeight();
          Invalidate();
        }
      }
    }

    [RefreshProperties( RefreshProperties.All )]
    [DefaultValue( null )]
    [Category( "Behavior" )]
    public ImageList StateImageList {
      get {
        return stateImageList;
      }
      set {
        if( value != stateImageList ) {
          EventHandler handleRecreate = new EventHandler( DetachStateImageList );
          if( stateImageList != null ) {
            stateImageList.Disposed -= handleRecreate;
          }
          stateImageList = value;
          if( value != null ) {
            value.Disposed += handleRecreate;
          }
          AutoSetItemHeight();
          Invalidate();
        }
      }
    }

    [Category( "Behavior" )]
    [DefaultValue( @"\" )]
    public string PathSeparator {
      get {
        return pathSeparator;
      }
      set {
        pathSeparator = value;
      }
    }

    [MergableProperty( false )]
    [Category( "Behavior" )]
    [DesignerSerializationVisibility( DesignerSerializationVisibility.Content )]
    public GTreeNodeCollection Nodes {
      get {
        return nodes;
      }
    }

    [Browsable( true )]
    public new TextRenderingHint TextRenderingHint {
      get {
        return base.TextRenderingHint;
      }
      set {
        base.TextRenderingHint = value;
      }
    }

    [Browsable( true )]
    public override bool UseCompatibleTextRendering {
      get {
        return base.UseCompatibleTextRendering;
      }
      set {
        base.UseCompatibleTextRendering = value;
      }
    }

    /// <summary>
    /// Lets the UseCompatibleTextRendering switch exposed above take effect in the base class.
    /// </summary>
    protected override bool SupportsUseCompatibleTextRendering {
      get {
        return true;
      }
    }


    [DesignerSerializationVisibility( DesignerSerializationVisibility.Hidden )]
    [Browsable( false )]
    public new DockOrderRules DockRules {
      get {
        return base.DockRules;
      }
      protected set {
        base.DockRules = value;
      }
    }

    /// <summary>
    /// Keys into the Events handler list. They are static and compared by identity, so all
    /// instances share the key set while keeping their own handler lists.
    /// </summary>
    private static readonly object EventDrawNode = new object();
    private static readonly object EventBeforeCheck = new object();
    private static readonly object EventAfterCheck = new object();
    private static readonly object EventSelectedNodeChanged = new object();
    private static readonly object EventHotlightNodeChanged = new object();
    private static readonly object EventBeforeCollapse = new object();
    private static readonly object EventBeforeExpand = new object();
    private static readonly object EventBeforeSelect = new object();
    private static readonly object EventAfterCollapse = new object();
    private static readonly object EventAfterExpand = new object();
    private static readonly object EventAfterSelect = new object();
    private static readonly object EventNodeMouseHover = new object();
    private static readonly object EventNodeMouseClick = new object();
    private static readonly object EventNodeMouseDoubleClick = new object();
    private static readonly object EventBeforeEdit = new object();
    private static readonly object EventAfterEdit = new object();
    private static readonly object EventItemDrag = new object();

    [Category( "Behavior" )]
    public event DrawGTreeNodeEventHandler DrawNode {
      add {
        Events.AddHandler( EventDrawNode, value );
      }
      remove {
        Events.RemoveHandler( EventDrawNode, value );
      }
    }
    /// <summary>
    /// Raised before a check change by ToggleCheckState and TreeViewBeforeCheck. Setting Cancel
    /// keeps the node's current state, and AfterCheck is then not raised.
    /// </summary>
    [Category( "Behavior" )]
    public event GTreeViewCancelEventHandler BeforeCheck {
      add {
        Events.AddHandler( EventBeforeCheck, value );
      }
      remove {
        Events.RemoveHandler( EventBeforeCheck, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeViewEventHandler AfterCheck {
      add {
        Events.AddHandler( EventAfterCheck, value );
      }
      remove {
        Events.RemoveHandler( EventAfterCheck, value );
      }
    }
    /// <summary>
    /// Raised once per selection gesture after the per-node BeforeSelect and AfterSelect events,
    /// including bulk changes from SelectAll and range selection.
    /// </summary>
    [Category( "Property Changed" )]
    public event EventHandler SelectedNodeChanged {
      add {
        Events.AddHandler( EventSelectedNodeChanged, value );
      }
      remove {
        Events.RemoveHandler( EventSelectedNodeChanged, value );
      }
    }
    [Category( "Property Changed" )]
    public event EventHandler HotlightNodeChanged {
      add {
        Events.AddHandler( EventHotlightNodeChanged, value );
      }
      remove {
        Events.RemoveHandler( EventHotlightNodeChanged, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeViewCancelEventHandler BeforeCollapse {
      add {
        Events.AddHandler( EventBeforeCollapse, value );
      }
      remove {
        Events.RemoveHandler( EventBeforeCollapse, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeViewCancelEventHandler BeforeExpand {
      add {
        Events.AddHandler( EventBeforeExpand, value );
      }
      remove {
        Events.RemoveHandler( EventBeforeExpand, value );
      }
    }

    /// <summary>
    /// Raised per node from ChangeSelectedNode and SetSelected. Cancel stops that node's change
    /// only, and keyboard navigation then tries the next candidate node.
    /// </summary>
    [Category( "Behavior" )]
    public event GTreeViewCancelEventHandler BeforeSelect {
      add {
        Events.AddHandler( EventBeforeSelect, value );
      }
      remove {
        Events.RemoveHandler( EventBeforeSelect, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeViewEventHandler AfterCollapse {
      add {
        Events.AddHandler( EventAfterCollapse, value );
      }
      remove {
        Events.RemoveHandler( EventAfterCollapse, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeViewEventHandler AfterExpand {
      add {
        Events.AddHandler( EventAfterExpand, value );
      }
      remove {
        Events.RemoveHandler( EventAfterExpand, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeViewEventHandler AfterSelect {
      add {
        Events.AddHandler( EventAfterSelect, value );
      }
      remove {
        Events.RemoveHandler( EventAfterSelect, value );
      }
    }

    /// <summary>
    /// Raised on every mouse move over a node's selectable area, not only when the pointer enters
    /// it.
    /// </summary>
    [Category( "Action" )]
    public event GTreeNodeMouseHoverEventHandler NodeMouseHover {
      add {
        Events.AddHandler( EventNodeMouseHover, value );
      }
      remove {
        Events.RemoveHandler( EventNodeMouseHover, value );
      }
    }
    /// <summary>
    /// Reported for pressedNode, so the node is the one pressed, even if the click event arrives
    /// after the pointer moved.
    /// </summary>
    [Category( "Behavior" )]
    public event GTreeNodeMouseClickEventHandler NodeMouseClick {
      add {
        Events.AddHandler( EventNodeMouseClick, value );
      }
      remove {
        Events.RemoveHandler( EventNodeMouseClick, value );
      }
    }

    [Category( "Behavior" )]
    public event GTreeNodeMouseClickEventHandler NodeMouseDoubleClick {
      add {
        Events.AddHandler( EventNodeMouseDoubleClick, value );
      }
      remove {
        Events.RemoveHandler( EventNodeMouseDoubleClick, value );
      }
    }
    [Category( "Behavior" )]

    public event GTreeNodeLabelEditEventHandler BeforeLabelEdit {
      add {
        Events.AddHandler( EventBeforeEdit, value );
      }
      remove {
        Events.RemoveHandler( EventBeforeEdit, value );
      }
    }
    [Category( "Behavior" )]
    public event GTreeNodeLabelEditEventHandler AfterLabelEdit {
      add {
        Events.AddHandler( EventAfterEdit, value );
      }
      remove {
        Events.RemoveHandler( EventAfterEdit, value );
      }
    }
    [Category( "Action" )]
    public event ItemDragEventHandler ItemDrag {
      add {
        Events.AddHandler( EventItemDrag, value );
      }
      remove {
        Events.RemoveHandler( EventItemDrag, value );
      }
    }
    #endregion

    /// <summary>
    /// Runs when the assigned image list is disposed. The view forgets the list and repaints
    /// without images.
    /// </summary>
    private void DetachImageList( object sender, EventArgs e ) {
      imageList = null;
      Invalidate();
    }

    private void DetachStateImageList( object sender, EventArgs e ) {
      stateImageList = null;
      Invalidate();
    }

    /// <summary>
    /// An unset indent (-1) is always smaller, so it becomes image width plus 3; 16px images give
    /// 19. This bypasses the Indent setter's range checks, and the cached width is dropped before
    /// the extent is rebuilt.
    /// </summary>
    private void AutoSetItemHeight() {
      if( imageList != null ) {
        if( indent < imageList.ImageSize.Width + 3 ) {
          indent = (short) ( imageList.ImageSize.Width + 3 );
        }
      }
      maxWidth = -1;
      UpdateExtent();
    }

    public void ExpandAll() {
      rootNode.ExpandAll();
    }

    public void CollapseAll() {
      rootNode.CollapseAll();
    }

    /// <summary>
    /// Walks from the first node along NextAnyNode, making each node's check mirror its selection
    /// flag.
    /// </summary>
    private void ResetItemsCheckBoxSelect() {
      if( CheckBoxSelectMode ) {
        for( GTreeNode node = FirstNode; node != null; node = node.NextAnyNode ) {
          node.Checked = node.IsSelectedInternal;
        }
      }
    }

    /// <summary>
    /// In multi modes the focus reference is dropped first, without touching flags or raising
    /// events, and then each visible node's flag is cleared. At most one SelectedNodeChanged is
    /// raised, and EndUpdate(false) skips the extent rebuild. Single modes go through the
    /// SelectedNode setter.
    /// </summary>
    protected void InnerClearSelected( bool raiseSelectionChanged ) {
      switch( SelectionMode ) {
      case SelectionMode.MultiSimple:
      case SelectionMode.MultiExtended:
        BeginUpdate();
        try {
          bool fStateChanged = false;
          ChangeSelectedNode( null, TreeViewAction.Unknown, false, false, false );
          for( GTreeNode node = FirstVisibleNode; node != null; node = node.NextVisibleNode ) {
            if( node.IsSelectedInternal ) {
              fStateChanged = true;
              node.IsSelectedInternal = false;
            }
          }
          if( raiseSelectionChanged && fStateChanged ) {
            OnSelectedNodeChanged( EventArgs.Empty );
          }
        }
        finally {
          EndUpdate( false );
        }
        break;
      default:
        SelectedNode = null;
        break;
      }
    }

    public void ClearSelected() {
      InnerClearSelected( true );
    }

    /// <summary>
    /// Only in multi modes. Flags are set directly on each visible node, so BeforeSelect cannot
    /// veto and AfterSelect is not raised; only one SelectedNodeChanged signals the change.
    /// </summary>
    public void SelectAll() {
      if( IsMultiSelectionMode ) {
        BeginUpdate();
        try {
          bool fStateChanged = false;
          for( GTreeNode node = FirstVisibleNode; node != null; node = node.NextVisibleNode ) {
            if( !node.IsSelectedInternal ) {
              fStateChanged = true;
              node.IsSelectedInternal = true;
            }
          }
          if( fStateChanged ) {
            OnSelectedNodeChanged( EventArgs.Empty );
          }
        }
        finally {
          EndUpdate( false );
        }
      }
    }

    /// <summary>
    /// Applies only when the view and the node both allow check-on-click and the node's checkbox is
    /// enabled. The cycle is Unchecked to Checked, Checked to Indeterminate in three-state mode or
    /// else to Unchecked, and Indeterminate to Unchecked.
    /// </summary>
    private void ToggleCheckState( GTreeNode node, TreeViewAction action ) {
      if( node != null && CheckBoxes && CheckOnClick && node.CheckBoxEnabled && node.CheckOnClick ) {
        CheckState newState;
        switch( node.CheckState ) {
        case CheckState.Unchecked:
          newState = CheckState.Checked;
          break;
        case CheckState.Checked:
          newState = CheckBoxThreeState ? CheckState.Indeterminate : CheckState.Unchecked;
          break;
        default:
          newState = CheckState.Unchecked;
          break;
        }
        ToggleCheckState( node, action, newState );
      }
    }

    /// <summary>
    /// BeforeCheck can veto. Otherwise the state is written through CheckStateInternal and
    /// AfterCheck follows.
    /// </summary>
    internal void ToggleCheckState( GTreeNode node, TreeViewAction action, CheckState newState ) {
      GTreeViewCancelEventArgs e = new GTreeViewCancelEventArgs( node, false, action );
      OnBeforeCheck( e );
      if( !e.Cancel ) {
        node.CheckStateInternal = newState;
        OnAfterCheck( new GTreeViewEventArgs( node ) );
      }
    }

    internal void UpdateShownIndex() {
      if( ShownIndexDirty ) {
        UpdateShownIndex( null );
        ShownIndexDirty = false;
      }
    }

    /// <summary>
    /// With null or the root, numbering restarts at 1 from the first visible node. Otherwise it
    /// continues from the given node's index: a node at 4 followed by three visible nodes gives 5,
    /// 6, 7 and returns 7. It returns -1 when nothing is visible or the start index is unset.
    /// </summary>
    internal int UpdateShownIndex( GTreeNode node ) {
      if( node == null || node == rootNode ) {
        node = rootNode.FirstVisibleNode;
        if( node == null ) {
          return -1;
        }
        node.shownIndex = 1;
      }

      int index = node.shownIndex;
      if( index <= 0 ) {
        return -1;
      }
      while( ( node = node.NextVisibleNode ) != null ) {
        index++;
        node.shownIndex = index;
      }
      return index;
    }

    /// <summary>
    /// Renumbers the children of one parent after it expands: they get parent index + 1 onward,
    /// stopping at the parent's next sibling. It acts only when the first child already has a
    /// positive index, and it marks the top node stale if its index falls in the renumbered span.
    /// </summary>
    internal void UpdateChildsShownIndex( GTreeNode parentNode ) {
      GTreeNode node = parentNode.FirstVisibleNode;
      GTreeNode nextNode = parentNode.NextNode;
      if( node != null && node.shownIndex > 0 ) {
        int index = node.shownIndex = parentNode.shownIndex + 1;
        if( topNode != null && !TopNodeDirty ) {
          int lastIndex = nextNode != null ? nextNode.shownIndex : int.MaxValue;
          if( topNode.shownIndex >= index && topNode.shownIndex <= lastIndex ) {
            TopNodeDirty = true;
          }
        }
        while( ( node = node.NextVisibleNode ) != null && node != nextNode ) {
          index++;
          node.shownIndex = index;
        }
      }
    }

    /// <summary>
    /// A full search from the first visible node at position 0, used whenever the cached top is
    /// unusable.
    /// </summary>
    private void UpdateTopNode() {
      topNode = null;
      topNodePos = 0;
      topNodeOffset = 0;
      GTreeNode node = FirstVisibleNode;
      if( node != null ) {
        UpdateTopNode( node, 0 );
      }
    }

    /// <summary>
    /// Searches forward from startNode. In Fixed mode with height 20 and scroll 50: topIndex =
    /// (50-21)/20 = 1, offset = top - 30, target index 2, which is a row that starts above the
    /// viewport; painting clips it. If startNode is already past the target index, no node matches
    /// and the top is cleared.
    /// </summary>
    private void UpdateTopNode( GTreeNode startNode, int dy ) {
      UpdateShownIndex();
      Rectangle clientRect = PaddingClientRectangle;
      Point scrollPos = AutoScrollPosition;
      GTreeNode node = startNode;

      if( sizeMode == TreeViewSizeMode.Fixed ) {
        int height = ItemHeight;
        int topIndex = 0;
        if( scrollPos.Y > height ) {
          topIndex = ( scrollPos.Y - height - 1 ) / height;
        }
        topNodeOffset = (short) ( clientRect.Top - scrollPos.Y + topIndex * height );
        topIndex++;
        for( int index = node.shownIndex; node != null; node = node.NextVisibleNode, index++ ) {
          if( index == topIndex ) {
            topNode = node;
            TopNodeDirty = false;
            return;
          }
        }
      }
      else {
        // Heights accumulate from topNodePos, and the first node whose bottom reaches the scroll
        // position becomes the top. Example: heights 20, 30, 25 and scroll 45 select the second
        // node at pos 20, offset top - 25.
        int pos = topNodePos;
        for( ; node != null; node = node.NextVisibleNode ) {
          int height = node.NodeHeight;
          if( pos + height >= scrollPos.Y ) {
            topNode = node;
            TopNodeDirty = false;
            topNodePos = pos;
            topNodeOffset = (short) ( clientRect.Top - scrollPos.Y + pos );
            return;
          }
          pos += height;
        }
      }

      // Reached when no node matches. The top is cleared, but the dirty marker is also cleared, so
      // there is no rescan until something marks it again.
      topNode = null;
      topNodeOffset = 0;
      topNodePos = 0;
      TopNodeDirty = false;
    }

    /// <summary>
    /// Mirror of the forward search for upward scrolls: walks PrevVisibleNode. In variable mode it
    /// keeps moving the top up by each previous node's height while the running position is at or
    /// below the scroll position.
    /// </summary>
    private void UpdateTopNodeBackward( GTreeNode startNode, int dy ) {
      UpdateShownIndex();
      Rectangle clientRect = PaddingClientRectangle;
      Point scrollPos = AutoScrollPosition;
      GTreeNode node = startNode;

      if( sizeMode == TreeViewSizeMode.Fixed ) {
        int height = ItemHeight;
        int topIndex = 0;
        if( scrollPos.Y > height ) {
          topIndex = ( scrollPos.Y - height - 1 ) / height;
        }
        topNodeOffset = (short) ( clientRect.Top - scrollPos.Y + topIndex * height );
        topIndex++;
        for( int index = node.shownIndex; node != null; node = node.PrevVisibleNode, index-- ) {
          if( index == topIndex ) {
            topNode = node;
            TopNodeDirty = false;
            return;
          }
        }
      }
      else {
        int startIndex = node.shownIndex;
        int index = startIndex;
        int pos = topNodePos;
        while( node != null ) {
          node = node.PrevVisibleNode;
          // Stops when there is no earlier node or the row above would start above the scroll
          // position. If no step was taken, the existing offset just shifts by -dy. Example: top
          // at pos 50, scroll 30, previous height 25: one step to pos 25, then stop.
          if( node == null || pos < scrollPos.Y ) {
            if( index == startIndex ) {
              topNodeOffset = (short) ( topNodeOffset - dy );
            }
            return;
          }
          int height = node.NodeHeight;
          topNode = node;
          TopNodeDirty = false;
          topNodePos = pos - height;
          topNodeOffset = (short) ( clientRect.Top - scrollPos.Y + pos - height );
          pos -= height;
          index--;
        }
      }

      topNode = null;
      topNodeOffset = 0;
      topNodePos = 0;
      TopNodeDirty = false;
    }

    /// <summary>
    /// Walks rows from the top node, advancing the row rectangle by ItemHeight or each node's
    /// height, and gives up once rows start below the client area. Points beside the text still
    /// hit, because the row spans the full scroll width.
    /// </summary>
    public GTreeNode GetNodeAt( Point pt ) {
      Rectangle clientRect = ClientRectangle;
      Rectangle bounds = TopNodeBounds;
      int lineHeight = ItemHeight;
      for( GTreeNode node = TopNode; node != null; node = node.NextVisibleNode ) {
        if( bounds.Top > clientRect.Bottom ) {
          break;
        }
        if( sizeMode != TreeViewSizeMode.Fixed ) {
          bounds.Height = node.NodeHeight;
        }
        if( bounds.Contains( pt ) ) {
          return node;
        }
        if( sizeMode == TreeViewSizeMode.Fixed ) {
          bounds.Y += lineHeight;
        }
        else {
          bounds.Y += node.NodeHeight;
        }
      }
      return null;
    }

    public GTreeNode GetNodeAt( int x, int y ) {
      return GetNodeAt( new Point( x, y ) );
    }

    /// <summary>
    /// Tests the node's parts in the order plus/minus, image, checkbox (reported as StateImage) and
    /// label; remaining x positions count as indent or right of label. Off any node, Above/Below
    /// and Left/Right bits combine, and points inside the client area below the last node return
    /// None.
    /// </summary>
    public GTreeViewHitTestInfo HitTest( Point pt ) {
      GTreeNode node = GetNodeAt( pt );
      TreeViewHitTestLocations location = TreeViewHitTestLocations.None;
      if( node != null ) {
        Rectangle bounds = node.GetItemBounds( this );
        Rectangle plusMinusRect, checkBoxRect, imageRect, labelRect, selectRect;
        node.CalcItemRects( this, bounds, out plusMinusRect, out checkBoxRect, out imageRect, out labelRect, out selectRect );
        if( plusMinusRect.Contains( pt ) ) {
          location = TreeViewHitTestLocations.PlusMinus;
        }
        else if( imageRect.Contains( pt ) ) {
          location = TreeViewHitTestLocations.Image;
        }
        else if( checkBoxRect.Contains( pt ) ) {
          location = TreeViewHitTestLocations.StateImage;
        }
        else if( labelRect.Contains( pt ) ) {
          location = TreeViewHitTestLocations.Label;
        }
        else if( pt.X < labelRect.Left ) {
          location = TreeViewHitTestLocations.Indent;
        }
        else if( pt.X > labelRect.Right ) {
          location = TreeViewHitTestLocations.RightOfLabel;
        }
      }
      else {
        Rectangle clientRect = PaddingClientRectangle;
        if( pt.Y < clientRect.Top ) {
          location |= TreeViewHitTestLocations.AboveClientArea;
        }
        else if( pt.Y > clientRect.Bottom ) {
          location |= TreeViewHitTestLocations.BelowClientArea;
        }
        if( pt.X < clientRect.Left ) {
          location |= TreeViewHitTestLocations.LeftOfClientArea;
        }
        else if( pt.X > clientRect.Right ) {
          location |= TreeViewHitTestLocations.RightOfClientArea;
        }
      }
      return new GTreeViewHitTestInfo( node, location );
    }

    public GTreeViewHitTestInfo HitTest( int x, int y ) {
      return HitTest( new Point( x, y ) );
    }

    /// <summary>
    /// The bool form maps only to Before or After; use the other overload for Child.
    /// </summary>
    public void SetInsertMark( GTreeNode node, bool after ) {
      GTreeViewInsertMarkPos insertPos = GTreeViewInsertMarkPos.Before;
      if( after ) {
        insertPos = GTreeViewInsertMarkPos.After;
      }
      SetInsertMark( node, insertPos );
    }

    public void SetInsertMark( GTreeNode node, GTreeViewInsertMarkPos insertPos ) {
      // Repaints only when the node or position actually changes. A null node removes the mark.
      if( node != insertMarkNode || insertPos != insertMarkPos ) {
        insertMarkNode = node;
        insertMarkPos = insertPos;
        Invalidate();
      }
    }

    public int GetNodeCount( bool includeSubTrees ) {
      return rootNode.GetNodeCount( includeSubTrees );
    }

    /// <summary>
    /// In Fixed mode, one arrow click on the vertical scrollbar moves exactly one row.
    /// </summary>
    protected override void SyncScrollBars( bool autoScroll ) {
      base.SyncScrollBars( autoScroll );
      if( VerticalScroll != null && SizeMode == TreeViewSizeMode.Fixed ) {
        VerticalScroll.SmallChange = ItemHeight;
      }
    }

    internal void InvokeUpdateExtent() {
      UpdateExtent();
    }

    /// <summary>
    /// Incremental height change when nodes expand or collapse, used instead of a full CalcExtent;
    /// 3 lines of 18px add 54. It is skipped while layout is suspended, because EndUpdate rebuilds
    /// the extent.
    /// </summary>
    internal void InvokeExpandLineCount( int lineCount ) {
      if( !LayoutSuspended && lineCount != 0 ) {
        Size minSize = AutoScrollMinSize;
        minSize.Height += lineCount * ItemHeight;
        AutoScrollMinSize = minSize;
      }
    }

    /// <summary>
    /// Pixel-based counterpart of InvokeExpandLineCount for rows whose heights differ.
    /// </summary>
    internal void InvokeExpandSize( int size ) {
      if( !LayoutSuspended && size != 0 ) {
        Size minSize = AutoScrollMinSize;
        minSize.Height += size;
        AutoScrollMinSize = minSize;
      }
    }

    /// <summary>
    /// Always marks the top node stale, because the extent it returns can move the scroll position.
    /// Height is the collection's visible size, at least 0. Width is 0 without a horizontal
    /// scrollbar, otherwise the fixed extent, or else the cached or recomputed widest item with -1
    /// mapped to 0.
    /// </summary>
    protected virtual Size CalcExtent( bool forceRecalc ) {
      TopNodeDirty = true;
      if( nodes == null ) {
        return Size.Empty;
      }

      int height = Math.Max( 0, nodes.VisSize );
      int width = 0;
      if( HorizontalScrollbar ) {
        width = horizontalExtent;
        if( width == 0 ) {
          // forceRecalc drops the cache and is also passed to each node's GetMaxWidth.
          if( forceRecalc ) {
            maxWidth = -1;
          }
          if( maxWidth > -1 ) {
            width = maxWidth;
          }
          else {
            maxWidth = ComputeMaxItemWidth( maxWidth, forceRecalc );
            width = maxWidth > 0 ? maxWidth : 0;
          }
        }
      }
      return new Size( width, height );
    }

    /// <summary>
    /// No-op while layout is suspended. recalcHorizontal drops the cached width first, so the
    /// widest item is measured again.
    /// </summary>
    public void UpdateExtent( bool recalcHorizontal ) {
      if( !LayoutSuspended ) {
        if( recalcHorizontal ) {
          maxWidth = -1;
        }
        AutoScrollMinSize = CalcExtent( false );
        TopNodeDirty = true;
      }
    }

    public void UpdateExtent() {
      UpdateExtent( false );
    }

    /// <summary>
    /// Changes only the width of AutoScrollMinSize and keeps its height, for changes that affect
    /// indentation but not row count.
    /// </summary>
    internal void UpdateHorizontalExtent() {
      if( HorizontalScrollbar && !LayoutSuspended ) {
        int width = horizontalExtent;
        if( width == 0 ) {
          width = Math.Max( MaxItemWidth, 0 );
        }
        AutoScrollMinSize = new Size( width, AutoScrollMinSize.Height );
      }
    }

    /// <summary>
    /// Measures every visible node against the top row's rectangle and returns the larger of oldMax
    /// and the widest. With no visible nodes and oldMax -1 the result is -1, which callers read as
    /// unknown.
    /// </summary>
    internal int ComputeMaxItemWidth( int oldMax, bool forceRecalc ) {
      int max = -1;
      Rectangle bounds = TopNodeBounds;
      for( GTreeNode node = FirstVisibleNode; node != null; node = node.NextVisibleNode ) {
        if( sizeMode != TreeViewSizeMode.Fixed ) {
          bounds.Height = node.Height;
        }
        int width = node.GetMaxWidth( this, bounds, forceRecalc );
        if( width > max ) {
          max = width;
        }
      }
      return Math.Max( oldMax, max );
    }

    internal void RecalcMaxWidth() {
      maxWidth = -1;
      UpdateHorizontalExtent();
    }

    /// <summary>
    /// Keeps the cached width without a full walk. An expand raises it if the children are wider; a
    /// collapse drops it when the hidden children were at least as wide, since the widest may be
    /// gone. Example: cache 200 and collapsed children 200 give -1, and UpdateHorizontalExtent then
    /// measures again.
    /// </summary>
    internal void UpdateMaxItemWidthExpandCollapse( GTreeNode node, bool isExpand ) {
      if( !CanUpdate ) {
        maxWidth = -1;
        return;
      }
      if( !HorizontalScrollbar || horizontalExtent > 0 ) {
        maxWidth = -1;
        return;
      }
      if( maxWidth > -1 ) {
        int width = 0;
        if( node.HasChildrenCore ) {
          width = node.Nodes.ComputeMaxItemWidth( 0 );
        }
        if( isExpand ) {
          if( width > maxWidth ) {
            maxWidth = width;
          }
        }
        else if( width >= maxWidth ) {
          maxWidth = -1;
        }
      }
      UpdateHorizontalExtent();
    }

    /// <summary>
    /// Same scheme for adding or removing a single node. Unlike the expand/collapse version, it
    /// only adjusts the cache and leaves AutoScrollMinSize to the caller.
    /// </summary>
    internal void UpdateMaxItemWidth( GTreeNode node, bool removing ) {
      if( !CanUpdate ) {
        maxWidth = -1;
        return;
      }
      if( !HorizontalScrollbar || horizontalExtent > 0 ) {
        maxWidth = -1;
        return;
      }
      if( maxWidth > -1 ) {
        Rectangle bounds = TopNodeBounds;
        if( sizeMode != TreeViewSizeMode.Fixed ) {
          bounds.Height = node.Height;
        }
        int width = node.GetMaxWidth( this, bounds, false );
        if( removing ) {
          if( width >= maxWidth ) {
            maxWidth = -1;
          }
        }
        else if( width > maxWidth ) {
          maxWidth = width;
        }
      }
    }

    public void BeginUpdate() {
      SuspendLayout();
    }

    public void EndUpdate() {
      EndUpdate( true );
    }

    /// <summary>
    /// Layout suspension nests, and only the outermost resume with updateLayout rebuilds the full
    /// extent, including the width. Selection code passes false because row geometry does not
    /// change.
    /// </summary>
    public void EndUpdate( bool updateLayout ) {
      ResumeLayout( updateLayout );
      if( !LayoutSuspended && updateLayout ) {
        UpdateExtent( true );
      }
    }

    /// <summary>
    /// AutoSetItemHeight already rebuilds the extent. The forced CalcExtent then measures every
    /// node's width again for the new font.
    /// </summary>
    protected override void OnFontChanged( EventArgs e ) {
      base.OnFontChanged( e );
      AutoSetItemHeight();
      maxWidth = -1;
      CalcExtent( true );
    }

    /// <summary>
    /// Snaps a vertical scroll target to whole rows. With top 0, row 20 and an aligned top node,
    /// delta +25 gives newOffset -25, truncated to -20, so NewValue moves by 20; delta -25 moves by
    /// -20. Targets at the padded ends are not snapped, so both ends stay reachable.
    /// </summary>
    protected override void OnScrolling( ScrollEventArgs se ) {
      base.OnScrolling( se );
      if( LineScroll && se.ScrollOrientation == ScrollOrientation.VerticalScroll ) {
        int lineHeight = 0;
        if( SizeMode == TreeViewSizeMode.Fixed ) {
          lineHeight = ItemHeight;
        }
        else {
          // In non-fixed modes the row unit is the top node's height when scrolling down and the
          // height of the node above it when scrolling up.
          GTreeNode node = TopNode;
          if( node != null ) {
            if( se.NewValue >= se.OldValue ) {
              lineHeight = node.Height;
            }
            else {
              node = node.PrevVisibleNode;
              if( node != null ) {
                lineHeight = node.Height;
              }
            }
          }
        }

        if( lineHeight > 0 ) {
          Rectangle clientRect = ClientRectangle;
          Padding padding = Padding;
          int delta = se.NewValue - se.OldValue;
          if( TopNodeDirty ) {
            UpdateTopNode();
          }
          int offset = topNodeOffset;
          int newOffset = offset - delta;
          if( se.NewValue > padding.Top && se.NewValue < MaxScrollPosition.Y - padding.Bottom ) {
            se.NewValue = se.NewValue - ( ( newOffset - clientRect.Top ) / lineHeight * lineHeight - newOffset ) - clientRect.Top;
          }
        }
      }
    }

    /// <summary>
    /// The top node is moved incrementally from its current position, forward or backward, before
    /// the base handler runs, so code reacting to the scroll sees the new top.
    /// </summary>
    protected override void OnScroll( ScrollEventArgs se ) {
      if( se.ScrollOrientation == ScrollOrientation.VerticalScroll ) {
        int delta = se.NewValue - se.OldValue;
        if( delta != 0 ) {
          GTreeNode node = TopNode;
          if( node != null ) {
            if( delta > 0 ) {
              UpdateTopNode( node, delta );
            }
            else {
              UpdateTopNodeBackward( node, delta );
            }
          }
        }
      }
      base.OnScroll( se );
    }

    /// <summary>
    /// With a background skin, the content area is the control minus the skin's margins; width 100
    /// with 2px left and right margins gives x 2, width 96.
    /// </summary>
    protected override Rectangle GetBackgroundContentRectangle( IDeviceContext dc ) {
      SkinItemState state = skinHelper.LoadSkinState( Enabled, Hot, Focused );
      if( state != null ) {
        Rectangle bounds = new Rectangle( 0, 0, Width, Height );
        bounds.X += state.DestMargins.Left;
        bounds.Y += state.DestMargins.Top;
        bounds.Width -= state.DestMargins.Left + state.DestMargins.Right;
        bounds.Height -= state.DestMargins.Top + state.DestMargins.Bottom;
        return bounds;
      }
      return base.GetBackgroundContentRectangle( dc );
    }

    /// <summary>
    /// A loaded background skin state paints the whole control bounds in place of the base border.
    /// </summary>
    protected override void OnPaintBorder( SkinPaintEventArgs e ) {
      Rectangle bounds = new Rectangle( 0, 0, Width, Height );
      SkinItemState state = skinHelper.LoadSkinState( Enabled, Hot, Focused );
      if( state != null ) {
        state.Draw( (IDeviceContext) e.WinGraphics, bounds );
        return;
      }
      base.OnPaintBorder( e );
    }

    protected override void OnPaintForeground( SkinPaintEventArgs e ) {
      base.OnPaintForeground( e );
      if( Nodes.Count > 0 ) {
        // Alpha fixing is requested only when there are nodes, and the text is drawn with GDI, or
        // the fore color is opaque, or checkboxes are drawn without visual styles.
        if( !UseCompatibleTextRendering || ( ForeColor.A == 255 || CheckBoxes && !Application.RenderWithVisualStyles ) ) {
          e.NeedFixAlpha = true;
        }
      }
      OnPaintNodes( e );
    }

    /// <summary>
    /// Paints rows from the top node until one starts below the clip rectangle. Only Variable mode
    /// takes each node's own height. The insert mark is drawn after the nodes so it lies on top of
    /// them.
    /// </summary>
    protected virtual void OnPaintNodes( SkinPaintEventArgs e ) {
      e.DC.SaveHdc();
      try {
        Rectangle clipRect = e.ClipRectangle;
        Rectangle bounds = TopNodeBounds;
        bool variableSize = sizeMode == TreeViewSizeMode.Variable;
        for( GTreeNode node = TopNode; node != null; node = node.NextVisibleNode ) {
          if( bounds.Top > clipRect.Bottom ) {
            break;
          }
          if( variableSize ) {
            bounds.Height = node.NodeHeight;
          }
          DoPaintNode( e, node, bounds );
          bounds.Y += bounds.Height;
        }
        OnPaintInsertMark( e );
      }
      finally {
        e.DC.RestoreHdc();
      }
    }

    /// <summary>
    /// The window origin is moved to the row's corner, so each node paints in local coordinates
    /// starting at (0,0). In owner-draw modes the DrawNode handlers run first, and the node's own
    /// paint is still invoked afterwards.
    /// </summary>
    private void DoPaintNode( SkinPaintEventArgs e, GTreeNode node, Rectangle itemBounds ) {
      e.DC.SaveHdc();
      try {
        e.DC.OffsetWindowOrg( itemBounds.Left, itemBounds.Top );
        Rectangle bounds = new Rectangle( 0, 0, itemBounds.Width, itemBounds.Height );
        DrawGTreeNodeEventArgs args = new DrawGTreeNodeEventArgs( this, e, node, bounds );
        if( drawMode != TreeViewDrawMode.Normal ) {
          OnDrawNode( args );
        }
        node.InvokePaint( args );
      }
      finally {
        e.DC.RestoreHdc();
      }
    }

    /// <summary>
    /// Skipped when the mark is absent or outside the area being repainted.
    /// </summary>
    protected virtual void OnPaintInsertMark( SkinPaintEventArgs e ) {
      Rectangle bounds = InsertMarkRect;
      if( !bounds.IsEmpty && e.ClipRectangle.IntersectsWith( bounds ) ) {
        GControlPaint.DrawInsertMark( e, bounds, false, InsertMarkColor );
      }
    }

    protected virtual void OnDrawNode( DrawGTreeNodeEventArgs e ) {
      DrawGTreeNodeEventHandler eh = (DrawGTreeNodeEventHandler) Events[EventDrawNode];
      if( eh != null )
        eh( this, e );
    }

    /// <summary>
    /// While the mouse is pressed the hot node is frozen. Over an enabled node, it stays hot only
    /// within its selectable area; a disabled node skips that test, so it becomes hot anywhere on
    /// its row.
    /// </summary>
    protected override void OnMouseMoveHandler( HandledMouseEventArgs e ) {
      if( !e.Handled && !Pressed ) {
        bool inCheckBox = false;
        if( ClientRectangle.Contains( e.Location ) ) {
          GTreeNode node = GetNodeAt( e.Location );
          if( node != null && node.Enabled ) {
            Rectangle bounds = node.GetItemBounds( this );
            Rectangle plusMinusRect, checkBoxRect, imageRect, labelRect, selectRect;
            node.CalcItemRects( this, bounds, out plusMinusRect, out checkBoxRect, out imageRect, out labelRect, out selectRect );
            if( CheckBoxes && CheckOnClick ) {
              inCheckBox = checkBoxRect.Contains( e.Location );
            }
            if( !selectRect.Contains( e.Location ) ) {
              node = null;
            }
          }
          HotLightNode = node;
          if( node != null ) {
            OnNodeMouseHover( new GTreeNodeMouseHoverEventArgs( node ) );
          }
        }
        else {
          HotLightNode = null;
        }
        MouseInCheckBox = inCheckBox;
      }
      base.OnMouseMoveHandler( e );
    }

    /// <summary>
    /// Clears hover state so no node or checkbox keeps its hot look after the pointer leaves.
    /// </summary>
    protected override void OnMouseLeave( EventArgs e ) {
      MouseInCheckBox = false;
      HotLightNode = null;
      base.OnMouseLeave( e );
    }

    protected override void OnMouseDownHandler( HandledMouseEventArgs e ) {
      if( !e.Handled && e.Button == MouseButtons.Left ) {
        if( ClientRectangle.Contains( e.Location ) ) {
          if( e.Clicks > 1 ) {
            // A second click of a double-click cancels the pending label edit armed by the first
            // release.
            KillEditTimer();
          }
          Point pt = e.Location;
          GTreeNode node = GetNodeAt( pt );
          pressedNode = null;
          bool pressedCheckBox = false;
          if( node != null && node.Enabled ) {
            Rectangle bounds = node.GetItemBounds( this );
            Rectangle plusMinusRect, checkBoxRect, imageRect, labelRect, selectRect;
            node.CalcItemRects( this, bounds, out plusMinusRect, out checkBoxRect, out imageRect, out labelRect, out selectRect );
            // The plus/minus target is stretched to the full row height and 3px on each side, so
            // the small glyph is easier to hit.
            plusMinusRect.Y = bounds.Y;
            plusMinusRect.Height = bounds.Height;
            plusMinusRect.Inflate( 3, 0 );

            // Priority order is checkbox, then expander, then the selectable area. A checkbox
            // press only records the node, because the toggle happens on release.
            if( CheckBoxes && CheckOnClick && node.CheckBoxEnabled && node.CheckOnClick && checkBoxRect.Contains( pt ) ) {
              pressedNode = node;
              pressedCheckBox = true;
              e.Handled = true;
            }
            else if( ShowPlusMinus && node.HasChildren && plusMinusRect.Contains( pt ) ) {
              pressedNode = node;
              if( node.ClickExpand ) {
                node.IsExpanded = !node.IsExpanded;
              }
              e.Handled = true;
            }
            else if( FullRowSelect || pt.X >= selectRect.Left && pt.X <= selectRect.Right ) {
              // Double-click expansion is set against the state saved at the first press. A
              // collapsed node saves false on the first press, so the second press sets it
              // expanded.
              if( e.Clicks == 2 && node.HasChildren && node.ClickExpand ) {
                node.IsExpanded = !PressedNodeIsExpanded;
              }
              MouseSelectItem( node, true );
              pressedNode = node;
              PressedNodeIsExpanded = node.IsExpanded;
            }
          }
          PressedCheckBox = pressedCheckBox;
        }
      }
      base.OnMouseDownHandler( e );
    }

    /// <summary>
    /// Dropping the pressed node on capture loss keeps a later release or click from acting on it.
    /// </summary>
    protected override void OnLostCapture( EventArgs e ) {
      base.OnLostCapture( e );
      pressedNode = null;
    }

    protected override void OnMouseUpHandler( HandledMouseEventArgs e ) {
      if( !e.Handled && e.Button == MouseButtons.Left ) {
        Point pt = e.Location;
        GTreeNode node = GetNodeAt( pt );
        if( node != null && node == pressedNode && node.Enabled ) {
          Rectangle bounds = node.GetItemBounds( this );
          Rectangle plusMinusRect, checkBoxRect, imageRect, labelRect, selectRect;
          node.CalcItemRects( this, bounds, out plusMinusRect, out checkBoxRect, out imageRect, out labelRect, out selectRect );
          // A zero-width label becomes 8px wide, so clicking an empty label can still start an
          // edit.
          if( labelRect.Width == 0 ) {
            labelRect.Width = 8;
          }

          // The check toggles only when both press and release were on the same node's checkbox,
          // which is confirmed again against node.CheckBoxBounds.
          if( CheckBoxes && CheckOnClick && node.CheckBoxEnabled && node.CheckOnClick && checkBoxRect.Contains( pt ) ) {
            bool inCheckBox = node.CheckBoxBounds.Contains( e.Location );
            if( inCheckBox && PressedCheckBox ) {
              ToggleCheckState( node, TreeViewAction.ByMouse );
            }
            e.Handled = true;
          }
          else if( ShowPlusMinus && node.HasChildren && plusMinusRect.Contains( pt ) ) {
            e.Handled = true;
          }
          else if( FullRowSelect || pt.X >= selectRect.Left && pt.X <= selectRect.Right ) {
            // Editing is armed only by a plain single click on the focused view, on the label of
            // the node already selected, without dragging. The timer waits one double-click
            // interval, so a double click cancels it on the next press.
            if( !DoubleClicked && ModifierKeys == Keys.None && node == selectedNode && LabelEdit &&
                labelRect.Contains( pt ) && Focused && !IsMouseDraged ) {
              KillEditTimer();
              System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
              EditTimer = timer;
              timer.Interval = SystemInformation.DoubleClickTime;
              timer.Tick += new EventHandler( editTimer_Tick );
              timer.Start();
            }
            MouseSelectItem( node, false );
          }
          else {
            node = null;
          }
        }

        // When the release did not complete a click on the pressed node, the pending edit is
        // cancelled, the pressed node's flag is cleared and the focus node's flag restored,
        // undoing a selection shown during the press.
        if( node == null || node != pressedNode ) {
          KillEditTimer();
          if( pressedNode != null ) {
            pressedNode.IsSelectedInternal = false;
          }
          GTreeNode sel = SelectedNode;
          if( sel != null ) {
            sel.IsSelectedInternal = true;
          }
        }
      }
      PressedCheckBox = false;
      base.OnMouseUpHandler( e );
    }

    /// <summary>
    /// Wheel notches become pixels: ItemHeight times notches times lines, so one 120-unit notch
    /// with 3 lines and 18px rows scrolls 54. Partial notches below one delta divide to 0, and when
    /// lines are not positive the base handles the event unchanged.
    /// </summary>
    protected override void OnMouseWheelHandler( HandledMouseEventArgs e ) {
      hotLightNode = null;
      int lineHeight = ItemHeight;
      if( !e.Handled && SystemInformation.MouseWheelScrollLines > 0 && lineHeight > 0 ) {
        HandledMouseEventArgs args = new HandledMouseEventArgs( e.Button, e.Clicks, e.X, e.Y,
                                                                lineHeight * ( e.Delta / SystemInformation.MouseWheelScrollDelta ) * SystemInformation.MouseWheelScrollLines );
        base.OnMouseWheelHandler( args );
        e.Handled = args.Handled;
      }
      else {
        base.OnMouseWheelHandler( e );
      }
      // The hot node is set directly to whatever is under the cursor after scrolling, without
      // raising HotlightNodeChanged or repainting.
      hotLightNode = GetNodeAt( PointToClient( MousePosition ) );
    }

    /// <summary>
    /// The property is cleared before stopping and disposing, so a nested call finds no timer to
    /// stop twice.
    /// </summary>
    private void KillEditTimer() {
      System.Windows.Forms.Timer timer = EditTimer;
      if( timer != null ) {
        EditTimer = null;
        timer.Stop();
        timer.Dispose();
      }
    }

    /// <summary>
    /// Fires once. It edits whichever node is selected at tick time, and only if the view still has
    /// focus.
    /// </summary>
    private void editTimer_Tick( object sender, EventArgs e ) {
      KillEditTimer();
      GTreeNode node = SelectedNode;
      if( node != null && Focused ) {
        node.BeginEdit();
      }
    }

    [Browsable( false )]
    private System.Windows.Forms.Timer EditTimer {
      get {
        return (System.Windows.Forms.Timer) Properties.GetObject( KeyEditTimer );
      }
      set {
        Properties.SetObject( KeyEditTimer, value );
      }
    }
    /// <summary>
    /// Keys for values kept in the sparse property store instead of fields. They are created once
    /// per process and shared by all instances.
    /// </summary>
    private static readonly int KeyHighlightForeColor = GPropertyStore.CreateKey();
    private static readonly int KeyHighlightBackColor = GPropertyStore.CreateKey();
    private static readonly int KeyHighlightNoFocusForeColor = GPropertyStore.CreateKey();
    private static readonly int KeyHighlightNoFocusBackColor = GPropertyStore.CreateKey();
    private static readonly int KeyHotlightForeColor = GPropertyStore.CreateKey();
    private static readonly int KeyHotlightBackColor = GPropertyStore.CreateKey();
    private static readonly int KeyInsertMarkColor = GPropertyStore.CreateKey();
    private static readonly int KeyEditTimer = GPropertyStore.CreateKey();
    /// <summary>
    /// No drag may start while the pointer is over the shared label editor, so text selection
    /// inside the editor is not taken for an item drag.
    /// </summary>
    protected override bool CanDragStart( Point pt ) {
      bool canStart = base.CanDragStart( pt );
      if( canStart ) {
        if( GTreeNode.labelEditor != null ) {
          Point editorPoint = PointToControl( GTreeNode.labelEditor, pt );
          if( (int) GTreeNode.labelEditor.HitTest( editorPoint ) > 0 ) {
            canStart = false;
          }
        }
      }
      return canStart;
    }

    /// <summary>
    /// An ItemDrag subscriber alone is enough to make the base class track drags.
    /// </summary>
    protected override bool DragStartHandlerIsPresent() {
      return Events[EventItemDrag] != null || base.DragStartHandlerIsPresent();
    }

    /// <summary>
    /// The dragged item is the node pressed last, together with the buttons held at drag start.
    /// </summary>
    protected override void OnDragStart( GControlEventArgs drgevent ) {
      base.OnDragStart( drgevent );
      if( pressedNode != null ) {
        OnItemDrag( new ItemDragEventArgs( MouseButtons, pressedNode ) );
      }
    }

    /// <summary>
    /// Arrow keys are claimed as input, so they reach OnKeyDownHandler instead of moving focus
    /// between controls.
    /// </summary>
    protected override bool IsInputKey( Keys keyData ) {
      Keys k = keyData & Keys.KeyCode;
      switch( k ) {
      case Keys.Left:
      case Keys.Up:
      case Keys.Right:
      case Keys.Down:
        return true;
      }
      return base.IsInputKey( keyData );
    }

    protected override void OnKeyDownHandler( KeyEventArgs e ) {
      if( !e.Handled ) {
        GTreeNode node;
        GTreeNode sel = SelectedNode;
        // With no selection, navigation starts from the first visible node. The anchor is set to
        // it if missing, and selectedIndex is the anchor's position.
        if( sel == null ) sel = FirstVisibleNode;
        if( sel != null ) {
          if( extendStartNode == null ) {
            extendStartNode = sel;
          }
          int selectedIndex = extendStartNode.shownIndex;
          bool shiftKey = ( e.Modifiers & Keys.Shift ) == Keys.Shift;
          bool ctrlKey = ( e.Modifiers & Keys.Control ) == Keys.Control;
          bool found = false;
          switch( e.KeyCode ) {
          case Keys.Up:
            node = sel;
            // Tries each earlier visible node until BeforeSelect accepts one. Plain arrows clear
            // all selection and move the anchor; Ctrl moves focus without flagging the node; Shift
            // moving back toward the anchor deselects the node being left. Example: anchor 5,
            // focus 7, Shift+Up deselects 7 and selects 6.
            while( !found && ( node = node.PrevVisibleNode ) != null ) {
              BeginUpdate();
              try {
                if( IsMultiSelectionMode ) {
                  if( !shiftKey && !ctrlKey ) {
                    InnerClearSelected( false );
                  }
                  else if( shiftKey && sel.shownIndex > selectedIndex ) {
                    SetSelected( sel, TreeViewAction.ByKeyboard, false, false );
                  }
                }
                found = ChangeSelectedNode( node, TreeViewAction.ByKeyboard, false, false, !ctrlKey && !shiftKey );
                if( found ) {
                  if( !ctrlKey || shiftKey ) {
                    node.IsSelectedInternal = true;
                  }
                  OnSelectedNodeChanged( EventArgs.Empty );
                }
              }
              finally {
                EndUpdate( false );
              }
              e.Handled = found;
            }
            break;
          case Keys.Down:
            node = sel;
            // Mirror of Up: Shift below the anchor going down deselects the node being left, so
            // the range shrinks toward the anchor.
            while( !found && ( node = node.NextVisibleNode ) != null ) {
              BeginUpdate();
              try {
                if( IsMultiSelectionMode ) {
                  if( !shiftKey && !ctrlKey ) {
                    InnerClearSelected( false );
                  }
                  else if( shiftKey && sel.shownIndex < selectedIndex ) {
                    SetSelected( sel, TreeViewAction.ByKeyboard, false, false );
                  }
                }
                found = ChangeSelectedNode( node, TreeViewAction.ByKeyboard, false, false, !ctrlKey && !shiftKey );
                if( found ) {
                  if( !ctrlKey || shiftKey ) {
                    node.IsSelectedInternal = true;
                  }
                  OnSelectedNodeChanged( EventArgs.Empty );
                }
              }
              finally {
                EndUpdate( false );
              }
              e.Handled = found;
            }
            break;
          case Keys.Right:
            node = sel;
            if( node == null ) {
              ChangeSelectedNode( FirstVisibleNode, TreeViewAction.ByKeyboard, true, true, true );
            }
            else if( !node.IsExpanded && node.HasChildren ) {
              if( node.ClickExpand ) {
                node.Expand();
              }
            }
            else {
              node = node.FirstNode;
              if( node != null ) {
                ChangeSelectedNode( node, TreeViewAction.ByKeyboard, true, true, true );
              }
            }
            break;
          case Keys.Left:
            node = sel;
            if( node == null ) {
              ChangeSelectedNode( FirstVisibleNode, TreeViewAction.ByKeyboard, true, true, true );
            }
            else if( node.IsExpanded ) {
              if( node.IsExpanded && node.ClickExpand ) {
                node.Collapse();
              }
            }
            else {
              GTreeNode parentNode = node.Parent;
              if( parentNode != null )
                ChangeSelectedNode( parentNode, TreeViewAction.ByKeyboard, true, true, true );
            }
            break;
          case Keys.Home:
            // Walks down from the first visible node until one accepts selection. Nothing happens
            // if the first candidate is already selected. With Shift the range runs from the top
            // through the anchor, and everything after the anchor is deselected. EndUpdate() here
            // also rebuilds the extent.
            for( node = FirstVisibleNode; node != null; node = node.NextVisibleNode ) {
              if( node == selectedNode ) {
                break;
              }
              BeginUpdate();
              try {
                if( IsMultiSelectionMode ) {
                  if( !shiftKey && !ctrlKey ) {
                    InnerClearSelected( false );
                  }
                  else if( shiftKey && selectedIndex > 0 ) {
                    for( GTreeNode tmpNode = FirstVisibleNode; tmpNode != null && tmpNode.shownIndex <= selectedIndex; tmpNode = tmpNode.NextVisibleNode ) {
                      SetSelected( tmpNode, TreeViewAction.ByKeyboard, true, false );
                    }
                    for( GTreeNode tmpNode = extendStartNode.NextVisibleNode; tmpNode != null; tmpNode = tmpNode.NextVisibleNode ) {
                      SetSelected( tmpNode, TreeViewAction.ByKeyboard, false, false );
                    }
                  }
                }
                found = ChangeSelectedNode( node, TreeViewAction.ByKeyboard, false, false, !ctrlKey && !shiftKey );
                if( found ) {
                  if( !ctrlKey || shiftKey ) {
                    node.IsSelectedInternal = true;
                  }
                  OnSelectedNodeChanged( EventArgs.Empty );
                }
              }
              finally {
                EndUpdate();
              }
              e.Handled = found;
              if( found ) {
                break;
              }
            }
            break;
          case Keys.End:
            // Mirror of Home: walks up from the last visible node. With Shift, nodes before the
            // anchor are deselected and everything from the anchor to the end is selected.
            for( node = LastVisibleNode; node != null; node = node.PrevVisibleNode ) {
              if( node == selectedNode ) {
                break;
              }
              BeginUpdate();
              try {
                if( IsMultiSelectionMode ) {
                  if( !shiftKey && !ctrlKey ) {
                    InnerClearSelected( false );
                  }
                  else if( shiftKey && selectedIndex > 0 ) {
                    for( GTreeNode tmpNode = FirstVisibleNode; tmpNode != null && tmpNode.shownIndex < selectedIndex; tmpNode = tmpNode.NextVisibleNode ) {
                      SetSelected( tmpNode, TreeViewAction.ByKeyboard, false, false );
                    }
                    for( GTreeNode tmpNode = extendStartNode; tmpNode != null; tmpNode = tmpNode.NextVisibleNode ) {
                      SetSelected( tmpNode, TreeViewAction.ByKeyboard, true, false );
                    }
                  }
                }
                found = ChangeSelectedNode( node, TreeViewAction.ByKeyboard, false, false, !ctrlKey && !shiftKey );
                if( found ) {
                  if( !ctrlKey || shiftKey ) {
                    node.IsSelectedInternal = true;
                  }
                  OnSelectedNodeChanged( EventArgs.Empty );
                }
              }
              finally {
                EndUpdate( false );
              }
              e.Handled = found;
              if( found ) {
                break;
              }
            }
            break;
          // Space toggles the focus node's check through the same cycle a click uses.
          case Keys.Space:
            if( CheckBoxes && CheckOnClick ) {
              selectedNode = SelectedNode;
              if( selectedNode != null ) {
                ToggleCheckState( selectedNode, TreeViewAction.ByKeyboard );
                e.Handled = true;
              }
            }
            break;
          default:
            break;
          }
        }
      }
      base.OnKeyDownHandler( e );
    }

    protected override void OnKeyPressHandler( KeyPressEventArgs e ) {
      if( !e.Handled ) {
        // Space is consumed even when checkboxes are off, so it never reaches the base handler.
        if( e.KeyChar == (char) Keys.Space ) {
          // Ignore parent key press. OnKeyDown has handler space key. 
          e.Handled = true;
        }
      }
      base.OnKeyPressHandler( e );
    }

    protected override void OnKeyUpHandler( KeyEventArgs e ) {
      if( !e.Handled ) {
        Keys key = e.KeyData & Keys.KeyCode;
        if( key == Keys.Space ) {
          // Ignore parent key press. OnKeyDown has handler space key.
          e.Handled = true;
        }
      }
      base.OnKeyUpHandler( e );
    }

    /// <summary>
    /// Each protected virtual raiser fetches its handler list from Events by key and invokes it if
    /// present. Derived classes can override one to intercept the event.
    /// </summary>
    protected virtual void OnItemDrag( ItemDragEventArgs e ) {
      ItemDragEventHandler eh = (ItemDragEventHandler) Events[EventItemDrag];
      if( eh != null )
        eh( this, e );
    }

    protected virtual void OnHotLightNodeChanged( EventArgs e ) {
      EventHandler eh = (EventHandler) Events[EventHotlightNodeChanged];
      if( eh != null )
        eh( this, e );
    }

    protected virtual void OnSelectedNodeChanged( EventArgs e ) {
      EventHandler eh = (EventHandler) Events[EventSelectedNodeChanged];
      if( eh != null )
        eh( this, e );
    }

    /// <summary>
    /// Returns true when a handler cancelled. This is the opposite sense to DoBeforeExpand and
    /// DoBeforeCollapse, which return true to proceed.
    /// </summary>
    internal bool TreeViewBeforeCheck( GTreeNode node, TreeViewAction actionTaken ) {
      GTreeViewCancelEventArgs tvcevent = new GTreeViewCancelEventArgs( node, false, actionTaken );
      OnBeforeCheck( tvcevent );
      return tvcevent.Cancel;
    }

    internal void TreeViewAfterCheck( GTreeNode node, TreeViewAction actionTaken ) {
      OnAfterCheck( new GTreeViewEventArgs( node, actionTaken ) );
    }

    protected virtual void OnBeforeCheck( GTreeViewCancelEventArgs e ) {
      GTreeViewCancelEventHandler eh = ( GTreeViewCancelEventHandler ) Events[EventBeforeCheck];
      if( eh != null )
        eh( this, e );
    }

    protected virtual void OnAfterCheck( GTreeViewEventArgs e ) {
      GTreeViewEventHandler eh = ( GTreeViewEventHandler ) Events[EventAfterCheck];
      if( eh != null )
        eh( this, e );
    }

    /// <summary>
    /// Returns true only if the node is expanded and no handler cancelled. An already collapsed
    /// node gets false without any event.
    /// </summary>
    internal bool DoBeforeCollapse( GTreeNode node ) {
      if( node.IsExpanded ) {
        GTreeViewCancelEventArgs tvcevent = new GTreeViewCancelEventArgs( node, false, TreeViewAction.Collapse );
        OnBeforeCollapse( tvcevent );
        return !tvcevent.Cancel;
      }
      return false;
    }

    internal void DoAfterCollapse( GTreeNode node ) {
      OnAfterCollapse( new GTreeViewEventArgs( node ) );
    }

    protected virtual void OnBeforeCollapse( GTreeViewCancelEventArgs e ) {
      GTreeViewCancelEventHandler eh = ( GTreeViewCancelEventHandler ) Events[EventBeforeCollapse];
      if( eh != null )
        eh( this, e );
    }

    protected virtual void OnAfterCollapse( GTreeViewEventArgs e ) {
      GTreeViewEventHandler eh = ( GTreeViewEventHandler ) Events[EventAfterCollapse];
      if( eh != null )
        eh( this, e );
    }

    /// <summary>
    /// Returns true only if the node is collapsed and no handler cancelled, mirroring
    /// DoBeforeCollapse.
    /// </summary>
    internal bool DoBeforeExpand( GTreeNode node ) {
      if( !node.IsExpanded ) {
        GTreeViewCancelEventArgs tvcevent = new GTreeViewCancelEventArgs( node, false, TreeViewAction.Expand );
        OnBeforeExpand( tvcevent );
        return !tvcevent.Cancel;
      }
      return false;
    }

    internal void DoAfterExpand( GTreeNode node ) {
      OnAfterExpand( new GTreeViewEventArgs( node ) );
    }

    protected virtual void OnBeforeExpand( GTreeViewCancelEventArgs e ) {
      GTreeViewCancelEventHandler eh = ( GTreeViewCancelEventHandler ) Events[EventBeforeExpand];
      if( eh != null )
        eh( this, e );
    }
    protected virtual void OnAfterExpand( GTreeViewEventArgs e ) {
      GTreeViewEventHandler eh = ( GTreeViewEventHandler ) Events[EventAfterExpand];
      if( eh != null )
        eh( this, e );
    }

    /// <summary>
    /// Called on press (isMouseDown true) and on release. Single mode selects only on release, so a
    /// press that turns into a drag leaves the selection alone. MultiSimple toggles the clicked
    /// node on press and moves focus and anchor without touching other flags.
    /// </summary>
    private void MouseSelectItem( GTreeNode curNode, bool isMouseDown ) {
      if( curNode == null ) {
        return;
      }

      switch( SelectionMode ) {
      case SelectionMode.None:
        break;
      case SelectionMode.One:
        if( !isMouseDown ) {
          ChangeSelectedNode( curNode, TreeViewAction.ByMouse, true, true, true );
        }
        break;
      case SelectionMode.MultiSimple:
        if( isMouseDown ) {
          BeginUpdate();
          try {
            ChangeSelectedNode( curNode, TreeViewAction.ByMouse, /* changeNodeState = */ false, /* raiseSelectionChanged = */ false,  /* changeSelStartIndex = */  true  );
            SetSelected( curNode, TreeViewAction.ByMouse, /* value = */ !curNode.IsSelectedInternal, /* raiseSelectionChanged = */ true );
          }
          finally {
            EndUpdate( false );
          }
        }
        break;
      case SelectionMode.MultiExtended:
        BeginUpdate();
        try {
          if( ( ModifierKeys & Keys.Shift ) == Keys.Shift ) {
            if( isMouseDown ) {
              bool fStateChanged = false;
              // Anchor fallback order: a stale anchor (negative shownIndex) is dropped, then the
              // focus node is used, then the first visible node.
              if (extendStartNode != null && extendStartNode.shownIndex < 0)
              {
                extendStartNode = null;
              }
              if (extendStartNode == null)
              {
                extendStartNode = this.selectedNode;
              }
              if (extendStartNode == null) {
                extendStartNode = this.FirstVisibleNode;
              }
              if( extendStartNode != null ) {
                int startShownIndex = extendStartNode.shownIndex;
                // Example with anchor 3, click 6: deselect 1–2, select 3–6, deselect 7 onward.
                // Clicking 1 instead selects 1–3 and deselects everything after 3.
                if(startShownIndex < curNode.shownIndex ) {
                  for( GTreeNode tmpNode = FirstVisibleNode; tmpNode != null && tmpNode.shownIndex < startShownIndex; tmpNode = tmpNode.NextVisibleNode ) {
                    if( tmpNode.IsSelectedInternal ) {
                      SetSelected( tmpNode, TreeViewAction.ByMouse, false, false );
                      fStateChanged = true;
                    }
                  }
                  for( GTreeNode tmpNode = extendStartNode; tmpNode != null && tmpNode.shownIndex <= curNode.shownIndex; tmpNode = tmpNode.NextVisibleNode ) {
                    if( !tmpNode.IsSelectedInternal ) {
                      SetSelected( tmpNode, TreeViewAction.ByMouse, true, false );
                      fStateChanged = true;
                    }
                  }
                  for( GTreeNode tmpNode = curNode.NextVisibleNode; tmpNode != null; tmpNode = tmpNode.NextVisibleNode ) {
                    if( tmpNode.IsSelectedInternal ) {
                      SetSelected( tmpNode, TreeViewAction.ByMouse, false, false );
                      fStateChanged = true;
                    }
                  }
                }
                else {
                  for( GTreeNode tmpNode = FirstVisibleNode; tmpNode != null && tmpNode.shownIndex < curNode.shownIndex; tmpNode = tmpNode.NextVisibleNode ) {
                    if( tmpNode.IsSelectedInternal ) {
                      SetSelected( tmpNode, TreeViewAction.ByMouse, false, false );
                      fStateChanged = true;
                    }
                  }
                  for( GTreeNode tmpNode = curNode; tmpNode != null && tmpNode.shownIndex <= startShownIndex; tmpNode = tmpNode.NextVisibleNode ) {
                    if( !tmpNode.IsSelectedInternal ) {
                      SetSelected( tmpNode, TreeViewAction.ByMouse, true, false );
                      fStateChanged = true;
                    }
                  }
                  for( GTreeNode tmpNode = extendStartNode.NextVisibleNode; tmpNode != null; tmpNode = tmpNode.NextVisibleNode ) {
                    if( tmpNode.IsSelectedInternal ) {
                      SetSelected( tmpNode, TreeViewAction.ByMouse, false, false );
                      fStateChanged = true;
                    }
                  }
                }
                // Focus moves to the clicked node directly, without BeforeSelect, and the node is
                // scrolled into view.
                if( curNode != selectedNode ) {
                  selectedNode = curNode;
                  curNode.EnsureVisible();
                }

                if( fStateChanged ) {
                  OnSelectedNodeChanged( EventArgs.Empty );
                }
              }
            }
          }
          else {
            extendStartNode = curNode;
            // Ctrl toggles only on release and moves focus there, keeping other selections.
            if( ( ModifierKeys & Keys.Control ) == Keys.Control ) {
              if( !isMouseDown ) {
                SetSelected( curNode, TreeViewAction.ByMouse, /* value = */ !curNode.IsSelectedInternal, /* raiseSelectionChanged = */ false );
                selectedNode = curNode;
                curNode.EnsureVisible();
                OnSelectedNodeChanged( EventArgs.Empty );
              }
            }
            else {
              bool sameClickNode = ( pressedNode == curNode );
              // As called from the mouse handlers, this is true in both phases: the press handler
              // clears pressedNode before calling, and the release handler only calls when
              // pressedNode is the clicked node. So the press selects only this node, and the
              // release also moves focus to it.
              if( isMouseDown ^ sameClickNode ) {
                bool fStateChanged = false;
                // deselect others
                for( GTreeNode tmpNode = FirstVisibleNode; tmpNode != null && tmpNode.shownIndex < curNode.shownIndex; tmpNode = tmpNode.NextVisibleNode ) {
                  if( tmpNode.IsSelectedInternal ) {
                    SetSelected( tmpNode, TreeViewAction.ByMouse, false, false );
                    fStateChanged = true;
                  }
                }
                for( GTreeNode tmpNode = curNode.NextVisibleNode; tmpNode != null; tmpNode = tmpNode.NextVisibleNode ) {
                  if( tmpNode.IsSelectedInternal ) {
                    SetSelected( tmpNode, TreeViewAction.ByMouse, false, false );
                    fStateChanged = true;
                  }
                }

                if( !curNode.IsSelectedInternal ) {
                  SetSelected( curNode, TreeViewAction.ByMouse, true, false );
                  fStateChanged = true;
                }
                if( !isMouseDown && curNode != selectedNode ) {
                  selectedNode = curNode;
                  curNode.EnsureVisible();
                }

                if( fStateChanged ) {
                  OnSelectedNodeChanged( EventArgs.Empty );
                }
              }
            }
          }
        }
        finally {
          EndUpdate( false );
        }
        break;
      }
    }

    /// <summary>
    /// Returns true only when a non-null node different from the current one passes BeforeSelect; a
    /// null request or an unchanged node returns false. The old node's flag is cleared, and the new
    /// one's set, only in single mode or when changeNodeState is true, and AfterSelect always
    /// follows an accepted change.
    /// </summary>
    private bool ChangeSelectedNode( GTreeNode node, TreeViewAction action, bool changeNodeState, bool raiseSelectionChanged, bool changeSelStartIndex ) {
      bool ret = false;

      if( node != selectedNode ) {
        if( node == null ) {
          // Clearing to null raises no BeforeSelect, so it cannot be vetoed.
          if( changeNodeState && ( selectedNode != null ) ) {
            selectedNode.IsSelectedInternal = false;
          }
          selectedNode = node;
          Invalidate();
          if( raiseSelectionChanged ) {
            OnSelectedNodeChanged( EventArgs.Empty );
          }
        }
        else {
          GTreeViewCancelEventArgs e = new GTreeViewCancelEventArgs( node, false, action );
          OnBeforeSelect( e );

          if( !e.Cancel ) {
            ret = true;
            if( changeNodeState || !IsMultiSelectionMode ) {
              if( selectedNode != null ) {
                selectedNode.IsSelectedInternal = false;
              }
            }
            selectedNode = node;
            if( changeSelStartIndex ) {
              extendStartNode = node;
            }
            if( selectedNode != null ) {
              if( changeNodeState || !IsMultiSelectionMode ) {
                selectedNode.IsSelectedInternal = true;
              }
              if( selectedNode != null ) {
                selectedNode.EnsureVisible();
              }
            }
            Invalidate();
            this.OnAfterSelect( new GTreeViewEventArgs( node ) );

            if( raiseSelectionChanged ) {
              OnSelectedNodeChanged( EventArgs.Empty );
            }
          }
        }
      }
      return ret;
    }

    /// <summary>
    /// Changes one node's selection flag without moving focus. Already at the requested value means
    /// no events; otherwise BeforeSelect may veto and AfterSelect follows.
    /// </summary>
    internal void SetSelected( GTreeNode node, TreeViewAction action, bool value, bool raiseSelectionChanged ) {
      if( node.IsSelectedInternal != value ) {
        GTreeViewCancelEventArgs e = new GTreeViewCancelEventArgs( node, false, action );
        OnBeforeSelect( e );

        if( !e.Cancel ) {
          node.IsSelectedInternal = value;

          this.OnAfterSelect( new GTreeViewEventArgs( node ) );

          if( raiseSelectionChanged ) {
            OnSelectedNodeChanged( EventArgs.Empty );
          }
        }
      }
    }

    protected virtual void OnBeforeSelect( GTreeViewCancelEventArgs e ) {
      GTreeViewCancelEventHandler eh = ( GTreeViewCancelEventHandler ) Events[EventBeforeSelect];
      if( eh != null )
        eh( this, e );
    }

    protected virtual void OnAfterSelect( GTreeViewEventArgs e ) {
      GTreeViewEventHandler eh = ( GTreeViewEventHandler ) Events[EventAfterSelect];
      if( eh != null )
        eh( this, e );
    }

    /// <summary>
    /// pressedNode is still set from the press, so the click and double-click events name the node
    /// that was pressed.
    /// </summary>
    protected override void OnMouseClick( MouseEventArgs e ) {
      base.OnMouseClick( e );
      if( pressedNode != null ) {
        OnNodeMouseClick( new GTreeNodeMouseClickEventArgs( pressedNode, e.Button, e.Clicks, e.X, e.Y ) );
      }
    }

    protected override void OnMouseDoubleClick( MouseEventArgs e ) {
      base.OnMouseDoubleClick( e );
      if( pressedNode != null ) {
        OnNodeMouseDoubleClick( new GTreeNodeMouseClickEventArgs( pressedNode, e.Button, e.Clicks, e.X, e.Y ) );
      }
    }

    protected virtual void OnNodeMouseHover( GTreeNodeMouseHoverEventArgs e ) {
      GTreeNodeMouseHoverEventHandler onHover = ( GTreeNodeMouseHoverEventHandler ) Events[EventNodeMouseHover];
      if( onHover != null ) {
        onHover( this, e );
      }
    }

    protected virtual void OnNodeMouseClick( GTreeNodeMouseClickEventArgs e ) {
      GTreeNodeMouseClickEventHandler onClick = ( GTreeNodeMouseClickEventHandler ) Events[EventNodeMouseClick];
      if( onClick != null ) {
        onClick( this, e );
      }
    }

    protected virtual void OnNodeMouseDoubleClick( GTreeNodeMouseClickEventArgs e ) {
      GTreeNodeMouseClickEventHandler onDoubleClick = ( GTreeNodeMouseClickEventHandler ) Events[EventNodeMouseDoubleClick];
      if( onDoubleClick != null ) {
        onDoubleClick( this, e );
      }
    }

    /// <summary>
    /// Entry points for nodes to raise the label-edit events through the overridable raisers.
    /// </summary>
    internal void DoBeforeLabelEdit( GTreeNodeLabelEditEventArgs e ) {
      OnBeforeLabelEdit( e );
    }

    internal void DoAfterLabelEdit( GTreeNodeLabelEditEventArgs e ) {
      OnAfterLabelEdit( e );
    }

    protected virtual void OnBeforeLabelEdit( GTreeNodeLabelEditEventArgs e ) {
      GTreeNodeLabelEditEventHandler beforeEdit = ( GTreeNodeLabelEditEventHandler ) Events[EventBeforeEdit];
      if( beforeEdit != null ) {
        beforeEdit( this, e );
      }
    }

    protected virtual void OnAfterLabelEdit( GTreeNodeLabelEditEventArgs e ) {
      GTreeNodeLabelEditEventHandler afterEdit = ( GTreeNodeLabelEditEventHandler ) Events[EventAfterEdit];
      if( afterEdit != null ) {
        afterEdit( this, e );
      }
    }

    protected override void ScaleControl( SizeF factor, BoundsSpecified specified ) {
      base.ScaleControl( factor, specified );

      // The height, extent and indent are rescaled through their setters so the scroll extent
      // follows. Unset values (-1 or 0) are left unscaled.
      checkBoxSpacing = (short) Math.Round( checkBoxSpacing * factor.Width );
      if( itemHeight > 0 ) {
        ItemHeight = (short) Math.Round( itemHeight * factor.Height );
      }
      if( horizontalExtent > 0 ) {
        HorizontalExtent = (short) Math.Round( horizontalExtent * factor.Width );
      }
      if( indent > 0 ) {
        Indent = (short) Math.Round( indent * factor.Width );
      }
      iconSpacing = (byte) Math.Round( iconSpacing * factor.Width );

      // InsertMarkSize and MinIndent are static and shared by all tree views in the process, so
      // they are scaled only once.
      if( !staticSizesScaled ) {
        staticSizesScaled = true;
        InsertMarkSize = (int) Math.Round( InsertMarkSize * factor.Width );
        MinIndent = (int) Math.Round( MinIndent * factor.Width );
      }
    }

    /// <summary>
    /// Supplies a tooltip only when the base gave none, node tooltips are on, drawing is normal and
    /// a node is hot. A node without its own tooltip text shows its full text when the label is
    /// clipped, such as text 150px wide in a label with 90px visible.
    /// </summary>
    protected override void OnGetToolTip( GControlToolTipEventArgs e ) {
      base.OnGetToolTip( e );
      if( !e.Cancel && string.IsNullOrEmpty( e.ToolTipText ) ) {
        // 툴팁이 없는 경우에만 툴팁을 설정한다.
        GTreeNode node = this.hotLightNode;
        if( ShowNodeToolTips && DrawMode == TreeViewDrawMode.Normal &&
            node != null ) {
          string toolTipText = node.ToolTipText;
          string nodeText = node.Text;
          if( string.IsNullOrEmpty( toolTipText ) &&
              !string.IsNullOrEmpty( nodeText ) ) {
            // EndEllipsis is masked out so the measurement gives the full, unshortened text size.
            const TextFormatFlags ExceptEllipsisFormat = ~TextFormatFlags.EndEllipsis;
            TextFormatFlags textFlags = node.TextFormatFlags & ExceptEllipsisFormat;
            var textSize = GDITextRenderer.MeasureText(nodeText,
                                                       node.NodeFont,
                                                       new Size( int.MaxValue, int.MaxValue ),
                                                       textFlags,
                                                       ActualTextRenderingHint );
            Rectangle labelBounds = node.GetItemPortionRect( GTreeItemBoundsPortion.Label );
            Rectangle visibleBounds = Rectangle.Intersect( labelBounds, ClientRectangle );
            labelBounds.Location = PointToScreen( labelBounds.Location );

            if( textSize.Width > visibleBounds.Width || textSize.Height > visibleBounds.Height ) {
              e.ToolTipText = nodeText;
              // The tip is placed at the label's screen position, vertically centred, and pulled
              // back by the tip's own text offset so its text lines up with the label.
              var location = new Point( labelBounds.Left, labelBounds.Top + ( labelBounds.Height - textSize.Height ) / 2 );
              location.Offset( -e.TipTextOffset.X, -e.TipTextOffset.Y );
              e.Position = location;
              e.CursorRect = labelBounds;
            }
          }
        }
      }
    }

    [DefaultValue( true )]
    [Category( "Behavior" )]
    public bool ShowNodeToolTips {
      get {
        return GetTreeStyle( GTreeViewStyles.ShowNodeToolTips );
      }
      set {
        if( value != this.ShowNodeToolTips ) {
          SetTreeStyle( GTreeViewStyles.ShowNodeToolTips, value );
        }
      }
    }

    /// <summary>
    /// Applies the same clipped-label test as OnGetToolTip, so the tooltip machinery knows to ask
    /// for text when the hot node's label is cut off.
    /// </summary>
    public override bool HasToolTip {
      get {
        bool hasToolTip = base.HasToolTip;
        GTreeNode node = this.hotLightNode;
        if( !hasToolTip && ShowNodeToolTips && DrawMode == TreeViewDrawMode.Normal &&
            node != null ) {
          string toolTipText = node.ToolTipText;
          string nodeText = node.Text;
          if( string.IsNullOrEmpty( toolTipText ) &&
              !string.IsNullOrEmpty( nodeText ) ) {
            const TextFormatFlags ExceptEllipsisFormat = ~TextFormatFlags.EndEllipsis;
            TextFormatFlags textFlags = node.TextFormatFlags & ExceptEllipsisFormat;
            var textSize = GDITextRenderer.MeasureText(nodeText,
                                                       node.NodeFont,
                                                       new Size( int.MaxValue, int.MaxValue ),
                                                       textFlags,
                                                       ActualTextRenderingHint );
            Rectangle labelBounds = node.GetItemPortionRect( GTreeItemBoundsPortion.Label );
            labelBounds.Intersect( ClientRectangle );

            if( textSize.Width > labelBounds.Width || textSize.Height > labelBounds.Height ) {
              return true;
            }
          }
        }
        return hasToolTip;
      }
    }
  }
}
