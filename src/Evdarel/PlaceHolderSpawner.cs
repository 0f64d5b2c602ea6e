/*
 * Spawns a configured prefab at this object's position, either on enable or when Spawn is called.
 * A prefab carrying PortalManagerView is treated as a portal: it keeps the spawner alive and gets
 * story settings and its Level. A portal is limited to one live instance in single player and is
 * replaced in cooperative play. A plane prefab may be swapped for a red or black ace variant, and
 * a spawned AI view is linked back to this spawner, with the spawner's position as its home point.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel;
using Evdarel.Helpers;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel
{
	public class PlaceHolderSpawner : Spawner, IPlaceHolderSpawner
	{
		public Transform prefab;

		public bool activatedOnStart = true, ShowHelperMesh = true;

		/// <summary>
		/// When false, the spawner's GameObject is destroyed after a successful spawn; portals
		/// force it to true.
		/// </summary>
		public bool KeepSpawner = true;

		public static List<PlaceHolderSpawner> allSpawner;
		public static IEnumerator spawnRoutine;
		[SerializeField] private bool _spawnInCoop;

		public GameObject GO
		{
			get { return go; }
			set { go = value; }
		}

		private bool isPortal = false;
		
		
		[Header("Portal Spawn Settings"),SerializeField] public StoryPanelTypeEnum StoryToShow;
		public PlayerSettings.PPKEY_STORY_SCREENS PPKEY;
		

		private GameObject go;

		public virtual void Awake()
		{
			
		}
		
		[UsedImplicitly]
		protected virtual void OnEnable()
		{
			// This sets the isPortal field, which Spawn also reads.
			isPortal = prefab.GetComponent<PortalManagerView>() != null;
			if (isPortal)
				KeepSpawner = isPortal;

			// Fish spawners always spawn in cooperative play, whatever the inspector says.
			if (this is FishPlaceHolderSpawner)
			{
				_spawnInCoop = true;
			}

			switch (GameView.Instance.Style.CurrentPlayerStyle)
			{
				case PlayerStyleEnum.ZEPPELIN_COOP:
					// In cooperative play an existing portal instance is destroyed, and a spawner
					// not marked for cooperative play stops here without spawning.
					if (isPortal && spawnedObject != null)
					{
						Destroy(spawnedObject);
						spawnedObject = null;
					} 

					if (!_spawnInCoop)
						return;
					break;
				
				case PlayerStyleEnum.SINGLEPLAYER_DEFAULT:
					if (isPortal && spawnedObject != null)
						return;
					break;
			}

			
			go = gameObject;

			if (isPortal)
			{
				Transform portal = Spawn();
				// Portals spawn regardless of activatedOnStart and are turned -90 degrees about
				// the up axis.
				portal.Rotate(Vector3.up,-90);
				PortalManagerView myView = portal.GetComponent<PortalManagerView>();
				myView.Model.PPKEY = PPKEY;
				myView.Model.StoryToShow = StoryToShow;
				myView.PortalLevel = GetComponentInParent<Level>();
			}

			if (activatedOnStart && !isPortal)
				Spawn();
		}

		private IEnumerator sequencialSpawn()
		{
			// Spawns each registered spawner, one per frame, skipping destroyed ones, then clears
			// the shared list and the routine reference.
			foreach (PlaceHolderSpawner phs in allSpawner)
			{
				if (phs == null)
					continue;

				phs.Spawn();
				yield return null;
			}

			spawnRoutine = null;
			allSpawner.Clear();
		}

		public virtual Transform Spawn()
		{
			if (this is FishPlaceHolderSpawner)
			{
				_spawnInCoop = true;
			}

			if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP && !_spawnInCoop)
				return null;

			if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT && isPortal &&
			    spawnedObject != null)
				return null;
			
			GameObject prefabToSpawn = prefab.gameObject;
			GameObject prefabAceToSpawn = null;
			IPlaneAIView planeView = prefab.GetComponent<IPlaneAIView>();
			Actors.AI.AceReferences aceReferences = prefab.GetComponent<Actors.AI.AceReferences>();
			
			if (planeView != null || aceReferences != null)
			{
				GameObject redAce = null, blackAce = null;
				if (planeView != null)
				{
					redAce = planeView.RedAce;
					blackAce = planeView.BlackAce;
				}
				if (aceReferences != null)
				{
					// Ace prefabs from IPlaneAIView take priority; if either of them is missing,
					// both come from AceReferences.
					if (redAce == null || blackAce == null)
					{
						redAce = aceReferences.RedAce;
						blackAce = aceReferences.BlackAce;
					}
				}

				prefabAceToSpawn = getSpawnPrefab(redAce,blackAce);
			}
			
			// A null ace result keeps the configured prefab.
			if (prefabAceToSpawn != null)
				prefabToSpawn = prefabAceToSpawn;
			
			Transform spawnedTransform = Spawn(transform.position, prefabToSpawn.transform, prefabToSpawn.transform.rotation, false, false);

			IAIView view = spawnedTransform.GetComponent<IAIView>();
			if (spawnedTransform != null)
			{
				if (view != null)
				{
					view.MySpawner = this;
					// The home point is this spawner's position at spawn time.
					view.SetHomePoint(new VecOrTrans(transform.position));
				}
				if (!KeepSpawner)
					Destroy(gameObject);
			}

			return spawnedTransform;
		}

		public string GetName()
		{
			return prefab.name;
		}

		/// <summary>
		/// Returns the red ace whenever the red check passes, the black ace when only the black
		/// check passes, and otherwise the configured prefab.
		/// </summary>
		public GameObject getSpawnPrefab(GameObject redAce, GameObject blackAce)
		{
			GameObject prefabToSpawn = prefab.gameObject;
			bool spawnBlack = AceManager.instance.ShouldISpawnBlack(GameView.Instance.LevelView.CurrentLayer);
			bool spawnRed = AceManager.instance.ShouldISpawnRed(GameView.Instance.LevelView.CurrentLayer);
			if (spawnBlack && spawnRed)
			{
				prefabToSpawn = redAce;
			}
			else if (spawnBlack)
			{
				prefabToSpawn = blackAce;
			}
			if (spawnRed)
				prefabToSpawn = redAce;

			return prefabToSpawn;
		}
	}
}
