/*
 * Drives a language picker that cycles through languages. Start builds a map from English text
 * keys that start with "LANGUAGE_TEXT_" to SystemLanguage values, and finds the index of the
 * current language in the sorted key list. UpdateLanguage then applies that language and shows its
 * display name. PreviousLanguage and NextLanguage move the index with wrap-around, store the
 * chosen language's integer value under "OptionsCurrentLanguage", and apply it.
 */
using Evdarel.Localization.Manager;

namespace Evdarel.Localization
{
    using System.Collections.Generic;
    using System.Linq;
    using Evdarel.AbstractPlayerPrefs;
    using Evdarel.Localization.Maps;

    using UnityEngine;
    using UnityEngine.UI;

    public class LanguageOptions : MonoListener
    {
        [SerializeField] Text _languageTextDyn;

        private int _currentLang;

        private readonly Dictionary<string, SystemLanguage> _availableLanguages = new Dictionary<string, SystemLanguage>();

        /// <summary>
        /// A new Regex is built on every access. The anchor matches only keys that begin with the
        /// prefix.
        /// </summary>
        private System.Text.RegularExpressions.Regex LanguageOptionsRegex => 
            new System.Text.RegularExpressions.Regex("^LANGUAGE_TEXT_");

        private LanguageMap LanguageMap => 
            GameView.Instance.LanguageManager.MakeSubMapping(SystemLanguage.English, LanguageOptionsRegex);

        private void Start()
        {
            Initialize();
        }

        private void Initialize()
        {
            var langMap = LanguageMap;

            _availableLanguages.Clear();
            foreach (var key in langMap.Keys)
            {   
                // Each map value must be a SystemLanguage name, matched case-insensitively, so
                // "german" parses to SystemLanguage.German. An unknown name makes Enum.Parse
                // throw.
                _availableLanguages.Add(key, (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), langMap[key], 
                    true));
            }

            var currentPLanguage = GameView.Instance.LanguageManager.CurrentLanguage;
            var languagesA =  EnumerateLanguages();
            var cnt = 0;
            // Indexes follow the sorted key order. If the current language is not in the map,
            // _currentLang keeps its earlier value, which is 0 on first use.
            foreach (var lang in languagesA)
            {
                if (_availableLanguages[lang] == currentPLanguage)
                {
                    _currentLang = cnt;
                    break;
                }
                cnt++;
            }
            UpdateLanguage();
        }

        private void UpdateLanguage()
        {
            var languages = EnumerateLanguages();
            var lang = _availableLanguages[languages[_currentLang]];
            GameView.Instance.LanguageManager.ChangeLanguage(lang);
            _languageTextDyn.text = GameView.Instance.LanguageManager.Get(languages[_currentLang]);
        }

        /// <summary>
        /// Enumerates the languages.
        /// </summary>
        /// <returns>Ordered languages based on keys.</returns>
        private List<string> EnumerateLanguages()
        {
            var list = _availableLanguages.Keys.ToList();

            list.Sort();

            return list;
        }

        public void PreviousLanguage()
        {
            _currentLang--;
            // Wrap-around: with three languages, moving back from index 0 goes to 2.
            if (_currentLang < 0)
            {
                _currentLang = _availableLanguages.Count - 1;
            }
            var lang = EnumerateLanguages()[_currentLang];
            var sLang = _availableLanguages[lang];
            var iVal = (int)sLang;
            SingletonPlayerPrefs.Instance.SetInt("OptionsCurrentLanguage", iVal);
            //fallback
            PlayerPrefs.SetInt("OptionsCurrentLanguage", iVal);
            UpdateLanguage();
        }

        public void NextLanguage()
        {
            _currentLang++;
            // With three languages, moving forward from index 2 goes back to 0.
            if (_currentLang >= _availableLanguages.Count)
            {
                _currentLang = 0;
            }
            var lang = EnumerateLanguages()[_currentLang];
            var sLang = _availableLanguages[lang];
            var iVal = (int) sLang;
            SingletonPlayerPrefs.Instance.SetInt("OptionsCurrentLanguage", iVal);
            //fallback
            PlayerPrefs.SetInt("OptionsCurrentLanguage", iVal);
            UpdateLanguage();
        }
    }
}
