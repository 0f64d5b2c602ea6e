namespace ActionAI.Sensors {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using ActionAI.NCExtended;
    using Evdarel;
    using UnityEngine;

    /// <summary>
    /// Keeps a bounded, oldest-first history of the actors whose colliders hit this actor, and
    /// shares that list by reference through a blackboard variable. It works like AttackedBySensor,
    /// but is fed by Actor.OnBeingHit collisions, and its default capacity is 5.
    /// </summary>
    public class HitByActorSensor : AISensor {
		[SerializeField] [NCVariable(typeof(List<Transform>))] private string _memoryBumpLast;
        [SerializeField] private int _memorySize = 5;
        
        /// <summary>
        /// A readonly instance that is bound to the blackboard in Init and only changed in place
        /// afterwards.
        /// </summary>
        private readonly List<Transform> _hitBy = new List<Transform>();
		public override bool Updateable => true;
		public ReadOnlyCollection<Transform> HitBy => _hitBy.AsReadOnly();
		public Transform LastHitBy { get; private set; }

		public event EventHandler<EventArgs<Transform, ReadOnlyCollection<Transform>>> OnBumpHistoryUpdated;

        public override void Init() {
            Actor.OnBeingHit += BeingHit;
            Memory.GetVariable<List<Transform>>(_memoryBumpLast).value = _hitBy;
        }

        public override void UpdateSensor() {
            var removed = 0;
            // Iterates backwards so removals do not skip entries. It drops destroyed transforms
            // and those 100 or more units apart vertically, for example y = 0 against y = 100.
            for (var i = _hitBy.Count - 1; i >= 0; i--) {
                var t = _hitBy[i];
                
                var remove = false;
                remove |= t == null;
                remove |= t != null && Mathf.Abs(t.position.y - transform.position.y) >= 100f;

				if (!remove) continue;
				_hitBy.RemoveAt(i);
				removed++;
            }

			// Raised only after a removal; the first argument is the newest remaining entry, or
			// null when the list is empty.
			if (OnBumpHistoryUpdated != null && removed > 0) {
				OnBumpHistoryUpdated(this, new EventArgs<Transform, ReadOnlyCollection<Transform>>(_hitBy.LastOrDefault(), _hitBy.AsReadOnly()));
			}
        }

        private void BeingHit(object sender, EventArgs<Collision> e) {
			// Searches from the collided transform upward, so hitting a child collider of an actor
			// still resolves to that actor. Collisions with non-actors are ignored.
			var obj = e.Value.transform.GetComponentInParent<ISkyActorView>();
			if (obj == null) {
				return;
			}
			
			// Hits from helpers that this actor requested are not recorded.
			var sensor = obj.myTransform.GetComponentInChildren<HelperSensor>();
			if (sensor != null && sensor.Requestor == Actor.myTransform) {
				return;
			}

			// Example: with a size of 5 and 5 entries, the oldest is removed before the new one is
			// added. Repeated hits from one actor add repeated entries.
			if (_hitBy.Count >= _memorySize) {
				_hitBy.RemoveAt(0);
			}
			_hitBy.Add(obj.myTransform);
			LastHitBy = obj.myTransform;

			if (OnBumpHistoryUpdated != null) {
				OnBumpHistoryUpdated(this, new EventArgs<Transform, ReadOnlyCollection<Transform>>(obj.myTransform, _hitBy.AsReadOnly()));
			}
		}
    }
}
