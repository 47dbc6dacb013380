/*
 * A skinnable progress bar control that paints its own track and fill. The setters keep Value
 * between Minimum and Maximum, and Increment and PerformStep clamp it. Each change invalidates, so
 * the next paint shows it. Painting takes the first path that applies: skin states from the smart
 * skin helper, then the visual-style ProgressBarRenderer, then a plain fallback. In Marquee style
 * a timer only invalidates; on the horizontal visual-style path each paint moves the chunk
 * forward, so the animation state lives in marqueeStart.
 */
using System;
using System.Drawing;
using System.Runtime.Remoting;
using System.Windows.Forms;
using System.ComponentModel;
using DORLAVIO.Forms;
using DORLAVIO.Engine;
using DORLAVIO.GDI;

namespace DORLAVIO.Ctrls
{
	[ToolboxBitmap(typeof(ProgressBar))]
	[ToolboxItem(true)]
	public class GProgressBar : GControl, ISkinControl
	{
		/// <summary>
		/// Resolves the named skin; its SkinChanged event drives OnLoadSkin.
		/// </summary>
		private GSmartSkinHelper skinHelper;

		/// <summary>
		/// Default LinkedSkinItem
		/// </summary>
		public const string DefaultSkin = "ProgressBar";

		#region Designer Properties
		private ProgressBarStyle style = ProgressBarStyle.Blocks;
		private int minimum = 0;
		private int maximum = 100;
		private int value = 0;
		private bool showPercent = true;
		private int step = 10;
		/// <summary>
		/// Exists only while StartMarquee last ran in Marquee style; in any other style
		/// StartMarquee disposes it and sets it to null.
		/// </summary>
		private Timer marqueeTimer;
		/// <summary>
		/// Used as the Windows Forms timer interval in milliseconds, so 100 gives about ten
		/// repaints per second.
		/// </summary>
		private int marqueeSpeed = 100;
		/// <summary>
		/// Offset of the marquee chunk from the bar's left edge. StartMarquee resets it to 0 and
		/// each marquee paint adds marqueeInterval.
		/// </summary>
		private int marqueeStart = -50;
		private int marqueeWidth = 50;
		/// <summary>
		/// Pixels the chunk moves per paint, not a time span.
		/// </summary>
		private int marqueeInterval = 10;
		private bool newStyle;
		#endregion

		public GProgressBar()
		{
			skinHelper = new GSmartSkinHelper(this, DefaultSkin);
			skinHelper.SkinChanged += new EventHandler(OnLoadSkin);

			// Together with TabStop false below, this keeps the control out of keyboard selection
			// and the tab order.
			this.SetStyle(ControlStyles.Selectable, false );
			
			this.Pressable = false;
			this.TabStop = false;
		}

		#region Release Resources
		/// <summary>
		/// The marquee timer is released whatever the value of disposing, before the base cleanup
		/// runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (this.marqueeTimer != null)
			{
				this.marqueeTimer.Dispose();
				this.marqueeTimer = null;
			}
			base.Dispose(disposing);
		}
		#endregion

		/// <summary>
		/// At design time only the render extension is read; at run time the lowest bit of the skin
		/// part's Style turns NewStyle on or off.
		/// </summary>
		private void OnLoadSkin(object sender, EventArgs e)
		{
			this.RenderExtension = skinHelper.GetRenderExtension(0);
			if (!DesignMode)
			{
				SkinItemPart part = skinHelper.LoadSkinPart(0);
				if (part != null)
				{
					NewStyle = ((part.Style & 1) != 0);
				}
			}
		}

		/// <summary>
		/// Drops cached skin data so the next paint loads it again.
		/// </summary>
		public void OnSkinChanged()
		{
			skinHelper.ClearCache();
			Invalidate();
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// Both creation and visibility changes go through StartMarquee, which starts the timer
			// only when the control is visible and enabled.
			this.StartMarquee();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			this.StartMarquee();
		}

