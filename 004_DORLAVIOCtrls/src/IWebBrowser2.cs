using System.Runtime.InteropServices;

namespace DORLAVIO.Ctrls
{
    /// <summary>
    /// The Internet Explorer control's automation interface, reached through
    /// WebBrowser.ActiveXInstance. Declared as a dispatch interface, so each member is called
    /// through IDispatch by its DISPID and only the members WebBrowserEx uses are listed.
    /// </summary>
    [ComImport]
    [Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2
    {
        [DispId(552)]
        bool RegisterAsBrowser { get; set; }
    }
}
