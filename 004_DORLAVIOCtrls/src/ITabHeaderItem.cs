using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// An item a tab header accepts: the header sets its side.
    /// </summary>
    public interface ITabHeaderItem
    {
        TabAlignment Alignment { get; set; }
    }
}
