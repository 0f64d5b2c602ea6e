/*
 * Spawns an actor on a level layer chosen by chance. On LEVEL_RISE at layer 1,
 * DetermineActorSpawnLevel rolls which layer gets the actor; each LEVEL_RISE also picks a fresh
 * prefab. When the current layer matches the rolled one, Spawn schedules SpawnAtRandomPos after a
 * random delay. The game over, won, return home, crash home and main menu states reset the per-run
 * flag and the rolled layer. SpawnAtRandomPos places the prefab inside or just outside the layer's
 * ring, faces it toward the ring's centre, parents it under the level's "Enemies" object and
 * configures any Gunmetal trade interface.
 */
using System.Collections.Generic;
using UnityEngine;
using CydaNix.Util;
using Evdarel;
using Utils.Helpers;

[System.Serializable]
public class SpawnSettings
{
    public int Layer;
    /// <summary>
    /// A chance in percent, compared by ShouldISpawn against a draw from RealRandom.Next(0, 100).
    /// </summary>
    [Range(0, 100)] public int SpawnProbability;

    [Header("Gunmetal Settings")] public string[] WeaponIDs;
    public int PriceToSwap = 100;
}

public class LayerBasedSpawner : MonoBehaviour
{
    private GameObject Prefab;
    //use when random prefabs are needed
    public GameObject[] RandomPrefabs;
    [Header("Spawn Settings")] public List<SpawnSettings> SpawnOnLayers;

    /// <summary>
    /// Set when a spawn batch starts; LEVEL_RISE is ignored while it is set and the ending states
    /// clear it, which limits spawning to one batch per run.
    /// </summary>
    private bool _runSpawned = false;

    public enum SpawnTypeEnum
    {
        OUTSIDE_LEVEL,
        INSIDE_LEVEL
    }

    public int MinWaitTimeToSpawn;
    public int MaxWaitTimeToSpawn;

    public bool SpawnOnlyOncePerGame = true;

    //estimated count of spawns per game
    public int SpawnCount = 1;

    /// <summary>
    /// With SpawnOnlyOncePerGame, the first Spawn call sets this and later calls return early while
    /// it stays set.
    /// </summary>
    protected bool spawned;

    public bool SpawnInCoop => spawnInCoop;
    [SerializeField] private bool spawnInCoop = false;

    public SpawnTypeEnum SpawnType;

    /// <summary>
    /// -1 means no layer is pending; DetermineActorSpawnLevel also returns -1 when every roll
    /// fails.
    /// </summary>
    private int actorWillSpawnOnLevel = -1;

    //need to be near the level border
    public float SpawnMargin = 30.0f; //includeMargin

    void Awake()
    {
        Prefab = getRandomPrefab();

        // Forcing a single iteration matches Spawn, which would ignore every call after the first
        // anyway.
        if (SpawnOnlyOncePerGame)
            SpawnCount = 1;
    }


    public void OnEnable()
    {
        GameModel.AddOnGameStateChanged(OnGameStateChanged);
    }

    public void OnDisable()
    {
        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    protected float getRandomTime()
    {
        // Returned as a float because Invoke takes its delay in seconds.
        float randomTime = RealRandom.Next(MinWaitTimeToSpawn, MaxWaitTimeToSpawn);
        return randomTime;
    }

    private GameObject getRandomPrefab()
    {
        int randomIndex = RealRandom.Next(0, RandomPrefabs.Length);
        return RandomPrefabs[randomIndex];
    }

    //returns true if probability has succeeded
    protected bool ShouldISpawn(int probability)
    {
        int randomNumber = RealRandom.Next(0, 100);
        // With probability 30, a draw of 12 succeeds and a draw of 45 fails.
        return randomNumber < probability;
    }

    //overrideable for specific determination within child classes
    protected virtual int DetermineActorSpawnLevel()
    {
        // Entries are rolled in list order and the first success wins, so later entries have lower
        // effective odds; two entries at 50 give the second only a 25% chance.
        foreach (SpawnSettings ss in SpawnOnLayers)
        {
            if (ShouldISpawn(ss.SpawnProbability))
            {
                return ss.Layer;
            }
        }

        return -1;
    }

    public void OnGameStateChanged(object sender, EventArgs<Evdarel.GameModel.State> e)
    {
        Evdarel.GameModel.State eventValue = e.Value;
        switch (eventValue)
        {
            case Evdarel.GameModel.State.LEVEL_RISE:

                // Tutorial and sandbox runs never spawn, and neither does a run that has already
                // started a batch.
                if (GameModeSettings.Instance.LoadTutorial || GameModeSettings.Instance.LoadSandbox || _runSpawned)
                {
                    return;
                }

                //determine on what level actor will spawn
                if (GameView.Instance.LevelView != null && GameView.Instance.LevelView.CurrentLayer == 1)
                {
                    actorWillSpawnOnLevel = DetermineActorSpawnLevel();
                }

                //set new actor
                Prefab = getRandomPrefab();

                if (GameView.Instance.LevelView != null &&
                    GameView.Instance.LevelView.CurrentLayer == actorWillSpawnOnLevel)
                {
                    _runSpawned = true;

                    // Schedules SpawnCount delayed spawns, but when SpawnOnlyOncePerGame is set
                    // only the first call schedules anything.
                    for (int i = 0; i < SpawnCount; i++)
                    {
                        Spawn(getRandomTime());
                    }
                }

                break;
            case Evdarel.GameModel.State.PAUSE:
                break;
            case Evdarel.GameModel.State.GAME_OVER:
            case Evdarel.GameModel.State.GAME_WON:
            case Evdarel.GameModel.State.RETURN_HOME:
            case Evdarel.GameModel.State.CRASH_HOME:
            case Evdarel.GameModel.State.MAIN_MENU:
                // Clearing both values lets the next run roll and spawn afresh.
                _runSpawned = false;
                actorWillSpawnOnLevel = -1;
                break;
            case Evdarel.GameModel.State.STORY_SCREEN:
            case Evdarel.GameModel.State.SHOP:
                break;
        }
    }
    
    protected float getLevelRadius(int levelIndex)
    {
        // The radius grows linearly with the layer; for example, with Level_Radius 100 and
        // Level_Radius_Increase 50, layer 2 has radius 200.
        return PlayerSettings.Level_Radius + levelIndex * PlayerSettings.Level_Radius_Increase;
    }
    
    protected void Spawn(float waitTime)
    {
        // Returns before spawned is set, so a skipped coop call does not use up the single spawn.
        if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP && !SpawnInCoop)
        {
            return;
        }
        
        if (!spawned)
        {
            if (SpawnOnlyOncePerGame)
            {
                spawned = true;
            }

            // Invoke finds the method by its name string, so renaming SpawnAtRandomPos breaks the
            // delayed spawn silently.
            Invoke("SpawnAtRandomPos", waitTime);
        }
    }

