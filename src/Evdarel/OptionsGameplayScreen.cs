/*
 * Drives the gameplay options screen by reading settings from SingletonPlayerPrefs into groups of
 * UI toggles and two sliders, and writing them back when the player changes a control.
 * LoadGameplayOptions is the single read path; it runs from Awake and again after ResetScreen
 * writes default values. Most toggle handlers come in pairs that act only for the toggle being
 * switched on, alongside bool setters that write either state. The slider handlers also push their
 * values into a Rewired input behavior, and the FPS buttons step a target frame rate kept as text
 * in an input field.
 */
namespace Evdarel
{
    using Evdarel.AbstractPlayerPrefs;
    using System.Collections;
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;
    using Rewired;

    public class OptionsGameplayScreen : MonoBehaviour, IResetableScreen
    {
        /// <summary>
        /// Colour blocks built in Awake: cb keeps normal, highlighted and pressed white with a
        /// transparent disabled colour, while cb_inactive is transparent in its normal state and
        /// white only when highlighted or pressed.
        /// </summary>
        ColorBlock cb;
        ColorBlock cb_inactive;
        /// <summary>
        /// Each of these RectTransforms is the parent of a toggle group, and the code finds its
        /// toggles among its children, inactive ones included, then tells them apart by GameObject
        /// name.
        /// </summary>
        public RectTransform SteeringToggles;
        public RectTransform DamageInfoToggles;
        public RectTransform ShowFPSToggle;
        public RectTransform AutoReturnToggle;
        public RectTransform VibrationToggle;
        public RectTransform CameraShakeToggle;
        public RectTransform FPSInput;
        public RectTransform UseControllerToggle;
        public Slider MouseSensitivity;
        public Slider ButtonGravity;
        Text mouseSensText;
		Text buttonGravText;
		public GameObject AdvancedFPSCounter;
        /// <summary>
        /// Points at the first screen to run Awake; a later instance leaves it unchanged.
        /// </summary>
        public static OptionsGameplayScreen Instance;

        /// <summary>
        /// Bounds and step for IncreaseFPS and DecreaseFPS; the field moves in steps of FPSSteps
        /// from whatever value it starts at.
        /// </summary>
        public int MaxFPS = 120;
        public int MinFPS = 15;
        int FPSSteps = 5;

        /// <summary>
        /// Writes defaults for steering, damage info, vibration, camera shake and both sliders,
        /// then reloads so the controls match; autoreturn, showfps and usingcontroller keep their
        /// stored values.
        /// </summary>
        public void ResetScreen()
        {	
			SingletonPlayerPrefs.Instance.SetString("steering", "absolute");
			SingletonPlayerPrefs.Instance.SetString("damageinfo", "on");
			SingletonPlayerPrefs.Instance.SetString("vibration", "on");
			SingletonPlayerPrefs.Instance.SetString("camerashake", "on");
            SingletonPlayerPrefs.Instance.SetFloat("mousesensitivity", 0.5f);
            SingletonPlayerPrefs.Instance.SetFloat("buttongravity", 0.5f);
            LoadGameplayOptions();
		}

		public void Awake()
		{
			if(Instance == null)
			{
				Instance = this;
			}

			cb = new ColorBlock ();
			cb.normalColor = Color.white;
			cb.highlightedColor = Color.white;
			cb.pressedColor = Color.white;
			cb.disabledColor = new Color (0, 0, 0, 0);

			cb_inactive = new ColorBlock ();
			cb_inactive.normalColor = new Color (0, 0, 0, 0);
			cb_inactive.highlightedColor = Color.white;
			cb_inactive.pressedColor = Color.white;
			cb_inactive.disabledColor = new Color (0, 0, 0, 0);

            // The percentage label is taken to be the slider's last child, and it must be found
            // before LoadGameplayOptions, which writes to it through the slider handlers.
            mouseSensText = MouseSensitivity.transform.GetChild(MouseSensitivity.transform.childCount - 1).GetComponent<Text>();
            buttonGravText = ButtonGravity.transform.GetChild(MouseSensitivity.transform.childCount - 1).GetComponent<Text>();
            // Runs while the screen wakes, so SingletonPlayerPrefs.Instance and
            // DamageNumberParticles.Instance must already be usable at that point.
            LoadGameplayOptions();
		}

		public void OnEnable()
		{	
		}

