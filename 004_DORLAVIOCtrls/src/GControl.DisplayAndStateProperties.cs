/*
 * Holds the display, input-state and focus properties of GControl, a lightweight control that is
 * drawn inside an IGControlContainer instead of owning a window. Values are kept either as bit
 * flags read through GetStyles2/GetState or as entries in the propertyStore/Properties bags keyed
 * by Prop* ids, so an unset entry falls back to a default. Many getters work out an effective
 * value by also consulting the parent or the top container: Visible, Enabled, Font, Cursor, text
 * rendering, selection, focus and capture. Setters generally compare with the stored value first,
 * then store, invalidate or re-layout, and raise the matching On*Changed notification. Replaced
 * Transform, FadeAnimator, ClipRegion and Renderer objects are disposed, so an assigned instance
 * is owned by the control from then on.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Security.Permissions;
using System.Windows.Forms;
using DORLAVIO.Forms;
using DORLAVIO.Localization;

namespace DORLAVIO.Ctrls
{
	public partial class GControl : Component, ISupportOleDropSource, IGToolTipControl, IFocusableGControl, IGControl, IControl, IComponent, IDisposable, IWin32Window, ISynchronizeInvoke, IDropTarget, IControlEvents, IGControlEvents
	{
		/// <summary>获取或设置该控件的变换矩阵。
		/// 更改变换对象，并未引起控件的相关事件，需要另行手工处理和刷新控件的相关状态
		/// </summary>
		[Category("Appearance")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public GControlTransform Transform
		{
			get
			{
				// Built lazily. When no matrix is stored, one is created from the current Rotation
				// and cached, so later reads return the same instance until Transform or Rotation
				// replaces it.
				GControlTransform transform = TransformInternal;
				if (transform == null)
				{
					transform = new GControlTransform();
					double r = RotationInternal;
					if (r != 0)
					{
						// The pivot is the centre of FullClientRectangle, rounded to whole pixels.
						// For example, X=0, Y=0, W=100, H=40 gives a pivot of (50, 20).
						RectangleF rect = FullClientRectangle;
						PointF center = new PointF(
							(int)Math.Round(rect.X + rect.Width / 2f),
							(int)Math.Round(rect.Y + rect.Height / 2f));
						transform.RotateAt((float)r, center);
					}

					// The handlers are attached before caching, so any later edit made directly on
					// the returned matrix reaches TransformChanging and TransformChanged.
					transform.Changing += TransformChanging;
					transform.Changed += TransformChanged;
					TransformInternal = transform;
				}

				return transform;
			}
			set
			{
				GControlTransform oldTransform = TransformInternal;
				if (value != oldTransform)
				{
					// Changing is raised while the old matrix is still in place, before it is
					// disposed.
					OnTransformChanging(EventArgs.Empty);

					// The previous matrix is disposed here, so a caller must not keep using an
					// instance it has just replaced.
					if (oldTransform != null) oldTransform.Dispose();
					TransformInternal = value;
					if (value != null)
					{
						value.Changing += TransformChanging;
						value.Changed += TransformChanged;
					}

					// With a non-zero rotation the Changed notification is left to the caller;
					// Rotation raises it itself after clearing the matrix.
					if (!Disposing && Rotation == 0) OnTransformChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private GControlTransform TransformInternal
		{
			get { return (GControlTransform)propertyStore.GetObject(PropTransform); }
			set { propertyStore.SetObject(PropTransform, value); }
		}

		/// <summary>是否拥有旋转转换矩阵</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool HasTransform
		{
			// This is a flag in the second style word, and only this class can write it.
			get { return GetStyles2(GControlStyles.HasTransform); }
			private set { SetStyles2(GControlStyles.HasTransform, value); }
		}

		/// <summary>
		/// Rotation 会构建 Transform， 所以在 Transform 里把对应的属性UI隐藏，避免被序列化。
		/// </summary>
		[DefaultValue(0d)]
		[Category("Appearance")]
		public double Rotation
		{
			get { return RotationInternal; }
			set
			{
				// Normalises the angle into the range 0 to below 360. For example, -90 gives -90 %
				// 360 = -90, and adding 360 gives 270. Likewise 450 gives 90, and 360 gives 0.
				value %= 360;
				if (value < 0) value += 360;
				if (value > 360) value %= 360;

				if (value != RotationInternal)
				{
					// Invalidates before the angle changes, so the area covered at the old
					// rotation is repainted.
					Invalidate();
					// The new angle must be stored before the matrix is cleared. The next
					// Transform read rebuilds the matrix from RotationInternal, and the Transform
					// setter checks Rotation.
					RotationInternal = value;
					// Assigning null disposes the cached matrix; the Transform getter then creates
					// a fresh one on demand.
					Transform = null;
					OnTransformChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		private double RotationInternal
		{
			// Reads as 0 when no rotation has been stored.
			get { return (double)Properties.GetObject(PropRotation, 0d); }
			set { Properties.SetObject(PropRotation, value); }
		}

		/// <summary>
		/// True only while an animator exists and reports that it is running.
		/// </summary>
		private bool InFadeAnimate { get { return FadeAnimator != null && FadeAnimator.Animated; } }

		/// <summary>渐显动画</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		private SkinFadeAnimatorItem FadeAnimator
		{
			get { return (SkinFadeAnimatorItem)propertyStore.GetObject(PropFadeAnimator); }
			set
			{
				// Replacing the animator disposes the previous one; assigning null just releases
				// it.
				SkinFadeAnimatorItem oldAnimator = FadeAnimator;
				if (value != oldAnimator)
				{
					if (oldAnimator != null)
						oldAnimator.Dispose();
					propertyStore.SetObject(PropFadeAnimator, value);
				}
			}
		}

		protected virtual Cursor DefaultCursor
		{
			// Subclasses can override this. The Cursor getter treats any value other than
			// Cursors.Default as taking priority over the parent's cursor.
			get { return Cursors.Default; }
		}

		[Category("Appearance")]
		[AmbientValue(null)]
		public virtual Cursor Cursor
		{
			get
			{
				// Order of precedence: wait cursor, then the locally stored cursor, then an
				// overridden DefaultCursor, then the container chain, then the default.
				if (UseWaitCursor) return Cursors.WaitCursor;

				Cursor cursor = (Cursor)Properties.GetObject(PropCursor);
				if (cursor != null) return cursor;

				Cursor defCursor = DefaultCursor;
				if (defCursor != Cursors.Default) return defCursor;

				IGControlContainer parent = ParentInternal;
				if (parent != null)
				{
					// A control that is not a client control takes its cursor from its grandparent
					// container when there is one. This skips the immediate parent.
					IGControlContainer grandContainer = parent.Parent as IGControlContainer;
					if (!IsClientControl && grandContainer != null)
						return grandContainer.Cursor;
					return parent.Cursor;
				}

				return defCursor;
			}
			set
			{
				Cursor localCursor = (Cursor)Properties.GetObject(PropCursor);
				// The effective cursor is captured before storing, so the change check compares
				// what was shown against what was requested. Passing null clears the local cursor,
				// and the getter then falls back to the inherited chain.
				Cursor oldCursor = Cursor;

				if (localCursor != value)
					Properties.SetObject(PropCursor, value);

				UpdateCursor();

				if (!oldCursor.Equals(value))
					OnCursorChanged(EventArgs.Empty);
			}
		}

		[Category("Appearance")]
		[DefaultValue(false)]
		public bool UseWaitCursor
		{
			get { return GetStyles2(GControlStyles.UseWaitCursor); }
			set
			{
				// The flag changes and the event fires only when the value actually flips;
				// repeated assignments do nothing.
				if (value != GetStyles2(GControlStyles.UseWaitCursor))
				{
					SetStyles2(GControlStyles.UseWaitCursor, value);

					OnUseWaitCursorChanged(EventArgs.Empty);
				}
			}
		}

		public static Font DefaultFont
		{
			get
			{
				// The dialog font is cached in a static field on first use and shared by all
				// instances.
				if (defaultFont == null) defaultFont = SystemFonts.DialogFont;
				return defaultFont;
			}
		}

		private Font GetParentFont()
		{
			// Reads the parent container's Font, which may itself be inherited, so font lookups
			// walk up the container chain.
			if (parent != null) return parent.Font;
			return null;
		}

		protected Font FontInternal
		{
			get { return (Font)propertyStore.GetObject(PropFont); }
			set { propertyStore.SetObject(PropFont, value); }
		}

		[Category("Appearance")]
		public virtual Font Font
		{
			set
			{
				// The change test uses the locally stored font, not the inherited one, so an
				// explicit font is stored even when it equals the inherited one.
				Font realFont = FontInternal;
				Font oldFont = Font;

				bool changedFont = false;
				if (value == null)
				{
					if (realFont != null)
						changedFont = true;
				}
				else if (realFont == null)
				{
					changedFont = true;
				}
				else
				{
					changedFont = !value.Equals(realFont);
				}

				if (changedFont)
				{
					FontInternal = value;
					// HaveFont records whether a local font exists; the getter checks it before
					// reading the store.
					SetState(GControlStates.HaveFont, value != null);

					// No event is raised when the effective font stays the same. For example,
					// assigning the parent's own font stores it but raises nothing.
					if (!oldFont.Equals(value))
					{
						// The cached height is refreshed only if a cache entry already exists.
						// Clearing the font writes -1, which FontHeight treats as "recompute".
						if (Properties.ContainsInteger(PropFontHeight))
						{
							Properties.SetInteger(PropFontHeight, value == null ? -1 : value.Height);
						}

						OnFontChanged(EventArgs.Empty);
					}
				}
			}
			get
			{
				Font font;

				// Resolution order: local font, then the parent's font, then the shared
				// DefaultFont. The result is therefore never null as long as the dialog font is
				// available.
				if (GetState(GControlStates.HaveFont))
				{
					font = FontInternal;
					if (font != null) return font;
				}

				Font fontParent = GetParentFont();
				if (fontParent != null) return fontParent;

				return DefaultFont;
			}
		}

		/// <summary>控件是否可调整大小</summary>
		[Browsable(false)]
		internal bool RequiredScalingEnabled
		{
			// This is a plain state flag; this file neither reads nor writes it anywhere else.
			get { return GetState(GControlStates.RequiredScalingEnabled); }
			set { SetState(GControlStates.RequiredScalingEnabled, value); }
		}

		internal BoundsSpecified RequiredScaling
		{
			// The low four bits of controlStates2 hold a BoundsSpecified value, which covers X=1,
			// Y=2, Width=4 and Height=8. All therefore reads back as 15.
			get { return (BoundsSpecified)((int)controlStates2 & 0xF); }
			// Clears only the low four bits and then ORs in the masked value, so the other state
			// bits are preserved. For example, Size (12) sets bits 4 and 8.
			set { controlStates2 = (controlStates2 & ~(GControlStates)0xF) | (GControlStates)((int)value & 0xF); }
		}

		[Category("Design")]
		[Localizable(false), Browsable(false)]
		public string Name
		{
			get
			{
				string name = (string)Properties.GetObject(PropName);
				// When no name is stored, the designer site's name is used, and then an empty
				// string, so this getter never returns null.
				if (string.IsNullOrEmpty(name))
				{
					if (Site != null) name = Site.Name;
					if (name == null) name = "";
				}
				return name;
			}
			set
			{
				// An empty string is stored as null, so the getter falls back to the site name.
				if (string.IsNullOrEmpty(value))
				{
					Properties.SetObject(PropName, null);
					return;
				}
				Properties.SetObject(PropName, value);
			}
		}

		public override string ToString()
		{
			// Appends the text only when it is non-empty.
			string text = base.ToString();
			string controlText = Text;
			if (!string.IsNullOrEmpty(controlText))
				return text + ", Text: " + controlText;
			return text;
		}

		[Browsable(false)]
		protected internal string TextInternal
		{
			get { return (string)Properties.GetObject(PropText); }
			set { Properties.SetObject(PropText, value); }
		}

		[Category("Appearance"), Localizable(true)]
		public virtual string Text
		{
			get
			{
				string textInternal = TextInternal;
				// Text never returns null; an unset value reads as an empty string.
				if (textInternal != null) return textInternal;

				return string.Empty;
			}
			set
			{
				// The comparison is against the raw stored value. Switching between null and ""
				// therefore raises TextChanged even though Text reads empty in both cases.
				if (value != TextInternal)
				{
					TextInternal = value;
					OnTextChanged(EventArgs.Empty);
				}
			}
		}

		[Browsable(false)]
		protected string ToolTipInternal
		{
			// Reads as an empty string when no tooltip has been stored.
			get { return (string)Properties.GetObject(PropToolTip, ""); }
			set { Properties.SetObject(PropToolTip, value); }
		}

		/// <summary>获取或设置与该控件关联的工具提示文本</summary>
		[DefaultValue("")]
		[Editor("System.ComponentModel.Design.MultilineStringEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof(UITypeEditor))]
		[Category("Appearance")]
		[Localizable(true)]
		public virtual string ToolTip
		{
			get { return ToolTipInternal; }
			set
			{
				// The value is stored and ToolTipChanged is raised only when the text differs.
				if (value != ToolTipInternal)
				{
					ToolTipInternal = value;
					OnToolTipChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>是否有工具提示</summary>
		[Browsable(false)]
		public virtual bool HasToolTip { get { return Events[EventGetToolTip] != null || !string.IsNullOrEmpty(ToolTipInternal); } }

		/// <summary>
		/// 右键菜单
		/// </summary>
		[Browsable(false), DefaultValue(null)]
		[Category("Behavior")]
		public virtual ContextMenu ContextMenu
		{
			get { return (ContextMenu)Properties.GetObject(PropContextMenu); }
			set
			{
				ContextMenu oldValue = (ContextMenu)Properties.GetObject(PropContextMenu);

				if (oldValue != value)
				{
					// A new delegate built from the same method and target compares equal to the
					// one attached earlier, so the -= below removes the earlier subscription.
					EventHandler handler = DetachContextMenu;
					if (oldValue != null) oldValue.Disposed -= handler;

					Properties.SetObject(PropContextMenu, value);
					// DetachContextMenu follows the assigned menu's Disposed event, so only the
					// current menu stays subscribed.
					if (value != null) value.Disposed += handler;

					OnContextMenuChanged(EventArgs.Empty);
				}
			}
		}

		[DefaultValue(null)]
		[Category("Behavior")]
		public virtual ContextMenuStrip ContextMenuStrip
		{
			get { return (ContextMenuStrip)Properties.GetObject(PropContextMenuStrip); }
			set
			{
				ContextMenuStrip oldValue = ContextMenuStrip;
				if (oldValue != value)
				{
					// This follows the same pattern as ContextMenu: the Disposed subscription
					// moves from the old strip to the new one before ContextMenuStripChanged is
					// raised.
					EventHandler handler = DetachContextMenuStrip;
					if (oldValue != null) oldValue.Disposed -= handler;

					Properties.SetObject(PropContextMenuStrip, value);
					if (value != null) value.Disposed += handler;

					OnContextMenuStripChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		///  使用兼容的文本渲染引擎 UseCompatibleTextRendering
		/// </summary>
		[Browsable(false)]
		[Category("Behavior")]
		public virtual bool UseCompatibleTextRendering
		{
			get
			{
				bool hasValue;
				// The setting is stored as an integer, 1 or 0. When no entry exists,
				// UseCompatibleTextRenderingDefault decides.
				if (Properties.ContainsInteger(PropUseCompatibleTextRendering))
				{
					int intValue = Properties.GetInteger(PropUseCompatibleTextRendering, out hasValue);
					if (hasValue) return intValue == 1;
				}

				return UseCompatibleTextRenderingDefault;
			}
			set
			{
				// The assignment is ignored unless the subclass reports support; the base
				// SupportsUseCompatibleTextRendering returns false.
				if (SupportsUseCompatibleTextRendering && UseCompatibleTextRendering != value)
				{
					Properties.SetInteger(PropUseCompatibleTextRendering, value ? 1 : 0);
					OnTextRenderingChanged(EventArgs.Empty);

					// Text measurement depends on the rendering engine, so the size is recomputed.
					// A re-layout is requested only when AutoSize is on, and the control is then
					// repainted.
					AdjustSize();
					if (AutoSize) RequestReLayout();
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		public TextRenderingHint ActualTextRenderingHint
		{
			get
			{
				// The control's own hint wins unless it is SystemDefault (0). Otherwise the hint
				// passed down from the parent is used.
				TextRenderingHint hint = TextRenderingHint;
				if (hint != TextRenderingHint.SystemDefault) return hint;

				return ParentTextRenderingHint;
			}
		}

		private TextRenderingHint ParentTextRenderingHint
		{
			// Defaults to 0, which is SystemDefault, when the parent has never pushed a hint.
			get { return (TextRenderingHint)Properties.GetInteger(PropParentTextRenderingHint, 0); }
			set
			{
				if (value != ParentTextRenderingHint)
				{
					// A different hint can change measured text width, so AdjustSize runs before
					// the repaint.
					Properties.SetInteger(PropParentTextRenderingHint, (int)value);

					AdjustSize();
					Invalidate();
				}
			}
		}

		/// <summary>文本渲染模式</summary>
		[Browsable(false)]
		[Category("Behavior")]
		[DefaultValue(TextRenderingHint.SystemDefault)]
		public TextRenderingHint TextRenderingHint
		{
			get { return (TextRenderingHint)Properties.GetInteger(PropTextRenderingHint, 0); }
			set
			{
				if (value != TextRenderingHint)
				{
					// Stored as the enum's integer value. Reading an unset entry yields 0, which
					// is SystemDefault and matches the DefaultValue attribute.
					Properties.SetInteger(PropTextRenderingHint, (int)value);

					AdjustSize();
					Invalidate();
				}
			}
		}

		[Browsable(false)]
		public virtual bool NeedCompatibleRendering { get { return IsRenderOnTransparencyForm || Opacity != 1; } }

		/// <summary>控件渲染是否在透明窗体上。若在透明窗体或支持透明的窗体上，呈现过程中的算法会略有不同</summary>
		[Browsable(false)]
		public bool IsRenderOnTransparencyForm
		{
			get
			{
				// Always false in the designer.
				if (DesignMode) return false;

				bool isTransparent = true;

				// With no top container, or when this control is the top container, the result
				// stays true.
				IGControlTopContainer topContainer = TopContainer;
				if (topContainer != null && topContainer != this)
				{
					isTransparent = topContainer.IsTransparencyForm;
					if (!isTransparent)
					{
						// A top container that is not transparent itself still counts as
						// transparent when its form is a SkinForm with AllowTransparency set. Any
						// other form gives false.
						SkinForm skinForm = topContainer.FindForm() as SkinForm;
						if (skinForm != null) return skinForm.AllowTransparency;
					}
				}

				return isTransparent;
			}
		}

		protected virtual bool SupportsUseCompatibleTextRendering { get { return false; } }

		/// <summary>使用缓存位图。如果启用此选项， 渲染会更快，但是会增大内存开销。</summary>
		[Browsable(true), Category("Behavior"), DefaultValue(false)]
		public bool UseBitmapCache
		{
			get { return GetStyles2(GControlStyles.UseBitmapCache); }
			set
			{
				if (value != UseBitmapCache)
				{
					SetStyles2(GControlStyles.UseBitmapCache, value);
					// Turning the cache off drops the cached bitmap by assigning null.
					if (!value) BitmapCache = null;
					Invalidate();
				}
			}
		}

		/// <summary>自动裁剪超出控件边界的图像。自动裁剪每个图像的时候开销很大，请正确使用。</summary>
		[Category("Appearance"), DefaultValue(true)]
		public bool ClipToBounds
		{
			get { return GetStyles2(GControlStyles.ClipToBounds); }
			set
			{
				if (value != ClipToBounds)
				{
					SetStyles2(GControlStyles.ClipToBounds, value);
					// The parent is repainted rather than this control, because with clipping off
					// the drawing can extend outside this control's bounds.
					IControl parent = Parent;
					if (parent != null) parent.Invalidate();
				}
			}
		}

		/// <summary>裁剪区域</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Region ClipRegion
		{
			get { return (Region)propertyStore.GetObject(PropRegion); }
			set
			{
				Region oldRegion = ClipRegion;

				if (value != oldRegion)
				{
					// The old region is disposed when replaced, so the control owns any region
					// assigned to it.
					if (oldRegion != null) oldRegion.Dispose();
					propertyStore.SetObject(PropRegion, value);

					Invalidate();
				}
			}
		}

		/// <summary>是否在鼠标划过时产生渐变效果</summary>
		[Browsable(false)]
		[Category("Appearance"), DefaultValue(false)]
		public bool HotFade
		{
			get { return GetStyles2(GControlStyles.HotFade); }
			set
			{
				if (value != HotFade)
				{
					SetStyles2(GControlStyles.HotFade, value);
					Invalidate();
				}
			}
		}

		/// <summary>是否带有透明背景色</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool RenderTransparent
		{
			get
			{
				// True only when the style allows a transparent back colour and the colour's alpha
				// is below 255.
				if (GetStyle(ControlStyles.SupportsTransparentBackColor))
					return BackColor.A < 255;
				return false;
			}
		}

		/// <summary>渲染器</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public GControlRenderer Renderer
		{
			get { return (GControlRenderer)propertyStore.GetObject(PropRenderer); }
			set
			{
				GControlRenderer oldRenderer = Renderer;

				if (value != oldRenderer)
				{
					// The previous renderer is disposed on replacement; assigning the same
					// instance again does nothing.
					if (oldRenderer != null) oldRenderer.Dispose();
					propertyStore.SetObject(PropRenderer, value);

					Invalidate();
				}
			}
		}

		/// <summary>是否已经创建并初始化控件</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Created
		{
			get { return GetState(GControlStates.Created); }
			// Only this class sets the Created flag.
			private set { SetState(GControlStates.Created, value); }
		}


		/// <summary>判断此控件及其所有父控件是否已显示。</summary>
		/// <remarks>
		///1. 影响该属性的因素：该控件属性 VisibleCore，父容器属性 Visible。 这与 Visible 的差异，请查看源码或参考 GControlContainer.Visible 。 
		///2. 该属性仅影响渲染，不影响事件触发。该属性必需设置为 true ，否则无所渲染。
		///</remarks>
		[Category("Behavior"), Browsable(true)]
		public bool Visible
		{
			get
			{
				// The effective visibility is VisibleCore ANDed with the parent's Visible,
				// evaluated up the chain. Hiding any ancestor therefore hides this control without
				// changing its own flag.
				bool coreVisible = VisibleCore;
				if (!coreVisible) return coreVisible;

				IGControlContainer parent = Parent;
				if (parent != null) return parent.Visible;

				return coreVisible;
			}
			set { VisibleCore = value; }
		}

		/// <summary>
		///  指示控件是否可见。
		///  影响该属性的因素：该属性必需设置为 true ，否则无所渲染。
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool VisibleCore
		{
			get { return GetStyles2(GControlStyles.Visible); }
			set { SetVisibleCore(value); }
		}

		protected virtual void SetVisibleCore(bool value)
		{
			if (value != GetStyles2(GControlStyles.Visible))
			{
				// The render area is captured before the flag changes, so the region the control
				// occupied can still be repainted after it is hidden.
				Rectangle oldRenderRect = this.RenderClientRectangle;

				SetStyles2(GControlStyles.Visible, value);
				// A disposed control only records the flag: no layout, repaint or event happens.
				if (!IsDisposed)
				{
					RequestReLayout();

					// Showing uses a normal Invalidate. Hiding forces a repaint of the old area,
					// because the control no longer paints there.
					if (value) Invalidate();
					else InvalidateForce(oldRenderRect);

					// The cursor is refreshed only when a local cursor is stored.
					if (ShouldSerializeCursor()) UpdateCursor();
					OnVisibleChanged(new BooleanPropertyChangedEventArgs(value));
				}
			}
		}

		[Browsable(false)]
		public bool Showing { get { return Visible; } }

		/// <summary>检查控件是否允许与用户进行交互操作，只有被允许后才能接受用户输入。</summary>
		/// <remarks> 1. 影响该属性的因素：该控件属性 EnabledCore，父容器属性 Enabled。 这与 EnabledCore 的差异，请查看源码或参考 GControlContainer.Visible 。  </remarks>
		[Category("Behavior")]
		public bool Enabled
		{
			get
			{
				// Works like Visible: the control's own EnabledCore flag ANDed with the parent's
				// effective Enabled.
				bool coreEnabled = EnabledCore;
				if (!coreEnabled) return coreEnabled;

				IGControlContainer parent = Parent;
				if (parent != null) return parent.Enabled;

				return coreEnabled;
			}
			set { EnabledCore = value; }
		}

		/// <summary>该控件是否允许与用户进行交互操作。</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool EnabledCore
		{
			get { return GetStyles2(GControlStyles.Enabled); }
			set
			{
				if (value != EnabledCore)
				{
					// The event carries the new core value, not the effective value that includes
					// the parent.
					SetStyles2(GControlStyles.Enabled, value);

					OnEnabledChanged(new BooleanPropertyChangedEventArgs(value));
				}
			}
		}

		/// <summary>获取或设置是否激活(Hot)了此控件。/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool Hot
		{
			get { return GetState(GControlStates.Hot); }
			set
			{
				if (value != Hot)
				{
					// Hot changes raise HotChanged only on an actual transition.
					SetState(GControlStates.Hot, value);
					OnHotChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>获取控件当前是否被双击过</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool DoubleClicked
		{
			get { return GetState(GControlStates.DoubleClicked); }
			// Only code in this assembly can set it; it is read here as a plain state flag.
			internal set { SetState(GControlStates.DoubleClicked, value); }
		}

		/// <summary>控件是否被鼠标左键按下过</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool MousePressed
		{
			get { return GetState(GControlStates.MousePressed); }
			// Unlike Pressed, setting this raises no event and triggers no repaint.
			set { SetState(GControlStates.MousePressed, value); }
		}

		/// <summary>控件是否被按下了</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public virtual bool Pressed
		{
			// Reads false while PressLeaving is set, even if the Pressed state is still on. The
			// setter compares against the raw state, not this getter.
			get { return GetState(GControlStates.Pressed) && !GetState(GControlStates.PressLeaving); }
			set
			{
				if (value != GetState(GControlStates.Pressed))
				{
					SetState(GControlStates.Pressed, value);
					OnPressedChanged(EventArgs.Empty);
					// A repaint happens only for pressable controls, although the event is raised
					// either way.
					if (Pressable) Invalidate();
				}
			}
		}

		/// <summary>控件是否能被按下</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool Pressable
		{
			get { return GetStyles2(GControlStyles.Pressable); }
			set { SetStyles2(GControlStyles.Pressable, value); }
		}

		/// <summary>获取控件的渲染状态。如果分配给该控件的渲染区被鼠标箭头退出或被鼠标左键松开时，
		///  PressLeaving == true 否则，PressLeaving == false 	 /// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		protected virtual bool PressLeaving
		{
			get { return GetState(GControlStates.PressLeaving); }
			set
			{
				if (value != PressLeaving)
				{
					SetState(GControlStates.PressLeaving, value);
					// Toggling PressLeaving changes what Pressed reports, so a pressable control
					// is repainted to show the released look.
					if (Pressable) Invalidate();
				}
			}
		}

		/// <summary>已过时
		/// 控件是否不进行命中测试。与 CanHitTest 相反。</summary>
		[Obsolete]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool NotHitTest
		{
			// This is the inverse view of CanHitTest; both share one style flag.
			get { return !CanHitTest; }
			set { CanHitTest = !value; }
		}

		/// <summary>控件是否可以执行命中测试。
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public bool CanHitTest
		{
			get { return GetStyles2(GControlStyles.CanHitTest); }
			// The flag is written only when it changes; no event is raised.
			set { if (value != CanHitTest) SetStyles2(GControlStyles.CanHitTest, value); }
		}

		#region Tab-related

		/// <summary>获取或设置一个值，该值指示是否可将用户通过按 TAB 键获取的控件作为制表位。</summary>
		[Category("Behavior")]
		public bool TabStop
		{
			get { return GetStyles2(GControlStyles.TabStop); }
			set
			{
				// TabStopChanged is raised only on a real change.
				if (value != TabStop)
				{
					SetStyles2(GControlStyles.TabStop, value);
					OnTabStopChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>获取或设置一个值，该值指示集合中的控件顺序，以控制当用户按 TAB 键时发生的函数调用顺序。</summary>
		[Category("Behavior"), DefaultValue(0)]
		public int TabIndex
		{
			// The tab order index defaults to 0 when none is stored; negative values are not
			// rejected here.
			get { return Properties.GetInteger(PropTabIndex, 0); }
			set
			{
				if (value != TabIndex)
				{
					Properties.SetInteger(PropTabIndex, value);
					OnTabIndexChanged(EventArgs.Empty);
				}
			}
		}
		#endregion

		#region AutoSize

		/// <summary>表示控件是否自动调整大小</summary>
		[Browsable(false)]
		protected bool AutoSizeInternal
		{
			// This is the raw flag; the public AutoSize property adds the change notification.
			get { return GetStyles2(GControlStyles.AutoSize); }
			set { SetStyles2(GControlStyles.AutoSize, value); }
		}

		/// <summary>
		/// 表示控件是否自动调整大小
		/// </summary>
		[Browsable(false), Category("Layout")]
		public virtual bool AutoSize
		{
			get { return AutoSizeInternal; }
			set
			{
				if (value != AutoSize)
				{
					// The flag is set before AutoSizeChanged is raised, so handlers already read
					// the new value.
					AutoSizeInternal = value;
					OnAutoSizeChanged(EventArgs.Empty);
				}
			}
		}

		#endregion

		/// <summary>获取一个值，该值指示是否可以选择控件。</summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool CanSelect
		{
			get
			{
				// Requires effective visibility and enablement plus the Selectable style. A top
				// container other than this control must also allow selection.
				bool value = Visible && Enabled && GetStyle(ControlStyles.Selectable);
				if (!value) return value;

				IGControlTopContainer topContainer = TopContainer;
				if (topContainer != null && topContainer != this) value = topContainer.CanSelect;

				return value;
			}
			// The setter only toggles the Selectable style; the getter's other conditions still
			// apply.
			set { SetStyle(ControlStyles.Selectable, value); }
		}

		[Browsable(false)]
		public Size PreferredSize { get { return GetPreferredSize(Size.Empty); } }

		/// <summary>控件的文本高度（当文本没有换行时）。只做缓存值</summary>
		protected int FontHeight
		{
			get
			{
				bool cached;
				// A cached value of -1 means the cache is invalid and the height must be
				// recomputed.
				int fontHeight = Properties.GetInteger(PropFontHeight, out cached);
				if (cached && fontHeight != -1)
					return fontHeight;

				// A local font's height is computed and cached on this control.
				Font testFont = FontInternal;
				if (testFont != null)
				{
					fontHeight = testFont.Height;
					Properties.SetInteger(PropFontHeight, fontHeight);
					return fontHeight;
				}

				int parentFontHeight = -1;
				// Otherwise the parent GControl's cached height is used, without storing it
				// locally, so a parent change is seen on the next read.
				GControl parentGControl = Parent as GControl;
				if (parentGControl != null)
					parentFontHeight = parentGControl.FontHeight;

				if (parentFontHeight == -1)
				{
					// With no GControl parent, the effective Font is measured and cached.
					parentFontHeight = Font.Height;
					Properties.SetInteger(PropFontHeight, parentFontHeight);
				}

				return parentFontHeight;
			}
			set { Properties.SetInteger(PropFontHeight, value); }
		}

		/// <summary>是否捕获了鼠标</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Capture
		{
			get
			{
				// Capture is reported only when the top container holds the mouse capture and
				// records this control as the captured one.
				bool value = false;
				IGControlTopContainer topContainer = TopContainer;
				if (topContainer != null)
				{
					value = topContainer.Capture;
					if (value) value = CapturedControl == this;
				}

				return value;
			}
			set
			{
				IGControlTopContainer topContainer = TopContainer;
				// Without a top container, assigning does nothing.
				if (topContainer == null) return;

				if (value)
				{
					// Capturing takes the container's capture first and then records this control
					// as its owner.
					topContainer.Capture = value;
					CapturedControl = this;
				}
				else
				{
					// Releasing gives up the container's capture only when this control holds it.
					// The container then stays captured for any other owner.
					if (Capture)
					{
						CapturedControl = null;
						topContainer.Capture = value;
					}

					// Clears a leftover reference to this control even when the container had
					// already lost capture.
					if (CapturedControl == this) CapturedControl = null;
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public static bool CheckForIllegalCrossThreadCalls
		{
			// Forwards to the WinForms static setting, so it affects all Control instances too.
			get { return Control.CheckForIllegalCrossThreadCalls; }
			set { Control.CheckForIllegalCrossThreadCalls = value; }
		}

		/// <summary>该容器内的子孙级控件是否已捕获鼠标</summary>
		protected bool CapturedControlIsChild { get { return IsDescendant(CapturedControl); } }

		/// <summary>该容器内的子孙级控件是否已获得了输入焦点</summary>
		protected bool FocusedControlIsChild
		{
			get
			{
				// With no parent there is no focused-control record to consult.
				if (parent == null) return false;
				return IsDescendant(Parent.FocusedControl);
			}
		}

		/// <summary>是否拥有输入焦点</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool Focused
		{
			get
			{
				// Only the control's own flags are checked here, not the parent-aware Visible and
				// Enabled.
				bool value = EnabledCore && VisibleCore;
				if (!value) return value;

				IGControlTopContainer topContainer = TopContainer;
				if (topContainer != null && topContainer != this && FocusedCore)
				{
					// Focus requires an active top container, or a top container that is a visible
					// GDropDownForm, which counts as focused while it is shown.
					if (topContainer.Focused || topContainer is GDropDownForm && topContainer.Visible)
					{
						// Walks up from the parent to the top container. Any focus container along
						// the way that is not focused itself blocks focus.
						for (IGControlContainer p = parent; p != null && p != topContainer; p = p.Parent as IGControlContainer)
							if (p.IsFocusContainer && !p.Focused) return false;
						return true;
					}
				}

				return false;
			}
		}

		[Browsable(false)]
		public bool FocusedCore { get { return parent != null && parent.FocusedControl == this; } }

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual bool CanFocus
		{
			get
			{
				// Uses the parent-aware Visible and Enabled; the top container must exist, differ
				// from this control and accept focus.
				if (!Visible || !Enabled) return false;

				IGControlTopContainer topContainer = TopContainer;
				return topContainer != null && topContainer != this && topContainer.CanFocus;
			}
		}

		/// <summary>
		///  是否响应鼠标点击进而获得输入焦点
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DefaultValue(true)]
		[Browsable(false)]
		public bool MouseFocus
		{
			// A flag with a DefaultValue of true; this file neither sets nor reads it elsewhere.
			get { return GetStyles2(GControlStyles.MouseFocus); }
			set { SetStyles2(GControlStyles.MouseFocus, value); }
		}

		/// <summary>此控件是否响应对鼠标捕获。</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), DefaultValue(true)]
		public bool MouseCapture
		{
			// A flag with a DefaultValue of true; this file neither sets nor reads it elsewhere.
			get { return GetStyles2(GControlStyles.MouseCapture); }
			set { SetStyles2(GControlStyles.MouseCapture, value); }
		}

		/// <summary>
		///  控件是否显示作为当前选定控件的可视刻度
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
		public virtual bool ShowFocusCues
		{
			get
			{
				IGControlTopContainer topContainer = TopContainer;
				// Cues are shown when there is no top container or this control is the top
				// container; otherwise the top container decides.
				return topContainer == null || topContainer == this || topContainer.ShowFocusCues;
			}
		}
	}
}
