namespace ActionAI.Sensors {
	using System.Collections.Generic;
	using ActionAI.NCExtended;
	using Actors.AI;
	using Evdarel;
	using JetBrains.Annotations;
	using UnityEngine;

	/// <summary>
	/// Splits nearby planes into visible enemies and friends using the fraction matrix, and
	/// publishes both lists by reference to the blackboard. Every update clears the lists and
	/// rebuilds them from the persistent entries plus a fresh range query around the actor.
	/// HelperSensor fills the persistent lists so that linked allies and targets stay visible at
	/// any distance.
	/// </summary>
	public class SkyActorSensor : AISensor {
		[SerializeField] private float _radius = 100f;
		/// <summary>
		/// Scales the radius only in the zeppelin co-op player style; for example, 100 × 1.5 gives
		/// a search radius of 150.
		/// </summary>
		[SerializeField] private float _coopRadiusMultiplier = 1f;
		[SerializeField] [NCVariable(typeof(List<Transform>))] private string _enemies;
		[SerializeField] [NCVariable(typeof(List<Transform>))] private string _friends;

		private readonly List<Transform> _visibleFriends = new List<Transform>();
		private readonly List<Transform> _visibleEnemies = new List<Transform>();
		/// <summary>
		/// Persistent lists only grow; nothing in this class removes entries or checks for
		/// duplicates.
		/// </summary>
		private readonly List<Transform> _persistentFriends = new List<Transform>();
		private readonly List<Transform> _persistentEnemies = new List<Transform>();
        /// <summary>
        /// Reused output list for the manager's plane query.
        /// </summary>
        private readonly List<ISkyActorView> _tempActors = new List<ISkyActorView>();
		
		private ActorManager _manager;
		private FractionMatrix _matrix;

		public override bool Updateable => true;

		public override void Init() {
			base.Init();
			
			Memory.GetVariable<List<Transform>>(_enemies).value = _visibleEnemies;
			Memory.GetVariable<List<Transform>>(_friends).value = _visibleFriends;
			_manager = GameView.Instance.LevelView.ActorManager;
			_matrix = FractionMatrix.Instance;
		}

		public void AddAlwaysVisibleEnemy(Transform enemy) {
			_persistentEnemies.Add(enemy);
		}

		public void AddAlwaysVisibleFriends(Transform friend) {
			_persistentFriends.Add(friend);
		}

		public override void UpdateSensor() {
			if (Actor == null) {
				return;
			}

			// Cleared rather than replaced, so the blackboard keeps the same list instances.
			_visibleEnemies.Clear();
			_visibleFriends.Clear();
			
			_visibleEnemies.AddRange(_persistentEnemies);
			_visibleFriends.AddRange(_persistentFriends);

			var radius = _radius;
			if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP) {
				radius *= _coopRadiusMultiplier;
			}
            _manager.GetNearPlanesNonAlloc(Actor.myTransform.position, radius, Actor, _tempActors, true);
            // Removes this actor from the query results so it is not classed as its own friend or
            // enemy.
            _tempActors.Remove(Actor);
            
			var count = _tempActors.Count;
			for (var i = 0; i < count; i++) {
				var actor = _tempActors[i];

				// The attack check wins over the friend check. A persistent friend is never added
				// as an enemy, but a persistent enemy found in range and attackable is added a
				// second time. Actors that fit neither check are left out.
				if (_matrix.CheckForAttack(Actor.ActorType, actor.ActorType) &&
					!_persistentFriends.Contains(actor.myTransform)) {
					_visibleEnemies.Add(actor.myTransform);
				} else if (_matrix.CheckForFriend(Actor.ActorType, actor.ActorType) &&
							!_persistentEnemies.Contains(actor.myTransform)) {
					_visibleFriends.Add(actor.myTransform);
				}
			}
		}
	}
}
