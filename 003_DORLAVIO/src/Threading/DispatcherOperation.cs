using System;
using System.Threading;
using System.Windows.Forms;

namespace DORLAVIO.Threading
{
    /// <summary>
    /// A call queued by <see cref="Dispatcher.BeginInvoke(object, DispatcherPriority, Delegate, object[])"/>
    /// to run on the dispatcher's thread. It is the IAsyncResult of the WinForms call underneath.
    /// </summary>
    public sealed class DispatcherOperation : IAsyncResult
    {
        private readonly Control _control;
        private readonly IAsyncResult _asyncResult;
        private object _result;
        private bool _waited;

        internal DispatcherOperation(Control control, IAsyncResult asyncResult)
        {
            _control = control;
            _asyncResult = asyncResult;
        }

        /// <summary>
        /// Blocks until the call has run on the dispatcher's thread, then keeps its return value in
        /// <see cref="Result"/>. An exception of the call is thrown here.
        /// </summary>
        public void Wait()
        {
            if (!_waited)
            {
                _result = _control.EndInvoke(_asyncResult);
                _waited = true;
            }
        }

        /// <summary>The call's return value, once <see cref="Wait"/> has returned.</summary>
        public object Result
        {
            get
            {
                return _result;
            }
        }

        public bool IsCompleted
        {
            get
            {
                return _asyncResult.IsCompleted;
            }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                return _asyncResult.AsyncWaitHandle;
            }
        }

        public object AsyncState
        {
            get
            {
                return _asyncResult.AsyncState;
            }
        }

        public bool CompletedSynchronously
        {
            get
            {
                return _asyncResult.CompletedSynchronously;
            }
        }
    }
}