		public void LoadGameplayOptions()
		{	
			//use controller
			int usingcontroller = SingletonPlayerPrefs.Instance.GetInt("usingcontroller", 0);
			// A stored value above zero counts as using a controller; the toggle named "hideon"
			// shows that state and every other toggle in the group gets the opposite.
			bool isOn = usingcontroller>0?true:false;
			Toggle [] controlloptions = UseControllerToggle.GetComponentsInChildren<Toggle>(true);
			foreach (var toggle in controlloptions) {
				if (toggle.gameObject.name == "hideon") {
					toggle.isOn = isOn;
				} else {
					toggle.isOn = !isOn;
				}
			}

			// Only the toggle whose GameObject name equals the stored string, "absolute" by
			// default, is switched on; if no name matches, every steering toggle ends up off.
			string steerstring = SingletonPlayerPrefs.Instance.GetString("steering", "absolute");
			Toggle [] allsteeringoptions = SteeringToggles.GetComponentsInChildren<Toggle>(true);
			foreach (var toggle in allsteeringoptions) {
				if (toggle.gameObject.name == steerstring) {
					toggle.isOn = true;
				} else {
					toggle.isOn = false;
				}
			}
			//damage info
			bool damageInfoOn = SingletonPlayerPrefs.Instance.GetString("damageinfo", "on")=="on"?true:false;
			Toggle [] damageinfooptions = DamageInfoToggles.GetComponentsInChildren<Toggle>(true);
			foreach (var toggle in damageinfooptions) {
				if (toggle.gameObject.name == "damageon") {
					toggle.isOn = damageInfoOn;
				} else {
					toggle.isOn = !damageInfoOn;
				}
			}
            // The particle display is applied here as well as in the toggle handlers, so a load
            // takes effect without any toggle event.
            DamageNumberParticles.Instance.ShowDamageParticles(damageInfoOn);

            Toggle[] autoreturnoptions = AutoReturnToggle.GetComponentsInChildren<Toggle>(true);
            bool autoreturnstate = true;
            // A missing key reads as "on", and any stored string other than "on" counts as off.
            autoreturnstate = SingletonPlayerPrefs.Instance.GetString("autoreturn", "on") == "on" ? true : false;
            foreach (var toggle in autoreturnoptions)
            {
                if (toggle.gameObject.name == "hideon")
                {
                    toggle.isOn = autoreturnstate;
                }
                else
                {
                    toggle.isOn = !autoreturnstate;
                }
            }



            Toggle [] vibrationoptions = VibrationToggle.GetComponentsInChildren<Toggle>(true);
			bool toggleVibration = true;
			toggleVibration = SingletonPlayerPrefs.Instance.GetString("vibration", "on")=="on"?true:false;
			foreach (var toggle in vibrationoptions) {
				if (toggle.gameObject.name == "hideon") {
					toggle.isOn = toggleVibration;
				} else {
					toggle.isOn = !toggleVibration;
				}
			}

			Toggle [] camerashakeoptions = CameraShakeToggle.GetComponentsInChildren<Toggle>(true);
			bool toggleCameraShake = true;
			toggleCameraShake = SingletonPlayerPrefs.Instance.GetString("camerashake", "on")=="on"?true:false;
			foreach (var toggle in camerashakeoptions) {
				if (toggle.gameObject.name == "hideon") {
					toggle.isOn = toggleCameraShake;
				} else {
					toggle.isOn = !toggleCameraShake;
				}
			}

            float mousesensitivity = SingletonPlayerPrefs.Instance.GetFloat("mousesensitivity", 0.5f);
            MouseSensitivity.value = mousesensitivity;
            // A Slider raises no change event when the new value equals its current one, so the
            // direct call makes sure the label and input behavior are refreshed; it also writes
            // the value back to prefs.
            MouseSensitivityChanged(MouseSensitivity);

            float buttongravity = SingletonPlayerPrefs.Instance.GetFloat("buttongravity", 0.5f);
            ButtonGravity.value = buttongravity;
            ButtonGravityChanged(ButtonGravity);

			// The early return skips only the FPS counter whenever the FPS toggle is missing or
			// inactive; both sliders are loaded above it.
			if (ShowFPSToggle == null || !ShowFPSToggle.gameObject.activeInHierarchy) {
				return;
			}
			//fps counter
			bool showFPS = SingletonPlayerPrefs.Instance.GetString("showfps", "off")=="on"?true:false;
			Toggle [] showfps = ShowFPSToggle.GetComponentsInChildren<Toggle>(true);
			foreach (var toggle in showfps) {
				if (toggle.gameObject.name == "hideon") {
					toggle.isOn = showFPS;
				} else {
					toggle.isOn = !showFPS;
				}
			}
			if (showFPS) {
				AdvancedFPSCounter.SetActive (true);
			} else {
				AdvancedFPSCounter.SetActive (false);
			}
        }

