namespace ActionAI.Sensors {
	using System;
	using ActionAI.NCExtended;
	using Actors.ActionAI;
	using Assets.Scripts.Actors.ActionAI.Core.AIMisc;
	using NodeCanvas.Framework;
	using JetBrains.Annotations;
	using UnityEngine;

	/// <summary>
	/// Links a helper AI to the actor that called it (the Requestor) and to a first-priority
	/// target. Both are stored as blackboard Transform variables and resolved in Awake. Setting the
	/// Requestor registers this helper with the requestor's SkyActorSensor and HostileAfterAttack,
	/// and a dive by the requestor clears the link. AttackedBySensor and HitByActorSensor read
	/// Requestor to ignore hits from their own helpers.
	/// </summary>
	public class HelperSensor : AISensor {
        [SerializeField]
        [NCVariable(typeof(Transform))]
		private string _firstPriority = string.Empty;

		[SerializeField]
		[NCVariable(typeof(Transform))]
		private string _requestor = string.Empty;
        
		public override bool Updateable => true;

		public Transform FirstPriority {
			get => _firstPriorityVariable.value;
			// Each assignment also appends the value, including null or a repeat, to the
			// always-visible enemies of the SkyActorSensor on this GameObject.
			set {
				_firstPriorityVariable.value = value;
				if (_actorSensor != null) {
					_actorSensor.AddAlwaysVisibleEnemy(value);
				}
			}
		}

		public Transform Requestor {
			get => _requestorVariable.value;
			set {
				_requestorVariable.value = value;
				// A null value only clears the variable; any existing dive subscription is kept.
				if (value == null) {
					return;
				}

				// Unsubscribes from the previous requestor first, so only one OnActorDive handler
				// is attached.
				if (_requestorActor != null) {
					_requestorActor.OnActorDive -= DeleteRequestor;
				}

				// Requestors without an AISkyActor are stored in the variable but are not
				// registered anywhere else.
				_requestorActor = value.GetComponent<AISkyActor>();
				if (_requestorActor != null) {
					_requestorActor.OnActorDive += DeleteRequestor;

					var sensor = _requestorActor.GetComponentInChildren<SkyActorSensor>();
					if (sensor != null) {
						// Makes the requestor's sensor count this helper as a friend in every
						// update, whatever the range.
						sensor.AddAlwaysVisibleFriends(transform);
					}

					var hostile = _requestorActor.GetComponentInChildren<HostileAfterAttack>();
					if (hostile != null) {
						hostile.AddHelper(transform);
					}
				}
			}
		}
		
		private SkyActorSensor _actorSensor;
		private AISkyActor _requestorActor;
		private Variable<Transform> _firstPriorityVariable;
		private Variable<Transform> _requestorVariable;
		
		/// <summary>
		/// Runs when the requestor dives: it clears the blackboard link and detaches itself, which
		/// leaves _requestorActor null for the next assignment.
		/// </summary>
		private void DeleteRequestor(object sender, EventArgs e) {
			_requestorVariable.value = null;
			_requestorActor.OnActorDive -= DeleteRequestor;
			_requestorActor = null;
		}

		[UsedImplicitly]
		protected override void Awake() {
			// Must run first, because it sets Memory, which the variable lookups below depend on.
			base.Awake();
			_actorSensor = GetComponent<SkyActorSensor>();
			_firstPriorityVariable = Memory.GetVariable<Transform>(_firstPriority);
			_requestorVariable = Memory.GetVariable<Transform>(_requestor);
		}
	}
}
