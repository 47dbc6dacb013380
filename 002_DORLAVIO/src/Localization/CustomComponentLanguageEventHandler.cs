namespace DORLAVIO.Localization
{
    /// <summary>
    /// Represents the method that handles the event raised when
    /// a custom component has to be localized.
    /// </summary>
    public delegate void CustomComponentLanguageEventHandler(CustomComponentLanguageEventArgs e);

}
