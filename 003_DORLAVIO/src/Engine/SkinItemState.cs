/*
 * Holds one visual state of a skin part: a source rectangle in a skin image, plus margins, font,
 * shadow, animation frames, background colour and vector graphic layers. LoadFromTag fills it from
 * an XML element and SaveToTag writes back only values that differ from their defaults. Drawing
 * goes Draw → DrawShadow (which may shrink the target rectangle) → DrawFore, which takes one of
 * two paths. One is the image-slice path (DrawImageSlice → DrawImageOne with a GDI or GDI+
 * renderer). The other is the graphic-layer path. The owning SkinItemPart supplies transparency,
 * fill mode, extension, a fallback image and a common font. Bounds are checked against the image
 * lazily, once, and any bounds change clears that check.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Xml;
using DORLAVIO.Forms;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// Clone goes through the copy constructor. That constructor builds fresh sub-objects and calls
    /// Assign on them, so the copy does not hold the source's margin, font, shadow, animation,
    /// graphics or image objects.
    /// </summary>
    public class SkinItemState : ICloneable, ISkinSerialiable
    {
        /// <summary>
        /// Supplies transparency settings, fill mode, extension, the fallback image and the common
        /// font. LoadFromTag, GetFont and both DrawImageOne overloads use it without a null check,
        /// so it must be set before those run.
        /// </summary>
        private SkinItemPart _Owner;
        private SkinType _SkinType;
        /// <summary>
        /// Source rectangle inside the skin image, in image pixels. Its size is also the natural,
        /// unscaled size used by the Center, Tile and point-based drawing paths.
        /// </summary>
        private Rectangle bounds;
        /// <summary>
        /// Set to true by CreateGrayCopy and copied by Assign. While drawing it selects the
        /// Grayscale render style, but only when no shadow is being drawn.
        /// </summary>
        private bool _IsGrayscale;
        /// <summary>
        /// Source-side slice margins. The Change handler wired in the constructor mirrors them into
        /// _DestMargins.
        /// </summary>
        private SkinMargins _Margins;
        /// <summary>
        /// Destination-side slice margins. They equal _Margins unless a second Margins element or a
        /// DestMargins element sets them apart.
        /// </summary>
        private SkinMargins _DestMargins;
        /// <summary>
        /// Loaded from a Spaces element and saved only when it is not empty.
        /// </summary>
        private SkinMargins _Spaces;
        private SkinFont _Font;
        private SkinAnimation _Animation;
        private SkinGraphics _graphics;
        private SkinShadow _Shadow;
        private SkinImageRef image;
        /// <summary>
        /// Color.Empty stands for "not set". SaveToTag writes no Color element in that case.
        /// </summary>
        private Color _backColor;
        /// <summary>
        /// True once GetImage or GetGdiImage has clamped the bounds against the image. Every bounds
        /// setter and Assign reset it, so the next image fetch checks again.
        /// </summary>
        private bool _boundsChecked;

        /// <summary>
        /// Creates empty sub-objects. The owner can be null here because Assign fills it in from
        /// the source when it is missing.
        /// </summary>
        public SkinItemState(SkinItemPart AOwner)
        {
            _Owner = AOwner;
            _IsGrayscale = false;
            _Margins = new SkinMargins(false);
            // Wired before any load, so each Change raised by _Margins overwrites _DestMargins
            // with the same four sides and scale.
            _Margins.Change = new EventHandler(OnMarginsChange);
            _DestMargins = new SkinMargins(false);
            _Spaces = new SkinMargins(false);
            _Font = new SkinFont();
            _Animation = new SkinAnimation();
            _graphics = new SkinGraphics();

            _Shadow = new SkinShadow();
            // The image reference gets this state as its owner, which the Image property setter
            // also keeps for any replacement.
            image = new SkinImageRef(this);
            _backColor = Color.Empty;
        }

        /// <summary>
        /// Takes the source's owner first, so that Assign's owner fallback is never needed for
        /// copies made this way.
        /// </summary>
        public SkinItemState(SkinItemState Source)
            : this(Source._Owner)
        {
            Assign(Source);
        }

        /// <summary>
        /// Copies values into this instance's existing sub-objects instead of swapping references,
        /// so the margin Change wiring on _Margins stays intact. _DestMargins is assigned after
        /// _Margins. If assigning _Margins raises Change and mirrors it, the later assignment still
        /// leaves the source's own destination margins in place.
        /// </summary>
        public void Assign(SkinItemState Source)
        {
            if (_Owner == null)
            {
                _Owner = Source._Owner;
            }

            _SkinType = Source._SkinType;
            bounds = Source.bounds;
            _backColor = Source._backColor;

            _IsGrayscale = Source.IsGrayscale;

            _Margins.Assign(Source._Margins);
            _DestMargins.Assign(Source._DestMargins);
            _Spaces.Assign(Source._Spaces);
            _Font.Assign(Source._Font);
            _Animation.Assign(Source._Animation);
            _graphics.Assign(Source._graphics);

            _Shadow.Assign(Source._Shadow);
            image.Assign(Source.image);
            // New bounds may belong to a different image, so they must be clamped again on the
            // next fetch.
            _boundsChecked = false;
        }

        /// <summary>
        /// Clone
        /// </summary>
        public object Clone()
        {
            return new SkinItemState(this);
        }

        /// <summary>
        /// Copies the four sides and the scale, so the destination margins track the source margins
        /// exactly after each change.
        /// </summary>
        private void OnMarginsChange(object sender, EventArgs args)
        {            
            _DestMargins.Load(_Margins.Left, _Margins.Top, _Margins.Right, _Margins.Bottom, _Margins.Scale);
        }

        /// <summary>
        /// Because Assign copies IsGrayscale, cloning this gray copy again keeps it gray.
        /// </summary>
        internal SkinItemState CreateGrayCopy()
        {
            SkinItemState lResult = (SkinItemState)this.Clone();
            lResult._IsGrayscale = true;
            return lResult;
        }

        /// <summary>
        /// With no previous state, a missing Left or Top falls back to 0.
        /// </summary>
        public bool LoadFromTag(XmlElement ATag)
        {
            return LoadFromTag(ATag, null);
        }

        /// <summary>
        /// Elements without Left or Top are laid out after the previous state. For example, if the
        /// previous bounds are (10,0,20,15) and both attributes are missing, X becomes Right = 30
        /// and Y becomes Bottom = 15. Always returns true.
        /// </summary>
        public bool LoadFromTag(XmlElement ATag, SkinItemState pLastState)
        {
            // The owner reads its transparency settings from this same element before the state
            // parses its own attributes.
            _Owner.LoadTransparent(ATag);
            _SkinType = SkinUtils.StrToSkinType(SkinUtils.GetXmlNodeAttribute(ATag, "type"));

            string lAttr = SkinUtils.GetXmlNodeAttribute(ATag, "Left");
            if (!string.IsNullOrEmpty(lAttr))
            {
                bounds.X = SkinUtils.StrToIntDef(lAttr, 0);
            }
            else if (pLastState != null)
            {
                bounds.X = pLastState.bounds.Right;
            }
            else
            {
                bounds.X = 0;
            }

            lAttr = SkinUtils.GetXmlNodeAttribute(ATag, "Top");
            if (!string.IsNullOrEmpty(lAttr))
            {
                bounds.Y = SkinUtils.StrToIntDef(lAttr, 0);
            }
            else if (pLastState != null)
            {
                bounds.Y = pLastState.Bounds.Bottom;
            }
            else
            {
                bounds.Y = 0;
            }
            
            // A missing or unparsable Width or Height becomes 0 through the default passed to
            // StrToIntDef. A zero size later makes Bounds empty.
            bounds.Width = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "Width"), 0);
            bounds.Height = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "Height"), 0);

            // lmc counts Margins elements. The first fills _Margins, the second fills
            // _DestMargins, and any more are counted but ignored. A DestMargins element jumps lmc
            // to 2, so the mirroring step after the loop is skipped.
            int lmc = 0;
            // Only the graphic layers are cleared, so reloading replaces layers instead of
            // appending to them. Other members are overwritten only when their element is present.
            _graphics.Clear();

            // Only element children are examined, so text and comment nodes are skipped. Element
            // names are matched through SameText.
            foreach (XmlNode lChild in ATag.ChildNodes)
            {
                if (lChild.NodeType == XmlNodeType.Element)
                {
                    XmlElement lEl = (XmlElement)lChild;
                    if (SkinUtils.SameText(lEl.Name, "Margins"))
                    {
                        switch (lmc)
                        {
                            case 0:
                                _Margins.LoadFromTag(lEl);
                                break;
                            case 1:
                                _DestMargins.LoadFromTag(lEl);
                                break;
                        }
                        lmc++;
                    }
                    else if (SkinUtils.SameText(lEl.Name, "DestMargins"))
                    {
                        lmc = 2;
                        _DestMargins.LoadFromTag(lEl);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Spaces"))
                    {
                        _Spaces.LoadFromTag(lEl);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Font"))
                    {
                        _Font.LoadFromTag(lEl);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Animation"))
                    {
                        _Animation.LoadFromTag(lEl);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Shadow"))
                    {
                        _Shadow.LoadFromTag(lEl);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Graphic"))
                    {
                        SkinGraphic lGraphic = new SkinGraphic();
                        lGraphic.LoadFromTag(lEl);
                        _graphics.Add(lGraphic);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Image"))
                    {
                        image.LoadFromTag(lEl);
                    }
                    else if (SkinUtils.SameText(lEl.Name, "Color")
                        || SkinUtils.SameText(lEl.Name, "BackColor"))
                    {
                        this._backColor = SkinUtils.StrToColorDef(lEl.InnerText, Color.Empty);
                    }
                }
            }

            // A Graphics state with no Graphic children treats its own element as the single
            // layer, so graphic attributes can sit directly on the state tag.
            if (_SkinType == SkinType.Graphics && _graphics.Count == 0)
            {
                SkinGraphic lGraphic = new SkinGraphic();
                lGraphic.LoadFromTag(ATag);
                _graphics.Add(lGraphic);
            }

            // Exactly one Margins element and no DestMargins element means the destination margins
            // equal the source ones. When lmc is 0, _DestMargins keeps whatever it held before.
            if (lmc == 1)
            {
                _DestMargins.Load(_Margins.Left, _Margins.Top, _Margins.Right,
                    _Margins.Bottom, _Margins.Scale);
            }

                return true;
        }

        /// <summary>
        /// ImageSlice states write Left and Top but no type attribute, while other types write the
        /// type but no position. Width and Height are always written. Child elements are written
        /// only when they hold something.
        /// </summary>
        public bool SaveToTag(XmlElement Node)
        {
            if (_SkinType != SkinType.ImageSlice)
            {
                Node.SetAttribute("type", _SkinType.ToString());
            }
            else
            {
                Node.SetAttribute("Left", Left.ToString());
                Node.SetAttribute("Top", Top.ToString());
            }
            Node.SetAttribute("Width", Width.ToString());
            Node.SetAttribute("Height", Height.ToString());
            if (image.IsValid)
            {
                image.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Image" ));
            }

            if (!_backColor.IsEmpty)
            {
                SkinUtils.SetChildNodeInnerText(Node, "Color", 
                    SkinUtils.ColorToStr(_backColor));
            }

            if (!_Margins.IsEmpty)
            {
                _Margins.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Margins"));
            }

            // Written only when it differs from Margins. This pairs with the load rule that a lone
            // Margins element sets both.
            if (this.ShouldSerializeDestMargins())
            {
                _DestMargins.SaveToTag(SkinUtils.CheckAddChildElement(Node, "DestMargins"));
            }

            if (!_Spaces.IsEmpty)
            {
                _Spaces.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Spaces"));
            }

            if (_Font.IsValid)
            {
                _Font.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Font"));
            }

            if (_Shadow.IsValid)
            {
                _Shadow.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Shadow"));
            }

            if (_Animation.IsValid)
            {
                _Animation.SaveToTag(SkinUtils.CheckAddChildElement(Node, "Animation"));
            }

            // Layers are written straight under Node, which matches the Graphic children that
            // LoadFromTag reads back.
            if (_SkinType == SkinType.Graphics && _graphics.Count > 0)
            {
                _graphics.SaveToTag(Node);
            }

            return true;
        }

        /// <summary>
        /// Prefers this state's own image and otherwise defers to the owner. The owner's answer can
        /// be null, which both image fetchers check for.
        /// </summary>
        internal SkinImageRef GetValidSkinImageRef()
        {
            if (image.IsValid)
            {
                return image;
            }
            else
            {
                return Owner.GetValidSkinImageRef();
            }
            
        }

        /// <summary>
        /// On the first fetch after a bounds change, any negative coordinate moves the rectangle to
        /// (0,0). The rectangle is then tested against the image. For a 100x50 image and bounds
        /// (80,10,30,20), Right is 110 &gt; 100, so Width and Height become 0 and the state draws
        /// nothing.
        /// </summary>
        internal Bitmap GetImage()
        {            
            SkinImageRef lRef = GetValidSkinImageRef();
            if (lRef != null)
            {
                Bitmap lImage = lRef.Image;
                if (lImage != null && !_boundsChecked)
                {
                    // The position is clamped first so that the range test below uses the
                    // corrected position.
                    if (Left < 0 || Top < 0)
                    {
                        Left = 0;
                        Top = 0;
                    }

                    if (bounds.Right > lImage.Width
                        || bounds.Bottom > lImage.Height)
                    {
                        Width = 0;
                        Height = 0;
                    }
                    // Set after the property setters have cleared the flag, so this single check
                    // sticks until the bounds change again.
                    _boundsChecked = true;
                }
                return lImage;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Name, size and style are each resolved on their own: the state's font first, then the
        /// owner's common font, then srcFont. An empty name, a size of 0 and Regular style count as
        /// unset, so Regular cannot override a bold common font. For example, an empty state name,
        /// a named common font and a state size of 9 give that common font at size 9.
        /// </summary>
        public Font GetFont(Font srcFont, ref Color ForeColor)
        {
            string sFontName;
            SkinFont lCommonFont = _Owner.Font;
            if (!string.IsNullOrEmpty(_Font.Name))
            {
                sFontName = _Font.Name;
            }
            else if (!string.IsNullOrEmpty(lCommonFont.Name))
            {
                sFontName = lCommonFont.Name;
            }
            else
            {
                sFontName = srcFont.Name;
            }

            float lFontSize;
            if (_Font.Size != 0)
            {
                lFontSize = _Font.Size;
            }
            else if (lCommonFont.Size != 0)
            {
                lFontSize = lCommonFont.Size;
            }
            else
            {
                lFontSize = srcFont.Size;
            }

            FontStyle lFontStyle;
            if (_Font.Style != FontStyle.Regular)
            {
                lFontStyle = _Font.Style;
            }
            else if (lCommonFont.Style != FontStyle.Regular)
            {
                lFontStyle = lCommonFont.Style;
            }
            else
            {
                lFontStyle = srcFont.Style;
            }
            Font lResult;
            // If the resolved font cannot be built, a copy of srcFont is used instead. Either way
            // the caller owns the returned font and must dispose it.
            try
            {
                lResult = new Font(sFontName, lFontSize, lFontStyle);
            }
            catch
            {
                lResult = (Font)srcFont.Clone();
            }

            // ForeColor is left as passed in when neither the state nor the common font sets a
            // colour.
            Color lColor = _Font.Color;
            if (!lColor.IsEmpty)
            {
                ForeColor = _Font.Color;
            }
            else if (!lCommonFont.Color.IsEmpty)
            {
                ForeColor = lCommonFont.Color;
            }
            return lResult;
        }

        /// <summary>
        /// GDI+ drawing of one source rectangle into one destination rectangle. AsOpaque overrides
        /// the owner's transparency mode with None. Render style priority is shadow, then
        /// grayscale, then normal.
        /// </summary>
        private bool DrawImageOne(Bitmap Image, System.Drawing.Graphics Canvas, Rectangle rect,
            Rectangle srcRect, SkinStretchMode stretchMode, bool IsShadow,
            Color ShadowColor, byte sourceConstantAlpha)
        {

            SkinTransMode lTransparentMode = _Owner.TransparentMode;
            if (_Owner.AsOpaque)
            {
                lTransparentMode = SkinTransMode.None;
            }

            GPImageStretchBltRenderer lRenderer = new GPImageStretchBltRenderer(Image,
                srcRect, _Margins, _DestMargins, lTransparentMode,
                _Owner.TransparentColor);


            SkinRenderStyle lRenderShadow = SkinRenderStyle.Normal;
            if (IsShadow)
            {
                lRenderShadow = SkinRenderStyle.SingleColor;
            }
            else if (_IsGrayscale)
            {
                lRenderShadow = SkinRenderStyle.Grayscale;
            }

            return lRenderer.Blt(Canvas, rect, stretchMode, lRenderShadow,
                ShadowColor, sourceConstantAlpha);
        }

        /// <summary>
        /// Renders frame 0 with full stretch into a 32-bit ARGB offscreen buffer of the requested
        /// size. An empty size throws ArgumentException, and empty Bounds return null without
        /// drawing. ReleaseBitmap hands the bitmap out before the context is disposed, and the
        /// caller then owns it.
        /// </summary>
        public DORLAVIO.GDI.WindowsBitmap GetWindowsBitmap(Size bitmapSize)
        {
            if (bitmapSize.IsEmpty)
                throw new ArgumentException();

            Rectangle myRect = Bounds;
            if (myRect.IsEmpty)
                return null;

            Rectangle dstRect = new Rectangle(0, 0, bitmapSize.Width, bitmapSize.Height);

            using (DORLAVIO.GDI.BufferedDeviceContext dc = new DORLAVIO.GDI.BufferedDeviceContext(IntPtr.Zero, 
                dstRect,
               DORLAVIO.GDI.GDIPixelFormat.Format32bppArgb,
                false))
            {
                Draw(dc.DC, dstRect);
                return dc.ReleaseBitmap();
            }
        }

        /// <summary>
        /// Converts the offscreen GDI bitmap to a Bitmap and disposes the intermediate. The caller
        /// owns the result, which is null when Bounds are empty.
        /// </summary>
        public Bitmap GetBitmap(Size bitmapSize)
        {
            DORLAVIO.GDI.WindowsBitmap wbmp = this.GetWindowsBitmap(bitmapSize);
            if (wbmp == null)
                return null;

            Bitmap result = wbmp.ToBitmap(true);
            wbmp.Dispose();
            return result;
        }

        /// <summary>
        /// Same lazy clamping as GetImage, but against the GDI bitmap. Both share _boundsChecked,
        /// so whichever runs first does the check for both, using its own bitmap's size.
        /// </summary>
        internal DORLAVIO.GDI.WindowsBitmap GetGdiImage()
        {
            SkinImageRef lRef = GetValidSkinImageRef();
            if (lRef != null)
            {
                DORLAVIO.GDI.WindowsBitmap lImage = lRef.GDIBitmap;
                if (lImage != null && !_boundsChecked)
                {
                    if (Left < 0 || Top < 0)
                    {
                        Left = 0;
                        Top = 0;
                    }

                    if (bounds.Right > lImage.Width
                        || bounds.Bottom > lImage.Height)
                    {
                        Width = 0;
                        Height = 0;
                    }
                    _boundsChecked = true;
                }
                return lImage;
            }
            else
            {
                return null;
            }
        }


        /// <summary>
        /// GDI drawing of one rectangle. The GDI+ detour runs only when every listed condition
        /// holds. Otherwise the GDI renderer draws Image directly with the same margins and
        /// transparency.
        /// </summary>
        private bool DrawImageOne(DORLAVIO.GDI.WindowsBitmap Image, IDeviceContext DC, Rectangle destRect,
            Rectangle srcRect, SkinStretchMode stretchMode, bool IsShadow,
            Color ShadowColor, byte sourceConstantAlpha)
        {

            SkinTransMode lTransparentMode = _Owner.TransparentMode;
            if (_Owner.AsOpaque)
            {
                lTransparentMode = SkinTransMode.None;
            }

            SkinRenderStyle lRenderShadow = SkinRenderStyle.Normal;
            if (IsShadow)
            {
                lRenderShadow = SkinRenderStyle.SingleColor;
            }
            else if (_IsGrayscale)
            {
                lRenderShadow = SkinRenderStyle.Grayscale;
            }

            // HDPI (true hi-res vs Large Fonts)
            // only bitmap-font controls *broke* under PPI handling, so use
            // original rendering for every other case
            // ignore possible two cases (first, layered windows are not transparent under Windows Vista/7,
            // second, the system is able to adjust some images)
            if (SkinUtils.PixelsPerInch != 96 
                && lTransparentMode == SkinTransMode.Alpha
                && lRenderShadow == SkinRenderStyle.Normal
                && destRect.Size != srcRect.Size
                && this.Margins.IsEmpty // because unsharp mask can kick in per pixel borders
                && (srcRect.Width > 2 && srcRect.Height > 2)) // and does not handle lines well
            {
                // The GDI+ path draws the Bitmap from GetImage rather than the Image parameter,
                // through a Graphics wrapped around the device context's HDC.
                Bitmap image = GetImage();

                IntPtr hDC = DC.GetHdc();
                System.Drawing.Graphics gfx = System.Drawing.Graphics.FromHdc(hDC);

                try
                {
                    bool result = DrawImageOne(image, gfx, destRect, srcRect, stretchMode, IsShadow, ShadowColor, sourceConstantAlpha);
                    return result;
                }
                finally
                {
                    // The Graphics is disposed before the HDC is released, because it was created
                    // on that HDC.
                    gfx.Dispose();
                    DC.ReleaseHdc();
                }
            }
            else
            {
                GDIImageStretchBltRenderer lRenderer = new GDIImageStretchBltRenderer(Image,
                    srcRect, _Margins, _DestMargins, lTransparentMode,
                    _Owner.TransparentColor);
                return lRenderer.Blt(DC, destRect, stretchMode, lRenderShadow,
                    ShadowColor, sourceConstantAlpha);

            }
        }

        /// <summary>
        /// Replacement for Rectangle.Inflate
        /// </summary>
        /// <param name="rect"></param>
        /// <param name="padding"></param>
        /// <returns></returns>
        public static Rectangle InflateRect(Rectangle rect, SkinMargins padding)
        {
            rect.X -= padding.Left;
            rect.Y -= padding.Top;
            rect.Width += padding.Horizontal;
            rect.Height += padding.Vertical;
            return rect;
        }

        /// <summary>
        /// Fetches the GDI image, which also clamps the bounds, and grows the target by the owner's
        /// Extension. It then picks the animation frame's source rectangle and places it according
        /// to the owner's fill mode. Returns false when there is no image.
        /// </summary>
        private bool DrawImageSlice(IDeviceContext DC, Rectangle destRect, int AFrame,
            SkinStretchMode stretchMode, bool IsShadow,
            Color ShadowColor, byte sourceConstantAlpha)
        {

            bool result = false;
            DORLAVIO.GDI.WindowsBitmap img = GetGdiImage();
            if (img != null)
            {
                destRect = InflateRect(destRect, Owner.Extension);
                // The source rectangle comes from the frame index and the bounds, so each frame
                // reads a different part of the same image.
                Rectangle lFrameRect = _Animation.GetFrameBounds(AFrame, bounds);

                switch (_Owner.FillMode)
                {
                    // Keeps the target's top-left corner and draws at the screen-scaled size.
                    case SkinFillMode.None:
                        {
                            destRect.Size = DisplaySize;
                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode, 
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Stretch and any mode not listed below fill the whole grown target.
                    case SkinFillMode.Stretch:
                    default:
                        {
                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    case SkinFillMode.Center:
                        {
                            // Centers at the unscaled size. Math.Round rounds midpoints to even: a
                            // 100-wide target and Width 25 give 37.5, so X is 38, while Width 27
                            // gives 36.5, so X is 36.
                            destRect.X = destRect.Left + (int)Math.Round((float)(destRect.Width - Width) / 2);
                            destRect.Y = destRect.Top + (int)Math.Round((float)(destRect.Height - Height) / 2);
                            destRect.Width = Width;
                            destRect.Height = Height;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Ceiling division gives the tile counts. A 100x40 target with 30x10 tiles
                    // gives 4 columns and 4 rows, and the last column reaches 120, past the
                    // target's right edge. Width and Height must be nonzero because they are
                    // divisors. result holds the last tile's outcome.
                    case SkinFillMode.Tile:
                        {
                            // [tile]
                            int lRows = (destRect.Height + Height - 1) / Height;
                            int lCols = (destRect.Width + Width - 1) / Width;
                            Rectangle lRect = new Rectangle(0, 0, Width, Height);
                            for (int lyc = 0; lyc < lRows; lyc++)
                            {
                                for (int lxc = 0; lxc < lCols; lxc++)
                                {
                                    lRect.X = destRect.X + lxc * lRect.Width;
                                    lRect.Y = destRect.Y + lyc * lRect.Height;
                                    result = DrawImageOne(img, DC, lRect, lFrameRect, stretchMode,
                                        IsShadow, ShadowColor, sourceConstantAlpha);
                                }

                            }
                            break;
                        }
                    // These two modes draw nothing and return false.
                    case SkinFillMode.HCenterTile:
                    case SkinFillMode.VCenterTile:
                        {
                            result = false;
                            break;
                        }
                    // Full target height, screen-scaled width, anchored at the left edge.
                    case SkinFillMode.Left:
                        {
                            destRect.Width = DisplaySize.Width;
                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);

                            break;
                        }
                    case SkinFillMode.Top:
                        {
                            destRect.Height = DisplaySize.Height;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Anchored at the right edge. A target with X 0 and width 100 and a scaled
                    // width of 24 gives X 76.
                    case SkinFillMode.Right:
                        {
                            int lWidth = DisplaySize.Width;
                            destRect.X = destRect.Right - lWidth;
                            destRect.Width = lWidth;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Anchored at the bottom edge with the screen-scaled height, keeping the full
                    // width.
                    case SkinFillMode.Bottom:
                        {
                            int lHeight = DisplaySize.Height;
                            destRect.Y = destRect.Bottom - lHeight;
                            destRect.Height = lHeight;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // The vertical offset is computed from Height, and the drawn height from
                    // DisplaySize.Height. The full target width is kept.
                    case SkinFillMode.VCenter:
                        {
                            int lHeight = DisplaySize.Height;
                            destRect.Y = destRect.Top + (int)Math.Round((float)(destRect.Height - Height) / 2);
                            destRect.Height = lHeight;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    case SkinFillMode.HCenter:
                        {
                            int lWidth = DisplaySize.Width;
                            destRect.X = destRect.Left + (int)Math.Round((float)(destRect.Width - Width) / 2);
                            destRect.Width = lWidth;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Left-edge anchoring combined with vertical centering, which uses the same
                    // offset rule as VCenter.
                    case SkinFillMode.LeftCenter:
                        {
                            destRect.Width = DisplaySize.Width;
                            int lHeight = DisplaySize.Height;
                            destRect.Y = destRect.Top + (int)Math.Round((float)(destRect.Height - Height) / 2);
                            destRect.Height = lHeight;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Right-edge anchoring combined with vertical centering.
                    case SkinFillMode.RightCenter:
                        {
                            int lWidth = DisplaySize.Width;
                            destRect.X = destRect.Right - lWidth;
                            destRect.Width = lWidth;
                            int lHeight = DisplaySize.Height;
                            destRect.Y = destRect.Top + (int)Math.Round((float)(destRect.Height - Height) / 2);
                            destRect.Height = lHeight;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Scaled height at the top, centred horizontally with the offset computed from
                    // Width.
                    case SkinFillMode.TopCenter:
                        {

                            destRect.Height = DisplaySize.Height;
                            int lWidth = DisplaySize.Width;
                            destRect.X = destRect.Left + (int)Math.Round((float)(destRect.Width - Width) / 2);
                            destRect.Width = lWidth;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }
                    // Bottom-edge anchoring combined with horizontal centering.
                    case SkinFillMode.BottomCenter:
                        {
                            int lHeight = DisplaySize.Height;
                            destRect.Y = destRect.Bottom - lHeight;
                            destRect.Height = lHeight;

                            int lWidth = DisplaySize.Width;
                            destRect.X = destRect.Left + (int)Math.Round((float)(destRect.Width - Width) / 2);
                            destRect.Width = lWidth;

                            result = DrawImageOne(img, DC, destRect, lFrameRect, stretchMode,
                                IsShadow, ShadowColor, sourceConstantAlpha);
                            break;
                        }

                }
            }
            return result;
        }

        /// <summary>
        /// Draws the layers in list order, so later layers paint over earlier ones. Returns the
        /// last layer's result, or false when there are no layers.
        /// </summary>
        private bool DrawGraphics(IDeviceContext DC, Rectangle rect, bool IsShadow,
            Color ShadowColor)
        {
            bool lResult = false;

            SkinRenderStyle lRenderShadow = SkinRenderStyle.Normal;
            if (IsShadow)
            {
                lRenderShadow = SkinRenderStyle.SingleColor;
            }
            else if (_IsGrayscale)
            {
                lRenderShadow = SkinRenderStyle.Grayscale;
            }

            foreach (SkinGraphic lLayer in _graphics)
            {
                lResult = lLayer.Draw(DC, rect, lRenderShadow, ShadowColor);
            }
            return lResult;
        }


        /// <summary>
        /// Only ImageSlice and Graphics draw anything. Any other SkinType draws nothing and returns
        /// false.
        /// </summary>
        private bool DrawFore(IDeviceContext DC, Rectangle rect, int AFrame, SkinStretchMode stretchMode,
            bool IsShadow, Color ShadowColor, byte sourceConstantAlpha)
        {
            bool lResult = false;
            switch (_SkinType)
            {
                case SkinType.ImageSlice:
                    {
                        lResult = DrawImageSlice(DC, rect, AFrame, 
                            stretchMode,IsShadow,  ShadowColor, sourceConstantAlpha);
                        break;
                    }

                case SkinType.Graphics:
                    {
                        lResult = DrawGraphics(DC, rect, IsShadow, ShadowColor);
                        break;
                    }
            }
            return lResult;
        }

        /// <summary>
        /// Shrinks the caller's rectangle by reference so that the foreground and every shadow copy
        /// fit inside the original area. For rect (0,0,100,40) and offset (3,-2), the size becomes
        /// 97x38 and rect moves down 2 to (0,2,97,38), and the shadow lands at (3,0,97,38). Any
        /// other style leaves rect unchanged.
        /// </summary>
        private bool DrawShadow(IDeviceContext DC, ref Rectangle rect, int AFrame,
            SkinStretchMode stretchMode)
        {
            bool lResult = false;
            switch (_Shadow.Style)
            {
                case SkinShadowStyle.Offset:
                    {
                        // Check negative offsets
                        int lXOffset = Math.Min(_Shadow.OffsetX, 0);
                        int lYOffset = Math.Min(_Shadow.OffsetY, 0);
                        rect.Width -= Math.Abs(_Shadow.OffsetX);
                        rect.Height -= Math.Abs(_Shadow.OffsetY);
                        rect.Offset(-lXOffset, -lYOffset);

                        Rectangle lRect = rect;
                        lRect.Offset(_Shadow.OffsetX, _Shadow.OffsetY);
                        // Shadows always draw at full constant alpha, whatever alpha the caller
                        // passed for the foreground.
                        DrawFore(DC, lRect, AFrame, stretchMode, true, _Shadow.Color, 255);
                        break;
                    }
                // Shrinks by the span of both offsets together with zero. Offsets (2,2) and (4,4)
                // shrink the size by 4 in each direction. The second shadow, at +4, is drawn first
                // so that the first shadow, at +2, lies above it.
                case SkinShadowStyle.Double:
                    {
                        // Check negative offsets
                        int lXOffsetMin = Math.Min(_Shadow.OffsetX, _Shadow.OffsetX2);
                        int lYOffsetMin = Math.Min(_Shadow.OffsetY, _Shadow.OffsetY2);
                        int lXOffsetMax = Math.Max(_Shadow.OffsetX, _Shadow.OffsetX2);
                        int lYOffsetMax = Math.Max(_Shadow.OffsetY, _Shadow.OffsetY2);

                        lXOffsetMin = Math.Min(lXOffsetMin, 0);
                        lYOffsetMin = Math.Min(lYOffsetMin, 0);
                        lXOffsetMax = Math.Max(lXOffsetMax, 0);
                        lYOffsetMax = Math.Max(lYOffsetMax, 0);

                        rect.Width -= lXOffsetMax - lXOffsetMin;
                        rect.Height -= lYOffsetMax - lYOffsetMin;
                        rect.X -= lXOffsetMin;
                        rect.Y -= lYOffsetMin;

                        Rectangle lRect = rect;
                        lRect.Offset(_Shadow.OffsetX2, _Shadow.OffsetY2);
                        DrawFore(DC, lRect, AFrame, stretchMode, true, _Shadow.Color2, 255);

                        lRect = rect;
                        lRect.Offset(_Shadow.OffsetX, _Shadow.OffsetY);
                        DrawFore(DC, lRect, AFrame, stretchMode, true, _Shadow.Color, 255);

                        break;
                    }
            }
            return lResult;
        }
        
        /// <summary>
        /// Every Draw overload funnels into the five-argument version. Missing arguments default to
        /// frame 0, full stretch and alpha 255.
        /// </summary>
        public bool Draw(IDeviceContext DC, Rectangle rect, int AFrame,
            SkinStretchMode stretchMode)
        {
            return Draw(DC, rect, AFrame, stretchMode, 255);
        }

        /// <summary>
        /// The shadow must run first: it adjusts rect, and the foreground is then drawn in the
        /// reduced rectangle. Only the foreground result is returned.
        /// </summary>
        public bool Draw(IDeviceContext DC, Rectangle rect, int AFrame,
            SkinStretchMode stretchMode, byte sourceConstantAlpha)
        {
            DrawShadow(DC, ref rect, AFrame, stretchMode);
            return DrawFore(DC, rect, AFrame, stretchMode, false, Color.Empty, sourceConstantAlpha);
        }

        public bool Draw(IDeviceContext DC, Rectangle rect, int AFrame)
        {
            return Draw(DC, rect, AFrame, SkinStretchMode.Full, 255);
        }

        public bool Draw(IDeviceContext DC, Rectangle rect, int AFrame,
            byte sourceConstantAlpha)
        {
            return Draw(DC, rect, AFrame, SkinStretchMode.Full, sourceConstantAlpha);
        }

        public bool Draw(IDeviceContext DC, Rectangle rect)
        {
            return Draw(DC, rect, 0, SkinStretchMode.Full, 255);
        }

        public bool Draw(IDeviceContext DC, Rectangle rect, byte sourceConstantAlpha)
        {
            return Draw(DC, rect, 0, SkinStretchMode.Full, sourceConstantAlpha);
        }

        /// <summary>
        /// The target takes the unscaled bounds size, so no screen scaling applies here.
        /// </summary>
        public bool Draw(IDeviceContext DC, int X, int Y, int AFrame, SkinStretchMode stretchMode)
        {
            Rectangle rect = new Rectangle(X, Y, Width, Height);
            return Draw(DC, rect, AFrame, stretchMode, 255);
        }

        public bool Draw(IDeviceContext DC, Rectangle rect, int AFrame, 
            SkinStretchMode stretchMode, bool ACenter, bool ASkipIfLargeThan)
        {
            if (rect.Width < Width ||
                rect.Height < Height && ASkipIfLargeThan == true)
            {
                return false;
            }
            
            // Centers at the unscaled size, using the same midpoint-to-even rounding as the Center
            // fill mode.
            rect.X = rect.Left + (int)Math.Round((float)(rect.Width - Width) / 2);
            rect.Y = rect.Top + (int)Math.Round((float)(rect.Height - Height) / 2);
            rect.Width = Width;
            rect.Height = Height;

            return Draw(DC, rect, AFrame, stretchMode);
        }

        /// <summary>
        /// Measures with the same resolved font that drawing uses, then disposes it. The resolved
        /// colour is discarded.
        /// </summary>
        public SizeF MeasureText(IDeviceContext DC, string Text, Font font)
        {
            SizeF lResult;
            Color lForeColor = new Color();
            using (Font lFont = GetFont(font, ref lForeColor))
            {
                lResult = GDITextRenderer.MeasureText(DC, Text, lFont);
            }
            return lResult;
        }

        public SizeF MeasureText(IDeviceContext DC, string Text, Font font, Size proposedSize, TextFormatFlags flags)
        {
            SizeF lResult;
            Color lForeColor = new Color();
            using (Font lFont = GetFont(font, ref lForeColor))
            {
                lResult = GDITextRenderer.MeasureText(DC, Text, lFont, proposedSize, flags);
            }
            return lResult;
        }

        /// <summary>
        /// ForeColor is a value parameter that GetFont can overwrite by ref, so a colour set on the
        /// state or the common font replaces the argument for this call only.
        /// </summary>
        public void DrawText(IDeviceContext DC, Rectangle rect, string Text, 
            Font font, Color ForeColor)
        {
            using (Font lFont = GetFont(font, ref ForeColor))
            {
                GDITextRenderer.DrawText(DC, Text, lFont, rect, ForeColor);
            }
        }

        public void DrawText(IDeviceContext DC, Rectangle rect, string Text, Font font,
            Color ForeColor, TextFormatFlags flags)
        {
            using (Font lFont = GetFont(font, ref ForeColor))
            {
                GDITextRenderer.DrawText(DC, Text, lFont, rect, ForeColor, flags);
            }
        }

        /// <summary>
        /// These private ShouldSerialize methods follow the component-model naming convention that
        /// designers find by reflection.
        /// </summary>
        private bool ShouldSerializeMargins()
        {
            return _Margins.IsValid;
        }

        /// <summary>
        /// Destination margins count as worth saving only when they are valid and differ from the
        /// source margins, matching SaveToTag.
        /// </summary>
        private bool ShouldSerializeDestMargins()
        {
            return this._DestMargins.IsValid
                && !this._DestMargins.EqualsValue(this._Margins);
        }

        private bool ShouldSerializeSpaces()
        {
            return _Spaces.IsValid;
        }

        private bool ShouldSerializeFont()
        {
            return _Font.IsValid;
        }

        private bool ShouldSerializeShadow()
        {
            return _Shadow.IsValid;
        }
        
        private bool ShouldSerializeAnimation()
        {
            return _Animation.IsValid;
        }

        private bool ShouldSerializeImage()
        {
            return image.IsValid;
        }
        
        #region Properties
        
        /// <summary>
        /// The bounds size passed through ScaleVarToScreen. It is used by the None, edge and centre
        /// fill modes.
        /// </summary>
        [Browsable(false)]
        public Size DisplaySize
        {
            get
            {
                Size lResult = this.Size;
                lResult.Width = SkinUtils.ScaleVarToScreen(lResult.Width);
                lResult.Height = SkinUtils.ScaleVarToScreen(lResult.Height);
                return lResult;
            }
        }

        /// <summary>
        /// Returns null rather than throwing when the state has no owner part.
        /// </summary>
        [Browsable(false)]
        public SkinItem OwnerItem
        {
            get {
            if (this._Owner != null)
            {
                return this._Owner.Owner;
            }
            else
            {
                return null;
            }}
        }

        [Browsable(false)]
        public SkinItemPart Owner
        {
            get { return _Owner; }
            internal set { _Owner = value; }
        }

        /// <summary>
        /// Every bounds setter clears _boundsChecked, so the next image fetch clamps the new
        /// values.
        /// </summary>
        [Browsable(false)]
        public Rectangle Bounds
        {
            get { return bounds; }
            set { 
                bounds = value;
                _boundsChecked = false;
            }
        }

        [Browsable(false)]
        public int Left
        {
            get { return bounds.Left; }
            set { 
                bounds.X = value;
                _boundsChecked = false;
            }
        }

        [Browsable(false)]
        public int Top
        {
            get { return bounds.Top; }
            set { 
                bounds.Y = value;
                _boundsChecked = false;
            }
        }

        [Browsable(false)]
        public int Width
        {
            get { return bounds.Width; }
            set { 
                bounds.Width = value;
                _boundsChecked = false;
            }
        }

        [Browsable(false)]
        public int Height
        {
            get { return bounds.Height; }
            set { bounds.Height = value;
            _boundsChecked = false;}
        }

        /// <summary>
        /// Location and Size carry no Browsable(false), so property designers show them, unlike the
        /// separate coordinate properties.
        /// </summary>
        public Point Location
        {
            get { return bounds.Location; }
            set { bounds.Location = value;
            _boundsChecked = false;}
        }

        public Size Size
        {
            get { return bounds.Size; }
            set { bounds.Size = value;
            _boundsChecked = false;}
        }
        
        /// <summary>
        /// Falls back to the owner's image name when this state's own image has none.
        /// </summary>
        [Browsable(false)]
        public string ImageName
        {
            get { 
                string lResult = Image.Name;
                if (string.IsNullOrEmpty(lResult))
                {
                    lResult = Owner.ImageName;
                }
                    return lResult; 
            }
        }
        
        [Browsable (false)]
        public bool IsGrayscale { get { return _IsGrayscale; } }
                
        /// <summary>
        /// When the current source and destination margins are equal, the destination follows the
        /// new values. Otherwise it keeps its own. For example, with both at 4 on every side,
        /// setting 6 moves both, but a destination of 2 stays 2. scaleDefault is cleared in either
        /// branch.
        /// </summary>
        public SkinMargins Margins
        {
            get { return _Margins; }
            set 
            {
                if (_Margins.EqualsInt(this._DestMargins))
                {
                    _Margins.Assign(value);
                    _Margins.scaleDefault = false;
                    _DestMargins.Left = value.Left;
                    _DestMargins.Top = value.Top;
                    _DestMargins.Right = value.Right;
                    _DestMargins.Bottom = value.Bottom;
                }
                else
                {
                    _Margins.Assign(value);
                    _Margins.scaleDefault = false;
                }
            }
        }

        /// <summary>
        /// Replaces the object reference. The Margins Change handler writes through the field, so
        /// the new object receives later mirrored values.
        /// </summary>
        [Browsable(true)]
        public SkinMargins DestMargins
        {
            get { return _DestMargins; }
            set { _DestMargins = value; }
        }

        public SkinMargins Spaces
        {
            get { return _Spaces; }
            set { _Spaces = value; }
        }

        public SkinFont Font
        {
            get { return _Font; }
            set { _Font = value; }
        }

        public SkinGraphics Graphics
        {
            get { return _graphics; }
            set { _graphics = value; }
        }

        public SkinAnimation Animation
        {
            get { return _Animation; }
            set { _Animation = value; }
        }

        /// <summary>
        /// Same colour order as GetFont: the state's font, then the owner's font, then Empty.
        /// </summary>
        [Browsable(false)]
        public Color ForeColor
        {
            get
            {
                Color lResult = _Font.Color;
                if (!lResult.IsEmpty)
                {
                    return _Font.Color;
                }
                else if (!_Owner.Font.Color.IsEmpty)
                {
                    return _Owner.Font.Color;
                }
                else
                {
                    return Color.Empty;
                }
            }
        }

        [DefaultValue(typeof(Color), "Empty")]
        public Color BackColor
        {
            get { return _backColor; }
            set { _backColor = value; }
        }
        
        /// <summary>
        /// DefaultValue only guides designers and serialization. It does not set _SkinType.
        /// </summary>
        [DefaultValue(DORLAVIO.Engine.SkinType.ImageSlice)]
        public SkinType SkinType
        {
            get { return _SkinType; }
            set { _SkinType = value; }
        }

        public SkinShadow Shadow
        {
            get { return _Shadow; }
            set { _Shadow = value; }
        }

        public SkinImageRef Image
        {
            get { return image; }
            // Null and the current reference are ignored. Any other reference is adopted and given
            // this state as its owner.
            set { if (!ReferenceEquals(value, this.image) 
                && value != null)
                {
                    image = value;
                    image.Owner = this;
                }}
        }
        #endregion
    }
}
