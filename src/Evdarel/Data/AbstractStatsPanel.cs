/*
 * Shared helpers for stats panels whose subclasses fill themselves in Populate. The properties
 * each filter the encyclopedia's current run down to one entry interface, and CalculateFishRarity
 * tallies the fish among them by rarity. For icon lists, BulkItems turns a list of item IDs into
 * per-ID counts. The two Setup methods then instantiate one prefab copy per ID under a parent and
 * pick a sprite by the requested type and the item's notUsable flag. They hand sprite, count and
 * crossout to the copy's ListingScrapPanel. SetupItemIcons orders the entries by craftable rarity
 * first, and ClearPanel removes earlier icons.
 */
using System.Collections.Generic;
using UnityEngine;
using Evdarel;
using System.Linq;
using Evdarel.Items;
using Evdarel.Items.Crafting;
using static Evdarel.Items.ItemModel;

namespace Evdarel.Data
{
    public abstract class AbstractStatsPanel : MonoBehaviour
    {
        public abstract void Populate();
        protected EncyclopediaList CurrentRunFishes
        {
            get
            {
                return Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaFishEntry>();
            }
        }
        protected EncyclopediaList CurrentRunEnemies
        {
            get
            {
                return Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaEnemyEntry>();
            }
        }
        protected EncyclopediaList CurrentRunPickups
        {
            get
            {
                return Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaPickupEntry>();
            }
        }
        protected EncyclopediaList CurrentRunBait
        {
            get
            {
                // Returns the entries of the current run that implement IEncyclopediaWhaleEntry.
                return Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaWhaleEntry>();
            }
        }
        /// <summary>
        /// Adds one prefab instance per entry with its count. An item without a shopPrefab is
        /// skipped and its instance is destroyed.
        /// </summary>
        protected void SetupScrapIcons(Transform prefab, Transform parent, Dictionary<string, int> pickedScraps, ItemModel.ItemType type, bool crossout = false)
        {
            foreach (KeyValuePair<string, int> keyValuePair in pickedScraps)
            {
                RepositoryItem itemByID = GameView.Instance.Inventory.GetItemByID(keyValuePair.Key);
                // The copy is created and parented before the sprite check, so a skipped entry
                // still exists until Destroy runs at the end of the frame. SetParent keeps the
                // world scale, so localScale is reset to one afterwards.
                Transform transform = UnityEngine.Object.Instantiate<Transform>(prefab);
                transform.SetParent(parent);
                transform.localScale = Vector3.one;
                // Skip this entry and remove its instance; the remaining entries still get icons.
                if (itemByID.model.shopPrefab == null)
                {
                    UnityEngine.Object.Destroy(transform.gameObject);
                    continue;
                }
                Sprite iconToUse = itemByID.model.shopPrefab;
                // The null check above applies to every type, so a Scrap or Blueprint entry is
                // skipped when shopPrefab is missing, even though it would show another sprite.
                // Any type other than the three cases keeps shopPrefab.
                switch (type)
                {
                    case ItemModel.ItemType.Scrap:
                        if (itemByID.notUsable)
                        {
                            iconToUse = itemByID.model.unknownScrapPrefab;
                        }
                        else
                        {
                            iconToUse = itemByID.model.shopScrapPrefab;
                        }
                        break;
                    case ItemModel.ItemType.Blueprint:
                        if (itemByID.notUsable)
                        {
                            iconToUse = itemByID.model.unknownBlueprintPrefab;
                        }
                        else
                        {
                            iconToUse = itemByID.model.shopBlueprintPrefab;
                        }
                        break;
                    case ItemModel.ItemType.Item:
                        iconToUse = itemByID.model.shopPrefab;
                        break;
                }
                // The prefab must carry a ListingScrapPanel on its root; otherwise GetComponent
                // returns null and Setup throws.
                ListingScrapPanel component = transform.GetComponent<ListingScrapPanel>();
                component.Setup(iconToUse, keyValuePair.Value, crossout);
            }
        }

