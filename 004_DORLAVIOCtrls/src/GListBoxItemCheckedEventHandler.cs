/*
 * Declares the handler signature for the list box's ItemChecked event.
 */
namespace DORLAVIO.Ctrls
{
    using System.Runtime.InteropServices;

    [ComVisible(true)]
    public delegate void GListBoxItemCheckedEventHandler(object sender, GListBoxItemCheckedEventArgs e);
}
