/*
 * Timed ability that on activation starts the owner's rage with the model's amplifiers and
 * duration, and for player owners spawns a rage particle tied to and aligned with the ship model
 * turner. Deactivation ends rage and destroys the effect when one exists.
 */
using UnityEngine;
using Evdarel;
using Evdarel.Items;

namespace Evdarel
{
	public class RageAbilityView : TimeBasedSpecialAbilityView<RageAbilityModel, BaseController<RageAbilityModel>>
	{
		private GameObject rageEffect;

		public RageAbilityView(ISkyActorView owner) : base(owner)
		{
			RegisterUpdate();
			Model.AbilityType = EngineItemModel.SpecialAbility.RAGE;
		}

		public override void OnActivateAbility()
		{
			base.OnActivateAbility();
			Owner.StartRage(Model.amplifier, Model.ownDamageAmplifier, Model.Duration);

			if (Owner.ActorType == ActorType.Player)
			{
				PlayerView playerView = Owner as PlayerView;

				rageEffect = ParticleSpawner.Instance.RequestParticleWithReference(
						ParticleSpawner.ParticleType.DaredevilRage, Rigidbody.transform.position, playerView.Movement.shipModelTurner.transform
				);

				rageEffect.transform.rotation = playerView.Movement.shipModelTurner.transform.rotation;
			}
		}

		public override void OnDeactivateAbility()
		{
			Owner.EndRage();

			if (rageEffect == null) return;

			rageEffect.GetComponent<DestroyBridge>().DestroyMyGameObject();

			// Cleared so a later deactivation without a new effect stops after ending rage.
			this.rageEffect = null;
		}
	}
}
