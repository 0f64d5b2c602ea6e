/*
 * Routes actions to evaluators. At Start it groups every evaluator found in its children by the
 * action type it handles. AssignAction then gives an action to its named evaluator and to every
 * grouped evaluator of the action's type. Calls made before Start reach only the named evaluator,
 * because the groups are still empty.
 */
using System.Collections.Generic;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIEvaluators;
using JetBrains.Annotations;
using UnityEngine;

namespace ActionAI.Core.AIAssigners
{
    public class BaseAIActionAssigner : MonoBehaviour, IAIActionAssigner
    {
        private Dictionary<AIActionType, List<IAIActionEvaluator>> _evaluators =
            new Dictionary<AIActionType, List<IAIActionEvaluator>>();

        protected Dictionary<AIActionType, List<IAIActionEvaluator>> Evaluators { get { return _evaluators; } }

        [UsedImplicitly]
        protected virtual void Start()
        {
            // Evaluators that share a type are appended to one list in the order
            // GetComponentsInChildren returns them.
            IAIActionEvaluator[] evaluators = GetComponentsInChildren<IAIActionEvaluator>();
            for (int i = 0; i < evaluators.Length; i++)
            {
                if (_evaluators.ContainsKey(evaluators[i].AIActionType))
                {
                    _evaluators[evaluators[i].AIActionType].Add(evaluators[i]);
                }
                else
                {
                    _evaluators.Add(evaluators[i].AIActionType, new List<IAIActionEvaluator> { evaluators[i] });
                }
            }
        }

        public virtual void AssignAction(ActionToAssign action)
        {
            if (action.Evaluator != null)
            {
                action.Evaluator.AddAction(action.Action);
            }

            if (action.Type != AIActionType.None)
            {
                // An unknown type ends the call here, after the named evaluator has already
                // received the action.
                if (!_evaluators.ContainsKey(action.Type)) return;

                var availableEvaluators = _evaluators[action.Type];

                if (availableEvaluators != null && availableEvaluators.Count > 0)
                {
                    var evLength = availableEvaluators.Count;

                    for (int i = 0; i < evLength; i++)
                    {
                        // Skips the named evaluator so it doesn't receive the same action twice
                        // when it is also grouped under this type.
                        if (availableEvaluators[i] == action.Evaluator)
                            continue;

                        availableEvaluators[i].AddAction(action.Action);
                    }
                }
            }
        }
    }
}
