/*
 * Holds the player's item inventory as one static dictionary from item ID to RepositoryItem, built
 * from the item manager's prefabs, base materials and craftables, and registered with the save
 * system as the inventory saveable. Construction rebuilds the dictionary and seeds it with the
 * game mode's starting items before registering. On save, the saved-items property turns every
 * entry into an InventorySaveItem; on load, it copies stored values back onto matching entries.
 * Shop, crafting and blueprint actions change counts through ChangeAmountOfItem or by writing the
 * shared RepositoryItem objects directly, then adjust money through the game status manager and
 * report analytics events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Attributes;
using CydaNix.Analytics;
using CydaNix.UI.Dialogue;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Items
{
    public class Inventory : ISaveable, IDisposable
    {
        /// <summary>
        /// Static, so every Inventory instance shares one dictionary; each BuildRepository call
        /// replaces it with a new one, and Purge sets it to null.
        /// </summary>
        private static Dictionary<string, RepositoryItem> _repository;

        /// <summary>
        /// Kept outside the dictionary, so it is not listed by Items, is not saved, and can only be
        /// reached through GetItemByID.
        /// </summary>
        private RepositoryItem harpoon;

        public Inventory()
        {
            // The dictionary is built and seeded with starting items before the instance is handed
            // to the save system's registrar.
            SetDefaultValues();

            SingletonSaveSystem.Instance.Registrar.RegisterSaveable(SaveTypes.Inventory, this);
        }

        #region ISkyObject

        /// <summary>
        /// The key is the runtime type name and assignments are ignored, so every instance reports
        /// the same identifier.
        /// </summary>
        public string UniqueIdentifier
        {
            get => GetType().Name;
            set { }
        }

        #endregion ISkyObject

        #region ISaveable

        #region Properties

        /// <summary>
        /// The getter goes through RetrieveAllRepositoryItems, so the array follows dictionary
        /// enumeration order with one InventorySaveItem per entry; the harpoon is not included.
        /// </summary>
        [Save]
        [UsedImplicitly]
        private InventorySaveItem[] SaveSystem_SavedItems
        {
            get
            {
                InventoryList list = RetrieveAllRepositoryItems();

                return list.Select(ri => new InventorySaveItem(ri.ID, ri.NumOwned, ri.NumScrapsOwned,
                    ri.HasBlueprintOwned, ri.Invented, ri.EverOwned, ri.SeenInInventory)).ToArray();
            }
            set
            {
                // IDs not present in the current repository are skipped, so their saved data is
                // dropped; entries absent from the saved array keep the values they already had.
                foreach (InventorySaveItem item in value)
                {
                    if (!_repository.ContainsKey(item.ID)) continue;

                    RepositoryItem _item = _repository[item.ID];
                    // Assigning through the RepositoryItem setters clamps negative counts to zero
                    // and marks the entry dirty.
                    _item.NumOwned             = item.NumOwned;
                    _item.NumScrapsOwned       = item.ScrapsOwned;
                    _item.HasBlueprintOwned    = item.BlueprintOwned;
                    _item.Invented             = item.Invented;
                    _item.EverOwned            = item.EverOwned;
                    _item.SeenInInventory      = item.SeenInInventory;
                    _repository[item.ID]       = _item;
                }
            }
        }

        #endregion Properties

        /// <summary>
        /// Rebuilds fresh entries with zero counts, then carries over the Invented flag for IDs
        /// that existed before, and also the owned count for IDs containing "SKIN"; scraps,
        /// blueprints, EverOwned and SeenInInventory start over. Unlike SetDefaultValues, no
        /// starting items are granted. Example: an old entry with 3 owned whose ID contains "SKIN"
        /// keeps 3, while any other ID drops to 0.
        /// </summary>
        public void PartialReset()
        {
            // The old dictionary must be held here because BuildRepository assigns a new one to
            // the shared field.
            var backup = _repository;
            BuildRepository();

            foreach (KeyValuePair<string, RepositoryItem> newitem in _repository)
            {
                if (!backup.ContainsKey(newitem.Key))
                    continue;

                newitem.Value.Invented = backup[newitem.Key].Invented;
                if (newitem.Value.ID.Contains("SKIN"))
                {
                    newitem.Value.NumOwned = backup[newitem.Key].NumOwned;
                }
            }
        }

        /// <summary>
        /// Rebuilds the dictionary from the prefabs, leaving every count at zero, no blueprints or
        /// flags set and no starting items granted.
        /// </summary>
        public void TotalReset()
        {
            BuildRepository();
        }

        [MigrateSave]
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion)
        {
            return data;
        }

        [AfterDelete]
        [BeforeLoad]
        private void SetDefaultValues()
        {
            BuildRepository();

            // Each configured starting ID must exist in the rebuilt repository, since the
            // Dictionary indexer throws KeyNotFoundException for an absent key. The count is set
            // to exactly 1, not added to.
            _repository[GameModeSettings.Current.Start_Chassis].NumOwned =
                1;
            _repository[GameModeSettings.Current.Start_Engine].NumOwned =
                1;
            _repository[GameModeSettings.Current.Start_Wings].NumOwned =
                1;
            _repository[GameModeSettings.Current.Start_Primary_Weapon].NumOwned =
                1;
            _repository[GameModeSettings.Current.Start_Secondary_Weapon].NumOwned =
                1;
            _repository[GameModeSettings.Current.Start_Alternate_Weapon].NumOwned =
                1;

            if (GameModeSettings.Current.AdditionlStartingItems.Count > 0)
            {
                // Extra starting items get one copy each; an ID that repeats a slot item still
                // ends at 1.
                foreach (string itemID in GameModeSettings.Current.AdditionlStartingItems)
                {
                    _repository[itemID].NumOwned = 1;
                }
            }
        }

        #endregion ISaveable

        #region Public Functions

        /// <summary>
        /// Returns the live value collection of the dictionary current at call time; a later
        /// BuildRepository or Purge replaces the field, so a collection fetched earlier keeps
        /// showing the old dictionary.
        /// </summary>
        public ICollection<RepositoryItem> Items
        {
            get { return _repository.Values; }
        }

        #endregion Public Functions

        #region Disposable

        private bool _isDisposed;

        /// <summary>
        /// The finalizer calls the same Dispose path, and the _isDisposed flag turns any second
        /// call into a no-op.
        /// </summary>
        ~Inventory()
        {
            Dispose();
        }

        public void Dispose()
        {
            // Makes Dispose idempotent, so the saveable is unregistered at most once.
            if (_isDisposed)
                return;

            SingletonSaveSystem.Instance.Registrar.UnregisterSaveable(SaveTypes.Inventory, this);
            _isDisposed = true;
        }

        #endregion Disposable

        #region Special Commands

        private void BuildRepository()
        {
            // Fill order matters: item prefabs first, then base materials, then craftables, and
            // AddItemToRepository keeps the first entry for a duplicate ID, so an earlier source
            // wins.
            _repository = new Dictionary<string, RepositoryItem>();
            Transform[] itemPrefabs = ItemManagerView.Instance.ItemPrefabs;
            for (int i = 0; i < itemPrefabs.Length; i++)
            {
                AddItemToRepository(SetupRepositoryItem(ItemManagerView.Instance.GetPrefabAt(i)));
            }

            foreach (Evdarel.Items.Crafting.BaseCraftable prefab in ItemManagerView.Instance.Model
                .baseMaterialPrefabs)
            {
                AddItemToRepository(SetupRepositoryCraftItem(prefab));
            }

            foreach (Evdarel.Items.Crafting.BaseCraftable prefab in ItemManagerView.Instance.Model.craftablePrefabs)
            {
                AddItemToRepository(SetupRepositoryCraftItem(prefab));
            }

            // The harpoon gets a fresh RepositoryItem on every rebuild, so its counts also start
            // at zero.
            harpoon = SetupRepositoryItem(ItemManagerView.Instance.HarpoonPrefab);
        }

        private RepositoryItem SetupRepositoryItem(Transform prefab)
        {
            RepositoryItem item = new RepositoryItem();

            item.prefab = prefab;
            // A prefab without an IItemView component yields an item with null ID and model, and a
            // null ID cannot be used as a Dictionary key.
            if (item.prefab.GetComponent<IItemView>() != null)
            {
                item.model         = item.prefab.GetComponent<IItemView>().InsecureModelAccess;
                item.ID            = item.model.ID;
                item.hideFromPlayer = item.model.hideFromPlayer;
                item.notUsable      = item.model.notUsable;
            }

            return item;
        }

        private RepositoryItem SetupRepositoryCraftItem(Evdarel.Items.Crafting.BaseCraftable craftItem)
        {
            // Craftables get a new ItemModel rather than a prefab model: category Craftable, the
            // item icon as shop sprite, and every other model field at its default, so prices and
            // scrapsNeededToBuild are 0, IsBlueprintable is true and blueprintableProbability is
            // 0.1.
            RepositoryItem item = new RepositoryItem
            {
                prefab      = craftItem.transform,
                ID          = craftItem.ItemID,
                hideFromPlayer = false,
                notUsable      = false,
                model       = new ItemModel
                {
                    Category   = ItemModel.ItemCategory.Craftable,
                    shopPrefab = craftItem.ItemIcon
                }
            };
            // Without a pickup item, gameItemPrefab stays null.
            if (craftItem.PickupItem != null)
            {
                item.model.gameItemPrefab = craftItem.PickupItem.transform;
            }

            // DisplayName goes into name, which the sale and purchase flashes pass to the language
            // manager.
            item.model.name = craftItem.DisplayName;

            return item;
        }

        public void Purge()
        {
            // Clears the shared dictionary for all instances; methods that read _repository throw
            // NullReferenceException until the constructor, SetDefaultValues or TotalReset builds
            // a new one.
            _repository = null;
        }

        #endregion Special Commands

        #region Network Commands

        /// <summary>
        /// Applies a signed change to the count selected by type and returns the new count, clamped
        /// at zero: with 2 owned and amount -5, the count becomes Max(0, -3) = 0 and 0 is returned.
        /// For Blueprint, the flag becomes amount &gt; 0 and -1 is returned. An unknown id, or NONE
        /// (which matches no case), also returns -1.
        /// </summary>
        private int ChangeAmountOfItem(string id, ItemModel.ItemType type, int amount)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];

                switch (type)
                {
                    case ItemModel.ItemType.Item:
                        item.NumOwned   = Mathf.Max(0, item.NumOwned + amount);
                        _repository[id] = item;
                        return _repository[id].NumOwned;

                    case ItemModel.ItemType.Scrap:
                        item.NumScrapsOwned = Mathf.Max(0, item.NumScrapsOwned + amount);
                        _repository[id]             = item;
                        return _repository[id].NumScrapsOwned;

                    case ItemModel.ItemType.Blueprint:
                        item.HasBlueprintOwned = amount > 0;
                        _repository[id]        = item;
                        break;
                }
            }

            return -1;
        }

        /// <summary>
        /// Works like the three-argument overload but also overwrites Invented with the given
        /// value; NONE here only sets Invented and returns the owned count instead of -1.
        /// </summary>
        private int ChangeAmountOfItem(string id, ItemModel.ItemType type, int amount, bool invented)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];

                switch (type)
                {
                    case ItemModel.ItemType.Item:
                        item.NumOwned   = Mathf.Max(0, item.NumOwned + amount);
                        item.Invented   = invented;
                        _repository[id] = item;
                        return _repository[id].NumOwned;

                    case ItemModel.ItemType.Scrap:
                        item.NumScrapsOwned = Mathf.Max(0, item.NumScrapsOwned + amount);
                        item.Invented       = invented;
                        _repository[id]     = item;
                        return _repository[id].NumScrapsOwned;

                    case ItemModel.ItemType.Blueprint:
                        item.HasBlueprintOwned = amount > 0;
                        item.Invented          = invented;
                        _repository[id]        = item;
                        break;

                    default:
                        item.Invented   = invented;
                        _repository[id] = item;
                        return _repository[id].NumOwned;
                }
            }

            return -1;
        }

        /// <summary>
        /// The stat counter rises by one per call regardless of amount or type, and before the id
        /// is checked.
        /// </summary>
        public int AddOwnedItem(string id, ItemModel.ItemType type, int amount = 1)
        {
            GameView.Instance.StatManager.Inventory.GetStatData(id, true).Increment(1);
            return ChangeAmountOfItem(id, type, amount);
        }

        public int AddOwnedItem(string id, ItemModel.ItemType type, bool invented, int amount = 1)
        {
            GameView.Instance.StatManager.Inventory.GetStatData(id, true).Increment(1);
            return ChangeAmountOfItem(id, type, amount, invented);
        }

        /// <summary>
        /// Negates amount, so for Blueprint a positive amount clears the flag: amount 1 becomes -1,
        /// and -1 &gt; 0 is false.
        /// </summary>
        public int RemoveOwnedItem(string id, ItemModel.ItemType type, int amount = 1)
        {
            return ChangeAmountOfItem(id, type, -amount);
        }

        /// <summary>
        /// Removes one copy and adds ceil(scrapsNeededToBuild × Crash_Scrap_Return_Factor) scraps;
        /// with 5 needed and a factor of 0.5 that is ceil(2.5) = 3. Returns the scraps granted, or
        /// 0 for an unknown id. The removal clamps at zero, so scraps are still granted when no
        /// copy was owned.
        /// </summary>
        public int CrashOwnedItem(string id)
        {
            var equipscraps = 0;

            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                RemoveOwnedItem(item.ID, ItemModel.ItemType.Item);

                equipscraps = (int)Mathf.Ceil(item.model.scrapsNeededToBuild * PlayerSettings.Crash_Scrap_Return_Factor);
                AddOwnedItem(item.ID, ItemModel.ItemType.Scrap, equipscraps);
            }

            return equipscraps;
        }

        /// <summary>
        /// Zeroes counts and the blueprint but leaves Invented, EverOwned and SeenInInventory as
        /// they were.
        /// </summary>
        public void ClearOwnedItem(string id)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                item.NumOwned          = 0;
                item.NumScrapsOwned    = 0;
                item.HasBlueprintOwned = false;
                _repository[id]        = item;
            }
        }

        public bool AddOwnedBlueprint(string id)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                item.HasBlueprintOwned = true;
                _repository[id]        = item;
                return _repository[id].HasBlueprintOwned;
            }

            return false;
        }

        /// <summary>
        /// Returns false whether or not the id was found, since the flag has just been cleared.
        /// </summary>
        public bool RemoveOwnedBlueprint(string id)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                item.HasBlueprintOwned = false;
                _repository[id]        = item;
                return _repository[id].HasBlueprintOwned;
            }

            return false;
        }

        /// <summary>
        /// Only Item and Scrap are checked; Blueprint and NONE give false, so blueprint ownership
        /// goes through HasBlueprint.
        /// </summary>
        public bool HasOwnedItem(string id, ItemModel.ItemType type)
        {
            if (_repository.ContainsKey(id))
            {
                if (type == ItemModel.ItemType.Item)
                {
                    return _repository[id].NumOwned > 0;
                }
                else if (type == ItemModel.ItemType.Scrap)
                {
                    return _repository[id].NumScrapsOwned > 0;
                }
            }

            return false;
        }

        /// <summary>
        /// The list is new but holds the same RepositoryItem objects, so changes to its entries
        /// change the inventory.
        /// </summary>
        public InventoryList RetrieveAllRepositoryItems()
        {
            InventoryList list = new InventoryList();
            foreach (KeyValuePair<string, RepositoryItem> item in _repository)
            {
                list.Add(item.Value);
            }

            return list;
        }

        public RepositoryItem GetItemByID(string id)
        {
            // The harpoon id is checked before the dictionary, which never contains the harpoon;
            // any other id that is not found returns null.
            if (id == PlayerSettings.Player_Base_Harpoon)
            {
                return harpoon;
            }
            else
            {
                RepositoryItem item = null;
                _repository.TryGetValue(id, out item);
                return item;
            }
        }

        /// <summary>
        /// -1 marks an unknown id or an unsupported type (Blueprint, NONE), kept separate from a
        /// real count of 0.
        /// </summary>
        public int NumItemsOwned(string id, ItemModel.ItemType type)
        {
            if (_repository.ContainsKey(id))
            {
                if (type == ItemModel.ItemType.Item)
                {
                    return _repository[id].NumOwned;
                }
                else if (type == ItemModel.ItemType.Scrap)
                {
                    return _repository[id].NumScrapsOwned;
                }
            }

            return -1;
        }

        public bool HasBlueprint(string id)
        {
            return _repository.ContainsKey(id) && _repository[id].HasBlueprintOwned;
        }

        /// <summary>
        /// All three must hold: enough scraps, enough money, and a non-negative build price, so a
        /// negative scrapBuildingPrice makes an item uncraftable. Example: 4 scraps needed, 4 held,
        /// price 100 and 150 money gives true.
        /// </summary>
        public bool CanCraft(string id)
        {
            if (!_repository.ContainsKey(id))
                return false;

            return _repository[id].model.scrapsNeededToBuild <= _repository[id].NumScrapsOwned &&
                   GameView.Instance.GameStatusManager.CurrentMoney >= _repository[id].model.scrapBuildingPrice &&
                   _repository[id].model.scrapBuildingPrice >= 0;
        }

        /// <summary>
        /// Selling a copy needs priceSelling of 0 or more, and the starting items from
        /// CheckForBaseItem also need at least 2 copies so one remains. Scraps need at least one,
        /// blueprints need the flag, and NONE always gives false.
        /// </summary>
        public bool CanSell(string id, ItemModel.ItemType type)
        {
            bool canSell = false;
            if (!_repository.ContainsKey(id))
                return canSell;

            RepositoryItem itemInQuestion = _repository[id];

            if (type == ItemModel.ItemType.Item && itemInQuestion.NumOwned > 0 &&
                itemInQuestion.model.priceSelling > -1)
            {
                if (!CheckForBaseItem(id) || itemInQuestion.NumOwned > 1)
                {
                    canSell = true;
                }
            }
            else if (type == ItemModel.ItemType.Scrap && itemInQuestion.NumScrapsOwned > 0)
            {
                canSell = true;
            }
            else if (type == ItemModel.ItemType.Blueprint && itemInQuestion.HasBlueprintOwned)
            {
                canSell = true;
            }

            return canSell;
        }

        /// <summary>
        /// Requires no blueprint yet, at least one copy and a blueprintable model; starting items
        /// need 2 or more copies, matching the CanSell rule.
        /// </summary>
        public bool CanBlueprint(string id)
        {
            if (!_repository.ContainsKey(id))
                return false;

            RepositoryItem itemInQuestion = _repository[id];

            if (HasBlueprint(id) || itemInQuestion.NumOwned <= 0 || !itemInQuestion.IsBlueprintable)
            {
                return false;
            }

            return !CheckForBaseItem(id) || itemInQuestion.NumOwned > 1;
        }

        /// <summary>
        /// Only allowed while no copy is owned. The discount multiplies the price, so price 200
        /// with discount 0.75 needs at least 150 money. The comparison uses the unrounded product,
        /// while BuyItem charges the rounded one.
        /// </summary>
        public bool CanBuy(string id, float discount = 1f)
        {
            bool canBuy = false;
            if (!_repository.ContainsKey(id))
                return canBuy;

            RepositoryItem itemInQuestion = _repository[id];

            if (itemInQuestion.NumOwned < 1 &&
                itemInQuestion.model.priceBuying * discount <= GameView.Instance.GameStatusManager.CurrentMoney)
            {
                canBuy = true;
            }

            return canBuy;
        }

        public void SetItemInvented(string id)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                if(item == null)
                {
                    return;
                }
                item.Invented = true;
                _repository[id] = item;
            }
        }

        public void SetItemSeen(string id)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                if(item == null)
                {
                    return;
                }
                item.SeenInInventory = true;
                _repository[id] = item;
            }
        }

        /// <summary>
        /// CanSell is checked again here, and because it rejects NONE, the analytics event always
        /// carries one of the three sell actions. The item reference is taken before removal, so
        /// its model supplies the sale price.
        /// </summary>
        public void SellItem(string id, ItemModel.ItemType type)
        {
            if (!_repository.ContainsKey(id))
                return;

            RepositoryItem item = _repository[id];
            if (!CanSell(id, type))
                return;
            AnalyticsCommon.EvAction action = AnalyticsCommon.EvAction.NONE;
            switch (type)
            {
                case ItemModel.ItemType.Item:
                    RemoveOwnedItem(id, ItemModel.ItemType.Item);
                    // Each sale removes a single unit and credits the model's selling price for
                    // that type.
                    GameView.Instance.GameStatusManager.ChangeCurrentMoney(item.model.priceSelling);
                    Announcer.Instance.ShowFlash($"{GameView.Instance.LanguageManager.Get(item.model.name)} " +
                                                 GameView.Instance.LanguageManager.Get(
                                                     "MODAL_TEXT_ANNOUNCEMENT_SOLDSUCCESSFULLY"), true);
                    action = AnalyticsCommon.EvAction.SellItem;
                    break;

                case ItemModel.ItemType.Scrap:
                    RemoveOwnedItem(id, ItemModel.ItemType.Scrap);
                    GameView.Instance.GameStatusManager.ChangeCurrentMoney(item.model.scrapPriceSelling);
                    Announcer.Instance.ShowFlash($"{GameView.Instance.LanguageManager.Get(item.model.name)} " +
                                                 GameView.Instance.LanguageManager.Get(
                                                     "MODAL_TEXT_ANNOUNCEMENT_SOLDSUCCESSFULLY"), true);
                    action = AnalyticsCommon.EvAction.SellScrap;
                    break;

                case ItemModel.ItemType.Blueprint:
                    // With Blueprint type, RemoveOwnedItem clears HasBlueprintOwned.
                    RemoveOwnedItem(id, ItemModel.ItemType.Blueprint);
                    GameView.Instance.GameStatusManager.ChangeCurrentMoney(item.model.blueprintPriceSelling);
                    Announcer.Instance.ShowFlash($"{GameView.Instance.LanguageManager.Get(item.model.name)} " +
                                                 GameView.Instance.LanguageManager.Get(
                                                     "MODAL_TEXT_ANNOUNCEMENT_BLUEPRINTSOLDSUCC"), true);
                    action = AnalyticsCommon.EvAction.SellBlueprint;
                    break;
            }

            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.InventoryInteraction, action, id, -1L);
        }

        /// <summary>
        /// After the scrap and money check, marks EverOwned, deducts the build price, removes
        /// scrapsNeededToBuild scraps and adds one copy. Example: 4 needed of 6 held and price 100
        /// with 250 money leaves 2 scraps, 150 money and one more copy.
        /// </summary>
        public void CraftItem(string id)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                if (item.NumScrapsOwned >= item.model.scrapsNeededToBuild &&
                    GameView.Instance.GameStatusManager.CurrentMoney >= item.model.scrapBuildingPrice)
                {
                    item.EverOwned = true;
                    GameView.Instance.GameStatusManager.ChangeCurrentMoney(-item.model.scrapBuildingPrice);
                    RemoveOwnedItem(item.ID, ItemModel.ItemType.Scrap, item.model.scrapsNeededToBuild);
                    AddOwnedItem(item.ID, ItemModel.ItemType.Item);
                    AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.InventoryInteraction,
                        AnalyticsCommon.EvAction.CraftItem, id, -1L);
                }
            }
        }

        /// <summary>
        /// Marks EverOwned, adds one copy and, unless saveIt is false, saves every registered
        /// saveable through SaveAll.
        /// </summary>
        public void AddItem(string id, bool saveIt = true)
        {
            if (!_repository.ContainsKey(id))
                return;

            RepositoryItem item = _repository[id];
            item.EverOwned = true;
            AddOwnedItem(item.ID, ItemModel.ItemType.Item);
            if (saveIt)
            {
                SingletonSaveSystem.Instance.SaveAll();
            }
        }

        /// <summary>
        /// Decrements the shared object directly rather than through ChangeAmountOfItem, so no stat
        /// is counted. Nothing happens when no copy is owned; otherwise a save follows.
        /// </summary>
        public void RemoveItem(string id)
        {
            if (!_repository.ContainsKey(id))
                return;

            RepositoryItem item;
            _repository.TryGetValue(id, out item);

            if (item.NumOwned <= 0)
                return;

            item.NumOwned -= 1;

            SingletonSaveSystem.Instance.SaveAll();
        }

        /// <summary>
        /// No CanBuy check is made here, so the caller must make sure the purchase is allowed. The
        /// charge is the discounted price rounded with Mathf.RoundToInt, e.g. 150 × 0.9 = 135.
        /// </summary>
        public void BuyItem(string id, float discount = 1f)
        {
            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];
                item.EverOwned = true;
                int price = Mathf.RoundToInt(item.model.priceBuying * discount);
                GameView.Instance.GameStatusManager.ChangeCurrentMoney(-price);
                AddOwnedItem(item.ID, ItemModel.ItemType.Item);
                Announcer.Instance.ShowFlash($"{GameView.Instance.LanguageManager.Get(item.model.name)} " +
                                             GameView.Instance.LanguageManager.Get(
                                                 "MODAL_TEXT_ANNOUNCEMENT_BOUGHTSUCCESSFULLY"), true);
            }

            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.InventoryInteraction, AnalyticsCommon.EvAction.BuyItem, id, -1L);
        }

        /// <summary>
        /// Does nothing when a blueprint is already owned or no copy is held; otherwise one copy is
        /// consumed whether or not the roll succeeds. The roll divided by 1000 is compared with
        /// blueprintableProbability, so a roll of 80 gives 0.08, which passes the default 0.1. The
        /// blueprintable flag and the starting-item rule from CanBlueprint are not applied here.
        /// </summary>
        public bool TryBlueprint(string id)
        {
            var success = false;

            if (_repository.ContainsKey(id))
            {
                RepositoryItem item = _repository[id];

                if (!item.HasBlueprintOwned)
                    if (item.NumOwned > 0)
                    {
                        RemoveOwnedItem(item.ID, ItemModel.ItemType.Item);

                        if (RandomHash.RandomInt(1000) / 1000.0f <= item.model.blueprintableProbability)
                        {
                            success = true;
                            AddOwnedBlueprint(item.ID);
                            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.InventoryInteraction,
                                AnalyticsCommon.EvAction.BlueprintSuccess, id, -1L);
                        }
                        else
                        {
                            // On failure, scraps come back as ceil(scrapsNeededToBuild ×
                            // Blueprint_Fail_Scrap_Return_Factor), the same rounding as
                            // CrashOwnedItem.
                            int scrapAmount =
                                (int)Mathf.Ceil(item.model.scrapsNeededToBuild *
                                                PlayerSettings.Blueprint_Fail_Scrap_Return_Factor);
                            AddOwnedItem(item.ID, ItemModel.ItemType.Scrap, scrapAmount);
                            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.InventoryInteraction,
                                AnalyticsCommon.EvAction.BlueprintFail, id, -1L);
                        }
                    }
            }

            return success;
        }

        #endregion Network Commands

        #region Extensions

        public enum ItemView
        {
            OWNED,
            ALL
        }

        /// <summary>
        /// A duplicate ID is ignored, so the first item added under an ID is kept.
        /// </summary>
        private void AddItemToRepository(RepositoryItem item)
        {
            if (!_repository.ContainsKey(item.ID))
                _repository.Add(item.ID, item);
        }

        #region Helper Functions

        /// <summary>
        /// Covers only the six starting slots; AdditionlStartingItems are not treated as base
        /// items.
        /// </summary>
        private bool CheckForBaseItem(string id)
        {
            if (id == GameModeSettings.Current.Start_Chassis || id == GameModeSettings.Current.Start_Wings ||
                id == GameModeSettings.Current.Start_Engine || id == GameModeSettings.Current.Start_Alternate_Weapon ||
                id == GameModeSettings.Current.Start_Primary_Weapon ||
                id == GameModeSettings.Current.Start_Secondary_Weapon)
                return true;

            return false;
        }

        #endregion Helper Functions

        #endregion Extensions
    }
}
