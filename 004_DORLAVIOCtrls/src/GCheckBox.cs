/*
 * A skinned check box that stores a three-way check state, raises CheckedChanged and
 * CheckStateChanged when that state changes, and paints either a skin image chosen by state or the
 * system check box glyph, followed by its text. Boolean options are packed into one flags field
 * through SetStates and GetStates. Shadow colours and offsets live in the inherited Properties
 * store under keys created once for the type. Mouse-down and Space key-down record the state
 * before the press in PressCheckState, and OnClick, reached from a left mouse-up inside the client
 * area or from Space key-up, moves on from that recorded state. Setters that change layout call
 * AdjustSize before Invalidate, and both GetPreferredSizeCore and OnPaintForeground measure text
 * through GetTextSize.
 */
using System;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ContentAlignment = System.Drawing.ContentAlignment;
namespace DORLAVIO.Ctrls;
/// <summary>
/// GCheckBox 的更多信息，请参阅 <see cref="CheckStateChangedEventArgs" />。
/// </summary>
public delegate void CheckStateChangedEventHandler(object sender, CheckStateChangedEventArgs e);
/// <summary>
/// GCheckBox 是一个 <see cref="CheckBox" /> 的贴图版实现。
/// </summary>
[ToolboxBitmap(typeof(CheckBox))]
[global::System.ComponentModel.DefaultEvent("CheckedChanged")]
[global::System.ComponentModel.ToolboxItem(typeof(DORLAVIO.Ctrls.Design.AutoSizeToolboxItem))]
[global::System.ComponentModel.Designer("DORLAVIO.Ctrls.Design.GButtonBaseDesigner, DORLAVIO.Ctrls.Design")]
public class GCheckBox : GControl, Engine.ISkinControl
{
	/// <summary>
	/// 贴图方案名字。
	/// </summary>
	public const string DefaultSkin = "CheckBox";
	/// <summary>
	/// These are identity keys for the inherited Events list. The objects carry no data and are
	/// only compared by reference.
	/// </summary>
	private static readonly object EVENT_CHECKEDCHANGED = new object();
	private static readonly object EVENT_CHECKSTATECHANGED = new object();
	/// <summary>
	/// These keys are created once for the type and index the per-instance Properties store. The
	/// getters below supply the defaults Gray, Empty, (1,1) and (-1,-1) when a key has never been
	/// set.
	/// </summary>
	private static readonly int PropShadowColor1 = global::DORLAVIO.Ctrls.GPropertyStore.CreateKey();
	private static readonly int PropShadowColor2 = global::DORLAVIO.Ctrls.GPropertyStore.CreateKey();
	private static readonly int PropShadowOffset1 = global::DORLAVIO.Ctrls.GPropertyStore.CreateKey();
	private static readonly int PropShadowOffset2 = global::DORLAVIO.Ctrls.GPropertyStore.CreateKey();
	private static readonly int KeyPressCheckState = global::DORLAVIO.Ctrls.GPropertyStore.CreateKey();
	/// <summary>
	/// The values are bit flags stored together in the states field. The largest value, 0x20, still
	/// fits in the sbyte base type.
	/// </summary>
	[global::System.Flags]
	private enum GCheckBoxStates : sbyte
	{
		AutoCheck = 1,
		AutoEllipsis = 2,
		ThreeState = 4,
		Animated = 8,
		WordWrap = 0x10,
		NoShiftHandle = 0x20
	}
	private global::DORLAVIO.Forms.TextGlyphRelation textGlyphRelation = global::DORLAVIO.Forms.TextGlyphRelation.TextBeforeImage;
	private ContentAlignment contentLayout = ContentAlignment.MiddleLeft;
	private DORLAVIO.Forms.TextEffect textEffect;
	private GControlSkinHelper skinPart;
	/// <summary>
	/// This is the gap between the glyph and the text, used both in measuring and in positioning.
	/// GetTextSize ignores it when the check size is empty.
	/// </summary>
	private short spacing = 4;
	private CheckState checkState;
	/// <summary>
	/// This field is static, so every GCheckBox instance shares one value. It is written on
	/// mouse-down and Space key-down, and read in OnClick.
	/// </summary>
	private static CheckState pressCheckState;
	/// <summary>
	/// This explicit glyph size is used by CheckSize only when no skin state 0 exists and both
	/// parts are above zero.
	/// </summary>
	private short checkWidth;
	private short checkHeight;
	/// <summary>
	/// The constructor turns on AutoCheck and Animated here, and the other flags start cleared.
	/// </summary>
	private GCheckBoxStates states;
	/// <summary>指示 GCheckBox 的文本是否包含多行文本。</summary>
	[global::System.ComponentModel.DefaultValue(false)]
	[global::System.ComponentModel.Category("Behavior")]
	public bool WordWrap
	{
		get
		{
			return GetStates(GCheckBoxStates.WordWrap);
		}
		set
		{
			// The value is compared first, so assigning the current value does not trigger a
			// repaint.
			if (value != WordWrap)
			{
				SetStates(GCheckBoxStates.WordWrap, value);
				Invalidate();
			}
		}
	}
	/// <summary>文本特效</summary>
	[global::System.ComponentModel.DefaultValue(DORLAVIO.Forms.TextEffect.None)]
	[global::System.ComponentModel.Description("文本特效")]
	[global::System.ComponentModel.Category("Appearance")]
	[global::System.ComponentModel.Browsable(true)]
	public DORLAVIO.Forms.TextEffect TextEffect
	{
		get
		{
			return textEffect;
		}
		set
		{
			if (value != textEffect)
			{
				// AdjustSize runs before Invalidate because GetTextSize adds the extra extent of
				// the effect to the measured text.
				textEffect = value;
				AdjustSize();
				Invalidate();
			}
		}
	}

