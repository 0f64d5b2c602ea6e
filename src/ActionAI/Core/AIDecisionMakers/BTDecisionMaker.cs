/*
 * Drives a NodeCanvas behaviour tree by hand. Awake starts the tree and pauses it at once, so it
 * only advances when Decide calls Tick. If a weapon controller sits on the same object, Decide
 * first resets the weapon tree's spread angle through AIWeaponBT.
 */
using System;
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIMisc;
using JetBrains.Annotations;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.Profiling;

namespace ActionAI.Core.AIDecisionMakers
{
	[RequireComponent(typeof(BehaviourTreeOwner))]
	public class BTDecisionMaker : MonoBehaviour, IAIDecisionMaker
	{
		private BehaviourTreeOwner _behaviourTree;
		private AIWeaponBT _weaponBT;

		public event EventHandler<EventArgs<bool>> OnStateChanged;

		[UsedImplicitly]
		private void Awake()
		{
			_behaviourTree = GetComponentInChildren<BehaviourTreeOwner>();
			var blackBoard = GetComponentInParent<Blackboard>();

			_behaviourTree.repeat = true;

			// Only a missing blackboard is filled in; one already assigned on the owner is kept.
			if (_behaviourTree.blackboard == null)
				_behaviourTree.blackboard = blackBoard;

			_behaviourTree.StartBehaviour();
			_behaviourTree.PauseBehaviour();
		}

		[UsedImplicitly]
		private void Start()
		{
			// _weaponBT stays null without an AIWeaponController, and then Decide skips the
			// accuracy step.
			if (GetComponent<AIWeaponController>() != null)
			{
				_weaponBT = GetComponentInChildren<AIWeaponBT>();
			}
		}

		[UsedImplicitly]
		private void OnDisable()
		{
			OnStateChanged?.Invoke(this, new EventArgs<bool>(false));
		}

		[UsedImplicitly]
		private void OnEnable()
		{
			OnStateChanged?.Invoke(this, new EventArgs<bool>(true));
		}

		public void Decide(float deltaTime)
		{
			if (_weaponBT != null)
			{
				_weaponBT.ApplyAccuracyChange();
			}

			_behaviourTree.Tick();
		}
	}
}
