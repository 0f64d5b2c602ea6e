/*
 * Spawns plane prefabs on a timer from OnUpdate and on request through SpawnPlane. Each spawn
 * picks a random prefab and places it at the spawner's position or at a random point on the level
 * disc at the spawner's height. When outOfCamera is set, a point that is on screen is skipped. The
 * new plane then gets a home point and a ColliderStartDeactivation call. The spawner listens for
 * level changes, activating itself on its own layer and destroying itself on any other.
 */
using UnityEngine;
using CydaNix.Util;

namespace Evdarel 
{
	public class PlaneSpawner : Spawner
	{
		[Tooltip("Only spawns planes if not on screen")]
		public bool outOfCamera = true;
		
		[Tooltip("Spawns planes automatically with following spawnrate")]
		public bool useAutomaticSpawning = true;
		public float spawnRate = 5;
		private float _timer;

		public bool SpawnRandomPosition = true;
		public Transform[] planePrefabs;
		[SerializeField] private int levelLayer;

		private IAIView aiview;

		[SerializeField] private bool _spawnCoop;
			
		public void Awake()
		{
			RegisterUpdate();
			LevelModel.OnLevelChanged += LayerActivation;
			aiview = GetComponentInParent<IAIView> ();
		}

		public override void OnDestroy()
		{
			LevelModel.OnLevelChanged -= LayerActivation;
			base.OnDestroy();
		}

		/// <summary>
		/// Uses a random level point as the home point; the main overload chooses the spawn
		/// position separately.
		/// </summary>
		public virtual Transform SpawnPlane()
		{
			return SpawnPlane(RandomPosition());
		}

		public Transform SpawnPlane(Vector3 startPos, float range)
		{
			return SpawnPlane(PositionInRange(startPos, range));
		}

		/// <summary>
		/// homePos only feeds SetHomePoint; the spawn point comes from this spawner's transform or
		/// from RandomPosition.
		/// </summary>
		public Transform SpawnPlane(Vector3 homePos)
		{
			Vector3 pos = transform.position;
			if (SpawnRandomPosition) {
				pos = RandomPosition ();
				pos.y = transform.position.y;	
			}

			// Spawn returns null when outOfCamera is set and the point lies inside the padded
			// viewport, so no plane is created then.
			Transform plane = Spawn(pos, planePrefabs[RealRandom.Next(0, planePrefabs.Length)], transform.rotation, outOfCamera);
			if(plane == null)
				return null;
			// This local aiview is the spawned plane's own view, and it shadows the parent view
			// kept in the field.
			IAIView aiview = plane.GetComponent<IAIView>();
			if(aiview != null) {
				aiview.ColliderStartDeactivation(1f);
				aiview.SetHomePoint(new Helpers.VecOrTrans(homePos ));
			}
			return plane;
		}

		public override void OnUpdate()
		{
			// Because && binds tighter than ||, the last check blocks spawning only when coop
			// spawning is off and the player style is ZEPPELIN_COOP.
			if (!gameObject.activeInHierarchy || GameView.Instance.Paused || (aiview!=null && !aiview.IsReallyActive) || !_spawnCoop && GameView.Instance.Style.CurrentPlayerStyle==PlayerStyleEnum.ZEPPELIN_COOP) {
				return;
			}
			
			_timer += Time.deltaTime;
			// The threshold scales with the global factor, so 5 s times 2 gives a spawn every 10
			// s. The timer resets even when the spawn was rejected as visible. While automatic
			// spawning is off the timer keeps growing, so turning it back on spawns on the next
			// update.
			if (_timer > spawnRate*GameView.Instance.GlobalSpawnRateFactor && useAutomaticSpawning) {
                SpawnPlane();
				_timer = 0;
			}
		}

		private Vector3 PositionInRange(Vector3 startPos, float range)
		{
			float distance = RealRandom.Next(0f, range);
			float angle = RealRandom.Next(0f, 359f);

			// Rotating forward by the yaw gives a unit vector on the ground plane; for 90 degrees
			// and a distance of 10, the result is startPos plus (10, 0, 0).
			Vector3 vec = Quaternion.Euler(0, angle, 0) * Vector3.forward;
			vec *= distance;
			vec += startPos;
			return vec;
		}

		private Vector3 RandomPosition()
		{
			float distance = RealRandom.Next(0f, PlayerSettings.Level_Radius);
			float angle = RealRandom.Next(0f, 359f);

			// The result is centred on the world origin with y at 0, and SpawnPlane replaces y
			// with the spawner's height.
			Vector3 vec = Quaternion.Euler(0, angle, 0) * Vector3.forward;

			Vector2 planeVec2 = Vector2.zero;
			Utils.Helpers.VectorHelper.PolarToCartesian (distance, angle, out planeVec2); 
			vec *= distance;
			return vec;
		}

		private void LayerActivation(object sender, EventArgs<int> e)
		{
			// Any other level destroys the whole spawner object, so it does not come back on a
			// later change to its layer.
			if (e.Value == levelLayer) {
				gameObject.SetActive(true);
			} else {
				Destroy(gameObject);
			}
		}
	}
}
