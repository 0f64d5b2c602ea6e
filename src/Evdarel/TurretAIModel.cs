/*
 * Turret attack range plus the health-tower role: a dock point and an occupancy flag that scout
 * towers query.
 */
using UnityEngine;

namespace Evdarel {
    [System.Serializable]
    public class TurretAIModel : PlaneAIModel {

		[Header("Attack Range")]
		public float attackRange;

		[Header("HealthTower Settings")]
		public bool IsHealthTower = false;
		public Transform AirplaneDock;

		bool isOccupied;
		public bool IsOccupied { get => isOccupied; set => isOccupied = value; }
	}
}
