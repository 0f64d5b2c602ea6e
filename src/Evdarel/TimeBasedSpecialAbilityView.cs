/*
 * Drives a timed ability through three phases: ready, active for Model.Duration, then cooling down
 * for Model.Cooldown. A trigger while in LEVEL, ready and not active records the start time and
 * activates; each unpaused update compares Time.time against the stored start times to end the
 * active phase or the cooldown. Switching IsActive from true to false also starts the cooldown, so
 * an outside abort is cooled down too. Time spent in PAUSE after LEVEL is added to whichever start
 * time is running, so pauses use up neither duration nor cooldown.
 */
using Evdarel;
using UnityEngine;


namespace Evdarel
{
	public class TimeBasedSpecialAbilityView<M,C> : BaseSpecialAbilityView<M,C>
		where M : TimeBasedSpecialAbilityModel,new()
		where C : BaseController<M>,new()
	{

	    //the real aktivate tintme ist delayt because of the trigger tintme - so we need one on which the current time can be measured
		private float _activateTime;

	    //time when cooldown was started
		private float _cooldownStartTime;

	    //time when pause was activated
	    private float _pauseStartTime;

		protected TimeBasedSpecialAbilityView(ISkyActorView owner) : base(owner)
		{
			IsActive = false;
			CooldownOver = true;
			RegisterGameState();
			RegisterUpdate();
		}

	    protected override bool IsActive
	    {
	        set
	        {
	            // Only a true-to-false change starts the cooldown; setting false while already
	            // inactive leaves CooldownOver alone.
	            if (IsActive && !value)
	            {
	                CooldownOver = false;
	                _cooldownStartTime = Time.time;
	            }
	            base.IsActive = value;
	        }
	    }

		private bool CooldownOver
		{
			set;
			get;
		}

		private bool IsDoingCooldown
		{
			get { return !IsActive && !CooldownOver; }
		}

		private bool CanBeTriggered
		{
			get
			{
				bool canBeTriggered = GameView.Instance.CurrentState == GameModel.State.LEVEL;

				return canBeTriggered && CooldownOver && !IsActive;
			}
		}

		public override void Teardown()
		{
			base.Teardown();
			UnregisterGameState();
			UnregisterUpdate();
		}

		protected override void OnSpecialAbility(object sender, EventArgs<bool> e)
		{
			if (!CanBeTriggered)
				return;

			// CooldownOver is cleared at activation, so nothing can retrigger until a full
			// cooldown completes.
			CooldownOver = false;
			_activateTime = Time.time;
			IsActive = true;
		}

		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
			base.OnGameStateChanged(sender, e);

			if (!IsActive && !IsDoingCooldown)
				return;

			bool changeToPause = e.Value == GameModel.State.PAUSE;
			bool changeToLevel = e.Value == GameModel.State.LEVEL;
			bool backFromLevel = GameView.Instance.LastState == GameModel.State.LEVEL;
			bool backFromPause = GameView.Instance.LastState == GameModel.State.PAUSE;

			if (changeToPause && backFromLevel)
			{
				_pauseStartTime = Time.time;
			}

			else if (changeToLevel)
			{
				if (backFromPause)
				{
					// Example: paused at 10 s and resumed at 14 s adds 4 s, so an activation made
					// at 8 s now counts as made at 12 s.
					float pausedTime = Time.time - _pauseStartTime;

					if (IsActive)
						_activateTime += pausedTime;

					else if (IsDoingCooldown)
						_cooldownStartTime += pausedTime;
				}
			}
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if (GameView.Instance.Paused)
				return;

			if (IsActive)
			{
				float sinceActivate = Time.time - _activateTime;

				// A Duration of 0 ends the active phase on the first unpaused update.
				if (sinceActivate >= Model.Duration)
				{
					IsActive = false;
					CooldownOver = false;
					_cooldownStartTime = Time.time;
				}
			}

			else if (IsDoingCooldown)
			{
				float timeSinceCooldown = Time.time - _cooldownStartTime;

				if (timeSinceCooldown >= Model.Cooldown)
				{
					IsActive = false;
					CooldownOver = true;
				}
			}
		}
	}
}
