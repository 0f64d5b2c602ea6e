/*
 * Shows or hides all direct children of this object depending on whether the player's CurrentMoney
 * is above MinimumOilNeeded. The check runs only when the game state changes to one listed in
 * CheckOnStates. It does not run on enable, so the children keep their previous active state until
 * such a change. Hiding the children rather than this object keeps this component enabled and
 * subscribed.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Evdarel.Environment.DisplayControllers
{
    public class BarellDisplayController : MonoBehaviour
    {

        /// <summary>
        /// The comparison is strict: with a threshold of 10, exactly 10 money hides the children.
        /// </summary>
        public float MinimumOilNeeded;

        /// <summary>
        /// If this list is empty, the children are never shown or hidden by this component.
        /// </summary>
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
            if (GameView.Instance.GameStatusManager.CurrentMoney > MinimumOilNeeded)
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
