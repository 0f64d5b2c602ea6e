/*
 * Attaches a drop table to a scene object and spawns the rolled pickups around it. GetLoot follows
 * the LootManager selection but has no separate drop chance. It draws RandomInt(100) and walks the
 * running sum of weights, so the weights act as percentage points and any shortfall below 100 is
 * the chance of dropping nothing. GetPrefab turns the chosen entry into prefabs, and DropLoot
 * instantiates each one on a ring layout and passes the type and ID to its PickupView.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Evdarel.Items
{
    public class LootManagerComponent : MonoBehaviour
    {
        [SerializeField]
        private Loot[] _dropItems;

        /// <summary>
        /// Wraps the current array in a new read-only view on each read. A later SetLoot swaps in a
        /// different array, so a wrapper taken earlier still shows the old one.
        /// </summary>
        public ReadOnlyCollection<Loot> DropItems => new ReadOnlyCollection<Loot>(_dropItems);

        public void SetLoot(Loot[] newLoot)
        {
            _dropItems = newLoot;
        }

        public void SetSingleLoot(string itemID, int rarity, Loot.LootType loottype)
        {
            // numberDroped is left at 0, which still spawns one copy.
            Loot[] loots = new Loot[1] { new Loot() { lootID = itemID, lootRarity = rarity, lootType = loottype } };
            SetLoot(loots);

        }

        public LootContainer GetLoot()
        {
            LootContainer resultLoot = new LootContainer();

            if (_dropItems.Length == 0)
            {
                return resultLoot;
            }

            var random = RandomHash.RandomInt(100);
            Loot item = null;
            var totalRarity = 0;

            for (int i = 0; i < _dropItems.Length; i++)
            {
                totalRarity += _dropItems[i].lootRarity;
                // Example: weights 20 and 30 give running sums 20 and 50. A roll of 35 picks the
                // second entry, and a roll of 70 matches none.
                if (random <= totalRarity)
                {
                    item = _dropItems[i];
                    break;
                }
            }

            // No running sum reached the roll, so the object drops nothing.
            if (item == null)
            {
                return resultLoot;
            }

            resultLoot.Prefabs = GetPrefab(item).ToArray();
            resultLoot.ID = item.lootID;
            resultLoot.Type = item.lootType;
            return resultLoot;

        }

        List<Transform> GetPrefab(Loot loot)
        {
            var listAsReference = new List<Transform>();
            switch (loot.lootType)
            {
                case Loot.LootType.MONEY:
                    listAsReference.Add(ItemManagerView.Instance.MoneyPrefab);
                    break;
                case Loot.LootType.HEALTH:
                    listAsReference.Add(ItemManagerView.Instance.HealthPrefab);
                    break;
                case Loot.LootType.WEAPONCHEST:
                    // These writes go to the shared prefab asset, so each spawned chest copies
                    // whatever the latest weapon chest roll set.
                    if (loot.lootID != string.Empty)
                    {
                        ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().TempWeaponID = loot.lootID;
                        ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().ForceRandomWeapons = false;
                    }
                    else
                    {
                        ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().ForceRandomWeapons = true;
                    }
                    listAsReference.Add(ItemManagerView.Instance.WeaponChestPrefab);
                    break;
                case Loot.LootType.ITEM_SCRAPS:
                    {
                        var data = GameView.Instance.Inventory.GetItemByID(loot.lootID);
                        // There is no fallback here: a missing scrap prefab leaves the list empty.
                        if (data != null && data.model != null && data.model.gameScrapPrefab != null)
                        {
                            listAsReference.Add(data.model.gameScrapPrefab);
                        }
                    }
                    break;
                case Loot.LootType.ITEM_FULLITEM:
                    {
                        var data = GameView.Instance.Inventory.GetItemByID(loot.lootID);
                        if (data != null && data.model != null && data.model.gameItemPrefab != null)
                        {
                            listAsReference.Add(data.model.gameItemPrefab);
                        }
                        else
                        {
                            listAsReference.Add(ItemManagerView.Instance.GenericItemPrefab);
                        }
                    }
                    break;
                default:
                    break;
            }
            // Tags the shared prefab Pickup and repeats it for the drop count; a null first prefab
            // is passed on untouched.
            if (listAsReference.Count > 0 && listAsReference[0] != null)
            {
                listAsReference[0].tag = "Pickup";
                for (var i = 0; i < loot.numberDroped - 1; i++)
                {
                    listAsReference.Add(listAsReference[0]);
                }
            }
            return listAsReference;
        }
        private int GetMaxRarity()
        {
            int totalRarity = 0;
            for (int i = 0; i < _dropItems.Length; i++)
            {
                totalRarity += _dropItems[i].lootRarity;
            }
            return totalRarity;
        }

        /// <summary>
        /// Rolls once and spawns every resolved prefab; an empty roll spawns nothing.
        /// </summary>
        public void DropLoot()
        {
            var itemList = GetLoot();

            for (int i = 0; i < itemList.Prefabs.Length; i++)
            {
                Vector3 ourLocation = transform.position;
                // Places pickups in rings of three, 120 degrees apart, with each ring turned 60
                // degrees further and set 2 units further out. Example: i 0, 1 and 2 land at 60,
                // 180 and 300 degrees at radius 2, and i 3, 4 and 5 at 120, 240 and 360 degrees at
                // radius 4. Angles turn about the up axis from the object's forward.
                Vector3 randomVector = Quaternion.AngleAxis(120 * i + 60f * (Mathf.Floor(i / 3f) + 1), Vector3.up) * transform.forward;
                ourLocation += randomVector.normalized * 2f * (Mathf.Floor(i / 3f) + 1);

                // Full items always spawn the generic pickup; the resolved item prefab reaches it
                // only through SetupLootOverride.
                var obj = Instantiate(itemList.Type != Loot.LootType.ITEM_FULLITEM ? itemList.Prefabs[i] : ItemManagerView.Instance.GenericItemPrefab, ourLocation, Quaternion.identity);
                var pickupView = obj.GetComponent<PickupView>();
                if (pickupView != null)
                {
                    // The check compares names, so a resolved prefab with the same name as the
                    // generic prefab takes the plain SetupLoot path.
                    if (itemList.Type == Loot.LootType.ITEM_FULLITEM
                        && itemList.Prefabs[i].name != ItemManagerView.Instance.GenericItemPrefab.name)
                    {
                        pickupView.SetupLootOverride(itemList.Type, itemList.ID, itemList.Prefabs[i].gameObject);
                    }
                    else
                    {
                        pickupView.SetupLoot(itemList.Type, itemList.ID);
                    }
                }
                else
                {
                    // The object stays spawned even without a PickupView; only an error is logged.
                    Debug.LogError("Wanted to SetupLoot on: " + obj + " but it has no PickupView!");
                }
            }
        }
    }


}
