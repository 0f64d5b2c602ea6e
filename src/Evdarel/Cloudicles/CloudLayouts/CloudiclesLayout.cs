/*
 * Base class for particle cloud layouts that keeps a mesh's particles ordered from farthest to
 * nearest along the camera's view direction. CloudVisible is called repeatedly. When Dirty is set,
 * it first copies the mesh's vertex, data and color lists into private thread-side lists. It then
 * resorts them when the camera has turned by at least SortThreshold degrees or the cloud has
 * changed. The sort runs inline or on a thread-pool worker; the volatile _done flag blocks new
 * work while a worker runs, and a later call applies the finished lists to the mesh. Subclasses
 * supply Offset, the vertex count per particle, and SwapArrays, which reorders the lists by the
 * sorted indices.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using UnityEngine;

namespace Evdarel.Cloudicles.CloudLayouts
{
    public abstract class CloudiclesLayout
    {
        /// <summary>
        /// First-vertex index of each particle, rebuilt and sorted by SortParticles.
        /// </summary>
        private readonly List<int> _indices = new List<int>();
        private readonly CloudiclesMesh _meshData;
        private readonly CloudiclesData _cloudData;

        /// <summary>
        /// Copies of the mesh lists that the sort reads and reorders; they are only refilled while
        /// no sort is running.
        /// </summary>
        private readonly List<Vector3> _threadVertices = new List<Vector3>();
        private readonly List<Vector2> _threadData = new List<Vector2>();
        private readonly List<Color> _threadColors = new List<Color>();

        private readonly Camera _camera;
        private Vector3 _prevCamForward;
        private bool _sorted;
        /// <summary>
        /// Volatile so that the worker's final write is seen by the main thread's next check in
        /// CloudVisible.
        /// </summary>
        private volatile bool _done;

        /// <summary>
        /// Built once so that each queued sort reuses the same delegate instead of creating a new
        /// one per call.
        /// </summary>
        private readonly WaitCallback _threadTask;
        public abstract ReadOnlyCollection<Vector3> Positions { get; }

        /// <summary>
        /// SortParticles divides the vertex count by this and sorts every Offset-th vertex, so it
        /// must be non-zero.
        /// </summary>
        public abstract int Offset { get; }

        protected CloudiclesLayout(Mesh mesh, CloudiclesData cloudData, MeshTopology topology)
        {
            _cloudData = cloudData;

            var meshData = new CloudiclesMesh(mesh, topology)
            {
                ParticleMaxSize = _cloudData.ParticleSizeMax
            };
            _meshData = meshData;

            _done = true;
            _prevCamForward = Vector3.negativeInfinity;

            _threadTask = SortParticles;

            _camera = Camera.main;
        }

        protected bool Dirty { get; set; }

        public CloudiclesMesh MeshData => _meshData;

        public CloudiclesData CloudData => _cloudData;

        public abstract void GenerateCloudicles(Vector3[] vertices);
        public abstract void AddCloudicles(Vector3[] vertices);
        public abstract void RemoveCloudicles(params int[] remove);
        public abstract void GenerateCloud(bool clear);

        protected virtual void ApplySorting()
        {
            MeshData.Apply(_threadVertices, _threadData, _threadColors);
        }

        public void CloudVisible(bool sequential = false)
        {
            if (!_done)
            {
                return;
            }

            // A finished background sort is applied only if the cloud is unchanged; when Dirty is
            // set, the lists are about to be refilled anyway.
            if (!Dirty && _sorted)
            {
                ApplySorting();
                _sorted = false;
            }

            Camera cam = _camera;

            // just in case
            if (cam == null || !cam.isActiveAndEnabled)
            {
                cam = Camera.allCameras[0];
            }

            Vector3 forward = cam.transform.forward;

            // if the camera rotated more than the sort threshold we update the sort
            if (Vector3.Angle(forward, _prevCamForward) < _cloudData.SortThreshold && !Dirty)
            {
                return;
            }

            _prevCamForward = forward;

            // update thread data if the cloud got dirty
            if (Dirty)
            {
                // Clearing before AddRange keeps the thread lists the same length as the mesh
                // lists.
                _threadVertices.Clear();
                _threadData.Clear();
                _threadColors.Clear();

                _threadVertices.AddRange(MeshData.Vertices);
                _threadData.AddRange(MeshData.Data);
                _threadColors.AddRange(MeshData.Colors);

                Dirty = false;
            }

            // Stays false until the sort finishes, so no other call touches the thread lists in
            // the meantime.
            _done = false;
            if (sequential)
            {
                // Inline sorting applies the result at once, so _sorted is left false.
                SortParticles(forward);

                _done = true;
                MeshData.Apply(_threadVertices, _threadData, _threadColors);
                return;
            }
            else
            {
                try
                {
                    // The worker receives forward boxed as its state object; _sorted is set below
                    // so that a later call applies the result.
                    ThreadPool.QueueUserWorkItem(_threadTask, forward);
                }
                catch (System.Exception)
                {
                    // If queuing throws, the sort runs inline and its result is applied
                    // immediately.
                    Debug.LogError("Couldn't queue cloudicle sort task, so it will be done sequentially!");
                    SortParticles(forward);

                    _done = true;
                    MeshData.Apply(_threadVertices, _threadData, _threadColors);
                }
            }

            _sorted = true;
        }

        public abstract void SwapArrays(IList<int> indices, IList<Vector3> vertices, IList<Vector2> data, IList<Color> colors);

        private void SortParticles(object state)
        {
            var forward = (Vector3) state;

            // Example: Offset 4 and 12 vertices give a count of 3 and indices 0, 4 and 8; trailing
            // vertices that do not fill a whole particle are ignored.
            int count = _threadVertices.Count / Offset;
            _indices.Clear();
            for (int i = 0; i < count; i++)
            {
                _indices.Add(Offset * i);
            }

            // Sorts the first vertex of each particle by descending dot product with forward, so
            // the farthest particle comes first. CompareTo reduces the comparison to -1, 0 or 1.
            _indices.Sort((x, y) =>
            {
                float dYDotFwd = Vector3.Dot(_threadVertices[y], forward);
                float dXDotFwd = Vector3.Dot(_threadVertices[x], forward);
                return dYDotFwd.CompareTo(dXDotFwd);
            });

            SwapArrays(_indices, _threadVertices, _threadData, _threadColors);

            // Set only after SwapArrays has reordered the lists, so the main thread never applies
            // a half-sorted result.
            _done = true;
        }
    }
}