	/// <summary>阴影颜色1。</summary>
	[global::System.ComponentModel.DefaultValue(typeof(Color), "Gray")]
	[global::System.ComponentModel.Category("Appearance")]
	public Color ShadowColor
	{
		get
		{
			return Properties.GetColor(PropShadowColor1, Color.Gray);
		}
		set
		{
			if (value != ShadowColor)
			{
				Properties.SetColor(PropShadowColor1, value);
				// The shadow colours are used only by DrawTextEffect, so a repaint is needed only
				// while an effect is active.
				if (textEffect != global::DORLAVIO.Forms.TextEffect.None)
				{
					Invalidate();
				}
			}
		}
	}

	/// <summary>阴影颜色2。</summary>
	[global::System.ComponentModel.Category("Appearance")]
	[global::System.ComponentModel.DefaultValue(typeof(Color), "")]
	public Color ShadowColor2
	{
		get
		{
			return Properties.GetColor(PropShadowColor2, Color.Empty);
		}
		set
		{
			if (value != ShadowColor2)
			{
				Properties.SetColor(PropShadowColor2, value);
				if (textEffect != global::DORLAVIO.Forms.TextEffect.None)
				{
					Invalidate();
				}
			}
		}
	}

	/// <summary>阴影位置偏移1。</summary>
	[global::System.ComponentModel.Category("Appearance")]
	[global::System.ComponentModel.DefaultValue(typeof(Point), "1,1")]
	public Point ShadowOffset
	{
		get
		{
			return Properties.GetPoint(PropShadowOffset1, new Point(1, 1));
		}
		set
		{
			if (value != ShadowOffset)
			{
				Properties.SetPoint(PropShadowOffset1, value);
				// The offsets enlarge the measured text only through GetMaxPlusOffset when an
				// effect is on, so layout is redone only in that case.
				if (textEffect != global::DORLAVIO.Forms.TextEffect.None)
				{
					AdjustSize();
					Invalidate();
				}
			}
		}
	}

	/// <summary>阴影位置偏移2。</summary>
	[global::System.ComponentModel.DefaultValue(typeof(Point), "-1,-1")]
	[global::System.ComponentModel.Category("Appearance")]
	public Point ShadowOffset2
	{
		get
		{
			return Properties.GetPoint(PropShadowOffset2, new Point(-1, -1));
		}
		set
		{
			if (value != ShadowOffset2)
			{
				Properties.SetPoint(PropShadowOffset2, value);
				if (textEffect != global::DORLAVIO.Forms.TextEffect.None)
				{
					AdjustSize();
					Invalidate();
				}
			}
		}
	}

	/// <summary>
	/// 标识按钮上的文本是否应使用省略号将截断的文本显示为省略（如果它超出分配的按钮区域）。。
	/// </summary>
	[global::System.ComponentModel.DefaultValue(false)]
	[global::System.ComponentModel.Category("Behavior")]
	public bool AutoEllipsis
	{
		get
		{
			return GetStates(GCheckBoxStates.AutoEllipsis);
		}
		set
		{
			if (value != AutoEllipsis)
			{
				SetStates(GCheckBoxStates.AutoEllipsis, value);
				Invalidate();
			}
		}
	}

	/// <summary>
	/// 指示单击单选框时<see cref="CheckState" />或 <see cref="Checked" />值及其外观是否自动更改。
	/// </summary>
	[global::System.ComponentModel.Category("Behavior")]
	[global::System.ComponentModel.DefaultValue(true)]
	public bool AutoCheck
	{
		get
		{
			return GetStates(GCheckBoxStates.AutoCheck);
		}
		set
		{
			// No repaint is needed, because this flag is read only when OnClick decides whether to
			// change the state.
			SetStates(GCheckBoxStates.AutoCheck, value);
		}
	}

