/*
 * Trigger-hold settings: an armor bonus of 50 applied under the key "StandoffArmor".
 */
using System;
using Evdarel;

namespace Evdarel
{
	[Serializable]
	public sealed class StandoffAbilityModel : TriggerHoldSpecialAbilityModel
	{
		public float armorAmount = 50;

		public string ArmorString
		{
			get { return "StandoffArmor"; }
		}
	}
}
