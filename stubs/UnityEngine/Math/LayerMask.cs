// Stand-in for Unity's LayerMask (engine stand-in).
using System;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        internal static readonly string[] LayerNames = MakeNames();
        int m_Mask;

        /// <summary>
        /// Only Unity's built-in layer names exist here, so project-defined layers give -1 from
        /// NameToLayer and no bit in GetMask.
        /// </summary>
        static string[] MakeNames()
        {
            var n = new string[32];
            n[0] = "Default";
            n[1] = "TransparentFX";
            n[2] = "Ignore Raycast";
            n[4] = "Water";
            n[5] = "UI";
            return n;
        }

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? LayerNames[layer] ?? "" : "";

        public static int NameToLayer(string layerName)
        {
            for (int i = 0; i < 32; i++)
                if (!string.IsNullOrEmpty(LayerNames[i]) && LayerNames[i] == layerName) return i;
            return -1;
        }

        public static int GetMask(params string[] layerNames)
        {
            if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
