/*
 * Holds a crafting material's inspector-set ID, name, icon, pickup object and stats.
 * SetUpDataFromGoogle can overwrite the sort number, rarity, group and lowest sky layer with the
 * base-material row that ItemManagerView holds for that ID. PickupEntry builds a new
 * BaseCraftableModel from the ID and name on each read.
 */
using Evdarel.Data;
using UnityEngine;

namespace Evdarel.Items.Crafting
{
    public class BaseCraftable : MonoBehaviour, ICraftable
    {
        [SerializeField]
        protected string itemID;
        [SerializeField]
        protected string displayName;
        [SerializeField]
        private Sprite itemIcon;
        [SerializeField]
        private GameObject pickupItem;
        [SerializeField]
        protected int rarity;
        [SerializeField]
        protected MaterialGroup category;
        [SerializeField]
        private int lowestSkyLayer;

        BaseMaterialsData myBaseData;
        [HideInInspector]
        public int sortNumber = 0;

        public IEncyclopediaPickupEntry PickupEntry { get => new BaseCraftableModel(ItemID, DisplayName); }
        public string ItemID { get => itemID;}
        public string DisplayName { get => displayName;}
        public Sprite ItemIcon { get => itemIcon;}
        public GameObject PickupItem { get => pickupItem;}
        public int Rarity { get => rarity;}
        public MaterialGroup Category { get => category;}
        public int LowestSkyLayer { get => lowestSkyLayer;}
        public int SortNumber { get => sortNumber; }

        /// <summary>
        /// Virtual so crafted items can read other tables. If no row exists for itemID, it logs an
        /// error and keeps the inspector values; the display name is never changed here.
        /// </summary>
        public virtual void SetUpDataFromGoogle()
        {
            myBaseData = ItemManagerView.Instance.GetBaseMaterialData(itemID);

            if (myBaseData == null)
            {
                Debug.LogError("No Data on GoogleSheet found for ID: " + itemID + " in Crafting Sheet.");
                return;
            }

            sortNumber = myBaseData.Sortingnr;
            rarity = myBaseData.Rarity;
            category = myBaseData.MATERIALGROUP;
            lowestSkyLayer = myBaseData.Lowestskylayer;
        }
    }

}
