/*
 * Lets a form or frame receive language-change notices and per-component translation requests.
 */
namespace DORLAVIO.Localization
{
    using System;
    public interface ILocalizationContainer
    {
        void OnLanguageChanged(EventArgs args);
        void OnCustomComponentLanguage(CustomComponentLanguageEventArgs e);
    }

}
