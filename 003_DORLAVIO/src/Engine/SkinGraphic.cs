/*
 * Holds one skinned shape (a rectangle, rounded rectangle, ellipse, or horizontal or vertical
 * line) with its own pen and brush. It reads and writes the shape as an XML element and paints it
 * into a rectangle. SkinGraphics is a list of these shapes; it loads and saves them as child
 * Graphic elements and copies them one by one through Clone. Painting has two paths: the
 * IDeviceContext overload draws with GDI wrappers and hands the work to the Graphics overload when
 * alpha or transparency is involved. Both overloads have to stay in step on shapes and render
 * styles.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.ComponentModel;
using DORLAVIO.Forms;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using DORLAVIO.GDI;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// A shape description that owns its pen and brush objects for its whole life: the constructor
    /// creates them and every later change goes through Assign, so callers holding Pen or Brush
    /// keep seeing the same instances.
    /// </summary>
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinGraphic>))]
    public class SkinGraphic : ICloneable, ISkinSerialiable
    {
        private SkinPen _Pen;
        private SkinBrush _Brush;
        private SkinGraphicType _type;
        /// <summary>
        /// _width and _height are read only by RoundRect, as the corner size passed to the
        /// rounded-rectangle routines; the other shapes ignore them, and they never size the shape
        /// itself.
        /// </summary>
        private int _width;
        private int _height;

        public SkinGraphic()
        {
            _Pen = new SkinPen();
            _Brush = new SkinBrush();
        }
        /// <summary>
        /// Calls this() first so that _Pen and _Brush exist before Assign copies into them; without
        /// it Assign would dereference null fields.
        /// </summary>
        public SkinGraphic(SkinGraphic Source)
            : this()
        {
            Assign(Source);
        }
        /// <summary>
        /// Copies every field from Source, with pen and brush copied through their own Assign into
        /// this graphic's existing objects, so the two graphics never share a pen or brush
        /// reference.
        /// </summary>
        public void Assign(SkinGraphic Source)
        {
            _type = Source._type;
            _Pen.Assign(Source._Pen);
            _Brush.Assign(Source._Brush);
            _width = Source._width;
            _height = Source._height;
        }

        public object Clone()
        {
            return new SkinGraphic(this);
        }

        public bool LoadFromTag(XmlElement Node)
        {
            bool result = false;


            // A missing Width or Height falls back to 0 through StrToIntDef, matching SaveToTag,
            // which leaves them out when they are not positive.
            _type = SkinUtils.StrToSkinGraphicType(SkinUtils.GetXmlNodeAttribute(Node, "Type"));
            _width = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Width"), 0);
            _height = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Height"), 0);

            // Only element children are examined; text and comment nodes are skipped, and elements
            // named anything other than Pen or Brush are ignored.
            foreach (XmlNode node in Node.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element)
                {
                    XmlElement el = (XmlElement)node;
                    if (SkinUtils.SameText(el.Name, "Pen"))
                    {
                        _Pen.LoadFromTag(el);
                    }
                    else if (SkinUtils.SameText(el.Name, "Brush"))
                    {
                        _Brush.LoadFromTag(el);
                    }
                }
            }

            return result;
        }

        public bool SaveToTag(XmlElement Node)
        {
            bool result = false;

            // Type is always written, while Width and Height are written only when positive, so a
            // zero or negative size is not saved and reloads as 0.
            Node.SetAttribute("Type", _type.ToString());

            if (_width > 0)
                Node.SetAttribute("Width", _width.ToString());
            if (_height > 0)
                Node.SetAttribute("Height", _height.ToString());

            // Pen and Brush child elements are written only when valid, and each is appended to
            // the node before being filled; a graphic with neither saves as a bare element
            // carrying only attributes.
            if (_Pen.IsValid)
            {
                XmlElement el = Node.OwnerDocument.CreateElement("Pen");
                Node.AppendChild(el);
                _Pen.SaveToTag(el);
            }
            if (_Brush.IsValid)
            {
                XmlElement el = Node.OwnerDocument.CreateElement("Brush");
                Node.AppendChild(el);
                _Brush.SaveToTag(el);
            }

            result = true;

            return result;
        }

        /// <summary>
        /// Draws with GDI on a device context, and switches to GDI+ when the context asks for
        /// transparency or the pen or brush colour is not fully opaque, since only the GDI+ path
        /// takes the alpha into account. An ellipse with a brush but no valid pen also goes to GDI+.
        /// </summary>
        public bool Draw(IDeviceContext DC, Rectangle rect, SkinRenderStyle renderStyle, Color shadowColor)
        {
            bool result = false;

            // Transparency is requested in one of two ways: directly, when the context implements
            // IDeviceContext2, or through the device context of a WindowsGraphics; any other
            // context counts as not requesting it.
            bool supportTransparency = false;
            IDeviceContext2 DC2 = DC as IDeviceContext2;
            if (DC2 != null)
            {
                supportTransparency = DC2.RenderTransparency;
            }
            else
            {
                WindowsGraphics wg = DC as WindowsGraphics;
                if (wg != null)
                {
                    supportTransparency = wg.DeviceContext.RenderTransparency;
                }
            }

            if (supportTransparency ||
                (Pen.IsValid && Pen.Color.A < 255) ||
                (Brush.IsValid && Brush.Color.A < 255) ||
                (_type == SkinGraphicType.Ellipse && !Pen.IsValid && Brush.IsValid))
            {
                // Borrows the HDC, wraps it in a Graphics for the GDI+ overload, and releases it
                // in finally so the context is handed back even if drawing throws.
                IntPtr hdc = DC.GetHdc();
                try
                {
                    using (Graphics g = Graphics.FromHdc(hdc))
                    {
                        result = this.Draw(g, rect, renderStyle, shadowColor);
                    }
                }
                finally
                {
                    DC.ReleaseHdc();
                }
                return result;
            }

            WindowsPen pen = null;
            WindowsBrush brush = null;
            // The render style picks the colours: Grayscale turns the pen and brush colours to
            // grey, SingleColor paints both in shadowColor, and any other style uses the
            // configured colours. Both objects are disposed in the finally below.
            switch (renderStyle)
            {
                case SkinRenderStyle.Grayscale:
                    pen = Pen.GetGdiPen(SkinControlPaint.GetGrayColor(Pen.Color));
                    brush = Brush.GetGdiBrush(SkinControlPaint.GetGrayColor(Brush.Color));
                    break;
                case SkinRenderStyle.SingleColor:
                    pen = Pen.GetGdiPen(shadowColor);
                    brush = Brush.GetGdiBrush(shadowColor);
                    break;
                default:
                    pen = Pen.GetGdiPen();
                    brush = Brush.GetGdiBrush();
                    break;
            }

            try
            {
                // The wrapper keeps the context's clipping and translate transform, so rect is
                // interpreted in the same coordinates the caller uses.
                using (WindowsGraphicsWrapper gr = new WindowsGraphicsWrapper(DC, TextFormatFlags.PreserveGraphicsClipping | TextFormatFlags.PreserveGraphicsTranslateTransform))
                {
                    WindowsGraphics G = gr.WindowsGraphics;
                    switch (_type)
                    {
                        // Fill comes before outline so the pen is drawn on top of the brush; the
                        // same order holds for RoundRect.
                        case SkinGraphicType.Rectangle:
                            if (Brush.IsValid)
                                G.FillRectangle(brush, rect);

                            if (Pen.IsValid)
                                G.DrawRectangle(pen, rect);

                            result = true;
                            break;
                        case SkinGraphicType.RoundRect:
                            if (Brush.IsValid)
                                G.FillRoundRectangle(brush, rect, _width, _height);

                            if (Pen.IsValid)
                                G.DrawRoundRectangle(pen, rect, _width, _height);

                            result = true;
                            break;
                        // The ellipse is drawn only when the pen is valid, and the fill comes in
                        // the same call; with no valid pen a filled ellipse is drawn by the GDI+ path.
                        case SkinGraphicType.Ellipse:
                            if (Pen.IsValid)
                                G.DrawAndFillEllipse(pen, brush, rect);

                            result = true;
                            break;
                        // The horizontal line runs along the top edge from rect.Left to
                        // rect.Right, and the vertical line runs down the left edge to
                        // rect.Bottom; both use only the pen.
                        case SkinGraphicType.HorizontalLine:
                            if (Pen.IsValid)
                                G.DrawLine(pen, rect.Location, new Point(rect.Right, rect.Top));

                            result = true;
                            break;
                        case SkinGraphicType.VerticalLine:
                            if (Pen.IsValid)
                                G.DrawLine(pen, rect.Location, new Point(rect.Left, rect.Bottom));
                            break;
                    }
                }
            }
            finally
            {
                if (pen != null) pen.Dispose();
                if (brush != null) brush.Dispose();
            }

            return result;
        }

        /// <summary>
        /// Draws through GDI+ with antialiasing, then puts the caller's SmoothingMode back before
        /// returning.
        /// </summary>
        public bool Draw(Graphics Canvas, Rectangle rect, SkinRenderStyle RenderStyle, System.Drawing.Color ShadowColor)
        {
            SmoothingMode oldSM = Canvas.SmoothingMode;
            Canvas.SmoothingMode = SmoothingMode.AntiAlias;

            bool result = false;
            System.Drawing.Pen pen = null;
            System.Drawing.Brush brush = null;
            switch (RenderStyle)
            {
                case SkinRenderStyle.Grayscale:
                    pen = Pen.GetPen(SkinControlPaint.GetGrayColor(Pen.Color));
                    brush = Brush.GetBrush(SkinControlPaint.GetGrayColor(Brush.Color));
                    break;
                case SkinRenderStyle.SingleColor:
                    pen = Pen.GetPen(ShadowColor);
                    brush = Brush.GetBrush(ShadowColor);
                    break;
                default:
                    pen = Pen.GetPen();
                    brush = Brush.GetBrush();
                    break;
            }

            switch (_type)
            {
                case SkinGraphicType.Rectangle:
                    // GDI+ outlines a rectangle of width w across w + 1 pixels, so width and
                    // height are shrunk by one to keep the outline inside rect: a 10 by 10 rect
                    // becomes 9 by 9, and its outline covers pixels 0 to 9. The fill shrinks with
                    // it. rect is a struct copy, so the caller's rectangle is unchanged.
                    rect.Width -= 1;
                    rect.Height -= 1;
                    if (Brush.IsValid)
                        Canvas.FillRectangle(brush, rect);

                    if (Pen.IsValid)
                        Canvas.DrawRectangle(pen, rect);

                    result = true;
                    break;
                case SkinGraphicType.RoundRect:
                    rect.Width -= 1;
                    rect.Height -= 1;
                    if (Brush.IsValid)
                        SkinControlPaint.FillRoundRectangle(Canvas, brush, rect, new Size(_width, _height));

                    if (Pen.IsValid)
                        SkinControlPaint.DrawRoundRectange(Canvas, pen, rect, new Size(_width, _height));

                    result = true;
                    break;
                case SkinGraphicType.Ellipse:
                    rect.Width -= 1;
                    rect.Height -= 1;
                    if (Brush.IsValid)
                        Canvas.FillEllipse(brush, rect);

                    if (Pen.IsValid)
                        Canvas.DrawEllipse(pen, rect);

                    result = true;
                    break;
                // Lines skip the one-pixel shrink and reach the full rect.Right or rect.Bottom.
                case SkinGraphicType.HorizontalLine:
                    if (Pen.IsValid)
                        Canvas.DrawLine(pen, rect.Location, new Point(rect.Right, rect.Top));

                    result = true;
                    break;
                case SkinGraphicType.VerticalLine:
                    if (Pen.IsValid)
                        Canvas.DrawLine(pen, rect.Location, new Point(rect.Left, rect.Bottom));
                    break;
            }

            // The smoothing mode is restored before the pen and brush are disposed, so the
            // caller's Graphics leaves in the state it arrived in.
            Canvas.SmoothingMode = oldSM;

            if (pen != null) pen.Dispose();
            if (brush != null) brush.Dispose();

            return result;
        }

        #region Properties
        /// <summary>
        /// Both setters here and on Brush pass value to Assign on the existing field instead of
        /// replacing it, so the object returned by the getter stays the same for the graphic's
        /// life.
        /// </summary>
        public SkinPen Pen
        {
            get { return _Pen; }
            set { _Pen.Assign(value); }
        }

        public SkinBrush Brush
        {
            get { return _Brush; }
            set { _Brush.Assign(value); }
        }

        [System.ComponentModel.DefaultValue(SkinGraphicType.Rectangle)]
        public SkinGraphicType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int Width
        {
            get { return _width; }
            set { _width = value; }
        }

        [System.ComponentModel.DefaultValue(0)]
        public int Height
        {
            get { return _height; }
            set { _height = value; }
        }
        #endregion

    }
    /// <summary>
    /// A list of graphics whose copy operations clone each item, so a copied list shares no
    /// SkinGraphic with its source.
    /// </summary>
    public class SkinGraphics : List<SkinGraphic>
    {
        public SkinGraphics()
        {
        }
        public SkinGraphics(SkinGraphics Source)
        {
            Assign(Source);
        }

        public void Assign(SkinGraphics Source)
        {
            // Clearing first makes Assign replace the contents rather than append to them.
            Clear();
            foreach (SkinGraphic gr in Source)
            {
                Add((SkinGraphic)gr.Clone());
            }
        }

        public object Clone()
        {
            return new SkinGraphics(this);
        }

        /// <summary>
        /// Rebuilds the list from child elements named Graphic, in document order, skipping any
        /// other children.
        /// </summary>
        internal bool LoadFromTag(XmlElement Node)
        {
            Clear();
            foreach (XmlNode node in Node.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Element && SkinUtils.SameText(node.Name, "Graphic"))
                {
                    XmlElement el = (XmlElement)node;
                    SkinGraphic gr = new SkinGraphic();
                    gr.LoadFromTag(el);
                    Add(gr);
                }
            }
            return true;
        }

        /// <summary>
        /// Appends one Graphic element per item in list order, so a later LoadFromTag restores the
        /// same order; any existing children of Node are left in place.
        /// </summary>
        internal bool SaveToTag(XmlElement Node)
        {
            foreach (SkinGraphic gr in this)
            {
                XmlElement el = Node.OwnerDocument.CreateElement("Graphic");
                Node.AppendChild(el);
                gr.SaveToTag(el);
            }
            return true;
        }
    }
}
