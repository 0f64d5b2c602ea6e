/*
 * Exception that keeps the missing localization key and reports it as "<key> was not found."
 */
using System;

namespace Evdarel.Localization.Exceptions
{
    public class LocalizationNotFound : Exception
    {
        public LocalizationNotFound(string localization) :
            base($"{localization} was not found.")
        {
            Localization = localization;
        }

        public string Localization { get; private set; }
    }
}
