/*
 * Dictionary from SystemLanguage to that language's key-to-text map.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Localization.Maps
{
    public class LocalizationMap : Dictionary<SystemLanguage, LanguageMap>
    {
        public LocalizationMap()
        {
        }
    }
}
