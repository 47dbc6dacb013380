/*
 * Holds LanguageItem objects and finds one by LangID, Id or Name with a linear scan. Each search
 * returns the index of the first match, or -1 when nothing matches. LangID is compared exactly,
 * while Id and Name are compared ignoring case.
 */
namespace DORLAVIO.Localization
{
    using System.Collections.Generic;

    public class LanguageList : List<LanguageItem>
    {
        /// <summary>
        /// When several items share an id, the earliest one's index is returned.
        /// </summary>
        public int IndexOfLangId(int id)
        {
            int index = 0;
            while (index < base.Count)
            {
                LanguageItem lang = base[index];
                if (lang.LangID == id)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        public int IndexOfId(string id)
        {
            int index = 0;
            while (index < base.Count)
            {
                LanguageItem lang = base[index];
                // string.Compare treats two nulls as equal, so a null search id matches an item
                // whose Id was never read.
                if (string.Compare(lang.Id, id,true) == 0)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }
        public int IndexOfName(string name)
        {
            int index = 0;
            while (index < base.Count)
            {
                LanguageItem lang = base[index];
                if (string.Compare(lang.Name, name, true) == 0)
                {
                    return index;
                }
                index++;
            }
            return -1;
        }

    }
}
