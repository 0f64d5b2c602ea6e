/*
 * Pushes the parent rigidbody with an impulse every physics step while another collider stays
 * inside this trigger.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Boid.Behaviors.SecondaryFishes
{
    /// <summary>
    /// Add a force when colliding with a GameObject
    /// </summary>
    public class MoveOnTouch : MonoBehaviour
    {
        private Transform _transform;
        private Rigidbody _rigidbody;

        [SerializeField] private float _force = 5f;

        [UsedImplicitly]
        private void Awake()
        {
            _transform = transform;
            _rigidbody = GetComponentInParent<Rigidbody>();
        }

        [UsedImplicitly]
        private void OnTriggerStay(Collider other)
        {
            // The impulse points from this object toward the other collider's transform and is
            // normalised, so its size is always _force.
            var direction = other.transform.position - _transform.position;
            var distance = direction.magnitude;

            // Coinciding positions give zero distance, so a random unit direction replaces the
            // division by zero.
            if (distance <= 0)
            {
                direction = Random.onUnitSphere;
            }
            else
            {
                direction /= distance;
            }

            _rigidbody.AddForce(direction * _force, ForceMode.Impulse);
        }
    }
}
