/*
 * Scout-tower healing settings: regeneration per second, the fraction at which healing stops,
 * docking distance, effect, and the low-health flag.
 */
using UnityEngine;

namespace Evdarel {
    [System.Serializable]
	public class ScoutTowerAIModel : PlaneAIModel {

		[Header("Scout Tower")]
		public float HealthRegenRate = 30;
		public float FinishedHealingPrecentage = 0.8f;
		public float DistanceToHealthStation = 10;
		public ParticleSystem RegenerateParticleSystem;
		internal bool   healthIsLow;
	}
}
