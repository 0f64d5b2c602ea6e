/*
 * Exception whose message names the given language string; the string itself is not stored.
 */
using System;

namespace Evdarel.Localization.Exceptions
{
    public class UnknownLanguage : Exception
    {
        public UnknownLanguage(string language) : base($"{language} is unknown.")
        {
        }
    }
}
