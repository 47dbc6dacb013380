/*
 * Narrows the single-line text box to a plain edit field. Its constructor turns off word wrapping
 * and URL detection. It then hides the multiline, wrapping, URL, scroll-bar and selection-margin
 * options from the designer and from outside callers. Each hidden property and event only forwards
 * to the same member of the base class, so behaviour stays the same and only visibility and who
 * may set it change. Because these members are hidden with new rather than overridden, code
 * holding a base-class reference can still reach and set the base versions.
 */
namespace DORLAVIO.Ctrls
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    [ToolboxBitmap(typeof(TextBox))]
    public class GEdit : GTextBox
    {
        /// <summary>
        /// The GTextBox constructor has already run at this point, so the box is single-line and
        /// plain text. These two assignments go through this class's protected setters down to the
        /// base properties.
        /// </summary>
        public GEdit()
        {
            WordWrap = false;
            DetectUrls = false;
        }

        /// <summary>
        /// The protected setter calls GTextBox's Multiline override, so a subclass that sets this
        /// to true also switches AutoSize off.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [DefaultValue(false)]
        public new bool Multiline
        {
            get
            {
                return base.Multiline;
            }
            protected set
            {
                base.Multiline = value;
            }
        }

        /// <summary>
        /// The designer neither shows nor serializes this property, so the false set in the
        /// constructor is the value a placed control keeps.
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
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
        /// The value is fixed at false by the constructor. Subclasses can still change it through
        /// the protected setter.
        /// </summary>
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [DefaultValue(false)]
        public new bool WordWrap
        {
            get
            {
                return base.WordWrap;
            }
            protected set
            {
                base.WordWrap = value;
            }
        }

        /// <summary>
        /// This member and the scroll and margin members after it keep whatever values the base
        /// classes give them. Only subclasses can assign them through this type.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new bool FloatScrollBar
        {
            get
            {
                return base.FloatScrollBar;
            }
            protected set
            {
                base.FloatScrollBar = value;
            }
        }

        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new bool SmoothScroll
        {
            get
            {
                return base.SmoothScroll;
            }
            protected set
            {
                base.SmoothScroll = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new Size ScrollBarSize
        {
            get
            {
                return base.ScrollBarSize;
            }
            protected set
            {
                base.ScrollBarSize = value;
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public new bool ShowSelectionMargin
        {
            get
            {
                return base.ShowSelectionMargin;
            }
            protected set
            {
                base.ShowSelectionMargin = value;
            }
        }

        [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        public new int SelectionBarWidth
        {
            get
            {
                return base.SelectionBarWidth;
            }
            protected set
            {
                base.SelectionBarWidth = value;
            }
        }

        /// <summary>
        /// Browsable(false) removes this event from the designer's event list. The add and remove
        /// accessors still forward to the base event, so handlers attached in code are raised as
        /// before.
        /// </summary>
        [Browsable(false)]
        public new event EventHandler AcceptsTabChanged
        {
            add
            {
                base.AcceptsTabChanged += value;
            }
            remove
            {
                base.AcceptsTabChanged -= value;
            }
        }

        [Browsable(false)]
        public new event EventHandler AcceptsReturnChanged
        {
            add
            {
                base.AcceptsReturnChanged += value;
            }
            remove
            {
                base.AcceptsReturnChanged -= value;
            }
        }

        /// <summary>
        /// Like the events around it, this is hidden only from the designer and not from code that
        /// subscribes directly.
        /// </summary>
        [Browsable(false)]
        public new event EventHandler WordWrapChanged
        {
            add
            {
                base.WordWrapChanged += value;
            }
            remove
            {
                base.WordWrapChanged -= value;
            }
        }

        [Browsable(false)]
        public new event EventHandler MultilineChanged
        {
            add
            {
                base.MultilineChanged += value;
            }
            remove
            {
                base.MultilineChanged -= value;
            }
        }
    }
}
