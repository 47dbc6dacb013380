using System;
using System.ComponentModel;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A page of a GTabControl. The control shows its Text and image on the page's header button,
    /// so a change of either is passed on to the control that holds the page.
    /// </summary>
    [ToolboxItem(false)]
    public class GTabPage : GPanel
    {
        private int imageIndex = -1;
        private string imageKey = string.Empty;

        [DefaultValue(-1)]
        [Category("Behavior")]
        public int ImageIndex
        {
            get { return imageIndex; }
            set
            {
                if (value != imageIndex)
                {
                    imageIndex = value;
                    GTabControl owner = this.Parent as GTabControl;
                    if (owner != null)
                        owner.PageImageIndexChange(this);
                }
            }
        }

        [DefaultValue("")]
        [Category("Behavior")]
        public string ImageKey
        {
            get { return imageKey; }
            set
            {
                if (value != imageKey)
                {
                    imageKey = value;
                    GTabControl owner = this.Parent as GTabControl;
                    if (owner != null)
                        owner.PageImageKeyChange(this);
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            GTabControl owner = this.Parent as GTabControl;
            if (owner != null)
                owner.PageTextChanged(this);
        }
    }
}
