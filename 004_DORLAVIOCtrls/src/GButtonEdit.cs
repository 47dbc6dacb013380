/*
 * A single-line edit box with a skinned push button set into its right edge. InitNCControls
 * creates the button in the non-client control list and wires its click, mouse and paint events.
 * AdjustClientRect places the button at ButtonRectangle and narrows the text area by its width.
 * The control re-raises button clicks and mouse presses as its own ButtonClick, ButtonMouseDown
 * and ButtonMouseUp events, with itself as the sender. In ButtonMode, editing is turned off and
 * the whole control acts as the button: clicking the edit raises ButtonClick, and the button is
 * painted pressed while the edit is pressed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Security;
using System.Security.Permissions;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;

using DORLAVIO.UIStandard;
using DORLAVIO.Localization;
using DORLAVIO.Engine;
using DORLAVIO.GDI;
using DORLAVIO.Forms;

namespace DORLAVIO.Ctrls
{
    public class GButtonEdit : GEdit
    {
        public const string DefaultSkin = "ButtonEdit";

 		static readonly object EventButtonClick = new object();

        private GButton button;

        /// <summary>
        /// Zero or less means no explicit width, and ButtonWidth then falls back to the system
        /// vertical scroll bar width.
        /// </summary>
        int buttonWidth;

        public GButtonEdit()
        {
            skinHelper.SkinName = DefaultSkin;
            this.Multiline = false;
            this.WordWrap = false;
            this.RichTextMode = false;
            this.AcceptsReturn = false;
            this.ScrollBars = RichTextBoxScrollBars.None; 
            this.AutoSize = true;
        }

        protected override void InitNCControls()
        {
            base.InitNCControls();

            // The button exists only from this point on, which is why AdjustClientRect checks it
            // for null.
            button = new GButton();
            button.UseSysBackground = false;
            button.BackgroundSkin = "";
            button.Paint += new SkinPaintEventHandler(OnButtonPaint);
            button.Click += new EventHandler(OnButtonClick);
            button.MouseDown += new MouseEventHandler(OnButtonMouseDown);
            button.MouseUp += new MouseEventHandler(OnButtonMouseUp);
            button.TabStop = false;
            button.CanSelect = false;
            // Added to the non-client controls, so the button lies outside the rectangle that
            // AdjustClientRect returns for text.
            NCGControls.Add(button);
        }

        protected override void Dispose(bool disposing)
        {
            skinHelper.Dispose();
            base.Dispose(disposing);
            if (disposing)
                button?.Dispose();
        }

        /// <summary>
        /// Example: if the base rectangle is 100 wide and the button is 17 wide, the text area
        /// becomes 83 wide.
        /// </summary>
        protected override void AdjustClientRect(ref Rectangle rect)
        {
            base.AdjustClientRect(ref rect);
            if (button != null) {
                button.Bounds = ButtonRectangle;
                rect.Width -= button.Width;
            }
        }

        protected override void OnClick(System.EventArgs e)
        {
            base.OnClick(e);
            // In ButtonMode a click anywhere on the edit also raises ButtonClick.
            if (buttonMode) OnButtonClick(this, e);
        }

        protected virtual void OnButtonClick(object sender, EventArgs e)
        {
            // Subscribers receive this control as the sender, not the inner button.
            EventHandler handler = Events[EventButtonClick] as EventHandler;
            if (handler != null) handler(this, e);
        }

		protected virtual void OnButtonMouseDown(object sender, MouseEventArgs e)
		{
			MouseEventHandler hander = (MouseEventHandler)Events[EventButtonMouseDown];
			if(hander != null) hander(this, e);
		}

		protected virtual void OnButtonMouseUp(object sender, MouseEventArgs e)
		{
			MouseEventHandler hander = (MouseEventHandler)Events[EventButtonMouseUp];
			if(hander != null) hander(this, e);
		}

        protected virtual void OnButtonPaint(object sender, SkinPaintEventArgs args)
        {
			// The button is painted pressed if either it or, in ButtonMode, the whole control is
			// pressed.
			bool pressed = button.Pressed;
			if(buttonMode) pressed |= this.Pressed;

            Rectangle r = button.ClientRectangle;
            // Skin states for the background and the foreground image are tried first. Only when
            // neither exists does the system push-button renderer draw the button.
            SkinItemState state = skinHelper.LoadSkinState((int)SEStates.BottonBack, Enabled, button.Hot, pressed);
            if (state != null) state.Draw(args.WinGraphics, button.ClientRectangle);

            SkinItemState imgState = skinHelper.LoadSkinState((int)SEStates.BottonForeImage, Enabled, button.Hot, pressed);
            if (imgState != null) imgState.Draw
                (args.WinGraphics, r, 0, SkinStretchMode.Flexable, true, true);

			if(state == null && imgState == null)
			{
				PushButtonState bs;
				if(!Enabled) bs = PushButtonState.Disabled;
				else if(pressed) bs = PushButtonState.Pressed;
				else if(button.Hot) bs = PushButtonState.Hot;
				else bs  = PushButtonState.Normal;

				// With visual styles on, the fallback button is drawn one pixel larger on each
				// side than the client rectangle.
				if(Application.RenderWithVisualStyles) r.Inflate(1, 1);
				ButtonRenderer.DrawButton(args.WinGraphics, r, bs);
			}

			// The caption is drawn in every case, with GDI. As in the other GDI text paths,
			// NeedFixAlpha is then set on the paint args.
			GDITextRenderer.DrawText(args.WinGraphics, button.Text, button.Font, r, button.ForeColor);
			args.NeedFixAlpha = true;
        }

        /// <summary>
        /// The designer writes ButtonWidth only when an explicit width was set.
        /// </summary>
        protected bool ShouldSerializeButtonWidth()
        {
            return buttonWidth > 0;
        }

        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            base.ScaleControl(factor, specified);
            // Only an explicit width is scaled; e.g. 20 at a factor of 1.5 becomes 30. The
            // fallback width follows the system metric.
            if (buttonWidth > 0)  ButtonWidth = (int)Math.Round(buttonWidth * factor.Width, 0);
        }

        [Category("DORLAVIO")]
        [Browsable(true)]
        [DefaultValue(null)]
        public string ButtonCaption
        {
            get { return button.Text; }
            set { button.Text = value; }
        }

        [Category("DORLAVIO")]
        [Browsable(true)]
        public int ButtonWidth
        {
            get
            {
                if (buttonWidth > 0) return buttonWidth;
                return SystemInformation.VerticalScrollBarWidth; ;
            }

            set
            {
                if(value != buttonWidth)
                {
                    buttonWidth = value;
                    // Re-runs the layout so the button bounds and the text area follow the new
                    // width; assigning the same value does nothing.
                    AdjustClientRect();
                }
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual Rectangle ButtonRectangle
        {
            get
            {
                // Starts from the whole control. FixedSingle keeps it as is, while Fixed3D insets
                // it by Border3DSize. The result is then a right-aligned strip ButtonWidth wide.
                // Example: a Width of 120 with a 2-pixel 3D border gives X 2 and width 116, so a
                // 17-wide button sits at X 101.
                Rectangle rc = new Rectangle(0, 0, Width, Height);
                Size border;
                switch(BorderStyle)
                {
                case BorderStyle.FixedSingle:
                    break;

                case BorderStyle.Fixed3D:
                    border = SystemInformation.Border3DSize;
                    rc.Inflate(-border.Width, -border.Height);
                    break;
                }

				int width = ButtonWidth;
				rc.X = rc.Right - width;
				rc.Width = width;
                return rc;
            }
        }

		bool buttonMode;


		[Category("DORLAVIO")]
		[Browsable(true)]
		[DefaultValue(false)]
		public bool ButtonMode
		{
			get{return buttonMode;}
			set
			{
				this.buttonMode = value;
				// Editing is disabled whenever ButtonMode is on, and enabled again when it is
				// turned off.
				EditMode = !value;
			}
		}

		#region Events

        [Category("Action")]
        public event EventHandler ButtonClick
        {
            add { Events.AddHandler(EventButtonClick, value); }
            remove { Events.RemoveHandler(EventButtonClick, value); }
        }

        private static readonly object EventButtonMouseDown = new object();
		/// <summary>
        /// 模拟鼠标按下事件
		/// </summary>
		[Category("Action")]
		public event MouseEventHandler ButtonMouseDown
		{
			add{ Events.AddHandler(EventButtonMouseDown, value);}
			remove{ Events.RemoveHandler(EventButtonMouseDown, value);}
		}

		private static readonly object EventButtonMouseUp = new object();
		/// <summary>
        /// 模拟鼠标抬起事件
		/// </summary>
		[Category("Action")]
		public event MouseEventHandler ButtonMouseUp
		{
			add{ Events.AddHandler(EventButtonMouseUp, value);}
			remove{ Events.RemoveHandler(EventButtonMouseUp, value);}
		}

		#endregion
    }
}
