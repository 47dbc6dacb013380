namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The active page of a page control is about to change; a handler may refuse the change.
    /// </summary>
    public delegate void GPageChangingEventHandler(object sender, GPageChangingEventArgs e);
}
