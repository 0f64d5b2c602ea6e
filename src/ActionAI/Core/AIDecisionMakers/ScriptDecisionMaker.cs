/*
 * Runs a list of scripted decisions on each Decide. Start gathers every IScriptDecision under this
 * object, inactive ones included, and calls Init on each with the actor view and this maker.
 * Decisions can later add or remove themselves through Subscribe and Unsubscribe.
 */
using System;
using System.Linq;
using ActionAI.Core.AIMisc;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace ActionAI.Core.AIDecisionMakers
{
	public class ScriptDecisionMaker : MonoBehaviour, IAIDecisionMaker
	{
		private System.Collections.Generic.List<IScriptDecision> _scriptDecisions;
		/// <summary>
		/// Cached copy of the list's count, refreshed after every add or remove; Decide loops up to
		/// it.
		/// </summary>
		private int _decisionsCount;

		public event EventHandler<EventArgs<bool>> OnStateChanged;

		[UsedImplicitly]
		private void Start()
		{
			_scriptDecisions = GetComponentsInChildren<IScriptDecision>(true).ToList();
			_decisionsCount = _scriptDecisions.Count;
			var actor = GetComponent<ISkyActorView>();

			for (int i = 0; i < _decisionsCount; i++)
			{
				_scriptDecisions[i].Init(actor, this);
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

		public void Subscribe(IScriptDecision decision)
		{
			// A decision already in the list is not added twice, so it runs once per Decide.
			// Subscribe and Unsubscribe rely on Start having built the list.
			if (_scriptDecisions.Contains(decision))
				return;

			_scriptDecisions.Add(decision);
			_decisionsCount = _scriptDecisions.Count;
		}

		public void Unsubscribe(IScriptDecision decision)
		{
			_scriptDecisions.Remove(decision);
			_decisionsCount = _scriptDecisions.Count;
		}

		public void Decide(float deltaTime)
		{
			for (int i = 0; i < _decisionsCount; i++)
			{
				_scriptDecisions[i].Run(deltaTime);
			}
		}
	}
}
