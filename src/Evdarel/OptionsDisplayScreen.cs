/*
 * Drives the display options screen. Settings are kept in the player-prefs store under "fpslimit",
 * "vsync", "fullscreen" and "hudcolor", and LoadDisplaySettings reads them back each time the
 * screen is enabled. It applies vsync, full screen and HUD colour to the running game and sets the
 * toggles to match. Toggle and button handlers write one key and apply it at once, and the HUD
 * colour picks both a cursor texture and a crosshair tint. ResetScreen writes defaults and reloads
 * both this screen and the gameplay options screen.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using CydaNix.UI.Dialogue;
using Evdarel.SaveSystem;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;


namespace Evdarel
{
    public class OptionsDisplayScreen : MonoBehaviour, IResetableScreen
    {
        /// <summary>
        /// Set by the first instance to run Awake; later instances leave it pointing at the first.
        /// </summary>
        public static OptionsDisplayScreen Instance;
      
        public Text FPSInput;
        public RectTransform ColorButtons;
        public RectTransform FullScreenToggles;
        /// <summary>
        /// Cached Toggle children of FullScreenToggles; index 0 stands for full screen on and index
        /// 1 for off, so at least two Toggle children are needed in that order.
        /// </summary>
        private Toggle[] fullScreenToggles;
   

        [SerializeField] private Toggle vsyncToggleOn;
        [SerializeField] private Toggle vsyncToggleOff;
        public Texture2D[] CursorColors;

        /// <summary>
        /// Bounds and step size for IncreaseFPS and DecreaseFPS.
        /// </summary>
        public int MinFPS = 15;
        public int MaxFPS = 120;
        public int FPSSteps = 5;

        /// <summary>
        /// Colour sets for the HUD colour picker: selected keeps the button visible in its normal
        /// state, unselected gives it zero alpha until highlighted.
        /// </summary>
        private ColorBlock selected, unselected;
        public Image Crosshair;
        public Image CrossHairCooldown;


        /// <summary>
        /// "hudcolor" is not reset here. The reloads come after the writes so both options screens
        /// and the running game pick up the new values.
        /// </summary>
        public void ResetScreen()
        {
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetString("autohidemouse", "on");
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetString("showfps", "off");
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("fpslimit", 60);
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("fullscreen", 1);
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("vsync", 0);

            OptionsGameplayScreen.Instance.LoadGameplayOptions();
            LoadDisplaySettings();
        }

        public void Awake()
        {
            if (Instance == null) Instance = this;

            selected = new ColorBlock();
            selected.normalColor = new Color(255, 255, 255, 1);
            selected.highlightedColor = new Color(255, 255, 255, 1);
            selected.pressedColor = Color.gray;
            selected.disabledColor = new Color(255, 255, 255, 0.3f);
            selected.colorMultiplier = 1;

            unselected = new ColorBlock();
            unselected.normalColor = new Color(255, 255, 255, 0f);
            unselected.highlightedColor = new Color(255, 255, 255, 1);
            unselected.pressedColor = Color.gray;
            unselected.disabledColor = new Color(255, 255, 255, 0.3f);
            unselected.colorMultiplier = 1;

            fullScreenToggles = FullScreenToggles.GetComponentsInChildren<Toggle>();
        }

        public void OnEnable()
        {
            LoadDisplaySettings();
        }

        public void LoadDisplaySettings()
        {
            // Re-read from the hierarchy on every load, not only in Awake.
            fullScreenToggles = FullScreenToggles.GetComponentsInChildren<Toggle>();

            // A stored limit of 0 or less shows the text "fpslimit" instead of a number.
            int LimitValue = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("fpslimit", 60);
            if (LimitValue > 0)
            {
                FPSInput.text = LimitValue.ToString();
            }
            else
            {
                FPSInput.text = "fpslimit";
            }

            int vsyncValue = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("vsync", 0);
            // Any stored value above zero counts as on; the setting is applied and both toggles of
            // the pair are set so exactly one shows as on.
            bool vsync = vsyncValue > 0 ? true : false;
            ChangeVSync(vsync);
            vsyncToggleOn.isOn = vsync;
            vsyncToggleOff.isOn = !vsync;


            int FullScreenValue = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("fullscreen", 1);

            // The default of 1 means full screen when nothing is stored.
            if (FullScreenValue > 0)
            {
                Screen.fullScreen = true;
                fullScreenToggles[0].isOn = true;
                fullScreenToggles[1].isOn = false;
            }
            else
            {
                Screen.fullScreen = false;
                fullScreenToggles[0].isOn = false;
                fullScreenToggles[1].isOn = true;
            }

            string hudColor = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetString("hudcolor", "WHITE");
            // An empty stored string falls back to WHITE, just as a missing key does.
            if (string.IsNullOrEmpty(hudColor))
            {
                setSelectedHUD("WHITE");
            }
            else
            {
                setSelectedHUD(hudColor);
            }
        }

        /// <summary>
        /// Called with the toggle that changed; it acts only when that toggle turns on, so the call
        /// fired as its partner switches off writes nothing.
        /// </summary>
        public void SetVSyncOn(Toggle toggle)
        {
            if (toggle.isOn)
            {
                AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("vsync", 1);
                ChangeVSync(true);
            }
        }

        public void SetVSyncOff(Toggle toggle)
        {
            if (toggle.isOn)
            {
                AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("vsync", 0);
                ChangeVSync(false);
            }
        }

        /// <summary>
        /// A vSyncCount of 0 turns vertical sync off, and Unity then paces frames by the target
        /// frame rate instead.
        /// </summary>
        private void ChangeVSync(bool enabled)
        {
            // Sets vSyncCount to 1, which waits for every vertical blank.
            UnityEngine.QualitySettings.vSyncCount = enabled == false ? 0 : 1;
        }

        /// <summary>
        /// Same on-only rule as the vsync handlers; the stored value and the screen mode change
        /// together.
        /// </summary>
        public void SetFullscreenOn(Toggle toggle)
        {
            if (toggle.isOn)
            {
                AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("fullscreen", 1);
                Screen.fullScreen = true;
            }
        }

        public void SetFullscreenOff(Toggle toggle)
        {
            if (toggle.isOn)
            {
                AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("fullscreen", 0);
                Screen.fullScreen = false;
            }
        }

        /// <summary>
        /// Reads the current value back from the label, so the label must hold a whole number.
        /// Example with step 5 and max 120: 60 becomes 65 and is applied; at 120 the result 125 is
        /// over the limit and nothing changes.
        /// </summary>
        public void IncreaseFPS()
        {
            int newFPS = int.Parse(FPSInput.text);
            newFPS += FPSSteps;

            if (newFPS > MaxFPS)
            {
                return;
            }

            GameView.Instance.Controller.SetTargetFrameRate(newFPS);
            FPSInput.text = newFPS.ToString();

        }

        /// <summary>
        /// Mirror of IncreaseFPS: at 15 with step 5, 10 would fall below MinFPS, so the value stays
        /// at 15.
        /// </summary>
        public void DecreaseFPS()
        {
            int newFPS = int.Parse(FPSInput.text);
            newFPS -= FPSSteps;

            if (newFPS < MinFPS)
            {
                return;
            }

            GameView.Instance.Controller.SetTargetFrameRate(newFPS);
            FPSInput.text = newFPS.ToString();
        }

        /// <summary>
        /// Stores the name, then looks up the picker child called "Button_" plus that name (for
        /// "RED", "Button_RED"), so such a child must exist under ColorButtons.
        /// </summary>
        public void SaveHUDColor(string newColor)
        {
            AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetString("hudcolor", newColor);

            var button = ColorButtons.Find("Button_" + newColor).gameObject;

            setSelectedHUDbutton(button);
            setSelectedHUD(newColor);
        }

        private void setSelectedHUD(string newColor)
        {
            // Takes the first cursor texture whose name contains the colour string; if none
            // matches, Find gives null, and SetCursor with a null texture restores the default
            // cursor.
            Texture2D cursorTexture = CursorColors.ToList().Find(c => c.name.Contains(newColor));
            Cursor.SetCursor(cursorTexture, new Vector2(16, 16), CursorMode.Auto);

            // WHITE and any name not listed below keep the white crosshair. Channels are 0–255
            // values divided by 255, e.g. YELLOW's red is 237/255 ≈ 0.93.
            Color crossHairColor = Color.white;

            switch (newColor)
            {
                case "YELLOW":
                    crossHairColor = new Color(237f / 255f, 217f / 255f, 96f / 255f, 1);
                    break;

                case "ORANGE":
                    crossHairColor = new Color(255f / 255f, 134f / 255f, 81f / 255f, 1);
                    break;

                case "RED":
                    crossHairColor = new Color(200f / 255f, 55f / 255f, 44f / 255f, 1);
                    break;

                case "PURPLE":
                    crossHairColor = new Color(169f / 255f, 0f / 255f, 69f / 255f, 1);
                    break;

                case "CYAN":
                    crossHairColor = new Color(148f / 255f, 157f / 255f, 243f / 255f, 1);
                    break;
            }

            // The tint is only applied when Crosshair is assigned.
            if (Crosshair != null)
            {
                Crosshair.color = crossHairColor;
                CrossHairCooldown.color = crossHairColor;
            }
        }

        /// <summary>
        /// Every child of ColorButtons needs a Button component; the child matching hud gets the
        /// selected colours and all others the unselected ones.
        /// </summary>
        private void setSelectedHUDbutton(GameObject hud)
        {
            for (var i = 0; i < ColorButtons.childCount; i++)
            {
                if (ColorButtons.GetChild(i).gameObject != hud)
                {
                    ColorButtons.GetChild(i).gameObject.GetComponent<Button>().colors = unselected;
                }
                else
                {
                    ColorButtons.GetChild(i).gameObject.GetComponent<Button>().colors = selected;
                }
            }
        }

        public void ButtonBack()
        {
            GameView.Instance.SetGameState(GameModel.State.OPTIONS);
        }

        /// <summary>
        /// The Conditional attribute strips calls to this method from builds where DEBUG is not
        /// defined. Cancel has no action and Wipe deletes all saves; texts are resolved through
        /// LanguageManager.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void OnDebugResetGameProgress(object sender, EventArgs<bool> e)
        {
            if (e.Value)
            {
                Announcer.Instance.ShowModal(new ModalDialogueDetails
                {
                    isRaw = true,
                    question = (GameView.Instance.LanguageManager.Get("MODAL_TEXT_QUESTION_REALLYDELETEPROGRESS")),
                    button1Details = new EventButtonDetails
                    {
                        buttonTitle = (GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_CANCEL")), action = null
                    },
                    button2Details = new EventButtonDetails
                    {
                        buttonTitle = (GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_WIPE")),
                        action = delegate { SingletonSaveSystem.Instance.DeleteAll(); }
                    }
                });
            }
        }


    }
}
