using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The shell's drag-and-drop helper object (CLSID_DragDropHelper). Created with new, it gives
    /// an object that can be cast to IDragSourceHelper or IDropTargetHelper.
    /// </summary>
    [ComImport]
    [Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
    public class CoDragDropHelper
    {
    }
}
