/*
 * Dictionary from localization key to text, with helpers that swap keys and values either into a
 * new map or in place.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evdarel.Localization.Maps
{
    public class LanguageMap : Dictionary<string, string>
    {
        public LanguageMap()
        {
        }

        public LanguageMap SwapKeyValue()
        {
            LanguageMap map = new LanguageMap();
            foreach (var item in this.Keys)
            {
                // Add throws if two keys share the same value.
                map.Add(this[item], item);
            }

            return map;
        }

        public void SwapKeyValueInPlace()
        {
            // Keys are copied first because changing the dictionary while enumerating Keys throws;
            // a value equal to a key still present also makes Add throw.
            var items = this.Keys.ToArray();
            foreach (string key in items)
            {
                string val = this[key];
                this.Remove(key);
                this.Add(val, key);
            }
        }
    }
}
