// Stand-in for Unity's ParticleSystem and the modules the scripts set (engine stand-in): it keeps
// its settings and its emitting and paused state on its own clock; particles are counted by
// their lifetimes, not drawn. With collision messages on, each physics step while its particles live
// it reports the colliders within its shape's radius to its object as OnParticleCollision.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        float m_Duration = 5f, m_Rate = 10f, m_Radius = 1f;
        /// <summary>
        /// Only a constant is held; Unity's MinMaxCurve can also hold curves and random ranges,
        /// which this stub cannot express.
        /// </summary>
        MinMaxCurve m_Lifetime = 5f;
        bool m_Loop = true, m_Emitting, m_Paused, m_Collides, m_SendCollisionMessages;
        float m_Base, m_At, m_EmitStart, m_LastEmit = float.NegativeInfinity;
        MeshRenderer m_ShapeRenderer;
        readonly List<float> m_Deaths = new List<float>();

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MainModule
        {
            internal ParticleSystem s;
            public float duration { get => s.m_Duration; set => s.m_Duration = value; }
            public bool loop { get => s.m_Loop; set => s.m_Loop = value; }
            public MinMaxCurve startLifetime { get => s.m_Lifetime; set => s.m_Lifetime = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem s;
            public MinMaxCurve rateOverTime { get => s.m_Rate; set { s.Settle(); s.m_Rate = value.constant; } }
        }

        public struct ShapeModule
        {
            internal ParticleSystem s;
            public float radius { get => s.m_Radius; set => s.m_Radius = value; }
            public MeshRenderer meshRenderer { get => s.m_ShapeRenderer; set => s.m_ShapeRenderer = value; }
        }

        public struct CollisionModule
        {
            internal ParticleSystem s;
            public bool enabled { get => s.m_Collides; set => s.m_Collides = value; }
            public bool sendCollisionMessages { get => s.m_SendCollisionMessages; set => s.m_SendCollisionMessages = value; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        public MainModule main => new MainModule { s = this };
        public EmissionModule emission => new EmissionModule { s = this };
        public ShapeModule shape => new ShapeModule { s = this };
        public CollisionModule collision => new CollisionModule { s = this };

        float Now => m_Base + (m_Paused ? 0f : Time.time - m_At);
        bool Emitting => m_Emitting && (m_Loop || Now - m_EmitStart < m_Duration);

        void Settle()
        {
            if (Emitting && m_Rate > 0f) m_LastEmit = Now;
            else if (m_Emitting && m_Rate > 0f) m_LastEmit = m_EmitStart + m_Duration;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };

        public bool isPlaying => !m_Paused && (Emitting || m_Emitting && IsAlive(false));

        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Settle();
                float now = p.Now;
                if (p.Emitting || now - p.m_LastEmit < p.m_Lifetime.constant || p.m_Deaths.Exists(d => d > now)) return true;
            }
            return false;
        }

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                if (p.m_Paused) { p.m_At = Time.time; p.m_Paused = false; }
                if (!p.m_Emitting) { p.m_Emitting = true; p.m_EmitStart = p.Now; }
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem p in Systems(withChildren))
            {
                p.Settle();
                p.m_Emitting = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) { p.m_Deaths.Clear(); p.m_LastEmit = float.NegativeInfinity; }
            }
        }

        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem p in Systems(withChildren))
                if (!p.m_Paused) { p.m_Base = p.Now; p.m_Paused = true; }
        }

        /// <summary>
        /// emitParams is ignored, unlike Unity, which applies its position, velocity, size and
        /// colour; only count death times, each now plus the constant start lifetime, are recorded,
        /// and a count of zero or less adds none.
        /// </summary>
        public void Emit(EmitParams emitParams, int count)
        {
            float now = Now;
            m_Deaths.RemoveAll(d => d <= now);
            for (int i = 0; i < count; i++) m_Deaths.Add(now + m_Lifetime.constant);
        }

        internal static void Collide()
        {
            foreach (ParticleSystem p in Object.FindObjectsOfType<ParticleSystem>())
            {
                if (!p.m_Collides || !p.m_SendCollisionMessages || !p.IsAlive(false)) continue;
                foreach (Collider c in Physics.OverlapSphere(p.transform.position, p.m_Radius))
                    if (c.gameObject != p.gameObject) p.gameObject.SendMessage("OnParticleCollision", c.gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
