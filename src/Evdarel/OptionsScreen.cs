/*
 * Hosts the top-level options menu and its back navigation. The back button returns to the pause
 * state when a run is in progress, and to the main menu otherwise. A progress-reset handler asks
 * for confirmation through the Announcer modal before it deletes every save.
 */
namespace Evdarel
{
    using UnityEngine;
    using UnityEngine.UI;
    using CydaNix.UI.Dialogue;

    public class OptionsScreen : MonoBehaviour
    {
        public GameObject settingsPanel;
        public GameObject editControllerPanel;
        public Announcer modal;

        private float resetTimerKeyboard;
        private float resetTimerController;

        public RectTransform KeyboardBindings;
        public RectTransform ControllerBindings;
        public RectTransform KeyBoardView;
        public RectTransform ControllerView;
        public GameObject KeyBindingPrefabButton;

        [HideInInspector]
        public bool binding;

        ColorBlock cb;
        ColorBlock cb_inactive;

        public GameObject ControllerTab;
        public GameObject KeyboardTab;
        public RectTransform KeyBoardResetInfo;
        public RectTransform ControllerResetInfo;

        public RectTransform SteeringToggles;

        public void ButtonBack()
        {
            if (GameView.Instance.IsInRun)
            {
                GameView.Instance.SetGameState(GameModel.State.PAUSE);
            }
            else
            {
                GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
            }
        }

        /// <summary>
        /// Acts only when the event carries true. It builds a two-button modal in which cancel has
        /// no action and the wipe button deletes all saves through SingletonSaveSystem.
        /// </summary>
        private void OnDebugResetGameProgress(object sender, EventArgs<bool> e)
        {
            if (e.Value)
            {
                ModalDialogueDetails modalDetails = new ModalDialogueDetails();

                modalDetails.question = string.Format("MODAL_TEXT_QUESTION_REALLYDELETEPROGRESS");


                modalDetails.button1Details = new EventButtonDetails();
                modalDetails.button1Details.buttonTitle = "SNIPPET_TEXT_CANCEL";
                modalDetails.button1Details.action = null;

                modalDetails.button2Details = new EventButtonDetails();
                modalDetails.button2Details.buttonTitle = "SNIPPET_TEXT_WIPE";
                // Nothing is deleted until the player presses this button; closing the modal with
                // cancel leaves the saves intact.
                modalDetails.button2Details.action = () => { SaveSystem.SingletonSaveSystem.Instance.DeleteAll(); };
                modal.ShowModal(modalDetails);
            }
        }

    }
}
