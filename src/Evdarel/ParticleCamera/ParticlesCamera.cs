/*
 * Renders particle layers at reduced resolution and composites them over the main camera's image.
 * Start removes those layers from the main camera and creates a disabled child camera that copies
 * its settings but draws only the particle layers into a downscaled texture. A command buffer
 * after the depth pass copies the scene depth into full-size and low-res temporary textures made
 * global for the upscale shader. Each OnRenderImage then renders the child camera manually, passes
 * the texture sizes and depth threshold to the material, and blits the particles over the frame.
 */
using System;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Rendering;

namespace Evdarel.ParticleCamera
{
    [RequireComponent(typeof(Camera))]
    public class ParticlesCamera : MonoBehaviour
    {
        public const string PARTICLES_CAMERA_NAME = "__DYNAMIC__ Cloudicles Camera";

        [SerializeField, HideInInspector]
        private Shader _upscaleShader;

        /// <summary>
        /// Divisor for the particle texture size: 1920x1080 with 4 gives 480x270, with integer
        /// division truncating any remainder.
        /// </summary>
        [SerializeField]
        private int _cameraDownscale = 4;

        /// <summary>
        /// 0 selects no layers, so the child camera draws nothing until a mask is set.
        /// </summary>
        [SerializeField]
        private LayerMask _particleMask = 0;

        [SerializeField, Tooltip("Depth threshold; essentially an edge width for when to use standard bilinear instead of uv offsets"), Range(0.0001f, 0.01f)]
        private float _depthThreshold = 0.005f;

        private Camera _mainCam;
        private Camera _particleCam;
        private Vector2 _size;
        private Material _upscaleMaterial;
        private RenderTexture _particlesTexture;

        private static readonly int ParticleTexId = Shader.PropertyToID("_ParticleTex");
        private static readonly int LowResPixelSizeId = Shader.PropertyToID("_LowResPixelSize");
        private static readonly int LowResTextureSizeId = Shader.PropertyToID("_LowResTextureSize");
        private static readonly int ThresholdId = Shader.PropertyToID("_Threshold");

        private CommandBuffer _copyDepthBuffer;

        [UsedImplicitly]
        private void Start()
        {
            // Values of 1 or less remove the component before the main camera is changed.
            if (_cameraDownscale <= 1)
            {
                Destroy(this);
                return;
            }

            _mainCam = GetComponent<Camera>();
            // Enables the camera depth texture, whose pass the AfterDepthTexture command buffer
            // hooks into.
            _mainCam.depthTextureMode |= DepthTextureMode.Depth;

            // Removes the particle layers from the main camera so they are not also drawn at full
            // resolution.
            _mainCam.cullingMask &= ~_particleMask;

            _particleCam = new GameObject(PARTICLES_CAMERA_NAME, typeof(Camera)).GetComponent<Camera>();
            _particleCam.transform.SetParent(transform);
            // CopyFrom takes over the main camera's settings; the lines below then override what
            // the particle pass needs.
            _particleCam.CopyFrom(_mainCam);
            _particleCam.renderingPath = RenderingPath.Forward;

            _particleCam.cullingMask = _particleMask;
            _particleCam.clearFlags = CameraClearFlags.Nothing;
            _particleCam.depthTextureMode = DepthTextureMode.None;
            _particleCam.useOcclusionCulling = false;
            // The later SolidColor clear is the one that stays, so each frame starts as white with
            // zero alpha and untouched pixels remain transparent.
            _particleCam.backgroundColor = new Color(1, 1, 1, 0);
            _particleCam.clearFlags = CameraClearFlags.SolidColor;

            // Disabled so Unity does not render it on its own; it renders only when called from
            // OnRenderImage.
            _particleCam.enabled = false;

            // The screen size is read once here; the particle texture is not resized later.
            _size = new Vector2(Screen.width, Screen.height);

            int rtWidth = (int) _size.x / _cameraDownscale;
            int rtHeight = (int) _size.y / _cameraDownscale;

            // A depth of 0 gives the texture no depth buffer of its own.
            _particlesTexture = new RenderTexture(rtWidth, rtHeight, 0);

            _upscaleMaterial = new Material(_upscaleShader);

            if (_copyDepthBuffer == null)
            {
                int customDepthTexId = Shader.PropertyToID("_CustomDepthTexture");
                // The shader must use this property name exactly as written.
                int cameraDepthTexId = Shader.PropertyToID("_CamerDepthLowRes");
                _copyDepthBuffer = new CommandBuffer
                {
                    name = "Copy Depth Buffer"
                };
                // Width and height of -1 make the temporary texture match the camera's pixel size.
                _copyDepthBuffer.GetTemporaryRT(customDepthTexId, -1, -1, 16);
                _copyDepthBuffer.GetTemporaryRT(cameraDepthTexId, rtWidth, rtHeight, 16);

                _copyDepthBuffer.Blit(BuiltinRenderTextureType.Depth, customDepthTexId);
                _copyDepthBuffer.Blit(BuiltinRenderTextureType.Depth, cameraDepthTexId);

                // Made global so that the upscale shader can sample both depth copies.
                _copyDepthBuffer.SetGlobalTexture(customDepthTexId, customDepthTexId);
                _copyDepthBuffer.SetGlobalTexture(cameraDepthTexId, cameraDepthTexId);

                _mainCam.AddCommandBuffer(CameraEvent.AfterDepthTexture, _copyDepthBuffer);
            }
        }

        [UsedImplicitly]
        private void OnDestroy()
        {
            // Also runs after the early Destroy in Start, when these fields are still null, which
            // is why each one is checked first.
            if (_particlesTexture != null)
            {
                Destroy(_particlesTexture);
            }

            if (_upscaleMaterial != null)
            {
                Destroy(_upscaleMaterial);
            }

            if (_copyDepthBuffer != null)
            {
                _mainCam.RemoveCommandBuffer(CameraEvent.AfterDepthTexture, _copyDepthBuffer);
            }
        }

        [UsedImplicitly]
        private void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            // The target is assigned here if it is missing, so the child camera always draws into
            // the low-res texture.
            if (_particleCam.targetTexture == null)
            {
                _particleCam.targetTexture = _particlesTexture;
            }

            _particleCam.Render();

            // Texel size in UV units: a 480-pixel-wide texture gives 1/480.
            var lowResPixelSize = new Vector2(1f / _particlesTexture.width, 1f / _particlesTexture.height);
            _upscaleMaterial.SetTexture(ParticleTexId, _particlesTexture);
            _upscaleMaterial.SetVector(LowResPixelSizeId, lowResPixelSize);
            _upscaleMaterial.SetVector(LowResTextureSizeId, new Vector2(_particlesTexture.width, _particlesTexture.height));
            _upscaleMaterial.SetFloat(ThresholdId, _depthThreshold);

            // The scene is copied first, and then the particles texture is drawn onto dst through
            // the upscale material.
            Graphics.Blit(src, dst);
            Graphics.Blit(_particlesTexture, dst, _upscaleMaterial);
        }
    }
}
