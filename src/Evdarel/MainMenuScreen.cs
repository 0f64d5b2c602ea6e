/*
 * Runs the title menu: each button handler either switches the game state through GameView or
 * opens an external page, and most of them first check blockButtons. The two level-start buttons
 * and the new-game button also ignore clicks until minStayTime has passed since OnEnable. Starting
 * a new game asks the save system whether a save exists, and on the answer either shows a confirm
 * dialogue or goes straight to OnNewGameConfirm. That method resets progress, marks the title
 * story as seen, locks the menu and plays the story into the workshop. Cancelling the dialogue
 * unlocks the menu and gives focus back to the button that had it.
 */
using System.Collections;
using System.Linq;
using CydaNix.UI.Dialogue;
using Evdarel.SaveSystem;
using SType = Evdarel.SaveSystem.SType;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace Evdarel
{
    public class MainMenuScreen : UISubCanvas
    {

        [SerializeField] private float minStayTime = 0.2f; //Minimumzeit in Sekunden, die der Spieler auf dem Screen verbringen muss, bevor er ein Level starten kann

        /// <summary>
        /// Set once in Awake from the stored title-story flag; any stored value above zero counts
        /// as seen.
        /// </summary>
        private bool titleStorySeen;
        public SwitchControllerAssignment SwitchAssignment;

        /// <summary>
        /// Time.time at the moment the screen was last enabled; the start buttons measure
        /// minStayTime from here.
        /// </summary>
        private float enterScreenTime;
        /// <summary>
        /// While set, menu buttons do nothing; cleared by OnEnable and by cancelling the new-game
        /// dialogue.
        /// </summary>
        private bool blockButtons;

        /// <summary>
        /// Each time the screen appears, the buttons are unlocked and the minimum stay timer starts
        /// over.
        /// </summary>
        void OnEnable()
        {
            blockButtons = false;
            enterScreenTime = Time.time;
        }
        
        public void Awake()
        {
            titleStorySeen = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TITLE_STORY.ToString(), 0) > 0;
        }


        public void ButtonStartLevel()
        {
            // Example: entered at 10.0 s with minStayTime 0.2, a click at 10.1 s is dropped and
            // one at 10.25 s goes through.
            if (Time.time < enterScreenTime + minStayTime || blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.WORKSHOP);
        }

        public void ButtonStarCoOp()
        {
            if (Time.time < enterScreenTime + minStayTime || blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.ZEPPELIN_HANGAR);
        }


        [UsedImplicitly]
        public void ButtonStartNewGame()
        {
            if (Time.time < enterScreenTime + minStayTime || blockButtons) return;

            // The answer arrives later through OnSaveFileExistsCallback rather than as a return
            // value.
            SingletonSaveSystem.Instance.SaveFileExists(OnSaveFileExistsCallback);
        }


        /// <summary>
        /// Hooked to SingletonSaveSystem.OnNextSave by OnNewGameConfirm; marks that a real save
        /// game exists once a save holds more than meta information and options.
        /// </summary>
        private bool ConditionallySetHasSaveGameFlag(SType.SaveType[] saveTypes)
        {
            // True when at least one entry is neither MetaInformation nor Options. Examples:
            // {MetaInformation, Options} gives false; {Options, any other type} gives true.
            bool hasContent = !saveTypes.All(type => type.Equals(SType.SpecialSaveTypes.MetaInformation) || type.Equals(SType.SpecialSaveTypes.Options));
            // An empty array makes All true and so hasContent false; the length test still sets
            // the flag in that case.
            if (saveTypes.Length == 0 || hasContent)
            {
                PlayerPrefHelper.HasSaveGame = true;
                return true;
            }
            return false;
        }

        private void OnNewGameConfirm()
        {
            // Progress is wiped before the story starts, then 1 is stored under the title story
            // key so Awake reads it as seen next time.
            GameView.Instance.ResetGameProgress(false, false);
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt(
                PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TITLE_STORY.ToString(), 1);
            // Locks the menu while the story panel takes over; it stays locked until OnEnable runs
            // again.
            blockButtons = true;
            StoryScreenPanel.Instance.ShowStory(StoryPanelTypeEnum.TITLE_STORY, GameModel.State.WORKSHOP, -1);
            // The save-game flag is set when the next save is written, not at confirm time.
            SingletonSaveSystem.OnNextSave += ConditionallySetHasSaveGameFlag;
        }
        
        private void OnNewGameCancel(GameObject currentFocus)
        {
            // Closes the dialogue and hands focus back to the button that was selected when it
            // opened.
            Announcer.Instance.HideModal();
            blockButtons = false;
            lateSelection(currentFocus);
        }

        private void OnSaveFileExistsCallback(bool exists)
        {
            if (exists)
            {
                // Captured before the dialogue opens, since the dialogue changes the selection;
                // the cancel lambda carries it back.
                var currentFocus = EventSystem.current.currentSelectedGameObject;
                Announcer.Instance.ShowModal(new ModalDialogueDetails
                {
                    isRaw = true,
                    question = (GameView.Instance.LanguageManager.Get("MODAL_TEXT_QUESTION_REALLYDELETEPROGRESS")),
                    button1Details = new EventButtonDetails
                    {
                        buttonTitle = (GameView.Instance.LanguageManager.Get("LOC_CANCEL")), action = () => OnNewGameCancel(currentFocus)
                    },
                    button2Details = new EventButtonDetails
                    {
                        buttonTitle = (GameView.Instance.LanguageManager.Get("LOC_OK")),
                        action = OnNewGameConfirm
                    }
                });
            }
            else
            {
                // With no existing save there is nothing to lose, so the new game starts without
                // asking.
                OnNewGameConfirm();
            }
        }

        private void lateSelection(GameObject go)
        {
            StartCoroutine(lateSelectionRoutine(go));
        }
        
        /// <summary>
        /// Waits until the end of the current frame before selecting, so the selection is applied
        /// after that frame's other updates instead of immediately.
        /// </summary>
        private IEnumerator lateSelectionRoutine(GameObject gameObject)
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void ButtonShowCinematicsOverview()
        {
            if (blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.CINEMATICS_SCREEN);            
        }

        public void ButtonShowOptions()
        {
            if (blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.OPTIONS);
        }

        public void ButtonShowCredits()
        {
            if (blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.CREDITS_SCREEN);
        }

        public void ButtonShowUpdates()
        {
            if (blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.UPDATES_SCREEN);
        }

        /// <summary>
        /// The link handlers open a page with the system's default handler and, like the state
        /// buttons, do nothing while blockButtons is set.
        /// </summary>
        public void GoToSteamForum()
        {
            if (blockButtons) return;
            Application.OpenURL("http://steamcommunity.com/app/STEAM_APP_ID/discussions/");
        }

        public void ButtonOpenManual()
        {
            if (blockButtons) return;
            Application.OpenURL("http://store.steampowered.com/manual/STEAM_APP_ID");
        }

        public void GoToTwitch()
        {
            if (blockButtons) return;
            Application.OpenURL("https://www.twitch.tv/example_studio");
        }

        /// <summary>
        /// SendFeedbackEmail and ShowStack do not check blockButtons, so they still act while the
        /// menu is locked.
        /// </summary>
        public void SendFeedbackEmail()
        {
            Application.OpenURL(string.Format("mailto:{0}", "feedback@studio.example"));
        }

        public void ShowStack()
        {
            GameView.Instance.SetGameState(GameModel.State.UPDATES_STACK);

        }

        /// <summary>
        /// Quit asks first: No lets Announcer restore the previous selection, Yes ends the
        /// application.
        /// </summary>
        public void ButtonQuit()
        {
            if (blockButtons) return;
            Announcer.Instance.ShowModal(new ModalDialogueDetails
            {
                question = (GameView.Instance.LanguageManager.Get("MODAL_TEXT_QUESTION_REALLYQUIT")),
                button1Details = new EventButtonDetails
                {
                    buttonTitle = (GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_NO")),
                    action = CancelApplicationQuit
                },
                button2Details = new EventButtonDetails
                {
                    buttonTitle =  (GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_YES")),
                    action = ConfirmApplicationQuit
                },
                isRaw = true
            });
        }

        public void ButtonSignUp()
        {
            if (blockButtons) return;
            GameView.Instance.SetGameState(GameModel.State.SIGNUP_SCREEN);
        }

        public void ButtonBack()
        {
            if (blockButtons) return;
            // Returns to the previous state unless there is none (the enum's default value) or it
            // was PAUSE; in both of those cases it goes to START.
            if (GameView.Instance.LastState != default(GameModel.State) && GameView.Instance.LastState != GameModel.State.PAUSE)
            {
                GameView.Instance.SetGameState(GameView.Instance.LastState);

            } else {
                GameView.Instance.SetGameState(GameModel.State.START);
            }

        }

        private void CancelApplicationQuit()
        {
            Announcer.Instance.RestoreSelection = true;
          
        }

        private void ConfirmApplicationQuit()
        {
            // Unity ignores Application.Quit when running in the Editor.
            Application.Quit();
        }
    }
}
