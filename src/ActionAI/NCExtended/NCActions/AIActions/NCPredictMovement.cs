/*
 * Fills the blackboard-bound Result with a point predicted from the agent's position and the
 * target's position and Rigidbody velocity, capped by MaxPrediction. It succeeds in one execution,
 * or fails without writing Result when the target or Result is absent.
 */
using ActionAI.Actions.AIHelpers;
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.AIActions
{
	[Name("Predict Movement")]
	[Category("☼ Evdarel/AIActions")]
	public class NCPredictMovement : ActionTask
	{
		[BlackboardOnly]
		public BBParameter<Vector3> Result;

		public BBParameter<Transform> Target;

		private Transform _transform;
		public float MaxPrediction = 4f;

		protected override string OnInit()
		{
			_transform = agent.transform;
			return base.OnInit();
		}

		protected override void OnExecute()
		{
			if (Target == null || Target.value == null || Result == null)
			{
				EndAction(false);
				return;
			}

			// The target must have a Rigidbody; the task fails without one.
			var rigidbody = Target.value.GetComponent<Rigidbody>();
			if (rigidbody == null)
			{
				EndAction(false);
				return;
			}
			// The prediction starts from the agent's own position, which OnInit cached as
			// _transform.
			Result.value = AIPrediction.PredictMove(_transform.position, Target.value.position, rigidbody.velocity, MaxPrediction);

			EndAction(true);
		}
	}
}
