/*
 * Limits how fast this transform can turn between updates. A change larger than the spazm angle is
 * undone outright. Smaller changes are clamped to at most the max-rotation angle per update, and
 * the accepted rotation becomes the reference for the next comparison.
 */
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Weapons.GunEffects
{
    public class HarpoonSpazmConstrainer : MonoListener
    {
        private Quaternion _lastRotation;
    
        [SerializeField] private float _maxRotation = 10f;
        [SerializeField] private float _spazmRotation = 40f;
    
        [UsedImplicitly]
        private void Awake()
        {
            _lastRotation = transform.rotation;
            RegisterUpdate();
        }
    
        public override void OnUpdate()
        {
            if (_lastRotation == transform.rotation) return;
            // With the defaults, a 25° jump is cut to 10°, while a 50° jump is reverted entirely.
            if (Quaternion.Angle(_lastRotation, transform.rotation) > _spazmRotation)
            {
                // _lastRotation is not updated here, so later jumps are still measured against the
                // last accepted rotation.
                transform.rotation = _lastRotation;
            }
            else
            {
                transform.rotation = Quaternion.RotateTowards(_lastRotation, transform.rotation, _maxRotation);
                _lastRotation = transform.rotation;
            }
        }
    }
}
