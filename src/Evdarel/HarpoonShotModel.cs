/*
 * Harpoon settings: which kinds of objects it sticks to, a source transform, and flight values for
 * segment weight and extra travel after sticking.
 */
using System;
using UnityEngine;

namespace Evdarel
{
	[Serializable]
	public class HarpoonShotModel : ShotModel
	{
		[Header("Harpoon Sticking")]
		public bool sticksToObstacles;
		public bool sticksToEnemies;
		public bool sticksToFish;
		public bool sticksToWeapons;
		public bool sticksToPickUps;
		public Transform source;
		
		[Header("Harpoon Flight")]
		public float harpoonSegmentWeight = 0.0002f;

		public float AdditionalStickTravelDistance = 1f;
	}
}
