/*
 * Runs game-level control. Setup creates the status manager and applies the stored frame-rate
 * limit. SetGameState pauses or resumes all Pausables to suit the new state and only then changes
 * the model's state. SetupDive picks dive or crash from player health. PauseGame and ResumeGame
 * keep the local pause flag in step with Pausable.
 */
using Utils.Behaviours;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel {
    public class GameController : BaseController<GameModel>
    {
        private bool inPauseMode = false;

        public override void Setup(GameModel model)
        {
            base.Setup(model);
            Model.GameStatusManager = new GameStatusManagerView();
			

            // A missing key reads as 60 here, and zero or negative stored values fall back to 60
            // in the else branch.
            int targetFramesPerSecond = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("fpslimit", 60);
            if(targetFramesPerSecond > 0)
                SetTargetFrameRate(targetFramesPerSecond);
            else
                SetTargetFrameRate(60);

        }

        public void PauseGame()
        {
            Pausable.PauseAll();
            inPauseMode = true;
        }

        public void ResumeGame()
        {
            Pausable.ResumeAll();
            inPauseMode = false;
        }

        /// <summary>
        /// Setting Paused changes only the flag; unlike PauseGame and ResumeGame, it does not call
        /// Pausable.
        /// </summary>
        public bool Paused
        {
            get {return this.inPauseMode;}
            set {this.inPauseMode = value;}
        }

        public void SetGameState(GameModel.State newState)
        {
            switch(newState)
            {
                // These states leave the current pause mode as it was.
                case GameModel.State.OPTIONS:
                case GameModel.State.INSTANTEQUIPMENT_SCREEN:
				case GameModel.State.SCREENSHOT_SCREEN:
                    break;
                case GameModel.State.PAUSE:
				case GameModel.State.GUNSMITH_SHOP:
				case GameModel.State.IDLE_SCREEN:
				case GameModel.State.STORY_SCREEN:     
                    PauseGame();
                    break;
                case GameModel.State.LEVEL:
                    ResumeGame();
                    break;
                // LEVEL and every state not listed above resume the game.
                default:
                    ResumeGame();
                    break;
            }
            // The model's state changes only after pausing or resuming is done.
            Model.ChangeState(newState);
        }

        public void SetTargetFrameRate(int fps)
        {
            // The default here is 0, unlike Setup's 60. On first run Setup passes 60, this read
            // gives 0, the values differ, and Save is called with 60 stored.
            int oldFps = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("fpslimit", 0);
            bool save = !(oldFps == fps);
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("fpslimit", fps);
            if(save)
                Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.Save();
            Application.targetFrameRate = fps;
        }

        public DiveManagerModel.DiveMode SetupDive(float playerHP)
        {
			// Zero, negative and NaN health all give CRASH, because the comparison is false for
			// each of them.
			if (playerHP>0f) {
				return DiveManagerModel.DiveMode.DIVE;
			} else { 
				return DiveManagerModel.DiveMode.CRASH;
			}
        }

    }
}
