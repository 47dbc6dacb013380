/*
 * Describes a partial font override for a skin, where each unset field (empty name, zero size,
 * Regular style, empty colour) means the value comes from the control's own font. GetGdiFont
 * merges the override with a source Font into a native GDI font plus an optional foreground
 * colour. The settings are read from and written to XML attributes, copied through Assign for
 * Clone and the copy constructor, and compared field by field by Equals.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;

using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    // =================================================================
    // 字体相关类
    // =================================================================

    // 皮肤字体类
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinFont>))]
    public class SkinFont : ICloneable, ISkinSerialiable, IEquatable<SkinFont>
    {
        private string _Name;
        private float _Size;
        private Color _Color;
        /// <summary>
        /// Regular doubles as "not set", so an override cannot turn a bold source font back to
        /// regular.
        /// </summary>
        private FontStyle _Style;
        private int _charset;

        public SkinFont()
        {
            _Color = Color.Empty;
        }

        public SkinFont(SkinFont Source) : this()
        {
            Assign(Source);
        }

        public void Assign(SkinFont Source)
        {
            _Name = Source._Name;
            _Size = Source._Size;
            _Color = Source.Color;
            _Style = Source._Style;
            _charset = Source._charset;
        }

        /// <summary>
        /// Takes name, size, style and charset from a System.Drawing.Font but leaves the skin
        /// colour as it was.
        /// </summary>
        public void Assign(Font font)
        {
            _Name = font.Name;
            _Size = font.Size;
            _Style = font.Style;
            _charset = font.GdiCharSet;
        }

        // 获取 GDI 类型的字体
        internal WindowsFont GetGdiFont(Font SrcFont, ref Color ForeColor)
        {
            // Example: an empty name, size 12 and style Regular over a 9pt bold source font yield
            // the source name at 12pt bold.
            string fName = _Name;
            if (string.IsNullOrEmpty(_Name)) fName = SrcFont.Name;

            float fSize = _Size;
            if (fSize == 0) fSize = SrcFont.Size;

            FontStyle fStyle = _Style;
            if (_Style == FontStyle.Regular) fStyle = SrcFont.Style;

            WindowsFont result;
            // If the native font cannot be created from the merged values, it falls back to
            // converting the source font unchanged instead of failing the call.
            try
            {
                result = new WindowsFont(fName, fSize, fStyle);
            }
            catch
            {
                result = WindowsFont.FromFont(SrcFont);
            }

            // ForeColor is overwritten only when the skin sets a colour; otherwise the caller's
            // value passes through untouched.
            if (!(_Color.IsEmpty))
                ForeColor = _Color;

            return result;
        }


        // 克隆
        public object Clone()
        {
            return new SkinFont(this);
        }

        // 从标记中读取
        public bool LoadFromTag(XmlElement Node)
        {
            _Name = SkinUtils.GetXmlNodeAttribute(Node, "Name");

            // A missing Size or Charset reads as 0, the unset value.
            _Size = SkinUtils.StrToFloatDef(SkinUtils.GetXmlNodeAttribute(Node, "Size"), 0);

            string clr = SkinUtils.GetXmlNodeAttribute(Node, "Color");
            _Color = SkinUtils.StrToColorDef(clr, Color.Empty);

            _Style = SkinUtils.StrToFontStyle(SkinUtils.GetXmlNodeAttribute(Node, "Style"));

            _charset = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Charset"), 0);
            // Reports whether the tag carried a name, size or colour; a tag with only Style or
            // Charset returns false, even though IsValid counts Style.
            return (!string.IsNullOrEmpty(_Name) || _Size != 0 || !_Color.IsEmpty);
        }

        // 将皮肤字体保存至 xml 元素中
        public bool SaveToTag(XmlElement Node)
        {
            // Each attribute is written only when it differs from its unset value, so saving a
            // default font produces an empty element and loading that element restores the same
            // defaults.
            if (!string.IsNullOrEmpty(_Name))
            {
                Node.SetAttribute("Name", _Name);
            }

            if (_Size != 0)
            {
                Node.SetAttribute("Size", _Size.ToString());
            }
            if (!(Color.IsEmpty))
            {
                Node.SetAttribute("Color", SkinUtils.ColorToStr(_Color));
            }

            if (_Style != FontStyle.Regular)
            {
                Node.SetAttribute("Style", _Style.ToString());
            }
            if (_charset != 0)
            {
                Node.SetAttribute("Charset", _charset.ToString());
            }

            return true;
        }

        /// <summary>
        /// Compares all five public properties; Name uses string equality, so a null name and an
        /// empty name differ.
        /// </summary>
        public bool Equals(SkinFont other)
        {
            return Name == other.Name &&
                Size == other.Size &&
                Color == other.Color &&
                Style == other.Style &&
                Charset == other.Charset;
        }

        #region 属性

        // 名称
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        // 大小
        [DefaultValue(0.0f)]
        public float Size
        {
            get { return _Size; }
            set { _Size = value; }
        }

        // 颜色
        [DefaultValue(typeof(Color), "")]
        public Color Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        // 字体风格
        [DefaultValue(FontStyle.Regular)]
        public FontStyle Style
        {
            get { return _Style; }
            set { _Style = value; }
        }

        // 点阵
        [DefaultValue(0)]
        public int Charset
        {
            get { return _charset; }
            set { _charset = value; }
        }

        // 是否为有效的字体
        [Browsable(false)]
        public bool IsValid
        {
            // Any name, a positive size, a colour, or a non-Regular style makes the font count as
            // set; Charset alone does not.
            get { return (!string.IsNullOrEmpty(_Name) || _Size > 0 || !_Color.IsEmpty || _Style!=FontStyle.Regular); }
        }
        #endregion

    }
}
