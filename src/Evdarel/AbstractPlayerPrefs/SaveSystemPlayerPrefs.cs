/*
 * Keeps option values as a list of PlayerOptionsEntry objects tied to the save system's Options
 * slot, and exposes them through IPlayerPrefs get, set, has and delete calls. Construction fills
 * the defaults and registers the object with the save system's registrar, and Dispose or the
 * finalizer unregisters it once. Every setter looks the key up with getEntry, updates the existing
 * entry or appends a new one, and raises OnEntryChanged with that entry. The resets and DeleteAll
 * rewrite the default keys rather than clearing the list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Attributes;
using Evdarel.SaveSystem.SType;
using JetBrains.Annotations;

namespace Evdarel.AbstractPlayerPrefs
{
    public class SaveSystemPlayerPrefs : ISaveable, IDisposable, IPlayerPrefs
    {
        [Save]
        [UsedImplicitly]
        private List<PlayerOptionsEntry> entries;

        public static event System.Action OnSaveGameLoaded;
        public static event System.Action<PlayerOptionsEntry> OnEntryChanged;
        bool _isDisposed;

        public List<PlayerOptionsEntry> Entries
        {
            get
            {
                return entries;
            }
        }


        public SaveSystemPlayerPrefs()
        {
            SetDefaultValues();
            SingletonSaveSystem.Instance.Registrar.RegisterSaveable(SpecialSaveTypes.Options, this);
        }

        /// <summary>
        /// Always the runtime type name, so a subclass reports its own name; assigned values are
        /// ignored.
        /// </summary>
        public string UniqueIdentifier { get => this.GetType().Name; set { } }

        [MigrateSave]
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion)
        {
            return data;
        }

        public void Save()
        {
            // Writes nothing itself; it asks the singleton save system to save the Options slot
            // this object registered under.
            SingletonSaveSystem.Instance.Save(SpecialSaveTypes.Options);
        }

        public void PartialReset()
        {
            this.SetDefaultValues();
        }

        public void TotalReset()
        {
            this.SetDefaultValues();
        }

        ~SaveSystemPlayerPrefs()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // The flag makes unregistration happen at most once, even when both Dispose and the
            // finalizer run.
            if (this._isDisposed) return; // If Dispose has already been called before
            SingletonSaveSystem.Instance.Registrar.UnregisterSaveable(SpecialSaveTypes.Options, this);
            this._isDisposed = true;
        }

        private void SetUp()
        {
            this.entries = new List<PlayerOptionsEntry>();
            SetDefaultValues();
        }

        private void AddEntry(PlayerOptionsEntry _entry)
        {
            this.entries.Add(_entry);
        }

        /// <summary>
        /// Writes each default through the public setters. An existing entry is overwritten in
        /// place and a missing one is appended, and every write raises OnEntryChanged. Keys outside
        /// this set keep their values.
        /// </summary>
        [BeforeLoad]
        [AfterDelete]
        private void SetDefaultValues()
        {
            this.SetInt("soundenvironment", 0);
            this.SetInt("fullscreen", 1);
            this.SetInt("usecontrollerasked", 0);
            this.SetInt("usingcontroller", 0);
            this.SetInt("ingametutorial", 0);
            this.SetInt("craftingtutorial", 0);
            this.SetInt("craftingtutorial", 0);

            this.SetString("autohidemouse", "on");
            this.SetString("steering", "absolute");
            this.SetString("autoreturn", "on");
            this.SetString("vibration", "on");
            this.SetString("camerashake", "on");


            this.SetInt("fpslimit", 60);
            this.SetString("damageinfo", "on");
            this.SetString("hudcolor", "WHITE");
            this.SetString("showfps", "off");
            this.SetInt("OptionsCurrentLanguage", -1);

            // Relies on PPKEY_STORY_SCREENS values running from 0 to count minus one: with three
            // names, values 0, 1 and 2 are cast back and their names become keys set to 0.
            var amount = Enum.GetNames(typeof(PlayerSettings.PPKEY_STORY_SCREENS)).Length;
            for (var i = 0; i < amount; ++i)
            {
                var key = (PlayerSettings.PPKEY_STORY_SCREENS)i;
                this.SetInt(key.ToString(), 0);
            }
        }

        public void DeleteAll()
        {
            this.SetDefaultValues();
        }

        public void DeleteKey(string entryKey)
        {
            // Removes only the first entry with this key. OnEntryChanged is raised even when
            // nothing matched and then passes null, so handlers must accept null.
            PlayerOptionsEntry entry = this.getEntry(entryKey);
            if (entry != null)
            {
                this.Entries.Remove(entry);
            }

            OnEntryChanged?.Invoke(entry);
        }

        public bool HasKey(string eKey)
        {
            var entry = this.getEntry(eKey);
            return entry != null;
        }

        /// <summary>
        /// Returns the int value.
        /// </summary>
        public int GetInt(string key, int defaultValue = 0)
        {
            // Reads the int slot of whatever entry has the key, so a key written only with
            // SetString yields 0, not defaultValue: after SetString("hudcolor", "WHITE"),
            // GetInt("hudcolor", 5) returns 0. defaultValue applies only when no entry exists.
            PlayerOptionsEntry entry = this.getEntry(key);

            if (entry != null)
            {
                return entry.EntryIntValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the string value.
        /// </summary>
        public string GetString(string key, string defaultValue = "")
        {
            // Likewise, a key set only through SetInt or SetFloat returns null here, not
            // defaultValue.
            PlayerOptionsEntry entry = this.getEntry(key);
            if (entry != null)
            {
                return entry.EntryStringValue;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns the float value.
        /// </summary>
        public float GetFloat(string key, float defaultValue = 0f)
        {
            PlayerOptionsEntry entry = this.getEntry(key);
            if (entry != null)
            {
                return entry.EntryFloatValue;
            }
            return defaultValue;
        }

        public void SetInt(string entryKey, int entryValue)
        {
            // All three setters work the same way. They update the matching entry's slot, or else
            // create an entry, calling SetUp first if the list is still null, and append it.
            PlayerOptionsEntry entry = this.getEntry(entryKey);
            if (entry != null)
            {
                entry.SetInt(entryValue);
            }
            else
            {
                entry = new PlayerOptionsEntry(entryKey, entryValue);
                if (this.Entries == null)
                {
                    this.SetUp();
                }
                this.AddEntry(entry);
            }

            // Fires on both the update path and the insert path and passes the stored entry object
            // itself.
            OnEntryChanged?.Invoke(entry);
        }

        public void SetString(string entryKey, string entryValue)
        {
            PlayerOptionsEntry entry = this.getEntry(entryKey);

            if (entry != null)
            {
                entry.SetString(entryValue);
            }
            else
            {
                entry = new PlayerOptionsEntry(entryKey, entryValue);
                if (this.Entries == null)
                {
                    SetUp();
                }
                this.AddEntry(entry);
            }
            OnEntryChanged?.Invoke(entry);
        }

        public void SetFloat(string entryKey, float entryValue)
        {
            PlayerOptionsEntry entry = getEntry(entryKey);

            if (entry != null)
            {
                entry.SetFloat(entryValue);
            }
            else
            {
                entry = new PlayerOptionsEntry(entryKey, entryValue);
                if (this.Entries == null)
                {
                    SetUp();
                }
                this.AddEntry(entry);
            }
            OnEntryChanged?.Invoke(entry);
        }

        /// <summary>
        /// Returns the entry with the specified key, or null if there is none.
        /// </summary>
        private PlayerOptionsEntry getEntry(string key)
        {
            // A linear scan with ordinal, case-sensitive equality in which the first match wins,
            // so keys that differ only in case are separate entries.
            if (this.Entries == null || this.Entries.Count < 1)
            {
                return null;
            }
            var entry = this.Entries.FirstOrDefault(e => e.EntryKey == key);
            return entry;
        }
    }
}
