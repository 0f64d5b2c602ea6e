/*
 * Volume-fade link in a sound effect chain: Play and Stop reset a timer and forward to the next
 * effect, and updates write the fade curve to the volume once the delay has passed.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.SoundFX {
    public sealed class FadeSFX : SFXEffect {
        private float _delay;
        private float _timer;
        private bool _fadeIn;

        [SerializeField]
        private AnimationCurve _fadeCurve;
        [SerializeField]
        private float _fadeTime = 0.2f;
        [SerializeField]
        private SFXEffect _nextEffect;

        [UsedImplicitly]
        protected override void Awake() {
            base.Awake();
            RegisterUpdate();
        }

        public override void Play(float delay = 0f) {
            _delay = delay;
            _timer = 0f;
            _fadeIn = true;

            AudioSFX.volume = 0f;

            _nextEffect.Play(delay);
        }

        public override void Stop(float delay = 0f) {
            _delay = delay;
            _timer = 0f;
            _fadeIn = false;

            // The next effect stops once the fade is over; e.g. delay 0 and fade 0.2 stop it at
            // 0.2.
            _nextEffect.Stop(delay + _fadeTime);
        }

        public override void OnUpdate() {
            _timer += Time.deltaTime;

            var relative = _timer - _delay;
            // One frame past the fade end still runs, so t = 1 is written once.
            if (_timer > _delay && relative - Time.deltaTime < _fadeTime) {
                var t = Mathf.Min(relative / _fadeTime, 1f);
                AudioSFX.volume = _fadeCurve.Evaluate(_fadeIn ? t : 1f - t);
            }
        }
    }
}
