/*
 * Builds the second level's bosses, a mink whale spawner and the hub trophies, and patches two
 * particle slots. Zeppelin and WhaleBoss each assemble an inactive object, fill its components and
 * private fields, and activate it last. BossSpawner placements receive those objects. The shared
 * name constants tie each boss to its notifier and its trophy. The particle patch indexes
 * allParticles by ParticleType, so it relies on that array already having an entry for every type.
 */
using System.Collections.Generic;
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIEvaluators;
using ActionAI.NCExtended.NCActions.Movement;
using ActionAI.NCExtended.NCConditions.Filters;
using ActionAI.Sensors;
using Actors.ActionAI;
using Actors.AI;
using Evdarel;
using Evdarel.Environment.DisplayControllers;
using Evdarel.Items;
using Evdarel.Particles;
using NodeCanvas.BehaviourTrees;
using NodeCanvas.Framework;
using UnityEngine;
using Object = UnityEngine.Object;
using PersonaTypes = Evdarel.AI.Personas.Persona.PersonaTypes;

namespace Start
{
    // The bosses (Level scene): the second layer's boss spawners place each boss once, away from where
    // the plane rises in; the home shows the bosses already defeated.
    public static partial class Scenes
    {
        /// <summary>
        /// Each name serves as the boss object's name, its notifier's DisplayName and its trophy's
        /// BossID, so one change reaches all three.
        /// </summary>
        public const string ZeppelinBoss = "BOSS_Zeppelin", WhaleBossName = "BOSS_Whale";

        static partial void BuildBossFights()
        {
            // Same lookup as the first level's spawner but with prefix plus 2; Enemies is
            // deactivated while the spawners are placed under it.
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 2).transform.Find("Enemies");
            enemies.gameObject.SetActive(false);
            // The zeppelin boss to the east and the W.H.A.L.E. to the north-west, beyond the reach of each other's and the snake's fire
            // (shots fly 400 units): only the player's hits fell the zeppelin.
            Place<BossSpawner>(enemies, new Vector3(300f, 600f, 120f), Zeppelin());
            Place<BossSpawner>(enemies, new Vector3(-150f, 600f, 250f), WhaleBoss());
            MinkWhales();
            Trophies();
            // The shockwave's charge is a particle system; the whale's sonar one whose trigger pushes and hurts.
            var particles = Object.FindObjectOfType<ParticleSpawner>();
            // Indexing by enum throws if allParticles is shorter than ParticleType, which the
            // padding in BuildEnemies ensures it is not. The existing entry only gains a
            // ParticleSystem if it lacks one.
            GameObject charge = particles.allParticles[(int)ParticleSpawner.ParticleType.BossShockwave];
            if (charge.GetComponent<ParticleSystem>() == null) charge.AddComponent<ParticleSystem>();
            // The sonar is built inactive with its pooled particle components, gets its trigger
            // child, and then replaces the WhaleSonarAttack slot.
            var sonar = new GameObject(nameof(ParticleSpawner.ParticleType.WhaleSonarAttack), typeof(ParticleSystem), typeof(ParticlePoolObject));
            sonar.SetActive(false);
            var wave = Child("Sonar", sonar.transform);
            wave.AddComponent<BoxCollider>().isTrigger = true;
            wave.AddComponent<WhaleAbilities.SonarCollision>();
            Asset(sonar).SetActive(true);
            particles.allParticles[(int)ParticleSpawner.ParticleType.WhaleSonarAttack] = sonar;
        }

        // The boss's name plate, by which the game counts it defeated; a plane within its trigger sees the boss's bar.
        static EnemyNotifier Notifier(Transform boss, string name)
        {
            // Parenting with worldPositionStays false puts the notifier at the boss's own origin.
            var notifier = new GameObject("EnemyNotifier").AddComponent<EnemyNotifier>();
            notifier.transform.SetParent(boss, false);
            notifier.DisplayName = name;
            return notifier;
        }

