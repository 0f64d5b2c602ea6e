using System.Collections.Generic;
using Evdarel.SaveSystem.Attributes;
using Evdarel.SaveSystem.Registrar;
using UnityEngine;

namespace Evdarel.SaveSystem
{
    /// <summary>
    /// Stores version numbers for save types so they can migrated when the save data changes between versions.
    /// </summary>
    public class SaveMetaData : ISaveable
    {
        /// <summary>
        /// This is never assigned here, so it keeps the default int value of 0.
        /// </summary>
        public readonly int LatestSaveVersion;
        
        private readonly string _saveVersionKey = "SaveFileVersion";

        [Save]
        public Dictionary<SType.SaveType, int> _currentVersionPerSaveType;
        
        public SaveMetaData() {
            _currentVersionPerSaveType = new Dictionary<SType.SaveType, int>();
        }

        #region ISaveable

        /// <summary>
        /// Every instance has the same identifier, the type name, and the setter ignores
        /// assignments.
        /// </summary>
        public string UniqueIdentifier {
            get => GetType().Name;
            set { }
        }

        /// <summary>
        /// Returns the data unchanged, so the metadata itself never migrates.
        /// </summary>
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion) {
            return data;
        }

        #endregion
        
        #region Public methods

        /// <summary>
        /// Get the current version of the save type.
        /// </summary>
        public int GetVersionOfSaveType(SType.SaveType saveType) {
            // Reading a missing save type records it at LatestSaveVersion, so this getter also
            // writes to the dictionary.
            if (!_currentVersionPerSaveType.ContainsKey(saveType)) {
                AddOrSetVersionOfSaveType(saveType, LatestSaveVersion);
            }

            return _currentVersionPerSaveType[saveType];
        }

        /// <summary>
        /// Overwrite the save version of a save type.
        /// </summary>
        public void SetVersionOfSaveType(SType.SaveType saveType, int version) {
            AddOrSetVersionOfSaveType(saveType, version);
        }

        /// <summary>
        /// Sets the version of the save type to the latest version.
        /// </summary>
        public void SetVersionOfSaveTypeToLatest(SType.SaveType saveType) {
            SetVersionOfSaveType(saveType, LatestSaveVersion);
        }

        #endregion
        
        #region Private methods

        private void AddOrSetVersionOfSaveType(SType.SaveType saveType, int version) {
            if (!_currentVersionPerSaveType.ContainsKey(saveType)) {
                _currentVersionPerSaveType.Add(saveType, version);
            }
            else {
                _currentVersionPerSaveType[saveType] = version;
            }
        }
        
        /// <summary>
        /// A new dictionary is built on each access.
        /// </summary>
        public IDictionary<string, System.Type> MetaDataTypeMap => new Dictionary<string, System.Type>() {
            { _saveVersionKey, typeof(int) }
        };
        
        #endregion
    }
}
