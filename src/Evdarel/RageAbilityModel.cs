/*
 * Serializable rage settings: both damage amplifiers default to 1.5, with a fixed 10-second
 * duration and 2-second cooldown.
 */
using System;
using Evdarel;

namespace Evdarel
{
	[Serializable]
	public sealed class RageAbilityModel : TimeBasedSpecialAbilityModel
	{
		public float amplifier = 1.5f;
		public float ownDamageAmplifier = 1.5f;

		public override float Cooldown
		{
			get{ return 2; }
		}

		public override float Duration
		{
			get{ return 10; }
		}
	}
}
