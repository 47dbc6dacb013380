namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Handles a rich text box's Protected event; the handler may clear e.Protected to let the edit
    /// through.
    /// </summary>
    public delegate void RichProtectedEventHandler(object sender, RichProtectedEventArgs e);
}
