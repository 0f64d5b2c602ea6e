/*
 * Pushes per-actor weapon tuning into the blackboard of the parent behaviour tree owner. Start
 * writes the weapon tree, desired range and spread angle variables and scales the weapon
 * controller's required accuracy. It caches the variables so the property setters and
 * ApplyAccuracyChange can update them later. Nothing is set up unless both a parent
 * AIWeaponController and a BehaviourTreeOwner exist.
 */
using ActionAI.Core.AIControllers;
using JetBrains.Annotations;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public class AIWeaponBT : MonoBehaviour
	{
		public const string WEAPON_TREE_VARIABLE = "Weapon Tree";
		public const string DESIRED_RANGE_VARIABLE = "Desired Range";
		public const string SPREAD_ANGLE_VARIABLE = "Spread Angle";
		
		[SerializeField]
		private BehaviourTree _behaviourTree;
		private Variable<float> _accuracyVariable;
		private Variable<float> _desiredRangeVariable;
		private Variable<BehaviourTree> _btVariable;
		private float _baseAccuracy;

		[SerializeField, Range(0.1f, 2f)]
		private float _desiredRange = 1f;
		[SerializeField, Range(0f, 2f)]
		private float _desiredAccuracy = 1f;

		/// <summary>
		/// The setter writes through to the cached blackboard variable, which Start creates only
		/// when a tree was assigned in the inspector.
		/// </summary>
		public BehaviourTree BeahviourTree
		{
			get => _behaviourTree;
			set
			{
				_behaviourTree = value;

				_btVariable.value = value;
			}
		}

		public float DesiredRange
		{
			get => _desiredRange;
			set
			{
				_desiredRange = value;
				_desiredRangeVariable.value = value;
			}
		}

		public float DesiredAccuracy
		{
			get => _desiredAccuracy;
			set
			{
				_desiredAccuracy = value;
				_accuracyVariable.value = value;
			}
		}

		[UsedImplicitly]
		private void Start()
		{
			var btOwner = GetComponentInParent<BehaviourTreeOwner>();
			var controller = GetComponentInParent<AIWeaponController>();

			if (controller != null && btOwner != null)
			{
				if (btOwner.blackboard == null)
					btOwner.blackboard = GetComponentInParent<Blackboard>();

				if (btOwner.blackboard == null)
					return;

				Variable variable;

				if (_behaviourTree != null)
				{
					variable = btOwner.blackboard.GetVariable(WEAPON_TREE_VARIABLE, typeof(BehaviourTree))
					?? btOwner.blackboard.AddVariable(WEAPON_TREE_VARIABLE, typeof(BehaviourTree));

					// The assigned tree replaces whatever the blackboard holds, such as the default
					// weapon tree the controller puts there.
					variable.value = _behaviourTree;

					_btVariable = variable as Variable<BehaviourTree>;
				}

				variable = btOwner.blackboard.GetVariable(DESIRED_RANGE_VARIABLE, typeof(float))
				           ?? btOwner.blackboard.AddVariable(DESIRED_RANGE_VARIABLE, typeof(float));

				variable.value = _desiredRange;
				_desiredRangeVariable = variable as Variable<float>;

				// Accuracy 1 leaves RequiredAccuracy as it is, 0.5 multiplies it by 1.5, and 2
				// sets it to 0.
				controller.RequiredAccuracy *= 2f - _desiredAccuracy;

				variable = btOwner.blackboard.GetVariable(SPREAD_ANGLE_VARIABLE, null);

				// An existing spread angle keeps its value; a new one defaults to (2 - accuracy) *
				// 10, for example 15 for accuracy 0.5.
				if (variable == null)
				{
					variable = btOwner.blackboard.AddVariable(SPREAD_ANGLE_VARIABLE, typeof(float));
					variable.value = (2f - _desiredAccuracy) * 10f;
				}

				_accuracyVariable = (Variable<float>)variable;
				_baseAccuracy = _accuracyVariable.value;
			}
		}

		public void ApplyAccuracyChange()
		{
			// Computed from the value cached in Start rather than the current one, so calls on
			// every frame do not compound: a base of 10 with accuracy 0.5 always gives 15.
			_accuracyVariable.value = _baseAccuracy * (2f - _desiredAccuracy);
		}
	}
}
