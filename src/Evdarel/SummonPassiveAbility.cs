/*
 * Passive ability that sets the spawn rate factor to 0.5 after the base setup sets it to 1.
 */
using Evdarel;

namespace Evdarel
{
	public class SummonPassiveAbility : PassiveAbility
	{
		private float spawnRateFactor = 0.5f;

		public SummonPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);
			GameView.Instance.SetSpawnRateFactor(spawnRateFactor);
		}
	}
}
