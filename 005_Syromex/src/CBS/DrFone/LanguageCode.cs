/*
 * Language codes that OptionForm gets from CustomizeClient.StringToLanguageCode and passes to
 * CustomizeClient.Init.
 */
using System.Reflection;

namespace Syromex.CBS.DrFone
{
    [Obfuscation]
    public enum LanguageCode
    {
        ENG,
        CHS,
        CHT,
        ZHH,
        FRA,
        ESP,
        ESM,
        DEU,
        JPN,
        PTG,
        RUS,
        ITA,
        PLK,
        ARA,
        HEB,
        KOR,
        NLD,
        ESN
    }
}
