/*
 * Serializable item data for a skin. It holds a material and a base item view for each of chassis,
 * engine and wings, plus an airplane type and an average colour. The constructor files it under
 * the Skins category, and as an encyclopedia entry it reports itself as a full item.
 */
using Evdarel.Data;
using System;
using UnityEngine;

namespace Evdarel.Items
{
    [Serializable]
    public class SkinItemModel : ItemModel, IEncyclopediaPickupEntry

    {

        [Header("Skin Settings")]

        public Material ChassisMaterial;
        public BodyItemView ChassiBaseObject;

        public Material EngineMaterial;
        public EngineItemView EngineBaseObject;

        public Material WingsMaterial;
        public WingItemView WingsBaseObject;

        public string AirplaneType;

        public Color AverageSkinColor;

        public SkinItemModel()
            : base()
        {
            this.Category = ItemModel.ItemCategory.Skins;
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
            return Loot.LootType.ITEM_FULLITEM;
        }

        public Sprite GetBigCatchSprite()
        {
            return this.BigCatchSprite;
        }
    }
}
