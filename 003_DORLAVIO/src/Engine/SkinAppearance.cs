/*
 * Holds the appearance of one part of a skin item. A SkinItemPart reads its attributes, child
 * settings and ordered list of states from an XML element, writes them back, and copies them onto
 * a WinForms control. States are kept in a SkinStateList and parts in a SkinPartList; both lists
 * set each added item's Owner, so an item's Owner follows the list it was last added to. At draw
 * time callers turn enabled, hot, pressed and focused flags into a state index and fetch that
 * state, with state 0 and a generated gray copy as fallbacks. Saving first merges an image name
 * shared by the states into the part's own image.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using DORLAVIO.Forms;
using System.Collections.Generic;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// Provide collection access to Appearance Items.
    /// </summary>
    public class SkinStateList : List<SkinItemState>, ICloneable
    {
        #region private field

        /// <summary>
        /// The part these states belong to; the copy constructor copies it, and Add stamps it onto
        /// each item passed in.
        /// </summary>
        private SkinItemPart owner;
        #endregion

        #region constructor
        /// <summary>
        /// construct a new SkinStateList
        /// </summary>
        /// <param name="owner">Owner of SkinStateList</param>
        public SkinStateList(SkinItemPart owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Shares the same state objects with Source. AddRange goes through List&lt;T&gt; rather
        /// than the Add below, so Owner is not rewritten, and here it already equals Source's
        /// owner.
        /// </summary>
        public SkinStateList(SkinStateList Source) : this(Source.owner)
        {
            this.AddRange(Source);
        }

        /// <summary>
        /// Replaces the contents with Source's state objects themselves, not copies. Each one goes
        /// through Add, so its Owner becomes this list's owner, and Source sees that change too.
        /// </summary>
        public void Assign(SkinStateList Source)
        {
            Clear();
            foreach (SkinItemState skinState in Source)
            {
                this.Add(skinState);
            }
        } //end sub Assign

        /// <summary>
        /// Hides List&lt;T&gt;.Add, so only calls made through a SkinStateList reference set Owner;
        /// calls through a List&lt;SkinItemState&gt; reference, AddRange or Insert do not.
        /// </summary>
        public new void Add(SkinItemState item)
        {
            base.Add(item);
            item.Owner = owner;
        }


        /// <summary>
        /// The clone is shallow: the new list holds the same SkinItemState objects.
        /// </summary>
        public object Clone()
        {
            return new SkinStateList(this);
        }
        #endregion
    } //end sub class SkinStateList


    /// <summary>
    /// Class SkinItemPart
    /// </summary>
    public class SkinItemPart : ICloneable, ISkinSerialiable
    {
        #region private field

        private SkinItem owner;
        private int id;
        private int langID;
        private string name;
        private bool enabled;
        private bool visible;
        private bool asOpaque;
        private int style;
        private SkinFillMode fillMode;
        private SkinTransMode transparentMode;
        private Color transparentColor;
        private SkinKeepingSizeType keepingSize;
        private bool isEmpty;

        private SkinItemPos position;
        private SkinFont font;
        private SkinRegion region;
        private SkinImageRef image;
        private SkinNCMargins ncMargins;
        private SkinMargins padding;
        private SkinMargins extension;

        private SkinStateList states;
        /// <summary>
        /// Built lazily by InitGrayState from state 0 when a disabled state is requested and the
        /// list has no entry at index 3.
        /// </summary>
        private SkinItemState grayState; // disabled appearance
        private SkinAlignment _alignment;

        /// <summary>
        /// Cleared on every LoadFromTag.
        /// </summary>
        internal bool skinHasScaled;
        #endregion

        #region constructors
        /// <summary>
        /// Construct a new SkinItemPart
        /// </summary>
        public SkinItemPart(SkinItem AOwner, int AId)
        {
            // Every sub-object is created here and later filled in place by Assign and
            // LoadFromTag, so these references stay non-null unless a property setter replaces
            // them.
            owner = AOwner;
            id = AId;
            this.visible = true;
            this.enabled = true;
            // Alpha is only the in-memory default; LoadTransparent resets the mode to None before
            // it reads the XML.
            this.transparentMode = SkinTransMode.Alpha;
            position = new SkinItemPos();
            font = new SkinFont();
            image = new SkinImageRef(this);
            padding = new SkinMargins(true);
            ncMargins = new SkinNCMargins(true);
            extension = new SkinMargins(true);

            states = new SkinStateList(this);
            region = new SkinRegion(this);
            _alignment = SkinAlignment.LeftJustify;
            transparentColor = Color.Fuchsia;
            asOpaque = false;
            fillMode = SkinFillMode.Undefine;
        }

        /// <summary>
        /// Runs the main constructor to create fresh sub-objects, then Assign copies values into
        /// them.
        /// </summary>
        public SkinItemPart(SkinItemPart Source) : this(Source.owner, Source.id) { Assign(Source); }

        public void Assign(SkinItemPart Source)
        {
            // A part that already has an owner keeps it; only an ownerless part takes Source's
            // owner.
            if (owner == null)
            {
                owner = Source.owner;
            }
            this.id = Source.id;
            this.langID = Source.langID;
            this.name = Source.name;
            this.enabled = Source.enabled;
            this.visible = Source.visible;
            this.asOpaque = Source.asOpaque;
            this.style = Source.style;
            this.fillMode = Source.fillMode;
            this._alignment = Source._alignment;
            this.transparentMode = Source.transparentMode;
            this.transparentColor = Source.transparentColor;
            this.keepingSize = Source.keepingSize;
            this.isEmpty = Source.isEmpty;

            // Sub-objects are copied in place rather than replaced, so references held elsewhere
            // to this part's position, font and margins stay attached to it.
            position.Assign(Source.position);
            this.font.Assign(Source.font);
            this.region.Assign(Source.region);
            this.image.Assign(Source.image);
            this.ncMargins.Assign(Source.ncMargins);
            this.padding.Assign(Source.padding);
            this.extension.Assign(Source.extension);

            // States are shared with Source, not cloned, and Add moves their Owner to this part.
            // The gray state is cloned instead, so each part caches its own copy.
            this.states.Assign(Source.states);
            if (Source.grayState != null)
            {
                grayState = (SkinItemState)Source.grayState.Clone();
            }
            else
            {
                grayState = null;
            }
        }

        public object Clone()
        {
            return new SkinItemPart(this);
        }
        #endregion

        #region public function
        /// <summary>
        /// Pushes the part's layout and colours onto a live control. It does nothing for a null
        /// control or while the control's site reports design mode, so the designer keeps its own
        /// values.
        /// </summary>
        public void BindControl(Control control)
        {
            if (control != null)
            {
                bool isDesigning = false;
                ISite site = control.Site;
                if (site != null)
                {
                    isDesigning = site.DesignMode;
                }

                if (!isDesigning)
                {
                    this.position.SetControlPos(control);
                    Color aColor = BackColor;
                    // An empty colour means state 0 gives no back colour or there are no states.
                    // SkinForm is never recoloured, and the colour is only assigned when it
                    // differs.
                    if (!aColor.IsEmpty && aColor != control.BackColor
                        && !(control is SkinForm))
                    {
                        control.BackColor = aColor;
                    }
                    // Enabled and Visible are only ever switched off here; a part marked enabled
                    // and visible never turns a disabled or hidden control back on.
                    if (!this.enabled)
                    {
                        control.Enabled = this.enabled;
                    }
                    if (!this.visible)
                    {
                        control.Visible = this.visible;
                    }

                    // The fore colour comes from the skin font only when the font is valid and has
                    // a colour; otherwise the control keeps its own colour.
                    Color foreColor = control.ForeColor;
                    if (this.Font.IsValid)
                    {
                        if (!this.Font.Color.IsEmpty)
                        {
                            foreColor = this.Font.Color;
                        }
                        if (foreColor != control.ForeColor)
                        {
                            control.ForeColor = foreColor;
                        }
                    }
                }
            }
        }
        #endregion

        #region private function
        /// <summary>
        /// Appends the new state at the end, so a state's index is its position among the State
        /// elements in the XML. The previously loaded state is handed to the new state's own
        /// LoadFromTag.
        /// </summary>
        private SkinItemState LoadSkinState(XmlElement pNode, SkinItemState pLastState)
        {
            SkinItemState newState = new SkinItemState(this);
            newState.LoadFromTag(pNode, pLastState);
            states.Add(newState);
            return newState;
        }
        #endregion

        #region ISkinSerialiable 成员
        /// <summary>
        /// Rebuilds the part from an XML element: attributes first, then child elements in document
        /// order, then margin scale propagation and finally transparency. It always returns true.
        /// </summary>
        public bool LoadFromTag(XmlElement ATag)
        {
            SkinItemState lastState = null;

            // An element with no attributes and no children marks the part as empty, but the rest
            // of the load still runs and fills in defaults.
            this.isEmpty = (ATag.ChildNodes.Count == 0) && (ATag.Attributes.Count == 0);
            // id and LangID fall back to their current values when the attribute is absent, so a
            // part keeps the id given by its constructor; the other attributes fall back to fixed
            // defaults.
            this.id = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "id"), this.id);
            this.name = SkinUtils.GetXmlNodeAttribute(ATag, "Name");
            this.visible = SkinUtils.StrToBoolDef(SkinUtils.GetXmlNodeAttribute(ATag, "Visible"), true);
            this.enabled = SkinUtils.StrToBoolDef(SkinUtils.GetXmlNodeAttribute(ATag, "Enabled"), true);
            this.style = SkinUtils.StrToIntDef(ATag.GetAttribute("Style"), 0);
            this._alignment = SkinUtils.StrToSkinAlignment(ATag.GetAttribute("Alignment"));
            this.langID = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "LangID"), this.langID);
            this.keepingSize = SkinUtils.StrToKeepingSize(SkinUtils.GetXmlNodeAttribute(ATag, "KeepingSize"));
            // FillMode takes precedence; the older Stretch attribute is read only when FillMode is
            // missing or empty.
            String fillModeStr = SkinUtils.GetXmlNodeAttribute(ATag, "FillMode");
            if (!string.IsNullOrEmpty(fillModeStr))
                this.fillMode = SkinUtils.StrToSkinFillMode(fillModeStr);
            else // 兼容以前的旧皮肤
                this.fillMode = SkinUtils.StrToSkinFillMode(SkinUtils.GetXmlNodeAttribute(ATag, "Stretch"));

            // Position is first read from this element's own attributes, and a later Position
            // child element, if present, loads over it.
            this.position.LoadFromTag(ATag);
            XmlNode fontNode = SkinUtils.FindChildNode(ATag, "Font");
            if (fontNode != null)
            {
                this.font.LoadFromTag((XmlElement)fontNode);
            }

            // The state list is emptied before the loop, so a reload replaces the states rather
            // than appending to them. The cached gray state is not cleared here.
            skinHasScaled = false;
            states.Clear();

            XmlElement pNode;
            SkinItemState lState;
            // Children are matched by name through SkinUtils.SameText. Unknown elements, and Font
            // (handled above), pass through the loop without effect.
            foreach (XmlNode node in ATag.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    pNode = (XmlElement)node;
                    if (SkinUtils.SameText(pNode.Name, "State"))
                    {
                        lState = this.LoadSkinState(pNode, lastState);
                        if (lState != null)
                        {
                            lastState = lState;
                        }
                    }
                    else if (SkinUtils.SameText(pNode.Name, "Position"))
                    {
                        this.position.LoadFromTag(pNode);
                    }
                    else if (SkinUtils.SameText(pNode.Name, "Margins"))
                    {
                        this.ncMargins.LoadFromTag(pNode);
                    }
                    else if (SkinUtils.SameText(pNode.Name, "Padding"))
                    {
                        this.padding.LoadFromTag(pNode);
                    }
                    else if (SkinUtils.SameText(pNode.Name, "Extension"))
                    {
                        this.extension.LoadFromTag(pNode);
                    }
                    else if (SkinUtils.SameText(pNode.Name, "Graphic"))
                    {
                        this.image.LoadFromTag(pNode);
                    }
                    else if (SkinUtils.SameText(pNode.Name, "Shape") || SkinUtils.SameText(pNode.Name, "Region"))
                    {
                        this.region.LoadFromTag(pNode);
                    }
                }
            } //end for
            // After all children are read, each state whose DestMargins had no scale node of its
            // own takes the scale of the part's Margins element, but only if that element was
            // loaded.
            if (this.ncMargins.Loaded)
            {
                foreach (SkinItemState item in this.states)
                {
                    if (!item.DestMargins.hasScaleNode)
                    {
                        item.DestMargins.Scale = this.ncMargins.Scale;
                    }
                }
            }

            // Transparency is read last, from attributes only, and does not depend on the child
            // elements.
            this.LoadTransparent(ATag);
            return true;
        }

        /// <summary>
        /// Writes only values that differ from their defaults, so a reload gives back the same
        /// part. OptimizeImages runs first and changes this part's image and its states' image
        /// names before anything is written.
        /// </summary>
        public bool SaveToTag(XmlElement Node)
        {
            this.OptimizeImages();
            Node.SetAttribute("id", this.id.ToString());
            if (!string.IsNullOrEmpty(this.name))
                Node.SetAttribute("Name", this.name);
            if (this.langID != 0)
                Node.SetAttribute("LangID", this.langID.ToString());
            if (!this.enabled)
                Node.SetAttribute("Enabled", this.enabled.ToString());
            if (!this.visible)
                Node.SetAttribute("Visible", this.visible.ToString());
            if (this.style != 0)
                Node.SetAttribute("Style", this.style.ToString());
            if (this._alignment != SkinAlignment.LeftJustify)
                Node.SetAttribute("Alignment", SkinUtils.SkinAlignmentToStr(this._alignment));
            if (this.fillMode != SkinFillMode.Undefine)
                Node.SetAttribute("FillMode", SkinUtils.SkinFillModeToStr(this.fillMode));
            // TransparentMode is written whenever it is not None, and TransparentColor only in
            // Mask mode, which matches how LoadTransparent derives the mode from the colour.
            if (this.transparentMode != SkinTransMode.None)
                Node.SetAttribute("TransparentMode", this.transparentMode.ToString());
            if (this.transparentMode == SkinTransMode.Mask && !this.transparentColor.IsEmpty)
                Node.SetAttribute("TransparentColor", SkinUtils.ColorToStr(this.transparentColor));
            if (this.keepingSize != SkinKeepingSizeType.Undefine)
                Node.SetAttribute("KeepingSize", SkinUtils.SkinKeepingSizeToStr(this.keepingSize));
            // Child elements are written only when valid, in the order Graphic, Position, Font,
            // Region, Margins, Padding, Extension.
            if (this.image.IsValid)
            {
                this.image.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Graphic"));
            }
            if (this.position.IsValid)
            {
                this.position.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Position"));
            }
            if (this.font.IsValid)
            {
                this.font.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Font"));
            }
            if (this.region.IsValid)
            {
                this.region.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Region"));
            }
            if (this.ncMargins.IsValid)
            {
                this.ncMargins.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Margins"));
            }
            if (this.padding.IsValid)
            {
                this.padding.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Padding"));
            }
            if (this.extension.IsValid)
            {
                this.extension.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Extension"));
            }

            // One State element is written per state, in list order, so the indices used by
            // GetStateIndex survive a reload.
            foreach (SkinItemState fCwstate in states)
            {
                fCwstate.SaveToTag(SkinUtils.AddChildElement(Node, "State"));
            }

            return true;
        }
        #endregion

        #region private methods
        /// <summary>
        /// Opitimize Images to subparts
        /// </summary>
        private void OptimizeImages()
        {
            // Collects the image name used by ImageSlice states, ignoring empty names. If two such
            // states name different images, the method returns and nothing changes. Example:
            // states named "btn" and "btn" make the part image "btn", while "btn" and "bar" leave
            // everything as it is.
            string aName = string.Empty;
            string tmpIName;
            foreach (SkinItemState fCwstate in this.states)
            {
                if (fCwstate.SkinType == SkinType.ImageSlice)
                {
                    tmpIName = fCwstate.Image.Name;
                    if (!string.IsNullOrEmpty(tmpIName))
                    {
                        if (string.IsNullOrEmpty(aName))
                        {
                            aName = tmpIName;
                        }
                        else if (tmpIName != aName)
                        {
                            return;
                        }
                    }
                }
            } //end for control
            //先保存背景图片
            if (!string.IsNullOrEmpty(aName))
            {
                // With one shared name found, the part's image takes it and every state's image
                // name is cleared, including states that are not ImageSlice.
                image.Name = aName;
                foreach (SkinItemState fCwstate in this.states)
                {
                    fCwstate.Image.Name = string.Empty;
                }
            }
        }

        /// <summary>
        /// Derives transparency from two attributes. The mode starts at None, so a tag with neither
        /// attribute ends with no transparency. A TransparentColor attribute switches to Mask; a
        /// TransparentMode attribute then overrides the mode, and Alpha replaces the colour with
        /// Color.Transparent. Example: a colour plus TransparentMode="Alpha" ends as Alpha with a
        /// transparent colour.
        /// </summary>
        internal void LoadTransparent(XmlElement ATag)
        {
            this.transparentMode = SkinTransMode.None;
            string sColor = SkinUtils.GetXmlNodeAttribute(ATag, "TransparentColor");
            if (!string.IsNullOrEmpty(sColor))
            {
                this.transparentColor = SkinUtils.StringToColor(sColor);
                this.transparentMode = SkinTransMode.Mask;
            }

            string sType = SkinUtils.GetXmlNodeAttribute(ATag, "TransparentMode");
            if (!string.IsNullOrEmpty(sType))
            {
                this.transparentMode = SkinUtils.StrToTransparentMode(sType);
                if (this.transparentMode == SkinTransMode.Alpha)
                {
                    this.transparentColor = Color.Transparent;
                }
            }
        }

        /// <summary>
        /// Used when disabled images not defined in skin.xml
        /// </summary>
        /// <returns></returns>
        private SkinItemState InitGrayState()
        {
            // Built once from state 0 and cached; returns null when the part has no states.
            if (this.grayState == null)
            {
                if (this.States.Count > 0)
                {
                    this.grayState = States[0].CreateGrayCopy();
                }
            }
            return grayState;
        }

        /// <summary>
        /// Climbs to the owning item when this part has no valid image of its own, so Owner must be
        /// set for that branch.
        /// </summary>
        internal SkinImageRef GetValidSkinImageRef()
        {
            if (this.image.IsValid)
            {
                return this.image;
            }
            else
            {
                return this.Owner.GetValidSkinImageRef();
            }
        }
        #endregion

        #region public methods
        public bool StateExists(SkinStateId Id)
        {
            // Treats the enum value as an index into the state list, so an id exists when its
            // number is below the state count.
            int temp = (int)Id;
            return temp >= 0 && temp < states.Count;
        }

        /// <summary>
        /// Maps control flags to a state index with the priority disabled (3), pressed (2), hot
        /// (1), focused (4), normal (0). The first true condition wins, so a disabled button that
        /// is also pressed gets 3.
        /// </summary>
        public int GetStateIndex(bool AEnabled, bool AHot, bool APressed, bool AFocused)
        {
            int aResult;
            if (AEnabled == false)
            {
                aResult = 3;
            }
            else if (APressed)
            {
                aResult = 2;
            }
            else if (AHot)
            {
                aResult = 1;
            }
            else if (AFocused)
            {
                aResult = 4;
            }
            else
            {
                aResult = 0;
            }
            return aResult;
        }

        public SkinItemState GetSkinState(int StateIdx)
        {
            if (StateIdx >= 0 && StateIdx < this.states.Count)
            {
                return this.states[StateIdx];
            }

            return null;
        }

        /// <summary>
        /// Like the single-argument overload, except that when asked, an index past the end falls
        /// back to state 0; a negative index still gives null.
        /// </summary>
        public SkinItemState GetSkinState(int StateIdx, bool firstIfNotExists)
        {
            if (StateIdx >= 0 && StateIdx < this.states.Count)
            {
                return this.states[StateIdx];
            }

            if (StateIdx > 0 && firstIfNotExists && states.Count > 0)
            {
                return states[0];
            }

            return null;
        }

        public SkinItemState GetSkinState(bool AEnabled, bool AHot, bool APressed)
        {
            return this.GetSkinState(AEnabled, AHot, APressed, false);
        }

        /// <summary>
        /// Returns null only when there are no states. A disabled request beyond the list gets the
        /// gray copy, and any other out-of-range request gets state 0. Example: with three states,
        /// disabled gives index 3, which is missing, so InitGrayState builds a gray copy of state
        /// 0; focused gives index 4 and falls back to state 0.
        /// </summary>
        public SkinItemState GetSkinState(bool AEnabled, bool AHot, bool APressed, bool AFocused)
        {
            SkinItemState aResult = null;
            if (this.States.Count > 0)
            {
                int aIdx = this.GetStateIndex(AEnabled, AHot, APressed, AFocused);
                if (aIdx < this.States.Count)
                {
                    aResult = this.States[aIdx];
                }
                if (aResult == null)
                {
                    if (!AEnabled)
                    {
                        aResult = this.InitGrayState();
                    }
                    else
                    {
                        aResult = this.States[0];
                    }
                }
            }

            return aResult;
        }

        /// <summary>
        /// Index 4 is the focused state, so it exists only when there are five or more states.
        /// </summary>
        public bool HasFocusState()
        {
            return this.States.Count >= 5;
        }
        #endregion

        #region ShouldSerialize...

        /// <summary>
        /// These private ShouldSerializeXxx methods follow the WinForms naming pattern that the
        /// designer and PropertyGrid find by reflection. A property is serialized, and shown as
        /// changed, only while its value is valid, so each method name must match its property.
        /// </summary>
        private bool ShouldSerializeNCMargins()
        {
            return this.ncMargins.IsValid;
        }

        private bool ShouldSerializePadding()
        {
            return this.padding.IsValid;
        }

        private bool ShouldSerializeExtension()
        {
            return this.extension.IsValid;
        }

        private bool ShouldSerializePosition()
        {
            return this.position.IsValid;
        }

        private bool ShouldSerializeRegion()
        {
            return this.region.IsValid;
        }

        private bool ShouldSerializeFont()
        {
            return this.font.IsValid;
        }

        private bool ShouldSerializeImage()
        {
            return this.image.IsValid;
        }

        private bool ShouldSerializeTransparentColor()
        {
            // The colour counts only in Mask mode, the same rule SaveToTag uses.
            return this.transparentMode == SkinTransMode.Mask;
        }
        #endregion
        #region properties

        [Browsable(false)]
        public SkinItem Owner
        {
            get { return owner; }
            // Set internally by the Add methods of the state and part lists.
            internal set { owner = value; }
        }
        public int Id
        {
            get { return this.id; }
        }

        public string Name
        {
            get { return this.name; }
            // Changing to a different value notifies the skin engine with ChangeName; setting the
            // same name does nothing.
            set
            {
                if (value != this.name)
                {
                    this.name = value;
                    SkinEngine.SendNotification(this, SkinNotifyType.ChangeName);
                } //end if
            }
        }

        [Browsable(false)]
        public string ImageName
        {
            // Falls back to the owning item's ImageName when this part's image has no name.
            get
            {
                string result = this.Image.Name;
                if (string.IsNullOrEmpty(result))
                {
                    result = this.Owner.ImageName;
                }
                return result;
            }
        }

        [Browsable(false)]
        public string Caption
        {
            get
            {
                // Display text is the id alone, or the name followed by the id in brackets, e.g.
                // "Close(3)" for name Close and id 3.
                if (string.IsNullOrEmpty(name))
                {
                    return string.Format("{0}", id);
                }
                else
                {
                    return string.Format("{0}({1})", name, id);
                }
            }
        }

        [DefaultValue(true)]
        public bool Enabled
        {
            get { return this.enabled; }
            set { this.enabled = value; }
        }

        [DefaultValue(true)]
        public bool Visible
        {
            get { return this.visible; }
            set { this.visible = value; }
        }

        [Browsable(false)]
        public bool AsOpaque
        {
            get { return this.asOpaque; }
            set { this.asOpaque = value; }
        }

        [DefaultValue(SkinFillMode.Undefine)]
        public SkinFillMode FillMode
        {
            get { return this.fillMode; }
            set { this.fillMode = value; }
        }

        [DefaultValue(0)]
        public int LangID
        {
            get { return this.langID; }
            set { this.langID = value; }
        }

        [DefaultValue(0)]
        public int Style
        {
            get { return this.style; }
            set { this.style = value; }
        }

        public Color TransparentColor
        {
            get { return this.transparentColor; }
            set { this.transparentColor = value; }
        }

        [DefaultValue(SkinTransMode.None)]
        public SkinTransMode TransparentMode
        {
            get { return this.transparentMode; }
            set { this.transparentMode = value; }
        }

        [Browsable(false)]
        public Color BackColor
        {
            // Taken from state 0; gives Color.Empty when there are no states, which BindControl
            // treats as no colour.
            get
            {
                if (states.Count > 0)
                {
                    return states[0].BackColor;
                }
                else
                {
                    return Color.Empty;
                }
            }
        }

        [DefaultValue(SkinKeepingSizeType.Undefine)]
        public SkinKeepingSizeType KeepingSize
        {
            get { return this.keepingSize; }
            set { this.keepingSize = value; }
        }

        [Browsable(false)]
        public bool IsEmpty
        {
            get { return this.isEmpty; }
        }

        [Browsable(false)]
        public bool IsTransparent
        {
            // Only an ImageSlice first state can make the part opaque, and only when the mode is
            // neither Mask nor Alpha. No states, or any other skin type, count as transparent.
            get
            {
                if (this.states.Count > 0)
                {
                    SkinType aType = this.states[0].SkinType;
                    if (aType == SkinType.ImageSlice)
                    {
                        return (this.TransparentMode == SkinTransMode.Mask)
                            || (this.TransparentMode == SkinTransMode.Alpha);
                    }
                }
                return true;
            }
        }

        public SkinStateList States
        {
            get { return states; }
        }

        public SkinRegion Region
        {
            get { return this.region; }
            set { this.region = value; }
        }

        [Browsable(false)]
        public Size SkinSize
        {
            get
            {
                // Size of state 0, or 0x0 when there are no states.
                Size temp = new Size(0, 0);
                if (this.States.Count > 0)
                {
                    SkinItemState State = this.States[0];
                    temp.Width = State.Width;
                    temp.Height = State.Height;
                }
                return temp;
            }
        }

        [DefaultValue(SkinAlignment.LeftJustify)]
        public SkinAlignment Alignment
        {
            get
            {
                return _alignment;
            }
            set
            {
                _alignment = value;
            }
        }

        public SkinItemPos Position
        {
            get { return this.position; }
            set { this.position = value; }
        }

        public SkinFont Font
        {
            get { return this.font; }
            set { this.font = value; }
        }

        public SkinImageRef Image
        {
            get { return this.image; }
            set
            {
                // Null and the current instance are ignored; a new image reference is re-owned by
                // this part.
                if (!object.ReferenceEquals(value, this.image) && value != null)
                {
                    this.image = value;
                    this.image.Owner = this;
                } //end if 
            }
        }

        public SkinNCMargins NCMargins
        {
            get { return this.ncMargins; }
            set { this.ncMargins = value; }
        }

        public SkinMargins Padding
        {
            get { return this.padding; }
            set { this.padding = value; }
        }

        public SkinMargins Extension
        {
            get { return this.extension; }
            set { this.extension = value; }
        }
        #endregion
    }

    /// <summary>
    /// Provide collection access to skin parts.
    /// </summary>
    public class SkinPartList : List<SkinItemPart>
    {
        #region private field
        /// <summary>
        /// The skin item that Add stamps onto each part.
        /// </summary>
        private SkinItem owner;
        #endregion

        #region constructor
        /// <summary>
        /// construct a new skin part list
        /// </summary>
        /// <param name="owner">Owner for new item</param>
        public SkinPartList(SkinItem owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Shallow copy sharing the same part objects; AddRange leaves their Owner unchanged.
        /// </summary>
        public SkinPartList(SkinPartList Source)
            : this(Source.owner)
        {
            AddRange(Source);
        }

        /// <summary>
        /// Takes Source's part objects themselves and re-owns them to this list's owner through
        /// Add.
        /// </summary>
        public void Assign(SkinPartList Source)
        {
            Clear();
            foreach (SkinItemPart skinState in Source)
            {
                this.Add(skinState);
            }
        } //end sub Assign

        public new void Add(SkinItemPart item)
        {
            base.Add(item);
            item.Owner = this.owner;
        }

        /// <summary>
        /// Shallow, like the copy constructor; this class does not declare ICloneable.
        /// </summary>
        public object Clone()
        {
            return new SkinPartList(this);
        }

        /// <summary>
        /// Returns the first part whose name matches by SkinUtils.SameText, or null.
        /// </summary>
        public SkinItemPart Find(string partName)
        {
            foreach (SkinItemPart p in this)
            {
                if (SkinUtils.SameText(p.Name, partName))
                {
                    return p;
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Searches by part id rather than by reference, unlike the inherited
        /// IndexOf(SkinItemPart), and returns the first matching position or -1.
        /// </summary>
        public int IndexOf(int id)
        {
            for (int i = 0; i < this.Count; ++i)
            {
                SkinItemPart tmp = this[i];
                if (tmp.Id == id)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Returns the first part with the given id, or null; ids are not checked for uniqueness.
        /// </summary>
        public SkinItemPart Find(int Id)
        {
            foreach (SkinItemPart p in this)
            {
                if (p.Id == Id)
                {
                    return p;
                }
            }
            return null;
        }
    }
}
