/*
 * Pushes this object's rigidbody away from anything it touches or whose trigger it enters, spawns
 * a bump particle there, and deals fixed damage, with this object's own actor named as attacker,
 * when the other object has a sky actor view.
 */
using CydaNix.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    public class BumpDamage : MonoBehaviour
    {
        [SerializeField] float _bumpDamage = 3;
        [SerializeField] float _bumpStrength = 40;
        
        Rigidbody _rigidbody;
        ISkyActorView _skyActor;
        
        [UsedImplicitly]
        void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            _skyActor = GetComponent<ISkyActorView>();
        }

        [UsedImplicitly]
        void OnTriggerEnter(Collider other)
        {
            Bump(other);
        }

        [UsedImplicitly]
        void OnCollisionEnter(Collision other)
        {
            Bump(other.collider);
        }

        void Bump(Component other)
        {
            ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.BumpAirplane, _rigidbody.position, null);
            // The direction runs from the other object toward this one, so the force drives this
            // body away, scaled only by _bumpStrength.
            _rigidbody.AddForce((_rigidbody.position - other.transform.position).normalized * _bumpStrength);

            var actor = other.GetComponent<ISkyActorView>();
            if (actor != null)
            {
                actor.GotAttackedBy(_skyActor, _bumpDamage, false);
            }
        }
    }
}
