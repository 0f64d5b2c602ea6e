/*
 * Generic movement task for any SmoothMove action. Each execution sets up the action, initialises
 * it with a target point plus a target radius and a zone radius from the blackboard, assigns it
 * and succeeds.
 */
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using ActionAI.Actions.Movement;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Movement
{
    [Category("☼ Evdarel/Movement")]
    public class ZoneMove<T> : NCActionAITask<T> where T : SmoothMove, new()
    {
        public BBParameter<Vector3> Target;
        public BBParameter<float> TargetRadius;
        public BBParameter<float> ZoneRadius;

        protected override void OnExecute()
        {
            base.OnExecute();
            var a = Action;
            a.Init(Target.value, TargetRadius.value, ZoneRadius.value);
            AssignAction();
            EndAction(true);
        }
    }
}
