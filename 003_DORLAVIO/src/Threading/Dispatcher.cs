using System;
using System.Threading;
using System.Windows.Forms;

namespace DORLAVIO.Threading
{
    /// <summary>
    /// Runs calls on the thread that owns it: the thread that first read
    /// <see cref="CurrentDispatcher"/>. Calls from other threads are posted to that thread's
    /// WinForms message queue, so they run when the owner pumps messages (Application.Run or
    /// DoEvents), in the order they were posted.
    /// </summary>
    public sealed class Dispatcher
    {
        [ThreadStatic]
        private static Dispatcher _current;

        private readonly Thread _thread;
        private readonly Control _marshalingControl;

        /// <summary>
        /// Above zero while the dispatcher's processing is disabled; read by
        /// DispatcherSynchronizationContext.Wait.
        /// </summary>
        internal int _disableProcessingCount;

        private Dispatcher()
        {
            _thread = Thread.CurrentThread;
            // A hidden window whose handle is made here, on the owner thread: what is posted to it
            // is taken from this thread's message queue.
            _marshalingControl = new Control();
            _marshalingControl.Visible = false;
            IntPtr handle = _marshalingControl.Handle;
        }

        /// <summary>The dispatcher of the calling thread, made on first use.</summary>
        public static Dispatcher CurrentDispatcher
        {
            get
            {
                if (_current == null)
                {
                    _current = new Dispatcher();
                }
                return _current;
            }
        }

        /// <summary>True on the thread that owns the dispatcher.</summary>
        public bool CheckAccess()
        {
            return Thread.CurrentThread == _thread;
        }

        public object Invoke(DispatcherPriority priority, Delegate method, object arg)
        {
            return Invoke(null, priority, method, new object[] { arg });
        }

        public DispatcherOperation BeginInvoke(DispatcherPriority priority, Delegate method, object arg)
        {
            return BeginInvoke(null, priority, method, new object[] { arg });
        }

        /// <summary>
        /// Runs the call on the owner thread and returns its result; from another thread it blocks
        /// until the owner has run it. The sender is the object the call is made for (a GControl);
        /// it takes no part in the call.
        /// </summary>
        public object Invoke(object sender, DispatcherPriority priority, Delegate method, params object[] args)
        {
            return _marshalingControl.Invoke(method, args);
        }

        /// <summary>
        /// Queues the call for the owner thread and returns at once, also on the owner thread.
        /// </summary>
        public DispatcherOperation BeginInvoke(object sender, DispatcherPriority priority, Delegate method, params object[] args)
        {
            return new DispatcherOperation(_marshalingControl, _marshalingControl.BeginInvoke(method, args));
        }
    }
}
