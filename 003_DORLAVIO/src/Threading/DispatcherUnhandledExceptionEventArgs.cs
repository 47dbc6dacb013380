/*
 * Carries an exception and a handled flag for a dispatcher's unhandled-exception event. Initialize
 * sets both, and handlers can then only raise Handled to true.
 */
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Versioning;

namespace DORLAVIO.Threading
{
    public sealed class DispatcherUnhandledExceptionEventArgs : DispatcherEventArgs
    {
        private Exception _exception;
        private bool _handled;

        internal DispatcherUnhandledExceptionEventArgs(Dispatcher dispatcher) : base(dispatcher)
        {
        }

        public Exception Exception
        {
            get
            {
                return _exception;
            }
        }

        public bool Handled
        {
            get
            {
                return _handled;
            }
            set
            {
                // Assigning false is ignored, so once one handler marks the exception handled, a
                // later one cannot undo it.
                if (value == true)
                    _handled = value;
            }
        }

        internal void Initialize(Exception exception, bool handled)
        {
            _exception = exception;
            _handled = handled;
        }
    }
}
