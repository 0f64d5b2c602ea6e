/*
 * Binds the master, sound and effects sliders to mixer volumes. Each change converts the slider
 * value to decibels, writes the mixer parameter, shows a percentage and saves a snapshot taken
 * from the mixer through AudioManager. OnEnable loads the saved values into the sliders, attaches
 * the listeners and applies all three. OnDisable removes the listeners, so enabling the screen
 * again does not stack duplicates.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Evdarel;
using Evdarel.Audio;
#pragma warning disable 0108 //new shadowing

namespace Evdarel.Options
{
	public class AudioOptions : MonoListener, IResetableScreen
	{
		public static AudioOptions Instance;
		
		public AudioMixer mixer;

		public Slider uiSliderMasterVolume;
		public Text masterVolumeText;

		public Slider uiSliderSoundVolume;
		public Text musicVolumeText;

		public Slider uiSliderSfxVolume;
		public Text sfxVolumeText;

		public SoundEnvironmentController SoundEnvController;

		/// <summary>
		/// The explicit updates apply the defaults even while the listeners are detached. With
		/// listeners attached, each setter has already run its update, so the call only repeats the
		/// same writes.
		/// </summary>
		public void ResetScreen () {
			uiSliderMasterVolume.value = 0.8f;
			uiSliderSoundVolume.value = 0.8f;
			uiSliderSfxVolume.value = 0.8f;
			
			UpdateMasterVolume();
			UpdateSoundVolume();
			UpdateSfxVolume();

			if (SoundEnvController != null) {
				SoundEnvController.SetDefault();
			}
		}
		
		public virtual void Awake()
		{
			if(Instance == null)
			{
				Instance = this;
			}
		}

		public virtual void OnEnable()
		{
			this.Initalize();
		}

		public void ReInitalizeSoundEnvironment()
		{
			SoundEnvController.ReInitalize();
		}

		public void Initalize()
		{
			SyncSettings();

			
			uiSliderMasterVolume.onValueChanged.AddListener((a) => UpdateMasterVolume());
			uiSliderSoundVolume.onValueChanged.AddListener((a) => UpdateSoundVolume());
			uiSliderSfxVolume.onValueChanged.AddListener((a) => UpdateSfxVolume());

			this.UpdateAll();
		}

		/// <summary>
		/// Runs before the listeners are attached, so loading values does not trigger saves. With
		/// no saved set, the sliders keep their current values.
		/// </summary>
		public void SyncSettings()
		{
			AudioOptionSaveSet currentSet = AudioManager.Instance.SaveSet;
			if (currentSet != null)
			{
				uiSliderMasterVolume.value = currentSet.AUDIO_VOL_MASTER;
				uiSliderSoundVolume.value = currentSet.AUDIO_VOL_SOUND;
				uiSliderSfxVolume.value = currentSet.AUDIO_VOL_SFX;
			}
		}
		
		/// <summary>
		/// The snapshot is read from the mixer, not the sliders, so it must come after SetFloat.
		/// </summary>
		public void SaveOptions()
		{
			AudioOptionSaveSet optionSet = AudioOptionSaveSet.CreateFromMixer(this.mixer);
            AudioManager.Instance.SaveSettings(optionSet);
		}

		public virtual void OnDisable()
		{
			//remove listener from ui
			uiSliderMasterVolume.onValueChanged.RemoveAllListeners();
			uiSliderSoundVolume.onValueChanged.RemoveAllListeners();
			uiSliderSfxVolume.onValueChanged.RemoveAllListeners();
		}

		private void UpdateMasterVolume()
		{
			float newDb = AudioManager.CalculateToDecibel(uiSliderMasterVolume.value);
			// At zero the conversion result is replaced, so the channel goes fully silent.
			if (uiSliderMasterVolume.value <= 0)
			{
				newDb = -80; //set to minvalue if slider is at zero
			}
			
			mixer.SetFloat("volMaster", newDb);
			// A slider value of 0.5 shows as "50 %".
			masterVolumeText.text = string.Format("{0} %", Mathf.RoundToInt(uiSliderMasterVolume.value*100));
			SaveOptions();
		}

		private void UpdateSoundVolume()
		{
			float newDb = AudioManager.CalculateToDecibel(uiSliderSoundVolume.value);
			if (uiSliderSoundVolume.value <= 0)
			{
				newDb = -80; //set to minvalue if slider is at zero
			}
			mixer.SetFloat("volSound", newDb);
			musicVolumeText.text = string.Format("{0} %", Mathf.RoundToInt(uiSliderSoundVolume.value*100));
			SaveOptions();
		}

		private void UpdateSfxVolume()
		{
			float newDb = AudioManager.CalculateToDecibel(uiSliderSfxVolume.value);
			if (uiSliderSfxVolume.value <= 0)
			{
				newDb = -80; //set to minvalue if slider is at zero
			}
			mixer.SetFloat("volSfx", newDb);
			sfxVolumeText.text = string.Format("{0} %", Mathf.RoundToInt(uiSliderSfxVolume.value*100));
			SaveOptions();
		}

		public void UpdateAll()
		{
			this.UpdateMasterVolume();
			this.UpdateSoundVolume();
			this.UpdateSfxVolume();
		}
	}
}
