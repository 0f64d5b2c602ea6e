/*
 * Keeps CPU-side lists of a Unity mesh's vertices, colours, first UV channel and submesh-0
 * indices, filled from the mesh on construction. Layouts edit these lists directly through the
 * list properties and then call Apply. Apply writes them back to the mesh, rewrites indices only
 * when their count has changed and pads the bounds by the particle size. ToTriangleTopology and
 * ToPointTopology convert the lists between four vertices per particle and one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Evdarel.Cloudicles
{
    /// <summary>
    /// Handles the mesh-data and is used for communicating
    /// between CloudiclesSystem and ICloudiclesLayout
    /// </summary>
    public class CloudiclesMesh
    {
        private readonly Mesh                  _mesh;
        private readonly List<Vector3>         _vertices = new List<Vector3>();
        private readonly List<Vector2>         _data     = new List<Vector2>();
        private readonly List<Color>           _colors   = new List<Color>();
        private readonly List<int>             _indices  = new List<int>();
        private readonly MeshTopology          _topology;

        /// <summary>
        /// Index count last written to the mesh; -1 forces the next Apply to rewrite the indices.
        /// </summary>
        private int     _indicesCount;
        private Bounds  _bounds;
        private Vector3 _particleSize;
        private float   _particleMaxSize;

        public CloudiclesMesh(Mesh mesh, MeshTopology topology)
        {
            _topology = topology;
            _mesh     = mesh;
            _mesh.GetVertices(_vertices);
            _mesh.GetColors(_colors);
            _mesh.GetUVs(0, _data);
            _mesh.GetIndices(_indices, 0);
            _bounds       = _mesh.bounds;
            // Until ParticleMaxSize is set, the padding corresponds to a size of 1.
            _particleSize = Vector3.one * 4f;

            _indicesCount = _indices.Count;
        }

        public float ParticleMaxSize
        {
            get => _particleMaxSize;
            set
            {
                // Equal values skip the update; since the field starts at 0, setting 0 leaves the
                // padding at 4.
                if (Mathf.Abs(_particleMaxSize - value) <= Mathf.Epsilon)
                {
                    return;
                }

                _particleMaxSize = value;
                // Padding is four times the size on each axis: size 2 adds 8.
                _particleSize    = Vector3.one * (4f * value);
            }
        }

        public Bounds CloudBounds => _bounds;

        public List<Vector3> Vertices => _vertices;

        public List<Vector2> Data => _data;

        public List<Color> Colors => _colors;

        public List<int> Indices => _indices;

        public void SetReadWrite(bool readWrite)
        {
            // UploadMeshData(true) releases the CPU copy and makes the mesh unreadable, so passing
            // false keeps it readable.
            _mesh.UploadMeshData(!readWrite);
        }

        public void Apply(IList<Vector3> vertices, IList<Vector2> data, IList<Color> colors)
        {
            _vertices.Clear();
            _data.Clear();
            _colors.Clear();
            _vertices.AddRange(vertices);
            _data.AddRange(data);
            _colors.AddRange(colors);
            Apply();
        }

        public void Apply()
        {
            if (_mesh.vertexCount != _vertices.Count)
            {
                // Clearing on a vertex count change removes the old indices before new vertices
                // are set, so none can point past the new list.
                _mesh.Clear();
                _indicesCount = -1;
            }

            _mesh.SetVertices(_vertices);
            _mesh.SetColors(_colors);
            _mesh.SetUVs(0, _data);
            // Indices are only rewritten when their count changes or the mesh was cleared, so a sort
            // that keeps the count relies on vertex order alone.
            if (_indices.Count != _indicesCount)
            {
                _indicesCount = _indices.Count;
                if (_topology != MeshTopology.Triangles)
                {
                    // Bounds are not calculated here because they are rebuilt below.
                    _mesh.SetIndices(_indices.ToArray(), _topology, 0, false);
                }
                else
                {
                    _mesh.SetTriangles(_indices, 0, false);
                }
            }

            _mesh.RecalculateBounds();
            _bounds.center = _mesh.bounds.center;
            // Vertices spanning 10 units with a max size of 2 give a bounds size of 18 on that
            // axis.
            _bounds.size   = _mesh.bounds.size + _particleSize;
            _mesh.bounds   = _bounds;
        }

        public void ToTriangleTopology()
        {
            // The lists are already in quad form when indices and vertices give the same quad
            // count, e.g. 12 indices and 8 vertices.
            if (_indices.Count / 6 == _vertices.Count / 4)
            {
                return;
            }

            _indices.Clear();
            // The count is taken before insertion and equals the final count: two points give 8
            // vertices, visited at 0 and 4.
            int verticesCount = _vertices.Count * 4;
            for (int i = 0; i < verticesCount; i += 4)
            {
                // Create two triangles out of four vertices:
                _indices.AddRange(
                    new[] { i + 0, i + 1, i + 2, i + 1, i + 3, i + 2 });

                // Since we need to have different data for duplicated points, they have to be specified per vertex:
                var v = _vertices[i];
                var d = _data[i];
                var c = _colors[i];
                _vertices.InsertRange(i, Enumerable.Repeat(v, 3));
                // Copies go after the original, so data y runs +0, +100, +200, +300 across the
                // corners.
                _data.InsertRange(i + 1, Enumerable.Range(1, 3).Select(_ => { d.y += 100; return d; }));
                _colors.InsertRange(i, Enumerable.Repeat(c, 3));
            }

            Apply();
        }

        public void ToPointTopology()
        {
            if (_indices.Count == _vertices.Count)
            {
                return;
            }

            _indices.Clear();
            // Keeps the first of each four and removes the next three: [a a a a b b b b] becomes
            // [a b b b b] after step one and [a b] after step two.
            int verticesCount = _vertices.Count / 4;
            for (int i = 0; i < verticesCount; i++)
            {
                _indices.Add(i);
                _vertices.RemoveRange(i + 1, 3);
                _data.RemoveRange(i + 1, 3);
                _colors.RemoveRange(i + 1, 3);
            }

            Apply();
        }
    }
}
