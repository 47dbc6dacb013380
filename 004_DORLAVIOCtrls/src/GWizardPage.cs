using System.ComponentModel;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A page of a wizard: a panel that a GPageControl shows one at a time.
    /// </summary>
    [ToolboxItem(false)]
    public class GWizardPage : GPanel
    {
    }
}
