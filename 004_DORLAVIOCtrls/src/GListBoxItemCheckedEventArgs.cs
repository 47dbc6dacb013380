using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The item of a GListBox whose check state has changed.
    /// </summary>
    public class GListBoxItemCheckedEventArgs : EventArgs
    {
        private readonly int index;

        public GListBoxItemCheckedEventArgs(int index)
        {
            this.index = index;
        }

        public int Index
        {
            get { return index; }
        }
    }
}
