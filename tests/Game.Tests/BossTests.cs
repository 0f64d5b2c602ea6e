using System.Collections.Generic;
using System.Linq;
using Actors.ActionAI;
using ActionAI.Core.AIControllers;
using Evdarel;
using NodeCanvas.Framework;
using Rewired;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class BossTests
    {
        const string ToLevel = StartTests.ToLevel;

        static PlayerView Player => GameView.Instance.LevelView.Player0;

        // Flies into the level (by the given script) and up through the portal to the second layer, where the boss spawners
        // place the bosses.
        internal static GameRun OnLayerTwo(string script = ToLevel)
        {
            GameRun run = StartTests.Run(script, 11f);
            Place(new Vector3(-150f, 300f, -25f));
            EngineHost.RunSeconds(8f);
            Assert.Equal(2, GameView.Instance.LevelView.CurrentLayer);
            return run;
        }

        static void PlaceNear(Component boss, Vector3 offset)
        {
            Place(boss.transform.position + offset);
        }

        // The player flies at the zeppelin and circles it by the left stick, 60 units out, aiming at it by the right stick and
        // firing the starter gun, until it falls.
        [Fact]
        public void TheZeppelinBossChangesStageAsItsHealthFallsAndItsFallWinsTheGame() => Isolated.Run(() =>
        {
            GameRun run = OnLayerTwo();
            ZeppelinAIView zeppelin = Assert.Single(Object.FindObjectsOfType<ZeppelinAIView>());
            BossSpawner spawner = Object.FindObjectsOfType<BossSpawner>().Single(s => s.prefab.name == Scenes.ZeppelinBoss);
            Assert.Same(spawner.spawnedObject, zeppelin.gameObject);
            Assert.Null(spawner.Spawn());
            // Nothing but the player's fire hurts it (another's last hit would cost the player its achievement).
            var friendlyFire = new List<string>();
            zeppelin.OnFriendlyFire += (sender, e) => friendlyFire.Add(((Component)e.Value).name);
            GameScreen screen = Object.FindObjectOfType<GameScreen>();
            int near = 0;
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            var guns = new Dictionary<int, System.Type>();
            var escorts = new HashSet<string>();
            float start = Time.time;
            for (float end = start + 120f; zeppelin != null && GameView.Instance.CurrentState == GameModel.State.LEVEL && Time.time < end; EngineHost.Frame())
            {
                Vector3 off = Player.transform.position - zeppelin.transform.position;
                off.y = 0f;
                FlyAndAim(zeppelin.transform.position + Quaternion.Euler(0f, 30f, 0f) * off.normalized * 60f);
                MetaTests.AimAt(zeppelin.transform.position);
                if (Time.frameCount % 60 != 0) continue;
                guns[zeppelin.Model.CurrentStage] = zeppelin.FrontWeapons.Single().GetType();
                // Near it, the plane sees its bar: its name, its life, and a marker for each of its stages.
                if (Vector3.Distance(Player.transform.position, zeppelin.transform.position) < 70f)
                {
                    near++;
                    Assert.True(screen.BossHealthPanel.gameObject.activeSelf);
                    Assert.Equal("Zeppelin", screen.BossName.text);
                    Assert.Equal(3, screen.BossHealthStagesPanel.childCount);
                    Assert.Equal(zeppelin.CurrentHealth / zeppelin.MaxHealth, screen.BossHealthFill.fillAmount, 3);
                }
                foreach (IAIView escort in Object.FindObjectsOfType<MonoBehaviour>().OfType<IAIView>()) escorts.Add(((Component)escort).name.Replace("(Clone)", ""));
            }
            // The fight lasts one to two minutes.
            Assert.InRange(Time.time - start, 60f, 120f);
            Assert.InRange(near, 30, 120);
            Assert.Empty(friendlyFire);
            EngineHost.RunSeconds(1f);
            // Each stage swaps the front gun for the stage's catalogue gun and sends the stage's escorts.
            Assert.Equal(new[] { typeof(MachineGunView), typeof(ShotGunView), typeof(StandardGunView) }, new[] { guns[0], guns[1], guns[2] });
            Assert.Contains("EN_Escort1", escorts);
            Assert.Contains("EN_Escort2", escorts);
            Assert.Equal(GameModel.State.GAME_WON, run.States.Last());
            Assert.Contains(Scenes.ZeppelinBoss, GameView.Instance.GameStatusManager.DefeatedBosses);
            // The layer's other boss, the snake, stops with its level.
            Assert.Empty(Object.FindObjectsOfType<SnakeFollowMain>());
            Assert.False(GameView.Instance.AchievementManager.GetAchievement("DEFEAT_BOSS_FINAL").IsLocked);
            // The game-won screen's button goes back to the main menu.
            ExecuteEvents.Execute(Object.FindObjectOfType<GameWonScreen>().transform.Find("ButtonStartMainMenu").gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.MAIN_MENU, run.States.Last());
        });

        [Fact]
        public void TheWhaleBossesLaserBurnsThePlayerInItsLaserState() => Isolated.Run(() =>
        {
            var states = new List<AnimationStateEnum>();
            BossSSWhaleStateController.OnStateChanged += states.Add;
            OnLayerTwo();
            BossSSWhaleStateController whale = Assert.Single(Object.FindObjectsOfType<BossSSWhaleStateController>());
            // Its states take turns; in the laser state the beam sweeps round.
            for (int i = 0; i < 100 && states.Last() != AnimationStateEnum.LASER; i++) EngineHost.RunSeconds(0.1f);
            Assert.Equal(AnimationStateEnum.LASER, states.Last());
            Transform laser = whale.GetComponentInChildren<BossSSWhaleLaser>().transform;
            PlaceNear(whale, laser.forward * 30f);
            float health = Player.CurrentHealth;
            EngineHost.RunSeconds(0.5f);
            Assert.True(Player.CurrentHealth < health);
        });

        // The player flies at the mink whale by the sticks, fires at it and shoots the harpoon at it.
        [Fact]
        public void TheMinkWhaleSwimsInTurnsOnWhoeverHitsItAndTheHarpoonHooksIt() => Isolated.Run(() =>
        {
            OnLayerTwo();
            MinkWhaleController whale = Assert.Single(Object.FindObjectsOfType<MinkWhaleController>());
            Animator animator = whale.GetComponent<Animator>();
            Assert.Equal(0, animator.GetInteger("AttackType"));
            // It swims in from beyond the layer's edge to where the plane, flying at it, meets it.
            Vector3 spawn = whale.transform.position, middle = new Vector3(0f, 600f, 0f);
            for (float end = Time.time + 30f; Vector3.Distance(Player.transform.position, whale.transform.position) > 60f && Time.time < end; EngineHost.Frame())
                FlyAndAim(whale.transform.position);
            Assert.True(Vector3.Distance(Player.transform.position, whale.transform.position) <= 60f);
            Assert.True(Vector3.Distance(whale.transform.position, middle) < Vector3.Distance(spawn, middle) - 20f);
            // The plane fires at it, leading it (it swims faster than the plane's 50 units a second): the whale turns on it.
            Blackboard board = whale.GetComponent<Blackboard>();
            Rigidbody body = whale.GetComponent<Rigidbody>();
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (float end = Time.time + 10f; board.GetValue<Transform>("Target") != Player.transform && Time.time < end; EngineHost.Frame())
                FlyAndAim(whale.transform.position + body.velocity * (Vector3.Distance(Player.transform.position, whale.transform.position) / 50f));
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            Assert.Same(Player.transform, board.GetValue<Transform>("Target"));
            Assert.InRange(animator.GetInteger("AttackType"), 1, 3);

            // The player's harpoon, shot at it as it comes at the plane, hooks it.
            var harpoon = Player.Model.Harpoon;
            for (float end = Time.time + 20f; harpoon.Hooked == null && Time.time < end; EngineHost.Frame())
            {
                FlyAndAim(whale.transform.position);
                RewiredDeviceStandIn.SetAction(0, "ShootHarpoon", Time.frameCount % 30 == 0 ? 1f : 0f);
            }
            Assert.Same(whale.gameObject, harpoon.Hooked);
            Assert.True(whale.GetComponent<AISkyActor>().IsHooked);
        });

        // The player circles the W.H.A.L.E. by the sticks, aiming at it and firing, and keeps beyond its laser's reach while
        // the laser sweeps, until it falls; the game's end saves its defeat, and the next start shows its trophy.
        [Fact]
        public void TheWhaleBossShotDownPassesItsStagesAndShowsAmongTheHubsTrophiesBackHome()
        {
            Isolated.Run(() => TheWhaleBossShotDown(SaveTests.Folder("whale")));
            Isolated.Run(() =>
            {
                StartTests.Run(StartTests.ToMainMenu, 5f, SaveTests.Folder("whale"));
                Assert.Contains(Scenes.WhaleBossName, GameView.Instance.GameStatusManager.DefeatedBosses);
                Assert.True(GameObject.Find("HubTrophy_" + Scenes.WhaleBossName).transform.GetChild(0).gameObject.activeSelf);
            });
            System.IO.Directory.Delete(SaveTests.Folder("whale"), true);
        }

        static void TheWhaleBossShotDown(string folder)
        {
            EngineHost.PersistentDataPath = folder;
            var entered = new List<BossSSWhaleStage>();
            BossSSWhaleStateController.OnStageChanged += entered.Add;
            var states = new List<AnimationStateEnum>();
            BossSSWhaleStateController.OnStateChanged += states.Add;
            GameRun run = OnLayerTwo();
            BossSSWhaleStateController whale = Assert.Single(Object.FindObjectsOfType<BossSSWhaleStateController>());
            GameObject whaleTrophy = GameObject.Find("HubTrophy_" + Scenes.WhaleBossName), zeppelinTrophy = GameObject.Find("HubTrophy_" + Scenes.ZeppelinBoss);
            Assert.False(whaleTrophy.transform.GetChild(0).gameObject.activeSelf);
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            var cores = new List<int>();
            for (float end = Time.time + 150f; GameView.Instance.CurrentState == GameModel.State.LEVEL && Time.time < end; EngineHost.Frame())
            {
                // The left stick steers a little way round the whale, 30 units out, or 70 while the laser sweeps (it reaches 60);
                // the right stick aims at the whale.
                Vector3 from = Player.transform.position - whale.transform.position;
                from.y = 0f;
                FlyAndAim(whale.transform.position + Quaternion.Euler(0f, 30f, 0f) * from.normalized * (states.Last() == AnimationStateEnum.LASER ? 70f : 30f));
                MetaTests.AimAt(whale.transform.position);
                // Each core falls with its share of the life, through the stages at 100 %, 60 % and 30 %.
                int alive = whale.GetComponentsInChildren<BossWhaleEnergyCore>().Length;
                if (whale.MyAI.CurrentHealth > 0f) Assert.Equal(Mathf.CeilToInt(whale.MyAI.CurrentHealth / (whale.MyAI.MaxHealth / 4f)), alive);
                if (!cores.Contains(alive)) cores.Add(alive);
            }
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            Assert.Equal(new[] { 4, 3, 2, 1, 0 }, cores);
            Assert.Equal(whale.Stages, entered);
            Assert.Contains(AnimationStateEnum.WEAPONPODS, states);
            Assert.Contains(Scenes.WhaleBossName, GameView.Instance.GameStatusManager.DefeatedBosses);
            // With its last energy core shot away the W.H.A.L.E. falls, and the game-end story plays; then the game-won screen,
            // whose button goes back to the main menu.
            EngineHost.RunSeconds(3f);
            Assert.Equal(GameModel.State.STORY_SCREEN, GameView.Instance.CurrentState);
            // The wreck's states no longer take turns, so none turns its hull's collider back on.
            Assert.False(whale.GetComponent<Collider>().enabled);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.GAME_WON, run.States.Last());
            StartTests.Click("ButtonStartMainMenu");
            Assert.Equal(GameModel.State.MAIN_MENU, run.States.Last());
            Assert.True(whaleTrophy.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(zeppelinTrophy.transform.GetChild(0).gameObject.activeSelf);
        }
    }
}
