// Stand-in for Unity's AudioMixer, AudioMixerGroup and AudioMixerSnapshot (engine stand-in): the
// exposed values and the current snapshot are kept. Groups and snapshots are made by the host,
// as the editor makes them in the mixer asset.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        internal readonly List<AudioMixerGroup> m_Groups = new List<AudioMixerGroup>();
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        internal AudioMixerSnapshot m_Current;

        public bool SetFloat(string name, float value)
        {
            m_Values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => m_Values.TryGetValue(name, out value);

        public AudioMixerGroup[] FindMatchingGroups(string subPath) => m_Groups.FindAll(g => g.name.Contains(subPath)).ToArray();
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixerGroup(AudioMixer mixer, string name)
        {
            this.name = name;
            mixer.m_Groups.Add(this);
        }
    }

    public class AudioMixerSnapshot : Object
    {
        readonly AudioMixer m_Mixer;

        public AudioMixerSnapshot(AudioMixer mixer, string name)
        {
            m_Mixer = mixer;
            this.name = name;
        }

        public void TransitionTo(float timeToReach) => m_Mixer.m_Current = this;
    }
}
