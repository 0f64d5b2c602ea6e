using System.Collections.Generic;
using System.Linq;
using Actors.ActionAI;
using ActionAI.Core.AIControllers;
using Evdarel;
using NodeCanvas.Framework;
using Rewired;
using Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class BossTests
    {
        const string ToLevel = StartTests.ToLevel;

        static PlayerView Player => GameView.Instance.LevelView.Player0;

        // Flies into the level and up through the portal to the second layer, where the boss spawners
        // place the bosses; the plane is then held still with health enough for the fight.
        static GameRun OnLayerTwo()
        {
            GameRun run = StartTests.Run(ToLevel, 11f);
            Player.GetComponent<Rigidbody>().position = Player.transform.position = new Vector3(-150f, 300f, -25f);
            EngineHost.RunSeconds(8f);
            Assert.Equal(2, GameView.Instance.LevelView.CurrentLayer);
            var body = Player.GetComponent<Rigidbody>();
            body.isKinematic = true;
            body.velocity = Vector3.zero;
            Player.Model.healthSystem.MaxHealth = Player.Model.healthSystem.Health = 10000f;
            return run;
        }

        static void PlaceNear(Component boss, Vector3 offset)
        {
            Player.GetComponent<Rigidbody>().position = Player.transform.position = boss.transform.position + offset;
        }

        [Fact]
        public void TheZeppelinBossChangesStageAsItsHealthFallsAndItsFallWinsTheGame() => Isolated.Run(() =>
        {
            GameRun run = OnLayerTwo();
            ZeppelinAIView zeppelin = Assert.Single(Object.FindObjectsOfType<ZeppelinAIView>());
            BossSpawner spawner = Object.FindObjectsOfType<BossSpawner>().Single(s => s.prefab.name == Scenes.ZeppelinBoss);
            Assert.Same(spawner.spawnedObject, zeppelin.gameObject);
            Assert.Null(spawner.Spawn());
            PlaceNear(zeppelin, new Vector3(-60f, 0f, 0f));
            float max = zeppelin.Model.healthSystem.MaxHealth;
            zeppelin.GotAttackedBy(Player, max * 0.1f);
            EngineHost.RunSeconds(1f);
            Assert.Equal(0, zeppelin.Model.CurrentStage);
            IWeaponView front = zeppelin.FrontWeapons.Single();
            Assert.IsType<MachineGunView>(front);

            zeppelin.GotAttackedBy(Player, max * 0.3f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(1, zeppelin.Model.CurrentStage);
            Assert.IsType<ShotGunView>(zeppelin.FrontWeapons.Single());
            Assert.Same(zeppelin.planeStagePrefabs[0], zeppelin.planeSpawner.planePrefabs[0]);

            zeppelin.GotAttackedBy(Player, max * 0.3f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(2, zeppelin.Model.CurrentStage);
            Assert.IsType<StandardGunView>(zeppelin.FrontWeapons.Single());
            Assert.Same(zeppelin.planeStagePrefabs[1], zeppelin.planeSpawner.planePrefabs[0]);

            zeppelin.GotAttackedBy(Player, max);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.GAME_WON, run.States.Last());
            Assert.Contains(Scenes.ZeppelinBoss, GameView.Instance.GameStatusManager.DefeatedBosses);
        });

        [Fact]
        public void TheWhaleBossChangesStageAtItsLifeTriggersAndItsLaserBurnsThePlayer() => Isolated.Run(() =>
        {
            var entered = new List<BossSSWhaleStage>();
            BossSSWhaleStateController.OnStageChanged += entered.Add;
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

            PlaceNear(whale, new Vector3(0f, 40f, -100f));
            BossWhaleEnergyCore[] cores = whale.GetComponentsInChildren<BossWhaleEnergyCore>();
            // Each core shot away takes its share of the life with it; the stages come at 100 %, 60 % and 30 %.
            foreach (int stage in new[] { 0, 1, 2 })
            {
                Object.Destroy(cores[stage].gameObject);
                EngineHost.RunSeconds(4f);
                Assert.InRange(whale.MyAI.CurrentHealth, 1f, whale.MyAI.MaxHealth / 4f * (3 - stage));
                Assert.Equal(stage, whale.CurrentStage);
                Assert.Same(whale.Stages[stage], entered.Last());
            }
            Assert.Contains(AnimationStateEnum.WEAPONPODS, states);
        });

        [Fact]
        public void TheMinkWhaleJumpsAtAnAttackerBesideItAndAHarpoonSlowsIt() => Isolated.Run(() =>
        {
            OnLayerTwo();
            MinkWhaleController whale = Assert.Single(Object.FindObjectsOfType<MinkWhaleController>());
            Animator animator = whale.GetComponent<Animator>();
            Assert.Equal(0, animator.GetInteger("AttackType"));
            PlaceNear(whale, whale.transform.right * 40f);
            whale.GetComponent<AISkyActor>().GotAttackedBy(Player, 1f);
            EngineHost.RunSeconds(0.2f);
            Assert.Equal(2, animator.GetInteger("AttackType"));
            Assert.Same(Player.transform, whale.GetComponent<Blackboard>().GetValue<Transform>("Target"));

            var fly = whale.GetComponent<AIPlaneController>();
            float max = fly.MaxSpeed;
            ((HarpoonGunView)Player.Model.Harpoon).AttachRope(1f, whale.GetComponent<Collider>(), whale.transform.position);
            Assert.Equal(1, whale.FishModel.stuckHarpoons);
            Assert.True(fly.MaxSpeed < max, max + " " + fly.MaxSpeed);
        });

        [Fact]
        public void ADefeatedBossShowsAmongTheHubsTrophiesBackHome() => Isolated.Run(() =>
        {
            GameRun run = OnLayerTwo();
            BossSSWhaleStateController whale = Assert.Single(Object.FindObjectsOfType<BossSSWhaleStateController>());
            GameObject whaleTrophy = GameObject.Find("HubTrophy_" + Scenes.WhaleBossName), zeppelinTrophy = GameObject.Find("HubTrophy_" + Scenes.ZeppelinBoss);
            Assert.False(whaleTrophy.transform.GetChild(0).gameObject.activeSelf);
            PlaceNear(whale, new Vector3(0f, 40f, -100f));
            // With its last energy core shot away the W.H.A.L.E. falls, and the game-end story plays.
            foreach (BossWhaleEnergyCore core in whale.GetComponentsInChildren<BossWhaleEnergyCore>())
            {
                Object.Destroy(core.gameObject);
                EngineHost.RunSeconds(4f);
            }
            Assert.Contains(Scenes.WhaleBossName, GameView.Instance.GameStatusManager.DefeatedBosses);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.STORY_SCREEN, GameView.Instance.CurrentState);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.MAIN_MENU, run.States.Last());
            Assert.True(whaleTrophy.transform.GetChild(0).gameObject.activeSelf);
            Assert.False(zeppelinTrophy.transform.GetChild(0).gameObject.activeSelf);
        });
    }
}
