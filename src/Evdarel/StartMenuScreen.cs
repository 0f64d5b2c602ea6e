/*
 * Advances from the start menu on any button press read through Rewired's player input delegate. A
 * press counts only when the screen is active, at least 0.2 seconds have passed in the state, no
 * modal is visible, and the action is neither one of the ignored axis actions nor action id 1.
 * transitionDone lets ButtonStartGame change state only once until the next disable. The sign-in
 * check picks between the sign-in screen and the main menu.
 */
using System.Collections.Generic;
using CydaNix.UI.Dialogue;
using Rewired;
using UnityEngine;

namespace Evdarel
{
    public class StartMenuScreen : UISubCanvas
    {
        Player player;

        int PlayerID;

        float timeInState;

        List<string> anyInputIgnore;

        void Awake()
        {
            anyInputIgnore = new List<string>();
            anyInputIgnore.Add("ScrollVertical");
            anyInputIgnore.Add("MouseLookX");
            anyInputIgnore.Add("MouseLookY");
        }

        bool transitionDone = false;

        void OnEnable()
        {
            timeInState = 0;
            // If Rewired is not ready, no delegate is added, and OnDisable skips removal while
            // player is still null.
            if (!ReInput.isReady) { return; }

            player = ReInput.players.GetPlayer(PlayerID);
            player.AddInputEventDelegate(OnInputUpdate, UpdateLoopType.Update);
        }

        void OnDisable()
        {
            transitionDone = false;
            timeInState = 0;
            if (player != null)
            {
                player.RemoveInputEventDelegate(OnInputUpdate);
            }
        }

        void OnInputUpdate(InputActionEventData data)
        {
            if (isActiveAndEnabled && !anyInputIgnore.Contains(data.actionName) && data.actionId != 1 && timeInState >= 0.2f && !Announcer.Instance.ModalVisible)
            {
                if (data.GetButtonDown())
                {
                    ButtonStartGame();
                }
            }
        }

        void Update()
        {
            if (isActiveAndEnabled)
            {
                timeInState += Time.deltaTime;
            }
        }

        public void ButtonStartGame()
        {
            // Blocks a second press from requesting another state change before OnDisable clears
            // the flag.
            if (transitionDone) { return; }
            transitionDone = true;
            if (!checkIfUserSignedIn())
            {
                GameView.Instance.SetGameState(GameModel.State.PLS_SIGN_IN_SCREEN);
                return;
            }
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

        bool checkIfUserSignedIn()
        {
            return true;
        }
    }
}
