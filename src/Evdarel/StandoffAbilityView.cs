/*
 * Trigger-hold ability that, while active, adds the model's armor change to the owner; for a
 * player owner it also locks sway, stops movement and spawns a stand-still effect that each update
 * moves to the player's position. Deactivation restores movement, destroys the effect and removes
 * the armor change by the same key.
 */
using UnityEngine;
using Evdarel;
using Evdarel.Items;

namespace Evdarel
{
	public class StandoffAbilityView : TriggerHoldSpecialAbilityView<StandoffAbilityModel, BaseController<StandoffAbilityModel>>
	{
		private readonly PlayerView _player;

		private readonly Transform _playerTransform;

		private GameObject _standOffEffect;

		public StandoffAbilityView(ISkyActorView owner) : base(owner)
		{
			RegisterUpdate();

			_playerTransform = owner.myTransform;
			// Null for non-player owners; the player-only branches check ActorType before using
			// it.
			_player = Owner as PlayerView;
			Model.AbilityType = EngineItemModel.SpecialAbility.STANDOFF;
		}

		public override void Teardown()
		{
			base.Teardown();
			UnregisterUpdate();
		}

		//make shure the standoff effect always arround the player
		public override void OnUpdate()
		{
			base.OnUpdate();

			if (!IsActive)
				return;

			// Only position is copied here; the effect's rotation is the one set at activation
			// unless something else changes it.
			if (_standOffEffect != null && _standOffEffect.activeInHierarchy)
				_standOffEffect.transform.position = _playerTransform.position;
		}

		public override void OnActivateAbility()
		{
			base.OnActivateAbility();
			Owner.AddArmorChange(Model.ArmorString, Model.armorAmount);

			if (Owner.ActorType == ActorType.Player)
			{
				_player.Movement.Model.SwayLock = true;
				_player.Movement.Model.CanMove = false;

				_standOffEffect = ParticleSpawner.Instance.RequestParticleWithReference(
						ParticleSpawner.ParticleType.AbilityStandStill, Rigidbody.transform.position, _player.Movement.shipModelTurner.transform
				);

				_standOffEffect.transform.rotation = _player.Movement.shipModelTurner.transform.rotation;
			}
		}

		public override void OnDeactivateAbility()
		{
			base.OnDeactivateAbility();

			if (Owner.ActorType == ActorType.Player)
			{
				_player.Movement.Model.SwayLock = false;
				_player.Movement.Model.CanMove = true;
			}

			if (_standOffEffect != null)
				_standOffEffect.GetComponent<DestroyBridge>().DestroyMyGameObject();

			// Removal uses the same ArmorString key as the add in OnActivateAbility.
			Owner.RemoveArmorChange(Model.ArmorString);
		}
	}
}
