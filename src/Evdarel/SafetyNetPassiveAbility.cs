/*
 * Passive ability that sets the spawn rate factor to 1 and the owner's dive speed to 0.5 during
 * setup.
 */
using Evdarel;

namespace Evdarel
{
	public class SafetyNetPassiveAbility : PassiveAbility
	{
		private float speedReduction = 0.5f;

		public SafetyNetPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);
			GameView.Instance.SetSpawnRateFactor(1f);
			this.owner.SetDiveSpeed(speedReduction);
		}
	}
}
