using System;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Tells a node that a state of its tree view changed (the view's focus: true when it got it).
    /// The view reuses one instance for all its selected nodes, setting Node for each.
    /// </summary>
    public class GCustomTreeNodeStateChangedEventArgs : EventArgs
    {
        private GCustomTreeNode node;
        private readonly bool newState;

        public GCustomTreeNodeStateChangedEventArgs(GCustomTreeNode node, bool newState)
        {
            this.node = node;
            this.newState = newState;
        }

        public GCustomTreeNode Node
        {
            get { return node; }
            set { node = value; }
        }

        public bool NewState
        {
            get { return newState; }
        }
    }
}
