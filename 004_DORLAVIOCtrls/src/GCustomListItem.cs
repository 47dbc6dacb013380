/*
 * An item control that lives directly inside a GCustomListBox, its Parent, and asks that list
 * about selection, hot-light and focus whenever it is hosted. It keeps its own selection flags, an
 * optional check box in its property store, and a label editor shared by all items. Host
 * configures the check box from the owner's settings, and UnHost ends any edit and resets the
 * cached indices. Selection changes pass through SetSelected, which in check-box-select mode
 * copies the state into the check box. Check box changes return through ChecBoxCheckedChanged into
 * Selected, so the two stay in step. Painting takes colors from the skin state first, then from
 * the owner's highlight or hot colors, and stores the color it used in stateForeColor.
 */
namespace DORLAVIO.Ctrls
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design;
	using System.Drawing;
	using System.Windows.Forms;
	using DORLAVIO.Engine;
	using DORLAVIO.Localization;
	
	/// <summary>
	/// A implement of the <see cref="GCustomListBox.GListItemCollection"/> item for GCustomListBox.
	/// </summary>
	[ToolboxItem(false)]
	[Designer("DORLAVIO.Ctrls.Design.GCustomListItemDesigner, DORLAVIO.Ctrls.Design")]
	[Designer("DORLAVIO.Ctrls.Design.GControlContainerRootDesigner, DORLAVIO.Ctrls.Design", typeof(IRootDesigner))]
	[DesignerCategory("UserControl")]
	public class GCustomListItem : GLocalizationControl, ISkinControl, ILocalizationContainer
	{
		#region Event

		/// <summary>
		/// Key for the SelectedChanged handlers in the Events list; being static, all instances
		/// share this one key object.
		/// </summary>
		private static readonly object EventSelectedChanged = new object();
		/// <summary>
		/// Occurs when the value of the <see cref="Selected"/> property changes.
		/// </summary>
		[Category("Property Changed")]
		public event GCustomListSelectItemHandler SelectedChanged
		{
			add
			{
				Events.AddHandler(EventSelectedChanged, value);
			}
			remove
			{
				Events.RemoveHandler(EventSelectedChanged, value);
			}
		}

		private static readonly object EventCheckedChanged = new object();

		/// <summary>
		/// Occurs when the value of the <see cref="Checked"/> property changes.
		/// </summary>
		[Category("Property Changed")]
		public event CheckStateChangedEventHandler CheckedChanged
		{
			add
			{
				Events.AddHandler(EventCheckedChanged, value);
			}
			remove
			{
				Events.RemoveHandler(EventCheckedChanged, value);
			}
		}
		#endregion

		/// <summary>
		/// Key into the Properties store that holds the check box, so an item without a check box
		/// stores nothing for it.
		/// </summary>
		private static readonly int PropCheckBox = GPropertyStore.CreateKey();

		/// <summary>
		/// Resolves the background skin named by BackgroundSkin and is disposed together with the
		/// item.
		/// </summary>
		protected GSmartSkinHelper skinHelper;
		#region Constructors

		public GCustomListItem()
		{
			skinHelper = new GSmartSkinHelper(this);
			// The control leaves normal focus and tab handling while its own Selectable flag is
			// set; Focused later works out focus from the owner instead.
			SetStyle(ControlStyles.Selectable, false);
			SetState(GCustomListItemStates.Selectable, true);
			TabStop = false;
			Pressable = true;
			HandleMessage = true;
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Any label edit is cancelled first, so the shared editor is not left bound to a
				// disposed item.
				EndEdit(true);

				//Dispose inner CheckBox.
				GCheckBox checkBox = CheckBoxInternal;
				// Only a box created by InnerInitCheckBox (UseInnerCheckBox) is disposed here; a
				// box returned by an InitCheckBox override is left to whoever supplied it.
				if (checkBox != null && UseInnerCheckBox)
				{
					CheckBoxInternal = null;
					checkBox.Dispose();
				}
			}
			skinHelper.Dispose();
			base.Dispose(disposing);
		}

		#region Property Flags
		/// <summary>
		/// Bit flags packed into the single states field.
		/// </summary>
		[Flags]
		public enum GCustomListItemStates
		{
			Selectable = 0x01,
			Selected = 0x02,
			InnerCheckBox = 0x04
		}

		private GCustomListItemStates states;

		private void SetState(GCustomListItemStates flag, bool value)
		{
			// Example: states = Selectable|Selected (0x03); SetState(Selected, false) gives 0x03 &
			// ~0x02 = 0x01.
			states = value ? states | flag : states & ~flag;
		}

		private bool GetState(GCustomListItemStates flag)
		{
			// For a combined flag every bit must be set for this to return true.
			return ((states & flag) == flag);
		}
		#endregion

		/// <summary>
		/// Tab order and location are set by the list, so the designer does not serialize them.
		/// </summary>
		private bool ShouldSerializeTabIndex()
		{
			return false;
		}

		private bool ShouldSerializeTabStop()
		{
			return false;
		}

		protected override bool ShouldSerializeLocation()
		{
			return false;
		}

		#region Skin
		public virtual void OnSkinChanged()
		{
			// Drops the cached skin states, so the next paint reloads them through LoadSkinState.
			skinHelper.ClearCache();
		}
		#endregion

		#region Override extends
		protected override sealed ImeMode DefaultImeMode
		{ get { return ImeMode.Disable; } }

		protected override Size DefaultSize
		{ get { return new Size(120, 20); } }

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			GCustomListBox owner = Owner;
			if (owner != null)
			{
				// A change in visibility changes which items count as selected. While the owner's
				// layout is suspended, only a flag is set; otherwise SelectedDirty is called at
				// once.
				if (owner.LayoutSuspended)
				{
					owner.SetSelectionChangedFlag(true);
				}
				else
				{
					owner.SelectedDirty();
				}
			}
		}
		#endregion

		#region Init/UnInit
		/// <summary>
		/// Host item
		/// </summary>
		internal protected virtual void Host(GCustomListBox owner, int index)
		{
			GCheckBox checkBox;
			// With owner check boxes on, InnerInitCheckBox creates or reuses a box, and in
			// check-box-select mode the item's selection is taken from its Checked state. With
			// them off, no box is created; an existing one is only updated, and it ends up hidden
			// because Visible receives the false CheckBoxes value.
			if (owner.CheckBoxes)
			{
				checkBox = InnerInitCheckBox();
				if (checkBox != null)
				{
					checkBox.Visible = owner.CheckBoxes;
					checkBox.SkinName = owner.CheckBoxSkin;
					checkBox.ThreeState = owner.CheckBoxThreeState;
					InitCheckBox(checkBox);
					if (owner.CheckBoxSelectMode)
						Selected = checkBox.Checked;
				}
			}
			else
			{
				checkBox = CheckBoxInternal;
				if (checkBox != null)
				{
					checkBox.Visible = owner.CheckBoxes;
					checkBox.SkinName = owner.CheckBoxSkin;
					checkBox.ThreeState = owner.CheckBoxThreeState;
					InitCheckBox(checkBox);
				}
			}
		}

		/// <summary>
		/// UnHost item
		/// </summary>
		internal protected virtual void UnHost(int index)
		{
			// Cancels any edit and sets both cached indices to -1, so positions from the old list
			// are not used after removal.
			EndEdit(true);
			cachedControlIndex = -1;
			cachedIndex = -1;
		}
		#endregion

		#region Drag and drop
		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			UpdateDragHotLightItem(drgevent);
		}

		protected override void OnDragOver(DragEventArgs drgevent)
		{
			base.OnDragOver(drgevent);
			UpdateDragHotLightItem(drgevent);
		}

		protected override void OnDragLeave(EventArgs e)
		{
			base.OnDragLeave(e);
			GCustomListBox owner = Owner;
			// The owner's hot item is cleared only if it is this item, so leaving one item does
			// not clear a hot-light that has already moved to another.
			if (owner != null && Hotlight)
				owner.HotlightItem = null;
		}

		private void UpdateDragHotLightItem(DragEventArgs drgevent)
		{
			// The item becomes the hot-light target only while the drag offers an effect the
			// source allows. Example: Effect Copy with AllowedEffect Move|Copy gives a nonzero
			// result and lights the item; Effect None does not.
			if ((drgevent.Effect & drgevent.AllowedEffect) != 0)
			{
				GCustomListBox lb = Owner;
				if (lb != null)
					lb.HotlightItem = this;
			}
		}
		#endregion

		/// <summary>
		/// Ensures that this item is visible, scrolling the content of the item container
		/// if required.
		/// </summary>
		public void EnsureVisible()
		{
			GCustomListBox owner = Owner;
			// An item with no owner does nothing.
			if (owner != null)
				owner.MakeItemVisible(Index);
		}


		#region Label editor
		/// <summary>
		/// Only one label editor exists at a time across all items; editingItem and editingSubIndex
		/// record which item owns it, and DisposeLabelEditor resets all three.
		/// </summary>
		private static GControl labelEditor;
		private static int editingSubIndex = -1;
		private static GCustomListItem editingItem;

		internal static void DisposeLabelEditor()
		{
			GControl labelEditor2 = GCustomListItem.labelEditor;
			if (labelEditor2 != null)
			{
				// The fields are cleared before Dispose, so any EndEdit reached during disposal
				// finds no active editor and returns.
				GCustomListItem.labelEditor = null;
				editingItem = null;
				editingSubIndex = -1;
				labelEditor2.Dispose();
			}
		}

		internal static GControl LabelEditor
		{
			get { return labelEditor; }
		}

		[Browsable(false)]
		public bool IsEditing
		{
			// True only for the item that owns the shared editor.
			get { return (labelEditor != null) && ReferenceEquals(editingItem, this); }
		}

		/// <summary>
		/// Default editor is a single-line, bordered text box. An override may return another
		/// control, and BeginEdit then passes it to the GControl overload of InitLabelEditor.
		/// </summary>
		protected virtual GTextBox InitLabelEditor()
		{
			return new GTextBox
			{
				ParentNotify = false,
				SkinName = string.Empty,
				AcceptsReturn = false,
				BorderStyle = BorderStyle.FixedSingle,
				Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right,
				BorderColor = Color.Gray
			};
		}

		public bool BeginEdit()
		{
			// Edits subitem 0, starting from empty text.
			return BeginEdit(0, string.Empty);
		}

		public virtual bool BeginEdit(int subItemIndex, string newText)
		{
			// OnBeforeLabelEdit goes to Owner directly, so the item must be hosted in a list. If
			// the edit is not cancelled, any editor held by any item is disposed without an
			// after-edit callback, and a new one is created, wired up and focused; a cancelled
			// edit returns false.
			LabelEditEventArgs e = new LabelEditEventArgs(Index, newText);
			OnBeforeLabelEdit(e);
			if (!e.CancelEdit)
			{
				DisposeLabelEditor();

				editingItem = this;
				editingSubIndex = subItemIndex;
				GCustomListItem.labelEditor = InitLabelEditor();
				GCustomListItem.labelEditor.PreviewKeyDown += new PreviewKeyDownEventHandler(labelEditor_PreviewKeyDown);
				GCustomListItem.labelEditor.KeyDown += new KeyEventHandler(labelEditor_KeyDown);
				GCustomListItem.labelEditor.LostFocus += new EventHandler(labelEditor_LostFocus);
				GCustomListItem.labelEditor.CancelMode += new EventHandler(labelEditor_CancelMode);
				GCustomListItem.labelEditor.Text = newText;

				// Picks the overload that matches the editor's type, so derived classes can lay
				// out text boxes and other editors differently.
				GTextBox textBox = GCustomListItem.labelEditor as GTextBox;
				if (textBox != null)
				{
					InitLabelEditor(textBox, subItemIndex);
				}
				else
				{
					InitLabelEditor(GCustomListItem.labelEditor, subItemIndex);
				}
				GCustomListItem.labelEditor.Focus();
				return true;
			}
			return false;
		}

		public void EndEdit(bool isCancel)
		{
			GControl editor = LabelEditor;
			// Acts only if this item owns the editor.
			if (editor != null && ReferenceEquals(editingItem, this))
			{
				// LostFocus is unhooked during the after-edit callback, so focus moving inside a
				// handler cannot re-enter EndEdit.
				editor.LostFocus -= new EventHandler(labelEditor_LostFocus);
				string text = null;
				if (!isCancel)
				{
					text = editor.Text;
				}

				LabelEditEventArgs e = new LabelEditEventArgs(Index, text);
				OnAfterLabelEdit(e);

				// A cancel passes null text and always closes the editor. If a handler sets
				// CancelEdit on a commit, the editor stays open, LostFocus is hooked up again and
				// focus goes back to it.
				if (isCancel || !e.CancelEdit)
				{
					DisposeLabelEditor();
					Invalidate();
				}
				else
				{
					editor.LostFocus += new EventHandler(labelEditor_LostFocus);
					editor.Focus();
				}
			}
		}

		protected override bool CanDragStart(Point pt)
		{
			bool canStart = base.CanDragStart(pt);
			// A drag is refused when the press lands on this item's open editor, so dragging the
			// mouse inside the text does not start an item drag.
			if (canStart && (labelEditor != null) && this.IsEditing)
			{
				Point point = this.PointToControl(labelEditor, pt);
				if (labelEditor.HitTest(point) != GControlHitTestCode.None)
				{
					canStart = false;
				}
			}
			return canStart;
		}

		protected virtual void OnBeforeLabelEdit(LabelEditEventArgs e)
		{
			Owner.DoBeforeLabelEdit(e);
		}

		protected virtual void OnAfterLabelEdit(LabelEditEventArgs e)
		{
			Owner.DoAfterLabelEdit(e);
		}

		private void labelEditor_LostFocus(object sender, EventArgs e)
		{
			// Losing focus commits the edit rather than discarding it; cancel mode below does the
			// same.
			EndEdit(false);
		}

		private void labelEditor_CancelMode(object sender, EventArgs e)
		{
			EndEdit(false);
		}

		private void labelEditor_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
			// Marks Escape and Return as input keys so they reach the editor's KeyDown handler,
			// where Return commits and Escape cancels.
			if (e.KeyCode == Keys.Escape || e.KeyCode == Keys.Return)
			{
				e.IsInputKey = true;
			}
		}

		private void labelEditor_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					e.Handled = true;
					EndEdit(false);
					break;
				case Keys.Escape:
					EndEdit(true);
					break;
			}
		}

		protected virtual void InitLabelEditor(GControl editor, int subItemIndex)
		{
			InitLabelEditorInner(editor);
		}

		protected virtual void InitLabelEditor(GTextBox editor, int subItemIndex)
		{
			InitLabelEditorInner(editor);
		
		}

		private void InitLabelEditorInner(GControl editor)
		{
			// The editor becomes a child, AutoSize is turned off so its height stays fixed, and it
			// spans the full client width, centered vertically. Example: client height 20 and
			// editor height 16 give a top of 0 + (20 - 16) / 2 = 2.
			GControls.Add(editor);
			editor.AutoSize = false;
			Rectangle rect = ClientRectangle;
			editor.Bounds = new Rectangle(
				rect.Left,
				rect.Top + (rect.Height - editor.Height) / 2,
				rect.Width,
				editor.Height);
		}
		#endregion

		#region Selected & Focused
		internal void FireSelectedChanged(GCustomListSelectItemEventArgs e)
		{
			OnSelectedChanged(e);
		}

		/// <summary>
		/// Event when item selection state changed.
		/// </summary>
		protected virtual void OnSelectedChanged(GCustomListSelectItemEventArgs e)
		{
			// Clears the state color, so ForeColor falls back to its base value until the next
			// paint works it out again.
			stateForeColor = Color.Empty;
			GCustomListSelectItemHandler listSelectedChange = Events[EventSelectedChanged] as GCustomListSelectItemHandler;
			if (listSelectedChange != null)
			{
				listSelectedChange(this, e);
			}
		}

		internal void FireOwnerFocusChanged(GCustomListSelectItemEventArgs e)
		{
			OnOwnerFocusChanged(e);
		}

		protected virtual void OnOwnerFocusChanged(GCustomListSelectItemEventArgs e)
		{
			// Called through FireOwnerFocusChanged; the state color depends on owner focus, so it
			// is reset.
			stateForeColor = Color.Empty;
		}

		#region Selected state

		/// <summary>
		/// Called by layout routine to update layout-related state.
		/// <seealso cref="GCustomListBox.GListItemCollection.SetSelected"/>
		/// </summary>
		internal protected virtual void SetSelected(bool value, bool raiseSelectionChanged)
		{
			SetSelected(value, raiseSelectionChanged, false);
		}

		internal protected virtual void SetSelected(bool value, bool raiseSelectionChanged, bool changeSelectedIndex)
		{
			// A non-selectable item can be deselected but never selected, and nothing happens when
			// the flag already equals value.
			if (!Selectable)
			{
				if (value == true)
				{
					return;
				}
			}

			if (value != GetState(GCustomListItemStates.Selected))
			{
				SetState(GCustomListItemStates.Selected, value);
				GCustomListBox owner = Owner;
				if (owner != null)
				{
					if (owner.CheckBoxSelectMode)
						CheckBox.CheckStateInternal = value ? CheckState.Checked : CheckState.Unchecked;

					if (owner.IsMultiSelectionMode)
					{
						GCustomListSelectItemEventArgs e = new GCustomListSelectItemEventArgs(this, value);
						OnSelectedChanged(e);
						owner.FireSelectItem(e);
						// When selecting, the owner's SelectedIndex is set to this item only if
						// nothing was selected. When deselecting the item that holds it, the field
						// is set to the first entry of SelectedIndices, and the loop stops after
						// one entry.
						if (changeSelectedIndex)
						{
							if (value)
							{
								if (owner.SelectedIndex < 0)
									owner.SetSelectedIndex(Index, false, false, false, false, false);
							}
							else if (owner.SelectedIndex == Index)
							{
								owner.SelectedDirty();
								foreach (int index in owner.SelectedIndices)
								{
									owner.selectedIndex = index;
									break;
								}
							}
						}
						if (raiseSelectionChanged)
						{
							owner.OnSelectionChanged(e);
						}
					}
					else if (owner.SelectionMode == SelectionMode.One)
					{
						// In single-selection mode the owner's SelectedIndex decides everything,
						// and deselecting clears it only when CanClickRemoveSelection allows it.
						if (value == true)
						{
							owner.SelectedIndex = Index;
						}
						else if (owner.CanClickRemoveSelection)
						{
							owner.SelectedIndex = -1;
						}
					}
				}
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Selected
		{
			get
			{
				GCustomListBox owner = Owner;
				// In single-selection mode the owner's SelectedItem is the answer, and the stored
				// flag is ignored.
				if (owner != null && owner.SelectionMode == SelectionMode.One)
				{
					GCustomListItem selectedItem = owner.SelectedItem;
					return ReferenceEquals(selectedItem, this);
				}
				return GetState(GCustomListItemStates.Selected);
			}
			set
			{
				// The setter takes the full path: it raises the events and updates the owner's
				// selected index.
				SetSelected(value, true, true);
			}
		}
		#endregion

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Focused
		{
			get
			{
				GCustomListBox owner = Owner;
				// While the owner has focus, the item counts as focused only if it is the selected
				// item; otherwise the control's own focus is used.
				if (owner != null && owner.Focused)
				{
					GCustomListItem selected = owner.SelectedItem;
					return ReferenceEquals(selected, this);
				}
				return base.Focused;
			}
		}
		#endregion

		#region Property helper
		[Browsable(false)]
		public GCustomListBox.GListItemCollection Collection
		{
			get
			{
				if (Owner != null)
					return Owner.Items;
				return null;
			}
		}

		[Browsable(false)]
		public GCustomListBox Owner
		{
			// Null when the item is not directly inside a GCustomListBox, which makes Collection
			// null and Index -1.
			get { return Parent as GCustomListBox; }
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Index
		{
			get
			{
				GCustomListBox.GListItemCollection collection = Collection;
				if (collection != null)
				{
					// Looked up with IndexOf on every read; cachedIndex is a separate stored copy.
					return collection.IndexOf(this);
				}
				return -1;
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool Hotlight
		{
			get 
			{
				GCustomListBox owner = Owner;
				if (owner != null)
				{
					// When hosted, the list decides the hot-light; unhosted, the control's own Hot
					// state is used.
					GCustomListItem hotItem = owner.HotlightItem;
					return ReferenceEquals(hotItem, this);
				}
				return Hot;
			}
		}
		#endregion

		#region Skin & appearance
		/// <summary>
		/// Gets or sets the skin name.
		/// </summary>
		[Browsable(true),
		Editor("DORLAVIO.Design.SkinNameAndPartTypeEditor, DORLAVIO.Ctrls.Design", typeof(System.Drawing.Design.UITypeEditor)),
		Category("DORLAVIO"), DefaultValue("")]
		public string BackgroundSkin
		{
			get
			{
				return skinHelper.SkinName;
			}
			set
			{
				skinHelper.SkinName = value;
				Invalidate();
			}
		}
		#endregion

		#region Appearance properties
		/// <summary>
		/// The fore color last used to paint text, set in OnPaintForeground; Color.Empty means it
		/// has not been worked out yet or was reset.
		/// </summary>
		private Color stateForeColor;

		public override Color ForeColor
		{
			get
			{
				// Returns the painted state color when there is one, so anyone reading ForeColor
				// sees the color the item is currently drawn with.
				if (!stateForeColor.IsEmpty)
					return stateForeColor;
				return base.ForeColor;
			}
			set { base.ForeColor = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public override string Text
		{
			get { return base.Text; }
			set { base.Text = value; }
		}
		#endregion

		#region Selectable
		/// <summary>
		/// Gets whether this item has entered the selection state or not.
		/// </summary>
		[DefaultValue(true), Category("Behavior")]
		public bool Selectable
		{
			get
			{
				// A disabled item is never selectable, whatever the flag says.
				return GetState(GCustomListItemStates.Selectable) && EnabledCore;
			}
			set
			{
				if (GetState(GCustomListItemStates.Selectable) != value)
				{
					SetState(GCustomListItemStates.Selectable, value);
					// Pressable is kept equal to the flag.
					Pressable = value;
					Invalidate();
				}
			}
		}
		#endregion

		#region CheckBox
		internal bool ShowCheckBox
		{
			get { return CheckBoxInternal != null; }
			set
			{
				// True creates or obtains a box; false only hides an existing box and never
				// removes it.
				if (value)
				{
					InnerInitCheckBox();
				}
				else
				{
					GCheckBox checkBox = CheckBoxInternal;
					if (checkBox != null)
						checkBox.Visible = false;
				}
			}
		}

		internal string CheckBoxSkin
		{
			get
			{
				GCheckBox checkBox = CheckBoxInternal;
				if (checkBox != null)
					return checkBox.SkinName;
				// Without a box the skin reads as empty and setting it does nothing;
				// CheckBoxThreeState behaves the same way.
				return "";
			}
			set
			{
				GCheckBox checkBox = CheckBoxInternal;
				if (checkBox != null)
					checkBox.SkinName = value;
			}
		}

		internal bool CheckBoxThreeState
		{
			get
			{
				GCheckBox checkBox = CheckBoxInternal;
				if (checkBox != null)
					return checkBox.ThreeState;
				return false;
			}
			set
			{
				GCheckBox checkBox = CheckBoxInternal;
				if (checkBox != null)
					checkBox.ThreeState = value;
			}
		}

		internal GCheckBox CheckBoxInternal
		{
			// Kept in the property store; checkBox_Disposed removes the entry, so this reads null
			// after the box is disposed.
			get { return (GCheckBox)Properties.GetObject(PropCheckBox); }
			set { Properties.SetObject(PropCheckBox, value); }
		}

		internal bool UseInnerCheckBox
		{
			// True when this item created the box itself, which makes it responsible for disposing
			// the box.
			get { return GetState(GCustomListItemStates.InnerCheckBox); }
			set { SetState(GCustomListItemStates.InnerCheckBox, value); }
		}

		[Browsable(false)]
		public GCheckBox CheckBox
		{
			// Creates the check box on first access, so merely reading this property adds one.
			get { return InnerInitCheckBox(); }
		}

		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AutoCheck
		{
			get
			{
				GCheckBox checkBox = CheckBoxInternal;
				// Reads true when there is no box, but setting it goes through CheckBox and so
				// creates one.
				return (checkBox == null || checkBox.AutoCheck);
			}
			set
			{
				GCheckBox checkBox = CheckBox;
				if (checkBox != null)
					checkBox.AutoCheck = value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(false)]
		public bool Checked
		{
			get
			{
				GCheckBox checkBox = CheckBoxInternal;
				return (checkBox != null && checkBox.Checked);
			}
			set
			{
				// Creates a box only when the value differs, so Checked = false on an item without
				// a box creates nothing; CheckState works the same way.
				if (value != Checked)
					CheckBox.Checked = value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(CheckState.Unchecked)]
		public CheckState CheckState
		{
			get
			{
				GCheckBox checkBox = CheckBoxInternal;
				if (checkBox != null)
					return checkBox.CheckState;
				return CheckState.Unchecked;
			}
			set
			{
				if (value != CheckState)
					CheckBox.CheckState = value;
			}
		}

		protected virtual IGControlContainer CheckBoxParent
		{
			// Container that receives a newly created box; a derived class may return another
			// container, or null so the box is added nowhere.
			get { return this; }
		}

		/// <summary>
		/// When derived in a derived class, initialize new properties to this CheckBox,
		/// and return the instance of CheckBox.
		/// </summary>
		protected virtual GCheckBox InitCheckBox()
		{
			return CheckBoxInternal;
		}

		protected GCheckBox InnerInitCheckBox()
		{
			// InitCheckBox is asked first for an existing or derived-supplied box. If there is
			// none, a box is created, configured from the owner (hidden when unhosted), added to
			// CheckBoxParent and marked as this item's own.
			GCheckBox checkBox = InitCheckBox();
			if (checkBox == null)
			{
				checkBox = new GCheckBox();
				checkBox.HotFade = false;
				checkBox.Disposed += new EventHandler(checkBox_Disposed);
				if (Owner != null)
				{
					checkBox.Visible = Owner.CheckBoxes;
					checkBox.SkinName = Owner.CheckBoxSkin;
					checkBox.ThreeState = Owner.CheckBoxThreeState;
				}
				else
				{
					checkBox.Visible = false;
				}
				checkBox.AutoSize = true;
				checkBox.AutoSize = false;
				IGControlContainer parent = CheckBoxParent;
				if (parent != null)
					parent.GControls.Add(checkBox);
				CheckBoxInternal = checkBox;
				UseInnerCheckBox = true;
				InitCheckBox(checkBox);
			}
			else
			{
				UseInnerCheckBox = false;
				CheckBoxInternal = checkBox;
			}

			checkBox.NoShiftHandle = true;
			// The handler is removed before it is added, so repeated calls, one per CheckBox read,
			// keep exactly one subscription.
			checkBox.CheckStateChanged -= new CheckStateChangedEventHandler(ChecBoxCheckedChanged);
			checkBox.CheckStateChanged += new CheckStateChangedEventHandler(ChecBoxCheckedChanged);
			return checkBox;
		}

		protected virtual void InitCheckBox(GCheckBox checkBox)
		{
			
		}

		protected virtual void OnCheckedChanged(CheckStateChangedEventArgs e)
		{
			CheckStateChangedEventHandler check = (CheckStateChangedEventHandler)Events[EventCheckedChanged];
			if (check != null)
			{
				check(this, e);
			}
		}

		private void ChecBoxCheckedChanged(object sender, CheckStateChangedEventArgs e)
		{
			GCustomListBox list = Owner;
			if (list != null)
			{
				// In single-selection mode with CanClickRemoveSelection off, an uncheck is undone
				// by setting NewState back to OldState, and no events fire. Example: old Checked,
				// new Unchecked, so the box stays Checked.
				if (list.SelectionMode == SelectionMode.One && list.CanClickRemoveSelection == false &&
					e.NewState == CheckState.Unchecked)
				{
					e.NewState = e.OldState;
				}
				else
				{
					// The owner's ItemCheck handlers may replace the new value. CheckedChanged is
					// then raised with the final value, and in check-box-select mode the selection
					// follows it.
					GCustomListItemCheckEventArgs itemCheckArgs = new GCustomListItemCheckEventArgs(this, this.Index, e.NewState, e.OldState);
					list.FireItemCheck(itemCheckArgs);
					if (itemCheckArgs.NewValue != e.NewState)
						e.NewState = itemCheckArgs.NewValue;

					OnCheckedChanged(e);
					if (list.CheckBoxSelectMode)
					{
						bool isSelected = e.NewState == CheckState.Checked;
						Selected = isSelected;
					}
				}
				GCheckBox checkBox = CheckBox;
				// When the change came from a mouse press on the box of a selected item, focus
				// moves to the list.
				if (checkBox != null && Selected && checkBox.MousePressed)
				{
					list.Select();
				}
			}
			else
			{
				OnCheckedChanged(e);
			}
		}

		private void checkBox_Disposed(object sender, EventArgs e)
		{
			// Removes the entry whoever disposed the box, so CheckBoxInternal reads null
			// afterwards.
			Properties.RemoveObject(PropCheckBox);
		}
		#endregion

		#region Item size
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Layout")]
		public int ItemHeight
		{
			get { return Height; }
			set { Height = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Category("Layout")]
		public int ItemWidth
		{
			get { return Width; }
			set { Width = value; }
		}
		#endregion

		#region Invalidate
		public bool SelectNextControl(IGControl curItem, bool goForward,
			bool wrapBack, bool checkTabStop)
		{
			// Moves focus among this item's child controls through the shared container helper.
			return GContainerAgent.SelectNextControl(this, curItem, goForward, wrapBack, checkTabStop);
		}
		#endregion

		#region Paint
		/// <summary>
		/// The area that gets the background fill; a derived class can shrink it.
		/// </summary>
		protected virtual Rectangle FillRectangle
		{ get { return ClientRectangle; } }

		protected override void OnPaintForeground(DORLAVIO.Forms.SkinPaintEventArgs e)
		{
			bool skinFocused = Selectable && Focused;
			bool skinSelected = Selectable && (Selected || Pressed);
			bool hoted = Hotlight;
			Color foreColor = Color.Empty;
			// A ForeColor set explicitly (ShouldSerializeForeColor is true) overrides every state
			// color.
			bool lockForeColor = ShouldSerializeForeColor();

			GCustomListBox owner = Owner;
			Rectangle controlClienRect = FillRectangle;
			if (owner != null)
			{
				// When the selection mode is None, no state applies. Focus also needs the owner to
				// have focus, and hot includes the case where the owner's HotLightIndex equals
				// cachedIndex.
				bool active = (owner.SelectionMode != SelectionMode.None);
				skinFocused = (active && skinFocused && owner.Focused);
				hoted = active && Selectable && (hoted || owner.HotLightIndex == cachedIndex);
				skinSelected = !active ? false : skinSelected;
			}

			// Hot is passed only when the item is not focused, so the focus skin wins over hover.
			SkinItemState skin = skinHelper.LoadSkinState(Enabled, hoted && !skinFocused, skinSelected, skinFocused);
			if (skin != null)
			{
				skin.Draw(e.DC, controlClienRect);
				Color fc = skin.ForeColor;
				if (!lockForeColor && !fc.IsEmpty)
					foreColor = fc;
			}
			else if (owner != null)
			{
				Color backColor = Color.Empty;
				Color selBackColor = owner.ActualHighlightBackColor;
				Color hotBackColor = owner.HotlightBackColor;
				// Without a skin, the selection color is used only while the owner has focus or
				// HideSelection is off; the hot color is used otherwise.
				if (skinSelected && (!selBackColor.IsEmpty))
				{
					if (owner.Focused || (!owner.HideSelection))
						backColor = selBackColor;
				}
				else if (hoted && (!hotBackColor.IsEmpty))
				{
					backColor = hotBackColor;
				}
				if (!backColor.IsEmpty)
					GControlPaint.PaintBackColor(e, controlClienRect, backColor);
			}
			if (!lockForeColor && foreColor.IsEmpty && owner != null)
			{
				Color selForeColor = owner.ActualHighlightForeColor;
				if (skinSelected && (!selForeColor.IsEmpty))
				{
					if (owner.Focused || (!owner.HideSelection))
						foreColor = selForeColor;
				}
				else if (hoted)
				{
					if (!(owner.HotlightForeColor.IsEmpty))
						foreColor = owner.HotlightForeColor;
				}
			}


			string text = Text;
			// Text is drawn only when the item has no child controls, so an item with a check box
			// or an open editor draws no text itself.
			if (!string.IsNullOrEmpty(text) && GControls.Count == 0)
			{
				TextFormatFlags flags = TextFormatFlags.HorizontalCenter;
				flags |= (TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.TextBoxControl | TextFormatFlags.VerticalCenter | TextFormatFlags.WordEllipsis);
				Rectangle textBounds = PaddingClientRectangle;

				if (UseCompatibleTextRendering)
				{
					DORLAVIO.Forms.GPTextRenderer.DrawText(e.Graphics, text, Font, textBounds, foreColor, flags);
				}
				else
				{
					DORLAVIO.Forms.GDITextRenderer.DrawText(e.WinGraphics, text, Font, textBounds, foreColor, flags);
					// Marked so the caller repairs alpha after GDI text drawing.
					e.NeedFixAlpha = true;
				}
			}

			if (skinFocused && ShowFocusCues)
				OnPaintFocus(e);

			// The computed color is stored and a notice is sent when it changes, so ForeColor
			// reports the drawn color; Color.Empty falls back to the base value.
			if (!(lockForeColor) && foreColor != stateForeColor)
			{
				stateForeColor = foreColor;
				ContainerAgent.NotifyParentForeColorChanged(EventArgs.Empty);
			}
		}

		protected virtual void OnPaintFocus(DORLAVIO.Forms.SkinPaintEventArgs e)
		{
			Rectangle borderRect = ClientRectangle;
			// Inset by one pixel on each side: a 120x20 client area gives an 118x18 rectangle at
			// (1,1).
			borderRect.Inflate(-1, -1);
			GControlPaint.DrawFocusRectangle(e.WinGraphics, borderRect);
		}
		#endregion

		#region Cached
		/// <summary>
		/// Positions cached by the owner and reset to -1 in UnHost; cachedIndex is compared with
		/// HotLightIndex when painting.
		/// </summary>
		internal int cachedIndex = -1;
		internal int cachedControlIndex = -1;
		#endregion
	}
}
