namespace DORLAVIO.Localization
{
    /// <summary>
    /// Represents the method that handles the event raised when
    /// the language has been changed.
    /// </summary>
    public delegate void LanguageChangeHandler(LanguageChangeEventArgs e);

}
