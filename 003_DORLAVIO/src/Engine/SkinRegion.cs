/*
 * Describes the outline of a window part: a rectangle, a rounded rectangle, an ellipse, or an Auto
 * shape taken from the owner's first state image. It produces that outline as a Win32 region
 * handle or a System.Drawing.Region sized to the target. The Auto shape is built once into a
 * cached SkinRegionBuilder and reused for every later size until ClearCache, Assign or Dispose
 * releases it. The type and corner sizes round-trip through XML attributes. The owner
 * SkinItemPart, fixed at construction, supplies the image, the transparency settings and the
 * margins.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Xml;

using DORLAVIO.GDI;
using DORLAVIO.Forms;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    // =================================================================
    // 区域类
    // =================================================================

    // 窗体区域类
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinRegion>))]
    public class SkinRegion : ICloneable, ISkinSerialiable, IDisposable
    {
        /// <summary>
        /// Used only for the Auto type; copies share the same owner.
        /// </summary>
        private SkinItemPart _Owner;
        private SkinRegionType _RegionType;
        private int _CornerWidth;
        private int _CornerHeight;

        /// <summary>
        /// Cached builder for the Auto shape, created lazily in GetHRgn and released by ClearCache.
        /// </summary>
        private SkinRegionBuilder _region;
        // 构造函数
        public SkinRegion(SkinItemPart AOwner)
        {
            _Owner = AOwner;
        }

        // 构造函数
        public SkinRegion(SkinRegion Source) : this(Source._Owner)
        {
            Assign(Source);
        }

        public void Dispose()
        {
            ClearCache();
        }

        // 克隆
        public void Assign(SkinRegion Source)
        {
            // Copies the type and corner sizes but not the owner, then drops any cached Auto shape
            // so the next request rebuilds it.
            _RegionType = Source._RegionType;
            _CornerWidth = Source._CornerWidth;
            _CornerHeight = Source._CornerHeight;

            ClearCache();
        }

        // 克隆
        public object Clone()
        {
            return new SkinRegion(this);
        }

        // 从标记中读取
        public bool LoadFromTag(XmlElement Node)
        {
            // Corner sizes are read only for RoundRect; for other types the previous values stay
            // in place.
            _RegionType = SkinUtils.StrToSkinRegionType(SkinUtils.GetXmlNodeAttribute(Node, "type"));

            if (_RegionType == SkinRegionType.RoundRect)
            {
                _CornerWidth = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "width"), 0);
                _CornerHeight = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "height"), 0);
            }

            return true;
        }

        // 将设置保存至元素中
        public bool SaveToTag(XmlElement Node)
        {
            // The type is always written; corner sizes are stored only for RoundRect and only when
            // non-zero.
            Node.SetAttribute("type", _RegionType.ToString());
            if (_RegionType == SkinRegionType.RoundRect)
            {
                if (_CornerWidth != 0)
                {
                    Node.SetAttribute("width", _CornerWidth.ToString());
                }

                if (_CornerHeight != 0)
                {
                    Node.SetAttribute("height", _CornerHeight.ToString());
                }
            }

            return true;
        }

        // 释放区域资源
        public void ClearCache()
        {
            if (_region != null)
            {
                _region.Dispose();
                _region = null;
            }
        }

        // 获取 Region 对象
        public Region GetRegion(int AWidth, int AHeight)
        {
            // The native handle is deleted once the managed Region has been built from it, so only
            // the returned Region remains for the caller. Null means no shape, as for Normal.
            IntPtr hrgn = GetHRgn(AWidth, AHeight);
            if (hrgn != IntPtr.Zero)
            {
                Region rn = Region.FromHrgn(hrgn);
                Win32NativeMethods.DeleteObject(new HandleRef(null, hrgn));

                return rn;
            }

            return null;
        }

        // 获取窗体域的句柄
        public IntPtr GetHRgn(int AWidth, int AHeight)
        {
            // Returns IntPtr.Zero for Normal, for types not listed, or for an Auto shape without a
            // state or image; GetRegion deletes any non-zero handle after copying it.
            IntPtr hrgn = IntPtr.Zero;

            switch (_RegionType)
            {
                // 矩形区域
                case SkinRegionType.Rect:
                    // The far edges are passed as size plus one: a 100 by 50 target gives
                    // (0,0)-(101,51).
                    hrgn = Win32NativeMethods.CreateRectRgn(0, 0, AWidth + 1, AHeight + 1);
                    break;

                // 圆角矩形区域
                case SkinRegionType.RoundRect:
                    hrgn = Win32NativeMethods.CreateRoundRectRgn(0, 0, AWidth + 1, AHeight + 1, _CornerWidth, _CornerHeight);
                    break;

                // 椭圆形区域
                case SkinRegionType.Ellipse:
                    hrgn = Win32NativeMethods.CreateEllipticRgn(0, 0, AWidth + 1, AHeight + 1);
                    break;

                // 自动形状
                case SkinRegionType.Auto:
                    // Auto takes its shape from state 0 of the owner and passes that state's
                    // bounds and the owner's transparency mode and colour to the builder.
                    SkinItemState state = _Owner.GetSkinState(0);
                    if (state != null)
                    {
                        // The builder is created only once, and later calls of any size reuse it,
                        // so a changed image needs ClearCache first.
                        if (_region == null)
                        {
                            WindowsBitmap img = state.GetGdiImage();
                            if (img != null)
                            {
                                _region = new SkinRegionBuilder(img,
                                    state.Bounds,
                                    _Owner.TransparentMode,
                                    _Owner.TransparentColor);
                            }
                        }

                        if (_region != null)
                        {
                            // The cached shape is fitted to AWidth by AHeight using the state's
                            // source and destination margins.
                            hrgn = _region.GetHRgn(AWidth, AHeight, state.Margins, state.DestMargins);
                        }
                    }
                    else
                    {
                        hrgn = IntPtr.Zero;
                    }
                    break;

                default:
                    hrgn = IntPtr.Zero;
                    break;
            }

            return hrgn;
        }


        #region 属性


        // 区域类型
        [DefaultValue(SkinRegionType.Normal)]
        public SkinRegionType RegionType
        {
            get { return _RegionType; }
            set { _RegionType = value; }
        }

        // 转角宽度
        [DefaultValue(0)]
        public int CornerWidth
        {
            get { return _CornerWidth; }
            set { _CornerWidth = value; }
        }

        // 转角高度
        [DefaultValue(0)]
        public int CornerHeight
        {
            get { return _CornerHeight; }
            set { _CornerHeight = value; }
        }

        // 是否为空, 可序列化属性
        [Browsable(false)]
        public bool IsValid
        {
            // Normal yields no region handle, so only the other types count as set.
            get { return _RegionType != SkinRegionType.Normal; }
        }


        #endregion

    }
}
