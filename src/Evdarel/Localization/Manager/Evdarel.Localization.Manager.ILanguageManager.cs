/*
 * ILanguageManager is the contract for a localization service. It exposes the current
 * SystemLanguage and can switch it. It resolves text from a key or from a language-and-key Pair,
 * and filters keys by Regex into sequences or sub-maps. Handlers can subscribe to and unsubscribe
 * from LanguageChangeArgs events.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Evdarel.Localization.Maps;
using Evdarel.Utilities;
using UnityEngine;

namespace Evdarel.Localization.Manager
{
    public interface ILanguageManager
    {
        SystemLanguage CurrentLanguage { get; }

        void ChangeLanguage(SystemLanguage language);
        string Get(Pair<SystemLanguage, string> localization);
        string Get(string localization);
        /// <summary>
        /// FilterKeys and MakeSubMapping each also have an overload that takes an explicit
        /// SystemLanguage before the Regex.
        /// </summary>
        IEnumerable<string> FilterKeys(Regex re);
        IEnumerable<string> FilterKeys(SystemLanguage language, Regex re);
        LanguageMap MakeSubMapping(Regex re);
        LanguageMap MakeSubMapping(SystemLanguage language, Regex re);
        void RegisterLocalizer(EventHandler<LanguageChangeArgs> handler);
        void UnregisterLocalizer(EventHandler<LanguageChangeArgs> handler);
    }
}
