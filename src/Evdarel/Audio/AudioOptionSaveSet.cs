/*
 * Holds the three player volume levels as 0..1 linear slider values. AudioManager stores this set
 * in player prefs, and CreateFromMixer seeds it from the master mixer's decibel parameters.
 */
using UnityEngine.Audio;

namespace Evdarel.Audio
{
    [System.Serializable]
    public class AudioOptionSaveSet
    {
        public float AUDIO_VOL_MASTER;
        public float AUDIO_VOL_SOUND;
        public float AUDIO_VOL_SFX;

        /// <summary>
        /// Copies the current values of the three exposed mixer parameters as slider values (0..1).
        /// </summary>
        public static AudioOptionSaveSet CreateFromMixer(AudioMixer mixer)
        {
            var optionSet = new AudioOptionSaveSet();

            float volSet;

            // Each decibel reading is converted back to a linear value, so 0 dB is stored as 1.
            mixer.GetFloat("volMaster", out volSet);
            optionSet.AUDIO_VOL_MASTER = AudioManager.CalculateToFloat(volSet);

            mixer.GetFloat("volSound", out volSet);
            optionSet.AUDIO_VOL_SOUND = AudioManager.CalculateToFloat(volSet);

            mixer.GetFloat("volSfx", out volSet);
            optionSet.AUDIO_VOL_SFX = AudioManager.CalculateToFloat(volSet);

            return optionSet;
        }
    }
}
