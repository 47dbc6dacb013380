namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The browser is about to open a new window; a handler may cancel it or give the window.
    /// </summary>
    public delegate void WebBrowserNewWindow2EventHandler(object sender, WebBrowserNewWindow2EventArgs e);

    /// <summary>
    /// The browser is about to start a download; a handler may cancel it.
    /// </summary>
    public delegate void WebBrowserNewDownloadEventHandler(object sender, WebBrowserNewDownloadEventArgs e);

    /// <summary>
    /// The page set a number on its window (left, top, width or height).
    /// </summary>
    public delegate void WebBrowserIntValueEventHandler(object sender, WebBrowserIntValueEventArgs e);

    /// <summary>
    /// The page set a flag on its window (resizable, visible).
    /// </summary>
    public delegate void WebBrowserBoolValueEventHandler(object sender, WebBrowserBoolValueEventArgs e);

    /// <summary>
    /// The page asks for a client size; a handler may change the width and height.
    /// </summary>
    public delegate void WebBrowserClientToHostWindowEventHandler(object sender, WebBrowserClientToHostWindowEventArgs e);

    /// <summary>
    /// A navigation failed; a handler may cancel the browser's error page.
    /// </summary>
    public delegate void WebBrowserNavigateErrorEventHandler(object sender, WebBrowserNavigateErrorEventArgs e);
}
