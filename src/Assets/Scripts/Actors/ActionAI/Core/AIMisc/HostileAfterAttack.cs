/*
 * Sets the parent actor's IsHostile from the hit and bump counts its sensors report, and
 * optionally on a detach. Hostility turns on once either count reaches its threshold, and turns
 * off only when both are below. An attacker that is answering this actor's own help request is
 * ignored. Attackers not registered through AddHelper are added to the sensor as always-visible
 * enemies.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ActionAI.Sensors;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Assets.Scripts.Actors.ActionAI.Core.AIMisc
{
	public class HostileAfterAttack : MonoBehaviour
	{
		[SerializeField] private int _hostileAfterHits = 1;
		[SerializeField] private int _hostileAfterBumps = 3;

		[SerializeField] private bool _hostileOnDetach = true;

		/// <summary>
		/// Transforms listed here are never added as always-visible enemies, though they can still
		/// make the actor hostile.
		/// </summary>
		private readonly HashSet<Transform> _helpers = new HashSet<Transform>();

		private global::Actors.ActionAI.AISkyActor _actor;
		private SkyActorSensor _sensor;

		private int _bumps;
		private int _hits;


		[UsedImplicitly]
		private void Start()
		{
			_actor = GetComponentInParent<global::Actors.ActionAI.AISkyActor>();
			_sensor = GetComponentInChildren<SkyActorSensor>();

			var attackedBySensor = GetComponentInChildren<AttackedBySensor>();
			if (attackedBySensor != null)
				attackedBySensor.OnHitHistoryUpdated += HistoryUpdated;

			var bumpSensor = GetComponentInChildren<HitByActorSensor>();
			if (bumpSensor != null)
				bumpSensor.OnBumpHistoryUpdated += BumpUpdated;

			if (_hostileOnDetach)
			{
				var manager = GetComponentInParent<DetachableManagerComponent>();
				// With _hostileOnDetach set, a DetachableManagerComponent must exist in the
				// parents.
				manager.OnDetach += OnDetach;
			}
		}

		private void OnDetach(object sender, EventArgs<Detachable> e)
		{
			_actor.IsHostile = true;
			// The enemy is the owner of the harpoon holding the detached part; with no harpoon,
			// the actor only turns hostile.
			var enemy = e.Value.CurrentHarpoon != null ? e.Value.CurrentHarpoon.owner.myTransform : null;
			if (e.Value.CurrentHarpoon != null && _sensor != null && !_helpers.Contains(enemy))
				_sensor.AddAlwaysVisibleEnemy(enemy);
		}

		private void BumpUpdated(object sender, EventArgs<Transform, ReadOnlyCollection<Transform>> e)
		{
			// The count comes from the whole history the sensor reports, not from adding one per
			// event.
			_bumps = e.Value2.Count;
			
			if (_bumps < _hostileAfterBumps)
			{
				// Hostility is cleared only if the hit count is also below its threshold.
				if (_hits < _hostileAfterHits)
					_actor.IsHostile = false;

				return;
			}

			var helper = e.Value.GetComponentInChildren<HelperSensor>();
			// A helper that came on this actor's request leaves IsHostile unchanged.
			if (helper != null && helper.Requestor == _actor.transform)
				return;

			_actor.IsHostile = true;
			if (_sensor != null && !_helpers.Contains(e.Value))
				_sensor.AddAlwaysVisibleEnemy(e.Value);
		}

		private void HistoryUpdated(object sender, EventArgs<Transform, ReadOnlyCollection<Transform>> e)
		{
			// Mirrors BumpUpdated, with the roles of hits and bumps swapped.
			_hits = e.Value2.Count;

			if (_hits < _hostileAfterHits)
			{
				if (_bumps < _hostileAfterBumps)
					_actor.IsHostile = false;

				return;
			}

			var helper = e.Value.GetComponentInChildren<HelperSensor>();
			if (helper != null && helper.Requestor == _actor.transform)
				return;
				
			_actor.IsHostile = true;

			if (_sensor != null && !_helpers.Contains(e.Value))
				_sensor.AddAlwaysVisibleEnemy(e.Value);
		}

		public void AddHelper(Transform helper)
		{
			_helpers.Add(helper);
		}
	}
}
