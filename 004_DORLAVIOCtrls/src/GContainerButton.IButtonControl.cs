/*
 * Builds a button out of a container. A GButton docked to fill the control receives the clicks,
 * and most button properties (text, skins, padding, dialog result, checked state) are forwarded to
 * it. Every other child is made non-hit-testable. While the left mouse button is held, undocked
 * children move by PressOffset and move back on release, so the content appears pressed. A click
 * on the inner button raises this control's Click; with AutoCheck on, it first checks this button,
 * which unchecks sibling GContainerButtons in the same GroupIndex.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace DORLAVIO.Ctrls
{
	#region GContainerButton

	/// <summary>
	/// 容器控件按钮
	/// </summary>
	[ToolboxItem(true)]
    [ToolboxBitmap(typeof(Button))]
	[System.ComponentModel.Designer("DORLAVIO.Ctrls.Design.GPanelDesigner, DORLAVIO.Ctrls.Design")]
	[DefaultEvent("Click")]
	public class GContainerButton : GContainerControl , IButtonControl
	{
		#region Members

		/// <summary>
		/// Created once in the constructor and never replaced; AdjustClientRect keeps it covering
		/// the whole control.
		/// </summary>
		GButton button;        
        private int groupIndex;
        private bool autoCheck;

		#endregion

		#region Constructors

		public GContainerButton()
		{
			button = new GButton();
			button.Dock = DockStyle.Fill;
			button.Name = "ContainedButton";

			// These handlers mirror the press offset when the mouse acts on the inner button
			// rather than on the container itself.
			button.MouseDown += new MouseEventHandler(button_MouseDown);
			button.MouseUp += new MouseEventHandler(button_MouseUp);
			button.MouseLeave  += new EventHandler(button_MouseLeave);

			button.Click += new EventHandler(this.OnButtonClick);

			// Adding the button runs OnGControlAdded, which leaves the button hit-testable and
			// turns hit testing off for every child added later.
			this.GControls.Add(button);
            SetStyle(ControlStyles.Selectable, true);
			TabStop = true;
			HandleMessage = true;
			MouseFocus = true;
			MouseCapture = true;
		}

		#endregion

		#region Privates

		protected override void OnGControlAdded(GControlEventArgs e)
		{
			base.OnGControlAdded (e);
			if(e.Control != button)
			{
				// Disabling hit testing lets clicks over labels or images fall through to the
				// button underneath.
				e.Control.CanHitTest = false;
			}
		}

		private void button_MouseLeave(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Undoes the down-press shift. With PressOffset (1,1), a child at (10,5) moves to (11,6)
		/// on mouse down and returns to (10,5) here.
		/// </summary>
		private void button_MouseUp(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				Point offset = this.button.PressOffset;
				this.OffsetAllChildControls (new Point (-offset.X , -offset.Y ));
			}
			// base.OnMouseUp calls the base class, not this class's override, so the offset is
			// applied only once.
			base.OnMouseUp(e);
		}

		private void button_MouseDown(object sender, MouseEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				OffsetAllChildControls (button.PressOffset );
			}
			base.OnMouseDown (e);
		}

		/// <summary>
		/// Handles presses that reach the container directly: it sets the inner button's pressed
		/// look by hand and shifts the children the same way.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown (e);

			if(e.Button == MouseButtons.Left)
			{
				button.Pressed = true;
				OffsetAllChildControls (button.PressOffset );
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp (e);

			if(e.Button == MouseButtons.Left)
			{
				Point offset = this.button.PressOffset;
				button.Pressed = false;
				OffsetAllChildControls (new Point(-offset.X , -offset.Y));
			}
		}

		#endregion

		#region Protecteds

		/// <summary>
		/// The button stays null until the constructor body runs, and base code may call this
		/// method before then. Once the button exists, it is stretched to the full control size
		/// whatever rect holds.
		/// </summary>
		protected override void AdjustClientRect(ref Rectangle rect)
		{
			base.AdjustClientRect (ref rect);

			if(button != null)
			{
				button.SetBounds (0,0,Width , Height );
			}
		}

		protected override Size DefaultSize
		{
			get
			{
				return new Size (75 , 23);
			}
		}

        #region Design style Things

        /// <summary>
        /// Forwards the default-button state, changing it only when the value differs.
        /// </summary>
        virtual public void NotifyDefault(bool value) 
        {
            if (this.IsDefault != value) 
            {
                this.IsDefault = value;
            }
        }

        private void OffsetAllChildControls (Point offset)
        {
            // Docked children are skipped because docking sets their position, and the inner
            // button is skipped so its own press drawing is not doubled.
            foreach(GControl c in this.GControls)
            {
                if(c!= button && c.Dock == DockStyle.None)
                {
                    Point p = c.Location ;
                    p.Offset (offset);
                    c.Location = p;
                }
            }
        }

        #endregion Design style Things
    
        #endregion

		#region Properties

        
        [System.ComponentModel.Browsable(false)] 
        public GButton InnerButton
        {
            get
            {
                return button;
            }
        }

		/// <summary>
		/// The padding lives on the inner button, which fills the control, so it insets the content
		/// rather than the container.
		/// </summary>
		[DefaultValue(typeof(Padding),"0,0,0,0")]
		[AmbientValue(typeof(Padding),"0,0,0,0")]
		[Category("Layout")]
		public new Padding Padding
		{
			get
			{
				return this.button.Padding;
			}
			set
			{
				this.button.Padding = value;
			}
		}

		[DefaultValue(true)]
		new public bool TabStop
		{
			get
			{
				return base.TabStop;
			}
			set
			{
				base.TabStop = value;
			}
		}

		[Category("Behavior")]
		[DefaultValue(DialogResult.None)]
		public virtual DialogResult DialogResult
		{
			get { return button.DialogResult; }
			set
			{
                button.DialogResult = value;
			}
		}

        protected internal bool IsDefault 
        {
            get { return button.IsDefault; }
            set 
            {
                if (value != button.IsDefault)
                    button.IsDefault = value;
            }
        }

		public override string Text
		{
			get { return button.Text;}
			set {button.Text= value;}
		}

        [Description("文本和图标的位置布局")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue(ContentAlignment.MiddleCenter)]         
        public ContentAlignment ContentLayout
        {
            get { return this.button.ContentLayout; }
            set { this.button.ContentLayout = value; }
        }

		/// <summary>
		/// Invalidate repaints with the new offset. Changing this while the mouse is held changes
		/// the amount the release shifts back.
		/// </summary>
		[Category("Behavior")]
		[DefaultValue(typeof(Point),"1,1")]
		public Point PressOffset
		{
			get { return button.PressOffset;}
			set 
			{
				if(value != button.PressOffset)
				{
					button.PressOffset = value;
					Invalidate();
				}
			}
		}

        [Description("文本和图标之间的间隔")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue(4)]
		public int Spacing
		{
            get { return button.Spacing; }
            set { button.Spacing = value; }
        }

        [Description("按钮贴图皮肤")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue("Button")]
        [Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public string BackgroundSkin
		{
            get { return button.BackgroundSkin; }
            set {button.BackgroundSkin = value;}
		}

        [Description("图标贴图皮肤")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue("")]
        [Editor(typeof(DORLAVIO.Design.SkinNameAndPartTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public string GlyphSkin
        {
            get { return button.GlyphSkin; }
            set { button.GlyphSkin = value; }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSkinValid
        {
            get { return button.IsSkinValid; }
        }

        [Description(" 图标和文本的位置关系")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue(DORLAVIO.Forms.TextGlyphRelation.NoText)]
        public DORLAVIO.Forms.TextGlyphRelation TextGlyphRelation
        {
            get { return button.TextGlyphRelation; }
            set { button.TextGlyphRelation = value; }
        }

        [Description("当没有贴图时，是否显示系统默认的按钮边框")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue(true)]
        public bool UseSysBackground
        {
            get { return button.UseSysBackground; }
            set { button.UseSysBackground = value; }
        }

        /// <summary>
        /// PerformAutoUpdates runs only on a real change, so setting the same value does not sweep
        /// the group again.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Checked 
        {
            get 
            {
                return button.Checked;
            }
            set 
            {
                if (value != button.Checked) 
                {
                    button.Checked = value;
                    this.PerformAutoUpdates(false);
                }
            }
        }

        /// <summary>
        /// Turning AutoCheck on while already checked immediately unchecks matching siblings.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AutoCheck 
        {
            get {return autoCheck;}
            set 
            {
                if (value != autoCheck) 
                {
                    autoCheck = value;
                    this.PerformAutoUpdates(false);
                }
            }
        }

        [Category("Behavior")]
        [DefaultValue(false)]
        public bool AutoEllipsis 
        {
            get { return button.AutoEllipsis; }
            set { button.AutoEllipsis = value; }
        }

        /// <summary>
        /// Changing the group only repaints; it does not recheck exclusivity against the new group.
        /// </summary>
        [Description("控件分组互斥")]
        [Browsable(true)]
        [Category("DORLAVIO")]
        [DefaultValue(0)]         
        public int GroupIndex 
		{
            get {return groupIndex;}
            set 
            {
                if (value != groupIndex) 
                {
                    groupIndex = value;
                    this.Invalidate();
                }
            }
        }

        [Category("Appearance")]
        [DefaultValue(true)]
        new public bool Animated   
        {
            get { return button.Animated; }
            set { button.Animated = value; }
        }

		#endregion
        #region Events
        
        /// <summary>
        /// Subscriptions are stored on the inner button's CheckedChanged event, not on this
        /// control.
        /// </summary>
        public event EventHandler CheckedChanged 
        {
            add { button.CheckedChanged += value; }
            remove { button.CheckedChanged -= value; }
        }

        #endregion Events
        #region IButtonControl 成员

        /// <summary>
        /// Acts only when this button is both AutoCheck and Checked. It scans the parent's
        /// GControls and unchecks every other GContainerButton that has AutoCheck, is Checked and
        /// shares GroupIndex. Example: A and B in group 0, C in group 1, with A checked; checking B
        /// unchecks A and leaves C alone. Each uncheck re-enters this method for that sibling, but
        /// it returns at once because the sibling is no longer checked.
        /// </summary>
        private void PerformAutoUpdates(bool tabbedInto) 
        {
            if (this.AutoCheck && this.Checked) 
            {
                IGControlContainer parent = this.Parent;
                if (parent != null) 
                {
                    IGControlCollection controls = parent.GControls;
                    for (int i = 0; i < controls.Count; i++) 
                    {
                        IGControl c = controls[i];
                        if ((c != this) && (c is GContainerButton)) 
                        {
                            GContainerButton rb = (GContainerButton) c;
                            if (rb.AutoCheck && rb.Checked && rb.GroupIndex == this.GroupIndex) 
                            {
                                rb.Checked = false;
                            }
                        }
                    }
                }
            }
        }

        private void OnButtonClick(object sender, EventArgs e) 
        {
            if (this.AutoCheck) 
            {
                // Checked is set before OnClick, so Click handlers already see the new state and
                // the cleared siblings.
                this.Checked = true;
            }
            this.OnClick(e);
        }

        /// <summary>
        /// Does nothing unless the control can be selected. It repaints, then raises Click directly
        /// without going through OnButtonClick, so AutoCheck does not set Checked here.
        /// </summary>
        public void PerformClick() 
        {
            if (this.CanSelect) 
            {
                Refresh();
                this.OnClick(EventArgs.Empty);
            }
        }
        #endregion
    }
	#endregion
}
