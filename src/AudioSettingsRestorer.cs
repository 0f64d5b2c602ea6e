using UnityEngine;

public class AudioSettingsRestorer : MonoBehaviour
{
    private AudioSource mySource;
    private bool playOnAwake;

    private void Awake()
    {
        mySource = GetComponent<AudioSource>(); // Get the AudioSource component attached to this game object
        playOnAwake = mySource.playOnAwake; // Get the playOnAwake

        AudioSettings.OnAudioConfigurationChanged += OnAudioConfigurationChanged; // Subscribe to the event
    }

    /// <summary>
    /// Unsubscribe here because the static event would otherwise keep calling this destroyed
    /// component.
    /// </summary>
    private void OnDestroy()
    {
        AudioSettings.OnAudioConfigurationChanged -= OnAudioConfigurationChanged; // Unsubscribe to the event
    }

    /// <summary>
    /// Replays only when the source was set to play on awake; that flag is read once in Awake, so
    /// later changes to it are ignored.
    /// </summary>
    private void OnAudioConfigurationChanged(bool deviceWasChanged)
    {
        if (playOnAwake)
        {
            mySource.Play();
        }
    }
}
