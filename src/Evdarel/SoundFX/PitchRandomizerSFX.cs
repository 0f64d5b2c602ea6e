/*
 * Sound effect link that randomizes pitch around the AudioSource pitch read in Awake, then
 * forwards Play and Stop to the next effect.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.SoundFX {
    public sealed class PitchRandomizerSFX : SFXEffect {
        private float _originalPitch;
        [SerializeField, Range(0f, 3f)]
        private float _pitchRange = .2f;
        [SerializeField]
        private SFXEffect _nextEffect;

        [UsedImplicitly]
        protected override void Awake() {
            base.Awake();

            _originalPitch = AudioSFX.pitch;
        }

        public override void Play(float delay = 0f) {
            // Uniform offset within the range; e.g. pitch 1 and range 0.2 give 0.8 to 1.2.
            AudioSFX.pitch = _originalPitch + Random.Range(-1f, 1f) * _pitchRange;
            _nextEffect.Play(delay);
        }

        public override void Stop(float delay = 0f) {
            _nextEffect.Stop(delay);
        }
    }
}
