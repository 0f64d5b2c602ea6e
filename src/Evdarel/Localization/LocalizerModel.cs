namespace Evdarel.Localization
{
    using System;

    using UnityEngine;
    using UnityEngine.Events;

    [Serializable]
    public class LocalizerModel : BaseModel
    {
        #region Vars
        #region "InEditor"

        /// <summary>
        /// Per-platform keys override LanguageKey only when UsePlatformSpecificKeyes is set.
        /// </summary>
        [Header("PlatformSpecific Keyes")]

        /// <summary>
        /// Use the plattform with the current application platform
        /// </summary>
        public bool UsePlatformSpecificKeyes;

        /// <summary>
        /// Show warnings in console if key can't be found or is empty
        /// </summary>
        public bool WarnIfKeyIsEmpty;

        /// <summary>
        /// The text should be shown in Uppercase letters
        /// </summary>
        public bool Uppercase;

        /// <summary>
        /// The standard language key. If not platform specific or no matching platform key found, show this text
        /// </summary>
        public string LanguageKey = string.Empty;

        /// <summary>
        /// The win/mac os language key
        /// </summary>
        public string LanguageKeyPCMac = string.Empty;

        /// <summary>
        /// The PS4 language key
        /// </summary>
        public string LanguageKeyPS4 = string.Empty;

        /// <summary>
        /// The xbox language key
        /// </summary>
        public string LanguageKeyXboxOne = string.Empty;

        /// <summary>
        /// The switch language key
        /// </summary>
        public string LanguageKeySwitch = string.Empty;

        /// <summary>
        /// The language key for mobile platforms (android, ios)
        /// </summary>
        public string LanguageKeyMobile = string.Empty;

        #endregion

        #endregion
    }
}
