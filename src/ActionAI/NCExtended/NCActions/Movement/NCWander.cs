/*
 * Picks wander points around a home position and steers toward them. While the agent is away from
 * its current point, each execution reissues an Align toward that point. Once the agent is within
 * ArrivedDistance on the flat, a new point is rolled Distance away from WanderAround. If geometry
 * in the pathfinding mask lies near the new point, the task fails instead.
 */
using System.Linq;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIEvaluators;
using ActionAI.Actions.Movement;
using Evdarel.DalraDor;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;
using Random = UnityEngine.Random;

namespace ActionAI.NCExtended.NCActions.Movement
{
    [Name("Wander Around")]
    [Category("☼ Evdarel/Movement")]
    public class NCWander : NCActionAITask<Align>
    {
        /// <summary>
        /// This field is shown in the inspector only while StartsAtHome is off; when StartsAtHome
        /// is on, OnInit overwrites it with the spawn position.
        /// </summary>
        [ShowIf("StartsAtHome", 0)]
        public BBParameter<Vector3> WanderAround;

        public BBParameter<float> Distance;
        public BBParameter<float> TargetAngle;
        public BBParameter<float> ZoneAngle;
        public BBParameter<float> ArrivedDistance;

        public bool StartsAtHome = true;

        private Vector3 _target;
        private float _arrivedDistanceSqr;

        protected override string OnInit()
        {
            var result = base.OnInit();

            // The target starts at the agent, so the first execution already counts as arrived and
            // rolls a real point, as long as ArrivedDistance is above zero.
            _target = Actor.position;
            _arrivedDistanceSqr = ArrivedDistance.value * ArrivedDistance.value;

            if (StartsAtHome)
            {
                WanderAround.value = _target;
            }

            return result;
        }

        protected override void OnExecute()
        {
            var reachDistance = Actor.position - _target;
            // Height is dropped, so arrival is judged on the horizontal plane only.
            reachDistance.y = 0;

            if (reachDistance.sqrMagnitude < _arrivedDistanceSqr)
            {
                _target = WanderAround.value +
                          Random.insideUnitCircle.To3DXZ().normalized * Distance.value;

                if (Physics.OverlapSphere(_target, 10f, GameModeSettings.Current.AIPathFindingRaycastMask,
                    QueryTriggerInteraction.Ignore).Any())
                {
                    // Resetting the target to the agent's own position makes the next execution
                    // count as arrived again. That execution then rerolls instead of heading for
                    // the blocked point.
                    _target = Actor.position;
                    EndAction(false);
                    return;
                }
            }

            base.OnExecute();
            Debug.DrawRay(_target, Vector3.up * 20f, Color.red, 2f);

            var dir = (_target - Actor.position).normalized;
            Action.Init(Quaternion.LookRotation(dir), TargetAngle.value, ZoneAngle.value);
            AssignAction();
            EndAction(true);
        }
    }
}
