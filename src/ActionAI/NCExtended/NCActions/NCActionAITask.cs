/*
 * Shared base for tasks that drive the agent through IAIAction objects. OnInit resolves the agent
 * transform, the assigner and the evaluator, and creates one TAction that every later execution
 * reuses. OnExecute runs Setup with the weight, actor, blackboard and blend flag from Data.
 * Subclasses then call Init on Action and finish with AssignAction, which wraps the action with
 * the chosen evaluator and passes it to the assigner.
 */
using System;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIActions;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using Evdarel.DalraDor;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions
{
    public struct NCActionAIData
    {
        public float Weight;
        public bool Blendable;
        public AIActionType EvaluateOnAll;
        public AIActionEvaluator EvaluateOn;

        public NCActionAIData(float weight = 1, bool blendable = true, AIActionType evaluateOnAll = AIActionType.None,
            AIActionEvaluator evaluateOn = null)
        {
            Weight = weight;
            Blendable = blendable;
            EvaluateOnAll = evaluateOnAll;
            EvaluateOn = evaluateOn;
        }
    }

    public abstract class NCActionAITask<TAction> : ActionTask where TAction : IAIAction, new()
    {
        protected Transform Actor { get; set; }
        protected IAIActionAssigner ActionAssigner { get; private set; }
        protected IAIActionEvaluator CurrentEvaluator { get; private set; }
        protected TAction Action { get; set; }
        public NCActionAIData Data = new(1, true, AIActionType.None);

        protected override string OnInit()
        {
            Actor = agent.GetComponentInParent<AIAgent>().transform;
            ActionAssigner = agent.GetComponentInParent<IAIActionAssigner>();
            // The evaluator is looked up on the agent object itself, while the agent and the
            // assigner may sit on a parent.
            CurrentEvaluator = agent.GetComponent<IAIActionEvaluator>();
            Action = new TAction();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            Action.Setup(Data.Weight, Actor, blackboard, Data.Blendable);
        }

        protected void AssignAction()
        {
            var evaluator = CurrentEvaluator;

            // Either override replaces the default evaluator with Data.EvaluateOn. This happens
            // even when only EvaluateOnAll is set and EvaluateOn is null, in which case null is
            // passed along with the type.
            if (Data.EvaluateOnAll != 0 || Data.EvaluateOn != null)
            {
                evaluator = Data.EvaluateOn;
            }

            var actions = new ActionToAssign(Action, evaluator, Data.EvaluateOnAll);
            ActionAssigner.AssignAction(actions);
        }
    }
}
