/*
 * Runs the game-over screen. On enable it reports game over to GameView in the default
 * single-player style, and in every style it sends an analytics event with the last level reached
 * before the dive. Its button handlers switch the game state, first resetting saved progress when
 * a default single-player game leaves for the main menu or the hangar.
 */
using CydaNix.Analytics;
using UnityEngine;

namespace Evdarel
{

    public class GameOverScreen: MonoBehaviour {

        public void OnEnable()
        {
            
            // Other player styles skip PlayerGameOver but still log the analytics hit below.
            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
            {
                GameView.Instance.PlayerGameOver();
            }

            AnalyticsCommon.GUAEventHit(
                AnalyticsCommon.EvCategory.GameInteraction, 
                AnalyticsCommon.EvAction.GameOver, 
                AnalyticsCommon.EvLabel.Level, 
                GameView.Instance.LastLevelReachedBeforeDive);
        }


        public void ButtonStartMainMenu() {

            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
            {
                GameView.Instance.ResetGameProgress(true, true);
            }
            
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

        /// <summary>
        /// Unlike the other two buttons, retrying the level leaves saved progress untouched.
        /// </summary>
        public void ButtonStartLevel()
        {
            GameView.Instance.SetGameState(GameModel.State.LEVEL);
        }

        public void ButtonStartHangar(){

            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
            {
                GameView.Instance.ResetGameProgress(true, true);
            }
           
            GameView.Instance.SetGameState(GameModel.State.CUSTOMISATION);

        }


        /// <summary>
        /// Reset saved progress also on app quit, by design
        /// </summary>
        private void OnApplicationQuit()
        {
            // Progress is reset only if this screen is showing when the app quits.
            if (gameObject.activeInHierarchy)
            {
                if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
                {
                    GameView.Instance.ResetGameProgress(true, true);
                }

            }

        }
    }
}
