/*
 * Aims and fires an AI unit's weapon on each AI update. Start reads tuning values and the friends
 * list from the parent Blackboard and finds the child weapon. UpdateAI then evaluates a fire
 * decision, turns the weapon toward its direction within a limited arc, and pulls the trigger only
 * when aim is within the required accuracy and no nearby friend is in the line of fire. Charge
 * guns are handled so that a charge still building is not cut off.
 */
using System.Collections.Generic;
using ActionAI.NCExtended;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using Evdarel;
using ActionAI.Core.AIMisc;
using ActionAI.Core.AIActions;
using UnityEngine;

namespace ActionAI.Core.AIControllers
{
	public class AIWeaponController : BaseAIController, IActivable
	{
		private bool _isChargedWeapon;

		#region Properties

		public IWeaponView Weapon { get; private set; }

		public float RequiredAccuracy
		{
			get { return _requiredAccuracy; }
			set
			{
				_requiredAccuracy = value;
				_halfRequiredAccuracy = value/2;
			}
		}

		#endregion

		[Header("Weapon Rotation")]
		[SerializeField, Range(0, 360)]
		private float
			_weaponRotationSpectrum = 360f,
			_requiredAccuracy = 30,
			_friendlyFireAngle = 10;

		[SerializeField]
		private float
		    _friendlyFireDistance = 50,
			_rotateAngularSpeed = 20;

		[SerializeField]
		[NCVariable(typeof (List<Transform>))]
		private string _friends = string.Empty;

		//CACHED
		private Blackboard _blackboard;
		private AIFireDecision _fire;

		private bool _freezeRotation;

		private List<Transform> _friendsList;
		private Vector3 _startForward;
		private Transform _transform;

		private Transform _parent;
		private float _friendlyFireDistanceSqr;

		//local
		private float _halfWeaponRotationSpectrum, _halfRequiredAccuracy, _halfFriendlyFireAngle;

		/// <summary>
		/// This writes only the full values; the halves and squared distance are derived in Start,
		/// so it must run before Start for them to take effect.
		/// </summary>
		public void SetUpConfig(float wpnRotationSpectrum, float reqAccuracy, float friendlyAngle, float friendlyDistance, float rotAngularSpeed)
		{
			_weaponRotationSpectrum = wpnRotationSpectrum;
			_requiredAccuracy = reqAccuracy;
			_friendlyFireAngle = friendlyAngle;
		    _friendlyFireDistance = friendlyDistance;
			_rotateAngularSpeed = rotAngularSpeed;
		}

		protected override void Start()
		{
			base.Start();

			_weaponRotationSpectrum = Mathf.Clamp(_weaponRotationSpectrum, 0, 360);
			_blackboard = GetComponentInParent<Blackboard>();
			_friendsList = _blackboard.GetValue<List<Transform>>(_friends);
			_transform = transform;
			_parent = _transform.parent;
			_friendlyFireDistanceSqr = _friendlyFireDistance*_friendlyFireDistance;

			// Stored in radians because Vector3.RotateTowards takes its maximum angle in radians.
			// The default of 360 gives pi, which lets the weapon point anywhere.
			_halfWeaponRotationSpectrum = _weaponRotationSpectrum/2*Mathf.Deg2Rad;
			_halfRequiredAccuracy = _requiredAccuracy/2;
			_halfFriendlyFireAngle = _friendlyFireAngle/2;
			// This is the rest forward relative to the parent. UpdateAI rotates it by the parent's
			// current rotation to get the centre of the aiming arc in world space.
			_startForward = _transform.localRotation*Vector3.forward;

			//primary Weapon
			var potentialWeapon = GetComponentInChildren<IWeaponView>();
			if (potentialWeapon != null)
			{
				Weapon = potentialWeapon;
				Weapon.Setup(WeaponModel.WeaponSlot.PRIMARY, Weapon.Transform);
				_isChargedWeapon = Weapon is ChargeGunView;
			}

			// Ensures a Weapon Tree variable exists, and fills it with the default tree from
			// AISettings when it is empty.
			Variable behaviourTree = _blackboard.GetVariable("Weapon Tree", typeof (BehaviourTree)) ??
			                         _blackboard.AddVariable("Weapon Tree", typeof(BehaviourTree));
			if (behaviourTree.value == null)
				behaviourTree.value = Actors.ActionAI.Core.AISettings.Instance.DefaultWeaponTree;

			//Use components to identify different UAV controller needs
			var bt = GetComponentInChildren<AIWeaponBT>();
			// Unity's null check also catches destroyed components.
			if (bt == null)
			{
				// When there is no weapon behaviour tree component, fixed spread angle and desired
				// range values are written to the blackboard.
				Variable spreadAngle = _blackboard.GetVariable<float>("Spread Angle") ?? _blackboard.AddVariable("Spread Angle", typeof(float));
				spreadAngle.value = 30f;
				Variable desiredRange = _blackboard.GetVariable<float>("Desired Range") ?? _blackboard.AddVariable("Desired Range", typeof(float));
				desiredRange.value = 1f;
			}
		}