        /// <summary>
        /// Sorts a copy ordered by rarity and returns a new dictionary built in that order.
        /// </summary>
        private Dictionary<string, int> sortItems(Dictionary<string, int> items)
        {
            // Convert the dictionary to a list of key-value pairs and then sort it
            var sortedList = items.ToList();
            // Items with no matching craftable rank as -1, so they come first: rarities 2, -1 and
            // 0 come out in the order -1, 0, 2. List.Sort is not stable, so entries of equal
            // rarity may end up in any order.
            sortedList.Sort((pair1, pair2) =>
            {
                // Get the rarity for each item ID using a helper method
                int rarity1 = getCraftableRarity(pair1.Key);
                int rarity2 = getCraftableRarity(pair2.Key);
                // Sort based on craftable rarity
                return rarity1.CompareTo(rarity2);
            });

            // Builds a new dictionary from the sorted pairs; the caller's dictionary is not
            // changed.
            return sortedList.ToDictionary(pair => pair.Key, pair => pair.Value);
        }
        private int getCraftableRarity(string id)
        {
            // Each call copies AllCraftables into a list and scans it for the first matching
            // ItemID. The sort calls this twice per comparison.
            BaseCraftable craftable = ItemManagerView.Instance.AllCraftables.ToList().Find(b => b.ItemID == id);
            if (craftable != null)
            {
                return craftable.Rarity;
            }
            return -1;
        }
        protected void SetupItemIcons(Transform prefab, Transform parent, Dictionary<string, int> pickedItems, ItemModel.ItemType type, bool crossout = false)
        {
            // Reassigning the parameter leaves the caller's dictionary as it was.
            pickedItems = sortItems(pickedItems);
            foreach (KeyValuePair<string, int> keyValuePair in pickedItems)
            {
                RepositoryItem itemByID = GameView.Instance.Inventory.GetItemByID(keyValuePair.Key);
                Transform transform = UnityEngine.Object.Instantiate<Transform>(prefab);
                transform.SetParent(parent);
                transform.localScale = Vector3.one;
                // Unlike SetupScrapIcons, a missing shopPrefab does not skip the entry. For
                // ItemType.Item the sprite simply stays null, while Scrap and Blueprint pick their
                // own sprite anyway.
                Sprite iconToUse = null;
                if (itemByID.model.shopPrefab != null)
                {
                    iconToUse = itemByID.model.shopPrefab;
                }
                switch (type)
                {
                    case ItemModel.ItemType.Scrap:
                        if (itemByID.notUsable)
                        {
                            iconToUse = itemByID.model.unknownScrapPrefab;
                        }
                        else
                        {
                            iconToUse = itemByID.model.shopScrapPrefab;
                        }
                        break;
                    case ItemModel.ItemType.Blueprint:
                        if (itemByID.notUsable)
                        {
                            iconToUse = itemByID.model.unknownBlueprintPrefab;
                        }
                        else
                        {
                            iconToUse = itemByID.model.shopBlueprintPrefab;
                        }
                        break;
                    case ItemModel.ItemType.Item:
                        iconToUse = itemByID.model.shopPrefab;
                        break;
                }
                ListingScrapPanel component = transform.GetComponent<ListingScrapPanel>();
                component.Setup(iconToUse, keyValuePair.Value, crossout);
            }
        }
        /// <summary>
        /// Counts how often each ID occurs, in the shape the icon methods take. ["a", "b", "a"]
        /// gives a → 2 and b → 1, and an empty list gives an empty dictionary.
        /// </summary>
        protected Dictionary<string, int> BulkItems(List<string> itemList)
        {
            Dictionary<string, int> dictionary = new();

            foreach (string text in itemList)
            {
                if (dictionary.ContainsKey(text))
                {
                    dictionary[text]++;
                }
                else
                {
                    dictionary.Add(text, 1);
                }
            }

            return dictionary;
        }
        protected void ClearPanel(Transform t)
        {
            // Runs from the last child down. Destroy is deferred, so the children still count in
            // childCount until the frame ends.
            for (int i = t.childCount - 1; i >= 0; i--)
            {
                UnityEngine.Object.Destroy(t.GetChild(i).gameObject);
            }
        }
        protected int[] CalculateFishRarity()
        {
            EncyclopediaList currentRunFishes = CurrentRunFishes;
            // Indexes 0 to 3 hold LOW, MEDIUM, HIGH and LEGENDARY; a fish with any other rarity is
            // not counted. Two LOW fish and one LEGENDARY fish give [2, 0, 0, 1].
            int[] rarityCounts = new int[4];
            foreach (IEncyclopediaFishEntry encyclopediaFishEntry in currentRunFishes)
            {
                switch (encyclopediaFishEntry.GetRarity())
                {
                    case FishAIModel.FishRarity.LOW:
                        rarityCounts[0]++;
                        break;
                    case FishAIModel.FishRarity.MEDIUM:
                        rarityCounts[1]++;
                        break;
                    case FishAIModel.FishRarity.HIGH:
                        rarityCounts[2]++;
                        break;
                    case FishAIModel.FishRarity.LEGENDARY:
                        rarityCounts[3]++;
                        break;
                }
            }
            return rarityCounts;
        }
    }
}
