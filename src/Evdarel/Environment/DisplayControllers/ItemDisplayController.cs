/*
 * Toggles the MeshRenderers under this object, its own included, according to the inventory entry
 * for ItemID. The check runs when the game state changes to one listed in CheckOnStates.
 * DisplayIfPossesed takes priority over DisplayIfInvented, and only renderers are switched, so
 * colliders and scripts on these objects keep running.
 */
using UnityEngine;
using Evdarel.Items;
using System.Collections.Generic;
using Evdarel.Items.Crafting;

namespace Evdarel.Environment.DisplayControllers
{
    public class ItemDisplayController : MonoBehaviour
    {

        public string ItemID;

        /// <summary>
        /// Filled in OnEnable. Renderers added to the hierarchy after that are not switched until
        /// the object is enabled again.
        /// </summary>
        MeshRenderer[] MRs;

        public List<GameModel.State> CheckOnStates;

        public bool DisplayIfPossesed;

        public bool DisplayIfInvented;

        /// <summary>
        /// Subscribe to GameStateChanged
        /// </summary>
        void OnEnable()
        {
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
            // Collected on every enable, so show and hide need the object to have been enabled at
            // least once.
            MRs = GetComponentsInChildren<MeshRenderer>();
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
            // Only the empty string hides here; a null ItemID fails this test and is passed to
            // GetItemByID.
            if (ItemID == string.Empty)
            {
                hide();
                return;
            }

            var item = GameView.Instance.Inventory.GetItemByID(ItemID);
            // Shows only when the item exists and NumOwned is at least 1. When neither flag is
            // set, no branch runs and the renderers keep their current state.
            if (DisplayIfPossesed)
            {
                if (item != null)
                {
                    if (item.NumOwned > 0)
                    {
                        show();
                    }
                    else
                    {
                        hide();
                    }
                }
                else
                {
                    hide();
                }
            }
            else if (DisplayIfInvented)
            {
                // In this branch a missing item counts as not invented and hides the renderers.
                if (item != null && item.Invented)
                {
                    show();
                }
                else
                {
                    hide();
                }
            }

        }


        private void show()
        {
            foreach (var mr in MRs)
            {
                mr.enabled = true;
            }
        }

        private void hide()
        {
            foreach (var mr in MRs)
            {
                mr.enabled = false;
            }
        }
    }
}
