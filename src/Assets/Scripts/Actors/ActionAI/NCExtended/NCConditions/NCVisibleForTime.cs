/*
 * Passes once the same enemy has stayed first in the enemy list for a set time, and then stores
 * that enemy in the Target variable. The timer lives in this task instance and grows by one
 * frame's deltaTime per check.
 */
namespace Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions {
	using System.Collections.Generic;
	using System.Linq;
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	using UnityEngine;

	[Name("Visible For Time")]
	[Category("☼ Evdarel/Conditions")]
	public class NCVisibleForTime : ConditionTask {
		[BlackboardOnly]
		public BBParameter<Transform> Target;

		[BlackboardOnly]
		public BBParameter<List<Transform>> Enemies;

		public BBParameter<float> ForTime;

		private Transform _last;
        private float _timePassed;

		protected override bool OnCheck() {
			// A missing or empty list resets the timer, so the wait restarts later.
			if (Enemies.value == null || Enemies.value.Count <= 0) {
				_timePassed = 0f;
				return false;
			}

			var current = Enemies.value.First();
			// A different first enemy restarts the timer from zero.
			if (_last != current) {
				_last = current;
				_timePassed = 0f;
			}

			// Example: with ForTime = 2 at 60 checks per second, about 120 checks pass before this
			// returns true. It then keeps returning true while the first enemy stays the same.
			_timePassed += Time.deltaTime;
			if (_timePassed < ForTime.value) {
				return false;
			}

			Target.value = _last;
			return true;
		}
	}
}
