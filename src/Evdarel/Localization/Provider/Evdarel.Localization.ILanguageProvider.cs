/*
 * ILanguageProvider supplies all languages in one LocalizationMap.
 */
using Evdarel.Localization.Maps;

namespace Evdarel.Localization.Provider
{
    public interface ILanguageProvider
    {
        LocalizationMap GetLanguages();
    }
}
