/*
 * Fills eight resource icons with counts from the last crash. Each Image's GameObject name serves
 * as the item ID. In LOST mode that ID is counted in LostCargoTracker.LostItems, and in SALVAGED
 * mode it is counted among the current run's pickup entries. The count goes into the first Text
 * found on the icon or its children. An icon with a count of zero is dimmed to alpha 0.4.
 */
using Evdarel.Items;
using Evdarel.MicroMissions;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel.Data
{
    public class CrashLostCargoStatsPanel : AbstractStatsPanel
    {
        public enum ItemStatTypeEnum
        {
            /// <summary>
            /// Which items were lost in the crash.
            /// </summary>
            LOST,
            /// <summary>
            /// Which items were salvaged after the crash.
            /// </summary>
            SALVAGED
        }
        /// <summary>
        /// Set per panel instance; decides which source populateBaseMaterial counts from.
        /// </summary>
        public ItemStatTypeEnum ItemStatType;

        [Header("Resources")]
        public Image MetalScrap;
        public Image Electrical;
        public Image Glass;
        public Image Gunpowder;
        public Image Machinery;
        public Image Pipes;
        public Image Plastics;
        public Image Crystal;

        #region 1. Public Methods
        public override void Populate()
        {
            populateBaseMaterials();
        }
        #endregion

        #region 2. Private Methods
        private void populateBaseMaterials()
        {
            populateBaseMaterial(MetalScrap);
            populateBaseMaterial(Electrical);
            populateBaseMaterial(Glass);
            populateBaseMaterial(Gunpowder);
            populateBaseMaterial(Machinery);
            populateBaseMaterial(Pipes);
            populateBaseMaterial(Plastics);
            populateBaseMaterial(Crystal);
        }
        /// <summary>
        /// The icon needs a Text on itself or a child and at least one child Transform; otherwise
        /// the text write or GetChild(0) throws. Only LOST mode shows child 0, and only for a count
        /// above zero; SALVAGED always hides it.
        /// </summary>
        private void populateBaseMaterial(Image bm)
        {
            // check if material was lost or salvaged
            Text txt_Amount = bm.GetComponentInChildren<Text>();
            // Stays 0 for an ItemStatType outside the two cases, which then shows "0" without
            // touching colour or child.
            int value = 0;
            switch (ItemStatType)
            {
                case ItemStatTypeEnum.LOST:
                    value = countLost(bm.gameObject.name);
                    if (value > 0)
                    {
                        bm.GetComponent<Image>().color = Color.white;
                        bm.transform.GetChild(0).gameObject.SetActive(true);
                    }
                    else
                    {
                        bm.GetComponent<Image>().color = new Color(255, 255, 255, 0.4f);
                        bm.transform.GetChild(0).gameObject.SetActive(false);
                    }
                    break;
                case ItemStatTypeEnum.SALVAGED:
                    value = countSalvaged(bm.gameObject.name);
                    if (value > 0)
                    {
                        bm.GetComponent<Image>().color = Color.white;
                    }
                    else
                    {
                        bm.GetComponent<Image>().color = new Color(255, 255, 255, 0.4f);
                    }
                    bm.transform.GetChild(0).gameObject.SetActive(false);
                    break;
            }

            txt_Amount.text = value.ToString();
        }
        private int countLost(string itemID)
        {
            int counter = 0;
            // Counts repeats: an ID listed twice in LostItems gives 2.
            counter = LostCargoTracker.LostItems.Where(item => item.Equals(itemID)).Count();
            return counter;
        }
        private int countSalvaged(string itemID)
        {
            int counter = 0;
            List<IEncyclopediaEntry> pickups = CurrentRunPickups.ToList();

            // Each entry is matched by ID, so repeated pickups of one item each add one.
            var query = pickups.Where(p => (p as IEncyclopediaPickupEntry).GetID().Equals(itemID)).ToList();
            counter = query.Count();

            return counter;
        }
        #endregion
    }
}
