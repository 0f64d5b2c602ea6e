/*
 * Sets the text of a Text component from the player's chosen language, once in Awake.
 * applyLanguage gets the language from getSavedLanguage, getSet finds the matching entry in Sets,
 * and that entry's GetDynamicLanguageKey supplies the string.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Evdarel.AbstractPlayerPrefs;

public class PlatformSpecificManualSystemLanguageLocalizer : MonoBehaviour {

    [SerializeField]
    private Text textComponent;

    public List<PlatformSpecificSystemLanguageTextSet> Sets;

    public bool AutoSetLanguageFromSystem;

	// Use this for initialization
	void Awake () {
        applyLanguage();
	}
	
	private void applyLanguage()
    {
        var savedSet = getSavedLanguage();
        textComponent.text = savedSet.GetDynamicLanguageKey();
    }

    private PlatformSpecificSystemLanguageTextSet getSet(SystemLanguage sysLang)
    {
        // If no set matches the language, the English set is used. If there is no English set
        // either, the result is null.
        var matchingSet = Sets.Find(s => s.Language.Equals(sysLang));
        if(matchingSet == null)
            matchingSet = Sets.Find(s => s.Language.Equals(SystemLanguage.English));
        return matchingSet;
    }

    private PlatformSpecificSystemLanguageTextSet getSavedLanguage()
    {
        var lang = SystemLanguage.English;
        // Lookup order: the singleton store, then PlayerPrefs under the same key, then
        // Application.systemLanguage. The value -1 in either store counts as nothing saved.
        var tempIndex = SingletonPlayerPrefs.Instance.GetInt("OptionsCurrentLanguage", -1);
        if (tempIndex == -1) //If no language setting already saved, try with PlayerPrefs, else use system langauge
        {
            tempIndex = PlayerPrefs.GetInt("OptionsCurrentLanguage", -1);
            if (tempIndex == -1)
            {
                lang = Application.systemLanguage;
            }
            else {
                lang = (SystemLanguage)tempIndex;
            }
        }
        else {
            // The stored int is used as the underlying SystemLanguage number.
            lang = (SystemLanguage)tempIndex;
        }
        return getSet(lang);
    }

}

[System.Serializable]
public class PlatformSpecificSystemLanguageTextSet
{
    public SystemLanguage Language;
    public string FieldText;

    [Header("Platform Specific")]
    public string LanguageKeyPCMac = string.Empty;
    public string LanguageKeyPS4 = string.Empty;
    public string LanguageKeyXboxOne = string.Empty;
    public string LanguageKeySwitch = string.Empty;
    public string LanguageKeyMobile = string.Empty;

    public string GetDynamicLanguageKey()
    {
        var lang = string.Empty;
        // Returns the PC/Mac string, or FieldText when that string is empty.
        lang = LanguageKeyPCMac; //Note: For now set to pc mac

        if (lang == string.Empty || lang == string.Empty)
            lang = FieldText;

        return lang;
    }
}
