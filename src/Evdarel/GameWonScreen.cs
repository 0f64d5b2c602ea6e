/*
 * Win screen: enabling it records the player's win, and its buttons switch the game to the main
 * menu or the win sign-up state.
 */
using UnityEngine;

namespace Evdarel
{
    public class GameWonScreen : MonoBehaviour
    {
        public void OnEnable()
        {
            GameView.Instance.PlayerWin();
        }

        public void ButtonStartMainMenu()
        {
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

        public void ButtonSignUpScreen()
        {
            GameView.Instance.SetGameState(GameModel.State.SIGNUP_WIN_SCREEN);
        }
    }
}
