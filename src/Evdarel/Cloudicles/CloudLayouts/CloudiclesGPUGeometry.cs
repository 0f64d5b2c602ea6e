/*
 * Builds the cloud mesh as points, with one vertex, index, data entry and colour per particle.
 * Creation appends the input points and lets GenerateCloud add index, size, tile and colour
 * entries for every vertex past the current data count before uploading. Removal deletes single
 * points in place, and SwapArrays reorders all per-point lists by a permutation. Positions exposes
 * the vertex list itself, so it always reflects the current order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using UnityEngine;

namespace Evdarel.Cloudicles.CloudLayouts
{
    public class CloudiclesGPUGeometry : CloudiclesLayout
    {
        /// <summary>
        /// The existing mesh is reduced to one vertex per point up front, matching the stride of
        /// every method below.
        /// </summary>
        public CloudiclesGPUGeometry(Mesh mesh, CloudiclesData cloudData) : base(mesh, cloudData, MeshTopology.Points)
        {
            Dirty = true;
            MeshData.ToPointTopology();
        }

        /// <summary>
        /// No cache is needed; this is a read-only view of MeshData.Vertices.
        /// </summary>
        public override ReadOnlyCollection<Vector3> Positions => MeshData.Vertices.AsReadOnly();

        public override int Offset => 1;

        public override void GenerateCloudicles(Vector3[] vertices)
        {
            if (vertices.Length == 0)
            {
                return;
            }

            // GenerateCloud(true) resets indices, data and colours, so only vertices need clearing
            // here.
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

        private void CreateCloudicles(IEnumerable<Vector3> vertices, bool clear)
        {
            MeshData.Vertices.AddRange(vertices);
            GenerateCloud(clear);
            MeshData.Apply();
            Dirty = true;
        }

        public override void RemoveCloudicles(params int[] remove)
        {
            int removeCount = remove.Length;
            if (removeCount == 0)
            {
                return;
            }

            // Descending order keeps later removals valid: removing point 5 before point 2 leaves
            // point 2 where it was.
            Array.Sort(remove, (a, b) => b - a);

            var verticesCount = MeshData.Vertices.Count;
            for (int i = 0; i < removeCount; i++)
            {
                int index = remove[i];
                if (index >= verticesCount)
                {
                    continue;
                }

                // Indices run 0 to n-1 in order, so dropping the last one keeps them matching the
                // shrunken vertex list.
                MeshData.Indices.RemoveAt(MeshData.Indices.Count - 1);
                MeshData.Vertices.RemoveAt(index);
                MeshData.Colors.RemoveAt(index);
                MeshData.Data.RemoveAt(index);
            }

            // The guard lets removing every particle still upload the empty mesh.
            if (MeshData.Vertices.Count > 0)
            {
                GenerateCloud(false);
            }
            MeshData.Apply();
            Dirty = true;
        }

        public override void GenerateCloud(bool clear)
        {
            MeshData.ParticleMaxSize = CloudData.ParticleSizeMax;
            // An empty vertex list makes Min throw; equal heights make d zero, and every particle
            // then takes the lowest height factor.
            float min = MeshData.Vertices.Min(v => v.y);
            float max = MeshData.Vertices.Max(v => v.y);
            float d   = max - min;

            // Without clear, only vertices past the existing data receive new entries; after a
            // removal there are none.
            int index = clear ? 0 : MeshData.Data.Count;
            int verticesCount = MeshData.Vertices.Count;

            if (clear)
            {
                MeshData.Indices.Clear();
                MeshData.Data.Clear();
                MeshData.Colors.Clear();
            }

            var randomColor = CloudData.RandomColor;
            for (int i = index; i < verticesCount; i++)
            {
                // Point topology needs only the vertex's own index.
                MeshData.Indices.Add(i);

                // Size is uniform between min and max and the tile an integer from 0 to Tiles-1;
                // unlike quads, there is no per-corner offset.
                var data = new Vector2(UnityEngine.Random.value * (CloudData.ParticleSizeMax - CloudData.ParticleSizeMin)
                                                           + CloudData.ParticleSizeMin, UnityEngine.Random.Range(0, CloudData.Tiles));
                MeshData.Data.Add(data);

                // Same height factor as the quad layout: the highest particle samples 0 of the
                // vertical LUT and the lowest 1.
                var color = (1 - CloudData.LUTInfluence) * CloudData.ParticleLUT.GetRandomColor() +
                            CloudData.LUTInfluence * CloudData.VerticalLUT.GetInterpolatedColor(1 - (d > 0 ? (MeshData.Vertices[i].y - min) / d : 0));

                color.r = Mathf.Clamp01(color.r + 2 * randomColor.x * UnityEngine.Random.value - randomColor.x);
                color.g = Mathf.Clamp01(color.g + 2 * randomColor.y * UnityEngine.Random.value - randomColor.y);
                color.b = Mathf.Clamp01(color.b + 2 * randomColor.z * UnityEngine.Random.value - randomColor.z);
                color.a = Mathf.Clamp01(color.a + 2 * randomColor.w * UnityEngine.Random.value - randomColor.w);

                MeshData.Colors.Add(color);
            }

            MeshData.Apply();
            Dirty = true;
        }

        /// <summary>
        /// indices[i] names the point that should end up in slot i. With [2, 0, 1], slot 0 is
        /// saved, point 2 moves into 0 and point 1 into 2, the chain stops on returning to 0, and
        /// the saved point goes into 1. Each visited slot is marked done with indices[k] = k.
        /// </summary>
        public override void SwapArrays(IList<int> indices, IList<Vector3> vertices, IList<Vector2> data, IList<Color> colors)
        {
            int indicesCount = indices.Count;
            for (int i = 0; i < indicesCount; i++)
            {
                if (i == indices[i])
                {
                    continue;
                }

                var sv = vertices[i];
                var sc = colors[i];
                var sd = data[i];

                int index = i, next;
                for (; i != (next = indices[index]); index = next)
                {
                    vertices[index] = vertices[next];
                    colors[index]   = colors[next];
                    data[index]     = data[next];
                    indices[index]  = index;
                }

                vertices[index] = sv;
                colors[index]   = sc;
                data[index]     = sd;
                indices[index]  = index;
            }
        }
    }
}
