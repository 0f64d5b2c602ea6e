/*
 * Highlights every renderer that belongs to this object by overriding material properties through
 * one shared MaterialPropertyBlock, so the shared materials themselves stay unchanged.
 * EnableHighlights sets things up on its first call. On each call it records each renderer's
 * original emission map, emission color and base color, then applies the highlight.
 * DisableHighlights restores those recorded values, and ChangeHighlightColor retints the
 * highlight. Both rely on the arrays that EnableHighlights has filled.
 */
using System.Linq;
using UnityEngine;

namespace Evdarel.Effects.BlindHighlighter {
  public class BlindHighlight : MonoBehaviour {
    [SerializeField]
    private float _alpha = 0.35f;

    [SerializeField]
    private float _emissionIntensity = 0.5f;

    private Texture[] _emissionTextures;
    private Color[] _emissionColors;
    private Color[] _baseColors;

    private Renderer[] _renderers;

    private MaterialPropertyBlock _propertyBlock;

    private static readonly int ColorHash         = Shader.PropertyToID("_Color");
    private static readonly int EmissionColorHash = Shader.PropertyToID("_EmissionColor");
    private static readonly int EmissionMapHash   = Shader.PropertyToID("_EmissionMap");

    private bool _setup;

    public void Setup() {
      _propertyBlock = new MaterialPropertyBlock();
      // Inactive children are included. The filter keeps only renderers whose nearest
      // BlindHighlight ancestor is this component, so a nested BlindHighlight handles its own
      // renderers.
      _renderers = GetComponentsInChildren<Renderer>(true)
         .Where(r => r.GetComponentInParent<BlindHighlight>() == this)
         .ToArray();
      // The three arrays are indexed in parallel with _renderers and keep the values that
      // DisableHighlights restores.
      _emissionTextures = new Texture[_renderers.Length];
      _emissionColors   = new Color[_renderers.Length];
      _baseColors       = new Color[_renderers.Length];
    }

    public void EnableHighlights() {
      if (!_setup) {
        Setup();
        _setup = true;
      }

      for (var i = _renderers.Length - 1; i >= 0; i--) {
        if (_renderers[i] == null) {
          continue;
        }

        // The originals are read again on every enable, so any material change made since the last
        // call is picked up.
        _emissionTextures[i] = _renderers[i].sharedMaterial.GetTexture(EmissionMapHash);
        _emissionColors[i]   = _renderers[i].sharedMaterial.GetColor(EmissionColorHash);
        _baseColors[i]       = _renderers[i].sharedMaterial.HasProperty(ColorHash) ? _renderers[i].sharedMaterial.GetColor(ColorHash) : Color.white;
        // Reading the current block first keeps the other overrides already set on the renderer.
        _renderers[i].GetPropertyBlock(_propertyBlock);
        _propertyBlock.SetColor(ColorHash, new Color(1, 0.92f, 0.016f, _alpha));
        //only use emission map when having one
        if (_emissionTextures[i] != null) {
          _propertyBlock.SetTexture(EmissionMapHash, Texture2D.whiteTexture);
        }

        // For example, an original emission of (1, 0, 0) with an intensity of 0.5 becomes (0.5, 0,
        // 0).
        _propertyBlock.SetColor(EmissionColorHash, _emissionColors[i] * _emissionIntensity);
        _renderers[i].SetPropertyBlock(_propertyBlock);
      }
    }

    public void DisableHighlights() {
      for (var i = _renderers.Length - 1; i >= 0; i--) {
        if (_renderers[i] == null) {
          continue;
        }

        _renderers[i].GetPropertyBlock(_propertyBlock);
        _propertyBlock.SetColor(ColorHash, _baseColors[i]);
        //only use emission map when having one
        if (_emissionTextures[i] != null) {
          _propertyBlock.SetTexture(EmissionMapHash, _emissionTextures[i]);
        }

        _propertyBlock.SetColor(EmissionColorHash, _emissionColors[i]);
        _renderers[i].SetPropertyBlock(_propertyBlock);
      }
    }

    public void ChangeHighlightColor(Color color) {
      for (var i = _renderers.Length - 1; i >= 0; i--) {
        if (_renderers[i] == null) {
          continue;
        }

        _renderers[i].GetPropertyBlock(_propertyBlock);
        // The parameter is a struct copy, so forcing its alpha does not affect the caller. Color
        // times float also scales alpha: (1, 0, 0) with an alpha of 0.35 and an intensity of 0.5
        // gives an emission of (0.5, 0, 0, 0.175).
        color.a = _alpha;
        _propertyBlock.SetColor(ColorHash, color);
        _propertyBlock.SetColor(EmissionColorHash, color * _emissionIntensity);
        _renderers[i].SetPropertyBlock(_propertyBlock);
      }
    }
  }
}
