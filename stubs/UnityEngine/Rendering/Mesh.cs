// Stand-in for Unity's Mesh and MeshFilter (engine stand-in): geometry is kept, not drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps one vertex array, one colour array, two UV channels and one index array, with the
    /// bounds rebuilt from the vertices.
    /// </summary>
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Color[] m_Colors = new Color[0];
        List<Vector2>[] m_UVs = { new List<Vector2>(), new List<Vector2>() };
        int[] m_Indices = new int[0];
        public Bounds bounds;

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public int[] triangles { get => (int[])m_Indices.Clone(); set => m_Indices = (int[])value.Clone(); }
        public int vertexCount => m_Vertices.Length;

        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void GetColors(List<Color> colors) { colors.Clear(); colors.AddRange(m_Colors); }
        public void SetColors(List<Color> inColors) => m_Colors = inColors.ToArray();
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(m_UVs[channel]); }
        public void SetUVs(int channel, List<Vector2> uvs) { m_UVs[channel].Clear(); m_UVs[channel].AddRange(uvs); }
        public void GetIndices(List<int> indices, int submesh) { indices.Clear(); indices.AddRange(m_Indices); }
        /// <summary>
        /// Topology and submesh are ignored, so a mesh has a single index list, unlike Unity's list
        /// per submesh.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true) { m_Indices = (int[])indices.Clone(); if (calculateBounds) RecalculateBounds(); }
        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true) => SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, calculateBounds);
        /// <summary>
        /// Unity frees the CPU-side copy when asked to, while this does nothing, so the data stays
        /// readable.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable) { }

        public void Clear()
        {
            m_Vertices = new Vector3[0];
            m_Colors = new Color[0];
            foreach (List<Vector2> uv in m_UVs) uv.Clear();
            m_Indices = new int[0];
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool m_Own;

        public Mesh mesh
        {
            get
            {
                if (!m_Own && sharedMesh != null) { sharedMesh = Instantiate(sharedMesh); m_Own = true; }
                return sharedMesh;
            }
            set { sharedMesh = value; m_Own = true; }
        }
    }
}
