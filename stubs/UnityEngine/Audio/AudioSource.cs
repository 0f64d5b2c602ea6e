// Stand-in for Unity's AudioSource, AudioClip, AudioListener and AudioSettings (engine stand-in):
// sources keep their clip and play state over the loop's time; no sound is made.
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }
    public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public class AudioClip : Object
    {
        int m_Samples, m_Frequency = 44100;
        public float length => m_Frequency > 0 ? m_Samples / (float)m_Frequency : 0f;

        /// <summary>
        /// The channels and stream arguments are ignored, and the clip holds no samples. Only its
        /// length, samples divided by frequency, is kept.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip { name = name, m_Samples = lengthSamples, m_Frequency = frequency };
    }

    public class AudioListener : Behaviour
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public bool playOnAwake = true;
        public float volume = 1f;
        public float pitch = 1f;
        public float spatialBlend;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public float dopplerLevel = 1f;
        public AudioRolloffMode rolloffMode;
        public AudioMixerGroup outputAudioMixerGroup;
        bool m_Playing;
        float m_Time, m_At, m_OneShotEnd = -1f;

        float Raw => m_Playing ? m_Time + (Time.time - m_At) * pitch : m_Time;
        bool Running => m_Playing && clip != null && (loop || Raw < clip.length);

        public bool isPlaying => Running || Time.time < m_OneShotEnd;

        public float time
        {
            get => !Running ? (m_Playing ? 0f : m_Time) : loop && clip.length > 0f ? Raw % clip.length : Raw;
            set { m_Time = value; m_At = Time.time; }
        }

        public void Play()
        {
            m_Time = 0f;
            m_At = Time.time;
            m_Playing = true;
        }

        public void PlayDelayed(float delay)
        {
            Play();
            m_Time = -delay * pitch;
        }

        public void Stop()
        {
            m_Playing = false;
            m_Time = 0f;
            m_OneShotEnd = -1f;
        }

        public void Pause()
        {
            m_Time = Raw;
            m_Playing = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
            if (clip != null && pitch > 0f) m_OneShotEnd = Mathf.Max(m_OneShotEnd, Time.time + clip.length / pitch);
        }
    }

    public struct AudioConfiguration
    {
        public AudioSpeakerMode speakerMode;
        public int dspBufferSize;
        public int sampleRate;
        public int numRealVoices;
        public int numVirtualVoices;
    }

    public sealed class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        static AudioConfiguration s_Config = new AudioConfiguration
        {
            speakerMode = AudioSpeakerMode.Stereo, dspBufferSize = 1024, sampleRate = 48000, numRealVoices = 32, numVirtualVoices = 512
        };

        public static AudioConfiguration GetConfiguration() => s_Config;

        /// <summary>
        /// Reset here always returns true. Unity returns false when it cannot apply the
        /// configuration.
        /// </summary>
        public static bool Reset(AudioConfiguration config)
        {
            s_Config = config;
            foreach (AudioSource s in Object.FindObjectsOfType<AudioSource>()) s.Stop();
            OnAudioConfigurationChanged?.Invoke(false);
            return true;
        }
    }
}
