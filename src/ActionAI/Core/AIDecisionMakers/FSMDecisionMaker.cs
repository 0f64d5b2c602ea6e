/*
 * Wraps a NodeCanvas state machine as a decision maker. Awake finds the FSM owner and gives it the
 * parent blackboard when it has none. The enable hooks report on and off through OnStateChanged,
 * and each Decide call asks the owner to start its behaviour.
 */
using System;
using JetBrains.Annotations;
using NodeCanvas.StateMachines;
using UnityEngine;
using UnityEngine.Profiling;

namespace ActionAI.Core.AIDecisionMakers
{
	[RequireComponent(typeof(FSMOwner))]
	public class FSMDecisionMaker : MonoBehaviour, IAIDecisionMaker
	{
		private FSMOwner _fsmOwner;

		public event EventHandler<EventArgs<bool>> OnStateChanged;

		[UsedImplicitly]
		private void Awake()
		{
			_fsmOwner = GetComponentInChildren<FSMOwner>();

			if (_fsmOwner.blackboard == null)
				_fsmOwner.blackboard = GetComponentInParent<NodeCanvas.Framework.Blackboard>();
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
			_fsmOwner.StartBehaviour();
		}
	}
}
