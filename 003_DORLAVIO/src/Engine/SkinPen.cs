/*
 * Stores a pen colour, dash style and width, builds a native GDI pen or a System.Drawing Pen from
 * them, and round-trips them through XML attributes. The two builders translate SkinPenStyle
 * through separate switches, and the overloads without a colour reuse the stored one. The defaults
 * are an empty colour, Solid and width 1, and SaveToTag omits any value still at its default.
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
    // 画笔相关类
    // =================================================================

    // 绘图边框类
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinPen>))]
    public class SkinPen : ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// Color.Empty marks an unset colour; IsValid counts colour or style, not width, as making
        /// the pen set.
        /// </summary>
        private Color _color;
        private SkinPenStyle _style;
        private float _width;

        // 构造函数，初始化关键参数
        public SkinPen()
        {
            _color = Color.Empty;
            _style = SkinPenStyle.Solid;
            _width = 1;
        }

        // 构造函数
        public SkinPen(SkinPen Source) : this()
        {
            Assign(Source);
        }

        // 赋值函数
        public void Assign(SkinPen Source)
        {
            // Copies all three settings; shared by the copy constructor and Clone.
            _color = Source._color;
            _style = Source._style;
            _width = Source._width;
        }

        // 克隆
        public object Clone()
        {
            return new SkinPen(this);
        }

        // 获取此画笔的 GDI 句柄
        internal WindowsPen GetGdiPen()
        {
            return GetGdiPen(_color);
        }

        // 获取此画笔的 GDI 句柄
        internal WindowsPen GetGdiPen(Color penColor)
        {
            WindowsPenStyle fStyle;
            // Solid maps to the Cosmetic pen style, and any value not listed becomes the Null
            // style.
            switch (_style)
            {
                case SkinPenStyle.Solid:
                    fStyle = WindowsPenStyle.Cosmetic;
                    break;
                case SkinPenStyle.Dash:
                    fStyle = WindowsPenStyle.Dash;
                    break;
                case SkinPenStyle.Dot:
                    fStyle = WindowsPenStyle.Dot;
                    break;
                case SkinPenStyle.DashDot:
                    fStyle = WindowsPenStyle.DashDot;
                    break;
                case SkinPenStyle.DashDotDot:
                    fStyle = WindowsPenStyle.DashDotDot;
                    break;
                default:
                    fStyle = WindowsPenStyle.Null;
                    break;
            }

            // The width is truncated to whole pixels: 2.7 becomes 2, and 0.5 becomes 0.
            return new WindowsPen(null, fStyle, (int)(_width), penColor);
        }


        // 获取此画笔
        public Pen GetPen(Color penColor)
        {
            // The pen keeps the float width unchanged. Styles not listed in the switch keep the
            // new Pen's default solid dashing. The caller owns the result and must dispose it.
            Pen result = new Pen(penColor, Width);

            switch (_style)
            {
                case SkinPenStyle.Solid:
                    result.DashStyle = System.Drawing.Drawing2D.DashStyle.Solid;
                    break;
                case SkinPenStyle.Dash:
                    result.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;
                    break;
                case SkinPenStyle.Dot:
                    result.DashStyle = System.Drawing.Drawing2D.DashStyle.Dot;
                    break;
                case SkinPenStyle.DashDot:
                    result.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDot;
                    break;
                case SkinPenStyle.DashDotDot:
                    result.DashStyle = System.Drawing.Drawing2D.DashStyle.DashDotDot;
                    break;
            }
            return result;
        }

        public Pen GetPen()
        {
            return GetPen(this.Color);
        }


        // 从标记中读取
        public bool LoadFromTag(XmlElement Node)
        {
            // Missing attributes fall back to an empty colour and width 1, the constructor
            // defaults; always returns true.
            _color = SkinUtils.StrToColorDef(SkinUtils.GetXmlNodeAttribute(Node, "Color"), Color.Empty);
            _style = SkinUtils.StrToPenStyle(SkinUtils.GetXmlNodeAttribute(Node, "Style"));
            _width = SkinUtils.StrToFloatDef(SkinUtils.GetXmlNodeAttribute(Node, "Width"), 1);
            return true;
        }

        // 将设置保存至元素中
        public bool SaveToTag(XmlElement Node)
        {

            if (!Color.IsEmpty)
            {
                Node.SetAttribute("Color", SkinUtils.ColorToStr(_color));
            }

            if (Style != SkinPenStyle.Solid)
            {
                Node.SetAttribute("Style", _style.ToString());
            }

            // Width is compared exactly against 1, so a width of 1 is omitted and reloads as 1
            // through the load fallback.
            if (_width != 1)
            {
                Node.SetAttribute("Width", _width.ToString());
            }
            return true;
        }

        #region 属性
        // 画笔颜色
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        // 画笔风格
        [DefaultValue(SkinPenStyle.Solid)]
        public SkinPenStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        // 画笔宽度(象素)
        [DefaultValue(1f)]
        public float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        // 属性是否为空, 可序列化属性
        [Browsable(false)]
        public bool IsValid
        {
            // Width does not count: a pen that differs only in width reports false.
            get { return !_color.IsEmpty || _style != SkinPenStyle.Solid; }
        }
        #endregion
    }
}
