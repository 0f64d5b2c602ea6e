/*
 * Drives the pause menu. On enable it fills the stats panel and the layer caption and listens for
 * player 0's cancel action, and its buttons move the game to other states. Cancel and the level
 * button return to the state saved before pausing. Leaving for the main menu goes through a yes/no
 * modal, and confirming it ends the run first.
 */
using UnityEngine;
using UnityEngine.UI;
using Evdarel.Data;
using CydaNix.UI.Dialogue;
using Rewired;
using Evdarel.Fishes;
using static Evdarel.GameModel;

namespace Evdarel
{
    public class PauseScreen : UISubCanvas
    {
        public PauseStatsPanel statsPanel;
        public Text levelText;
        private Player player;
        private int PlayerID = 0;
        private float timeInState;
        private UICanvas myCanvas;

        void Awake()
        {
            myCanvas = GetComponentInParent<UICanvas>();
        }

        public void OnEnable()
        {
            timeInState = 0;
            statsPanel.Populate();
            // The caption is the localized layer label plus " {0}: {1}", filled with the current
            // layer number and the layer's localized name.
            levelText.text = string.Format(GameView.Instance.LanguageManager.Get("SKYLAYERLAUNCH_TEXT_PAUSE_LAYERNUMBER") + " {0}: {1}", GameView.Instance.LevelView.CurrentLayer.ToString(), GameView.Instance.LanguageManager.Get(GameView.Instance.LevelView.CurrentLayerName));
            // Without a ready input system, no cancel listener is added.
            if (!ReInput.isReady) { return; }
            player = ReInput.players.GetPlayer(PlayerID);
            player.AddInputEventDelegate(OnCancel, UpdateLoopType.Update, "UICancel");
        }

        public void OnDisable()
        {
            player.RemoveInputEventDelegate(OnCancel, UpdateLoopType.Update, "UICancel");
        }

        void Update()
        {
            timeInState += Time.deltaTime;
        }

        public void JoyConSetUp()
        {
        }

        /// <summary>
        /// Only a player count above SwitchControllerAssignment.BeforePlayerCount notifies the coop
        /// manager and switches to the hangar; an equal or lower count does nothing.
        /// </summary>
        void onAppletClosed(int newPlayerCount)
        {
            if (newPlayerCount > SwitchControllerAssignment.BeforePlayerCount)
            {
                ZeppelinCoopPlayerManager.Instance.PlayerCountHasChanged();
                GameView.Instance.SetGameState(GameModel.State.ZEPPELIN_HANGAR);
            }
        }

        void OnCancel(InputActionEventData data)
        {
            // Reacts only on the press frame, only while this screen is active, and only once
            // Time.time has reached GameView.LastPauseToggled, which it then sets to the current
            // time.
            if (isActiveAndEnabled && data.GetButtonDown() && Time.time >= GameView.Instance.LastPauseToggled)
            {
                GameView.Instance.LastPauseToggled = Time.time;
                // An open modal takes the cancel first, so one press closes the dialog and a
                // second press resumes.
                if (Announcer.Instance.ModalVisible)
                {
                    Announcer.Instance.HideModal();
                }
                else
                {
                    GameView.Instance.SetGameState(GameView.Instance.StateBeforePause);
                }
            }
        }

        public void ButtonStartWorkshop()
        {
            GameView.Instance.SetGameState(State.WORKSHOP);
        }

        public void ButtonStartLevel()
        {
            GameView.Instance.SetGameState(GameView.Instance.StateBeforePause);
        }

        public void ButtonShowOptions()
        {
            GameView.Instance.SetGameState(State.OPTIONS);
        }

        public void ButtonScreenshotMode()
        {
            GameView.Instance.SetGameState(State.SCREENSHOT_SCREEN);
        }

        public void ButtonInstantEquipMode()
        {

        }

        void CancelApplicationQuit()
        {
            // Choosing No only asks the announcer to restore the previous selection; the game
            // stays paused.
            Announcer.Instance.RestoreSelection = true;
        }


        /// <summary>
        /// The fish population is told of the quit and the run is cancelled before any tutorial is
        /// cancelled and the state moves to MAIN_MENU.
        /// </summary>
        void ConfirmApplicationQuit()
        {
            FishPopulation.Instance.OnQuitGameFromPauseMenu();
            GameView.Instance.PlayerCancelRun();
            if (GameModeSettings.Instance.LoadTutorial && TutorialController.Instance != null)
            {
                TutorialController.Instance.CancelTutorial();
            }
            GameView.Instance.SetGameState(State.MAIN_MENU);
        }

        public void ButtonStartMainMenu()
        {
            // Uses raw question text; button 1 is No and button 2 is Yes.
            ModalDialogueDetails details = new ModalDialogueDetails() { isRaw = true, question = GameView.Instance.LanguageManager.Get("MODAL_TEXT_QUESTION_ENDCURRENTRUN") };
            details.button1Details = new EventButtonDetails() { buttonTitle = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_NO"), action = CancelApplicationQuit };
            details.button2Details = new EventButtonDetails() { buttonTitle = GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_YES"), action = ConfirmApplicationQuit };

            Announcer.Instance.ShowModal(details);
        }
    }
}
