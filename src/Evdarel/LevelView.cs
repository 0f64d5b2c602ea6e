/*
 * Holds the scene-side state of one level: the player planes or co-op zeppelin, the dive rig, the
 * camera and the level radius. The constructor registers the view, hooks GoToNextLevel to the
 * portal-enter event that matches the player style, and starts per-frame updates. SetupLevel must
 * run before the first OnUpdate, because it assigns the camera transform that OnUpdate reads.
 * GoToNextLevel re-runs the controller setup and recomputes the bounds when a portal is entered.
 * Reset destroys the spawned objects, resets the controller and object manager, and then calls
 * Teardown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Evdarel.Items;

namespace Evdarel
{
    public class LevelView : BaseNonMonoView<LevelModel, LevelController>
	{
		/// <summary>
		/// Stays null until SetupLevel assigns it, after which every OnUpdate reads its position.
		/// </summary>
		private Transform _camTransform;

		public ActorManager ActorManager { get; private set; }
		public LevelObjectManager LevelManager { get; private set; }

		public DiveManagerView DiveManager { get; private set; }

        /// <summary>
        /// Single-player and arcade co-op follow the first plane, Player0. Any other style, such as
        /// zeppelin co-op, follows PlayerCoop, so the chosen view must already exist.
        /// </summary>
        public Transform PlayerTransform { get {

                if(GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT || 
                    GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ARCADE_COOP)
                {
                    return Player0.transform;
                }
                else
                {
                    return PlayerCoop.transform;
                }
            }
        }
		public List<PlayerView> Players { get; private set; }

		public PlayerView Player0 {
            get {
                // Returns null while no plane has been registered.
                return Players.FirstOrDefault();
            }
        }

        public PlayerView Player1
        {
            get {
                // Only a second registered entry counts as Player1. With fewer than two entries
                // the result is null.
                if(Players.Count > 1)
                    return Players[1];   

                return null;
            }
        }

        public PlayerCoopView PlayerCoop { get; private set; }

        public Transform CurrentActivePortalTransform { get; set; }

        public LevelView()
		{
            this.Players = new List<PlayerView>();
            this.ActorManager = new ActorManager();
            this.LevelManager = new LevelObjectManager();
            this.RegisterGameState();

            // The subscribe branch must match the one in Teardown. The arcade second player turns
            // the style from single-player to arcade co-op mid-run, so both test for the zeppelin.
            if(GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                PlayerModel.OnPortalEnter += GoToNextLevel;
            }
            else
            {
                PlayerCoopModel.OnPortalEnter += GoToNextLevel;
            }

            this.RegisterUpdate();
        }

		/// <summary>
		/// SetNewPlayer0 and SetNewPlayer1 have the same body. The slot a view gets depends only on
		/// the order of registration, not on which method is called. A view that is already in the
		/// list is ignored.
		/// </summary>
		public void SetNewPlayer0(PlayerView pView)
		{
            if(!Players.Contains(pView))
                Players.Add(pView);
        }

        public void SetNewPlayer1(PlayerView pView)
        {
            if(!Players.Contains(pView))
                Players.Add(pView);
        }

        public void SetupPlayer2()
        {
            if (Player1 == null)
            {
                // Places the new plane 5 units along Player0's right axis, with Player0's
                // rotation.
                var newPlayer1Pos = Player0.transform.position + Player0.transform.right * (5f * 1.0f);
                var newPlayer1 = GameObject.Instantiate(ItemManagerView.Instance.Model.Player, newPlayer1Pos, Player0.transform.rotation);
                PlayerView p1View = newPlayer1.GetComponent<PlayerView>();
                p1View.SetUpSinglePlane(1);
                // Checks again after SetUpSinglePlane(1). If Player1 is still null, the new plane
                // was never registered, and the error is logged.
                if (Player1 == null)
                    Debug.LogError("Tried to get PlayerView from Player GO, but couldn't find it");
            }
        }

        public void SetNewCoopPlayer(PlayerCoopView pView)
        {
            PlayerCoop = pView;
        }

        public void UpdatePortalTransform(Transform newPortal)
        {
            CurrentActivePortalTransform = newPortal;
        }

        /// <summary>
        /// Runs each frame while registered, passing the camera position on to the controller.
        /// </summary>
        public override void OnUpdate()
        {
            Controller.CamPosition = _camTransform.position;
        }

        public override void Teardown()
        {
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                PlayerModel.OnPortalEnter -= GoToNextLevel;
            }
            else
            {
                PlayerCoopModel.OnPortalEnter -= GoToNextLevel;
            }
            // Stops updates before the base teardown runs.
            this.UnregisterUpdate();
            base.Teardown();
        }

        public int CurrentLayer
        {
            get
            {
                return Model.CurrentLevel;
            }
        }

        public string CurrentLayerName
        {
            get
            {
                try
                {
                    // CurrentLevel is 1-based, so level 1 reads index 0. An index outside the
                    // array, such as for level 0, falls through to the placeholder name.
                    return LevelModel.LevelName[Model.CurrentLevel - 1];
                }
                catch (IndexOutOfRangeException)
                {
                    return "**Missing Level Name**";
                }
            }
        }

        public float LevelBounds
        {
            get;
            private set;
        }

        public float LevelBoundsSqr
        {
            get;
            private set;
        }

        public void SetupLevel()
        {
            _camTransform = GameView.Instance.MainCamera.transform;

			Controller.SetupLevel();

            // Uses the same 1-based offset as the level names. The squared radius is stored
            // alongside it, for example 40 gives 1600.
            this.LevelBounds = PlayerSettings.LEVEL_SETRADIUS[Model.CurrentLevel - 1];
            this.LevelBoundsSqr = this.LevelBounds * this.LevelBounds;

			// Only these two styles spawn a player here, and each spawns one only when none
			// exists. Any other style spawns nothing in this method.
			if(GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
            {
                if (Player0 == null)
                {
                    // The plane spawns at the origin with the prefab's own rotation.
                    // SetUpSinglePlane(0) is expected to register it, which the check below tests.
                    var newPlayer = GameObject.Instantiate(ItemManagerView.Instance.Model.Player, Vector3.zero, ItemManagerView.Instance.Model.Player.transform.rotation);
                    PlayerView pView = newPlayer.GetComponent<PlayerView>();
					pView.SetUpSinglePlane(0);
					if (Player0 == null)
                        Debug.LogError("Tried to get PlayerView from Player GO, but couldn't find it");
                }
            }
			else if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
            {
                if (PlayerCoop == null)
                {
                    var newPlayer = GameObject.Instantiate(ItemManagerView.Instance.Model.CoOpPlayer, Vector3.zero, ItemManagerView.Instance.Model.CoOpPlayer.transform.rotation);
                    // The zeppelin view is stored directly rather than going through the Players
                    // list.
                    PlayerCoop = newPlayer.GetComponent<PlayerCoopView>();
                    PlayerCoop.SetUpSinglePlane();
                    if (PlayerCoop == null)
                        Debug.LogError("Tried to get PlayerView from Player GO, but couldn't find it");
                }
            }
        }

		public void TriggerLayerReady()
		{
            // The event is static, so it reaches subscribers of every LevelView. It is skipped
            // when nobody is subscribed.
            if(OnLevelBuilt != null)
                OnLevelBuilt();
        }

        public static event Action OnLevelBuilt;

		public int LastLayerPortalCount { get; set; }

		public int countPortals(GameObject toSpawn)
		{
			int result = 0;
			// GetComponentsInChildren also checks the root and skips inactive children. For
			// example, spawners with prefabs named "Portal", "PortalBig" and "Rock" give a count
			// of 2, since the name match is case-sensitive.
			var copySpawners = toSpawn.GetComponentsInChildren<PlaceHolderSpawner>();
			foreach (var s in copySpawners)
			{
				if (s.prefab.name.Contains("Portal"))
				{
					result++;
				}
			}
			return result;
		}

        public void SetupDive(DiveManagerModel.DiveMode diveMode)
        {
            // The dive rig is created once and reused on later calls.
            if (DiveManager == null)
            {
                var divePrefab = ItemManagerView.Instance.Model.DiveLevel;
                var newDive = GameObject.Instantiate(divePrefab, Vector3.zero, Quaternion.identity);

                DiveManager = newDive.GetComponent<DiveManagerView>();

                if (DiveManager == null)
                {
                    Debug.LogError("Wanted to get DiveManagerView, but there was none on: " + newDive);
                    // Leaves DiveManager null and skips SetupMovement, so the next call
                    // instantiates the prefab again.
                    return;
                }
			}
			DiveManager.SetupMovement(diveMode);
        }

		public void Reset()
		{
			if (DiveManager != null)
            {
                GameObject.Destroy(DiveManager.gameObject);
            }
            
            // Player1 goes first: once Player0 is removed, the second plane would be Player0.
            if(Player1 != null)
			{
                // Destroy takes effect at the end of the frame, so the reference can still be
                // removed from Players right afterwards.
                GameObject.Destroy(Player1.gameObject);

                if (Players.Contains(Player1))
                    Players.Remove(Player1);
            }
            if(Player0 != null)
			{
                GameObject.Destroy(Player0.gameObject);

                if (Players.Contains(Player0))
                    Players.Remove(Player0);
            }
            if(PlayerCoop != null)
			{
				GameObject.Destroy(PlayerCoop.gameObject);
				PlayerCoop = null;
			}
            // Because Teardown is the last step, a reset view no longer reacts to portals or to
            // frame updates.
            Controller.Reset();
			LevelManager.Reset();
            CurrentActivePortalTransform = null;
			this.Teardown();
        }

		public bool ObjectOnCurrentLayer(GameObject go)
		{
			// Asks the object manager whether the object belongs to the level number the model
			// currently holds.
			return LevelManager.IsOnLayer(go, this.Model.CurrentLevel);
		}

        public void GoToNextLevel()
        {
            // Unlike SetupLevel, this does not refresh the camera or spawn players. It only
            // rebuilds through the controller and recomputes the radius for whatever level the
            // model then holds.
            Controller.SetupLevel();
            this.LevelBounds = PlayerSettings.LEVEL_SETRADIUS[Model.CurrentLevel - 1];
            this.LevelBoundsSqr = this.LevelBounds * this.LevelBounds;
        }
    }
}
