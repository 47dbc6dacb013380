/*
 * Describes where a skin item sits relative to the edges or corners of a container. It holds
 * offsets X, Y, X2 and Y2 plus a width and a height, which LoadFromTag reads from XML attributes
 * and SaveToTag writes back. While Scaled is true the stored numbers are unscaled, and
 * CalcBoundsRect, SetControlPos and the Display properties pass them through
 * SkinUtils.ScaleVarToScreen every time they use them. CalcBoundsRect turns them into a rectangle
 * inside a given rectangle. SetControlPos applies them to a WinForms control by setting its Anchor
 * and bounds, and recentres forms whose StartPosition asks for it. Clone and the copy constructor
 * both go through Assign.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Runtime;
using System.Runtime.InteropServices;
using DORLAVIO.Forms;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
    /// <summary>
    /// Instances carry no change notification, so edits made through the properties are not
    /// announced to anyone. Assign copies every field except hasScaleNode, which only LoadFromTag
    /// sets.
    /// </summary>
    [TypeConverter(typeof(SkinClonableObjectConverter<SkinItemPos>))]
    public class SkinItemPos : ICloneable, ISkinSerialiable
    {

        /// <summary>
        /// Selects which edges the offsets are measured from. SaveToTag and IsValid treat a value
        /// outside 0..8 as having no relative position.
        /// </summary>
        private SkinPosType _PosType; // default Unknown
        /// <summary>
        /// True when the last loaded tag had a non-empty Scale attribute. Assign does not copy it
        /// and SaveToTag does not read it.
        /// </summary>
        internal bool hasScaleNode;
        /// <summary>
        /// When true, the six numbers below are unscaled and are converted on every display use;
        /// when false, they are already screen pixels.
        /// </summary>
        private bool _Scaled; // default true
        /// <summary>
        /// X and Y are offsets from the edge the type anchors to (right or bottom for the right and
        /// bottom types). X2 and Y2 are insets from the opposite right and bottom edges, used only
        /// by the stretching types.
        /// </summary>
        private int _x;
        private int _y;
        private int _x2;
        private int _y2;
        /// <summary>
        /// A zero width or height keeps the control's current size in SetControlPos, but yields a
        /// zero-size rectangle in CalcBoundsRect's corner and default cases.
        /// </summary>
        private int _width;
        private int _height;

        /// <summary>
        /// Starts scaled, with type Unknown and every offset and size at zero.
        /// </summary>
        public SkinItemPos()
            : base()
        {
            _Scaled = true;
            _PosType = SkinPosType.Unknown;
    	}

        public SkinItemPos(SkinItemPos Source)
            : this()
        {
            this.Assign(Source);
        }

        /// <summary>
        /// Copies the type, the scale flag and all six numbers as they are, without converting, so
        /// the copy keeps the source's units. Source must not be null.
        /// </summary>
        public void Assign(SkinItemPos Source)
        {
            _PosType = Source._PosType;
            _Scaled = Source._Scaled;
            _x = Source._x;
            _y = Source._y;
            _x2 = Source._x2;
            _y2 = Source._y2;
            _width = Source._width;
            _height = Source._height;
        }

        public object Clone()
        {
            return new SkinItemPos(this);
        }

        /// <summary>
        /// An attribute that yields no number falls back to StrToIntDef's default of 0, and a
        /// missing Scale becomes true. So a tag written by SaveToTag reproduces the defaults it
        /// omitted. Always returns true.
        /// </summary>
        public bool LoadFromTag(XmlElement ATag)
        {
            string s = SkinUtils.GetXmlNodeAttribute(ATag, "RelPos");
            _PosType = SkinUtils.StrToSkinPos(s);
            s = SkinUtils.GetXmlNodeAttribute(ATag, "Scale");
            // Recorded before parsing so callers can tell an explicit Scale attribute from the
            // default.
            hasScaleNode = !string.IsNullOrEmpty(s);
            _Scaled = SkinUtils.StrToBoolDef(s, true);
            _x = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "X"), 0);
            _y = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "Y"), 0);
            _x2 = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "X2"), 0);
            _y2 = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "Y2"), 0);
            _width = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "Width"), 0);
            _height = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(ATag, "Height"), 0);
            return true;
        }

        /// <summary>
        /// Writes only non-default values, mirroring LoadFromTag's defaults: Scale only when false,
        /// each number only when non-zero, and RelPos only for a type in 0..8. Numbers are written
        /// raw, in the units that Scaled currently implies.
        /// </summary>
        public bool SaveToTag(XmlElement ATag)
        {
            if (((int)_PosType >= 0) && ((int)_PosType <= 8))
            {
                ATag.SetAttribute("RelPos", _PosType.ToString());
            }
            if (!_Scaled)
            {
                ATag.SetAttribute("Scale", _Scaled.ToString());
            }
            if (this.X != 0)
            {
                ATag.SetAttribute("X", _x.ToString());
            }
            if (this.Y != 0)
            {
                ATag.SetAttribute("Y", _y.ToString());
            }
            if (this.X2 != 0)
            {
                ATag.SetAttribute("X2", _x2.ToString());
            }
            if (this.Y2 != 0)
            {
                ATag.SetAttribute("Y2", _y2.ToString());
            }
            if (this.Width != 0)
            {
                ATag.SetAttribute("Width", _width.ToString());
            }
            if (this.Height != 0)
            {
                ATag.SetAttribute("Height", _height.ToString());
            }
            return true;
        }

        /// <summary>
        /// Places a rectangle inside rect according to the type. Corner types measure X and Y from
        /// that corner and use Width and Height. Edge types stretch along their edge between X and
        /// X2, or between Y and Y2. Center uses all four insets, and TopLeft and any other type
        /// fall to the default. Example, unscaled TopRight with rect (0,0)-(200,100), X=10, Y=5,
        /// Width=50, Height=20: left = 200-10-50 = 140, top 5, right 190, bottom 25.
        /// </summary>
        public Rectangle CalcBoundsRect(Rectangle rect)
        {
            Rectangle tempRect;
            int dispX, dispY, dispX2, dispY2, dispWidth, dispHeight;
            // Scaling is applied to local copies, so the stored values stay in their own units.
            if (_Scaled)
            {
                dispX = SkinUtils.ScaleVarToScreen(_x);
                dispY = SkinUtils.ScaleVarToScreen(_y);
                dispX2 = SkinUtils.ScaleVarToScreen(_x2);
                dispY2 = SkinUtils.ScaleVarToScreen(_y2);
                dispWidth = SkinUtils.ScaleVarToScreen(_width);
                dispHeight = SkinUtils.ScaleVarToScreen(_height);
            }
            else
            {
                dispX = _x;
                dispY = _y;
                dispX2 = _x2;
                dispY2 = _y2;
                dispWidth = _width;
                dispHeight = _height;
            }

            switch (_PosType)
            {
                case SkinPosType.TopRight:
                    tempRect = Rectangle.FromLTRB(rect.Right - dispX - dispWidth, rect.Top + dispY, rect.Right - dispX, rect.Top + dispY + dispHeight);
                    break;
                case SkinPosType.BottomLeft:
                    tempRect = Rectangle.FromLTRB(rect.Left + dispX, rect.Bottom - dispY - dispHeight, rect.Left + dispX + dispWidth, rect.Bottom - dispY);
                    break;
                case SkinPosType.BottomRight:
                    tempRect = Rectangle.FromLTRB(rect.Right - dispX - dispWidth, rect.Bottom - dispY - dispHeight, rect.Right - dispX, rect.Bottom - dispY);
                    break;
                case SkinPosType.Left:
                    // Fixed width measured from the left edge; the height runs from Y down to Y2
                    // above the bottom.
                    tempRect = Rectangle.FromLTRB(rect.Left + dispX, rect.Top + dispY, rect.Left + dispX + dispWidth, rect.Bottom - dispY2);
                    break;
                case SkinPosType.Top:
                    // Fixed height measured from the top; the width runs from X to X2 short of the
                    // right edge.
                    tempRect = Rectangle.FromLTRB(rect.Left + dispX, rect.Top + dispY, rect.Right - dispX2, rect.Top + dispY + dispHeight);
                    break;
                case SkinPosType.Right:
                    tempRect = Rectangle.FromLTRB(rect.Right - dispX - dispWidth, rect.Top + dispY, rect.Right - dispX, rect.Bottom - dispY2);
                    break;
                case SkinPosType.Bottom:
                    tempRect = Rectangle.FromLTRB(rect.Left + dispX, rect.Bottom - dispY - dispHeight, rect.Right - dispX2, rect.Bottom - dispY);
                    break;
                case SkinPosType.Center:
                    // Ignores Width and Height and insets all four sides: rect (0,0)-(200,100)
                    // with X=10, Y=5, X2=20, Y2=15 gives (10,5)-(180,85).
                    tempRect = Rectangle.FromLTRB(rect.Left + dispX, rect.Top + dispY, rect.Right - dispX2, rect.Bottom - dispY2);
                    break;
                default: // including topleft
                    // Also reached by Unknown. Unlike the other cases, it builds from a position
                    // and a size rather than from edges.
                    tempRect = new Rectangle(rect.Left + dispX, rect.Top + dispY, dispWidth, dispHeight);
                    break;
            }
            return tempRect;
        }

        /// <summary>
        /// Acts only on top-level forms. It finds the owner window through GWL_HWNDPARENT and
        /// centres the form on that window's rectangle. It then clamps the form into the working
        /// area of the owner's screen, and with no owner it defers to CenterFormToScreen. Example:
        /// an owner spanning x 100..500 and a form 200 wide give X = (100+500-200)/2 = 200.
        /// </summary>
        protected void CenterFormToParent(Form form)
        {
            if (form.TopLevel)
            {
                Point MainWindowLocation = default(Point);
                Size SaveSize = form.Size;
                IntPtr MainWindow = IntPtr.Zero;
                MainWindow = Win32NativeMethods.GetWindowLong(new HandleRef(this, form.Handle), Win32Constants.GWL_HWNDPARENT);
                if (MainWindow != IntPtr.Zero)
                {
                    Screen MainScreen = Screen.FromHandle(MainWindow);
                    Rectangle ScreenRect = MainScreen.WorkingArea;
                    Win32NativeMethods.RECT handleRect = new Win32NativeMethods.RECT();
                    Win32NativeMethods.GetWindowRect(new HandleRef(null, MainWindow), ref handleRect);
                    MainWindowLocation.X = (handleRect.left + handleRect.right - SaveSize.Width) / 2;
                    // Only one side is corrected per axis. A form that starts left of the working
                    // area moves to its left edge; otherwise, one that overflows on the right is
                    // pulled back so its right edge fits.
                    if (MainWindowLocation.X < ScreenRect.X)
                    {
                        MainWindowLocation.X = ScreenRect.X;
                    }
                    else if ((MainWindowLocation.X + SaveSize.Width) > (ScreenRect.X + ScreenRect.Width))
                    {
                        MainWindowLocation.X = (ScreenRect.X + ScreenRect.Width) - SaveSize.Width;
                    }
                    // Same centring and clamping as the horizontal case, using the owner's top and
                    // bottom.
                    MainWindowLocation.Y = (handleRect.top + handleRect.bottom - SaveSize.Height) / 2;
                    if (MainWindowLocation.Y < ScreenRect.Y)
                    {
                        MainWindowLocation.Y = ScreenRect.Y;
                    }
                    else if ((MainWindowLocation.Y + SaveSize.Height) > (ScreenRect.Y + ScreenRect.Height))
                    {
                        MainWindowLocation.Y = (ScreenRect.Y + ScreenRect.Height) - SaveSize.Height;
                    }
                    form.Location = MainWindowLocation;
                }
                else
                {
                    CenterFormToScreen(form);
                }
            }
        }

        /// <summary>
        /// Picks the screen from the Owner form if one is set. Otherwise it uses the GWL_HWNDPARENT
        /// window of a top-level form, and failing that the screen under the mouse. It then centres
        /// the form in that screen's working area, and Math.Max keeps the top-left corner inside
        /// the area when the form is larger than it. Example: working area at X 0, width 1920, form
        /// width 800: X = 0 + (1920-800)/2 = 560.
        /// </summary>
        protected void CenterFormToScreen(Form form)
        {
            Point MainWindowLocation = default(Point);
            Screen MainScreen = null;

            if (form.Owner != null)
            {
                MainScreen = Screen.FromControl(form.Owner);
            }
            else
            {
                IntPtr MainWindow = IntPtr.Zero;
                if (form.TopLevel)
                {
                    MainWindow = Win32NativeMethods.GetWindowLong(new HandleRef(this, form.Handle),
                        Win32Constants.GWL_HWNDPARENT);
                }
                if (MainWindow != IntPtr.Zero)
                {
                    MainScreen = Screen.FromHandle(MainWindow);
                }
                else
                {
                    MainScreen = Screen.FromPoint(Control.MousePosition);
                }
            }
            Rectangle ScreenRect = MainScreen.WorkingArea;
            MainWindowLocation.X = Math.Max(ScreenRect.X, (ScreenRect.X + (ScreenRect.Width - form.Width) / 2));
            MainWindowLocation.Y = Math.Max(ScreenRect.Y, (ScreenRect.Y + (ScreenRect.Height - form.Height) / 2));
            form.Location = MainWindowLocation;
        }

        /// <summary>
        /// Calls SetBounds only when one of the four values differs, which avoids needless layout
        /// passes. After resizing a Form whose StartPosition is CenterParent or CenterScreen, it
        /// recentres the form, replacing nLeft and nTop, because the new size would otherwise leave
        /// it off-centre.
        /// </summary>
        private void SetControlBounds(Control control, int nLeft, int nTop, int nWidth, int nHeight)
        {
            if (((nLeft != control.Left) || (nTop != control.Top)) || (nWidth != control.Width) || (nHeight != control.Height))
            {
                control.SetBounds(nLeft, nTop, nWidth, nHeight);
                if (control is Form)
                {
                    Form form = (Form)control;
                    switch (form.StartPosition)
                    {
                        case FormStartPosition.CenterParent:
                            this.CenterFormToParent(form);
                            return;

                        case FormStartPosition.CenterScreen:
                            this.CenterFormToScreen(form);
                            return;
                    }
                }
            }
        }

        /// <summary>
        /// When the control has a parent and the position is valid, this sets Anchor from the type
        /// so that later parent resizes keep the layout. It then computes bounds against the
        /// parent's client size. Otherwise it only resizes the control, and only when both the
        /// display width and height are non-zero.
        /// </summary>
        public void SetControlPos(Control control)
        {
            if (control == null)
            {
                return;
            }
            int dispX, dispY, dispX2, dispY2, dispWidth, dispHeight;
            if (_Scaled)
            {
                dispX = SkinUtils.ScaleVarToScreen(_x);
                dispY = SkinUtils.ScaleVarToScreen(_y);
                dispX2 = SkinUtils.ScaleVarToScreen(_x2);
                dispY2 = SkinUtils.ScaleVarToScreen(_y2);
                dispWidth = SkinUtils.ScaleVarToScreen(_width);
                dispHeight = SkinUtils.ScaleVarToScreen(_height);
            }
            else
            {
                dispX = _x;
                dispY = _y;
                dispX2 = _x2;
                dispY2 = _y2;
                dispWidth = _width;
                dispHeight = _height;
            }

            if ((control.Parent != null) && this.PosValid)
            {
                // Set for Unknown or any type outside the nine cases. The control's Anchor and
                // location are then left alone, and only a non-zero Width or Height applies.
                bool isAlreadyPositioned = false;

                switch (_PosType)
                {
                    case SkinPosType.TopLeft:
                        control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
                        break;
                    case SkinPosType.TopRight:
                        control.Anchor = AnchorStyles.Top | AnchorStyles.Right;
                        break;
                    case SkinPosType.BottomLeft:
                        control.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
                        break;
                    case SkinPosType.BottomRight:
                        control.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                        break;
                    case SkinPosType.Left:
                        control.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left);
                        break;
                    case SkinPosType.Top:
                        control.Anchor = ((AnchorStyles.Top | AnchorStyles.Left) | AnchorStyles.Right);
                        break;
                    case SkinPosType.Right:
                        control.Anchor = ((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Right);
                        break;
                    case SkinPosType.Bottom:
                        control.Anchor = ((AnchorStyles.Bottom | AnchorStyles.Left) | AnchorStyles.Right);
                        break;
                    case SkinPosType.Center:
                        control.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));
                        break;
                    default:
                        isAlreadyPositioned = true;
                        break;
                }

                // Starts from the current bounds, so a zero Width or Height keeps the control's
                // own size.
                int posLeft = control.Left, posTop = control.Top;
                int nWidth = control.Width, nHeight = control.Height;
                if (dispWidth != 0)
                {
                    nWidth = dispWidth;
                }
                if (dispHeight != 0)
                {
                    nHeight = dispHeight;
                }

                // The flags are read back from the control.Anchor value just set above, so each
                // type reduces to the edge rules below.
                if (!isAlreadyPositioned)
                {
                    // Left
                    if ((control.Anchor & AnchorStyles.Left) != AnchorStyles.None)
                    {
                        posLeft = dispX;
                    }
                    // Top
                    if ((control.Anchor & AnchorStyles.Top) != AnchorStyles.None)
                    {
                        posTop = dispY;
                    }
                    // Width
                    if ((control.Anchor & AnchorStyles.Right) != AnchorStyles.None)
                    {
                        // With both sides anchored, the width fills the parent between X and X2:
                        // client width 300, X=10, X2=20 gives width 270 at left 10. With only
                        // Right, X is the gap from the right edge: client width 300, width 80, X
                        // 10 puts the left at 210.
                        if ((control.Anchor & AnchorStyles.Left) != AnchorStyles.None)
                        {
                            // left and right
                            posLeft = dispX;
                            nWidth = control.Parent.ClientSize.Width - dispX2 - dispX;
                        }
                        else
                        {
                            // only right
                            posLeft = control.Parent.ClientSize.Width - nWidth - dispX;
                        }
                    }
                    // Height
                    if ((control.Anchor & AnchorStyles.Bottom) != AnchorStyles.None)
                    {
                        // Vertical counterpart of the width rules. With both top and bottom
                        // anchored, the height fills between Y and Y2; with only bottom, the top
                        // is the client height minus the height minus Y.
                        if ((control.Anchor & AnchorStyles.Top) != AnchorStyles.None)
                        {
                            // top and bottom
                            posTop = dispY;
                            nHeight = control.Parent.ClientSize.Height - dispY2 - dispY;
                        }
                        else
                        {
                            // only bottom
                            posTop = control.Parent.ClientSize.Height - nHeight - dispY;
                        }
                    }
                }
                SetControlBounds(control, posLeft, posTop, nWidth, nHeight);
            }
            else
            {
                // Without a parent, or with an invalid position, the location is untouched, and
                // both sizes must be non-zero or nothing changes.
                if ((dispWidth != 0) && (dispHeight != 0))
                {
                    int posWidth = control.Width;
                    int posHeight = control.Height;
                    if (_width != 0)
                    {
                        posWidth = dispWidth;
                    }
                    if (_height != 0)
                    {
                        posHeight = dispHeight;
                    }
                    SetControlBounds(control, control.Left, control.Top, posWidth, posHeight);
                }
            }
        }

        #region public properties

        [Browsable(false)]
        public bool PosValid
        {
            get
            {
                return IsValid;
            }
        }

        /// <summary>
        /// False only when the type is outside 0..8 and all six numbers are zero. A type in range,
        /// or any non-zero offset or size, makes it valid. SetControlPos relies on this to decide
        /// whether to anchor the control.
        /// </summary>
        [Browsable(false)]
        public bool IsValid
        {
            get
            {
                if ((((int)_PosType < 0) || ((int)_PosType > 8))
                    && ((((this._x == 0) && (this._y == 0)) && ((_x2 == 0) && (_y2 == 0))
                    && (this._width == 0)) && (this._height == 0)))
                {
                    return false;
                }
                return true;
            }
        }

        [DefaultValue(SkinPosType.Unknown)]
        public SkinPosType PosType
        {
            get
            {
                return _PosType;
            }
            set
            {
                _PosType = value;
            }
        }

        [DefaultValue(true)]
        public bool Scaled
        {
            get
            {
                return _Scaled;
            }
            // Toggling rewrites the stored raw values. CalcBoundsRect and the display properties
            // also scale on use, so turning this on converts screen values back to unscaled ones,
            // and turning it off converts them to screen values.
            set
            {
                if (value != _Scaled)
                {
                    _Scaled = value;
                    if (!value)
                    {
                        SkinUtils.ScaleVarToScreen(ref _x);
                        SkinUtils.ScaleVarToScreen(ref _y);
                        SkinUtils.ScaleVarToScreen(ref _x2);
                        SkinUtils.ScaleVarToScreen(ref _y2);
                        SkinUtils.ScaleVarToScreen(ref _width);
                        SkinUtils.ScaleVarToScreen(ref _height);
                    }
                    else
                    {
                        SkinUtils.ScaleVarFromScreen(ref _x);
                        SkinUtils.ScaleVarFromScreen(ref _y);
                        SkinUtils.ScaleVarFromScreen(ref _x2);
                        SkinUtils.ScaleVarFromScreen(ref _y2);
                        SkinUtils.ScaleVarFromScreen(ref _width);
                        SkinUtils.ScaleVarFromScreen(ref _height);
                    }
                }
            }
        }

        /// <summary>
        /// The raw stored value, in the units that Scaled implies; setting it does no conversion.
        /// X2, Y2, Width and Height below behave the same way.
        /// </summary>
        [DefaultValue(0)]
        public int X
        {
            get
            {
                return _x;
            }
            set
            {
                _x = value;
            }
        }

        [DefaultValue(0)]
        public int Y
        {
            get
            {
                return _y;
            }
            set
            {
                _y = value;
            }
        }

        [DefaultValue(0)]
        public int X2
        {
            get
            {
                return _x2;
            }
            set
            {
                _x2 = value;
            }
        }

        [DefaultValue(0)]
        public int Y2
        {
            get
            {
                return _y2;
            }
            set
            {
                _y2 = value;
            }
        }

        [DefaultValue(0)]
        public int Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        [DefaultValue(0)]
        public int Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        /// <summary>
        /// Raw width and height, unlike DisplaySize, which converts to screen pixels when Scaled is
        /// true.
        /// </summary>
        [Browsable(false)]
        public Size Size
        {
            get
            {
                Size size = new Size(this._width, this._height);
                return size;
            }
        }

        [Browsable(false)]
        public Size DisplaySize
        {
            get
            {
                Size size;
                if (_Scaled)
                {
                    size = new Size(SkinUtils.ScaleVarToScreen(this._width), SkinUtils.ScaleVarToScreen(this._height));
                }
                else
                {
                    size = new Size(this._width, this._height);
                }
                return size;
            }
        }

        [Browsable(false)]
        public int DisplayWidth
        {
            get
            {
                if (_Scaled)
                {
                    return SkinUtils.ScaleVarToScreen(this._width);
                }
                return this._width;
            }
        }

        [Browsable(false)]
        public int DisplayHeight
        {
            get
            {
                if (_Scaled)
                {
                    return SkinUtils.ScaleVarToScreen(this._height);
                }
                return this._height;
            }
        }

        /// <summary>
        /// Maps X, Y, X2 and Y2 to the Padding's left, top, right and bottom in screen units, the
        /// same insets Center uses in CalcBoundsRect.
        /// </summary>
        [Browsable(false)]
        public Padding DisplayPadding
        {
            get
            {
                int dx, dy, dx2, dy2;
                if (_Scaled)
                {
                    dx = SkinUtils.ScaleVarToScreen(this._x);
                    dy = SkinUtils.ScaleVarToScreen(this._y);
                    dx2 = SkinUtils.ScaleVarToScreen(this._x2);
                    dy2 = SkinUtils.ScaleVarToScreen(this._y2);
                }
                else
                {
                    dx = this._x;
                    dy = this._y;
                    dx2 = this._x2;
                    dy2 = this._y2;
                }

                return new Padding(dx, dy, dx2, dy2);
            }
        }

        #endregion

    }

}
