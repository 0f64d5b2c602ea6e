using System.Collections.Generic;
using Evdarel;
using Evdarel.Environment.DisplayControllers;
using Evdarel.Items;
using UnityEngine;
using PersonaTypes = Evdarel.AI.Personas.Persona.PersonaTypes;

namespace Start
{
    // The bosses (Level scene): the second layer's boss spawners place each boss once, away from where
    // the plane rises in; the home shows the bosses already defeated.
    public static partial class Scenes
    {
        public const string ZeppelinBoss = "BOSS_Zeppelin";

        static partial void BuildBossFights()
        {
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 2).transform.Find("Enemies");
            enemies.gameObject.SetActive(false);
            PlaceBoss(enemies, new Vector3(150f, 600f, 100f), Zeppelin());
            Trophies();
        }

        static void PlaceBoss(Transform parent, Vector3 at, GameObject prefab)
        {
            var spawner = new GameObject("BossSpawner_" + prefab.name);
            spawner.SetActive(false);
            spawner.transform.SetParent(parent, false);
            spawner.transform.position = at;
            spawner.AddComponent<BossSpawner>().prefab = prefab.transform;
            spawner.SetActive(true);
        }

        // The boss's name plate, by which the game counts it defeated.
        static void Notifier(Transform boss, string name)
        {
            var notifier = new GameObject("EnemyNotifier").AddComponent<EnemyNotifier>();
            notifier.transform.SetParent(boss, false);
            notifier.DisplayName = name;
        }

        // The game-over zeppelin: a gun on each side, swapped for catalogue guns and escorts per stage.
        static GameObject Zeppelin()
        {
            var go = new GameObject(ZeppelinBoss);
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.isKinematic = true;
            go.AddComponent<SphereCollider>().radius = 12f;
            go.AddComponent<AIRaycastPathfindingView>().Model = new AIRaycastPathfindingModel();
            Notifier(go.transform, ZeppelinBoss);
            foreach (Vector3 side in new[] { Vector3.forward, Vector3.back, Vector3.left, Vector3.right })
            {
                var mount = new GameObject("WM_ME_" + side);
                mount.transform.SetParent(go.transform, false);
                mount.transform.localPosition = side * 15f;
                mount.transform.localRotation = Quaternion.LookRotation(side);
                EnemyGun(mount.transform);
            }
            var escorts = new GameObject("EscortSpawner").AddComponent<CustomParentPlaneSpawner>();
            escorts.transform.SetParent(go.transform, false);
            escorts.planePrefabs = new Transform[1];
            var view = go.AddComponent<ZeppelinAIView>();
            view.Model = new ZeppelinAIModel
            {
                healthSystem = new HealthSystem { MaxHealth = 300f, Health = 300f }, myType = ActorType.Pirate, personaType = PersonaTypes.ZeppelinPersona,
                scanRange = 80f, roamingRadius = 10f, aggroRadius = 150f, NoHealthBar = true, nrOfStages = 3, isGameOverModel = true,
                weaponStagesFront = new[] { "WE_Shotgun", "WE_Rocket", "WE_Rocket" },
                weaponStagesBack = new[] { "WE_MachineGun", "WE_Shotgun", "WE_Rocket" },
                weaponStagesLeft = new[] { "WE_MachineGun", "WE_Shotgun", "WE_Rocket" },
                weaponStagesRight = new[] { "WE_MachineGun", "WE_Shotgun", "WE_Rocket" },
                spawningForStages = new[] { false, false, false }, spawnRatesForStages = new[] { 30, 20, 10 },
            };
            view.myDetachableManager = new DetachableManager();
            view.lootManager = new LootManager { dropItems = new Loot[0] };
            view.planeSpawner = escorts;
            view.planeStagePrefabs = new[] { Prop("Escort1").transform, Prop("Escort2").transform, Prop("Escort3").transform };
            Asset(go).SetActive(true);
            return go;
        }

        // The home's trophy shelf: shows the zeppelin once it is defeated.
        static void Trophies()
        {
            var go = new GameObject("BossTrophies");
            go.SetActive(false);
            var display = go.AddComponent<BossDisplayController>();
            display.BossID = ZeppelinBoss;
            display.CheckOnStates = new List<GameModel.State> { GameModel.State.MAIN_MENU, GameModel.State.WORKSHOP, GameModel.State.RETURN_HOME, GameModel.State.CRASH_HOME, GameModel.State.GAME_WON };
            new GameObject("ZeppelinTrophy").transform.SetParent(go.transform, false);
            go.SetActive(true);
        }
    }
}
