/*
 * Implements a radio-button control that draws either a skin state or the system radio glyph next
 * to its text, and keeps at most one checked button per GroupIndex among sibling GRadioButtons
 * under the same parent. Boolean options live in one flags field that GetStates and SetStates read
 * and write, while shadow colors and offsets live in the inherited property store under static
 * keys. Setting Checked runs PerformAutoUpdates, which unchecks same-group siblings and adjusts
 * TabStop, and then raises CheckedChanged. Setters that affect layout call AdjustSize before
 * Invalidate so that GetPreferredSizeCore measures with the new values. Painting picks a skin
 * state through LoadSkinState and measures text through GetTextSize.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Text;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Drawing.Design;

using DORLAVIO.Engine;
using DORLAVIO.Forms;
using DORLAVIO.GDI;

using DORLAVIO.Ctrls;

namespace DORLAVIO.Ctrls {
	/// <summary>
	/// 单选框控件
	/// </summary>
	[DefaultProperty("Checked")]
	[Designer("DORLAVIO.Ctrls.Design.GButtonBaseDesigner, DORLAVIO.Ctrls.Design")]
	[ToolboxItem(typeof(Ctrls.Design.AutoSizeToolboxItem))]
	[DefaultEvent("CheckedChanged")]
	[DefaultBindingProperty("Checked")]
	[System.Drawing.ToolboxBitmap(typeof(System.Windows.Forms.RadioButton))]
	public class GRadioButton : GControl, ISkinControl {
		/// <summary>
		/// 默认贴图
		/// </summary>
		public const string DefaultSkin = "RadioButton";

#region Variables
		/// <summary>
		/// Key for the CheckedChanged handler in the inherited Events list. The add and remove
		/// accessors and OnCheckedChanged must all use this same object.
		/// </summary>
		private static readonly object EVENT_CHECKEDCHANGED = new object();

		/// <summary>
		/// Keys into the inherited property store for the two shadow colors and the two shadow
		/// offsets. Each getter supplies its own default when no value has been stored.
		/// </summary>
		private static readonly int PropShadowColor1 = GPropertyStore.CreateKey();
		private static readonly int PropShadowColor2 = GPropertyStore.CreateKey();
		private static readonly int PropShadowOffset1 = GPropertyStore.CreateKey();
		private static readonly int PropShadowOffset2 = GPropertyStore.CreateKey();

		private TextGlyphRelation textGlyphRelation = TextGlyphRelation.GlyphBeforeText;
		private System.Drawing.ContentAlignment contentLayout = System.Drawing.ContentAlignment.MiddleLeft;
		private TextEffect textEffect = TextEffect.None;

		/// <summary>
		/// The fields are stored as short, and every setter narrows its int value with a cast, so
		/// out-of-range values wrap. spacing starts at 4, which matches the DefaultValue on
		/// Spacing. A checkWidth or checkHeight of zero means there is no explicit glyph size.
		/// </summary>
		private short	spacing = 4,
						groupIndex,
						checkWidth,
						checkHeight;

		/// <summary>
		/// Resolves the named skin and its states. Its SkinChanged event triggers OnLoadSkin, and
		/// it supplies the animation frame that painting uses.
		/// </summary>
		private GControlSkinHelper skinPart;

		/// <summary>
		/// Bit set of GRadioButtonStates values, holding Checked, AutoCheck, Animated,
		/// AutoEllipsis, WordWrap and FirstFocus.
		/// </summary>
		private GRadioButtonStates states;
#endregion

		/// <summary>
		/// 构造函数
		/// </summary>
		public GRadioButton() {
			// The skin helper is created first because CheckSize and LoadSkinState read it during
			// any later layout or paint.
			skinPart = new GControlSkinHelper(this, DefaultSkin);
			skinPart.SkinChanged += new EventHandler(OnLoadSkin);

			// Standard click handling is turned off, so Click is raised only by the explicit
			// OnClick calls in this class. Each of those calls goes through the AutoCheck logic in
			// the OnClick override.
			SetStyle(ControlStyles.StandardClick, false);
			// A new button auto-checks and animates, and it has FirstFocus set, so the first focus
			// into it clears the other buttons' tab stops.
			SetStates(	GRadioButtonStates.AutoCheck |
						GRadioButtonStates.Animated |
						GRadioButtonStates.FirstFocus, true);
			TabStop = true;
			HotFade = false;
		}

		/// <summary>
		/// Sets or clears every bit in mask at once. Example: states 0x05 with mask 0x04 and value
		/// false gives 0x01.
		/// </summary>
		private void SetStates(GRadioButtonStates mask, bool value) {
			states = value ? (states | mask) : (states & ~mask);
		}

		/// <summary>
		/// Returns true only if every bit in mask is set, so a combined mask needs all of its
		/// flags.
		/// </summary>
		private bool GetStates(GRadioButtonStates mask) {
			return (states & mask) == mask;
		}

		/// <summary>
		/// Disposes control
		/// </summary>
		/// <param name="disposing"></param>
		protected override void Dispose(bool disposing) {
			skinPart.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reloading the skin can change the glyph size, so the preferred size is recomputed.
		/// </summary>
		private void OnLoadSkin(object sender, EventArgs e) {
			AdjustSize();
		}

		/// <summary>
		/// 贴图改变时
		/// </summary>
		public void OnSkinChanged() {
			// The helper's cache is cleared first, so that AdjustSize and the next paint read the
			// new skin.
			skinPart.ClearCache();
			AdjustSize();
			Invalidate();
		}

		/// <summary>
		/// Raises mouse up event
		/// </summary>
		/// <param name="mevent"></param>
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs mevent) {
			// Only a left-button release that ends a press counts. Pressed is cleared before the
			// click so that the repaint shows the released look.
			if(!IsDisposed && mevent.Button == MouseButtons.Left) {
				if(Pressed) {
					Pressed = false;
					Point pt = this.PointToScreen(new Point(mevent.X, mevent.Y));
					// The release point must lie inside the client area. Releasing outside cancels
					// the click, although Pressed has already been cleared.
					if(ClientRectangle.Contains(mevent.Location)) {
						// Repainting synchronously before OnClick shows the released state before
						// any click handler runs.
						Invalidate();
						Update();
						OnClick(mevent);//激发Click
						OnMouseClick(mevent);
					}
				}
			}
			base.OnMouseUp(mevent);
		}

		/// <summary>
		/// 存在鼠标单击事件时事件阻塞
		/// <seealso cref="HasAnyClickEvent"/>	
		/// </summary>
		/// <param name="e"></param>
		protected override void OnMouseDownHandler(System.Windows.Forms.HandledMouseEventArgs e) {
			base.OnMouseDownHandler(e);
			if(HasAnyClickEvent) {
				e.Handled = true;
			}
		}

		/// <summary>
		/// Measures Text in the given font within a bound that depends on AutoSize and layout, then
		/// grows the result by the shadow overhang. With AutoSize the bound is unlimited. Otherwise
		/// padding, spacing and the glyph size are taken from the client size along the axis where
		/// glyph and text sit side by side. Example: a client of 104x24, zero padding, a 13x13
		/// glyph, spacing 4 and GlyphBeforeText give a bound of 87x24.
		/// </summary>
		private Size GetTextSize(SkinPaintEventArgs args, Font textFont, TextFormatFlags textFlags) {
			Size sz, range;
			int xSpace;
			if(AutoSize) {
				range = new Size(int.MaxValue ,int.MaxValue);
			} else {
				Size proposedSize = this.ClientSize, chksz = CheckSize;
				xSpace = spacing;
				// Without a glyph there is no gap either, so spacing is not subtracted.
				if (chksz.IsEmpty) {
					xSpace = 0;
				}
				switch(TextGlyphRelation) {
					case TextGlyphRelation.GlyphAboveText:
					case TextGlyphRelation.TextAboveGlyph:
						range = new Size(proposedSize.Width - this.Padding.Horizontal, proposedSize.Height - this.Padding.Vertical - xSpace - chksz.Height);
						break;
					case TextGlyphRelation.GlyphBeforeText:
					case TextGlyphRelation.TextBeforeGlyph:
						range = new Size(proposedSize.Width - this.Padding.Horizontal - xSpace - chksz.Width, proposedSize.Height - this.Padding.Vertical);
						break;
					default:
						range = proposedSize;
						break;
				}
			}

			// When paint args are given, the text is measured on their graphics. At layout time
			// args is null, and the renderer measures with the control's text rendering hint. GDI+
			// or GDI is chosen to match the renderer that OnPaintForeground uses.
			if(UseCompatibleTextRendering) {
				if(args != null) {
					sz = GPTextRenderer.MeasureText(args.Graphics, Text, textFont,
						range, textFlags);
				} else {
					sz = GPTextRenderer.MeasureText(this.Text, textFont, range, textFlags, this.ActualTextRenderingHint);
				}
			} else if(args != null) {
				sz = GDITextRenderer.MeasureText(args.WinGraphics, Text, textFont, range, textFlags);
			} else {
				sz = GDITextRenderer.MeasureText(this.Text, textFont, range, textFlags, this.ActualTextRenderingHint);
			}
			// Widens the size so that a shadow drawn at ShadowOffset or ShadowOffset2 fits.
			// GetMaxPlusOffset returns the amount for the current effect.
			Point offsetPt = GControlPaint.GetMaxPlusOffset(TextEffect, ShadowOffset, ShadowOffset2);
			sz.Width += offsetPt.X;
			sz.Height += offsetPt.Y;
			return sz;
		}

		/// <summary>
		/// 得到首选大小
		/// </summary>
		/// <param name="proposedSize"></param>
		/// <returns></returns>
		protected override Size GetPreferredSizeCore(Size proposedSize) {
			// Ignores proposedSize and builds the size from the measured text plus the glyph.
			// Example with GlyphBeforeText, text 40x15, a 13x13 glyph and spacing 4: the width is
			// 40+13+4+2 = 59 and the height is max(13, 15+4) = 19. An empty Text adds no spacing.
			Size textSize;
			SkinItemState state;

			Font f = Font, font = f;
			// A skin state may supply its own font. A returned font that is not the same object as
			// Font is treated as owned here and disposed after measuring.
			state = LoadSkinState();
			if(state != null) {
				Color foreColor = Color.Empty;
				font = state.GetFont(font, ref foreColor);
			}
			textSize = GetTextSize(null, font, GetTextFormatFlags());
			if(!ReferenceEquals(font, f)) {
				font.Dispose();
			}
			Size szCheck = CheckSize;
			// Any other relation value leaves the measured text size unchanged, with no glyph
			// added.
			switch (TextGlyphRelation) {
				case TextGlyphRelation.GlyphBeforeText:
				case TextGlyphRelation.TextBeforeGlyph:
					textSize.Width += szCheck.Width;
					if (!string.IsNullOrEmpty(Text)) {
						textSize.Width += Spacing + 2;
					}
					textSize.Height = Math.Max(szCheck.Height, textSize.Height + 4);
					break;
				case TextGlyphRelation.GlyphAboveText:
				case TextGlyphRelation.TextAboveGlyph:
					textSize.Height += szCheck.Height;
					if (!string.IsNullOrEmpty(Text)) {
						textSize.Height += Spacing + 2;
					}
					textSize.Width = Math.Max(szCheck.Width, textSize.Width + 4);
					break;
			}

			return textSize;
		}

		/// <summary>
		/// Loads skin index 0 for the checked look and index 1 for the unchecked look, using the
		/// current enabled, hot and pressed flags. It returns null unless both exist, so a skin
		/// with only one of them falls back to system drawing.
		/// </summary>
		private SkinItemState LoadSkinState() {
			bool pressed = Pressed;
			SkinItemState state, stateFalse;
			state = skinPart.LoadSkinState(0,  Enabled, Hot, pressed);
			stateFalse = skinPart.LoadSkinState(1, Enabled, Hot, pressed);
			SkinItemState srcState = null;
			if(state != null && stateFalse != null) {
				if(Checked) {
					srcState = state;
				} else {
					srcState = stateFalse;
				}
			}
			return srcState;
		}

		/// <summary>
		/// Maps Checked, then Enabled, Pressed and Hot, in that priority, to one of the eight
		/// RadioButtonState values. Disabled wins over pressed, and pressed wins over hot.
		/// </summary>
		private void DrawSystemRadioButtonDefault(SkinPaintEventArgs args, Point pLocation) {
			bool pressed = Pressed;
			RadioButtonState radioState = RadioButtonState.UncheckedNormal;
			if(Checked) {
				if(!Enabled) {
					radioState = RadioButtonState.CheckedDisabled;
				} else if(pressed) {
					radioState = RadioButtonState.CheckedPressed;
				} else if(Hot) {
					radioState = RadioButtonState.CheckedHot;
				} else {
					radioState = RadioButtonState.CheckedNormal;
				}
			} else {
				if(!Enabled) {
					radioState = RadioButtonState.UncheckedDisabled;
				} else if(pressed) {
					radioState = RadioButtonState.UncheckedPressed;
				} else if(Hot) {
					radioState = RadioButtonState.UncheckedHot;
				} else {
					radioState = RadioButtonState.UncheckedNormal;
				}
			}
			RadioButtonRenderer.DrawRadioButton(args.WinGraphics, pLocation, radioState);
			// Without visual styles the drawing needs an alpha repair afterwards, so the args are
			// flagged.
			if(!Application.RenderWithVisualStyles) {
				args.NeedFixAlpha = true;
			}
		}

		/// <summary>
		/// Measuring and drawing share these flags, so both apply the same wrapping, ellipsis and
		/// prefix rules.
		/// </summary>
		private TextFormatFlags GetTextFormatFlags() {
			TextFormatFlags flags = TextFormatFlags.Default;
			if(!ShowKeyboardCues) {
				flags |= TextFormatFlags.HidePrefix;
			}
			if(AutoEllipsis) {
				flags |= TextFormatFlags.EndEllipsis;
			}

			if(WordWrap) {
				flags |= TextFormatFlags.TextBoxControl | TextFormatFlags.WordBreak;
			}
			return flags;
		}

		/// <summary>
		/// 绘制前景
		/// </summary>
		/// <param name="args"></param>
		protected override void OnPaintForeground(SkinPaintEventArgs args) {
			// Picks the skin state and measures the text, then asks CalcButtonTextGlyphPos for the
			// glyph and text origins. It then draws the glyph, the text and the focus rectangle,
			// in that order.
			bool pressed = Pressed;
			Color color = ForeColor;
			Font font = Font, oldFont = font;
			Size szCheck = CheckSize;

			SkinItemState state = LoadSkinState();

			if(state != null) {
				// With a skin, the glyph size comes from the state itself rather than from
				// CheckSize. The animation is set up before Draw reads the animation frame.
				skinPart.InitAnimate(state, Animated);
				szCheck = state.DisplaySize;
				font = state.GetFont(font, ref color);
			}
			Rectangle rect = ClientRectangle;
			TextFormatFlags flags = GetTextFormatFlags();

			//计算坐标
			Size szText = GetTextSize(args, font, flags);
			int w = szText.Width;
			int h = szText.Height;
			int left = 0, top = 0, textLeft = 0, textTop = 0;

			SkinControlPaint.CalcButtonTextGlyphPos(TextGlyphRelation, ContentLayout, rect.Width, rect.Height, szCheck.Width, szCheck.Height, w, h, System.Drawing.Point.Empty, Padding, Spacing, ref left, ref top, ref textLeft, ref textTop);
			Rectangle rectGlyph = new Rectangle(left, top, szCheck.Width, szCheck.Height);
			// The text rectangle is clipped on the right and bottom to the client area. Its left
			// and top are not clamped.
			Rectangle rectText = Rectangle.FromLTRB(
				textLeft,
					textTop,
					Math.Min(textLeft + w, rect.Right),
					Math.Min(textTop + h, rect.Bottom));

			//绘制控件
			if(state != null) {
				state.Draw(args.WinGraphics, rectGlyph, skinPart.AnimationFrame);
			} else {
				Point pLocation = new Point(left, top);
				DrawSystemRadioButtonDefault(args, pLocation);
			}
			// GDI+ text needs an alpha repair only when the color is fully opaque, while GDI text
			// always requests one.
			if(UseCompatibleTextRendering) {
				if(textEffect == TextEffect.None) {
					GPTextRenderer.DrawText(args.Graphics, Text, font, rectText, 
						color, flags);
				} else {
					GControlPaint.DrawTextEffect(args.Graphics, Text, font, rectText, textEffect,
						color, ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2,
						flags);
				}
				if(color.A == 255) {
					args.NeedFixAlpha = true;
				}
			} else {
				if(textEffect == TextEffect.None) {
					GDITextRenderer.DrawText(args.WinGraphics, Text, font, rectText,
						color, flags);
				} else {
					GControlPaint.DrawTextEffect(args, Text, font, rectText, textEffect,
						color, ShadowColor, ShadowColor2, ShadowOffset, ShadowOffset2,
						flags);
				}
				args.NeedFixAlpha = true;
			}
			// Disposes a font that the skin state returned in place of Font, following the same
			// ownership rule as GetPreferredSizeCore.
			if(!ReferenceEquals(font, oldFont)) {
				font.Dispose();
			}
			// The focus rectangle surrounds only the text, grown by one pixel above and below.
			if(Focused && ShowFocusCues) {
				Rectangle rf = rectText;
				rf.Inflate(0, 1);
				GControlPaint.DrawFocusRectangle(args.WinGraphics, rf);
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.TextChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnTextChanged(EventArgs e) {
			// Text and font changes alter the measured size, so the size is refreshed before the
			// base event is raised.
			AdjustSize();
			base.OnTextChanged(e);
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Forms.Control.FontChanged"/> event.
		/// </summary>
		/// <param name="e">An <see cref="T:System.EventArgs"/> that contains the event data.</param>
		protected override void OnFontChanged(EventArgs e) {
			AdjustSize();
			base.OnFontChanged(e);
		}
#region Key && Mouse Events

		/// <summary>
		/// 按键预处理事件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e) {
			// Arrow keys are marked as input keys so that they reach OnKeyDown instead of being
			// consumed by dialog navigation.
			base.OnPreviewKeyDown(e);
			switch (e.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.Left:
				case Keys.Right:
					e.IsInputKey = true;
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// 按键事件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnKeyDown(KeyEventArgs e) {
			// Down and Right move forward through the group, and Up and Left move backward. Space
			// only sets Pressed, and the click fires in OnKeyUp.
			base.OnKeyDown(e);
			if (!e.Handled) {
				switch(e.KeyCode) {
					case Keys.Down:
					case Keys.Right:
						SelectNextRadioButton(true);
						break;
					case Keys.Up:
					case Keys.Left:
						SelectNextRadioButton(false);
						break;
					case Keys.Space:
						Pressed = true;
						break;
					default:
						return;
				}
			}
		}

		/// <summary>
		/// Selects the same-group sibling GRadioButton whose TabIndex is nearest in the chosen
		/// direction, and leaves focus where it is if there is none. Example: with tab indexes 1, 3
		/// and 5 and the current button at 3, forward picks 5 and backward picks 1. From 5, forward
		/// finds nothing because the search does not wrap. Because the tests use &lt;= and &gt;=, a
		/// tie goes to the later item in the collection.
		/// </summary>
		private void SelectNextRadioButton(bool forward) {
			IGControlContainer parent = this.Parent;
			IGControl nextInTabOrderControl = null;
			if (parent != null) {
				int intCurrentTab = this.TabIndex;
				int iBestTab = forward ? int.MaxValue : int.MinValue;
				IGControlCollection gControls = parent.GControls;
				for(int i = 0 ; i < gControls.Count ; i++) {
					IGControl item = gControls[i];
					Debug.Assert(item != null);
					if (item != this && item is GRadioButton) {
						GRadioButton button = (GRadioButton)item;
						if (button.GroupIndex == this.GroupIndex) {
							int testTab = button.TabIndex;
							if (forward) {
								if (testTab > intCurrentTab && testTab <= iBestTab) {
									nextInTabOrderControl = item;
									iBestTab = testTab;
								}
							} else if (testTab < intCurrentTab && testTab >= iBestTab) {
								nextInTabOrderControl = item;
								iBestTab = testTab;
							}
						}
					}
				}
				if (nextInTabOrderControl != null) {
					nextInTabOrderControl.Select();
				}
			}
		}

		/// <summary>
		/// 按键抬起事件
		/// </summary>
		/// <param name="e">参数 <see cref="KeyEventArgs"/></param>
		protected override void OnKeyUp(KeyEventArgs e) {
			// The click fires only if the Space press began on this control. Pressed is cleared
			// either way.
			if (e.KeyCode == Keys.Space) {
				if(Pressed) {
					OnClick(EventArgs.Empty);
				}
				Pressed = false;
			}
			base.OnKeyUp(e);
		}
#endregion

		/// <summary>
		/// Checked状态发生变更时
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnCheckedChanged(EventArgs e) {
			// The handler is read from Events when the event is raised, so changes made through
			// CheckedChanged take effect immediately.
			EventHandler eventHandler = (EventHandler) Events[EVENT_CHECKEDCHANGED];
			if(eventHandler != null) {
				eventHandler(this, e);
			}
		}

		/// <summary>
		/// 点击事件
		/// </summary>
		/// <param name="e"></param>
		protected override void OnClick(EventArgs e) {
			// With AutoCheck a click only ever checks the button and never unchecks it. The
			// Checked setter settles the group before the Click handlers run.
			if (AutoCheck) {
				Checked = true;
			}
			base.OnClick(e);
		}

		/// <summary>
		/// 激活时
		/// </summary>
		/// <param name="e"></param>
		protected override void OnEnter(EventArgs e) {
			// Acts only when no mouse button is down. If GetKeyState returns a non-negative value
			// (key not down), entering acts as a click and checks the button. Otherwise Checked is
			// left as it is, tab stops are recomputed with tabbedInto true, and this button stays
			// a tab stop.
			if (MouseButtons == MouseButtons.None) {
				if(Win32NativeMethods.GetKeyState(9) >= 0) {
					Invalidate();
					Update();
					OnClick(e);
				} else {
					PerformAutoUpdates(true);
					TabStop = true;
				}
			}
			base.OnEnter(e);
		}

		/// <summary>
		/// Acts only with AutoCheck on. On first focus it clears the siblings' tab stops, then
		/// makes this button a tab stop only if it is checked. If it is checked, every other
		/// auto-checking same-group sibling is unchecked through the Checked property descriptor,
		/// which runs that sibling's setter and raises its CheckedChanged. The sibling is now
		/// unchecked, so its own update does not recurse further.
		/// </summary>
		private void PerformAutoUpdates(bool tabbedInto) {
			if(AutoCheck) {
				if(FirstFocus) {
					WipeTabStops(tabbedInto);
				}
				TabStop = Checked;
				if(Checked) {
					IGControlContainer parent = this.Parent;
					if (parent != null) {
						IGControlCollection gControls = parent.GControls;
						for(int i = 0 ; i < gControls.Count ; i++) {
							IGControl item = gControls[i];
							if(item != this && item is GRadioButton) {
								GRadioButton button = (GRadioButton) item;
								if(button.AutoCheck && button.Checked &&
									button.GroupIndex == GroupIndex) {
									PropertyDescriptor descriptor = TypeDescriptor.GetProperties(this)["Checked"];
									descriptor.SetValue(button, false);
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Turns off TabStop for every auto-checking GRadioButton under the same parent, whatever
		/// its GroupIndex, this button included. When the call does not come from tabbing in,
		/// FirstFocus is also cleared on each button, so later focus skips this step.
		/// </summary>
		private void WipeTabStops(bool tabbedInto) {
			IGControlContainer parent = this.Parent;
			if (parent != null) {
				IGControlCollection gControls = parent.GControls;
				for(int i = 0 ; i < gControls.Count ; i++) {
					IGControl item = gControls[i];
					GRadioButton button = item as GRadioButton;
					if(button != null) {
						if(!tabbedInto) {
							button.FirstFocus = false;
						}
						if(button.AutoCheck) {
							button.TabStop = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Performs a Click of the button programmatically
		/// </summary>
		public void PerformClick() {
			// Does nothing when the control cannot be selected, for example when it is hidden or
			// disabled. Otherwise it repaints and then clicks, as OnMouseUp does.
			if(CanSelect) {
				Invalidate();
				Update();
				OnClick(EventArgs.Empty);
			}
		}

		/// <summary>
		/// To string
		/// </summary>
		/// <returns></returns>
		public override string ToString() {
			string s = base.ToString();
			return s + ", Checked: " + Checked.ToString();
		}

		/// <summary>
		/// 缩放
		/// </summary>
		/// <param name="factor"></param>
		/// <param name="specified"></param>
		protected override void ScaleControl(SizeF factor, System.Windows.Forms.BoundsSpecified specified) {
			// Spacing scales by the horizontal factor, rounded, and the setter reruns layout.
			// Example: spacing 4 at a factor of 1.25 becomes 5. A spacing of zero stays zero.
			base.ScaleControl(factor, specified);
			if(spacing != 0) {
				Spacing = (short)Math.Round(spacing * factor.Width);
			}
		}

#region Properties
		/// <summary>
		/// Gets or sets a value indicating whether [first focus].
		/// </summary>
		/// <value><c>true</c> if [first focus]; otherwise, <c>false</c>.</value>
		private bool FirstFocus {
			// Set in the constructor and read by PerformAutoUpdates. WipeTabStops clears it when
			// it is not called from tabbing in.
			get {
				return GetStates(GRadioButtonStates.FirstFocus); 
			}
			set {
				SetStates(GRadioButtonStates.FirstFocus, value);
			}
		}

		/// <summary>
		/// 控件默认大小
		/// </summary>
		protected override Size DefaultSize {
			get {
				return new Size(104, 24);
			}
		}

		/// <summary>
		/// 控件默认的ImeMode样式
		/// </summary>
		protected override ImeMode DefaultImeMode {
			get {
				return ImeMode.Disable;
			}
		}

#region 隐藏的属性
		/// <summary>
		/// IME输入控制
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new ImeMode ImeMode {
			get {
				return base.ImeMode;
			}
			set {
				base.ImeMode = value;
			}
		}
#endregion

		/// <summary>
		/// 是否自动调整大小
		/// </summary>
		[Browsable(true)]
		public new bool AutoSize {
			get {
				return base.AutoSize;
			}
			set {
				base.AutoSize = value;
			}
		}

		/// <summary>
		/// 文本和复选框之间的间隔
		/// </summary>
		[Category("Appearance")]
		[Description("文本和复选框之间的间隔")]
		[Browsable(true)]
		[DefaultValue(4)]
		public int Spacing {
			get {
				return spacing;
			}
			set {
				// The comparison happens before the short cast, so any differing value triggers
				// layout and repaint.
				if(value != spacing) {
					spacing = (short)value;
					AdjustSize();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 复选框贴图
		/// </summary>
		[Category("DORLAVIO")]
		[Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Browsable(true)]
		[DefaultValue(DefaultSkin)]
		[Description("贴图皮肤")]
		public string SkinName {
			get {
				return skinPart.SkinName;
			}
			set {
				skinPart.SkinName = value;
				Invalidate();
			}
		}

		/// <summary>
		/// 控件整体布局
		/// </summary>
		[Category("Appearance")]
		[DefaultValue(System.Drawing.ContentAlignment.MiddleLeft)]
		[Description("控件整体布局")]
		[Browsable(true)]
		public System.Drawing.ContentAlignment ContentLayout {
			get {
				return contentLayout;
			}
			set {
				if(value != contentLayout) {
					contentLayout = value;
					AdjustSize();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 选择框大小
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Size CheckSize {
			// Uses the skin's index-0 display size first. If there is none, it uses the explicit
			// size, but only when both sides are positive. Otherwise it falls back to the system
			// glyph size of an unchecked radio. An explicit size therefore has no effect while the
			// skin provides index 0.
			get {
				SkinItemState state = skinPart.LoadSkinState(0);
				if(state != null) {
					return state.DisplaySize;
				} else if(checkWidth > 0 && checkHeight > 0) {
					return new Size(checkWidth, checkHeight);
				} else {
					return RadioButtonRenderer.GetGlyphSize(WindowsGraphicsCacheManager.MeasurementGraphics, RadioButtonState.UncheckedNormal);
				}
			}
			set {
				// Compared against the stored shorts before casting. Setting a zero side returns
				// CheckSize to the skin or system size.
				if(value.Width != checkWidth || value.Height != checkHeight) {
					checkWidth = (short)value.Width;
					checkHeight = (short)value.Height;
					AdjustSize();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 图标和文字对齐方式
		/// </summary>
		[DefaultValue(TextGlyphRelation.GlyphBeforeText)]
		[Category("Appearance")]
		[Browsable(true)]
		[Description(" 图标和文本的位置关系")]
		public TextGlyphRelation TextGlyphRelation {
			get {
				return textGlyphRelation;
			}
			set {
				if(value != textGlyphRelation) {
					textGlyphRelation = value;
					AdjustSize();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 文本
		/// </summary>
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(System.Drawing.Design.UITypeEditor))]
		public override string Text {
			get {
				return base.Text;
			}
			set {
				base.Text = value;
			}
		}

		/// <summary>
		/// 文本特效
		/// </summary>
		[Category("Appearance")]
		[Description("文本特效")]
		[DefaultValue(TextEffect.None)]
		[Browsable(true)]
		public TextEffect TextEffect {
			get {
				return textEffect;
			}
			set {
				if(value != textEffect) {
					textEffect = value;
					AdjustSize();
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 自动换行
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(false)]
		public bool WordWrap {
			get {
				// Adds word-break flags in GetTextFormatFlags, which both measuring and drawing
				// use.
				return GetStates(GRadioButtonStates.WordWrap);
			}
			set {
				if(value != WordWrap) {
					SetStates(GRadioButtonStates.WordWrap, value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 阴影颜色
		/// </summary>
		[DefaultValue(typeof(Color), "Gray")]
		[Category("Appearance")]
		public Color ShadowColor {
			get {
				// A change repaints only while a text effect is active, because the colors are
				// used only by DrawTextEffect.
				return Properties.GetColor(PropShadowColor1, Color.Gray);
			}
			set {
				if(value != this.ShadowColor) {
					Properties.SetColor(PropShadowColor1, value);
					if(textEffect != TextEffect.None) {
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// 深阴影颜色
		/// </summary>
		[DefaultValue(typeof(Color), "")]
		[Category("Appearance")]
		public Color ShadowColor2 {
			get {
				return Properties.GetColor(PropShadowColor2, Color.Empty);
			}
			set {
				if(value != ShadowColor2) {
					Properties.SetColor(PropShadowColor2, value);
					if(textEffect != TextEffect.None) {
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// 阴影边距
		/// </summary>
		[DefaultValue(typeof(Point), "1,1")]
		[Category("Appearance")]
		public Point ShadowOffset {
			get {
				return Properties.GetPoint(PropShadowOffset1, new Point(1, 1));
			}
			// The offsets feed GetTextSize through GetMaxPlusOffset, so while an effect is active
			// a change also refreshes the size.
			set {
				if(value != ShadowOffset) {
					Properties.SetPoint(PropShadowOffset1, value);
					if(textEffect != TextEffect.None) {
						AdjustSize();
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// 深阴影移动
		/// </summary>
		[DefaultValue(typeof(Point), "-1,-1")]
		[Category("Appearance")]
		public Point ShadowOffset2 {
			get {
				return Properties.GetPoint(PropShadowOffset2, new Point(-1, -1));
			}
			set {
				if(value != ShadowOffset2) {
					Properties.SetPoint(PropShadowOffset2, value);
					if(textEffect != TextEffect.None) {
						AdjustSize();
						Invalidate();
					}
				}
			}
		}

		/// <summary>
		/// 用于控制分组的显示情况
		/// </summary>
		[Browsable(true)]
		[Description("控件分组互斥")]
		[Category("Behavior")]
		[DefaultValue(0)]
		public int GroupIndex {
			get {
				return groupIndex;
			}

			// Buttons that share this value under the same parent are mutually exclusive and form
			// one arrow-key sequence. The value is narrowed to short.
			set {
				if(value != groupIndex) {
				groupIndex = (short)value;
				Invalidate();
				}
			}
		}

		/// <summary>
		/// 是否需要动画
		/// </summary>
		[DefaultValue(true)]
		[Category("Behavior")]
		public bool Animated {
			get {
				return GetStates(GRadioButtonStates.Animated);
			}
			set {
				if(value != Animated) {
					SetStates(GRadioButtonStates.Animated, value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 自动截断
		/// </summary>
		[DefaultValue(false)]
		[Category("Behavior")]
		public bool AutoEllipsis {
			get {
				return GetStates(GRadioButtonStates.AutoEllipsis);
			}
			set {
				if(value != AutoEllipsis) {
					SetStates(GRadioButtonStates.AutoEllipsis, value);
					Invalidate();
				}
			}
		}

		/// <summary>
		/// 自动选择
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(true)]
		public bool AutoCheck {
			get {
				return GetStates(GRadioButtonStates.AutoCheck);
			}
			set {
				// Reruns the auto updates with tabbedInto false. Turning AutoCheck on for a
				// checked button unchecks its same-group siblings.
				if(value != AutoCheck) {
					SetStates(GRadioButtonStates.AutoCheck, value);
					PerformAutoUpdates(false);
				}
			}
		}

		/// <summary>
		/// 绑定检测
		/// </summary>
		[Category("Behavior")]
		[SettingsBindable(true)]
		[Bindable(true)]
		[DefaultValue(false)]
		public bool Checked {
			get {
				return GetStates(GRadioButtonStates.Checked);
			}
			set {
				// The order is repaint, then group updates, then the event. Example: when B is
				// checked while A is checked, A is unchecked and raises its CheckedChanged before
				// B raises its own.
				if(value != Checked) {
					SetStates(GRadioButtonStates.Checked, value);
					Invalidate();
					PerformAutoUpdates(false);
					OnCheckedChanged(EventArgs.Empty);

				}
			}
		}

		/// <summary>
		/// Tab焦点
		/// </summary>
		[DefaultValue(false)]
		public bool TabStop {
			get {
				return base.TabStop;
			}
			set {
				base.TabStop = value;
			}
		}

		/// <summary>
		/// The text rendering hint that the control will use when drawing its text.
		/// </summary>
		[Browsable(true)]
		public new TextRenderingHint TextRenderingHint {
			get {
				return base.TextRenderingHint;
			}
			set {
				base.TextRenderingHint = value;
			}
		}

		/// <summary>
		/// 是否使用GDI+文本绘制
		/// </summary>
		[Browsable(true)]
		public override bool UseCompatibleTextRendering {
			get {
				return base.UseCompatibleTextRendering;
			}
			set {
				base.UseCompatibleTextRendering = value;
			}
		}

		/// <summary>
		/// 支持GDI+文本绘制
		/// </summary>
		protected override bool SupportsUseCompatibleTextRendering {
			get {
				return true;
			}
		}

		/// <summary>
		/// <inheritdoc />
		/// </summary>
		[DefaultValue(false)]
		[Browsable(true)]
		public new bool HotFade {
			get {
				return base.HotFade;
			}
			set {
				base.HotFade = value;
			}
		}

		/// <summary>
		/// 系统默认移动效果已被隐藏
		/// </summary>
		[Browsable(false)]
		[Obsolete]
		[DefaultValue(false)]
		public bool UseVisualStyleBackColor {
			get { 
				// Always reports false and discards any value that is set.
				return false;
			}
			set {
			}
		}
#endregion

#region 已隐藏的事件

		/// <summary>
		/// 系统双击事件已被禁用
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[Browsable(false)]
		public new event EventHandler DoubleClick {
			add {
				base.DoubleClick += value;
			}
			remove {
				base.DoubleClick -= value;
			}
		}

		/// <summary>
		/// 系统鼠标双击事件已被隐藏
		/// </summary>
		[Browsable(false)]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public new event MouseEventHandler MouseDoubleClick {
			add {
				base.MouseDoubleClick += value;
			}
			remove {
				base.MouseDoubleClick -= value;
			}
		}
#endregion

		/// <summary>
		/// Checked状态发生变更
		/// </summary>
		public event EventHandler CheckedChanged {
			add {
				Events.AddHandler(EVENT_CHECKEDCHANGED, value);
			}
			remove {
				Events.RemoveHandler(EVENT_CHECKEDCHANGED, value);
			}
		}

		/// <summary>
		/// Each member is a distinct bit, so any combination fits in states and can be tested with
		/// GetStates.
		/// </summary>
		[Flags]
		private enum GRadioButtonStates : sbyte {
			AutoCheck = 0x01,
			AutoEllipsis = 0x02,
			Checked = 0x04,
			Animated = 0x08,
			FirstFocus = 0x10,
			WordWrap = 0x20,
		}
	}
}
