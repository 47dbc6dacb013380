/*
 * Carries the LanguageItem chosen in a language change. The item is set once in the constructor
 * and exposed read-only through Language.
 */
namespace DORLAVIO.Localization
{
    using System;

    public class LanguageChangeEventArgs : EventArgs
    {
        // Fields
        private LanguageItem NewLangItem;

        // Methods
        public LanguageChangeEventArgs(LanguageItem newLangItem)
        {
            NewLangItem = newLangItem;
        }


        // Properties
        public LanguageItem Language
        {
            get
            {
                return NewLangItem;
            }
        }
    }

}
