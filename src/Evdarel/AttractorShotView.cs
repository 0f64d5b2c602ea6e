/*
 * Drives a pooled vortex shot with a rigidbody. Once an owner exists, the vortex is pushed away
 * from it. Every fixed update it scans nearby colliders to absorb equal or smaller vortices and
 * damage sky actors, then shrinks over time, steers toward the nearest other vortex and moves.
 * Scale is both its size and its life: it is clamped to MaxScale, and reaching zero or being
 * absorbed destroys the vortex. Reset restores the scale and speed captured in Awake each time the
 * object is reused from the pool.
 */
using System.Collections;
using Evdarel.Utilities.Extensions;
using UnityEngine;

namespace Evdarel
{
	[RequireComponent(typeof(SphereCollider))]
	public class AttractorShotView : ShotView<AttractorShotModel, ShotController<AttractorShotModel>>
	{
		private bool _isMerged;

		/// <summary>
		/// Kept so Reset can cancel a launch still waiting from a previous use.
		/// </summary>
		private Coroutine _waitForOwnerCoroutine;

		/// <summary>
		/// Captured in Awake before any runtime change; Reset and merging restore speed and scale
		/// to these values.
		/// </summary>
		private float _initialSpeed;
		private float _initialScale;

		/// <summary>
		/// True while a damage tick's interval runs, so only one ApplyDamage coroutine is active at
		/// a time.
		/// </summary>
		private bool _isShooting;
		
		/// <summary>
		/// Each holds up to 100 colliders; OverlapSphereNonAlloc writes no more results than the
		/// array length.
		/// </summary>
		private readonly ColliderBuffer _colliderBuffer = new ColliderBuffer(100);
		private readonly ColliderBuffer _applyDamageBuffer = new ColliderBuffer(100); 
		
		
		private SphereCollider Collider => GetComponent<SphereCollider>();

		/// <summary>
		/// Reads only the x axis of lossyScale, so the world radius is exact only under uniform
		/// scaling.
		/// </summary>
		private float ScaledColliderRadius => Collider.radius * LossyScale;

		private Rigidbody Rigidbody => GetComponent<Rigidbody>();
		
		private Vector3 DirectionFromOwner
		{
			get
			{
				if (transform == null || Owner == null)
				{
					// With no owner the direction is zero, and normalizing zero in ApplyForce
					// gives no push.
					return Vector3.zero;
				}
				
				return transform.position - Owner.myTransform.position;
			}
		}

		public float Scale
		{
			get => transform.localScale.x;

			set
			{
				// For example, with MaxScale 3, setting 4 stores 3, and setting -0.5 stores 0,
				// which destroys the shot.
				var newScale = Mathf.Clamp(value, 0f, Model.MaxScale);
				transform.localScale = newScale.AsVector3();

				// This reads back the clamped value, so any request at or below zero destroys the
				// shot.
				if (Scale <= 0f)
				{
					DestroyWithSettingsChecks();
				}
			}
		}

		private float LossyScale => transform.lossyScale.x;

		public bool IsMerged
		{
			get
			{
				return _isMerged;
			}
			set
			{
				_isMerged = value;
				// Setting true destroys the shot; Reset writes the field directly so clearing it
				// triggers nothing.
				if (_isMerged)
				{
					DestroyWithSettingsChecks();
				}
			}
		}

		/// <summary>
		/// Nearest other vortex found by FindFollowTarget; it is cleared on merge and on Reset.
		/// </summary>
		public Transform FollowTarget { get; private set; }
		
		
		public override void Awake()
		{
			base.Awake();

			_initialSpeed = Model.speed;
			_initialScale = Scale;

			// Runs before first use so speed and scale already match the captured values.
			Reset();
		}
		
		public override void Activate(PoolGameObject poolObject)
		{
			base.Activate(poolObject);

			Reset();
			// The launch is deferred until Owner is non-null; WaitUntil rechecks every frame.
			_waitForOwnerCoroutine = StartCoroutine(WaitForOwner());
		}

		private IEnumerator WaitForOwner()
		{
			yield return new WaitUntil(() => Owner != null);
			
			ApplyForce(DirectionFromOwner, Model.ShootForce);
		}

		private void ApplyForce(Vector3 direction, float force)
		{
			// The direction is normalized, so only the force argument sets the magnitude.
			Rigidbody.AddForce(direction.normalized * force);
		}
		
		private void Reset()
		{
			Scale = _initialScale;
			FollowTarget = null;
			Model.speed = _initialSpeed;

			_isShooting = false;
			_isMerged = false;

			// Cancels a launch from the previous use so it cannot fire after the object is reused.
			if (_waitForOwnerCoroutine != null)
			{
				StopCoroutine(_waitForOwnerCoroutine);
				_waitForOwnerCoroutine = null;
			}
		}

		#region Update

		public override void OnFixedUpdate()
		{
			if (GameView.Instance.Paused || !enabled)
			{
				return;
			}
			
			// Order: merging and damage first, then decay (which may destroy the shot), then
			// steering and movement.
			TriggerEnterTriggerDetection(Time.fixedDeltaTime);

			ReduceScale(Time.fixedDeltaTime);

			if (FollowTarget != null)
			{
				RotateToTarget(Time.fixedDeltaTime);
			}
			else
			{
				FindFollowTarget();
			}
			
			Move();
		}

