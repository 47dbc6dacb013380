/*
 * Declares the callback type that receives a CustomComponentLanguageEventArgs.
 */
namespace DORLAVIO.Localization
{
    public delegate void CustomComponentLanguageEventHandler(CustomComponentLanguageEventArgs e);
}