        // The game-over zeppelin: a gun on each side, swapped for catalogue guns and escorts per stage.
        static GameObject Zeppelin()
        {
            // Kinematic and without gravity, so its Rigidbody is not moved by physics forces.
            var go = new GameObject(ZeppelinBoss);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.isKinematic = true;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<SphereCollider>().radius = 12f;
            go.AddComponent<AIRaycastPathfindingView>().Model = new AIRaycastPathfindingModel();
            // Its bar shows once the plane comes within its scan range, beyond the hull that stops the plane.
            Notifier(go.transform, ZeppelinBoss).VisibilityRadius = 80f;
            // Four mounts 15 units out along forward, back, left and right, each turned to face
            // outward, with the side's vector text in its name. For example, Vector3.left puts one
            // at (-15, 0, 0).
            foreach (Vector3 side in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
            {
                var mount = new GameObject("WM_ME_" + side);
                mount.transform.SetParent(go.transform, false);
                mount.transform.localPosition = side * 15f;
                mount.transform.localRotation = Quaternion.LookRotation(side);
                EnemyGun(mount.transform);
            }
            var view = go.AddComponent<ZeppelinAIView>();
            // Every weapon-stage array, spawningForStages and spawnRatesForStages hold three
            // entries, one for each of the nrOfStages stages; the spawn rates fall 30, 20, 10.
            view.Model = new ZeppelinAIModel
            {
                healthSystem = new HealthSystem { MaxHealth = 700f, Health = 700f }, myType = ActorType.Pirate, personaType = PersonaTypes.ZeppelinPersona,
                scanRange = 80f, roamingRadius = 10f, aggroRadius = 150f, NoHealthBar = true, nrOfStages = 3, isGameOverModel = true, AdditionalActorInfo = SkyActorModel.AdditionalActorInformation.BOSSFINAL,
                weaponStagesFront = new[] { "WE_Shotgun", "WE_Rocket", "WE_Rocket" },
                weaponStagesBack = new[] { "WE_MachineGun", "WE_Shotgun", "WE_Rocket" },
                weaponStagesLeft = new[] { "WE_MachineGun", "WE_Shotgun", "WE_Rocket" },
                weaponStagesRight = new[] { "WE_MachineGun", "WE_Shotgun", "WE_Rocket" },
                spawningForStages = new[] { true, true, true }, spawnRatesForStages = new[] { 30, 20, 10 },
            };
            view.myDetachableManager = new DetachableManager();
            view.lootManager = new LootManager { dropItems = new Loot[0] };
            // Its escorts, one kind a stage: rushers, then risk takers, then flankers.
            view.planeStagePrefabs = new[]
            {
                Enemy<Evdarel.RusherAI.RusherAIView, Evdarel.RusherAI.RusherAIModel>("EN_Escort1", PersonaTypes.KamikazePlanePersona, false).transform,
                Enemy<RiskTakerAIView, RiskTakerAIModel>("EN_Escort2", PersonaTypes.AggresivePlanePersona, true).transform,
                Enemy<FlankingPlaneAIView, FlankingPlaneAIModel>("EN_Escort3", PersonaTypes.AggresivePlanePersona, true).transform,
            };
            var escorts = new GameObject("EscortSpawner").AddComponent<CustomParentPlaneSpawner>();
            escorts.transform.SetParent(go.transform, false);
            // The escort spawner starts on stage 0: the first escort prefab and its rate of 30; it
            // neither spawns out of camera nor at random positions.
            escorts.planePrefabs = new[] { view.planeStagePrefabs[0] };
            escorts.spawnRate = view.Model.spawnRatesForStages[0];
            escorts.outOfCamera = escorts.SpawnRandomPosition = false;
            view.planeSpawner = escorts;
            Asset(go).SetActive(true);
            return go;
        }

        // The W.H.A.L.E.: a turning hull whose laser sweeps the layer; four energy cores carry its life, and as
        // they go it passes its stages' life triggers, each entered through a shockwave.
        static GameObject WhaleBoss()
        {
            var go = new GameObject(WhaleBossName);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.isKinematic = true;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<SphereCollider>().radius = 8f;
            go.AddComponent<Animator>();
            // Kept in the scene when killed through PreventGameObjectDestruction, and without a
            // health bar on the model.
            var view = go.AddComponent<GenericPlaneAIView>();
            view.Model = new GenericPlaneAIModel
            {
                healthSystem = new HealthSystem { MaxHealth = 800f, Health = 800f }, myType = ActorType.Pirate, personaType = PersonaTypes.TurretPersona,
                scanRange = 60f, roamingRadius = 10f, aggroRadius = 100f, NoHealthBar = true, PreventGameObjectDestruction = true, AdditionalActorInfo = SkyActorModel.AdditionalActorInformation.BOSS1,
            };
            view.detachableManager = new DetachableManager();
            view.lootManager = new LootManager { dropItems = new Loot[0] };
            Notifier(go.transform, WhaleBossName);
            var boss = go.AddComponent<BossSSWhaleStateController>();

            var laserHolder = new GameObject("Laser");
            laserHolder.transform.SetParent(go.transform, false);
            var laser = laserHolder.AddComponent<BossSSWhaleLaser>();
            laser.DamagePerTick = 0.1f;
            Set(laser, "particleShowers", new[] { Child("Shower0", laserHolder.transform), Child("Shower1", laserHolder.transform) });
            Set(laser, "pivotParticles", new[] { Child("Pivot", laserHolder.transform) });
            Set(laser, "laserLineMaterial", new Material(Shader.Find("Standard")));
            Set(laser, "laserStartEasing", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(laser, "laserShutdownEasing", AnimationCurve.Linear(0f, 0f, 1f, 1f));
            Set(laser, "laserDistance", 60f);
            // The mask clears bit 13 and keeps every other layer, so the laser ignores layer 13
            // only.
            Set(laser, "LaserHitMask", (LayerMask)~(1 << 13));

            GameObject shockwave = Child("Shockwave", go.transform);
            var catcher = Child("BulletCatcher", go.transform).AddComponent<SphereCollider>();
            catcher.isTrigger = true;
            // Two weapon pods mirrored at x = 10 and x = -10, four units below the hull.
            var locators = new Transform[2];
            for (int i = 0; i < locators.Length; i++)
            {
                locators[i] = Child("WeaponPod" + i, go.transform).transform;
                locators[i].localPosition = new Vector3(i == 0 ? 10f : -10f, -4f, 0f);
            }
            var pods = new Transform[4];
            for (int i = 0; i < pods.Length; i++)
            {
                pods[i] = Child("Pod" + i, go.transform).transform;
                // Four pods at 90-degree steps, 6 units out: i = 0 gives (0, 0, 6), i = 1 gives
                // (6, 0, 0), i = 2 gives (0, 0, -6) and i = 3 gives (-6, 0, 0).
                pods[i].localPosition = Quaternion.Euler(0f, 90f * i, 0f) * Vector3.forward * 6f;
                // Each core sits under Pod, Socket and DM_ME_ENERGY_CORE, is a kinematic
                // detachable that finds its owner on Awake, and points back at the boss
                // controller.
                Transform mount = Child("DM_ME_ENERGY_CORE", Child("Socket", pods[i]).transform).transform;
                var core = Child("EnergyCore", mount);
                core.AddComponent<Rigidbody>().isKinematic = true;
                core.AddComponent<SphereCollider>().radius = 1.5f;
                core.AddComponent<Detachable>().findOwnerOnAwake = true;
                Set(core.AddComponent<BossWhaleEnergyCore>(), "myBoss", boss);
            }
            // A single linear curve instance is shared by the speed change and the shockwave
            // charge and decharge easings.
            var linear = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            Set(boss, "laser", laserHolder.transform);
            Set(boss, "shockWaveObject", shockwave.transform);
            Set(boss, "bulletCatcher", catcher);
            Set(boss, "speedChangeEasing", linear);
            Set(boss, "ShockWaveChargeEasing", linear);
            Set(boss, "ShockWaveDechargeEasing", linear);
            Set(boss, "ShockwaveChargetime", 1f);
            Set(boss, "ShockwaveGrowSpeed", 2f);
            Set(boss, "weaponLocators", locators);
            Set(boss, "weapons", new[] { "WE_MachineGun" });
            Set(boss, "sphereLocators", pods);
            Set(boss, "stateVisualizingMaterial", new Material(Shader.Find("Standard")));
            boss.StoryExitState = GameModel.State.GAME_WON;
            boss.DelayToShowStry = 2f;
            boss.FadeToBlackDuration = 1f;
            // Life triggers fall 1, 0.6, 0.3 across the stages, and each stage lists the states it
            // runs in order. Only the third stage has all three states; the second has a negative
            // laser value.
            boss.Stages = new[]
            {
                WhaleStage(1f, 0.5f, AnimationStateEnum.LASER, AnimationStateEnum.WEAPONPODS),
                WhaleStage(0.6f, -1f, AnimationStateEnum.LASER, AnimationStateEnum.VULNERABLE),
                WhaleStage(0.3f, 1.5f, AnimationStateEnum.WEAPONPODS, AnimationStateEnum.LASER, AnimationStateEnum.VULNERABLE),
            };
            Asset(go).SetActive(true);
            return go;
        }

        // The mink whale: once a run, a whale swims in from beyond the second layer's edge; it turns on whoever hits or
        // bumps it (a jump to the side, a ram or a sonar ahead), and each harpoon stuck in it slows it.
        static void MinkWhales()
        {
            // Unlike the pirate, its movement tree is built here directly; it has a Target
            // variable and the two sensor lists, and no Enemies or Friends.
            var go = new GameObject("EN_MinkWhale") { tag = "Enemy" };
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 5f;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<SphereCollider>().radius = 6f;
            go.AddComponent<AISkyActor>().Model = new AISkyActorModel { healthSystem = new HealthSystem { MaxHealth = 400f }, myType = ActorType.LargeFish, speed = 8f, NoHealthBar = true, AdditionalActorInfo = SkyActorModel.AdditionalActorInformation.BOSS3 };
            go.AddComponent<AIAgent>();
            var bb = go.AddComponent<Blackboard>();
            foreach (string list in new[] { "AttackedBy", "BumpedBy" }) bb.AddVariable(list, typeof(List<Transform>));
            bb.AddVariable("Target", typeof(Transform));
            go.AddComponent<BaseAIActionAssigner>();
            go.AddComponent<AIPlaneController>().SetConfigData(60f, 7f, 8f, 1f);
            go.AddComponent<AIBlendActionEvaluator>();
            // It wanders round the layer's middle, where it swims in to from its spawn point, and circles whoever it has turned on.
            go.AddComponent<BehaviourTreeOwner>().behaviour = Tree(() => new Selector(
                new Sequencer(
                    new ConditionNode(new NCValidTarget { Target = Var<Transform>("Target") }),
                    new ActionNode(new NCStrafeAround { RotateTowards = Var<Transform>("Target"), StrafeRight = true, KeepDistance = 40f })),
                new ActionNode(new NCWander { WanderAround = new Vector3(0f, 600f, 0f), StartsAtHome = false, Distance = 60f, TargetAngle = 20f, ZoneAngle = 45f, ArrivedDistance = 10f })));
            go.AddComponent<BTDecisionMaker>();
            go.AddComponent<Animator>();
            // The NotHookable component is added but starts disabled.
            go.AddComponent<NotHookable>().enabled = false;
            var sensors = Child("Sensors", go.transform);
            Set(sensors.AddComponent<AttackedBySensor>(), "_memoryHitLast", "AttackedBy");
            Set(sensors.AddComponent<HitByActorSensor>(), "_memoryBumpLast", "BumpedBy");
            var whale = go.AddComponent<MinkWhaleController>();
            whale.FishModel = new WhaleAIModel
            {
                AttackingSpeed = 8f, SpeedDecreasePerHarpoon = 1.5f, AttackingRange = 150f, HarpoonableHealth = 50f, JumpMaintainDuration = 1f,
                RotationEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f),
            };
            Set(whale, "_targetVariable", "Target");
            // Each audio child is named after the private field it fills, so the field names and
            // the child names are the same strings.
            foreach (string audio in new[] { "_slamAudio", "_sonarAudio", "_ramAudio" }) Set(whale, audio, Child(audio, go.transform).AddComponent<AudioSource>());
            Asset(go).SetActive(true);

            var spawner = new GameObject("WhaleSpawner");
            spawner.SetActive(false);
            var layered = spawner.AddComponent<LayerBasedSpawnerWhale>();
            layered.RandomPrefabs = new[] { go };
            // A spawn probability of 100 on layer 2 only, and equal minimum and maximum waits of
            // 1, so the wait never varies.
            layered.SpawnOnLayers = new List<SpawnSettings> { new SpawnSettings { Layer = 2, SpawnProbability = 100 } };
            layered.MinWaitTimeToSpawn = layered.MaxWaitTimeToSpawn = 1;
            layered.SpawnType = LayerBasedSpawner.SpawnTypeEnum.OUTSIDE_LEVEL;
            spawner.SetActive(true);
        }

        /// <summary>
        /// Only the life trigger, laser speed and state order differ between stages; the rotation
        /// of 0.1, the durations of 4, 3 and 3 and the empty wall list are shared.
        /// </summary>
        static BossSSWhaleStage WhaleStage(float lifeTrigger, float laserSpeed, params AnimationStateEnum[] order) => new BossSSWhaleStage
        {
            LinearLifeTrigger = lifeTrigger, ActiveWalls = new EnergyWall[0], RotationSpeedAndDirection = 0.1f, LaserRotationSpeedAndDirection = laserSpeed,
            StateOrder = order, LaserDuration = 4f, WeaponPodsDuration = 3f, VulnerableDuration = 3f,
        };

        /// <summary>
        /// Parents with worldPositionStays false, so the child's local position is zero under its
        /// parent until set.
        /// </summary>
        static GameObject Child(string name, Transform parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            return go;
        }

        // The hub's trophy shelf: a display for each boss, shown once the boss is defeated.
        static void Trophies()
        {
            // The snake's id is a literal here; it has no constant like the other two.
            foreach (string bossId in new[] { ZeppelinBoss, WhaleBossName, "BOSS_Snake" })
            {
                var go = new GameObject("HubTrophy_" + bossId);
                go.SetActive(false);
                var display = go.AddComponent<BossDisplayController>();
                display.BossID = bossId;
                // The display checks for the defeated boss only in these four menu and home
                // states.
                display.CheckOnStates = new List<GameModel.State> { GameModel.State.MAIN_MENU, GameModel.State.WORKSHOP, GameModel.State.RETURN_HOME, GameModel.State.CRASH_HOME };
                Child("Trophy", go.transform);
                // Each trophy object is activated only after its BossID and states are set.
                go.SetActive(true);
            }
        }
    }
}
