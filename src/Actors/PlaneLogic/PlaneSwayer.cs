/*
 * Rolls a ship model toward the turn its parent plane controller is making, so the craft banks
 * while steering. Each update turns the gap between the controller's current and target rotation
 * into a clamped roll angle around the model's local forward axis. The model then eases toward
 * that roll by a fixed step per call. Start, Activate and Deactivate switch the update hook on and
 * off.
 */
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIMisc;
using Evdarel;
using Evdarel.DalraDor;
using JetBrains.Annotations;
using UnityEngine;

namespace Actors.PlaneLogic
{
    public class PlaneSwayer:MonoListener,IActivable
    {
        [SerializeField]private Transform _shipModelSwayer;

        private AIPlaneController _planeController;
        [SerializeField]private float _maxSwayDegree = 40;
        [SerializeField]private float _swayOverTime  = 1;
        [SerializeField]private float _swayStrength  = 5;

        private Vector3 _currentSway = Vector3.zero;
        
        
        [UsedImplicitly]private new void Start()
        {
            // The controller is looked up on this object or a parent once, so OnUpdate needs one
            // to exist before it runs.
            _planeController = GetComponentInParent<AIPlaneController>();
            RegisterUpdate();
        }

        public override void OnUpdate()
        {
            float angle = - RMath.SignedAngle(_planeController.Rotation, _planeController.TargetRotation);
            // Example: a gap of 3 with strength 5 gives 15, inside the ±40 limit; a gap of 10
            // gives 50, clamped to 40. The sign is flipped above so the roll leans against the
            // gap.
            angle       = Mathf.Clamp( _swayStrength * angle, -_maxSwayDegree, _maxSwayDegree);

            _currentSway = Vector3.forward * angle;
            // _swayOverTime is the most degrees RotateTowards may turn per call, not per second.
            _shipModelSwayer.localRotation = Quaternion.RotateTowards(_shipModelSwayer.localRotation,Quaternion.Euler(_currentSway),_swayOverTime);
        }

        public void ResetRotation()
        {
            // Both this object and the swayed model go back to no local rotation.
            transform.localRotation = Quaternion.identity;
            _shipModelSwayer.localRotation = Quaternion.identity;
        }

        public void Activate()
        {
            RegisterUpdate();
        }
        public void Deactivate()
        {
            UnregisterUpdate();
        }
    }
}
