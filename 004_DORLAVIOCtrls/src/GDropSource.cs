using System.Windows.Forms;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The OLE drop source of a drag started by a GControl. OLE asks it whether to go on and
    /// which cursor to show; it asks the control through QueryContinueDrag and GiveFeedback.
    /// </summary>
    internal class GDropSource : IOleDropSource
    {
        private const int S_OK = 0;
        private const int DRAGDROP_S_DROP = 0x00040100;
        private const int DRAGDROP_S_CANCEL = 0x00040101;
        private const int DRAGDROP_S_USEDEFAULTCURSORS = 0x00040102;

        private readonly ISupportOleDropSource peer;

        public GDropSource(ISupportOleDropSource peer)
        {
            this.peer = peer;
        }

        /// <summary>
        /// Escape cancels, a released left button drops, anything else goes on, unless a handler
        /// of QueryContinueDrag decides otherwise.
        /// </summary>
        public int OleQueryContinueDrag(int fEscapePressed, int grfKeyState)
        {
            bool escapePressed = fEscapePressed != 0;
            DragAction action = DragAction.Continue;
            if (escapePressed)
            {
                action = DragAction.Cancel;
            }
            else if ((grfKeyState & 0x0001) == 0 && (grfKeyState & 0x0002) == 0 && (grfKeyState & 0x0010) == 0)
            {
                // MK_LBUTTON, MK_RBUTTON and MK_MBUTTON are all up.
                action = DragAction.Drop;
            }
            QueryContinueDragEventArgs e = new QueryContinueDragEventArgs(grfKeyState, escapePressed, action);
            peer.OnQueryContinueDrag(e);
            switch (e.Action)
            {
                case DragAction.Drop:
                    return DRAGDROP_S_DROP;
                case DragAction.Cancel:
                    return DRAGDROP_S_CANCEL;
                default:
                    return S_OK;
            }
        }

        public int OleGiveFeedback(int dwEffect)
        {
            GiveFeedbackEventArgs e = new GiveFeedbackEventArgs((DragDropEffects)dwEffect, true);
            peer.OnGiveFeedback(e);
            return e.UseDefaultCursors ? DRAGDROP_S_USEDEFAULTCURSORS : S_OK;
        }
    }
}
