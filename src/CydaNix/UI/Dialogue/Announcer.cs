/*
 * Shows two kinds of announcement on one panel: a modal dialogue with up to two buttons and an
 * input blocker, and a timed flash with no buttons. Both restart the parent UICanvas by stopping
 * its coroutines, hiding it, enabling the Canvas and showing it again. A flash hides itself
 * through a timed Invoke of HideFlash, which each new announcement cancels first. The hide calls
 * only start the canvas's hide. Full cleanup of buttons, text and panels waits for the animation
 * events OnIsAnimating and OnAnimationIdle. The selected EventSystem object is saved when a modal
 * takes focus and restored a frame after hiding.
 */
using System.Collections;
using System.Collections.Generic;
using CydaNix.UI.Dialogue;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using Evdarel.Localization;
using Evdarel;

namespace CydaNix.UI.Dialogue{
    public class Announcer : MonoBehaviour
    {
        /// <summary>
        /// Its Hide and Show drive the panel's appearance, while myCanvas is switched on directly.
        /// </summary>
        UICanvas myUICanvas;
        Canvas myCanvas;

        public LocalizerView title;
        public LocalizerView question;
        public Button button1;
        public Button button2;
        public GameObject announcerPanel;
        public GameObject blockerPanel;

        //animator constant strings
        const string MODAL_ANI = "isMoveToCenter";
        const string FLASH_ANI = "isFlashFromTop";
        const string ANI_TRIGGER = "oneShot";

        /// <summary>
        /// Set by the animation's start event and cleared after cleanup, so an idle event only
        /// cleans up after a real animation.
        /// </summary>
        bool isAnimating;
        static Announcer _instance;
        /// <summary>
        /// Focus to give back once an announcement closes, or null when nothing is pending.
        /// </summary>
        GameObject currentSelectedGOStore = null;
        public bool RestoreSelection = true;
        public bool ModalVisible;
        public bool FlashVisible;
        /// <summary>
        /// Title key read in Start, used whenever a modal does not override the title.
        /// </summary>
        string originalAnnouncementTitle;

        public void Awake()
        {
            myUICanvas = GetComponentInParent<UICanvas>();
            myCanvas = GetComponentInParent<Canvas>();
            //check if an instance is already attached to a base object and if not attach the instance
            if (_instance == null)
            {
                // The first Announcer to wake becomes Instance. Later ones keep working on their
                // own panels but never replace it.
                _instance = this;
            }
            
            // Moves it to the end of its siblings so the panel draws above the rest of the parent
            // UI.
            transform.SetAsLastSibling();
        }

        void Start()
        {
            originalAnnouncementTitle = title.GetDynamicLanguageKey();
        }

        public void OnDisable()
        {
            // Drops a pending HideFlash so the timer cannot fire on a disabled panel.
            CancelInvoke();
        }
        /// <summary>
        /// Used to refrence the announcer throughout the game
        /// </summary>
        public static Announcer Instance
        {
            get { return _instance; }
        }

        public void ShowModal(ModalDialogueDetails details){
            // Cancels a flash timer so it cannot hide the modal that replaces the flash.
            CancelInvoke("HideFlash");
            // Stops any running transition on the canvas before restarting it, so a half-finished
            // hide cannot override the new show.
            myUICanvas.StopAllCoroutines();
            myUICanvas.Hide();
            myCanvas.enabled = true;
            myUICanvas.Show();
            ModalVisible = true;

            // Raw text or language key
            if (details.isRaw)
            {
                question.SetRaw(details.question);
                if (details.overrideTitle){
                    title.SetRaw(details.titleOverride);
                } else {
                    title.Set(originalAnnouncementTitle);
                }
            } else {
                question.Set(details.question);
                if (details.overrideTitle){
                    title.Set(details.titleOverride);
                } else {
                    title.Set(originalAnnouncementTitle);
                }
            }

            // handle buttons
            if (details.button1Details != null) {
                button1.gameObject.SetActive(true);
                // Listeners from an earlier modal are removed first, else they would pile up. The
                // caller's action is added before HideModal, so it runs first on click. A button
                // whose details are null keeps the state it was left in; Hide deactivates both.
                button1.onClick.RemoveAllListeners();
                if(details.button1Details.action != null)
                    button1.onClick.AddListener(details.button1Details.action);
                button1.onClick.AddListener(HideModal);
                button1.GetComponentInChildren<Text>().text = details.button1Details.buttonTitle;
            }

            if (details.button2Details != null) {
                button2.gameObject.SetActive(true);
                button2.onClick.RemoveAllListeners();
                if(details.button2Details.action != null)
                    button2.onClick.AddListener(details.button2Details.action);
                button2.onClick.AddListener(HideModal);
                button2.GetComponentInChildren<Text>().text = details.button2Details.buttonTitle;
            }

            // The blocker is on only for modals, so a flash leaves the UI behind it usable.
            ActivateBlocker(true);
            transform.GetChild(0).gameObject.SetActive(true);
            announcerPanel.SetActive(true);

            if(button1.gameObject.activeSelf){
                StoreCurrentSelectedGO();
                // Only when button1 is showing: the current selection is saved and the button is
                // selected after two frames, once it is active and laid out.
                StartCoroutine(setActiveButton(button1.gameObject, 2));
            }
        }

        /// <summary>
        /// Waits framesToWait end-of-frame points before selecting. With 0 it selects at once,
        /// inside StartCoroutine.
        /// </summary>
        IEnumerator setActiveButton(GameObject go, int framesToWait = 1)
        {
            for(var i = 0; i<framesToWait; i++)
            {
                yield return new WaitForEndOfFrame();
            }
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(go);
        }
        /// <summary>
        /// Hide the announcement no animation
        /// </summary>
        public void HideImmediately(){
            // Unlike the other hides, it switches the Canvas off directly instead of waiting on an
            // animation.
            myCanvas.enabled = false;
            CancelInvoke("HideFlash");
            myUICanvas.Hide();
            ModalVisible = false;
            FlashVisible = false;
            // The flag is read from the shared Instance, not from this component.
            if(Instance.RestoreSelection)
                RestoreCurrentSelectedGO();
        }

