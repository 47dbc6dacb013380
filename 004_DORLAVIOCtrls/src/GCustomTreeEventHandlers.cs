/*
 * Declares the delegate types for tree view and tree node events, each pairing the sender with its
 * own event-data type.
 */
namespace DORLAVIO.Ctrls
{
    public delegate void GCustomTreeViewEventHandler(object sender, GCustomTreeViewEventArgs e);

    /// <summary>
    /// Handlers receive cancelable data whose Cancel flag they may set to stop the action.
    /// </summary>
    public delegate void GCustomTreeViewCancelEventHandler(object sender, GCustomTreeViewCancelEventArgs e);

    public delegate void GCustomTreeNodeEventHandler(object sender, GCustomTreeNodeEventArgs e);

    public delegate void GCustomTreeNodeMouseClickEventHandler(object sender, GCustomTreeNodeMouseClickEventArgs e);

    public delegate void GCustomTreeNodeMouseHoverEventHandler(object sender, GCustomTreeNodeMouseHoverEventArgs e);

    public delegate void GCustomTreeNodeLabelEditEventHandler(object sender, GCustomTreeNodeLabelEditEventArgs e);

    public delegate void DrawGCustomTreeNodeEventHandler(object sender, DrawGCustomTreeNodeEventArgs e);
}
