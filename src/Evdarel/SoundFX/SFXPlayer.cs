/*
 * Chain end that plays the AudioSource after a delay and stops it through a per-frame countdown,
 * which is armed only while the clip is playing.
 */
using UnityEngine;

namespace Evdarel.SoundFX {
    public sealed class SFXPlayer : SFXEffect {
        private float _delay;

        public override void Play(float delay = 0f) {
            // Cancels any pending stop countdown.
            UnregisterUpdate();
            AudioSFX.PlayDelayed(delay);
        }

        public override void Stop(float delay = 0f) {
            _delay = delay;

            if (AudioSFX.isPlaying) {
                RegisterUpdate();
            }
        }

        public override void OnUpdate() {
            _delay -= Time.deltaTime;
            if (_delay <= 0f) {
                AudioSFX.Stop();
                UnregisterUpdate();
            }
        }
    }
}
