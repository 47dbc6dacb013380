using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The part of the Internet Explorer control's event interface (DWebBrowserEvents2) that
    /// WebBrowserEx listens to on top of the events Windows Forms already forwards. It is a
    /// dispatch interface: the control calls each member through IDispatch by its DISPID, so only
    /// these members need to be listed.
    /// </summary>
    [ComImport]
    [Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface DWebBrowserEvents2Ex
    {
        [DispId(273)]
        void NewWindow3([In, Out, MarshalAs(UnmanagedType.IDispatch)] ref object pDisp, [In, Out] ref bool cancel,
            [In] ref object flags, [In] ref object URLContext, [In] ref object URL);

        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object URL,
            [In] ref object frame, [In] ref object statusCode, [In, Out] ref bool cancel);

        [DispId(106)]
        void DownloadBegin();

        [DispId(104)]
        void DownloadComplete();

        [DispId(258)]
        void OnFullScreen([In] bool fullScreen);

        [DispId(262)]
        void WindowSetResizable([In] bool resizable);

        [DispId(264)]
        void WindowSetLeft([In] int left);

        [DispId(265)]
        void WindowSetTop([In] int top);

        [DispId(266)]
        void WindowSetWidth([In] int width);

        [DispId(267)]
        void WindowSetHeight([In] int height);

        [DispId(253)]
        void OnQuit();

        [DispId(255)]
        void OnToolBar([In] bool toolBar);

        [DispId(256)]
        void OnMenuBar([In] bool menuBar);

        [DispId(260)]
        void OnTheaterMode([In] bool theaterMode);

        [DispId(254)]
        void OnVisible([In] bool visible);

        [DispId(263)]
        void WindowClosing([In] bool isChildWindow, [In, Out] ref bool cancel);

        [DispId(268)]
        void ClientToHostWindow([In, Out] ref int cx, [In, Out] ref int cy);
    }
}
