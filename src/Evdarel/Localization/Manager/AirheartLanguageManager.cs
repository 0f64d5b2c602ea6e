/*
 * Picks the startup language and keeps it stored. The constructor first reads
 * "OptionsCurrentLanguage" from SingletonPlayerPrefs, then from Unity PlayerPrefs, and falls back
 * to the system language if both return -1. ChangeLanguage then writes the value back to
 * SingletonPlayerPrefs after every change.
 */
namespace Evdarel.Localization.Manager
{
    using Evdarel.AbstractPlayerPrefs;
    using Evdarel.Localization.Provider;

    using UnityEngine;

    public sealed class AirheartLanguageManager : LanguageManager
    {
        public AirheartLanguageManager(ILanguageProvider langProvider) : base(langProvider)
        {
            SystemLanguage curr;
            var currLang = SingletonPlayerPrefs.Instance.GetInt("OptionsCurrentLanguage", -1);
            if (currLang == -1)
            {
                //fallback
                currLang = PlayerPrefs.GetInt("OptionsCurrentLanguage", -1);
                if (currLang == -1)
                {
                    curr = Application.systemLanguage;
                }
                else curr = (SystemLanguage)currLang;
            } else curr = (SystemLanguage)currLang;
            ChangeLanguage(curr);
        }

        public override void ChangeLanguage(SystemLanguage language)
        {
            base.ChangeLanguage(language);

            var iLVal = (int)language;
            SingletonPlayerPrefs.Instance.SetInt("OptionsCurrentLanguage", iLVal);
        }
    }
}
