/*
 * Passive ability that enables the shared minimap on setup and disables it before the base
 * teardown.
 */
using Evdarel;

namespace Evdarel
{
	public class MiniMapPassiveAbility : PassiveAbility
	{
		public MiniMapPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);
			UIMiniMap.Instance.Enable();
		}

		public override void Teardown()
		{
			UIMiniMap.Instance.Disable();
			base.Teardown();
		}
	}
}
