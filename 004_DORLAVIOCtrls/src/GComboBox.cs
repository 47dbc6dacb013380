/*
 * A skinnable combo box built on the GEdit text box. The edit area holds the text, and a GButton
 * added to NCGControls opens a popup DropDownWindow that hosts a GListBox. A second popup shows
 * auto-complete proposals. The list box owns Items and the selection, and its events come back
 * through this control. This control copies the chosen item's text into the edit area and raises
 * its own events from the Events list. Selection events are held back while the list is open and
 * fired once when it closes, by comparing against the index recorded when it opened. Keystrokes
 * reach auto-complete through WndProc in editable styles and through ProcessKeyEventArgs in
 * DropDownList.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Design;
using System.Diagnostics;
using DORLAVIO.Forms;
using DORLAVIO.Engine;

using ListControlConvertEventArgs = System.Windows.Forms.ListControlConvertEventArgs;
using ListControlConvertEventHandler = System.Windows.Forms.ListControlConvertEventHandler;
using GDropDownCloseReason = System.Windows.Forms.ToolStripDropDownCloseReason;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// GComboBox, behaives like native ComboBox, but supports Skin extension
    /// </summary>
    [ToolboxItem(true)]
    [System.Drawing.ToolboxBitmapAttribute(typeof(System.Windows.Forms.ComboBox))]
    [Designer("DORLAVIO.Ctrls.Design.GComboBoxDesigner, DORLAVIO.Ctrls.Design")]
    public class GComboBox : GEdit
    {
        #region - Constructor / Destructor

        /// <summary>
        /// Skin name assigned to skinHelper in the constructor and also the designer default of
        /// SkinName, so the two stay in step only while both read this constant.
        /// </summary>
        public const string DefaultSkin = "ComboBox";
        
        /// <summary>
        /// Routes the list box's Format, MeasureItem and DrawItem to private handlers that re-raise
        /// them with this control as sender, so users subscribe on the combo box and never on the
        /// inner list. Hot-light colors are copied from the highlight colors, so the item under the
        /// mouse looks like the selected one. MouseFocus is turned off on the list. The edit part
        /// is then forced to single-line plain text with no scroll bars and no Return handling.
        /// </summary>
        public GComboBox()
        {
            the_listBox = new GListBox();
            the_listBox.Format += new ListControlConvertEventHandler(OnFormat);
            the_listBox.MeasureItem += new MeasureItemEventHandler(OnMeasureItem);
            the_listBox.DrawItem += new SkinDrawItemEventHandler(OnDrawItem);

            // SelectedIndexChanged updates Text only while the list is closed; MouseUp and KeyDown
            // let a click commit and close the popup and keep Home/End away from the list in
            // editable styles.
            this.the_listBox.SelectedIndexChanged += new EventHandler(OnListBoxSelectedIndexChanged);
            this.the_listBox.MouseUp += new MouseEventHandler(OnListBoxMouseUp);
            this.the_listBox.KeyDown += new KeyEventHandler(OnListKeyDown);
            this.the_listBox.HotHideSelection = true;
            this.the_listBox.KeepHotLight = true;
            this.the_listBox.HotlightBackColor = the_listBox.HighlightBackColor;  // The default look is strange
            this.the_listBox.HotlightForeColor = the_listBox.HighlightForeColor;
            this.the_listBox.HideSelection = false;
            this.the_listBox.MouseFocus = false;
            the_listBox.BorderStyle = BorderStyle.FixedSingle;

            skinHelper.SkinName = DefaultSkin;

            this.Multiline = false;
            this.WordWrap = false;
            this.RichTextMode = false;
            this.AcceptsReturn = false;
            this.HandleMessage = true;
            this.ScrollBars = RichTextBoxScrollBars.None;

            // We do it here, becoz this is the default behaviour of ComboBox
            SetStyle(ControlStyles.StandardDoubleClick, false);
        }

        /// <summary>
        /// Runs the base setup first, then creates the drop button. AdjustClientRect skips the
        /// button layout while dropButton is still null. The button has no tab stop and cannot be
        /// selected, so focus stays with the edit area. ButtonPaint supplies all of its drawing.
        /// </summary>
        protected override void InitNCControls()
        {
            base.InitNCControls();

            // We should use small drop button
            this.dropButton = new GButton();
            this.dropButton.UseSysBackground = false;
            this.dropButton.Paint += new SkinPaintEventHandler(ButtonPaint);
            this.dropButton.BackgroundSkin = "";
            this.dropButton.TabStop = false;
            this.dropButton.CanSelect = false;
            dropButton.ClipToBounds = false;
            dropButton.UseSysBackground = false;
            this.NCGControls.Add(this.dropButton);
        }

        /// <summary>
        /// Release managed resources
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose( bool disposing )
        {
            // Disposes both popup windows, the drop button and the list box when called from
            // Dispose. The popup and list fields are set to null, and DroppedDown and
            // AutoCompleteDroppedDown read false once their window field is null. The base
            // disposal runs last in both cases.
            if (disposing)
            {
                if (this.autoCompleteWindow != null)
                {
                    this.autoCompleteWindow.Dispose();
                    autoCompleteWindow = null;
                }

                if (this.dropDownWindow != null)
                {
                    this.dropDownWindow.Dispose();
                    dropDownWindow = null;
                }

                if (this.dropButton != null)
                {
                    dropButton.Dispose();
                    dropButton.Paint -= new SkinPaintEventHandler(ButtonPaint);
                }

                if (this.the_listBox != null)
                {
                    the_listBox.Dispose();
                    the_listBox = null;
                }

            }

            // call base
            base.Dispose(disposing);
        }

        #endregion

        #region - Unique properties and functions

        /// <summary>
        /// Designer serialization hooks found by naming convention. ItemHeight defers to the list
        /// box. DropDownHeight and DropDownWidth are written only when a value sits in the property
        /// store, which happens only after an explicit set that differed from the current value.
        /// </summary>
        internal bool ShouldSerializeItemHeight()
        {
            return the_listBox.ShouldSerializeItemHeight();
        }

        internal bool ShouldSerializeDropDownHeight()
        {
            return Properties.ContainsInteger(PropDropDownHeight);
        }

        internal bool ShouldSerializeDropDownWidth()
        {
            return Properties.ContainsInteger(PropDropDownWidth);
        }

        /// <summary>
        /// Sentinel height. While DropDownHeight equals this value, ShowListBox sizes the popup
        /// from the item count instead of using the number. The getter returns it when nothing is
        /// stored, and setting 106 on an unset control stores nothing, so the control stays in
        /// automatic mode.
        /// </summary>
        private const int DefaultDropDownHeight = 106;
        /// <summary>
        /// Measured in DateTime ticks of 100 nanoseconds, so 10,000,000 ticks is one second. In
        /// DropDownList type-ahead, a key that comes more than a second after the previous one
        /// starts a new prefix instead of extending it.
        /// </summary>
        private const int AutoCompleteTimeout = 10000000;
        /// <summary>
        /// Win32 message number handled in WndProc alongside WM_CHAR, so characters typed with Alt
        /// also drive auto-complete.
        /// </summary>
        private const int WM_SYSCHAR = 0x0106;
        /// <summary>
        /// Keys into the inherited property store. These values live there instead of in fields,
        /// and whether an entry exists is what the ShouldSerialize and Reset methods test.
        /// </summary>
        private static readonly int PropMatchingText = GPropertyStore.CreateKey();
        private static readonly int PropDropDownHeight = GPropertyStore.CreateKey();
        private static readonly int PropDropDownWidth = GPropertyStore.CreateKey();

        /// <summary>
        /// Keys into the Events handler list. Each public event adds and removes its delegates
        /// under one key, and the matching On method looks the delegate up under the same key.
        /// </summary>
        private static readonly object EventFormat = new object();
        private static readonly object EVENT_DROPDOWN = new object();
        private static readonly object EVENT_DRAWITEM = new object();
        private static readonly object EVENT_MEASUREITEM = new object();
        private static readonly object EVENT_SELECTEDINDEXCHANGED = new object();
        private static readonly object EVENT_SELECTIONCHANGECOMMITTED = new object();
        private static readonly object EVENT_SELECTEDITEMCHANGED = new object();
        private static readonly object EVENT_DROPDOWNSTYLE = new object();
        private static readonly object EVENT_TEXTUPDATE = new object();
        private static readonly object EVENT_DROPDOWNCLOSED = new object();

        /// <summary>
        /// Created in the constructor and shared with DropDownWindow, which adds it to its own
        /// controls. Items, the selection, DrawMode, sorting and the check box options are all
        /// proxies to this one list.
        /// </summary>
        private GListBox the_listBox;
        /// <summary>
        /// Created on the first open in ShowListBox and reused after that; DroppedDown is true only
        /// while it exists and is visible.
        /// </summary>
        private DropDownWindow dropDownWindow;
        private GButton dropButton;
        private ComboBoxStyle dropDownStyle = ComboBoxStyle.DropDown;
        /// <summary>
        /// Zero or less means no explicit width, so ButtonWidth returns the system vertical scroll
        /// bar width; ScaleControl scales only positive values.
        /// </summary>
        private int buttonWidth = 0;
        /// <summary>
        /// Caps how many rows the automatic drop-down height covers; MaxDropDownItems keeps it
        /// within 1 to 100.
        /// </summary>
        private int maxDropDownItems = 8;
        /// <summary>
        /// Index recorded by OnDropDown when the list opens. DoDropDownClosed compares the list's
        /// index against it to decide whether selection events fire, and FireSelectedIndexChanged
        /// moves it to the new index.
        /// </summary>
        private int oldSelectedIndex = 0;

        // These properties are for AuoComplete style
        private AutoCompleteMode autoCompleteMode = AutoCompleteMode.None;
        private AutoCompleteDropDownWindow autoCompleteWindow;  // This window hosts a ListBox, to display AutoCompleteWindow
        /// <summary>
        /// Created on first read of AutoCompleteCustomSource; matching reads the field directly and
        /// treats null as no entries.
        /// </summary>
        private AutoCompleteStringCollection autoCompleteCustomSource;
        private GComboBoxAutoCompleteSource autoCompleteSource = GComboBoxAutoCompleteSource.None;
        /// <summary>
        /// Ticks of the last type-ahead keystroke, compared with AutoCompleteTimeout to tell a
        /// continued prefix from a new one.
        /// </summary>
        private long autoCompleteTimeStamp;

        // We use mouseClosing to indicate that the drop down window closing is issued by an mouse click.
        // Apon closing still has an mouse down event, we needs to ingore this event in order to avoid
        // the drop down being opened again.
        private bool mouseClosing;

        /// <summary>
        /// Forwards to the list box as well, so item changes made between the calls are batched
        /// there too. Each BeginUpdate needs a matching EndUpdate.
        /// </summary>
        public override void BeginUpdate()
        {
            base.BeginUpdate();
            the_listBox.BeginUpdate();
        }

        public override void EndUpdate()
        {
            base.EndUpdate();
            the_listBox.EndUpdate();
        }

        /// <summary>
        /// Find the string
        /// </summary>
        public int FindString(string s)
        {
            // Passes -1 as the start, the lowest value the two-argument overload accepts.
            return this.FindString(s, -1);
        }

        /// <summary>
        /// Find the string
        /// </summary>
        public int FindString(string s, int startIndex)
        {
            // A null string or an empty list returns -1 before startIndex is checked, so a bad
            // startIndex throws only when there are items. Valid starts run from -1 to Count - 1,
            // and the non-exact search itself is done by the list box's FindStringInternal.
            if (s == null) return -1;

            if (Items == null || Items.Count == 0) return -1;

            if (startIndex < -1 || startIndex >= Items.Count) {
                throw new ArgumentOutOfRangeException("startIndex"); 
            }

            return the_listBox.FindStringInternal(s, Items, startIndex, false);
        }

        /// <summary>
        /// Find string exact
        /// </summary>
        public int FindStringExact(string s)
        {
            // Both public exact overloads pass ignorecase true, so exact matching from outside is
            // always case-insensitive.
            return this.FindStringExact(s, -1, true);
        }

        /// <summary>
        /// Find string exact
        /// </summary>
        public int FindStringExact(string s, int startIndex)
        {
            return this.FindStringExact(s, startIndex, true);
        }

        /// <summary>
        /// Find string exact
        /// </summary>
        internal int FindStringExact(string s, int startIndex, bool ignorecase)
        {
            // Same guards and range check as FindString, but FindStringInternal is asked for an
            // exact match, with the case rule passed through.
            if (s == null) return -1;

            if (Items == null || Items.Count == 0) return -1;

            if (startIndex < -1 || startIndex >= Items.Count) {
                throw new ArgumentOutOfRangeException("startIndex");
            }

            return the_listBox.FindStringInternal(s, Items, startIndex, true, ignorecase);
        }

        /// <summary>
        /// Show / Hide drop down window
        /// </summary>
        /// <param name="show"></param>
        protected void ShowListBox(bool show)
        {
            // Opening does nothing if the list is already visible, and closing only hides a window
            // that exists. Both paths end with Invalidate so the button repaints in its new state.
            if (show)
            {
                if (!DroppedDown)
                {
                    // Skin colors win over the control's own colors. The back color is copied only
                    // when it is non-empty with alpha above zero, so a fully transparent color
                    // leaves the list's previous back color in place.
                    Color bkColor = skinHelper.BackColor;
                    if(bkColor.IsEmpty)
                    {
                        bkColor = BackColor;
                    }

                    if (!bkColor.IsEmpty && bkColor.A > 0)
                    {
                        the_listBox.BackColor = bkColor;
                    }

                    Color foreColor = skinHelper.ForeColor;
                    if (foreColor.IsEmpty)
                    {
                        foreColor = ForeColor;
                    }

                    if (!foreColor.IsEmpty)
                    {
                        the_listBox.ForeColor = foreColor;
                    }

                    // Create if needed
                    if (dropDownWindow == null)
                    {
                        dropDownWindow = new DropDownWindow(this, the_listBox);
                    }

                    // Update the font
                    the_listBox.Font = this.Font;

                    //Currently, our drop down list will always be on the left bottom of EditBox
                    Point pos = this.PointToScreen(new Point(0, Height));

                    // Clear the hot light
                    the_listBox.HotLightIndex = -1;

                    // In editable styles, text typed since the last open is matched to an item by
                    // equality through IndexOf. That selects the item, or clears the selection
                    // with -1 when nothing matches. Modified is then reset so the same text is not
                    // matched again on the next open.
                    if (Modified && DropDownStyle != ComboBoxStyle.DropDownList)
                    {
                        the_listBox.SelectedIndex = the_listBox.Items.IndexOf(Text);
                        Modified = false;
                    }

                    int dropDownHeight = this.DropDownHeight;
                    // Automatic height. The rows shown are the item count clamped to
                    // 1..maxDropDownItems, times ItemHeight, plus the list border top and bottom.
                    // For 3 items, ItemHeight 15 and a 1-pixel border this gives 15 * 3 + 2 = 47.
                    // For 20 items with the default cap of 8 it gives 15 * 8 + 2 = 122, and an
                    // empty list still gets one row.
                    if (dropDownHeight == DefaultDropDownHeight)
                    {
                        //height of the dropdown
                        int totalItems = (this.Items != null) ? this.Items.Count : 0;
                        int numItemsToShow = Math.Min(Math.Max(totalItems, 1), this.maxDropDownItems);

                        // Note we use the control height.
                        dropDownHeight = this.ItemHeight * numItemsToShow + (the_listBox.BorderSize.Height * 2);
                    }

                    // Update the size
                    Size size = new Size(this.DropDownWidth, dropDownHeight);

                    the_listBox.Size = size;

                    // Determines the drop down button width
                    if (TextAlign == HorizontalAlignment.Right)
                    {
                        // With right-aligned text the list gets right padding equal to the button
                        // width, less the list's scroll bar width while it scrolls vertically. For
                        // example, ButtonWidth 20 with a 17-pixel scroll bar gives 3, and without
                        // a scroll bar it gives 20. Other alignments clear the padding.
                        the_listBox.Padding = new Padding(0,  0,  this.ButtonWidth - (the_listBox.VScroll? the_listBox.ActualScrollBarSize.Width:0), 0);
                    }
                    else
                    {
                        the_listBox.Padding = System.Windows.Forms.Padding.Empty;
                    }

                    // Issue an event
                    OnDropDown(EventArgs.Empty);

                    // OnDropDown has just run while the window is still hidden, so
                    // oldSelectedIndex is recorded and DropDown handlers finish before the list
                    // appears below the control's bottom-left corner, in screen coordinates.
                    dropDownWindow.Show(this, pos, ToolStripDropDownDirection.BelowRight);
                }
            } 
            else 
            {
                if (dropDownWindow != null)
                {
                    dropDownWindow.Hide();
                }
            }

            this.Invalidate();
        }

        /// <summary>
        /// Raise external CloseUp event
        /// </summary>
        /// <param name="reason"></param>
        public void CloseDropDownWindow(GDropDownCloseReason reason)
        {
            // Close with a reason leads to DropDownWindow.OnClosed and then DoDropDownClosed.
            // CloseCalled suppresses the selection events there, while ItemClicked lets them fire
            // if the index changed. Before the first open this does nothing.
            if (dropDownWindow != null)
            {
                dropDownWindow.Close(reason);
            }
        }

        #endregion - Unique properties and functions

        #region - AdjustClientRect & AdjustSize

        protected override void AdjustClientRect(ref Rectangle rect)
        {
            // The button spans the full height at the right edge, covering the button width plus
            // both border widths, and the text rectangle shrinks by the same amount. For Width
            // 121, ButtonWidth 17 and a 2-pixel border, X = 121 - 17 - 4 = 100 and the width is
            // 21, so the text area loses 21 pixels. Simple style hides the button and keeps the
            // full width.
            base.AdjustClientRect(ref rect);

            if (this.dropButton != null)
            {
                if (this.DropDownStyle != ComboBoxStyle.Simple)
                {
                    int buttonWidth = this.ButtonWidth;
                    Size borderSize = this.BorderSize;
                    dropButton.SetBounds(this.Width - buttonWidth - borderSize.Width * 2, 0, buttonWidth + borderSize.Width * 2, this.Height);
                    dropButton.Visible = true;
                    rect.Width -= dropButton.Width;
                }
                else
                {
                    dropButton.Visible = false;
                }
            }
        }

        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);
            // Padding changes the layout, so the size is recomputed after the base handling.
            AdjustSize();
        }

        #endregion - AdjustClientRect & AdjustSize

        #region - Resets and Serializations

        private void ResetDropDownHeight()
        {
            // Removing the entry returns DropDownHeight to the automatic sentinel;
            // ResetDropDownWidth likewise lets the width follow Width again.
            this.Properties.RemoveInteger(PropDropDownHeight);
        }

        private void ResetDropDownWidth()
        {
            this.Properties.RemoveInteger(PropDropDownWidth);
        }

        private void ResetButtonWidth()
        {
            // Zero makes ButtonWidth fall back to the system width; unlike the property setter
            // this does not re-run the layout.
            this.buttonWidth = 0;
        }

        private bool ShouldSerializeButtonWidth()
        {
            return this.buttonWidth > 0;
        }

        private void ResetItemHeight()
        {
            the_listBox.ItemHeight = -1; 
        }

        #endregion - Resets and Serializations

        #region - AutoComplete support

        private bool ShouldSerializeAutoCompleteCustomSource()
        {
            // The field is tested directly, because reading AutoCompleteCustomSource would create
            // an empty collection just to answer the question.
            return autoCompleteCustomSource != null && autoCompleteCustomSource.Count > 0;
        }

        /// <summary>
        /// Intercept a keystroke for auto complete.
        /// This function is for keydown and keypress messages
        /// Returns:
        ///     False - Means we can go ahead call the standard combobox key press handler  
        ///     True - We'd had handled this message, and it should be discharded.
        /// </summary>
        private bool InterceptAutoCompleteKeystroke(Message m)
        {
            // Reached only in DropDownList style, through ProcessKeyEventArgs. Delete clears the
            // typed prefix and moves to the first item. The method then returns false, so normal
            // key handling still runs.
            if (m.Msg ==  (int)Win32NativeMethods.Msgs.WM_KEYDOWN)
            {
                // We handle a del key.
                if ((Keys)(int)m.WParam == Keys.Delete)
                {
                    MatchingText = "";
                    autoCompleteTimeStamp = DateTime.Now.Ticks;

                    // Set to start
                    if (Items.Count > 0)
                    {
                        SelectedIndex = 0;
                    }
                    return false;
                }
            }
            else if (m.Msg == (int)Win32NativeMethods.Msgs.WM_CHAR)
            {
                // See if we should ignore key
                char charPressed = (char)(long)(m.WParam);

                // Backspace.
                if (charPressed == '\b')
                {
                    // Note we will do some special handling for the backspace to delete the last key
                    // stroke in order to make interaction more like Opera pull down list (for url entry)
                    DateTime newTimeStamp = DateTime.Now;
                    // Backspace normally drops the last prefix char and reselects from it. If more
                    // than a second has passed, or one char or fewer remain, it resets to an empty
                    // prefix and the first item instead. For example, "abc" typed just now becomes
                    // "ab", and FindString("ab") sets the selection, which is -1 when nothing
                    // matches.
                    if (newTimeStamp.Ticks - autoCompleteTimeStamp > AutoCompleteTimeout || MatchingText.Length <= 1)
                    {
                        MatchingText = "";
                        if (Items.Count > 0) SelectedIndex = 0;
                    }
                    else
                    {
                        MatchingText = MatchingText.Remove(MatchingText.Length - 1);
                        SelectedIndex = FindString(MatchingText);
                    }
                    autoCompleteTimeStamp = DateTime.Now.Ticks;
                    return false;
                }
                else if (charPressed == (char)27) // Escape
                {
                    // Escape clears the prefix, then passes through the timing logic below like
                    // any other char, but the condition that follows keeps it from opening the
                    // list.
                    MatchingText = "";
                }

                // Open the drop down while typing, unless in Append mode
                if (charPressed != 27 && charPressed != '\r' && !DroppedDown && AutoCompleteMode != AutoCompleteMode.Append)
                {
                    DroppedDown = true;
                }

                // If there is not long upon last key stroke, we will clear the matched text
                DateTime timeStamp = DateTime.Now;
                // After a pause longer than the timeout the key starts a new prefix, kept only if
                // FindString finds it. The method returns false so the standard handling still
                // processes the key. For example, 'b' pressed two seconds after the last key sets
                // the prefix to "b" when FindString finds an item for it, without changing the
                // selection here.
                if (timeStamp.Ticks - autoCompleteTimeStamp > AutoCompleteTimeout)
                {
                    string matched = new string(charPressed, 1);
                    if (FindString(matched) != -1)
                    {
                        MatchingText = matched;
                    }
                    autoCompleteTimeStamp = DateTime.Now.Ticks;
                    return false;
                }
                else
                {
                    // Calculate matching text
                    string newMatch = MatchingText + charPressed;
                    // Within the timeout the key extends the prefix. Prefix and selection change
                    // only when the longer text is found, so a miss keeps both as they were. The
                    // method returns true either way, so ProcessKeyEventArgs consumes the key. For
                    // example, "bl" followed by 'x' with no item for "blx" stays "bl".
                    int index = FindString(newMatch);
                    if (index != -1)
                    {
                        MatchingText = newMatch;
                        if (index != SelectedIndex)
                        {
                            SelectedIndex = index;
                        }
                    }
                    autoCompleteTimeStamp = DateTime.Now.Ticks;

                    return true;

                }
            }
            return false;
        }

        /// <summary>
        /// This function is to be called when entry text is changed (Usually happens apon a keypress)
        /// The function will raise auto complete proposal or set text directly if there is only a unique 
        /// proposal.
        /// </summary>
        /// <param name="newText">The new text, can be different to the current text of the control</param>
        /// <param name="doAppend">This flag indicates if the changing results from key input, if so, the changed text will
        /// be appended if AutoCompletMode = Append.
        /// </param>
        /// <param name="confirm">Specifies that the value should be return when there is a proposal matching the new text.</param>
        private void NotityAutoCompleteTextChanged(string newText, bool doAppend, bool confirm)
        {
            // Empty text hides the proposal window. Otherwise candidates are gathered from the
            // chosen source; sources other than ListItems and CustomSource add none, so findList
            // stays empty.
            if (!string.IsNullOrEmpty(newText))
            {
                // Holds each distinct candidate text once, in sorted order. BinarySearch with the
                // default comparer detects entries already present, and Sort after each Add keeps
                // the list ordered for the next search.
                List<string> findList = new List<string>();

                // Find the corresponding matching string
                string findedAppendText = null;
                switch (autoCompleteSource)
                {
                    case GComboBoxAutoCompleteSource.ListItems: // The owner listbox
                        if (Items.Count > 0)
                        {
                            string matcher;
                            foreach (object item in Items)
                            {
                                matcher = the_listBox.GetItemText(item);
                                // Case-insensitive prefix test in the current culture: the first
                                // newText.Length characters of the item text are compared with
                                // newText, so "ap" matches both "Apple" and "apricot". GetItemText
                                // gives the same text the list displays.
                                if (String.Compare(newText, 0, matcher, 0, newText.Length,
                                     true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                                {
                                    // This avoids multiple and sorts
                                    if (findList.BinarySearch(matcher) < 0)
                                    {
                                        // Get the first element
                                        if (autoCompleteMode != AutoCompleteMode.Suggest && findedAppendText == null)
                                        {
                                            // Note we prepare findedAppendText even for SuggestAppend, because we want the ListBox 
                                            // To display this item.
                                            if (matcher.Length > newText.Length 
                                                || (confirm && matcher.Length == newText.Length))
                                            {
                                                // The append proposal is the first candidate in
                                                // source order, not sorted order, that is longer
                                                // than the typed text, or of equal length when
                                                // confirming. Suggest mode never sets one.
                                                findedAppendText = matcher;
                                            }
                                        }

                                        findList.Add(matcher);
                                        findList.Sort();
                                    }
                                }
                            }
                        }
                        break;
                    case GComboBoxAutoCompleteSource.CustomSource:
                        if (autoCompleteCustomSource != null)
                        {
                            foreach (string matcher in autoCompleteCustomSource)
                            {
                                if (String.Compare(newText, 0, matcher, 0, newText.Length,
                                     true, System.Globalization.CultureInfo.CurrentCulture) == 0)
                                {
                                    // This avoids multiple and sort.
                                    if (findList.BinarySearch(matcher) < 0)
                                    {
                                        if (autoCompleteMode != AutoCompleteMode.Suggest && findedAppendText == null)
                                        {
                                            // For the custom source an entry of equal length also
                                            // qualifies when not confirming, so typing a full
                                            // entry can still pick it as the proposal.
                                            if (matcher.Length >= newText.Length
                                                || (confirm && matcher.Length == newText.Length))
                                            {
                                                findedAppendText = matcher;
                                            }
                                        }

                                        findList.Add(matcher);
                                        findList.Sort();
                                    }
                                }
                            }
                        }
                        break;
                }

                // Do action
                if (confirm)
                {
                    // Confirming replaces Text with the proposal and returns without showing or
                    // refreshing the proposal window. With no proposal, as always in Suggest mode,
                    // the text stays as typed. For example, "app" with item "Apple" becomes
                    // "Apple".
                    if (findedAppendText != null)
                        Text = findedAppendText;
                    return;
                }

                // Append completes inline only when the change came from a typed char (doAppend),
                // Suggest only refreshes the window, and SuggestAppend does both. Delete and
                // Backspace pass doAppend false, so removing chars never re-appends the suffix
                // just removed.
                switch (autoCompleteMode)
                {
                    case AutoCompleteMode.Append:
                        if (doAppend)
                        {
                            AppendAutoCompletedText(newText, findedAppendText);
                        }
                        break;
                    case AutoCompleteMode.Suggest:
                        AddToShowAutoCompleteWindow(findList.ToArray());
                        break;
                    case AutoCompleteMode.SuggestAppend:
                        if (doAppend)
                        {
                            AppendAutoCompletedText(newText, findedAppendText);
                        }
                        AddToShowAutoCompleteWindow(findList.ToArray());
                        break;
                }
            }
            else
            {
                ShowAutoCompleteWindow(false);
            }

        }

        /// <summary>
        /// Appending text using an auto complete proposal
        /// </summary>
        /// <param name="newText"></param>
        /// <param name="findedAppendText"></param>
        private void AppendAutoCompletedText(string newText, string findedAppendText)
        {
            // Set the content to the new text, select the appended part.
            if (findedAppendText != null)
            {
                // Only the suffix beyond the typed length comes from the proposal; it is passed to
                // SetTextInternal with the Selection flag and then selected. For typed "ap" and
                // proposal "apricot", startPos is 2, the suffix is "ricot" and Select(2, 5)
                // highlights it.
                int startPos = newText.Length;
                string appendText = findedAppendText.Substring(startPos, findedAppendText.Length - startPos);

                SetTextInternal(GetSetTextFlags.Selection, appendText);

                Select(startPos, appendText.Length);
            }
        }

        private void AddToShowAutoCompleteWindow(string[] findList)
        {
            // Set the data sources and re-display the window.
            InitAutoCompleteWindow();

            // The proposal list is rebuilt from scratch on every change. The window is shown when
            // at least one proposal exists and hidden otherwise.
            GListBox listBox = autoCompleteWindow.ListBox;
            listBox.Items.Clear();
            listBox.Items.AddRange(findList);

            ShowAutoCompleteWindow(listBox.Items.Count > 0);

        }

        /// <summary>
        /// Creates the auto complete window if it does not exist yet
        /// </summary>
        private void InitAutoCompleteWindow()
        {
            if (autoCompleteWindow == null)
            {
                // Size, font and colors are taken only once, when the window is first created: the
                // client width and DropDownHeight at that moment.
                Size listBoxSize = new Size(ClientSize.Width, this.DropDownHeight);
                autoCompleteWindow = new AutoCompleteDropDownWindow(this, listBoxSize);
                autoCompleteWindow.Font = this.Font;

                GListBox listBox = autoCompleteWindow.ListBox;
                listBox.Font = this.Font;

                // Same color rule as ShowListBox: skin colors first, control colors as fallback,
                // and the back color is applied only when it has alpha above zero.
                Color bkColor = skinHelper.BackColor;
                if (bkColor.IsEmpty)
                {
                    bkColor = BackColor;
                }

                if (!bkColor.IsEmpty && bkColor.A > 0)
                {
                    listBox.BackColor = bkColor;
                }

                Color foreColor = skinHelper.ForeColor;
                if (foreColor.IsEmpty)
                {
                    foreColor = ForeColor;
                }

                if (!foreColor.IsEmpty)
                {
                    listBox.ForeColor = foreColor;
                }
            }
        }

        /// <summary>
        /// Show / Hide the auto complete window
        /// </summary>
        /// <param name="show"></param>
        private void ShowAutoCompleteWindow(bool show)
        {
            if (show)
            {
                InitAutoCompleteWindow();

                // Place the window just below the edit area
                Size borderSize = this.BorderSize;
                // Placed in screen coordinates at the inner border edge of the bottom, so it
                // starts inside the left border rather than at the outer corner used by the
                // drop-down list.
                Point pos = this.PointToScreen(new Point(borderSize.Width, Height - borderSize.Height));
                autoCompleteWindow.Show(this, pos, ToolStripDropDownDirection.BelowRight);
            }
            else
            {
                if (autoCompleteWindow != null)
                {
                    autoCompleteWindow.Hide();
                }
            }
        }

        /// <summary>
        /// AutoComplete data souce changed
        /// </summary>
        private void OnAutoCompleteCustomSourceChanged(object sender , CollectionChangeEventArgs e)
        {
        }


        #endregion - AutoComplete support

        #region - Mouse and Key behaviours, Keypress & Keydown

        protected override bool ProcessMouseWheel(HandledMouseEventArgs e)
        {
            // If there is drop down windos opening, we should use this
            if (Focused && DroppedDown)
            {
                // While this control has focus and the list is open, the wheel scrolls the list
                // instead of the edit area and is reported as handled.
                this.the_listBox.RelayMouseWheel(e);
                return true;
            }

            return base.ProcessMouseWheel(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // wasDropped is read before any toggle. A left press flips the list open or closed: in
            // DropDown style only over the drop button, in DropDownList anywhere in
            // FullClientRectangle, and never in Simple. If the press follows a close caused by
            // clicking this control, mouseClosing skips the toggle so that same click does not
            // reopen the list.
            bool wasDropped = DroppedDown;
            if (!mouseClosing)
            {
                if (e.Button == MouseButtons.Left)
                {
                    bool show = false;
                    switch (this.DropDownStyle)
                    {
                        case ComboBoxStyle.DropDown:
                            {
                                Rectangle dropDownRect = dropButton.Bounds;
                                show = dropDownRect.Contains(e.Location);
                                break;
                            }
                        case ComboBoxStyle.DropDownList:
                            show = FullClientRectangle.Contains(e.Location);
                            break;
                    }

                    if (show)
                    {
                        DroppedDown = !wasDropped;
                    }
                }
            }

            // Base
            base.OnMouseDown(e);

            // Cleared after the base handler, so only the single press right after such a close is
            // ignored.
            mouseClosing = false;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            // Also cleared on release, so the flag does not outlive the click that set it even if
            // no press reached OnMouseDown.
            mouseClosing = false;

            // Call base
            base.OnMouseUp(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Call base
            base.OnKeyDown(e);

            switch (e.KeyCode)
            {
                case Keys.Up:
                case Keys.Down:
                    // Alt+Up or Alt+Down toggles the list after the base handler has seen the key.
                    if ((e.KeyData & Keys.Alt) == Keys.Alt)
                    {
                        ShowListBox(!DroppedDown);
                    }
                    break;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            // Key releases are relayed to the list box after base handling, whether or not the
            // list is open.
            base.OnKeyUp(e);

            // Relay the key to the ListBox
            this.the_listBox.RelayKeyUp(e);
        }

        /// <summary>
        /// base.WndProc runs first, so for a char message Text already includes the key when
        /// auto-complete reads it. The auto-complete here applies only to editable styles;
        /// DropDownList goes through ProcessKeyEventArgs instead.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            // Call base, we want the edit box handle normal key messages
            base.WndProc(ref m);

            // Process auto complete operations
            switch (m.Msg)
            {
                case (int)Win32NativeMethods.Msgs.WM_KEYDOWN:
                    if (autoCompleteMode != AutoCompleteMode.None && DropDownStyle != ComboBoxStyle.DropDownList)
                    {
                        Keys key = (Keys)(int)m.WParam;
                        switch (key)
                        {
                            case Keys.Delete:
                                // Delete re-runs matching on the shortened text with doAppend
                                // false, so nothing is appended back.
                                NotityAutoCompleteTextChanged(Text, false , false);
                                break;

                        }
                    }

                    break;
                case (int)Win32NativeMethods.Msgs.WM_KEYUP:
                    // EditBox will handle it
                    break;
                case (int)Win32NativeMethods.Msgs.WM_CHAR:
                case WM_SYSCHAR:
                    if (autoCompleteMode != AutoCompleteMode.None && DropDownStyle != ComboBoxStyle.DropDownList)
                    {
                        char charPressed = (char)(long)m.WParam;
                        switch (charPressed)
                        {
                            case (char)1:   // Ctrl + A/a
                            case (char)3:   // Ctrl + C/c
                                break;

                            case '\b':      // Treat back as Delelete
                                // Clears any text still selected after the base handled the key,
                                // such as an appended suffix, then re-matches without appending.
                                SelectedText = "";
                                NotityAutoCompleteTextChanged(Text, false, false);
                                break;

                            case '\r':
                                // Return confirms: Text becomes the proposal if one exists, is
                                // then fully selected, and the proposal window closes.
                                NotityAutoCompleteTextChanged(Text, false, true);
                                SelectAll();

                                // Close the dropdown
                                ShowAutoCompleteWindow(false);

                                break;
                            case (char)27:
                                ShowAutoCompleteWindow(false);
                                break;
                            default:// Others
                                // Any other char re-matches with doAppend true, so Append and
                                // SuggestAppend may extend the text with a selected suffix.
                                NotityAutoCompleteTextChanged(Text, true, false);
                                break;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Intercepts keystrokes for auto complete in DropDownList style
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        protected override bool ProcessKeyEventArgs(ref Message m)
        {
            // In DropDownList style with auto-complete on, keys that
            // InterceptAutoCompleteKeystroke reports as handled are consumed here and never reach
            // base handling.
            if (AutoCompleteMode != AutoCompleteMode.None
                && DropDownStyle == ComboBoxStyle.DropDownList
                && InterceptAutoCompleteKeystroke(m))
            {
                return true;
            }

            return base.ProcessKeyEventArgs(ref m);
        }

        #endregion - Mouse and Key behaviours, Keypress & Keydown

        #region - Paint

        // Paint the drop button.
        private void ButtonPaint(object sender, DORLAVIO.Forms.SkinPaintEventArgs args)
        {
            // Draws two skin states over the button rectangle inset by 1 pixel, the second tiled
            // with SkinStretchMode.Repeat. Only when neither state loads does it fall back to
            // system drawing: ComboBoxRenderer with visual styles, ControlPaint without them.
            // Simple style draws nothing.
            if (DropDownStyle != ComboBoxStyle.Simple)
            {
                bool dropped = DroppedDown;
                bool hot = dropButton.Hot;

                bool vistaApp = SkinUtils.IsVistaOrUp && Application.RenderWithVisualStyles;

                Rectangle dropBtnRect = dropButton.ClientRectangle;
                dropBtnRect.Inflate(-1, -1);

                // Button
                SkinItemState norm = skinHelper.LoadSkinState(1, Enabled, hot , dropped);
                if(norm != null)
                {
                    norm.Draw(args.WinGraphics, dropBtnRect);
                }

                SkinItemState pushed = skinHelper.LoadSkinState(2, Enabled, hot, dropped);
                if (pushed != null)
                {
                    pushed.Draw(args.WinGraphics, dropBtnRect, 0, SkinStretchMode.Repeat, true, true);
                }

                if(norm == null && pushed == null)
                {
                    dropBtnRect = dropButton.ClientRectangle;
                    Size borderSize = BorderSize;
                    if (Application.RenderWithVisualStyles)
                    {
                        // State order: Disabled first, then Pressed while the list is dropped,
                        // then Hot, then Normal.
                        ComboBoxState cState;
                        if (!Enabled)
                        {
                            cState = ComboBoxState.Disabled;
                        }
                        else if (dropped)
                        {
                            cState = ComboBoxState.Pressed;
                        }
                        else if (hot)
                        {
                            cState = ComboBoxState.Hot;
                        }
                        else
                        {
                            cState = ComboBoxState.Normal;
                        }

                        // When vistaApp is true the rectangle moves right by twice the border
                        // width and narrows by the same. Otherwise it is inset by 1 pixel when
                        // there is a border.
                        if (vistaApp)
                        {
                            // For vista, we need to adjust position
                            dropBtnRect.X += borderSize.Width * 2;
                            dropBtnRect.Width -= borderSize.Width * 2;
                        }
                        else    
                        {
                            if (this.BorderStyle != BorderStyle.None)
                            {
                                // Note the px in vista is different to xp mode
                                dropBtnRect.Inflate(-1, -1);
                            }
                        }

                        // With IsVistaOrUp, a DropDownList always draws the button in Normal
                        // state. The state shows in the whole-control drawing done by
                        // OnPaintBorder when the skin is not valid.
                        if (DropDownStyle == ComboBoxStyle.DropDownList && SkinUtils.IsVistaOrUp)
                        {
                            // Draw in normal mode
                            ComboBoxRenderer.DrawDropDownButtonRight(args.WinGraphics, dropBtnRect, ComboBoxState.Normal);
                        }
                        else
                        {
                            ComboBoxRenderer.DrawDropDownButtonRight(args.WinGraphics, dropBtnRect, cState);

                        }

                    }
                    else
                    {
                        // We need to fix the alpha channel
                        ButtonState buttonState;
                        // Without visual styles: Inactive when disabled, flat and pushed while the
                        // control reports Pressed, Normal otherwise. The rectangle is inset by the
                        // border size when there is a border, and NeedFixAlpha is set after
                        // ControlPaint draws.
                        if (!Enabled)
                        {
                            buttonState = ButtonState.Inactive;
                        }
                        else if (this.Pressed)
                        {
                            buttonState = ButtonState.Flat | ButtonState.Pushed;
                        }
                        else
                        {
                            buttonState = ButtonState.Normal;
                        }

                        // Draw according to borderstyle
                        if (this.BorderStyle != BorderStyle.None)
                        {
                            dropBtnRect.Inflate(-borderSize.Width, -borderSize.Height);
                        }

                        ControlPaint.DrawComboButton(args.Graphics, dropBtnRect, buttonState);

                        args.NeedFixAlpha = true;
                    }
                }
            }
        }

        protected override void OnPaintBorder(SkinPaintEventArgs e)
        {
            // With no valid skin, IsVistaOrUp true and visual styles on, a DropDownList is drawn
            // as one read-only combo button over the full bounds. The state is Disabled, Pressed
            // while dropped, Hot, or Normal, in that order. Every other case uses the base border.
            if (!skinHelper.IsSkinValid
                && DORLAVIO.Forms.SkinUtils.IsVistaOrUp
                && Application.RenderWithVisualStyles
                && this.DropDownStyle == ComboBoxStyle.DropDownList)  // Comboboxstyle.dropdown use edittextbox state to draw. another wierd behaviour of vista, hoho..
            {
                ComboBoxState state;
                if (!Enabled)
                {
                    state = ComboBoxState.Disabled;
                }
                else if (DroppedDown) // Vista does not support focus
                {
                    state = ComboBoxState.Pressed;
                }
                else if (Hot)
                {
                    state = ComboBoxState.Hot;
                }
                else
                {
                    state = ComboBoxState.Normal;
                }


                Rectangle rect = new Rectangle(0, 0, Width, Height);
                ComboBoxRenderer.DrawReadOnlyButton(e.WinGraphics, rect, state);
            }
            else
            {
                base.OnPaintBorder(e);
            }
        }

        protected override void OnPaintText(SkinPaintEventArgs args)
        {
            // Only DropDownList draws its own text here; the editable styles let the base edit box
            // paint it.
            if (DropDownStyle == ComboBoxStyle.DropDownList)
            {
                // Paint the text
                Rectangle textRect = this.TextRectangle;

                // A loaded skin state supplies the font and may change foreColor by ref. Without
                // one, before IsVistaOrUp, a focused control fills the text rectangle with the
                // system highlight and draws in highlight text.
                SkinItemState skinState = skinHelper.LoadSkinState(Enabled, Hot, Pressed, Focused);

                Font fonttoUse = this.Font;
                Font skinFont = fonttoUse;
                Color foreColor = ForeColor;
                Color backColor = BackColor;

                if (skinState != null)
                {
                    skinFont = skinState.GetFont(skinFont, ref foreColor);
                } 
                else if(!DORLAVIO.Forms.SkinUtils.IsVistaOrUp && Focused)
                {
                    foreColor = SystemColors.HighlightText;
                    backColor = SystemColors.Highlight;
                    GControlPaint.PaintBackColor(args, textRect, backColor);
                    if (backColor.A == 255)
                    {
                        args.NeedFixAlpha = true;
                    }
                }

                string text = Text;
                if (!string.IsNullOrEmpty(text))
                {
                    Rectangle bounds = textRect;
                    // Text is drawn two pixels left of the text rectangle.
                    bounds.X -= 2;

                    // NoPrefix keeps '&' as a literal char, and TextAlign maps to the matching
                    // horizontal flag.
                    TextFormatFlags textAlign = TextFormatFlags.NoPrefix;

                    switch (TextAlign)
                    {
                        case HorizontalAlignment.Left:
                            textAlign |= TextFormatFlags.Left;
                            break;
                        case HorizontalAlignment.Center:
                            textAlign |= TextFormatFlags.HorizontalCenter;
                            break;
                        case HorizontalAlignment.Right:
                            textAlign |= TextFormatFlags.Right;
                            break;
                    }

                    // UseCompatibleTextRendering selects GPTextRenderer, which requests an alpha
                    // fix only for an opaque color; the GDITextRenderer path always requests it.
                    if(this.UseCompatibleTextRendering)
                    {
                        GPTextRenderer.DrawText(args.Graphics,
                                    text,
                                    skinFont,
                                    bounds,
                                    foreColor,
                                    textAlign);

                        if (foreColor.A == 255)
                        {
                            args.NeedFixAlpha = true;
                        }
                    }
                    else
                    {
                        GDITextRenderer.DrawText(args.WinGraphics,
                                    text,
                                    skinFont,
                                    bounds,
                                    foreColor,
                                    textAlign);
                        args.NeedFixAlpha = true;
                    }

                    // GetFont may hand back a new font, which is disposed after drawing unless it
                    // is the control's own Font.
                    if (skinFont != fonttoUse)
                    {
                        skinFont.Dispose();
                    }
                }
                else
                {
                    // Use base implementation to paint the default value
                    base.OnPaintText(args);
                }

                // Draw focus rectangle...

                if (Focused && ShowFocusCues)
                {
                    Rectangle focusBounds = textRect;

                    SkinControlPaint.DrawFocusRectangle(args.WinGraphics, focusBounds);
                }
            }
            else
            {
                base.OnPaintText(args);
            }
        }

        #endregion - Paint

        #region - Event handlers for the_listBox

        /// <summary>
        /// These handlers re-raise the list box's MeasureItem, DrawItem and Format through this
        /// control's events, so subscribers receive this control as sender.
        /// </summary>
        private void OnMeasureItem(object sender, MeasureItemEventArgs e)
        {
            this.OnMeasureItem(e);

        }

        private void OnDrawItem(object sender, SkinDrawItemEventArgs e)
        {
            this.OnDrawItem(e);
        }

        private void OnFormat(object sender, ListControlConvertEventArgs e)
        {
            this.OnFormat(e);
        }

        /// <summary>
        /// Called only from DoDropDownClosed. Raises selection changes only when the list's index
        /// differs from oldSelectedIndex, and then stores the new index as the baseline for the
        /// next comparison.
        /// </summary>
        private void FireSelectedIndexChanged(EventArgs e)
        {
            int newIndex = the_listBox.SelectedIndex;

            // we want to guarantee we're only firing it for different 
            // selection. the the_listBox will fire a selection change even
            // if we re-select the same item. This is so 
            // you can select the same item a bunch of times in a row
            if (newIndex != oldSelectedIndex)
            {
                OnSelectedIndexChanged(newIndex, e);
            }
            oldSelectedIndex = newIndex;
        }

        /// <summary>
        /// A real index clears the hot light. When an item is selected, its display text becomes
        /// Text and is fully selected in editable styles. With no selected item, Text is kept.
        /// SelectedIndexChanged is raised in both cases.
        /// </summary>
        private void OnSelectedIndexChanged(int newSelectedIndex, EventArgs e)
        {
            if (newSelectedIndex != -1)
            {
                the_listBox.HotLightIndex = -1;
            }
            object item = the_listBox.SelectedItem;
            if (item != null)
            {
                // Update the text
                Text = the_listBox.GetItemText(item);

                if (DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    SelectAll();
                }
            }
            OnSelectedIndexChanged(e);
        }

        /// <summary>
        /// While the list is open, changes made by browsing are not reported here; DoDropDownClosed
        /// reports them once on close. While it is closed, a change such as setting SelectedIndex
        /// in code updates Text and raises SelectedIndexChanged at once, but not
        /// SelectionChangeCommitted.
        /// </summary>
        private void OnListBoxSelectedIndexChanged(object sender, EventArgs e)
        {
            if (!DroppedDown)
            {
                OnSelectedIndexChanged(the_listBox.SelectedIndex, e);
            }
        }

        private void OnListBoxMouseUp(object sender, MouseEventArgs e)
        {
            // A left release over a hot item, outside its check box, selects the hot-lit item.
            // Closing is posted with BeginInvoke, so it runs after the current mouse message has
            // been handled.
            if (e.Button == MouseButtons.Left && !the_listBox.MouseInCheckBox && the_listBox.Hot)
            {
                the_listBox.SelectedIndex = the_listBox.HotLightIndex;
                
                BeginInvoke(new MouseEventHandler(OnListMouseUp), new Object[] { sender, e });
            }
        }

        /// <summary>
        /// Closes with ItemClicked, so DoDropDownClosed fires the selection events if the index
        /// changed since opening.
        /// </summary>
        protected virtual void OnListMouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && !the_listBox.MouseInCheckBox)
            {
                this.CloseDropDownWindow(GDropDownCloseReason.ItemClicked);
            }
        }

        private void OnListKeyDown(object sender, KeyEventArgs e)
        {
            // In editable styles Home and End from the list are marked handled; in DropDownList
            // they are left to the list.
            if (dropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList)
            {
                switch (e.KeyCode)
                {
                    case Keys.End:
					case Keys.Home:
						e.Handled = true;
						break;
                }
            }
        }

        #endregion - Event handlers for the_listBox

        #region - On*

        /// <summary>
        /// The base versions only invoke subscribers; overrides can handle measuring, drawing and
        /// formatting of list items without subscribing.
        /// </summary>
        protected virtual void OnMeasureItem(MeasureItemEventArgs e)
        {
            MeasureItemEventHandler handler = (MeasureItemEventHandler)Events[EVENT_MEASUREITEM];
            if (handler != null) handler(this, e);
        }

        protected virtual void OnDrawItem(SkinDrawItemEventArgs e)
        {
            SkinDrawItemEventHandler handler = (SkinDrawItemEventHandler)Events[EVENT_DRAWITEM];
            if (handler != null) handler(this, e);
        }

        protected virtual void OnFormat(ListControlConvertEventArgs e)
        {
            ListControlConvertEventHandler handler = (ListControlConvertEventHandler)Events[EventFormat];
            if (handler != null) handler(this, e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged (e);
        }

        protected override void OnTextAlignChanged(EventArgs e)
        {
            base.OnTextAlignChanged(e);
            // Keeps the list items aligned like the edit text.
            the_listBox.TextAlign = TextAlign;
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_SELECTEDINDEXCHANGED];
            if (handler != null) handler(this, e);
        }

        protected virtual void OnSelectionChangeCommitted(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_SELECTIONCHANGECOMMITTED];
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Accurrs when droping down drop down window
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnDropDown(EventArgs e)
        {
            // Records the baseline index for the comparison on close. In DropDown style it also
            // selects all edit text before raising DropDown.
            oldSelectedIndex = the_listBox.SelectedIndex;
            if (dropDownStyle == ComboBoxStyle.DropDown)
            {
                SelectAll();
            }
            EventHandler handler = (EventHandler)Events[EVENT_DROPDOWN];
            if (handler != null) handler(this, e);
        }

        protected virtual void DoDropDownClosed(GDropDownClosedEventArgs e)
        {
            // Runs on every close of the list window, through DropDownWindow.OnClosed.
            int selectedIndex = the_listBox.SelectedIndex;
            int oldIndex = this.oldSelectedIndex;

            // Set when the list closed because of a click outside it that landed on this control,
            // so the next OnMouseDown skips its toggle.
            this.mouseClosing = e.CloseReason == GDropDownCloseReason.AppClicked
                                  && this.FullClientRectangle.Contains(PointToClient(GControl.MousePosition));

            Win32NativeMethods.HideCaret(Win32NativeMethods.NullHandleRef);

            // Update behaviours.
            this.Invalidate();

            // Selection events fire only when the index changed since opening and the close was
            // not a plain Close call. SelectedIndexChanged comes first, then
            // SelectionChangeCommitted, and DropDownClosed is raised in every case.
            if (e.CloseReason != GDropDownCloseReason.CloseCalled && selectedIndex != oldIndex)
            {
                FireSelectedIndexChanged(e);
                OnSelectionChangeCommitted(e);
            }
            OnDropDownClosed(e);
        }

        protected virtual void OnDropDownClosed(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EVENT_DROPDOWNCLOSED];
            if (handler != null) handler(this, e);
        }

        protected virtual void DoAutoCompleteDropDownClosed(GDropDownClosedEventArgs e)
        {
            // Runs on every close of the proposal window, whatever the reason. A selected proposal
            // replaces Text through ToString and is fully selected; with nothing selected, Text is
            // kept.
            object newValue = autoCompleteWindow.ListBox.SelectedItem;
            if (newValue != null)
            {
                Text = newValue.ToString();
                SelectAll();
            }

            this.Invalidate();
        }

        protected virtual void OnDropDownStyleChanged(EventArgs e)
        {
            // Re-runs the layout first, since only non-Simple styles show the button. DropDownList
            // turns EditMode off and the other styles turn it on, then the control repaints and
            // raises DropDownStyleChanged.
            AdjustClientRect();
            switch (dropDownStyle)
            {
                case ComboBoxStyle.DropDownList:
                    EditMode = false;
                    break;
                default:
                    EditMode = true;
                    break;
            }

            Invalidate();

            EventHandler handler = (EventHandler)Events[EVENT_DROPDOWNSTYLE];
            if (handler != null) handler(this, e);
        }

        protected override bool IsInputKey(Keys keyData)
        {
            // Return and Escape, with or without Alt, count as input keys while either popup is
            // open, so they reach this control's key handling instead of the form's accept or
            // cancel button. Shift and Control are not masked out, so Ctrl+Return does not match.
            Keys keyStrip = (keyData & (Keys.Alt | Keys.KeyCode));

            if (keyStrip == Keys.Return || keyStrip == Keys.Escape)
            {
                if (this.DroppedDown || this.AutoCompleteDroppedDown)
                {
                    return true;
                }
            }

            return base.IsInputKey(keyData);
        }

        #endregion - On*

        #region - Internal DropDown Windows utility

        /// <summary>
        /// This class hosts the listbox to display drop down window
        /// This class decouple the messy code and encapsulates the dirty code together
        /// </summary>
        private class DropDownWindow : GDropDownForm
        {
            /// <summary>
            /// Creates a new DropDownWindow
            /// </summary>
            /// <param name="comboBox"></param>
            /// <param name="listBox"></param>
            public DropDownWindow(GComboBox comboBox, GListBox listBox)
            {
                // Adds the shared list box to this window's controls; the combo box keeps its own
                // reference to the same list.
                this.comboBox = comboBox;
                this.listBox = listBox;
                GControls.Add(listBox);
            }

            protected override bool ProcessDialogKey(Keys keyData)
            {
                // Return commits: if nothing is selected but an item is hot-lit, that item is
                // selected, then the window closes with ItemClicked so selection events can fire.
                // Arrow keys copy the hot-lit item into the selection before base handling.
                Keys keyStrip = (keyData & Keys.KeyCode);

                switch (keyStrip)
                {
                    case Keys.Return:
                        // When using the  enter key we make sure we commit the current selected item.
                        // we raise a CloseUp with commit.
                        if (this.listBox.SelectedIndex == -1 && listBox.HotLightIndex >= 0)
                        {
                            this.listBox.SelectedIndex = listBox.HotLightIndex;
                        }

                        Close(GDropDownCloseReason.ItemClicked);
                        return true;
                    case Keys.Left:
                    case Keys.Right:
                    case Keys.Up:
                    case Keys.Down:
                        if (listBox.HotLightIndex >= 0)
                        {
                            listBox.SelectedIndex = listBox.HotLightIndex;
                        }
                        break;
                }

                return base.ProcessDialogKey(keyData);
            }

            protected override void OnClosed(GDropDownClosedEventArgs e)
            {
                base.OnClosed(e);

                // After the base close handling, the combo box raises its own closed
                // notifications.
                comboBox.DoDropDownClosed(e);
            }

            // Private fields
            private GComboBox comboBox;
            private GListBox listBox;
        }

        /// <summary>
        /// UI for Autocomplete behaviour. If uses a ListBox to display the completed items and 
        /// behaives very much like native combobox's drop down list.
        /// </summary>
        private class AutoCompleteDropDownWindow : GDropDownForm
        {
            /// <summary>
            /// Creates a new AutoCompleteDropDownWindow
            /// </summary>
            /// <param name="comboBox"></param>
            /// <param name="listBoxSize"></param>
            public AutoCompleteDropDownWindow(GComboBox comboBox, Size listBoxSize)
            {
                // Creates and owns its own list box, sized once from listBoxSize and disposed in
                // Dispose. Hot-light colors copy the highlight colors, and MouseFocus is off.
                this.comboBox = comboBox;

                listBox = new GListBox();

                // Make drop down list look better
                listBox.HotlightBackColor = listBox.HighlightBackColor;
                listBox.HotlightForeColor = listBox.HighlightForeColor;
                listBox.HideSelection = false;
                listBox.HotHideSelection = true;
                listBox.KeyDown += new KeyEventHandler(OnListKeyDown);
                listBox.MouseFocus = false;
                listBox.Size = listBoxSize;
                listBox.MouseUp += new MouseEventHandler(OnListMouseUp);
                this.Padding = Padding.Empty;

                GControls.Add(listBox);
            }


            private void OnListKeyDown(object sender, KeyEventArgs e)
            {
                if (comboBox.DropDownStyle != System.Windows.Forms.ComboBoxStyle.DropDownList)
                {
                    switch (e.KeyCode)
                    {
                        case Keys.End:
                        case Keys.Home:
                            e.Handled = true;
                            break;
                    }
                }
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    listBox.Dispose();
                }

                base.Dispose(disposing);
            }

            // We need to handle input keys (caret must be handled).
            protected override bool IsInputKey(Keys keyData)
            {
                // Backspace counts as an input key for this window, in addition to the base set.
                return ((keyData & Keys.KeyCode) == Keys.Back) || base.IsInputKey(keyData);
            }

            protected override bool ProcessDialogKey(Keys keyData)
            {
                Keys keyStrip = (keyData & Keys.KeyCode);

                switch (keyStrip)
                {
                    case Keys.Return:
                        // Return closes with ItemClicked, and in SuggestAppend the combo text is
                        // then fully selected. Returning false skips the base dialog-key handling.
                        Close(GDropDownCloseReason.ItemClicked);

                        // Mainain the edit caret and select all the text..
                        if (comboBox.AutoCompleteMode == AutoCompleteMode.SuggestAppend)
                        {
                            comboBox.SelectAll();
                        }

                        return false;  // Prevent windows beep
                }

                return base.ProcessDialogKey(keyData);
            }

            private void OnListMouseUp(object sender, MouseEventArgs e)
            {
                // Any mouse release on the list closes the window, and
                // DoAutoCompleteDropDownClosed then copies the selected proposal into Text.
                Close(GDropDownCloseReason.ItemClicked);
            }

            protected override void OnClosed(GDropDownClosedEventArgs e)
            {
                base.OnClosed(e);

                comboBox.DoAutoCompleteDropDownClosed(e);
            }

            // Propertes
            public GListBox ListBox
            {
                get
                {
                    return this.listBox;
                }
            }


            // Private fields
            private GComboBox comboBox;
            private GListBox listBox;
        }


        #endregion - Internal DropDown Windows utility

        #region - Overrides

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            // Only an explicit button width is scaled, and going through the property re-runs the
            // layout. For example, 20 with factor 1.25 becomes 25, and 17 becomes 21.25, rounded
            // to 21.
            base.ScaleControl(factor, specified);

            if (buttonWidth > 0)
            {
                ButtonWidth = (int)Math.Round(buttonWidth * factor.Width);
            }
        }

        // Propertes
        protected override Size DefaultSize
        {
            get
            {
                // Width 121, height from the inherited PreferredHeight.
                return new Size(121, this.PreferredHeight);
            }
        }

        protected override Cursor DefaultCursor
        {
            get
            {
                // DropDownList has EditMode off, so it shows the default arrow instead of the edit
                // cursor.
                if (DropDownStyle == ComboBoxStyle.DropDownList)
                {
                    return Cursors.Default;
                }
                return base.DefaultCursor;
            }
        }

        public override void Scale(SizeF includedFactor, SizeF excludedFactor, GControl requestingControl)
        {
            // The list box lives in the popup window, not among this control's children, so it is
            // scaled here explicitly.
            base.Scale(includedFactor, excludedFactor, requestingControl);
            this.the_listBox.Scale(includedFactor, excludedFactor, requestingControl);
        }

        /// <summary>
        /// Overrides to hide property
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public new bool EditMode
        {
            // Hidden from the designer and serialization; OnDropDownStyleChanged sets it from
            // DropDownStyle.
            get
            {
                return base.EditMode;
            }
            set
            {
                base.EditMode = value;
            }
        }

        #endregion

        #region - Unique Propertes

        /// <summary>
        /// Max number of items in drop down list
        /// </summary>
        [DefaultValue(8)]
        [Localizable(true)]
        [Category("Behavior")]
        public int MaxDropDownItems
        {
            get
            {
                return this.maxDropDownItems;
            }

            set
            {
                // Accepts 1 through 100 inclusive; any other value throws with the value in the
                // message.
                if (value < 1 || value > 100)
                {
                    throw new ArgumentOutOfRangeException("MaxDropDownItems", string.Format("Value of '{1}' is not valid for '{0}'. '{0}' should be greater than {2} and less than or equal to {3}.", "MaxDropDownItems", value.ToString(CultureInfo.CurrentCulture), 1.ToString(CultureInfo.CurrentCulture), 100.ToString(CultureInfo.CurrentCulture)));
                }

                maxDropDownItems = value;
            }
        }

        /// <summary>
        /// Is drop down window opening
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool DroppedDown
        {
            get
            {
                // Setting the current state does nothing; any other value calls ShowListBox to
                // open or hide the list.
                return (dropDownWindow != null) && dropDownWindow.Visible;
            }
            set
            {
                if (value != DroppedDown)
                {
                    ShowListBox(value);
                }
            }
        }

        /// <summary>
        /// Is the dropdown window for auto complete displayed
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool AutoCompleteDroppedDown
        {
            get
            {
                // True only while the proposal window exists and is visible; setting a different
                // value shows or hides it through ShowAutoCompleteWindow.
                return (autoCompleteWindow != null) && autoCompleteWindow.Visible;
            }
            set
            {
                if (value != AutoCompleteDroppedDown)
                {
                    ShowAutoCompleteWindow(value);
                }
            }
        }

        /// <summary>
        /// the_listBox draw mode
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(DrawMode.Normal)]
        [RefreshProperties(RefreshProperties.Repaint)]
        public DrawMode DrawMode
        {
            get
            {
                return the_listBox.DrawMode;
            }
            set
            {
                the_listBox.DrawMode = value;
            }
        }


        [Category("Appearance")]
        [DefaultValue(ComboBoxStyle.DropDown)]
        public ComboBoxStyle DropDownStyle
        {
            get
            {
                return this.dropDownStyle;
            }
            set
            {
                // Only a real change runs OnDropDownStyleChanged. The AutoCompleteSource
                // restriction is checked only when that property itself is set.
                if (dropDownStyle != value)
                {
                    dropDownStyle = value;
                    OnDropDownStyleChanged(EventArgs.Empty);
                }
            }
        }

        [Category("Behavior")]
        public int ButtonWidth
        {
            get
            {
                // Returns the stored width when positive, otherwise the system vertical scroll bar
                // width. A new value re-lays out the button and text area and repaints.
                if (buttonWidth > 0)
                {
                    return buttonWidth;
                }
                return SystemInformation.VerticalScrollBarWidth;
            }
            set
            {
                if (value != this.buttonWidth)
                {
                    buttonWidth = value;

                    // Update the buttons's layout...

                    AdjustClientRect();
                    Invalidate();
                }
            }
        }

        [Category("Behavior")]
        public int DropDownWidth
        {
            get
            {
                // We use a prop to hold the value instead of a field
                bool dropDownWidthValid;
                // Falls back to Width while nothing is stored. Values below 1 throw, and a value
                // equal to the current one stores nothing, so assigning the current Width keeps
                // the drop-down width following Width.
                int dropDownWidth = this.Properties.GetInteger(PropDropDownWidth, out dropDownWidthValid);
                if (dropDownWidthValid)
                {
                    return dropDownWidth;
                }
                return Width;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("DropDownWidth", string.Format("InvalidArgument=Value of '{1}' is not valid for '{0}'.", "DropDownWidth",
                                                                                         value.ToString(CultureInfo.CurrentCulture)));
                }
                if (this.DropDownWidth != value)
                {
                    this.Properties.SetInteger(PropDropDownWidth, value);
                }
            }
        }

        [EditorBrowsable(EditorBrowsableState.Always)]
        [Category("Behavior")]
        [Browsable(true)]
        public int DropDownHeight
        {
            get
            {
                // We use a prop to hold the value instead of a field
                bool dropDownHeightValid;
                // Returns DefaultDropDownHeight while unset. Values below 1 throw, and a value
                // equal to the current one is not stored. Any height equal to 106, stored or not,
                // makes ShowListBox compute the height from the items.
                int dropDownHeight = this.Properties.GetInteger(PropDropDownHeight, out dropDownHeightValid);
                if (dropDownHeightValid)
                {
                    return dropDownHeight;
                }

                return DefaultDropDownHeight;
            }
            set
            {
                if (value < 1)
                {
                    throw new ArgumentOutOfRangeException("DropDownHeight",
                                                          string.Format("Value of '{1}' is not valid for '{0}'.",
                                                                        "DropDownHeight",
                                                                        value.ToString(CultureInfo.CurrentCulture)));
                }
                if (value != this.DropDownHeight)
                {
                    this.Properties.SetInteger(PropDropDownHeight, value);
                }
            }
        }

        [Category("Behavior")]
        [RefreshProperties(RefreshProperties.Repaint)]
        public int ItemHeight
        {
            get
            {
                // Also used by ShowListBox for the automatic drop-down height.
                return the_listBox.ItemHeight;
            }
            set
            {
                the_listBox.ItemHeight = value;
            }
        }

        [Browsable(true)]
        [Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("ListBox")]
        [Category("DORLAVIO")]
        public string ListBoxSkin
        {
            get
            {
                return the_listBox.BackgroundSkin;
            }
            set
            {
                the_listBox.BackgroundSkin = value;
            }
        }

        [Browsable(true)]
        [Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(UITypeEditor))]
        [DefaultValue("CheckBox")]
        [Category("DORLAVIO")]
        public string CheckBoxSkin
        {
            get
            {
                return the_listBox.CheckBoxSkin;
            }
            set
            {
                the_listBox.CheckBoxSkin = value;
            }
        }

        /// <summary>
        /// Obtain drop down list box
        /// </summary>
        [Browsable(false)]
        public GListBox DropDownListBox
        {
            get
            {
                return the_listBox;
            }
        }

        /// <summary>
        /// Drop down list box items
        /// </summary>
        [Localizable(true)]
        [MergableProperty(false)]
        [Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Category("Data")]
        public GListBox.ObjectCollection Items
        {
            get
            {
                // The list box's own collection; this control keeps no copy, so FindString,
                // auto-complete and the drop-down all read the same items.
                return the_listBox.Items;
            }
        }

        /// <summary>
        /// Obtain Lines, this is only a proxy, we use items as lines, lol
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new string[] Lines
        {
            get
            {
                return base.Lines;
            }
            set
            {
                base.Lines = value;
            }
        }

        /// <summary>
        /// Obtain the selected index
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectedIndex
        {
            get
            {
                // Setting goes to the list box, whose SelectedIndexChanged reaches
                // OnListBoxSelectedIndexChanged; while the list is closed, that updates Text and
                // raises SelectedIndexChanged.
                return the_listBox.SelectedIndex;
            }
            set
            {
                the_listBox.SelectedIndex = value;
            }
        }

        /// <summary>
        /// Seleted item object
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public object SelectedItem
        {
            get
            {
                return the_listBox.SelectedItem;
            }

            set
            {
                the_listBox.SelectedItem = value;
            }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        public bool Sorted
        {
            get
            {
                return the_listBox.Sorted;
            }
            set
            {
                the_listBox.Sorted = value;
            }
        }

        [Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
        [Category("DORLAVIO")]
        [DefaultValue(GComboBox.DefaultSkin)]
        [Browsable(true)]
        public string SkinName
        {
            set
            {
                // Changes the skin used for the edit area and the button and repaints; the list's
                // skin is set separately through ListBoxSkin.
                skinHelper.SkinName = value;
                Invalidate();
            }
            get
            {
                return skinHelper.SkinName;
            }
        }

        #endregion - Unique Propertes

        #region - AutoComplete Propertes

        [DefaultValue(AutoCompleteMode.None)]
        [Category("Behavior")]
        public AutoCompleteMode AutoCompleteMode
        {
            get
            {
                return autoCompleteMode;
            }
            set
            {
                // Rejects values outside None through SuggestAppend with
                // InvalidEnumArgumentException. No popup is opened or closed here.
                if (!ClientUtils.IsEnumValid(value,
                                 (int)value,
                                 (int)AutoCompleteMode.None,
                                 (int)AutoCompleteMode.SuggestAppend))
                {
                    throw new InvalidEnumArgumentException("value", (int)value, typeof(AutoCompleteMode));
                }
                autoCompleteMode = value;

            }
        }

        [Editor("System.Windows.Forms.Design.ListControlStringCollectionEditor, System.Design", typeof(UITypeEditor))]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Description("ComboBoxAutoCompleteCustomSourceDescr")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Browsable(true)]
        [Localizable(true)]
        public AutoCompleteStringCollection AutoCompleteCustomSource
        {
            get
            {
                // Created on first read and subscribed to CollectionChanged. The setter moves that
                // subscription from the old collection to the new one and accepts null.
                if (autoCompleteCustomSource == null)
                {
                    autoCompleteCustomSource = new AutoCompleteStringCollection();
                    autoCompleteCustomSource.CollectionChanged += new CollectionChangeEventHandler(OnAutoCompleteCustomSourceChanged);
                }
                return autoCompleteCustomSource;
            }
            set
            {
                if (autoCompleteCustomSource != value)
                {
                    if (autoCompleteCustomSource != null)
                    {
                        this.autoCompleteCustomSource.CollectionChanged -= new CollectionChangeEventHandler(OnAutoCompleteCustomSourceChanged);
                    }
                    autoCompleteCustomSource = value;
                    if (autoCompleteCustomSource != null)
                    {
                        this.autoCompleteCustomSource.CollectionChanged += new CollectionChangeEventHandler(OnAutoCompleteCustomSourceChanged);
                    }
                }
            }
        }

        [DefaultValue(GComboBoxAutoCompleteSource.None)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        public GComboBoxAutoCompleteSource AutoCompleteSource
        {
            get
            {
                return autoCompleteSource;
            }
            set
            {
                // In DropDownList style with auto-complete on, only ListItems is accepted, which
                // matches InterceptAutoCompleteKeystroke searching only Items.
                if (this.DropDownStyle == ComboBoxStyle.DropDownList
                    && AutoCompleteMode != AutoCompleteMode.None
                    && value != GComboBoxAutoCompleteSource.ListItems)
                {
                    throw new NotSupportedException("Only the value AutoCompleteSource.ListItems can be used when DropDownStyle is ComboBoxStyle.DropDownList and AutoCompleteMode is not AutoCompleteMode.None.");
                }
                autoCompleteSource = value;
            }
        }
        #endregion - AutoComplete Propertes

        #region - Internal propertes for auto complete support

        /// <summary>
        /// Text that matches current selection in the DropDown. The current matched text will be automatically
        /// filled up when "backspace" key is entered.
        /// </summary>
        [Browsable(false)]
        private string MatchingText
        {
            get
            {
                // Kept in the property store. Reads return an empty string when nothing or null is
                // stored, and null is written only over an existing entry.
                string text = (string)Properties.GetObject(PropMatchingText);
                if (text != null)
                {
                    return text;
                }
                return String.Empty;
            }
            set
            {
                if (value != null || Properties.ContainsObject(PropMatchingText))
                {
                    // Dont set the value if its null and there isn't already a non-null value in the PropertyStore
                    Properties.SetObject(PropMatchingText, value);
                }
            }
        }

        #endregion - Internal propertes for auto complete support

        #region - ListBox proxies

        [DefaultValue(SelectionMode.One)]
        [Category("Behavior")]
        public SelectionMode SelectionMode
        {
            get
            {
                return the_listBox.SelectionMode;
            }
            set
            {
                // These proxies forward to the list box only when the value actually changes.
                if (value != SelectionMode)
                {
                    the_listBox.SelectionMode = value;
                }
            }
        }

        [DefaultValue(false)]
        [Category("Behavior")]
        public bool CheckBoxes
        {
            get
            {
                return the_listBox.CheckBoxes;
            }
            set
            {
                if (value != CheckBoxes)
                {
                    the_listBox.CheckBoxes = value; 
                }
            } 
        } 
        #endregion - ListBox proxies
        
        #region - CheckBox options

        [Category("Behavior")]
        [DefaultValue(false)]
        public bool CheckBoxThreeState
        {
            get
            {
                return the_listBox.CheckBoxThreeState;
            }
            set
            {
                if (value != the_listBox.CheckBoxThreeState)
                {
                    the_listBox.CheckBoxThreeState = value; 
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        public bool CheckBoxSelectMode
        {
            get
            {
                return the_listBox.CheckBoxSelectMode;
            }
            set {
                if (value != the_listBox.CheckBoxSelectMode){
                    the_listBox.CheckBoxSelectMode = value;
                }			
            }
        } 
        #endregion
        #region - Extra properties
        [Category("Behavior")]
        [DefaultValue(true)]
        public bool CheckOnClick
        {
            get
            {
                return the_listBox.CheckOnClick;
            }
            set
            {
                if (value != CheckOnClick)
                {
                    the_listBox.CheckOnClick = value;
                }
            }
        }
        #endregion
        #region - Formatting

        [Category("Behavior")]
        [DefaultValue(false)]
        public bool FormattingEnabled
        {
            get
            {
                return the_listBox.FormattingEnabled;
            }
            set
            {
                the_listBox.FormattingEnabled = value;
            }
        }
        #endregion
        #region - EventHandlers
        /// <summary>
        /// Hidden from the designer and IntelliSense; the constructor also turns off
        /// StandardDoubleClick.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public new event EventHandler DoubleClick
        {
            add
            {
                base.DoubleClick += value;
            }
            remove
            {
                base.DoubleClick -= value;
            }
        }

        [Category("Behavior")]
        public event SkinDrawItemEventHandler DrawItem
        {
            add
            {
                Events.AddHandler(EVENT_DRAWITEM, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_DRAWITEM, value);
            }
        }

        [Category("Property Changed")]
        public event ListControlConvertEventHandler Format
        {
            add
            {
                Events.AddHandler(EventFormat, value);
            }
            remove
            {
                Events.RemoveHandler(EventFormat, value);
            }
        }

        [Category("Behavior")]
        public event EventHandler DropDown
        {
            add
            {
                Events.AddHandler(EVENT_DROPDOWN, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_DROPDOWN, value);
            }
        }

        [Category("Behavior")]
        public event MeasureItemEventHandler MeasureItem
        {
            add
            {
                Events.AddHandler(EVENT_MEASUREITEM, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_MEASUREITEM, value);
            }
        }

        [Category("Behavior")]
        public event EventHandler SelectedIndexChanged
        {
            add
            {
                Events.AddHandler(EVENT_SELECTEDINDEXCHANGED, value);
            }

            remove
            {
                Events.RemoveHandler(EVENT_SELECTEDINDEXCHANGED, value);
            }
        }

        [Category("Behavior")]
        public event EventHandler SelectionChangeCommitted
        {
            add
            {
                Events.AddHandler(EVENT_SELECTIONCHANGECOMMITTED, value);
            }

            remove
            {
                Events.RemoveHandler(EVENT_SELECTIONCHANGECOMMITTED, value);
            }
        }

        [Category("Behavior")]
        public event EventHandler DropDownClosed
        {
            add
            {
                Events.AddHandler(EVENT_DROPDOWNCLOSED, value);
            }

            remove
            {
                Events.RemoveHandler(EVENT_DROPDOWNCLOSED, value);
            }
        }

        [Category("Behavior")]
        public event EventHandler DropDownStyleChanged
        {
            add
            {
                Events.AddHandler(EVENT_DROPDOWNSTYLE, value);
            }
            remove
            {
                Events.RemoveHandler(EVENT_DROPDOWNSTYLE, value);
            }
        }


        #endregion

        // End of class
    }
	
    #region - Enums

    /// <summary>
    /// Sources used for auto completion
    /// </summary>
    public enum GComboBoxAutoCompleteSource
    {
        /// <summary>
        /// Explicit numbers; NotityAutoCompleteTextChanged gathers candidates only for ListItems
        /// and CustomSource.
        /// </summary>
        None = 0,
        ListItems = 1,
        FileSystemDirectories = 6,
        FileSystem = 9,
        CustomSource = 98
	}

    #endregion - Enums
}
