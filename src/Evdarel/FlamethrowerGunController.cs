/*
 * Manages the flamethrower beam's particle system and applies its damage. ToggleBeam remembers
 * whether the beam is playing, so repeated activation does not restart Play, while deactivation
 * always calls Stop. DoDamage takes one hit from the view and damages the ISkyActorView found on a
 * tagged object. If no tag matches, it damages a SnakeFollowSegment on the hit object instead.
 */
using UnityEngine;
using Evdarel;

namespace Evdarel
{
    /// <summary>
    /// Controller class for Flamethrower Gun
    /// </summary>
    public class FlamethrowerGunController : WeaponController<FlamethrowerGunModel>
    {
        bool isPEEnabled = false;

        public bool IsPEEnabled { get => isPEEnabled; }

        // If BeamObject is set up with particlelEffects, switch it on exclusively
        public void ToggleBeam(bool activate, ParticleSystem beamPE)
        {
            if (activate)
            {
                // The view calls this on every pressed trigger call, so Play only runs when the
                // beam switches on.
                if (!isPEEnabled)
                {
                    isPEEnabled = true;
                    beamPE.Play();
                }
            }
            else
            {
                isPEEnabled = false;
                beamPE.Stop();
            }
        }

        public void DoDamage(RaycastHit myHit, ISkyActorView owner, float damageAmplifier = 1.0f)
        {
            if (myHit.collider.gameObject.tag == "SmallFish" ||
                myHit.collider.gameObject.tag == "Player" ||
                myHit.collider.gameObject.tag == "Enemy" ||
                myHit.collider.gameObject.tag == "Detachable" ||
                myHit.collider.gameObject.tag == "Fisher" ||
                myHit.collider.gameObject.tag == "FortuneHunter")
            {
                // Example: damage 2 × rate 3 × timeScale 1 = 6.
                ISkyActorView instigator = myHit.collider.GetComponentInParent<ISkyActorView>() ?? myHit.collider.GetComponentInChildren<ISkyActorView>();
                if (instigator != null && instigator != owner)
                {
                    instigator.GotAttackedBy(owner, Model.damage * damageAmplifier * Time.timeScale);
                }
            }
            else if (myHit.collider.gameObject.GetComponent<SnakeFollowSegment>() != null)
            {
                myHit.collider.gameObject.GetComponent<SnakeFollowSegment>().TakeDamage(Model.damage * damageAmplifier * Time.timeScale);
            }
        }
    }
}
