/*
 * Makes the actor dive after it has spent _diveTime seconds (30 by default) in the LEVEL state.
 * Time in other states is not counted, and the update stops once the actor has dived.
 */
using Actors.ActionAI;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Actors.ActionAI.Core.AIMisc
{
	public class DiveAfterTime : MonoListener
	{
		private AISkyActor _actor;
		private float _requestTime;
		[SerializeField]
		private float _diveTime = 30;

		[UsedImplicitly]
		private void Start()
		{
			_actor = GetComponent<AISkyActor>();
			_requestTime = 0;

			RegisterUpdate();
		}

		public override void OnUpdate()
		{
			if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
				return;

			if (_actor.Dived)
			{
				UnregisterUpdate();
				return;
			}
			
			_requestTime += Time.deltaTime;

			if (_requestTime >= _diveTime)
			{
				_actor.GoDive(_actor.Model.DiveTransitionDuration, _actor.Model.DeleteAfterDive);
			}
		}
	}
}
