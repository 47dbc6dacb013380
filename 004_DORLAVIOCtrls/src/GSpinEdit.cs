/*
 * Provides an integer spin editor on top of GEdit. Value is clamped to Minimum..Maximum and
 * mirrored into the edit text, and two non-client GButtons created in InitNCControls step it by
 * Increment. A button mouse-down applies one step and sets PressedBtnID, which starts a timer: the
 * first tick waits IncrementDelay, then each tick switches the interval to IncrementSpeed and
 * repeats the step until mouse-up or mouse-leave stops it. Typed text is parsed back into Value
 * when the Value getter sees Modified, when focus is lost, or before a button press. The Up and
 * Down keys apply single steps.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DORLAVIO.Engine;
using DORLAVIO.Ctrls.Renderers;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
	[DesignerCategory("Code")]
	[ToolboxBitmap(typeof(NumericUpDown))]
	public class GSpinEdit : GEdit
	{
		/// <summary>
		/// Tells which direction the repeat timer steps; None stops repeating.
		/// </summary>
		public enum BtnUpDown
		{
			None,
			Up,
			Down
		}

		/// <summary>
		/// Key for the control's Events list, under which ValueChanged handlers are stored.
		/// </summary>
		private static readonly object EVENT_VALUECHANGED = new object();

		public const string DefaultSkin = "SpinEdit";

		private Timer timer;

		private GButton btnUp;

		private GButton btnDown;

		private Rectangle btnRect;

		/// <summary>
		/// Half the button strip's height; each button gets this height, so an odd height such as
		/// 21 gives two 10-pixel buttons.
		/// </summary>
		private int nHeight;

		private int minValue;

		private int maxValue;

		private int _Value;

		private int buttonWidth;

		/// <summary>
		/// The direction the timer keeps stepping while a button is held.
		/// </summary>
		private BtnUpDown pressedBtnID;

		/// <summary>
		/// Zero or negative means the system keyboard delay is used; the same rule applies to
		/// incrementSpeed with the keyboard speed.
		/// </summary>
		private int incrementDelay;

		private int incrementSpeed;

		private int increment;

		[DefaultValue(DefaultSkin)]
		public string SkinName
		{
			get => base.SkinName;
			set
			{
				base.SkinName = value;
				Invalidate();
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected BtnUpDown PressedBtnID
		{
			get => pressedBtnID;
			// Setting None stops repeating. Any direction arms the timer with the initial delay,
			// and timer_Tick then shortens the interval to the repeat speed.
			set
			{
				pressedBtnID = value;
				if (pressedBtnID == BtnUpDown.None)
				{
					timer.Stop();
					return;
				}
				timer.Interval = ((incrementDelay > 0) ? incrementDelay : SkinUtils.KeyboardDelay);
				timer.Start();
			}
		}

		[Description("单次增减数")]
		[Category("Data")]
		[Browsable(true)]
		[DefaultValue(1)]
		public int Increment
		{
			get => increment;
			set => increment = value;
		}

		[Category("Behavior")]
		public int IncrementDelay
		{
			get
			{
				if (incrementDelay <= 0)
				{
					return SkinUtils.KeyboardDelay;
				}
				return incrementDelay;
			}
			set => incrementDelay = value;
		}

		[Category("Behavior")]
		public int IncrementSpeed
		{
			get
			{
				if (incrementSpeed <= 0)
				{
					return SkinUtils.KeyboardSpeed;
				}
				return incrementSpeed;
			}
			set => incrementSpeed = value;
		}

		[DefaultValue(0)]
		[Description("使用的范围的下限")]
		[Category("Data")]
		[Browsable(true)]
		public int Minimum
		{
			get
			{
				return minValue;
			}
			set
			{
				// A new minimum above Maximum is ignored. With limits 0..100, setting Minimum to
				// 150 does nothing, so raising both limits needs Maximum set first.
				if (minValue != value && value <= Maximum)
				{
					minValue = value;
					if (Value < minValue)
					{
						this.Value = minValue;
					}
				}
			}
		}

		[Category("Data")]
		[DefaultValue(100)]
		[Description("使用的范围的上限")]
		[Browsable(true)]
		public int Maximum
		{
			get
			{
				return maxValue;
			}
			set
			{
				// Mirrors Minimum: a new maximum below Minimum is ignored, and the current value
				// is pulled down into range.
				if (maxValue != value && value >= Minimum)
				{
					maxValue = value;
					if (this.Value > maxValue)
					{
						this.Value = maxValue;
					}
				}
			}
		}

		[Browsable(true)]
		[Category("DORLAVIO")]
		[Description("当前值")]
		[DefaultValue(0)]
		public int Value
		{
			get
			{
				// Pending typed text is committed first, so reading Value can raise ValueChanged
				// and rewrite the text.
				if (base.Modified)
				{
					ParseEditText();
				}
				return _Value;
			}
			set
			{
				bool valueChanged = false;
				// Out-of-range input is clamped rather than rejected; with limits 0..100, 130
				// becomes 100.
				if (value < Minimum)
				{
					value = Minimum;
				}
				else if (value > Maximum)
				{
					value = Maximum;
				}
				if (_Value != value)
				{
					_Value = value;
					valueChanged = true;
				}
				// The field, not the property, is swapped, so the timer is neither started nor
				// stopped while the text is rewritten; the earlier value is then restored.
				BtnUpDown savedPressedBtn = pressedBtnID;
				pressedBtnID = BtnUpDown.Up;
				// The text is rewritten even when the number is unchanged, so invalid or
				// out-of-range typed text reverts to the stored value.
				base.Text = _Value.ToString();
				pressedBtnID = savedPressedBtn;
				if (valueChanged)
				{
					// Raised only after the text already shows the new number.
					OnValueChanged(this, EventArgs.Empty);
				}
				Invalidate();
			}
		}

		[Description("按钮默认宽度")]
		[Category("DORLAVIO")]
		[Browsable(true)]
		[DefaultValue(19)]
		public int ButtonWidth
		{
			get
			{
				return buttonWidth;
			}
			set
			{
				// The edit area and button bounds are laid out again for the new width.
				buttonWidth = value;
				AdjustClientRect();
			}
		}

		[Description("值改变事件")]
		[Category("DORLAVIO")]
		[Browsable(true)]
		public event EventHandler ValueChanged
		{
			add
			{
				base.Events.AddHandler(EVENT_VALUECHANGED, value);
			}
			remove
			{
				base.Events.RemoveHandler(EVENT_VALUECHANGED, value);
			}
		}

		[Browsable(false)]
		public new event EventHandler TextChanged
		{
			add
			{
				base.TextChanged += value;
			}
			remove
			{
				base.TextChanged -= value;
			}
		}

		[Browsable(false)]
		public new event EventHandler MultilineChanged
		{
			// Handlers for this event are discarded.
			add
			{
			}
			remove
			{
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new bool NumberOnly => true;

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public new string Text
		{
			get
			{
				return base.Text;
			}
			// Outside code changes the number through Value; the text setter is protected.
			protected set
			{
				base.Text = value;
			}
		}

		protected override ImeMode DefaultImeMode => ImeMode.Disable;

		public GSpinEdit()
		{
			timer = new Timer();
			timer.Tick += timer_Tick;
			skinHelper.SkinName = "SpinEdit";
			Increment = 1;
			Maximum = 100;
			_Value = 0;
			base.Text = _Value.ToString();
		}

		protected override void InitNCControls()
		{
			base.InitNCControls();
			btnUp = new GButton();
			btnDown = new GButton();
			btnUp.UseSysBackground = false;
			btnUp.BackgroundSkin = "";
			btnUp.TabStop = false;
			btnUp.CanSelect = false;
			btnUp.ClipToBounds = false;
			btnUp.Paint += btnUp_Paint;
			btnDown.UseSysBackground = false;
			btnDown.BackgroundSkin = "";
			btnDown.TabStop = false;
			btnDown.CanSelect = false;
			btnDown.ClipToBounds = false;
			btnDown.Paint += btnDown_Paint;
			// The field is set directly to the system scrollbar width, so no layout runs yet.
			buttonWidth = SystemInformation.VerticalScrollBarWidth;
			btnRect = GetButtonRect();
			nHeight = btnRect.Height / 2;
			btnUp.MouseDown += btnUp_MouseDown;
			btnDown.MouseDown += btnDown_MouseDown;
			btnUp.MouseUp += btnUp_MouseUp;
			btnDown.MouseUp += btnDown_MouseUp;
			btnUp.MouseLeave += btn_MouseLeave;
			btnDown.MouseLeave += btn_MouseLeave;
			NCGControls.Add(btnUp);
			NCGControls.Add(btnDown);
		}

		protected bool ShouldSerializeIncrementDelay()
		{
			return incrementDelay > 0;
		}

		protected bool ShouldSerializeIncrementSpeed()
		{
			return incrementSpeed > 0;
		}

		protected void ResetIncrementDelay()
		{
			incrementDelay = 0;
		}

		protected void ResetIncrementSpeed()
		{
			incrementSpeed = 0;
		}

		private void btnUp_Paint(object sender, SkinPaintEventArgs e)
		{
			Rectangle btnRect = GetbtnRect(sender);
			DrawButton(e, 1, btnRect, btnUp.Hot, btnUp.Pressed, BtnUpDown.Up);
		}

		private void btnDown_Paint(object sender, SkinPaintEventArgs e)
		{
			Rectangle btnRect = GetbtnRect(sender);
			DrawButton(e, 3, btnRect, btnDown.Hot, btnDown.Pressed, BtnUpDown.Down);
		}

		private void DrawButton(SkinPaintEventArgs args, int ABasePartId, Rectangle ARect, bool isHot, bool isPressed, BtnUpDown btnupdown)
		{
			// Visual-style state for the spin renderer: 3 pressed, 2 hot, otherwise 1.
			int stateId = (isPressed ? 3 : (isHot ? 2 : 1));
			// Skin part ABasePartId is the button face and ABasePartId + 1 its glyph, so the up
			// button uses parts 1 and 2 and the down button uses 3 and 4.
			SkinItemState skinItemState = skinHelper.LoadSkinState(ABasePartId, Enabled, isHot, isPressed);
			if (skinItemState != null)
			{
				skinItemState.Draw(args.WinGraphics, ARect);
				skinItemState = skinHelper.LoadSkinState(ABasePartId + 1, Enabled, isHot, isPressed);
				if (skinItemState != null)
				{
					// Centres the glyph; a 19-pixel-wide button with a 7-pixel glyph puts it 6
					// pixels in from the left.
					int glyphX = (ARect.Width - skinItemState.Width) / 2 + ARect.Left;
					int glyphY = (ARect.Height - skinItemState.Height) / 2 + ARect.Top;
					if (btnupdown == BtnUpDown.Down)
					{
						// The down glyph is drawn one pixel lower.
						glyphY++;
					}
					skinItemState.Draw(args.WinGraphics, glyphX, glyphY, 0, (SkinStretchMode)0);
				}
			}
			else if (Application.RenderWithVisualStyles)
			{
				if (btnupdown == BtnUpDown.Up)
				{
					SpinRenderer.DrawUp(args.WinGraphics, ARect, stateId);
				}
				else
				{
					SpinRenderer.DrawDown(args.WinGraphics, ARect, stateId);
				}
			}
			else
			{
				ControlPaint.DrawScrollButton(args.Graphics, ARect, (btnupdown == BtnUpDown.Up) ? ScrollButton.Up : ScrollButton.Down, isPressed ? ButtonState.Pushed : (Enabled ? ButtonState.Normal : ButtonState.Inactive));
			}
			if (!Application.RenderWithVisualStyles)
			{
				args.NeedFixAlpha = true;
			}
		}

		private Rectangle GetbtnRect(object sender)
		{
			GButton gButton = (GButton)sender;
			return gButton.ClientRectangle;
		}

		private void btnUp_MouseUp(object sender, MouseEventArgs e)
		{
			PressedBtnID = BtnUpDown.None;
		}

		private void btnDown_MouseUp(object sender, MouseEventArgs e)
		{
			PressedBtnID = BtnUpDown.None;
		}

		private void btnUp_MouseDown(object sender, MouseEventArgs e)
		{
			Focus();
			// Typed text is committed before stepping, so the step starts from the number the user
			// typed.
			CheckWhenMouseDown();
			if (e.Button == MouseButtons.Left)
			{
				OnUpDown(BtnUpDown.Up);
				// The first step has already been applied; setting PressedBtnID only arms the
				// timer for the repeats.
				PressedBtnID = BtnUpDown.Up;
			}
		}

		private void btnDown_MouseDown(object sender, MouseEventArgs e)
		{
			Focus();
			CheckWhenMouseDown();
			if (e.Button == MouseButtons.Left)
			{
				OnUpDown(BtnUpDown.Down);
				PressedBtnID = BtnUpDown.Down;
			}
		}

		private void btn_MouseLeave(object sender, EventArgs e)
		{
			// Only the repeat stops here; pressedBtnID keeps its direction until mouse-up.
			if (timer.Enabled)
			{
				timer.Stop();
			}
		}

		protected override void AdjustClientRect(ref Rectangle rect)
		{
			base.AdjustClientRect(ref rect);
			btnRect = GetButtonRect();
			// The buttons do not exist before InitNCControls runs; until then only btnRect is
			// refreshed.
			if (btnUp != null && btnDown != null)
			{
				nHeight = btnRect.Height / 2;
				btnUp.SetBounds(btnRect.Left, btnRect.Top, btnRect.Width, nHeight);
				btnDown.SetBounds(btnRect.Left, btnRect.Top + nHeight, btnRect.Width, nHeight);
				// The text area is narrowed by the button strip so typed text does not run under
				// the buttons.
				rect.Width -= btnRect.Width;
			}
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			btnRect = GetButtonRect();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			switch (e.KeyCode)
			{
			case Keys.Down:
				// The direction is set and reset within one key press, so each key-down, including
				// keyboard auto-repeat, applies exactly one step.
				PressedBtnID = BtnUpDown.Down;
				OnUpDown(PressedBtnID);
				PressedBtnID = BtnUpDown.None;
				break;
			case Keys.Up:
				PressedBtnID = BtnUpDown.Up;
				OnUpDown(PressedBtnID);
				PressedBtnID = BtnUpDown.None;
				break;
			}
		}

		protected override void OnLostFocus(EventArgs e)
		{
			base.OnLostFocus(e);
			// While a button is held, the text is not parsed on focus loss.
			if (pressedBtnID == BtnUpDown.None)
			{
				ParseEditText();
			}
			base.SelectionStart = base.Text.Length;
		}

		private void ParseEditText()
		{
			// Non-numeric or out-of-int-range text leaves the number unchanged, and the Value
			// setter restores its text.
			if (int.TryParse(base.Text, out var result))
			{
				Value = result;
			}
			else
			{
				Value = _Value;
			}
		}

		private void CheckWhenMouseDown()
		{
			// Text that cannot be read as a number falls back to the current Value, so the
			// comparison finds nothing to change.
			int parsedValue = SkinUtils.StrToIntDef(base.Text, Value);
			if (parsedValue != Value)
			{
				Value = parsedValue;
			}
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			// Only digits, '-' and control characters reach the base handler, and '-' is accepted
			// at any position. Any other character is marked handled.
			if (!char.IsControl(e.KeyChar) && e.KeyChar != '-' && (e.KeyChar < '0' || e.KeyChar > '9'))
			{
				e.Handled = true;
			}
			base.OnKeyPress(e);
		}

		public void OnUpDown(BtnUpDown upevent)
		{
			// A read-only control ignores both buttons and keys, since all stepping comes through
			// here.
			if (!ReadOnly)
			{
				switch (upevent)
				{
				case BtnUpDown.Up:
					Value += Increment;
					break;
				case BtnUpDown.Down:
					Value -= Increment;
					break;
				}
			}
		}

		private Rectangle GetButtonRect()
		{
			// With Width 120, Height 23 and a border, the inset rectangle is (1,1,118,21), and
			// with ButtonWidth 19 the strip sits at X 100, width 19.
			Rectangle result = new Rectangle(0, 0, base.Width, base.Height);
			if (base.BorderStyle != BorderStyle.None)
			{
				result.Inflate(-1, -1);
			}
			result.X = result.Right - ButtonWidth;
			result.Width = ButtonWidth;
			return result;
		}

		protected virtual void OnValueChanged(object sender, EventArgs e)
		{
			// Each subscribed handler is called in order with this control as sender; with no
			// subscribers nothing runs.
			if (((EventHandler)base.Events[EVENT_VALUECHANGED])?.GetInvocationList() is Delegate[] invocationList)
			{
				Delegate[] handlers = invocationList;
				for (int i = 0; i < handlers.Length; i++)
				{
					((EventHandler)handlers[i])(this, e);
				}
			}
		}

		public override void OnSkinChanged()
		{
			base.OnSkinChanged();
			// Cached skin states are dropped so the next paint loads parts from the new skin.
			skinHelper.ClearCache();
			Invalidate();
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			// The first tick ran after the initial delay; from now on ticks come at the repeat
			// speed.
			timer.Interval = ((IncrementSpeed > 0) ? IncrementSpeed : SkinUtils.KeyboardSpeed);
			if (pressedBtnID == BtnUpDown.Up)
			{
				Value += Increment;
			}
			else
			{
				Value -= Increment;
			}
			Invalidate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The timer is released and the button handlers are detached before base disposal;
				// the buttons themselves are disposed only afterwards.
				if (timer != null)
				{
					timer.Dispose();
					timer = null;
				}
				if (btnUp != null)
				{
					btnUp.MouseDown -= btnUp_MouseDown;
					btnUp.MouseUp -= btnUp_MouseUp;
					btnUp.MouseLeave -= btn_MouseLeave;
					btnUp.Paint -= btnUp_Paint;
				}
				if (btnDown != null)
				{
					btnDown.MouseDown -= btnDown_MouseDown;
					btnDown.MouseUp -= btnDown_MouseUp;
					btnDown.MouseLeave -= btn_MouseLeave;
					btnDown.Paint -= btnDown_Paint;
				}
			}
			base.Dispose(disposing);
			if (disposing)
			{
				btnUp?.Dispose();
				btnDown?.Dispose();
			}
		}

		protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
		{
			base.ScaleControl(factor, specified);
			if (buttonWidth > 0)
			{
				// The width is scaled by the horizontal factor; 19 at factor 1.5 gives 28.5, which
				// Math.Round rounds to even, giving 28.
				ButtonWidth = (int)Math.Round((double)((float)buttonWidth * factor.Width));
			}
		}
	}
}
