/*
 * Shows or hides its game object as the game state changes: each new state is checked against two
 * serialized lists, activating the object when the state is in _enableOnStates and deactivating it
 * when the state is in _disableOnStates.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.GameState
{
    public class GameStateEnable : MonoListener
    {
        private bool listening;

        [SerializeField]
        private List<GameModel.State> _enableOnStates = new List<GameModel.State>();
        [SerializeField]
        private List<GameModel.State> _disableOnStates = new List<GameModel.State>();

        private void Start()
        {
            RegisterGameState();
            listening = true;
        }

        /// <summary>
        /// On first enable OnEnable runs before Start, so this check returns early until Start has
        /// set listening.
        /// </summary>
        private void OnEnable()
        {
            CheckGameState(GameView.Instance.CurrentState);
        }

        public override void OnDestroy()
        {
            UnregisterGameState();
            listening = false;
            base.OnDestroy();
        }

        private void CheckGameState(GameModel.State state)
        {
            if (!listening)
                return;

            if (this == null)
                return;

            // A state listed in both lists activates the object and then deactivates it, leaving
            // it inactive.
            if (!gameObject.activeSelf && _enableOnStates.Contains(state))
            {
                gameObject.SetActive(true);
            }

            if (gameObject.activeSelf && _disableOnStates.Contains(state))
            {
                gameObject.SetActive(false);
            }
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            CheckGameState(e.Value);
        }
    }
}
