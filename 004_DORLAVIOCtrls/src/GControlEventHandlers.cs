/*
 * Declares the event delegate types of the control layer; each takes the sender and an event-data
 * object of the matching kind.
 */
namespace DORLAVIO.Ctrls
{
    public delegate void GControlEventHandler(object sender, GControlEventArgs e);

    public delegate void GControlToolTipHandler(object sender, GControlToolTipEventArgs e);

    public delegate void GLayoutEventHandler(object sender, GLayoutEventArgs e);

    public delegate void GControlHitTestEventHandler(object sender, GControlHitTestEventArgs e);

    public delegate void GetDragImageEventHandler(object sender, GetDragImageEventArgs e);
}
