/*
 * Blends two color lookup textures on the GPU and applies the result to an AmplifyColorVolume.
 * AmplifyLUTLerp creates a 1024x32 result texture in Awake. Each change of LerpAmount calls
 * AmplifyExtended.BlendTextures, which draws through a lazily built blend material into a shared
 * render texture. It then reads the pixels back into the result texture, which is assigned to the
 * volume's LutTexture. The cached material and render texture live in static fields, so every
 * AmplifyLUTLerp shares them, and each blend overwrites the render texture before copying it out.
 */
using System;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.AmplifyEvdarel
{
    public static class AmplifyExtendedCache
    {
        private static Material _blendMaterialCache;
        private static RenderTexture _tempTexture;

        public static Material BlendMaterial
        {
            get
            {
                if (_blendMaterialCache == null)
                {
                    var shader = Shader.Find("Hidden/Amplify Color/BlendCache");
                    _blendMaterialCache = new Material(shader);
                }

                return _blendMaterialCache;
            }
        }

        public static RenderTexture TempTexture
        {
            get
            {
                if (_tempTexture != null) 
                    return _tempTexture;

                const int lutHeight = 32;
                // Width is 32 * 32 = 1024 and height is 32. AmplifyLUTLerp.Awake gives its result
                // texture the same size, so ReadPixels copies the full blend into it.
                const int lutWidth = lutHeight * lutHeight;
        
                _tempTexture = new RenderTexture(lutWidth, lutHeight, 0, RenderTextureFormat.Default, RenderTextureReadWrite.Linear)
                {
                    hideFlags = HideFlags.HideAndDontSave, 
                    name = "TempTexture", 
                    wrapMode = TextureWrapMode.Clamp, 
                    useMipMap = false, 
                    anisoLevel = 0
                };

                _tempTexture.Create();

                return _tempTexture;
            }
        }
    }

    public static class AmplifyExtended
    {
        public static void BlendTextures(Texture2D dstTexture, Texture leftTexture, Texture rightTexture, float lerpAmount)
        {
            var blendMaterial = AmplifyExtendedCache.BlendMaterial;
            var tempTexture = AmplifyExtendedCache.TempTexture;
            
            blendMaterial.SetFloat("_LerpAmount", lerpAmount);
            blendMaterial.SetTexture("_RgbTex", leftTexture);
            blendMaterial.SetTexture("_LerpRgbTex", rightTexture);
            
            // Source and destination are the same render texture. The real inputs are the two
            // textures set on the material above, and the blit fills the whole 1024x32 target.
            Graphics.Blit(tempTexture, tempTexture, blendMaterial);
            
            // ReadPixels copies from the active render texture, so the temp texture has to be made
            // active first. It stays active after this method returns.
            RenderTexture.active = tempTexture;
            dstTexture.ReadPixels(new Rect(0, 0, tempTexture.width, tempTexture.height), 0, 0);
            // Apply uploads the read-back pixels to the GPU so that the new blend is what gets
            // sampled.
            dstTexture.Apply();
        }
    }

    [RequireComponent(typeof(AmplifyColorVolume))]
    public class AmplifyLUTLerp : MonoListener
    {
        [SerializeField]
        private Texture2D _lutLeft;

        [SerializeField]
        private Texture2D _lutRight;

        private Texture2D _resultLUT;

        public Texture2D LUTLeft
        {
            get { return _lutLeft; }
            set { _lutLeft = value; }
        }

        public Texture2D LUTRight
        {
            get { return _lutRight; }
            set { _lutRight = value; }
        }

        public Texture2D ResultLUT { get { return _resultLUT; } }

        private AmplifyColorVolume _amplifyVolume;

        /// <summary>
        /// Starts at -1, outside the 0..1 range, so the first assignment never matches it and
        /// always triggers a blend.
        /// </summary>
        private float _lerpAmount = -1f;
        public float LerpAmount
        {
            get { return _lerpAmount; }
            set
            {
                // Skips the GPU blend and pixel readback when the new value is within
                // Mathf.Epsilon of the stored one.
                if (Math.Abs(_lerpAmount - value) < Mathf.Epsilon) { return; }

                _lerpAmount = Mathf.Clamp01(value);
                CreateInterpolatedLUT();
            }
        }

        [UsedImplicitly]
        private void Awake()
        {
            const int lutHeight = 32;
            const int lutWidth = lutHeight * lutHeight;
            // Linear (last argument true) and without mipmaps, like the linear temp render texture
            // it is copied from.
            _resultLUT = new Texture2D(lutWidth, lutHeight, TextureFormat.ARGB32, false, true)
            {
                hideFlags = HideFlags.HideAndDontSave, name = "InterpolatedLUT", wrapMode = TextureWrapMode.Clamp, anisoLevel = 0
            };

            _amplifyVolume = GetComponent<AmplifyColorVolume>();
        }

        [UsedImplicitly]
        public override void OnDestroy()
        {
            base.OnDestroy();

            if (_resultLUT != null)
            {
                // The texture is marked HideAndDontSave, so it is not cleaned up with the scene
                // and is destroyed here.
                DestroyImmediate(_resultLUT);
                _resultLUT = null;
            }
        }

        /// <summary>
        /// Can also be run from the inspector's context menu. It blends with the current fields, so
        /// Awake must have run and both LUTs should be assigned.
        /// </summary>
        [ContextMenu("LERP")]
        private void CreateInterpolatedLUT()
        {
            AmplifyExtended.BlendTextures(_resultLUT, _lutLeft, _lutRight, _lerpAmount);
            _amplifyVolume.LutTexture = _resultLUT;
        }
    }
}
