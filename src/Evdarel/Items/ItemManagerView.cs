/*
 * Serves as a lookup hub for item prefabs and data tables: it passes prefabs through from its
 * model and finds table rows by ID. A static Instance is set when a view is constructed, and the
 * loot code reads drop prefabs through it, so a view must exist before loot is resolved. Each
 * table lookup scans its data array from the start and yields null when no row matches.
 */
using Evdarel.Items.Crafting;
using System.Linq;
using UnityEngine;
namespace Evdarel.Items
{
    public class ItemManagerView : BaseView<ItemManagerModel, ItemManagerController>
    {
        /// <summary>
        /// Every constructed view overwrites this, so the last one built wins.
        /// </summary>
        public static ItemManagerView Instance;

        public Planes PlanesData;
        public Enemies EnemiesData;
        public Weapons WeaponsData;
        public BaseMaterials BaseCraftingData;
        public CraftedObjects CraftingData;
        public PlaneItems PlaneItemsData;
        public Fish FishData;

        public ItemManagerView()
        {
            Instance = this;
        }

        public Transform MoneyPrefab => Model.moneyPrefab;
        public Transform HealthPrefab => Model.healthPrefab;
        public Transform WeaponChestPrefab => Model.weaponChestPrefab;
        public Transform HarpoonPrefab => Model.harpoonPrefab;
        public Transform GenericItemPrefab => Model.genericItemPrefab;
        public Transform[] SkinPrefab => Model.skinPrefabs;
        public FishAIView[] FishPrefab => Model.fishPrefabs;
        /// <summary>
        /// Joins base materials, craftable prefabs and final crafted prefabs, in that order, into a
        /// fresh array on each read.
        /// </summary>
        public BaseCraftable[] AllCraftables
        {
            get
            {
                var baseTmp = Model.baseMaterialPrefabs.Concat(Model.craftablePrefabs).ToArray();
                var objects = baseTmp.Concat(Model.finalCraftedPrefabs).ToArray();
                return objects;
            }
        }
        public BaseCraftable[] BaseMaterials => Model.baseMaterialPrefabs;
        public Transform[] ItemPrefabs => Model.ItemPrefabs;


        /// <summary>
        /// Matches on ID with string.Equals, which is ordinal and case-sensitive, and returns null
        /// if no row matches. A row whose ID is null makes the Equals call throw.
        /// </summary>
        public PlanesData GetPlanesData(string id)
        {
            var data = PlanesData.dataArray.ToList().Find(e => e.ID.Equals(id));
            return data;
        }

        public EnemiesData GetEnemyData(string id)
        {
            var data = EnemiesData.dataArray.ToList().Find(e => e.ID.Equals(id));
            return data;
        }

        public WeaponsData GetWeaponsData(string id)
        {
            var data = WeaponsData.dataArray.ToList().Find(e => e.ID.Equals(id));
            return data;
        }

        /// <summary>
        /// Matches on Idname rather than ID, unlike the plane, enemy, weapon and fish lookups.
        /// </summary>
        public BaseMaterialsData GetBaseMaterialData(string id)
        {
            var data = BaseCraftingData.dataArray.ToList().Find(e => e.Idname.Equals(id));
            return data;
        }
        public FishData GetFishData(string id)
        {
            return FishData.dataArray.FirstOrDefault(e => e.ID.Equals(id));
        }
        /// <summary>
        /// Searches base material prefabs first and then craftable prefabs, by Unity object name.
        /// Final crafted prefabs are not searched, and null comes back when neither list has the
        /// name. A base material and a craftable that share a name resolve to the base material.
        /// </summary>
        public BaseCraftable GetCraftable(string id)
        {
            var data = Model.baseMaterialPrefabs.ToList().Find(e => e.name.Equals(id));
            if (data == null)
            {
                data = Model.craftablePrefabs.ToList().Find(e => e.name.Equals(id));
            }
            return data;
        }
        public CraftedCraftable GetCraftable(string[] ingredients)
        {
            // Each pass keeps only the recipes whose StringReceipe contains the current
            // ingredient, so what is left contains every ingredient. ToList runs each filter
            // immediately, while i still refers to that ingredient.
            var data = Model.craftablePrefabs.ToList();
            for (int i = 0; i < ingredients.Length; i++)
            {
                data = data.Where(e => e.StringReceipe.Contains(ingredients[i])).ToList();
            }

            // Only an unambiguous match is returned: for Iron and Wood, a single recipe holding
            // both comes back, while zero or two such recipes give null. An empty ingredient array
            // keeps every craftable, so a recipe is returned only when exactly one exists.
            if (data.Count == 1)
            {
                return data.SingleOrDefault();
            }
            else if (data.Count > 1)
            {

                return null;
            }
            return null;

        }
        public CraftedObjectsData GetCraftableData(string id)
        {
            var data = CraftingData.dataArray.ToList().Find(e => e.Idname.Equals(id));
            return data;
        }

        public PlaneItemsData GetFinalCraftingData(string id)
        {
            var data = PlaneItemsData.dataArray.ToList().Find(e => e.Idname.Equals(id));
            return data;
        }

        /// <summary>
        /// Builds the combined list from the model for the check and again for the read. An index
        /// at or past its length gives null, and the index must not be negative.
        /// </summary>
        public Transform GetPrefabAt(int index)
        {
            if(index < Model.ItemPrefabs.Length)
            {
                return Model.ItemPrefabs[index];
            }
            else
            {
                return null;
            }
        }

    }
}
