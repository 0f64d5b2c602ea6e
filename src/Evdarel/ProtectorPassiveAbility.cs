/*
 * Passive ability that turns off the owner's bump damage during setup.
 */
using Evdarel;

namespace Evdarel
{
	public class ProtectorPassiveAbility : PassiveAbility
	{
		public ProtectorPassiveAbility()
		{
		}

		public override void SetupAbility(IPlayerPlane owner)
		{
			base.SetupAbility(owner);
			this.owner.SetBumpDamage(false);
		}
	}
}
