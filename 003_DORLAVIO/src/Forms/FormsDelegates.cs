using System.Windows.Forms;

namespace DORLAVIO.Forms
{
    /// <summary>
    /// A window procedure hook: sets handled when the message needs no further processing.
    /// </summary>
    public delegate void WndProcHandler(ref Message m, ref bool handled);

    /// <summary>
    /// Called after a hooked window procedure has processed the message.
    /// </summary>
    public delegate void AfterWndProc(ref Message m);

    public delegate void ShowWindowEventHandler(object sender, ShowWindowEventArgs e);

    public delegate void WindowStateChangedEventHandler(object sender, WindowStateChangedEventArgs e);

    public delegate void WindowStateChangingEventHandler(object sender, WindowStateChangingEventArgs e);

    /// <summary>Handler of the skinned Paint event of the windowless controls.</summary>
    public delegate void SkinPaintEventHandler(object sender, SkinPaintEventArgs e);
}
