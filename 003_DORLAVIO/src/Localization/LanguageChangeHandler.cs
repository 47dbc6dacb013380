/*
 * Declares a callback that receives LanguageChangeEventArgs carrying the newly chosen language.
 */
namespace DORLAVIO.Localization
{
    public delegate void LanguageChangeHandler(LanguageChangeEventArgs e);
}
