/*
 * Holds the serialized prefab lists and the drop, harpoon, UI and player references that the item
 * manager view reads. It also exposes one combined part list built from five of those arrays. The
 * view indexes that list by position, so the order in which it is built matters to callers.
 */
using UnityEngine;
using System.Linq;
using Evdarel.Items.Crafting;

namespace Evdarel.Items
{
    [System.Serializable]
    public class ItemManagerModel : BaseModel
    {

        [Header("ALL Item Prefabs")]
        [Tooltip("(no ordering requried)")]
        public Transform[] chassisPrefabs;        
        public Transform[] enginePrefabs;
        public Transform[] wingPrefabs;
        public Transform[] weaponPrefabs;
        public Transform[] enemyPrefabs;
        public Transform[] skinPrefabs;
        public BaseCraftable[] baseMaterialPrefabs;
        public CraftedCraftable[] craftablePrefabs;
        public CraftedCraftable[] finalCraftedPrefabs;
        public FishAIView[] fishPrefabs;
        [Header("Drop Prefabs")]
        public Transform moneyPrefab;
        public Transform healthPrefab;
        public Transform weaponChestPrefab;
        public Transform genericItemPrefab;

        [Header("Harpoon")]
        public Transform harpoonPrefab;

        [Header("UI Prefabs")]
        public Transform UIHealthBar;
        public Transform UIHealthCircle;

        [Header("Player")]
        public GameObject Player;
        public GameObject CoOpPlayer;
        public GameObject DiveLevel;

        /// <summary>
        /// Built as a new array on every read, in the fixed order chassis, engine, wing, weapon,
        /// skin; enemy prefabs are left out. Example: with 2 chassis and 3 engines, the first
        /// engine sits at index 2. Concat throws if any of these five arrays is null.
        /// </summary>
        public Transform[] ItemPrefabs
        {
            get
            {
                var parts = chassisPrefabs.Concat(enginePrefabs).ToArray();
                parts = parts.Concat(wingPrefabs).ToArray();
                parts = parts.Concat(weaponPrefabs).ToArray();
                parts = parts.Concat(skinPrefabs).ToArray();
                return parts;
            }
        }
    }
}
