/*
 * Builds a cloud mesh on the CPU. Each particle is a quad of four vertices that share one
 * position, form two triangles and carry one size, tile and colour; only a per-corner offset in
 * the data y value tells the corners apart. GenerateCloudicles and AddCloudicles repeat the input
 * points into MeshData.Vertices. They then hand off to GenerateCloud, which appends indices, data
 * and colours for every quad past the existing data and uploads through MeshData.Apply.
 * RemoveCloudicles trims quads in place and SwapArrays reorders them by a permutation. Every
 * change empties the cached position list so Positions rebuilds it on the next read.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Evdarel.Cloudicles.CloudLayouts
{
    public class CloudiclesCPU : CloudiclesLayout
    {
        /// <summary>
        /// Cache holding corner 0 of each quad, one entry per particle, emptied after every mesh
        /// change.
        /// </summary>
        private readonly List<Vector3> _positions = new List<Vector3>();

        /// <summary>
        /// The mesh's existing contents are converted to four vertices per point up front, so the
        /// stride used by every method below holds from the start.
        /// </summary>
        public CloudiclesCPU(Mesh mesh, CloudiclesData cloudData) : base(mesh, cloudData, MeshTopology.Triangles)
        {
            Dirty = true;
            MeshData.ToTriangleTopology();
        }

        /// <summary>
        /// Matches the four-vertex stride of each particle in this class.
        /// </summary>
        public override int Offset => 4;

        public override ReadOnlyCollection<Vector3> Positions
        {
            get
            {
                // An empty cloud leaves the list empty, so the scan simply runs again on each
                // read.
                if (_positions.Count == 0)
                {
                    var verticesCount = MeshData.Vertices.Count;
                    // Stepping by four picks corner 0 of each quad: 12 vertices give 3 positions.
                    for (int i = 0; i < verticesCount; i += 4)
                    {
                        _positions.Add(MeshData.Vertices[i]);
                    }
                }

                return _positions.AsReadOnly();
            }
        }

        public override void GenerateCloudicles(Vector3[] vertices)
        {
            if (vertices.Length == 0)
            {
                return;
            }

            // Only vertices are dropped here; indices, data and colours are reset by GenerateCloud
            // through the clear flag.
            MeshData.Vertices.Clear();
            CreateCloudicles(vertices, true);
        }

        public override void AddCloudicles(Vector3[] vertices)
        {
            if (vertices.Length == 0)
            {
                return;
            }

            CreateCloudicles(vertices, false);
        }

        private void CreateCloudicles(IList<Vector3> vertices, bool clear)
        {
            int verticesCount = vertices.Count;
            for (int i = 0; i < verticesCount; i++)
            {
                // Each point is written four times, once per corner.
                MeshData.Vertices.AddRange(Enumerable.Repeat(vertices[i], 4));
            }

            // For additions clear is false, so GenerateCloud starts at the current Data count and
            // fills in only the newly appended quads.
            GenerateCloud(clear);
            MeshData.Apply();
            _positions.Clear();
            Dirty = true;
        }

        public override void RemoveCloudicles(params int[] remove)
        {
            int removeCount = remove.Length;
            // The comparer sorts descending, so removing the highest quads first leaves lower quad
            // numbers pointing at the same vertices: [1, 3] becomes [3, 1].
            Array.Sort(remove, (a, b) => b - a);
            var cutIndices = removeCount * 6;
            // If more quads are requested than the indices hold, nothing at all is removed.
            if (cutIndices > MeshData.Indices.Count)
            {
                return;
            }

            MeshData.Indices.RemoveRange(MeshData.Indices.Count - cutIndices, cutIndices);

            var verticesCount = MeshData.Vertices.Count;
            for (int i = 0; i < removeCount; i++)
            {
                // since indices after the quad aren't used anymore, we can remove them and save the shifting:
                int index = remove[i] * 4;
                // verticesCount is read before any removal, so only a quad starting past the
                // original end is skipped.
                if (index >= verticesCount)
                {
                    continue;
                }

                MeshData.Vertices.RemoveRange(index, 4);
                MeshData.Colors.RemoveRange(index, 4);
                MeshData.Data.RemoveRange(index, 4);
            }

            // With Data trimmed alongside Vertices, GenerateCloud starts at the vertex count and
            // appends nothing; the call still refreshes the max size and uploads.
            GenerateCloud(false);
            MeshData.Apply();
            _positions.Clear();
            Dirty = true;
        }

        public override void GenerateCloud(bool clear)
        {
            MeshData.ParticleMaxSize = CloudData.ParticleSizeMax;
            // An empty list gives min and max of zero; if all heights are equal, d is zero and
            // every particle takes the lowest height factor.
            float min = MeshData.Vertices.Select(v => v.y).DefaultIfEmpty().Min();
            float max = MeshData.Vertices.Select(v => v.y).DefaultIfEmpty().Max();
            float d   = max - min;

            // Without clear, the loop resumes at the first vertex with no data yet: 8 vertices
            // with 4 data entries add only the second quad.
            int index = clear ? 0 : MeshData.Data.Count;
            int verticesCount = MeshData.Vertices.Count;

            if (clear)
            {
                MeshData.Indices.Clear();
                MeshData.Data.Clear();
                MeshData.Colors.Clear();
            }

            var randomColor = CloudData.RandomColor;
            for (int i = index; i < verticesCount; i += 4)
            {
                // Two triangles share the edge between corners 1 and 2, (0,1,2) and (1,3,2),
                // offset by the quad's first vertex.
                MeshData.Indices.AddRange(new[] {i + 0, i + 1, i + 2, i + 1, i + 3, i + 2});

                // x is a uniform size in the min-max range; y is an integer tile from 0 to
                // Tiles-1, since the integer Random.Range excludes its upper bound.
                var data = new Vector2(UnityEngine.Random.value * (CloudData.ParticleSizeMax - CloudData.ParticleSizeMin)
                                       + CloudData.ParticleSizeMin, UnityEngine.Random.Range(0, CloudData.Tiles));

                for (int j = 0; j < 4; j++)
                {
                    MeshData.Data.Add(data);
                    // Corners keep size and tile but gain y offsets of 0, 100, 200 and 300: tile 3
                    // gives 3, 103, 203, 303.
                    data.y += 100.0f;
                }

                // The vertical factor is 1 minus the normalised height, so the highest particle
                // samples 0 and the lowest 1; with heights 0 to 10, y 7.5 samples 0.25.
                var color = (1 - CloudData.LUTInfluence) * CloudData.ParticleLUT.GetRandomColor() +
                            CloudData.LUTInfluence * CloudData.VerticalLUT.GetInterpolatedColor(1 - (d > 0 ? (MeshData.Vertices[i].y - min) / d : 0));

                // Each channel moves uniformly within plus or minus its RandomColor component and
                // is clamped to 0-1: 0.5 with jitter 0.1 and random 0.75 becomes 0.55.
                color.r = Mathf.Clamp01(color.r + 2 * randomColor.x * UnityEngine.Random.value - randomColor.x);
                color.g = Mathf.Clamp01(color.g + 2 * randomColor.y * UnityEngine.Random.value - randomColor.y);
                color.b = Mathf.Clamp01(color.b + 2 * randomColor.z * UnityEngine.Random.value - randomColor.z);
                color.a = Mathf.Clamp01(color.a + 2 * randomColor.w * UnityEngine.Random.value - randomColor.w);

                MeshData.Colors.AddRange(Enumerable.Repeat(color, 4));
            }

            MeshData.Apply();
            _positions.Clear();
            Dirty = true;
        }

        protected override void ApplySorting()
        {
            base.ApplySorting();
            // Sorting reorders quads, which would leave the cached positions out of order.
            _positions.Clear();
        }

        /// <summary>
        /// Applies a permutation in place: indices[i] holds the first-vertex index, a multiple of
        /// four, of the quad that should end up in slot i. Each cycle is followed from its start,
        /// pulling quads one step back and marking slot k done by setting indices[k] to 4k.
        /// </summary>
        public override void SwapArrays(IList<int> indices, IList<Vector3> vertices, IList<Vector2> data, IList<Color> colors)
        {
            int indicesCount = indices.Count;
            for (int i = 0; i < indicesCount; i++)
            {
                int current = i * 4;
                if (current == indices[i])
                {
                    continue;
                }

                // Only corner 0 of the displaced quad is saved; the other corners are rebuilt from
                // it, re-adding 100 to data y per corner.
                var sv = vertices[current];
                var sc = colors[current];
                var sd = data[current];

                int target, index = current, next;
                // Example: indices [4, 0] copies quad 1 into slot 0, stops when the chain returns
                // to 0, then writes the saved quad into slot 1.
                for (; current != (next = indices[index / 4]); index = next)
                {
                    target = index + 4;
                    var newData = data[next];
                    for (int j = index; j < target; j++)
                    {
                        // Every corner takes the source quad's first vertex and colour, which
                        // works because all four corners share them.
                        vertices[j] = vertices[next];
                        colors[j]   = colors[next];
                        data[j]     = newData;
                        newData.y   += 100.0f;
                    }

                    indices[index / 4] = index;
                }

                target = index + 4;
                for (int j = index; j < target; j++)
                {
                    vertices[j] = sv;
                    colors[j]   = sc;
                    data[j]     = sd;
                    sd.y        += 100.0f;
                }

                indices[index / 4] = index;
            }
        }
    }
}