    protected Vector3 getOutsideLevelPosition(int currentLayer)
    {
        Vector2 randomPos2D = Vector2.zero;
        int randomAngle = RealRandom.Next(0, 360);
        // Places the actor SpawnMargin beyond the layer's radius, at the layer's height of
        // Level_Y_Interval times the layer index.
        VectorHelper.PolarToCartesian(getLevelRadius(currentLayer) + SpawnMargin, randomAngle, out randomPos2D);

        Vector3 randomPos = new Vector3(randomPos2D.x, PlayerSettings.Level_Y_Interval * currentLayer,
            randomPos2D.y);
        return randomPos;
    }

    protected Vector3 getInsideLevelPosition(int currentLayer)
    {
        Vector2 randomPos2D = Vector2.zero;
        int randomAngle = RealRandom.Next(0, 360);
        // The distance from the centre is drawn between 20 and the rounded layer radius, so actors
        // never spawn right at the centre.
        float randomRadius = RealRandom.Next(20, Mathf.RoundToInt(getLevelRadius(currentLayer)));
        VectorHelper.PolarToCartesian(randomRadius, randomAngle, out randomPos2D);

        Vector3 randomPos = new Vector3(randomPos2D.x, PlayerSettings.Level_Y_Interval * currentLayer,
            randomPos2D.y);
        return randomPos;
    }

    public virtual void SpawnAtRandomPos()
    {
        int currentLayer = GameView.Instance.LevelView.CurrentLayer;

        // get settings for this
        SpawnSettings mySpawnSettings = SpawnOnLayers.Find(s => s.Layer.Equals(currentLayer)) ??
                                        SpawnOnLayers.Find(s => s.Layer.Equals(actorWillSpawnOnLevel));

        Vector3 randomPos = Vector3.zero;

        switch (SpawnType)
        {
            case SpawnTypeEnum.OUTSIDE_LEVEL:
                randomPos = getOutsideLevelPosition(currentLayer);
                break;
            case SpawnTypeEnum.INSIDE_LEVEL:
                randomPos = getInsideLevelPosition(currentLayer);
                break;
            default:
                randomPos = getInsideLevelPosition(currentLayer);
                break;
        }


        // Points at the layer's centre at the same height, so the actor faces inward horizontally.
        Vector3 lookAtDir = new Vector3(0.0f, PlayerSettings.Level_Y_Interval * currentLayer,
            0.0f) - randomPos;
        Quaternion lookRotation = Quaternion.LookRotation(lookAtDir, Vector2.up);

        GameObject spawn = Instantiate(Prefab, randomPos, lookRotation);

        //new way to find enemies of current level
        string levelNamePrefix = GameModeSettings.Current.LevelPrefix;
        if (GameModeSettings.Instance.LoadSandbox)
        {
            levelNamePrefix = "SandboxLevel";
        }
        else if (GameModeSettings.Instance.LoadTutorial)
        {
            levelNamePrefix = "TutorialLevel";
        }

        // Looks up an object named prefix plus layer, for example "SandboxLevel3", and its
        // "Enemies" child; both must exist when the delayed call fires.
        Transform parent =
            GameObject.Find(levelNamePrefix + GameView.Instance.LevelView.CurrentLayer).transform
                .Find("Enemies").transform;
        spawn.transform.SetParent(parent);

        // Clearing the rolled layer keeps a later LEVEL_RISE from matching it again in the same
        // run.
        actorWillSpawnOnLevel = -1;
        
        //Gunmetal Setup
        TradeInterfaceGunmetal tradeInterfaceGunmetal = spawn.GetComponent<TradeInterfaceGunmetal>();
        // Only prefabs with a trade interface get configured, and the weapon IDs and price are set
        // before Initalize runs.
        if (tradeInterfaceGunmetal != null && mySpawnSettings != null)
        {
            tradeInterfaceGunmetal.SetWeaponIDs(mySpawnSettings.WeaponIDs);
            tradeInterfaceGunmetal.SetSwapPrice(mySpawnSettings.PriceToSwap);

            tradeInterfaceGunmetal.Initalize();
        }
    }
}
