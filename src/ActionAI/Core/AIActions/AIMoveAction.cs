/*
 * Base for movement actions that tags each one as a Movement action and gives it a desired range
 * read from the planner blackboard during Setup; if the blackboard lacks the variable, Setup
 * creates it with a value of 1.
 */
using NodeCanvas.Framework;
using UnityEngine;

namespace ActionAI.Core.AIActions
{
    public struct AIMoveDecision
    {
        public Vector3 MoveDirection;
        public Vector3 FaceDirection;
        public float Speed;

        public AIMoveDecision(Vector3 moveDirection, float speed, Vector3 faceDirection = default(Vector3))
        {
            MoveDirection = moveDirection;
            Speed = speed;
            FaceDirection = faceDirection;
        }
    }

    public abstract class AIMoveAction : AIAction<AIMoveDecision>
    {
        protected AIMoveAction() {}

        public override AIActionType ActionType
        {
            get { return AIActionType.Movement; }
        }

        /// <summary>
        /// Stays 1 until Setup copies the blackboard value in.
        /// </summary>
        private float _desiredRange = 1f;

        protected float DesiredRange
        {
            get { return _desiredRange; }
            set { _desiredRange = value; }
        }

        public override void Setup(float baseWeight, Transform actor, IBlackboard blackboard, bool blendable = true)
        {
            base.Setup(baseWeight, actor, blackboard, blendable);
            // base.Setup must run first because it assigns Blackboard. The value is copied once,
            // so later blackboard edits are not seen until Setup runs again.
            var value = Blackboard.GetVariable<float>("Desired Range");
            if (value == null)
            {
                value = (Variable<float>)Blackboard.AddVariable("Desired Range", typeof(float));
                value.value = 1;
            }
            DesiredRange = value.value;
        }
    }
}
