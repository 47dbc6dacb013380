/*
 * Event data for a clicked link, carrying the Link and the mouse button; the one-argument
 * constructor assumes the left button.
 */
namespace DORLAVIO.Ctrls
{
	using System;
	using System.Runtime.InteropServices;
    using System.Windows.Forms;

	[ComVisible(true)]   
	public class GLinkLabelLinkClickedEventArgs : EventArgs 
	{

		private readonly GLinkLabel.Link				link;
        private readonly MouseButtons	button;

        public GLinkLabelLinkClickedEventArgs(GLinkLabel.Link link)
        {
            this.link = link;
            this.button = MouseButtons.Left;
        }

        /// <summary>
        /// Runs the one-argument constructor first, then replaces its default left button with the
        /// given one.
        /// </summary>
        public GLinkLabelLinkClickedEventArgs(GLinkLabel.Link link, MouseButtons button) : this(link)
        {
            this.button = button;
        }

		public MouseButtons Button
        {
            get { return button; }
		}

		public GLinkLabel.Link Link 
        {
			get { return link; }
		}
	}
}
