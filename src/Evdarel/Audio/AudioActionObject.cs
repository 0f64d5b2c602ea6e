/*
 * Gives a game object its own 3D AudioSource, created in Awake, and offers one-shot and looping
 * playback of a clip through it.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Evdarel.Audio
{
    public class AudioActionObject : MonoBehaviour
    {
        [Header("Audio")] public AudioClip sfxClip;
        public AudioMixerGroup outputMixerGroup;
        private AudioSource audioSource;

        public void Awake()
        {
            SetupAudioSource(sfxClip, outputMixerGroup);
        }

        private void SetupAudioSource(AudioClip sfxClip, AudioMixerGroup outputMixerGroup)
        {
            // With no group assigned, the first group matching the name in the SFX mixer is used.
            // This needs AudioManager.Instance to be set already and at least one match.
            if (outputMixerGroup == null)
            {
                outputMixerGroup = AudioManager.Instance.SfxMixer.FindMatchingGroups("SfxWeaponsPlayer")[0];
            }

            audioSource = gameObject.AddComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.loop = false;
            audioSource.rolloffMode = AudioRolloffMode.Linear;
            // Fully 3D: volume falls linearly from full at 20 units to silent at 150.
            audioSource.spatialBlend = 1.0f;
            audioSource.minDistance = 20.0f;
            audioSource.maxDistance = 150.0f;
            audioSource.outputAudioMixerGroup = outputMixerGroup;
            audioSource.clip = sfxClip;
        }

        public void OneShot()
        {
            audioSource.Play();
        }

        public void OneShot(AudioClip oneShotClip)
        {
            // Replaces the source clip for good, so later calls to OneShot() play this clip rather
            // than sfxClip.
            audioSource.clip = oneShotClip;
            OneShot();
        }

        public void ChangeClip(AudioClip clip)
        {
            audioSource.clip = clip;
        }

        public void StartLoop()
        {
            audioSource.loop = true;
            audioSource.Play();
        }

        public void StopLoop()
        {
            audioSource.Stop();
            audioSource.loop = false;
        }

        public float ClipLength
        {
            get
            {
                // Uses the inspector clip, not the clip currently on the source, and pads its
                // length by 0.1 seconds. Returns 0 when no clip is set.
                if (sfxClip != null)
                {
                    return sfxClip.length + 0.1f;
                }
                return 0f;
            }
        }
    }
}
