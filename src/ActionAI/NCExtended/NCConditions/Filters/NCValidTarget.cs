/*
 * Keeps Target only while it is on the agent's current layer and strictly closer than LookRange.
 * In every other case Target is cleared and the check fails.
 */
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions.Filters
{
    [Name("Valid Target")]
    [Category("☼ Evdarel/Find")]
    public class NCValidTarget : ConditionTask
    {
        [BlackboardOnly] public BBParameter<Transform> Target;

        public BBParameter<float> LookRange = 200;

        ISkyActorView _actor;
        float _lookRangeSqr;

        protected override string OnInit()
        {
            _actor = agent.GetComponentInParent<ISkyActorView>();
            // LookRange is squared once, at init, so 200 becomes 40000 and later blackboard
            // changes are never seen.
            _lookRangeSqr = LookRange.value * LookRange.value;
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            // The target must carry an ISkyActorView.
            if (Target.value != null && Target.value.GetComponent<ISkyActorView>().CurrentLayer ==
                _actor.CurrentLayer)
            {
                var distanceSqr = (Target.value.position - _actor.myTransform.position).sqrMagnitude;
                if (distanceSqr < _lookRangeSqr) return true;
            }

            Target.value = null;
            return false;
        }
    }
}