        /// <summary>
        /// Only starts the canvas hide. Listeners, text and panels stay until OnAnimationIdle calls
        /// Hide.
        /// </summary>
        public void HideModal(){
            myUICanvas.Hide();
            ModalVisible = false;
            if(Instance.RestoreSelection)
                RestoreCurrentSelectedGO();
        }

        /// <summary>
        /// Displays a flash notification from the top of the screen
        /// </summary>
        public void ShowFlash(AnnouncerDetails details){
            // Raw text or language key
            if (details.isRaw)
            {
                question.SetRaw(details.announcement);
            } else {
                question.Set(details.announcement);
            }

            CancelInvoke("HideFlash");
            myUICanvas.StopAllCoroutines();
            myUICanvas.Hide();
            myCanvas.enabled = true;
            myUICanvas.Show();
            FlashVisible = true;

            // hide buttons
            button1.gameObject.SetActive(false);
            button2.gameObject.SetActive(false);

            ActivateBlocker(false);
            transform.GetChild(0).gameObject.SetActive(true);
            announcerPanel.SetActive(true);
            // HideFlash runs after details.time seconds, e.g. 2.5 by default. It is called by
            // name, so renaming the method breaks this timer.
            Invoke("HideFlash", details.time);
        }

        public void ShowFlash(string announcement, bool isRaw = false)
        {
            // Clearing isAnimating stops an idle event left over from the previous flash from
            // tearing down the new one.
            if (FlashVisible)
            {
                FlashVisible = false;
                isAnimating = false;
            }
            CancelInvoke("HideFlash");
            myUICanvas.StopAllCoroutines();
            myUICanvas.Hide();
            myCanvas.enabled = true;
            myUICanvas.Show();
            FlashVisible = true;
        
            // Wraps the text in default details, so a flash shown this way lasts 2.5 seconds.
            AnnouncerDetails details = new AnnouncerDetails();
            details.isRaw = isRaw;
            details.announcement = announcement;
            ShowFlash(details);
        }

        /// <summary>
        /// Waits one second, then shows the text as a language key through the string overload.
        /// </summary>
        System.Collections.IEnumerator ShowDelayedFlash(string announcement)
        {
            yield return new WaitForSeconds(1f);
            ShowFlash(announcement, false);
            yield return null;
        }
        /// <summary>
        /// Hide the announcement with animation
        /// </summary>
        void HideFlash()
        {
            myUICanvas.Hide();
            FlashVisible = false;
            if(Instance.RestoreSelection)
                RestoreCurrentSelectedGO();
        }
        //triggered by animation event broadcast
        public void OnIsAnimating()
        {
            isAnimating = true;
        }

        //triggered by animation event broadcast
        public void OnAnimationIdle()
        {
            // Idle events also come when no hide animation has run, so cleanup happens only after
            // an OnIsAnimating.
            if (isAnimating)
            {
                Hide();
                isAnimating = false;
            }
        }
        /// <summary>
        /// Hide the announcement
        /// </summary>
        void Hide()
        {
            ModalVisible = false;
            FlashVisible = false;
            myUICanvas.Hide();
            button1.onClick.RemoveAllListeners();
            button1.gameObject.SetActive(false);
            button2.onClick.RemoveAllListeners();
            button2.gameObject.SetActive(false);
            question.Clear();
            announcerPanel.SetActive(false);
            transform.GetChild(0).gameObject.SetActive(false);
            ActivateBlocker(false);
        }

        void ActivateBlocker(bool active){
            blockerPanel.SetActive(active);
        }

        void StoreCurrentSelectedGO()
        {
            currentSelectedGOStore = EventSystem.current.currentSelectedGameObject;
        }

        void RestoreCurrentSelectedGO()
        {
            // Restoring is skipped when no modal saved a selection, such as after a flash.
            if(currentSelectedGOStore != null){
                StartCoroutine(restoreCurrentSelectedGORoutine());
            }
        }

        IEnumerator restoreCurrentSelectedGORoutine()
        {
            yield return new WaitForEndOfFrame();
            // Waits a frame so the closing panel no longer holds focus. If the saved object is
            // inactive, it stays stored and nothing is selected.
            if (currentSelectedGOStore != null && currentSelectedGOStore.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(currentSelectedGOStore);
                currentSelectedGOStore = null;
            }
        }
    }

    /// <summary>
    /// Settings for ShowModal. Null button details leave that button as it was.
    /// </summary>
    public class ModalDialogueDetails
    {
        public bool isRaw = false;
        public string question;
        public bool overrideTitle = false;
        /// <summary>
        /// This initializer runs at each construction, so GameView.Instance and its LanguageManager
        /// must already exist when these details are created.
        /// </summary>
        public string titleOverride = Evdarel.GameView.Instance.LanguageManager.Get("LOC_ANNOUNCERTITLE");
        public EventButtonDetails button1Details;
        public EventButtonDetails button2Details;
    }

    // Announcement options
    public class AnnouncerDetails {
        //announcement - if not raw use the language key
        public bool isRaw = false;
        public string announcement;
        /// <summary>
        /// Seconds until HideFlash runs.
        /// </summary>
        public float time = 2.5f;
    }

    // Button options
    public class EventButtonDetails
    {
        public string buttonTitle;
        /// <summary>
        /// May be null; then the button only hides the modal.
        /// </summary>
        public UnityEngine.Events.UnityAction action;
    }
}
