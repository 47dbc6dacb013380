/*
 * Configures the rich text base as a single-line plain text box. The constructor switches off
 * multiline, rich text, URL detection, tab and return capture, and scroll bars. While the control
 * auto-sizes on one line, AdjustSize pins its height to PreferredHeight. Multiline and AutoSize
 * are linked: turning multiline on clears AutoSize, after which AdjustSize falls back to the base
 * sizing. Rich-text-only properties and the link events are hidden from the designer, and those
 * properties get protected setters. The accept flags and ScrollBars stay public, with DefaultValue
 * attributes matching the constructor values so the designer writes them out only when changed.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxBitmap(typeof(TextBox))]
    public class GTextBox : GRichTextBox
    {
        /// <summary>
        /// Multiline is assigned false here through the override below, which leaves AutoSize
        /// untouched because it only acts on true.
        /// </summary>
        public GTextBox()
        {
            Multiline = false;
            RichTextMode = false;
            DetectUrls = false;
            AcceptsTab = false;
            AcceptsReturn = false;
            ScrollBars = RichTextBoxScrollBars.None;
        }

        /// <summary>
        /// A box that is auto-sized and single-line takes its height directly. For example, with
        /// AutoSize true and Multiline false, Height becomes PreferredHeight and the base sizing is
        /// skipped. Any other case uses the base sizing, including a multiline box whose AutoSize
        /// the Multiline setter cleared.
        /// </summary>
        public override void AdjustSize()
        {
            if (AutoSize && !Multiline)
            {
                Height = PreferredHeight;
                return;
            }

            base.AdjustSize();
        }

        /// <summary>
        /// Makes auto-sizing the starting state, which is what lets AdjustSize pin the single-line
        /// height.
        /// </summary>
        protected override bool DefaultAutoSize
        {
            get { return true; }
        }

        /// <summary>
        /// The height is read from PreferredHeight each time the default size is asked for, rather
        /// than being a fixed number. The width is always 100.
        /// </summary>
        protected override Size DefaultSize
        {

            get { return new System.Drawing.Size(100, PreferredHeight); }
        }

        /// <summary>
        /// Re-declared only to attach a DefaultValue of false that matches the constructor. Get and
        /// set pass straight through to the base.
        /// </summary>
        [DefaultValue(false)]
        public new bool AcceptsTab
        {
            get { return base.AcceptsTab; }
            set { base.AcceptsTab = value; }
        }

        [DefaultValue(false)]
        public new bool AcceptsReturn
        {
            get { return base.AcceptsReturn; }
            set { base.AcceptsReturn = value; }
        }

        /// <summary>
        /// Setting true forces AutoSize off so the height is no longer pinned to one line. Setting
        /// false leaves AutoSize as it is, so a box switched back to single-line keeps its manual
        /// height until AutoSize is turned on again.
        /// </summary>
        [DefaultValue(false)]
        public override bool Multiline
        {
            get { return base.Multiline; }
            set
            {
                base.Multiline = value;
                if (value)
                {
                    AutoSize = false;
                }
            }
        }

        /// <summary>
        /// Rich text stays off for users of this type, because only subclasses can set this through
        /// the protected setter.
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        [Browsable(false)]
        public new bool RichTextMode
        {
            get
            {
                return base.RichTextMode;
            }
            protected set
            {
                base.RichTextMode = value;
            }
        }

        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(false)]
        public new bool DetectUrls
        {
            get
            {
                return base.DetectUrls;
            }
            protected set
            {
                base.DetectUrls = value;
            }
        }

        /// <summary>
        /// Kept public so callers can add scroll bars. The default of None matches the constructor.
        /// </summary>
        [DefaultValue(RichTextBoxScrollBars.None)]
        public new RichTextBoxScrollBars ScrollBars
        {
            get
            {
                return base.ScrollBars;
            }

            set
            {
                base.ScrollBars = value;
            }
        }

        /// <summary>
        /// Zoom is hidden and made settable only by subclasses, so it keeps the base value.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new float ZoomFactor
        {
            get
            {
                return base.ZoomFactor;
            }
            protected set
            {
                base.ZoomFactor = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new bool AutoHyperLinkSelection
        {
            get
            {
                return base.AutoHyperLinkSelection;
            }
            protected set
            {
                base.AutoHyperLinkSelection = value;
            }
        }

        /// <summary>
        /// The link events are removed from the designer but still forwarded, so a handler attached
        /// in code still subscribes to the base event.
        /// </summary>
        [Browsable(false)]
        public new event LinkMouseEventHandler LinkClicked
        {
            add
            {
                base.LinkClicked += value;
            }
            remove
            {
                base.LinkClicked -= value;
            }
        }

        [Browsable(false)]
        public new event LinkMouseEventHandler LinkDoubleClicked
        {
            add
            {
                base.LinkDoubleClicked += value;
            }
            remove
            {
                base.LinkDoubleClicked -= value;
            }
        }

        [Browsable(false)]
        public new event LinkMouseEventHandler LinkMouseMove
        {
            add
            {
                base.LinkMouseMove += value;
            }
            remove
            {
                base.LinkMouseMove -= value;
            }
        }

        [Browsable(false)]
        public new event LinkMouseEventHandler LinkMouseDown
        {
            add
            {
                base.LinkMouseDown += value;
            }
            remove
            {
                base.LinkMouseDown -= value;
            }
        }

        [Browsable(false)]
        public new event LinkMouseEventHandler LinkMouseUp
        {
            add
            {
                base.LinkMouseUp += value;
            }
            remove
            {
                base.LinkMouseUp -= value;
            }
        }

        /// <summary>
        /// Change events for the hidden rich-text and zoom settings are hidden the same way. They
        /// remain subscribable from code.
        /// </summary>
        [Browsable(false)]
        public new event EventHandler RichTextModeChanged
        {
            add
            {
                base.RichTextModeChanged += value;
            }
            remove
            {
                base.RichTextModeChanged -= value;
            }
        }

        [Browsable(false)]
        public new event EventHandler ZoomChanged
        {
            add
            {
                base.ZoomChanged += value;
            }
            remove
            {
                base.ZoomChanged -= value;
            }
        }
    }
}
