using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;


namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// Provides data for the IntValue event.
    /// </summary>
    public class WebBrowserIntValueEventArgs : EventArgs
    {
        /// <summary>
        /// Immutable after construction.
        /// </summary>
        private int value;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserIntValueEventArgs"/>
        /// class using the specified int value.
        /// </summary>
        /// <param name="value">The int value that caused the event.</param>
        public WebBrowserIntValueEventArgs(int value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the value associated with the event.
        /// </summary>
        public int Value
        {
            get
            {
                return value;
            }
        }
    }

    /// <summary>
    /// Provides data for the NavigateError event.
    /// </summary>
    public class WebBrowserNavigateErrorEventArgs : WebBrowserNavigatingEventArgs
    {
        /// <summary>
        /// Zero when the control passed no status code.
        /// </summary>
        private int statusCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserNavigateErrorEventArgs"/> class using the specified status code.
        /// </summary>
        /// <param name="url">The URL of the requested document.</param>
        /// <param name="targetFrame">The target frame into which the new document is placed.</param>
        /// <param name="statusCode">The error status code, such as one defined for Hypertext Transfer Protocol (HTTP).</param>
        public WebBrowserNavigateErrorEventArgs(Uri url, string targetFrame, int statusCode)
            : base(url, targetFrame)
        {
            this.statusCode = statusCode;
        }

        /// <summary>
        /// Gets the error status code, such as one defined for Hypertext Transfer Protocol (HTTP).
        /// </summary>
        public int StatusCode
        {
            get
            {
                return statusCode;
            }
        }
    }

    /// <summary>
    /// Provides data for the BoolValue event.
    /// </summary>
    public class WebBrowserBoolValueEventArgs : EventArgs
    {
        private bool value;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserBoolValueEventArgs"/> class using the specified boolean value.
        /// </summary>
        /// <param name="value">The boolean value that caused the event.</param>
        public WebBrowserBoolValueEventArgs(bool value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the value associated with the event.
        /// </summary>
        public bool Value
        {
            get
            {
                return value;
            }
        }
    }

    /// <summary>
    /// Provides data for the ClientToHostWindow event.
    /// </summary>
    public class WebBrowserClientToHostWindowEventArgs : EventArgs
    {
        /// <summary>
        /// Size is a struct, so the Width and Height setters change this field in place.
        /// </summary>
        private Size size;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserClientToHostWindowEventArgs"/> class using the specified width and hight values.
        /// </summary>
        /// <param name="width">A value indicating the window width in pixels.</param>
        /// <param name="height">A value indicating the window heght in pixels.</param>
        public WebBrowserClientToHostWindowEventArgs(int width, int height)
        {
            size.Width = width;
            size.Height = height;
        }

        /// <summary>
        /// Gets or sets a value indicating the window width in pixels.
        /// </summary>
        public int Width
        {
            get
            {
                return size.Width;
            }
            set
            {
                size.Width = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating the window heght in pixels.
        /// </summary>
        public int Height
        {
            get
            {
                return size.Height;
            }
            set
            {
                size.Height = value;
            }
        }

        /// <summary>
        /// Gets a value indicating the window size.
        /// </summary>
        public Size Size
        {
            // Returns a copy of the struct; changing it does not change this event's width or
            // height.
            get
            {
                return size;
            }
        }
    }

    /// <summary>
    /// Provides data for the NewWindow2 event.
    /// </summary>
    public class WebBrowserNewWindow2EventArgs : CancelEventArgs
    {
        private Uri url;
        private string urlContext;
        private int flags;
        /// <summary>
        /// Set only through the setter; it stays null unless a handler assigns it.
        /// </summary>
        private object instance;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserNewWindow2EventArgs"/> class using the specified NavigateUrl, URL context, flags value, and Cancel property.
        /// </summary>
        /// <param name="url">The URL of the requested document.</param>
        /// <param name="urlContext">The URL of the resource that requested the new window. Can be null if no URL is available.</param>
        /// <param name="flags">
        /// <para>One or more of the following values:</para>
        /// <para>0x0001 (1) - Top-level window</para>
        /// <para>0x0002 (2) - Modal window</para>
        /// <para>0x0004 (4) - Force new window</para>
        /// <para>0x0008 (8) - URL in new window</para>
        /// <para>0x0010 (16) - URL entered by user</para>
        /// <para>0x0020 (32) - Called by script</para>
        /// <para>0x0040 (64) - Name specified in window.open</para>
        /// <para>0x0100 (256) - No history</para>
        /// <para>0x0200 (512) - Feature specified in window.open</para>
        /// </param>
        /// <param name="cancel"><c>true</c> if the Cancel property should be set.</param>
        public WebBrowserNewWindow2EventArgs(Uri url, string urlContext, int flags, bool cancel)
            : base(cancel)
        {
            this.url = url;
            this.urlContext = urlContext;
            this.flags = flags;
        }

        /// <summary>
        /// Specifies the URL for the new window.
        /// </summary>
        public Uri Url
        {
            get
            {
                return url;
            }
        }

        /// <summary>
        /// The URL of the resource that requested the new window. Can be <c>null</c> if no URL is available.
        /// </summary>
        public string UrlContext
        {
            get
            {
                return urlContext;
            }
        }

        /// <summary>
        /// A bitwise variable that specifies window creation options.
        /// </summary>
        /// <value>
        /// <para>One or more of the following values:</para>
        /// <para>0x0001 (1) - Top-level window</para>
        /// <para>0x0002 (2) - Modal window</para>
        /// <para>0x0004 (4) - Force new window</para>
        /// <para>0x0008 (8) - URL in new window</para>
        /// <para>0x0010 (16) - URL entered by user</para>
        /// <para>0x0020 (32) - Called by script</para>
        /// <para>0x0040 (64) - Name specified in window.open</para>
        /// <para>0x0100 (256) - No history</para>
        /// <para>0x0200 (512) - Feature specified in window.open</para>
        /// </value>
        public int Flags
        {
            get
            {
                return flags;
            }
        }

        /// <summary>
        /// The object a handler assigns here is returned to the browser as the window for the new
        /// navigation.
        /// </summary>
        public object Instance
        {
            get
            {
                return instance;
            }
            set
            {
                instance = value;
            }
        }
    }

    /// <summary>
    /// Provides data for the NewDownload event.
    /// </summary>
    public class WebBrowserNewDownloadEventArgs : CancelEventArgs
    {
        private Uri url;
        private string urlString;
        private string fileName;
        /// <summary>
        /// False for instances made with the three-argument constructor.
        /// </summary>
        private bool noReferer;

        /// <summary>
        /// Initializes a new instance of the <see cref="WebBrowserNewDownloadEventArgs"/> class using the specified url, url string, and Cancel property.
        /// </summary>
        /// <param name="url">The URL of the requested download.</param>
        /// <param name="urlString">The URL of the requested download as a string.</param>
        /// <param name="cancel"><c>true</c> if the Cancel property should be set.</param>
        public WebBrowserNewDownloadEventArgs(Uri url, string urlString, bool cancel)
            : base(cancel)
        {
            // noReferer is left false by this constructor.
            this.url = url;
            this.urlString = urlString;
        }

        /// <summary>
        /// Same as the three-argument constructor, but NoReferer is also set.
        /// </summary>
        public WebBrowserNewDownloadEventArgs(Uri url, string urlString, bool cancel, bool noReferer)
            : base(cancel)
        {
            this.url = url;
            this.urlString = urlString;
            this.noReferer = noReferer;
        }

        /// <summary>
        /// Specifies the URL of the download.
        /// </summary>
        public Uri Url
        {
            get
            {
                // May be null when the string was not an absolute URL; UrlString always holds the
                // original text.
                return url;
            }
        }

        /// <summary>
        /// The URL of the resource that requested download.
        /// </summary>
        public string UrlString
        {
            get
            {
                return urlString;
            }
        }

        /// <summary>
        /// If true, set the request header to not include a referer header.
        /// </summary>
        /// <value><c>true</c> if the request header not to include a referer header; otherwise, <c>false</c>.</value>
        public bool NoReferer
        {
            get
            {
                return noReferer;
            }
        }

        /// <summary>
        /// Null until a handler assigns it.
        /// </summary>
        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }
    }
}