		/// <summary>
		/// Unlike the Value setter, which throws, this clamps. Example: with Minimum 0, Maximum 100
		/// and Value 95, Increment(10) leaves Value at 100. A negative amount moves Value down, but
		/// not below Minimum.
		/// </summary>
		public void Increment(int value)
		{
			if (this.Style == ProgressBarStyle.Marquee)
			{
				throw new InvalidOperationException("ProgressBarIncrementMarqueeException");
			}
			this.value += value;
			if (this.value < this.minimum)
			{
				this.value = this.minimum;
			}
			if (this.value > this.maximum)
			{
				this.value = this.maximum;
			}
			this.Invalidate();
		}

		public void PerformStep()
		{
			if (this.Style == ProgressBarStyle.Marquee)
			{
				throw new InvalidOperationException("ProgressBarPerformStepMarqueeException");
			}
			// Goes through Increment, so the result is clamped the same way.
			this.Increment(this.step);
		}

		/// <summary>
		/// In Marquee style, each call reapplies MarqueeAnimationSpeed as the interval and puts the
		/// chunk back at the left edge.
		/// </summary>
		private void StartMarquee()
		{
			if (this.style == ProgressBarStyle.Marquee)
			{
				if (this.marqueeTimer == null)
				{
					this.marqueeTimer = new Timer();
					this.marqueeTimer.Tick += new EventHandler(this.OnMarqueeTick);
				}

				this.marqueeTimer.Interval = this.marqueeSpeed;
				this.marqueeStart = 0;

				if (this.Visible && this.Enabled)
				{
					this.marqueeTimer.Start();
				}
				else
				{
					this.marqueeTimer.Stop();
				}
			}
			else
			{
				// In any other style the timer is disposed and cleared; the next call in Marquee
				// style creates a new one.
				if (this.marqueeTimer != null)
				{
					this.marqueeTimer.Dispose();
					this.marqueeTimer = null;
				}
			}
		}
		
		private void OnMarqueeTick(object sender, EventArgs e)
		{
			// Only repaints; the chunk position advances inside the paint.
			this.Invalidate();
		}
		
		#region OnPaintForeground
		protected override void OnPaintForeground(SkinPaintEventArgs e)
		{   
			// Normal and mouse-over states are both loaded for the current Enabled value; the skin
			// path needs both, or painting falls through to the other renderers.
			SkinItemState state = skinHelper.LoadSkinState(this.Enabled, false, false);
			SkinItemState mouseOverState = skinHelper.LoadSkinState(this.Enabled, true, false);
			Rectangle bounds = this.ClientRectangle;
			
			if (state != null && mouseOverState != null)
			{
				GControlPaint.DrawProgressBar(e.WinGraphics, bounds, state, mouseOverState, 
					this.Value, this.Minimum, this.Maximum, this.ShowPercent, this.Font,
					this.BackColor, this.ForeColor,
                    this.newStyle || 
					(state.Owner.Style & 1) != 0);
				
				if (this.ShowPercent)
					e.NeedFixAlpha = true;

                return;
			}
			else if (Application.RenderWithVisualStyles)
			{
				// A bar wider than it is tall draws horizontally, otherwise vertically; only the
				// horizontal path animates Marquee.
				if (this.Width > this.Height)
				{
					if (this.style == ProgressBarStyle.Marquee)
					{
						Rectangle barRectangle = bounds;
						ProgressBarRenderer.DrawHorizontalBar(e.WinGraphics, ref barRectangle);
						Rectangle clipRectangle = barRectangle;
						
						// Example: Left 0, Right 100, width 50. At marqueeStart 70 the chunk is
						// cut to 30 pixels. Once the start passes 100 it wraps to -50, so the
						// chunk slides in from the left under the clip.
						int chunkStart = barRectangle.Left + this.marqueeStart;
						int chunkTop = barRectangle.Top;
						int chunkWidth = this.marqueeWidth;
						
						if (chunkStart > barRectangle.Right)
						{
							this.marqueeStart = -this.marqueeWidth;
							chunkStart = barRectangle.Left + this.marqueeStart;
						}
						else if ((chunkStart + chunkWidth) > barRectangle.Right)
						{
							chunkWidth = barRectangle.Right - chunkStart;
						}
						
						// Used as the chunk height, not as a bottom coordinate.
						int chunkBottom = barRectangle.Height;
						
						// The HDC state is saved so the clip below applies only to this chunk and
						// is undone in finally, even if drawing throws.
						e.DC.SaveHdc();
						try 
						{
							e.DC.IntersectClip(clipRectangle);
							ProgressBarRenderer.DrawHorizontalChunks(e.WinGraphics, new Rectangle(chunkStart, chunkTop, chunkWidth, chunkBottom));
							// The position advances once per paint, so any extra repaint also
							// moves the chunk.
							this.marqueeStart += this.marqueeInterval;
						}
						finally 
						{
							e.DC.RestoreHdc();
						}
					}
					else
					{
						Rectangle barRectangle = bounds;
						ProgressBarRenderer.DrawHorizontalBar(e.WinGraphics, ref barRectangle);
						int range = this.Maximum - this.Minimum;
						// Example: width 200, Minimum 0, Maximum 100, Value 25 gives a 50-pixel
						// fill; a zero range draws no fill.
						int chunkWidth = range > 0 ? (int)((double)barRectangle.Width * ((double)(this.Value - this.Minimum) / (double)range)) : 0;
						barRectangle.Width = chunkWidth;
						ProgressBarRenderer.DrawHorizontalChunks(e.WinGraphics, barRectangle);
					}
				}
				else
				{
					Rectangle barRectangle = bounds;
					ProgressBarRenderer.DrawVerticalBar(e.WinGraphics, ref barRectangle);
					int range = this.Maximum - this.Minimum;
					// Same proportion applied to the height; Y is unchanged, so the fill is
					// measured from the top edge.
					int chunkHeight = range > 0 ? (int)((double)barRectangle.Height * ((double)(this.Value - this.Minimum) / (double)range)) : 0;
					barRectangle.Height = chunkHeight;
					ProgressBarRenderer.DrawHorizontalChunks(e.WinGraphics, barRectangle);
				}
			}
			else
			{
				// With no skin and no visual styles, the fill is drawn with a fixed blue color
				// instead of ForeColor.
				GControlPaint.DrawProgressBar(e.WinGraphics, bounds, null, null,
					this.Value, this.Minimum, this.Maximum, this.ShowPercent, this.Font,
					this.BackColor, Color.Blue, this.newStyle);
				e.NeedFixAlpha = true;
			}
		}
		#endregion
		