	/// <summary>检查状态值。</summary>
	[global::System.ComponentModel.DefaultValue(CheckState.Unchecked)]
	[global::System.ComponentModel.Category("Behavior")]
	public CheckState CheckState
	{
		get
		{
			return checkState;
		}
		set
		{
			// The assignment does nothing when the value is unchanged, so no events fire.
			if (checkState != value)
			{
				CheckState oldValue = CheckState;
				bool oldChecked = Checked;
				// The field is assigned before any event is raised, so handlers of both events
				// read the new value.
				checkState = value;
				// Checked is true for both Checked and Indeterminate. Moving from Checked to
				// Indeterminate therefore raises only CheckStateChanged, while moving from
				// Unchecked to either other state also raises CheckedChanged.
				if (oldChecked != Checked)
				{
					OnCheckedChanged(EventArgs.Empty);
				}
				CheckStateChangedEventArgs e = new CheckStateChangedEventArgs(value, oldValue);
				OnCheckStateChanged(e);
				// A CheckStateChanged handler may rewrite e.NewState. That value is stored
				// directly, without raising either event again, even if it changes Checked.
				if (checkState != e.NewState)
				{
					checkState = e.NewState;
				}
				Invalidate();
			}
		}
	}

	[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
	[global::System.ComponentModel.Browsable(false)]
	internal CheckState CheckStateInternal
	{
		get
		{
			return checkState;
		}
		set
		{
			// This path changes the state and repaints but raises neither change event.
			if (value != checkState)
			{
				checkState = value;
				Invalidate();
			}
		}
	}

	/// <summary>是否允许单选框在三种状态之间循环更改（选中、未选中和不确 定）。</summary>
	[global::System.ComponentModel.Category("Behavior")]
	[global::System.ComponentModel.DefaultValue(false)]
	public bool ThreeState
	{
		get
		{
			return GetStates(GCheckBoxStates.ThreeState);
		}
		set
		{
			// This flag only decides, in OnClick, whether Checked moves to Indeterminate or to
			// Unchecked.
			SetStates(GCheckBoxStates.ThreeState, value);
		}
	}

	/// <summary>
	/// 获取或设置一个值，指示是否已经选中 <see cref="GCheckBox" />。
	/// </summary>
	[global::System.ComponentModel.DefaultValue(false)]
	[global::System.ComponentModel.Category("Behavior")]
	public bool Checked
	{
		get
		{
			return checkState != CheckState.Unchecked;
		}
		set
		{
			// The assignment goes through the CheckState setter, so the events fire. Setting true
			// while Indeterminate moves the state to Checked, which leaves Checked unchanged and
			// raises only CheckStateChanged.
			CheckState = (value ? CheckState.Checked : CheckState.Unchecked);
		}
	}

	/// <summary>贴图动画效果。。</summary>
	[global::System.ComponentModel.DefaultValue(true)]
	[global::System.ComponentModel.Category("Behavior")]
	public bool Animated
	{
		get
		{
			return GetStates(GCheckBoxStates.Animated);
		}
		set
		{
			if (value != Animated)
			{
				SetStates(GCheckBoxStates.Animated, value);
				Invalidate();
			}
		}
	}

	/// <summary>静态文本的抗锯齿文本渲染方式。</summary>
	[global::System.ComponentModel.Browsable(true)]
	public TextRenderingHint TextRenderingHint
	{
		get
		{
			return base.TextRenderingHint;
		}
		set
		{
			base.TextRenderingHint = value;
		}
	}

	/// <summary>指示 GDI+ 文字呈现是否与 GDI 兼容。</summary>
	[global::System.ComponentModel.Browsable(true)]
	public override bool UseCompatibleTextRendering
	{
		get
		{
			return base.UseCompatibleTextRendering;
		}
		set
		{
			base.UseCompatibleTextRendering = value;
		}
	}

	/// <summary>
	/// 表示此 GDI+ 控件是否支持 <see cref="P:System.Windows.Forms.Control.UseCompatibleTextRendering" /> 属性。
	/// </summary>
	protected override bool SupportsUseCompatibleTextRendering => true;

	/// <summary>默认鼠标指针进入感应动画。</summary>
	[global::System.ComponentModel.Browsable(true)]
	[global::System.ComponentModel.DefaultValue(false)]
	public bool HotFade
	{
		get
		{
			return base.HotFade;
		}
		set
		{
			base.HotFade = value;
		}
	}

	[global::System.ComponentModel.DefaultValue(false)]
	[global::System.Obsolete]
	[global::System.ComponentModel.Browsable(false)]
	public bool UseVisualStyleBackColor
	{
		get
		{
			return false;
		}
		set
		{
		}
	}

	/// <summary>
	/// When this flag is set, the mouse-down and mouse-up handlers mark the event handled unless
	/// Shift is held.
	/// </summary>
	internal bool NoShiftHandle
	{
		get
		{
			return GetStates(GCheckBoxStates.NoShiftHandle);
		}
		set
		{
			SetStates(GCheckBoxStates.NoShiftHandle, value);
		}
	}

	/// <summary>获取默认尺寸。</summary>
	protected override Size DefaultSize => new Size(104, 24);

	/// <summary>获取默认输入法模式。</summary>
	protected override ImeMode DefaultImeMode => ImeMode.Disable;

	/// <summary>默认输入法模式。</summary>
	[global::System.ComponentModel.Browsable(false)]
	[global::System.ComponentModel.EditorBrowsable(global::System.ComponentModel.EditorBrowsableState.Never)]
	public new ImeMode ImeMode
	{
		get
		{
			return base.ImeMode;
		}
		set
		{
			base.ImeMode = value;
		}
	}

	/// <summary>
	/// This wrapper gives access to the shared static field, so a press on one instance overwrites
	/// the value seen by all the others.
	/// </summary>
	private CheckState PressCheckState
	{
		get
		{
			return pressCheckState;
		}
		set
		{
			pressCheckState = value;
		}
	}

	/// <summary>
	/// 获取或设置一个值，该值指示控件是否能根据其内容来设置自身的大小。
	/// </summary>
	[global::System.ComponentModel.Browsable(true)]
	public new bool AutoSize
	{
		get
		{
			return base.AutoSize;
		}
		set
		{
			base.AutoSize = value;
		}
	}

	/// <summary>文本和单选框的间隔</summary>
	[global::System.ComponentModel.DefaultValue(4)]
	[global::System.ComponentModel.Category("Appearance")]
	[global::System.ComponentModel.Description("文本和单选框的间隔")]
	[global::System.ComponentModel.Browsable(true)]
	public int Spacing
	{
		get
		{
			return spacing;
		}
		set
		{
			if (value != spacing)
			{
				// The value is narrowed to short. For example, 70000 is stored as 4464.
				spacing = (short)value;
				AdjustSize();
				Invalidate();
			}
		}
	}

	/// <summary>贴图皮肤名称。</summary>
	[global::System.ComponentModel.DefaultValue("CheckBox")]
	[global::System.ComponentModel.Description("贴图皮肤")]
	[global::System.ComponentModel.Editor(typeof(global::DORLAVIO.Design.SkinNameTypeEditor), typeof(global::System.Drawing.Design.UITypeEditor))]
	[global::System.ComponentModel.Category("DORLAVIO")]
	[global::System.ComponentModel.Browsable(true)]
	public string SkinName
	{
		get
		{
			return skinPart.SkinName;
		}
		set
		{
			skinPart.SkinName = value;
			Invalidate();
		}
	}

	/// <summary>单选框和文本的位置关系。。</summary>
	[global::System.ComponentModel.DefaultValue(global::DORLAVIO.Forms.TextGlyphRelation.TextBeforeImage)]
	[global::System.ComponentModel.Category("Appearance")]
	[global::System.ComponentModel.Browsable(true)]
	[global::System.ComponentModel.Description(" 图标和文本的位置关系")]
	public global::DORLAVIO.Forms.TextGlyphRelation TextGlyphRelation
	{
		get
		{
			return textGlyphRelation;
		}
		set
		{
			if (value != textGlyphRelation)
			{
				textGlyphRelation = value;
				AdjustSize();
				Invalidate();
			}
		}
	}

	/// <summary>文本和选框的整体布局。</summary>
	[global::System.ComponentModel.DefaultValue(ContentAlignment.MiddleLeft)]
	[global::System.ComponentModel.Description("文本和选框的整体布局")]
	[global::System.ComponentModel.Category("Appearance")]
	[global::System.ComponentModel.Browsable(true)]
	public ContentAlignment ContentLayout
	{
		get
		{
			return contentLayout;
		}
		set
		{
			if (value != contentLayout)
			{
				contentLayout = value;
				AdjustSize();
				Invalidate();
			}
		}
	}

	/// <summary>选框尺寸。</summary>
	[global::System.ComponentModel.Browsable(false)]
	[global::System.ComponentModel.DesignerSerializationVisibility(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
	public Size CheckSize
	{
		get
		{
			// The size is taken in this order: the DisplaySize of skin state 0, then the explicit
			// size, then the system glyph size for UncheckedNormal. For example, an explicit size
			// of (16,0) fails the test and falls through to the system size.
			Engine.SkinItemState skinState = skinPart.LoadSkinState(0);
			if (skinState != null)
			{
				return skinState.DisplaySize;
			}
			if (checkWidth > 0 && checkHeight > 0)
			{
				return new Size(checkWidth, checkHeight);
			}
			return CheckBoxRenderer.GetGlyphSize(global::DORLAVIO.GDI.WindowsGraphicsCacheManager.MeasurementGraphics, CheckBoxState.UncheckedNormal);
		}
		set
		{
			// The explicit size is stored even while a skin is present, but the getter ignores it
			// as long as skin state 0 loads.
			if (value.Width != checkWidth || value.Height != checkHeight)
			{
				checkWidth = (short)value.Width;
				checkHeight = (short)value.Height;
				AdjustSize();
				Invalidate();
			}
		}
	}

	/// <summary>与此 GButtonBase 控件关联的文本。</summary>
	[global::System.ComponentModel.Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(global::System.Drawing.Design.UITypeEditor))]
	public override string Text
	{
		get
		{
			return base.Text;
		}
		set
		{
			base.Text = value;
		}
	}

	/// <summary>CheckChanged 事件改变发生时。</summary>
	[global::System.ComponentModel.Category("Property Changed")]
	public event EventHandler CheckedChanged
	{
		// Handlers are stored in the shared Events list under the static key, not in a
		// field-backed delegate.
		add
		{
			Events.AddHandler(EVENT_CHECKEDCHANGED, value);
		}
		remove
		{
			Events.RemoveHandler(EVENT_CHECKEDCHANGED, value);
		}
	}

	/// <summary>
	/// CheckState 改变发生时。更多信息请参阅 <see cref="CheckStateChangedEventHandler" />。
	/// </summary>
	[global::System.ComponentModel.Category("Property Changed")]
	public event CheckStateChangedEventHandler CheckStateChanged
	{
		add
		{
			Events.AddHandler(EVENT_CHECKSTATECHANGED, value);
		}
		remove
		{
			Events.RemoveHandler(EVENT_CHECKSTATECHANGED, value);
		}
	}

	/// <summary>
	/// 初始化 GCheckBox 类的新实例。
	/// </summary>
	public GCheckBox()
	{
		// The skin helper starts with the DefaultSkin name, and any change to its skin leads to
		// OnLoadSkin and then AdjustSize.
		skinPart = new GControlSkinHelper(this, "CheckBox");
		skinPart.SkinChanged += OnLoadSkin;
		// Standard click handling is turned off, so Click comes only from OnMouseUpHandler and
		// from Space key-up.
		SetStyle(ControlStyles.StandardClick | ControlStyles.StandardDoubleClick, value: false);
		SetStates(GCheckBoxStates.AutoCheck | GCheckBoxStates.Animated, value: true);
		HotFade = false;
	}

	private void SetStates(GCheckBoxStates mask, bool value)
	{
		// This sets or clears the mask bits. For example, states 9 (AutoCheck|Animated) with
		// ThreeState set becomes 13, and clearing AutoCheck then gives 12.
		states = value ? (states | mask) : (states & ~mask);
	}

	private bool GetStates(GCheckBoxStates mask)
	{
		// For a mask with several bits, this returns true only when every one of those bits is
		// set.
		return (states & mask) == mask;
	}

	private void OnLoadSkin(object sender, EventArgs e)
	{
		AdjustSize();
	}

	/// <summary>显示的贴图皮肤发生改变时调用此函数。</summary>
	public void OnSkinChanged()
	{
		// The cached skin data is cleared first, so AdjustSize measures against the new skin.
		skinPart.ClearCache();
		AdjustSize();
		Invalidate();
	}

	private Size GetTextSize(global::DORLAVIO.Forms.SkinPaintEventArgs args, Font textFont, TextFormatFlags textFlags)
	{
		Size result;
		// With AutoSize on, text is measured against int.MaxValue in both directions, so wrapping
		// and ellipsis do not shrink it.
		if (AutoSize)
		{
			result = new Size(int.MaxValue, int.MaxValue);
		}
		else
		{
			// Without AutoSize, the padding, the gap and the glyph are subtracted along the
			// stacking axis. For example, a 104x24 client with zero padding, spacing 4, a 13x13
			// glyph and TextBeforeImage gives 87x24. Any other relation gets the whole client
			// size.
			Size clientSize = ClientSize;
			Size checkSize = CheckSize;
			int gap = spacing;
			if (checkSize.IsEmpty)
			{
				gap = 0;
			}
			switch (textGlyphRelation)
			{
			case global::DORLAVIO.Forms.TextGlyphRelation.TextAboveImage:
			case global::DORLAVIO.Forms.TextGlyphRelation.ImageAboveText:
				result = new Size(clientSize.Width - Padding.Horizontal, clientSize.Height - Padding.Vertical - gap - checkSize.Height);
				break;
			case global::DORLAVIO.Forms.TextGlyphRelation.TextBeforeImage:
			case global::DORLAVIO.Forms.TextGlyphRelation.ImageBeforeText:
				result = new Size(clientSize.Width - Padding.Horizontal - gap - checkSize.Width, clientSize.Height - Padding.Vertical);
				break;
			default:
				result = clientSize;
				break;
			}
		}
		Size size;
		// There are three measuring routes: GDI+ on the paint Graphics, GDI on the paint device
		// context, and standalone measuring with ActualTextRenderingHint when args is null, as it
		// is during preferred-size calculation.
		if (UseCompatibleTextRendering)
		{
			size = ((args != null) ? global::DORLAVIO.Forms.GPTextRenderer.MeasureText(args.Graphics, Text, textFont, result, textFlags) : global::DORLAVIO.Forms.GPTextRenderer.MeasureText(Text, textFont, result, textFlags, ActualTextRenderingHint));
		}
		else if (args != null)
		{
			IDeviceContext deviceContext = args.WinGraphics;
			size = global::DORLAVIO.Forms.GDITextRenderer.MeasureText(deviceContext, Text, textFont, result, textFlags);
		}
		else
		{
			size = global::DORLAVIO.Forms.GDITextRenderer.MeasureText(Text, textFont, result, textFlags, ActualTextRenderingHint);
		}
		// The extent reported for the text effect and both shadow offsets is added, so the text
		// plus its effect fits the returned size.
		Point maxPlusOffset = GControlPaint.GetMaxPlusOffset(textEffect, ShadowOffset, ShadowOffset2);
		size.Width += maxPlusOffset.X;
		size.Height += maxPlusOffset.Y;
		return size;
	}

	/// <summary>
	/// 检索大小为指定的矩形区域内，该区域可以包含的 GCheckBox 的大小 。
	/// </summary>
	/// <param name="proposedSize">指定区域的大小。</param>
	/// <returns>一个 <see cref="T:System.Drawing.Size" /> 表示 GCheckBox 的周围。</returns>
	protected override Size GetPreferredSizeCore(Size proposedSize)
	{
		// The font of the current skin state may replace the control font. When GetFont returns a
		// different instance, that instance is disposed after measuring.
		Font font = Font;
		Font textFont = font;
		Engine.SkinItemState skinItemState = LoadSkinState();
		if (skinItemState != null)
		{
			Color fontColor = Color.Empty;
			// The colour output is discarded here, because only the font affects size.
			textFont = skinItemState.GetFont(textFont, ref fontColor);
		}
		Size textSize = GetTextSize(null, textFont, GetTextFormatFlags());
		if (textFont != font)
		{
			textFont.Dispose();
		}
		Size checkSize = CheckSize;
		// The glyph is stacked onto the text size. For example, 50x15 text with a 13x13 glyph,
		// spacing 4 and TextBeforeImage gives width 50+13+4+2=69 and height max(13, 19)=19. Empty
		// text adds no spacing, and other relations return the text size alone.
		switch (textGlyphRelation)
		{
		case global::DORLAVIO.Forms.TextGlyphRelation.TextAboveImage:
		case global::DORLAVIO.Forms.TextGlyphRelation.ImageAboveText:
			textSize.Height += checkSize.Height;
			if (!string.IsNullOrEmpty(Text))
			{
				textSize.Height += Spacing + 2;
			}
			textSize.Width = Math.Max(checkSize.Width, textSize.Width + 4);
			break;
		case global::DORLAVIO.Forms.TextGlyphRelation.TextBeforeImage:
		case global::DORLAVIO.Forms.TextGlyphRelation.ImageBeforeText:
			textSize.Width += checkSize.Width;
			if (!string.IsNullOrEmpty(Text))
			{
				textSize.Width += Spacing + 2;
			}
			textSize.Height = Math.Max(checkSize.Height, textSize.Height + 4);
			break;
		}
		return textSize;
	}

	/// <summary>
	/// Skin slot 0 is used for Checked, slot 1 for Unchecked and slot 2 for Indeterminate. All
	/// three are loaded on each call. The result is null unless slots 0 and 1 both exist, and it is
	/// also null when the state is Indeterminate and slot 2 is missing.
	/// </summary>
	private Engine.SkinItemState LoadSkinState()
	{
		bool pressed = Pressed;
		Engine.SkinItemState skinItemState = skinPart.LoadSkinState(0, Enabled, Hot, pressed);
		Engine.SkinItemState skinItemState2 = skinPart.LoadSkinState(1, Enabled, Hot, pressed);
		Engine.SkinItemState skinItemState3 = skinPart.LoadSkinState(2, Enabled, Hot, pressed);
		Engine.SkinItemState result = null;
		if (skinItemState != null && skinItemState2 != null)
		{
			if (CheckState == CheckState.Checked)
			{
				result = skinItemState;
			}
			else if (CheckState == CheckState.Unchecked)
			{
				result = skinItemState2;
			}
			else if (skinItemState3 != null)
			{
				result = skinItemState3;
			}
		}
		return result;
	}

	private void DrawSystemCheckBoxDefault(global::DORLAVIO.Forms.SkinPaintEventArgs args, Point pLocation)
	{
		// For each of the three check states, the visual state is chosen with disabled first, then
		// pressed, then hot, then normal.
		bool pressed = Pressed;
		CheckBoxState state = CheckBoxState.UncheckedNormal;
		if (CheckState == CheckState.Checked)
		{
			if (!Enabled)
			{
				state = CheckBoxState.CheckedDisabled;
			}
			else if (pressed)
			{
				state = CheckBoxState.CheckedPressed;
			}
			else if (Hot)
			{
				state = CheckBoxState.CheckedHot;
			}
			else
			{
				state = CheckBoxState.CheckedNormal;
			}
		}
		else if (CheckState == CheckState.Unchecked)
		{
			if (!Enabled)
			{
				state = CheckBoxState.UncheckedDisabled;
			}
			else if (pressed)
			{
				state = CheckBoxState.UncheckedPressed;
			}
			else if (Hot)
			{
				state = CheckBoxState.UncheckedHot;
			}
			else
			{
				state = CheckBoxState.UncheckedNormal;
			}
		}
		else if (!Enabled)
		{
			state = CheckBoxState.MixedDisabled;
		}
		else if (pressed)
		{
			state = CheckBoxState.MixedPressed;
		}
		else if (Hot)
		{
			state = CheckBoxState.MixedHot;
		}
		else
		{
			state = CheckBoxState.MixedNormal;
		}
		IDeviceContext deviceContext = args.WinGraphics;
		CheckBoxRenderer.DrawCheckBox(deviceContext, pLocation, state);
		// NeedFixAlpha is set only when the classic renderer is in use, that is, without visual
		// styles.
		if (!Application.RenderWithVisualStyles)
		{
			args.NeedFixAlpha = true;
		}
	}

	/// <summary>
	/// The flags start as Default. HidePrefix is added when keyboard cues are hidden, EndEllipsis
	/// for AutoEllipsis, and TextBoxControl with WordBreak for WordWrap.
	/// </summary>
	private TextFormatFlags GetTextFormatFlags()
	{
		TextFormatFlags textFormatFlags = TextFormatFlags.Default;
		if (!ShowKeyboardCues)
		{
			textFormatFlags |= TextFormatFlags.HidePrefix;
		}
		if (AutoEllipsis)
		{
			textFormatFlags |= TextFormatFlags.EndEllipsis;
		}
		if (WordWrap)
		{
			textFormatFlags |= TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
		}
		return textFormatFlags;
	}

	/// <summary>处理控件的平铺。</summary>
	/// <param name="args">贴图事件。</param>
	protected override void OnPaintForeground(global::DORLAVIO.Forms.SkinPaintEventArgs args)
	{
		_ = Pressed;
		Color color = ForeColor;
		Font font = Font;
		Font textFont = font;
		Size checkSize = CheckSize;
		// When a skin state applies, its DisplaySize replaces CheckSize, which reads slot 0
		// whatever the current state is. The skin may also replace the font and the colour.
		Engine.SkinItemState skinItemState = LoadSkinState();
		if (skinItemState != null)
		{
			skinPart.InitAnimate(skinItemState, Animated);
			checkSize = skinItemState.DisplaySize;
			textFont = skinItemState.GetFont(textFont, ref color);
		}
		Rectangle clientRectangle = ClientRectangle;
		TextFormatFlags textFormatFlags = GetTextFormatFlags();
		Size textSize = GetTextSize(args, textFont, textFormatFlags);
		int width = textSize.Width;
		int height = textSize.Height;
		int x = 0;
		int y = 0;
		int textX = 0;
		int textY = 0;
		// The glyph position (x, y) and the text position (textX, textY) come back through the ref
		// arguments, computed from the relation, the layout, both sizes, the padding and the
		// spacing.
		global::DORLAVIO.Forms.SkinControlPaint.CalcButtonTextGlyphPos(textGlyphRelation, contentLayout, clientRectangle.Width, clientRectangle.Height, checkSize.Width, checkSize.Height, width, height, Point.Empty, Padding, Spacing, ref x, ref y, ref textX, ref textY);
		Rectangle rect = new Rectangle(x, y, checkSize.Width, checkSize.Height);
		// The text rectangle is clipped to the right and bottom edges of the client area.
		Rectangle rectangle = Rectangle.FromLTRB(textX, textY, Math.Min(textX + width, clientRectangle.Right), Math.Min(textY + height, clientRectangle.Bottom));
		if (skinItemState != null)
		{
			skinItemState.Draw(args.WinGraphics, rect, skinPart.AnimationFrame);
		}
		else
		{
			Point pLocation = new Point(x, y);
			DrawSystemCheckBoxDefault(args, pLocation);
		}
		if (UseCompatibleTextRendering)
		{
			if (textEffect == global::DORLAVIO.Forms.TextEffect.None)
			{
				global::DORLAVIO.Forms.GPTextRenderer.DrawText(args.Graphics, Text, textFont, rectangle, color, textFormatFlags);
			}
			else
			{
				GControlPaint.DrawTextEffect(args.Graphics, Text, textFont, rectangle, textEffect, color, ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2, textFormatFlags);
			}
			// On the GDI+ route, NeedFixAlpha is set only for a fully opaque text colour. The GDI
			// route below sets it in every case.
			if (color.A == byte.MaxValue)
			{
				args.NeedFixAlpha = true;
			}
		}
		else
		{
			if (textEffect == global::DORLAVIO.Forms.TextEffect.None)
			{
				IDeviceContext deviceContext = args.WinGraphics;
				global::DORLAVIO.Forms.GDITextRenderer.DrawText(deviceContext, Text, textFont, rectangle, color, textFormatFlags);
			}
			else
			{
				GControlPaint.DrawTextEffect(args, Text, textFont, rectangle, textEffect, color, ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2, textFormatFlags);
			}
			args.NeedFixAlpha = true;
		}
		// The skin font is disposed only after all drawing that uses it has finished, and only
		// when it is a separate instance.
		if (textFont != font)
		{
			textFont.Dispose();
		}
		// The focus rectangle surrounds the text rectangle grown by one pixel above and below, and
		// is drawn only while the control is focused and focus cues are shown.
		if (Focused && ShowFocusCues)
		{
			Rectangle bounds = rectangle;
			bounds.Inflate(0, 1);
			GControlPaint.DrawFocusRectangle(args.WinGraphics, bounds);
		}
	}

	/// <summary>处理改变文本改变时。</summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="T:System.EventArgs" />。</param>
	protected override void OnTextChanged(EventArgs e)
	{
		// AdjustSize runs before the base call raises TextChanged.
		AdjustSize();
		base.OnTextChanged(e);
	}

	/// <summary>处理改变字体改变时。</summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="T:System.EventArgs" />。</param>
	protected override void OnFontChanged(EventArgs e)
	{
		AdjustSize();
		base.OnFontChanged(e);
	}

	/// <summary>处理鼠标被单击时。</summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="T:System.EventArgs" />。</param>
	protected override void OnClick(EventArgs e)
	{
		// The next state comes from the shared value recorded at the last press on any GCheckBox,
		// not from the current state. Unchecked goes to Checked, Checked goes to Indeterminate or
		// Unchecked depending on ThreeState, and Indeterminate goes to Unchecked.
		if (AutoCheck)
		{
			switch (PressCheckState)
			{
			case CheckState.Unchecked:
				CheckState = CheckState.Checked;
				break;
			case CheckState.Checked:
				if (ThreeState)
				{
					CheckState = CheckState.Indeterminate;
				}
				else
				{
					CheckState = CheckState.Unchecked;
				}
				break;
			default:
				CheckState = CheckState.Unchecked;
				break;
			}
		}
		base.OnClick(e);
	}

	/// <summary>响应 KeyDown 事件。</summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="T:System.EventArgs" />。</param>
	protected override void OnKeyDown(KeyEventArgs e)
	{
		// KeyData includes modifier keys, so Shift+Space or Ctrl+Space do not match and start no
		// press.
		if (e.KeyData == Keys.Space)
		{
			PressCheckState = CheckState;
			Pressed = true;
		}
		base.OnKeyDown(e);
	}

	/// <summary>响应 KeyUp 事件。</summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="T:System.EventArgs" />。</param>
	protected override void OnKeyUp(KeyEventArgs e)
	{
		if (e.KeyData == Keys.Space)
		{
			// A click fires only if the control is still pressed at key-up, and Pressed is cleared
			// afterwards in either case.
			if (Pressed)
			{
				OnClick(EventArgs.Empty);
			}
			Pressed = false;
		}
		base.OnKeyUp(e);
	}

	/// <summary>响应 鼠标释放按键 事件。</summary>
	/// <param name="e">事件类型</param>
	protected override void OnMouseUpHandler(HandledMouseEventArgs e)
	{
		// A click needs a left-button release inside the client area while the control is pressed.
		// Invalidate followed by Update paints the release before the Click and MouseClick
		// handlers run.
		if (!IsDisposed && e.Button == MouseButtons.Left && Pressed && ClientRectangle.Contains(e.Location))
		{
			Invalidate();
			Update();
			OnClick(e);
			OnMouseClick(e);
			if (NoShiftHandle && (ModifierKeys & Keys.Shift) != Keys.Shift)
			{
				e.Handled = true;
			}
		}
		base.OnMouseUpHandler(e);
	}

	/// <summary>响应 鼠标按下按键 事件。</summary>
	/// <param name="e">事件类型</param>
	protected override void OnMouseDownHandler(HandledMouseEventArgs e)
	{
		// The state is recorded before the base handler runs, so OnClick later moves on from the
		// value held at press time.
		PressCheckState = CheckState;
		base.OnMouseDownHandler(e);
		if (HasAnyClickEvent)
		{
			e.Handled = true;
		}
		if (NoShiftHandle && (ModifierKeys & Keys.Shift) != Keys.Shift)
		{
			e.Handled = true;
		}
	}

	/// <summary>
	/// 调用 CheckedChanged 事件。
	/// </summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="T:System.EventArgs" />。</param>
	protected virtual void OnCheckedChanged(EventArgs e)
	{
		((EventHandler)Events[EVENT_CHECKEDCHANGED])?.Invoke(this, e);
	}

	/// <summary>
	/// 调用 CheckStateChanged 事件。
	/// </summary>
	/// <param name="e">事件类型。更多信息请参阅 <see cref="CheckStateChangedEventArgs" />。</param>
	protected virtual void OnCheckStateChanged(CheckStateChangedEventArgs e)
	{
		// Refresh repaints right away, before the handlers run, and by then checkState already
		// holds the new value.
		Refresh();
		((CheckStateChangedEventHandler)Events[EVENT_CHECKSTATECHANGED])?.Invoke(this, e);
	}

	/// <summary>调整单选框缩放。</summary>
	/// <param name="factor">缩放因子。</param>
	/// <param name="specified">比例。</param>
	protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
	{
		base.ScaleControl(factor, specified);
		if (spacing != 0)
		{
			// Spacing is scaled by the horizontal factor and rounded to even at midpoints. With a
			// factor of 1.5, 4 becomes 6 and 3 becomes 4. The setter then reruns AdjustSize, and a
			// spacing of zero is left as it is.
			Spacing = (short)Math.Round(spacing * factor.Width);
		}
	}
}
