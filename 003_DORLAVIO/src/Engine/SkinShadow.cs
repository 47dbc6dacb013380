/*
 * Describes a shadow (a style, up to two colours and two pairs of offsets) and moves it to and
 * from the attributes of an XML element. The loader passes both a short and a long attribute name
 * for each offset, while the saver writes only the short names, and only for non-zero offsets and
 * non-empty colours. Validity, as reported by both IsValid and the loader's result, requires both
 * primary offsets to be non-zero.
 */
using System;
using System.Drawing;
using DORLAVIO.Forms;
using System.Xml;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinShadow>))]
    public class SkinShadow : ICloneable, ISkinSerialiable
    {
        private SkinShadowStyle _style;
        private int _offsetx;
        private int _offsety;
        private int _offsetx2;
        private int _offsety2;
        private Color _color;
        private Color _color2;

        public SkinShadow()
        {
        }
        public SkinShadow(SkinShadow Source)
            : this()
        {
            Assign(Source);
        }

        public void Assign(SkinShadow Source)
        {
            _style = Source._style;
            _color = Source._color;
            _color2 = Source._color2;
            _offsetx = Source._offsetx;
            _offsetx2 = Source._offsetx2;
            _offsety = Source._offsety;
            _offsety2 = Source._offsety2;
        }

        public object Clone()
        {
            return new SkinShadow(this);
        }

        public bool LoadFromTag(XmlElement Node)
        {
            bool result = false;

            // Style is read from the lowercase style attribute, the same name SaveToTag writes.
            // Each offset passes both its short and long attribute names, and a missing value
            // falls back to the default 0 through StrToIntDef.
            _style = SkinUtils.StrToSkinShadow(SkinUtils.GetXmlNodeAttribute(Node, "style"));
            _offsetx = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "X", "OffsetX"), 0);
            _offsety = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Y", "OffsetY"), 0);
            _offsetx2 = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "X2", "OffsetX2"), 0);
            _offsety2 = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Y2", "OffsetY2"), 0);

            // Colours default to Color.Empty, which SaveToTag treats as not set.
            _color = SkinUtils.StrToColorDef(SkinUtils.GetXmlNodeAttribute(Node, "Color"), Color.Empty);
            _color2 = SkinUtils.StrToColorDef(SkinUtils.GetXmlNodeAttribute(Node, "Color2"), Color.Empty);

            // Follows the same rule as IsValid: X=3 with Y=0 gives false, and X=3 with Y=2 gives
            // true. The second offset pair plays no part.
            result = _offsetx != 0 && _offsety != 0;

            return result;
        }

        public bool SaveToTag(XmlElement Node)
        {
            bool result = false;

            // When the style is Unknown, nothing at all is written and false is returned, even if
            // colours or offsets are set.
            if (_style != SkinShadowStyle.Unknown)
            {
                Node.SetAttribute("style", SkinUtils.SkinShadowToStr(_style));


                // Empty colours and zero offsets are left out; on reload they come back as
                // Color.Empty and 0 through the loader's defaults, so the round trip still
                // preserves them.
                if (!this._color.IsEmpty)
                    Node.SetAttribute("Color", SkinUtils.ColorToStr(this._color));

                if (_offsetx != 0)
                    Node.SetAttribute("X", _offsetx.ToString());
                if (_offsety != 0)
                    Node.SetAttribute("Y", _offsety.ToString());

                if (!this._color2.IsEmpty)
                    Node.SetAttribute("Color2", SkinUtils.ColorToStr(this._color2));

                if (_offsetx2 != 0)
                    Node.SetAttribute("X2", _offsetx2.ToString());
                if (_offsety2 != 0)
                    Node.SetAttribute("Y2", _offsety2.ToString());


                result = true;
            }
            return result;
        }

        #region Properties
        [System.ComponentModel.DefaultValue(SkinShadowStyle.Unknown)]
        public SkinShadowStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }
        public Color Color2
        {
            get { return _color2; }
            set { _color2 = value; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int OffsetX
        {
            get { return _offsetx; }
            set { _offsetx = value; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int OffsetY
        {
            get { return _offsety; }
            set { _offsety = value; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int OffsetX2
        {
            get { return _offsetx2; }
            set { _offsetx2 = value; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int OffsetY2
        {
            get { return _offsety2; }
            set { _offsety2 = value; }
        }

        /// <summary>
        /// Requires both OffsetX and OffsetY to be non-zero, so a shadow offset in only one
        /// direction, such as X=4 with Y=0, counts as invalid.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            get { return (this._offsetx != 0 && this._offsety != 0); }
        }
        #endregion

    }
}
