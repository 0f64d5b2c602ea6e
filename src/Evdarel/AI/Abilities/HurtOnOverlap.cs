/*
 * Damages sky actors that stay inside this object's trigger, at most once per interval each. Enter
 * records the collider with its own timer, Stay advances that timer and deals damage when it
 * passes the interval, and Exit drops the record, so colliders without a sky actor are never hurt.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    public class HurtOnOverlap : MonoListener
    {
        [SerializeField] float _damage = 1f;
        [SerializeField] float _interval = .5f;

        private class OverlappingActor
        {
            public readonly ISkyActorView Actor;
            public float Timer;

            public OverlappingActor(ISkyActorView actor, float timer = 0f)
            {
                Actor = actor;
                Timer = timer;
            }
        }

        ISkyActorView _skyActor;
        /// <summary>
        /// Keyed by collider, so an actor with two colliders inside is tracked and hurt separately
        /// for each.
        /// </summary>
        readonly Dictionary<Collider, OverlappingActor> _overlaps = new Dictionary<Collider, OverlappingActor>();

        [UsedImplicitly]
        void Awake()
        {
            _skyActor = GetComponent<ISkyActorView>();
            RegisterUpdate();
        }

        
        [UsedImplicitly]
        void OnTriggerEnter(Collider other)
        {
            var actor = other.GetComponent<ISkyActorView>();
            if (actor != null)
            {
                // If the same collider enters again without an exit in between, its old entry is replaced.
                _overlaps[other] = new OverlappingActor(actor);
            }
        }

        [UsedImplicitly]
        void OnTriggerStay(Collider other)
        {
            // Trigger messages still reach a disabled component, so this check stops damage while
            // records stay in place.
            if (!enabled)
            {
                return;
            }

            OverlappingActor overlappingActor;
            if (_overlaps.TryGetValue(other, out overlappingActor))
            {
                // The timer starts at 0 on entry and resets to 0 after a hit, dropping any excess:
                // with interval 0.5 and a 0.02 s physics step, the 26th call reaches 0.52 and
                // strikes.
                if ((overlappingActor.Timer += Time.deltaTime) > _interval)
                {
                    overlappingActor.Timer = 0;
                    overlappingActor.Actor.GotAttackedBy(_skyActor, _damage);
                }
            }
        }

        [UsedImplicitly]
        void OnTriggerExit(Collider other)
        {
            _overlaps.Remove(other);
        }
    }
}
