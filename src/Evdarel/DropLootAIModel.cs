/*
 * Plane AI settings for which loot types to collect, how many items to hold and the list of
 * pickups collected so far.
 */
using Evdarel.Items;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
    public class DropLootAIModel : PlaneAIModel
    {
        public Loot.LootType[] CollectLoot;
        public bool DropCarriedLoot;

        [Header("Drop Loot on Death")]
        public int MaxItemsHolding = 10;
        [HideInInspector] public List<PickupModel> CollectedLoot = new List<PickupModel>();

        public float LoopDropPosOffset = 10;
        /// <summary>
        /// Assigns a new list, so any earlier references keep the old contents.
        /// </summary>
        public void ResetHoldingItems()
        {
            CollectedLoot = new List<PickupModel>();
        }

    }
}
