/*
 * Spawns one boss from the prefab and keeps a handle to it so it can be removed later. Spawn
 * refuses when BOLO mode is on and the prefab's EnemyNotifier display name is already among the
 * defeated bosses, and otherwise allows only one spawn until bossSpawned is cleared. resetBoss
 * destroys the live instance and clears the flag on the return-home, crash-home, main-menu and
 * game-over states, and in the progress-reset handler.
 */
namespace Evdarel
{
    using System;
    using System.Linq;
    using UnityEngine;
    using static GameModel;
    using Evdarel.Utilities;
    using Actors.ActionAI;

    public class BossSpawner : PlaceHolderSpawner, IPlaceHolderSpawner
    {
        bool bossSpawned = false;
        Transform theBoss;

        public override void Awake()
        {
            RegisterGameState();

            // A boss already defeated under BOLO rules returns before base.Awake, so the base
            // setup never runs for it.
            string displayName = prefab.GetComponentInChildren<EnemyNotifier>().DisplayName;
            if (GameModeSettings.Current.BOLO && GameView.Instance.GameStatusManager.DefeatedBosses.Contains(displayName))
            {
                return;
            }

            if (bossSpawned)
            {
                return;
            }

            base.Awake();
        }

        public override void OnDestroy()
        {
            // Detaches the progress-reset handler before base teardown.
            GameView.OnResetGameProgress -= onResetGameProgress;
            base.OnDestroy();
        }

        private void onResetGameProgress()
        {
            resetBoss();
        }

        void resetBoss()
        {
            // theBoss is null if nothing was spawned since the last reset, or if Unity has already
            // destroyed the instance.
            if (theBoss != null)
            {
                Destroy(theBoss.gameObject);
            }

            bossSpawned = false;
        }

        public override void OnGameStateChanged(object sender, EventArgs<State> e)
        {
            State state = e.Value;
            switch (state)
            {
                case State.RETURN_HOME:
                case State.CRASH_HOME:
                case State.MAIN_MENU:
                case State.GAME_OVER:
                    resetBoss();
                    break;
                case State.START:
                    break;
                case State.ENCYCLOPEDIA:
                    break;
            }

            // The base handler runs after the reset for every state, including those with no case
            // here.
            base.OnGameStateChanged(sender, e);
        }

        public override Transform Spawn()
        {
            string displayName = prefab.GetComponentInChildren<EnemyNotifier>().DisplayName;
            if (GameModeSettings.Current.BOLO && GameView.Instance.GameStatusManager.DefeatedBosses.Contains(displayName))
            {
                return null;
            }

            // bossSpawned is set before base.Spawn, so it stays true even when base.Spawn returns
            // null, and no further attempt is made until a reset.
            if (bossSpawned == false)
            {
                bossSpawned = true;
                theBoss = base.Spawn();
                return theBoss;
            }

            return null;
        }
    }
}
