/*
 * Makes the actor dive a short delay after its normalised health first drops below _health (0.25
 * by default). The health handler unsubscribes itself and starts the update loop. The loop counts
 * _diveTime seconds in any game state, then calls GoDive, and stops once the actor has dived.
 */
using Actors.ActionAI;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Actors.ActionAI.Core.AIMisc
{
	public class DiveBelowHealth : MonoListener
	{
		private AISkyActor _actor;
		private float _requestTime;
		[SerializeField]
		private float _health = 0.25f;
		[SerializeField]
		private float _diveTime = 2f;

		[UsedImplicitly]
		private void Start()
		{
			_actor = GetComponentInParent<AISkyActor>();
			
			_actor.Model.healthSystem.OnHealthChangedNormalized += HealthChanged;
		}

		private void HealthChanged(object sender, EventArgs<float> e)
		{
			if (!_actor.Dived && e.Value < _health)
			{
				_requestTime = 0;
				
				_actor.Model.healthSystem.OnHealthChangedNormalized -= HealthChanged;
                
				RegisterUpdate();
			}
		}

		public override void OnUpdate()
		{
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