        /// <summary>
        /// Stores the slider value, shows it as a rounded percent and doubles it into both mouse
        /// axis sensitivities of the Rewired input behavior fetched with ids 0 and 0; for example
        /// 0.5 shows "50%" and sets both to 1.
        /// </summary>
        public void MouseSensitivityChanged(Slider slider)
        {
            SingletonPlayerPrefs.Instance.SetFloat("mousesensitivity", slider.value);
            mouseSensText.text = Mathf.RoundToInt(slider.value * 100) + "%";
            InputBehavior ib = ReInput.mapping.GetInputBehavior(0, 0);
            ib.mouseXYAxisSensitivity = slider.value * 2;
            ib.mouseOtherAxisSensitivity = slider.value * 2;
        }

        /// <summary>
        /// Same pattern scaled by 10000: a value of 0.5 shows "50%" and sets digital axis gravity
        /// and digital axis sensitivity to 5000 each.
        /// </summary>
        public void ButtonGravityChanged(Slider slider)
        {
            SingletonPlayerPrefs.Instance.SetFloat("buttongravity", slider.value);
            buttonGravText.text = Mathf.RoundToInt(slider.value * 100) + "%";
            InputBehavior ib = ReInput.mapping.GetInputBehavior(0, 0);
            ib.digitalAxisGravity = slider.value * 10000;
            ib.digitalAxisSensitivity = slider.value * 10000;
        }

        public void OnDisable() 
		{	
		}

        public void ButtonBack()
		{
			GameView.Instance.SetGameState(GameModel.State.OPTIONS);
		}

        /// <summary>
        /// Applies fps without comparing it to MinFPS or MaxFPS, then mirrors it into the input
        /// field so the step buttons continue from it.
        /// </summary>
        public void SetFPS(int fps)
		{	
			GameView.Instance.Controller.SetTargetFrameRate(fps);
            FPSInput.GetComponent<InputField>().text = fps.ToString();
        }

		public void IncreaseFPS()
		{
            // The current rate comes from the field text, so int.Parse throws if that text is not
            // an integer. From 115 the step gives 120 and is applied; from 120 the result 125
            // exceeds MaxFPS and nothing changes.
            int fps = int.Parse(FPSInput.GetComponent<InputField>().text);
            fps += FPSSteps;
            if (fps > MaxFPS)
            {
                return;
            }
            GameView.Instance.Controller.SetTargetFrameRate(fps);
            FPSInput.GetComponent<InputField>().text = fps.ToString();
            
		}

		public void DecreaseFPS()
		{	
			// From 20 the step gives 15, which is kept because only values below MinFPS are
			// rejected; from 15 the result 10 is dropped and the field is left as it was.
			int fps = int.Parse(FPSInput.GetComponent<InputField>().text);
            fps -= FPSSteps;
            if(fps < MinFPS)
            {
                return;
            }
            GameView.Instance.Controller.SetTargetFrameRate(fps);
            FPSInput.GetComponent<InputField>().text = fps.ToString();
        }

        /// <summary>
        /// Handlers in a True/False pair write only when their own toggle is on, so the toggle
        /// being switched off in the same group writes nothing and the stored value comes from the
        /// one that turned on.
        /// </summary>
        public void SetAutoReturnTrue(Toggle t)
        {
            if (t.isOn)
            {
                SingletonPlayerPrefs.Instance.SetString("autoreturn", "on");
            }
        }

        public void SetAutoReturnFalse(Toggle t)
        {
            if (t.isOn)
            {
                SingletonPlayerPrefs.Instance.SetString("autoreturn", "off");
            }
        }

        /// <summary>
        /// Writes either state in one call but leaves the toggles as they are.
        /// </summary>
        public void SetAutoReturn(bool isEnabled)
        {
            string vibrationstring = (!isEnabled) ? "off" : "on";
            SingletonPlayerPrefs.Instance.SetString("autoreturn", vibrationstring);
        }

        public void SetVibrationTrue(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("vibration", "on");
			}
		}

