using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The data object GControl.DoDragDrop hands to OLE. It is a Windows Forms DataObject (so
    /// also a COM IDataObject) that holds the caller's data, or wraps the caller's IDataObject,
    /// as it is, by reference.
    /// </summary>
    public class DataObjectByRef : DataObject
    {
        public DataObjectByRef()
        {
        }

        public DataObjectByRef(IDataObject data)
            : base(data)
        {
        }
    }
}
