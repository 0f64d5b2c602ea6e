/*
 * Supplies the charge gun's effects and line-shot damage. It switches the charge particle object,
 * asks the shared ParticleSpawner for a rotated shot particle, and applies damage to the object a
 * ray hit. Actor damage is only applied when the hit object has one of the listed tags or is on
 * layer 13. A snake segment is damaged in a separate check.
 */
using UnityEngine;


namespace Evdarel
{
    public class ChargeGunController : WeaponController<ChargeGunModel>
    {
        private const int DamageableLayer = 13;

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

        public void DealLineDamage(RaycastHit myHit, ISkyActorView owner, float damageAmplifier = 1.0f)
        {
            if (myHit.collider.gameObject.tag == "SmallFish" ||
                myHit.collider.gameObject.tag == "Player" ||
                myHit.collider.gameObject.tag == "Enemy" ||
                myHit.collider.gameObject.tag == "Fisher" ||
                myHit.collider.gameObject.tag == "FortuneHunter" ||
                myHit.collider.gameObject.layer == DamageableLayer)
            {
                // The actor is searched in the collider's parents first and only then in its
                // children, so a parent actor takes precedence.
                ISkyActorView instigator = myHit.collider.GetComponentInParent<ISkyActorView>() ?? myHit.collider.GetComponentInChildren<ISkyActorView>();

                // A hit on the shooter's own actor deals no damage here. Damage is lineShotDamage
                // times the amplifier, e.g. 10 × 1.5 = 15.
                if (instigator != null && instigator != owner)
                {
                    instigator.GotAttackedBy(owner, Model.lineShotDamage * damageAmplifier);
                }
            }

            // This runs independently of the tag test, so a snake segment that also matches a tag
            // can take both kinds of damage.
            if (myHit.collider.gameObject.GetComponent<SnakeFollowSegment>() != null)
            {
                myHit.collider.gameObject.GetComponent<SnakeFollowSegment>().TakeDamage(Model.lineShotDamage * damageAmplifier);
            }
        }
    }
}