		public void SetupDetachableWeapon()
		{
			Weapon = GetComponentInChildren<IWeaponView>();
			if (Weapon == null)
				return;
			Weapon.Setup(WeaponModel.WeaponSlot.PRIMARY, Weapon.Transform);
			var detachable = GetComponentInChildren<Detachable>();
			if (detachable != null)
				detachable.OnDetach += TurnOffWeapon;
			_isChargedWeapon = Weapon is ChargeGunView;
		}

		void TurnOffWeapon(object sender, EventArgs<Detachable> e)
		{
			// Unsubscribes first, then hides the object and removes this component.
			e.Value.OnDetach -= TurnOffWeapon;
			gameObject.SetActive(false);
			Destroy(this);
		}

		public override void UpdateAI(float deltaTime)
		{
			if (Weapon == null)
				return;

			// Each update starts by releasing the trigger, so firing continues only while the
			// checks below keep passing. A charge gun's trigger is released only when the charge
			// is complete and the model cannot hold it, or when charging is locked. needsReload
			// marks a charge still building, and the later checks then leave the trigger alone.
			bool needsReload = false;
			if (!_isChargedWeapon)
			{
				Weapon.ShootTrigger(false);
			}
			else
			{
				var chargeGun = (ChargeGunView) Weapon;
				needsReload = chargeGun.IsCharging && !chargeGun.IsCharged;
				if (chargeGun.IsCharged && !chargeGun.Model.holdsCharge || chargeGun.LockedCharging)
				{
					Weapon.ShootTrigger(false);
				}
			}

			object evaluated = Evaluator.Evaluate();
			if (evaluated == null)
			{
				return;
			}

			_fire = (AIFireDecision) evaluated;
			if (!_freezeRotation)
			{
				// Lerp clamps its factor to 1, so with a speed of 20 any frame longer than 0.05 s
				// snaps straight to the clamped direction.
				Vector3 newDir = Vector3.RotateTowards(_parent.rotation*_startForward, _fire.Direction,
					_halfWeaponRotationSpectrum, 1);
				Quaternion currentOrientation = Weapon.Transform.rotation;
				currentOrientation = Quaternion.Lerp(currentOrientation, Quaternion.LookRotation(newDir),
					_rotateAngularSpeed*Time.deltaTime);
				Weapon.Rotate(currentOrientation);
			}

			if (_fire.Fire)
			{
				Vector3 forwardDir = Weapon.Transform.forward;
				// The default accuracy of 30 means the weapon must point within 15 degrees of the
				// fire direction.
				if (Vector3.Angle(forwardDir, _fire.Direction) > _halfRequiredAccuracy && !needsReload)
				{
					Weapon.ShootTrigger(false);
					return;
				}

				if (_friendsList != null)
				{
					int numFriends = _friendsList.Count;
					// Iterating backwards lets destroyed friends be removed without skipping
					// entries.
					for (int i = numFriends - 1; i >= 0; i--)
					{
						if (_friendsList[i] == null)
						{
							_friendsList.RemoveAt(i);
							continue;
						}
						Vector3 vector = _friendsList[i].position - _transform.position;
						float sqrMag = vector.sqrMagnitude;
						if (sqrMag > _friendlyFireDistanceSqr)
							continue; //Friend too far away shoot

						Vector3 dir = vector.normalized;
						float angle = Vector3.Angle(forwardDir, dir);
						if (angle >= 90)
							continue; //Friend behind. Shoot

						// The angle is scaled by squared distance over squared range, so nearer
						// friends block a wider cone. At 25 of 50 units the factor is 0.25, so an
						// 8 degree offset scores 2, which is under the default half-angle of 5,
						// and the shot is held.
						float sqrAngle = (angle*sqrMag)/_friendlyFireDistanceSqr;
						if (sqrAngle < _halfFriendlyFireAngle && !needsReload)
						{
							Weapon.ShootTrigger(false);
							return;
						}
					}
				}
				Weapon.ShootTrigger(true);
			}
			else
			{
				Weapon.ShootTrigger(false);
			}
		}

		public void FreezeWeaponRotation(bool freeze)
		{
			_freezeRotation = freeze;
			Weapon.RotationFrozen = freeze;
		}

		public void Activate()
		{
			if (Weapon != null)
			{
				enabled = true;
				Weapon.CanShoot = true;
			}
		}

		public void Deactivate()
		{
			if (Weapon != null)
			{
				Weapon.CanShoot = false;
			}
		}
	}
}
