/*
 * Draws a two-point beam from this object while the charge gun on the same object reports firing.
 * The beam ends at the gun's raycast hit point, or, with no hit, at the model's current line range
 * straight ahead. On a hit, the hit-effect object is moved to that point and its particles play;
 * on a miss, or when not firing, the particles stop. Everything is read fresh from the gun view
 * each update, after registering in Awake.
 */
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Weapons.GunEffects
{
    [RequireComponent(typeof(LineRenderer))]
    public class GunLineRenderer : MonoListener
    {
        [SerializeField] private GameObject _hitParticle;
        private LineRenderer _lineRenderer;
        private ChargeGunView _chargeGun;
        private ParticleSystem _particleSystem;
    
        [UsedImplicitly]
        private void Awake()
        {
            _lineRenderer = GetComponent<LineRenderer>();
            _chargeGun = GetComponent<ChargeGunView>();
            // _hitParticle must be assigned in the inspector and carry a ParticleSystem, because
            // OnUpdate uses this cached reference every update.
            _particleSystem = _hitParticle.GetComponent<ParticleSystem>();
            
            RegisterUpdate();
        }

        public override void OnUpdate()
        {
            if (!_chargeGun.IsFiring)
            {
                _lineRenderer.enabled = false;
                _particleSystem.Stop(true);
                return;
            }
            
            _lineRenderer.enabled = true;
            _lineRenderer.positionCount = 2;
            _lineRenderer.SetPosition(0, transform.position);
            
            RaycastHit weaponHit = _chargeGun.WeaponHit;
            // A hit lying exactly at the world origin is treated the same as no hit.
            if (weaponHit.collider != null && weaponHit.point != Vector3.zero)
            {
                _lineRenderer.SetPosition(1, _chargeGun.WeaponHit.point);
                _hitParticle.transform.position = _chargeGun.WeaponHit.point;
                _particleSystem.Play();
            }
            else
            {
                _lineRenderer.SetPosition(1, transform.position + transform.forward * _chargeGun.Model.currentLineShotRange);
                _particleSystem.Stop(true);
            }
    
        }
    }
}
