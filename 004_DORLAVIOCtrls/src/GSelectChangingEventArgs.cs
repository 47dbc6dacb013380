using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The selected item of a tab header is about to change; a handler may refuse the change by
    /// clearing AllowChange.
    /// </summary>
    public class GSelectChangingEventArgs : EventArgs
    {
        private GControl oldItem;
        private GControl newItem;
        private bool allowChange = true;

        public GSelectChangingEventArgs(GControl oldItem, GControl newItem)
        {
            this.oldItem = oldItem;
            this.newItem = newItem;
        }

        public GControl OldItem
        {
            get { return this.oldItem; }
        }

        public GControl NewItem
        {
            get { return this.newItem; }
        }

        public bool AllowChange
        {
            get { return this.allowChange; }
            set { this.allowChange = value; }
        }
    }

    public delegate void GSelectChangingEventHandler(object sender, GSelectChangingEventArgs e);
}
