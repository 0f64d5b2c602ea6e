/*
 * Rolls weighted random loot and turns it into prefabs to spawn, plus a test component that
 * samples those rolls and shows how often each outcome came up. LootManager first checks a
 * percentage drop chance, then walks a running sum of rarity weights to pick one Loot entry.
 * GetPrefab then maps that entry's type to prefabs from ItemManagerView.Instance or the game
 * inventory and repeats the prefab for the drop count. The result is a LootContainer holding the
 * type, ID and prefab array. DropRateTester calls GetLoot repeatedly, counts the results by ID or
 * type name, and lays them out in an immediate-mode GUI grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evdarel.Items
{
    public class DropRateTester : MonoBehaviour
    {
        public LootManager lootManager;

        [Header("Testing Attributes")]
        public int iterations;
        string desiredIterations;


        /// <summary>
        /// Counts keyed by loot ID, or by type name when the ID is empty; OnGUI draws from this.
        /// </summary>
        Dictionary<string, LootInfo> lootResults;
        /// <summary>
        /// Float sum of every configured weight, used to scale drop counts back into the range of
        /// the weights.
        /// </summary>
        float totalRarity;
        /// <summary>
        /// Set after a run started by R so that repeated events for the same press don't start
        /// another run; any other key event clears it.
        /// </summary>
        bool startedBench;
        void runBench()
        {
            lootResults = new Dictionary<string, LootInfo>();
            totalRarity = 0;
            // Expected weight per key, keyed the same way as the counts. Add throws on a duplicate
            // key, so the run stops if two entries share an ID, two entries without an ID share a
            // type, or an entry is keyed NONE.
            Dictionary<string, int> raritys = new Dictionary<string, int>();
            foreach (var loot in lootManager.dropItems)
            {
                if (loot.lootID == string.Empty)
                {
                    raritys.Add(loot.lootType.ToString(), loot.lootRarity);
                }
                else
                {
                    raritys.Add(loot.lootID, loot.lootRarity);
                }
                totalRarity += loot.lootRarity;
            }
            // The no-drop outcome gets what is left of the drop chance as its weight: a 30 percent
            // chance lists NONE with 70.
            raritys.Add(Loot.LootType.NONE.ToString(), 100 - lootManager.dropPropbabilty);
            for (var i = 0; i < iterations; i++)
            {
                var lootItem = lootManager.GetLoot();

                // A roll that dropped nothing comes back with a null ID, so it is folded into the
                // NONE key. A chosen entry whose lootID is null is folded in the same way.
                if (lootItem.ID == null)
                {
                    lootItem.Type = Loot.LootType.NONE;
                    lootItem.ID = string.Empty;
                }

                string lootID = lootItem.ID;
                if (lootID == string.Empty)
                {
                    lootID = lootItem.Type.ToString();
                }

                if (!lootResults.ContainsKey(lootID))
                {
                    lootResults.Add(lootID, new LootInfo { ID = lootID, type = lootItem.Type, rarity = raritys[lootID], count = 1 });
                }
                else
                {
                    // LootInfo is a class, so incrementing the fetched reference updates the
                    // stored count without writing it back.
                    var lootInfo = lootResults[lootID];
                    lootInfo.count++;
                }

            }
        }

        public void Start()
        {
            // Seeds the text field with the inspector value and runs one benchmark, so results
            // show from the first frame.
            desiredIterations = iterations.ToString();
            runBench();
        }

        public void OnGUI()
        {
            var e = Event.current;
            GUILayout.BeginVertical();
            { //TOP
                GUILayout.BeginHorizontal();
                {
                    // Input is capped at 25 characters. When R is pressed the text must parse as
                    // an int, or int.Parse throws.
                    desiredIterations = GUILayout.TextField(desiredIterations, 25);
                    GUILayout.Label("Press R to run Benchmark");
                    if (e.isKey && e.keyCode == KeyCode.R)
                    {
                        if (!startedBench)
                        {
                            startedBench = true;
                            iterations = int.Parse(desiredIterations);
                            runBench();
                        }
                    }
                    else if (e.isKey && e.keyCode != KeyCode.R)
                    {
                        startedBench = false;
                    }
                }
                GUILayout.EndHorizontal();
            }

            // There are no counts when iterations is zero. The vertical group is still closed here
            // so that begin and end calls stay paired.
            if (lootResults.Count == 0)
            {
                GUILayout.EndVertical();
                return;
            }
            //ROWS
            int rowIndex = 4;
            // rowIndex is the number of boxes per row. Starting columnIndex at that value makes
            // the first box open a new row.
            int columnIndex = rowIndex;
            foreach (var lootInfo in lootResults.Values)
            {
                //COLITEM
                if (columnIndex >= rowIndex)
                {
                    GUILayout.BeginHorizontal();
                    columnIndex = 0;
                }
                // Actual rarity rescales the drop count to the weight total: with weights summing
                // to 200 and 1000 iterations, 250 drops show 50. Both ratios use float division.
                GUILayout.Box("ID: " + lootInfo.ID +
                    "\nType: " + lootInfo.type +
                    "\nDesired Rarity: " + lootInfo.rarity +
                    "\nActual Rariy: " + totalRarity / iterations * lootInfo.count +
                    "\nDrop Count: " + lootInfo.count + "/" + iterations +
                    "\nDrop Precentage: " + ((float)lootInfo.count / iterations * 100f) + "% \n");
                columnIndex++;

                // A row closes after its fourth box. With six results, the first row closes here
                // and the second row, holding two boxes, closes after the loop.
                if (columnIndex >= rowIndex)
                {
                    GUILayout.EndHorizontal();
                }
            }
            // Closes a partly filled last row. When the count is a multiple of four, columnIndex
            // ends at 4 and no extra close is needed.
            if (columnIndex < rowIndex)
            {
                GUILayout.EndHorizontal();
            }
            GUILayout.EndVertical();
        }


        /// <summary>
        /// One count per key: the weight the tester expected and how many times that key came up.
        /// </summary>
        class LootInfo
        {
            public string ID;
            public Loot.LootType type;
            public int rarity;
            public int count;
        }


    }


    /// <summary>
    /// Drop table set in the inspector. GetLoot reads dropItems and needs ItemManagerView.Instance
    /// and the game inventory to resolve prefabs.
    /// </summary>
    [System.Serializable]
    public class LootManager
    {
        [Tooltip("Probability that the Actor drops something in percent")]
        public int dropPropbabilty;
        public Loot[] dropItems;

        public void SetLoot(Loot[] newLoot)
        {
            dropItems = newLoot;
        }

        /// <summary>
        /// Replaces the whole table with one entry. numberDroped stays 0, which GetPrefab still
        /// treats as one copy.
        /// </summary>
        public void SetSingleLoot(string itemID, int rarity, Loot.LootType loottype)
        {
            var newLoot = new Loot()
            {
                lootID = itemID,
                lootRarity = rarity,
                lootType = loottype
            };
            SetLoot(new Loot[] { newLoot });

        }

        public LootContainer GetLoot()
        {
            LootContainer resultLoot = new LootContainer();
            // A roll above dropPropbabilty returns the empty container: Type keeps its default
            // NONE, ID stays null and Prefabs is empty.
            var landomProb = RandomHash.RandomInt(100);
            if (landomProb > dropPropbabilty)
                return resultLoot;

            // Weights are summed before the empty check; an empty table sums to 0.
            int value = this.GetMaxRarity();
            var random = RandomHash.RandomInt(value);
            var items = this.dropItems.ToList();
            if (items.Count == 0) { return resultLoot; } //USE NOTHING BLYAT
            // Fallback pick: if no running sum reaches the roll, the first entry is used.
            Loot item = items[0];
            var totalRarity = 0;
            //select index based on rarity
            for (int i = 0; i < items.Count; i++)
            {
                // Example: weights 10, 30 and 60 give running sums 10, 40 and 100, so a roll of 25
                // picks the second entry and a roll of 10 picks the first.
                totalRarity += items[i].lootRarity;
                if (random <= totalRarity)
                {
                    item = items[i];
                    break;
                }
            }

            resultLoot.Prefabs = GetPrefab(item).ToArray();
            resultLoot.ID = item.lootID;
            resultLoot.Type = item.lootType;
            return resultLoot;

        }

        /// <summary>
        /// Returns the prefab for the entry's type, repeated numberDroped times. NONE and unlisted
        /// types give an empty list.
        /// </summary>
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
                    // These writes change the WeaponChest on the shared prefab asset, so every
                    // chest spawned from it carries them until the next weapon chest roll
                    // overwrites them. An ID fixes that weapon; an empty ID asks for random
                    // weapons.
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
                        // data is checked for null here, like in the full-item branch.
                        var data = GameView.Instance.Inventory.GetItemByID(loot.lootID);
                        // Unlike the full-item branch there is no fallback, so a missing scrap
                        // prefab leaves the list empty and nothing drops.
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
                            // An unknown ID or a missing item prefab falls back to the generic
                            // pickup.
                            listAsReference.Add(ItemManagerView.Instance.GenericItemPrefab);
                        }
                    }
                    break;
                default:
                    break;
            }

            // A null first prefab, such as an unassigned money prefab, is returned as it is, with
            // no tag and no copies. Otherwise the shared prefab is tagged Pickup and added
            // numberDroped minus one more times: 3 gives three entries, while 0 or 1 leave one.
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
        /// <summary>
        /// Sum of all weights; GetLoot draws its roll against this total.
        /// </summary>
        private int GetMaxRarity()
        {
            int totalRarity = 0;
            for (int i = 0; i < dropItems.Length; i++)
            {
                totalRarity += dropItems[i].lootRarity;
            }
            return totalRarity;
        }


    }

    [Serializable]
    public class Loot
    {
        public enum LootType
        {
            /// <summary>
            /// Default value, so an unset type or an empty container reads as no drop.
            /// </summary>
            NONE,
            ITEM_SCRAPS, //Scrap
            HEALTH,
            MONEY,
            WEAPONCHEST,
            ITEM_FULLITEM
        }
        public LootType lootType;

        /// <summary>
        /// Empty means no specific item; the tester then keys by type, and the weapon chest branch
        /// asks for random weapons.
        /// </summary>
        public string lootID;
        [Tooltip("the lower, the rarer")]
        public int lootRarity;
        /// <summary>
        /// Number of copies of the prefab per roll; values below 2 still produce one.
        /// </summary>
        public int numberDroped;
    }

    /// <summary>
    /// Result of one roll; Prefabs starts as an empty array so callers can loop over it without a
    /// null check.
    /// </summary>
    public class LootContainer
    {
        public Loot.LootType Type { get; set; }
        public string ID { get; set; }
        public Transform[] Prefabs = new Transform[0];

    }

}
