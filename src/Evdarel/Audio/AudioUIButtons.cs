/*
 * Plays interface button and event sounds through a single non-spatial AudioSource added in Awake.
 * Other code reaches it through a static Instance, set by the most recent Awake. Each Play method
 * swaps the clip on that one source and starts it, so a new sound cuts off whatever was playing.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Evdarel.Audio
{
    public class AudioUIButtons : MonoBehaviour
    {
        [Header("Buttons")]
        public AudioClip sfxGenericButton;
        public AudioClip sfxTabbButton;
        public AudioClip sfxSellButton;
        public AudioClip sfxBuyButton;
        public AudioClip sfxOkButton;
        public AudioClip sfxCancelButton;

        [Header("Events")]
        public AudioClip sfxCraftItemSuccess;
        public AudioClip sfxCreateBlueprintSuccess;
        public AudioClip sfxCreateBlueprintFail;
        public AudioClip sfxExchangeAirplanePart;
        public AudioClip sfxHangarStart;

        /// <summary>
        /// Left empty, the first group in the SFX mixer matching "UI" is used.
        /// </summary>
        [Space(10f)]
        [Tooltip("Only set to override")]
        public AudioMixerGroup outputMixerGroup;


        private static AudioUIButtons _instance;
        public static AudioUIButtons Instance
        {
            get { return _instance; }
        }

        private AudioSource audioSource;

        public void Awake()
        {
            _instance = this;
            SetupAudioSource(outputMixerGroup);
        }

        private void SetupAudioSource(AudioMixerGroup outputMixerGroup)
        {
            if (outputMixerGroup == null)
            {
                // Needs AudioManager.Instance to be set before this Awake and at least one
                // matching group, because [0] throws on an empty result.
                outputMixerGroup = AudioManager.Instance.SfxMixer.FindMatchingGroups("UI")[0];

            }
            audioSource = gameObject.AddComponent<AudioSource>();
            // The source has no clip until a Play method assigns one.
            audioSource.clip = null;
            audioSource.outputAudioMixerGroup = outputMixerGroup;
        }

        public void PlayGenericButton()
        {
            audioSource.clip = sfxGenericButton;
            // Play restarts the source, so quick presses replay from the start instead of
            // layering. AudioManager.PlayUISound differs, since it uses PlayOneShot.
            audioSource.Play();
        }

        public void PlayTabButton()
        {
            audioSource.clip = sfxTabbButton;
            audioSource.Play();
        }

        public void PlaySellButton()
        {
            audioSource.clip = sfxSellButton;
            audioSource.Play();
        }

        public void PlayBuyButton()
        {
            audioSource.clip = sfxBuyButton;
            audioSource.Play();
        }

        public void PlayTradeButton()
        {
            // Trades reuse the buy sound.
            PlayBuyButton();
        }

        public void PlayOkButton()
        {
            audioSource.clip = sfxOkButton;
            audioSource.Play();
        }

        public void PlayCancelButton()
        {
            audioSource.clip = sfxCancelButton;
            audioSource.Play();
        }

        public void PlayExchangeAirplanePartEvent()
        {
            audioSource.clip = sfxExchangeAirplanePart;
            audioSource.Play();
        }

        public void PlayHangarStartEvent()
        {
            audioSource.clip = sfxHangarStart;
            audioSource.Play();
        }
    }
}
