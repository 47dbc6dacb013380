using System.Drawing.Design;

namespace DORLAVIO.Design
{
    /// <summary>
    /// Design-time editor named on SkinName properties (a skin item name).
    /// </summary>
    public class SkinNameTypeEditor : UITypeEditor
    {
    }

    /// <summary>
    /// Design-time editor named on skin properties that take an item and a part, "Item(Part)".
    /// </summary>
    public class SkinNameAndPartTypeEditor : UITypeEditor
    {
    }
}
