/*
 * Passive ability that sets the shared radar to its FISHES filter matrix on setup and resets that
 * filter on teardown.
 */
using Evdarel;

namespace Evdarel
{
	public class FishRadarPassiveAbility : PassiveAbility
	{
		public FishRadarPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);
			Radar.Instance.UpdateFilterMatrix(Radar.RadarFilterMatrix.FISHES);
		}

		public override void Teardown()
		{
			base.Teardown();
			Radar.Instance.ResetFilterMatrix();
		}
	}
}
