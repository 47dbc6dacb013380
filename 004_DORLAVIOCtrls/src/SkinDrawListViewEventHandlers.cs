/*
 * Delegate types for a list view's skinned row and cell draw events.
 */
namespace DORLAVIO.Ctrls
{
    public delegate void SkinDrawListViewItemEventHandler(object sender, SkinDrawListViewItemEventArgs e);

    public delegate void SkinDrawListViewSubItemEventHandler(object sender, SkinDrawListViewSubItemEventArgs e);
}
