/*
 * Asks ParticleSpawner for desiredParticle at this trigger's own position when an object tagged
 * Player, Enemy, Fisher or FortuneHunter enters.
 */
using UnityEngine;

namespace Evdarel
{
    public class ParticleTrigger : MonoBehaviour
    {
        public ParticleSpawner.ParticleType desiredParticle;

        private void Awake()
        {
            // Layer 2 is Unity's built-in Ignore Raycast layer, so raycasts skip this trigger
            // volume.
            this.gameObject.layer = 2;
        }

        private void OnTriggerEnter(Collider col)
        {
            if (col.gameObject.tag == "Player" || col.gameObject.tag == "Enemy" || col.gameObject.tag == "Fisher" || col.gameObject.tag == "FortuneHunter")
            {
                ParticleSpawner.Instance.RequestParticle(desiredParticle, transform.position, null);
            }
        }
    }
}
