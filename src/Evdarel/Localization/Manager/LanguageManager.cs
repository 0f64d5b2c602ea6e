/*
 * Serves localized strings from per-language maps loaded once from a provider. CurrentLanguage
 * starts as the system language. After the save system finishes a non-corrupt load, the stored
 * language option replaces it and goes through ChangeLanguage, which falls back to a mapped
 * language and notifies the registered localizers. Get resolves a key in a language's map, falling
 * back to English and then to "LOC_MISSING". Static KeyFlags collects keys with their default
 * text, and PrintSaveFlags writes them out as CSV.
 */
using System;
using Evdarel.AbstractPlayerPrefs;
using Evdarel.Localization.Maps;
using Evdarel.Localization.Provider;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Events;
using Evdarel.Utilities;
using UnityEngine;
using System.Text.RegularExpressions;
using System.IO;
using System.Collections.Generic;
using System.Linq;

namespace Evdarel.Localization.Manager
{
    public class LanguageManager : ILanguageManager
    {
        private LocalizationMap _localMap;

        /// <summary>
        /// Static, so it is shared by every instance; FlagKey keeps only the first default text
        /// given for each key.
        /// </summary>
        public static Dictionary<string, string> KeyFlags = new Dictionary<string, string>();

        public LanguageManager(ILanguageProvider langProvider)
        {
            CurrentLanguage = Application.systemLanguage;
            _localMap = langProvider.GetLanguages();

            // Requires SingletonSaveSystem to exist when the manager is constructed.
            SingletonSaveSystem.Instance.OnFinishLoad.Subscribe(this.OnSaveGameLoaded);
        }

        public SystemLanguage CurrentLanguage { get; private set; }

        protected event EventHandler<LanguageChangeArgs> OnLanguageChange;

        private void OnSaveGameLoaded(object sender, SaveSystemEventArgs saveSystemEventArgs)
        {
            // A corrupt load keeps the subscription, so the next finished load tries again.
            if (saveSystemEventArgs.State != ResultState.Corrupt)
            {
                SingletonSaveSystem.Instance.OnFinishLoad.Unsubscribe(this.OnSaveGameLoaded);
                // -1 marks "not stored"; the abstract prefs are checked first, then Unity's
                // PlayerPrefs, then the system language.
                int lang = SingletonPlayerPrefs.Instance.GetInt("OptionsCurrentLanguage", -1);
                if (lang == -1)
                {
                    lang = PlayerPrefs.GetInt("OptionsCurrentLanguage", -1);
                    if (lang == -1)
                    {
                        this.CurrentLanguage = Application.systemLanguage;
                    }
                    else
                    {
                        // Any stored integer casts to SystemLanguage; ChangeLanguage then replaces
                        // a language that has no map.
                        this.CurrentLanguage = (SystemLanguage)lang;
                    }
                }
                else
                {
                    this.CurrentLanguage = (SystemLanguage)lang;
                }

                this.ChangeLanguage(this.CurrentLanguage);
            }
        }

        public static void FlagKey(string localization, string defaultValue)
        {

            if (!LanguageManager.KeyFlags.ContainsKey(localization))
            {
                LanguageManager.KeyFlags.Add(localization, defaultValue);
            }

        }

        public static void PrintSaveFlags()
        {
            string saveFlags = string.Empty;
            foreach (KeyValuePair<string, string> flag in LanguageManager.KeyFlags)
            {
                // Each line is the key, a single-space cell and the quoted default, for example:
                // menu.start, ,"Start".
                saveFlags += $"{flag.Key}, ,\"{flag.Value}\"\n";
            }

            // Writes to the parent folder of the data path and overwrites any existing file.
            File.WriteAllText(Application.dataPath + "/../UsedKeys.csv", saveFlags);
        }

        private void Initalize()
        {
            
        }

        public virtual void ChangeLanguage(SystemLanguage language)
        {
            // The substitute is not checked against the map: Chinese or ChineseTraditional become
            // ChineseSimplified, and any other missing language becomes English.
            if (!_localMap.ContainsKey(language))
            {
                if (language == SystemLanguage.Chinese || language == SystemLanguage.ChineseTraditional)
                {
                    language = SystemLanguage.ChineseSimplified;
                }
                else
                {
                    language = SystemLanguage.English;
                }
            }

            this.CurrentLanguage = language;
            // The null check covers the case where no localizer has registered yet.
            if (this.OnLanguageChange != null)
            {
                this.OnLanguageChange(this, new LanguageChangeArgs(language));
            }
        }

        public string Get(Pair<SystemLanguage, string> localization)
        {
            // A language without a map uses the English map; a key missing from the chosen map
            // yields "LOC_MISSING".
            bool success = this._localMap.TryGetValue(localization.First, out var langMap);
            if (!success)
            {
                this._localMap.TryGetValue(SystemLanguage.English, out langMap);
            }

            success = langMap.TryGetValue(localization.Second, out var locString);
            if (!success)
            {
                locString = "LOC_MISSING";
            }

            return locString;
        }

        public string Get(string localization)
        {
            return this.Get(Pair.Create(this.CurrentLanguage, localization));
        }

        public void RegisterLocalizer(EventHandler<LanguageChangeArgs> handler)
        {
            this.OnLanguageChange += handler;
        }

        public void UnregisterLocalizer(EventHandler<LanguageChangeArgs> handler)
        {
            this.OnLanguageChange -= handler;
        }

        public IEnumerable<string> FilterKeys(Regex re)
        {
            return this.FilterKeys(this.CurrentLanguage, re);
        }

        public IEnumerable<string> FilterKeys(SystemLanguage language, Regex re)
        {
            // The language must be present in the map, because the indexer throws otherwise; Where
            // is lazy, so the regex runs only when the result is enumerated.
            return this._localMap[language].Keys.Where(x => re.IsMatch(x));
        }

        public LanguageMap MakeSubMapping(Regex re)
        {
            return this.MakeSubMapping(this.CurrentLanguage, re);
        }

        public LanguageMap MakeSubMapping(SystemLanguage language, Regex re)
        {
            var thing = this.FilterKeys(language, re);
            var langMap = new LanguageMap();
            foreach (var item in thing)
            {
                // Copies the matching entries into a new map, so later changes to the sub-map do
                // not affect the manager's data.
                langMap.Add(item, this._localMap[language][item]);
            }

            return langMap;
        }
    }
}