		public void SetVibrationFalse(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("vibration", "off");
            }
		}

        public void SetVibration(bool isEnabled)
        {
            string vibrationstring = (!isEnabled) ? "off" : "on";
            SingletonPlayerPrefs.Instance.SetString("vibration", vibrationstring);
        }

        public void SetCameraShakeTrue(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("camerashake", "on");
            }
		}

		public void SetCameraShakeFalse(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("camerashake", "off");
			}
		}

        public void SetCameraShake(bool isEnabled)
        {
            string shakestring = (!isEnabled) ? "off" : "on";
            SingletonPlayerPrefs.Instance.SetString("camerashake", shakestring);
        }

        public void SetSteeringRelative(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("steering", "relative");
			}
		}

		public void SetSteeringAbsolute(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("steering", "absolute");
			}
		}

		public void SetDamageInfoTrue(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("damageinfo", "on");
                // The particle display changes at once as well as being stored.
                DamageNumberParticles.Instance.ShowDamageParticles(true);
            }
		}

		public void SetDamageInfoFalse(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("damageinfo", "off");
                DamageNumberParticles.Instance.ShowDamageParticles(false);
            }
		}

        public void SetDamageInfo(bool isEnabled)
        {
            string steerstring = (!isEnabled) ? "off" : "on";
            SingletonPlayerPrefs.Instance.SetString("damageinfo", steerstring);
            DamageNumberParticles.Instance.ShowDamageParticles(isEnabled);
        }

        public void SetUseController(bool isEnabled)
        {
            // The flag is stored as an int to match the GetInt read in LoadGameplayOptions, then
            // passed with this screen's GameObject to ReWiredMouseHider.
            SingletonPlayerPrefs.Instance.SetInt("usingcontroller", isEnabled ? 1 : 0);
            ReWiredMouseHider.SetControllerUsing(isEnabled, this.gameObject);
        }

        public void SetUseControllerOn(Toggle theToggle)
		{	
			if(theToggle.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetInt("usingcontroller", 1);
				ReWiredMouseHider.SetControllerUsing(true, this.gameObject);
            }
		}

        public void SetUseControllerOff(Toggle theToggle)
        {
            if (theToggle.isOn)
            {
                SingletonPlayerPrefs.Instance.SetInt("usingcontroller", 0);
                ReWiredMouseHider.SetControllerUsing(false, this.gameObject);
            }
        }

        void lateSelection(GameObject go)
        {
            // StartCoroutine fails on an inactive GameObject, so the selection is only scheduled
            // while the screen is active and is otherwise dropped.
            if (this.gameObject.activeInHierarchy)
            {
                StartCoroutine(lateSelectionRoutine(go));
            }
        }

        IEnumerator lateSelectionRoutine(GameObject gameObject)
        {
            // Waiting for the end of the frame sets the new selection after the rest of this
            // frame's updates, not in the same call that cleared it.
            yield return new WaitForEndOfFrame();
            EventSystem.current.SetSelectedGameObject(gameObject);
        }

        public void SelectItem(GameObject go)
        {
            // The EventSystem ignores a request to select the object that is already selected, so
            // clearing first lets the same object be selected again.
            EventSystem.current.SetSelectedGameObject(null);
            lateSelection(go);
        }

        public void SetShowFPSTrue(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("showfps", "on");
				AdvancedFPSCounter.SetActive (true);
			}
		}

		public void SetShowFPSFalse(Toggle t)
		{	
			if(t.isOn)
			{	
				SingletonPlayerPrefs.Instance.SetString("showfps", "off");
				AdvancedFPSCounter.SetActive (false);
			}
		}

        public void SetShowFPS(bool isEnabled)
        {
            string fpsstring = (!isEnabled) ? "off" : "on";
            SingletonPlayerPrefs.Instance.SetString("showfps", fpsstring);
            // Shows or hides the counter at once, whether or not ShowFPSToggle is active.
            if (isEnabled)
            {
                AdvancedFPSCounter.SetActive(true);
            }
            else
            {
                AdvancedFPSCounter.SetActive(false);
            }
        }

        /// <summary>
        /// Uses the same name match as LoadGameplayOptions but only changes the toggles and writes
        /// nothing to prefs.
        /// </summary>
        void SetSteeringManually(string stringkey)
        {
            Toggle[] allsteeringoptions = SteeringToggles.GetComponentsInChildren<Toggle>(true);
            foreach (var toggle in allsteeringoptions)
            {
                if (toggle.gameObject.name == stringkey)
                {
                    toggle.isOn = true;
                }
                else
                {
                    toggle.isOn = false;
                }
            }
        }
    }
}
