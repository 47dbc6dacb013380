using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// A data object whose drop may finish after DoDragDrop returns. While InOperation is true the
    /// drag is not over yet.
    /// </summary>
    public interface IAsyncOperation
    {
        bool InOperation();
    }

    /// <summary>
    /// Lets the drag source learn when an asynchronous drop ends: OnDragStart is told about the
    /// drag, and DragEnd is raised once the operation is over.
    /// </summary>
    public interface IAsyncOperationEvents
    {
        event DragEventHandler DragEnd;

        void OnDragStart(DragEventArgs e);
    }
}
