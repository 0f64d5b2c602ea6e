/*
 * Exception that keeps the requested SystemLanguage and builds its message from the enum name, for
 * example "German is not available."
 */
using System;
using UnityEngine;

namespace Evdarel.Localization.Exceptions
{
    public class LanguageNotAvailable : Exception
    {
        public LanguageNotAvailable(SystemLanguage language) : base($"{Enum.GetName(typeof (SystemLanguage), language)} is not available.")
        {
            Language = language;
        }

        public SystemLanguage Language { get; private set; }
    }
}
