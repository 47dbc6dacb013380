using System;

namespace DORLAVIO.Threading
{
    /// <summary>
    /// Base class of the event data that a <see cref="Dispatcher"/> raises.
    /// </summary>
    public class DispatcherEventArgs : EventArgs
    {
        private Dispatcher _dispatcher;

        internal DispatcherEventArgs(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>The dispatcher that raised the event.</summary>
        public Dispatcher Dispatcher
        {
            get
            {
                return _dispatcher;
            }
        }
    }
}
