/*
 * Keeps every collider in IslandColliders enabled only while the game is in the DIVE state. Awake
 * first disables them and then calls RegisterGameState. After that, the OnGameStateChanged
 * override enables them on DIVE and disables them on any other state.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;

namespace Evdarel
{
    /// <summary>
    /// SelectionBase makes a click on any child in the Scene view select this object.
    /// </summary>
    [SelectionBase]
    public class Island : MonoListener
    {
        public Collider[] IslandColliders;

        [UsedImplicitly]
        private void Awake()
        {
            // Colliders start off, so nothing collides with the island before the first state
            // change.
            DisableIsland();

            RegisterGameState();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            if (e.Value == GameModel.State.DIVE)
            {
                EnableIsland();
            }
            else
            {
                DisableIsland();
            }
        }

        public void DisableIsland()
        {
            for (int i = 0; i < IslandColliders.Length; i++)
            {
                IslandColliders[i].enabled = false;
            }
        }

        public void EnableIsland()
        {
            for (int i = 0; i < IslandColliders.Length; i++)
            {
                IslandColliders[i].enabled = true;
            }
        }
    }
}
