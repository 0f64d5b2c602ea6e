/*
 * On trigger contact with any sky actor that is not a friend, gives it a Slowable if it lacks one
 * and applies a timed slow-down. Slowable raises the target's rigidbody mass by the amount until
 * the time runs out.
 */
using Actors.AI;
using CydaNix;
using CydaNix.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    [RequireComponent(typeof(Collider))]
    public class SlowDownBumpAbility : MonoBehaviour
    {
        [SerializeField]
        private float _slowDownTime = 1.0f;
        [SerializeField]
        private float _slowDownAmount = 5.0f;

        private ISkyActorView _actor;

        [UsedImplicitly]
        private void Start()
        {
            _actor = GetComponent<ISkyActorView>();
        }
        
        [UsedImplicitly]
        private void OnTriggerEnter(Collider other)
        {
            var actor = other.gameObject.GetComponent<ISkyActorView>();
            // Friendship is read from this actor's row toward the other's type, and objects
            // without ISkyActorView are ignored; _actor is set only in Start.
            if (actor == null || FractionMatrix.Instance.CheckForFriend(_actor.ActorType, actor.ActorType))
            {
                return;
            }
            
            var slowable = other.gameObject.GetComponent<Slowable>();
            if (slowable == null)
            {
                slowable = other.gameObject.AddComponent<Slowable>();
            }
            
            slowable.SlowDown(_slowDownTime, _slowDownAmount);
        }
    }
}
