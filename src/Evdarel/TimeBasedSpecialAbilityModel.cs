/*
 * Abstract base for timed abilities; subclasses supply Cooldown and Duration, which the timed view
 * compares against elapsed seconds.
 */
using System;
using Evdarel;

namespace Evdarel
{
	[Serializable]
	public abstract class TimeBasedSpecialAbilityModel : BaseSpecialAbilityModel
	{
		public abstract float Cooldown { get;}

		public abstract float Duration { get; }
	}
}
