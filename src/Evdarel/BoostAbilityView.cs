/*
 * Boost special ability: on activation a player owner gets a speed ramp, a boost particle effect,
 * multiplied collision damage and release of any hooked detachable object.
 */
using Evdarel.Items;
using UnityEngine;

namespace Evdarel
{
    public class BoostAbilityView : TimeBasedSpecialAbilityView<BoostAbilityModel, BaseController<BoostAbilityModel>>
    {
        public BoostAbilityView(ISkyActorView owner) : base (owner)
        {
            Model.AbilityType = EngineItemModel.SpecialAbility.BOOST;
        }

        public override void OnActivateAbility()
        {
            base.OnActivateAbility();

            // Non-player owners only get the base flash, since everything else needs a PlayerView.
            if (Owner.ActorType == ActorType.Player)
            {
                var playerRef = (PlayerView) Owner;

                var boostEffect = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.AbilityBoost, Rigidbody.transform.position, playerRef.Movement.shipModelTurner.transform);

                playerRef.SetBoosting(true, Model.BoostSpeedFactor, Model.DurationToBoost);

                // A zero boostDuration is replaced once by the effect's particle duration and
                // stays in the model, so Duration grows after the first use; e.g. a ramp of 1 and
                // a particle duration of 2 make Duration 3.
                if (System.Math.Abs(Model.boostDuration) < Mathf.Epsilon)
                {
                    Model.boostDuration = boostEffect.GetComponentInChildren<ParticleSystem>().main.duration;
                }

                Owner.DealingCollisionDamage *= 5.0f;
                Owner.ResetDealingDamage(Model.boostDuration);

                boostEffect.transform.rotation = playerRef.Movement.shipModelTurner.transform.rotation;

                if (playerRef.Hooked != null && playerRef.Hooked.GetComponent<Detachable>() != null)
                {
                    playerRef.Hooked.GetComponent<Detachable>().InstantDetach(-1);
                }
            }
        }
    }
}
