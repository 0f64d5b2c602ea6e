/*
 * Turns one behaviour-tree tick into a configured strafing request. It reads the blackboard
 * values, loads them into the Strafe action and hands that action to the agent's assigner, and the
 * task itself finishes successfully at once.
 */
using System;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using ActionAI.Actions.Movement;
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Movement
{
    [Name("Strafe Around")]
    [Category("☼ Evdarel/Movement")]
    public class NCStrafeAround : NCActionAITask<Strafe>
    {
        public BBParameter<Transform> RotateTowards;

        public BBParameter<bool> StrafeRight;
        public BBParameter<float> TargetAngle = 10;
        public BBParameter<float> KeepDistance = 30;
        public BBParameter<float> DistanceThreshold = 15;
        public BBParameter<float> CorrectionStrength = 0.5f;
        public BBParameter<float> StrafeSpeed = 1f;

        protected override void OnExecute()
        {
            // With no transform to strafe around, the task fails before it touches the action.
            if (RotateTowards.value == null)
            {
                EndAction(false);
                return;
            }

            base.OnExecute();
            // base.OnExecute has already run Setup, so Init comes after it and receives the
            // target's position as it stands on this tick, not the transform itself.
            Action.Init(RotateTowards.value.position);
            Action.StrafeSpeed = StrafeSpeed.value;
            Action.DistanceThreshold = DistanceThreshold.value;
            Action.KeepDistance = KeepDistance.value;
            Action.StrafeRight = StrafeRight.value;
            Action.CorrectionStrength = CorrectionStrength.value;
            AssignAction();
            EndAction(true);
        }
    }
}
