/*
 * Animates a shader appear value from a curve while the child particles play. Each enable restarts
 * playback at zero, and each update advances the curve along normalized time.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Effects {
  [RequireComponent(typeof(Renderer))]
  public class NanoBuildEffect : MonoListener {
    [SerializeField]
    private AnimationCurve _appearCurve;

    [SerializeField]
    private float _appearTime = 1f;

    private ParticleSystem _particles;

    private Renderer _renderer;

    private MaterialPropertyBlock _propertyBlock;

    private static readonly int AppearValue = Shader.PropertyToID("_AppearValue");

    private float _timer;

    [UsedImplicitly]
    private void Awake() {
      _renderer = GetComponent<Renderer>();
      _particles = GetComponentInChildren<ParticleSystem>();
      _propertyBlock = new MaterialPropertyBlock();
      RegisterUpdate();
    }

    [UsedImplicitly]
    private void OnEnable() {
      _timer = 0f;
      _particles.Play();
      _renderer.GetPropertyBlock(_propertyBlock);
      _propertyBlock.SetFloat(AppearValue, 0f);
      _renderer.SetPropertyBlock(_propertyBlock);
    }

    public override void OnUpdate() {
      _renderer.GetPropertyBlock(_propertyBlock);
      // The timer grows by the frame time and is divided by _appearTime. For example, 1 second
      // into a 2 second appear time, the curve is sampled at 0.5. The timer is not clamped, so
      // after the full duration the samples go past 1.
      _propertyBlock.SetFloat(AppearValue, _appearCurve.Evaluate((_timer += Time.deltaTime) / _appearTime));
      _renderer.SetPropertyBlock(_propertyBlock);
    }
  }
}
