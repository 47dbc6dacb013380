using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    internal partial class MacCaptionButton
    {
        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// The owner button's tool tip text, shown when the pointer rests on this window.
        /// </summary>
        public string ToolTip
        {
            get { return toolTip == null ? null : toolTip.GetToolTip(this); }
            set
            {
                if (toolTip == null)
                    toolTip = new System.Windows.Forms.ToolTip();
                toolTip.SetToolTip(this, value);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && toolTip != null)
            {
                toolTip.Dispose();
                toolTip = null;
            }
            base.Dispose(disposing);
        }
    }
}
