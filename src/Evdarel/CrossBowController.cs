/*
 * Gives the crossbow view its effect hooks: it switches the charge particle object on or off and
 * requests a rotated shot particle from the shared ParticleSpawner at a given position and
 * rotation.
 */
using UnityEngine;
using Evdarel;

namespace Evdarel
{
    /// <summary>
    /// Controller class for Crossbow weapon
    /// </summary>

    public class CrossBowController : WeaponController<CrossBowModel>
    {
        public void ToggleChargeEffect(bool onoff)
        {
            Model.chargeParticle.SetActive(onoff);
        }

        public void SpawnShotEffect(Vector3 thePosition, Quaternion theRotation)
        {
            ParticleSpawner.Instance.RequestRotatedParticle(Model.shootparticle, thePosition, null, theRotation);
        }

        public void SpawnHitEffect(Vector3 hitpoint)
        {
        }
    }
}
