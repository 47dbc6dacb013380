/*
 * Hosts a windowless rich text engine inside a skinned, scrollable custom control. GRichTextBox
 * owns a nested RichTextService, which answers the host callbacks that the text services call
 * (drawing area, caret, scroll bars, timers, colors, formats and notifications) and sends messages
 * to them through TxSendMessage. Control events such as painting, sizing, focus, keys and mouse
 * messages become messages or property-bit notifications for the text services. Notifications
 * coming back, such as text change, selection change, links, protection and resize requests, are
 * raised as the control's own events. Text and RTF move in and out through an EDITSTREAM callback
 * that reads or writes the shared editStream field, which is valid only during one synchronous
 * stream call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Imaging;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Forms;
using DORLAVIO.Engine;
using DORLAVIO.Ctrls.ComTypes;
using DORLAVIO.Ctrls.Rich;

namespace DORLAVIO.Ctrls
{
    #region GRichTextBox
    [ToolboxItem(true), Designer("DORLAVIO.Ctrls.Design.GTextBoxBaseDesigner, DORLAVIO.Ctrls.Design"),
        DefaultEvent("TextChanged"), ToolboxBitmap(typeof(RichTextBox)),
        System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    public class GRichTextBox : GScrollableControl, ISkinControl
    {
        #region Fields
        /// <summary>
        /// Skin name handed to the skin helper in the constructor; it matches the designer default
        /// of SkinName, so a box left at its default skin serializes nothing.
        /// </summary>
        public const string DefaultSkin = "Edit";
        /// <summary>
        /// Bits of the mode packed into the EDITSTREAM cookie: INPUT or OUTPUT gives the direction,
        /// ANSI or UNICODE the encoding, and TEXTLF, TEXTCRLF or RTF the kind. EditStreamProc
        /// unpacks them again with DIRECTIONMASK and KINDMASK, so the three groups must not share
        /// bits.
        /// </summary>
        internal const int INPUT = 0x0001;
        internal const int OUTPUT = 0x0002;
        internal const int DIRECTIONMASK = INPUT | OUTPUT;
        internal const int ANSI = 0x0004;
        internal const int UNICODE = 0x0008;
        internal const int FORMATMASK = ANSI | UNICODE;
        /// <summary>
        /// TEXTLF is also tested against the stream flags themselves in StreamIn and StreamOut. For
        /// mode 17, which LoadFile and SaveFile use for Unicode plain text, 17 &amp; 0x10 is
        /// nonzero, so the bytes are handled as UTF-16; modes 1 and 2 lack the bit and use the
        /// default code page.
        /// </summary>
        internal const int TEXTLF = 0x0010;
        internal const int TEXTCRLF = 0x0020;
        internal const int RTF = 0x0040;
        /// <summary>
        /// KINDMASK is exactly TEXTLF | TEXTCRLF | RTF, that is 0x10 | 0x20 | 0x40.
        /// </summary>
        internal const int KINDMASK = 0x0070;

        /// <summary>
        ///		Text to check for when detecting RTF (Rich Text)
        /// </summary>
        static readonly string SZ_RTF_TAG = @"{\rtf";
        /// <summary>
        /// StreamIn accepts this prefix as well as the plain one, so the RTF built by AddHyperLink
        /// and AddHyperLink2 passes its format check.
        /// </summary>
        static readonly string SZ_URTF_TAG = @"{\urtf";

        /// <summary>
        /// Shared by every instance and created on first use by the ResourceManager property; a
        /// null resourceCulture makes each lookup use the current UI culture.
        /// </summary>
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        /// <summary>
        /// Owns the text services of this box and is set to null by Dispose. The private
        /// SendMessage wrappers check it and return zero afterwards, while members such as Undo,
        /// Copy, LineCount or TextServices use it directly and need a live control.
        /// </summary>
        private RichTextService richServices;
        /// <summary>
        /// Boolean options packed into richStates; each member is one distinct bit, read with
        /// GetRichState and written with SetRichState.
        /// </summary>
        [Flags]
        private enum RichTextBoxStates
        {
            WordWrap = 0x00000001,
            Multiline = 0x00000002,
            RichTextMode = 0x0000004,
            EditMode = 0x0000008,
            ReadOnly = 0x0000010,
            AutoWordSelection = 0x0000020,
            HideSelection = 0x0000040,
            DetectUrls = 0x0000080,
            AcceptsTab = 0x0000100,
            ShowSelectionMargin = 0x0000200,
            AutoHyperLinkSelection = 0x0000400,
            /// <summary>
            /// Set only for the duration of CheckHyperLinkSelection, so EnLinkMsgHandler can tell
            /// the mouse move that method fakes from a real one.
            /// </summary>
            HyperLinkChecking = 0x0000800,
            AcceptsReturn=0x0001000,
            ShowBorder = 0x0002000,
            NumberOnly = 0x0004000,
            /// <summary>
            /// Records whether text services were last told that focus arrived, so the FocusEntered
            /// property forwards only real changes.
            /// </summary>
            FocusEntered = 0x0008000,
            AutoVScroll = 0x0010000,
            AutoHScroll = 0x0020000,
            /// <summary>
            /// Caches the modified flag last read from text services; the Modified getter compares
            /// against it to decide when to raise ModifiedChanged.
            /// </summary>
            Modified = 0x0040000,
        };
        private RichTextBoxStates richStates;
        /// <summary>
        /// Zoom multiplier sent to text services by UpdateZoom; the ZoomFactor setter keeps it
        /// within 0.1 to 64.
        /// </summary>
        private float zoomFactor = 1;
        /// <summary>
        /// Range of the link under the last left-button press. A button-up compares against it to
        /// decide whether a click happened, and it is reset to zero after each button-up and on
        /// each button-down that reaches DefWndProc's forwarding path.
        /// </summary>
        private CharRange clickedLinkcp = new CharRange();
        private HorizontalAlignment textAlign = HorizontalAlignment.Left;
        private RichTextBoxScrollBars scrollBars = RichTextBoxScrollBars.Both;
        /// <summary>
        /// Limit reported to text services through TxGetMaxLength and re-sent by
        /// SetSelectedTextInternal, SetSelectedRtfInternal and UpdateMaxLength after they change
        /// the limit.
        /// </summary>
        private int maxLength = int.MaxValue;

        #region property keys
        /// <summary>
        /// Keys into the control's property store, created once per type. Values never set read as
        /// the defaults the getters pass: empty placeholder text, LightGray, and an empty color for
        /// the read-only background.
        /// </summary>
        private static readonly int PropPlaceHolderText = GPropertyStore.CreateKey();
        private static readonly int PropPlaceHolderTextColor = GPropertyStore.CreateKey();
        private static readonly int PropPlaceHolderStyle = GPropertyStore.CreateKey();
        private static readonly int PropReadOnlyBackColor = GPropertyStore.CreateKey();
        #endregion

        #region Events
        /// <summary>
        /// Keys for the Events list. Each public event's add and remove accessors use one of them,
        /// and the matching On method looks its handler up by the same key, so a key shared by two
        /// events would mix their handlers.
        /// </summary>
        private static readonly object EventZoom = new object();
        private static readonly object EventWordWrap = new object();
        private static readonly object EventMultiline = new object();
        private static readonly object EventRichTextMode = new object();
        private static readonly object EventTextAlign = new object();
        private static readonly object EventEditMode = new object();
        private static readonly object EventReadOnly = new object();
        private static readonly object EventHideSelection = new object();

        private static readonly object EventLinkClicked = new object();
        private static readonly object EventAcceptsTab = new object();
       
        private static readonly object EventLinkMouseDown = new object();
        private static readonly object EventLinkMouseUp = new object();
        private static readonly object EventLinkDoubleClicked = new object();

        private static readonly object EventSelection = new object();
        private static readonly object EventProtected = new object();
        private static readonly object EventAcceptsReturn = new object();
        private static readonly object EventLinkMouseMove = new object();
        private static readonly object EventModifiedChanged = new object();

        /// <summary>
        /// Backs ContentsResized. Whether a handler is stored under this key also decides, through
        /// HasRequestResizeEvent, whether RichTextService.EventMask asks text services for resize
        /// requests.
        /// </summary>
        private static readonly object EventRequestResize = new object();
        #endregion

        /// <summary>
        /// Loads the skin named by SkinName and supplies border states, colors, the render
        /// extension and transparency; its SkinChanged event runs SkinLoaded.
        /// </summary>
        protected GSmartSkinHelper skinHelper;

        /// <summary>
        /// Stream shared with EditStreamProc. StreamIn and StreamOut set it before sending the
        /// stream message and put null back in finally, so the callback only sees it during that
        /// one synchronous send.
        /// </summary>
        private Stream editStream;
        /// <summary>
        /// Event mask saved by the outermost BeginUpdate and restored by the matching outermost
        /// EndUpdate.
        /// </summary>
        private int oldEventMask;
        /// <summary>
        /// Width reserved left of the text while ShowSelectionMargin is on; TextRectangle subtracts
        /// it and TxGetSelectionBarWidth reports it to text services.
        /// </summary>
        private int selectionBarWidth;
        private char passwordChar;
        /// <summary>
        /// Language options kept while the control is not created; the LanguageOption getter
        /// returns this value until then, and OnCreateControl pushes it to text services.
        /// </summary>
        private RichTextBoxLanguageOptions languageOption;
        #endregion

        #region Resources
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static System.Resources.ResourceManager ResourceManager
        {
            // Built on first access from the resources named after this class in the class's own
            // assembly, then reused by every lookup below.
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("DORLAVIO.Ctrls.GRichTextBox", typeof(GRichTextBox).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
        {
            // Read by every EditMenu_ getter, so a culture set here affects the menu texts of
            // boxes constructed afterwards; menus already built keep their texts.
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        /// The six EditMenu_ getters return the fallback texts that the context menu constructor
        /// passes along with each item's key.
        /// </summary>
        public static string EditMenu_Copy
        {
            get { return ResourceManager.GetString("EditMenu_Copy", resourceCulture); }
        }

        public static string EditMenu_Cut
        {
            get { return ResourceManager.GetString("EditMenu_Cut", resourceCulture); }
        }

        public static string EditMenu_Delete
        {
            get { return ResourceManager.GetString("EditMenu_Delete", resourceCulture); }
        }

        public static string EditMenu_Paste
        {
            get { return ResourceManager.GetString("EditMenu_Paste", resourceCulture); }
        }

        public static string EditMenu_SelectAll
        {
            get { return ResourceManager.GetString("EditMenu_SelectAll", resourceCulture); }
        }

        public static string EditMenu_Undo
        {
            get { return ResourceManager.GetString("EditMenu_Undo", resourceCulture); }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Sets the default option bits before RichTextService is created, because the service's
        /// constructor reads Multiline, AutoSize, HasRequestResizeEvent and Font through the owner
        /// to build its event mask and default character format.
        /// </summary>
        public GRichTextBox()
		{
            skinHelper = new GSmartSkinHelper(this, DefaultSkin);
            skinHelper.SkinChanged += SkinLoaded;
            SetStyle(ControlStyles.Selectable, true);
            // WordWrap, Multiline, RichTextMode and HideSelection here match bits the service
            // starts with in propertyBits; the remaining options live only in richStates until a
            // setter mirrors them.
            SetRichState(RichTextBoxStates.WordWrap
                | RichTextBoxStates.Multiline
                | RichTextBoxStates.RichTextMode
                | RichTextBoxStates.EditMode
                | RichTextBoxStates.HideSelection
                | RichTextBoxStates.DetectUrls
                | RichTextBoxStates.AcceptsReturn
                | RichTextBoxStates.ShowBorder
                | RichTextBoxStates.AutoVScroll
                | RichTextBoxStates.AutoHScroll,
                true);
            // From here on the SendMessage wrappers reach real text services; before this line
            // they return zero.
            richServices = new RichTextService(this);
            // Only stored at this point; OnCreateControl assigns it through LanguageOption once
            // the control exists, which sends it only if the created control reports different
            // options.
            languageOption = RichTextBoxLanguageOptions.AutoFont | RichTextBoxLanguageOptions.DualFont;
            // Pressable and TabStop make the box take part in pressing and keyboard navigation;
            // AutoScroll stays off because the scroll bars are driven by text services through
            // TxSetScrollRange and TxSetScrollPos.
            this.Pressable = true;
            this.TabStop = true;
            this.AutoScroll = false;
            // Each box builds its own edit menu bound to itself, so menus are never shared between
            // boxes.
            ContextMenu menu = new GRichTextBoxContextMenu(this);
            this.ContextMenu = menu;
        }

        #region class GRichTextBoxContextMenu
        /// <summary>
        /// Edit menu whose items call the owning box's editing methods; the enabled state of every
        /// item is recomputed each time the menu pops up, so it reflects the selection and
        /// clipboard at that moment.
        /// </summary>
        class GRichTextBoxContextMenu : ContextMenu
        {
            GRichTextBox textBox;
            MenuItem menuItemUndo;
            MenuItem menuItemCut;
            MenuItem menuItemCopy;
            MenuItem menuItemPaste;
            MenuItem menuItemDelete;
            MenuItem menuItemSelAll;

            public GRichTextBoxContextMenu(GRichTextBox textBox)
            {
                this.textBox = textBox;
                this.Popup += contextMenu_Popup;
                // Items are added in display order with separators between groups; the Popup
                // handler reaches them through the fields, never by index, so reordering the items
                // needs no other change.
                menuItemUndo=this.MenuItems.Add(DORLAVIO.Localization.ML.GetText("EditMenu_Undo", GRichTextBox.EditMenu_Undo), MenuUndo_Click);
                this.MenuItems.Add("-");
                menuItemCut=this.MenuItems.Add(DORLAVIO.Localization.ML.GetText("EditMenu_Cut", GRichTextBox.EditMenu_Cut), MenuCut_Click);
                menuItemCopy = this.MenuItems.Add(DORLAVIO.Localization.ML.GetText("EditMenu_Copy", GRichTextBox.EditMenu_Copy), MenuCopy_Click);
                menuItemPaste = this.MenuItems.Add(DORLAVIO.Localization.ML.GetText("EditMenu_Paste", GRichTextBox.EditMenu_Paste), MenuPaste_Click);
                menuItemDelete = this.MenuItems.Add(DORLAVIO.Localization.ML.GetText("EditMenu_Delete", GRichTextBox.EditMenu_Delete), MenuDelete_Click);
                this.MenuItems.Add("-");
                menuItemSelAll = this.MenuItems.Add(DORLAVIO.Localization.ML.GetText("EditMenu_SelectAll", GRichTextBox.EditMenu_SelectAll), MenuSelectAll_Click);
            }
            private void contextMenu_Popup(object sender, EventArgs e)
            {
                // Cut and Delete need a selection and an editable box, Copy only a selection, Undo
                // an editable box with something to undo, and Paste the answer of IsCanPaste.
                // Select All is enabled while the selection is shorter than the text, so an empty
                // box or a box whose whole text is already selected disables it.
                int selectLen = textBox.SelectionLength;
                bool hasSelect = textBox.SelectionLength > 0;
                // Editable means enabled, in edit mode and not read-only, the same three
                // conditions the read-only property bit is computed from.
                bool isEnable = textBox.Enabled && textBox.EditMode && !textBox.ReadOnly;
                menuItemUndo.Enabled = isEnable && textBox.CanUndo;
                menuItemCut.Enabled = hasSelect && isEnable;
                menuItemCopy.Enabled = hasSelect;
                menuItemDelete.Enabled = hasSelect && isEnable;
                menuItemPaste.Enabled = textBox.IsCanPaste;
                menuItemSelAll.Enabled = selectLen < textBox.TextLength;
            }
            private void MenuUndo_Click(object sender, EventArgs e)
            {
                textBox.Undo();
            }

            private void MenuCut_Click(object sender, EventArgs e)
            {
                textBox.Cut();
            }
            private void MenuCopy_Click(object sender, EventArgs e)
            {
                textBox.Copy();
            }
            private void MenuPaste_Click(object sender, EventArgs e)
            {
                textBox.Paste();
            }
            private void MenuDelete_Click(object sender, EventArgs e)
            {
                // Delete clears the selection through ClearSelection, which sends the message
                // StreamIn labels WM_CLEAR, so the clipboard is left untouched.
                textBox.ClearSelection();
            }
            private void MenuSelectAll_Click(object sender, EventArgs e)
            {
                textBox.SelectAll();
            }
        }
        #endregion /class GRichTextBoxContextMenu

        /// <summary>
        /// Sets or clears every bit of flag at once; combined flags are allowed, as the constructor
        /// shows.
        /// </summary>
        private void SetRichState(RichTextBoxStates flag, bool value)
        {
            this.richStates = value ? richStates | flag : richStates & ~flag;
        }

        /// <summary>
        /// True only when every bit of flag is set, so a combined flag with one bit missing reads
        /// as false.
        /// </summary>
        private bool GetRichState(RichTextBoxStates flag)
        {
            return (richStates & flag) == flag;
        }

        #endregion /Constructor

        #region Dispose
        /// <summary>
        /// Disposing is set before anything else so OnPaintText and the resize notification in
        /// TxNotify skip their work during teardown. The service field is set to null before the
        /// service itself is disposed, so any call arriving through the SendMessage wrappers
        /// meanwhile returns zero instead of reaching released text services.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Disposing = true;
            skinHelper.Dispose();
            base.Dispose(disposing);
            if (disposing)
            {
                RichTextService rs = richServices;
                if (richServices != null)
                {
                    richServices = null;
                    rs.Dispose();
                }
            }
        }
        #endregion

        #region Events
        #region OnContentsResized
        /// <summary>
        /// Raised from TxNotify on a resize request. Handlers run first; then, for an auto-sized
        /// multi-line box, the requested text size plus border and padding from
        /// RichTextSizeToControlSize becomes the new size through BaseSize, which bypasses the
        /// height override in SetBoundsCore.
        /// </summary>
        protected virtual void OnContentsResized(ContentsResizedEventArgs e)
        {
            ContentsResizedEventHandler handler = (ContentsResizedEventHandler)Events[EventRequestResize];
            if (handler != null) 
                handler(this, e);

            if (AutoSize && Multiline)
            {
                Size rsz = this.RichTextSizeToControlSize(e.NewRectangle.Size);
                this.BaseSize = rsz;
            }
        }
        /// <summary>
        /// Entry point that RichTextService.TxNotify uses to hand a resize request to
        /// OnContentsResized.
        /// </summary>
        internal void InvokeRequestResize(ContentsResizedEventArgs e)
        {
            OnContentsResized(e);
        }
        #endregion

        /// <summary>
        /// The color is serialized only when one was set explicitly; the getter substitutes
        /// SystemColors.Control for an empty stored color, so that default is never written out.
        /// </summary>
        bool ShouldSerializeReadOnlyBackColor()
        {
            return !this.Properties.GetColor(PropReadOnlyBackColor).IsEmpty;
        }

        #region OnSkinChanged
        /// <summary>
        /// Drops cached skin data and repaints, so the next paint loads the states again.
        /// </summary>
        public virtual void OnSkinChanged()
        {
            skinHelper.ClearCache();
            this.Invalidate();
        }
        /// <summary>
        /// Runs when the skin helper reports a change: takes the render extension from the skin and
        /// makes text services re-read colors, which TxGetSysColor now draws from the skin through
        /// ForeColor and BackColor.
        /// </summary>
        private void SkinLoaded(object sender, EventArgs e)
        {
            this.RenderExtension = this.skinHelper.GetRenderExtension(0);
            NotifyFontChanged();
        }
        #endregion

        #region BeginUpdate/EndUpdate
        /// <summary>
        /// Only the outermost call, made while layout was not yet suspended, saves the current
        /// event mask and sets it to zero; nested calls leave the saved mask alone. Each
        /// BeginUpdate needs a matching EndUpdate.
        /// </summary>
        public virtual void BeginUpdate()
        {
            bool suspended = LayoutSuspended;
            SuspendLayout();
            if (!suspended)
            {
                // EM_SETEVENTMASK returns the previous mask
                oldEventMask = (int)SendMessage(1093, 0, 0);
            }
        }

        /// <summary>
        /// Restores the saved mask only once ResumeLayout has brought the suspension back to none,
        /// that is on the outermost EndUpdate. Example: Begin, Begin, End, End saves the mask on
        /// the first call and restores it on the fourth.
        /// </summary>
        public virtual void EndUpdate()
        {
            ResumeLayout();
            if (!LayoutSuspended)
            {
                SendMessage(1093, 0, oldEventMask);
            }
        }
        #endregion

        #region Sizing
        /// <summary>
        /// Setting it calls base.SetBoundsCore directly, skipping this class's override, so a size
        /// taken from a resize request is applied as given instead of being measured again by
        /// CalcControlSize.
        /// </summary>
        internal Size BaseSize
        {
            get
            {
                return Size;
            }
            set
            {
                base.SetBoundsCore(Left, Top, value.Width, value.Height, BoundsSpecified.Size);
            }
        }

        /// <summary>
        /// For an auto-sized multi-line box any size change keeps the given width and replaces the
        /// height with the content height measured at that width; every other case passes the
        /// bounds through unchanged.
        /// </summary>
        protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
        {
            if (AutoSize && (specified & BoundsSpecified.Size) != 0 && Multiline)
            {
                height = CalcControlSize(new Size(width, 0)).Height;
            }
            base.SetBoundsCore(x, y, width, height, specified);
        }

        /// <summary>
        /// Removes border and padding from the proposed size, measures the text in what is left,
        /// then adds border and padding back. Wrapping follows Multiline, not WordWrap, so a
        /// multi-line box is measured wrapped even with WordWrap off.
        /// </summary>
        public Size CalcControlSize(Size proposedSize)
        {
            proposedSize = RichTextSizeFromControlSize(proposedSize);
            Size textSize;
            bool wordWrap = Multiline;
            if (richServices == null)
            {
                // Used once the service is gone, for example after Dispose: the size of a single
                // digit 0 in the current font, roughly one text line.
                textSize = GDITextRenderer.MeasureText("0", Font, proposedSize, ActualTextRenderingHint);
            }
            else
            {
                textSize = richServices.CalcTextSize(proposedSize, wordWrap);
            }
            textSize = RichTextSizeToControlSize(textSize);
            return textSize;
        }

        /// <summary>
        /// Returns the size text services last cached; nothing is measured, and it needs live
        /// services.
        /// </summary>
        public Size GetCachedTextSize()
        {
            int width, height;
            richServices.TextServices.TxGetCachedSize(out width, out height);
            return new Size(width, height);
        }

        /// <summary>
        /// Each dimension is reduced only when it is positive and below int.MaxValue, so 0 and
        /// int.MaxValue pass through as no constraint. Example: width 100, a 1-pixel BorderSize,
        /// Fixed3D and 4 pixels of horizontal padding give 100 - 2 - 2 - 4 = 92; results below zero
        /// become 0.
        /// </summary>
        public Size RichTextSizeFromControlSize(Size controlSize)
        {
            Size sz = controlSize;
            if (!sz.IsEmpty)
            {
                if (sz.Width > 0 && sz.Width < int.MaxValue)
                {
                    sz.Width -= BorderSize.Width * 2;
                    switch (BorderStyle)
                    {
                        case BorderStyle.Fixed3D:
                            sz.Width -= 2;
                            break;
                        case BorderStyle.FixedSingle:
                            sz.Width -= 4;
                            break;
                    }
                    sz.Width -= Padding.Horizontal;
                    sz.Width = Math.Max(0, sz.Width);
                }
                if (sz.Height > 0 && sz.Height < int.MaxValue)
                {
                    sz.Height -= BorderSize.Height * 2;
                    switch (BorderStyle)
                    {
                        case BorderStyle.Fixed3D:
                            sz.Height -= 2;
                            break;
                        case BorderStyle.FixedSingle:
                            sz.Height -= 4;
                            break;
                    }
                    sz.Height -= Padding.Vertical;
                    sz.Height = Math.Max(0, sz.Height);
                }
            }
            return sz;
        }

        /// <summary>
        /// Adds the same border, border-style and padding amounts that RichTextSizeFromControlSize
        /// removes, to both dimensions whatever their value. Example: text 92 wide with a 1-pixel
        /// BorderSize, Fixed3D and 4 pixels of horizontal padding gives 92 + 2 + 2 + 4 = 100.
        /// </summary>
        public Size RichTextSizeToControlSize(Size textSize)
        {
            Size sz = textSize;
            Size border = BorderSize;
            sz.Width += border.Width * 2;
            sz.Height += border.Height * 2;
            switch (BorderStyle)
            {
                case BorderStyle.Fixed3D:
                    sz.Width += 2;
                    sz.Height += 2;
                    break;
                case BorderStyle.FixedSingle:
                    sz.Width += 4;
                    sz.Height += 4;
                    break;
            }
            sz.Width += Padding.Horizontal;
            sz.Height += Padding.Vertical;
            return sz;
        }
        #endregion

        #region Selection and editing
        /// <summary>
        /// A negative start throws. A start past the end is moved to the end and the length becomes
        /// min(0, start + length - textLen), so only a backwards selection from the end can remain.
        /// Example: with 10 characters, Select(15, 3) becomes (10, 0) and Select(15, -8) becomes
        /// (10, -3), selecting characters 7 to 10.
        /// </summary>
        public void Select(int start, int length)
        {
            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start");
            }
            int textLen = TextLength;
            if (start > textLen)
            {
                // The sum is taken in long so that a large start plus a large length cannot
                // overflow before the clamp to int.MinValue below.
                long longLength = Math.Min(0L, (long)length + (long)start - textLen);
                if (longLength < int.MinValue)
                {
                    length = int.MinValue;
                }
                else
                {
                    length = (int)longLength;
                }
                start = textLen;
            }
            SelectInternal(start, length, textLen);
        }

        /// <summary>
        /// Sends start and end positions with end = start + length; a negative length puts the end
        /// before the start, which text services accept as a backwards selection.
        /// </summary>
        internal virtual void SelectInternal(int start, int length, int textLen)
        {
            if (richServices != null)
            {
                // EM_SETSEL
                richServices.SendMessage(177, start, start + length);
            }
        }

        /// <summary>
        /// Replaces the selection with text, null counting as empty. The length limit is set to 0
        /// before the replace and back to maxLength after it. With clearUndo the replace is sent as
        /// not undoable, the modified flag is cleared and the undo buffer emptied; without it the
        /// replace is sent with -1 and stays undoable.
        /// </summary>
        internal virtual void SetSelectedTextInternal(string text, bool clearUndo)
        {
            if (text == null)
            {
                text = "";
            }
            // EM_LIMITTEXT
            SendMessage(197, 0, 0);
            if (clearUndo)
            {
                // EM_REPLACESEL, EM_SETMODIFY
                SendMessage(194, 0, text);
                SendMessage(185, 0, 0);
                ClearUndo();
            }
            else
            {
                SendMessage(194, -1, text);
            }
            SendMessage(197, maxLength, 0);
        }

        /// <summary>
        /// Start 0 with end -1 selects the whole text.
        /// </summary>
        public void SelectAll()
        {
            SetSelection(0, -1);
        }

        /// <summary>
        /// Start -1 removes the selection without moving the caret.
        /// </summary>
        public void DeselectAll()
        {
            SetSelection(-1, 0);
        }

        /// <summary>
        /// Positions are forwarded unchanged, so the -1 values used by SelectAll and DeselectAll
        /// keep their meaning.
        /// </summary>
        public void SetSelection(int charStart, int charEnd)
        {
            if (richServices != null)
            {
                richServices.SendMessage(177, charStart, charEnd);
            }
        }

        /// <summary>
        /// After the base selection, a drop-down host that cannot be activated by the mouse and
        /// does not have focus is made the active window explicitly.
        /// </summary>
        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);
            GDropDownForm host = TopContainer as GDropDownForm;
            if (host != null && !host.CanMouseActivate && !host.Focused)
            {
                Win32NativeMethods.SetActiveWindow(new HandleRef(this, host.Handle));
            }
        }

        /// <summary>
        /// An empty selection at pos, which places the caret there.
        /// </summary>
        public void MoveCaretToPos(int pos)
        {
            SetSelection(pos, pos);
        }

        /// <summary>
        /// Clears through the Text setter, so the caret move and the reset of the modified flag
        /// happen as for any other text change.
        /// </summary>
        public void Clear()
        {
            Text = null;
        }

        /// <summary>
        /// Undo, Redo, ClearSelection, ClearUndo, Copy, Cut and Paste each send one message
        /// straight to richServices, so each needs a control that has not been disposed.
        /// </summary>
        public void Undo()
        {
            richServices.SendMessage(199, 0, 0);
        }

        public void Redo()
        {
            richServices.SendMessage(1108, 0, 0);
        }

        public void ClearSelection()
        {
            richServices.SendMessage(771, 0, 0);
        }

        public void ClearUndo()
        {
            richServices.SendMessage(205, 0, 0);
        }

        public void Copy()
        {
            richServices.SendMessage(769, 0, 0);
        }

        public void Cut()
        {
            richServices.SendMessage(768, 0, 0);
        }

        public void Paste()
        {
            richServices.SendMessage(770, 0, 0);
        }

        /// <summary>
        /// A nonzero reply for the clipboard format id means that format can be pasted; IsCanPaste
        /// sends the same message with format 0 and also requires an editable box.
        /// </summary>
        public bool CanPaste(DataFormats.Format clipFormat)
        {
            bool r = false;
            r = (int)richServices.SendMessage(1074, clipFormat.Id, 0) != 0;
            return r;
        }

        /// <summary>
        /// Reads the selection's start and end through pointers to two locals, pinning start
        /// because it is an out parameter, and clamps both at 0 so the length is end - start.
        /// Example: start 4 and end 9 give length 5.
        /// </summary>
        internal unsafe void GetSelectionStartAndLength(out int start, out int length)
        {
            int end = 0;
            start = 0;
            fixed (int* pStart = &start)
            {
                // EM_GETSEL
                richServices.SendMessage(176, (IntPtr)pStart, (IntPtr)(&end));
            }
            start = Math.Max(0, start);
            end = Math.Max(0, end);
            length = end - start;
        }

        /// <summary>
        /// Position after the last character, the same value as TextLength.
        /// </summary>
        internal int GetEndPosition()
        {
            return TextLength;
        }

        /// <summary>
        /// Moves to the end and replaces the empty selection there through SelectedText, which also
        /// clears the undo buffer. The earlier selection is read first and put back only when the
        /// control has zero width or height. Empty text does nothing.
        /// </summary>
        public void AppendText(string text)
        {
            if (text.Length > 0)
            {
                int selStart, selLength;
                GetSelectionStartAndLength(out selStart, out selLength);
                try
                {
                    int endPos = GetEndPosition();
                    // Start endPos with length endPos asks for an end of 2 * endPos, which lies
                    // past the text and is clamped by text services, so the selection collapses at
                    // the end.
                    SelectInternal(endPos, endPos, endPos);
                    SelectedText = text;
                }
                finally
                {
                    if (Width == 0 || Height == 0)
                    {
                        Select(selStart, selLength);
                    }
                }
            }
        }
        #endregion

        #region HyperLinks
        public void AddHyperLink2(string text, string hyperlink)
        {
            string rtfText = TextToRtf(text);
            string rtfLink = TextToRtf(hyperlink);
            string rtf = string.Format("{{\\urtf{{\\field{{\\*\\fldinst{{HYPERLINK \"{1}\"}}}}{{\\fldrslt{{\\cf2 {0}}}}}}}", rtfText, rtfLink);
            SelectedRtf = rtf;
        }

        public void AddHyperLink(string text, string hyperlink)
        {
            // Turns URL detection off, then inserts the text followed by the link in angle
            // brackets formatted hidden (\v ... \v0), selects text, brackets and link together and
            // gives that run the link effect. Escaped characters count once in the document, so
            // the lengths are those of the plain strings. Example: text Docs and link a/b select 4
            // + 3 + 2 = 9 characters from the old selection start.
            DetectUrls = false;
            int start = SelectionStart;
            string rtfText = TextToRtf(text);
            string rtfLink = TextToRtf(hyperlink);
            string rtf = string.Format("{{\\urtf {0}\\v<{1}>\\v0}} ", rtfText, rtfLink);
            SelectedRtf = rtf;
            Select(start, text.Length + hyperlink.Length + 2);
            SelectionLink = true;
        }

        public void AppendHyperLink(string text, string hyperlink)
        {
            // Collapses the selection at the end of the text and inserts the link there through
            // AddHyperLink.
            int textLen = TextLength;
            Select(textLen, 0);
            AddHyperLink(text, hyperlink);
        }

        public string TextToRtf(string value)
        {
            StringBuilder sb = new StringBuilder(value.Length);
            foreach (char ch in value)
            {
                switch (ch)
                {
                    case '\\':
                        sb.Append("\\\\");
                        continue;
                    case '{':
                        sb.Append("\\{");
                        continue;
                    case '}':
                        sb.Append("\\}");
                        continue;
                }
                if (ch > 127)
                {
                    sb.AppendFormat("\\u{0}?", (int)ch);
                }
                else
                {
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }

        internal virtual void SetSelectedRtfInternal(string text, bool clearUndo)
        {
            // Same sequence as SetSelectedTextInternal, but the string is copied into task memory
            // with StringToCoTaskMemAuto and freed after the synchronous sends, and the messages
            // go straight to richServices.
            IntPtr pText = Marshal.StringToCoTaskMemAuto(text);
            richServices.SendMessage(197, 0, 0);
            if (clearUndo)
            {
                richServices.SendMessage(194, 0, pText);
                richServices.SendMessage(185, 0, 0);
                ClearUndo();
            }
            else
            {
                richServices.SendMessage(194, -1, pText);
            }
            Marshal.FreeCoTaskMem(pText);
            richServices.SendMessage(197, maxLength, 0);
        }
        #endregion

        #region Painting
        /// <summary>
        /// Left empty: scroll bar ranges and positions come from text services through
        /// TxSetScrollRange and TxSetScrollPos, not from the base class's own synchronization.
        /// </summary>
        protected override void SyncScrollBars(bool autoScroll)
        {
        }

        /// <summary>
        /// No caret is created unless the box is in edit mode and enabled; text services then get
        /// false back.
        /// </summary>
        public override bool CreateCaret(IntPtr hbmp, Size caretSize)
        {
            return EditMode && Enabled && base.CreateCaret(hbmp, caretSize);
        }

        /// <summary>
        /// Forces the caret hidden when the box is not in edit mode or disabled, whatever text
        /// services ask for.
        /// </summary>
        public override bool ShowCaret(bool fShow)
        {
            return base.ShowCaret(fShow && EditMode && Enabled);
        }

        /// <summary>
        /// With a valid skin and a Fixed3D border the background covers everything inside
        /// BorderSize on each side; other cases use the base rectangle.
        /// </summary>
        protected override Rectangle GetBackgroundContentRectangle(IDeviceContext dc)
        {
            if (BorderStyle == BorderStyle.Fixed3D && skinHelper.IsSkinValid)
            {
                Size border = BorderSize;
                Rectangle rc = new Rectangle(border.Width, border.Height, Width - border.Width * 2, Height - border.Height * 2);
                return rc;
            }
            return base.GetBackgroundContentRectangle(dc);
        }

        /// <summary>
        /// Nothing is drawn without ShowBorder. Otherwise a skin state for the current enabled, hot
        /// and focused combination wins; without one, visual styles draw a combo-box style border
        /// for Fixed3D, and the base border is the last choice.
        /// </summary>
        protected override void OnPaintBorder(SkinPaintEventArgs e)
        {
            if (ShowBorder)
            {
                Rectangle rc = new Rectangle(0, 0, Width, Height);
                SkinItemState state = skinHelper.LoadSkinState(Enabled, Hot, Focused);
                if (state != null)
                {
                    state.Draw(e.WinGraphics, rc);
                    return;
                }
                if (Application.RenderWithVisualStyles && BorderStyle == BorderStyle.Fixed3D)
                {
                    DrawComboBoxBorder(e, rc);
                    return;
                }
                base.OnPaintBorder(e);
            }
        }

        /// <summary>
        /// Without a border no background is painted, which matches TxGetBackStyle reporting a
        /// transparent background in that case.
        /// </summary>
        protected override void OnPaintBackground(SkinPaintEventArgs e)
        {
            if (ShowBorder)
            {
                base.OnPaintBackground(e);
            }
        }

        /// <summary>
        /// Text services draw first. The placeholder is then drawn over an empty box. FocusHide
        /// shows it only when unfocused, TypeHide shows it until text exists, and other styles
        /// never show it. Where GDI gives no device contexts, other text is drawn with GDI+.
        /// </summary>
        protected virtual void OnPaintText(SkinPaintEventArgs e)
        {
            // Drawing needs live text services and a non-empty client area; a disposing box paints
            // no text.
            if (!Disposing && !IsDisposed && richServices != null && richServices.TextServices != null)
            {
                if (ClientSize.Width > 0 && ClientSize.Height > 0)
                {
                    DeviceContext dc = e.DC;
                    Rectangle rc = TextRectangle;
                    Win32NativeMethods.COMRECT rect = new Win32NativeMethods.COMRECT(rc);
                    try
                    {
                        // Text services draw into the paint DC within the text rectangle; an
                        // exception is only traced, so the placeholder or fallback drawing below
                        // still runs.
                        richServices.TextServices.TxDraw(1, 0, IntPtr.Zero, IntPtr.Zero, dc.Hdc, IntPtr.Zero,
                            rect, null, null, null, 0, 0);
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(ex.Message);
                    }
                    if (IsEmpty)
                    {
                        bool showPlaceHolder = false;
                        // Any style other than FocusHide and TypeHide keeps showPlaceHolder false.
                        switch (this.PlaceHolderStyle)
                        {
                            case PlaceHolderStyle.FocusHide:
                                showPlaceHolder = !Focused;
                                break;
                            case PlaceHolderStyle.TypeHide:
                                showPlaceHolder = true;
                                break;
                        }
                        if (showPlaceHolder)
                        {
                            string placeHolder = PlaceHolderText;
                            if (!string.IsNullOrEmpty(placeHolder))
                            {
                                if (BorderStyle != BorderStyle.None)
                                {
                                    // Two pixels of inset on each side when a border is drawn, the
                                    // same inset the fallback branch uses.
                                    rc.Inflate(-2, 0);
                                }
                                TextFormatFlags flags = TextFormatFlags.EndEllipsis | GetTextFormatFlags();
                                GDITextRenderer.DrawText(e.WinGraphics, placeHolder, Font, rc, PlaceHolderTextColor, flags);
                            }
                        }
                    }
                    else if (DeviceContext.GdiGivesNoDC && dc.Graphics != null)
                    {
                        // Where GDI gives no device contexts the text services draw nothing, so the
                        // text (or a password box's password characters) is drawn with GDI+, where
                        // the placeholder would be.
                        if (BorderStyle != BorderStyle.None)
                        {
                            rc.Inflate(-2, 0);
                        }
                        // Carriage returns become line feeds before GDI+ draws the text; the
                        // password form repeats PasswordChar once per character.
                        string text = PasswordChar != '\0' ? new string(PasswordChar, TextLength) : Text.Replace('\r', '\n');
                        GPTextRenderer.DrawText(dc.Graphics, text, Font, rc, ForeColor, GetTextFormatFlags());
                    }
                    e.NeedFixAlpha = true;
                }
            }
        }

        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            OnPaintText(e);
        }

        /// <summary>
        /// The flags the text is drawn with: the alignment, word breaks in a multi-line box that
        /// wraps, one line otherwise.
        /// </summary>
        private TextFormatFlags GetTextFormatFlags()
        {
            // Left alignment adds no flag because it is the default; TextBoxControl and NoPadding
            // are always on.
            TextFormatFlags flags = TextFormatFlags.TextBoxControl | TextFormatFlags.NoPadding;
            switch (TextAlign)
            {
                case HorizontalAlignment.Center:
                    flags |= TextFormatFlags.HorizontalCenter;
                    break;
                case HorizontalAlignment.Right:
                    flags |= TextFormatFlags.Right;
                    break;
            }
            if (Multiline)
            {
                if (WordWrap)
                {
                    flags |= TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
                }
            }
            else
            {
                flags |= TextFormatFlags.SingleLine;
            }
            return flags;
        }
        #endregion

        #region OnCreateControl
        protected override void OnCreateControl()
        {
            // Activates text services in place on the text rectangle in top-container coordinates,
            // then re-sends what the service constructor sent (the event mask and message 1226
            // with 9 and 9) along with URL detection, zoom and language options, before base
            // raises the creation events.
            Win32NativeMethods.RECT rect = new Win32NativeMethods.RECT(RectToTopContainer(TextRectangle));
            richServices.TextServices.OnTxInPlaceActivate(ref rect);
            SendMessage(1093, 0, richServices.EventMask);
            SendMessage(1226, 9, 9);
            SendMessage(1115, DetectUrls ? 1 : 0, 0);
            UpdateZoom();
            // Assigning the stored options sends them only if the created control reports
            // different ones, since the setter compares against the getter.
            LanguageOption = languageOption;
            base.OnCreateControl();
        }
        #endregion

        #region OnAutoSizeChanged
        protected override void OnAutoSizeChanged(EventArgs e)
        {
            // An auto-sized single-line box gets a fixed height; the event mask is refreshed
            // because auto-size together with Multiline decides whether resize requests are
            // wanted.
            base.OnAutoSizeChanged(e);
            this.SetStyle(ControlStyles.FixedHeight, AutoSize && !Multiline);
            if (richServices != null)
                richServices.UpdateEventMask();
        }
        #endregion

        private void NotifyFontChanged()
        {
            // Sends the system-color change named in the comment, which makes text services
            // re-read colors through TxGetSysColor, where they come from this control's ForeColor
            // and BackColor.
            if (richServices != null)
            {
                // WM_SYSCOLORCHANGE
                richServices.SendMessage(21, 0, 0);
            }
        }

        protected override void OnForeColorChanged(EventArgs e)
        {
            // Fore color changes reach text services only through this color refresh, since the
            // default character format keeps an automatic color.
            base.OnForeColorChanged(e);
            NotifyFontChanged();
        }

        #region OnFontChanged
        protected override void OnFontChanged(EventArgs e)
        {
            // Text services recompute average character size and rebuild the default character
            // format; the IME composition font follows while focused; in plain-text mode existing
            // text is sent again through UpdateText; AdjustSize then refits an auto-sized box.
            base.OnFontChanged(e);
            richServices.FontChanged();
            if (this.Focused)
                SetImeCompositionFont(this.Font);
            if (!this.RichTextMode && !string.IsNullOrEmpty(base.Text))
                UpdateText(base.Text);
            this.AdjustSize();
        }
        #endregion

        #region OnTextChanged
        protected override void OnTextChanged(EventArgs e)
        {
            // With NumberOnly every non-digit is removed. If that changes the text, the filtered
            // text is assigned through Text and this call returns without raising TextChanged for
            // the unfiltered text. Example: 12a3 becomes 123. Text already made only of digits,
            // including empty text, raises the event normally.
            if (NumberOnly) {
                string text = this.Text;
                StringBuilder sb = new StringBuilder();
                foreach (char ch in text)
                {
                    if (IsNumberChar(ch))
                    {
                        sb.Append(ch);
                    }
                }

                string numText = sb.ToString();
                if (numText != text)
                {
                    this.Text = numText;
                    return;
                }
            }
            base.OnTextChanged(e);
        }
        #endregion

        #region OnZoomChanged
        protected virtual void OnZoomChanged(EventArgs e)
        {
            // Handlers run before the new zoom is sent to text services.
            EventHandler handler = (EventHandler)Events[EventZoom];
            if (handler != null)
                handler(this, e);
            UpdateZoom();
        }
        #endregion

        #region OnClientSizeChanged
        protected override void OnClientSizeChanged(EventArgs e)
        {
            // Tells text services through Notify that host properties changed, before the base
            // class reacts to the new client size.
            if (richServices != null)
                richServices.Notify(0x110000);
            base.OnClientSizeChanged(e);
        }
        #endregion

        protected override void OnLocationChanged(EventArgs e)
        {
            // Only forwards to the base class; text services are notified on parent location
            // changes instead.
            base.OnLocationChanged(e);
        }

        #region OnParentLocationChanged
        protected override void OnParentLocationChanged(EventArgs e)
        {
            // Sends the same notification bits as border-style and padding changes.
            richServices.Notify(0x100000);
            base.OnParentLocationChanged(e);
        }
        #endregion

        protected override void OnVisibleChanged(EventArgs e)
        {
            // Showing or hiding drops the focus state held by text services, sending a kill-focus
            // if one was set.
            this.FocusEntered = false;
            base.OnVisibleChanged(e);
        }

        #region OnBackColorChanged
        protected override void OnBackColorChanged(EventArgs e)
        {
            // Notifies text services before base handling; ShowBorder calls this too, because
            // TxGetBackStyle depends on ShowBorder.
            richServices.Notify(0x4000);
            base.OnBackColorChanged(e);
        }
        #endregion

        #region OnWordWrapChanged
        protected virtual void OnWordWrapChanged(EventArgs e)
        {
            // Mirrors WordWrap into property bit 0x400, which is part of the service's starting
            // bits, before handlers run and the size is refitted.
            UpdateTxtBitState(0x400, WordWrap);
            EventHandler handler = (EventHandler)Events[EventWordWrap];
            if (handler != null)
                handler(this, e);
            AdjustSize();
        }
        #endregion

        #region OnMultilineChanged
        protected virtual void OnMultilineChanged(EventArgs e)
        {
            // Same fixed-height rule as OnAutoSizeChanged. The property bit and the event mask
            // follow Multiline before handlers run, and the size is refitted last.
            this.SetStyle(ControlStyles.FixedHeight, AutoSize && !Multiline);
            UpdateTxtBitState(0x2, Multiline);
            if (richServices != null)
                richServices.UpdateEventMask();
            EventHandler handler = (EventHandler)Events[EventMultiline];
            if (handler != null)
                handler(this, e);
            AdjustSize();
        }
        #endregion

        #region OnRichTextModeChanged
        protected virtual void OnRichTextModeChanged(EventArgs e)
        {
            // Mirrors RichTextMode into property bit 0x1, also part of the starting bits, then
            // raises the event and refits the size.
            UpdateTxtBitState(0x1, RichTextMode);
            EventHandler handler = (EventHandler)Events[EventRichTextMode];
            if (handler != null)
                handler(this, e);
            AdjustSize();
        }
        #endregion

        #region OnTextAlignChanged
        protected virtual void OnTextAlignChanged(EventArgs e)
        {
            // Writes the alignment into the paragraph format the service returns from
            // TxGetParaFormat: 1 for left, 3 for center, 2 for right. The notification after it
            // lets text services pick up the change.
            switch (textAlign)
            {
                case HorizontalAlignment.Left:
                    richServices.paraFormat.wAlignment = 1;
                    break;
                case HorizontalAlignment.Center:
                    richServices.paraFormat.wAlignment = 3;
                    break;
                case HorizontalAlignment.Right:
                    richServices.paraFormat.wAlignment = 2;
                    break;
            }
            richServices.Notify(262144);
            EventHandler handler = (EventHandler)Events[EventTextAlign];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Caret visibility and property bit 0x4 depend on Enabled, EditMode and ReadOnly
            // together, so this handler, OnEditModeChanged and OnReadOnlyChanged each recompute
            // them from all three. Example: EditMode on, ReadOnly off and disabled set the bit.
            bool enable = this.Enabled;
            this.ShowCaret(this.Focused && this.EditMode && enable);
            UpdateTxtBitState(0x4, ReadOnly || !EditMode || !enable);
            base.OnEnabledChanged(e);
        }

        #region OnEditModeChanged
        protected virtual void OnEditModeChanged(EventArgs e)
        {
            // Same caret and bit update as OnEnabledChanged; CanEnableIme depends on EditMode, and
            // VerifyImeRestrictedModeChanged runs after the handlers.
            bool enable = this.Enabled;
            this.ShowCaret(this.Focused && this.EditMode && enable);
            UpdateTxtBitState(0x4, ReadOnly || !EditMode || !enable);
            EventHandler handler = (EventHandler)Events[EventEditMode];
            if (handler != null)
                handler(this, e);
            VerifyImeRestrictedModeChanged();
        }
        #endregion

        #region OnReadOnlyChanged
        protected virtual void OnReadOnlyChanged(EventArgs e)
        {
            // Repaints because BackColor returns ReadOnlyBackColor while ReadOnly is set, then
            // updates the same combined bit and IME state as the other two handlers.
            if (!this.ReadOnlyBackColor.IsEmpty)
                this.Invalidate();
            UpdateTxtBitState(0x4, ReadOnly || !EditMode || !Enabled);
            EventHandler handler = (EventHandler)Events[EventReadOnly];
            if (handler != null)
                handler(this, e);
            VerifyImeRestrictedModeChanged();
        }
        #endregion

        #region OnGotFocus
        protected override void OnGotFocus(EventArgs e)
        {
            // In design mode focus is never forwarded to text services.
            if (!this.DesignMode)
                this.FocusEntered = true;
            base.OnGotFocus(e);
        }
        #endregion

        #region OnLostFocus
        protected override void OnLostFocus(EventArgs e)
        {
            // Losing focus always sends a kill-focus to text services if one is pending.
            this.FocusEntered = false;
            base.OnLostFocus(e);
        }
        #endregion

        #region OnBorderStyleChanged
        protected override void OnBorderStyleChanged(EventArgs e)
        {
            // Border style changes RichClientRectangle and so TextRectangle, so the size is
            // refitted and text services are notified.
            this.AdjustSize();
            if (richServices != null)
                richServices.Notify(0x100000);
            base.OnBorderStyleChanged(e);
        }
        #endregion

        #region OnPaddingChanged
        protected override void OnPaddingChanged(EventArgs e)
        {
            // Padding also shifts TextRectangle, handled exactly like a border-style change.
            this.AdjustSize();
            if (richServices != null)
                richServices.Notify(0x100000);
            base.OnPaddingChanged(e);
        }
        #endregion

        /// <summary>
        /// Left empty so the base class moves nothing; the content is scrolled by text services
        /// through OnScroll and TxScrollWindowEx.
        /// </summary>
        protected override void ScrollControls(int dx, int dy)
        {
        }

        #region OnScroll
        protected override void OnScroll(ScrollEventArgs se)
        {
            // Turns a scroll bar event into a horizontal or vertical scroll message to text
            // services. Thumb events pack the event type in the low word and the new position in
            // the high word; other types send only the type. Example: ThumbTrack to 120 sends 5 in
            // the low word and 120 in the high word. The box repaints afterwards.
            int msg;
            int lParam = 0;

            if (se.ScrollOrientation == ScrollOrientation.HorizontalScroll)
            {
                msg = 0x0114; // WM_HSCROLL
            }
            else
            {
                msg = 0x0115; // WM_VSCROLL
            }

            int wParam;
            switch (se.Type)
            {
                case ScrollEventType.ThumbPosition:
                case ScrollEventType.ThumbTrack:
                    wParam = (int)Win32NativeMethods.Util.MAKELPARAM((int)se.Type, se.NewValue);
                    break;
                default:
                    wParam = (int)se.Type;
                    break;
            }

            richServices.SendMessage(msg, wParam, lParam);
            base.OnScroll(se);
            this.Invalidate();
        }
        #endregion

        #region OnKeyDownHandler
        protected override void OnKeyDownHandler(KeyEventArgs e)
        {
            // With AutoHyperLinkSelection in rich text mode, Right and Delete probe the character
            // after the selection and Left and Back the one before it; Up and other keys probe
            // nothing. The probe fakes a mouse move over that character, and EnLinkMsgHandler
            // selects a link found there.
            if (!e.Handled)
            {
                // checks if we should select a hyperlink
                if (this.AutoHyperLinkSelection && this.RichTextMode)
                {
                    int index = -1;
                    int start = this.SelectionStart;
                    int length = this.SelectionLength;

                    switch (e.KeyData)
                    {
                        case Keys.Delete:
                        case Keys.Right:
                            index = start + length;
                            break;
                        case Keys.Back:
                        case Keys.Left:
                            // At the start of the text start - 1 is -1, so no probe happens.
                            index = start - 1;
                            break;
                        case Keys.Up:
                            break;
                    }
                    if (index >= 0)
                    {
                        Point pt = this.GetPositionFromCharIndex(index);
                        CheckHyperLinkSelection(pt);
                        // The key counts as handled only when the probe changed the selection, so
                        // an arrow key that lands on a link selects it instead of moving the
                        // caret.
                        e.Handled = (start != this.SelectionStart) || (length != this.SelectionLength);
                        switch (e.KeyData)
                        {
                            // let delete and backspace do their job
                            case Keys.Back:
                            case Keys.Delete:
                                // Back and Delete always continue, so they act on the link the
                                // probe may have selected.
                                e.Handled = false;
                                break;
                        }
                    }
                }

                // Home and End return here without reaching the base handler and without being
                // marked handled.
                switch (e.KeyCode)
                {
                    case Keys.Home:
                    case Keys.End:
                        return;
                }
            }
            if (!e.Handled)
            {
                base.OnKeyDownHandler(e);
            }
        }
        bool IsNumberChar(char ch)
        {
            // ASCII 0 to 9 only; other Unicode digits are rejected.
            return (ch >= '0' && ch <= '9');
        }
        /// <summary>
        /// Non-digit chars other than control chars are swallowed after base processing, so
        /// handlers attached to base still see them. Pasted text is filtered only by OnTextChanged.
        /// </summary>
        protected override void OnKeyPressHandler(KeyPressEventArgs e)
        {
            base.OnKeyPressHandler(e);
            if (this.NumberOnly)
            {
                // Control characters such as backspace keep working.
                if (!char.IsControl(e.KeyChar) && !IsNumberChar(e.KeyChar))
                {
                    e.Handled = true;
                    return;
                }
            }
        }
        #endregion

        private void CheckHyperLinkSelection(Point pt)
        {
            // Sends a mouse move at pt, a client point from GetPositionFromCharIndex, with
            // HyperLinkChecking set only during that synchronous send; a link notification it
            // causes sees the flag and selects the link.
            this.SetRichState(RichTextBoxStates.HyperLinkChecking, true);
            // WM_MOUSEMOVE
            SendMessage(512, 0, Win32NativeMethods.Util.MAKELONG(pt.X, pt.Y));
            this.SetRichState(RichTextBoxStates.HyperLinkChecking, false);
        }

        #region OnLinkDoubleClicked
        protected virtual void OnLinkDoubleClicked(LinkMouseEventArgs e)
        {
            // The link, setting, selection, protection and modified On methods below each look
            // their handler up by key and invoke it if present; an override that skips base
            // suppresses the event.
            LinkMouseEventHandler handler = (LinkMouseEventHandler)Events[EventLinkDoubleClicked];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnLinkClicked
        protected virtual void OnLinkClicked(LinkMouseEventArgs e)
        {
            LinkMouseEventHandler handler = (LinkMouseEventHandler)Events[EventLinkClicked];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnLinkMouseMove
        protected virtual void OnLinkMouseMove(LinkMouseEventArgs e)
        {
            LinkMouseEventHandler handler = (LinkMouseEventHandler)Events[EventLinkMouseMove];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnLinkMouseDown
        protected virtual void OnLinkMouseDown(LinkMouseEventArgs e)
        {
            LinkMouseEventHandler handler = (LinkMouseEventHandler)Events[EventLinkMouseDown];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnLinkMouseUp
        protected virtual void OnLinkMouseUp(LinkMouseEventArgs e)
        {
            LinkMouseEventHandler handler = (LinkMouseEventHandler)Events[EventLinkMouseUp];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnAcceptsTabChanged
        protected virtual void OnAcceptsTabChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventAcceptsTab];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnAcceptsReturnChanged
        protected virtual void OnAcceptsReturnChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventAcceptsReturn];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnSelectionChanged
        protected virtual void OnSelectionChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventSelection];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnProtected
        protected virtual void OnProtected(RichProtectedEventArgs e)
        {
            RichProtectedEventHandler handler = (RichProtectedEventHandler)Events[EventProtected];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnModifiedChanged
        protected virtual void OnModifiedChanged(EventArgs e)
        {
            EventHandler handler = (EventHandler)Events[EventModifiedChanged];
            if (handler != null)
                handler(this, e);
        }
        #endregion

        #region OnSetCursor
        protected override void OnSetCursor(GControlSetCursorEventArgs e)
        {
            // Inside the text rectangle of an editable, enabled box that uses its default cursor,
            // and while no context menu is open, text services choose the cursor (ending in
            // TxSetCursor) and the event is marked handled; elsewhere the base cursor logic runs.
            Point loc = e.Location;
            Rectangle rc = this.TextRectangle;
            if (this.EditMode && this.EnabledCore && this.Cursor == DefaultCursor 
                && rc.Contains(loc) && GControl.contextMenuControl==null)
            {
                Win32NativeMethods.RECT rect = new Win32NativeMethods.RECT(rc);
                IntPtr hrgn = IntPtr.Zero;

                TextServices.OnTxSetCursor(1
                                           , -1
                                           , IntPtr.Zero
                                           , IntPtr.Zero
                                           , hrgn
                                           , IntPtr.Zero
                                           , ref rect
                                           , loc.X, loc.Y);
                e.Handle = true;
            }
            else
                base.OnSetCursor(e);
        }
        #endregion

        private string CharRangeToString(CharRange c)
        {
            // Reads the characters from cpMin to cpMax through the document model.
            ITextRange range = TextDocument.Range(c.cpMin, c.cpMax);
            return range.Text;
        }

        #region EnLinkMsgHandler
        /// <summary>
        ///		Respond to EN_LINK events
        /// </summary>
        /// <param name="enlink">ENLINK structure</param>
        /// <returns>Return non-zero to indicate handled (supress default processing)</returns>
        private int EnLinkMsgHandler(ENLINK enlink)
        {
            // The result goes back to text services through TxNotify; only the synthetic move, the
            // double-click and the button-up set it.
            int Result = 0;
            
            switch (enlink.msg)
            {
                case 512: // WM_MOUSEMOVE
                    // A move faked by CheckHyperLinkSelection selects the whole link and reports
                    // handled.
                    if (AutoHyperLinkSelection && this.GetRichState(RichTextBoxStates.HyperLinkChecking))
                    {
                        Select(enlink.charrange.cpMin, enlink.charrange.Length);
                        Result = 1;
                    }
                    // LinkMouseMove carries the hovered link's text but the range kept from the
                    // last button-down, which is zero while no press is pending.
                    string mouseMoveLinkText = CharRangeToString(enlink.charrange);
                    if (!string.IsNullOrEmpty(mouseMoveLinkText))
                    {
                        CharacterRange charRange = new CharacterRange(
                           clickedLinkcp.cpMin, clickedLinkcp.Length);
                        LinkMouseEventArgs linkEventArg = new LinkMouseEventArgs(mouseMoveLinkText,charRange);
                        this.OnLinkMouseMove(linkEventArg);
                    }
                    break;
                case 513: // WM_LBUTTONDOWN
                    // The pressed range is remembered so the button-up can tell a click on the
                    // same link from a release elsewhere.
                    clickedLinkcp = enlink.charrange;
                    string downLinkText = CharRangeToString(enlink.charrange);
                    if (!string.IsNullOrEmpty(downLinkText))
                    {
                        if (AutoHyperLinkSelection)
                        {
                            this.Select(clickedLinkcp.cpMin, clickedLinkcp.Length);
                        }

                        CharacterRange charRange = new CharacterRange(
                            clickedLinkcp.cpMin, clickedLinkcp.Length);
                        LinkMouseEventArgs linkEventArg = new LinkMouseEventArgs(downLinkText, charRange);
                        this.OnLinkMouseDown(linkEventArg);
                    }
                    break;
                case 515: // WM_LBUTTONDBLCLK
                    string dbclickLinkText = CharRangeToString(enlink.charrange);
                    if (!string.IsNullOrEmpty(dbclickLinkText))
                    {
                        CharacterRange charRange = new CharacterRange(
                            enlink.charrange.cpMin, enlink.charrange.Length);
                        LinkMouseEventArgs linkEventArg = new LinkMouseEventArgs(
                            dbclickLinkText, charRange);
                        this.OnLinkDoubleClicked(linkEventArg);
                    }
                    // Double-clicks on a link are reported handled whether or not the link text
                    // was empty.
                    Result = 1;
                    break;
                // A release on the same range as the press raises LinkClicked and then LinkMouseUp
                // with the same arguments. A release elsewhere extends the selection over both the
                // current selection and the link; example: selection 5 to 8 and link 10 to 14 give
                // Select(5, 9). In both cases the pressed range is reset and handled is returned.
                case 514: // WM_LBUTTONUP
                    // check for left button up on same chr range as left
                    // button down
                    if (clickedLinkcp.cpMax == enlink.charrange.cpMax &&
                        clickedLinkcp.cpMin == enlink.charrange.cpMin )
                    {

                        string clickedLinkText = CharRangeToString(enlink.charrange);
                        if (!string.IsNullOrEmpty(clickedLinkText))
                        {
                            CharacterRange charRange = new CharacterRange(
                                clickedLinkcp.cpMin, clickedLinkcp.Length);
                            LinkMouseEventArgs linkEventArg = new LinkMouseEventArgs(
                                clickedLinkText, charRange);
                            this.OnLinkClicked(linkEventArg);
                            this.OnLinkMouseUp(linkEventArg);
                        }
                    }
                    else
                    {
                        int unionStart;
                        int unionEnd;
                        int len = 0;
                        unionEnd = this.SelectionStart + this.SelectionLength;
                        unionEnd = Math.Max(unionEnd, enlink.charrange.cpMax);
                        unionStart = Math.Min(this.SelectionStart, enlink.charrange.cpMin);
                        len = unionEnd - unionStart;
                        this.Select(unionStart, len);
                    }
                    clickedLinkcp.cpMax = 0;
                    clickedLinkcp.cpMin = 0;
                    Result = 1;
                    break;
            }
            
            return Result;
        }
        #endregion

        #region IsInputKey
        protected override bool IsInputKey(Keys keyData)
        {
            // Alt combinations go to base. Tab is an input key only in an editable, enabled,
            // multi-line box with AcceptsTab, and never with Ctrl; Return likewise with
            // AcceptsReturn. Escape is refused in a multi-line box and left to base in a
            // single-line one. PageUp, PageDown, Home and End are input keys whenever the box is
            // editable and enabled.
            if ((keyData & Keys.Alt) != Keys.Alt)
            {
                switch (keyData & Keys.KeyCode)
                {
                    case Keys.Tab:
                        if (this.EditMode && !this.ReadOnly
                            && this.EnabledCore && this.Multiline && this.AcceptsTab)
                        {
                            return ((keyData & Keys.Control) == 0);
                        }
                        else
                        {
                            return false;
                        }
                    case Keys.Return:
                        return this.EditMode && !this.ReadOnly
                            && this.EnabledCore && this.Multiline && this.AcceptsReturn
                            && !((keyData & Keys.Control) == Keys.Control);
                    case Keys.Escape:
                        if (!this.Multiline)
                        {
                            break;
                        }
                        return false;
                    case Keys.PageUp:
                    case Keys.PageDown:
                    case Keys.End:
                    case Keys.Home:
                        if (this.EditMode && this.EnabledCore)
                        {
                            return true;
                        }
                        break;
                }
            }
            return base.IsInputKey(keyData);
        }
        #endregion

        #region WmGetDlgCode
        private void WmGetDlgCode(ref Message m)
        {
            // DLGC_WANTARROWS | DLGC_HASSETSEL | DLGC_WANTCHARS
            m.Result = (IntPtr)0x89;
            if (this.AcceptsTab)
            {
                m.Result = (IntPtr)((int)m.Result | 0x2);
            }
            else
            {
                m.Result = (IntPtr)((int)m.Result & ~0x6);
            }
        }
        #endregion

        #region OnImeStartComposition
        protected override void OnImeStartComposition(EventArgs e)
        {
            // Composition uses the control font and starts at the current caret position.
            base.OnImeStartComposition(e);
            SetImeCompositionFont(this.Font);
            SetImeCompositionWindowPos(GetCaretPos(), false);
        }
        #endregion

        public void ScrollToCaret()
        {
            // A single-line box sends one message, 1073, and stops. Otherwise the view is first
            // scrolled to the last character; then, if the first visible line now lies below the
            // caret's line, the selection range is scrolled into view with option 32.
            if (richServices != null)
            {
                if (LineCount == 1)
                {
                    SendMessage(1073, 0, 0);
                    return;
                }
                int selectStart;
                int selectLen;

                GetSelectionStartAndLength(out selectStart, out selectLen);
                int caretLine = GetLineFromCharIndex(selectStart);
                int endPos = TextLength;
                richServices.TextDocument.Range(endPos - 1, endPos - 1).ScrollIntoView(0);
                // EM_GETFIRSTVISIBLELINE
                int firstLine = (int)richServices.SendMessage(206, 0, 0);

                if (firstLine > caretLine)
                {
                    ITextRange txtRange = richServices.TextDocument.Range(selectStart, selectStart + selectLen);
                    txtRange.ScrollIntoView(32);
                }
            }
        }

        #region SetCaretPos
        public override bool SetCaretPos(Point pt)
        {
            // In a centered, empty box a caret placed at the top left or right edge is moved to
            // the middle. Example: text rectangle at x 2 and 100 wide with a caret 1 wide gives x
            // = 2 + (100 - 1) / 2 = 51. The IME window follows the caret while focused.
            if (this.textAlign == HorizontalAlignment.Center)
            {
                Rectangle rc = this.TextRectangle;
                Size cs = this.GetCaretSize();
                if (pt.Y <= rc.Y
                    && (pt.X <= rc.X || pt.X >= rc.Right - cs.Width)
                    && TextLength == 0)
                {
                    pt.X = rc.X
                        + (rc.Width - cs.Width) / 2;
                }
            }
            bool r= base.SetCaretPos(pt);
            if (this.Focused)
                SetImeCompositionWindowPos(pt, false);
            return r;
        }
        #endregion

        #region DefWndProc
        protected override void DefWndProc(ref Message m)
        {
            // IME context messages go to base first and then to text services; composition
            // messages go to text services first and then base, after which a composition message
            // moves the IME window to the caret and reports handled. IME notifications stay with
            // base. All other messages reach base first and go to text services only when base
            // returned zero.
            switch (m.Msg)
            {
                case 0x0281: // WM_IME_SETCONTEXT
                    base.DefWndProc(ref m);
                    if (richServices != null)
                    {
                        m.Result = richServices.TxWindowProc(m.HWnd, m.Msg, m.WParam, m.LParam);
                    }
                    break;
                case 0x010D: // WM_IME_STARTCOMPOSITION
                case 0x010E: // WM_IME_ENDCOMPOSITION
                case 0x010F: // WM_IME_COMPOSITION

                    if (richServices != null)
                    {
                        m.Result = richServices.TxWindowProc(m.HWnd, m.Msg, m.WParam, m.LParam);    
                    }

                    base.DefWndProc(ref m);

                    if (m.Msg == 0x010F)
                    {
                        SetImeCompositionWindowPos(GetCaretPos(), false);
                        m.Result = (IntPtr)1;
                    }
                    break;
                case 0x0282: // WM_IME_NOTIFY
                    base.DefWndProc(ref m);
                    break;
                default:
                    // Capture is read before base runs, so the client-area test below uses the
                    // capture state at the time the message arrived.
                    bool fCapture = this.Capture;
                    base.DefWndProc(ref m);
                    if (m.Result == IntPtr.Zero)
                    {
                        switch (m.Msg)
                        {
                            // Mouse wheel messages are never forwarded, the dialog code is
                            // answered here without text services, and a left button-down clears
                            // any pending link press before text services see it.
                            case 0x020A: // WM_MOUSEWHEEL
                                // Let scrollable parent handle wheeled scrolling
                                return;
                            case 0x0087: // WM_GETDLGCODE
                                WmGetDlgCode(ref m);
                                m.Result = AcceptsTab
                                    ? (IntPtr)((int)m.Result | 0x2)
                                    : (IntPtr)((int)m.Result & ~0x2);
                                return;
                            case 0x0201: // WM_LBUTTONDOWN
                                this.clickedLinkcp.cpMin = 0;
                                this.clickedLinkcp.cpMax = 0;
                                break;
                        }

                        // Uncaptured mouse messages outside the client rectangle are not
                        // forwarded; Point(int) unpacks lParam into x from the low word and y from
                        // the high word.
                        bool InClientArea = true;

                        // If this was a mouse message, check to see if it occurred
                        // within our client area.  If it did, we need to pass it to
                        // the control.
                        if (!fCapture && m.Msg != 0x020A 
                            && m.Msg >= 0x0200 
                            && m.Msg <= 0x020A)
                        {
                            InClientArea = this.ClientRectangle.Contains(new Point((int)m.LParam));
                        }

                        if (InClientArea && richServices != null)
                        {
                            m.Result = richServices.TxWindowProc(m.HWnd, m.Msg, m.WParam, m.LParam);
                            // The two listed result codes become 1 and a result of 1 becomes 0;
                            // other results pass through.
                            switch ((int)m.Result)
                            {
                                case unchecked((int)0x8007000E):	//E_OUTOFMEMORY
                                case 0x00040201:
                                    m.Result = (IntPtr)1;
                                    break;
                                case 1:
                                    m.Result = IntPtr.Zero;
                                    break;

                            }
                            // While pressed, mouse moves report handled, and keyboard messages
                            // from 0x100 to 0x109 always do.
                            if (this.Pressed && m.Msg == 0x0200)
                                m.Result = (IntPtr)1;

                            if ((m.Msg >= 0x0100 && m.Msg <= 0x0109))
                                m.Result = (IntPtr)1;
                        }
                    }
                    break;
            }

        }
        #endregion

        #region UpdateZoom
        private void UpdateZoom()
        {
            // Zoom 1 sends 0 over 0; any other factor is sent as a fraction over 10000, truncated
            // by the cast. Example: 1.5 sends 15000 over 10000, 0.25 sends 2500 over 10000.
            if (zoomFactor == 1)
            {
                richServices.SendMessage(1249, 0, 0);
            }
            else
            {
                // convert zoom to numerator and denominator, base 10000
                int numerator = (int)(zoomFactor * 10000);
                richServices.SendMessage(1249, numerator, 10000);
            }
        }
        #endregion

        #region AdjustSize
        public override void AdjustSize()
        {
            // Acts only for an auto-sized box with a top container: multi-line boxes keep their
            // width and take the preferred height at that width, single-line boxes use the base
            // sizing.
            if (this.AutoSize && TopContainer != null)
            {
                if (Multiline)
                {
                    Size preferredSize = GetPreferredSize(new Size(Width, 0));
                    Height = preferredSize.Height;
                }
                else
                    base.AdjustSize();
            }
        }
        #endregion

        #region UpdateTxtBitState
        private void UpdateTxtBitState(int txtBit, bool value)
        {
            // Sets or clears one bit in the service's property bits; the PropertyBits setter masks
            // the value and tells text services which bits changed.
            if (value)
            {
                this.richServices.PropertyBits |= txtBit;
            }
            else
            {
                this.richServices.PropertyBits &= ~txtBit;
            }
        }
        #endregion

        #region UpdateText
        private void UpdateText(string value)
        {
            // Skipped until the control has a top container.
            if(this.TopContainer!=null)
                SetTextInternal(GetSetTextFlags.All, value);
        }
        #endregion

        #region CanDragStart
        protected override bool CanDragStart(Point pt)
        {
            // A drag starts only when a drag-start handler is attached.
            return DragStartHandlerIsPresent();
        }
        #endregion

        protected override void OnGetToolTip(GControlToolTipEventArgs e)
        {
            // Falls back to the placeholder text when no handler supplied a tip and the request
            // was not cancelled.
            base.OnGetToolTip(e);
            if (!e.Cancel && string.IsNullOrEmpty(e.ToolTipText))
            {
                e.ToolTipText = this.PlaceHolderText;
            }
        }

        #endregion /Events

        #region Properties

        #region HasToolTip
        public override bool HasToolTip
        {
            get
            {
                // Matches OnGetToolTip: a placeholder alone is enough for the control to have a
                // tool tip.
                bool r = base.HasToolTip;
                if (!r)
                    r = !string.IsNullOrEmpty(this.PlaceHolderText);
                return r;
            }
        }
        #endregion

        #region PreferredHeight
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), EditorBrowsable(EditorBrowsableState.Advanced),
        Category("Layout")]
        public virtual int PreferredHeight
        {
            get
            {
                // One font line plus vertical padding, plus BorderSize.Height * 4 + 3 when a
                // border style is set. Example: font height 15, no padding and a 1-pixel
                // BorderSize give 15 + 4 + 3 = 22.
                int cy = FontHeight;
                cy += Padding.Vertical;
                if (this.BorderStyle != BorderStyle.None)
                    cy += BorderSize.Height*4 + 3;
                return cy;
            }
        }
        #endregion

        #region RichClientRectangle
        protected Rectangle RichClientRectangle
        {
            get
            {
                // Client area inset by one pixel on each side when any border style is set.
                Rectangle rc = this.ClientRectangle;
                if (this.BorderStyle != BorderStyle.None)
                    rc.Inflate(-1, -1);
                return rc;
            }
        }
        #endregion

        #region TextRectangle
        protected Rectangle TextRectangle
        {
            get
            {
                // Area used for drawing, cursor handling and TxGetClientRect: the inner client
                // area less padding and, with ShowSelectionMargin, less SelectionBarWidth on the
                // left.
                Rectangle r = this.RichClientRectangle;
                r.X += this.Padding.Left;
                r.Y += this.Padding.Top;
                r.Width -= this.Padding.Horizontal;
                r.Height -= this.Padding.Vertical;
                if (this.ShowSelectionMargin)
                {
                    int cx = this.SelectionBarWidth;
                    r.X += cx;
                    r.Width -= cx;
                }
                return r;
            }
        }
        #endregion

        #region TextLength
        /// <summary>
        /// Asks text services for the character count (GTL_NUMCHARS) with a code page matching the
        /// system character size, passing the structure through task memory freed right after the
        /// call; returns 0 once the service is gone.
        /// </summary>
        [Browsable(false)]
        public virtual int TextLength
        {
            get
            {
                Win32NativeMethods.GETTEXTLENGTHEX txtLenEx = new Win32NativeMethods.GETTEXTLENGTHEX();
                txtLenEx.flags = 8; // GTL_NUMCHARS
                if (Marshal.SystemDefaultCharSize == 1)
                {
                    txtLenEx.codepage = 0; // CP_ACP
                }
                else
                {
                    //codepage can be CP_ACP or 1200; any other value causes a failure
                    txtLenEx.codepage = 1200;
                }

                IntPtr wParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(txtLenEx));
                Marshal.StructureToPtr(txtLenEx, wParam, false);
                int len = (int)SendMessage(1119, wParam, IntPtr.Zero);
                Marshal.FreeCoTaskMem(wParam);
                return len;
            }
        }
        #endregion

        #region IsEmpty
        /// <summary>
        ///		Is the text box empty? This is the same as TextLength == 0.
        /// </summary>
        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                return TextLength == 0;
            }
        }
        #endregion

        #region SelectedText
        /// <summary>
        ///		Currently selected text
        /// </summary>
        [Browsable(false), Category("Appearance"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SelectedText
        {
            get
            {
                // Read through the document model's selection.
                return this.TextDocument.Selection.Text;
            }

            set
            {
                // Always clears undo, so a replacement made through this property cannot be
                // undone.
                this.SetSelectedTextInternal(value, true);
            }
        }
        #endregion

        #region SelectedRtf
        /// <summary>
        ///		Currently selected text in Rtf format
        /// </summary>
        [Browsable(false), Category("Appearance"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string SelectedRtf
        {
            get
            {
                // Flags 0x8002 are the RTF mode 2 plus the selection bit 0x8000 that StreamIn
                // tests, so only the selection is read or replaced; an empty value clears the
                // selection.
                return StreamOut(0x8002);
            }

            set 
            {
                StreamIn(value, 0x8002);
            }          
        }
        #endregion

        #region SelectionProtected
        /// <summary>
        ///		Returns the protected attribute of the selected text
        /// </summary>
        [Browsable(false), Description("RichTextBoxSelProtected"), DefaultValue(false),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectionProtected
        {
            get
            {
                // Any value other than tom.False reads as protected.
                return (this.TextDocument.Selection.Font.Protected != tom.False);
            }
            set
            {
                this.TextDocument.Selection.Font.Protected = value ? tom.True : tom.False;
            }
        }
        #endregion

        #region SelectionStart
        /// <summary>
        ///		Starting position of the selection in the text
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int SelectionStart
        {
            get 
            {
                return this.TextDocument.Selection.Start;
            }
            set
            {
                this.TextDocument.Selection.Start = value;
            }
           
        }
        #endregion

        #region SelectionLength
        /// <summary>
        ///		Length of the selection in the text
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public virtual int SelectionLength
        {
            get 
            {
                // End minus Start of the document selection; the setter moves End relative to the
                // current Start.
                return this.TextDocument.Selection.End - this.TextDocument.Selection.Start;
            }
            set
            {
                this.TextDocument.Selection.End = value + this.TextDocument.Selection.Start;
            }
        }
        #endregion

        #region SelectionLink
        /// <summary>
        ///		Specifies whether selected text is marked with the CFE_LINK
        ///		effect
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SelectionLink
        {
            get
            {
                // GetSelectionLink returns 1, 0 or -1; only 1, the whole selection carrying the
                // link effect, reads as true.
                return richServices.GetSelectionLink() == 1;
            }
            set
            {
                richServices.SetSelectionLink(value);
            }
        }
        #endregion

        #region SelectionColor
        /// <summary>
        ///		Color of text selected
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color SelectionColor
        {
            get 
            {
                return richServices.GetSelectionColor();
            }
            set
            {
                richServices.SetSelectionColor(value);
            }
        }
        #endregion

        #region SelectionBackColor
        /// <summary>
        ///		Background color of selected text
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Color SelectionBackColor
        {
            get
            {
                return richServices.GetSelectionBackColor();
            }
            set 
            {
                richServices.SetSelectionBackColor(value);
            }
        }
        #endregion

        #region SelectionFont
        /// <summary>
        ///		Font for selected text
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Font SelectionFont
        {
            get 
            {
                // Null when the selection mixes faces or the Font cannot be constructed.
                return richServices.GetCharFormatFont(true);
            }
            set 
            {
                richServices.SetCharFormatFont(true, value);
            }
        }
        #endregion

        #region PasswordProtect
        /// <summary>
        ///		Returns true if PasswordChar was set to non-zero
        /// </summary>
        internal virtual bool PasswordProtect
        {
            get
            {
                return PasswordChar != '\0';
            }
        }
        #endregion

        #region CanUndo
        /// <summary>
        ///		True if the last edit operation can be undone
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool CanUndo
        {
            get 
            { 
                // A nonzero reply means undo is possible; after Dispose the wrapper returns zero
                // and this reads false.
                bool r= (int)SendMessage(198, 0, 0) != 0;
                return r;
            }
        }
        #endregion

        #region IsCanPaste
        /// <summary>
        ///		True if Clipboard data is compatible with our control (for paste)
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsCanPaste
        {
            get
            {
                // Editable box plus a nonzero reply for clipboard format 0.
                bool r = Enabled && EditMode && !ReadOnly
                    && (int)SendMessage(1074, 0, 0) != 0;
                return r;
            }
        }
        #endregion

        #region CanEnableIme
        protected override bool CanEnableIme
        {
            get
            {
                // IME is off for disabled, non-edit, read-only or password boxes.
                return Enabled && EditMode && !ReadOnly && !PasswordProtect 
                    && base.CanEnableIme;
            }
        }
        #endregion

        #region DefaultImeMode
        protected override ImeMode DefaultImeMode
        {
            get
            {
                return ImeMode.On;
            }
        }
        #endregion

        #region ImeModeBase
        protected override ImeMode ImeModeBase
        {
            get
            {
                // The designer sees the stored mode; at run time a box that cannot enable IME
                // reports Disable.
                if (this.DesignMode)
                    return base.ImeModeBase;
                if (!CanEnableIme)
                {
                    return ImeMode.Disable;
                }

                return base.ImeModeBase;
            }
            set
            {
                base.ImeModeBase = value;
            }
        }
        #endregion

        private bool IsSkinTransparent
        {
            get { return this.skinHelper.IsSkinTransparent; }
        }

        protected override Size GetPreferredSizeCore(Size proposedSize)
        {
            // Measures with CalcControlSize, so the (width, 0) AdjustSize proposes gives the
            // wrapped height at that width for a multi-line box.
            Size sz = proposedSize;
            Size prefSz = this.CalcControlSize(sz);
            return prefSz;
        }

        public override Color ForeColor
        {
            get
            {
                // An explicitly set color wins, then the skin's fore color, then WindowText or
                // GrayText by Enabled; TxGetSysColor hands this value to text services.
                if (ShouldSerializeForeColor())
                    return base.ForeColor;
                Color c = skinHelper.ForeColor;
                if(!c.IsEmpty)
                    return c;
                if (Enabled)
                    return SystemColors.WindowText;
                else
                    return SystemColors.GrayText;
            }
            set
            {
                base.ForeColor = value;
            }
        }

        public override Color BackColor
        {
            get
            {
                // An explicitly set color wins, then the skin part's back color, then Control when
                // disabled, ReadOnlyBackColor when read-only, else Window.
                if (ShouldSerializeBackColor())
                    return base.BackColor;
                // select skin back color if available
                SkinItemPart part = skinHelper.SkinPart;
                if (part != null)
                {
                    Color c = part.BackColor;
                    if (!c.IsEmpty)
                        return c;
                }
                if (!Enabled)
                    return SystemColors.Control;
                if (ReadOnly)
                    return this.ReadOnlyBackColor;
                return SystemColors.Window;
            }
            set
            {
                base.BackColor = value;
            }
        }

        
        #region ReadOnlyBackColor
        /// <summary>
        /// Gets or sets the background color when ReadOnly has been set
        /// </summary>
        [Category("Appearance")]
        public Color ReadOnlyBackColor {
            get 
            {
                Color c = this.Properties.GetColor(PropReadOnlyBackColor);
                if(c.IsEmpty)
                    c=SystemColors.Control;
                return c;
            }
            set {
                // Compares with the effective color, so storing SystemColors.Control while nothing
                // is stored changes nothing; the repaint only matters while ReadOnly.
                if (value != this.ReadOnlyBackColor) {
                    this.Properties.SetColor(PropReadOnlyBackColor,value);
                    if (this.ReadOnly)
                        this.Invalidate();
                }
            }
        }
        #endregion

        #region FocusEntered
        private bool FocusEntered
        {
            get
            {
                return GetRichState(RichTextBoxStates.FocusEntered);
            }
            set
            {
                // Text services get set-focus, with the container handle, or kill-focus only on a
                // real change and only while the services and handle are alive; the flag itself
                // changes even when nothing is sent.
                if (value != this.FocusEntered) 
                {
                    this.SetRichState(RichTextBoxStates.FocusEntered, value);
                    if (richServices != null && !IsDisposed && !Disposing && IsHandleCreated)
                    {
                        if (value)
                        {
                            // WM_SETFOCUS
                            richServices.SendMessage(7, ContainerHandle, IntPtr.Zero);
                        }
                        else
                        {
                            // WM_KILLFOCUS
                            richServices.SendMessage(8, 0, 0);
                        }
                    }
                }
            }
        }
        #endregion
        
        #region LineCount
        [Browsable(false)]
        public int LineCount
        {
            // Asked of text services on every read.
            get { return (int)richServices.SendMessage(186, 0, 0); }
        }
        #endregion

        #region AutoScrollMinSize
        /// <summary>
        /// Re-declared only to hide these from the designer and from serialization; the values pass
        /// through to the base class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Size AutoScrollMinSize
        {
            get { return base.AutoScrollMinSize; }
            set { base.AutoScrollMinSize = value; }
        }
        #endregion

        #region AutoScroll
        [DefaultValue(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        Browsable(false)]
        public bool AutoScroll
        {
            get { return base.AutoScroll; }
            set { base.AutoScroll = value; }
        }

        #endregion

        #region DefaultBorderStyle
        protected override BorderStyle DefaultBorderStyle
        {
            get
            {
                // Fixed3D is the border that GetBackgroundContentRectangle and OnPaintBorder treat
                // specially.
                return BorderStyle.Fixed3D;
            }
        }
        #endregion

        #region ShowBorder
        [DefaultValue(true), Category("Appearance")]
        public bool ShowBorder 
        {
            get
            {
                return GetRichState(RichTextBoxStates.ShowBorder);
            }
            set
            {
                // Toggling calls OnBackColorChanged so text services are notified, because
                // TxGetBackStyle reports transparency without a border.
                if (value != GetRichState(RichTextBoxStates.ShowBorder))
                {
                    // update the state
                    SetRichState(RichTextBoxStates.ShowBorder, value);
                    // update control appearance
                    this.OnBackColorChanged(EventArgs.Empty);
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region ZoomFactor
        [DefaultValue(1.0f), Category("Behavior")]
        public float ZoomFactor
        {
            get
            {
                return zoomFactor;
            }

            set
            {
                // Values are clamped to 0.1 through 64, so 0 or a negative value becomes 0.1 and
                // 100 becomes 64; ZoomChanged fires only when the clamped value differs.
                if (value == 0)
                    value = 0;
                value = Math.Max(value, 0.1f);
                value = Math.Min(value, 64.0f);
                if (value != zoomFactor)
                {
                    zoomFactor = value;
                    OnZoomChanged(EventArgs.Empty);
                }
            }
        }

        #endregion

        #region DefaultSize
        protected override Size DefaultSize
        {
            get
            {
                // 100 by 96 pixels until a size is set.
                return new Size(100, 96);
            }
        }
        #endregion

        #region DefaultCursor
        protected override Cursor DefaultCursor
        {
            get
            {
                // An I-beam over an editable box, the base cursor otherwise.
                if (EditMode)
                    return Cursors.IBeam;

                return base.DefaultCursor;
            }
        }
        #endregion

        #region Rtf
        /// <summary>
        ///		Contents of the RichTextBox as an Rtf string
        /// </summary>
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        RefreshProperties(RefreshProperties.All)]
        public string Rtf
        {
            get
            {
                // The whole content streamed out as RTF (flags 2) and decoded in the default code
                // page.
                return StreamOut(2);
            }
            set
            {
                // Null is treated as empty and equal content skips the stream. Empty input clears
                // the text through StreamIn; other input must start with an RTF prefix or StreamIn
                // throws. TextChanged is raised explicitly after streaming.
                if (value == null)
                    value = "";

                if (value.Equals(this.Rtf))
                    return;

                // Stream RichTextBox contents from the Rtf value.
                StreamIn(value, 2);
                this.OnTextChanged(EventArgs.Empty);
            }
        }
        #endregion

        #region Text
        /// <summary>
        ///		Text of the RichTextBox
        /// </summary>
        /// <remarks>
        ///		This is actually a no-op if the new Text property is the
        ///		same as the old property value
        /// </remarks>
        [Localizable(true), Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))
        , RefreshProperties(RefreshProperties.All)]
        public override string Text
        {
            get
            {
                // Read from text services when present; a text made of a single carriage return,
                // and null or empty text, read as empty. Without services the base value is
                // returned.
                string result;
                if (richServices != null)
                {
                    richServices.TextServices.TxGetText(out result);
                    if (!string.IsNullOrEmpty(result))
                    {
                        int lastChar = result.Length - 1;
                        if (lastChar == 0 && result[lastChar] == '\r')
                        {
                            return result.Remove(lastChar);
                        }
                        return result;
                    }
                    return "";
                }
                else
                {
                    result = base.Text;
                }
                return result;
            }
            set
            {
                // Nothing happens when the value equals the current text. Otherwise the text is
                // replaced in text services, stored in the base text, the caret moves to 65535,
                // the end of any shorter text, in an editable enabled box, and the modified flag
                // is cleared.
                if (value != this.Text)
                {
                    if (richServices != null)
                    {
                        SetTextInternal(GetSetTextFlags.All, value);
                    }
                    this.TextInternal = value;
                    if (this.EditMode && this.EnabledCore)
                        MoveCaretToPos(65535);
                    if (richServices != null)
                        richServices.SendMessage(185, 0, 0);
                }
            }
        }
        #endregion

        #region Lines
        /// <summary>
        ///		String[] representation of the RichTextControl
        /// </summary>
        [Category("Appearance"),MergableProperty(false),DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ,Editor("System.Windows.Forms.Design.StringArrayEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))
        ,Localizable(true)]
        public string[] Lines
        {
            get 
            {
                // Splits at \r, \n or \r\n; a trailing line break yields a final empty line.
                // Example: a\r\nb\n gives a, b and an empty line. Empty text gives no lines.
                int pos = 0;
                string text = Text;
                ArrayList lineArray = new ArrayList();

                while (pos < text.Length)
                {
                    int cutPos = pos;

                    while (cutPos < text.Length
                        && text[cutPos] != '\r'
                        && text[cutPos] != '\n')
                    {
                        cutPos++;
                    }

                    // add a substring
                    string line = text.Substring(pos, (cutPos - pos));
                    lineArray.Add(line);

                    // handle /r/n
                    if (cutPos < text.Length && text[cutPos] == '\r')
                        cutPos++;
                    if (cutPos < text.Length && text[cutPos] == '\n')
                        cutPos++;

                    pos = cutPos;
                }
                // check for one more newline
                if (text.Length > 0)
                {
                    if (text[text.Length - 1] == '\r' || text[text.Length - 1] == '\n')
                    {
                        lineArray.Add("");
                    }
                }
                return (string[])lineArray.ToArray(typeof(string));
            }
            set
            {
                // Joins with \r\n; null or an empty array clears the text.
                if (value != null && value.Length > 0)
                {
                    StringBuilder s = new StringBuilder(value[0]);
                    for (int i = 1; i < value.Length; i++)
                    {
                        s.Append("\r\n");
                        s.Append(value[i]);
                    }
                    Text = s.ToString();
                }
                else
                {
                    Text = "";
                }
            }
        }
        #endregion

        #region SkinName
        [Browsable(true),Category("DORLAVIO"),DefaultValue("Edit"),
        Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(UITypeEditor))]
        public string SkinName
        {
            get { return skinHelper.SkinName; }
            set
            {
                // Stored in the skin helper; the control repaints after every assignment.
                skinHelper.SkinName = value;
                this.Invalidate();
            }
        }
        #endregion

        #region WordWrap
        /// <summary>
        ///		Whether to wrap text at right side of the control or not
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool WordWrap
        {
            get
            {
                return GetRichState(RichTextBoxStates.WordWrap);
            }
            set
            {
                if (value != this.WordWrap)
                {
                    SetRichState(RichTextBoxStates.WordWrap, value);
                    this.OnWordWrapChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region Multiline
        /// <summary>
        ///		Whether the control is a multiline edit control
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public virtual bool Multiline
        {
            get
            {
                return GetRichState(RichTextBoxStates.Multiline);
            }
            set
            {
                if (value != Multiline)
                {
                    SetRichState(RichTextBoxStates.Multiline, value);
                    this.OnMultilineChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region RichTextMode
        /// <summary>
        ///		Whether the control allows rich text formatting
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool RichTextMode
        {
            get
            {
                return GetRichState(RichTextBoxStates.RichTextMode);
            }
            set
            {
                if (value != RichTextMode)
                {
                    SetRichState(RichTextBoxStates.RichTextMode, value);
                    this.OnRichTextModeChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region HasRequestResizeEvent
        /// <summary>
        ///		Does anyone care about the ContentsResized event?
        /// </summary>
        [Browsable(false)]
        public bool HasRequestResizeEvent
        {
            get { return Events[EventRequestResize] != null; }
        }
        #endregion

        #region PasswordChar
        [DefaultValue('\0'), Category("Behavior")]
        public char PasswordChar
        {
            get
            {
                return passwordChar;
            }
            set
            {
                // A non-zero character turns on property bit 0x10 and TxGetPasswordChar returns
                // it; '\0' turns masking off. CanEnableIme and OnPaintText read it too.
                if (value != passwordChar)
                {
                    passwordChar = value;
                    UpdateTxtBitState(0x10, value != '\0');
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region Padding
        /// <summary>
        /// Gets or sets the amount of space between the content and the borders of the control.
        /// </summary>
        [DefaultValue(typeof(Padding), "0, 0, 0, 0")]
        public new Padding Padding
        {
            get
            {
                return base.Padding;
            }
            set
            {
                // A change is also reported to text services, which lay out inside TextRectangle,
                // and the box repaints.
                if (value != this.Padding)
                {
                    base.Padding = value;
                    richServices.Notify(0x100000);
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region TextAlign
        /// <summary>
        ///		Alignment of text in the RichTextBox control
        /// </summary>
        [DefaultValue(HorizontalAlignment.Left), Category("Appearance")]
        public HorizontalAlignment TextAlign
        {
            get
            {
                return textAlign;
            }
            set
            {
                // Stored here and handed to OnTextAlignChanged, which writes it into the paragraph
                // format.
                if (value != textAlign)
                {
                    textAlign = value;
                    this.OnTextAlignChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region EditMode
        /// <summary>
        ///		Whether the control is editable or not
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public new bool EditMode
        {
            get
            {
                return GetRichState(RichTextBoxStates.EditMode);
            }
            set
            {
                // Hides the base EditMode; the flag lives in richStates and drives caret, cursor,
                // input keys and IME.
                if (value != EditMode)
                {
                    SetRichState(RichTextBoxStates.EditMode, value);
                    this.OnEditModeChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region ReadOnly
        /// <summary>
        ///		Whether the control is read-only or not
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool ReadOnly
        {
            get
            {
                return GetRichState(RichTextBoxStates.ReadOnly);
            }
            set
            {
                if (value != ReadOnly)
                {
                    SetRichState(RichTextBoxStates.ReadOnly, value);
                    this.OnReadOnlyChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region NumberOnly
        [DefaultValue(false), Category("Behavior")]
        public bool NumberOnly
        {
            get
            {
                return GetRichState(RichTextBoxStates.NumberOnly);
            }
            set
            {
                // Turning it on does not filter existing text; filtering happens on the next text
                // change and key press.
                if (value != NumberOnly)
                {
                    SetRichState(RichTextBoxStates.NumberOnly, value);
                    this.Invalidate();
                }
            }
        }
        #endregion

        #region Modified
        /// <summary>
        ///		Whether the RichTextBox contents have been modified or not
        /// </summary>
        [Category("Behavior"), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool Modified
        {
            get
            {
                // Reads the flag from text services on every access and raises ModifiedChanged
                // when it differs from the cached state, so reading the property can raise the
                // event.
                bool b = (int)SendMessage(184, 0, 0) != 0;
                if (GetRichState(RichTextBoxStates.Modified) != b)
                {
                    SetRichState(RichTextBoxStates.Modified, b);
                    OnModifiedChanged(EventArgs.Empty);
                }
                return b;
            }

            set
            {

                // Compares through the getter, which may itself raise ModifiedChanged once and
                // update the cache before the setter acts.
                if (Modified != value)
                {
                    SendMessage(185, value ? 1 : 0, 0);
                    SetRichState(RichTextBoxStates.Modified, value);
                    OnModifiedChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region AutoWordSelection
        /// <summary>
        ///		Enable/Disable auto word selection when the mouse is dragged
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool AutoWordSelection
        {
            get
            {
                return GetRichState(RichTextBoxStates.AutoWordSelection);
            }
            set
            {
                // Mirrored into property bit 0x80.
                if (value != AutoWordSelection)
                {
                    SetRichState(RichTextBoxStates.AutoWordSelection, value);
                    UpdateTxtBitState(0x80, value);
                }
            }
        }
        #endregion

        #region AutoHyperLinkSelection

        /// <summary>
        /// Determines whether a Hyper Link will be auto-selected
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool AutoHyperLinkSelection
        {
            get
            {
                return GetRichState(RichTextBoxStates.AutoHyperLinkSelection);
            }
            set
            {
                // Only stored; OnKeyDownHandler and EnLinkMsgHandler read it.
                if (value != AutoHyperLinkSelection)
                {
                    SetRichState(RichTextBoxStates.AutoHyperLinkSelection, value);
                }
            }
        }

        #endregion

        #region HideSelection
        /// <summary>
        ///		Whether to hide RichTextBox selection when focus is lost
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool HideSelection
        {
            get
            {
                return GetRichState(RichTextBoxStates.HideSelection);
            }
            set
            {
                // Mirrored into property bit 0x20, the same bit TxWindowProc changes for the
                // hide-selection message.
                if (value != HideSelection)
                {
                    SetRichState(RichTextBoxStates.HideSelection, value);
                    UpdateTxtBitState(0x20, value);
                }
            }
        }
        #endregion

        #region DetectUrls
        /// <summary>
        ///		Whether or not any text that appears to be a hyperlink will
        ///		be automatically converted to one.
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool DetectUrls
        {
            get
            {
                return GetRichState(RichTextBoxStates.DetectUrls);
            }
            set
            {
                // Sent to text services at once; AddHyperLink turns it off before inserting a
                // link.
                if (value != DetectUrls)
                {
                    SetRichState(RichTextBoxStates.DetectUrls, value);
                    richServices.SendMessage(1115, value ? 1 : 0, 0);
                }
            }
        }
        #endregion

        #region AcceptsTab
        /// <summary>
        ///		Whether or not tab is allowed in multiline text box
        /// </summary>
        [DefaultValue(false), Category("Behavior")]
        public bool AcceptsTab
        {
            get
            {
                return GetRichState(RichTextBoxStates.AcceptsTab);
            }
            set
            {
                // Read by IsInputKey and by the dialog-code handling in DefWndProc.
                if (value != AcceptsTab)
                {
                    SetRichState(RichTextBoxStates.AcceptsTab, value);
                    this.OnAcceptsTabChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region AcceptsReturn
        /// <summary>
        ///		Whether or not carraige return is allowed in multiline text box
        /// </summary>
        [DefaultValue(true), Category("Behavior")]
        public bool AcceptsReturn
        {
            get
            {
                return GetRichState(RichTextBoxStates.AcceptsReturn);
            }
            set
            {
                if (value != AcceptsReturn)
                {
                    SetRichState(RichTextBoxStates.AcceptsReturn, value);
                    this.OnAcceptsReturnChanged(EventArgs.Empty);
                }
            }
        }
        #endregion

        #region MaxLength
        /// <summary>
        ///		The maximum amount of text that can be entered
        /// </summary>
        [DefaultValue(int.MaxValue), Category("Behavior")]
        public int MaxLength
        {
            get
            {
                return maxLength;
            }

            set
            {

                // No range check; TxGetMaxLength reports the value, and text services are notified
                // of the change.
                if (value != maxLength)
                {
                    maxLength = value;
                    richServices.Notify(32768);
                }
            }
        }
        #endregion

        #region ForcedHorizontalScrollBar
        /// <summary>
        ///		Gets whether the horizontal scroll bar is forced to display for
        ///		the DORLAVIO.Ctrls.RichTextBox control.
        /// </summary>
        /// <value>		true if the horizontal scroll bar is forced to display; otherwise, false.
        /// </value>
        [Browsable(false)]
        public bool ForcedHorizontalScrollBar
        {
            get 
            {
                // True when the forced bits for this direction, or all of the ForcedBoth bits, are
                // set.
                return (scrollBars & RichTextBoxScrollBars.ForcedHorizontal) == RichTextBoxScrollBars.ForcedHorizontal
                    || (scrollBars & RichTextBoxScrollBars.ForcedBoth) == RichTextBoxScrollBars.ForcedBoth;
            }

        }
        #endregion

        #region ForcedVerticalScrollBar
        /// <summary>
        ///		Gets whether the vertical scroll bar is forced to display for
        ///		the DORLAVIO.Ctrls.RichTextBox control.
        /// </summary>
        /// <value>true if the vertical scroll bar is forced to display; otherwise, false.
        /// </value>
        [Browsable(false)]
        public bool ForcedVerticalScrollBar
        {
            get
            {
                return (scrollBars & RichTextBoxScrollBars.ForcedVertical) == RichTextBoxScrollBars.ForcedVertical
                    || (scrollBars & RichTextBoxScrollBars.ForcedBoth) == RichTextBoxScrollBars.ForcedBoth;
            }
        }
        #endregion

        #region ScrollBars
        /// <summary>
        ///		What kind of scroll bars to display
        /// </summary>
        [Localizable(true), Category("Appearance"),
        Description("RichTextBoxScrollBars"),
        DefaultValue(RichTextBoxScrollBars.Both)]
        public RichTextBoxScrollBars ScrollBars
        {
            get
            {
                return scrollBars;
            }
            set
            {
                // Resets AutoScrollMinSize, notifies text services, shows each bar when forced or
                // currently scrolling, and refits an auto-sized box.
                if (value != scrollBars)
                {
                    scrollBars = value;
                    AutoScrollMinSize = Size.Empty;
                    richServices.Notify(0x10000);
                    ShowScrollBar(GScrollBarType.Vertical, ForcedVerticalScrollBar || VScroll);
                    ShowScrollBar(GScrollBarType.Horizontal, ForcedHorizontalScrollBar || HScroll);
                    if (AutoSize)
                        this.AdjustSize();
                }
            }
        }
        #endregion

        #region AutoSize
        [Browsable(true)]
        public override bool AutoSize
        {
            get
            {
                return base.AutoSize;
            }
            set
            {
                base.AutoSize = value;
            }
        }
        #endregion

        #region AutoVScroll
        [DefaultValue(true), Category("Behavior")]
        public bool AutoVScroll
        {
            get
            {
                return GetRichState(RichTextBoxStates.AutoVScroll);
            }
            set
            {
                // Reported through TxGetScrollBars; text services are notified and the box
                // repainted, but only while the service exists.
                if (value != AutoVScroll)
                {
                    SetRichState(RichTextBoxStates.AutoVScroll, value);
                    if (richServices != null) {
                        richServices.Notify(0x10000);
                        Invalidate();
                    }
                }
            }
        }
        #endregion

        #region AutoHScroll
        [DefaultValue(true), Category("Behavior")]
        public bool AutoHScroll
        {
            get
            {
                return GetRichState(RichTextBoxStates.AutoHScroll);
            }
            set
            {

                // Same handling as AutoVScroll for the horizontal direction.
                if (value != AutoHScroll)
                {
                    SetRichState(RichTextBoxStates.AutoHScroll, value);
                    if (richServices != null)
                    {
                        richServices.Notify(0x10000);
                        Invalidate();
                    }
                }
            }
        }
        #endregion

        #region ShowSelectionMargin
        [DefaultValue(false), Category("Behavior")]
        public bool ShowSelectionMargin
        {
            get
            {
                return GetRichState(RichTextBoxStates.ShowSelectionMargin);
            }
            set
            {
                // Sends operation 2 when turned on and 4 when turned off with the selection-bar
                // option; TextRectangle also shifts by SelectionBarWidth while it is on.
                if (value != GetRichState(RichTextBoxStates.ShowSelectionMargin))
                {
                    SetRichState(RichTextBoxStates.ShowSelectionMargin, value);
                    // EM_SETOPTIONS, ECO_SELECTIONBAR
                    SendMessage(1101,
                        value ? 2 : 4,
                        0x01000000);
                }
            }
        }
        #endregion

        #region SelectionBarWidth
        [DefaultValue(0), Category("Behavior")]
        public int SelectionBarWidth
        {
            get
            {
                return selectionBarWidth;
            }

            set
            {
                // Reported through TxGetSelectionBarWidth; text services are notified when it
                // changes.
                if (value != selectionBarWidth)
                {
                    selectionBarWidth = value;
                    if (richServices != null)
                        richServices.Notify(0x200);
                }
            }
        }
        #endregion

        #region TextServices
        /// <summary>
        /// Gets Text Services native object used by the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ITextServices TextServices
        {
            get
            {
                // Null after Dispose, and this property itself throws once richServices is gone.
                return this.richServices.TextServices;
            }
        }
        #endregion

        #region TextDocument
        /// <summary>
        /// Gets Text Document Object Model (DOM) object used by the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public ITextDocument TextDocument
        {
            get
            {
                return this.richServices.TextDocument;
            }
        }
        #endregion

        #region RichOle
        /// <summary>
        /// Gets IRichEditOle COM interface implemented 
        /// by native control. You can use this interface
        /// to access low level functionality of the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public IRichEditOle RichOle
        {
            get { return this.richServices.RichOle; }
        }
        #endregion

        #region PlaceHolderText
        /// <summary> The Empty prompt text for the DORLAVIO.Ctrls.RichTextBox controls.
        /// </summary>
        /// <value>
        /// The Text in Rich TextBox when empty.
        /// </value>
        [DefaultValue(""), Category("Behavior")]
        public string PlaceHolderText
        {
            get
            {
                // Stored in the property store; changes repaint only while the box is empty, the
                // only time the placeholder is drawn.
                return (string)this.Properties.GetObject(PropPlaceHolderText, "");
            }
            set
            {
                if (value != this.PlaceHolderText)
                {
                    this.Properties.SetObject(PropPlaceHolderText, value);
                    if (string.IsNullOrEmpty(this.Text))
                        this.Invalidate();
                }
            }
        }
        #endregion

        #region EmptyHintText
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        [Obsolete("Please use \"PlaceHolderText\" instead.")]
        public string EmptyHintText
        {
            // Alias that reads and writes PlaceHolderText.
            get { return this.PlaceHolderText; }

            set
            {
                this.PlaceHolderText = value;
            }
        }
        #endregion

        #region PlaceHolderTextColor
        /// <summary>
        /// Gets or sets the text color for PlaceHolderText.
        /// </summary>
        [DefaultValue(typeof(Color), "LightGray"), Category("Behavior")]
        public Color PlaceHolderTextColor
        {
            get
            {
                // LightGray unless set.
                return this.Properties.GetColor(PropPlaceHolderTextColor, Color.LightGray);
            }
            set
            {
                if (value != this.PlaceHolderTextColor)
                {
                    this.Properties.SetColor(PropPlaceHolderTextColor, value);
                    if (string.IsNullOrEmpty(base.Text))
                        this.Invalidate();
                }
            }
        }
        #endregion

        #region PlaceHolderStyle
        /// <summary>
        /// Gets or sets the place holder style for the DORLAVIO.Ctrls.RichTextBox controls.
        /// </summary>
        [DefaultValue(PlaceHolderStyle.TypeHide), Category("Behavior")]
        public PlaceHolderStyle PlaceHolderStyle
        {
            // Stored as an integer in the property store.
            get { return (PlaceHolderStyle)this.Properties.GetInteger(PropPlaceHolderStyle); }
            set
            {
                if (value != this.PlaceHolderStyle)
                {
                    this.Properties.SetInteger(PropPlaceHolderStyle, (int)value);
                    if (string.IsNullOrEmpty(this.Text))
                        this.Invalidate();
                }
            }
        }
        #endregion

        #region DockRules
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public new DockOrderRules DockRules
        {
            get { return base.DockRules; }
            // Only derived classes can set it; the designer does not see it.
            protected set
            {
                base.DockRules = value;
            }
        }
        #endregion

        #region LanguageOption
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public RichTextBoxLanguageOptions LanguageOption
        {
            get
            {
                // Once created, the options are read back from text services; before that the
                // stored field is returned.
                if (this.Created)
                {
                    return (RichTextBoxLanguageOptions)(int)SendMessage(1145, 0, 0);
                }
                return this.languageOption;
            }
            set
            {
                // The field is always updated on a change, but text services are told only when
                // the control exists.
                if (this.LanguageOption != value)
                {
                    this.languageOption = value;
                    if (this.Created)
                    {
                        SendMessage(1144, 0, (int)value);
                    }
                }
            }
        }
        #endregion

        #endregion /Properties

        #region Public events
        [Category("Property Changed")]
        public event EventHandler ZoomChanged
        {
            add { Events.AddHandler(EventZoom, value); }
            remove { Events.RemoveHandler(EventZoom, value); }
        }

        [Category("Property Changed")]
        public event EventHandler WordWrapChanged
        {
            add { Events.AddHandler(EventWordWrap, value); }
            remove { Events.RemoveHandler(EventWordWrap, value); }
        }

        [Category("Property Changed")]
        public event EventHandler MultilineChanged
        {
            add { Events.AddHandler(EventMultiline, value); }
            remove { Events.RemoveHandler(EventMultiline, value); }
        }

        [Category("Property Changed")]
        public event EventHandler RichTextModeChanged
        {
            add { Events.AddHandler(EventRichTextMode, value); }
            remove { Events.RemoveHandler(EventRichTextMode, value); }
        }

        [Category("Property Changed")]
        public event EventHandler TextAlignChanged
        {
            add { Events.AddHandler(EventTextAlign, value); }
            remove { Events.RemoveHandler(EventTextAlign, value); }
        }

        [Category("Property Changed")]
        public event EventHandler EditModeChanged
        {
            add { Events.AddHandler(EventEditMode, value); }
            remove { Events.RemoveHandler(EventEditMode, value); }
        }

        [Category("Property Changed")]
        public event EventHandler ReadOnlyChanged
        {
            add { Events.AddHandler(EventReadOnly, value); }
            remove { Events.RemoveHandler(EventReadOnly, value); }
        }

        [Category("Property Changed")]
        public event EventHandler HideSelectionChanged
        {
            add { Events.AddHandler(EventHideSelection, value); }
            remove { Events.RemoveHandler(EventHideSelection, value); }
        }

        [Category("Action")]
        public event LinkMouseEventHandler LinkClicked
        {
            add { Events.AddHandler(EventLinkClicked, value); }
            remove { Events.RemoveHandler(EventLinkClicked, value); }
        }

        [Category("Action")]
        public event LinkMouseEventHandler LinkDoubleClicked
        {
            add { Events.AddHandler(EventLinkDoubleClicked, value); }
            remove { Events.RemoveHandler(EventLinkDoubleClicked, value); }
        }

        [Category("Mouse")]
        public event LinkMouseEventHandler LinkMouseMove
        {
            add { Events.AddHandler(EventLinkMouseMove, value); }
            remove { Events.RemoveHandler(EventLinkMouseMove, value); }
        }

        [Category("Mouse")]
        public event LinkMouseEventHandler LinkMouseDown
        {
            add { Events.AddHandler(EventLinkMouseDown, value); }
            remove { Events.RemoveHandler(EventLinkMouseDown, value); }
        }

        [Category("Mouse")]
        public event LinkMouseEventHandler LinkMouseUp
        {
            add { Events.AddHandler(EventLinkMouseUp, value); }
            remove { Events.RemoveHandler(EventLinkMouseUp, value); }
        }

        [Category("Property Changed")]
        public event EventHandler AcceptsTabChanged
        {
            add { Events.AddHandler(EventAcceptsTab, value); }
            remove { Events.RemoveHandler(EventAcceptsTab, value); }
        }

        [Category("Property Changed")]
        public event EventHandler AcceptsReturnChanged
        {
            add { Events.AddHandler(EventAcceptsReturn, value); }
            remove { Events.RemoveHandler(EventAcceptsReturn, value); }
        }

        [Category("Behavior")]
        public event RichProtectedEventHandler Protected
        {
            add { Events.AddHandler(EventProtected, value); }
            remove { Events.RemoveHandler(EventProtected, value); }
        }

        [Category("Behavior")]
        public event EventHandler SelectionChanged
        {
            add { Events.AddHandler(EventSelection, value); }
            remove { Events.RemoveHandler(EventSelection, value); }
        }

        [Category("Property Changed")]
        public event EventHandler ModifiedChanged
        {
            add { Events.AddHandler(EventModifiedChanged, value); }
            remove { Events.RemoveHandler(EventModifiedChanged, value); }
        }

        [Category("Behavior")]
        public event ContentsResizedEventHandler ContentsResized
        {
            // Adding or removing a handler refreshes the event mask, since EventMask asks for
            // resize requests when a handler exists.
            add
            {
                Events.AddHandler(EventRequestResize, value);
                if (richServices != null)
                    richServices.UpdateEventMask();
            }
            remove
            {
                Events.RemoveHandler(EventRequestResize, value);
                if (richServices != null)
                    richServices.UpdateEventMask();
            }
        }

        [Browsable(false)]
        public new event GControlEventHandler GControlAdded
        {
            // Re-declared only to hide these events from the property browser.
            add { base.GControlAdded += value; }
            remove { base.GControlAdded -= value; }
        }

        [Browsable(false)]
        public new event GControlEventHandler GControlRemoved
        {
            add { base.GControlRemoved += value; }
            remove { base.GControlRemoved -= value; }
        }
        #endregion

		#region class RichTextService
        /// <summary>
        /// Host for the windowless text services: answers their Tx callbacks with the owner's state
        /// (client rectangle, colors, formats, property bits, scroll bars, caret, timers) and
        /// carries messages to them through TxSendMessage. It owns the services object and caches
        /// the default character and paragraph formats handed out on request.
        /// </summary>
        class RichTextService : ITextHost, ITextEditControl, IRichEditOleCallback
        {
            /// <summary>
            /// All 52 ASCII letters, measured together by FontChanged to derive an average
            /// character width.
            /// </summary>
            const string AveCharWidthData = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
            const int E_NOTIMPL = unchecked((int)0x80004001);

            GRichTextBox owner;
            /// <summary>
            /// Bits returned by TxGetPropertyBits; changes go through PropertyBits so text services
            /// hear of each one.
            /// </summary>
            private int propertyBits;
            private ITextServices textServices;
            private IRichEditOle richOle;
            private ITextDocument textDocument;
            /// <summary>
            /// Default character format, rebuilt from the owner's font by UpdateFont and replaced
            /// when text services report a change.
            /// </summary>
            private CharFormat charFormat;
            internal ParaFormat paraFormat;
            /// <summary>
            /// Average character size, used as the small-change step of the horizontal and vertical
            /// scroll bars.
            /// </summary>
            private int aveCharWidth;
            private int aveCharHeight;
            /// <summary>
            /// Maps text-services timer ids to the system ids of thread timers created while the
            /// owner had no handle.
            /// </summary>
            private Dictionary<int, int> timerIds;
            /// <summary>
            /// Kept in a field so the callback delegate given to SetTimer stays reachable as long
            /// as the service.
            /// </summary>
            private Win32NativeMethods.Win32TimerProc timerProc;

            public RichTextService(GRichTextBox owner)
            {
                // Default formats and property bits are set before the text services are created,
                // so they are ready when queried through TxGetCharFormat, TxGetParaFormat and
                // TxGetPropertyBits; afterwards the event mask and message 1226 with 9 and 9 are
                // sent and a change is notified.
                this.owner = owner;
                timerProc = new Win32NativeMethods.Win32TimerProc(this.Win32TimerProc);
                UpdateFont();
                // RICHTEXT | MULTILINE | HIDESELECTION | SAVESELECTION | WORDWRAP
                this.propertyBits = 0x463;
                paraFormat = new ParaFormat();
                paraFormat.cbSize = Marshal.SizeOf(paraFormat);
                // Alignment 1 is left, the value OnTextAlignChanged also uses for left.
                paraFormat.dwMask = unchecked((int)0x8001003F);
                paraFormat.wAlignment = 1;
                RichConstants.CreateTextServices(null,
                    this, out textServices,
                    out textDocument, out richOle);
                Trace.Assert(textServices != null, "Create rich text services failed");
                SendMessage(1093, 0, this.EventMask);
                SendMessage(1226, 9, 9);
                Notify(0x20000);
            }
            #region EventMask
            public int EventMask
            {
                get
                {
                    // Base mask, plus resize requests when the owner is an auto-sized multi-line
                    // box or has a ContentsResized handler; sent by UpdateEventMask, the
                    // constructor and OnCreateControl.
                    int mask = 0x04280005;
                    if ((owner.AutoSize && owner.Multiline)
                        || (owner.HasRequestResizeEvent))
                    {
                        mask |= 0x40000; // ENM_REQUESTRESIZE
                    }
                    return mask;
                }
            }
            #endregion

            #region UpdateEventMask
            public void UpdateEventMask()
            {
                SendMessage(1093, 0, EventMask);
            }
            #endregion
            
            #region Dispose
            public void Dispose()
            {
                // Releases the COM object and drops the owner and document references; later
                // SendMessage calls return zero.
                ITextServices ts = textServices;
                if (ts != null)
                {
                    textServices = null;
                    RichConstants.DisposeComObject(ts);
                }
                owner = null;
                textDocument = null;
            }
            #endregion

            #region TextServices
            public ITextServices TextServices
            {
                get
                {
                    return textServices;
                }
            }
            #endregion

            #region TextDocument
            public ITextDocument TextDocument
            {
                get
                {
                    return textDocument;
                }
            }
            #endregion

            #region RichOle
            public IRichEditOle RichOle
            {
                get
                {
                    return richOle;
                }
            }
            #endregion

            #region PropertyBits
            public int PropertyBits
            {
                get
                {
                    return propertyBits;
                }
                set
                {
                    // Masks the value to 0x200DFF, then tells text services which bits changed and
                    // their new values. Example: from 0x463 to 0x467 the changed mask is 0x4 and
                    // the new value of that bit is 0x4. An unchanged value sends nothing.
                    value &= 0x200DFF;
                    if (value != this.propertyBits)
                    {
                        int oldVisibleChangedProps = this.propertyBits ^ value;
                        this.propertyBits = value;
                        textServices.OnTxPropertyBitsChange(oldVisibleChangedProps,
                            (value & oldVisibleChangedProps));
                    }
                }
            }
            #endregion

            #region CalcTextSize
            public Size CalcTextSize(Size proposedSize, bool wordWrap)
            {
                // Asks text services for their natural size on the screen DC; the width is given
                // only when wrapping, otherwise 0. If the call fails, the proposed size comes back
                // unchanged. The DC is released in finally.
                int r_w = 0;
                int r_h = 0;
                if (wordWrap)
                {
                    r_w = proposedSize.Width;
                }

                IntPtr hdc = TxGetDC();
                try
                {
                    Win32NativeMethods.SIZE szExtent = new Win32NativeMethods.SIZE(-1, -1);
                    int hr = TextServices.TxGetNaturalSize(1,
                        hdc, IntPtr.Zero, IntPtr.Zero, 1,
                        szExtent, ref r_w, ref r_h);
                    if (hr != 0)
                    {
                        r_w = proposedSize.Width;
                        r_h = proposedSize.Height;
                    }
                }
                finally
                {
                    TxReleaseDC(hdc);
                }
                return new Size(r_w, r_h);
            }
            #endregion

            #region SendMessage
            /// <summary>
            /// Every overload ends in TxSendMessage and returns zero once the services are gone.
            /// </summary>
            public IntPtr SendMessage(int Msg, int wParam, int lParam)
            {
                return SendMessage(Msg, (IntPtr)wParam, (IntPtr)lParam);
            }

            public IntPtr SendMessage(int Msg, int wParam, IntPtr lParam)
            {
                return SendMessage(Msg, (IntPtr)wParam, lParam);
            }

            public IntPtr SendMessage(int Msg, IntPtr wParam, IntPtr lParam)
            {
                if (textServices != null)
                {
                    IntPtr lresult;
                    textServices.TxSendMessage(Msg, wParam, lParam, out lresult);
                    return lresult;
                }
                return IntPtr.Zero;
            }

            /// <summary>
            /// Marshals the string as UTF-16, the form text services read, to unmanaged memory only
            /// for the duration of the synchronous send; null goes as a null pointer (Mono's
            /// marshaller throws on it where .NET's gives null).
            /// </summary>
            public IntPtr SendMessage(int Msg, IntPtr wParam, string lParam)
            {
                if (textServices != null)
                {
                    IntPtr lresult;
                    IntPtr LParam = lParam == null ? IntPtr.Zero : Marshal.StringToCoTaskMemUni(lParam);
                    textServices.TxSendMessage(Msg, wParam, LParam, out lresult);
                    Marshal.FreeCoTaskMem(LParam);
                    return lresult;
                }
                return IntPtr.Zero;
            }
            #endregion

            #region FontChanged
            public void FontChanged()
            {
                // Halves width / 26 with rounding up: a width of 364 gives (14 + 1) / 2 = 7, about
                // 364 / 52. The line height is the measured height. The default format is then
                // rebuilt and a change notified.
                Size sz = GDITextRenderer.MeasureText(AveCharWidthData
                                                     , owner.Font, owner.ActualTextRenderingHint);
                aveCharWidth = (sz.Width / 26 + 1) / 2;
                aveCharHeight = sz.Height;
                UpdateFont();
                Notify(0x20000);
            }
            #endregion

            #region UpdateFont
            public void UpdateFont()
            {
                // Face, charset and pitch come from the font's LOGFONT, the height is in
                // twentieths of a point (9 pt gives 180), the style bits follow the font, and the
                // color is left automatic so it follows TxGetSysColor.
                charFormat = new CharFormat();
                charFormat.cbSize = Marshal.SizeOf(typeof(CharFormat));
                charFormat.dwMask = unchecked((int)0xF800003F);
                Font font = owner.Font;
                Win32NativeMethods.LOGFONT logFont = new Win32NativeMethods.LOGFONT();
                font.ToLogFont(logFont);
                charFormat.dwEffects = 0;
                if (font.Bold)
                    charFormat.dwEffects |= 0x1;
                if (font.Italic)
                    charFormat.dwEffects |= 0x2;
                if (font.Underline)
                    charFormat.dwEffects |= 0x4;
                if (font.Strikeout)
                    charFormat.dwEffects |= 0x8;
                charFormat.yHeight = (int)(font.SizeInPoints * 20f);
                charFormat.crTextColor = ColorTranslator.ToWin32(SystemColors.WindowText);
                charFormat.dwEffects |= 0x40000000; // CFE_AUTOCOLOR
                charFormat.bCharSet = logFont.lfCharSet;
                charFormat.bPitchAndFamily = logFont.lfPitchAndFamily;
                charFormat.szFaceName = font.Name;
            }
            #endregion
            
            #region SetSelectionLink
            /// <summary>
            /// Set the link attribute for the current selection.
            /// </summary>
            public void SetSelectionLink(bool link)
            {
                // Sets or clears only the link effect of the selection; other effects stay
                // untouched because the mask holds only that bit.
                SetSelectionStyle(0x20, (link) ? 0x20 : 0);
            }
            #endregion

            #region GetSelectionLink
            /// <summary>
            /// Gets the link attribute for the current selection.
            /// </summary>
            public int GetSelectionLink()
            {
                // Tests the link bit as both mask and effect, so the result is 1, 0 or -1 as
                // GetSelectionStyle computes it.
                return GetSelectionStyle(0x20u, 0x20u);
            }
            #endregion

            #region SetSelectionStyle
            public void SetSelectionStyle(int mask, int effect)
            {
                // Applies effect bits under mask to the selection (wParam 1) through a format
                // structure copied to task memory and freed after the synchronous send.
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);
                cf.dwMask = mask;
                cf.dwEffects = effect;
                IntPtr wParam = new IntPtr(1);
                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);
                SendMessage(1092, wParam, lParam);
                Marshal.FreeCoTaskMem(lParam);
            }
            #endregion /SetSelectionStyle

            #region GetSelectionStyle
            public int GetSelectionStyle(uint mask, uint effect)
            {
                // Reads the selection's format and returns 1 when all mask bits are reported and
                // all effect bits set, 0 when reported but not all set, and -1 when the mask bits
                // are not all reported, as for a mixed selection.
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);
                IntPtr wParam = new IntPtr(1);
                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);

                SendMessage(1082, wParam, lParam);
                cf = (CharFormat)Marshal.PtrToStructure(lParam, typeof(CharFormat));
                int r;
                if ((cf.dwMask & mask) == mask)
                {
                    if ((cf.dwEffects & effect) == effect)
                        r = 1;
                    else
                        r = 0;
                }
                else
                    r=-1;
                Marshal.FreeCoTaskMem(lParam);
                return r;
            }
            #endregion

            #region SetSelectionColor
            public void SetSelectionColor(Color textColor)
            {
                // Sets the text color of the selection with only the color bit in the mask, so
                // fonts and effects stay as they are.
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);
                cf.dwMask = 0x40000000;
                cf.crTextColor = ColorTranslator.ToOle(textColor);
                IntPtr wParam = new IntPtr(1);
                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);
                SendMessage(1092, wParam, lParam);
                Marshal.FreeCoTaskMem(lParam);
            }
            #endregion

            #region GetSelectionColor
            public Color GetSelectionColor()
            {
                // Reads the selection's text color from the format text services return for the
                // selection.
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);
                cf.dwMask = 0x40000000;
                IntPtr wParam = new IntPtr(1);
                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);

                SendMessage(1082, wParam, lParam);
                cf = (CharFormat)Marshal.PtrToStructure(lParam,
                    typeof(CharFormat));
                Color c = ColorTranslator.FromOle(cf.crTextColor);
                Marshal.FreeCoTaskMem(lParam);
                return c;
            }
            #endregion

            #region SetSelectionBackColor
            public void SetSelectionBackColor(Color backColor)
            {
                // Background counterpart of SetSelectionColor, with only the back-color bit in the
                // mask.
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);
                cf.dwMask = 0x04000000;
                cf.crBackColor = ColorTranslator.ToOle(backColor);
                IntPtr wParam = new IntPtr(1);
                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);
                SendMessage(1092, wParam, lParam);
                Marshal.FreeCoTaskMem(lParam);
            }
            #endregion

            #region GetSelectionBackColor
            public Color GetSelectionBackColor()
            {
                // Background counterpart of GetSelectionColor.
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);
                cf.szFaceName = string.Empty;
                cf.dwMask = 0x04000000;
                IntPtr wParam = new IntPtr(1);
                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);

                SendMessage(1082, wParam, lParam);
                cf = (CharFormat)Marshal.PtrToStructure(lParam,
                    typeof(CharFormat));
                Color c = ColorTranslator.FromOle(cf.crBackColor);
                Marshal.FreeCoTaskMem(lParam);
                return c;
            }
            #endregion
            
            private CharFormat GetCharFormat(bool fSelection)
            {
                // fSelection selects the selection's format (1) or the default format (0).
                CharFormat cf = new CharFormat();
                cf.cbSize = Marshal.SizeOf(cf);

                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(cf));
                Marshal.StructureToPtr(cf, lParam, false);

                SendMessage(1082, fSelection ? 1 : 0, lParam);
                cf = (CharFormat)Marshal.PtrToStructure(lParam, typeof(CharFormat));

                Marshal.FreeCoTaskMem(lParam);
                return cf;
            }

            #region GetSelectionFont
            public Font GetCharFormatFont(bool selectionOnly)
            {
                // Null when the face is not reported for the whole range or when Font construction
                // throws. The face is cut at its first null character. Size stays 13 unless the
                // sign bit of dwMask is set, then it is yHeight / 20 points; each style bit counts
                // only where its mask bit is set.
                CharFormat cf = GetCharFormat(selectionOnly);
                if ((cf.dwMask & 0x20000000) == 0)
                {
                    // mixed font selection
                    return null;
                }

                // grab the face name -- make sure to trim the string properly
                string fname = cf.szFaceName.ToString();
                int firstNull = fname.IndexOf('\0');
                if (firstNull != -1)
                {
                    fname = fname.Substring(0, firstNull);
                }

                float size = 13f;
                if ((cf.dwMask & int.MinValue) != 0)
                {
                    size = cf.yHeight / 20f;
                    if (size == 0f && cf.yHeight > 0)
                        size = 1f;
                }

                FontStyle style = FontStyle.Regular;
                if ((cf.dwMask & 0x1) != 0)
                {
                    if ((cf.dwEffects & 0x1) != 0)
                    {
                        style |= FontStyle.Bold;
                    }
                }

                if ((cf.dwMask & 0x2) != 0)
                {
                    if ((cf.dwEffects & 0x2) != 0)
                    {
                        style |= FontStyle.Italic;
                    }
                }

                if ((cf.dwMask & 0x8) != 0)
                {
                    if ((cf.dwEffects & 0x8) != 0)
                    {
                        style |= FontStyle.Strikeout;
                    }
                }

                if ((cf.dwMask & 0x4) != 0)
                {
                    if ((cf.dwEffects & 0x4) != 0)
                    {
                        style |= FontStyle.Underline;
                    }
                }

                try
                {
                    return new Font(fname, size, style, GraphicsUnit.Point, cf.bCharSet);
                }
                catch
                {
                }

                return null;
            }
            #endregion
            /// <summary>
            ///		Sets the selection font or the default font
            /// </summary>
            /// <param name="selectionOnly">Apply to the selection only</param>
            /// <param name="value">Font to set</param>
            public void SetCharFormatFont(bool selectionOnly, Font value)
            {
                // Builds a format with face, charset, pitch, size in twentieths of a point and the
                // four style effects, all flagged in the mask.
                Win32NativeMethods.LOGFONT lFont = new Win32NativeMethods.LOGFONT();
                value.ToLogFont(lFont);

                // SIZE | FACE | CHARSET | BOLD | ITALIC | UNDERLINE | STRIKEOUT
                int mask = unchecked((int)0xA800000F);

                int effects = 0;
                if (value.Bold)
                    effects |= 0x1;
                if (value.Italic)
                    effects |= 0x2;
                if (value.Strikeout)
                    effects |= 0x8;
                if (value.Underline)
                    effects |= 0x4;

                CharFormat charFormat = new CharFormat();
                charFormat.cbSize = Marshal.SizeOf(charFormat);
                charFormat.szFaceName = lFont.lfFaceName;
                charFormat.dwMask = mask;
                charFormat.dwEffects = effects;
                charFormat.yHeight = (int)(value.SizeInPoints * 20f);

                charFormat.bCharSet = lFont.lfCharSet;
                charFormat.bPitchAndFamily = lFont.lfPitchAndFamily;

                IntPtr lParam = Marshal.AllocCoTaskMem(Marshal.SizeOf(charFormat));
                Marshal.StructureToPtr(charFormat, lParam, false);
                // wParam 1 targets the selection and 4 is sent otherwise.
                SendMessage(1092, selectionOnly ? 1 : 4, lParam);
                Marshal.FreeCoTaskMem(lParam);

            }

            #region Notify
            public void Notify(int dwBits)
            {
                // Masks to 0x1FE200 and reports the remaining bits as both changed and set.
                if (textServices != null)
                {
                    dwBits &= 0x1FE200;
                    textServices.OnTxPropertyBitsChange(dwBits, dwBits);
                }
            }
            #endregion

            #region TxGetDC
            public IntPtr TxGetDC()
            {
                // Screen DC, obtained with a null window handle; TxReleaseDC finds its window
                // through WindowFromDC to release it.
                return Win32NativeMethods.GetDC(Win32NativeMethods.NullHandleRef);
            }
            #endregion /TxGetDC

            #region TxReleaseDC
            public int TxReleaseDC(IntPtr hdc)
            {
                // A zero DC is ignored and reported as 0.
                if (hdc != IntPtr.Zero)
                {
                    HandleRef HdcHandle = new HandleRef(null, hdc);
                    IntPtr hwnd = Win32NativeMethods.WindowFromDC(HdcHandle);
                    return Win32NativeMethods.ReleaseDC(new HandleRef(null, hwnd), HdcHandle);
                }
                return 0;
            }
            #endregion /TxReleaseDC

            #region TxShowScrollBar
            public bool TxShowScrollBar(int fnBar, bool fShow)
            {
                // Bar numbers are cast directly to GScrollBarType; success is always reported.
                owner.ShowScrollBar((GScrollBarType)fnBar, fShow);
                return true;
            }

            #endregion

            #region TxEnableScrollBar
            public bool TxEnableScrollBar(int fuSBFlags, int fuArrowflags)
            {
                owner.EnableScrollBar((GScrollBarType)fuSBFlags, fuArrowflags);
                return true;
            }
            #endregion

            #region TxSetScrollRange
            public bool TxSetScrollRange(int fnBar, int nMinPos, int nMaxPos, bool fRedraw)
            {
                // Ignores its parameters and reads both bars' state from text services. A bar gets
                // range, position and page only when max and page are positive and max is at least
                // the page; otherwise it stays visible only if forced. Example: max 500 with page
                // 200 sets the bar, max 150 with page 200 hides it unless forced. Without visual
                // styles the owner repaints.
                owner.VerticalScroll.SmallChange = aveCharHeight + 1;
                owner.HorizontalScroll.SmallChange = aveCharWidth;
                int s_min, s_max,s_pos,s_page;bool s_enabled;
                textServices.TxGetHScroll(out s_min, out s_max, out s_pos, out s_page, out s_enabled);
                int sv_min, sv_max, sv_pos, sv_page;bool sv_enable;
                textServices.TxGetVScroll(out sv_min, out sv_max, out sv_pos, out sv_page, out sv_enable);
                owner.HorizontalScroll.Enabled = s_enabled;
                if(s_max>0 && s_page>0 && s_max>=Math.Abs(s_page))
                    owner.SetScrollParams(ScrollOrientation.HorizontalScroll, s_pos, s_min, s_max, Math.Abs(s_page));
                else
                    owner.HorizontalScroll.Visible = owner.ForcedHorizontalScrollBar;
                owner.VerticalScroll.Enabled = sv_enable;
                if (sv_max > 0 && sv_page > 0 && sv_max >= Math.Abs(sv_page))
                    owner.SetScrollParams(ScrollOrientation.VerticalScroll, sv_pos, sv_min, sv_max, Math.Abs(sv_page));
                else
                    owner.VerticalScroll.Visible = owner.ForcedVerticalScrollBar;
                if (!Application.RenderWithVisualStyles)
                    owner.Invalidate();
                return true;
            }
            #endregion

            #region TxSetScrollPos
            public bool TxSetScrollPos(int fnBar, int nPos, bool fRedraw)
            {
                owner.SetScrollPos((GScrollBarType)fnBar, nPos, fRedraw);
                return true;
            }
            #endregion

            #region TxInvalidateRect
            public unsafe void TxInvalidateRect(ref Win32NativeMethods.RECT rc, bool fMode)
            {
                // Invalidates the given rectangle of the owner.
                fixed (Win32NativeMethods.RECT* p = &rc)
                {
                    if (p != null)
                    {
                        Rectangle erc = Rectangle.FromLTRB(rc.left, rc.top, rc.right, rc.bottom);
                        owner.Invalidate(erc);
                    }
                    else
                    {
                        owner.Invalidate();
                    }
                }
            }
            #endregion

            #region TxViewChange
            public void TxViewChange(bool fUpdate)
            {
                // Paints pending updates at once when text services ask for it.
                if (fUpdate)
                    owner.Update();
            }
            #endregion /TxViewChange

            #region TxCreateCaret
            public bool TxCreateCaret(IntPtr hbmp, int xWidth, int yHeight)
            {
                return owner.CreateCaret(hbmp, new Size(xWidth, yHeight));
            }
            #endregion /TxCreateCaret

            #region TxShowCaret
            public bool TxShowCaret(bool fShow)
            {
                return owner.ShowCaret(fShow);
            }
            #endregion /TxShowCaret

            #region TxSetCaretPos
            public bool TxSetCaretPos(int x, int y)
            {
                return owner.SetCaretPos(new Point(x, y));
            }
            #endregion /TxSetCaretPos

            #region TxSetTimer
            public bool TxSetTimer(int idTimer, int uTimeout)
            {
                // With a handle the timer belongs to the owner's container window and its messages
                // arrive there; without one a thread timer calls Win32TimerProc, and its system id
                // is kept under the text-services id for TxKillTimer. Success is always reported.
                if (owner.IsHandleCreated)
                {
                    Win32NativeMethods.SetTimer(new HandleRef(owner, owner.ContainerHandle), idTimer,
                                  uTimeout, null);
                }
                else
                {
                    if (timerProc == null)
                        timerProc = new Win32NativeMethods.Win32TimerProc(this.Win32TimerProc);
                    int tid = Win32NativeMethods.SetTimer(Win32NativeMethods.NullHandleRef, idTimer,
                                       uTimeout, timerProc);
                    if (tid > 0)
                    {
                        if (timerIds == null)
                            timerIds = new Dictionary<int, int>();
                        timerIds.Add(idTimer, tid);
                    }
                }

                return true;
            }
            #endregion

            #region Win32TimerProc
            public void Win32TimerProc(IntPtr hwnd, int uMsg, int nIDEvent, int dwTimer)
            {
                // Hands the timer message back to text services with the timer id as wParam.
                this.TxWindowProc(hwnd, uMsg, (IntPtr)nIDEvent, (IntPtr)0);
            }
            #endregion Win32TimerProc

            #region TxKillTimer
            public void TxKillTimer(int idTimer)
            {
                int tid;
                // Kills the thread timer recorded for the id, if any, and, when the owner has a
                // handle, the window timer with the same id.
                if (timerIds != null && timerIds.TryGetValue(idTimer, out tid))
                {
                    timerIds.Remove(idTimer);
                    Win32NativeMethods.KillTimer(Win32NativeMethods.NullHandleRef, tid);
                }

                if (owner.IsHandleCreated)
                    Win32NativeMethods.KillTimer(new HandleRef(owner, owner.ContainerHandle), idTimer);
            }
            #endregion

            #region TxScrollWindowEx
            public void TxScrollWindowEx(
                   int dx,
                   int dy,
                   Win32NativeMethods.COMRECT lprcScroll,
                   Win32NativeMethods.COMRECT lprcClip,
                   IntPtr hrgnUpdate,
                   Win32NativeMethods.COMRECT lprcUpdate,
                   int fuScroll)
            {
                // Nothing happens without a top container; missing rectangles default to the
                // owner's client rectangle.
                IGControlTopContainer cc = owner.TopContainer;
                if (cc != null)
                {
                    Rectangle rectScroll;
                    if (lprcScroll != null)
                    {
                        rectScroll = lprcScroll.ToRectangle();
                    }
                    else
                    {
                        rectScroll = owner.ClientRectangle;
                    }

                    Rectangle rectClip;
                    if (lprcClip != null)
                    {
                        rectClip = lprcClip.ToRectangle();
                    }
                    else
                    {
                        rectClip = owner.ClientRectangle;
                    }

                    Rectangle rUpdate;
                    if (lprcUpdate != null)
                    {
                        rUpdate = lprcUpdate.ToRectangle();
                    }
                    else
                    {
                        rUpdate = owner.ClientRectangle;
                    }

                    owner.ScrollWindow(new Point(dx, dy), rectScroll, rectClip, rUpdate, hrgnUpdate,
                        (ScrollWindowFlags)fuScroll);
                }
            }
            #endregion

            #region TxSetCapture
            public void TxSetCapture(bool fCapture)
            {
                owner.Capture = fCapture;
            }
            #endregion /TxSetCapture

            #region TxSetFocus
            public void TxSetFocus()
            {
                owner.Focus();
            }
            #endregion /TxSetFocus

            #region TxSetCursor
            public void TxSetCursor(IntPtr hcur, bool fText)
            {
                Win32NativeMethods.SetCursor(new HandleRef(null, hcur));
            }
            #endregion /TxSetCursor

            #region TxScreenToClient
            public bool TxScreenToClient([In, Out] Win32NativeMethods.POINT lppt)
            {
                // Converts the point in place, truncating the float result.
                PointF clientPoint = owner.PointToClient(new Point(lppt.x, lppt.y));
                lppt.x = (int)clientPoint.X;
                lppt.y = (int)clientPoint.Y;
                return true;
            }
            #endregion

            #region TxClientToScreen
            public bool TxClientToScreen([In, Out] Win32NativeMethods.POINT lppt)
            {
                Point pt = new Point(lppt.x, lppt.y);
                Point screenPt = owner.PointToScreen(pt);
                lppt.x = screenPt.X;
                lppt.y = screenPt.Y;
                return true;
            }
            #endregion /TxClientToScreen

            #region TxActivate
            public int TxActivate(out int plOldState)
            {
                // Shows the owner and reports its visibility as the old state.
                owner.Show();
                plOldState = owner.Visible ? 1 : 0;
                return 0;
            }
            #endregion /TxActivate

            #region TxDeactivate
            public int TxDeactivate(int lNewState)
            {
                owner.Hide();
                return 0;
            }
            #endregion /TxDeactivate

            #region TxGetClientRect
            public int TxGetClientRect(ref Win32NativeMethods.RECT prc)
            {
                // Text services lay out in TextRectangle; TxGetViewInset returns zero insets
                // because padding and the selection bar are already taken out.
                Rectangle rect = this.owner.TextRectangle;
                prc = new Win32NativeMethods.RECT(rect);
                return 0;
            }
            #endregion /TxGetClientRect

            #region TxGetViewInset
            public int TxGetViewInset(ref Win32NativeMethods.RECT prc)
            {
                prc = new Win32NativeMethods.RECT();
                return 0;
            }
            #endregion /TxGetViewInset

            #region TxGetCharFormat
            public int TxGetCharFormat(ref CharFormat ppCF)
            {
                // Returns the cached default format; OnTxCharFormatChange replaces it.
                ppCF = this.charFormat;
                return 0;
            }
            #endregion /TxGetCharFormat

            #region TxGetParaFormat
            public int TxGetParaFormat(ref ParaFormat ppPF)
            {
                ppPF = this.paraFormat;
                return 0;
            }
            #endregion /TxGetParaFormat

            #region TxGetSysColor
            public int TxGetSysColor(int nIndex)
            {
                // The window and window-text colors come from the owner's BackColor and ForeColor,
                // which include skin, disabled and read-only colors; other indices use the system
                // values.
                switch (nIndex)
                {
                    case 5: // COLOR_WINDOW
                        return ColorTranslator.ToWin32(owner.BackColor);
                    case 8: // COLOR_WINDOWTEXT
                        return ColorTranslator.ToWin32(owner.ForeColor);
                    default:
                        return Win32NativeMethods.GetSysColor(nIndex);
                }
            }
            #endregion /TxGetSysColor

            #region TxGetBackStyle
            public int TxGetBackStyle(out TXTBACKSTYLE pstyle)
            {
                // Transparent when no border is shown or when a transparent skin gives a back
                // color with alpha below 255; opaque otherwise.
                if (!owner.ShowBorder
                    || (owner.BackColor.A < 255 && owner.IsSkinTransparent))
                {
                    pstyle = TXTBACKSTYLE.TXTBACK_TRANSPARENT;
                }
                else
                {
                    pstyle = TXTBACKSTYLE.TXTBACK_OPAQUE;
                }
                return 0;
            }
            #endregion

            #region TxGetMaxLength
            public int TxGetMaxLength(out int plength)
            {
                plength = owner.maxLength;
                return 0;
            }
            #endregion /TxGetMaxLength

            #region TxGetScrollBars
            public int TxGetScrollBars(out int dwScrollBar)
            {
                // Builds style bits from AutoVScroll, AutoHScroll and ScrollBars; bit 0x10 of
                // ScrollBars adds the style named in the comment.
                RichTextBoxScrollBars scrollBars = owner.ScrollBars;
                dwScrollBar = 0;
                if (owner.AutoVScroll)
                    dwScrollBar |= 0x40; // ES_AUTOVSCROLL
                if (owner.AutoHScroll)
                    dwScrollBar |= 0x80; // ES_AUTOHSCROLL
                if ((scrollBars & RichTextBoxScrollBars.Horizontal) != 0)
                    dwScrollBar |= 0x100000; // WS_HSCROLL
                if ((scrollBars & RichTextBoxScrollBars.Vertical) != 0)
                    dwScrollBar |= 0x200000; // WS_VSCROLL
                if (((int)scrollBars & 0x10) != 0)
                    dwScrollBar |= 0x2000; // ES_DISABLENOSCROLL
                return 0;
            }
            #endregion /TxGetScrollBars

            #region TxGetPasswordChar
            public int TxGetPasswordChar(out ushort pch)
            {
                // The character widens to ushort; 0 means no masking.
                pch = owner.PasswordChar;
                return 0;
            }
            #endregion

            #region TxGetAcceleratorPos
            public int TxGetAcceleratorPos(out int pcp)
            {
                // -1 reports that there is no accelerator character.
                pcp = -1;
                return 0;
            }
            #endregion

            #region TxGetExtent
            /// <summary>
            ///		Not supported
            /// </summary>
            /// <param name="lpExtent">SIZE structure to receive extent info</param>
            /// <returns>Not supported</returns>
            public int TxGetExtent(Win32NativeMethods.SIZE lpExtent)
            {
                // Always E_NOTIMPL, so text services use their own extent.
                return E_NOTIMPL;
            }
            #endregion

            #region OnTxCharFormatChange
            public int OnTxCharFormatChange(CharFormat pcf)
            {
                // Keeps the format text services report so later TxGetCharFormat calls return it.
                this.charFormat = pcf;
                return 0;
            }
            #endregion

            #region OnTxParaFormatChange
            public int OnTxParaFormatChange(ParaFormat ppf)
            {
                this.paraFormat = ppf;
                return 0;
            }
            #endregion

            #region TxGetPropertyBits
            public int TxGetPropertyBits(int dwMask, out int pdwBits)
            {
                // Only the bits asked for in dwMask are returned.
                pdwBits = this.propertyBits & dwMask;
                return 0;
            }
            #endregion

            #region TxNotify
            /// <summary>
            ///		TextHost notification handler
            /// </summary>
            /// <param name="iNotify">Reason for the TextHost notification (e.g., EN_CHANGE)</param>
            /// <param name="pv">Optional data</param>
            /// <returns>int</returns>
            public int TxNotify(int iNotify, IntPtr pv)
            {
                int retVal = 0;

                switch (iNotify)
                {
                        // EN_CHANGE: sent when the contents of the control are changed
                    case 0x0300:
                        // Text changes run the owner's OnTextChanged, including NumberOnly
                        // filtering.
                        owner.OnTextChanged(EventArgs.Empty);
                        break;
                    case 0x0701: // EN_REQUESTRESIZE
                        // A zero or negative height is widened to one font line, so an empty box
                        // still asks for one line; the request then goes through
                        // InvokeRequestResize to OnContentsResized.
                        if (!owner.Disposing && !owner.IsDisposed)
                        {
                            ReqSize resizeinfo = (ReqSize)Marshal.PtrToStructure(pv,
                                typeof(ReqSize));
                            if (resizeinfo.rc.bottom - resizeinfo.rc.top <= 0)
                            {
                                resizeinfo.rc.bottom = resizeinfo.rc.top + owner.Font.Height;
                            }

                            owner.InvokeRequestResize(new ContentsResizedEventArgs(resizeinfo.rc.ToRectangle()));
                        }
                        break;
                    case 0x070B: // EN_LINK
                        ENLINK linkinfo = (ENLINK)Marshal.PtrToStructure(pv,
                            typeof(ENLINK));
                        // Returns EnLinkMsgHandler's result to text services.
                        retVal = owner.EnLinkMsgHandler(linkinfo);
                        break;
                    case 0x0702: // EN_SELCHANGE
                        owner.OnSelectionChanged(EventArgs.Empty);
                        break;
                    case 0x0704: // EN_PROTECTED
                        Win32NativeMethods.ENPROTECTED prot = (Win32NativeMethods.ENPROTECTED)Marshal.PtrToStructure
                            (pv, typeof(Win32NativeMethods.ENPROTECTED));
                        // Changes caused by the listed messages are proposed as allowed and all
                        // others as protected; handlers may change Protected, and a nonzero result
                        // goes back to text services.
                        int protect;
                        switch (prot.msg)
                        {
                            case 12:    // WM_SETTEXT
                            case 769:   // WM_COPY
                            case 1077:  // EM_EXLIMITTEXT
                            case 1092:  // EM_SETCHARFORMAT
                            case 1097:  // EM_STREAMIN
                                protect = 0;
                                break;
                            default:
                                protect = 1;
                                break;
                        }
                        RichProtectedEventArgs args = new RichProtectedEventArgs(
                            prot.chrg.cpMin, prot.chrg.cpMax - prot.chrg.cpMin,
                            protect != 0);
                        owner.OnProtected(args);
                        retVal = args.Protected ? 1 : 0;
                        break;
                }
                return retVal;
            }
            #endregion

            #region TxImmGetContext
            public IntPtr TxImmGetContext()
            {
                IImeContext ic = owner.TopContainer as IImeContext;
                if (ic != null)
                    return ic.HIMC;
                return IntPtr.Zero;
            }
            #endregion

            #region TxImmReleaseContext
            public void TxImmReleaseContext(IntPtr himc)
            {
            }
            #endregion /TxImmReleaseContext

            #region TxGetSelectionBarWidth
            public int TxGetSelectionBarWidth(out int lSelBarWidth)
            {
                lSelBarWidth = owner.SelectionBarWidth;
                return 0;
            }
            #endregion

            #region TxWindowProc
            public IntPtr TxWindowProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam)
            {
                // Forwards to text services; for the hide-selection message with nonzero lParam,
                // property bit 0x20 is first set from wParam, the bit HideSelection uses.
                IntPtr retval = IntPtr.Zero;

                switch (msg)
                {
                    case 1087: // EM_HIDESELECTION
                        if (lparam != IntPtr.Zero)
                        {
                            int dwBits = 0;
                            if (wparam != IntPtr.Zero)
                                dwBits = 0x20;
                            textServices.OnTxPropertyBitsChange(0x20, dwBits);
                        }
                        retval = SendMessage(msg, wparam, lparam);
                        break;
                    default:
                        retval = SendMessage(msg, wparam, lparam);
                        break;
                }

                return retval;
            }
            #endregion

            #region GetNewStorage
            public int GetNewStorage(out IStorage lplpstg)
            {
                // Creates a new compound storage on a growing in-memory block for an embedded
                // object.
                ILockBytes ilb = NativeMethods.CreateILockBytesOnHGlobal(IntPtr.Zero,true);
                lplpstg = NativeMethods.StgCreateDocfileOnILockBytes(ilb,
                    StorageFlags.ReadWrite | StorageFlags.ShareExclusive | StorageFlags.Create, 0);
                return 0;
            }
            #endregion

            #region GetInPlaceContext
            public int GetInPlaceContext(out IntPtr lplpFrame, out IntPtr lplpDoc, IntPtr lpFrameInfo)
            {
                // Callbacks returning E_NOTIMPL leave the default behavior to text services.
                lplpFrame = IntPtr.Zero;
                lplpDoc = IntPtr.Zero;
                return E_NOTIMPL;
            }
            #endregion

            #region ShowContainerUI
            public int ShowContainerUI(bool fShow)
            {
                return E_NOTIMPL;
            }
            #endregion

            #region QueryInsertObject
            public int QueryInsertObject(Guid lpclsid, IStorage lpstg, int cp)
            {
                // Accepts every object insertion.
                return 0;
            }
            #endregion

            #region DeleteObject
            public int DeleteObject(IOleObject lpoleobj)
            {
                // Closes a deleted object without saving it.
                if (lpoleobj != null)
                {
                    lpoleobj.Close(OleClose.NoSave);
                }

                return 0;
            }
            #endregion

            #region QueryAcceptData
            public int QueryAcceptData(System.Runtime.InteropServices.ComTypes.IDataObject lpdataobj, ref short lpcfFormat, int reco, bool fReally, IntPtr hMetaPict)
            {
                return E_NOTIMPL;
            }
            #endregion

            #region ContextSensitiveHelp
            public int ContextSensitiveHelp(bool fEnterMode)
            {
                return 0;
            }
            #endregion

            #region GetClipboardData
            public int GetClipboardData(CharRange lpchrg, int reco, ref System.Runtime.InteropServices.ComTypes.IDataObject lplpdataobj)
            {
                lplpdataobj = null;
                return E_NOTIMPL;
            }
            #endregion

            #region GetDragDropEffect
            public int GetDragDropEffect(bool fDrag, int grfKeyState, ref int pdwEffect)
            {
                return 0;
            }
            #endregion

            #region GetContextMenu
            public int GetContextMenu(ushort seltype, IOleObject lpoleobj, CharRange lpchrg, ref IntPtr lphmenu)
            {
                return E_NOTIMPL;
            }
            #endregion
        }

		#endregion /class RichTextService

        #region GetText/SetText
        protected enum GetSetTextFlags
        {
            /// <summary>
            /// All and Selection become the default and selection flags of the get and set text
            /// structures.
            /// </summary>
            All=0,
            Selection = 1,
        }

        string StreamOut(int flags)
        {
            // Streams into a memory stream and decodes it as UTF-16 when flag bit 0x10 is set,
            // otherwise in the default code page; one trailing null is dropped, and no output
            // gives an empty string.
            Stream s = new MemoryStream();
            StreamOut(s, flags, false);
            s.Position = 0;
            int count = (int)s.Length;
            string result = String.Empty;
            if (count > 0)
            {
                byte[] buf = new byte[count];
                s.Read(buf, 0, count);
                if ((flags & TEXTLF) != 0)
                {
                    result = System.Text.Encoding.Unicode.GetString(buf,0,buf.Length);
                }
                else
                {
                    result = System.Text.Encoding.Default.GetString(buf, 0, buf.Length);
                }
                // strip a trailing NULL character
                if (!string.IsNullOrEmpty(result) && result[result.Length - 1] == '\0')
                    result = result.Substring(0, result.Length - 1);
            }
            return result;
        }
        
        void StreamOut(Stream data, int flags, bool includeCrLfs)
        {
            // Output mode is Unicode when flags have bit 0x10, else ANSI; the kind is RTF when
            // flags have bit 2, else text with CRLFs when includeCrLfs, else bare LFs. Example:
            // SaveFile plain text (1) gives OUTPUT | ANSI | TEXTCRLF = 0x26, the Rtf getter (2)
            // gives 0x46.
            editStream = data;
            try
            {
                int mode;
                Win32NativeMethods.EDITSTREAM es = new Win32NativeMethods.EDITSTREAM();
                if ((flags & TEXTLF) != 0)
                {
                    mode = OUTPUT | UNICODE; // = 10
                }
                else
                {
                    mode = OUTPUT | ANSI; // = 6
                }

                if ((flags & 2) != 0)
                    mode |= RTF;
                else if (includeCrLfs)
                    mode |= TEXTCRLF;
                else
                    mode |= TEXTLF;

                es.dwCookie = (IntPtr)mode;
                es.pfnCallback = new Win32NativeMethods.EditStreamCallback(EditStreamProc);

                // On 64-bit processes the structure is rebuilt as a packed byte layout by
                // ConvertToEDITSTREAM64, and the error is read back from it.
                if (IntPtr.Size == 8)
                {
                    Win32NativeMethods.EDITSTREAM64 es64 = ConvertToEDITSTREAM64(es);
                    IntPtr esPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(es64));
                    Marshal.StructureToPtr(es64, esPtr, false);

                    SendMessage(1098, (IntPtr)flags, esPtr);

                    Marshal.PtrToStructure(esPtr, es64);
                    Marshal.FreeCoTaskMem(esPtr);
                    es.dwError = GetErrorValue64(es64);
                }
                else
                {
                    IntPtr esPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(es));
                    Marshal.StructureToPtr(es, esPtr, false);

                    SendMessage(1098, (IntPtr)flags, esPtr);

                    Marshal.PtrToStructure(esPtr, es);
                    Marshal.FreeCoTaskMem(esPtr);
                }

                // A nonzero error, such as the one the callback sets on an IOException, becomes an
                // InvalidOperationException.
                if (es.dwError != 0)
                {
                    throw new InvalidOperationException("SaveTextError");
                }
            }
            finally
            {
                editStream = null;
            }
        }

        protected string GetTextInternal(GetSetTextFlags flags)
        {
            // Allocates (length + 1) * 2 bytes for UTF-16 text plus terminator: 5 characters need
            // 12 bytes. Selection mode reads only the selected text.
            GetTextEx gette = new GetTextEx();

            int len;
            if (flags == GetSetTextFlags.All)
            {
                gette.flags = 0; // GT_DEFAULT
                len = (TextLength + 1) * 2;
            }
            else
            {
                gette.flags = 2; // GT_SELECTION
                len = (SelectionLength + 1) * 2;
            }

            gette.codepage = 1200;
            gette.cb = len;
            IntPtr pText = Marshal.AllocCoTaskMem(len);
            unsafe
            {
                richServices.SendMessage(1118, (IntPtr)(&gette), pText);
            }
            string s = Marshal.PtrToStringUni(pText);
            Marshal.FreeCoTaskMem(pText);
            return s;
        }

        protected void SetTextInternal(GetSetTextFlags flags, string value)
        {
            // Sends the structure through a pointer to the local and the string as UTF-16; does
            // nothing once the service is gone.
            SetTextEx sette = new SetTextEx();
            if (flags == GetSetTextFlags.All)
            {
                sette.flags = 0; // ST_DEFAULT
            }
            else
            {
                sette.flags = 2; // ST_SELECTION
            }
            sette.codepage = 1200;
            if (this.richServices != null)
            {
                unsafe
                {
                    SetTextEx* p = &sette;
                    richServices.SendMessage(1121, (IntPtr)p, value);
                }
            }
        }
        #endregion

        #region SendMessage
        IntPtr SendMessage(int Msg, int wParam, int lParam)
        {
            // Wrappers over the service that return zero once it is gone, so property setters
            // running during teardown do not fail here.
            return SendMessage(Msg, (IntPtr)wParam, (IntPtr)lParam);
        }

        IntPtr SendMessage(int Msg, IntPtr wParam, IntPtr lParam)
        {
            if (richServices != null)
            {
                return richServices.SendMessage(Msg, wParam, lParam);
            }
            return IntPtr.Zero;
        }

        IntPtr SendMessage(int Msg, int wParam, string lParam)
        {
            return SendMessage(Msg, (IntPtr)wParam, lParam);
        }

        IntPtr SendMessage(int Msg, IntPtr wParam, string lParam)
        {
            if (richServices != null)
            {
                return richServices.SendMessage(Msg, wParam, lParam);
            }
            return IntPtr.Zero;
        }
        #endregion

        #region LoadFile

        /// <summary>
        ///		Load RTF/TXT from file
        /// </summary>
        /// <remarks>
        ///     You can use the LoadFile method to load an existing text or 
        ///     Rich Text Format (RTF) file into the RichTextBox control. 
        /// </remarks>
        /// <param name="path">File path for file to insert</param>
        public void LoadFile(string path)
        {
            // Defaults to RTF, which must start with an RTF prefix.
            this.LoadFile(path, RichTextBoxStreamType.RichText);
        }

        /// <summary>
        /// Loads a Rich Text Box control's contents from the specified file, 
        /// replacing the current content.
        /// </summary>
        /// <param name="path">The path to the file from which to load the 
        /// contents of the Rich Text Box control.</param>
        /// <param name="fileType">One of the values 
        /// of RichTextBoxStreamType.</param>
        public void LoadFile(string path, RichTextBoxStreamType fileType)
        {
            // Validates the type before opening the file, opens it read-only while allowing other
            // readers, and closes it whatever happens.
            if (!ClientUtils.IsEnumValid(fileType, (int)fileType, (int)RichTextBoxStreamType.RichText, (int)RichTextBoxStreamType.UnicodePlainText))
            {
                throw new InvalidEnumArgumentException("fileType", (int)fileType, typeof(RichTextBoxStreamType));
            }

            Stream dataStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            try
            {
                LoadFile(dataStream, fileType);
            }
            finally
            {
                dataStream.Close();
            }
        }

        /// <summary>
        /// Loads a Rich Text Box control's contents from the specified System.IO.Stream
        /// object, replacing the current content.
        /// </summary>
        /// <param name="data">The System.IO.Stream from which to load the contents of 
        /// the Rich Text Box control.</param>
        /// <param name="fileType">One of the values of RichTextBoxStreamType.</param>
        public void LoadFile(Stream data, RichTextBoxStreamType fileType)
        {
            // Only the range RichText to UnicodePlainText passes the check; types inside that
            // range without a case reach the default branch and throw ArgumentException.
            if (!ClientUtils.IsEnumValid(fileType, (int)fileType, (int)RichTextBoxStreamType.RichText, (int)RichTextBoxStreamType.UnicodePlainText))
            {
                throw new InvalidEnumArgumentException("fileType", (int)fileType, typeof(RichTextBoxStreamType));
            }

            int mode;
            switch (fileType)
            {
                case RichTextBoxStreamType.RichText:
                    mode = 2;  // SF_RTF
                    break;

                case RichTextBoxStreamType.PlainText:
                    // Clears the content first, since plain text is streamed in place of it.
                    Rtf = "";
                    mode = 1;  // SF_TEXT
                    break;

                case RichTextBoxStreamType.UnicodePlainText:
                    // 17 has bit 0x10, so StreamIn encodes the bytes as UTF-16; modes 1 and 2 use
                    // the default code page.
                    mode = 17; // SF_TEXT | SF_UNICODE
                    break;
                default:
                    throw new ArgumentException("InvalidFileType");
            }
            StreamIn(data, mode);
        }
        #endregion LoadFile

        #region SaveFile

        /// <summary>
        /// Saves the RichTextBox control's contents to a file.
        /// </summary>
        /// <param name="path">The path to the file from which to save the 
        /// contents of the Rich Text Box control.</param>
        public void SaveFile(string path)
        {
            // Defaults to RTF.
            this.SaveFile(path, RichTextBoxStreamType.RichText);
        }


        /// <summary>
        /// Saves the RichTextBox control's contents to a file, 
        /// in the specified file format.
        /// </summary>
        /// <param name="path">The path of the file to save.</param>
        /// <param name="fileType">The file format to use when saving.</param>
        public void SaveFile(string path, RichTextBoxStreamType fileType)
        {
            if (!ClientUtils.IsEnumValid(fileType, (int)fileType, (int)RichTextBoxStreamType.RichText, (int)RichTextBoxStreamType.UnicodePlainText))
            {
                throw new InvalidEnumArgumentException("fileType", (int)fileType, typeof(RichTextBoxStreamType));
            }

            // File.Create replaces an existing file.
            Stream dataStream = File.Create(path);
            try
            {
                SaveFile(dataStream, fileType);
            }
            finally
            {
                dataStream.Close();
            }
        }

        /// <summary>
        /// Saves the RichTextBox control's contents to a file, 
        /// in the specified file format.
        /// </summary>
        /// <param name="data">The System.IO.Stream to save.</param>
        /// <param name="fileType">The file format to use when saving.</param>
        public void SaveFile(Stream data, RichTextBoxStreamType fileType)
        {
            int mode;
            // Text kinds are written with CRLF line ends because includeCrLfs is true.
            switch (fileType)
            {
                case RichTextBoxStreamType.RichText:
                    mode = 2;  // SF_RTF
                    break;

                case RichTextBoxStreamType.PlainText:
                    mode = 1;  // SF_TEXT
                    break;

                case RichTextBoxStreamType.UnicodePlainText:
                    mode = 17; // SF_TEXT | SF_UNICODE
                    break;

                case RichTextBoxStreamType.RichNoOleObjs:
                    mode = 3;  // SF_RTFNOOBJS
                    break;

                case RichTextBoxStreamType.TextTextOleObjs:
                    mode = 4;  // SF_TEXTIZED
                    break;
                default:
                    throw new InvalidEnumArgumentException("fileType", (int)fileType, typeof(RichTextBoxStreamType));
            }

            StreamOut(data, mode, true);
        }
        #endregion SaveFile

        #region StreamIn
        private void StreamIn(string str, int flags)
        {
            // Empty input clears: the selection when flag 0x8000 is set, else the whole text.
            // Otherwise text from the first null character on is dropped, the rest encoded as
            // UTF-16 when flag bit 0x10 is set or in the default code page, and streamed from a
            // memory stream.
            if (str.Length == 0)
            {
                if ((flags & 0x8000) != 0)
                {
                    // WM_CLEAR
                    SendMessage(771, 0, 0);
                    return;
                }
                // WM_SETTEXT
                SendMessage(12, 0, 0);
                return;
            }

            // workaround, SF_TEXT likes to stop streaming at the null char
            int nullCharIdx = str.IndexOf('\0');
            if (nullCharIdx != -1)
                str = str.Substring(0, nullCharIdx);

            byte[] buf;
            // convert to native format
            if ((flags & TEXTLF) != 0)
            {
                buf = System.Text.Encoding.Unicode.GetBytes(str);
            }
            else
            {
                buf = System.Text.Encoding.Default.GetBytes(str);
            }

            editStream = new MemoryStream(buf.Length);
            editStream.Write(buf, 0, buf.Length);
            editStream.Position = 0;

            StreamIn(editStream, flags);
        }

        private int EditStreamProc(IntPtr dwCookie, IntPtr buf, int cb, out int transferred)
        {
            // Called by text services with a buffer and byte count during a stream. Output appends
            // to editStream: bare-LF text drops every \r, in UTF-16 or single bytes, other kinds
            // copy verbatim, and all cb bytes are reported taken. Input copies up to cb bytes from
            // editStream, 0 at its end, which ends the stream. An IOException returns 1, which
            // surfaces as dwError.
            int result = 0;
            byte[] sdata = new byte[cb];

            int mode = (int)dwCookie;
            transferred = 0;

            try
            {
                switch (mode & DIRECTIONMASK)
                {
                    case OUTPUT:
                        if (editStream == null)
                            editStream = new MemoryStream();
                        switch (mode & KINDMASK)
                        {
                            case TEXTLF:
                                if ((mode & UNICODE) != 0)
                                {
                                    // Example: UTF-16 a\r\nb is 8 bytes and 4 characters; 3
                                    // remain, so 6 bytes are written.
                                    int ncb = cb / 2;
                                    int j = 0;

                                    unsafe
                                    {
                                        fixed (byte* sp = sdata)
                                        {
                                            char* sdp = (char*)sp;
                                            char* dp = (char*)(void*)buf;
                                            for (int i = 0; i < ncb; i++)
                                            {
                                                if (*dp == '\r')
                                                {
                                                    dp++;
                                                }
                                                else
                                                {
                                                    *sdp = *dp;
                                                    sdp++;
                                                    dp++;
                                                    j++;
                                                }
                                            }

                                        }
                                    }
                                    editStream.Write(sdata, 0, j * 2);
                                }
                                else
                                {
                                    int j = 0;
                                    int ncb = cb;
                                    unsafe
                                    {
                                        fixed (byte* sp = sdata)
                                        {
                                            byte* sdp = (byte*)sp;
                                            byte* dp = (byte*)(void*)buf;
                                            for (int i = 0; i < ncb; i++)
                                            {
                                                if (*dp == '\r')
                                                {
                                                    dp++;
                                                }
                                                else
                                                {
                                                    *sdp = *dp;
                                                    sdp++;
                                                    dp++;
                                                    j++;
                                                }
                                            }

                                        }
                                    }
                                    editStream.Write(sdata, 0, j);
                                }
                                break;
                            case TEXTCRLF:
                            case RTF:
                                Marshal.Copy(buf, sdata, 0, cb);
                                editStream.Write(sdata, 0, cb);
                                break;

                        }
                        transferred = cb;
                        break;

                    case INPUT:
                        if (editStream != null)
                        {
                            transferred = editStream.Read(sdata, 0, cb);
                            Marshal.Copy(sdata, 0, buf, transferred);
                            if (transferred < 0)
                                transferred = 0;
                        }
                        else
                        {
                            transferred = 0;
                        }
                        break;
                }

            }
            catch (IOException)
            {
                transferred = 0;
                result = 1;
            }

            return result;
        }

        internal void UpdateMaxLength()
        {
            // EM_EXLIMITTEXT
            SendMessage(1077, 0, MaxLength);
        }

        private unsafe void StreamIn(Stream data, int flags)
        {
            // With RTF flags the first 7 bytes must begin with the plain or Unicode RTF prefix,
            // else ArgumentException; the stream is then rewound, so it must be seekable. The
            // callback mode is input, Unicode or ANSI by bit 0x10, RTF or bare-LF text by bit 2.
            if ((flags & 0x8000) == 0)
            {
                CharRange r = new CharRange();
                // EM_EXGETSEL
                SendMessage(1079, IntPtr.Zero, (IntPtr)(&r));
            }

            try
            {
                editStream = data;

                if ((flags & 2) != 0)
                {
                    long pos = editStream.Position;
                    byte[] buf = new byte[SZ_RTF_TAG.Length + 2];
                    editStream.Read(buf, 0, SZ_RTF_TAG.Length + 2);
                    string rtfTest = System.Text.Encoding.Default.GetString(buf);
                    if (!SZ_RTF_TAG.Equals(rtfTest.Substring(0, SZ_RTF_TAG.Length))
                        && !SZ_URTF_TAG.Equals(rtfTest.Substring(0, SZ_URTF_TAG.Length)))
                        throw new ArgumentException("InvalidFileFormat");
                    editStream.Position = pos;
                }

                int mode = 0;

                Win32NativeMethods.EDITSTREAM es = new Win32NativeMethods.EDITSTREAM();

                if ((flags & TEXTLF) != 0)
                {
                    mode = INPUT | UNICODE; // = 9
                }
                else
                {
                    mode = INPUT | ANSI; // = 5
                }

                if ((flags & 2) != 0)
                    mode |= RTF;
                else
                    mode |= TEXTLF;

                es.dwCookie = (IntPtr)mode;
                es.pfnCallback = new Win32NativeMethods.EditStreamCallback(EditStreamProc);

                // The limit is lifted to int.MaxValue during the load so MaxLength does not cut
                // the content; UpdateMaxLength restores it right after the send, before the error
                // check.
                SendMessage(1077, 0, int.MaxValue);
                if (IntPtr.Size == 8)
                {
                    Win32NativeMethods.EDITSTREAM64 es64 = ConvertToEDITSTREAM64(es);
                    IntPtr esPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(es64));
                    Marshal.StructureToPtr(es64, esPtr, false);

                    SendMessage(1097, (IntPtr)flags, esPtr);

                    Marshal.PtrToStructure(esPtr, es64);
                    Marshal.FreeCoTaskMem(esPtr);
                    es.dwError = GetErrorValue64(es64);
                }
                else
                {
                    IntPtr esPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(es));
                    Marshal.StructureToPtr(es, esPtr, false);

                    SendMessage(1097, (IntPtr)flags, esPtr);

                    Marshal.PtrToStructure(esPtr, es);
                    Marshal.FreeCoTaskMem(esPtr);
                }
                UpdateMaxLength();

                if (es.dwError != 0)
                {
                    throw new InvalidOperationException("LoadTextError");
                }

                // Marks the content as modified after a successful load.
                SendMessage(185, -1, 0);
                SendMessage(186, 0, 0);
            }
            finally
            {
                editStream = null;
            }
        }

        private Win32NativeMethods.EDITSTREAM64 ConvertToEDITSTREAM64(Win32NativeMethods.EDITSTREAM es)
        {
            // Packs the cookie into bytes 0 to 7, the error into bytes 8 to 11 and the callback's
            // function pointer into bytes 12 to 19, with no padding between them; es keeps the
            // delegate reachable while the send runs.
            Win32NativeMethods.EDITSTREAM64 es64 = new Win32NativeMethods.EDITSTREAM64();
            unsafe
            {
                fixed (byte* p = &es64.contents[0])
                {
                    *((long*)p) = (long)es.dwCookie;
                    *((int*)(p + 8)) = es.dwError;

                    long functionPointer = (long)Marshal.GetFunctionPointerForDelegate(es.pfnCallback);
                    byte* callback = (byte*)&functionPointer;

                    for (int i = 0; i < 8; ++i)
                    {
                        es64.contents[i + 12] = callback[i];
                    }
                }
            }
            return es64;
        }

        private int GetErrorValue64(Win32NativeMethods.EDITSTREAM64 es64)
        {
            // Reads the error from bytes 8 to 11, where ConvertToEDITSTREAM64 put it.
            int errorValue;

            unsafe
            {
                fixed (byte* p = &es64.contents[0])
                {
                    errorValue = *((int*)(p + 8));
                }
            }

            return errorValue;
        }
        #endregion

        #region misc.
        /// <summary>
        /// Gets the zero-based index of the line containing the specified character index.
        /// </summary>
        /// <param name="index">index of the character.</param>
        /// <returns>The zero-based index of the line that contains the character.</returns>
        public int GetLineFromCharIndex(int index)
        {
            // Zero-based line of the character at index, asked of text services.
            return (int)richServices.SendMessage(1078,
                               0, index);

        }

        /// <summary>
        /// Gets the character index closest to the specified position.
        /// </summary>
        /// <param name="pt">The position for which to get a character 
        /// index. This position must be in client coordinates.</param>
        /// <returns>The character index of the character closest to position pt.</returns>
        public unsafe int GetCharIndexFromPosition(Point pt)
        {
            // Indices at or past the text length are moved to the last character, and to 0 for
            // empty text; example: with abc, a point past the end gives 2.
            Win32NativeMethods.POINTSTRUCT pointstruct = new Win32NativeMethods.POINTSTRUCT(pt.X, pt.Y);

            int index = (int)richServices.SendMessage(215,
                                   0, new IntPtr((void*)&pointstruct));


            // if the pos returned is > text.length, then set it to the last char
            string s = Text;
            if (index >= s.Length)
            {
                index = Math.Max(s.Length - 1, 0);
            }

            return index;
        }

        /// <summary>
        /// Retrieves the position of a specified character within the 
        /// text of the RichTextBox control.
        /// </summary>
        /// <param name="index">The zero-based index of the character 
        /// for which to retrieve the position.</param>
        /// <returns>An System.Drawing.Point object specifying the x- and y- 
        ///	coordinates of the specified character in the RichTextBox control.</returns>
        public unsafe Point GetPositionFromCharIndex(int index)
        {
            // An index below 0 or above the text length gives Point.Empty; an index equal to the
            // length is allowed. OnKeyDownHandler uses this to probe for links.
            if (index < 0 || index > this.Text.Length) return Point.Empty;
            Win32NativeMethods.POINTSTRUCT pointstruct = new Win32NativeMethods.POINTSTRUCT();
            richServices.SendMessage(214, new IntPtr((void*)&pointstruct),
                (IntPtr)index);
            return new Point(pointstruct.x, pointstruct.y);
        }
        #endregion
    }
    #endregion /class GRichTextBox
}
