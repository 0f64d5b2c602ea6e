/*
 * Serializable gas settings; Duration is zero and the cooldown spans emission plus gas lifetime
 * plus 2, so defaults give 5 + 7 + 2 = 14 seconds.
 */
using System;
using Evdarel;
using UnityEngine;

namespace Evdarel
{
	[Serializable]
	public sealed class SlowdownGasAbilityModel : TimeBasedSpecialAbilityModel
	{
		[Tooltip("How long its going to emit")]
		public float Emissionduration = 5;

		[Tooltip("The LifeTime of the gas.")]
		public float GasLifeTime = 7;

		[Tooltip("The Friction.")]
		public float Friction = 0.6f;

		public override float Cooldown
		{
			get { return GasLifeTime + Emissionduration + 2; }
		}

		public override float Duration
		{
			get{ return 0; }
		}
	}
}
