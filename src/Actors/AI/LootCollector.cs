/*
 * Lets an actor not tagged as a small fish gather loot. Touching a fish passes this collector to
 * the fish's AI, unless the fish carries ICannotCollect. Touching a pickup stores its model and
 * picks it up. Carried entries sit in a capped list, and reaching the cap can make the actor dive.
 * When destroyed during a level, on the current layer and without having dived, the actor can drop
 * its entries again as new pickups placed in rings around it.
 */
using System.Collections.Generic;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;
using Evdarel.Interfaces;
using Evdarel.Items;
using static Evdarel.Items.Loot;

namespace Actors.AI
{
    /// <summary>
    /// NPCs können mit dieser Klasse fische aufsammeln.
    /// </summary>
    public class LootCollector : MonoBehaviour, IFishCollector
    {
        /// <summary>
        /// When false, OnDestroy drops nothing.
        /// </summary>
        [SerializeField]
        private bool _dropCarriedLoot;
        /// <summary>
        /// When set, reaching the cap makes the actor dive; this needs SkyActor to be an
        /// AISkyActor, because it is cast directly.
        /// </summary>
        [SerializeField]
        private bool _diveAfterCollecting = true;
        [SerializeField]
        private int _maxCarriedLoot = 5;

        /// <summary>
        /// Holds the model of each carried entry; the cap is checked against its Count.
        /// </summary>
        private List<PickupModel> _collectedLoot = new List<PickupModel>();
        protected ISkyActorView SkyActor { get; private set; }

        [UsedImplicitly]
        private void Awake()
        {
            SkyActor = GetComponent<ISkyActorView>();
        }

        [UsedImplicitly]
        private void OnTriggerEnter(Collider other)
        {
            // The second tag check stops small fish from collecting other fish.
            if (other.gameObject.CompareTag("SmallFish") && !gameObject.CompareTag("SmallFish"))
            {
                var fishAi = other.gameObject.GetComponent<FishAIView>();
                var cannotCollect = other.gameObject.GetComponent<ICannotCollect>();
                if (fishAi != null)
                {
                    if (cannotCollect == null)
                    {
                        fishAi.CollisionWithActor(this);
                    }
                }
                else
                {
                    Debug.LogError("Flew into a Fish, but can't get FishAIView on: " + other.gameObject);
                }
            }
            else if (other.gameObject.CompareTag("Pickup"))
            {
                var pickUpView = other.gameObject.GetComponent<PickupView>();
                if (pickUpView != null)
                {
                    PickupPickup(pickUpView);
                }
                else
                {
                    Debug.LogError("Tried to pick up Pickup '" + other.gameObject + "' but it has no PickUpView!");
                }
            }
        }

        /// <summary>
        /// Replacing the list leaves nothing to drop on destroy.
        /// </summary>
        public void ResetHoldingItems()
        {
            _collectedLoot = new List<PickupModel>();
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // No drop happens outside the LEVEL state, after a dive, or when the actor is on a
            // different layer from the level.
            if (!_dropCarriedLoot || GameView.Instance.CurrentState != GameModel.State.LEVEL ||
                SkyActor.Dived || SkyActor.CurrentLayer != GameView.Instance.LevelView.CurrentLayer)
            {
                return;
            }

            // Advances only for entries that actually spawn, so skipped entries leave no gaps in
            // the rings.
            var count = 0;
            foreach (var loot in _collectedLoot)
            {
                Transform prefab = null;

                switch (loot.LootType)
                {
                    case LootType.HEALTH:
                        prefab = ItemManagerView.Instance.HealthPrefab;
                        break;
                    case LootType.MONEY:
                        prefab = ItemManagerView.Instance.MoneyPrefab;
                        break;
                    case LootType.WEAPONCHEST:
                        // The shared prefab is configured before Instantiate so that the copy
                        // carries the weapon ID; an empty ID switches it to random weapons
                        // instead.
                        if (loot.ID != string.Empty)
                        {
                            ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().TempWeaponID =
                                loot.ID;
                            ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().ForceRandomWeapons =
                                false;
                        }
                        else
                        {
                            ItemManagerView.Instance.WeaponChestPrefab.GetComponent<WeaponChest>().ForceRandomWeapons =
                                true;
                        }

                        prefab = ItemManagerView.Instance.WeaponChestPrefab;

                        break;
                    case LootType.ITEM_SCRAPS:
                        // Scrap and full-item entries both spawn the item's gameScrapPrefab; an
                        // entry without a model or prefab stays null and is skipped.
                        var scraps = GameView.Instance.Inventory.GetItemByID(loot.ID);
                        if (scraps.model != null && scraps.model.gameScrapPrefab != null)
                        {
                            prefab = scraps.model.gameScrapPrefab;
                        }

                        break;
                    case LootType.ITEM_FULLITEM:
                        var fullItem = GameView.Instance.Inventory.GetItemByID(loot.ID);
                        if (fullItem.model != null && fullItem.model.gameScrapPrefab != null)
                        {
                            prefab = fullItem.model.gameScrapPrefab;
                        }

                        break;
                }

                if (prefab == null)
                {
                    continue;
                }

                var position = transform.position;
                // Places three drops per ring, 120 degrees apart, and offsets each further ring by
                // 60 degrees. For example, counts 0 to 2 land at 60, 180 and 300 degrees, 2 units
                // away, and counts 3 to 5 at 120, 240 and 0 degrees, 4 units away.
                var heading = Quaternion.AngleAxis(120 * count + 60f * (count / 3 + 1), Vector3.up) * transform.forward;
                position += heading.normalized * (2f * (((count) / 3 + 1)));
                count++;
                var newPickUp = Instantiate(prefab, position, Quaternion.identity);
                if (newPickUp != null)
                {
                    var pickUpView = newPickUp.GetComponent<PickupView>();
                    if (pickUpView != null)
                    {
                        // Copies the entry's type and ID onto the spawned pickup.
                        pickUpView.SetupLoot(loot.LootType, loot.ID);
                    }
                    else
                    {
                        Debug.LogError("Wanted to SetupLoot on: " + newPickUp + " but it has no PickupView!");
                    }
                }
            }
        }

        /// <summary>
        /// Below the cap the pickup is stored and picked up; at the cap it stays where it is and,
        /// if enabled, the actor dives instead.
        /// </summary>
        public void PickupPickup(PickupView puv)
        {
            if (_collectedLoot.Count < _maxCarriedLoot)
            {
                _collectedLoot.Add(puv.Model);
                puv.PickMeUp(SkyActor);
            }
            else if (_diveAfterCollecting)
            {
                var actionAi = (Actors.ActionAI.AISkyActor) SkyActor;
                actionAi.GoDive(actionAi.Model.DiveTransitionDuration, actionAi.Model.DeleteAfterDive);
            }
        }

        /// <summary>
        /// Each fish adds a money entry with an empty ID, which drops as the money prefab on
        /// destroy. No cap check comes before the add; the cap only triggers the dive.
        /// </summary>
        public virtual void IncreaseFishCount()
        {
            PickupModel newItem = new PickupModel();
            newItem.ID = string.Empty;
            newItem.LootType = LootType.MONEY;

            _collectedLoot.Add(newItem);

            if (_diveAfterCollecting && _collectedLoot.Count >= _maxCarriedLoot)
            {
                var actionAi = (Actors.ActionAI.AISkyActor) SkyActor;
                actionAi.GoDive(actionAi.Model.DiveTransitionDuration, actionAi.Model.DeleteAfterDive);
            }
        }
    }
}
