/*
 * Models a skin as a tree loaded from and saved to XML: a file owns items, an item owns parts, a
 * map list and slices, and a slice is a rectangle cut from an image. The image reference is
 * resolved upward: a slice asks its item, and the item falls back to its file when it has no valid
 * image of its own. Each list's Add sets the owner on the child, so a child can walk back up the
 * tree. Loading replaces items and parts, and saving rebuilds a "Skin" root element from the same
 * tree. Drawing a slice chooses a GDI+ or GDI renderer, depending on the image's pixel format and
 * the target size.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;
using System.IO;
using DORLAVIO.Forms;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// A named rectangle inside the owning item's image, with stretch margins and an optional color
    /// key, that can be drawn at any size.
    /// </summary>
    public class SkinItemSlice : ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// 此切片所在的项
        /// </summary>
        SkinItem owner;
        /// <summary>
        /// Optional name. Find, GetSlice(String) and Caption use it, and SaveToTag writes it only
        /// when it is non-empty.
        /// </summary>
        string id;
        /// <summary>
        /// Source rectangle in image pixels. A Rectangle.Empty value (all four fields zero) means
        /// the slice is undefined, and GetWindowsBitmap then returns null.
        /// </summary>
        Rectangle bounds;
        /// <summary>
        /// Stretch margins, passed to the renderers as both the source and the destination margins.
        /// </summary>
        SkinMargins margins;
        /// <summary>
        /// 模块颜色
        /// </summary>
        Color transparentColor;

        /// <summary>
        /// Margins start as new SkinMargins(false) and the transparent color starts as Color.Empty,
        /// so Draw picks Alpha or None mode until a color key is set.
        /// </summary>
        public SkinItemSlice(SkinItem owner)
        {
            this.owner = owner;
            this.margins = new SkinMargins(false);
            this.transparentColor = Color.Empty;
        }

        /// <summary>
        /// Chains to the owner constructor first, so the owner is set and Assign's null-owner
        /// branch is not taken for a non-null source owner.
        /// </summary>
        public SkinItemSlice(SkinItemSlice Source)
            : this(Source.owner)
        {
            Assign(Source);
        }

        /// <summary>
        /// A slice that already has an owner keeps it; only an ownerless slice takes the source's
        /// owner. The other four fields are always overwritten.
        /// </summary>
        public void Assign(SkinItemSlice Source)
        {
            if (owner == null)
                owner = Source.owner;
            id = Source.id;
            bounds = Source.bounds;
            margins = Source.margins;
            transparentColor = Source.transparentColor;
        }

        /// <summary>
        /// 拷贝一个切片的值。
        /// </summary>
        /// <returns>复制</returns>
        public object Clone()
        {
            // The clone gets the same owner but is not added to the owner's slice list, so its
            // Index is -1 until it is added.
            return new SkinItemSlice(this);
        }

        #region 从文件加载或保存到文件

        /// <summary>
        /// Always returns true; missing or unparsable attributes fall back to 0 or Color.Empty
        /// instead of failing.
        /// </summary>
        public bool LoadFromTag(XmlElement Node)
        {
            id = SkinUtils.GetXmlNodeAttribute(Node, "Id");
            // Reads the separate Left/Top/Width/Height attributes first. SaveToTag never writes
            // these, so files saved by this class leave all four at 0.
            bounds.X = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Left"), 0);
            bounds.Y = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Top"), 0);
            bounds.Width = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Width"), 0);
            bounds.Height = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Height"), 0);
            String rectStr = SkinUtils.GetXmlNodeAttribute(Node, "rect");
            // "rect" is used only when the four separate attributes left the bounds entirely zero.
            // For example, with no Left/Top/Width/Height and rect present, the bounds come from
            // rect; with Width="5" present, rect is ignored.
            if (!String.IsNullOrEmpty(rectStr) && bounds.IsEmpty)
            {
                SkinUtils.StrToRect(rectStr, ref bounds);
            }
            transparentColor = SkinUtils.StrToColorDef(SkinUtils.GetXmlNodeAttribute(Node, "TransparentColor"), Color.Empty);

            XmlElement child;
            // Only element children are examined, and among them only "Margins" (compared by
            // SameText); other children are ignored.
            foreach (XmlNode childNode in Node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    child = childNode as XmlElement;
                    if (SkinUtils.SameText(childNode.Name, "Margins"))
                    {
                        margins.LoadFromTag(child);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the bounds as a single "rect" attribute, which LoadFromTag reads back because the
        /// four separate attributes are then absent. Returns true in every case.
        /// </summary>
        public bool SaveToTag(XmlElement Node)
        {
            if (!String.IsNullOrEmpty(id))
            {
                Node.SetAttribute("Id", id);
            }
            Node.SetAttribute("rect", SkinUtils.RectToStr(bounds));
            if (!transparentColor.IsEmpty)
            {
                Node.SetAttribute("TransparentColor", SkinUtils.ColorToStr(transparentColor));
            }
            // A "Margins" child is written only for valid margins, so invalid margins are dropped
            // on save.
            if (margins.IsValid)
            {
                margins.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Margins"));
            }
            return true;
        }
        #endregion

        #region 依赖于GDI平台的函数
        /// <summary>
        /// The image comes from the owner's resolution chain (the item's own image, else its
        /// file's). Returns null without an owner or without a valid reference.
        /// </summary>
        internal Bitmap GetImage()
        {
            if (owner != null)
            {
                SkinImageRef imgRef = owner.GetValidSkinImageRef();
                if (imgRef != null)
                {
                    return imgRef.Image;
                }
            }
            return null;
        }

        /// <summary>
        /// Draws with GDI+ onto a Graphics, stretching the whole bounds into rect. Nothing is drawn
        /// when no image resolves.
        /// </summary>
        public void Draw(Graphics Canvas, Rectangle rect, byte sourceConstantAlpha)
        {
            Bitmap Source = GetImage();
            if (Source != null)
            {
                SkinTransMode TransMode;
                // The transparency mode is chosen in this order: a set color key gives Mask;
                // otherwise a 32bpp ARGB bitmap gives Alpha; anything else gives None.
                if (!transparentColor.IsEmpty)
                    TransMode = SkinTransMode.Mask;
                else if(Source.PixelFormat == PixelFormat.Format32bppArgb)
                    TransMode = SkinTransMode.Alpha;
                else
                    TransMode = SkinTransMode.None;

                Rectangle SourceBounds = this.bounds;

                GPImageStretchBltRenderer renderer = new GPImageStretchBltRenderer(
                    Source, SourceBounds, margins, margins, TransMode, transparentColor);
                renderer.Blt(Canvas, rect, SkinStretchMode.Full, SkinRenderStyle.Normal, Color.Empty
                    ,sourceConstantAlpha);
            }
        }


        /// <summary>
        /// Same resolution as GetImage, but returns the reference's GDIBitmap form for the GDI
        /// renderer.
        /// </summary>
        internal DORLAVIO.GDI.WindowsBitmap GetGdiImage()
        {
            if (owner != null)
            {
                SkinImageRef imgRef = owner.GetValidSkinImageRef();
                if (imgRef != null)
                {
                    DORLAVIO.GDI.WindowsBitmap gdiBmp = imgRef.GDIBitmap;
                    return gdiBmp;
                }
            }
            return null;
        }
        
        /// <summary>
        /// Windows版渲染图像
        /// </summary>
        public void Draw(IDeviceContext DC, Rectangle rect)
        {
            // Full opacity: 255 is the maximum of the byte alpha.
            Draw(DC, rect, 255);
        }

        /// <summary>
        /// Draws onto a device context. It uses the GDI renderer unless the case below forces GDI+.
        /// </summary>
        public void Draw(IDeviceContext DC, Rectangle rect, byte sourceConstantAlpha)
        {
            Bitmap Source = GetImage();
            if (Source != null)
            {
                SkinTransMode TransMode;
                if (!transparentColor.IsEmpty)
                    TransMode = SkinTransMode.Mask;
                else if (Source.PixelFormat == PixelFormat.Format32bppArgb)
                    TransMode = SkinTransMode.Alpha;
                else
                    TransMode = SkinTransMode.None;

                Rectangle SourceBounds = this.bounds;

                // GDI+ is used only for an alpha image that is resized, has no margins, and is
                // larger than 2×2. For example, a 10×10 ARGB slice with empty margins drawn into
                // 20×20 goes through GDI+; the same slice drawn at 10×10, or a 2×2 slice, goes
                // through GDI.
                if (TransMode == SkinTransMode.Alpha 
                    && SourceBounds.Size != rect.Size && margins.IsEmpty
                    && SourceBounds.Width > 2 && SourceBounds.Height > 2)
                {
                    //自左至右，自上而下的多板渐变，无法用AlphaBlend实现
                    //这种情况采用GDI+进行渲染

                    IntPtr hdc = DC.GetHdc();
                    // GetHdc locks the context. The finally block disposes the Graphics before
                    // ReleaseHdc, so the handle is released even if Blt throws.
                    Graphics g = Graphics.FromHdc(hdc);
                    try
                    {
                        GPImageStretchBltRenderer renderer = new GPImageStretchBltRenderer(Source, SourceBounds, margins,
                            margins, TransMode, transparentColor);
                        renderer.Blt(g, rect, SkinStretchMode.Full, SkinRenderStyle.Normal, Color.Empty
                                ,sourceConstantAlpha);
                    }
                    finally
                    {
                        g.Dispose();
                        DC.ReleaseHdc();
                    }
                }
                else
                {
                    // The GDI path needs the GDI bitmap form of the same image; if none resolves,
                    // nothing is drawn.
                    DORLAVIO.GDI.WindowsBitmap wBmp = GetGdiImage();
                    if (wBmp != null)
                    {
                        GDIImageStretchBltRenderer renderer = new GDIImageStretchBltRenderer(
                            wBmp, SourceBounds, margins, margins, TransMode, transparentColor);
                        renderer.Blt(DC, rect, SkinStretchMode.Full, SkinRenderStyle.Normal, Color.Empty
                                    , sourceConstantAlpha);
                    }
                }
            }
        }


        /// <summary>
        /// 得到一个WindowsBitmap
        /// </summary>
        /// <returns>位图</returns>
        public DORLAVIO.GDI.WindowsBitmap GetWindowsBitmap(Size bitmapSize)
        {
            // Size.IsEmpty is true only when both dimensions are 0, so 0×5 passes this check while
            // 0×0 throws.
            if (bitmapSize.IsEmpty)
                throw new ArgumentException();

            Rectangle slSize = Bounds;
            // Returns null for an undefined slice (all-zero bounds) instead of drawing nothing.
            if (!slSize.IsEmpty)
            {
                Rectangle rect = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);
                // Renders the whole slice stretched into a fresh 32bpp ARGB buffer of the
                // requested size, at full opacity through Draw(DC, rect).
                using(var bmpDC = new DORLAVIO.GDI.BufferedDeviceContext(IntPtr.Zero ,rect, DORLAVIO.GDI.GDIPixelFormat.Format32bppArgb,false))
                {
                    Draw(bmpDC.DC, rect);
                    // ReleaseBitmap hands the bitmap out of the buffered context before the using
                    // block disposes it; the caller owns the returned bitmap.
                    return bmpDC.ReleaseBitmap();
                }
            }

            return null;
        }

        /// <summary>
        ///  将这个切片绘制到一张图标上。
        /// </summary>
        /// <returns>位图</returns>
        public Bitmap GetBitmap(Size bitmapSize)
        {
            // The intermediate WindowsBitmap is disposed by the using block once converted. A null
            // result from GetWindowsBitmap passes through the using without error and yields null.
            using (DORLAVIO.GDI.WindowsBitmap windowsBmp = GetWindowsBitmap(bitmapSize))
            {
                if (windowsBmp != null)
                {
                    Bitmap gdiBmp = windowsBmp.ToBitmap(true);
                    return gdiBmp;
                } return null;
            }
        }

        /// <summary>
        /// 把这个切片的值拷到一个新位图中，大小以绘制来设置。
        /// </summary>
        /// <returns>位图</returns>
        public Bitmap GetImageSlice(int width, int height)
        {
            // Copies exactly the Bounds region of the resolved image into a new bitmap through
            // BitmapUtils.CopyBitmapBits. Returns null when no image resolves.
            Bitmap source = GetImage();
            if (source != null)
            {
                Bitmap result;
                BitmapUtils.CopyBitmapBits(source, Bounds, out result);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Forwards the size's width and height to GetImageSlice(int, int).
        /// </summary>
        public Bitmap GetImageSlice(Size size)
        {
            return GetImageSlice(size.Width,size.Height);
        }

        /// <summary>
        /// Passes the slice's own Width and Height to GetImageSlice(int, int).
        /// </summary>
        public Bitmap GetImageSlice()
        {
            return GetImageSlice(Width, Height);
        }
        #endregion

        #region 属性
        [Browsable(false)]
        public SkinItem Owner
        {
            get { return owner; }
            // Internal so that the owning list's Add can re-parent slices.
            internal set
            {
                owner = value;
            }
        }

        public String Id
        {
            get { return id; }
            // The ChangeName notification is sent only on an actual change; assigning the same
            // string again is silent.
            set
            {
                if (value != id)
                {
                    id = value;
                    SkinEngine.SendNotification(this, SkinNotifyType.ChangeName);
                }
            }
        }

        [Browsable(false)]
        public String ImageName
        {
            // Delegates to the owner's ImageName, which falls back to the file's image name; the
            // owner must be set.
            get { return owner.ImageName; }
        }

        [Browsable(false)]
        public Int32 Index
        {
            // The position in the owner's slice list, or -1 when there is no owner or the slice is
            // not in that list.
            get 
            {
                if (owner != null)
                    return owner.Slices.IndexOf(this);
                return -1;
            }
        }

        [Browsable(false)]
        public String Caption
        {
            // Uses the Id when set, else the index in parentheses. For example, an unnamed third
            // slice shows "(2)", and an unowned one shows "(-1)".
            get
            {
                if (!String.IsNullOrEmpty(id))
                    return id;
                return String.Format("({0})", Index);
            }
        }

        [Browsable(false)]
        public Rectangle Bounds
        {
            get { return bounds; }
            // The setters below write the bounds field in place; no notification is sent for
            // geometry changes.
            set
            {
                bounds = value;
            }
        }

        
        [Browsable(false)]
        public Int32 Left
        {
            get { return bounds.Left; }
            set
            {
                bounds.X = value;
            }
        }

        [Browsable(false)]
        public Int32 Top
        {
            get { return bounds.Top; }
            set
            {
                bounds.Y = value;
            }
        }

        [Browsable(false)]
        public Int32 Width
        {
            get { return bounds.Width; }
            set
            {
                bounds.Width = value;
            }
        }

        [Browsable(false)]
        public Int32 Height
        {
            get { return bounds.Height; }
            set
            {
                bounds.Height = value;
            }
        }

        public Point Location
        {
            get { return bounds.Location; }
            set
            {
                bounds.Location = value;
            }
        }

        public Size Size
        {
            get { return bounds.Size; }
            set
            {
                bounds.Size = value;
            }
        }

        [Browsable(false)]
        public Size DisplaySize
        {
            // Scales the width and height separately with ScaleVarToScreen; the stored bounds stay
            // in source pixels.
            get
            {
                Size result = Size;
                result.Width = SkinUtils.ScaleVarToScreen(result.Width);
                result.Height = SkinUtils.ScaleVarToScreen(result.Height);
                return result;
            }
        }


        public SkinMargins Margins
        {
            get { return margins; }
            set
            {
                margins = value;
            }
        }

        [DefaultValue(typeof(Color), "")]
        public Color TransparentColor
        {
            get { return transparentColor; }
            set
            {
                transparentColor = value;
            }
        }
        #endregion
    }

    /// <summary>
    /// Slice list whose Add stamps the item's owner on each added slice.
    /// </summary>
    public class SkinSliceList :List<SkinItemSlice>, ICloneable
    {
        /// <summary>
        /// 所属的Skinitem
        /// </summary>
        SkinItem owner;

        /// <summary>
        /// The owner is fixed at construction and applied to every slice added through Add.
        /// </summary>
        public SkinSliceList(SkinItem owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// AddRange is the base List method, which bypasses the Add below. The copy holds the same
        /// slice objects, and their Owner is left unchanged.
        /// </summary>
        public SkinSliceList(SkinSliceList Source)
            : this(Source.owner)
        {
            this.AddRange(Source);
        }

        /// <summary>
        /// The slice objects are shared with Source, not cloned, and each is re-parented to this
        /// list's owner through Add.
        /// </summary>
        public void Assign(SkinSliceList Source)
        {
            Clear();
            foreach (SkinItemSlice item in Source)
            {
                this.Add(item);
            }
        }

        /// <summary>
        /// This method hides List.Add, so a call through a List&lt;SkinItemSlice&gt; reference adds
        /// the slice without setting Owner.
        /// </summary>
        public void Add(SkinItemSlice item)
        {
            base.Add(item);
            item.Owner = owner;
        }

        public object Clone()
        {
            return new SkinSliceList(this);
        }

        /// <summary>
        /// Returns the first slice whose Id matches by SameText, or null.
        /// </summary>
        public SkinItemSlice Find(String Id)
        {
            foreach (SkinItemSlice slice in this)
            {
                if (SkinUtils.SameText(slice.Id,Id))
                {
                    return slice;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// 一个SkinItem,包含了一套界面的皮肤
    /// </summary>
    public class SkinItem: ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// 所属的文件。
        /// </summary>
        SkinFile _Owner = null;
        /// <summary>
        /// SkinItem的名字
        /// </summary>
        String _Name = null;
        /// <summary>
        /// 继承自
        /// </summary>
        String _InheritFrom = null;
        /// <summary>
        /// Part的开始Id
        /// </summary>
        int _PartIdStart;

        /// <summary>
        /// 图像文件名
        /// </summary>
        SkinImageRef _Image;

        /// <summary>
        /// Part的列表
        /// </summary>
        SkinPartList _parts;

        /// <summary>
        /// 对应的其他Id的映射
        /// </summary>
        SkinMapList _MapList;

        /// <summary>
        /// 切片列表
        /// </summary>
        SkinSliceList _slices;

        /// <summary>
        /// 内部使用，用于继承，空的Part的StateCount为0,不能用于Find，也不能用于GetState
        /// </summary>
        SkinItemPart _dummyPart;

        /// <summary>
        /// 构造一个空的SkinItem.
        /// </summary>
        /// <param name="AOwner">拥有者</param>
        public SkinItem(SkinFile AOwner)
        {
            // The dummy part is created with id 0 before the other members; the comment on the
            // field says it is used for inheritance.
            this._Owner = AOwner;
            _dummyPart = new SkinItemPart(this, 0);
            _Image = new SkinImageRef(this);
            _parts = new SkinPartList(this);
            _MapList = new SkinMapList();
            _slices = new SkinSliceList(this);
        }

        /// <summary>
        /// 构造函数。通过拷贝一个现有的对象。
        /// </summary>
        /// <param name="Source">源。</param>
        public SkinItem(SkinItem Source)
            : this(Source._Owner)
        {
            // Runs after the owner constructor has built all the sub-objects, so Assign copies
            // into existing members instead of replacing them.
            this.Assign(Source);
        }

        /// <summary>
        /// 拷贝一个SkinItem的值。
        /// </summary>
        /// <param name="Source">源。</param>
        public void Assign(SkinItem Source)
        {
            // As with the slice, an item that already has an owner keeps it.
            if (_Owner == null)
            {
                _Owner = Source._Owner;
            }
            _Name = Source._Name;
            _dummyPart.Assign(Source._dummyPart);
            _InheritFrom = Source._InheritFrom;
            _PartIdStart = Source._PartIdStart;
            _Image.Assign(Source._Image);
            // Parts, map list and slices are copied through each list's Assign. For slices, that
            // shares the slice objects and re-parents them to this item.
            _parts.Assign(Source._parts);
            _MapList.Assign(Source._MapList);
            _slices.Assign(Source._slices);
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns>复制。</returns>
        public object Clone()
        {
            return new SkinItem(this);
        }
        #region 从文件加载或保存到文件

        /// <summary>
        /// 在内部从XmlTextReader中读取内容
        /// </summary>
        /// <param name="Node">XML标签。</param>
        /// <returns>加载结果</returns>
        public bool LoadFromTag(XmlElement Node)
        {
            // Attributes are read first so that the running part id starts from PartIdStart
            // (default 0) before any Part child is seen.
            this._Name = SkinUtils.GetXmlNodeAttribute(Node, "Name");
            _InheritFrom = SkinUtils.GetXmlNodeAttribute(Node, "InheritFrom");
            _PartIdStart = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "PartIdStart"), 0);
            int PartIdStart = _PartIdStart;
            _MapList.Clear();
            //需要先清除，不然会有重复。
            _parts.Clear();
            XmlElement child;
            foreach (XmlNode childNode in Node.ChildNodes)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    child = (XmlElement)childNode;
                    if (SkinUtils.SameText(childNode.Name, "Part"))
                    {
                        // Each part is constructed with the running id and then loaded. The next
                        // part starts from one past the id this part ended with: if a part loads
                        // as id 20, the following part starts at 21.
                        SkinItemPart part = new SkinItemPart(this,PartIdStart);
                        
                        part.LoadFromTag((XmlElement)childNode);
                        _parts.Add(part);
                        PartIdStart = part.Id;
                        PartIdStart++;
                    }
                    else if (SkinUtils.SameText(childNode.Name, "Slice"))
                    {
                        // Slices are appended to the existing list; only the map list and the
                        // parts are cleared before the loop.
                        SkinItemSlice slice = new SkinItemSlice(this);
                        slice.LoadFromTag(child);
                        _slices.Add(slice);
                    }
                    else if (SkinUtils.SameText(childNode.Name, "Graphic"))
                    {
                        // A "Graphic" child loads this item's own image reference, which takes
                        // priority over the file's image in GetValidSkinImageRef and ImageName.
                        _Image.LoadFromTag((XmlElement)childNode);
                    }
                    else if (SkinUtils.SameText(childNode.Name, "MapList"))
                    {
                        _MapList.LoadFromTag((XmlElement)childNode);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 在内部实现将内容写入XmlTextWriter.它会在一个已写了开头的XML元素中写入其值。
        /// </summary>
        /// <param name="Node">XML标签。</param>
        /// <returns>保存结果</returns>
        public bool SaveToTag(XmlElement Node)
        {
            // Attributes with their default values (empty names, PartIdStart 0) are omitted, and
            // LoadFromTag reads them back as the same defaults.
            if (!String.IsNullOrEmpty(_Name))
                Node.SetAttribute("Name", _Name);
            if (!String.IsNullOrEmpty(_InheritFrom))
                Node.SetAttribute("InheritFrom", _InheritFrom);
            if (_PartIdStart != 0) Node.SetAttribute("PartIdStart", _PartIdStart.ToString());
            if (_Image.IsValid)
                _Image.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Graphic"));
            // Each part gets a new "Part" element, written in list order, so on reload the running
            // id sequence follows the same order.
            foreach (SkinItemPart part in _parts)
            {
                part.SaveToTag(SkinUtils.AddChildElement(Node, "Part"));
            }
            if (this._MapList.Count > 0)
            {
                XmlElement maplistNode = SkinUtils.CheckAddChildElement(Node, "MapList");

                foreach (SkinMapItem mapItem in _MapList)
                {
                    mapItem.SaveToTag(SkinUtils.AddChildElement(maplistNode, "Item"));
                }
            }
            // Slices are written last, after Graphic, Part and MapList. Always returns true.
            foreach (SkinItemSlice slice in _slices)
            {
                slice.SaveToTag(SkinUtils.AddChildElement(Node, "Slice"));
            }
            return true;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 查找一个指定的part.如果没有找到返回方null.
        /// </summary>
        /// <param name="Id">Part的Id</param>
        /// <returns>SkinItemPart.</returns>
        public SkinItemPart Find(int Id)
        {
            // Looks the id up through the map list for the active language. If the mapped id has
            // no part, it retries the original id: id 5 mapped to 12 returns part 12 when it
            // exists, otherwise part 5.
            int OriId = Id;
            if (_MapList != null)
            {
                Id = _MapList.GetMapTo(Id, SkinEngine.ActiveLangID);
            }
            SkinItemPart result = _parts.Find(Id);
            if (result == null && OriId != Id)
            {
                result = _parts.Find(OriId);
            }
            return result;
        }

        /// <summary>
        /// 查找一个指定的part.如果没有找到返回方null.
        /// </summary>
        /// <param name="partName">Part的名字</param>
        /// <returns>SkinItemPart.</returns>
        public SkinItemPart Find(String partName)
        {
            // Case-insensitive name match via String.Compare with ignoreCase; returns the first
            // match and does not go through the map list.
            foreach (SkinItemPart part in _parts)
            {
                if (String.Compare(part.Name, partName, true) == 0)
                {
                    return part;
                }
            }
            return null;
        }

        /// <summary>
        /// 返回指定部分的指定的状态。
        /// </summary>
        /// <param name="Part">项目部分。在此版本中存在SBP_XXX开头的9里项目。</param>
        /// <param name="State">状态值，在此版本中存在一些以SXXX_IXXX开头的商品命名的值。</param>
        /// <returns>SkinItemState.</returns>
        public SkinItemState GetSkinState(int Part, int State)
        {
            SkinItemState result = null;
            SkinItemPart SI = this.Find(Part);
            if (SI != null)
            {
                // A state index outside 0..Count-1 yields null instead of throwing.
                if (State >= 0 && State < SI.States.Count)
                {
                    result = SI.States[State];
                }
            }
            return result;
        }

        /// <summary>
        /// 返回指定部分的状态，按指定的Enabled，Hot和Pressed状态来返回。
        /// </summary>
        /// <param name="Part">部分。</param>
        /// <param name="AEnabled">是否可用。</param>
        /// <param name="AHot">鼠标是否在URI元素上移动。</param>
        /// <param name="APressed">是否按钮被按下.</param>
        /// <returns>SkinItemState.</returns>
        public SkinItemState GetSkinState(int Part, bool AEnabled, bool AHot, bool APressed)
        {
            SkinItemState result = null;
            SkinItemPart SI = this.Find(Part);
            if (SI != null)
            {
                // The part picks its state from the three flags; this item only supplies the
                // mapped part lookup.
                result = SI.GetSkinState(AEnabled, AHot, APressed);
            }
            return result;
        }

        /// <summary>
        /// 如上，还包括是否有输入焦点的输入。
        /// </summary>
        /// <param name="Part">部分。</param>
        /// <param name="AEnabled">是否可用。</param>
        /// <param name="AHot">鼠标是否在URI元素上移动。</param>
        /// <param name="APressed">是否按钮被按下.</param>
        /// <param name="AFocused">有输入焦点</param>
        /// <returns>SkinItemState.</returns>
        public SkinItemState GetSkinState(int Part, bool AEnabled, bool AHot, bool APressed, bool AFocused)
        {
            SkinItemState result = null;
            SkinItemPart SI = this.Find(Part);
            if (SI != null)
            {
                result = SI.GetSkinState(AEnabled, AHot, APressed, AFocused);
            }
            return result;
        }

        public SkinItemState GetSkinState(string partName, int state)
        {
            // Looks up by name through the part list directly, so the map list is not applied
            // here.
            SkinItemPart part = _parts.Find(partName);
            if (part != null)
                return part.GetSkinState(state);
            return null;
        }

        /// <summary>
        /// 根据指定的索引获得切片。如果没有找到，返回null。
        /// </summary>
        /// <param name="Index">索引值</param>
        /// <returns>切片</returns>
        public SkinItemSlice GetSlice(int Index)
        {
            // An out-of-range index yields null instead of throwing.
            if (Index >= 0 && Index < _slices.Count)
            {
                return _slices[Index];
            }
            return null;
        }

        /// <summary>
        /// 根据指定的Id获得切片。如果没有找到，返回null。
        /// </summary>
        /// <param name="Id">Id值</param>
        /// <returns>切片</returns>
        public SkinItemSlice GetSlice(String Id)
        {
            return _slices.Find(Id);
        }

        /// <summary>
        /// Returns this item's image when valid, else the file's result, which is null when the
        /// file has no valid image either; the owning file must be set.
        /// </summary>
        internal SkinImageRef GetValidSkinImageRef()
        {
            if (_Image.IsValid)
            {
                return _Image;
            }
            else
            {
                return Owner.GetValidSkinImageRef();
            }
        }
        
        /// <summary>
        /// Follows the designer's ShouldSerialize{Property} convention, so Image is serialized only
        /// when the reference is valid.
        /// </summary>
        bool ShouldSerializeImage()
        {
            return _Image.IsValid;
        }

        #endregion
        #region 属性
        [Browsable(false)]
        public SkinFile Owner
        {
            get { return _Owner; }
            internal set
            {
                _Owner = value;
            }
        }

        /// <summary>
        /// SkinItem的名字。同一个skin file中的name是unique的。但在不同的文件中可能会出现不同
        /// </summary>
        public String Name
        {
            get { return _Name; }
            // As for slices, ChangeName is sent only when the name really changes.
            set
            {
                if (value != _Name)
                {
                    _Name = value;
                    SkinEngine.SendNotification(this, SkinNotifyType.ChangeName);
                }
            }
        }

        [Browsable(false)]
        public String Caption
        {
            get { return _Name; }
        }

        /// <summary>
        /// 图像文件名
        /// </summary>
        [Browsable(false)]
        public String ImageName
        {
            // Returns the file's image name when this item's own name is null or empty.
            get
            {
                // 优先级是 自己->Owner
                String result = Image.Name;
                if (string.IsNullOrEmpty(result))
                {
                    result = Owner.ImageName;
                }
                return result;
            }
        }

        public String InheritFrom
        {
            get { return _InheritFrom; }
            set
            {
                _InheritFrom = value;
            }
        }

        [DefaultValue(0)]
        public Int32 PartIdStart
        {
            get { return _PartIdStart; }
            set
            {
                _PartIdStart = value;
            }
        }

        /// <summary>
        /// 指定skinItem所使用的图像文件
        /// </summary>
        public SkinImageRef Image
        {
            get { return _Image; }
            // Null and the current value are ignored; a new reference is adopted by setting its
            // Owner to this item.
            set
            {
                if (value != _Image && value != null)
                {
                    _Image = value;
                    _Image.Owner = this;
                }
            }
        }

        public SkinPartList Parts
        {
            get { return _parts; }
        }

        /// <summary>
        /// 切片列表
        /// </summary>
        public SkinSliceList Slices
        {
            get { return _slices; }
        }

        [Browsable(false)]
        internal SkinItemPart DummyPart
        {
            get { return _dummyPart; }
        }

        public SkinMapList MapList
        {
            get { return _MapList; }
        }
        #endregion
    }

    /// <summary>
    /// SkinItem列表
    /// </summary>
    public class SkinItemList : List<SkinItem>, ICloneable
    {
        /// <summary>
        /// 所属的文件
        /// </summary>
        SkinFile owner;
        /// <summary>
        /// 构造一个空的SkintemList
        /// </summary>
        /// <param name="owner">所属的skinfile</param>
        public SkinItemList(SkinFile owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 构造一个空的SkinItemList，并从SourceList中拷贝值
        /// </summary>
        /// <param name="Source">源数据</param>
        public SkinItemList(SkinItemList Source)
            : this(Source.owner)
        {
            this.AddRange(Source);
        }

        /// <summary>
        /// 从源中拷贝内容，同时也会清除已有的项。
        /// </summary>
        /// <param name="Source">源列表</param>
        public void Assign(SkinItemList Source)
        {
            Clear();
            foreach (SkinItem item in Source)
            {
                this.Add(item);
                item.Owner = owner;
            }
        }

        /// <summary>
        /// Hides List.Add; a call through a List&lt;SkinItem&gt; reference skips the owner
        /// assignment.
        /// </summary>
        public void Add(SkinItem item)
        {
            base.Add(item);
            item.Owner = owner;
        }
        /// <summary>
        /// 拷贝内容
        /// </summary>
        /// <returns>拷贝</returns>
        public object Clone()
        {
            return new SkinItemList(this);
        }
        /// <summary>
        /// 根据名称检索索引
        /// </summary>
        /// <param name="AName">名称</param>
        /// <returns>索引,-1表示没找到。</returns>
        public int IndexOf(String AName)
        {
            for (int i = 0; i < this.Count; i++)
            {
                SkinItem item = this[i];
                if (SkinUtils.SameText(item.Name, AName))
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 查找
        /// </summary>
        /// <param name="AName">名字</param>
        /// <returns>SkinItem</returns>
        public SkinItem Find(String AName)
        {
            foreach (SkinItem item in this)
            {
                if (SkinUtils.SameText(item.Name, AName))
                {
                    return item;
                }
            }

            return null;
        }
    }

    /// <summary>
    /// Skin文件类
    /// </summary>
    public class SkinFile : ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// 此对象对应的文件名,此单元内有一部份信息存储在此文件内。
        /// </summary>
        private String _FileName;
        /// <summary>
        /// Directory part of the file name, set by LoadFromFile and the FileName setter and cleared
        /// by LoadSkinTemplateFromFile.
        /// </summary>
        private String _FilePath;
        /// <summary>
        /// 对象子集。
        /// </summary>
        SkinItemList _Items;
        /// <summary>
        /// 图像文件名
        /// </summary>
        SkinImageRef _Image;

        /// <summary>
        /// 标记即将废弃
        /// </summary>
        bool _markDiscard;

        /// <summary>
        /// Builds the image reference and the empty item list, both owned by this file.
        /// </summary>
        public SkinFile()
        {
            _Image = new SkinImageRef(this);
            _Items = new SkinItemList(this);
        }

        /// <summary>
        /// 构造函数。通过拷贝一个现有的对象。
        /// </summary>
        /// <param name="Source">源。</param>
        public SkinFile(SkinFile Source)
            : this()
        {
            // Runs after this() has built the image and item list, so Assign fills existing
            // objects.
            this.Assign(Source);
        }

        /// <summary>
        /// 拷贝一个SkinItem的值。
        /// </summary>
        /// <param name="Source">源。</param>
        public void Assign(SkinFile Source)
        {
            _FileName = Source._FileName;
            _FilePath = Source._FilePath;
            _Image.Assign(Source._Image);
            // Items are shared with Source, not deep-copied, and the item list's Assign switches
            // each shared item's Owner to this file.
            _Items.Assign(Source._Items);
        }

        /// <summary>
        /// 复制
        /// </summary>
        /// <returns>目标。</returns>
        public object Clone()
        {
            return new SkinFile(this);
        }

        /// <summary>
        /// 标记即将废弃，一次CacheManager，将会释放它
        /// </summary>
        public void MarkDiscard(bool Value)
        {
            // Only stores the flag, which is read back through IsDiscard.
            _markDiscard = Value;
        }
        #region 文件读写

        /// <summary>
        /// 从一个文件加载内容。此文件的名字同时也是对象的名字。
        /// </summary>
        /// <param name="AFileName">文件名,从默认的皮肤文件加载时，使用前缀@;如果以/开头表示以web服务器根目录为相对路径,cc/debug/abd/,/*.uif;如果没有指定路径，则默认为C:/skins/skinname/下.</param>
        /// <returns>加载结果</returns>
        public bool LoadFromFile(String AFileName)
        {
            // LoadSkinFile takes the name by ref and may return it resolved. On success the
            // resolved name and its directory are stored before parsing, so they are set even if
            // the root check then fails.
            XmlDocument doc = null;
            if (SkinEngine.SkinReader.LoadSkinFile(ref AFileName,ref doc))
            {
                _FileName = AFileName;
                _FilePath = Path.GetDirectoryName(AFileName);
                return InnerLoadFromDoc(doc);
            }
            return false;
        }


        public bool LoadFromXml(String xml)
        {
            // Parses the string directly; FileName and FilePath are left as they were.
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            return InnerLoadFromDoc(doc);
        }

        /// <summary>
        /// 加载一个皮肤文件。其文件名是内部使用的。NewFile参数用于指定一个新的文件名。
        /// 任何修改都将指向这个新的文件。
        /// </summary>
        /// <param name="FileName">文件名,从默认的皮肤文件加载时，使用前缀@;如果以/开头表示以web服务器根目录为相对路径,cc/debug/abd/,/*.uif;如果没有指定路径，则默认为C:/skins/skinname/下.</param>
        /// <param name="NewFile">新的文件名</param>
        /// <returns>加载结果</returns>
        public bool LoadSkinTemplateFromFile(String FileName, String NewFile)
        {
            // The template's name is replaced whether or not loading succeeded: NewFile when
            // given, otherwise the bare file name of the source, with the path cleared.
            bool result = LoadFromFile(FileName);
            _FilePath = "";
            if (!String.IsNullOrEmpty(NewFile))
            {
                _FileName = NewFile;
            }
            else
            {
                _FileName = Path.GetFileName(FileName);
            }
            return result;
        }

        /// <summary>
        /// 在当前目录（实际上是路径）下打开对应的文件,对应文件不存在则新建一个文件。
        /// </summary>
        /// <returns>保存结果</returns>
        public bool Save()
        {
            // Saves under the stored name, which SaveToFile resolves against SkinPath when it has
            // no directory.
            return SaveToFile(_FileName);
        }

        /// <summary>
        /// 在指定的位置打开对应的文件，文件不存在则新建一个文件。
        /// </summary>
        /// <param name="AFileName">打开的文件名。</param>
        /// <returns>保存结果</returns>
        public bool SaveToFile(String AFileName)
        {
            String fullName = null;
            // A bare name is placed under SkinEngine.SkinPath when one is set; "blue.xml" becomes
            // Path.Combine(SkinPath, "blue.xml"). A name with a directory is used as is.
            if (Path.GetDirectoryName(AFileName) == "" && !string.IsNullOrEmpty(SkinEngine.SkinPath))
            {
                fullName = Path.Combine(SkinEngine.SkinPath, AFileName);
            }
            else
            {
                fullName = AFileName;
            }
            if (string.IsNullOrEmpty(fullName))
            {
                return false;
            }
            XmlDocument doc = new XmlDocument();
            // The document is written to disk only when building it succeeded. Because SaveToTag
            // reports the last item's result, a file with no items builds to false and nothing is
            // written.
            bool result = InnerSaveToDoc(doc);
            if (result)
            {
                doc.Save(fullName);
            }
            return result;
        }

        /// <summary>
        /// 从指定流加载
        /// </summary>
        /// <param name="stream">流</param>
        /// <returns>加载结果。</returns>
        public bool LoadFromStream(System.IO.Stream stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(stream);
            return InnerLoadFromDoc(document);
        }

        /// <summary>
        /// 保存到指定的流。
        /// </summary>
        /// <param name="stream">流</param>
        /// <returns>保存结果。</returns>
        public bool SaveToStream(System.IO.Stream stream)
        {
            XmlDocument doc = new XmlDocument();
            // Unlike SaveToFile, the document is written to the stream even when the build
            // reported false.
            bool result = InnerSaveToDoc(doc);
            doc.Save(stream);
            return result;
        }

        private bool InnerSaveToDoc(XmlDocument doc)
        {
            XmlDeclaration xmldecl;
            // The declaration is added before the root so that it is the document's first node.
            xmldecl = doc.CreateXmlDeclaration("1.0", "utf-8", null);
            doc.AppendChild(xmldecl);
            XmlElement SkinNode = doc.CreateElement("Skin");
            doc.AppendChild(SkinNode);
            return SaveToTag(SkinNode);
        }

        internal bool InnerLoadFromDoc(XmlDocument doc)
        {
            XmlElement docElem = doc.DocumentElement;
            // Loading proceeds only when the root element is named "Skin" (SameText); otherwise it
            // returns false without touching the items.
            return SkinUtils.SameText(docElem.Name, "Skin") && this.LoadFromTag(docElem);
        }
        #endregion

        #region 外部读写
        /// <summary>
        /// 从XmlNode载入，是一个接口函数。
        /// </summary>
        /// <param name="Node">XML标签。</param>
        /// <returns>加载结果。</returns>
        public bool LoadFromTag(XmlElement Node)
        {
            bool result = false;
            // Replaces the previous items; this Clear does not dispose their parts' regions.
            this._Items.Clear();
            XmlNodeList children = Node.ChildNodes;
            XmlElement xmlfile;
            foreach (XmlNode childNode in children)
            {
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    xmlfile = (XmlElement)childNode;
                    // Child names are compared case-insensitively. Items are added even when their
                    // load fails, and the result keeps only the last item's return value, which
                    // stays false when there are no Item children.
                    if (String.Compare(xmlfile.Name, "Item", true) == 0)
                    {
                        SkinItem SI = new SkinItem(this);
                        result = SI.LoadFromTag(xmlfile);
                        _Items.Add(SI);
                    }
                    else if (String.Compare(xmlfile.Name, "Graphic", true) == 0)
                    {
                        _Image.LoadFromTag(xmlfile);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 将内容写入XmlTextWriter.它会在一个已写了开头的XML元素中写入其值。
        /// </summary>
        /// <param name="Node">XML标签。</param>
        /// <returns>保存结果</returns>
        public bool SaveToTag(XmlElement Node)
        {
            // Returns the last item's result, which is false when there are no items even though
            // the Graphic may have been written.
            bool result = false;
            if (_Image.IsValid)
            {
                _Image.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Graphic"));
            }
            // Each item gets a fresh "Item" element, in list order.
            foreach (SkinItem item in _Items)
            {
                XmlElement child = SkinUtils.AddChildElement(Node, "Item");
                result = item.SaveToTag(child);
            }
            return result;
        }
        #endregion

        #region 方法
        /// <summary>
        /// 得到一个有效的SkinImageRef
        /// </summary>
        internal SkinImageRef GetValidSkinImageRef()
        {
            // End of the image fallback chain: a file without a valid image yields null.
            if (_Image.IsValid)
                return _Image;

            return null;
        }

        #endregion

        #region 属性

        bool ShouldSerializeImage()
        {
            return _Image.IsValid;
        }


        public String FileName
        {
            get { return this._FileName; }
            // Setting a different name also recomputes the path, reloads from that file (which may
            // replace the stored name with the resolved one), then sends ChangeName.
            set
            {
                if (value != this._FileName)
                {
                    this._FileName = value;
                    this._FilePath = Path.GetDirectoryName(this._FileName);
                    LoadFromFile(value);
                    SkinEngine.SendNotification(this, SkinNotifyType.ChangeName);
                }
            }
        }

        [Browsable(false)]
        public String ImageName
        {
            get { return Image.Name; }
        }
        [Browsable(false)]
        public String Caption
        {
            // Shows only the file name without its directory.
            get { return Path.GetFileName(_FileName); }
        }

        [Browsable(false)]
        public String FilePath
        {
            get { return _FilePath; }
        }

        /// <summary>
        /// 指定SkinFile所使用的图像文件
        /// </summary>
        public SkinImageRef Image
        {
            get { return _Image; }
            set
            {
                if (value != _Image && value != null)
                {
                    _Image = value;
                    _Image.Owner = this;
                }
            }
        }

        /// <summary>
        /// SkinItem列表
        /// </summary>
        public SkinItemList Items
        {
            get { return _Items; }
        }

        /// <summary>
        /// 是否已经标记即将废弃。
        /// </summary>
        [Browsable(false)]
        public bool IsDiscard
        {
            get { return _markDiscard; }
        }
        #endregion
    }
    /// <summary>
    /// 皮肤文件列表类
    /// </summary>
    public class SkinFileList : List<SkinFile>
    {
        /// <summary>
        /// 构造
        /// </summary>
        public SkinFileList()
        {
        }
        /// <summary>
        /// 构造，从一个皮肤列表拷贝内容
        /// </summary>
        /// <param name="Source">源。</param>
        public SkinFileList(SkinFileList Source)
        {
            // Shares the SkinFile objects with Source.
            this.AddRange(Source);
        }

        /// <summary>
        /// 拷贝一个列表的内容，它会清除自己的内容。自己存在的部分会
        /// 被释放。
        /// </summary>
        /// <param name="Source">源。</param>
        public void Assign(SkinFileList Source)
        {
            // Calls the hiding Clear below, so every part region of the current files is disposed
            // before Source's files are added.
            this.Clear();
            this.AddRange(Source);
        }

        public object Clone()
        {
            return new SkinFileList(this);
        }

        /// <summary>
        /// 清除所有的子对象。
        /// </summary>
        public new void Clear()
        {
            // Disposes the Region of every part of every item before emptying the list. Calls made
            // through a List<SkinFile> reference reach base.Clear and skip this.
            foreach (SkinFile skinFile in this)
            {
                foreach (SkinItem skinItem in skinFile.Items)
                {
                    foreach (SkinItemPart part in skinItem.Parts)
                    {
                        part.Region.Dispose();
                    }
                }
            }
            base.Clear();
        }
        /// <summary>
        /// 添加一个新的皮肤文件。
        /// </summary>
        /// <param name="FileName">文件名，从默认的皮肤文件加载时，使用前缀@;如果以/开头表示以web服务器根目录为相对路径,cc/debug/abd/,/*.uif;如果没有指定路径，则默认为C:/skins/skinname/下.</param>
        /// <returns>添加了的项。</returns>
        public SkinFile Add(String FileName)
        {
            // The file is added even when LoadFromFile returns false.
            SkinFile result = new SkinFile();
            result.LoadFromFile(FileName);
            Add(result);
            return result;
        }

        /// <summary>
        /// 根据指定的文件名返回在列表中的位置。
        /// </summary>
        /// <param name="AName">文件名</param>
        public int IndexOf(String AName)
        {
            // Unlike the item lookups, this compares file names with ==, which is exact and
            // case-sensitive.
            int I = 0;
            foreach (SkinFile skinFile in this)
            {
                if (skinFile.FileName == AName)
                {
                    return I;
                }
                ++I;
            }
            return -1;
        }
        /// <summary>
        /// 根据指定的文件名，查找皮肤文件。
        /// </summary>
        /// <param name="AName">文件名。</param>
        /// <returns>SkinFile，没找到返回null</returns>
        public SkinFile Find(String AName)
        {
            // Same exact, case-sensitive comparison as IndexOf; returns the first match or null.
            foreach (SkinFile skinFile in this)
            {
                if (skinFile.FileName == AName)
                {
                    return skinFile;
                }
            }
            return null;
        }
    }
}
