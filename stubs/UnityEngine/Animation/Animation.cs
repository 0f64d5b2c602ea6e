// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip (engine stand-in):
// states keep their time as the loop runs; no curves are sampled.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; } = 1f;

        public void SampleAnimation(GameObject go, float time) { }
    }

    public class AnimationState
    {
        internal Animation m_Owner;
        float m_Time, m_At, m_Speed = 1f;
        internal bool m_Playing;
        internal AnimationClip clip;
        public float length => clip != null ? clip.length : 0f;

        float Raw => m_Playing ? m_Time + (Time.time - m_At) * m_Speed : m_Time;

        internal bool Done => m_Owner.wrapMode != WrapMode.Loop && m_Owner.wrapMode != WrapMode.PingPong && (m_Speed >= 0f ? Raw >= length : Raw <= 0f);

        public float time
        {
            get => m_Playing && !Done ? Raw : m_Playing ? 0f : m_Time;
            set { m_Time = value; m_At = Time.time; }
        }

        public float speed
        {
            get => m_Speed;
            set { m_Time = Raw; m_At = Time.time; m_Speed = value; }
        }

        internal void Run(bool on)
        {
            m_Time = Raw;
            m_At = Time.time;
            m_Playing = on;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly List<AnimationState> m_States = new List<AnimationState>();

        AnimationState State(AnimationClip c)
        {
            if (c == null) return null;
            foreach (AnimationState s in m_States) if (s.clip == c) return s;
            var st = new AnimationState { clip = c, m_Owner = this };
            m_States.Add(st);
            return st;
        }

        public bool isPlaying
        {
            get
            {
                State(clip);
                foreach (AnimationState s in m_States) if (s.m_Playing && !s.Done) return true;
                return false;
            }
        }

        public bool Play()
        {
            AnimationState s = State(clip);
            if (s == null) return false;
            Stop();
            s.time = 0f;
            s.Run(true);
            return true;
        }

        public void Stop()
        {
            foreach (AnimationState s in m_States) { s.Run(false); s.time = 0f; }
        }

        public void Rewind()
        {
            foreach (AnimationState s in m_States) s.time = 0f;
        }

        public IEnumerator GetEnumerator()
        {
            State(clip);
            return m_States.GetEnumerator();
        }
    }
}
