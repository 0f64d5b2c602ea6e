/*
 * Runs an options screen for the Unity quality level and screen resolution, storing both in
 * DisplayManager's save set. Start calls Init, which takes the save set, registers for language
 * changes and sets up both sliders. Quality changes are applied and saved at once. Moving the
 * resolution slider only previews the choice and reveals an apply button;
 * OnRequestResolutionChange then applies it, asks for confirmation in a modal and schedules
 * CancelResolutionChange after resolutionChangeResetTime seconds. Confirming stops that timer and
 * saves, while cancelling or timing out returns to restoreResolutionIndex.
 */
using System;
using System.Collections;
using CydaNix.UI.Dialogue;
using Evdarel;
using Evdarel.Display;
using Evdarel.Localization;
using Evdarel.Localization.Exceptions;
using CydaNix.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evdarel.Options
{
    public class DisplayOptions : MonoListener, IResetableScreen
    {
        /// <summary>
        /// Static event raised each time ApplyQualityLevel sets a level, including the first
        /// application from Init.
        /// </summary>
        public static Action OnQualityLevelSwitched;

        public Slider uiQualitySlider;
        public Slider uiResolutionSlider;

        public Text uiResolutionValueText;
        public Text uiQualityText;

        public Button uiResolutionApplyButton;

        enum QualitySettingNames
        {
            LOC_QUALITY_FASTEST,
            LOC_QUALITY_SIMPLE,
            LOC_QUALITY_FAST,
            LOC_QUALITY_GOOD,
            LOC_QUALITY_BEAUTIFUL,
            LOC_QUALITY_FANTASTIC
        }

        enum QualitySettingNamesPS4
        {
            NORMAL,
            PRO
        }

        public Selectable FullScreenSelectable;

        private Resolution[] supportedResolutions;
        /// <summary>
        /// Index into supportedResolutions shown on the slider, which may not have been applied
        /// yet.
        /// </summary>
        private int currentResolutionIndex;
        /// <summary>
        /// Last confirmed resolution index, which a cancel or timeout returns to.
        /// </summary>
        private int restoreResolutionIndex;

        public void ResetScreen()
        {
        }

        /// <summary>
        /// Seconds passed to Invoke before an unanswered resolution prompt reverts.
        /// </summary>
        private int resolutionChangeResetTime = 10;

        private void Start()
        {
            Init();
        }

        private DisplayOptionsSaveSet saveSet;

        private void Init()
        {
            // Every handler below reads or writes saveSet, so Init has to run before any of them.
            saveSet = DisplayManager.Instance.SaveSet;

            GameView.Instance.LanguageManager.RegisterLocalizer(OnLanguageChange);
            InitQualitySlider();
            InitResolutionSlider();
            UpdateResolutionText();
        }

        public void OnLanguageChange(object sender, LanguageChangeArgs args)
        {
            int qualityLevel = QualitySettings.GetQualityLevel();
            UpdateQualityText(qualityLevel);
        }

        private void InitQualitySlider()
        {
            uiQualitySlider.wholeNumbers = true;
            uiQualitySlider.minValue = 0;
            // Slider positions map one to one onto Unity quality level indices.
            uiQualitySlider.maxValue = QualitySettings.names.Length - 1;
            uiQualitySlider.value = saveSet.qualityLevel;

            uiQualitySlider.onValueChanged.AddListener((a) => OnQualityValueChanged());
            // Applies the saved level on startup even though the slider value has not changed.
            ApplyQualityLevel();
        }

        private void OnQualityValueChanged()
        {
            int qualityLevel = Convert.ToInt32(uiQualitySlider.value);
            saveSet.qualityLevel = qualityLevel;
            UpdateQualityText(qualityLevel);
            ApplyQualityLevel();
            DisplayManager.Instance.SaveSettings(saveSet);
        }

        private void ApplyQualityLevel()
        {
            QualitySettings.SetQualityLevel(saveSet.qualityLevel);
            if (OnQualityLevelSwitched != null)
            {
                OnQualityLevelSwitched();
            }

            UpdateQualityText(saveSet.qualityLevel);
        }


        private void InitResolutionSlider()
        {
            supportedResolutions = Screen.resolutions;

            uiResolutionSlider.wholeNumbers = true;
            uiResolutionSlider.minValue = 0;
            uiResolutionSlider.maxValue = supportedResolutions.Length - 1;
            int currentSupportedResolutionIndex = 0;
            // Picks the last array entry whose width and height both fit within the saved
            // resolution, or 0 if none fit. Example: with 1280x720, 1920x1080 and 2560x1440 and a
            // saved 1920x1080, entries 0 and 1 fit and entry 2 does not, so index 1 is chosen.
            for (int i = 0; i < supportedResolutions.Length; i++)
            {
                if (supportedResolutions[i].width <= saveSet.screenResolutionWidth &&
                    supportedResolutions[i].height <= saveSet.screenResolutionHeight)
                {
                    currentSupportedResolutionIndex = i;
                }
            }

            uiResolutionSlider.value = currentSupportedResolutionIndex;
            uiResolutionSlider.onValueChanged.AddListener((a) => OnResolutionValueChanged());

            // Both indices start equal, so a cancel before any confirmation reapplies the starting
            // resolution.
            currentResolutionIndex = currentSupportedResolutionIndex;
            restoreResolutionIndex = currentResolutionIndex;


            Navigation res = uiResolutionSlider.navigation;
            res.selectOnDown = FullScreenSelectable;
            uiResolutionSlider.navigation = res;

            // The apply button stays hidden until the slider is moved.
            uiResolutionApplyButton.gameObject.SetActive(false);
        }

        private void OnResolutionValueChanged()
        {
            currentResolutionIndex = Convert.ToInt32(uiResolutionSlider.value);
            UpdateResolutionText();

            Navigation res = uiResolutionSlider.navigation;
            // While a change is pending, moving down from the slider reaches the apply button
            // instead of the fullscreen control.
            res.selectOnDown = uiResolutionApplyButton.GetComponent<Selectable>();
            uiResolutionSlider.navigation = res;

            uiResolutionApplyButton.gameObject.SetActive(true);
        }

        public void JumpToApplyButtonIfPossible()
        {
            if (uiResolutionApplyButton.gameObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(uiResolutionApplyButton.gameObject);
            }
        }

        public void OnRequestResolutionChange()
        {
            ModalDialogueDetails det = new ModalDialogueDetails();

            det.question =
                $"{GameView.Instance.LanguageManager.Get("MODAL_TEXT_QUESTION_KEEPSETTINGS")} ({supportedResolutions[currentResolutionIndex].width}x{supportedResolutions[currentResolutionIndex].height})?";
            det.isRaw = true;
            det.button1Details = new EventButtonDetails();
            det.button1Details.buttonTitle = GameView.Instance.LanguageManager.Get("LOC_CANCEL");
            det.button1Details.action = CancelResolutionChange;

            det.button2Details = new EventButtonDetails();
            det.button2Details.buttonTitle = GameView.Instance.LanguageManager.Get("LOC_OK");
            det.button2Details.action = ConfirmResolutionChange;

            // The resolution is applied before the question is shown, so the player sees the new
            // mode while deciding.
            ApplyResolution();
            Announcer.Instance.ShowModal(det);

            // Reverts the change if neither button is pressed within the time limit.
            Invoke(nameof(CancelResolutionChange), resolutionChangeResetTime);
        }

        private void CancelResolutionChange()
        {
            Announcer.Instance.HideModal();

            // Stops the pending timer when the cancel comes from the button, so the revert does
            // not run a second time.
            CancelInvoke(nameof(CancelResolutionChange));
            currentResolutionIndex = restoreResolutionIndex;

            ApplyResolution();
            if (uiResolutionSlider != null) lateSelection(uiResolutionSlider.gameObject);
        }

        private void lateSelection(GameObject go)
        {
            StartCoroutine(lateSelectionRoutine(go));
        }

        /// <summary>
        /// Waits for the end of the frame before selecting, so the selection happens after the
        /// modal was hidden earlier in the same frame.
        /// </summary>
        private IEnumerator lateSelectionRoutine(GameObject gameObject)
        {
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        private void ConfirmResolutionChange()
        {
            CancelInvoke(nameof(CancelResolutionChange));
            // The confirmed index becomes the revert target for later changes.
            restoreResolutionIndex = currentResolutionIndex;

            // save
            saveSet.screenResolutionWidth = supportedResolutions[currentResolutionIndex].width;
            saveSet.screenResolutionHeight = supportedResolutions[currentResolutionIndex].height;
            DisplayManager.Instance.SaveSettings(saveSet);
            if (uiResolutionSlider != null) lateSelection(uiResolutionSlider.gameObject);
        }

        private void SetResolution(int x, int y, bool fullscreen)
        {
            base.StartCoroutine(setResolution(x, y, fullscreen));
        }

        /// <summary>
        /// Defers Screen.SetResolution to the end of the current frame.
        /// </summary>
        public static IEnumerator setResolution(int x, int y, bool fullscreen = true)
        {
            yield return new WaitForEndOfFrame();
            Screen.SetResolution(x, y, fullscreen);
            yield return null;
        }

        private void ApplyResolution()
        {
            // Keeps the current fullscreen state and changes only width and height.
            SetResolution(supportedResolutions[currentResolutionIndex].width,
                supportedResolutions[currentResolutionIndex].height, Screen.fullScreen);
            // Moves the slider to the applied index, which matters after a revert, and the steps
            // below hide the apply button and restore the normal down navigation.
            uiResolutionSlider.value = currentResolutionIndex;
            UpdateResolutionText();

            Navigation res = uiResolutionSlider.navigation;
            res.selectOnDown = FullScreenSelectable;
            uiResolutionSlider.navigation = res;

            uiResolutionApplyButton.gameObject.SetActive(false);
            Cursor.lockState = CursorLockMode.None;
        }


        private void UpdateResolutionText()
        {
            // Guards an index past the end of the array, such as index 0 when Screen.resolutions
            // is empty.
            if (supportedResolutions.Length <= currentResolutionIndex)
            {
                uiResolutionValueText.text = $"?x?";
                return;
            }

            Resolution res = supportedResolutions[currentResolutionIndex];

            uiResolutionValueText.text = $"{res.width}x{res.height}";
        }

        private void UpdateQualityText(int qualityLevel)
        {
            // Levels 0 to 5 map to the QualitySettingNames keys; a higher level has no named
            // member, so ToString yields its number.
            string qualityString = ((QualitySettingNames) qualityLevel).ToString();

            try
            {
                uiQualityText.text = GameView.Instance.LanguageManager.Get(qualityString);
            }
            catch (LocalizationNotFound)
            {
                // When the lookup throws LocalizationNotFound, the raw key is shown behind a NO
                // LOC prefix.
                uiQualityText.text = "NO LOC: " + qualityString;
            }
        }

        public void OnBloomToggleChange(bool enabled)
        {
            // The toggle handlers only store and save the flag; nothing is applied to rendering
            // here.
            saveSet.bloomEnabeld = enabled;
            DisplayManager.Instance.SaveSettings(saveSet);
        }

        public void OnStylizedFogToggleChange(bool enabled)
        {
            saveSet.fogEnabled = enabled;
            DisplayManager.Instance.SaveSettings(saveSet);
        }
    }
}
