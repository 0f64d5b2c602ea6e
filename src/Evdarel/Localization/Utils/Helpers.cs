/*
 * Returns a GameObject's display text: lm.Get(langKey) when the object has an ILocalizable
 * component, otherwise a UI Text's content, otherwise an empty string.
 */
using Evdarel.Localization.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel.Localization.Utils
{
    public static class Helpers
    {
        public static string GetOriginalValueRawOrLocalized(GameObject go, ILanguageManager lm, string langKey)
        {
            var localizable = go.GetComponent<ILocalizable>();
            

            if (localizable != null)
            {
                return lm.Get(langKey);
            }

            var text = go.GetComponent<Text>();
            if (text != null)
            {
                return text.text;
            }

            return string.Empty;
        }

    }
}
