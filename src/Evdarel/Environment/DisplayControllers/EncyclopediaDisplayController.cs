/*
 * Shows the direct children of this object when an encyclopedia entry whose GetName() equals
 * FishName exists in either the global list or the current run's list, and hides them otherwise.
 * The check runs only when the game state changes to one listed in CheckOnStates, not on enable.
 * Deactivating the children rather than this object keeps the subscription alive.
 */
using UnityEngine;
using Evdarel.Items;
using System.Collections.Generic;
using Evdarel.Items.Crafting;
using Evdarel.Data;

namespace Evdarel.Environment.DisplayControllers
{
    public class EncyclopediaDisplayController : MonoBehaviour
    {

        public string FishName;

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
            // Equals here is an ordinal, case-sensitive string match, so "Cod" does not find
            // "cod". List.Find returns null when nothing matches.
            var itemOnGlobal = Encyclopedia.Instance.GlobalList.Find(f => f.GetName().Equals(FishName));
            var itemOnCurrentRun = Encyclopedia.Instance.CurrentRun.Find(f => f.GetName().Equals(FishName));

            // A fish found in either list is enough, so a fish seen in an earlier run stays
            // visible during a new run.
            if (itemOnGlobal != null || itemOnCurrentRun != null)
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
