/*
 * Unity component that owns one cloud mesh and drives a layout that fills it. Start gives the
 * object its own mesh and picks the GPU point layout or the CPU quad layout from device and shader
 * support. It then scatters particles from CloudShape children when the mesh holds none. Generate,
 * add and remove calls go to the layout and then push the cloud bounds into the material property
 * block. Most size and colour setters regenerate every particle, and before each render the
 * layout's painter sort is invoked.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Evdarel.Cloudicles.CloudColors;
using Evdarel.Cloudicles.CloudLayouts;
using Evdarel.Cloudicles.CloudShapes;
using Evdarel.Cloudicles.Settings;
using Evdarel.Cloudicles.Shaders;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;

namespace Evdarel.Cloudicles
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class CloudiclesSystem : MonoBehaviour
    {
        private static readonly int BoundsCenterHash = Shader.PropertyToID("_BoundsCenter");
        private static readonly int BoundsSizeHash   = Shader.PropertyToID("_BoundsSize");

        /// <summary>
        /// Instance ID of the component that last set up the mesh; a duplicated object carries the
        /// old value and so clones its mesh instead of sharing it.
        /// </summary>
        [SerializeField] private int                              _instanceId;
        [SerializeField] private CloudiclesData                   _cloudiclesData;
        [SerializeField] private CloudicleShaderDefinition        _shaderDefinition;
        [SerializeField] private CloudiclesValues                 _cloudiclesValues;

        private CloudiclesLayout    _cloudiclesLayout;
        private MeshFilter          _meshFilter;
        private MeshRenderer        _renderer;
        private MaterialPropertyBlock _materialProperty;

        /// <summary>
        /// Counts particles, not vertices, because Positions holds one entry per particle in both
        /// layouts; it needs a layout, which exists only after Start or a ShaderDefinition change.
        /// </summary>
        public int ParticleCount => _cloudiclesLayout.Positions.Count;

        /// <summary>
        /// Readonly list of cloudcile positions
        /// </summary>
        public ReadOnlyCollection<Vector3> Positions => _cloudiclesLayout.Positions;

        public Material CloudMaterial
        {
            get => _cloudiclesData.CloudMaterial;
            set
            {
                _cloudiclesData.CloudMaterial = value;
                if (_renderer == null)
                {
                    _renderer = GetComponent<MeshRenderer>();
                }

                // Renderer.material gives this renderer its own material instance, unlike the
                // shared material assigned in Start.
                _renderer.material = _cloudiclesData.CloudMaterial;
            }
        }

        public CloudicleShaderDefinition ShaderDefinition
        {
            get => _shaderDefinition;
            set
            {
                if (_shaderDefinition == value)
                {
                    return;
                }

                _shaderDefinition = value;
                // A new layout reads the current mesh and converts it to its topology, so existing
                // particles carry over.
                CreateLayout();
            }
        }

        public float ParticleSizeMin
        {
            get => _cloudiclesData.ParticleSizeMin;
            set
            {
                if (Math.Abs(_cloudiclesData.ParticleSizeMin - value) < Mathf.Epsilon)
                {
                    return;
                }

                _cloudiclesData.ParticleSizeMin = value;
                // Regenerating with clear gives every particle fresh random sizes, tiles and
                // colours, not just sizes in the new range.
                _cloudiclesLayout.GenerateCloud(true);
            }
        }

        public float ParticleSizeMax
        {
            get => _cloudiclesData.ParticleSizeMax;
            set
            {
                if (Math.Abs(_cloudiclesData.ParticleSizeMax - value) < Mathf.Epsilon)
                {
                    return;
                }

                _cloudiclesData.ParticleSizeMax = value;
                _cloudiclesLayout.GenerateCloud(true);
            }
        }

        public ColorLUT ParticleColors
        {
            get => _cloudiclesData.ParticleLUT;
            set
            {
                if (_cloudiclesData.ParticleLUT == value)
                {
                    return;
                }

                _cloudiclesData.ParticleLUT = value;
                _cloudiclesLayout.GenerateCloud(true);
            }
        }

        public ColorLUT VerticalColors
        {
            get => _cloudiclesData.VerticalLUT;
            set
            {
                if (_cloudiclesData.VerticalLUT == value)
                {
                    return;
                }

                _cloudiclesData.VerticalLUT = value;
                _cloudiclesLayout.GenerateCloud(true);
            }
        }

        public float LUTInfluence
        {
            get => _cloudiclesData.LUTInfluence;
            set
            {
                if (Math.Abs(_cloudiclesData.LUTInfluence - value) < Mathf.Epsilon)
                {
                    return;
                }

                _cloudiclesData.LUTInfluence = value;
                _cloudiclesLayout.GenerateCloud(true);
            }
        }

        public Vector4 RandomColor
        {
            get => _cloudiclesData.RandomColor;
            set
            {
                if (_cloudiclesData.RandomColor == value)
                {
                    return;
                }

                _cloudiclesData.RandomColor = value;
                _cloudiclesLayout.GenerateCloud(true);
            }
        }

        public bool PainterSort
        {
            get => _cloudiclesData.PainterSort;
            // These three setters regenerate nothing; a new Tiles value only affects particles
            // generated later.
            set => _cloudiclesData.PainterSort = value;
        }

        public float SortThreshold
        {
            get => _cloudiclesData.SortThreshold;
            set => _cloudiclesData.SortThreshold = value;
        }

        public int Tiles
        {
            get => _cloudiclesData.Tiles;
            set => _cloudiclesData.Tiles = value;
        }

        [UsedImplicitly]
        private void Start()
        {
            _renderer = GetComponent<MeshRenderer>();
            _renderer.sharedMaterial = CloudMaterial;
            if (_meshFilter == null)
            {
                _meshFilter = GetComponent<MeshFilter>();
            }

            if (_meshFilter.sharedMesh == null)
            {
                _meshFilter.sharedMesh = new Mesh();
            }
            else if (GetInstanceID() != _instanceId)
            {
                // A duplicated object gets a new instance ID, so its mesh is cloned here and later
                // edits do not reach the original's mesh.
                _meshFilter.sharedMesh = Instantiate(_meshFilter.sharedMesh);
            }

            _meshFilter.sharedMesh.name = "Cloudicle";
            // Stored after the check so that later Starts of this same instance keep its mesh.
            _instanceId = GetInstanceID();
            CreateLayout();
            _materialProperty = new MaterialPropertyBlock();
            // Reading the block first keeps properties already set on the renderer when the bounds
            // are written later.
            _renderer.GetPropertyBlock(_materialProperty);
            // A cloud without a saved mesh is scattered from its CloudShape children, Factor particles each.
            if (ParticleCount == 0) GenerateCloudicles(GetComponentsInChildren<CloudShape>().SelectMany(s => Enumerable.Range(0, Mathf.RoundToInt(s.Factor)).Select(i => s.RandomPointInShape())).ToArray());
        }

        /// <summary>
        /// Expects _renderer and _meshFilter to be assigned, as Start does before calling it.
        /// </summary>
        private void CreateLayout()
        {
            bool forceCPU = false;
            if (_cloudiclesValues != null)
            {
                forceCPU = _cloudiclesValues.ForceCPU;
            }

            Shader gpuShader = null;
            if (_shaderDefinition != null)
            {
                gpuShader = _shaderDefinition.GPUGeometryShader;
            }

            // The point layout needs no ForceCPU, a supported or absent geometry shader, shader
            // level 40 or higher, and a device type other than Metal or Vulkan; every other case
            // falls back to CPU quads.
            if (!forceCPU && (gpuShader == null || gpuShader.isSupported)
                          && SystemInfo.graphicsShaderLevel >= 40
                          && SystemInfo.graphicsDeviceType != GraphicsDeviceType.Metal
                          && SystemInfo.graphicsDeviceType != GraphicsDeviceType.Vulkan)
            {
                if (gpuShader != null)
                {
                    // Changing the shader on the shared material affects every renderer that uses
                    // that material.
                    if (_renderer.sharedMaterial.shader != _shaderDefinition.GPUGeometryShader)
                    {
                        _renderer.sharedMaterial.shader = _shaderDefinition.GPUGeometryShader;
                    }
                }

                _cloudiclesLayout = new CloudiclesGPUGeometry(_meshFilter.sharedMesh, _cloudiclesData);
            }
            else
            {
                if (_shaderDefinition != null)
                {
                    if (_shaderDefinition.CPUShader != null && _renderer.sharedMaterial.shader != _shaderDefinition.CPUShader)
                    {
                        _renderer.sharedMaterial.shader = _shaderDefinition.CPUShader;
                    }
                }

                _cloudiclesLayout = new CloudiclesCPU(_meshFilter.sharedMesh, _cloudiclesData);
            }

            if (_cloudiclesValues != null)
            {
                // A ReadWriteRuntime of false releases the mesh's CPU copy after upload.
                _cloudiclesLayout.MeshData.SetReadWrite(_cloudiclesValues.ReadWriteRuntime);
            }
        }

        public void GenerateCloudicles(Vector3[] vertices)
        {
            _cloudiclesLayout.GenerateCloudicles(vertices);
            UpdateCloudBounds();
        }

        public void AddCloudicles(Vector3[] vertices)
        {
            _cloudiclesLayout.AddCloudicles(vertices);
            UpdateCloudBounds();
        }

        public void RemoveCloudicles(params int[] remove)
        {
            _cloudiclesLayout.RemoveCloudicles(remove);
            UpdateCloudBounds();
        }

        private void UpdateCloudBounds()
        {
            var bounds = _cloudiclesLayout.MeshData.CloudBounds;
            _materialProperty.SetVector(BoundsCenterHash, bounds.center);
            // Extents are half the padded size, so _BoundsSize holds 9 on an axis whose bounds
            // size is 18.
            _materialProperty.SetVector(BoundsSizeHash,  bounds.extents);
            _renderer.SetPropertyBlock(_materialProperty);
        }

        [UsedImplicitly]
        private void OnWillRenderObject()
        {
            // Skipped when painter sorting is off, or while no layout exists yet.
            if (!PainterSort || _cloudiclesLayout == null)
            {
                return;
            }

            _cloudiclesLayout.CloudVisible(false);
        }
    }
}
