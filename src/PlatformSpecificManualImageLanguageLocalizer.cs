/*
 * Sets a sprite on an Image from the player's chosen language. Start calls applyLanguage, which
 * calls getSavedLanguage to pick a language and getSet to find its entry in Sets. The chosen
 * entry's GetDynamicLanguageKey then supplies the sprite.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Evdarel.AbstractPlayerPrefs;

public class PlatformSpecificManualImageLanguageLocalizer : MonoBehaviour {

    [SerializeField]
    private Image imageComponent;

    public List<PlatformSpecificSystemLanguageImageSet> Sets;

    void Start()
    {
        applyLanguage();
    }

    private void applyLanguage()
    {
        var savedSet = getSavedLanguage();
        imageComponent.sprite = savedSet.GetDynamicLanguageKey();
    }

    private PlatformSpecificSystemLanguageImageSet getSet(SystemLanguage sysLang)
    {
        // If no set matches the language, the English set is used. If there is no English set
        // either, null is returned.
        var matchingSet = Sets.Find(s => s.Language.Equals(sysLang));
        if (matchingSet == null)
            matchingSet = Sets.Find(s => s.Language.Equals(SystemLanguage.English));
        return matchingSet;
    }

    private PlatformSpecificSystemLanguageImageSet getSavedLanguage()
    {
        var lang = SystemLanguage.English;
        // -1 means "not saved". The singleton store is read first, then Unity PlayerPrefs under
        // the same key, and finally the device language.
        var tempIndex = SingletonPlayerPrefs.Instance.GetInt("OptionsCurrentLanguage", -1);
        if (tempIndex == -1) //If no language setting already saved, try with PlayerPrefs, else use system langauge
        {
            tempIndex = PlayerPrefs.GetInt("OptionsCurrentLanguage", -1);
            if (tempIndex == -1)
            {
                lang = Application.systemLanguage;
            }
            else {
                // A saved int is cast straight to SystemLanguage, so the enum's underlying number
                // must have been stored.
                lang = (SystemLanguage)tempIndex;
            }
        }
        else {
            lang = (SystemLanguage)tempIndex;
        }
        return getSet(lang);
    }
}

[System.Serializable]
public class PlatformSpecificSystemLanguageImageSet
{
    public SystemLanguage Language;
    public Sprite FieldText;

    [Header("Platform Specific")]
    public Sprite LanguageKeyPCMac;
    public Sprite LanguageKeyPS4;
    public Sprite LanguageKeyXboxOne;
    public Sprite LanguageKeySwitch;
    public Sprite LanguageKeyMobile;

    public Sprite GetDynamicLanguageKey()
    {
        var lang = default(Sprite);
        // Returns the PC/Mac sprite, or FieldText when that sprite is null.
        lang = LanguageKeyPCMac; //Note: For now set to pc mac

        if (lang == null)
            lang = FieldText;

        return lang;
    }
}
