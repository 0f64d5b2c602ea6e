/*
 * Forwards workshop menu button presses to GameView as game-state changes, one target state per
 * handler. Activation and background handling come from UISubCanvas.
 */
using UnityEngine;
using UnityEngine.UI;


namespace Evdarel
{
    public class WorkshopScreen : UISubCanvas
    {

  
       

        /// <summary>
        /// Launch-animation settings exposed in the Inspector under their own header.
        /// </summary>
        [Header("Launch animation")]
        public GameModel.State animationGateState;
        private bool getReadyForAnimation;
        public GameObject animatedCamera;
        public GameObject staticCamera;
        private void OnEnable()
        {



        }

        /// <summary>
        /// ButtonBack and ButtonStartMainMenu both request MAIN_MENU, so either handler can back a
        /// return-to-menu button.
        /// </summary>
        public void ButtonBack()
        {
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

        public void ButtonStartWorkbench()
        {
            GameView.Instance.SetGameState(GameModel.State.WORKBENCH);

        }
        public void ButtonStartHangar()
        {
            GameView.Instance.SetGameState(GameModel.State.CUSTOMISATION);
        }
        public void ButtonStartShop()
        {
            GameView.Instance.SetGameState(GameModel.State.SHOP);
        }

        public void ButtonStartEncyclopedia()
        {
            GameView.Instance.SetGameState(GameModel.State.ENCYCLOPEDIA);
        }

        public void ButtonStartLevel()
        {
            GameView.Instance.SetGameState(GameModel.State.LEVEL);
        }

        public void ButtonStartMainMenu()
        {
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

    }
}