		#region Properties
		protected override Size DefaultSize
		{
			get
			{
				return new Size(100, 23);
			}
		}

		protected override ImeMode DefaultImeMode
		{
			get
			{
				return ImeMode.Disable;
			}
		}
		
		/// <summary>
		/// IME input is disabled by default, and the property is hidden from the designer and the
		/// editor.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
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
		
		[DefaultValue(ProgressBarStyle.Blocks), Category("Behavior"), 
			EditorBrowsable(EditorBrowsableState.Always), Browsable(true)]
		public ProgressBarStyle Style
		{
			get
			{
				return style;
			}
			set
            {
                if (style != value)
                {
                    // Only values from Blocks to Marquee are accepted; anything else throws before
                    // the field changes.
                    if (!ClientUtils.IsEnumValid(value, (int)value, (int)ProgressBarStyle.Blocks, (int)ProgressBarStyle.Marquee))
                    {
                        throw new InvalidEnumArgumentException("value", (int)value, typeof(ProgressBarStyle));
                    }
                    this.style = value;
                    if (this.style == ProgressBarStyle.Marquee)
                    {
                        this.StartMarquee();
                    }
                    this.Invalidate();
                }
            }
		}

		[Browsable(true), DefaultValue(DefaultSkin)]
		[Editor(typeof(DORLAVIO.Design.SkinNameTypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
		[Category("DORLAVIO")]
		public string SkinName
		{
			get
			{
				return skinHelper.SkinName;
			}
			set
			{
				// Invalidates after every assignment, even one that does not change the name.
				skinHelper.SkinName = value;
				this.Invalidate();
			}
		}

		[Browsable(true)]
		[DefaultValue(true)]
		[Category("Behavior")]
		[Description("是否显示进度百分比")]
		public bool ShowPercent
		{
			get
			{
				return showPercent;
			}
			set
			{
				if (value != showPercent)
				{
					showPercent = value;
					Invalidate();
				}
			}
		}

		[Category("Behavior")]
		[DefaultValue(10)]
		public int Step
		{
			get
			{
				return this.step;
			}
			// Step may be zero or negative; PerformStep then leaves Value unchanged or moves it
			// down, still clamped.
			set
            {
                if (this.step != value)
                {
				    this.step = value;
				    this.Invalidate();
                }
            }
		}
		
		[DefaultValue(100)]
		[Category("Behavior"), RefreshProperties(RefreshProperties.Repaint)]
		public int Maximum
		{
			get
			{
				return maximum;
			}
			set
			{
				// A negative value throws. A Maximum below Minimum pulls Minimum down with it, and
				// Value is clamped. Example: Minimum 20, Value 30, Maximum set to 10 gives Minimum
				// 10 and Value 10.
				if (this.maximum != value)
				{
					if (value < 0)
					{
						throw new ArgumentOutOfRangeException("Maximum", "InvalidLowBoundArgumentEx");
					}
					if (this.minimum > value)
					{
						this.minimum = value;
					}
					this.maximum = value;
					if (this.value > this.maximum)
					{
						this.value = this.maximum;
					}
					this.Invalidate();
				}
			}
		}

		[Category("Behavior"), RefreshProperties(RefreshProperties.Repaint), DefaultValue(0)]
		public int Minimum
		{
			get
			{
				return this.minimum;
			}
			set
			{
                // Mirrors Maximum: a Minimum above Maximum pushes Maximum up, and Value is raised
                // to at least Minimum. Example: Maximum 50, Value 10, Minimum set to 60 gives
                // Maximum 60 and Value 60.
                if (this.minimum != value)
                {
				    if (value < 0)
				    {
					    throw new ArgumentOutOfRangeException("Minimum", "InvalidLowBoundArgumentEx");
				    }
				    if (this.maximum < value)
				    {
					    this.maximum = value;
				    }
				    this.minimum = value;
				    if (this.value < this.minimum)
				    {
					    this.value = this.minimum;
				    }
				    this.Invalidate();
                }
			}
		}
		
		[Bindable(true), RefreshProperties(RefreshProperties.Repaint), DefaultValue(0), Description("ProgressBarValueDescr"), Category("Behavior")]
		public int Value
		{
			get
			{
				return this.value;
			}
			set
            {
                if (this.value != value)
                {
				    // Out-of-range values throw instead of being clamped, so when changing all
				    // three, set Minimum and Maximum before Value.
				    if (value < this.minimum || value > this.maximum)
				    {
					    throw new ArgumentOutOfRangeException();
				    }
				    this.value = value;
				    this.Invalidate();
                }
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarqueeStart
		{
			get
			{
				return this.marqueeStart;
			}
			set
			{
				// Does not invalidate; the new offset appears at the next paint.
				if (value != this.marqueeStart)
				{
					this.marqueeStart = value;
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarqueeWidth
		{
			get
			{
				return this.marqueeWidth;
			}
			set
			{
				if (value != this.marqueeWidth)
				{
					this.marqueeWidth = value;
					this.Invalidate();
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int MarqueeInterval
		{
			get
			{
				return this.marqueeInterval;
			}
			set
			{
				if (value != this.marqueeInterval)
				{
					this.marqueeInterval = value;
					this.Invalidate();
				}
			}
		}

		[Category("Behavior"), DefaultValue(100)]
		public int MarqueeAnimationSpeed
		{
			get
			{
				return this.marqueeSpeed;
			}
			// Each assignment calls StartMarquee, which applies the new interval and, in Marquee
			// style, resets the chunk to the left edge.
			set
			{
				if (value < 0)
				{
					throw new ArgumentOutOfRangeException("MarqueeAnimationSpeed must be non-negative");
				}
				this.marqueeSpeed = value;
				StartMarquee();
			}
		}

		[Category("Appearance"), DefaultValue(false)]
		public bool NewStyle
		{
			get
			{
				return newStyle;
			}
			set
			{
				if (value != newStyle)
				{
					newStyle = value;
					Invalidate();
				}
			}
		}
		#endregion

		#region Hide Properties
		/// <summary>
		/// Text stays in the base control but is hidden from the designer and not serialized.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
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
		#endregion
	}
}
