/*
 * Keeps the player's persistent status: money, the six equipped plane parts, the skin and the
 * defeated bosses. It also holds oil, which carries no Save attribute. It registers itself with
 * the save system under SaveTypes.Player until disposed. The saved properties route their setters
 * through SetCurrentMoney and SetPlanePart, so assigning them updates the MONEY stat or raises
 * OnPlanePartChanged, just like the explicit methods. SetDefaultValues runs from the constructor
 * and on the after-delete and before-load hooks to restore the starting loadout from
 * GameModeSettings.Current. Collected pickups are read from Encyclopedia.Instance.CurrentRun and
 * copied into GameView's inventory.
 */
using System;
using System.Collections.Generic;
using Evdarel.Data;
using Evdarel.Items;
using static Evdarel.Items.Loot;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Attributes;
using Evdarel.StatSystem;
using Evdarel.StatSystem.Items;
using JetBrains.Annotations;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Evdarel
{
    public class GameStatusManagerModel : BaseModel, ISaveable, IDisposable
    {
        [UsedImplicitly]
        [Save]
        public int CurrentMoney
        {
            get
            {
                return _currentMoney;
            }
            set
            {
                SetCurrentMoney(value);
            }
        }

        [UsedImplicitly]
        [Save]
        public string CurrentChassis
        {
            get
            {
                return _currentChassis;
            }
            set
            {
                SetPlanePart(AirplaneSlotType.CHASSIS, value);
            }
        }

        [UsedImplicitly]
        [Save]
        public string CurrentEngine
        {
            get
            {
                return _currentEngine;
            }
            set
            {
                SetPlanePart(AirplaneSlotType.ENGINE, value);
            }
        }

        [UsedImplicitly]
        [Save]
        public string CurrentWings
        {
            get
            {
                return _currentWings;
            }
            set
            {
                SetPlanePart(AirplaneSlotType.WINGS, value);
            }
        }

        [UsedImplicitly]
        [Save]
        public string CurrentMainWeapon
        {
            get
            {
                return _currentMainWeapon;
            }
            set
            {
                SetPlanePart(AirplaneSlotType.MAIN_WEAPON, value);
            }
        }

         [UsedImplicitly]
        [Save]
        public string CurrentAlternateWeapon
        {
            get
            {
                return _currentAlternateWeapon;
            }
            set
            {
                SetPlanePart(AirplaneSlotType.ALTERNATE_WEAPON, value);
            }
        }

        [UsedImplicitly]
        [Save]
        public string CurrentSecondaryWeapon
        {
            get
            {
                return _currentSecondaryWeapon;
            }
            set
            {
                SetPlanePart(AirplaneSlotType.SECONDARY_WEAPON, value);
            }
        }

        /// <summary>
        /// This is an auto-property, so unlike the part slots it raises no event when set.
        /// </summary>
        [UsedImplicitly]
        [Save]
        public string CurrentSkin { get; set;}

        [UsedImplicitly]
        [Save]
        public List<string> DefeatedBossed
        {
            get
            {
                return _defeatedBosses;
            }
            set
            {
                // Stores a copy, and null or empty input gives a fresh empty list, so the list is
                // never null and never shared with the caller.
                if (value != null && value.Count > 0)
                {
                    _defeatedBosses = new List<string>(value);
                }
                else
                {
                    _defeatedBosses = new List<string>();
                }
            }
        }

        /// <summary>
        /// The events are static, so subscribers hear changes from every instance.
        /// </summary>
        public static event Action OnOilChanged;

        public static event Action OnMoneyChanged;

        public static event Action<AirplaneSlotType> OnPlanePartChanged;

        public enum AirplaneSlotType
        {
            NONE,
            CHASSIS,
            ENGINE,
            WINGS,
            MAIN_WEAPON,
            SECONDARY_WEAPON,
            ALTERNATE_WEAPON
        }

        /// <summary>
        /// Not marked Save, and SetDefaultValues does not reset it.
        /// </summary>
        public float CurrentOil { get; private set; }

        private int _currentMoney;
        private string _currentChassis;
        private string _currentEngine;
        private string _currentWings;
        private string _currentMainWeapon;
        private string _currentAlternateWeapon;
        private string _currentSecondaryWeapon;
        private List<string> _defeatedBosses = new List<string>();
        
        /// <summary>
        /// Makes Dispose idempotent, so the finalizer and an explicit call unregister only once.
        /// </summary>
        private bool _isDisposed;

        public GameStatusManagerModel()
        {
            SetDefaultValues();
            SingletonSaveSystem.Instance.Registrar.RegisterSaveable(SaveTypes.Player, this);
        }

        ~GameStatusManagerModel()
        {
            // Unregisters from the save system if Dispose was never called.
            Dispose();
        }

        public void Dispose()
        {
            if (_isDisposed)
                return;
            SingletonSaveSystem.Instance.Registrar.UnregisterSaveable(SaveTypes.Player, this);
            _isDisposed = true;
        }

        public string UniqueIdentifier
        {
            get
            {
                // Every instance reports the same identifier, the class name, and the setter
                // discards any assigned value.
                return GetType().Name;
            }
            set
            {
            }
        }

        [AfterDelete]
        [BeforeLoad]
        private void SetDefaultValues()
        {
            // These go through the property setters, so each one raises OnPlanePartChanged; six
            // events fire per reset.
            this.CurrentChassis = GameModeSettings.Current.Start_Chassis;
            this.CurrentEngine = GameModeSettings.Current.Start_Engine;
            this.CurrentWings = GameModeSettings.Current.Start_Wings;
            this.CurrentMainWeapon = GameModeSettings.Current.Start_Primary_Weapon;
            this.CurrentAlternateWeapon = GameModeSettings.Current.Start_Alternate_Weapon;
            this.CurrentSecondaryWeapon = GameModeSettings.Current.Start_Secondary_Weapon;
            this.CurrentSkin = GameModeSettings.Current.Start_Skin;
            // Written to the field directly, bypassing SetCurrentMoney, so there is no MONEY stat
            // increment and no OnMoneyChanged event. Oil and defeated bosses are left unchanged.
            this._currentMoney = 0;
        }

        public void SetCurrentOil(float newOil)
        {
            CurrentOil = newOil;
            OnOilChanged?.Invoke();
        }

        public void SetCurrentMoney(int newMoney)
        {
            // Requires GameView.Instance and its StatManager to exist, since every money change,
            // including one through the CurrentMoney setter, reads the MONEY stat.
            IStatData stat =  GameView.Instance.StatManager.Inventory.GetStatData("MONEY", true);
                
            // Only increases count toward the stat: going from 100 to 150 adds 50, while going
            // from 150 to 120 adds 0 because the negative delta is clamped to 0.
            stat.Increment(Mathf.Clamp((newMoney - this._currentMoney), 0, int.MaxValue));

            this._currentMoney = newMoney;
            OnMoneyChanged?.Invoke();
        }

        public void ThrowAwayItems()
        {
            // Clears the whole current-run record, the same call ThrowAwayScraps makes, so scraps
            // are discarded along with items.
            Encyclopedia.Instance.CurrentRun.Clear();
        }

        public void ThrowAwayScraps()
        {
            // Clears entries of every loot type, items included.
            Encyclopedia.Instance.CurrentRun.Clear();
        }

        public void AddCollectedScrapsToInventory()
        {
            // Does not clear CurrentRun, so calling this twice adds the same scraps twice; each
            // matching entry adds exactly one Scrap.
            EncyclopediaList scrapsCollected = Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaPickupEntry>();
            foreach (IEncyclopediaPickupEntry entry in scrapsCollected)
            {
                if (entry.GetLootType() == LootType.ITEM_SCRAPS)
                {
                    GameView.Instance.Inventory.AddOwnedItem(entry.GetID(), ItemModel.ItemType.Scrap, 1);
                }
            }
        }

        public void AddCollectedItemToInventory()
        {
            EncyclopediaList itemCollected = Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaPickupEntry>();
            foreach (IEncyclopediaPickupEntry entry in itemCollected)
            {
                // Only full-item pickups count here; scrap entries are handled by
                // AddCollectedScrapsToInventory.
                if (entry.GetLootType() == LootType.ITEM_FULLITEM)
                {
                    GameView.Instance.Inventory.AddOwnedItem(entry.GetID(), ItemModel.ItemType.Item, 1);
                }
            }
        }

        public void SetPlanePart(AirplaneSlotType type, string id)
        {
            // NONE or any unlisted value changes no slot, but the event below still fires with
            // that type.
            switch (type)
            {
                case AirplaneSlotType.CHASSIS:
                    _currentChassis = id;
                    break;

                case AirplaneSlotType.ENGINE:
                    _currentEngine = id;
                    break;

                case AirplaneSlotType.WINGS:
                    _currentWings = id;
                    break;

                case AirplaneSlotType.MAIN_WEAPON:
                    _currentMainWeapon = id;
                    break;
                case AirplaneSlotType.SECONDARY_WEAPON:
                    _currentSecondaryWeapon = id;
                    break;
                case AirplaneSlotType.ALTERNATE_WEAPON:
                    _currentAlternateWeapon = id;
                    break;
            }

            OnPlanePartChanged?.Invoke(type);
        }

        public void SetSkin(string id)
        {
            // Raises no event, unlike SetPlanePart.
            this.CurrentSkin = id;
        }

        [MigrateSave]
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion)
        {
            // Returns the data unchanged for every version pair.
            return data;
        }
    }
}
