/*
 * Holds four integer margins that are read from and written to a skin XML element, and can be kept
 * in screen units. When Scale is true, the fields hold values already passed through
 * SkinUtils.ScaleVarToScreen. LoadFromTag, Load and the Scale setter convert the stored values in
 * place, while SaveToTag converts only copies back, so the XML holds unscaled numbers. The
 * property setters, Assign, Load and the Scale setter call the Change listener through
 * FireOnChange; LoadFromTag does not.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;
using DORLAVIO.Forms;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// Margins in pixels (image slice margins, padding, spaces, extension). As with SkinNCMargins,
    /// when Scale is true the stored values are already converted to screen units, and SaveToTag
    /// converts them back for the XML.
    /// </summary>
    public class SkinMargins : ICloneable, ISkinSerialiable
    {
        private int left;
        private int top;
        private int right;
        private int bottom;
        /// <summary>
        /// True when left, top, right and bottom are stored in screen units rather than as written
        /// in the XML.
        /// </summary>
        private bool scale;
        /// <summary>
        /// The Scale value taken when the element has no Scale attribute; SaveToTag writes Scale
        /// only when it differs from this.
        /// </summary>
        internal bool scaleDefault;
        /// <summary>
        /// Set by LoadFromTag when the element carried a non-empty Scale attribute.
        /// </summary>
        internal bool hasScaleNode;
        /// <summary>
        /// A single listener, which the Change setter replaces rather than combines.
        /// </summary>
        private EventHandler change;

        /// <summary>
        /// Only scaleDefault is set here and scale stays false, so until Scale is set to true,
        /// SaveToTag writes Scale="False".
        /// </summary>
        public SkinMargins()
        {
            scaleDefault = true;
        }

        /// <summary>
        /// Scale starts equal to scaleDefault, so a new instance does not write a Scale attribute.
        /// </summary>
        public SkinMargins(bool scaleDefault)
        {
            this.scaleDefault = scaleDefault;
            scale = scaleDefault;
        }

        /// <summary>
        /// Starts with scaleDefault false, then copies the values and the scale flag. A copy of a
        /// scaled source therefore writes Scale="True", and hasScaleNode is not copied.
        /// </summary>
        public SkinMargins(SkinMargins Source)
            : this(false)
        {
            this.Assign(Source);
        }

        /// <summary>
        /// Copies the stored numbers and the scale flag together, so no conversion is needed;
        /// scaleDefault, hasScaleNode and the listener keep their own values.
        /// </summary>
        public void Assign(SkinMargins Source)
        {
            this.left = Source.left;
            this.top = Source.top;
            this.right = Source.right;
            this.bottom = Source.bottom;
            this.scale = Source.scale;
            this.FireOnChange();
        }

        /// <summary>
        /// The values are given in the units of the scale argument and are converted to this
        /// instance's units when its scale differs; the scale field itself is left unchanged.
        /// </summary>
        public void Load(int left, int top, int right, int bottom, bool scale)
        {
            this.left = left;
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            // Example: on an instance with Scale true, Load(4, 0, 0, 0, false) stores
            // ScaleVarToScreen(4) as Left. When both flags agree, the numbers are stored as given.
            if (this.scale != scale)
            {
                if (this.scale)
                {
                    SkinUtils.ScaleVarToScreen(ref this.left);
                    SkinUtils.ScaleVarToScreen(ref this.top);
                    SkinUtils.ScaleVarToScreen(ref this.right);
                    SkinUtils.ScaleVarToScreen(ref this.bottom);
                }
                else
                {
                    SkinUtils.ScaleVarFromScreen(ref this.left);
                    SkinUtils.ScaleVarFromScreen(ref this.top);
                    SkinUtils.ScaleVarFromScreen(ref this.right);
                    SkinUtils.ScaleVarFromScreen(ref this.bottom);
                }
            }
            this.FireOnChange();
        }

        public object Clone()
        {
            return new SkinMargins(this);
        }

        /// <summary>
        /// The component model finds this method by its name, so designer serialization persists
        /// Scale only when it differs from scaleDefault.
        /// </summary>
        private bool ShouldSerializeScale()
        {
            return this.scale != this.scaleDefault;
        }

        public bool LoadFromTag(XmlElement Node)
        {
            string s = SkinUtils.GetXmlNodeAttribute(Node, "Scale");
            this.hasScaleNode = !string.IsNullOrEmpty(s);
            // A missing or empty Scale falls back to scaleDefault. The four numbers default to 0
            // when absent, as the calls below show.
            this.scale = SkinUtils.StrToBoolDef(s, scaleDefault);
            this.left = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Left"), 0);
            this.top = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Top"), 0);
            this.right = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Right"), 0);
            this.bottom = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Bottom"), 0);
            // The XML holds unscaled values.
            if (scale)
            {
                SkinUtils.ScaleVarToScreen(ref left);
                SkinUtils.ScaleVarToScreen(ref top);
                SkinUtils.ScaleVarToScreen(ref right);
                SkinUtils.ScaleVarToScreen(ref bottom);
            }
            return true;
        }

        public bool SaveToTag(XmlElement Node)
        {
            // Leaving out a Scale equal to scaleDefault keeps it readable, since LoadFromTag falls
            // back to the same default.
            if (scale != scaleDefault)
            {
                Node.SetAttribute("Scale", scale.ToString());
            }
            int nLeft = this.left;
            int nTop = this.top;
            int nRight = this.right;
            int nBottom = this.bottom;
            // Locals are converted instead of the fields, so saving leaves the instance in screen
            // units.
            if (scale)
            {
                nLeft = SkinUtils.ScaleVarFromScreen(nLeft);
                nTop = SkinUtils.ScaleVarFromScreen(nTop);
                nRight = SkinUtils.ScaleVarFromScreen(nRight);
                nBottom = SkinUtils.ScaleVarFromScreen(nBottom);
            }
            // Zero is the load default, so zero values are left out.
            if (nLeft != 0)
            {
                Node.SetAttribute("Left", nLeft.ToString());
            }
            if (nTop != 0)
            {
                Node.SetAttribute("Top", nTop.ToString());
            }
            if (nRight != 0)
            {
                Node.SetAttribute("Right", nRight.ToString());
            }
            if (nBottom != 0)
            {
                Node.SetAttribute("Bottom", nBottom.ToString());
            }
            return true;
        }

        /// <summary>
        /// Compares the four values and the Scale flag.
        /// </summary>
        public bool EqualsValue(SkinMargins source)
        {
            // Two instances holding equal numbers under different Scale flags fail here but pass
            // EqualsInt.
            return EqualsInt(source) && source.scale == this.scale;
        }

        /// <summary>
        /// Compares the four values only.
        /// </summary>
        public bool EqualsInt(SkinMargins source)
        {
            // The stored numbers are compared as they are, with no unit conversion.
            return source.left == this.left && source.top == this.top
                && source.right == this.right && source.bottom == this.bottom;
        }

        public Padding ToPadding()
        {
            // The Padding takes the stored values, which are in screen units when Scale is true.
            return new Padding(left, top, right, bottom);
        }

        public void FireOnChange()
        {
            // Nothing is raised while no listener is set.
            if (this.change != null)
            {
                this.change(this, EventArgs.Empty);
            }
        }

        #region properties

        [Browsable(false)]
        public bool IsEmpty
        {
            get
            {
                // The Scale flag plays no part; all four values must be zero.
                return left == 0 && top == 0 && right == 0 && bottom == 0;
            }
        }

        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                // All-zero margins count as invalid.
                return !IsEmpty;
            }
        }

        [DefaultValue(0)]
        public int Left
        {
            get
            {
                return left;
            }
            set
            {
                if (value != left)
                {
                    left = value;
                    FireOnChange();
                }
            }
        }

        [DefaultValue(0)]
        public int Top
        {
            get
            {
                return top;
            }
            set
            {
                if (value != top)
                {
                    top = value;
                    FireOnChange();
                }
            }
        }

        [DefaultValue(0)]
        public int Right
        {
            get
            {
                return right;
            }
            set
            {
                if (value != right)
                {
                    right = value;
                    FireOnChange();
                }
            }
        }

        [DefaultValue(0)]
        public int Bottom
        {
            get
            {
                return bottom;
            }
            set
            {
                if (value != bottom)
                {
                    bottom = value;
                    FireOnChange();
                }
            }
        }

        [Browsable(false)]
        public int Horizontal
        {
            get
            {
                // Example: Left 3 and Right 5 give 8, in the same units as the stored values.
                return left + right;
            }
        }

        [Browsable(false)]
        public int Vertical
        {
            get
            {
                return top + bottom;
            }
        }

        /// <summary>
        /// Toggling converts every stored value in place: on means to screen units, off back.
        /// </summary>
        public bool Scale
        {
            get
            {
                return scale;
            }
            set
            {
                if (value != scale)
                {
                    scale = value;
                    // The flag is set before the values are converted, and listeners hear of it
                    // only after all four have changed.
                    if (value)
                    {
                        SkinUtils.ScaleVarToScreen(ref left);
                        SkinUtils.ScaleVarToScreen(ref top);
                        SkinUtils.ScaleVarToScreen(ref right);
                        SkinUtils.ScaleVarToScreen(ref bottom);
                    }
                    else
                    {
                        SkinUtils.ScaleVarFromScreen(ref left);
                        SkinUtils.ScaleVarFromScreen(ref top);
                        SkinUtils.ScaleVarFromScreen(ref right);
                        SkinUtils.ScaleVarFromScreen(ref bottom);
                    }
                    FireOnChange();
                }
            }
        }

        [Browsable(false)]
        public EventHandler Change
        {
            get
            {
                return change;
            }
            set
            {
                // Assigning null removes the listener, so later changes notify no one.
                change = value;
            }
        }
        #endregion
    }
}
