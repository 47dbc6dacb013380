using System;
using System.ComponentModel;

namespace DORLAVIO.Engine.Design
{
    /// <summary>
    /// Property-grid converter of the cloneable skin objects (SkinFont, SkinPen, SkinItemPos …):
    /// they show as expandable objects.
    /// </summary>
    public class SkinClonableObjectConverter<T> : ExpandableObjectConverter where T : ICloneable
    {
    }
}
