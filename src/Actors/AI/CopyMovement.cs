/*
 * Makes a rigidbody follow a target transform, keeping the position offset it had in Awake and
 * copying the target's rotation each update.
 */
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Actors.AI
{
    /// <summary>
    /// CopyMovementComponent 
    /// </summary>
    public class CopyMovement : MonoListener
    {
        [SerializeField]
        private Transform _parentTo;
        private Rigidbody _rigidbody;

        private Vector3 _startOffset;
        
        [UsedImplicitly]
        private void Awake()
        {
            _rigidbody = GetComponent<Rigidbody>();
            // The offset is taken once here, so _parentTo must already be assigned when Awake
            // runs.
            _startOffset = _rigidbody.position - _parentTo.position;
            RegisterUpdate();
        }

        public override void OnUpdate()
        {
            // A destroyed target compares equal to null in Unity, so the component unregisters
            // itself instead of failing every frame.
            if (_parentTo == null)
            {
                UnregisterUpdate();
                return;
            }
            
            _rigidbody.MovePosition(_parentTo.position + _startOffset);
            _rigidbody.MoveRotation(_parentTo.rotation);
        }
        
    }
}
