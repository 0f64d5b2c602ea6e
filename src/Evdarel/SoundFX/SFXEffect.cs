/*
 * Base for chained sound effects: caches the AudioSource in Awake and declares delayed Play and
 * Stop.
 */
using UnityEngine;

namespace Evdarel.SoundFX {
    public abstract class SFXEffect : MonoListener {
        public AudioSource AudioSFX { get; private set; }

        protected virtual void Awake() {
            AudioSFX = GetComponent<AudioSource>();
        }

        public abstract void Play(float delay = 0f);
        public abstract void Stop(float delay = 0f);
    }
}
