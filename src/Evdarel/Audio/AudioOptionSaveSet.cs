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
        /// Copies the current values of the three exposed mixer parameters as they are.
        /// </summary>
        public static AudioOptionSaveSet CreateFromMixer(AudioMixer mixer)
        {
            var optionSet = new AudioOptionSaveSet();

            float volSet;

            mixer.GetFloat("volMaster", out volSet);
            optionSet.AUDIO_VOL_MASTER = volSet;

            mixer.GetFloat("volSound", out volSet);
            optionSet.AUDIO_VOL_SOUND = volSet;

            mixer.GetFloat("volSfx", out volSet);
            optionSet.AUDIO_VOL_SFX = volSet;

            return optionSet;
        }
    }
}
