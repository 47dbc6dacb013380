using System.ComponentModel;

namespace DORLAVIO.Engine.Design
{
    /// <summary>
    /// Property-grid converter of SkinNCMargins: the margins show as an expandable object.
    /// </summary>
    public class SkinNCMarginsConverter : ExpandableObjectConverter
    {
    }
}
