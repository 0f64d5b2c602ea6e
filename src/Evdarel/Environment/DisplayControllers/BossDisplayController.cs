/*
 * Shows the direct children of this object once the boss named by BossID is in the player's
 * DefeatedBosses, and hides them otherwise. The check runs on enable and again whenever the game
 * state changes to one listed in CheckOnStates. The handler is added in OnEnable and removed in
 * OnDisable.
 */
using UnityEngine;
using Evdarel.Items;
using System.Collections.Generic;
using Evdarel.Items.Crafting;

namespace Evdarel.Environment.DisplayControllers
{
    public class BossDisplayController : MonoBehaviour
    {

        public string BossID;

        public List<GameModel.State> CheckOnStates;

        void OnEnable()
        {
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
            // An immediate check makes the display correct on enable without waiting for the next
            // state change.
            checkIfOwned();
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
            // BossID is passed to DefeatedBosses.Contains as is, so it must match the stored entry
            // exactly.
            var defeated = GameView.Instance.GameStatusManager.DefeatedBosses.Contains(BossID);

            if (defeated)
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

        /// <summary>
        /// Only the children are deactivated, so this object stays active and keeps its state
        /// subscription.
        /// </summary>
        private void hide()
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                transform.GetChild(i).gameObject.SetActive(false);
            }
        }
    }
}
