/*
 * Overdrive special ability: activation starts the owner's overdrive and, for players, keeps a
 * begin effect. Deactivation ends the overdrive, destroys that effect, locks player weapons and
 * spawns an end effect.
 */
using Evdarel.Items;
using UnityEngine;

namespace Evdarel{
    public class OverdriveAbilityView : TimeBasedSpecialAbilityView<OverdriveAbilityModel, BaseController<OverdriveAbilityModel>>

    {
        /// <summary>
        /// Begin effect, set only for player owners; null means there is nothing to clean up.
        /// </summary>
        private GameObject myBoostEffect;

        public OverdriveAbilityView(ISkyActorView owner) : base (owner)
        {
            RegisterUpdate();
            Model.AbilityType = EngineItemModel.SpecialAbility.OVERDRIVE;
        }

        public override void OnActivateAbility()
        {
            base.OnActivateAbility();
            Owner.StartOverdrive(Model.amplifier, Model.weaponLock, Model.deactivationAfterShot);

            if (Owner.ActorType == ActorType.Player)
            {
                var playerRef = (PlayerView)Owner;

                myBoostEffect = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.AbilityOverdriveBegin, Rigidbody.transform.position, playerRef.Movement.shipModelTurner.transform);
                myBoostEffect.transform.rotation = playerRef.Movement.shipModelTurner.transform.rotation;
            }
            
            // In deactivate-after-shot mode the ability switches itself off right after starting
            // the overdrive.
            if (Model.deactivationAfterShot)
                IsActive = false;
        }

        public override void OnDeactivateAbility()
        {
            // In deactivate-after-shot mode nothing here ends the overdrive or removes the effect.
            if (Model.deactivationAfterShot)
                return;

            Owner.EndOverdrive();

            // Non-player owners stop here because only players got an effect, so the weapon lock
            // and end effect are player-only.
            if (myBoostEffect == null)
                return;

            myBoostEffect.GetComponent<DestroyBridge>().DestroyMyGameObject();
            myBoostEffect = null;

            if (Owner.ActorType == ActorType.Player)
            {
                var playerRef = (PlayerView)Owner;

                playerRef.LockWeaponsAfterOverdrive();
                GameObject ref_particle = ParticleSpawner.Instance.RequestParticleWithReference(ParticleSpawner.ParticleType.AbilityOverdriveEnd, Rigidbody.transform.position, playerRef.Movement.shipModelTurner.transform);
                ref_particle.transform.rotation = playerRef.Movement.shipModelTurner.transform.rotation;
            }
        }

    }
}
