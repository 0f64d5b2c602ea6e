/*
 * Runs a rotating boss through stages picked by remaining health, with each stage looping a fixed
 * order of timed animation states. Each health change sheds energy cores through updateSpheres and
 * may enable a new stage. EnableStage either plays a shockwave coroutine first or goes straight to
 * EnableStageAfterShockwave, which turns on the stage's walls, eases both rotation speeds and
 * restarts the state loop. Update spins body and laser every frame and calls nextState when the
 * current state's time runs out. nextState sets armor, colliders, catcher radius and weapon locks
 * for the new state. On death, DestroyBossSSWhale sets the destroyed flag that stops stage and
 * state logic, breaks the meshes into physics pieces and schedules the end-game story.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CydaNix.Util;
using UnityEngine;
using Evdarel.Items;
using Rewired;
using System;

public class BossSSWhaleStateController : MonoBehaviour
{
    /// <summary>
    /// Passed to every EnergyWall as the last argument of SetUp in Start.
    /// </summary>
    [SerializeField] private bool bulletsPassEnergyWalls;
    /// <summary>
    /// When false, DestroyBossSSWhale explodes every mesh in the same frame; when true, it
    /// unparents them all and then explodes them one at a time with short random waits between
    /// them.
    /// </summary>
    [SerializeField] private bool sequencialEndExplode;


    [Header("W.H.A.L.E. Config")]
    [SerializeField] private Transform laser;
    [SerializeField] private Transform shockWaveObject;
    /// <summary>
    /// nextState sets its radius to 7 in VULNERABLE and to 10 in every other state.
    /// </summary>
    [SerializeField] private SphereCollider bulletCatcher;

    private Evdarel.DetachableManager detachableManager;
    /// <summary>
    /// Both events are static, so they are shared by every instance; this class subscribes to
    /// OnStateChanged itself in Start to recolor the state material.
    /// </summary>
    public static System.Action<BossSSWhaleStage> OnStageChanged;
    public static System.Action<AnimationStateEnum> OnStateChanged;
    EnergyWall[] allWalls;
    Animator myAnimator;

    /// <summary>
    /// Added to the laser's local Y rotation once per frame in Update, so it is degrees per frame;
    /// changed only by the easing and slow-down coroutines.
    /// </summary>
    private float currentLaserRotSpeed;
    /// <summary>
    /// Turns normalized time 0..1 into the blend factor used by both speed-change coroutines.
    /// </summary>
    [SerializeField] private AnimationCurve speedChangeEasing;

    public EnergyWall[] AllWalls
    {
        get
        {
            return this.allWalls;
        }
    }

    public int CurrentStage
    {
        get
        {
            return this.currentStage;
        }
    }

    public Evdarel.ISkyActorView MyAI
    {
        get
        {
            return this.myAI;
        }
    }

    /// <summary>
    /// onHealthChange scans from currentStage upward and keeps the last stage whose trigger is
    /// reached, so entries are meant to run from high LinearLifeTrigger to low.
    /// </summary>
    public BossSSWhaleStage[] Stages;

    /// <summary>
    /// Set only in EnableStageAfterShockwave, so it stays 0 until a stage is first enabled.
    /// </summary>
    private int currentStage;
    private float lastStateChanged;
    /// <summary>
    /// Starts at 0, so Update calls nextState with Stages[0] once Time.time passes zero, even
    /// though no stage has been enabled yet.
    /// </summary>
    private float nextStateChanged;
    /// <summary>
    /// Indexed by an AnimationStateEnum value cast to int; getStateMapping fills five slots.
    /// </summary>
    private string[] stateMapping;

    private Evdarel.ISkyActorView myAI;
    private Evdarel.GenericPlaneAIView myAIView;
    /// <summary>
    /// SetupWeapons spawns one weapon under each locator.
    /// </summary>
    [SerializeField] private Transform[] weaponLocators;
    [SerializeField] private string[] weapons;

    Collider myCollider;

    /// <summary>
    /// Filled by SetupWeapons; nextState locks every weapon and unlocks them only in WEAPONPODS.
    /// </summary>
    List<Evdarel.IWeaponView> spawnedWeapons;
    [Header("Detachables")]
    [SerializeField] private Transform[] sphereLocators;
    [SerializeField] private AnimationCurve ShockWaveChargeEasing;
    [SerializeField] private AnimationCurve ShockWaveDechargeEasing;
    /// <summary>
    /// Holds the latest shockwave particle so that a restarted shockwave can hide the previous one.
    /// </summary>
    private GameObject shockwaveParticle;
    [Header("State Colors")]
    [SerializeField] private Material stateVisualizingMaterial;
    [SerializeField] private Color laserColor;
    [SerializeField] private Color vulnerableColor;
    [SerializeField] private Color shockwaveColor;
    [SerializeField] private Color weaponpodsColor;

    /// <summary>
    /// Caches components and subscribes to the health and death events before Start runs, because
    /// Start uses myAI. The cast requires the AI component to be a GenericPlaneAIView. OnDestroy
    /// removes the same handlers.
    /// </summary>
    void Awake()
    {
        myCollider = GetComponent<Collider>();
        myAI = GetComponent<Evdarel.ISkyActorView>();
        myAI.OnHealthChanged += onHealthChange;

        getStateMapping();
        myAnimator = GetComponent<Animator>();
        allMeshRenderers = GetComponentsInChildren<MeshRenderer>();
        myAIView = (Evdarel.GenericPlaneAIView)myAI;
        myAIView.Model.OnDeath += onDeath;

    }

    /// <summary>
    /// Takes each wall's collider out of the AI's collider list. It must run after allWalls has
    /// been filled in Start.
    /// </summary>
    void removeCollidersFromAICollidersList()
    {
        foreach (var wall in allWalls)
        {
            myAI.MyColliders.Remove(wall.GetComponent<Collider>());
        }
    }
    void Start()
    {
        // Passing true also finds walls on inactive objects, so walls that start switched off are
        // still set up.
        allWalls = GetComponentsInChildren<EnergyWall>(true);
        removeCollidersFromAICollidersList();

        SetupWeapons();

        foreach (var wall in allWalls)
        {
            wall.SetUp(myAI, hardCollider, bounceFactor, damagePerEnergyCollision,bulletsPassEnergyWalls);
        }
        BossSSWhaleStateController.OnStateChanged += onStateChanged;
        BossSSWhaleStage stage = Stages[0];
        // initalStageEnable only switches every wall off and never reads the stage, so Stages[0]
        // is not marked as enabled here; walls stay off until a health change enables a stage.
        initalStageEnable(stage);
    }

    /// <summary>
    /// Records the boss's display name as defeated, then runs the full destruction sequence.
    /// </summary>
    void onDeath()
    {
        string displayName = GetComponentInChildren<EnemyNotifier>().DisplayName;
        Evdarel.GameView.Instance.GameStatusManager.AddDefeatedBoss(displayName);
        this.DestroyBossSSWhale();
    }

    [Header("Interaction Settings")]
    [SerializeField] private bool hardCollider = true;
    [SerializeField] private float bounceFactor = 1;
    [SerializeField] private float damagePerEnergyCollision = 5f;
    [SerializeField] private float stateChangeDuration = 3f;

    private float currentRotSpeed = 0.1f;

    bool destroyed;

    void showEndGame(float delay)
    {
        StartCoroutine(showEndGameRoutine(delay));
    }

    /// <summary>
    /// Waits delay seconds by adding up each frame's deltaTime, then either shows the end story or
    /// sets StoryExitState directly. In both cases StoryExitState is the state the game enters.
    /// </summary>
    IEnumerator showEndGameRoutine(float delay)
    {
        for(float f = 0; f < delay; f += UnityEngine.Time.deltaTime)
        {
            yield return null;
        }


        if(GameModeSettings.Current.ShowStoryScreen)
        {
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt(Evdarel.PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_ENDGAMESTORY.ToString(), 1);// 1 = storytext was displayed
            StoryScreenPanel.Instance.ShowStory(StoryPanelTypeEnum.GAMEEND_STORY, StoryExitState, FadeToBlackDuration);
        }
        else
        {
            Evdarel.GameView.Instance.SetGameState(StoryExitState);
        }
    }


    /// <summary>
    /// Seconds from destruction until showEndGameRoutine shows the story or sets the exit state.
    /// </summary>
    public float DelayToShowStry = 6;
    public float FadeToBlackDuration = 3f;
    [Header("EndGame Config")]
    public StoryPanelTypeEnum StoryToShow;
    public Evdarel.GameModel.State StoryExitState;
    /// <summary>
    /// The destroyed flag makes EnableStage, nextState and LooseEnergyCore return early if a
    /// coroutine reaches them later. Removing the handler keeps the static event from holding on to
    /// this instance.
    /// </summary>
    void OnDestroy()
    {
        this.destroyed = true;
        myAIView.Model.OnDeath -= onDeath;
        myAI.OnHealthChanged -= onHealthChange;
        BossSSWhaleStateController.OnStateChanged -= onStateChanged;
    }
    /// <summary>
    /// SHOCKWAVE and IDLE leave the color as it is here; launchShowckwave sets the shockwave color
    /// itself.
    /// </summary>
    void onStateChanged(AnimationStateEnum e)
    {
        switch (e)
        {
            case AnimationStateEnum.SHOCKWAVE:
                break;
            case AnimationStateEnum.LASER:
                stateVisualizingMaterial.SetColor("_EmissionColor", laserColor);
                break;
            case AnimationStateEnum.VULNERABLE:
                stateVisualizingMaterial.SetColor("_EmissionColor", vulnerableColor);
                break;
            case AnimationStateEnum.WEAPONPODS:
                stateVisualizingMaterial.SetColor("_EmissionColor", weaponpodsColor);
                break;
        }
    }
    /// <summary>
    /// For example, with MaxHealth 1000 and new health 505, life becomes 0.5. With triggers 1.0,
    /// 0.75, 0.5 and 0.25 and currentStage 0, stages 0, 1 and 2 qualify, and the loop keeps stage
    /// 2, so stage 1 is skipped. InverseLerp clamps life to 0..1. A stage that is already enabled
    /// makes EnableStage return, so further hits within the same band change nothing.
    /// </summary>
    void onHealthChange(System.Object sender, EventArgs<float> e)
    {
        var life = Mathf.InverseLerp(0, this.myAI.MaxHealth, e.Value - 5);

        BossSSWhaleStage nextStage = null;
        for (int i = this.currentStage; i < this.Stages.Length; i++)
        {
            if (life <= this.Stages[i].LinearLifeTrigger)
            {
                nextStage = this.Stages[i];
            }
        }
        // Cores are shed before the stage check, on every health change.
        updateSpheres();
        EnableStage(nextStage);
    }

    /// <summary>
    /// Makes the boss invulnerable until EnableStageAfterShockwave turns vulnerability back on. If
    /// a shockwave coroutine was cached, it is stopped and its scale and particle are reset before
    /// a new one starts, so the new coroutine is the only one driving shockWaveObject.
    /// </summary>
    void launchShowckwave(BossSSWhaleStage stage)
    {
        myAI.SetVulnearability(false);
        shockWaveObject.transform.localScale = Vector3.zero;
        shockWaveObject.gameObject.SetActive(true);

        if (stateChangeRoutineCache != null)
        {
            StopCoroutine(stateChangeRoutineCache);
            shockWaveObject.localScale = Vector3.zero;
            if (shockwaveParticle != null)
            {
                shockwaveParticle.SetActive(false);
            }
        }

        stateVisualizingMaterial.SetColor("_EmissionColor", shockwaveColor);

        shockwaveParticle = Evdarel.ParticleSpawner.Instance.RequestParticleWithReference(Evdarel.ParticleSpawner.ParticleType.BossShockwave, transform.position, this.transform );
        // The coroutine is cached so a later shockwave or DestroyBossSSWhale can stop it.
        stateChangeRoutineCache = growShockwaveRoutine(stage, shockwaveParticle);
        StartCoroutine(stateChangeRoutineCache);
    }

    [Header("Shockwave Configuration")]
    [SerializeField] private float ShockwaveChargetime = 3;
    [SerializeField] private float ShockwaveGrowSpeed = 1;
    [SerializeField] private float ShowckwaveFinalScale = 10;

    /// <summary>
    /// With ShockwaveChargetime 3, the particle system runs 4.5 s with 1.5 s lifetimes, and the
    /// routine waits 3 s. It then shrinks the particle over about one second along the decharge
    /// curve and hides it. Next it grows shockWaveObject by ShockwaveGrowSpeed on all three axes
    /// every frame, so the time this takes depends on frame rate. For example, a final scale of 10
    /// at speed 1 takes 10 frames. Finally it enables the stage.
    /// </summary>
    IEnumerator growShockwaveRoutine(BossSSWhaleStage stage, GameObject pfx)
    {
        var particlesystem = pfx.GetComponent<ParticleSystem>();
        particlesystem.Stop();

        var main = particlesystem.main;
        main.duration = ShockwaveChargetime+ ShockwaveChargetime/2;
        main.startLifetime = ShockwaveChargetime / 2;

        particlesystem.Play();
        var shape = particlesystem.shape;

        float targetParticleSize = 25;

        float time = 0;
        float curve = 0;

        shockwaveParticle.transform.localScale = Vector3.one;


        shape.radius = targetParticleSize;
        yield return new WaitForSeconds(ShockwaveChargetime);

        // i counts seconds from 0 to 1, so InverseLerp(0, 1, i) is just i.
        for (float i = 0; i < 1; i += Time.deltaTime)
        {
            time = Mathf.InverseLerp(0, 1, i);
            curve = ShockWaveDechargeEasing.Evaluate(time);
            shockwaveParticle.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, curve);

            yield return null;
        }
        shockwaveParticle.transform.localScale = Vector3.zero;

        shockwaveParticle.gameObject.SetActive(false);

        // Z ends at four tenths of the final scale; for example, 10 gives 4.
        Vector3 finalScale = new Vector3(ShowckwaveFinalScale, ShowckwaveFinalScale, ShowckwaveFinalScale / 10 * 4);
        Vector3 newScale = Vector3.zero;
        // The loop checks only x. Because z grows at the same rate as x, the snap to finalScale
        // afterwards is what sets z to its smaller value.
        while (shockWaveObject.localScale.x < finalScale.x)
        {
            newScale += new Vector3(ShockwaveGrowSpeed, ShockwaveGrowSpeed, ShockwaveGrowSpeed);
            shockWaveObject.localScale = newScale;
            yield return null;
        }

        shockWaveObject.localScale = finalScale;
        shockWaveObject.gameObject.SetActive(false);

        EnableStageAfterShockwave(stage);
    }

    /// <summary>
    /// IDLE and WEAPONPODS play the same animator state, but nextState still sets them up
    /// differently.
    /// </summary>
    void getStateMapping()
    {
        stateMapping = new string[5];
        stateMapping[(int)AnimationStateEnum.IDLE] = "Boss4_State_Weaponpods";
        stateMapping[(int)AnimationStateEnum.LASER] = "Boss4_State_RotatingLaser";
        stateMapping[(int)AnimationStateEnum.VULNERABLE] = "Boss4_State_Vulnerable";
        stateMapping[(int)AnimationStateEnum.SHOCKWAVE] = "Boss4_State_Shockwaver";
        stateMapping[(int)AnimationStateEnum.WEAPONPODS] = "Boss4_State_Weaponpods";

    }

    /// <summary>
    /// The index must be a valid position in Stages.
    /// </summary>
    public void EnableStage(int stage, bool doShockWave = true)
    {
        EnableStage(this.Stages[stage], doShockWave);
    }

    void initalStageEnable(BossSSWhaleStage stage)
    {
        for (int j = 0; j < allWalls.Length; j++)
        {
            allWalls[j].Deactivate();
        }
    }

    /// <summary>
    /// The checks return on a destroyed boss, on a null stage (when onHealthChange found no match)
    /// and on a stage that has already run, so each stage starts at most once. The stage is marked
    /// before the shockwave so that health changes during the shockwave do not start it again.
    /// </summary>
    public void EnableStage(BossSSWhaleStage stage, bool doShockWave = true)
    {
        if (this.destroyed)
        {
            return;
        }
        if (stage == null)
        {
            return;
        }

        if (stage.StageEnabled)
        {
            return;
        }

        stage.StageEnabled = true;


        for (int i = 0; i < allWalls.Length; i++)
        {
            allWalls[i].Deactivate();
        }
        

        if(doShockWave)
        {
            launchShowckwave(stage);
        }
        else
        {
            EnableStageAfterShockwave(stage);
        }


    }

    /// <summary>
    /// The order matters here. currentStateIndex is set to -1 so that nextState's increment starts
    /// at StateOrder[0], and currentStage must be set before nextState reads it. IndexOf compares
    /// references, so the stage must be an element of Stages.
    /// </summary>
    void EnableStageAfterShockwave(BossSSWhaleStage stage)
    {
        myAI.SetVulnearability(true);

        for (int j = 0; j < stage.ActiveWalls.Length; j++)
        {
            stage.ActiveWalls[j].Activate();
        }

        this.changeSpeed(stage.RotationSpeedAndDirection);
        this.changeLaserSpeed(stage.LaserRotationSpeedAndDirection);
        this.currentStateIndex = -1;
        this.currentStage = Stages.ToList().IndexOf(stage);
        this.nextState();
        if (BossSSWhaleStateController.OnStageChanged != null)
        {
            BossSSWhaleStateController.OnStageChanged(stage);
        }
    }

    /// <summary>
    /// Rotation comes before the destroyed check, so after death the body and laser keep turning
    /// while slowDownRotation brings them to a stop. Only the state loop halts.
    /// </summary>
    void Update()
    {
        this.transform.Rotate(new Vector3(0, this.currentRotSpeed, 0));
        this.laser.Rotate(new Vector3(0, this.currentLaserRotSpeed, 0));
        if (this.destroyed)
        {
            return;
        }
        if (Time.time > nextStateChanged)
        {
            nextState();
        }
    }

    private int currentStateIndex = -1;

    void nextState()
    {
        if (this.destroyed)
        {
            return;
        }
        BossSSWhaleStage stage = this.Stages[this.currentStage];
        // The index wraps: with three states, index 2 moves to 0. StateOrder needs at least one
        // entry, because the modulo divides by its length.
        this.currentStateIndex = (this.currentStateIndex + 1) % stage.StateOrder.Length;
        int stateNumber = (int)stage.StateOrder[this.currentStateIndex];
        string stateName = this.stateMapping[stateNumber];
        // Animator.CrossFade treats this value as a normalized transition duration, which is a
        // fraction of the state's length rather than seconds.
        this.myAnimator.CrossFade(stateName, this.stateChangeDuration);
        this.lastStateChanged = UnityEngine.Time.time;
        this.nextStateChanged = this.lastStateChanged + stage.GetStateDuration(stage.StateOrder[this.currentStateIndex]);

        AnimationStateEnum state = stage.StateOrder[this.currentStateIndex];
        // Each state first resets to a baseline: weapons locked, main collider on, pod colliders
        // off. The switch below then opens only what that state needs.
        foreach(var weapon in spawnedWeapons)
        {
            weapon.SetLock(true);
        }
        myCollider.enabled = true;
        foreach(var pod in sphereLocators)
        {
            if(pod == null)
            {
                continue;
            }
            var podcol = pod.GetComponentInChildren<Collider>();
            if(podcol != null)
            {
                podcol.enabled = false;
            }
        }
        switch (state)
        {
            case AnimationStateEnum.IDLE:
                bulletCatcher.radius = 10;
                myAI.ToggleArmor(true);
                break;

            case AnimationStateEnum.LASER:
                bulletCatcher.radius = 10;
                myAI.ToggleArmor(true);
                break;

            // Armor and the main collider go off, and the pod colliders come on, so among these
            // colliders only the pods can be hit.
            case AnimationStateEnum.VULNERABLE:
                bulletCatcher.radius = 7;
                myAI.ToggleArmor(false);
                myCollider.enabled = false;
                foreach (var pod in sphereLocators)
                {
                    if (pod == null)
                    {
                        continue;
                    }
                    var podcol = pod.GetComponentInChildren<Collider>();
                    if (podcol != null)
                    {
                        podcol.enabled = true;
                    }
                }
                break;

            case AnimationStateEnum.SHOCKWAVE:
                bulletCatcher.radius = 10;
                myAI.ToggleArmor(true);
                break;

            case AnimationStateEnum.WEAPONPODS:
                bulletCatcher.radius = 10;
                myAI.ToggleArmor(true);
                foreach(var weapon in spawnedWeapons)
                {
                    weapon.SetLock(false);
                }
                break;
        }


        // Raised after the state has been applied, so subscribers such as onStateChanged see the
        // finished setup.
        if (BossSSWhaleStateController.OnStateChanged != null)
        {
            BossSSWhaleStateController.OnStateChanged(stage.StateOrder[this.currentStateIndex]);
        }

    }


    System.Collections.IEnumerator stateChangeRoutineCache;

    /// <summary>
    /// Stops the running easing so that two coroutines never write currentRotSpeed at once. The new
    /// easing starts from the current speed, so an interrupted change carries on from where it was.
    /// </summary>
    private void changeSpeed(float targetSpeed)
    {
        if (this.routineCache != null)
        {
            this.StopCoroutine(this.routineCache);
        }
        this.routineCache = this.changeSpeedRoutine(targetSpeed);
        this.StartCoroutine(this.routineCache);
    }

    [SerializeField] private float speedChangeDuration = 1f;

    /// <summary>
    /// For example, easing from 0.1 to 1 with a linear curve gives 0.55 at the halfway point. The
    /// final assignment is needed because the loop exits before i reaches the duration.
    /// </summary>
    private IEnumerator changeSpeedRoutine(float targetSpeed)
    {
        float startSpeed = this.currentRotSpeed;
        for (float i = 0; i < this.speedChangeDuration; i += Time.deltaTime)
        {
            float f = Mathf.InverseLerp(0, this.speedChangeDuration, i);
            f = this.speedChangeEasing.Evaluate(f); ;
            this.currentRotSpeed = Mathf.Lerp(startSpeed, targetSpeed, f);
            yield return null;
        }

        this.currentRotSpeed = targetSpeed;
    }


    System.Collections.IEnumerator routineCache;

    System.Collections.IEnumerator laserRoutineCache;

    /// <summary>
    /// Same as changeSpeed, but for the laser, with its own cached coroutine.
    /// </summary>
    void changeLaserSpeed(float targetSpeed)
    {
        if (this.laserRoutineCache != null)
        {
            this.StopCoroutine(this.laserRoutineCache);
        }
        this.laserRoutineCache = this.changeLaserSpeedRoutine(targetSpeed);
        this.StartCoroutine(this.laserRoutineCache);
    }

    IEnumerator changeLaserSpeedRoutine(float targetSpeed)
    {
        float startSpeed = this.currentLaserRotSpeed;
        for (float i = 0; i < this.speedChangeDuration; i += Time.deltaTime)
        {
            float f = Mathf.InverseLerp(0, this.speedChangeDuration, i);
            f = this.speedChangeEasing.Evaluate(f); ;
            this.currentLaserRotSpeed = Mathf.Lerp(startSpeed, targetSpeed, f);
            yield return null;
        }

        this.currentLaserRotSpeed = targetSpeed;
    }

    /// <summary>
    /// For each locator, it looks up the item by ID and places the weapon prefab under the locator,
    /// then places the item's game model under that weapon. It configures the weapon view as a
    /// continuously shooting primary weapon with frozen rotation. Finally it moves the children of
    /// the locator's parent whose names contain "WM_ME" under the weapon.
    /// </summary>
    void SetupWeapons()
    {
        spawnedWeapons = new List<Evdarel.IWeaponView>();
        int weaponCounter = 0;
        foreach (Transform locator in weaponLocators)
        {
            Evdarel.Items.RepositoryItem weaponItem = Evdarel.GameView.Instance.Inventory.GetItemByID(weapons[weaponCounter]);
            //add weapon prefab to spawner
            Transform weaponSpawner = AddPrefab(weaponItem.prefab, locator);

            //add gameprefab to spawner
            Transform gameModel = AddPrefab(weaponItem.model.gamePrefab, weaponSpawner);

            Evdarel.IWeaponView weaponView = weaponSpawner.gameObject.GetComponent<Evdarel.IWeaponView>();
            weaponView.RotationFrozen = true;
            weaponView.ContinuousShooting = true;
            spawnedWeapons.Add(weaponView);
            weaponView.SetOwner(myAI);
            weaponView.Setup(Evdarel.WeaponModel.WeaponSlot.PRIMARY, gameModel);

            //set child locator transform as parent
            var locatorChilds = locator.parent.GetComponentsInChildren<Transform>();
            for (int i = 0; i < locatorChilds.Length; i++)
            {
                if (locatorChilds[i].name.Contains("WM_ME"))
                {

                    locatorChilds[i].SetParent(weaponSpawner);
                }
            }

            // Moves to the next ID while one is left. After that, the expression below decides the
            // index; with two IDs and four locators, the indices used are 0, 1, 1, 1.
            if (weaponCounter + 1 < this.weapons.Length)
            {
                weaponCounter++;
            }
            else
            {
                weaponCounter = (weaponCounter + 1) % weaponLocators.Length - 1;
            }
        }
    }
    /// <summary>
    /// Not cached, so changeSpeed cannot stop it.
    /// </summary>
    void slowDownRotation(float duration)
    {
        this.StartCoroutine(this.slowDownRotationRoutine(duration));
    }
    /// <summary>
    /// Lowers body and laser speeds to zero along a straight line, with no easing curve, from the
    /// speeds they had when it started.
    /// </summary>
    IEnumerator slowDownRotationRoutine(float duration)
    {
        float target = 0;
        float rot1 = this.currentRotSpeed;
        float rot2 = this.currentLaserRotSpeed;
        for (float i = 0; i < duration; i += Time.deltaTime)
        {
            float f = Mathf.InverseLerp(0, duration, i);
            this.currentRotSpeed = Mathf.Lerp(rot1, target, f);
            this.currentLaserRotSpeed = Mathf.Lerp(rot2, target, f);
            yield return null;
        }
        this.currentRotSpeed = target;
        this.currentLaserRotSpeed = target;
    }

    /// <summary>
    /// GetComponentsInChildren leaves out inactive objects by default, so only colliders that are
    /// currently active get disabled.
    /// </summary>
    void disableAllColliders()
    {
        var bossColliders = GetComponentsInChildren<Collider>();
        foreach (var col in bossColliders)
        {
            if (col == null)
            {
                continue;
            }
            col.enabled = false;
        }
    }


    /// <summary>
    /// Applies a large negative health change through the AI, so the normal health and death
    /// handlers run.
    /// </summary>
    public void DestroyBossSSWhaleEditor()
    {
        myAI.AddHealth(-10000);
    }

    public void DestroyBossSSWhale()
    {
        // The GameObject stays as the falling wreck: from its death on, no stage, state or core change.
        this.destroyed = true;

        // Stops the shockwave before it can reach EnableStageAfterShockwave.
        if (stateChangeRoutineCache != null)
        {
            StopCoroutine(stateChangeRoutineCache);
            shockWaveObject.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        }

        this.slowDownRotation(5);
        EnemyNotifier enemyNotifier= GetComponentInChildren<EnemyNotifier>();

        foreach (EnergyWall wall in allWalls)
        {
            wall.Deactivate();
        }

        disableAllColliders();
        

        showEndGame(DelayToShowStry);

        Evdarel.HarpoonGunView harpoon = null;
        // In co-op, the harpoon comes from the co-op player's station; otherwise it comes from
        // Player0. It is detached only when that player is hooked.
        if(Evdarel.GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
        {
            if (Evdarel.GameView.Instance.LevelView.Player0.Hooked != null)
            {
                harpoon = (Evdarel.HarpoonGunView)Evdarel.GameView.Instance.LevelView.Player0.Harpoon;
            }
        }
        else
        {
            if(Evdarel.GameView.Instance.LevelView.PlayerCoop.Hooked != null)
            {
                harpoon = (Evdarel.GameView.Instance.LevelView.PlayerCoop.HarpoonStation as Evdarel.HarpoonStation).Harpoon;
            }
        }
        if(harpoon != null)
        {
            harpoon.DetachRope();
        }
        // Unity destroys objects at the end of the frame, so the rest of this method can still use
        // myAI.
        UnityEngine.Object.Destroy(this.myAIView);

        Evdarel.ParticleSpawner.Instance.RequestParticleWithReference(Evdarel.ParticleSpawner.ParticleType.NukeExplode, this.transform.position);




        // Each mesh has a 0.5 chance of spawning an explosion particle. The same force of 3 drives
        // the downward impulse, the torque and the mesh pushes.
        float explosionChance = 0.5f;
        float explosionForce = 3;


        Evdarel.IWeaponView[] weapons = this.GetComponentsInChildren<Evdarel.IWeaponView>();
        foreach (Evdarel.IWeaponView weapon in weapons)
        {
            weapon.CanShoot = false;
        }

        this.myAI.myRigidbody.isKinematic = false;
        this.myAI.myRigidbody.useGravity = true;
        this.myAI.myRigidbody.AddForce(Vector3.up * -1 * explosionForce, ForceMode.Impulse);
        myAI.myRigidbody.AddTorque(new Vector3(
        RealRandom.Next(-1, 1),
        RealRandom.Next(0, 1),
        RealRandom.Next(-1, 1)) * explosionForce, ForceMode.Impulse);


        // allMeshRenderers was collected in Awake, so it holds only renderers that were active
        // then.
        if(!sequencialEndExplode && allMeshRenderers != null)
        {
            foreach (MeshRenderer mr in allMeshRenderers)
            {
                if (mr == null)
                {
                    continue;
                }
                explodeSingleMesh(mr, explosionForce, explosionChance);
            }
        }
        else
        {
            // Unparenting everything first means pieces still waiting for their turn no longer
            // move with the falling body.
            unparentAllMeshes();
            sequencialExplode(explosionForce, explosionChance, 0.05f, 0.08f);
        }





        Evdarel.IWeaponView[] detachables = this.myAI.myTransform.gameObject.GetComponentsInChildren<Evdarel.IWeaponView>();
        foreach (Evdarel.IWeaponView weapon in detachables)
        {
            weapon.DestroyWeapon();
        }

        UnityEngine.Object.Destroy(enemyNotifier.gameObject);
    }

    void unparentAllMeshes()
    {
        foreach (MeshRenderer mr in allMeshRenderers)
        {
            if (mr == null)
            {
                continue;
            }
            mr.transform.SetParent(null);
        }
    }

    void sequencialExplode(float explosionForce,float explosionChance, float minDelay, float maxDelay)
    {
        StartCoroutine(sequencialExplodeRoutine(  explosionForce, explosionChance,  minDelay,  maxDelay));
    }

    /// <summary>
    /// Each wait comes from RealRandom.Next with minDelay and maxDelay. explodeSingleMesh skips
    /// renderers that have already been destroyed.
    /// </summary>
    IEnumerator sequencialExplodeRoutine(float explosionForce,float explosionChance, float minDelay, float maxDelay)
    {
        foreach (MeshRenderer mr in allMeshRenderers)
        {
            explodeSingleMesh(mr, explosionForce, explosionChance);
            yield return new WaitForSeconds(RealRandom.Next(minDelay, maxDelay));
        }
    }

    /// <summary>
    /// Reuses or adds a Rigidbody, detaches the mesh and pushes it away from the boss's center. The
    /// y part is replaced by a random value times explosionForce, and x and z get random offsets.
    /// The force is scaled by the 0.5 mass, and the piece is destroyed after 20 seconds.
    /// </summary>
    void explodeSingleMesh(MeshRenderer mr,float explosionForce, float explosionChance)
    {
        if(mr == null)
        {
            return;
        }
        var rb = mr.gameObject.GetComponent<Rigidbody>();
        if(rb == null)
        {
            rb = mr.gameObject.AddComponent<Rigidbody>();
        }
        rb.mass = 0.5f;
        rb.isKinematic = true;
        rb.useGravity = true;
        mr.gameObject.transform.SetParent(null);

        rb.isKinematic = false;

        Vector3 direction = (mr.transform.position - this.transform.position).normalized;

        direction.y = RealRandom.Next(-5, 2) * explosionForce;
        direction.x += RealRandom.Next(-5, 5);
        direction.z += RealRandom.Next(-5, 5);

        
        Vector3 torqueDirection = direction.normalized;
        rb.AddForce(direction * explosionForce*rb.mass, ForceMode.Impulse);
        rb.AddRelativeTorque(torqueDirection * rb.mass, ForceMode.Impulse);
        float random = RealRandom.Next(0f, 1f);
        if (random < explosionChance)
        {
            Evdarel.ParticleSpawner.Instance.RequestParticleWithReference(Evdarel.ParticleSpawner.ParticleType.EnemyExplosion, mr.transform.position);
        }

        UnityEngine.Object.Destroy(mr.gameObject, 20);
    }

    /// <summary>
    /// Spawns at the origin, then SetParent resets the local position, rotation and scale, so the
    /// child sits exactly on the parent. Copying the name removes the "(Clone)" suffix that Unity
    /// adds.
    /// </summary>
    Transform AddPrefab(Transform prefab, Transform parent)
    {
        Transform child = Instantiate(prefab, Vector3.zero, parent.rotation);
        child.gameObject.name = prefab.gameObject.name;
        SetParent(child, parent);
        return child;
    }

    void SetParent(Transform child, Transform parent)
    {
        child.SetParent(parent);
        child.localPosition = Vector3.zero;
        child.localRotation = Quaternion.identity;
        child.localScale = Vector3.one;
    }


    /// <summary>
    /// Created on the first registration. Destroyed cores compare equal to null and count as lost.
    /// </summary>
    List<BossWhaleEnergyCore> myEnergyCores;
    /// <summary>
    /// Each core's bomb damage is one per-core share; for example, 1000 health across four locators
    /// gives 250.
    /// </summary>
    public void RegisterEnergyCore(BossWhaleEnergyCore core)
    {
        if (this.myEnergyCores == null)
        {
            this.myEnergyCores = new List<BossWhaleEnergyCore>();
        }
        core.SetDamageBomb(this.myAI.MaxHealth / sphereLocators.Length);
        this.myEnergyCores.Add(core);
    }

    /// <summary>
    /// Removes the core, takes health down to what the remaining cores allow, and moves to the next
    /// state at once, which cuts the current state short.
    /// </summary>
    public void LooseEnergyCore(BossWhaleEnergyCore core)
    {
        if (this.destroyed)
        {
            return;
        }
        if (this.myEnergyCores.Contains(core))
        {
            this.myEnergyCores.Remove(core);
        }
        updateLife();
        nextState();
    }


    /// <summary>
    /// The loop breaks after the first entry, so only the first list element is considered; if it
    /// is null, this call removes nothing.
    /// </summary>
    public void LooseEnergyCore()
    {
        BossWhaleEnergyCore tempCore = null;
        foreach (BossWhaleEnergyCore core in myEnergyCores)
        {
            if (core != null)
            {
                tempCore = core;
            }
            break;
        }
        if (tempCore != null)
        {
            if (this.myEnergyCores.Contains(tempCore))
            {
                this.myEnergyCores.Remove(tempCore);
            }
            // The health that took the core is already lost: it falls off without its bomb damage.
            tempCore.Detach(0);
            // Switches off the object three levels above the core, so the core must sit that deep
            // in its pod's hierarchy.
            tempCore.transform.parent.parent.parent.gameObject.SetActive(false);
        }
        updateLife();
    }


    int countRemainingCores()
    {
        int count = 0;
        for (int i = 0; i < myEnergyCores.Count; i++)
        {
            if (myEnergyCores[i] != null)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// For example, with MaxHealth 1000 and four locators, coreLife is 250. With four cores left,
    /// totalCoreLife is 1000. At health 480, CeilToInt(1.92) is 2, so 4 - 2 = 2 cores are lost.
    /// </summary>
    private void updateSpheres()
    {
        int currentLifes = countRemainingCores();
        float totalCoreLife = currentLifes * myAI.MaxHealth / sphereLocators.Length;
        float coreLife = myAI.MaxHealth / sphereLocators.Length;
        if (myAI.CurrentHealth < totalCoreLife)
        {
            int coreshit = Mathf.CeilToInt(myAI.CurrentHealth / coreLife);
            int cores = currentLifes - coreshit;
            for (int i = 0; i < cores; i++)
            {
                LooseEnergyCore();
            }
        }
    }


    /// <summary>
    /// If health is above what the remaining cores allow, the difference is dealt as damage
    /// credited to Player0. For example, with two of four cores left out of 1000, the cap is 500,
    /// so health of 620 takes 120 damage.
    /// </summary>
    void updateLife()
    {
        if (this.destroyed || MyAI == null || Evdarel.GameView.Instance.LevelView == null || Evdarel.GameView.Instance.LevelView.Player0 == null)
        {
            return;
        }
        float maxLife = myAI.MaxHealth / sphereLocators.Length * countRemainingCores();
        if (myAI.CurrentHealth > maxLife)
        {
            float damageValue = myAI.CurrentHealth - maxLife;
            if (Evdarel.GameView.Instance.LevelView != null && Evdarel.GameView.Instance.LevelView.Player0 != null)
            {
                if (myAI != null)
                {
                    myAI.GotAttackedBy(Evdarel.GameView.Instance.LevelView.Player0, damageValue, false);
                }
            }
        }
    }
    private UnityEngine.MeshRenderer[] allMeshRenderers;
}

/// <summary>
/// Serializable so the Stages array can be edited in the inspector. Unity does not serialize
/// properties, so StageEnabled starts out false each time the component loads.
/// </summary>
[System.Serializable]
public class BossSSWhaleStage
{
    public bool StageEnabled
    {
        get;
        set;
    }

    /// <summary>
    /// Any value not listed in the switch falls back to IdleDuration.
    /// </summary>
    public float GetStateDuration(AnimationStateEnum statEnum)
    {
        switch (statEnum)
        {
            case AnimationStateEnum.IDLE:
                return this.IdleDuration;

            case AnimationStateEnum.LASER:
                return this.LaserDuration;

            case AnimationStateEnum.WEAPONPODS:
                return this.WeaponPodsDuration;

            case AnimationStateEnum.SHOCKWAVE:
                return this.ShockwaveDuration;

            case AnimationStateEnum.VULNERABLE:
                return this.VulnerableDuration;

        }
        return this.IdleDuration;
    }


    /// <summary>
    /// Compared with health as a 0..1 fraction; the stage qualifies once that fraction is at or
    /// below this value.
    /// </summary>
    public float LinearLifeTrigger;

    [Header("Wall Configuration")]
    public EnergyWall[] ActiveWalls;

    [Header("Rotation Configuration")]
    public float RotationSpeedAndDirection;
    public float LaserRotationSpeedAndDirection;

    /// <summary>
    /// Played in a loop by nextState, so it needs at least one entry.
    /// </summary>
    public AnimationStateEnum[] StateOrder;

    [Header("Main State Configuration")]
    public float IdleDuration = 2;
    public float LaserDuration = 2;
    public float ShockwaveDuration = 10;
    public float VulnerableDuration = 10;
    public float WeaponPodsDuration = 10;
}
