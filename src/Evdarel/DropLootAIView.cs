/*
 * Plane AI view that keeps a record of what it picks up in the model's CollectedLoot list and can
 * drop that loot again when it dies. PickupPickup and IncreaseFishCount add entries during play.
 * If DropCarriedLoot is set, OnDeath walks the list in order, maps each entry's LootType to a
 * prefab, and places each prefab on expanding rings around the plane. Each spawned prefab is set
 * up through PickupView.SetupLoot, and the base death handling runs after that. Entries whose type
 * yields no prefab are skipped.
 */
using Evdarel.Items;
using static Evdarel.Items.Loot;
using UnityEngine;

namespace Evdarel
{
    public class DropLootAIView<M, C> : GenericPlaneAIViewInverseProxy<M, C>, IFishCollector where M : DropLootAIModel where C : PlaneAIController<M>, new()
    {
        #region ViewImplementation
        public override void OnDeath()
        {
            // Without DropCarriedLoot the loot list is ignored and only the base death handling
            // runs.
            if (!Model.DropCarriedLoot)
            {
                base.OnDeath();
                return;
            }

            // Drops go on rings of lootSectionSize slots. The ring index is counter /
            // lootSectionSize, and that ring's radius is dist times (ring + 1).
            float dist = 2;
            int lootSectionSize = 3;
            int counter = 0;
            foreach (PickupModel pu in Model.CollectedLoot)
            {
                Transform lootPrefab = null;

                switch (pu.LootType)
                {
                    case LootType.HEALTH:
                        lootPrefab = ItemManagerView.Instance.HealthPrefab;
                        break;

                    case LootType.MONEY:
                        lootPrefab = ItemManagerView.Instance.MoneyPrefab;
                        break;

                    // The weapon settings are written onto the shared prefab before Instantiate,
                    // so the clone carries them. An entry with an ID gets that fixed weapon, and
                    // an empty ID switches the chest to random weapons.
                    case LootType.WEAPONCHEST:
                        if (pu.ID != string.Empty)
                        {
                            ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().TempWeaponID = pu.ID;
                            ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().ForceRandomWeapons = false;
                        }
                        else
                        {
                            ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().ForceRandomWeapons = true;
                        }
                        lootPrefab = ItemManagerView.Instance.WeaponChestPrefab;
                        break;

                    // Scraps and full items both look up the entry's ID in the inventory and spawn
                    // that item's gameScrapPrefab. If the model or prefab is missing, lootPrefab
                    // stays null.
                    case LootType.ITEM_SCRAPS:
                        var itemscrap = GameView.Instance.Inventory.GetItemByID(pu.ID);
                        if (itemscrap.model != null && itemscrap.model.gameScrapPrefab != null)
                        {
                            lootPrefab = itemscrap.model.gameScrapPrefab;
                        }

                        break;

                    case LootType.ITEM_FULLITEM:
                        var itemfull = GameView.Instance.Inventory.GetItemByID(pu.ID);
                        if (itemfull.model != null && itemfull.model.gameScrapPrefab != null)
                        {
                            lootPrefab = itemfull.model.gameScrapPrefab;
                        }

                        break;
                }

                // A skipped entry does not advance counter, so only drops that are actually
                // spawned take ring slots.
                if (lootPrefab == null)
                {
                    continue;
                }

                Vector3 diveSucessorSpawn = this.transform.position;
                // Both divisions are integer ones, so the angle is 120 degrees per slot plus 60
                // degrees times (ring + 1), turned about world up from the plane's forward. For
                // example, counters 0, 1 and 2 land at 60, 180 and 300 degrees at radius 2, and
                // counter 3 starts ring 1 at 480, i.e. 120 degrees, at radius 4.
                Vector3 offset = Quaternion.AngleAxis((360 / lootSectionSize) * counter + (360f / lootSectionSize / 2f) * (Mathf.Floor(counter / lootSectionSize) + 1), Vector3.up) * this.transform.forward;
                diveSucessorSpawn += offset.normalized * dist * (Mathf.Floor(counter / lootSectionSize) + 1);
                counter++;

                Transform loot = Instantiate<Transform>(lootPrefab, diveSucessorSpawn, Quaternion.identity);

                if (loot != null)
                {
                    PickupView puView = loot.GetComponent<PickupView>();
                    if (puView != null)
                    {
                        // The spawned pickup receives the entry's type and ID. A prefab without a
                        // PickupView is logged and left unconfigured.
                        puView.SetupLoot(pu.LootType, pu.ID);
                    }
                    else
                    {
                        Debug.LogError("Wanted to SetupLoot on: " + loot + " but it has no PickupView!");
                    }
                }
            }

            base.OnDeath();
        }
        #endregion

        /// <summary>
        /// The picked-up model is stored for the death drop before the pickup is told who collected
        /// it.
        /// </summary>
        public override void PickupPickup(PickupView puv)
        {
            base.PickupPickup(puv);
            Model.CollectedLoot.Add(puv.Model);

            // special case for fishes
            puv.PickMeUp(this);
        }

        /// <summary>
        /// A caught fish is stored as a MONEY entry with an empty ID, so on death it comes back as
        /// the money prefab.
        /// </summary>
        public virtual void IncreaseFishCount() {

            PickupModel pum = new PickupModel();
            pum.ID = string.Empty;
            pum.LootType = LootType.MONEY;
            Model.CollectedLoot.Add(pum);
        }


    }
}
