/*
 * Tracks a population factor for each level and uses it to decide how many fish spawn when a layer
 * is built and to record how many survived when the player leaves it. FishPopulation listens to
 * level-built and game-state events, keeps a LevelPopulation per level index, and persists those
 * factors through the save system. A LevelPopulation's SpawnPopulation regrows its factors and
 * turns them into survivor counts, DecreasePrimary and DecreaseSecondary lower those counts, and
 * its HarvestSurvivingPopulation turns the counts back into factors and destroys leftover unhooked
 * fish. Secondary species are configured per band of layers in SecondarySpeciesLayers, which both
 * the spawn counts and the factor math consult for the current layer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Evdarel;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Attributes;
using CydaNix.Util;
using JetBrains.Annotations;
using UnityEngine;
using Component = UnityEngine.Component;
using Object = System.Object;

namespace Evdarel.Fishes
{
    /// <summary>
    /// Registers with the save system, game state and LevelView.OnLevelBuilt on construction;
    /// Dispose undoes all three once.
    /// </summary>
    public class FishPopulation : NonMonoListener, ISaveable, IDisposable
    {
        public FishPopulation()
        {
            SingletonSaveSystem.Instance.Registrar.RegisterSaveable(SaveTypes.Fish, this);
            RegisterGameState();
            LevelView.OnLevelBuilt += OnLayerReady;
        }

        /// <summary>
        /// The type name is the save key, so every instance shares the same key; assignments are
        /// ignored.
        /// </summary>
        public string UniqueIdentifier
        {
            get { return GetType().Name; }
            set { }
        }


        /// <summary>
        /// Returns saved data unchanged whatever the versions.
        /// </summary>
        [MigrateSave]
        public MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion)
        {
            return data;
        }

        /// <summary>
        /// Saved form of LevelPopulationList, one item per level. Loading overwrites the listed
        /// levels and leaves any other entries in place; survivor counts and the spawner count are
        /// not saved, so a loaded level has NumMaxFishes 0 until it is spawned again.
        /// </summary>
        [Save]
        [UsedImplicitly]
        private FishPopulationSaveItem[] SaveSystem_FishPopulation
        {
            get
            {
                return LevelPopulationList.Select(
                    kvp => new FishPopulationSaveItem(kvp.Key, kvp.Value.LevelPopulationFactor, kvp.Value.SecondaryPopulationFactor))
                    .ToArray();
            }
            set
            {
                foreach (var item in value)
                {
                    LevelPopulationList[item.Level] = new LevelPopulation(item.LevelPopulationFactor, item.SecondaryPopulationFactor);
                }
            }
        }

        public event EventHandler<EventArgs<LevelPopulation>> OnPopulationSpawned;

        /// <summary>
        /// Lets a collected instance unregister even without an explicit Dispose; _isDisposed keeps
        /// a second call from unregistering twice.
        /// </summary>
        ~FishPopulation()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }
            SingletonSaveSystem.Instance.Registrar.UnregisterSaveable(SaveTypes.Fish, this);
            LevelView.OnLevelBuilt -= OnLayerReady;
            UnregisterGameState();
            _isDisposed = true;
        }

        public static FishPopulation Instance
        {
            get { return GameView.Instance.FishPopulation; }
        }

        /// <summary>
        /// Handler for LevelView.OnLevelBuilt. Example: building layer 3 harvests layer 2, checks
        /// achievements, then spawns layer 3; building layer 1 harvests nothing because the
        /// previous index 0 fails the check. In tutorial mode harvesting and achievement checks
        /// still run but nothing is spawned.
        /// </summary>
        private void OnLayerReady()
        {
            int currentLayer = GameView.Instance.LevelView.CurrentLayer;
            int previousLayer = currentLayer - 1;
            if (previousLayer > 0)
            {
                HarvestSurvivingPopulation(previousLayer);
            }
            CheckAchievements();
            if (!GameModeSettings.Instance.LoadTutorial)
            {
                SpawnPopulation(currentLayer);
            }
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value)
            {
                case GameModel.State.DIVE:
                    HarvestSurvivingPopulation(GameView.Instance.LevelView.CurrentLayer);
                    break;
                case GameModel.State.CUSTOMISATION:
                    // Resetting both guards lets the next run spawn and harvest from the first
                    // layer again.
                    _alreadySpawned = -1;
                    _alreadyHarvested = -1;
                    break;
                case GameModel.State.LEVEL_RISE:
                    // Makes sure the current level has an entry, with both factors at 1 for a new
                    // one.
                    if (GameView.Instance.LevelView != null)
                    {
                        int level = GameView.Instance.LevelView.CurrentLayer;
                        if (!_levelPopulationList.ContainsKey(level))
                        {
                            _levelPopulationList[level] = new LevelPopulation();
                        }
                    }
                    break;
                // Clears every level's entry, so later levels start from full populations.
                case GameModel.State.GAME_OVER:
                    ResetPopulation();
                    break;
            }
        }

        /// <summary>
        /// The harvest guard still applies, so a layer already harvested on DIVE is not harvested
        /// twice.
        /// </summary>
        public void OnQuitGameFromPauseMenu()
        {
            HarvestSurvivingPopulation(GameView.Instance.LevelView.CurrentLayer);
        }

        /// <summary>
        /// Resets each entry before clearing, so any LevelPopulation handed out earlier, through
        /// OnPopulationSpawned or LevelPopulationList, is reset too.
        /// </summary>
        [AfterDelete]
        [BeforeLoad]
        public void ResetPopulation()
        {
            foreach (var levelPopulation in _levelPopulationList.Values)
            {
                levelPopulation.ResetPopulation();
            }
            _levelPopulationList.Clear();
            _countedLevels.Clear();
        }

        /// <summary>
        /// A level counts once when its factor is below 0.3 now but was at least 0.3 when last
        /// spawned. Example: spawned at 0.5 (Last becomes 0.5), then harvested with 2 of 10
        /// primaries left gives 0.2, so the next check increments the stat. _countedLevels stops
        /// repeats until the level is spawned again.
        /// </summary>
        protected void CheckAchievements()
        {
            foreach (int level in _levelPopulationList.Keys)
            {
                if (_levelPopulationList[level].LevelPopulationFactor < 0.3
                    && _levelPopulationList[level].LastLevelPopulationFactor >= 0.3
                    && !_countedLevels.Contains(level))
                {
                    _countedLevels.Add(level);
                    GameView.Instance.StatManager.Inventory.GetStatData("LEVELPOPULATION_UNDER_3_", true).Increment(1);
                }
            }
        }

        protected void SpawnPopulation(int level)
        {
            // Spawning only moves to deeper levels: after level 3, requests for levels up to 3 are
            // ignored until the guard is reset.
            if (_alreadySpawned >= level)
            {
                return;
            }
            GameObject levelObject = GetLevelObject(level);
            // Set before the null check, so a level whose object is missing is still marked as
            // spawned.
            _alreadySpawned = level;
            if (levelObject != null)
            {
                Level layer = levelObject.GetComponent<Level>();
                // Includes inactive spawners; their count becomes the level's NumMaxFishes.
                IPlaceHolderSpawner[] spawners = layer.FishContainer.GetComponentsInChildren<IPlaceHolderSpawner>(true);
                if (!_levelPopulationList.ContainsKey(level))
                {
                    _levelPopulationList[level] = new LevelPopulation();
                }
                _levelPopulationList[level].SpawnPopulation(spawners);
                // Lets the achievement count this level again after it has been repopulated.
                _countedLevels.Remove(level);
                if (OnPopulationSpawned != null)
                {
                    OnPopulationSpawned(this, _levelPopulationList[level]);
                }
            }
        }

        /// <summary>
        /// Tries the name Unity gives an instantiated copy, with "(Clone)" appended, before the
        /// plain name; sandbox mode uses its own prefix.
        /// </summary>
        private static GameObject GetLevelObject(int level)
        {
            string levelPrefix = GameModeSettings.Instance.LoadSandbox
                ? "SandboxLevel"
                : GameModeSettings.Current.LevelPrefix;

            var tmpName = string.Format(levelPrefix + "{0}(Clone)", level);
            var o = GameObject.Find(tmpName);
            if (o == null)
            {
                tmpName = string.Format(levelPrefix + "{0}", level);
                o = GameObject.Find(tmpName);
            }
            return o;
        }

        protected void HarvestSurvivingPopulation(int level)
        {
            // Same forward-only guard as spawning, but set only after the level object is found,
            // so a missing level can still be harvested on a later call.
            if (_alreadyHarvested >= level)
            {
                return;
            }
            var layerObj = GetLevelObject(level);
            if (layerObj == null)
            {
                return;
            }
            _alreadyHarvested = level;
            // Fish still alive on that level, handed over so the unhooked ones can be destroyed.
            var fishAliveForLevel = GameView.Instance.LevelView.ActorManager.GetFishesAliveForLevel(level).Cast<ISkyActorView>().ToArray();
            if (_levelPopulationList != null && _levelPopulationList.ContainsKey(level))
            {
                _levelPopulationList[level].HarvestSurvivingPopulation(fishAliveForLevel);
            }
        }

        private int _alreadyHarvested = -1;
        private int _alreadySpawned = -1;
        private Dictionary<int, LevelPopulation> _levelPopulationList = new Dictionary<int, LevelPopulation>();
        private readonly HashSet<int> _countedLevels = new HashSet<int>();
        private bool _isDisposed;

        public Dictionary<int, LevelPopulation> LevelPopulationList
        {
            get { return _levelPopulationList; }
        }
    }

    /// <summary>
    /// Caps both factors at 1 on save; the loading constructor of LevelPopulation also clamps the
    /// lower end.
    /// </summary>
    [Serializable]
    public class FishPopulationSaveItem
    {
        public FishPopulationSaveItem(int level, float factor, float secondaryFactor)
        {
            Level = level;
            LevelPopulationFactor = Mathf.Min(1f, factor);
            SecondaryPopulationFactor = Mathf.Min(1f, secondaryFactor);
        }
        public int Level { get; private set; }
        public float LevelPopulationFactor { get; private set; }
        public float SecondaryPopulationFactor { get; private set; }
    }

    /// <summary>
    /// Factors are fractions of NumMaxFishes. SecondaryPopulationFactor is stored as a cumulative
    /// level that includes the primary factor, and RealSecondaryPopulationFactor is the part above
    /// it.
    /// </summary>
    public class LevelPopulation
    {
        /// <summary>
        /// Survivor counts set by SpawnPopulation and lowered by the Decrease methods; harvesting
        /// divides them by NumMaxFishes.
        /// </summary>
        private int _primarySurvived;
        private int _secondarySurvived;
        /// <summary>
        /// SpawnMultiplier of the layer at spawn time, or 1; the harvest divides by it so the
        /// secondary factor stays on the same scale.
        /// </summary>
        private float _secondaryMultiplier;

        /// <summary>
        /// A fresh level starts full; the last secondary value is the real part, 0 here because
        /// both factors are 1.
        /// </summary>
        public LevelPopulation()
        {
            LevelPopulationFactor = 1f;
            SecondaryPopulationFactor = 1f;
            LastLevelPopulationFactor = LevelPopulationFactor;
            LastLevelSecondaryPopulationFactor = RealSecondaryPopulationFactor;
        }

        /// <summary>
        /// Clamps loaded values to 0 to 1; the last values start equal to the loaded ones.
        /// </summary>
        public LevelPopulation(float factor, float secondaryFactor)
        {
            factor = Mathf.Clamp(factor, 0f, 1f);
            factor = Math.Min(1f, factor);
            LevelPopulationFactor = factor;
            LastLevelPopulationFactor = LevelPopulationFactor;
            secondaryFactor = Mathf.Clamp(secondaryFactor, 0f, 1f);
            SecondaryPopulationFactor = secondaryFactor;
            LastLevelSecondaryPopulationFactor = SecondaryPopulationFactor;
        }

        public int NumMaxFishes { get; private set; }

        public int SpawnedNumber { get; set; }

        public float LevelPopulationFactor { get; private set; }

        public float SecondaryPopulationFactor { get; set; }

        /// <summary>
        /// Example: primary 0.4 and secondary 0.7 give 0.3; a secondary below the primary gives 0.
        /// </summary>
        public float RealSecondaryPopulationFactor
        {
            get { return Mathf.Max(0, SecondaryPopulationFactor - LevelPopulationFactor); }
        }

        public float LastLevelPopulationFactor { get; private set; }

        public float LastLevelSecondaryPopulationFactor { get; private set; }

        /// <summary>
        /// Share of the spawned maximum still counted as alive.
        /// </summary>
        public float CurrentPrimaryFactor
        {
            get { return (float)_primarySurvived / (float)NumMaxFishes; }
        }

        /// <summary>
        /// Same formula the harvest stores into SecondaryPopulationFactor, read live. Example:
        /// primary factor 0.5, 3 secondary survivors, multiplier 1 and 10 spawners give 0.8.
        /// Returns 0 without a level view or when the current layer has no secondary species.
        /// </summary>
        public float CurrentSecondaryFactor
        {
            get
            {
                if (GameView.Instance.LevelView == null)
                {
                    return 0;
                }
                SecondarySpeciesData data = SecondarySpeciesLayers.Instance[GameView.Instance.LevelView.CurrentLayer];
                if (data != null && data.Species.Count > 0)
                {
                    return LevelPopulationFactor + _secondarySurvived / (data.SpawnMultiplier * NumMaxFishes);
                }
                return 0;
            }
        }

        /// <summary>
        /// Floored at 0 so extra calls cannot drive the count negative.
        /// </summary>
        public void DecreasePrimary()
        {
            _primarySurvived = Mathf.Max(0, _primarySurvived - 1);
        }

        public void DecreaseSecondary()
        {
            _secondarySurvived = Mathf.Max(0, _secondarySurvived - 1);
        }

        /// <summary>
        /// Must run before harvesting, since it sets NumMaxFishes. Example: 10 spawners, primary
        /// 0.5 and secondary 0.9 regrow to 0.75 and 1; primary survivors are floor(10 × 0.75) = 7
        /// and secondary floor(10 × 1 × 0.25) = 2, so 9 fish are spawned.
        /// </summary>
        public void SpawnPopulation(IPlaceHolderSpawner[] spawners)
        {
            NumMaxFishes = spawners.Length;
            SpawnedNumber = 0;
            DoFishRegrow();
            SecondarySpeciesData secondaryData = SecondarySpeciesLayers.Instance[GameView.Instance.LevelView.CurrentLayer];

            _secondaryMultiplier = 1f;
            if (secondaryData != null)
            {
                _secondaryMultiplier = secondaryData.SpawnMultiplier;
            }

            _primarySurvived = Mathf.FloorToInt(NumMaxFishes * LevelPopulationFactor);
            _secondarySurvived = Mathf.FloorToInt(NumMaxFishes * _secondaryMultiplier * RealSecondaryPopulationFactor);
            var totalSpawns = _primarySurvived + _secondarySurvived;
            SpawnManger.Instance.SpawnFishes(spawners, totalSpawns);
        }

        /// <summary>
        /// Records the pre-growth factors as the last values, then adds 0.25 to each factor above
        /// 0.05, capped at 1. A factor at or below 0.05, such as 0, stays put, so a nearly wiped
        /// population does not recover.
        /// </summary>
        private void DoFishRegrow()
        {
            LastLevelPopulationFactor = Mathf.Max(0, LevelPopulationFactor);
            LastLevelSecondaryPopulationFactor = Mathf.Max(0, SecondaryPopulationFactor);
            if (LevelPopulationFactor > 0.05f)
            {
                LevelPopulationFactor += 0.25f;
                LevelPopulationFactor = Mathf.Min(1, LevelPopulationFactor);
            }
            if (SecondaryPopulationFactor > 0.05f)
            {
                SecondaryPopulationFactor += 0.25f;
                SecondaryPopulationFactor = Mathf.Min(1, SecondaryPopulationFactor);
            }
        }

        public void HarvestSurvivingPopulation(ISkyActorView[] survivedFishes)
        {
            // Skips levels never spawned or since reset, where NumMaxFishes is 0, avoiding a
            // division by zero.
            if (NumMaxFishes <= 0.0f)
                return;
            // Must run before the primary factor is overwritten, since the secondary is stacked on
            // the primary factor as it stood after regrowth. Example: primary 0.75, 5 of 10
            // primaries and 1 secondary left, multiplier 1, gives secondary 0.85 and primary 0.5.
            SecondaryPopulationFactor = LevelPopulationFactor + _secondarySurvived / (_secondaryMultiplier * NumMaxFishes);
            LevelPopulationFactor = (float)_primarySurvived / (float)NumMaxFishes;

            foreach (ISkyActorView item in survivedFishes)
            {
                // Hooked fish are kept; any exception, such as from an item that is not a
                // FishAIView, is swallowed so one entry does not stop the rest.
                try
                {
                    if (!item.IsHooked)
                        GameObject.Destroy(((FishAIView)item).gameObject);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Setting NumMaxFishes to 0 blocks harvests until the next spawn; survivor counts and last
        /// values are left as they are.
        /// </summary>
        public void ResetPopulation()
        {
            NumMaxFishes = 0;
            LevelPopulationFactor = 1f;
            SecondaryPopulationFactor = 1f;
        }
    }

    /// <summary>
    /// One band of consecutive layers sharing secondary species; LayerCount is the band's length
    /// and SpawnMultiplier scales the secondary spawn count.
    /// </summary>
    [Serializable]

    public class SecondarySpeciesData
    {
        public int LayerCount = 4;
        public List<Transform> Species = new List<Transform>();
        public float SpawnMultiplier = 1f;
    }

    /// <summary>
    /// Scene singleton mapping a layer index to its band of secondary species.
    /// </summary>
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public class SecondarySpeciesLayers : MonoBehaviour
    {
        private static SecondarySpeciesLayers _instance;

        public static SecondarySpeciesLayers Instance
        {
            get { return _instance; }
        }

        [UsedImplicitly]
        private void Awake()
        {
            // A second instance removes only this component, keeping the first as Instance.
            if (_instance != null)
            {
                Destroy(this);
                return;
            }
            _instance = this;
        }

        public int StartFromLayer
        {
            get
            {
                return _startFromLayer;
            }
            set
            {
                _startFromLayer = value;
            }
        }

        public List<SecondarySpeciesData> SecondarySpecies
        {
            get
            {
                return _secondarySpecies;
            }
            set
            {
                _secondarySpecies = value;
            }
        }

        [SerializeField]
        private int _startFromLayer;

        /// <summary>
        /// Cache of the last indexer query and its answer.
        /// </summary>
        private SecondarySpeciesData _lastAnswer;
        private int _lastLayerQuery = -1;

        [SerializeField]
        private List<SecondarySpeciesData> _secondarySpecies = new List<SecondarySpeciesData>();

        /// <summary>
        /// Bands follow each other from StartFromLayer in list order. Example: start 2 with counts
        /// 4 and 3 gives layers 2 to 5 the first band, 6 to 8 the second, and 9 and above null. The
        /// list needs at least one entry for any layer at or after the start. A repeated query for
        /// the same layer returns the cached answer.
        /// </summary>
        public SecondarySpeciesData this[int layer]
        {
            get
            {
                if (layer < _startFromLayer)
                {
                    return null;
                }
                if (_lastLayerQuery == layer)
                {
                    return _lastAnswer;
                }
                _lastLayerQuery = layer;
                SecondarySpeciesData data = _secondarySpecies[0];
                int totalLength = _startFromLayer + _secondarySpecies[0].LayerCount;
                for (int i = 1; i < _secondarySpecies.Count; i++)
                {
                    if (layer < totalLength)
                    {
                        break;
                    }
                    data = _secondarySpecies[i];
                    totalLength += data.LayerCount;
                }
                if (layer >= totalLength)
                {
                    _lastAnswer = null;
                    return null;
                }
                _lastAnswer = data;
                return data;
            }
        }

        public Transform GetRandomSpeciesFromLayer(int layer)
        {
            SecondarySpeciesData data = this[layer];
            if (data == null)
            {
                return null;
            }
            List<Transform> list = data.Species;
            if (list.Count > 0)
            {
                // The int overload of Range excludes its upper bound, so any index in the list can
                // be chosen.
                return list[UnityEngine.Random.Range(0, list.Count)];
            }
            return null;
        }
    }
}
