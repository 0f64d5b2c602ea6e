/*
 * Keeps the speaker-mode choice in the "soundenvironment" preference (0 stereo, 1 5.1, 2 7.1, 3
 * Prologic) and applies it with AudioSettings.Reset one frame after it is requested. If the reset
 * fails, it falls back to stereo. Toggles named "soundenv_<n>" are set to match the saved value.
 * After each audio configuration change a test sound plays, and a device change first forces a DSP
 * buffer of 1024.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel.AbstractPlayerPrefs;
using UnityEngine;
using UnityEngine.UI;

public class SoundEnvironmentController : MonoBehaviour {

   
    public RectTransform SoundEnvironmentToggles;

    Toggle[] toggles;

    AudioSource testAudio;

    int soundEnvironment;

    static int[] validSpeakerModes = new int[]
    {
        (int)AudioSpeakerMode.Mono,
        (int)AudioSpeakerMode.Stereo,
        (int)AudioSpeakerMode.Surround,
        (int)AudioSpeakerMode.Mode5point1,
        (int)AudioSpeakerMode.Mode7point1,
    };



    void Start () {

        testAudio = GetComponent<AudioSource>();
        AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChanged;
        AudioConfiguration config = AudioSettings.GetConfiguration();
        toggles = SoundEnvironmentToggles.GetComponentsInChildren<Toggle>(true);
        retrieveSavedEnvironment();
    }

    void OnDestroy() {
        AudioSettings.OnAudioConfigurationChanged -= OnAudioConfigurationChanged;
    }

    /// <summary>
    /// Only a device change triggers a reset here; any other configuration change just plays the
    /// test sound.
    /// </summary>
    void OnAudioConfigurationChanged(bool deviceWasChanged) {

        if (deviceWasChanged) {

            AudioConfiguration config2 = AudioSettings.GetConfiguration();

            config2.dspBufferSize = 1024;
            AudioSettings.Reset(config2);

        }

        // Play a test sound
        testAudio.Play();
    }


    /// <summary>
    /// Collects the toggles again, inactive ones included, then reapplies the saved mode, for use
    /// when the toggle set has changed.
    /// </summary>
    public void ReInitalize() {
        toggles = SoundEnvironmentToggles.GetComponentsInChildren<Toggle>(true);
        retrieveSavedEnvironment();
    }

    void retrieveSavedEnvironment() {
        soundEnvironment = SingletonPlayerPrefs.Instance.GetInt("soundenvironment", 0);
        // The test source stays disabled while the mode is applied and the toggles are updated,
        // and is re-enabled at the end.
        testAudio.enabled = false;
        // Any saved value outside 0 to 3 applies no speaker mode.
        switch (soundEnvironment) {
            case 0:
                setStereo();
                break;
            case 1:
                set51();
                break;
            case 2:
                set71();
                break;

            case 3:
                setPrologic();
                break;
        }

        // Only the toggle whose name matches the saved value is turned on; for example, 2 turns on
        // "soundenv_2" and turns off all others.
        for (int i=0; i<toggles.Length; i++) {
            if (toggles[i].gameObject.name == "soundenv_" + soundEnvironment.ToString()) {
                toggles[i].isOn = true;
            } else
                toggles[i].isOn = false;
        }
        testAudio.enabled = true;
    }

    public void SetDefault() {
        SingletonPlayerPrefs.Instance.SetInt("soundenvironment",0);
        retrieveSavedEnvironment();
    }

    /// <summary>
    /// These handlers act only when a toggle turns on; turning one off changes nothing.
    /// </summary>
    public void SetStereoSound(Toggle t) {
        if (t.isOn)
            setStereo();
    }
    
    public void Set51Sound(Toggle t) {
        if (t.isOn)
            set51();
    }
    
    public void Set71Sound(Toggle t) {
        if (t.isOn)
            set71();
    }

    void resetAudioSettings(AudioConfiguration ac, int audioInt) {
        StartCoroutine(resetAudioSettingsRoutine(ac, audioInt));
    }

    IEnumerator resetAudioSettingsRoutine(AudioConfiguration ac, int audioInt) {
        // Waits one frame before resetting. The preference is stored only if Reset succeeds;
        // otherwise SetDefault stores 0 and reapplies stereo.
        yield return null;
        if (AudioSettings.Reset(ac)) {
            SingletonPlayerPrefs.Instance.SetInt("soundenvironment", audioInt);
        } else {
            SetDefault();
        }

    }


    /// <summary>
    /// Unlike the other modes, stereo is not saved up front; the value 0 is written only after a
    /// successful reset. All modes use the same 1024 buffer, 48000 Hz, 32 real and 512 virtual
    /// voices.
    /// </summary>
    void setStereo() {
        AudioConfiguration ac = AudioSettings.GetConfiguration();
        if (ac.speakerMode == AudioSpeakerMode.Stereo)
            return;
        
        ac.speakerMode = AudioSpeakerMode.Stereo;
        ac.dspBufferSize = 1024;
        ac.sampleRate = 48000;
        ac.numRealVoices = 32;
        ac.numVirtualVoices = 512;
        resetAudioSettings(ac, 0);
    }

    void set51() {
        // Saved before the early return, so the choice is kept even when 5.1 is already active and
        // no reset follows.
        SingletonPlayerPrefs.Instance.SetInt("soundenvironment", 1);
        AudioConfiguration ac = AudioSettings.GetConfiguration();
        if (ac.speakerMode == AudioSpeakerMode.Mode5point1)
            return;
        ac.speakerMode = AudioSpeakerMode.Mode5point1;
        ac.dspBufferSize = 1024;
        ac.sampleRate = 48000;
        ac.numRealVoices = 32;
        ac.numVirtualVoices = 512;
        resetAudioSettings(ac,1);
    }

    void set71() {

        SingletonPlayerPrefs.Instance.SetInt("soundenvironment", 2);


        AudioConfiguration ac = AudioSettings.GetConfiguration();
        if (ac.speakerMode == AudioSpeakerMode.Mode7point1)
            return;
        ac.speakerMode = AudioSpeakerMode.Mode7point1;
        ac.dspBufferSize = 1024;
        ac.sampleRate = 48000;
        ac.numRealVoices = 32;
        ac.numVirtualVoices = 512;
        resetAudioSettings(ac,2);
    }



    void setPrologic() {
        SingletonPlayerPrefs.Instance.SetInt("soundenvironment", 3);

        AudioConfiguration ac = AudioSettings.GetConfiguration();
        // Skipped when Prologic is already active.
        if (ac.speakerMode == AudioSpeakerMode.Prologic)
            return;
        ac.speakerMode = AudioSpeakerMode.Prologic;
        ac.dspBufferSize = 1024;
        ac.sampleRate = 48000;
        ac.numRealVoices = 32;
        ac.numVirtualVoices = 512;
        resetAudioSettings(ac, 3);
    }
}
