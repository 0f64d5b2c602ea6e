/*
 * Timed ability that switches reflection on for its owner while active. For player owners it
 * spawns a begin effect parented to the player transform, only if none is held yet, and on
 * deactivation destroys it and spawns an end effect at the rigidbody position. Reflection is
 * switched off at the start of every deactivation.
 */
using UnityEngine;
using Evdarel;
using Evdarel.Items;

namespace Evdarel
{
	public class ReflectAbilityView : TimeBasedSpecialAbilityView<ReflectAbilityModel, BaseController<ReflectAbilityModel>>
	{
		GameObject myReflectEffect;

		public ReflectAbilityView(ISkyActorView owner) : base(owner)
		{
			Model.AbilityType = EngineItemModel.SpecialAbility.REFLECT;
		}

		public override void OnActivateAbility()
		{
			base.OnActivateAbility();
			Owner.SetReflection(true);

			if (Owner.ActorType == ActorType.Player)
			{
				PlayerView playerView = Owner as PlayerView;
				
				if (playerView == null)
				{
					// A player-typed owner that is not a PlayerView gets reflection switched back
					// off and no effect.
					Owner.SetReflection(false);
					return;
				}

				if (myReflectEffect == null)
				{
					myReflectEffect = ParticleSpawner.Instance.RequestParticleWithReference(
							ParticleSpawner.ParticleType.AbilityReflectBegin, Rigidbody.transform.position, playerView.transform
					);

					myReflectEffect.transform.rotation = playerView.Movement.shipModelTurner.transform.rotation;
				}
			}
		}

		public override void OnDeactivateAbility()
		{
			Owner.SetReflection(false);

			if (myReflectEffect != null)
			{
				myReflectEffect.GetComponent<DestroyBridge>().DestroyMyGameObject();
				myReflectEffect = null;

				// The end effect only follows a stored begin effect, since this block runs only
				// when one existed.
				if (Owner.ActorType == ActorType.Player)
				{
					PlayerView playerView = Owner as PlayerView;
					
					if (playerView == null)
					{
						Owner.SetReflection(false);
						return;
					}

					ParticleSpawner.Instance.RequestParticle(
							ParticleSpawner.ParticleType.AbilityReflectEnd, Rigidbody.transform.position, playerView.Movement.shipModelTurner.transform
					);
				}
			}
		}
	}
}
