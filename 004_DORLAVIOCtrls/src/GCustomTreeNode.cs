/*
 * Implements a tree node that is itself a skinned control hosted by GCustomTreeView. It keeps its
 * expansion, selection, check and capability flags in one bit set, computes its row layout, and
 * paints connector lines, the plus/minus glyph, a check box or state image, an icon and the label.
 * Expansion and collapse pass through the tree view's before and after hooks, then adjust shown
 * indices, scroll extent and maximum row width on the view. Label edits use one static text box
 * for all nodes: BeginEdit creates it, InitLabelEditor places it and EndEdit removes it.
 * Navigation walks the parentNode chain, where an internal root flagged RootNode is hidden from
 * ParentNode and Level, and CalcItemRects supplies the layout that painting, bounds, tool tips and
 * width tracking all reuse.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.ComponentModel;
using System.Drawing;
using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Engine;
using System.ComponentModel.Design;

namespace DORLAVIO.Ctrls {
    /// <summary>
    /// Represents a node of a <see cref="GCustomTreeView"/>.
    /// </summary>
    [Designer("DORLAVIO.Ctrls.Design.GCustomTreeNodeDesigner, DORLAVIO.Ctrls.Design")]
    [DesignerCategory("UserControl")]
    [Designer("DORLAVIO.Ctrls.Design.GControlContainerRootDesigner, DORLAVIO.Ctrls.Design", typeof(IRootDesigner))]
	[DefaultProperty("Text")]
    public class GCustomTreeNode : GLocalizationControl, ICloneable, DORLAVIO.Localization.ILocalizationContainer {

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="GCustomTreeNode"/> class.
        /// </summary>
        public GCustomTreeNode() {
            // The skin helper is created first because painting and BackgroundSkin read it. The
            // flags set here are exactly the ones whose properties declare DefaultValue(true);
            // every other state bit, including Expanded, Selected and Checked, starts cleared
            // because states starts at zero.
            skinHelper = new GSmartSkinHelper(this);
            HandleMessage = true;
            SetNodeState(GCustomTreeNodeStates.ClickExpand | GCustomTreeNodeStates.Selectable |
                GCustomTreeNodeStates.ShowCheckBox | GCustomTreeNodeStates.CheckBoxEnabled|
                GCustomTreeNodeStates.CheckOnClick, true);
        }

        /// <summary>
        /// Creates an instance of the class.
        /// </summary>
        /// <param name="treeView"></param>
        internal GCustomTreeNode(GCustomTreeView treeView) : this() {
            // Builds the hidden root owned by the tree view. The cached view lets FindTreeView
            // stop here, and the RootNode flag makes ParentNode of its children return null, so
            // top-level nodes report Level 0.
            this.treeView = treeView;
            SetNodeState(GCustomTreeNodeStates.RootNode, true);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GCustomTreeNode"/> class containing the specified label text.
        /// </summary>
        /// <param name="text">The label text</param>
        public GCustomTreeNode(string text) : this() {
            Text = text;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GCustomTreeNode"/> class bearing the label text, 
        /// and a collection of child tree nodes.
        /// </summary>
        /// <param name="text">The label text</param>
        /// <param name="children">An array of child tree nodes</param>
        public GCustomTreeNode(string text, GCustomTreeNode[] children) : this() {
            Text = text;
            // Children are added after Text is set; reading Nodes creates the child collection on
            // first use.
            Nodes.AddRange(children);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GCustomTreeNode"/> class bearing the label text and 
        /// the image index values used to indicate the selection state of the node when it is displayed in a tree view.
        /// </summary>
        /// <param name="text">The label text</param>
        /// <param name="imageIndex">The image list index value of the image displayed when the node is not selected</param>
        /// <param name="selectedImageIndex">The image list index value of the image displayed when the node is selected</param>
        public GCustomTreeNode(string text, int imageIndex, int selectedImageIndex) : this() {
            Text = text;
            // Make sure we use the cached SelectedImageIndex property
            // instead of contructing new node image indexer.
            if(imageIndex >= 0) {
                ImageIndexer.Index = imageIndex;
            }
            // A negative imageIndex leaves the indexer at its default. The selected index is
            // written straight to the field, so no Invalidate is raised during construction.
            selectedIndex = (sbyte)selectedImageIndex;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GCustomTreeNode"/> class that displays the specified text and image.
        /// </summary>
        /// <param name="text">The string to display in the label of the new tree node</param>
        /// <param name="imageKey">
        /// The key of the image to display in the tree node label when the tree node is in the unselected state
        /// </param>
        public GCustomTreeNode(string text, string imageKey) : this() {
            Text = text;
            // ImageKey is stored on the image indexer, which this first access creates.
            ImageKey = imageKey;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GCustomTreeNode"/> bearing the label text, 
        /// the image index values used to indicate the selection state of the node when it is displayed in a tree view,
        /// and the child tree nodes.
        /// </summary>
        /// <param name="text">The label text</param>
        /// <param name="imageIndex">The image list index value of the image displayed when the node is not selected</param>
        /// <param name="selectedImageIndex">The image list index value of the image displayed when the node is selected</param>
        /// <param name="children">An array of child tree nodes</param>
        public GCustomTreeNode(string text, int imageIndex, int selectedImageIndex, GCustomTreeNode[] children)
            : this() {
            Text = text;
            // Make sure we use the cached ImageIndex property
            // instead of contructing new node image indexer.
            if(imageIndex >= 0) {
                ImageIndexer.Index = imageIndex;
            }
            selectedIndex = selectedImageIndex;
            Nodes.AddRange(children);
        }

        #endregion

        #region IDisposable

        protected override void Dispose(bool disposing) {
            // The Disposing flag is set before anything else, also when called with disposing
            // false.
            Disposing = true;
			if (disposing) {
                // Closes any open label edit by cancelling it. IsEditing looks up the tree view,
                // so this must run before treeView and parentNode are cleared; otherwise the
                // shared editor would stay open for a node being torn down.
                EndEdit(true);
                // Drops the links to the parent, view, image indexer and child collection once the
                // edit is closed.
                parent = null;
                treeView = null;
                imageIndexer = null;
                nodes = null;
            }
			base.Dispose(disposing);
		}

        #endregion

        #region Extra static fileds

        /// <summary>
        /// Node label width of each character.
        /// </summary>
        private static int oneCharWidth;

        /// <summary>
        /// Node label editor in Edit-mode.
        /// we always use one editor to show all node editors,
        /// every time only one node can be edited.
        /// </summary>
        private static GTextBox labelEditor;

        #endregion

        #region Public static methods

        /// <summary>
        /// Dispose the shared label editor used to edit a tree node label.
        /// </summary>
        internal static void DisposeLabelEditor() {
            // Does nothing when no editor exists. Afterwards the static field is null, so the next
            // BeginEdit builds a fresh editor.
            if(labelEditor != null) {
                labelEditor.Dispose();
                labelEditor = null;
            }
        }

        #endregion

        #region Basic

        private bool GetNodeState(GCustomTreeNodeStates stateMask) {
            // True only when every bit of the mask is set; a mask of Checked | Indeterminate is
            // false when just one of the two bits is on.
            return (states & stateMask) == stateMask;
        }

        private void SetNodeState(GCustomTreeNodeStates stateMask, bool value) {
            // Turns every bit of the mask on or off in one step; bits outside the mask keep their
            // value.
            if(value) {
                states |= stateMask;
            } else {
                states &= ~stateMask;
            }
        }

        private GCustomTreeView FindTreeView() {
            // Climbs raw parentNode links, including the link into the hidden root, and takes the
            // top node's cached view. A node outside any tree ends at itself and returns its own
            // field.
            GCustomTreeNode node = this;
            while(node.parentNode != null) {
                node = node.parentNode;
            }
            return node.treeView;
        }

        /// <summary>
        /// cached treeView
        /// </summary>
        private GCustomTreeView treeView;

        /// <summary>
        /// Loads the node's background skin state during painting and holds the BackgroundSkin
        /// name.
        /// </summary>
        protected GSmartSkinHelper skinHelper;
        /// <summary>
        /// Raw parent link. For top-level nodes it points at the tree view's hidden root, which
        /// ParentNode hides.
        /// </summary>
        internal GCustomTreeNode parentNode;
        /// <summary>
        /// Created on demand by Nodes. Null means no child collection exists, which
        /// HasChildrenCore, NodesCount and GetNodeCount treat as zero children.
        /// </summary>
        internal GCustomTreeNodeCollection nodes;
        private GCustomTreeNodeImageIndexer imageIndexer;
        /// <summary>
        /// Index returned for a node with no parent, where there is no collection to search.
        /// </summary>
        internal int cachedIndex;
        /// <summary>
        /// Position among the rows the tree view shows. A positive value means the node has a row;
        /// collapse, hiding and Remove write -1.
        /// </summary>
        internal int shownIndex;
        /// <summary>
        /// Fore color chosen by the last paint for the current skin, selection or hot state, or
        /// empty when none applies. The ForeColor getter returns it in place of the base color.
        /// </summary>
        private Color stateForeColor;
        /// <summary>
        /// Bit set of GCustomTreeNodeStates, read and written only through GetNodeState and
        /// SetNodeState.
        /// </summary>
        private GCustomTreeNodeStates states;
        /// <summary>
        /// Sibling position cached during paint, so DrawDashLine can read ancestors' values without
        /// recomputing them.
        /// </summary>
        private TreeItemSiblingPos siblingPos;
        /// <summary>
        /// Image index used while selected; -1 means the normal image is drawn when selected as
        /// well.
        /// </summary>
        private int selectedIndex = -1;
        /// <summary>
        /// Measured label width in pixels, or -1 when CalcItemRects must measure it again; stored
        /// as a short.
        /// </summary>
        private short cachedTextWidth = -1;
        /// <summary>
        /// State image index; -1 means none, in which case the check box is drawn when check boxes
        /// are on.
        /// </summary>
        private sbyte stateIndex = -1;

        /// <summary>
        /// Remove itself from the treeView
        /// </summary>
        public void Remove() {
            // A node without a parent has no collection to leave, so the call does nothing and its
            // shownIndex is kept. After removal the node is marked as having no shown row.
            if(parentNode != null) {
                parentNode.Nodes.Remove(this);
                shownIndex = -1;
            }
        }

        #endregion

        #region Label editor support

        /// <summary>
        /// Requests a name change by placing the tree node into edit mode.
        /// </summary>
        /// <returns>true if the tree node originator for the event cancels the edit operation; otherwise, false</returns>
        public bool BeginEdit() {
            // Starts editing with the current label as the editor's initial text.
            return BeginEdit(Text);
        }

        /// <summary>
        /// Requests a name change by placing the tree node into edit mode
        /// </summary>
        /// <param name="newText"></param>
        /// <returns></returns>
        public virtual bool BeginEdit(string newText) {
            // Tree view handlers see the proposed text in OnBeforeLabelEdit and can veto the edit
            // through CancelEdit. The method returns true once the editor is shown and false when
            // the edit was vetoed.
            GCustomTreeNodeLabelEditEventArgs e = new GCustomTreeNodeLabelEditEventArgs(this, newText);
            OnBeforeLabelEdit(e);
            if(!e.CancelEdit) {
                // At most one editor exists for all nodes, so the previous one is disposed before
                // a new one is made.
                DisposeLabelEditor();
                labelEditor = new GTextBox();
                labelEditor.Text = newText;
                labelEditor.AcceptsReturn = false;
                labelEditor.WordWrap = false;
                labelEditor.SkinName = string.Empty;

                labelEditor.Padding = new Padding(1, 0, 1, 0);
                labelEditor.AutoSize = false;
                labelEditor.BorderStyle = BorderStyle.FixedSingle;

                // Return, losing focus and cancel mode all commit the edit, Escape cancels it, and
                // TextChanged widens the box as the text grows.
                labelEditor.PreviewKeyDown += new PreviewKeyDownEventHandler(labelEditor_PreviewKeyDown);
                labelEditor.KeyDown += new KeyEventHandler(labelEditor_KeyDown);
                labelEditor.LostFocus += new EventHandler(labelEditor_LostFocus);
                labelEditor.CancelMode += new EventHandler(labelEditor_CancelMode);
                labelEditor.TextChanged += new EventHandler(labelEditor_TextChanged);
                labelEditor.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
                labelEditor.BorderColor = Color.Gray;

                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    // Setting the edit node makes IsEditing true, which EndEdit requires, and
                    // makes painting skip this node's label and highlight under the editor.
                    treeView.editNode = this;
                    if(treeView.LineScroll) {
                        // Scrolls the row into view before placing the editor, because
                        // InitLabelEditor positions it from the row's current bounds.
                        EnsureVisible();
                    }
                }
                // The editor is sized and added as a child control before it is shown and focused;
                // with no tree view it is shown and focused without being positioned or added.
                InitLabelEditor(labelEditor);
                labelEditor.Show();
                labelEditor.Focus();
                return true;
            }
            return false;
        }

        public void EndEdit(bool isCancel) {
            // Acts only while this node is the tree view's edit node and the shared editor exists;
            // otherwise the call is ignored, so repeated calls from key and focus handlers do
            // nothing.
            if(labelEditor != null && IsEditing) {
                // LostFocus is detached first because the focus change below, or a handler moving
                // focus, would otherwise call EndEdit again while this call is still running.
                labelEditor.LostFocus -= new EventHandler(labelEditor_LostFocus);
                string newText = null;
                if(!isCancel) {
                    newText = labelEditor.Text;
                }
                // On cancel the event carries a null label, so handlers can tell a cancel from a
                // commit.
                GCustomTreeNodeLabelEditEventArgs e = new GCustomTreeNodeLabelEditEventArgs(this, newText);
                OnAfterLabelEdit(e);
                // A cancel always closes the editor. A commit closes it unless an after-edit
                // handler set CancelEdit, in which case the typed text stays in the editor and
                // editing goes on.
                if(isCancel || !e.CancelEdit) {
                    if(!e.CancelEdit && !isCancel) {
                        // Applies the label carried by the event args; OnTextChanged then
                        // remeasures the node's width.
                        Text = e.Label;
                    }
                    GCustomTreeView treeView = TreeView;
                    if(treeView != null) {
                        // Clears the edit node before focusing the tree view and disposing the
                        // editor, so painting draws the label again.
                        treeView.editNode = null;
                        if(treeView.CanFocus) {
                            treeView.Focus();
                        }
                    }
                    DisposeLabelEditor();
                } else {
                    // Always re-attach event.
                    labelEditor.LostFocus += new EventHandler(labelEditor_LostFocus);
                    labelEditor.Focus();
                }
            }
        }

        /// <summary>
        /// Routes the before-edit notification to the owning tree view; without a tree view nothing
        /// can cancel, so BeginEdit always proceeds.
        /// </summary>
        protected virtual void OnBeforeLabelEdit(GCustomTreeNodeLabelEditEventArgs e) {
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                treeView.DoBeforeLabelEdit(e);
            }
        }

        /// <summary>
        /// Routes the after-edit notification to the tree view, whose handlers may set CancelEdit
        /// to keep the editor open.
        /// </summary>
        protected virtual void OnAfterLabelEdit(GCustomTreeNodeLabelEditEventArgs e) {
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                treeView.DoAfterLabelEdit(e);
            }
        }

        #endregion

        #region Mouse event

        protected override bool CanDragStart(Point pt) {
            // Stops a drag from starting when the press lands on the label editor: the point is
            // converted into editor coordinates, and any hit code above Transparent counts as the
            // editor.
            bool result = base.CanDragStart(pt);
            if(result && labelEditor != null) {
                Point editorPoint = PointToControl(labelEditor, pt);
                if(labelEditor.HitTest(editorPoint) > GControlHitTestCode.Transparent) {
                    result = false;
                }
            }
            return result;
        }

        #endregion

        #region Expand and Collapse

        /// <summary>
        /// Subclass hooks run after the tree view's own after-expand or after-collapse call;
        /// DoExpand and DoCollapse skip them for a node without a tree view.
        /// </summary>
        protected virtual void OnAfterExpand(EventArgs e) {
        }

        protected virtual void OnAfterCollapse(EventArgs e) {
        }

        /// <summary>
        /// Raised by IsSelectedInternal after the Selected bit has changed.
        /// </summary>
        protected virtual void OnSelectedChanged(EventArgs e) {
        }

        /// <summary>
        /// Lets the tree view forward changes of its own focus. The default handling repaints the
        /// node, since tree focus changes the highlight colors and the focused look.
        /// </summary>
        internal void FireOwnerFocusChanged(GCustomTreeNodeStateChangedEventArgs e) {
            OnOwnerFocusChanged(e);
        }

        protected virtual void OnOwnerFocusChanged(GCustomTreeNodeStateChangedEventArgs e) {
            Invalidate();
        }

        #endregion

        #region Drag

        protected override void OnDragEnter(System.Windows.Forms.DragEventArgs drgevent) {
            base.OnDragEnter(drgevent);
            // Drag enter and drag over both re-evaluate the hot node from the effect the drop
            // handlers reported.
            UpdateDragHotLightNode(drgevent);
        }

        protected override void OnDragOver(System.Windows.Forms.DragEventArgs drgevent) {
            base.OnDragOver(drgevent);
            UpdateDragHotLightNode(drgevent);
        }
        /// <summary>
        /// Clears the tree view's hot node only while this node still holds it, so leaving does not
        /// erase a hot node that already moved to another node.
        /// </summary>
        protected override void OnDragLeave(EventArgs e) {
            base.OnDragLeave(e);
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                if(treeView.HotLightNode == this) {
                    treeView.HotLightNode = null;
                }
            }
        }

        #endregion

        #region Events handling

        /// <summary>
        /// Keys that identify this node's handlers in the Events list; each key is one static
        /// instance shared by all nodes.
        /// </summary>
        private static readonly object EventNodeAdded = new object();
        private static readonly object EventNodeRemoved = new object();

        /// <summary>
        /// Internal entry points for raising NodeAdded and NodeRemoved on this parent with the
        /// affected child.
        /// </summary>
        internal void InvokeNodeAdded(GCustomTreeNode node) {
            OnNodeAdded(new GCustomTreeNodeEventArgs(node));
        }

        internal void InvokeNodeRemoved(GCustomTreeNode node) {
            OnNodeRemoved(new GCustomTreeNodeEventArgs(node));
        }

        [Category("Property Changed")]
        public event GCustomTreeNodeEventHandler NodeAdded {
            add { Events.AddHandler(EventNodeAdded, value); }
            remove { Events.RemoveHandler(EventNodeAdded, value); }
        }

        [Category("Property Changed")]
        public event GCustomTreeNodeEventHandler NodeRemoved {
            add { Events.AddHandler(EventNodeRemoved, value); }
            remove { Events.RemoveHandler(EventNodeRemoved, value); }
        }

        protected virtual void OnNodeAdded(GCustomTreeNodeEventArgs e) {
            // Nothing is raised when no handler is registered for the key.
            GCustomTreeNodeEventHandler handler = (GCustomTreeNodeEventHandler)Events[EventNodeAdded];
            if(handler != null)
                handler(this, e);
        }

        /// <summary>
        /// Called when a child node is removed from this node.
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnNodeRemoved(GCustomTreeNodeEventArgs e) {
            GCustomTreeNodeEventHandler handler = (GCustomTreeNodeEventHandler)Events[EventNodeRemoved];
            if(handler != null)
                handler(this, e);
        }

        #endregion

        #region Node label editor support

        private void UpdateDragHotLightNode(System.Windows.Forms.DragEventArgs drgevent) {
            // Marks this node hot only when the effect chosen by the drag handlers is among the
            // source's allowed effects, so a refused drop does not highlight the node.
            if((drgevent.Effect & drgevent.AllowedEffect) != 0) {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    treeView.HotLightNode = this;
                }
            }
        }

        /// <summary>
        /// Losing focus commits the typed text.
        /// </summary>
        void labelEditor_LostFocus(object sender, EventArgs e) {
            EndEdit(false);
        }

        /// <summary>
        /// Cancel mode also commits the text rather than discarding it.
        /// </summary>
        void labelEditor_CancelMode(object sender, EventArgs e) {
            EndEdit(false);
        }

        /// <summary>
        /// Declaring Escape and Return as input keys makes them reach KeyDown instead of being
        /// consumed by dialog key processing.
        /// </summary>
        void labelEditor_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e) {
            if(e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return) {
                e.IsInputKey = true;
            }
        }

        /// <summary>
        /// Return commits and is marked handled so the key is not processed further; Escape
        /// discards the edit.
        /// </summary>
        void labelEditor_KeyDown(object sender, KeyEventArgs e) {
            switch(e.KeyCode) {
            case Keys.Return:
                e.Handled = true;
                EndEdit(false);
                break;
            case Keys.Escape:
                EndEdit(true);
                break;
            }
        }

        /// <summary>
        /// Measures the digit 0 with the node's rendering hint; its width serves as a one-character
        /// allowance in editor sizing.
        /// </summary>
        Size GetOneCharSize(Font font) {
            return GDITextRenderer.MeasureText("0", font,ActualTextRenderingHint);
        }

        void labelEditor_TextChanged(object sender, EventArgs e) {
            // Resizes the editor to the measured text plus one character, converted to control
            // size and capped at the tree's client right edge. For example, text measuring 80 with
            // oneCharWidth 8 gives 88 before conversion; with the editor's left at 300 and the
            // client right at 350, the width is capped at 50.
            Size szText = GDITextRenderer.MeasureText(labelEditor.Text, labelEditor.Font,treeView.ActualTextRenderingHint);
            szText.Width += oneCharWidth;
            szText = labelEditor.RichTextSizeToControlSize(szText);
            labelEditor.Width = Math.Min(TreeView.ClientRectangle.Right - labelEditor.Left,
                szText.Width);
        }

        protected virtual void InitLabelEditor(GTextBox editor) {
            // Places the editor over the label: the node's Bounds are refreshed from its row, the
            // label rectangle is computed in node client coordinates, and the editor is centered
            // on it vertically and added to this node's child controls. Nothing happens without a
            // tree view.
            GCustomTreeView tView = this.TreeView;
            if(tView != null) {
                editor.AutoSize = false;
                Bounds = GetItemBounds(tView);
                Size szText = GetOneCharSize(this.Font);
                // Updates the static one-character width that labelEditor_TextChanged also uses.
                oneCharWidth = szText.Width;

                // Calculate precise rect.
                Rectangle rPlus, rState, rIcon, rText, rItem;
                CalcItemRects(tView, this.ClientRectangle, out rPlus, out rState, out rIcon, out rText, out rItem);
                // The height is the smaller of the label height and one character's height; the
                // width is the label width plus one character.
                szText.Height = Math.Min(rText.Height, szText.Height);
                szText.Width = rText.Width + oneCharWidth;

                szText = labelEditor.RichTextSizeToControlSize(szText);
                Rectangle rClient = this.ClientRectangle;
                // Caps the width so the editor never runs past the node's client right edge.
                szText.Width = Math.Min(rClient.Right - rText.Left, szText.Width);
                // The minimum width is two characters, or the room right of the label if that is
                // smaller; oneCharWidth 7 with 10 pixels of room gives a minimum of 10.
                editor.MinimumSize = new Size(Math.Min(oneCharWidth * 2, ClientRectangle.Right - rText.Left), szText.Height);
                // Vertical centering: a label 20 high and an editor 16 high puts the editor's top
                // 2 pixels below the label's top.
                editor.Bounds = new Rectangle(rText.Left, rText.Top + (rText.Height - szText.Height) / 2,
                    szText.Width, szText.Height);
                this.GControls.Add(editor);
            }
        }
        #endregion

        #region Description

        /// <summary>
        /// Builds the path from the top down: the hidden root adds nothing, top-level nodes add no
        /// separator, and deeper nodes add the separator before their text. For node B under
        /// top-level node A with separator / the result is A/B.
        /// </summary>
        private void GetFullPath(StringBuilder path, string pathSeparator) {
            if(parentNode != null) {
                parentNode.GetFullPath(path, pathSeparator);
                if(parentNode.parentNode != null) {
                    path.Append(pathSeparator);
                }
                path.Append(Text);
            }
        }

        #endregion

        #region Number of nodes

        /// <summary>
        /// Counts direct children and, with includeSubTrees, adds each child's own full count
        /// recursively; for two children, one of which has three, the results are 2 and 5. No
        /// collection gives 0.
        /// </summary>
        public int GetNodeCount(bool includeSubTrees) {
            int numNodes = 0;
            if(nodes != null) {
                numNodes = nodes.Count;
                if(includeSubTrees) {
                    for(int i = 0; i < nodes.Count; i++) {
                        numNodes += nodes[i].GetNodeCount(true);
                    }
                }
            }
            return numNodes;
        }

        #endregion

        #region Indexer

        /// <summary>
        /// Asks the tree view to renumber shown rows from the given node; a node outside a tree has
        /// nothing to update.
        /// </summary>
        private void UpdateShownIndex(GCustomTreeNode node) {
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                treeView.UpdateShownIndex(node);
            }
        }

        #endregion

        #region Node Visibility

        /// <summary>
        /// Uses full scrolling rather than accepting partial visibility.
        /// </summary>
        public void EnsureVisible() {
            EnsureVisible(false);
        }

        /// <param name="partialOk">
        /// If true, ensures that as much the node 
        /// is visible without scrolling the node to the top of the view, 
        /// otherwise default action.
        /// </param>
        public void EnsureVisible(bool partialOk) {
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                GCustomTreeNode node;
                // Expands every real ancestor first so the node gets a row. The tree view may veto
                // an expansion, in which case the node stays hidden and its bounds come back
                // empty.
                for(node = this.ParentNode; node != null; node = node.ParentNode) {
                    node.Expand();
                }
                Rectangle nodeBounds = GetItemBounds(treeView);
                if(!nodeBounds.IsEmpty) {
                    // Stores the row bounds on the node control as well.
                    Bounds = nodeBounds;

                    bool lineScroll = treeView.LineScroll;
                    // LineScroll is off while AutoScrollPosition is set and is restored in the
                    // finally block, even if setting the position throws.
                    treeView.LineScroll = false;
                    try {
                        Point scrollPos = treeView.AutoScrollPosition;
                        // If we use virtual scroll, we must add scroll offset, 
                        // otherwise we just get scrolled position.
                        if(treeView.VirtualScroll) {
                            nodeBounds.Offset(-scrollPos.X, -scrollPos.Y);
                        }
                        Rectangle treeViewClientRect = treeView.ClientRectangle;
                        // Row above the view: scroll up only when the row also ends above the
                        // client bottom, and with partialOk only when no part of it is visible.
                        // The larger of the two offsets is added and the result is clamped at
                        // zero; for a client area 0..200 and a row at -50..-30, delta is max(-50,
                        // -230) = -50.
                        if(nodeBounds.Top < treeViewClientRect.Top) {
                            if(nodeBounds.Bottom < treeViewClientRect.Bottom &&
                                (!partialOk || nodeBounds.Bottom <= treeViewClientRect.Top)) 
                            {
                                int delta = Math.Max(nodeBounds.Top - treeViewClientRect.Top, nodeBounds.Bottom - treeViewClientRect.Bottom);
                                int scrollY = Math.Max(0, scrollPos.Y + delta);
                                treeView.AutoScrollPosition = new Point(scrollPos.X, scrollY);
                            }
                        } else if(nodeBounds.Bottom > treeViewClientRect.Bottom && nodeBounds.Top > treeViewClientRect.Top) {
                            // Row below the view: scroll down by the smaller offset so the row's
                            // bottom meets the client bottom without pushing its top out; for a
                            // client area 0..200 and a row at 190..210, delta is min(190, 10) =
                            // 10. With partialOk a row that is partly visible is left alone.
                            if(!partialOk || nodeBounds.Top >= treeViewClientRect.Bottom) {
                                int delta = Math.Min(nodeBounds.Top - treeViewClientRect.Top, nodeBounds.Bottom - treeViewClientRect.Bottom);
                                treeView.AutoScrollPosition = new Point(scrollPos.X, scrollPos.Y + delta);
                            }
                        }
                    } finally {
                        treeView.LineScroll = lineScroll;
                    }
                }
            }
        }

        #endregion

        #region IsDescendant

        /// <summary>
        /// Marks every child as having no shown row, descending only into expanded children since
        /// collapsed subtrees are already hidden. With deselected it clears the Selected bit
        /// directly, bypassing the IsSelectedInternal setter, so no selection hook or check
        /// mirroring runs.
        /// </summary>
        private void HideAllChildNode(bool deselected) {
            if(nodes != null) {
                foreach(GCustomTreeNode child in nodes) {
                    child.shownIndex = -1;
                    if(deselected) child.SetNodeState(GCustomTreeNodeStates.Selected, false);
                    if(child.IsExpanded) {
                        child.HideAllChildNode(deselected);
                    }
                }
            }
        }

        /// <summary>
        /// Determines the specified descendant.
        /// </summary>
        /// <param name="descendant">The descendant.</param>
        /// <returns>
        /// true if the specified node is a descendant. Otherwise, false.
        /// </returns>
        public bool IsDescendant(GCustomTreeNode descendant) {
            // Walks up from the candidate through ParentNode, so a node counts as its own
            // descendant, a null candidate gives false, and the walk stops at top-level nodes
            // without reaching the hidden root.
            GCustomTreeNode node = descendant;
            while(node != null) {
                if(node == this) {
                    return true;
                }
                node = node.ParentNode;
            }
            return false;
        }

        #endregion

        #region Expand, Collapse and Toggle 

        private void DoCollapse() {
            GCustomTreeView treeView = TreeView;
            // Without a tree view only the flag changes; no hooks, shown-index or size updates
            // run.
            if(treeView == null) {
                SetNodeState(GCustomTreeNodeStates.Expanded, false);
                return;
            }
            // The selection is read before collapsing because it may move to this node below.
            GCustomTreeNode selected = treeView.SelectedNode;
            // The tree view may veto the collapse, in which case nothing changes.
            if(treeView.DoBeforeCollapse(this)) {
                SetNodeState(GCustomTreeNodeStates.Expanded, false);
                // Row bookkeeping applies only when this node is top-level or currently has a
                // shown row; otherwise its children had no rows to remove.
                if(this.ParentNode == null || shownIndex > 0) {
                    int topShownIndex = treeView.TopShownIndex;
                    if(HasChildrenCore) {
                        // True when the selection lies strictly inside this subtree; the node
                        // itself being selected does not count.
                        bool selectIsDescendant = selected != this && this.IsDescendant(selected);
                        UpdateShownIndex(this);
                        // Shrinks the scroll extent by the number of rows the children occupied.
                        treeView.InvokeExpandSize(-nodes.VisSize);
                        treeView.UpdateMaxItemWidthExpandCollapse(this, false);
                        if(selectIsDescendant) {
                            // Moves the selection to the collapsing node before its children are
                            // hidden, so the selection stays on a node that still has a row.
                            treeView.SelectedNode = this;
                        }
                        HideAllChildNode(selectIsDescendant);
                        treeView.TopNodeDirty = true;
                    }
                    treeView.DoAfterCollapse(this);
                }
                // The repaint and the subclass hook run after every accepted collapse, including
                // when the node had no row.
                treeView.Invalidate();
                OnAfterCollapse(EventArgs.Empty);
            }
        }

        private void DoExpand() {
            GCustomTreeView treeView = TreeView;
            // Same shortcut as collapse for a node without a tree view: only the flag is set.
            if(treeView == null) {
                SetNodeState(GCustomTreeNodeStates.Expanded, true);
                return;
            }
            if(treeView.DoBeforeExpand(this)) {
                SetNodeState(GCustomTreeNodeStates.Expanded, true);
                if(this.ParentNode == null || shownIndex > 0) {
                    // Taken before UpdateShownIndex renumbers rows; only an expansion above the
                    // current top row shifts the top node.
                    bool shownIndexEarlierTopNode = shownIndex < treeView.TopShownIndex;
                    if(HasChildrenCore) {
                        UpdateShownIndex(this);
                        // Grows the scroll extent by the rows the children now occupy.
                        treeView.InvokeExpandSize(nodes.VisSize);
                        treeView.UpdateMaxItemWidthExpandCollapse(this, true);
                        if(shownIndexEarlierTopNode) {
                            treeView.TopNodeDirty = true;
                        }
                    }
                    treeView.DoAfterExpand(this);
                }
                treeView.Invalidate();
                OnAfterExpand(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recursive helper for ExpandAll: sets the Expanded flag through the tree view's before
        /// and after hooks but leaves shown indices and scroll size to the caller. Children are
        /// visited even when this node's expansion was vetoed.
        /// </summary>
        private void InnerExpandAll(GCustomTreeView treeView) {
            if(HasChildren) {
                if(!IsExpanded) {
                    if(treeView != null) {
                        if(treeView.DoBeforeExpand(this)) {
                            SetNodeState(GCustomTreeNodeStates.Expanded, true);
                            treeView.DoAfterExpand(this);
                        }
                    } else {
                        SetNodeState(GCustomTreeNodeStates.Expanded, true);
                    }
                    OnAfterExpand(EventArgs.Empty);
                }
                if(nodes != null) {
                    foreach(GCustomTreeNode child in nodes) {
                        child.InnerExpandAll(treeView);
                    }
                }
            }
        }

        public void ExpandAll() {
            // Measures rows before and after the recursive expand and adjusts the tree view once
            // for the difference instead of once per node.
            bool hasChildren = this.HasChildren;
            // Determine whether the node to be expanded is visible.
            bool isVisible = (this.parentNode == null) || (shownIndex > 0);

            // The old row count is nonzero only when the children already had rows, that is for
            // the hidden root or an already expanded node.
            int oldVisSize = 0;
            if(isVisible) {
                // check whether the node was originally expanded.
                if(hasChildren && nodes != null) {
                    if(this.parentNode == null || IsExpanded) {
                        oldVisSize = nodes.VisSize;
                    }
                }
            }

            GCustomTreeView treeView = TreeView;
            InnerExpandAll(treeView);

            // For example, 3 visible child rows before and 10 after gives InvokeExpandSize(7);
            // equal counts skip every view update.
            if(isVisible) {
                if(hasChildren && nodes != null) {
                    int newVisSize = nodes.VisSize;
                    if(treeView != null && newVisSize != oldVisSize) {
                        treeView.UpdateShownIndex(this);
                        treeView.InvokeExpandSize(newVisSize - oldVisSize);
                        // A full width rescan is used here because many rows can appear at once.
                        treeView.RecalcMaxWidth();
                        treeView.TopNodeDirty = true;
                        treeView.Invalidate();
                    }
                }
            }
        }

        /// <summary>
        /// Collapses this node if it is expanded, with a per-node veto, then recurses into all
        /// children whether or not this node's collapse was accepted; rows and sizes are left to
        /// CollapseAll.
        /// </summary>
        private void InnerCollapseAll(GCustomTreeView treeView) {
            if(IsExpanded) {
                if(treeView != null) {
                    if(treeView.DoBeforeCollapse(this)) {
                        SetNodeState(GCustomTreeNodeStates.Expanded, false);
                        treeView.DoAfterCollapse(this);
                    }
                } else {
                    SetNodeState(GCustomTreeNodeStates.Expanded, false);
                }
                OnAfterCollapse(EventArgs.Empty);
            }
            if(HasChildrenCore) {
                foreach(GCustomTreeNode child in nodes) {
                    child.InnerCollapseAll(treeView);
                }
            }
        }

        public void CollapseAll() {
            // Like ExpandAll, records the row count before, collapses recursively, then applies
            // the change to the view in one step.
            bool hasChildren = this.HasChildrenCore;
            bool isVisible = (this.parentNode == null) || (this.shownIndex > 0);
            int oldVisSize = 0;
            if(isVisible) {
                if(hasChildren) {
                    if(this.parentNode == null || IsExpanded) {
                        oldVisSize = nodes.VisSize;
                    }
                }
            }
            GCustomTreeView treeView = TreeView;

            int newVisSize;
            if(this.parentNode == null) {
                // do not collapse root node when collapse recursively,
                // but collapse child nodes recursively.
                if(hasChildren) {
                    foreach(GCustomTreeNode child in nodes) {
                        child.InnerCollapseAll(treeView);
                    }
                }
                // The hidden root stays expanded, so its remaining rows are its top-level
                // children; for any other node every row below it disappears.
                newVisSize = hasChildren ? nodes.VisSize : 0;
            } else {
                InnerCollapseAll(treeView);
                newVisSize = 0;
            }

            if(isVisible) {
                if(hasChildren && treeView != null && newVisSize != oldVisSize) {
                    // Each hidden subtree clears the Selected bit of its nodes only when it
                    // contains the tree view's selected node.
                    GCustomTreeNode selected = treeView.SelectedNode;
                    if(this.parentNode == null) {
                        foreach(GCustomTreeNode item in this.nodes) {
                            bool selectedIsDescendant = item.IsDescendant(selected);
                            item.HideAllChildNode(selectedIsDescendant);
                        }
                    } else {
                        bool selectedIsDescendant = this.IsDescendant(selected);
                        this.HideAllChildNode(selectedIsDescendant);
                    }
                    // Renumbers shown rows from this node after the hidden rows were marked with
                    // -1.
                    this.UpdateShownIndex(this);
                    // size change
                    treeView.InvokeExpandSize(newVisSize - oldVisSize);
                    treeView.RecalcMaxWidth();
                    treeView.TopNodeDirty = true;
                    treeView.Invalidate();
                }
            }
        }

        /// <summary>
        /// Expand, Collapse and Toggle all go through IsExpanded, so they take the same vetoable
        /// DoExpand and DoCollapse paths.
        /// </summary>
        public void Expand() {
            if(!IsExpanded) {
                IsExpanded = true;
            }
        }

        public void Collapse() {
            if(IsExpanded) {
                IsExpanded = false;
            }
        }

        public void Toggle() {
            IsExpanded = !IsExpanded;
        }

        #endregion

        #region Drawing

        protected override void OnPaintForeground(SkinPaintEventArgs e) {
            // Node content is painted only when the cached tree view field is set; a detached node
            // paints just its base foreground.
            base.OnPaintForeground(e);
            if(treeView != null) {
                OnPaintNode(e);
            }
        }

        protected virtual void OnPaintNode(SkinPaintEventArgs ae) {

            Rectangle rcClient = ClientRectangle;
            GCustomTreeView treeView = this.treeView;
            // Owner-draw handlers run first and can set DrawDefault to request the standard
            // drawing afterwards.
            DrawGCustomTreeNodeEventArgs e = new DrawGCustomTreeNodeEventArgs(treeView, ae, this, rcClient);

            if(treeView.DrawMode != TreeViewDrawMode.Normal) {
                treeView.InvokeDrawNode(e);
            }

            // Refreshes the cached sibling position; DrawDashLine reads it for this node and the
            // cached values of ancestors.
            siblingPos = SiblingPos;

            Rectangle rItem = e.Bounds;

            // Calculates the bounds of the plus/minus, check box, 
            // icon, label and entire tree node item's area.
            Rectangle rPlus, rState, rIcon, rText, rItem1;
            CalcItemRects(treeView, rItem, out rPlus, out rState, out rIcon, out rText, out rItem1);

            Color foreColor = Color.Empty;

            // Hot and focused looks require a selectable node; the focused look also requires the
            // tree view itself to have focus.
            bool selected = IsSelectedInternal;
            bool hot = IsHot && Selectable;
            bool focused = IsFocused && Selectable && treeView.Focused;

            // Default parts are drawn in Normal and OwnerDrawText modes, or whenever an owner-draw
            // handler asked for them.
            bool drawDefault = e.DrawDefault || (treeView.DrawMode != TreeViewDrawMode.OwnerDrawAll);

            // A skin state takes precedence over the selection and hot colors; hot is suppressed
            // while focused so the focused look wins.
            SkinItemState skinState = skinHelper.LoadSkinState(Enabled, hot && !focused, selected, focused);

            if(skinState != null) {
                skinState.Draw(e.DC, ClientRectangle);
                Color skinForeColor = skinState.ForeColor;
                if(!skinForeColor.IsEmpty) foreColor = skinForeColor;
            }
            else if(selected) {
                // Without focus the selection is painted only when HideSelection is off. The
                // highlight covers the whole row with FullRowSelect, otherwise only the label, and
                // not while the label editor covers it.
                if(treeView.Focused || !treeView.HideSelection) {
                    foreColor = treeView.ActualHighlightForeColor;
                    if(drawDefault) {
                        Rectangle r;
                        if(treeView.FullRowSelect) {
                            r = rItem;
                            GControlPaint.PaintBackColor(e.PaintArgs, r, treeView.ActualHighlightBackColor);
                        } else if(treeView.editNode != this) {
                            r = rText;
                            GControlPaint.PaintBackColor(e.PaintArgs, r, treeView.ActualHighlightBackColor);
                        }
                    }
                }
            }
            else if(hot) {
                // Hot colors apply only when set; an empty hot back color paints no background.
                Color clrHotFore = treeView.HotlightForeColor;
                Color clrHotBack = treeView.HotlightBackColor;
                if(!clrHotFore.IsEmpty)
                    foreColor = clrHotFore;
                if(drawDefault && !clrHotBack.IsEmpty) {
                    Rectangle r;
                    if(treeView.FullRowSelect) {
                        r = rItem;
                        GControlPaint.PaintBackColor(e.PaintArgs, r, clrHotBack);
                    } else if(treeView.editNode != this) {
                        r = rText;
                        GControlPaint.PaintBackColor(e.PaintArgs, r, clrHotBack);
                    }
                }
            }

            if(drawDefault) {

                if(treeView.ShowLines) {
                    if(this.Level != 0 ||
                        // when we only root lines, this.Level is still 0, but we need prepare to draw 
                        // root lines.
                        treeView.ShowRootLines) {
                        // The horizontal connector runs from the plus/minus center to the first
                        // drawn part: the state rectangle when a state image is shown or the check
                        // box is not in the first column, otherwise the icon or the label.
                        Rectangle rDashLine = new Rectangle();
                        rDashLine.X = rPlus.Left + (rPlus.Width / 2);
                        rDashLine.Y = rItem.Top;

                        rDashLine.Height = rItem.Height;

                        if(((treeView.StateImageList != null && this.StateImageIndex != -1) || (!treeView.CheckBoxes || !treeView.CheckBoxAtFirst)) && !rState.IsEmpty) {
                            rDashLine.Width = rState.Left - rDashLine.Left;
                        } else {
                            if(!rIcon.IsEmpty)
                                rDashLine.Width = rIcon.Left - rDashLine.Left;
                            else
                                rDashLine.Width = rText.Left - rDashLine.Left;
                        }
                        DrawDashLine(e, rPlus, rDashLine);
                    }
                }

                // The glyph follows HasChildren, so a node flagged as having children shows a plus
                // before any child is added.
                if(treeView.ShowPlusMinus && HasChildren) {
                    DrawPlusMins(e, rPlus, !IsExpanded);
                }

                if(!rState.IsEmpty) {
                    // A valid state image replaces the check box.
                    if(treeView.StateImageList != null && this.StateImageIndex >= 0) {
                        DrawImageListItem(e, treeView.StateImageList, rState, StateImageIndex);
                    } else {
                        DrawCheckBox(e, rState);
                    }
                }

                if(!rIcon.IsEmpty && treeView.ImageList != null) {
                    int iconIndex;
                    // While selected, the selected image is used if one is set; otherwise the
                    // indexer's actual index, and -1 draws no icon.
                    if(this.IsSelectedInternal && this.selectedIndex != -1) {
                        iconIndex = this.selectedIndex;
                    } else {
                        iconIndex = this.ImageIndexer.ActualIndex;
                    }
                    if(iconIndex != -1) {
                        DrawImageListItem(e, treeView.ImageList, rIcon, iconIndex);
                    }
                }
            }

            if(!rText.IsEmpty) {
                if(e.DrawDefault || treeView.DrawMode == TreeViewDrawMode.Normal) {
                    // The label is skipped while this node is being edited, since the editor sits
                    // on top of it.
                    if(treeView.editNode != this) {
                        // TextRenderer does not support commonly used back-slash plus N,
                        // cause presently we don't apply anything special to tree node here,
                        // so that we use Font and Text properties.
                        string text = Text;
                        if(!string.IsNullOrEmpty(text)) {
                            TextFormatFlags tff = TextFormatFlags;
                            Font font = Font;
                            Font hotFont = font;
                            // Hot tracking underlines the label with a temporary font that is
                            // disposed after drawing.
                            if(hot && treeView.HotTracking) {
                                hotFont = new Font(font, FontStyle.Underline);
                            }
                            Color foreClr = foreColor;
                            // Without a state color the base fore color is used, not the ForeColor
                            // override, which would return the last state color.
                            if(foreClr.IsEmpty) foreClr = base.ForeColor;

                            // With compatible rendering the text goes through GDI+ and the alpha
                            // fix-up is requested only for opaque colors; the GDI path always
                            // requests it.
                            if(treeView.UseCompatibleTextRendering) {
                                GPTextRenderer.DrawText(e.Graphics, text, hotFont, rText, foreClr, tff);
                                if(foreClr.A == byte.MaxValue) {
                                    e.PaintArgs.NeedFixAlpha = true;
                                }
                            } else {
                                GDITextRenderer.DrawText(e.WinGraphics, text, hotFont, rText, foreClr, tff);
                                e.PaintArgs.NeedFixAlpha = true;
                            }

                            if(hotFont != font) hotFont.Dispose();
                            // The focus rectangle matches the label bounds and appears only when
                            // the tree view shows focus cues.
                            if(IsFocused && treeView.ShowFocusCues) {
                                Rectangle rFocus = rText;
                                GControlPaint.DrawFocusRectangle(e.WinGraphics, rFocus);
                            }
                        }
                    }
                }
            }

            // When the chosen state color changes it is stored for the ForeColor getter, and the
            // container agent is told the foreground changed.
            if(foreColor != stateForeColor) {
                stateForeColor = foreColor;
                this.ContainerAgent.NotifyParentForeColorChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets the entire bounds of a tree node.
        /// </summary>
        /// <returns></returns>
        internal Rectangle GetItemBounds(GCustomTreeView treeView) {
            // Renumbers shown rows first so shownIndex and the top node are current; a node
            // without a positive shown index, or a view without a top node, yields an empty
            // rectangle.
            treeView.UpdateShownIndex();
            if(shownIndex > 0) {
                GCustomTreeNode topNode = treeView.TopNode;
                if(topNode != null) {
                    int top = topNode.shownIndex;
                    Rectangle rItem = treeView.TopNodeBounds;
                    // Fixed size mode moves from the top row by whole rows: with the top row at
                    // shown index 5, this node at 8 and ItemHeight 20, the rectangle moves down 60
                    // pixels.
                    if(treeView.SizeMode == TreeViewSizeMode.Fixed) {
                        rItem.Offset(0, (shownIndex - top) * treeView.ItemHeight);
                    } else {
                        // Variable sizes: walk forward from the top node, adding each row's
                        // height, until this node is reached, then take this node's height.
                        if(shownIndex >= top) {
                            GCustomTreeNode node = topNode;
                            while(node != null) {
                                if(node == this) {
                                    rItem.Height = node.Height;
                                    break;
                                }
                                rItem.Offset(0, node.Height);
                                node = node.NextVisibleNode;
                            }
                        }
                        else {
                            // Above the top row: walk backward, subtracting each previous row's
                            // height, until this node is reached.
                            GCustomTreeNode node = topNode;
                            while(true) {
                                node = node.PrevVisibleNode;
                                if(node == null) break;
                                rItem.Offset(0, -node.Height);
                                if(node == this) {
                                    rItem.Height = node.Height;
                                    break;
                                }
                            }
                        }
                    }
                    return rItem;
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Gets the bounding rectangle of tree node portion.
        /// </summary>
        /// <param name="portion">The portion of the tree node</param>
        /// <returns></returns>
        public Rectangle GetItemPortionRect(GCustomTreeNodeBoundsPortion portion) {
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                // These portions are in tree view coordinates, based on the row bounds;
                // GetPortionRect uses the node's own client area instead. A portion not listed
                // gives an empty rectangle.
                Rectangle rItem = GetItemBounds(treeView);
                if(!rItem.IsEmpty) {
                    Rectangle rPlus, rState, rIcon, rText, rItem1;
                    CalcItemRects(treeView, rItem, out rPlus, out rState, out rIcon, out rText, out rItem1);
                    switch(portion) {
                    case GCustomTreeNodeBoundsPortion.Entire:
                        return rItem1;
                    case GCustomTreeNodeBoundsPortion.Icon:
                        return rIcon;
                    case GCustomTreeNodeBoundsPortion.Label:
                        return rText;
                    case GCustomTreeNodeBoundsPortion.State:
                        return rState;
                    case GCustomTreeNodeBoundsPortion.Plus:
                        return rPlus;
                    }
                }
            }
            return Rectangle.Empty;
        }

        public Rectangle GetPortionRect(GCustomTreeNodeBoundsPortion portion) {
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                // Uses the node control's full client rectangle, so the results are in node
                // coordinates, as the tool tip code expects.
                Rectangle rItem = FullClientRectangle;
                if(!rItem.IsEmpty) {
                    Rectangle rPlus, rState, rIcon, rText, rItem1;
                    CalcItemRects(treeView, rItem, out rPlus, out rState, out rIcon, out rText, out rItem1);
                    switch(portion) {
                    case GCustomTreeNodeBoundsPortion.Entire:
                        return rItem1;
                    case GCustomTreeNodeBoundsPortion.Icon:
                        return rIcon;
                    case GCustomTreeNodeBoundsPortion.Label:
                        return rText;
                    case GCustomTreeNodeBoundsPortion.State:
                        return rState;
                    case GCustomTreeNodeBoundsPortion.Plus:
                        return rPlus;
                    }
                }
            }
            return Rectangle.Empty;
        }

        /// <summary>
        /// Calculates the bounds of the plus/minus, check box, icon, label and entire tree node item's area.
        /// </summary>
        /// <param name="treeView">The parent's tree view.</param>
        /// <param name="ItemRect"></param>
        /// <param name="APlus">The plus/minus bounds</param>
        /// <param name="AState">The check box bounds</param>
        /// <param name="AIcon">The icon bounds</param>
        /// <param name="AText">The tree node title bounds</param>
        /// <param name="AItem">The tree node's entire area bounds</param>
        protected internal virtual void CalcItemRects(GCustomTreeView treeView, Rectangle ItemRect, out Rectangle APlus, out Rectangle AState, out Rectangle AIcon, out Rectangle AText, out Rectangle AItem) {

            GCustomTreeNode node = this;

            #region Prepare

            // First calculate the real indent with level info.
            int indentIndex;
            // Root lines add one indent step so top-level nodes get a glyph column; Level 1 gives
            // indent index 2 with root lines and 1 without.
            if(treeView.ShowRootLines) {
                indentIndex = node.Level + 1;
            } else {
                indentIndex = node.Level;
            }

            ImageList stateImageList = treeView.StateImageList;

            // This is just the original left pos.
            int leftPos = ItemRect.Left;

            // If checkbox draw before all other items for root elements, just like File Explorer show.
            if(treeView.CheckBoxes && treeView.CheckBoxAtFirst && stateImageList == null) {
                // A first-column check box shifts every part right by its spacing, its width and
                // the icon spacing; the box itself is placed at the row's left edge further down.
                leftPos += treeView.checkBoxSpacing + treeView.CheckBoxSize.Width + treeView.iconSpacing;
            }

            // Icon and state parts get space only when their image list exists and the node's
            // index is not negative.
            bool hasIconImage = treeView.ImageList != null && node.ImageIndex >= 0;
            bool hasStateImage = stateImageList != null && node.StateImageIndex >= 0;
            #endregion

            #region Calculate rect

            // Calculates the bounds of the plus/minus.
            int glyphOffset = SkinUtils.ScaleVarToScreen(7);
            APlus = ItemRect;
            // The glyph sits one indent to the left of the node's own indent column; with leftPos
            // 0, a scaled glyph offset of 7, Indent 19 and indent index 2, X is 7 + 19 = 26.
            APlus.X = leftPos + glyphOffset + treeView.Indent * (indentIndex - 1);
            // Top-level nodes without root lines get no glyph rectangle.
            if(node.Level != 0 ||
                // when we only root lines, this.Level is still 0, but we need prepare to draw 
                // root lines.
                treeView.ShowRootLines)
            {
                APlus.Size = treeView.PlusMinusSize;
                // The glyph is centered vertically: a row 20 high with a glyph 9 high gets a Y
                // offset of 5.
                APlus.Y = ItemRect.Y + ((ItemRect.Height - APlus.Height) / 2);
            }
            else
            {
                APlus = Rectangle.Empty;
            }
            // Calculates the bounds of the check-box or state-icon.
            leftPos += treeView.Indent * indentIndex + treeView.iconSpacing;
            // The state area starts after the full indent plus icon spacing; leftTextOffset marks
            // where the node's entire area begins.
            AState = ItemRect;
            AState.X = leftPos;
            int leftTextOffset = leftPos;
            if(hasStateImage) {
                AState.Width = stateImageList.ImageSize.Width;
                leftPos += AState.Width;
                leftPos += treeView.iconSpacing;
            }
            else if(treeView.CheckBoxes && node.ShowCheckBox)
            {
                // A first-column check box leaves the text position alone because room was
                // reserved above; otherwise the text moves past the box and its spacing.
                AState.Width = treeView.CheckBoxSize.Width;
                int CHECKBOX_SPACING = treeView.checkBoxSpacing;
                if(treeView.CheckBoxAtFirst) {
                    AState.X = ItemRect.Left + SkinUtils.ScaleVarToScreen(1);
                } else {
                    leftPos += AState.Width + CHECKBOX_SPACING;
                }
            } else {
                AState = Rectangle.Empty;
            }

            // Calculates the bounds of the icon.
            AIcon = ItemRect;
            AIcon.X = leftPos;
            if(hasIconImage) {
                AIcon.Width = treeView.ImageList.ImageSize.Width;
                leftPos += AIcon.Width;
            } else {
                AIcon = Rectangle.Empty;
                // Without an icon, the icon spacing added earlier is taken back so the label
                // leaves no gap.
                leftPos -= treeView.iconSpacing;
            }
            // Calculates the bounds of the tree node title.
            AText = ItemRect;
            // The label width is measured once without size limits and cached until
            // ResetWidthCache; later calls reuse it.
            AText.X = leftPos + SkinUtils.ScaleVarToScreen(2);
            if(cachedTextWidth < 0) {
                Size szText = GDITextRenderer.MeasureText(Text, this.Font, new Size(int.MaxValue, int.MaxValue), TextFormatFlags,this.ActualTextRenderingHint);
                cachedTextWidth = (short)szText.Width;
            }
            AText.Width = cachedTextWidth;
            // Calculates the entire tree node item's area.
            AItem = Rectangle.FromLTRB(leftTextOffset, ItemRect.Top, AText.Right, ItemRect.Bottom);
            #endregion
        }

        internal void ResetWidthCache() {
            // Forces the next CalcItemRects to measure the label again.
            cachedTextWidth = -1;
        }

        /// <summary>
        /// Calculate the width of the tree node item.
        /// </summary>
        /// <param name="treeView"></param>
        /// <param name="itemBounds"></param>
        /// <param name="forceRecalc"></param>
        /// <returns></returns>
        internal int GetMaxWidth(GCustomTreeView treeView, Rectangle itemBounds, bool forceRecalc) {
            // Returns the distance from the row's left edge to the label's right edge, the width
            // this row needs.
            if(forceRecalc) {
                ResetWidthCache();
            }
            Rectangle rPlus, rState, rIcon, rText, rMax;
            CalcItemRects(treeView, itemBounds, out rPlus, out rState, out rIcon, out rText, out rMax);
            return rText.Right - itemBounds.Left;
        }

        /// <summary>
        /// Draw the tree node line.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <param name="c"></param>
        /// <param name="bVert"></param>
        private void DrawDottedLine(DrawGCustomTreeNodeEventArgs args, int x, int y, int c, bool bVert) {
            // Sets one pixel every second step with the brush selected into the DC; c is the line
            // length, so c = 5 gives dots at offsets 0, 2 and 4.
            for(; c > 0; c -= 2) {
                args.DC.PatBlt(x, y, 1, 1, 0x00F00021 /*PATCOPY*/);
                if(bVert) y += 2;
                else x += 2;
            }
        }

        /// <summary>
        /// Draw the node icon
        /// </summary>
        /// <param name="args"></param>
        /// <param name="images"></param>
        /// <param name="rect"></param>
        /// <param name="index"></param>
        private void DrawImageListItem(DrawGCustomTreeNodeEventArgs e, ImageList images, Rectangle rect, int index) {
            // Centers the image in the rectangle; a 16 wide image in a 20 wide rectangle is drawn
            // 2 pixels in.
            images.Draw(e.Graphics, rect.Left + (rect.Width - images.ImageSize.Width) / 2, rect.Top + (rect.Height - images.ImageSize.Height) / 2, index);
        }

        /// <summary>
        /// Draw the tree node line.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="APlus"></param>
        /// <param name="ADashLine"></param>
        private void DrawDashLine(DrawGCustomTreeNodeEventArgs args, Rectangle APlus, Rectangle ADashLine) {
            // When the glyph is drawn, its rectangle is excluded from clipping between SaveHdc and
            // RestoreHdc, so the dotted lines do not cross the box.
            bool drawPlusMin = HasChildren && args.TreeView.ShowPlusMinus;
            int x = ADashLine.Left;
            int y = ADashLine.Top + ADashLine.Height / 2;
            if(drawPlusMin) {
                args.DC.SaveHdc();
                args.DC.ExcludeClip(APlus);
            }
            // The line color brush is selected into the DC, and the previous object is selected
            // back before the brush is disposed.
            using(WindowsBrush brush = new WindowsSolidBrush(args.DC, args.TreeView.LineColor)) {
                IntPtr oldpen = args.DC.SelectObject(brush.Handle, GdiObjectType.Brush);
                // Horizontal connector at mid-row, starting 2 pixels right of the vertical line.
                DrawDottedLine(args, x + 2, y, ADashLine.Right - x - 2, false);
                x = ADashLine.Left;

                // Vertical segment for this node: Normal spans the whole row, First runs down from
                // the middle, Last runs from the top to just past the middle, and Single draws
                // none.
                switch(siblingPos) {
                case TreeItemSiblingPos.Normal: {
                        // Rounding the top down to an even coordinate, for example 13 to 12, keeps
                        // the dots on even rows so segments of adjacent rows line up.
                        int top = ADashLine.Top & ~1;
                        DrawDottedLine(args, x, top, ADashLine.Bottom - top + 1, true);
                        break;
                    }
                case TreeItemSiblingPos.First: {
                        int top = y & ~1;
                        DrawDottedLine(args, x, top, ADashLine.Bottom - y, true);
                        break;
                    }
                case TreeItemSiblingPos.Last: {
                        int top = ADashLine.Top & ~1;
                        DrawDottedLine(args, x, top, (ADashLine.Height / 2) + 1, true);
                        break;
                    }
                }

                // One ancestor column per level to the left, minus one when root lines are hidden;
                // a Level 2 node without root lines draws one ancestor column.
                int l = this.Level;

                // If we don't display root-lines, coming in is less one.
                if(!args.TreeView.ShowRootLines) l--;

                int lineWidth = args.TreeView.Indent;

                GCustomTreeNode node = this;
                for(; l > 0; l--) {
                    x -= lineWidth;
                    node = node.ParentNode;
                    if(node == null) break;
                    TreeItemSiblingPos sibling = node.siblingPos;

                    // This node is not calculated when it's not visible,
                    // so that we need also re-calculate it if it's not visible.
                    if(node.shownIndex < treeView.TopShownIndex) {
                        sibling = node.SiblingPos;
                    }
                    // An ancestor that is Normal or First has siblings below it, so its vertical
                    // line passes through this row.
                    if(sibling == TreeItemSiblingPos.Normal || sibling == TreeItemSiblingPos.First) {
                        int top = ADashLine.Top & ~1;
                        DrawDottedLine(args, x, top, ADashLine.Bottom - top + 1, true);
                    }
                }
                args.DC.SelectObject(oldpen, GdiObjectType.Brush);
            }
            if(drawPlusMin) {
                args.DC.RestoreHdc();
            }
        }

        /// <summary>
        /// Draw the plus minus box.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="rect"></param>
        /// <param name="APlus"></param>
        private void DrawPlusMins(DrawGCustomTreeNodeEventArgs args, Rectangle rect, bool APlus) {
            // Skin part 0 is the collapsed plus and 1 the expanded minus; without a skin the
            // visual style glyph is drawn.
            if(rect.IsEmpty) return;

            SkinItemState skinState = args.TreeView.LoadPlusMinusSkin(APlus ? 0 : 1, Enabled, false, false);
            if(skinState != null) {
                skinState.Draw(args.DC, rect, 0, SkinStretchMode.Scale, true, false);
                return;
            }

            TreeViewGlyphState state = APlus ? TreeViewGlyphState.Closed : TreeViewGlyphState.Opened;
            TreeViewRenderer.DrawGlyph(args.WinGraphics, rect, state);
        }

        /// <summary>
        /// Draw the classicly system default style check box.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="rect"></param>
        private void DrawSystemCheckBoxDefault(DrawGCustomTreeNodeEventArgs args, Rectangle rect) {
            // Hot and pressed looks apply only when this node is the hot node; disabled takes
            // precedence over pressed, and pressed over hot.
            bool hotMouse = IsHot & args.TreeView.MouseInCheckBox;
            bool pressed = IsHot & args.TreeView.PressedCheckBox;
            CheckBoxState state;
            switch(CheckState) {
            case CheckState.Checked:
                if(!CheckBoxEnabled) {
                    state = CheckBoxState.CheckedDisabled;
                } else if(pressed) {
                    state = CheckBoxState.CheckedPressed;
                } else if(hotMouse) {
                    state = CheckBoxState.CheckedHot;
                }
                else {
                    state = CheckBoxState.CheckedNormal;
                }
                break;
            case CheckState.Unchecked:
                if(!CheckBoxEnabled) {
                    state = CheckBoxState.UncheckedDisabled;
                } else if(pressed) {
                    state = CheckBoxState.UncheckedPressed;
                } else if(hotMouse) {
                    state = CheckBoxState.UncheckedHot;
                }
                else {
                    state = CheckBoxState.UncheckedNormal;
                }
                break;
            case CheckState.Indeterminate:
                if(!CheckBoxEnabled) {
                    state = CheckBoxState.MixedDisabled;
                } else if(pressed) {
                    state = CheckBoxState.MixedPressed;
                } else if(hotMouse) {
                    state = CheckBoxState.MixedHot;
                }
                else {
                    state = CheckBoxState.MixedNormal;
                }
                break;
            default:
                return;
            }
            // Centers the glyph in the state rectangle.
            Size sz = CheckBoxRenderer.GetGlyphSize(args.DC, state);
            Point pt = new Point(rect.X + (rect.Width - sz.Width) / 2, rect.Y + (rect.Height - sz.Height) / 2);
            CheckBoxRenderer.DrawCheckBox(args.WinGraphics, pt, state);
        }

        /// <summary>
        /// Draw the check box, support skins.
        /// </summary>
        /// <param name="args"></param>
        /// <param name="checkBoxRect"></param>
        private void DrawCheckBox(DrawGCustomTreeNodeEventArgs args, Rectangle checkBoxRect) {
            GSmartSkinHelper skin = args.TreeView.checkBoxSkin;
            // Skin states are indexed 0 for checked, 1 for unchecked and 2 for indeterminate; when
            // the skin is invalid or has no matching state, the system check box is drawn.
            if(skin.IsSkinValid) {
                int stateIndex = 0;
                switch(CheckState) {
                case CheckState.Checked:
                    stateIndex = 0;
                    break;
                case CheckState.Unchecked:
                    stateIndex = 1;
                    break;
                case CheckState.Indeterminate:
                    stateIndex = 2;
                    break;
                }
                bool hotMouse = IsHot;
                SkinItemState skinState = skin.LoadSkinState(stateIndex, CheckBoxEnabled, hotMouse && args.TreeView.MouseInCheckBox, hotMouse && treeView.PressedCheckBox);
                // When skin exists, use flat mode.
                if(skinState != null) {
                    skinState.Draw(args.WinGraphics, checkBoxRect, 0, SkinStretchMode.Scale, true, false);
                }
                else {
                    DrawSystemCheckBoxDefault(args, checkBoxRect);
                }
            }
            else {
                DrawSystemCheckBoxDefault(args, checkBoxRect);
            }
        }

        #endregion

        #region Width cache

        protected override void OnTextChanged(EventArgs e) {
            // Width of the item will recalculate,
            // For example, the tree view's maximum width may change.
            int oldTextWidth = cachedTextWidth;
            // The old width is kept, then the cache is cleared so GetMaxWidth measures the new
            // text. A smaller result may lower the tree's maximum width, which needs a full
            // rescan; otherwise the incremental update and a horizontal extent refresh are enough.
            ResetWidthCache();
            GCustomTreeView treeView = TreeView;
            if(treeView != null) {
                int textWidth = GetMaxWidth(treeView, RowBounds, false);
                if(textWidth < oldTextWidth) {
                    treeView.RecalcMaxWidth();
                } else {
                    treeView.UpdateMaxItemWidth(this, false);
                    treeView.UpdateHorizontalExtent();
                }
                Invalidate();
            }
            base.OnTextChanged(e);
        }

        #endregion

        #region GetToolTip

        protected override void OnGetToolTip(GControlToolTipEventArgs e) {
            base.OnGetToolTip(e);
            // Returns early when a base handler already cancelled or supplied tip text.
            if(e.Cancel || !string.IsNullOrEmpty(e.ToolTipText)) return;
            GCustomTreeView treeView = TreeView;
            string text = Text;

            if(treeView != null && treeView.ShowNodeToolTips &&
                treeView.DrawMode == TreeViewDrawMode.Normal && !string.IsNullOrEmpty(text))
            {
                // Measures without the ellipsis flag to get the full label size.
                TextFormatFlags tff = TextFormatFlags & ~TextFormatFlags.EndEllipsis;
                Size szText = GDITextRenderer.MeasureText(text, this.Font, new Size(int.MaxValue, int.MaxValue), tff, this.ActualTextRenderingHint);

                Rectangle r = GetPortionRect(GCustomTreeNodeBoundsPortion.Label);

                Rectangle rTree = treeView.ClientRectangle;
                rTree.Location = treeView.PointToControl(this, rTree.Location);
                // The visible part of the label is its rectangle clipped to the tree's client
                // area, both in node coordinates.
                Rectangle rInter = Rectangle.Intersect(r, rTree);

                r.Location = this.PointToScreen(r.Location);

                // The tip appears only while the cursor is over the label and the label does not
                // fit in its visible part. It is placed at the label's left, centered vertically,
                // and shifted back by the tip text offset so the tip text lies over the label.
                if(r.Contains(Cursor.Position)) {
                    if(szText.Width > rInter.Width || szText.Height > rInter.Height) {
                        e.ToolTipText = text;
                        Point ptScreen = new Point(r.Left, r.Top + (r.Height - szText.Height) / 2);
                        Point ptOffset = e.TipTextOffset;
                        ptScreen.Offset(-ptOffset.X, -e.TipTextOffset.Y);
                        e.Position = ptScreen;
                        e.CursorRect = r;
                    }
                }
            }
        }

        #endregion

        #region OnVisibleChanged

        protected override void OnVisibleChanged(EventArgs e) {
            BooleanPropertyChangedEventArgs visibleArgs = e as BooleanPropertyChangedEventArgs;
            // Only visibility changes carrying BooleanPropertyChangedEventArgs update the tree;
            // rows are renumbered and the top node found again because hidden nodes take no row.
            if(visibleArgs != null && treeView != null) {
                treeView.ShownIndexDirty = true;
                treeView.TopNodeDirty = true;
                treeView.Invalidate();
            }
            base.OnVisibleChanged(e);
        }

        #endregion

        #region ICloneable

        /// <summary>
        /// Gets a copy of node tree from this one.
        /// </summary>
        /// <returns></returns>
        public virtual object Clone() {
            // This code may be evil, but it's simple.

            Type type = this.GetType();
            // An exact GCustomTreeNode uses the text and index constructor; a subclass is created
            // through its parameterless constructor, which Activator.CreateInstance requires.
            GCustomTreeNode treeNode = null;
            if(type == typeof(GCustomTreeNode)) {
                treeNode = new GCustomTreeNode(Text, ImageIndexer.Index, selectedIndex);
            } else {
                treeNode = (GCustomTreeNode)Activator.CreateInstance(type);
            }

            treeNode.Text = this.Text;
            treeNode.Name = this.Name;

            // Previous we simple assigned ImageIndex and SelectedImageIndex
            // between two treenodes, we should use ShouldSerializeImageIndex
            // version before there is a default value setting for node indexer.
            treeNode.ImageIndexer.Index = this.ImageIndexer.Index;
            treeNode.SelectedImageIndex = SelectedImageIndex;
            treeNode.StateImageIndex = StateImageIndex;
            treeNode.ContextMenu = this.ContextMenu;
            treeNode.ContextMenuStrip = this.ContextMenuStrip;
            if(!string.IsNullOrEmpty(ImageIndexer.Key)) {
                treeNode.ImageIndexer.Key = ImageIndexer.Key;
            }
            // Children are cloned recursively into a separate subtree, while Tag, the context
            // menus and the font are assigned as the same references.
            if(this.HasChildrenCore) {
                foreach(GCustomTreeNode item in this.Nodes) {
                    treeNode.Nodes.Add((GCustomTreeNode)item.Clone());
                }
            }
            if(this.FontInternal != null) {
                treeNode.FontInternal = FontInternal;
            }
            // Colors are copied only when set explicitly on this node, so inherited colors stay
            // inherited in the clone.
            if(ShouldSerializeForeColor()) {
                treeNode.ForeColor = ForeColor;
            }
            if(ShouldSerializeBackColor()) {
                treeNode.BackColor = BackColor;
            }
            // The clone has no tree view yet, so the CheckState setter writes the flags directly.
            treeNode.CheckState = CheckState;
            treeNode.Tag = Tag;
            return treeNode;
        }
        #endregion

        #region Hidden properties

        /// <summary>
        /// Tab order, tab stop and location are kept out of designer serialization for nodes.
        /// </summary>
        private bool ShouldSerializeTabIndex() {
            return false;
        }

        private bool ShouldSerializeTabStop() {
            return false;
        }

        protected override bool ShouldSerializeLocation() {
            return false;
        }

        public override string ToString() {
            // Text of the form GCustomTreeNode: {label}.
            return "GCustomTreeNode: {" + Text + "}";
        }

        #endregion

        #region HasToolTip

        public override bool HasToolTip {
            get {
                // Applies the same fit test as OnGetToolTip but without the cursor check, so it
                // reports whether the label is cut off at all.
                bool result = base.HasToolTip;
                if(!result) {
                    GCustomTreeView treeView = TreeView;
                    string text = Text;
                    if(treeView != null && treeView.ShowNodeToolTips &&
                        treeView.DrawMode == TreeViewDrawMode.Normal && !string.IsNullOrEmpty(text)) 
                    {
                        TextFormatFlags tff = TextFormatFlags & ~TextFormatFlags.EndEllipsis;
                        Size szText = GDITextRenderer.MeasureText(text, this.Font, new Size(int.MaxValue, int.MaxValue), tff,this.ActualTextRenderingHint);
                        Rectangle r = GetPortionRect(GCustomTreeNodeBoundsPortion.Label);
                        Rectangle rTree = treeView.ClientRectangle;
                        rTree.Location = treeView.PointToControl(this, rTree.Location);
                        r.Intersect(rTree);
                        if(szText.Width > r.Width || szText.Height > r.Height) {
                            result = true;
                        }
                    }
                }
                return result;
            }
        }

        #endregion

        #region ForeColor

        public override Color ForeColor {
            get {
                // Returns the state color chosen by the last paint, so callers see the color
                // actually drawn; the setter changes only the base color.
                if(!stateForeColor.IsEmpty) {
                    return stateForeColor;
                }
                return base.ForeColor;
            }
            set {
                base.ForeColor = value;
            }
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Gets the <see cref="GCustomTreeView"/> that the tree node is assigned to.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeView TreeView {
            get {
                // Cached after the first successful lookup; a null result is searched for again on
                // the next read.
                if(treeView == null) {
                    treeView = FindTreeView();
                }
                return treeView;
            }
            internal set {
                treeView = value;
            }
        }

        /// <summary>
        /// Gets the parent tree node of the current tree node.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode ParentNode {
            get {
                // Hides the tree view's internal root, so top-level nodes report no parent.
                if(parentNode != null && parentNode.GetNodeState(GCustomTreeNodeStates.RootNode)) {
                    return null;
                }
                return parentNode;
            }
        }

        /// <summary>
        /// Gets index of tree node.
        /// </summary>
        [Browsable(false)]
        public int Index {
            get {
                // Linear search of the parent's collection; a node without a parent returns
                // cachedIndex.
                if(parentNode != null) {
                    return parentNode.Nodes.IndexOf(this);
                } else {
                    return cachedIndex;
                }
            }
        }

        /// <summary>
        /// Gets the node index in shown nodes.
        /// </summary>
        [Browsable(false)]
        public int ShownIndex {
            get { return shownIndex; }
        }

        /// <summary>
        /// Gets level of tree node.
        /// </summary>
        [Browsable(false)]
        public int Level {
            get {
                GCustomTreeNode parent = ParentNode;
                // Top-level nodes are level 0, and each real ancestor adds one.
                return (parent == null) ? 0 : parent.Level + 1;
            }
        }

        TextFormatFlags TextFormatFlags {
            get {
                // Single line, ampersands drawn literally, vertically centered, and ended with an
                // ellipsis when clipped.
                return TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.VerticalCenter;
            }
        }

        /// <summary>
        /// Gets full path of tree node.
        /// </summary>
        /// <exception cref="InvalidOperationException">The node does not have a parent tree view.</exception>
        [Browsable(false)]
        public string FullPath {
            get {
                GCustomTreeView treeView = TreeView;
                // Throws for a node not attached to a tree view, since the separator comes from
                // the view.
                if(treeView == null) {
                    throw new InvalidOperationException(
                        string.Format("TreeNode No Parent"));
                }
                StringBuilder path = new StringBuilder();
                GetFullPath(path, treeView.PathSeparator);
                return path.ToString();
            }
        }

        /// <summary>
        /// Gets the left and top, width and height of the node.
        /// </summary>
        [Browsable(false)]
        public new Rectangle RowBounds {
            get {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    // Row bounds in tree view coordinates; empty when the node is detached or has
                    // no shown row.
                    Rectangle nr = GetItemBounds(treeView);
                    return nr;
                }
                return Rectangle.Empty;
            }
        }

        [Browsable(false)]
        public Rectangle CheckBoxBounds {
            get {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    // Rectangle of the check box or state image in tree view coordinates.
                    return GetItemPortionRect(GCustomTreeNodeBoundsPortion.State);
                }
                return Rectangle.Empty;
            }
        }

        #region Child nodes

        /// <summary>
        /// Gets a value indicating whether the tree node has been assigned any child tree nodes.
        /// </summary>
        /// <remarks>
        /// we suggest GCustomTreeView.HasChildrenProvider if you want 
        /// to set custom has children by tree node.
        /// </remarks>
        [Browsable(false)]
        internal bool HasChildrenCore {
            get {
                // Counts only real children; HasChildren also honors the HasChildren flag.
                return nodes != null && nodes.Count > 0;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tree node has been assigned any 
        /// child tree nodes or have been provided with future virtual nodes.
        /// </summary>
        [Browsable(false)]
        public bool HasChildren {
            get {
                // Setting the flag lets a node show an expand glyph before children exist;
                // clearing it does not hide real children.
                return GetNodeState(GCustomTreeNodeStates.HasChildren) || nodes != null && nodes.Count > 0;
            }
            set {
                SetNodeState(GCustomTreeNodeStates.HasChildren, value);
            }
        }

        [Browsable(false)]
        public int NodesCount {
            get {
                // Unlike Nodes, this does not create the collection.
                if(nodes == null) return 0;
                return nodes.Count;
            }
        }

        #endregion

        #region Edit

        /// <summary>
        /// Gets a value indicating whether the node is in edit mode.
        /// </summary>
        [Browsable(false)]
        public bool IsEditing {
            get {
                GCustomTreeView treeView = TreeView;
                return treeView != null && treeView.editNode == this;
            }
        }

        #endregion

        #region Visible

        /// <summary>
        /// Gets a value indicating whether this node is visible.
        /// </summary>
        [Browsable(false)]
        public bool IsVisible {
            get {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    // fast check.
                    if(shownIndex <= 0) return false;

                    // Under virtual scroll the row bounds are shifted by the scroll position
                    // before the intersection test, as in EnsureVisible. A node outside any tree
                    // reports true.
                    Rectangle nodeBounds = RowBounds;
                    if(treeView.VirtualScroll) {
                        Point scrollPos = treeView.AutoScrollPosition;
                        nodeBounds.Offset(-scrollPos.X, -scrollPos.Y);
                    }
                    return treeView.ClientRectangle.IntersectsWith(nodeBounds);
                }
                return true;
            }
        }
        #endregion

        #region Check Box

        /// <summary>
        /// Gets or sets a value indicating whether the node is checked.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool Checked {
            get {
                // Reads only the Checked bit, so an indeterminate node reports false.
                return GetNodeState(GCustomTreeNodeStates.Checked);
            }
            set {
                if(value != Checked) {
                    // Goes through CheckState so an attached node lets the tree view apply the
                    // change.
                    CheckState = value ? CheckState.Checked : CheckState.Unchecked;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets the check state of the node.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(CheckState.Unchecked)]
        public CheckState CheckState {
            get {
                return CheckStateInternal;
            }
            set {
                if(value != CheckStateInternal) {
                    GCustomTreeView treeView = TreeView;
                    if(treeView != null) {
                        // The tree view applies the change with TreeViewAction.Unknown as the
                        // cause; detached nodes set the flags directly.
                        treeView.ToggleCheckState(this, TreeViewAction.Unknown, value);
                    } else {
                        CheckStateInternal = value;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the check state of the node without notifying the tree view.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public CheckState CheckStateInternal {
            get {
                bool indeterminate = GetNodeState(GCustomTreeNodeStates.Indeterminate);
                if(indeterminate) {
                    return CheckState.Indeterminate;
                }
                else if(Checked) {
                    return CheckState.Checked;
                }
                else {
                    return CheckState.Unchecked;
                }
            }
            set {
                // Checked and Indeterminate are kept mutually exclusive. In CheckBoxSelectMode the
                // selection follows the check and IsSelectedInternal mirrors it back; the mutual
                // updates stop because each setter returns once the value is already equal.
                if(value != CheckStateInternal) {
                    switch(value) {
                    case CheckState.Checked:
                        SetNodeState(GCustomTreeNodeStates.Checked, true);
                        SetNodeState(GCustomTreeNodeStates.Indeterminate, false);
                        break;
                    case CheckState.Indeterminate:
                        SetNodeState(GCustomTreeNodeStates.Checked, false);
                        SetNodeState(GCustomTreeNodeStates.Indeterminate, true);
                        break;
                    case CheckState.Unchecked:
                        SetNodeState(GCustomTreeNodeStates.Checked | GCustomTreeNodeStates.Indeterminate, false);
                        break;
                    }
                    GCustomTreeView treeView = TreeView;
                    if(treeView != null && treeView.CheckBoxSelectMode) {
                        IsSelected = Checked;
                    }
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the check box of tree node can be triggered by single click.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool CheckOnClick {
            get {
                return GetNodeState(GCustomTreeNodeStates.CheckOnClick);
            }
            set {
                if(value != CheckOnClick) {
                    SetNodeState(GCustomTreeNodeStates.CheckOnClick, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the check box of tree node is enabled.
        /// </summary>
        /// <remarks>
        /// If ture, this tree node can response to mouse click on check box.
        /// </remarks>
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool CheckBoxEnabled {
            get {
                return GetNodeState(GCustomTreeNodeStates.CheckBoxEnabled);
            }
            set {
                if(value != CheckBoxEnabled) {
                    SetNodeState(GCustomTreeNodeStates.CheckBoxEnabled, value);
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the node has check box displayed.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ShowCheckBox {
            get {
                return GetNodeState(GCustomTreeNodeStates.ShowCheckBox);
            }
            set {
                if(value != ShowCheckBox) {
                    SetNodeState(GCustomTreeNodeStates.ShowCheckBox, value);
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region Hot / Focused / Selected state

        /// <summary>
        /// Gets or sets a value indicating whether the node is hot lighted.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Category("Appearance")]
        [DefaultValue(false)]
        public bool IsHot {
            get {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    return this == treeView.HotLightNode;
                } else {
                    return false;
                }
            }
            set {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    // Clearing sets the tree's hot node to null whichever node held it; the tree
                    // view is repainted in both cases.
                    GCustomTreeNode old = treeView.HotLightNode;
                    if(value) {
                        treeView.HotLightNode = this;
                    } else {
                        treeView.HotLightNode = null;
                    }
                    treeView.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tree node is in the focused state.
        /// </summary>
        [Category("Appearance")]
        [Browsable(false)]
        [DefaultValue(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsFocused {
            get {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    return this == treeView.SelectedNode;
                } else {
                    return false;
                }
            }
            set {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    // Clearing sets the tree's selected node to null whichever node held it; the
                    // tree view is repainted in both cases.
                    GCustomTreeNode old = treeView.SelectedNode;
                    if(value) {
                        treeView.SelectedNode = this;
                    } else {
                        treeView.SelectedNode = null;
                    }
                    treeView.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the tree node is in the selected state.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public bool IsSelected {
            get {
                return IsSelectedInternal;
            }
            set {
                // Sets the flag first, then in single-selection mode keeps the tree view's
                // SelectedNode in step; a non-selectable node is never made the selected node.
                if(value != IsSelectedInternal) {
                    IsSelectedInternal = value;
                    GCustomTreeView treeView = TreeView;

                    if(treeView != null && treeView.SelectionMode == SelectionMode.One) {
                        if(IsSelectedInternal) {
                            if(Selectable) {
                                treeView.SelectedNode = this;
                            }
                        } else if(treeView.SelectedNode == this) {
                            treeView.SelectedNode = null;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Gets or sets a value indicating whether the is selected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        internal bool IsSelectedInternal {
            get {
                return GetNodeState(GCustomTreeNodeStates.Selected);
            }
            set {
                // Ignored for non-selectable nodes; otherwise raises OnSelectedChanged and, in
                // CheckBoxSelectMode, sets the check state to match.
                if(Selectable && value != IsSelectedInternal) {
                    SetNodeState(GCustomTreeNodeStates.Selected, value);
                    OnSelectedChanged(EventArgs.Empty);
                    GCustomTreeView treeView = TreeView;
                    if(treeView != null && treeView.CheckBoxSelectMode) {
                        CheckStateInternal = value ? CheckState.Checked : CheckState.Unchecked;
                    }
                    this.Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether the tree node is in the expanded state.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsExpanded {
            get {
                return GetNodeState(GCustomTreeNodeStates.Expanded);
            }
            set {
                // Only a real change reaches DoExpand or DoCollapse, and the tree view may veto
                // either.
                if(value != IsExpanded) {
                    if(value) {
                        DoExpand();
                    } else {
                        DoCollapse();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicate whether the node can be selected.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DefaultValue(true)]
        [Category("Behavior")]
        public bool Selectable {
            get {
                // A disabled node is never selectable, whatever its flag says.
                return GetNodeState(GCustomTreeNodeStates.Selectable) && EnabledCore;
            }
            set {
                if(value != GetNodeState(GCustomTreeNodeStates.Selectable)) {
                    // Deselects before clearing the flag, because IsSelectedInternal ignores
                    // changes once the node is no longer selectable. Pressable follows the flag.
                    if(!value) {
                        IsSelected = false;
                    }
                    SetNodeState(GCustomTreeNodeStates.Selectable, value);
                    Pressable = value;
                    Invalidate();
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(true)]
        public bool ClickExpand {
            get {
                return GetNodeState(GCustomTreeNodeStates.ClickExpand);
            }
            set {
                if(value != ClickExpand) {
                    SetNodeState(GCustomTreeNodeStates.ClickExpand, value);
                }
            }
        }

        internal GCustomTreeNodeImageIndexer ImageIndexer {
            get {
                // Created on first access and reused; Dispose drops it.
                if(imageIndexer == null) {
                    imageIndexer = new GCustomTreeNodeImageIndexer(this);
                }
                return imageIndexer;
            }
        }

        [Localizable(true)]
        [DefaultValue(-1)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Behavior")]
        public virtual int ImageIndex {
            get {
                // An index past the end of the image list is reported as the last image, so with 3
                // images an index of 5 reads as 2; -1 and a missing list pass through unchanged.
                if(ImageIndexer.Index != -1 && ImageList != null && ImageIndexer.Index >= ImageList.Images.Count) {
                    return ImageList.Images.Count - 1;
                }
                return ImageIndexer.Index;
            }
            set {
                // Rejects values below -1; -1 means no image.
                if(value < -1) {
                    throw new ArgumentOutOfRangeException("ImageIndex", string.Format("Value of '{1}' is not valid for '{0}'. '{0}' should be greater than or equal to {2}.", "ImageIndex", value.ToString(System.Globalization.CultureInfo.CurrentCulture), (-1).ToString(System.Globalization.CultureInfo.CurrentCulture)));
                }
                ImageIndexer.Index = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Gets or sets the key of the image displayed when the tree node is in the unselected state.
        /// </summary>
        [DefaultValue("")]
        [Localizable(false)]
        [TypeConverter(typeof(ImageKeyConverter))]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, SystemDesign", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Category("Behavior")]
        public virtual string ImageKey {
            get {
                return ImageIndexer.Key;
            }
            set {
                ImageIndexer.Key = value;
                Invalidate();
            }
        }

        [Editor("System.Windows.Forms.Design.ImageIndexEditor, SystemDesign", typeof(System.Drawing.Design.UITypeEditor))]
        [Category("Behavior")]
        [Localizable(false)]
        [TypeConverter(typeof(NoneExcludedImageIndexConverter))]
        [DefaultValue(-1)]
        public int StateImageIndex {
            get {
                return stateIndex;
            }
            set {
                if(value != stateIndex) {
                    stateIndex = (sbyte)value;
                    Invalidate();
                }
            }
        }

        [Localizable(false)]
        [DefaultValue(-1)]
        [Editor("System.Windows.Forms.Design.ImageIndexEditor, SystemDesign", typeof(System.Drawing.Design.UITypeEditor))]
        [TypeConverter(typeof(NoneExcludedImageIndexConverter))]
        [Category("Behavior")]
        public int SelectedImageIndex {
            get {
                return selectedIndex;
            }
            set {
                if(value != selectedIndex) {
                    selectedIndex = value;
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// Gets the ImageList to use when Indent,Level is used
        /// </summary>
        [Browsable(false)]
        public ImageList ImageList {
            get {
                GCustomTreeView treeView = TreeView;
                if(treeView != null) {
                    return treeView.ImageList;
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the collection of child tree nodes.
        /// </summary>
        [Category("Data")]
        [Browsable(false)]
        public GCustomTreeNodeCollection Nodes {
            get {
                // Created on first access, so reading Nodes on a leaf allocates an empty
                // collection; HasChildrenCore stays false until a child is added.
                if(nodes == null) {
                    nodes = new GCustomTreeNodeCollection(this);
                }
                return nodes;
            }
        }

        /// <summary>
        /// Gets the first child tree node in the <see cref="Nodes"/> collection.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode FirstNode {
            get {
                if(HasChildrenCore) {
                    return nodes[0];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the first visible child tree node in the <see cref="Nodes"/> collection.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode FirstVisibleNode {
            get {
                // Only an expanded node exposes children; the first child whose VisibleCore is
                // true is returned.
                if(HasChildrenCore && IsExpanded) {
                    for(int i = 0; i < nodes.Count; i++) {
                        GCustomTreeNode node = nodes[i];
                        if(node.VisibleCore) {
                            return node;
                        }
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the last node's last visible node in the <see cref="Nodes"/> collection. 
        /// (That is, excluding invisible nodes.)
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode LastVisibleNode {
            get {
                GCustomTreeNode result = this;
                // Descends from this node: at each expanded level the last visible child is taken,
                // the walk goes deeper while that child is expanded with children, and otherwise
                // returns it. A collapsed or childless start, or a level with no visible child,
                // gives null.
                while(result != null) {
                    if(!result.HasChildrenCore || !result.IsExpanded) {
                        break;
                    }
                    bool needExit = false;
                    for(int i = result.nodes.Count - 1; i >= 0; i--) {
                        GCustomTreeNode item = result.nodes[i];
                        if(item.VisibleCore) {
                            if(item.HasChildrenCore && item.IsExpanded) {
                                needExit = true;
                                result = item;
                                break;
                            } else {
                                return item;
                            }
                        }
                    }
                    if(!needExit) {
                        break;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the last child tree node.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode LastNode {
            get {
                if(HasChildrenCore) {
                    return nodes[nodes.Count - 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the next sibling tree node.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode NextNode {
            get {
                if(parentNode != null) {
                    int index = Index;
                    // Index searches the parent's list; top-level nodes have the hidden root as
                    // parentNode, so their siblings are found too.
                    if(index + 1 < parentNode.nodes.Count) {
                        return parentNode.nodes[index + 1];
                    }
                }
                return null;
            }
        }

        [Browsable(false)]
        public GCustomTreeNode NextAnyNode {
            get {
                // Next node in depth-first order, regardless of expansion or visibility: the first
                // child, else the next sibling of the nearest ancestor that has one. The climb
                // uses ParentNode, so it stops at top-level nodes.
                if(nodes != null && nodes.Count > 0) {
                    return nodes[0];
                }
                GCustomTreeNode parent = this;
                do {
                    GCustomTreeNode item = parent.NextNode;
                    if(item != null) {
                        return item;
                    }
                    parent = parent.ParentNode;
                }
                while(parent != null);
                return null;
            }
        }

        /// <summary>
        /// Gets the previous sibling tree node.
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode PrevNode {
            get {
                if(parentNode != null) {

                    int index = Index;
                    if(index > 0 && index <= parentNode.nodes.Count) {
                        return parentNode.nodes[index - 1];
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Gets the previous visible tree node. 
        /// (That is, excluding the node itself.)
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode PrevVisibleNode {
            get {
                GCustomTreeNode result = this;
                bool found = false;
                // Each pass steps to the previous sibling; when there is none, the parent is the
                // answer if it is visible or the top is reached. A sibling found this way is
                // followed down through expanded nodes to their last visible descendant.
                while(result != null && !found) {
                    result = result.PrevNode;
                    // Parent is root or invisible, 
                    // so that we don't need to get prev visible node from parent node.
                    if(result == null) {
                        result = ParentNode;
                        // Parent node is null or visible.
                        if(result == null || result.VisibleCore) {
                            break;
                        }
                        result = result.PrevNode;
                    }

                    while(result.VisibleCore) {
                        if(!result.HasChildrenCore || !result.IsExpanded) {
                            found = true;
                            break;
                        }
                        GCustomTreeNode item = result.LastVisibleNode;
                        if(item == null) {
                            found = true;
                            break;
                        }
                        result = item;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Gets the next visible tree node. (That is, excluding the node itself.)
        /// </summary>
        [Browsable(false)]
        public GCustomTreeNode NextVisibleNode {
            get {
                // Returns the first visible child of an expanded node; otherwise climbs the raw
                // parent chain, including the hidden root, and returns the first visible later
                // sibling at the nearest level that has one.
                GCustomTreeNode result = FirstVisibleNode;
                if(result != null) {
                    return result;
                }
                GCustomTreeNode node = this;
                GCustomTreeNode parent;
                for(; (parent = node.parentNode) != null; node = parent) {
                    if(parent.IsExpanded && parent.HasChildrenCore) {
                        for(int i = node.Index + 1; i < parent.nodes.Count; i++) {
                            GCustomTreeNode item = parent.nodes[i];
                            if(item.VisibleCore) {
                                return item;
                            }
                        }
                    }
                }
                return null;
            }
        }

        [Category("DORLAVIO")]
        [Browsable(true)]
        [DefaultValue("")]
        [Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string BackgroundSkin {
            // Skin name for the node background, kept on the skin helper; changing it repaints the
            // node.
            get { return skinHelper.SkinName; }
            set {
                skinHelper.SkinName = value;
                Invalidate();
            }
        }

        [Browsable(false)]
        public bool HasBackgroundSkin {
            get { return !string.IsNullOrEmpty(BackgroundSkin); }
        }

        [Browsable(false)]
        protected TreeItemSiblingPos SiblingPos {
            get {
                // Needs a parent collection and also refreshes the siblingPos cache. Single and
                // First are given only to top-level nodes: a nested first child with siblings
                // becomes Normal, and an only nested child is also its parent's last, so it
                // becomes Last.
                int index = Index;
                int lastIndex = parentNode.Nodes.Count;
                bool isTopIndex = this.ParentNode == null;

                if(lastIndex == 1 && isTopIndex != false) {
                    siblingPos = TreeItemSiblingPos.Single;
                } else if(index == 0 && isTopIndex != false) {
                    siblingPos = TreeItemSiblingPos.First;
                } else if(index == lastIndex - 1) {
                    siblingPos = TreeItemSiblingPos.Last;
                } else {
                    siblingPos = TreeItemSiblingPos.Normal;
                }
                return siblingPos;
            }
        }

        #endregion

        #region Enumerators

        /// <summary>
        /// Bit flags held in the states field, stored as a short; the per-node property flags share
        /// it with the RootNode marker of the hidden root.
        /// </summary>
        [Flags]
        enum GCustomTreeNodeStates : short {
            ClickExpand = 0x0001,
            Checked = 0x0002,
            Selected = 0x0004,
            HasChildren = 0x0008,
            Selectable = 0x0010,
            Expanded = 0x0020,
            Indeterminate = 0x0040,
            ShowCheckBox = 0x0080,
            CheckBoxEnabled = 0x0100,
            CheckOnClick = 0x0200,
            RootNode = 0x0400
        }

        /// <summary>
        /// The position of the node among its siblings. 
        /// </summary>
        public enum TreeItemSiblingPos : sbyte {
            /// <summary>
            /// The only top level node
            /// </summary>
            Single = 0,
            /// <summary>
            /// A node in the middle of its siblings
            /// </summary>
            Normal = 1,
            /// <summary>
            /// The first top level node
            /// </summary>
            First = 2,
            /// <summary>
            /// The last node among its siblings
            /// </summary>
            Last = 3,
        }

        #endregion
    }
}
