/*
 * Keeps track of which child control holds focus inside a focusable container and routes keyboard
 * input, message pre-processing and IME queries to that child. The remembered child lives in
 * focusedControl, and every change made through the FocusedControl setter also passes the
 * container up to its parent's FocusedControl, so the chain of focused containers follows the
 * active child. GContainerAgent is told about each change of active control, and it also handles
 * dialog keys and moves focus into a child on tabbing. Losing focus keeps the remembered child, so
 * gaining focus again can restore it.
 */
using System;
using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    public class GContainerControl : GLocalizationControl
    {
        /// <summary>
        /// The child currently remembered as focused, or null when none is remembered; the setter
        /// never stores the container itself.
        /// </summary>
        private GControl focusedControl;
        static GContainerControl()
        {
        }
        public GContainerControl()
        {
            // TabStop plus the Selectable and ContainerControl styles let the container receive
            // focus and take part in tab order.
            this.TabStop = true;
            this.MouseFocus = false;
            SetStyle(ControlStyles.ContainerControl | ControlStyles.Selectable, true);
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Cleared after base disposal so the disposed container no longer refers to a child.
            this.focusedControl = null;
        }

        /// <summary>
        /// When the container is focused, clearing goes through the setter so GContainerAgent hears
        /// about the change; otherwise only the field is reset, with no notification.
        /// </summary>
        private void ClearFocusControl()
        {
            if (this.Focused)
            {
                this.FocusedControl = null;
            }
            else
            {
                this.focusedControl = null;
            }
        }

        protected override void Select(bool directed, bool forward)
        {
            base.Select(directed, forward);

            // A directed selection comes from tabbing or arrow navigation; with TabSelectable
            // false the container passes focus straight on to a child, and with it true the
            // container itself keeps focus.
            if (directed)
            {
                if (!TabSelectable)
                {
                    GContainerAgent.SelectNextControl(this, null, forward, false, true);
                }
                else
                {
                    ClearFocusControl();
                }
            }
            else
            {
                this.ClearFocusControl();
            }
        }

        public override bool PreProcessMessage(ref Message msg)
        {
            // While a child is remembered, it alone pre-processes the message and the base
            // handling is skipped.
            var fc = focusedControl;
            if (fc != null)
                return fc.PreProcessMessage(ref msg);
            return base.PreProcessMessage(ref msg);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            // The agent gets first chance at dialog keys; base handling runs only when the agent
            // returns false.
            return GContainerAgent.ProcessDialogKey(this, keyData) || base.ProcessDialogKey(keyData);
        }

        protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            this.ContainerAgent.OnPreviewKeyDown(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            var fc = this.focusedControl;
            if (fc != null)
            {
                // A child that was disabled or hidden since focus left can't take focus back, so
                // it is forgotten through the setter.
                if (fc.CanSelect)
                {
                    GContainerAgent.UpdateActiveControlInner(null, fc);
                }
                else
                {
                    this.FocusedControl = null;
                }
            }
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // The field is left intact so OnGotFocus can restore the same child later.
            GContainerAgent.UpdateActiveControlInner(this.focusedControl, null);
        }

        protected override bool CanEnableIme
        {
            get
            {
                var fc = focusedControl;
                // IME is allowed only when a child is remembered and that child allows it; with no
                // child the result is false.
                return (fc != null && fc.GetCanEnableIme);
            }
        }

        public override bool IsFocusContainer
        {
            get
            {
                return true;
            }
        }

        public override GControl FocusedControl
        {
            get
            {
                return focusedControl;
            }

            set
            {
                // Runs even when value equals the current child, so the parent is pointed at this
                // container on every non-null assignment.
                var twp = this.Parent;
                if (value != null && twp != null)
                {
                    twp.FocusedControl = this;
                }

                // Assigning the same child or the container itself changes nothing below.
                if (value != focusedControl && value != this)
                {
                    var oldfc = focusedControl;
                    this.focusedControl = value;
                    // Scrolls the new child into view before the agent is notified of the old and
                    // new active controls.
                    this.ContainerAgent.ScrollActiveControlIntoView(true);
                    GContainerAgent.UpdateActiveControlInner(oldfc, focusedControl);
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether focus should be able to tab through the form's controls
        /// </summary>
        protected bool TabSelectable
        {
            get
            {
                return tabSelectable;
            }

            set
            {
                tabSelectable = value;
            }
        }

        /// <summary>
        /// Defaults to false, so a directed selection forwards focus into a child unless a derived
        /// class turns this on.
        /// </summary>
        private bool tabSelectable;
    }
}
