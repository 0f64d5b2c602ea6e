// Stand-in for Unity's legacy Animation, AnimationState and AnimationClip (engine stand-in):
// states keep their time as the loop runs; each frame after Update the playing clips write their
// curves into the script fields they name (bools are true from 0.5); no poses are computed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>
        /// Settable here and 1 by default, while Unity's AnimationClip.length is read-only and
        /// comes from the clip's curves.
        /// </summary>
        public float length { get; set; } = 1f;
        readonly List<(string path, Type type, string property, AnimationCurve curve)> m_Curves = new List<(string, Type, string, AnimationCurve)>();

        /// <summary>
        /// Each call appends, so a null curve is kept as well, while Unity's SetCurve removes the
        /// binding when curve is null.
        /// </summary>
        public void SetCurve(string relativePath, Type type, string propertyName, AnimationCurve curve) => m_Curves.Add((relativePath, type, propertyName, curve));

        public void SampleAnimation(GameObject go, float time)
        {
            foreach (var c in m_Curves)
            {
                Transform t = c.path.Length == 0 ? go.transform : go.transform.Find(c.path);
                Component target = t != null ? t.GetComponent(c.type) : null;
                FieldInfo f = c.type.GetField(c.property, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (target == null || f == null) continue;
                float v = c.curve.Evaluate(time);
                f.SetValue(target, f.FieldType == typeof(bool) ? v >= 0.5f : f.FieldType == typeof(int) ? (object)Mathf.RoundToInt(v) : v);
            }
        }
    }

    public class AnimationState
    {
        internal Animation m_Owner;
        float m_Time, m_At, m_Speed = 1f;
        internal bool m_Playing, m_EndSampled;
        internal AnimationClip clip;
        public float length => clip != null ? clip.length : 0f;

        float Raw => m_Playing ? m_Time + (Time.time - m_At) * m_Speed : m_Time;

        /// <summary>
        /// Reads the owning Animation's wrapMode, since states have no wrapMode here; Unity's
        /// AnimationState has its own wrapMode.
        /// </summary>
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
            m_EndSampled = false;
        }
    }

    public class Animation : Behaviour, IEnumerable
    {
        public AnimationClip clip;
        public bool playAutomatically = true;
        public WrapMode wrapMode;
        readonly List<AnimationState> m_States = new List<AnimationState>();
        static readonly List<Animation> s_Played = new List<Animation>();

        // Called by the frame loop after Update: samples each playing clip, the last frame once at its end.
        internal static void Evaluate()
        {
            s_Played.RemoveAll(a => a == null);
            foreach (Animation a in s_Played.ToArray())
            {
                if (!a.isActiveAndEnabled) continue;
                foreach (AnimationState s in a.m_States)
                {
                    if (!s.m_Playing || s.m_EndSampled) continue;
                    s.m_EndSampled = s.Done;
                    s.clip.SampleAnimation(a.gameObject, s.m_EndSampled ? s.length : s.time);
                }
            }
        }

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
            if (!s_Played.Contains(this)) s_Played.Add(this);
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
