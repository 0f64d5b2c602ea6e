/*
 * Reports whether the agent is inside a radius around Target. Entering and leaving use separate
 * thresholds, so the answer does not flicker near a single edge.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCConditions
{
    [Name("Distance Histeresis")]
    [Category("☼ Evdarel/Conditions")]
    public class NCDistanceHisteresis : ConditionTask
    {
        public BBParameter<Vector3> Target;
        public BBParameter<float> DistanceToGetOut;
        public BBParameter<float> DistanceToGetIn;

        private Transform _actor;
        private bool _inside;

        protected override string OnInit()
        {
            _actor = agent.transform;
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            var distance = Vector3.Distance(_actor.position, Target.value);

            if (_inside)
            {
                // With a DistanceToGetIn of 10 and a DistanceToGetOut of 15, entry needs a
                // distance under 10. Once inside, the check stays true up to exactly 15.
                _inside = distance <= DistanceToGetOut.value;
                return _inside;
            }

            _inside = distance < DistanceToGetIn.value;
            return _inside;
        }
    }
}
