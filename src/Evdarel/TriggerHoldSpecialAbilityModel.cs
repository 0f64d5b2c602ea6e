/*
 * Trigger-hold settings; PlayerID selects the Rewired player whose input is read.
 */
using Evdarel;

namespace Evdarel
{
	public class TriggerHoldSpecialAbilityModel : BaseSpecialAbilityModel
	{
		public int PlayerID;
	}
}
