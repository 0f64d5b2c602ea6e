/*
 * Moves the game into PAUSE from LEVEL, DIVE or LEVEL_RISE when the application loses focus,
 * resumes from an OS-level pause, or the Steam overlay opens. It stores the interrupted state in
 * StateBeforePause first and never leaves PAUSE itself. Audio is muted and unmuted directly from
 * the focus and pause flags.
 */
using JetBrains.Annotations;
using UnityEngine;
using Steamworks;

namespace Evdarel
{
    public class GamePauser : MonoBehaviour
    {

        protected Callback<GameOverlayActivated_t> m_GameOverlayActivated;

        [UsedImplicitly]
        private void OnApplicationFocus(bool hasFocus)
        {
            if (GameView.Instance == null)
            {
                return;
            }

            AudioListener.pause = !hasFocus;

            GameModel.State state = GameView.Instance.CurrentState;
            // Regaining focus only unmutes audio; the game stays in PAUSE until something else
            // changes the state.
            if (hasFocus == true)
            {
                return;
            }

            switch (state)
            {
                case GameModel.State.LEVEL:
                case GameModel.State.DIVE:
                case GameModel.State.LEVEL_RISE:
                    GameView.Instance.StateBeforePause = state;
                    GameView.Instance.SetGameState(GameModel.State.PAUSE);
                    break;
            }
        }

        private void OnApplicationPause(bool isPaused)
        {
            if (GameView.Instance == null)
            {
                return;
            }

            AudioListener.pause = isPaused;

            GameModel.State state = GameView.Instance.CurrentState;
            // The state switch below runs only when isPaused is false, that is when the
            // application resumes; on pausing, only audio is muted.
            if (isPaused == true)
            {
                return;
            }

            switch (state)
            {
                case GameModel.State.LEVEL:
                case GameModel.State.DIVE:
                case GameModel.State.LEVEL_RISE:
                    GameView.Instance.StateBeforePause = state;
                    GameView.Instance.SetGameState(GameModel.State.PAUSE);
                    break;
            }
        }

        private void OnEnable()
        {
            if (SteamManager.Initialized)
            {
                // The callback handle is kept in a field so it stays referenced; without Steam
                // initialised, no overlay handling is registered.
                m_GameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
            }
        }

        private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
        {
            // Nonzero means the overlay opened; closing it changes nothing.
            if (pCallback.m_bActive != 0)
            {
                if (GameView.Instance.CurrentState == GameModel.State.LEVEL || GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE || GameView.Instance.CurrentState == GameModel.State.DIVE)
                {
                    GameView.Instance.StateBeforePause = GameView.Instance.CurrentState;
                    GameView.Instance.SetGameState(GameModel.State.PAUSE);
                }
            }
        }
    }
}
