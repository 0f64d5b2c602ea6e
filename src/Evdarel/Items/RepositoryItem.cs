/*
 * Runtime record for one inventory entry: changing counts and flags behind setters, plus the
 * prefab and model it came from. Every setter marks the item dirty, and ClearDirty resets the
 * mark.
 */
using UnityEngine;

namespace Evdarel.Items
{
    public class RepositoryItem
    {
        public string ID;
        public bool hideFromPlayer;
        public bool notUsable;

        #region // HIDDEN VARIABLES

        private int _numOwned;
        private int _numScrapsOwned;
        private bool _hasBlueprintOwned;
        private bool _isDirty;
        private bool _invented;
        private bool _everOwned;

        private bool _seenInInventory;

        #endregion // HIDDEN VARIABLES

        #region VARIABLES THAT CHANGE

        /// <summary>
        /// Negative values are stored as 0, so setting -3 stores 0; the dirty mark is set even when
        /// the value does not change.
        /// </summary>
        public int NumOwned
        {
            get => _numOwned;
            set
            {
                _numOwned = Mathf.Max(0, value);
                _isDirty = true;
            }
        }

        public int NumScrapsOwned
        {
            get => _numScrapsOwned;
            set
            {
                _numScrapsOwned = Mathf.Max(0, value);
                _isDirty = true;
            }
        }

        public bool HasBlueprintOwned
        {
            get => _hasBlueprintOwned;
            set
            {
                _hasBlueprintOwned = value;
                _isDirty = true;
            }
        }

        public bool Invented
        {
            get => _invented;
            set
            {
                _invented = value;
                _isDirty = true;
            }
        }

        public bool SeenInInventory
        {
            get => _seenInInventory;
            set
            {
                _seenInInventory = value;
                _isDirty = true;
            }
        }

        public bool EverOwned
        {
            get => _everOwned;
            set
            {
                _everOwned = value;
                _isDirty = true;
            }
        }

        public bool IsDirty => _isDirty;

        #endregion // VARIABLES THAT CHANGE

        #region VARIBALES THAT DON'T CHANGE

        public Transform prefab;

        public ItemModel model;

        #endregion // VARIABLES THAT DON'T CHANGE

        #region PROPERITES

        /// <summary>
        /// True when the entry is owned in any form: a copy, a scrap or the blueprint.
        /// </summary>
        public bool IsOwned => _numOwned > 0 || _numScrapsOwned > 0 || _hasBlueprintOwned;

        /// <summary>
        /// Reads the model, so the model must be set.
        /// </summary>
        public bool IsBlueprintable => model.IsBlueprintable;

        #endregion // PROPERITES

        /// <summary>
        /// Only resets the mark; stored values are left as they are.
        /// </summary>
        public void ClearDirty()
        {
            _isDirty = false;
        }
    }
}
