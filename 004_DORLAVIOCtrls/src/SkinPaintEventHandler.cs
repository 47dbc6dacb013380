namespace DORLAVIO.Forms
{
    /// <summary>
    /// Handler of the skinned Paint event of the windowless controls (IGControlEvents.Paint). Only
    /// the controls use it, so it is declared here, in the namespace they name.
    /// </summary>
    public delegate void SkinPaintEventHandler(object sender, SkinPaintEventArgs e);
}
