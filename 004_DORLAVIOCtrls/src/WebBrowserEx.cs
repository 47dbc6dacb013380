using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Diagnostics.CodeAnalysis;
using System.Security.Permissions;
using DORLAVIO.Localization;
using System.ComponentModel;
    
namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Represents the Web browser to show web pages, documents, and files.
    /// </summary>
    /// <remarks>
    /// Represents the Web browser to show web pages, documents, and files.
    /// This control use IE.
    /// </remarks>
    [DesignerCategory("Code")]
    public class WebBrowserEx : WebBrowser
    {
        #region Consts
        /// <summary>
        /// Each key is a distinct object instance, so handlers stored in the base Events list under
        /// one key never mix with those of another event or of the base WebBrowser events.
        /// </summary>
        private static readonly object EventNewWindow2 = new object();
        private static readonly object EventNewDownload = new object();
        private static readonly object EventWindowSetLeft = new object();
        private static readonly object EventWindowSetTop = new object();
        private static readonly object EventWindowSetWidth = new object();
        private static readonly object EventWindowSetHeight = new object();
        private static readonly object EventWindowClosing = new object();
        private static readonly object EventClientToHostWindow = new object();
        private static readonly object EventWindowSetResizable = new object();
        private static readonly object EventWindowSetVisible = new object();
        private static readonly object EventNavigateError = new object();
        private static readonly object EventQuit = new object();
        #endregion

        #region Fields and interface implementations
        /// <summary>
        /// Held in a field so the sink object stays referenced for as long as the connection point
        /// is advised to it.
        /// </summary>
        private WebBrowserExtendedEvents events;
        /// <summary>
        /// Non-null only between CreateSink and DetachSink; DetachSink uses it to unadvise the
        /// extra event sink.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie1;

        /// <summary>
        /// Receives the extended browser events from the ActiveX control and forwards each to the
        /// owning control; the empty members exist only to satisfy the interface.
        /// </summary>
        public class WebBrowserExtendedEvents : DWebBrowserEvents2Ex
        {
            private WebBrowserEx owner;

            public WebBrowserExtendedEvents(WebBrowserEx owner)
            {
                this.owner = owner;
            }

            public void NewWindow3(ref object pDisp, ref bool cancel, ref object flags, ref object URLContext, ref object URL)
            {
                // The casts assume the control passes a string URL and context and an int flag
                // value; a null URL is mapped to an empty string by InvokeNewWindow2.
                owner.InvokeNewWindow2((string)URL, (string)URLContext, (int)flags, out cancel, out pDisp);
            }

            public void NavigateError(object pDisp, ref object URL, ref object frame, ref object statusCode, ref bool cancel)
            {
                // A null URL becomes an empty string before the Uri is built.
                string url = (URL == null) ? "" : (string)URL;
                // A null frame becomes String.Empty and a null status code becomes 0, so handlers
                // always get non-null values.
                WebBrowserNavigateErrorEventArgs e = new WebBrowserNavigateErrorEventArgs(new Uri(url), (frame == null) ? String.Empty : (string)frame, (statusCode != null) ? (int)statusCode : 0);
                owner.OnNavigateError(e);
                // Only the handler's Cancel decision goes back to the control; the event args are
                // discarded afterwards.
                cancel = e.Cancel;
            }

            public void DownloadBegin()
            {
            }

            public void DownloadComplete()
            {
            }

            public void OnFullScreen(bool fullScreen)
            {
            }

            public void WindowSetResizable(bool resizable)
            {
                owner.InvokeWindowSetResizable(resizable);
            }

            public void WindowSetLeft(int left)
            {
                owner.InvokeWindowSetLeft(left);
            }

            public void WindowSetTop(int top)
            {
                owner.InvokeWindowSetTop(top);
            }

            public void WindowSetWidth(int width)
            {
                owner.InvokeWindowSetWidth(width);
            }

            public void WindowSetHeight(int height)
            {
                owner.InvokeWindowSetHeight(height);
            }

            public void OnQuit()
            {
                owner.OnQuit(EventArgs.Empty);
            }

            public void OnToolBar(bool toolBar)
            {
            }

            public void OnMenuBar(bool menuBar)
            {
            }

            public void OnTheaterMode(bool theaterMode)
            {
            }

            public void OnVisible(bool visible)
            {
                owner.InvokeWindowSetVisible(visible);
            }

            public void WindowClosing(bool isChildWindow, ref bool cancel)
            {
                // The child-window flag is not passed on, so handlers cannot tell a child window
                // from a top-level one.
                owner.InvokeWindowClosing(ref cancel);
            }

            public void ClientToHostWindow(ref int cx, ref int cy)
            {
                // Handlers may change the size; the adjusted width and height go back to the
                // control through the ref parameters.
                owner.InvokeClientToHostWindow(ref cx, ref cy);
            }
        }

        /// <summary>
        /// Site that also answers service queries, so the control can ask the host for a download
        /// manager.
        /// </summary>
        protected class WebBrowserSiteEx : WebBrowserSite, ICOMServiceProvider
        {
            private WebBrowserEx owner;

            public WebBrowserSiteEx(WebBrowserEx owner) :
                base(owner)
            {
                this.owner = owner;
            }

            [PreserveSig]
            public int QueryService(
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid guidService,
                [In, MarshalAs(UnmanagedType.LPStruct)] Guid riid,
                out IntPtr ppvObject)
            {
                // Only the download manager service is provided; a new DownloadManager is created
                // for every query.
                if (guidService == typeof(IDownloadManager).GUID)
                {
                    DownloadManager mgr = new DownloadManager(owner);
                    ppvObject = Marshal.GetComInterfaceForObject(mgr, typeof(IDownloadManager));

                    return 0;
                }

                ppvObject = IntPtr.Zero;
                // Any other service is refused with E_NOINTERFACE and a null pointer, leaving the
                // browser to its default behaviour.
                return unchecked((int)0x80004002);
            }
        }

        /// <summary>
        /// Turns each download request from the browser into a NewDownload event on the owning
        /// control.
        /// </summary>
        public class DownloadManager : IDownloadManager
        {
            private WebBrowserEx owner;

            public DownloadManager(WebBrowserEx owner)
            {
                this.owner = owner;
            }

            [SuppressMessage("Microsoft.Portability", "CA1900:ValueTypeFieldsShouldBePortable")]
            public int Download(IMoniker pmk, IBindCtx pbc, int dwBindVerb, int grfBINDF,
                IntPtr pBindInfo, string pszHeaders, string pszRedir, int uiCP)
            {
                string url;
                // The moniker's display name is the URL passed on to the event.
                pmk.GetDisplayName(pbc, null, out url);

                bool cancel = false;

                owner.InvokeNewDownload(url, out cancel);

                // When no handler cancels, E_NOTIMPL is returned, which leaves the download to the
                // browser's default handling; S_OK, returned when cancelled, tells the browser the
                // download was taken care of.
                if (cancel == false)
                {
                    return unchecked((int)0x80004001);
                }

                return 0;
            }
        }
        #endregion

        #region Custom properties
        /// <summary>
        /// Gets or sets a value indicating whether the WebBrowserEx
        /// control is treated as a top-level browser window.
        /// </summary>
        /// <returns><c>true</c> if the WebBrowser control is a top-
        /// level browser window; otherwise, <c>false</c>.</returns>
        [DefaultValue(false)]
        public bool RegisterAsBrowser
        {
            get
            {
                // ActiveXInstance is only available after the underlying control is created;
                // before that the cast gives null and the property access fails.
                IWebBrowser2 nativeBrowser = (IWebBrowser2)base.ActiveXInstance;

                return nativeBrowser.RegisterAsBrowser;
            }
            set
            {
                IWebBrowser2 nativeBrowser = (IWebBrowser2)base.ActiveXInstance;
                nativeBrowser.RegisterAsBrowser = value;
            }
        }
        #endregion

        #region Components events
        /// <summary>
        /// Occurs when a new window is to be created.
        /// </summary>
        [Category("Action")]
        public event WebBrowserNewWindow2EventHandler NewWindow2
        {
            add
            {
                base.Events.AddHandler(EventNewWindow2, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventNewWindow2, value);
            }
        }

        /// <summary>
        /// Occurs when a new download is to being.
        /// </summary>
        [Category("Action")]
        public event WebBrowserNewDownloadEventHandler NewDownload
        {
            add
            {
                base.Events.AddHandler(EventNewDownload, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventNewDownload, value);
            }
        }
        #endregion

        #region Container events
        /// <summary>
        /// Occurs when the screen coordinates of the object's upper-left corner have changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetLeft
        {
            add
            {
                base.Events.AddHandler(EventWindowSetLeft, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowSetLeft, value);
            }
        }

        /// <summary>
        /// Occurs when the screen coordinates of the object's upper-left corner have changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetTop
        {
            add
            {
                base.Events.AddHandler(EventWindowSetTop, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowSetTop, value);
            }
        }

        /// <summary>
        /// Occurs when the width of the object has changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetWidth
        {
            add
            {
                base.Events.AddHandler(EventWindowSetWidth, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowSetWidth, value);
            }
        }

        /// <summary>
        /// Occurs when the height of the object has changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserIntValueEventHandler WindowSetHeight
        {
            add
            {
                base.Events.AddHandler(EventWindowSetHeight, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowSetHeight, value);
            }
        }

        /// <summary>
        /// Occurs when the specified object will be hidden or closed.
        /// </summary>
        [Category("Behavior")]
        public event CancelEventHandler WindowClosing
        {
            add
            {
                base.Events.AddHandler(EventWindowClosing, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowClosing, value);
            }
        }

        /// <summary>
        /// Occurs when the size of the client area of the specified object has changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserClientToHostWindowEventHandler ClientToHostWindow
        {
            add
            {
                base.Events.AddHandler(EventClientToHostWindow, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventClientToHostWindow, value);
            }
        }

        /// <summary>
        /// Occurs when the value of the object's resizable property has changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserBoolValueEventHandler WindowSetResizable
        {
            add
            {
                base.Events.AddHandler(EventWindowSetResizable, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowSetResizable, value);
            }
        }

        /// <summary>
        /// Occurs when the value of the object's visible property has changed.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserBoolValueEventHandler WindowSetVisible
        {
            add
            {
                base.Events.AddHandler(EventWindowSetVisible, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventWindowSetVisible, value);
            }
        }

        /// <summary>
        /// Occurs when navigation fails, presumably preventing a DocumentComplete event from firing.
        /// </summary>
        [Category("Behavior")]
        public event WebBrowserNavigateErrorEventHandler NavigateError
        {
            add
            {
                base.Events.AddHandler(EventNavigateError, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventNavigateError, value);
            }
        }

        /// <summary>
        /// Occurs when the container should exit.
        /// </summary>
        [Category("Behavior")]
        public event EventHandler Quit
        {
            add
            {
                base.Events.AddHandler(EventQuit, value);
            }
            remove
            {
                base.Events.RemoveHandler(EventQuit, value);
            }
        }
        #endregion

        #region Overrides
        protected override void CreateSink()
        {
            // The base sink must be attached first so the standard WebBrowser events keep working
            // alongside the extended ones.
            base.CreateSink();

            //add our own events
            this.events = new WebBrowserExtendedEvents(this);
            // Connects the extended sink to the control's event source; the cookie is kept so
            // DetachSink can disconnect it.
            cookie1 = new AxHost.ConnectionPointCookie(base.ActiveXInstance, this.events, typeof(DWebBrowserEvents2Ex));
        }

        protected override void DetachSink()
        {
            // Null when CreateSink never ran or the sink was already detached, so repeated
            // detaches are harmless.
            if (cookie1 != null)
            {
                cookie1.Disconnect();
                // Cleared so a later DetachSink does not disconnect twice.
                cookie1 = null;
            }

            // The extended sink is removed before the base sink is detached, the reverse of the
            // order in CreateSink.
            base.DetachSink();
        }

        protected override void WndProc(ref Message m)
        {
            // The base class handles the message first; the check below only raises an extra
            // notification.
            base.WndProc(ref m);

            // 0x210 is WM_PARENTNOTIFY; a low word of 2 in WParam is WM_DESTROY, sent when a child
            // window is being destroyed.
            if (m.Msg == 0x210)
            {
                int action = (((int)m.WParam) & 0xffff);

                if (action == 2)
                {
                    // Cancel is ignored here because the window is already being destroyed;
                    // handlers are only told about it.
                    bool cancel = false;
                    InvokeWindowClosing(ref cancel);
                }
            }
        }

        protected override WebBrowserSiteBase CreateWebBrowserSiteBase()
        {
            // Swaps in the extended site so the download manager service can be offered.
            return new WebBrowserSiteEx(this);
        }
        #endregion

        private void InvokeNewWindow2(string url, string urlContext, int flags, out bool cancel, out object pDisp)
        {
            // A null URL becomes an empty string before the Uri is built.
            string _url = (url == null) ? "" : url;

            // Cancel starts as false; handlers may set it and may supply the object for the new
            // window in Instance.
            WebBrowserNewWindow2EventArgs e = new WebBrowserNewWindow2EventArgs(new Uri(_url), urlContext, flags, false);
            this.OnNewWindow2(e);

            cancel = e.Cancel;
            // When no handler sets Instance, a null pDisp goes back to the control.
            pDisp = e.Instance;
        }

        /// <summary>
        /// Called when a new window is to be created.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserNewWindow2EventArgs"/> that contains the event data.</param>
        protected virtual void OnNewWindow2(WebBrowserNewWindow2EventArgs e)
        {
            var handler = (WebBrowserNewWindow2EventHandler)Events[EventNewWindow2];

            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when navigation fails.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserNavigateErrorEventArgs"/> that contains the event data.</param>
        protected virtual void OnNavigateError(WebBrowserNavigateErrorEventArgs e)
        {
            var handler = (WebBrowserNavigateErrorEventHandler)Events[EventNavigateError];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void InvokeNewDownload(string url, out bool cancel)
        {
            // The raw string falls back to empty on null, so UrlString is never null.
            string _url = (url == null) ? "" : url;
            Uri uri;
            // The parse result is ignored; for a relative or invalid URL the Uri stays null, and
            // handlers should check Url before using it.
            Uri.TryCreate(url, UriKind.Absolute, out uri);
            WebBrowserNewDownloadEventArgs e = new WebBrowserNewDownloadEventArgs(uri, _url, false);
            this.OnNewDownload(e);

            // FileName is not read back, so only Cancel reaches the download manager.
            cancel = e.Cancel;
        }

        /// <summary>
        /// Called when a new download is to being.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserNewDownloadEventArgs"/> that contains the event data.</param>
        protected virtual void OnNewDownload(WebBrowserNewDownloadEventArgs e)
        {
            var handler = (WebBrowserNewDownloadEventHandler)Events[EventNewDownload];

            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void InvokeWindowClosing(ref bool cancel)
        {
            // The incoming cancel value becomes the starting Cancel state, so handlers see what
            // the control proposed.
            var e = new CancelEventArgs(cancel);
            OnWindowClosing(e);
            cancel = e.Cancel;
        }

        /// <summary>
        /// Called when the specified object will be hidden or closed.
        /// </summary>
        /// <param name="e">A <see cref="CancelEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowClosing(CancelEventArgs e)
        {
            var handler = (CancelEventHandler)Events[EventWindowClosing];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void InvokeClientToHostWindow(ref int cx, ref int cy)
        {
            // Handlers may write new Width and Height values, and those are copied back to the
            // caller.
            var e = new WebBrowserClientToHostWindowEventArgs(cx, cy);
            OnClientToHostWindow(e);
            cx = e.Width;
            cy = e.Height;
        }

        /// <summary>
        /// Notification only; the value cannot be changed by handlers.
        /// </summary>
        private void InvokeWindowSetLeft(int value)
        {
            var e = new WebBrowserIntValueEventArgs(value);
            OnWindowSetLeft(e);
        }

        private void InvokeWindowSetTop(int value)
        {
            var e = new WebBrowserIntValueEventArgs(value);
            OnWindowSetTop(e);
        }

        private void InvokeWindowSetWidth(int value)
        {
            var e = new WebBrowserIntValueEventArgs(value);
            OnWindowSetWidth(e);
        }

        private void InvokeWindowSetHeight(int value)
        {
            var e = new WebBrowserIntValueEventArgs(value);
            OnWindowSetHeight(e);
        }

        private void InvokeWindowSetResizable(bool value)
        {
            var e = new WebBrowserBoolValueEventArgs(value);
            OnWindowSetResizable(e);
        }

        private void InvokeWindowSetVisible(bool value)
        {
            var e = new WebBrowserBoolValueEventArgs(value);
            OnWindowSetVisible(e);
        }

        /// <summary>
        /// Called when the screen coordinates of the object's upper-left corner have changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserIntValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowSetLeft(WebBrowserIntValueEventArgs e)
        {
            var handler = (WebBrowserIntValueEventHandler)Events[EventWindowSetLeft];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the screen coordinates of the object's upper-left corner have changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserIntValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowSetTop(WebBrowserIntValueEventArgs e)
        {
            var handler = (WebBrowserIntValueEventHandler)Events[EventWindowSetTop];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the width of the object has changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserIntValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowSetWidth(WebBrowserIntValueEventArgs e)
        {
            var handler = (WebBrowserIntValueEventHandler)Events[EventWindowSetWidth];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the height of the object has changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserIntValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowSetHeight(WebBrowserIntValueEventArgs e)
        {
            var handler = (WebBrowserIntValueEventHandler)Events[EventWindowSetHeight];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the size of the client area of the specified object has changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserClientToHostWindowEventArgs"/> that contains the event data.</param>
        protected virtual void OnClientToHostWindow(WebBrowserClientToHostWindowEventArgs e)
        {
            var handler = (WebBrowserClientToHostWindowEventHandler)Events[EventClientToHostWindow];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the value of the object's resizable property has changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserBoolValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowSetResizable(WebBrowserBoolValueEventArgs e)
        {
            var handler = (WebBrowserBoolValueEventHandler)Events[EventWindowSetResizable];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the value of the object's visible property has changed.
        /// </summary>
        /// <param name="e">A <see cref="WebBrowserBoolValueEventArgs"/> that contains the event data.</param>
        protected virtual void OnWindowSetVisible(WebBrowserBoolValueEventArgs e)
        {
            var handler = (WebBrowserBoolValueEventHandler)Events[EventWindowSetVisible];
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Called when the container should exit.
        /// </summary>
        /// <param name="e">An <see cref="EventArgs"/> that contains the event data.</param>
        protected virtual void OnQuit(EventArgs e)
        {
            var handler = (EventHandler)Events[EventQuit];
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}
