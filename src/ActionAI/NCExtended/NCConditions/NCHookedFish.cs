/*
 * Passes only when the harpoon on the agent has hooked an object that carries a FishAIView.
 */
namespace ActionAI.NCExtended.NCConditions {
    using Evdarel;
    using NodeCanvas.Framework;
    using ParadoxNotion.Design;

    [Name("Hooked Fish")]
	[Category("☼ Evdarel/Conditions")]
	public class NCHookedFish : ConditionTask {
		private HarpoonGunView _harpoon;

        protected override string OnInit() {
			_harpoon = agent.GetComponent<HarpoonGunView>();
			return base.OnInit();
        }

        protected override bool OnCheck() {
			if (_harpoon.Hooked == null) {
				return false;
			}

			// This local hides the task's own agent and refers to the hooked object's FishAIView,
			// found only on the hooked GameObject itself.
			var agent = _harpoon.Hooked.GetComponent<FishAIView>();
			return agent != null;
        }
	}
}
