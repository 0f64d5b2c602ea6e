// Stand-in for Unity's Renderer and its kinds (engine stand-in): they hold what is set; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Holds materials, a copied property block and line points, but unlike Unity nothing is drawn.
    /// The MeshRenderer and SkinnedMeshRenderer kinds add nothing to the base class.
    /// </summary>
    public class Renderer : Component
    {
        public bool enabled = true;
        public bool receiveShadows = true;
        Material[] m_Materials = new Material[1];
        Dictionary<int, object> m_Block;
        bool m_Own;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                if (m_Materials.Length == 0) m_Materials = new Material[1];
                m_Materials[0] = value;
                m_Own = false;
            }
        }

        public Material[] materials
        {
            get
            {
                if (!m_Own)
                {
                    for (int i = 0; i < m_Materials.Length; i++)
                        if (m_Materials[i] != null) m_Materials[i] = new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
                    m_Own = true;
                }
                return (Material[])m_Materials.Clone();
            }
            set
            {
                m_Materials = (Material[])value.Clone();
                m_Own = true;
            }
        }

        public Material material
        {
            get => materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                sharedMaterial = value;
                m_Own = true;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) => m_Block = properties == null ? null : new Dictionary<int, object>(properties.m_Values);
        public void GetPropertyBlock(MaterialPropertyBlock dest) => dest.m_Values = m_Block == null ? new Dictionary<int, object>() : new Dictionary<int, object>(m_Block);
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class LineRenderer : Renderer
    {
        public bool useWorldSpace = true;
        public float startWidth = 1f, endWidth = 1f;
        public Color startColor = Color.white, endColor = Color.white;
        List<Vector3> m_Points = new List<Vector3> { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public float widthMultiplier
        {
            get => Mathf.Max(startWidth, endWidth);
            set
            {
                float w = widthMultiplier;
                startWidth = w > 0f ? startWidth / w * value : value;
                endWidth = w > 0f ? endWidth / w * value : value;
            }
        }

        public int positionCount
        {
            get => m_Points.Count;
            set
            {
                while (m_Points.Count < value) m_Points.Add(Vector3.zero);
                if (m_Points.Count > value) m_Points.RemoveRange(value, m_Points.Count - value);
            }
        }

        public void SetPosition(int index, Vector3 position) => m_Points[index] = position;
        public Vector3 GetPosition(int index) => m_Points[index];

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < positions.Length && i < m_Points.Count; i++) m_Points[i] = positions[i];
        }
    }

    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        public Color startColor = Color.white, endColor = Color.white;

        public void Clear() { }
    }
}
