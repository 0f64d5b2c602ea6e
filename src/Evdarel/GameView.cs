/*
 * Sets up and coordinates the game's top-level services, the level view and the bookkeeping around
 * each run. The constructor sets Instance only on its first call; that call creates the language,
 * style, stat, mission, fish and achievement services plus the inventory and encyclopedia, loads
 * saved data and then enters SPLASH_SCREEN. SetGameState updates IsInRun and other run data before
 * passing the state to the Controller. OnGameStateChanged builds or tears down the LevelView
 * depending on the new state. The crash, win, game-over and cancel methods settle what a run
 * collected and then save. The class also keeps lookup tables for object pools and limited
 * spawners.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Evdarel.Localization.Manager;
using Evdarel.StatSystem.Manager;
using Evdarel.AI;
using Evdarel.Items;
using Evdarel.Data;
using Evdarel.MicroMissions;
using Evdarel.Fishes;
using Evdarel.Localization.Provider;
using Evdarel.InventorySystem;
using Evdarel.Achievements.Framework;
using Evdarel.Achievements.Framework.Events;
using Evdarel.Achievements.Framework.Manager;
using Evdarel.Achievements.Framework.Provider;
using Evdarel.Achievements.Framework.Manager.Factory;
using Evdarel.SaveSystem;
using Evdarel.AbstractPlayerPrefs;
using CydaNix.UI.Dialogue;
using Actors.AI;
using CydaNix.Analytics;
using CydaNix.Util;
using Evdarel.SaveSystem.Events;

namespace Evdarel
{
	public sealed class GameView : BaseNonMonoView<GameModel, GameController>
	{
		public SaveSystemPlayerPrefs Options;
	
		/// <summary>
		/// Raised first in ResetGameProgress, before the inventory or any save data is cleared, so
		/// subscribers still see the old state. It is null when nothing has subscribed.
		/// </summary>
		public static Action OnResetGameProgress;
	
		/// <summary>
		/// loadAllLevelsUntil sets this to the second-to-last level it starts. onLayerReady moves
		/// the active player through that level's portal and then clears it, so the jump happens
		/// once.
		/// </summary>
		[SerializeField]
		private Level secondLast;

		/// <summary>
		/// Starts at 1 and changes only through SetSpawnRateFactor, which accepts any float without
		/// clamping.
		/// </summary>
		private float globalSpawnRateFactor = 1f;
		
		/// <summary>
		/// Holds one pool per prefab. RegisterObjectPool uses Add, so registering a second pool for
		/// the same prefab throws.
		/// </summary>
		Dictionary<GameObject, IObjectPool> objectPools = new Dictionary<GameObject, IObjectPool>();
		/// <summary>
		/// Holds one spawner per type. A duplicate registration throws, and GetSpawner throws for a
		/// type that was never registered.
		/// </summary>
		private readonly Dictionary<LimitedSpawnerType, LimitedSpawner> _limitedSpawners = new Dictionary<LimitedSpawnerType, LimitedSpawner>();
		
		/// <summary>
		/// getLevelList replaces this list, so after setLaunchLayer it holds only the levels from
		/// the one after the current level up to the target, and it may contain null entries.
		/// </summary>
		List<Level> allLevels;

		public float LastPauseToggled;

		/// <summary>
		/// Null outside a level. SetUpLevelView creates it and ResetLevel clears it.
		/// </summary>
		LevelView levelView;
		

		public static GameView Instance { get; private set; }

		#region Public Properties
		
		public bool Paused {
			get {
				return Controller.Paused;
			}
		}
		
		public LevelView LevelView {
			get {
				return levelView;
			}
		}

		public Inventory Inventory { get; private set; }

		public FractionMatrix FractionMatrix {
			get {
				return FractionMatrix.Instance;
			}
		}

		public GameStatusManagerView GameStatusManager {
			get {
				return Model.GameStatusManager;
			}
		}

		public GameModel.State CurrentState {
			get {
				return Model.GameState;
			}
		}

		public GameObject MainCamera { get; set; }

		public IHelpStation HelpStation {
			get {
				return SingletonBaseView<HelpStationModel, HelpStationView, HelpStationController>.Instance;
			}
		}

		public ISpawnManager SpawnManager {
			get {
				return SpawnManger.Instance;
			}
		}

		public MicroMissionTracker MicroMissionTracker { get; private set; }
		public FishPopulation FishPopulation { get; private set; }
		public ILanguageManager LanguageManager { get; private set; }
		public PlayerStyle Style { get; private set; }
		public IAchievementManager AchievementManager { get; private set; }
		public IStatManager StatManager { get; private set; }
		public GameModel.State StateBeforePause { get; set; }
		public GameModel.State LastState {
			get {
				return Model.LastState;
			}
		}

		public int LastLevelReachedBeforeDive { get; private set; }
		public float GameStartTime { get; private set; }
		public float RunStartTime { get; private set; }
		public float LevelStartTime { get; private set; }
		
		public bool IsMultiplayer {
			get {
				return Model.IsMultiplayer;
			}
		}
		
		public bool IsCoOp {
			get {
				return Model.IsCoOp;
			}
		}

		public float GlobalSpawnRateFactor
		{
			get { return globalSpawnRateFactor; }
		}

		public void SetSpawnRateFactor(float f)
		{
			globalSpawnRateFactor = f;
		}

		public bool IsInRun { get; private set; }
		
		#endregion

		/// <summary>
		/// Instance is assigned before any service is built, so code that reaches GameView.Instance
		/// during setup finds this object. The load handler is subscribed before LoadAll so a load
		/// that finishes right away is still handled. A second construction only logs an error, and
		/// that object's services stay null.
		/// </summary>
		public GameView()
		{
			if(Instance == null)
			{
				Instance = this;
				
				this.RegisterGameState();
				RealRandom.Initalize();
				
				LanguageManager = new AirheartLanguageManager(new CSVLanguageProvider());
				Style = new PlayerStyle();
				StatManager = new AirheartStatManager();
				MicroMissionTracker = new MicroMissionTracker();
				FishPopulation = new FishPopulation();

				IAchievementManagerFactory managerFactory = AirheartPlatformAchievementManagerFactory.CreateManagerFactoryForCurrentPlatform();
				AchievementManager = managerFactory.CreateManager(new CSVAchievementProvider());
				AchievementManager.RegisterSyncComplete(OnAchievementSyncComplete);
				AchievementManager.RegisterSetAchievementDone(OnAchievementSet);
				AchievementManager.RegisterSetStatDone(OnAchievementSetStat);
				
				SetupInventory();
				SetupEncyclopedia();
				
				AnalyticsCommon.startSession();
			
				GameStartTime = Time.time;
				SingletonSaveSystem.Instance.OnFinishLoad.Subscribe(OnGameLoaded);
				SingletonSaveSystem.Instance.LoadAll();
				
				Controller.SetGameState(GameModel.State.SPLASH_SCREEN);
			} else {
				Debug.LogError("Trying to assign Instance of GameView, but there already is one!");
			}
		}

		static void OnAchievementSyncComplete(object sender, SyncCompleteArgs args)
		{
		}
		
		
		static void OnAchievementSet(object sender, SetAchievementDoneArgs args)
		{
		}
		
		static void OnAchievementSetStat(object sender, SetStatDoneArgs args)
		{
		}

		/// <summary>
		/// partialReset, which defaults to true, chooses Inventory.PartialReset; false chooses
		/// TotalReset. All save data is deleted next, and the two tutorial keys are removed unless
		/// excludeTutorials is set.
		/// </summary>
		public void ResetGameProgress(bool excludeTutorials = false, bool partialReset = true) {
			if (OnResetGameProgress != null) {
				OnResetGameProgress();
			}
			if (partialReset) {
				Instance.Inventory.PartialReset();
			}
			else {
				Instance.Inventory.TotalReset();	
			}
			SingletonSaveSystem.Instance.DeleteAll();
			if (!excludeTutorials) {
				Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.DeleteKey("craftingtutorial");
				Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.DeleteKey("ingametutorial");	
			}

			// Each story-screen key is deleted by casting 0 to n-1 back to the enum. This reaches
			// every member only while the enum values run contiguously from zero.
			int n = Enum.GetNames(typeof(PlayerSettings.PPKEY_STORY_SCREENS)).Length;
			for (int i = 0; i < n; i++) {
				PlayerSettings.PPKEY_STORY_SCREENS e = (PlayerSettings.PPKEY_STORY_SCREENS) i;
				Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.DeleteKey(e.ToString());
			}
			
			// Fish population, mission progress and defeated bosses are reset last, after the
			// stored data is already gone.
			FishPopulation.Instance.ResetPopulation();
			MicroMissionTracker.Instance.ResetMissionProgress(true);
			Instance.GameStatusManager.DefeatedBosses.Clear();
		}
		
		public void SetLaunchLayer(int l) {
			setLaunchLayer(l);
		}
		
		/// <summary>
		/// Returns levels with indices from CurrentLevel+1 to max inclusive, e.g. current 2 and max
		/// 5 gives indices 3, 4, 5. Any missing index adds a null entry. Without a level view (in
		/// the menus) the current level is taken as 0, so the range starts at index 1.
		/// </summary>
		List<Level> getLevelList(int max) {
			List<Level> retVal = new List<Level>();
			
			// Searches the scene for every Level on each call. If the current level is 1 and max
			// is 4 but no level has index 3, the result is [level 2, null, level 4].
			allLevels = UnityEngine.Object.FindObjectsOfType(typeof(Level)).Cast<Level>().ToList();
			for (int i = (levelView != null ? levelView.Model.CurrentLevel : 0)+1; i <= max; i++) {
				Level L = allLevels.Find(lvl => lvl.LvlIndex == i);
				retVal.Add(L);
			}
			
			return retVal;
		}

		/// <summary>
		/// Levels are started only while the state is LEVEL. In any other state the new launch
		/// layer is just announced, although allLevels has already been rebuilt.
		/// </summary>
		void setLaunchLayer(int l) {
			allLevels = getLevelList(l);
			if (CurrentState == GameModel.State.LEVEL) {
				loadAllLevelsUntil(l);
			} else {
				Announcer.Instance.ShowFlash("Launch-Layer set to: " + l, false);
			}
		}

		/// <summary>
		/// Unsubscribes itself first, so one subscription triggers at most one portal jump.
		/// ZEPPELIN_COOP uses PlayerCoop; every other style uses Player0.
		/// </summary>
		void onLayerReady() {
			LevelView.OnLevelBuilt -= onLayerReady;
			if (secondLast != null) {
				if (Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP) {
					Instance.LevelView.Player0.UsePortal(secondLast.MyPortal.gameObject);
				} else {
					Instance.LevelView.PlayerCoop.UsePortal(secondLast.MyPortal.gameObject);
				}
				secondLast = null;
			}
		}
		
		/// <summary>
		/// With 4 levels, indices 0 to 2 start with trigger false. At index 2 that level becomes
		/// secondLast and trigger turns true, so index 3 subscribes onLayerReady and starts with
		/// true. With fewer than 2 levels nothing subscribes. The model's level is set to l only
		/// after all levels have started.
		/// </summary>
		void loadAllLevelsUntil(int l) {
			bool trigger = false;
			int current = levelView.CurrentLayer;
			for (int i = 0; i < allLevels.Count; i++) {
				if (trigger) {
					LevelView.OnLevelBuilt += onLayerReady;
				}
				allLevels[i].CustomStart(trigger, this.LevelView.PlayerTransform.position);
				if (i == allLevels.Count - 2) {
					secondLast = allLevels[i];
					trigger = true;
				}
			}
			
			levelView.Model.SetLevel(l);
		}

		public void PlayerCountChanged(int count)
		{
			Model.PlayerCountChanged(count);
		}
		
		/// <summary>
		/// The style is switched to ARCADE_COOP before the level view sets up the second player,
		/// and only then is the model told there are 2 players.
		/// </summary>
		public void JoinPlayer2()
		{
			Style.SetPlayerStyle(PlayerStyleEnum.ARCADE_COOP);
			levelView.SetupPlayer2();
			Model.PlayerCountChanged(2);
		}

		public bool InvincibleCheat {
			get {
				return Model.invincibleCheat;
			}
		}

		public void SetInvincible(bool cheatEnabled) {
			Model.invincibleCheat = cheatEnabled;
		}
		
		public bool MasterCheat {
			get {
				return Model.MasterCheat;
			}

			set { Model.MasterCheat = value; }
		}

		public UICanvas[] GetAllCanvases()
		{
			return UnityEngine.Object.FindObjectsOfType(typeof(UICanvas)) as UICanvas[];
		}

		/// <summary>
		/// Achievements are checked and synced on every state change. LEVEL_RISE builds the level
		/// and restarts the run timer only when coming from CUSTOMISATION, but it updates
		/// LevelStartTime every time. ZEPPELIN_LEVEL_RISE builds only when coming from
		/// ZEPPELIN_HANGAR and leaves LevelStartTime as it was. The listed states keep the level.
		/// Any other state tears the level down.
		/// </summary>
		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
			StatManager.CheckAchievements();
			AchievementManager.SyncWithTarget();
			switch (e.Value)
			{
			case GameModel.State.DIVE:
				this.SetupDive();
				break;

			case GameModel.State.LEVEL_RISE:
				if (LastState == GameModel.State.CUSTOMISATION)
				{
					this.SetupLevel();
					this.RunStartTime = Time.time;
				}

				this.LevelStartTime = Time.time;
				break;

			case GameModel.State.ZEPPELIN_LEVEL_RISE:
				if (LastState == GameModel.State.ZEPPELIN_HANGAR)
				{
					this.SetupLevel();
					this.RunStartTime = Time.time;
				}
				break;

			case GameModel.State.GUNSMITH_SHOP:
			case GameModel.State.ZEPPELIN_HANGAR:
			case GameModel.State.PAUSE:
			case GameModel.State.OPTIONS:
			case GameModel.State.SCREENSHOT_SCREEN:
			case GameModel.State.INSTANTEQUIPMENT_SCREEN:
			case GameModel.State.LEVEL:
			case GameModel.State.STORY_SCREEN:
			case GameModel.State.MICROMISSIONS_SCREEN:
				break;
			default:
				if (this.LevelView != null)
				{
					this.ResetLevel();
				}
				break;
			}
		}
	
		/// <summary>
		/// The inventory is purged before the reference is dropped, and the base listeners are
		/// removed after that.
		/// </summary>
		public override void TearDownListeners()
		{
			Inventory.Purge();
			Inventory = null;

			base.TearDownListeners();
		}

		/// <summary>
		/// A corrupt load deletes all saves and skips the achievement check. Any other result
		/// checks and syncs achievements against the loaded stats.
		/// </summary>
		void OnGameLoaded(object sender, SaveSystemEventArgs saveSystemEventArgs)
		{
			if (saveSystemEventArgs.State == ResultState.Corrupt)
			{
				SingletonSaveSystem.Instance.DeleteAll();
				return;
			}
			
			StatManager.CheckAchievements();
			AchievementManager.SyncWithTarget();
		}

		/// <summary>
		/// Crash, win and game over all settle a run the same way: oil becomes money, scraps and
		/// items go into the inventory, the run is merged into the encyclopedia, and everything is
		/// saved.
		/// </summary>
		public void PlayerCrash()
		{
			IsInRun = false;
			GameStatusManager.ExchangeOilToMoney();
			GameStatusManager.AddCollectedScrapsToInventory();
			GameStatusManager.AddCollectedItemsToInventory();

			Encyclopedia.Instance.MergeCurrentRunIntoEncyclopedia();
			SingletonSaveSystem.Instance.SaveAll();
		}

		public void PlayerWin()
		{
			IsInRun = false;
			GameStatusManager.ExchangeOilToMoney();
			GameStatusManager.AddCollectedScrapsToInventory();
			GameStatusManager.AddCollectedItemsToInventory();

			Encyclopedia.Instance.MergeCurrentRunIntoEncyclopedia();
			SingletonSaveSystem.Instance.SaveAll();
		}

		/// <summary>
		/// Unlike the other run endings, this throws away the oil, scraps and items and does not
		/// merge the run into the encyclopedia, but it still saves.
		/// </summary>
		public void PlayerCancelRun()
		{
			IsInRun = false;
			GameStatusManager.ThrowAwayOil();
			GameStatusManager.ThrowAwayScraps();
			GameStatusManager.ThrowAwayItems();
			
			SingletonSaveSystem.Instance.SaveAll();
		}

		public void PlayerGameOver()
		{
			IsInRun = false;
			GameStatusManager.ExchangeOilToMoney();
			GameStatusManager.AddCollectedScrapsToInventory();
			GameStatusManager.AddCollectedItemsToInventory();

			Encyclopedia.Instance.MergeCurrentRunIntoEncyclopedia();
			SingletonSaveSystem.Instance.SaveAll();
		}
		
		/// <summary>
		/// IDLE_SCREEN marks a run as active only when reached from LEVEL or PAUSE and otherwise
		/// leaves IsInRun unchanged. DIVE reads LevelView.CurrentLayer, so a level view must exist
		/// by then. LEVEL reactivates an inactive player object.
		/// </summary>
		public void SetGameState(GameModel.State newState)
		{
			switch (newState)
			{
				case GameModel.State.CUSTOMISATION:
				case GameModel.State.GUNSMITH_SHOP:
				case GameModel.State.STORY_SCREEN:
					
					break;
				case GameModel.State.MAIN_MENU:
					IsInRun = false;
					break;
				case GameModel.State.WORKSHOP:
					
					break;
				
				case GameModel.State.IDLE_SCREEN:
					if (this.LastState == GameModel.State.LEVEL || this.LastState == GameModel.State.PAUSE) {
						IsInRun = true;
					}
					break;
				case GameModel.State.DIVE:
					this.LastLevelReachedBeforeDive = this.LevelView.CurrentLayer;
					break;
				case GameModel.State.LEVEL_RISE:
					IsInRun = true;
					break;
				case GameModel.State.LEVEL:
					IsInRun = true;
					if ((this.LevelView != null) && (this.LevelView.PlayerTransform.gameObject.activeInHierarchy == false))
					{
						this.LevelView.PlayerTransform.gameObject.SetActive(true);
					}
					break;
				case GameModel.State.RETURN_HOME:
				case GameModel.State.CRASH_HOME:
					IsInRun = false;
					break;
				default: break;
			}
			Controller.SetGameState(newState);

		}

		/// <summary>
		/// The active player's health goes to the Controller, and the Controller's result is handed
		/// to the level view's dive setup.
		/// </summary>
		private void SetupDive()
		{
			if (Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
				this.LevelView.SetupDive(this.Controller.SetupDive(this.LevelView.Player0.Health));
			else
				this.LevelView.SetupDive(this.Controller.SetupDive(this.LevelView.PlayerCoop.Health));
		}

		public void SetupLevel()
		{
			this.SetUpLevelView();
		}

		/// <summary>
		/// Returns early if a level view already exists, so repeated LEVEL_RISE transitions build
		/// the level only once.
		/// </summary>
		public void SetUpLevelView () {
			if (this.LevelView != null)
				return;

			levelView = new LevelView();
			this.LevelView.SetupLevel();
		}

		/// <summary>
		/// Resets the view before dropping the reference, so the next SetupLevel builds a fresh
		/// one.
		/// </summary>
		private void ResetLevel()
		{
			if (this.LevelView == null)
				return;

			this.LevelView.Reset();
			levelView = null;
		}

		private void SetupInventory()
		{
			Inventory = new Inventory();
		}

		private void SetupEncyclopedia()
		{
			Encyclopedia.Instance.CreateNewRun(true);
		}

		public void RegisterObjectPool(IObjectPool pool)
		{
			objectPools.Add(pool.PoolPrefab, pool);
		}

		/// <summary>
		/// Returns null when no pool is registered for this prefab, so callers must instantiate the
		/// object themselves in that case.
		/// </summary>
		public GameObject GetObjectFromPool(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			if(objectPools == null)
			{
				return null; //Since object pooling is a performance and not necessary, this should not break the game.
			}
			
			IObjectPool pool;
			if(objectPools.TryGetValue(prefab, out pool))
			{
				return pool.GetPooledObject(position, rotation);
			}

			return null; //Since object pooling is a performance and not necessary, this should not break the game.
		}

		public void RegisterLimitedSpawner(LimitedSpawner spawner)
		{
			_limitedSpawners.Add(spawner.SpawnerType, spawner);
		}

		public LimitedSpawner GetSpawner(LimitedSpawnerType spawnerType)
		{
			return _limitedSpawners[spawnerType];
		}
	}

}
