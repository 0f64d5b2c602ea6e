/*
 * Shows translated text on a Unity UI Text and keeps it current as the game's language changes.
 * The key comes from the model, either one shared key or a key for the running platform, and is
 * looked up in the language manager reached through GameView.Instance; the result is optionally
 * uppercased and written to the Text. The component registers for language changes while enabled
 * and removes itself if no GameView exists.
 */
using System;
using Evdarel.Localization.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel.Localization
{
    [RequireComponent(typeof(Text))]
    [System.Serializable]
    public class LocalizerView : BaseView<LocalizerModel, LocalizerController>, ILocalizable
    {
        public string GetDynamicLanguageKey()
        {
            string result = string.Empty;
            // When platform-specific keys are on, the running platform's key is read; an empty
            // platform key falls back to the shared key; a null platform key does not fall back and
            // is returned as null.
            if (Model.UsePlatformSpecificKeyes == false)
            {
                result = Model.LanguageKey;
            }
            else
            {
                result = PlatformKey();
                if (result == string.Empty || result == "")
                    return Model.LanguageKey;
            }
            return result;
        }
        /// <summary>
        /// Calls GetComponent on every access; RequireComponent ensures a Text is present.
        /// </summary>
        private Text _uiText => GetComponent<Text>();

        /// <summary>
        /// The model's key for the platform the game runs on: PS4, Xbox One, Switch, mobile
        /// (Android, iOS), and the PC/Mac key on every other platform.
        /// </summary>
        private ref string PlatformKey()
        {
            // Returns a reference to the model field itself, which lets Set, EditorSet and Clear
            // assign to the active platform's key directly.
            switch (Application.platform)
            {
                case RuntimePlatform.PS4: return ref Model.LanguageKeyPS4;
                case RuntimePlatform.XboxOne: return ref Model.LanguageKeyXboxOne;
                case RuntimePlatform.Switch: return ref Model.LanguageKeySwitch;
                case RuntimePlatform.Android:
                case RuntimePlatform.IPhonePlayer: return ref Model.LanguageKeyMobile;
                default: return ref Model.LanguageKeyPCMac;
            }
        }

        public void TestKey()
        {
            var key = GetDynamicLanguageKey();
            LanguageManager.FlagKey(key, GetComponent<Text>().text);
        }

        /// <summary>
        /// OnEnable runs before Start in Unity, so the first frame refreshes the text twice with
        /// the same language.
        /// </summary>
        void Start()
        {
            if (GameView.Instance == null)
            {
                Destroy(this);
                return;
            }
            OnLanguageChange(this, new LanguageChangeArgs(GameView.Instance.LanguageManager.CurrentLanguage));
        }

        void OnEnable()
        {
            if (GameView.Instance == null)
            {
                Destroy(this);
                return;
            }
            // Registering before the immediate refresh lets later language changes reach this view
            // too.
            GameView.Instance.LanguageManager.RegisterLocalizer(OnLanguageChange);
            OnLanguageChange(this, new LanguageChangeArgs(GameView.Instance.LanguageManager.CurrentLanguage));
        }

        void OnDisable()
        {
            // With no GameView left there is no manager to unregister from, so this skips it.
            if (GameView.Instance == null)
                return;
            GameView.Instance.LanguageManager.UnregisterLocalizer(OnLanguageChange);
        }


        public void Set(string key)
        {
            if (this.Model.UsePlatformSpecificKeyes == false)
            {
                Model.LanguageKey = key;
            }
            else
            {
                PlatformKey() = key;
            }

            // Unlike EditorSet, the new key is translated and shown right away.
            this.OnLanguageChange(this, new LanguageChangeArgs(GameView.Instance.LanguageManager.CurrentLanguage));
        }

        public void EditorSet(string key)
        {
            if (this.Model.UsePlatformSpecificKeyes == false)
            {
                Model.LanguageKey = key;
            }
            else
            {
                PlatformKey() = key;
            }
        }



        /// <summary>
        /// The key is left unchanged, so the next language change replaces this text whenever a key
        /// is set.
        /// </summary>
        public void SetRaw(string value)
        {
            _uiText.text = value;
        }
        /// <summary>
        /// In platform mode only the platform key is emptied, so GetDynamicLanguageKey falls back
        /// to the shared key and a later language change can fill the text again.
        /// </summary>
        public void Clear()
        {
            if (this.Model.UsePlatformSpecificKeyes == false)
            {
                Model.LanguageKey = string.Empty;
            }
            else
            {
                PlatformKey() = string.Empty;
            }
            _uiText.text = string.Empty;
        }
        public bool Uppercase { get { return Model.Uppercase; } set { Model.Uppercase = value; } }
        public string GetLanguageKey()
        {
            return GetDynamicLanguageKey();
        }
        public void OnLanguageChange(object sender, LanguageChangeArgs args)
        {
            // The event's language argument is unused; the manager's current language is used for
            // the lookup.
            if (string.IsNullOrEmpty(GetDynamicLanguageKey()))
            {
                return;
            }


            try
            {
                var translation = GameView.Instance.LanguageManager.Get(GetDynamicLanguageKey());
                {
                    if (Uppercase)
                    {
                        // ToUpper without arguments uses the current culture's casing rules.
                        translation = translation.ToUpper();
                    }

                    _uiText.text = translation;
                }
            }
            catch (Exceptions.LocalizationNotFound)
            {
            }
        }

    }
    /// <summary>
    /// Has no members; it exists only to supply the controller type for BaseView.
    /// </summary>
    public class LocalizerController : BaseController<LocalizerModel>
    {

    }
}
