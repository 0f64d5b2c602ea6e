/*
 * Inspector settings for the vortex shot, exposed through read-only properties. They cover forces
 * on launch and merge, the scale cap and decay rates, the damage tick interval, merge damping, the
 * search radius, turning strength, and the random speed range used once a follow target is found.
 */
using System;
using UnityEngine;

namespace Evdarel
{
	[Serializable]
	public class AttractorShotModel : ShotModel
	{
		[Serializable]
		public struct MinMax
		{
			public float Min;
			public float Max;
		}

		[Header("Forces")] 
		
		[SerializeField, Tooltip("Force applied when spawning.")]
		private float _shootForce;
		
		[SerializeField, Tooltip("Force applied when merging with another vortex.")]
		private float _collisionForce;


		[Header("Scaling")] 
		
		[SerializeField, Tooltip("Max scale of the vortex")]
		private float _maxScale;

		[SerializeField, Tooltip("Scale loss over time")]
		private float _scaleLoss;

		/// <summary>
		/// The view uses this rate once Scale is at or below 1 and ScaleLoss above that; both are
		/// subtracted per second of fixed time.
		/// </summary>
		[SerializeField, Tooltip("Scale loss when the vortex is less than 1")]
		private float _ScaleLossWhenSmall;

		
		[Header("Damage")]
		
		[SerializeField, Tooltip("Interval in which damage is applied")]
		private float _damageInterval;
		
		
		[Header("Merging")]
		
		[SerializeField, Tooltip("Damp applied when merging scale of two vortexes: scale1 += scale2 * damping")]
		private float _mergeDamping;
		
		[SerializeField, Tooltip("Radius in which the vortex which is followed is searched.")]
		private float _findFollowTargetRadius;

		/// <summary>
		/// The view divides this by the vortex's scale, so larger vortices turn more slowly.
		/// </summary>
		[SerializeField, Tooltip("Strength how much vortices attract each other.")]
		private float _attractionStrength;

		[SerializeField] private MinMax _followSpeedRange;

		
		public float ShootForce => _shootForce;
		
		
		public float CollisionForce => _collisionForce;
		
		
		public float MaxScale => _maxScale;

		
		public float ScaleLoss => _scaleLoss;

		
		public float ScaleLossWhenSmall => _ScaleLossWhenSmall;


		public float MergeDamping => _mergeDamping;


		public float FindFollowTargetRadius => _findFollowTargetRadius;


		public float AttractionStrength => _attractionStrength;

		public MinMax FollowSpeedRange => _followSpeedRange;

		public float DamageInterval => _damageInterval;
	}
}
