/*
 * Shows the direct children of this object when the player owns more than MinimumScrapNeeded items
 * in total. The total adds the inventory counts of every base material and craftable listed in
 * ItemManagerView's model. The check runs only when the game state changes to one listed in
 * CheckOnStates. Hiding the children rather than this object keeps the subscription alive.
 */
using UnityEngine;
using Evdarel.Items;
using System.Collections.Generic;
using Evdarel.Items.Crafting;

namespace Evdarel.Environment.DisplayControllers
{
    public class ScrapDisplayController : MonoBehaviour
    {

        public float MinimumScrapNeeded;

        public List<GameModel.State> CheckOnStates;

        /// <summary>
        /// Subscribe to GameStateChanged
        /// </summary>
        void OnEnable()
        {
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
        }

        void OnDisable()
        {
            GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
        }

        public void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            if (CheckOnStates.Contains(e.Value))
            {
                checkIfOwned();
            }
        }

        private void checkIfOwned()
        {
            // One entry per prefab from both lists, so an ID listed in both is counted twice.
            var items = new List<RepositoryItem>();

            foreach (var bm in ItemManagerView.Instance.Model.baseMaterialPrefabs)
            {
                var item = GameView.Instance.Inventory.GetItemByID(bm.ItemID);
                items.Add(item);
            }

            foreach (var bm in ItemManagerView.Instance.Model.craftablePrefabs)
            {
                var item = GameView.Instance.Inventory.GetItemByID(bm.ItemID);
                items.Add(item);
            }

            // The sum is a plain count across all kinds. For example, 3 of one material and 4 of a
            // craftable give 7.
            int numOwned = 0;
            foreach (var item in items)
            {
                numOwned += item.NumOwned;
            }

            // The int is compared as a float and the test is strict. A total of 7 shows the
            // children with a threshold of 5 and hides them with a threshold of 7.
            if (numOwned > MinimumScrapNeeded)
            {
                show();
            }
            else
            {
                hide();
            }
        }

        private void show()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(true);
            }
        }

        private void hide()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
