/*
 * Serializable data for one item: ID, language keys, prefabs and sprites, scrap and shop prices,
 * and blueprint settings. The inventory reads these values to decide crafting, selling, buying and
 * blueprint rolls.
 */
using UnityEngine;

namespace Evdarel.Items
{
    [System.Serializable]
    public class ItemModel : BaseModel, IItemModel
    {
        #region ModelVariables

        #region Item

        [Header("Item")] public string ID;

        public string name;

        [Header("Tooltip Language Key")] public string tooltip;

        [Header("Amelias Language Key")] public string description;

        #endregion

        #region Game

        [Header("Game")] public Transform gamePrefab;

        public Sprite BigCatchSprite;

        #endregion

        #region Scrap

        /// <summary>
        /// Money charged when crafting from scraps; a negative value makes CanCraft return false.
        /// </summary>
        [Header("Scrap")] public int scrapBuildingPrice; // SCRAP TO BUILD

        public int scrapsNeededToBuild;

        public Transform gameScrapPrefab;
        public Transform gameItemPrefab;

        #endregion

        #region Shop

        [Header("Shop")] public int priceBuying; // SHOP
        /// <summary>
        /// A negative value makes CanSell refuse to sell a copy.
        /// </summary>
        public int priceSelling; // SHOP
        public int scrapPriceSelling;
        public int blueprintPriceSelling;

        public Sprite shopPrefab; // SHOP PREFAB

        public Sprite shopScrapPrefab;
        public Sprite shopBlueprintPrefab;

        public Sprite unknownBlueprintPrefab;
        public Sprite unknownItemPrefab;
        public Sprite unknownScrapPrefab;
            
        #endregion
        
        
        public bool hideFromPlayer;
        public bool notUsable;


        /// <summary>
        /// Private and without SerializeField, so Unity's serializer does not store it; it stays
        /// NONE unless code sets Category, as the craftable setup does.
        /// </summary>
        private ItemModel.ItemCategory _category;
        
        #endregion
        #region Weapon De/Construction

        [Header("Weapon De/Construction")]
        public bool IsBlueprintable = true;

        /// <summary>
        /// Compared in TryBlueprint with a roll divided by 1000, so 0.1 lets scaled rolls of 0.1 or
        /// below succeed.
        /// </summary>
        public float blueprintableProbability = 0.1f;

        /// <summary>
        /// Can only be changed through SetHarpooned.
        /// </summary>
        public bool  Harpooned  { get; private set; }

        public void SetHarpooned(bool harpooned)
        {
            Harpooned = harpooned;
        }

        #endregion

        public enum ItemCategory
        {
            NONE
            , Weapon
            , AirshipBody
            , AirshipEngine
            , AirshipWings
            , Skins
            , Craftable
        }

        public enum ItemType
        {
            NONE
            , Item
            , Scrap
            , Blueprint
        }

        #region // IItemModel

        public ItemCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }

        #endregion // IItemModel
    }
}
