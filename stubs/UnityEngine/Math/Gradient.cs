// Stand-in for Unity's Gradient and its keys (engine stand-in).
using System;

namespace UnityEngine
{
    public enum GradientMode
    {
        Blend = 0,
        Fixed = 1
    }

    [Serializable]
    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
    }

    [Serializable]
    public class Gradient
    {
        GradientColorKey[] m_ColorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] m_AlphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public GradientMode mode = GradientMode.Blend;

        public GradientColorKey[] colorKeys
        {
            get => (GradientColorKey[])m_ColorKeys.Clone();
            set
            {
                m_ColorKeys = (GradientColorKey[])value.Clone();
                Array.Sort(m_ColorKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public GradientAlphaKey[] alphaKeys
        {
            get => (GradientAlphaKey[])m_AlphaKeys.Clone();
            set
            {
                m_AlphaKeys = (GradientAlphaKey[])value.Clone();
                Array.Sort(m_AlphaKeys, (a, b) => a.time.CompareTo(b.time));
            }
        }

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = colorKeys;
            this.alphaKeys = alphaKeys;
        }

        public Color Evaluate(float time)
        {
            Color c = Sample(m_ColorKeys.Length, i => m_ColorKeys[i].time, i => (Vector4)m_ColorKeys[i].color, time);
            c.a = Sample(m_AlphaKeys.Length, i => m_AlphaKeys[i].time, i => new Vector4(m_AlphaKeys[i].alpha, 0f), time).x;
            return c;
        }

        Vector4 Sample(int n, Func<int, float> timeAt, Func<int, Vector4> valueAt, float t)
        {
            if (n == 0) return Vector4.one;
            if (t <= timeAt(0)) return valueAt(0);
            for (int i = 1; i < n; i++)
            {
                if (t > timeAt(i)) continue;
                if (mode == GradientMode.Fixed) return valueAt(i);
                float t0 = timeAt(i - 1), t1 = timeAt(i);
                return Vector4.Lerp(valueAt(i - 1), valueAt(i), t1 > t0 ? (t - t0) / (t1 - t0) : 1f);
            }
            return valueAt(n - 1);
        }
    }
}
