/*
 * Serializable item data for a weapon, with damage and cooldown ratings held to 0–5 in the
 * inspector. The constructor files it under the Weapon category, and as an encyclopedia entry it
 * reports itself as scraps.
 */
using Evdarel.Data;
using System;
using UnityEngine;

namespace Evdarel.Items
{
    [Serializable]
    public class WeaponItemModel : ItemModel, IEncyclopediaPickupEntry
    {

        [Header("Stats")]
        [Range(0, 5)]
        public int damageRating;
        [Range(0, 5)]
        public int cooldownRating;

        public WeaponItemModel()
            : base()
        {
            this.Category = ItemModel.ItemCategory.Weapon;
        }

        public string GetName()
        {
            return this.name;
        }

        public string GetID()
        {
            return ID;
        }

        public Loot.LootType GetLootType()
        {
            return Loot.LootType.ITEM_SCRAPS;
        }

        public Sprite GetBigCatchSprite()
        {
            return this.BigCatchSprite;
        }
    }
}
