/*
 * Watches the parent AISkyActor's normalized health. When health drops below _health and the game
 * mode allows help requests, it asks the HelpStation to send one of the configured helpers against
 * the last attacker. The attacker comes from the shoot sensor first, then the bump sensor. After
 * _helpTimes requests it stops listening.
 */
using System;
using System.Collections.ObjectModel;
using ActionAI.Sensors;
using Evdarel;
using Evdarel.DalraDor;
using CydaNix.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace Actors.ActionAI.Core.AIMisc
{
	public class HelpRequesterHealth : MonoBehaviour
	{
		[SerializeField] private Transform[] _helpers;
		[SerializeField] private float _health = 0.5f;
		[SerializeField] private int _helpTimes = 1;


		public bool CanRequestHelp => GameModeSettings.Current.AllowHelpRequests;

		/// <summary>
		/// A new read-only wrapper around _helpers is created on each access.
		/// </summary>
		public ReadOnlyCollection<Transform> Helpers => new ReadOnlyCollection<Transform>(_helpers);

		private AttackedBySensor _shootSensor;
		private HitByActorSensor _hitSensor;

		private AISkyActor _actor;

		private int _helpedTimes;
		
		[UsedImplicitly]
		private void Start()
		{
			_actor = GetComponentInParent<AISkyActor>();
			_shootSensor = GetComponentInChildren<AttackedBySensor>();
			_hitSensor = GetComponentInChildren<HitByActorSensor>();
			_actor.Model.healthSystem.OnHealthChangedNormalized += HealthChanged;
		}

		[UsedImplicitly]
		private void OnDestroy()
		{
			if (_actor != null)
				_actor.Model.healthSystem.OnHealthChangedNormalized -= HealthChanged;
		}

		private void HealthChanged(object sender, EventArgs<float> e)
		{
			if (transform != null && e.Value < _health)
				RequestHelp();
		}

		private void RequestHelp()
		{
			if (!CanRequestHelp)
				return;

			var lastShotBy = _shootSensor.LastHitBy ?? _hitSensor.LastHitBy;
			// With no known attacker no request is made, and _helpedTimes is not advanced.
			if (lastShotBy == null)
				return;
			
			// Chooses a helper at a random index below _helpers.Length.
			GameView.Instance.HelpStation.RequestHelp(Helpers[RealRandom.Next(0, _helpers.Length)], _actor, lastShotBy.GetComponent<ISkyActorView>());

			_helpedTimes++;
			// Unsubscribing ends all further requests, even if health keeps falling.
			if (_helpedTimes >= _helpTimes)
				_actor.Model.healthSystem.OnHealthChangedNormalized -= HealthChanged;
		}
	}
}
