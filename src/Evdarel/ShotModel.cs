/*
 * Base settings shared by every shot type: speed, damage, lifetime and area-of-effect values, plus
 * a runtime damage amplifier and age counter.
 */
using System;
using UnityEngine;

namespace Evdarel
{
	[Serializable]
	public class ShotModel : BaseModel
	{
		public float speed;
		public float damage;
		public float lifeTime;

		[Header("AoE")] 
		public bool aoe;
		public bool explodeOnDeath;
		public float aoeRange = 5f;
		public float impactForce = 50f;

		public float DamageAmplifier
		{
			get;
			set;
		}

		public float LifeTimer
		{
			get;
			set;
		}
	}
}
