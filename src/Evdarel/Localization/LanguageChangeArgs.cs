/*
 * Event arguments that carry the language ChangeLanguage switched to, read-only after
 * construction.
 */
using System;
using UnityEngine;

namespace Evdarel.Localization
{
    public class LanguageChangeArgs : EventArgs
    {
        public LanguageChangeArgs(SystemLanguage language)
        {
            Language = language;
        }
        public SystemLanguage Language { get; private set; }
    }
}
