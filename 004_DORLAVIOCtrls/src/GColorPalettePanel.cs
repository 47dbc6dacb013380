/*
 * Implements a Windows Forms color-picker panel that stacks up to five sections from top to
 * bottom: a None button, a Default button with a swatch, a grid of standard colors, a grid of
 * system colors under a separator line, and a Custom button with a swatch that opens a
 * ColorDialog. The nested RectInfo works out every section rectangle in ReSize and sets the
 * control height to fit them. OnPaintForeground draws from those same rectangles, and
 * MouseMoveSelect and FillSelectInfo hit-test against them, so drawing and clicking always agree.
 * The rectType bit mask decides which sections exist, and layout, painting and hit-testing each
 * check it section by section. Hover and selection are each held as a SelectInfo whose rectangle,
 * inflated by half a spacing, is painted as a green or blue frame behind the block. Any setter
 * that changes spacing, column count, color lists or visible sections calls ReSize before
 * invalidating.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using DORLAVIO.Forms;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Makes Visual Studio open this file in code view rather than on a designer surface.
    /// </summary>
    [DesignerCategory("Code")]
    public class GColorPalettePanel : GControl
    {
        #region 私有数据

        /// <summary>
        /// Starts at 0, so the constructor's Spacing = 4 passes the setter's change check and
        /// builds SelSize on that first assignment.
        /// </summary>
        private int _Spacing;
        /// <summary colorSize="系统提供或用户自定义颜色的块大小"></summary>
        private Size colorSize;

        /// <summary _stdColorList="标准色"></summary>
        private Color[] _stdColorList;
        /// <summary _sysColorList="系统色"></summary>
        private Color[] _sysColorList;

        /// <summary _rectInfo="区域信息"></summary>
        private RectInfo _rectInfo;

        /// <summary rectType="布局类型"></summary>
        private RectType rectType;

        /// <summary columnNum="标准色和系统色颜色的列数"></summary>
        private int columnNum;

        /// <summary _AutoLayout="是否根据控件宽度自动调整颜色的布局"></summary>
        private bool _AutoLayout = false;

        /// <summary _Default="默认色"></summary>
        private Color _Default;
        /// <summary _Custom="自定义色"></summary>
        private Color _Custom;
        /// <summary _Selected="选择色"></summary>
        private SelectInfo _Selected;

        /// <summary EColorChanged="当选择色变化时发生"></summary>
        private event EventHandler EColorChanged;

        /// <summary EMouseColorChanged="当鼠标移动时待选中的颜色变化时发生"></summary>
        private event EventHandler EMouseColorChanged;
        /// <summary ECustomColorMouseClick="当鼠标按下时弹出颜色选择框前发生"></summary>
        private event EventHandler ECustomColorMouseClick;

        /// <summary _IsShowColorHint="是否显示颜色名称的提示"></summary>
        private bool _IsShowColorHint;
        #endregion
        /// <summary>
        /// The order of steps matters. _rectInfo must exist first, because the Spacing and list
        /// setters call into it. colorSize must be set before Spacing, because SelSize is built
        /// from it. Size is assigned last and raises OnResize, and ReSize then replaces the 214
        /// design height with the height it computes from the visible sections.
        /// </summary>
        public GColorPalettePanel()
        {
            _rectInfo = new RectInfo(this);
            // All five section bits are set (1+2+4+8+16 = 31), so every section is shown by
            // default.
            rectType = RectType.None | RectType.Default | RectType.Std | RectType.Sys | RectType.Custom;
            colorSize = new Size(12, 12);
            columnNum = 8;
            // btnHeight is the row height of the None, Default and Custom rows. btnColorWidth is
            // the width of the swatch to the right of the Default and Custom labels.
            _rectInfo.btnHeight = 20;
            _rectInfo.btnColorWidth = 24;

            // _IsShowColorHint starts false, so this assignment counts as a change and subscribes
            // OnMouseColorChanged exactly once.
            IsShowColorHint = true;

            Padding = new Padding(6);//覆盖父类设定的Padding初值

            // Spacing必须后初始化，因为RectInfo.SelSize需要用到，而SelSize的初始化需要考虑绘制到区域边界的情况。
            Spacing = 4;
            // None is an auto-property, and _Default and _Custom are written through their fields.
            // This skips Invalidate and the Custom setter's guard while the control is still being
            // built.
            None = Color.Transparent;
            _Default = Color.Black;
            _Custom = Color.White;

            // With this width, GetColumnNum gives (136 - 12 + 4) / 16 = 8, which matches the fixed
            // column count of 8 used when AutoLayout is off.
            Size = new Size(136, 214);//用于设计用的默认大小，高度应与显示的色块多少对应。

        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        /// <summary>
        /// 是否将颜色名称用做Tip显示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnMouseColorChanged(object sender, EventArgs e)
        {
            // Runs on EMouseColorChanged, which the MouseSelected setter raises only when the
            // hovered rectangle changes, and ignores sender and e. Standard, system and custom
            // swatches show their Color.Name as the tip, while the None, Default and Custom
            // buttons and empty space clear it.
            if (_rectInfo.MouseSelected != null)
            {
                switch (_rectInfo.MouseSelected.SType)
                {
                    case RectType.Std:
                    case RectType.Sys:
                    case RectType.CustomColor:
                        ToolTip = _rectInfo.MouseSelected.Color.Name;
                        break;
                    default:
                        ToolTip = null;
                        break;
                }
            }

        }

        #region 辅助方法
        /// <summary>
        /// 计算最适合当前区域宽度的颜色列数
        /// </summary>
        /// <returns></returns>
        private int GetColumnNum()
        {
            // n swatches need n sizes plus n-1 gaps, so adding one Spacing to the inner width
            // turns the test into width / (size + Spacing). For example, 136 wide with padding
            // 6+6, Spacing 4 and a 12 px swatch gives 128 / 16 = 8. Math.Max keeps at least one
            // column, so the division and modulo by columnNum elsewhere never see zero.
            return Math.Max(1, (this.Width - this.Padding.Left - this.Padding.Right + Spacing) / (colorSize.Width + Spacing));
        }
        /// <summary>
        /// 根据颜色列表和颜色列数，计算合适的显示区域大小
        /// </summary>
        /// <param name="pColorList">颜色列表</param>
        /// <param name="pColNum">颜色列数，为0则自动取当前区域宽度的最适值，为-1则完全由颜色列表决定</param>
        /// <returns></returns>
        internal Size GetAutoSize(Color[] pColorList, int pColNum)
        {
            // isColNumZero ends up true when the caller passes a positive column count, and the
            // returned width is then the exact grid width. For any value of 0 or less, the
            // width-fitting column count is used and the whole control Width is returned. ReSize
            // always passes columnNum, which is at least 1.
            bool isColNumZero = true;
            if (pColNum <= 0)
            {
                isColNumZero = false;
                pColNum = GetColumnNum();
            }
            // Row count is rounded up and the trailing gap is dropped. For example, 40 colors in 8
            // columns gives (40 + 7) / 8 = 5 rows, so the height is 5 × 16 - 4 = 76 and the width
            // is 8 × 16 - 4 = 124.
            int height = (pColorList.Length + pColNum - 1) / pColNum * (colorSize.Height + Spacing) - Spacing; //Spacing是表示颜色之间的空隙，向上取正整数
            int width = isColNumZero ? pColNum * (colorSize.Width + Spacing) - Spacing : Width;

            return new Size(width, height);
        }

        #endregion

        #region 事件处理

        /// <summary>
        /// Repaints so that OnPaintForeground can draw or erase the focus rectangle. Nothing is
        /// repainted when TabStop is false.
        /// </summary>
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (TabStop)//显示焦点框
            {
                this.Invalidate();
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            if (this.TabStop)//隐藏焦点框
            {
                this.Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // A new SelectInfo is built on every move, but the MouseSelected setter ignores a
            // result with an unchanged Rect. Events and repaints therefore happen only when the
            // pointer enters a different block or leaves all blocks.
            _rectInfo.MouseSelected = _rectInfo.MouseMoveSelect(rectType, e.Location);
        }
        protected override void OnMouseClick(MouseEventArgs e)
        {

            base.OnMouseClick(e);
            // _Selected is passed in for reuse. MouseMoveSelect resets its SType to Other and its
            // Index to -1 but leaves Color alone, so after a click on empty space nothing is
            // framed while Selected still returns the previous color.
            _Selected = _rectInfo.MouseMoveSelect(rectType, e.Location, _Selected);
            switch (_Selected.SType)
            {
                // The Custom button raises CustomColorMouseClick before the dialog opens, so
                // handlers can act before the user picks a color.
                case RectType.Custom:
                    if (ECustomColorMouseClick != null)
                    {
                        ECustomColorMouseClick(this, EventArgs.Empty);
                    }
                    ColorDialog colorDialog = new ColorDialog();
                    // ColorDialog.CustomColors takes 0x00BBGGRR values. White (255, 255, 255)
                    // packs to 255 + 65280 + 16711680 = 16777215.
                    colorDialog.CustomColors = new int[] { (this.Custom.R + (this.Custom.G << 8) + (this.Custom.B << 16)) };
                    colorDialog.Color = this.Custom;
                    // At this point _Selected.SType is still Custom, so the Custom setter's guard
                    // lets the new color through. Switching to CustomColor afterwards makes later
                    // outside writes to Custom be ignored while this selection stands.
                    if (colorDialog.ShowDialog(this.Parent) == DialogResult.OK)
                    {
                        this.Custom = colorDialog.Color;
                        _Selected.Color = this.Custom;
                        _Selected.SType = RectType.CustomColor;
                        Invalidate();
                    }
                    colorDialog.Dispose();
                    break;
                // Clicking the custom swatch reselects the stored custom color and frames the
                // swatch inflated by Spacing / 2 + 1, the same rectangle MouseMoveSelect produced.
                case RectType.CustomColor:
                    _Selected.Rect = _rectInfo.RCustomColor;
                    _rectInfo.ZoomInSelRect(ref _Selected.Rect);
                    Invalidate();
                    break;
            }
            // Any click that lands on a block raises ColorChanged, including the Custom button
            // whether or not the dialog was confirmed. A click outside every block raises nothing.
            if (_Selected.SType != RectType.Other && EColorChanged != null)
            {
                EColorChanged(this, EventArgs.Empty);
            }

        }
        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            // ReSize writes owner.Height, which re-enters this handler. RectInfo sets this flag
            // around that write, so the nested call returns at once instead of laying out again.
            if (_rectInfo.IsNoReSize)
            {
                return;
            }
            // With AutoLayout on, a width change can change how many columns fit. The layout has
            // to be recomputed before ReSize measures the grids.
            if (AutoLayout)
            {
                columnNum = GetColumnNum();
            }
            _rectInfo.ReSize(rectType);
            Invalidate();
        }

        protected override void OnPaintForeground(SkinPaintEventArgs e)
        {
            // One pen and one brush are reused by changing their Color. Each highlight step
            // restores a black pen and a Control brush, because the None row fill and the outlines
            // drawn after it rely on those colors.
            Pen myPen = new Pen(Color.Black);
            e.Graphics.DrawRectangle(myPen, ClientRectangle.X, ClientRectangle.Y, ClientRectangle.Width - 1, ClientRectangle.Height - 1);

            SolidBrush mybrush = new SolidBrush(SystemColors.Control);
            // The hover rectangle has already been inflated by Spacing / 2 + 1. It is filled white
            // and outlined green before the blocks are drawn over its center, which leaves a
            // visible frame: with Spacing 4, a 12 × 12 swatch gets an 18 × 18 frame, 3 px on each
            // side.
            if (_rectInfo.MouseSelected != null && _rectInfo.MouseSelected.SType != RectType.Other)
            {
                mybrush.Color = Color.White;
                e.Graphics.FillRectangle(mybrush, _rectInfo.MouseSelected.Rect);
                mybrush.Color = SystemColors.Control;
                myPen.Color = Color.Green;
                e.Graphics.DrawRectangle(myPen, _rectInfo.MouseSelected.Rect.X, _rectInfo.MouseSelected.Rect.Y, _rectInfo.MouseSelected.Rect.Width - 1, _rectInfo.MouseSelected.Rect.Height - 1);
                myPen.Color = Color.Black;
            }
            // The selection is painted after the hover frame, so when both are on the same block
            // the blue outline covers the green one.
            if (_Selected != null && _Selected.SType != RectType.Other)
            {
                mybrush.Color = Color.White;
                e.Graphics.FillRectangle(mybrush, _Selected.Rect);
                mybrush.Color = SystemColors.Control;
                myPen.Color = Color.Blue;
                e.Graphics.DrawRectangle(myPen, _Selected.Rect.X, _Selected.Rect.Y, _Selected.Rect.Width - 1, _Selected.Rect.Height - 1);
                myPen.Color = Color.Black;
            }

            StringFormat stringFormat = new StringFormat();
            stringFormat.LineAlignment = StringAlignment.Center;
            stringFormat.Alignment = StringAlignment.Center;
            // The None row is filled with the brush, which at this point holds
            // SystemColors.Control, and labeled with centered text.
            if ((rectType & RectType.None) == RectType.None)
            {
                e.Graphics.FillRectangle(mybrush, _rectInfo.RNone);
                e.Graphics.DrawRectangle(myPen, _rectInfo.RNone.X, _rectInfo.RNone.Y, _rectInfo.RNone.Width - 1, _rectInfo.RNone.Height - 1);
                GDITextRenderer.DrawText(e.Graphics, "None", Font, _rectInfo.RNone, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            }
            if ((rectType & RectType.Default) == RectType.Default)
            {
                PaintBtnAndColor(e.Graphics, "Default", _rectInfo.RDefault, _rectInfo.btnColorWidth, Default, mybrush, myPen, stringFormat);
            }
            if ((rectType & RectType.Std) == RectType.Std)
            {
                PaintColors(e.Graphics, StdColorList, _rectInfo.RStd, mybrush, myPen);
            }
            if ((rectType & RectType.Sys) == RectType.Sys)
            {
                // The separator sits in the extra gap ReSize leaves above the system grid. With
                // Spacing 4, RSys.Top is RStd.Bottom + 13, and the line is drawn at RSys.Top - 7,
                // which is RStd.Bottom + 6.
                int yCut = _rectInfo.RSys.Top - Spacing - Spacing / 2 - 1;
                e.Graphics.DrawLine(myPen, _rectInfo.RSys.Left, yCut, _rectInfo.RSys.Right, yCut);
                PaintColors(e.Graphics, SysColorList, _rectInfo.RSys, mybrush, myPen);
            }
            if ((rectType & RectType.Custom) == RectType.Custom)
            {
                PaintBtnAndColor(e.Graphics, "Custom", _rectInfo.RCustom, _rectInfo.btnColorWidth, Custom, mybrush, myPen, stringFormat);
            }
            stringFormat.Dispose();
            mybrush.Dispose();
            myPen.Dispose();

            // The focus rectangle is drawn last so that it sits on top of the border and the
            // blocks.
            if (this.Focused && this.ShowFocusCues)
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, this.ClientRectangle, Color.Black, Color.Transparent);
            }
        }
        /// <summary>
        /// 绘制按钮和颜色
        /// </summary>
        /// <param name="g"></param>
        /// <param name="txt"></param>
        /// <param name="pRect"></param>
        /// <param name="pColorWidth"></param>
        /// <param name="pColor"></param>
        /// <param name="brush"></param>
        /// <param name="pen"></param>
        /// <param name="sf"></param>
        private void PaintBtnAndColor(Graphics g, string txt, Rectangle pRect, int pColorWidth, Color pColor, SolidBrush brush, Pen pen, StringFormat sf)
        {
            // The row is split into a label button and a swatch with one Spacing between them. For
            // example, a row at x 6 and 124 wide with a 24 px swatch gives a button 96 wide and a
            // swatch from x 106 to 130, matching RCustomBtn and RCustomColor in ReSize.
            Rectangle rCtrl = new Rectangle(pRect.X, pRect.Y, pRect.Width - pColorWidth - Spacing, pRect.Height);
            brush.Color = SystemColors.Control;
            g.FillRectangle(brush, rCtrl);
            g.DrawRectangle(pen, rCtrl.X, rCtrl.Y, rCtrl.Width - 1, rCtrl.Height - 1);
            GDITextRenderer.DrawText(g, txt, Font, rCtrl, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            brush.Color = pColor;
            rCtrl = new Rectangle(rCtrl.Right + Spacing, rCtrl.Y, pColorWidth, pRect.Height);
            g.FillRectangle(brush, rCtrl);
            g.DrawRectangle(pen, rCtrl.X, rCtrl.Y, rCtrl.Width - 1, rCtrl.Height - 1);
        }
        /// <summary>
        /// 根据颜色显示区域的大小，绘制颜色
        /// </summary>
        /// <param name="g"></param>
        /// <param name="colorList"></param>
        /// <param name="pRect"></param>
        private void PaintColors(Graphics g, Color[] colorList, Rectangle pRect, SolidBrush brush, Pen pen)
        {
            // Column position comes from i % columnNum, and y moves down only after a row is full.
            // This is the same grid pitch (colorSize + Spacing) that FindColorsIndex uses to map a
            // point back to an index.
            int y = pRect.Top;
            Rectangle rCtrl;
            for (int i = 0; i < colorList.Length; i++)
            {
                //没有使用PaintBtnAndColor的原因是为了少申请一个对象
                rCtrl = new Rectangle(pRect.Left + (i % columnNum) * (colorSize.Width + Spacing), y, colorSize.Width, colorSize.Height);
                brush.Color = colorList[i];
                g.FillRectangle(brush, rCtrl);
                g.DrawRectangle(pen, rCtrl.X, rCtrl.Y, rCtrl.Width - 1, rCtrl.Height - 1);
                // Once the last cell of a row is drawn, y jumps to the next row. For example, with
                // 8 columns, i = 7 sets y to Top + 1 × 16.
                if ((i + 1) % columnNum == 0)
                {
                    y = pRect.Top + (i + 1) / columnNum * (colorSize.Height + Spacing);
                }
            }
        }
        #endregion

        #region 公开属性

        /// <summary>
        /// Hidden from the property grid and from serialization. ReSize and GetColumnNum read
        /// Padding each time they run.
        /// </summary>
        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public new Padding Padding
        {
            get
            {
                return base.Padding;
            }
            set
            {
                base.Padding = value;
            }
        }

        /// <summary>
        /// 各个显示块之间以及和边框之间的间隔
        /// </summary>
        [Description("颜色之间以及和边框的间隔")]
        [DefaultValue(4), Category("DORLAVIO"), Browsable(true)]
        public int Spacing
        {
            get { return _Spacing; }
            set
            {
                // SelSize is the grid pitch used by both FindColorsIndex overloads, so it has to
                // change together with the spacing. The column count and layout then follow from
                // the new spacing.
                if (_Spacing != value)
                {
                    _Spacing = value;
                    _rectInfo.SelSize = new Size(colorSize.Width + _Spacing, colorSize.Height + _Spacing);
                    if (AutoLayout)
                    {
                        columnNum = GetColumnNum();
                    }
                    _rectInfo.ReSize(rectType);
                    //会导致Sys显示的变化，所以应该重绘
                    Invalidate();
                }
            }
        }
        /// <summary>
        /// 是否根据控件宽度自动调整颜色的布局
        /// </summary>
        [Description("是否根据控件宽度自动调整颜色的布局")]
        [DefaultValue(false), Category("DORLAVIO"), Browsable(true)]
        public bool AutoLayout
        {
            get { return _AutoLayout; }
            set
            {
                if (_AutoLayout != value)
                {
                    _AutoLayout = value;
                    // Turning AutoLayout off goes back to the fixed 8 columns rather than keeping
                    // the last fitted count.
                    columnNum = value ? GetColumnNum() : 8;
                    _rectInfo.ReSize(rectType);
                    Invalidate();
                }
            }
        }

        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Color[] StdColorList
        {
            get
            {
                // A null or empty list is replaced with SkinUtils.StdColors through the setter,
                // which also runs ReSize.
                if (_stdColorList == null || _stdColorList.Length == 0)
                {
                    StdColorList = SkinUtils.StdColors;
                }
                return _stdColorList;
            }
            set
            {
                // The field is assigned before ReSize. When the getter fills in the default list,
                // the nested StdColorList read inside ReSize finds the field already set.
                _stdColorList = value; _rectInfo.ReSize(rectType); this.Invalidate();
            }
        }

        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Color[] SysColorList
        {
            get
            {
                // Same lazy fallback as StdColorList, using SkinUtils.SysColors.
                if (_sysColorList == null || _sysColorList.Length == 0)
                {
                    SysColorList = SkinUtils.SysColors;
                }
                return _sysColorList;
            }
            set
            {
                _sysColorList = value; _rectInfo.ReSize(rectType); this.Invalidate();
            }
        }

        /// <summary>
        /// Neither redraws nor relays out. Hit-testing and FillSelectInfo read the value live, so a
        /// new None color takes effect on the next hover, click or Selected assignment.
        /// </summary>
        [Browsable(true), Description("置空色"), Category("DORLAVIO"), DefaultValue(typeof(Color), "Transparent")]
        public Color None { get; set; }

        /// <summary>
        /// Changing Default only repaints. A selection previously made through the Default row
        /// keeps its old color in _Selected.Color until the user clicks again or Selected is
        /// assigned.
        /// </summary>
        [Browsable(true), Description("默认色"), DefaultValue(typeof(Color), "Black"), Category("DORLAVIO")]
        public Color Default
        {
            get
            {
                return _Default;
            }
            set
            {
                _Default = value;
                this.Invalidate();
            }
        }

        /// <summary>
        /// While the selection is the custom swatch, writes to Custom are ignored. FillSelectInfo
        /// resets SType to Other before it assigns owner.Custom, which is how the Selected setter
        /// can still change this color.
        /// </summary>
        [Description("如果选择色为 Custom类型，禁止修改")]
        [DefaultValue(typeof(Color), "White"), Category("DORLAVIO"), Browsable(true)]
        public Color Custom
        {
            get
            {
                return _Custom;
            }
            set
            {
                //当选择色为自定义时，不允许修改自定义颜色，否则会造成选择色的改变。
                if (_Selected != null && _Selected.SType == RectType.CustomColor)
                {
                    return;
                }
                _Custom = value;
                this.Invalidate();
            }
        }

        [Browsable(true), Category("DORLAVIO"), Description("选择色"), DefaultValue(typeof(Color), "Black")]
        public Color Selected
        {
            get
            {
                // Before anything has been selected, the Default color is reported.
                return _Selected != null ? _Selected.Color : this.Default;
            }
            set
            {
                // Assigning the color that is already selected does nothing and raises no event.
                if (_Selected != null && _Selected.Color == value)
                {
                    return;
                }
                if (_Selected == null)
                {
                    _Selected = new SelectInfo();
                }
                // Other comes back only when the color matches no shown section and the Custom
                // section is hidden. The color is still stored, so Selected returns it even though
                // nothing is framed.
                if (_rectInfo.FillSelectInfo(rectType, value, _Selected) == RectType.Other)
                {
                    _Selected.Color = value;
                }

                // Programmatic changes raise ColorChanged just like mouse selection does.
                if (EColorChanged != null)
                {
                    EColorChanged(this, EventArgs.Empty);
                }
                this.Invalidate();

            }
        }

        [Category("DORLAVIO"), Description("是否显示空颜色选项"), Browsable(true), DefaultValue(true)]
        public bool IsShowNone
        {
            // The setters do not check for an unchanged value and always relayout. Rectangles of a
            // hidden section keep their last values, but paint and hit-test code ignore them
            // because they check the bit first.
            get { return (rectType & RectType.None) == RectType.None; }
            set
            {
                if (value)
                {
                    this.rectType |= RectType.None;
                }
                else
                {
                    this.rectType &= ~RectType.None;
                }
                _rectInfo.ReSize(rectType);
                this.Invalidate();
            }
        }

        [Description("是否显示默认颜色选项"), Category("DORLAVIO"), Browsable(true), DefaultValue(true)]
        public bool IsShowDefault
        {
            get { return (rectType & RectType.Default) == RectType.Default; }
            set
            {
                if (value)
                {
                    this.rectType |= RectType.Default;
                }
                else
                {
                    this.rectType &= ~RectType.Default;
                }
                _rectInfo.ReSize(rectType);
                this.Invalidate();
            }
        }

        [Browsable(true), Category("DORLAVIO"), DefaultValue(true), Description("是否显示系统颜色面板")]
        public bool IsShowSys
        {
            get { return (rectType & RectType.Sys) == RectType.Sys; }
            set
            {
                if (value)
                {
                    this.rectType |= RectType.Sys;
                }
                else
                {
                    this.rectType &= ~RectType.Sys;
                }
                _rectInfo.ReSize(rectType);
                this.Invalidate();
            }
        }

        [DefaultValue(true), Description("是否显示自定义颜色选项"), Category("DORLAVIO"), Browsable(true)]
        public bool IsShowCustom
        {
            get { return (rectType & RectType.Custom) == RectType.Custom; }
            set
            {
                if (value)
                {
                    this.rectType |= RectType.Custom;
                }
                else
                {
                    this.rectType &= ~RectType.Custom;
                }
                _rectInfo.ReSize(rectType);
                this.Invalidate();
            }
        }
        [DefaultValue(true), Category("DORLAVIO"), Browsable(true), Description("是否显示颜色名称提示")]
        public bool IsShowColorHint
        {
            get { return _IsShowColorHint; }
            set
            {
                // The change check keeps OnMouseColorChanged subscribed at most once, which makes
                // the later -= remove it completely.
                if (_IsShowColorHint != value)
                {
                    _IsShowColorHint = value;
                    if (_IsShowColorHint)
                    {
                        EMouseColorChanged += new EventHandler(OnMouseColorChanged);
                    }
                    else
                    {
                        EMouseColorChanged -= new EventHandler(OnMouseColorChanged);
                    }
                }
            }
        }

        #endregion

        #region 公开事件
        /// <summary>
        /// Public wrapper over the private EColorChanged, which is raised by mouse clicks on blocks
        /// and by the Selected setter.
        /// </summary>
        [Browsable(true), Description("选择颜色改变事件"), Category("DORLAVIO")]
        public event EventHandler ColorChanged
        {
            add
            {
                EColorChanged += value;
            }
            remove
            {
                EColorChanged -= value;
            }
        }
        /// <summary>
        /// Raised from OnMouseClick just before the ColorDialog opens for the Custom button.
        /// </summary>
        [Browsable(false), Description("鼠标点击更改自定义颜色前触发")]
        public event EventHandler CustomColorMouseClick
        {
            add
            {
                ECustomColorMouseClick += value;
            }
            remove
            {
                ECustomColorMouseClick -= value;
            }
        }
        #endregion

        #region 自定义类型

        /// <summary>
        /// 颜色显示面板上某个区域的信息
        /// </summary>
        private class SelectInfo
        {
            /// <summary>
            /// SType Other with Index -1 means nothing is hit. Index is set only for grid cells and
            /// stays -1 for the None, Default and Custom rows.
            /// </summary>
            internal RectType SType;
            internal Rectangle Rect;
            internal Color Color;
            internal int Index;
            internal SelectInfo()
            {
                SType = RectType.Other;
                Rect = Rectangle.Empty;
                Color = Color.Empty;
                Index = -1;
            }
        }

        /// <summary>
        /// Holds the layout rectangles and the hover state, computes layout from the owner's
        /// private fields, and performs hit-testing.
        /// </summary>
        private class RectInfo
        {
            /// <summary>
            /// Back-reference used to read Spacing, Padding, size, column count and colors, and to
            /// raise owner events.
            /// </summary>
            private GColorPalettePanel owner;

            internal Rectangle RNone;
            internal Rectangle RDefault;
            internal Rectangle RStd;
            internal Rectangle RSys;
            internal Rectangle RCustom;
            /// <summary>
            /// RCustom is split into the label button and the swatch so that clicks on each can be
            /// told apart. The gap between them hits neither.
            /// </summary>
            internal Rectangle RCustomBtn;
            internal Rectangle RCustomColor;
            internal int btnHeight;
            internal int btnColorWidth;
            /// <summary>
            /// Grid pitch (swatch size plus Spacing), kept in step by the Spacing setter.
            /// </summary>
            internal Size SelSize;

            internal SelectInfo _MouseSelected;

            /// <summary _IsNoReSize="用于避免调用OnResize后造成死循环"></summary>
            internal bool IsNoReSize = false;
            internal RectInfo(GColorPalettePanel pOwner)
            {
                owner = pOwner;
            }
            internal SelectInfo MouseSelected
            {
                get { return _MouseSelected; }
                set
                {
                    // Only the rectangle is compared, so moving within one block, or across empty
                    // space where Rect stays Empty, changes nothing. value must be non-null;
                    // MouseMoveSelect never returns null.
                    if (_MouseSelected != null && _MouseSelected.Rect == value.Rect)
                    {
                        return;
                    }
                    _MouseSelected = value;
                    if (owner.EMouseColorChanged != null)
                    {
                        owner.EMouseColorChanged(this, EventArgs.Empty);
                    }
                    owner.Invalidate();
                }
            }
            private Size ColorSize
            {
                get
                {
                    return owner.colorSize;
                }
            }
            #region 辅助方法
            /// <summary>
            /// 根据各个面板区域显示类型计算各个区域所在的ctrlRect位置
            /// </summary>
            /// <param name="pType"></param>
            internal void ReSize(RectType pType)
            {
                // Returns without change while the owner has zero width or height, so all
                // rectangles keep their previous values.
                if (owner.Width == 0 || owner.Height == 0)
                {
                    return;
                }
                // r is the inner area. Only r.Y advances as each shown section is stacked below
                // the previous one.
                Rectangle r = new Rectangle(owner.Padding.Left, owner.Padding.Top, owner.Width - owner.Padding.Horizontal, owner.Height - owner.Padding.Vertical);
                if ((pType & RectType.None) == RectType.None)
                {
                    RNone = new Rectangle(r.X, r.Y, r.Width, btnHeight);
                    r.Y = RNone.Bottom + owner.Spacing;
                }
                if ((pType & RectType.Default) == RectType.Default)
                {
                    RDefault = new Rectangle(r.X, r.Y, r.Width, btnHeight);
                    // A double gap separates the button rows from the grids. For example, with
                    // Padding 6, Spacing 4 and btnHeight 20, None spans y 6 to 26, Default spans
                    // 30 to 50, and the standard grid starts at 58.
                    r.Y = RDefault.Bottom + owner.Spacing * 2;
                }
                Size size;
                if ((pType & RectType.Std) == RectType.Std)
                {
                    size = owner.GetAutoSize(owner.StdColorList, owner.columnNum);
                    RStd = new Rectangle(r.X, r.Y, size.Width, size.Height);
                    r.Y = RStd.Bottom + owner.Spacing * 2;
                }

                if ((pType & RectType.Sys) == RectType.Sys)
                {
                    // An extra Spacing + 1 above the system grid leaves room for the separator
                    // line drawn in OnPaintForeground.
                    r.Y += owner.Spacing + 1;
                    size = owner.GetAutoSize(owner.SysColorList, owner.columnNum);
                    RSys = new Rectangle(r.X, r.Y, size.Width, size.Height);
                    r.Y = RSys.Bottom + owner.Spacing * 2;
                }
                if ((pType & RectType.Custom) == RectType.Custom)
                {
                    RCustom = new Rectangle(r.X, r.Y, r.Width, btnHeight);
                    RCustomBtn = new Rectangle(RCustom.X, RCustom.Y, RCustom.Width - btnColorWidth - owner.Spacing, RCustom.Height);
                    RCustomColor = new Rectangle(RCustomBtn.Right + owner.Spacing, RCustom.Y, btnColorWidth, RCustom.Height);
                    r.Y = RCustom.Bottom + owner.Spacing;
                }
                // Setting Height raises OnResize, and this flag makes that nested call return at
                // once.
                this.IsNoReSize = true;
                //会触发OnResize
                owner.Height = r.Y + owner.Padding.Bottom - owner.Spacing;
                this.IsNoReSize = false;
            }
            internal SelectInfo MouseMoveSelect(RectType pType, Point pPoint)
            {
                return MouseMoveSelect(pType, pPoint, null);
            }
            /// <summary>
            /// 鼠标移动检测并计算MouseSelect
            /// </summary>
            /// <param name="pType"></param>
            /// <param name="pPoint"></param>
            /// <param name="pSelInfo"></param>
            /// <returns></returns>
            internal SelectInfo MouseMoveSelect(RectType pType, Point pPoint, SelectInfo pSelInfo)
            {
                SelectInfo newSelInfo;
                if (pSelInfo == null)
                {
                    newSelInfo = new SelectInfo();
                }
                else
                {
                    newSelInfo = pSelInfo;
                    newSelInfo.SType = RectType.Other;
                    newSelInfo.Index = -1;
                }
                // Half a gap, used to extend grid cells to the middle of the surrounding gaps and
                // to inflate highlight rectangles.
                int jg = owner.Spacing / 2;
                // Sections are tested top to bottom and the first match wins. A point inside a
                // grid rectangle that maps to no cell leaves SType as Other.
                if ((pType & RectType.None) == RectType.None && RNone.Contains(pPoint))
                {
                    newSelInfo.SType = RectType.None;
                    newSelInfo.Color = owner.None;
                    newSelInfo.Rect = RNone;
                }
                else if ((pType & RectType.Default) == RectType.Default && RDefault.Contains(pPoint))
                {
                    newSelInfo.SType = RectType.Default;
                    newSelInfo.Color = owner.Default;
                    newSelInfo.Rect = RDefault;
                }
                else if ((pType & RectType.Std) == RectType.Std && RStd.Contains(pPoint))
                {
                    FindColorsIndex(owner.StdColorList, RStd, jg, pPoint, newSelInfo);
                    if (newSelInfo.Index >= 0)
                    {
                        newSelInfo.SType = RectType.Std;
                    }
                }
                else if ((pType & RectType.Sys) == RectType.Sys && RSys.Contains(pPoint))
                {
                    FindColorsIndex(owner.SysColorList, RSys, jg, pPoint, newSelInfo);
                    if (newSelInfo.Index >= 0)
                    {
                        newSelInfo.SType = RectType.Sys;
                    }
                }
                else if ((pType & RectType.Custom) == RectType.Custom)
                {
                    // Inside the Custom section, the button and the swatch are told apart. Any
                    // point between them stays Other.
                    if (RCustomBtn.Contains(pPoint))
                    {
                        newSelInfo.Color = owner.Custom;
                        newSelInfo.SType = RectType.Custom;
                        newSelInfo.Rect = RCustomBtn;
                    }
                    else if (RCustomColor.Contains(pPoint))
                    {
                        newSelInfo.Color = owner.Custom;
                        newSelInfo.SType = RectType.CustomColor;
                        newSelInfo.Rect = RCustomColor;
                    }
                }
                // Only a hit is inflated, so an Other result keeps its previous Rect. For a new
                // SelectInfo that is Rectangle.Empty.
                if (newSelInfo.SType != RectType.Other)
                {
                    ZoomInSelRect(ref newSelInfo.Rect, jg);
                }
                return newSelInfo;
            }
            /// <summary>
            /// 根据鼠标位置查找颜色块的索引
            /// </summary>
            /// <param name="pColorList"></param>
            /// <param name="pColorsRect"></param>
            /// <param name="jg"></param>
            /// <param name="pPoint"></param>
            /// <param name="pSelInfo"></param>
            private void FindColorsIndex(Color[] pColorList, Rectangle pColorsRect, int jg, Point pPoint, SelectInfo pSelInfo)
            {
                // The grid origin is moved up and left by half a gap so that cell boundaries fall
                // mid-gap. For example, with Left 6, jg 2 and pitch 16, x = 21 gives (21 - 4) / 16
                // = 1, which is column 1, whose swatch spans 22 to 33.
                Point palettePoint = new Point(pColorsRect.Left - jg, pColorsRect.Top - jg);
                Point colorPoint = new Point((pPoint.X - palettePoint.X) / SelSize.Width, (pPoint.Y - palettePoint.Y) / SelSize.Height);
                // Points past the last column, or in the empty tail of the last row, select
                // nothing.
                if (colorPoint.X >= owner.columnNum || colorPoint.Y * owner.columnNum + colorPoint.X >= pColorList.Length)
                {
                    return;
                }
                pSelInfo.Index = colorPoint.Y * owner.columnNum + colorPoint.X;
                pSelInfo.Color = pColorList[pSelInfo.Index];
                // The highlight rectangle is the swatch itself. ZoomInSelRect later enlarges it
                // into the frame.
                pSelInfo.Rect = new Rectangle(colorPoint.X * SelSize.Width + pColorsRect.Left, colorPoint.Y * SelSize.Height + pColorsRect.Top, ColorSize.Width, ColorSize.Height);
            }
            /// <summary>
            /// 查找指定颜色在颜色列表中的位置
            /// </summary>
            /// <param name="pColorList"></param>
            /// <param name="pColorsRect"></param>
            /// <param name="pColor"></param>
            /// <param name="pSelInfo"></param>
            /// <returns></returns>
            private bool FindColorsIndex(Color[] pColorList, Rectangle pColorsRect, Color pColor, SelectInfo pSelInfo)
            {
                bool isFind = false;
                // The first equal entry wins, so duplicate colors always select the earliest
                // index. Color's == also compares known-color and name state, so an ARGB-built
                // color may not match a named entry that has the same value.
                for (int i = 0; i < pColorList.Length; i++)
                {
                    if (pColorList[i] == pColor)
                    {
                        pSelInfo.Index = i;
                        Point ColorPointWH = new Point(i % owner.columnNum, i / owner.columnNum);
                        pSelInfo.Rect = new Rectangle(ColorPointWH.X * SelSize.Width + pColorsRect.Left, ColorPointWH.Y * SelSize.Height + pColorsRect.Top, ColorSize.Width, ColorSize.Height);
                        isFind = true;
                        break;
                    }
                }
                return isFind;
            }

            /// <summary>
            /// 根据指定的颜色更新其位置
            /// </summary>
            /// <param name="pType"></param>
            /// <param name="pColor"></param>
            /// <returns>没有指定的色时返回Other</returns>
            internal RectType FillSelectInfo(RectType pType, Color pColor, SelectInfo pSelInfo)
            {
                // SType is reset first. When pSelInfo is the panel's _Selected, this also lets the
                // owner.Custom assignment below through the Custom setter's guard.
                pSelInfo.SType = RectType.Other;
                if ((pType & RectType.None) == RectType.None && pColor == owner.None)
                {
                    pSelInfo.SType = RectType.None;
                    pSelInfo.Index = -1;
                    pSelInfo.Rect = RNone;
                }
                else if ((pType & RectType.Default) == RectType.Default && pColor == owner.Default)
                {
                    pSelInfo.SType = RectType.Default;
                    pSelInfo.Index = -1;
                    pSelInfo.Rect = RDefault;
                }
                else if ((pType & RectType.Std) == RectType.Std && FindColorsIndex(owner.StdColorList, RStd, pColor, pSelInfo))
                {
                    pSelInfo.SType = RectType.Std;
                }
                else if ((pType & RectType.Sys) == RectType.Sys && FindColorsIndex(owner.SysColorList, RSys, pColor, pSelInfo))
                {
                    pSelInfo.SType = RectType.Sys;
                }
                else if ((pType & RectType.Custom) == RectType.Custom)
                {
                    // Any color that matches no other shown section becomes the custom color and
                    // is selected as type Custom, framed over the whole Custom row.
                    if (pColor != owner.Custom)
                    {
                        owner.Custom = pColor;
                    }
                    pSelInfo.SType = RectType.Custom;
                    pSelInfo.Index = -1;
                    pSelInfo.Rect = RCustom;
                }
                if (pSelInfo.SType != RectType.Other)
                {
                    pSelInfo.Color = pColor;
                    // Color is written only on a match. Callers handle the Other case themselves.
                    ZoomInSelRect(ref pSelInfo.Rect);
                }
                return pSelInfo.SType;
            }

            internal void ZoomInSelRect(ref Rectangle pRect)
            {
                ZoomInSelRect(ref pRect, owner.Spacing / 2);
            }
            internal void ZoomInSelRect(ref Rectangle pRect, int jg)
            {
                // Grows the rectangle by jg + 1 on each side. For example, with Spacing 4 a 12 ×
                // 12 swatch at (22, 58) becomes 18 × 18 at (19, 55).
                pRect.Inflate(jg + 1, jg + 1);
            }
            #endregion
        }

        /// <summary>
        /// 颜色面板的布局类型
        /// </summary>
        private enum RectType
        {
            /// <summary>
            /// Single-bit values so that sections can be combined in rectType and tested with
            /// &amp;.
            /// </summary>
            None = 1,
            Default = 2,
            Std = 4,
            Sys = 8,
            Custom = 16,
            /// <summary>
            /// Includes the Custom bit (16 | 32 = 48), so a Custom-bit test is also true for
            /// CustomColor. The switch statements tell the two apart by exact value.
            /// </summary>
            CustomColor = 16 | 32,
            Other = 0
        }
        #endregion

        /// <summary>
        /// Hides the base AutoSize with a read-only false. The height is managed by ReSize instead.
        /// </summary>
        [Browsable(false)]
        public new Boolean AutoSize { get { return false; } }
    }
}
