/*
 * Holds a brush colour and fill style and turns them into either a native GDI brush (GetGdiBrush)
 * or a System.Drawing brush (GetBrush) through two parallel switches. The settings are stored as
 * XML attributes. Both getters create a new brush object on every call. The overloads without a
 * colour use the stored one, while passing a colour reuses the same style with a different tint.
 * An empty colour together with Solid style counts as unset in IsValid and writes nothing in
 * SaveToTag.
 */
using System;
using System.Xml;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;

using DORLAVIO.Forms;
using DORLAVIO.GDI;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    // =================================================================
    // 画刷类
    // =================================================================

    // 绘图画刷类
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinBrush>))]
    public class SkinBrush : ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// Color.Empty means no colour was set; it stays distinct from every real colour, including
        /// Transparent.
        /// </summary>
        private Color _color;
        private SkinBrushStyle _style;
        private float _width;

        public SkinBrush()
        {
            _color = Color.Empty;
            _style = SkinBrushStyle.Solid;
            _width = 1;
        }

        public SkinBrush(SkinBrush Source)
            : this()
        {
            Assign(Source);
        }

        /// <summary>
        /// Copies colour and style; the copy constructor and Clone both route through here.
        /// </summary>
        public void Assign(SkinBrush Source)
        {
            _color = Source._color;
            _style = Source._style;           
        }

        public object Clone()
        {
            return new SkinBrush(this);
        }

        public bool LoadFromTag(XmlElement Node)
        {
            // Missing attributes fall back to an empty colour and width 1. The style conversion
            // receives whatever string the attribute lookup yields. Always returns true.
            _color = SkinUtils.StrToColorDef(SkinUtils.GetXmlNodeAttribute(Node, "Color"), Color.Empty);
            _style = SkinUtils.StrToBrushStyle(SkinUtils.GetXmlNodeAttribute(Node, "Style"));
            _width = SkinUtils.StrToFloatDef(SkinUtils.GetXmlNodeAttribute(Node, "Width"), 1);
            return true;
        }

        public bool SaveToTag(XmlElement Node)
        {
            // Only non-default values are written, matching the conditions IsValid checks, so a
            // default brush leaves the element without attributes.
            if (!Color.IsEmpty)
            {
                Node.SetAttribute("Color", SkinUtils.ColorToStr(_color));
            }

            if (Style != SkinBrushStyle.Solid)
            {
                Node.SetAttribute("Style", _style.ToString());
            }
            return true;
        }

        #region 画刷操作函数

        // 获取画刷的 GDI 句柄
        internal WindowsBrush GetGdiBrush()
        {
            return GetGdiBrush(_color);
        }

        // 获取画刷的 GDI 句柄
        internal WindowsBrush GetGdiBrush(Color brushColor)
        {
            WindowsBrush result;
            // Each hatch style maps to the WindowsHatchBrushStyle of the same pattern, drawn in
            // brushColor; the null first argument is passed as is to every brush constructor.
            switch (_style)
            {
                case SkinBrushStyle.Solid:
                    result = new WindowsSolidBrush(null, brushColor);
                    break;
                // Clear ignores brushColor and yields a solid transparent brush.
                case SkinBrushStyle.Clear:
                    result = new WindowsSolidBrush(null, Color.Transparent);
                    break;
                case SkinBrushStyle.Horizontal:
                    result = new WindowsHatchBrush(null, WindowsHatchBrushStyle.Horizontal, brushColor);
                    break;
                case SkinBrushStyle.Vertical:
                    result = new WindowsHatchBrush(null, WindowsHatchBrushStyle.Vertical, brushColor);
                    break;
                case SkinBrushStyle.FDiagonal:
                    result = new WindowsHatchBrush(null, WindowsHatchBrushStyle.ForwardDiagonal, brushColor);
                    break;
                case SkinBrushStyle.BDiagonal:
                    result = new WindowsHatchBrush(null, WindowsHatchBrushStyle.BackwardDiagonal, brushColor);
                    break;
                case SkinBrushStyle.Cross:
                    result = new WindowsHatchBrush(null, WindowsHatchBrushStyle.Cross, brushColor);
                    break;
                case SkinBrushStyle.DiagCross:
                    result = new WindowsHatchBrush(null, WindowsHatchBrushStyle.DiagonalCross, brushColor);
                    break;
                // Styles not listed fall back to a solid brush in brushColor.
                default:
                    result = new WindowsSolidBrush(null, brushColor);
                    break;
            }
            return result;
        }


        // 获取此画刷
        public Brush GetBrush(Color brushColor)
        {
            Brush result = null;

            // Mirrors GetGdiBrush case for case with GDI+ types, so both outputs fill in the same
            // pattern. The returned Brush is new and disposable, and the caller owns it.
            switch (_style)
            {
                case SkinBrushStyle.Solid:
                    result = new SolidBrush(brushColor);
                    break;

                case SkinBrushStyle.Clear:
                    result = new SolidBrush(Color.Transparent);
                    break;

                case SkinBrushStyle.Horizontal:
                    result = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.Horizontal, brushColor);
                    break;

                case SkinBrushStyle.Vertical:
                    result = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.Vertical, brushColor);
                    break;

                case SkinBrushStyle.FDiagonal:
                    result = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.ForwardDiagonal, brushColor);
                    break;

                case SkinBrushStyle.BDiagonal:
                    result = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.BackwardDiagonal, brushColor);
                    break;

                case SkinBrushStyle.Cross:
                    result = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.Cross, brushColor);
                    break;

                case SkinBrushStyle.DiagCross:
                    result = new HatchBrush(System.Drawing.Drawing2D.HatchStyle.DiagonalCross, brushColor);
                    break;

                default:
                    result = new SolidBrush(brushColor);
                    break;
            }

            return result;
        }

        // 获取此画刷
        public Brush GetBrush()
        {
            // Uses the stored colour; if that is Color.Empty, the brush is built with the empty
            // value.
            return GetBrush(this.Color);
        }

        #endregion

        #region 属性

        // 画刷颜色
        public Color Color
        {
            get { return _color; }
            set { _color = value; }
        }

        // 画刷风格
        [DefaultValue(SkinBrushStyle.Solid)]
        public SkinBrushStyle Style
        {
            get { return _style; }
            set { _style = value; }
        }

        // 属性是否为空, 可序列化
        [Browsable(false)]
        public bool IsValid
        {
            // True when either the colour or the style differs from the constructor defaults.
            get { return !_color.IsEmpty || _style != SkinBrushStyle.Solid; }
        }
        #endregion
    }
}
