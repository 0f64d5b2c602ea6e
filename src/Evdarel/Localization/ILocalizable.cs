/*
 * Localizable text target: Set takes a language key, SetRaw takes a literal value, and
 * OnLanguageChange has an event handler signature.
 */
using UnityEngine;

namespace Evdarel.Localization
{
    public interface ILocalizable
    {
        void Set(string key);
        void SetRaw(string value);
        void Clear();
        bool Uppercase { get; set; }
        string GetLanguageKey();
        void OnLanguageChange(object sender, LanguageChangeArgs args);
    }
}
