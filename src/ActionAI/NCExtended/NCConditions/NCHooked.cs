/*
 * Passes while the harpoon gun on the agent's own GameObject holds something, of any kind.
 */
namespace ActionAI.NCExtended.NCConditions {
	using Evdarel;
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;

	[Name("Hooked")]
	[Category("☼ Evdarel/Conditions")]
	public class NCHooked : ConditionTask {
		private HarpoonGunView _harpoon;

		/// <summary>
		/// Only the agent's own GameObject is searched, not its parents.
		/// </summary>
		protected override string OnInit() {
			_harpoon = agent.GetComponent<HarpoonGunView>();
            return base.OnInit();
		}

		protected override bool OnCheck() {
			return _harpoon.Hooked != null;
		}
	}
}
