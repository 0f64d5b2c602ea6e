/*
 * Extends a craftable with a recipe of ingredient craftables and a flag choosing whether its data
 * comes from the final-item table or the crafted-object table. SetUpDataFromGoogle copies the sort
 * number, name, rarity and group from the chosen row. It also rebuilds the recipe by resolving
 * each listed ID to a loaded BaseCraftable by object name. StringReceipe turns the recipe back
 * into ItemIDs.
 */
using Evdarel.Data;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evdarel.Items.Crafting
{
    public class CraftedCraftable : BaseCraftable
    {
        [SerializeField]
        private BaseCraftable[] receipe;

        CraftedObjectsData myCraftedData;
        PlaneItemsData myFinalData;

        [SerializeField]
        private bool isFinalItem;

        public enum FinalItemGroupEnum
        {
            NONE = 0,
            WEAPON = 1,
            AIRPLANEPART = 2,

        }
        public FinalItemGroupEnum FinalItemGroup = FinalItemGroupEnum.NONE;

        public BaseCraftable[] Receipe { get => receipe; }
        public string[] StringReceipe { get => stringReceipe; }

        /// <summary>
        /// Recomputed on every read from the current recipe; null slots are skipped, so a recipe of
        /// [A, null, B] yields ["A", "B"].
        /// </summary>
        string[] stringReceipe { get => getStringReceipe(); }

        string[] getStringReceipe()
        {
            List<string> _returnValues = new List<string>();

            foreach (var item in Receipe)
            {
                if(item == null)
                {
                    continue;
                }

                _returnValues.Add(item.ItemID);
            }

            return _returnValues.ToArray();
        }

        /// <summary>
        /// isFinalItem picks the table. In both branches a missing row logs an error and leaves the
        /// inspector name and recipe in place; lowestSkyLayer is never set here.
        /// </summary>
        public override void SetUpDataFromGoogle()
        {
            if(isFinalItem)
            {
                myFinalData = ItemManagerView.Instance.GetFinalCraftingData(itemID);

                if (myFinalData == null)
                {
                    Debug.LogError("No Data on GoogleSheet found for ID: " + ItemID + " in Plane Item Sheet.");
                    return;
                }

                sortNumber = myFinalData.Sortingnr;
                displayName = myFinalData.Name;
                rarity = myFinalData.Rarity;
                category = myFinalData.MATERIALGROUP;
                receipe = stringReceipeToObject(myFinalData.Unityarrayrecipie);
            }
            else
            {
                myCraftedData = ItemManagerView.Instance.GetCraftableData(itemID);

                if (myCraftedData == null)
                {
                    Debug.LogError("No Data on GoogleSheet found for ID: " + itemID + " in Crafting Sheet.");
                    return;
                }

                sortNumber = myCraftedData.Sortingnr;
                displayName = myCraftedData.Name;
                rarity = myCraftedData.Rarity;
                category = myCraftedData.MATERIALGROUP;
                receipe = stringReceipeToObject(myCraftedData.Unityarrayrecipie);
            }
        }

        /// <summary>
        /// Entries whose text contains "None" anywhere are dropped, so the result can be shorter
        /// than the source array. An ID that matches no loaded object is still added as null.
        /// </summary>
        BaseCraftable[] stringReceipeToObject(string[] _stringRecipe)
        {
            List<BaseCraftable> returnValues = new List<BaseCraftable>();

            for (int i = 0; i < _stringRecipe.Length; i++)
            {
                if (_stringRecipe[i].Contains("None"))
                {
                    continue;
                }

                returnValues.Add(getItemFromResources(_stringRecipe[i]));
            }

            return returnValues.ToArray();
        }

        /// <summary>
        /// FindObjectsOfTypeAll also returns loaded assets and prefabs, not just scene objects. The
        /// match is on the Unity object name, not ItemID, and returns the first hit or null; the
        /// search is repeated for every ingredient.
        /// </summary>
        BaseCraftable getItemFromResources(string id)
        {
            BaseCraftable item = null;

            var tempList = (Resources.FindObjectsOfTypeAll(typeof(BaseCraftable)) as BaseCraftable[]).ToList();
            item = tempList.Find(o => o.name.Equals(id));

            return item;
        }
    }

}
