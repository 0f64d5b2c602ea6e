/*
 * Sorts the harpoon's current catch into three cases and returns a configured answer for each. The
 * first two cases are fixed flags, and only a hooked actor is tested against the type list.
 */
namespace ActionAI.NCExtended.NCConditions {
    using Evdarel;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;
    using System.Linq;

    [Name("Hooked Actor")]
	[Category("☼ Evdarel/Conditions")]
	public class NCHookedActor : ConditionTask {
		/// <summary>
		/// Types that count as a match when the hooked object is an actor.
		/// </summary>
		public ActorType[] ActorHooked;
		public bool NotHookedState;
		public bool HookedNonActorState;
		
		private HarpoonGunView _harpoon;

        protected override string OnInit() {
			_harpoon = agent.GetComponent<HarpoonGunView>();
			return base.OnInit();
        }

        /// <summary>
        /// Example: with ActorHooked = {A}, an empty harpoon returns NotHookedState, a hooked crate
        /// with no ISkyActorView returns HookedNonActorState, and a hooked actor of type B returns
        /// false.
        /// </summary>
        protected override bool OnCheck() {
			if (_harpoon.Hooked == null) {
				return NotHookedState;
			}

			var actor = _harpoon.Hooked.GetComponent<ISkyActorView>();
			if (actor == null) {
				return HookedNonActorState;
			}

            return ActorHooked.Contains(actor.ActorType);
		}
	}
}
