namespace ActionAI.Sensors {
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using ActionAI.NCExtended;
	using Evdarel;
	using UnityEngine;

	/// <summary>
	/// Keeps a bounded, oldest-first history of the actors that shot this actor, and shares that
	/// list by reference through a blackboard variable. Shots arrive through Actor.OnBeingShot,
	/// while UpdateSensor prunes entries that were destroyed or have moved far apart vertically.
	/// Both paths raise OnHitHistoryUpdated with the newest remaining entry and a read-only view of
	/// the list.
	/// </summary>
	public class AttackedBySensor : AISensor {
		[SerializeField] [NCVariable(typeof(List<Transform>))] private string _memoryHitLast;
		[SerializeField]
		private int _memorySize = 20;

		public override bool Updateable => true;

		public ReadOnlyCollection<Transform> HitBy => _hitHistory.AsReadOnly();
		public Transform LastHitBy { get; private set; }

		/// <summary>
		/// Replaced in Init; until then HitBy views this empty list.
		/// </summary>
		private List<Transform> _hitHistory = new List<Transform>();

		public event EventHandler<EventArgs<Transform, ReadOnlyCollection<Transform>>> OnHitHistoryUpdated;

		public override void Init() {
			// From here on, the same instance is the blackboard value, so later updates appear
			// there without writing the variable again.
			_hitHistory = new List<Transform>(_memorySize);
			Memory.GetVariable<List<Transform>>(_memoryHitLast).value = _hitHistory;
			Actor.OnBeingShot += OnShot;
		}

		public override void UpdateSensor() {
            var removed = 0;
			// Walks backwards so that RemoveAt does not shift entries the loop has not yet
			// visited.
			for (var i = _hitHistory.Count - 1; i >= 0; i--) {
                var t = _hitHistory[i];
                
                var remove = false;
                // A destroyed attacker compares equal to null through Unity's overload.
                remove |= t == null;
                // Example: an attacker at y = 250 against this sensor at y = 120 differs by 130,
                // which is at least 100, so it is dropped.
                remove |= t != null && Mathf.Abs(t.position.y - transform.position.y) >= 100f;

				if (!remove) continue;
                _hitHistory.RemoveAt(i);
                removed++;
			}

			// Raised only when something was removed; the newest entry is null if the history is
			// now empty.
			if (OnHitHistoryUpdated != null && removed > 0) {
				OnHitHistoryUpdated(this, new EventArgs<Transform, ReadOnlyCollection<Transform>>(_hitHistory.LastOrDefault(), _hitHistory.AsReadOnly()));
			}
		}

		private void OnShot(object sender, EventArgs<ISkyActorView> e) {
			if (e.Value == null || e.Value.myTransform == null) {
				return;
			}
			
			// Skips shooters whose HelperSensor names this actor as its Requestor, so helpers this
			// actor called in are never recorded.
			var sensor = e.Value.myTransform.GetComponentInChildren<HelperSensor>();
            if (sensor != null && sensor.Requestor == Actor.myTransform) {
                return;
            }
            
			// Example: with a size of 20 and 20 entries, index 0 is removed and the count stays
			// 20. The same attacker may appear more than once.
			if (_hitHistory.Count >= _memorySize) {
				_hitHistory.RemoveAt(0);
			}
			_hitHistory.Add(e.Value.myTransform);
			LastHitBy = e.Value.myTransform;

			if (OnHitHistoryUpdated != null) {
				OnHitHistoryUpdated(this, new EventArgs<Transform, ReadOnlyCollection<Transform>>(e.Value.myTransform, _hitHistory.AsReadOnly()));
			}
		}
	}
}
