/*
 * Holds the non-client margins of a skinned window: four edge sizes, a caption height and a
 * pseudo-caption height, plus a Scale flag. Unlike SkinItemPos, the fields hold screen values
 * while Scale is true. LoadFromTag converts the XML numbers with ScaleVarToScreen, and SaveToTag
 * converts them back before writing, so only unscaled numbers appear in the tag. Assign, Load and
 * the property setters report changes through the single Change delegate via FireOnChange;
 * LoadFromTag, Reset and the constructors do not.
 */
using System;
using System.Xml;
using System.ComponentModel;
using DORLAVIO.Forms;
using DORLAVIO.Engine.Design;

namespace DORLAVIO.Engine
{
	[TypeConverter(typeof(SkinNCMarginsConverter))]
	public class SkinNCMargins : ICloneable, ISkinSerialiable
	{
		private int left;
		private int top;
		private int right;
		private int bottom;
		private int caption;
		private int pseudoCaption;
		private bool scale;
		/// <summary>
		/// The Scale value assumed when a tag has no Scale attribute. SaveToTag and
		/// ShouldSerializeScale treat it as the default, and Assign does not copy it.
		/// </summary>
		internal bool scaleDefault;
		internal bool hasScaleNode;
		/// <summary>
		/// Set by LoadFromTag and cleared by Reset; Assign does not copy it.
		/// </summary>
		private bool loaded;
		/// <summary>
		/// A single delegate rather than an event, so assigning Change replaces any earlier
		/// handler.
		/// </summary>
		private EventHandler change;

		/// <summary>
		/// Leaves scale at its field default of false while scaleDefault is true. The two agree
		/// once LoadFromTag or Reset runs.
		/// </summary>
		public SkinNCMargins()
			: base()
		{
			scaleDefault = true;
		}

		public SkinNCMargins(bool scaleDefault)
		{
			this.scaleDefault = scaleDefault;
			scale = scaleDefault;
		}

		/// <summary>
		/// These constructors leave scale and scaleDefault false, so SaveToTag writes the given
		/// numbers unchanged.
		/// </summary>
		public SkinNCMargins(int left, int top, int right, int bottom)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
		}

