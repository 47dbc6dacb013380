namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Handles the link mouse events of a rich text box (LinkClicked, LinkMouseMove …).
    /// </summary>
    public delegate void LinkMouseEventHandler(object sender, LinkMouseEventArgs e);
}
