/*
 * Declares the delegates for a drop-down's closing and closed events.
 */
namespace DORLAVIO.Ctrls
{
    public delegate void GDropDownClosingEventHandler(object sender, GDropDownClosingEventArgs e);

    public delegate void GDropDownClosedEventHandler(object sender, GDropDownClosedEventArgs e);
}
