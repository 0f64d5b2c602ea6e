/*
 * Serializable reflect settings with a fixed five-second duration and five-second cooldown.
 */
using System;
using Evdarel;

namespace Evdarel
{
	[Serializable]
	public sealed class ReflectAbilityModel : TimeBasedSpecialAbilityModel
	{
		public override float Cooldown
		{
			get{ return 5; }
		}

		public override float Duration
		{
			get{ return 5; }
		}
	}
}