		public SkinNCMargins(int left, int top, int right, int bottom, int caption)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.caption = caption;
		}

		public SkinNCMargins(int left, int top, int right, int bottom,
			int caption, int pseudoCaption)
		{
			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.caption = caption;
			this.pseudoCaption = pseudoCaption;
		}

		/// <summary>
		/// Chains to this(false), so the copy's scaleDefault is false whatever the source's is.
		/// Assign then calls FireOnChange, which does nothing yet because no handler is attached.
		/// </summary>
		public SkinNCMargins(SkinNCMargins Source)
			: this(false)
		{
			this.Assign(Source);
		}

		/// <summary>
		/// Copies the six numbers and scale as stored, without conversion, then notifies once.
		/// </summary>
		public void Assign(SkinNCMargins Source)
		{
			this.left = Source.left;
			this.top = Source.top;
			this.right = Source.right;
			this.bottom = Source.bottom;
			this.caption = Source.caption;
			this.pseudoCaption = Source.pseudoCaption;
			this.scale = Source.scale;
			this.FireOnChange();
		}

		/// <summary>
		/// Replaces left, top, right, bottom and caption. When the instance's scale differs from
		/// the scale argument, it converts all six fields: to screen when the instance is scaled,
		/// back from screen when it is not. The instance's own scale flag is not changed.
		/// </summary>
		public void Load(int left, int top, int right, int bottom, int caption,
			bool scale)
		{

			this.left = left;
			this.top = top;
			this.right = right;
			this.bottom = bottom;
			this.caption = caption;
			if (this.scale != scale)
			{
				if (this.scale)
				{
					SkinUtils.ScaleVarToScreen(ref this.left);
					SkinUtils.ScaleVarToScreen(ref this.top);
					SkinUtils.ScaleVarToScreen(ref this.right);
					SkinUtils.ScaleVarToScreen(ref this.bottom);
					SkinUtils.ScaleVarToScreen(ref this.caption);
					SkinUtils.ScaleVarToScreen(ref this.pseudoCaption);
				}
				else
				{
					SkinUtils.ScaleVarFromScreen(ref this.left);
					SkinUtils.ScaleVarFromScreen(ref this.top);
					SkinUtils.ScaleVarFromScreen(ref this.right);
					SkinUtils.ScaleVarFromScreen(ref this.bottom);
					SkinUtils.ScaleVarFromScreen(ref this.caption);
					SkinUtils.ScaleVarFromScreen(ref this.pseudoCaption);
				}
			}
			this.FireOnChange();
		}

		public object Clone()
		{
			return new SkinNCMargins(this);
		}

		/// <summary>
		/// The WinForms designer finds private ShouldSerialize methods named after a property by
		/// reflection, so Scale is persisted only when it differs from scaleDefault.
		/// </summary>
		private bool ShouldSerializeScale()
		{
			return !(this.scale == this.scaleDefault);
		}

		/// <summary>
		/// Missing numbers become 0 and a missing Scale takes scaleDefault. When scaled, all six
		/// values are converted to screen units immediately. Does not call FireOnChange, and always
		/// returns true.
		/// </summary>
		public bool LoadFromTag(XmlElement Node)
		{
			string s = SkinUtils.GetXmlNodeAttribute(Node, "Scale");
			this.hasScaleNode = !string.IsNullOrEmpty(s);
			this.scale = SkinUtils.StrToBoolDef(s, scaleDefault);
			this.left = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Left"), 0);
			this.top = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Top"), 0);
			this.right = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Right"), 0);
			this.bottom = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Bottom"), 0);
			this.caption = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "Caption"), 0);
			this.pseudoCaption = SkinUtils.StrToIntDef(SkinUtils.GetXmlNodeAttribute(Node, "PseudoCaption"), 0);
			if (scale)
			{
				SkinUtils.ScaleVarToScreen(ref left);
				SkinUtils.ScaleVarToScreen(ref top);
				SkinUtils.ScaleVarToScreen(ref right);
				SkinUtils.ScaleVarToScreen(ref bottom);
				SkinUtils.ScaleVarToScreen(ref caption);
				SkinUtils.ScaleVarToScreen(ref pseudoCaption);
			}
			this.loaded = true;
			return true;
		}

		/// <summary>
		/// Works on local copies, so the stored screen values are untouched. Converts them back to
		/// unscaled when scale is true, then omits zeros and a default Scale, matching
		/// LoadFromTag's defaults.
		/// </summary>
		public bool SaveToTag(XmlElement Node)
		{
			if (scale != scaleDefault)
			{
				Node.SetAttribute("Scale", scale.ToString());
			}

			int nDispLeft = this.left;
			int nDispTop = this.top;
			int nDispRight = this.right;
			int nDispBottom = this.bottom;
			int nDispCaption = this.caption;
			int nDispPseudoCaption = this.pseudoCaption;
			if (scale)
			{
				nDispCaption = SkinUtils.ScaleVarFromScreen(nDispCaption);
				nDispPseudoCaption = SkinUtils.ScaleVarFromScreen(nDispPseudoCaption);
				nDispLeft = SkinUtils.ScaleVarFromScreen(nDispLeft);
				nDispTop = SkinUtils.ScaleVarFromScreen(nDispTop);
				nDispRight = SkinUtils.ScaleVarFromScreen(nDispRight);
				nDispBottom = SkinUtils.ScaleVarFromScreen(nDispBottom);
			}

			if (nDispLeft != 0)
			{
				Node.SetAttribute("Left", nDispLeft.ToString());
			}
			if (nDispTop != 0)
			{
				Node.SetAttribute("Top", nDispTop.ToString());
			}
			if (nDispRight != 0)
			{
				Node.SetAttribute("Right", nDispRight.ToString());
			}
			if (nDispBottom != 0)
			{
				Node.SetAttribute("Bottom", nDispBottom.ToString());
			}
			if (nDispCaption != 0)
			{
				Node.SetAttribute("Caption", nDispCaption.ToString());
			}
			if (nDispPseudoCaption != 0)
			{
				Node.SetAttribute("PseudoCaption", nDispPseudoCaption.ToString());
			}
			return true;
		}

		/// <summary>
		/// Compares the six numbers and scale, ignoring scaleDefault, loaded and hasScaleNode.
		/// source must not be null.
		/// </summary>
		public bool EqualsValue(SkinNCMargins source)
		{
			return ((((source.left == this.left) && (source.top == this.top)) &&
				((source.right == this.right) && (source.bottom == this.bottom))) &&
				(source.scale == this.scale) && (source.caption == this.caption) && 
				(source.pseudoCaption == this.pseudoCaption));
		}

		/// <summary>
		/// Returns to the state LoadFromTag starts from, without notifying Change.
		/// </summary>
		public void Reset()
		{
			left = 0;
			top = 0;
			right = 0;
			bottom = 0;
			caption = 0;
			pseudoCaption = 0;
			scale = scaleDefault;
			loaded = false;
			hasScaleNode = false;
		}

		public void FireOnChange()
		{
			if (this.change != null)
			{
				this.change(this, EventArgs.Empty);
			}
		}

		#region properties

		public bool Loaded
		{
			get
			{
				return this.loaded;
			}
		}

		/// <summary>
		/// Scale is ignored here: all six numbers at zero means empty, and IsValid is simply the
		/// negation.
		/// </summary>
		[Browsable(false)]
		public bool IsEmpty
		{
			get
			{
				return ((((this.left == 0) && (this.top == 0)) && ((this.right == 0) && (this.bottom == 0))) && ((this.caption == 0) && (this.pseudoCaption == 0)));
			}
		}

		[Browsable(false)]
		public bool IsValid
		{
			get
			{
				return !IsEmpty;
			}
		}

		[DefaultValue(0)]
		public int Left
		{
			get
			{
				return left;
			}
			set
			{
				// Each setter notifies only on a real change and stores the value as given, in the
				// units that scale implies.
				if (value != left)
				{
					left = value;
					FireOnChange();
				}
			}
		}

		[DefaultValue(0)]
		public int Top
		{
			get
			{
				return top;
			}
			set
			{
				if (value != top)
				{
					top = value;
					FireOnChange();
				}
			}
		}

		[DefaultValue(0)]
		public int Right
		{
			get
			{
				return right;
			}
			set
			{
				if (value != right)
				{
					right = value;
					FireOnChange();
				}
			}
		}

		[DefaultValue(0)]
		public int Bottom
		{
			get
			{
				return bottom;
			}
			set
			{
				if (value != bottom)
				{
					bottom = value;
					FireOnChange();
				}
			}
		}

		[DefaultValue(0)]
		public int Caption
		{
			get
			{
				return caption;
			}
			set
			{
				if (value != caption)
				{
					caption = value;
					FireOnChange();
				}
			}
		}

		[DefaultValue(0)]
		public int PseudoCaption
		{
			get
			{
				return pseudoCaption;
			}
			set
			{
				if (value != pseudoCaption)
				{
					pseudoCaption = value;
					FireOnChange();
				}
			}
		}

		/// <summary>
		/// Turning scale on converts the current numbers to screen units, and turning it off
		/// converts them back. This is the reverse of SkinItemPos.Scaled, because here the stored
		/// values are screen values while scaled.
		/// </summary>
		[Browsable(true)]
		public bool Scale
		{
			get
			{
				return scale;
			}
			set
			{
				if (value != scale)
				{
					scale = value;
					if (value)
					{
						SkinUtils.ScaleVarToScreen(ref left);
						SkinUtils.ScaleVarToScreen(ref top);
						SkinUtils.ScaleVarToScreen(ref right);
						SkinUtils.ScaleVarToScreen(ref bottom);
						SkinUtils.ScaleVarToScreen(ref caption);
						SkinUtils.ScaleVarToScreen(ref pseudoCaption);
					}
					else
					{
						SkinUtils.ScaleVarFromScreen(ref left);
						SkinUtils.ScaleVarFromScreen(ref top);
						SkinUtils.ScaleVarFromScreen(ref right);
						SkinUtils.ScaleVarFromScreen(ref bottom);
						SkinUtils.ScaleVarFromScreen(ref caption);
						SkinUtils.ScaleVarFromScreen(ref pseudoCaption);
					}
					FireOnChange();
				}
			}
		}

		[Browsable(false)]
		public EventHandler Change
		{
			get
			{
				return change;
			}

			set
			{
				change = value;
			}
		}
		#endregion

	}

}