		private void FindFollowTarget()
		{
			_colliderBuffer.Clear();
			// Results fill from index 0 and Clear nulls the rest, so the loop can stop at the
			// first null.
			Physics.OverlapSphereNonAlloc(transform.position, Model.FindFollowTargetRadius, _colliderBuffer.Buffer);
			for (var i = 0; i < _colliderBuffer.Buffer.Length; i++)
			{
				var col = _colliderBuffer.Buffer[i];
				if (col == null) break;
				
				var attractorShotView = col.transform.GetComponent<AttractorShotView>();
				if (attractorShotView == this)
				{
					continue;
				}

				if (attractorShotView != null)
				{
					if (FollowTarget == null)
					{
						FollowTarget = attractorShotView.transform;
					}
					else
					{
						// Squared distances keep the same ordering as real distances without
						// square roots, so the closest vortex wins.
						var distance = Vector3.SqrMagnitude(col.transform.position - transform.position);

						if (distance < Vector3.SqrMagnitude(FollowTarget.position - transform.position))
						{
							FollowTarget = col.transform;
						}
					}
				}
			}

			

			if (FollowTarget != null)
			{
				// A random follow speed is drawn once per acquired target; merging resets speed to
				// the initial value.
				Model.speed = CydaNix.Util.RealRandom.Next(Model.FollowSpeedRange.Min, Model.FollowSpeedRange.Max);
			}
		}

		private void TriggerEnterTriggerDetection(float deltaTime)
		{
			_colliderBuffer.Clear();
			// The radius is padded by 20% so neighbours are caught slightly before the colliders
			// touch; for example, radius 0.5 at scale 2 searches a radius of 1.2.
			Physics.OverlapSphereNonAlloc(transform.position, ScaledColliderRadius * 1.2f, _colliderBuffer.Buffer);
			for (var i = 0; i < _colliderBuffer.Buffer.Length; i++)
			{
				var col = _colliderBuffer.Buffer[i];
				if (col == null) break;
				
				INTERNAL_OnTriggerEnter(col, deltaTime);
			}

			// With no damage tick running, the current overlap results are copied so the coroutine
			// still has them after _colliderBuffer is cleared next update.
			if (!_isShooting)
			{
				// All 100 slots are copied, including trailing nulls, so stale entries from an
				// earlier tick are overwritten.
				for (var i = 0; i < _colliderBuffer.Buffer.Length; i++)
				{
					_applyDamageBuffer.Buffer[i] = _colliderBuffer.Buffer[i];
				}
				StartCoroutine(ApplyDamage(_applyDamageBuffer.Buffer));
			}
		}

		private void INTERNAL_OnTriggerEnter(Collider other, float deltaTime)
		{
			if (IsMerged)
			{
				return;
			}

			var otherVortex = other.GetComponent<AttractorShotView>();
			if (otherVortex == null)
			{
				return;
			}

			var otherScale = otherVortex.Scale;
			// True when the other vortex is larger. Only the equal or larger vortex absorbs, so
			// with equal scales whichever vortex updates first absorbs the other.
			var isSmaller = otherScale > Scale;
			if (isSmaller)
			{
				return;
			}

			var isSelf = otherVortex == this;
			if (isSelf)
			{
				return;
			}
			
			// For example, scale 2 absorbing scale 1 with damping 0.5 becomes 2.5.
			Scale += otherScale * Model.MergeDamping;
			
			// Pushes this vortex toward the absorbed one's position.
			ApplyForce(other.transform.position - transform.position, Model.CollisionForce);
			
			FollowTarget = null;
			Model.speed = _initialSpeed;
			
			// Destroys the absorbed vortex and makes its own merge checks return early.
			otherVortex.IsMerged = true;
		}
		
		[System.Obsolete]
		public override void OnTriggerEnter(Collider other)
		{
		}

		private IEnumerator ApplyDamage(Collider[] colliders)
		{
			// Blocks new ticks until the interval below elapses, so each overlapping sky actor is
			// hit once per tick.
			_isShooting = true;
			
			for (var i = 0; i < colliders.Length; i++)
			{
				var collider = colliders[i];
				if (collider == null) continue;
				
				var sky = getSkyActor(collider);
				if (sky == null)
				{
					continue;
				}
				
				Explode(sky, false, false);
			}

			yield return new WaitForSeconds(Model.DamageInterval);

			_isShooting = false;
		}

		private void ReduceScale(float deltaTime)
		{
			// For example, ScaleLoss 0.5 removes 0.01 scale per 0.02 s fixed step.
			var scaleLoss = Scale <= 1f ? Model.ScaleLossWhenSmall : Model.ScaleLoss;
			Scale -= scaleLoss * deltaTime;
		}

		private void RotateToTarget(float deltaTime)
		{
			var direction = FollowTarget.position - transform.position;			// distance between vortexes

			var directionSqr = Vector3.SqrMagnitude(direction);
			var appliedRadiusSqr = Mathf.Pow(ScaledColliderRadius, 2f);
			// Once the centres are closer than the scaled collider radius, the rotation is left
			// unchanged.
			if (directionSqr < appliedRadiusSqr)	// if distance smaller than collider radius, don't rotate
			{
				return;
			}

			var targetRotation = Quaternion.LookRotation(direction, Vector3.up);	// determine the rotation to the target vortex
			// For example, AttractionStrength 5, a 0.02 s step and Scale 2 give t = 0.05 per step;
			// Lerp clamps any t above 1.
			var t = Model.AttractionStrength * deltaTime / Scale;					// how fast we will move into the target rotation
			transform.rotation = Quaternion.Lerp(transform.rotation, targetRotation, t);
		}

		#endregion

		/// <summary>
		/// Fixed-size collider array reused across queries; Clear nulls every slot so readers can
		/// treat the first null as the end of the results.
		/// </summary>
		private class ColliderBuffer
		{
			public readonly Collider[] Buffer;

			public ColliderBuffer(int size)
			{
				Buffer = new Collider[size];
			}
			
			public void Clear()
			{
				for (var i = 0; i < Buffer.Length; i++)
				{
					Buffer[i] = null;
				}
			}
		}
	}
}
