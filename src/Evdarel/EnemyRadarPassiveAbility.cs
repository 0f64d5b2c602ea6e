/*
 * Passive ability that sets the shared radar to its ENEMY filter matrix on setup and resets that
 * filter on teardown.
 */
using Evdarel;

namespace Evdarel
{
	public class EnemyRadarPassiveAbility : PassiveAbility
	{
		public EnemyRadarPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);
			Radar.Instance.UpdateFilterMatrix(Radar.RadarFilterMatrix.ENEMY);
		}

		public override void Teardown()
		{
			base.Teardown();
			Radar.Instance.ResetFilterMatrix();
		}
	}
}
