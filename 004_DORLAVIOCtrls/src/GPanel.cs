using System.ComponentModel;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A plain windowless container to place controls on (the base of the flow layout panel and of
    /// the application's panels).
    /// </summary>
    [ToolboxItem(true)]
    public class GPanel : GScrollableControl
    {
    }
}
