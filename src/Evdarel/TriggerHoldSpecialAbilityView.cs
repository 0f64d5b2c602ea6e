/*
 * Ability that stays active as long as the special-ability event reports true, but only while in
 * LEVEL. When Rewired is ready it listens to the model's player for the Pause action, and a player
 * owner's death event is hooked; both abort by setting IsActive false. Teardown removes both
 * handlers.
 */
using Evdarel;
using Rewired;
using UnityEngine;

namespace Evdarel
{
	public class TriggerHoldSpecialAbilityView<M, C> : BaseSpecialAbilityView<M, C>
		where M : TriggerHoldSpecialAbilityModel, new()
		where C : BaseController<M>, new()
	{
		private readonly Player _player;
		private readonly PlayerView _playerView;

		protected TriggerHoldSpecialAbilityView(ISkyActorView owner) : base(owner)
		{
			if (ReInput.isReady)
			{
				// Without Rewired ready no pause handler is added, and Teardown skips its removal
				// because _player stays null.
				_player = ReInput.players.GetPlayer(Model.PlayerID);
				// Pausing while it is held aborts it, via OnTogglePause.
				_player.AddInputEventDelegate(OnTogglePause, UpdateLoopType.Update, RewiredConsts.Action.Pause);
			}

			if (owner.ActorType == ActorType.Player)
			{
				_playerView = owner as PlayerView;

				if (_playerView != null)
					_playerView.Model.OnDeath += AbortAbility;
			}
		}

		private bool CanBeTriggered
		{
			get { return GameView.Instance.CurrentState == GameModel.State.LEVEL; }
		}

		public override void Teardown()
		{
			base.Teardown();

			if (_player != null)
				_player.RemoveInputEventDelegate(OnTogglePause, UpdateLoopType.Update, RewiredConsts.Action.Pause);

			if (_playerView != null)
				_playerView.Model.OnDeath -= AbortAbility;

		}

		private void AbortAbility()
		{
			IsActive = false;
		}

		private void OnTogglePause(InputActionEventData data)
		{
			if (data.GetButtonDown())
				AbortAbility();
		}

		protected override void OnSpecialAbility(object sender, EventArgs<bool> e)
		{
			// Outside LEVEL the event is ignored, so a release there leaves the ability in its
			// current state.
			if (CanBeTriggered)
				IsActive = e.Value;
		}
	}
}
