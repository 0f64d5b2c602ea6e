using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using Evdarel.Achievements.Framework;
using Evdarel.Achievements.Framework.Manager.Extensions;
using Evdarel.Data;
using Evdarel.InventorySystem;
using Evdarel.MicroMissions;
using Evdarel.SaveSystem;
using Rewired;
using Start;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class MetaTests
    {
        const string ToWorkshop = StartTests.ToWorkshop;
        const string ToLevel = StartTests.ToLevel;

        static GameView Game => GameView.Instance;
        static string Folder(string test) => Path.Combine(Path.GetTempPath(), $"meta-tests-{Environment.ProcessId}-{test}");

        static void Click(string name)
        {
            GameObject target = Object.FindObjectsOfType<Button>().Single(b => b.name == name && b.GetComponentsInParent<Canvas>().All(c => c.enabled)).gameObject;
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineHost.RunFrames(2);
        }

        // What the workbench's crafting routine does once a weapon is made (CraftingManager.craftingProgressRoutine).
        static void CraftWeapon(string id)
        {
            Game.Inventory.AddItem(id, true);
            Game.Inventory.SetItemInvented(id);
            Game.StatManager.Inventory.GetStatData(id, true).Increment(1);
            Game.StatManager.Inventory.GetStatData("WEAPON_CRAFTED", true).Increment(1);
            ((AirheartStatManager)Game.StatManager).UnlockCraftedWeapons();
            SingletonSaveSystem.Instance.SaveAll();
        }

        [Fact]
        public void A_AFirstCraftedWeaponUnlocksAndSyncsCraftWeaponOneAndItsStatIsKeptForTheNextStart()
        {
            Isolated.Run(() =>
            {
                StartTests.Run(ToWorkshop, 6f, Folder("craft"));
                var synced = new List<string>();
                Game.AchievementManager.RegisterSetAchievementDone((s, e) => synced.Add(e.Achievement.ID));
                Assert.True(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").IsLocked);
                CraftWeapon("WE_Cannon");
                Assert.False(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").IsLocked);
                Assert.True(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_TEN").IsLocked);
                Assert.Empty(synced);
                Click("ButtonStartHangar");
                Assert.Contains("CRAFT_WEAPON_ONE", synced);
            });
            Isolated.Run(() =>
            {
                StartTests.Run(ToWorkshop, 6f, Folder("craft"));
                Assert.Equal(1, Game.StatManager.Inventory.GetStatData("WEAPON_CRAFTED", false).Collected);
                Assert.False(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").IsLocked);
                CraftWeapon("WE_Laser");
                Assert.Equal(2, Game.StatManager.Inventory.GetStatData("WEAPON_CRAFTED", false).Collected);
            });
            Directory.Delete(Folder("craft"), true);
        }

        [Fact]
        public void AchievementTableHoldsTheIdsTheCodeUsesUncheckedAndUnknownIdsAreIgnored() => Isolated.Run(() =>
        {
            StartTests.Run("", 0.5f);
            foreach (string id in new[] { "CRAFT_WEAPON_ALL", "CRAFT_WEAPON_ONE", "CRAFT_WEAPON_TEN", "CRAFT_WEAPON_TWENTY" })
                Assert.NotNull(Game.AchievementManager.GetAchievement(id));
            Assert.Null(Game.AchievementManager.GetAchievement("NO_SUCH_ACHIEVEMENT"));
            Game.AchievementManager.UnlockAchievementIfExists("NO_SUCH_ACHIEVEMENT");
            IAchievement money = Game.AchievementManager.GetAchievement("MONEY_1000");
            Game.StatManager.Inventory.GetStatData("MONEY", true).Increment(400);
            Game.StatManager.CheckAchievements();
            Assert.Equal(400, money.Stat);
            Assert.True(money.IsLocked);
            Game.StatManager.Inventory.GetStatData("MONEY", true).Increment(600);
            Game.StatManager.CheckAchievements();
            Assert.False(money.IsLocked);
        });

        // A gate race of three gates beside the plane's flight path on layer 1, as the level's prefab would hold it.
        static void AddGateRace(Scene scene, LoadSceneMode mode)
        {
            if (scene.name != "Level") return;
            var level = GameObject.Find(GameModeSettings.Current.LevelPrefix + "1");
            if (level == null || level.transform.Find("GateRace") != null) return;
            var race = new GameObject("GateRace");
            race.transform.SetParent(level.transform, false);
            race.transform.localPosition = new Vector3(200f, 0f, 0f);
            for (int i = 0; i < 3; i++)
            {
                var gate = new GameObject("Gate" + i, typeof(BoxCollider), typeof(MMGateRelais));
                gate.GetComponent<BoxCollider>().isTrigger = true;
                gate.GetComponent<BoxCollider>().size = new Vector3(60f, 60f, 2f);
                gate.transform.SetParent(race.transform, false);
            }
            var mission = race.AddComponent<GateRaceMission>();
            typeof(StandardMicroMission).GetField("rewardPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(mission, Reward().transform);
        }

        static GameObject Reward()
        {
            var reward = new GameObject("Reward");
            EngineHost.MakeAsset(reward);
            return reward;
        }

        static GateRaceMission Race() => Object.FindObjectOfType<GateRaceMission>(true);

        static void PlaceGates(float first, float step)
        {
            Transform plane = Game.LevelView.Player0.transform;
            Vector3 dir = plane.GetComponent<Rigidbody>().velocity.normalized;
            for (int i = 0; i < 3; i++) Race().transform.GetChild(i).position = plane.position + dir * (first + i * step);
        }

        [Fact]
        public void B_FliesAGateRaceThroughItsGatesInOrderAndFinishesIt() => Isolated.Run(() =>
        {
            SceneManager.sceneLoaded += AddGateRace;
            GameRun run = StartTests.Run(ToLevel, 12f);
            Assert.Equal("0/1", Object.FindObjectOfType<SkylayerLaunchScreen>(true).InfoText.text);
            PlaceGates(6f, 60f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.MICROMISSIONS_SCREEN, Game.CurrentState);
            Assert.True(Race().MissionStarted);
            EngineHost.RunSeconds(4.5f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Assert.True(Race().MissionFinished);
            Assert.NotNull(GameObject.Find("Reward(Clone)"));
            Assert.Equal("1/1", MicroMissionTracker.Instance.GetTextProgress(1));
        });

        [Fact]
        public void GateRaceFailsWhenItsTimeLimitPassesAndStartsAgainAtTheFirstGate() => Isolated.Run(() =>
        {
            SceneManager.sceneLoaded += AddGateRace;
            StartTests.Run(ToLevel, 12f);
            typeof(GateRaceMission).GetField("TimeLimit", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(Race(), 3f);
            PlaceGates(6f, 300f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.MICROMISSIONS_SCREEN, Game.CurrentState);
            EngineHost.RunSeconds(3.5f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Assert.False(Race().MissionStarted);
            Assert.False(Race().MissionFinished);
            Assert.Null(GameObject.Find("Reward(Clone)"));
            Assert.True(Race().transform.GetChild(0).gameObject.activeSelf);
            Assert.False(Race().transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal("0/1", MicroMissionTracker.Instance.GetTextProgress(1));
        });

        [Fact]
        public void GatesOutOfOrderExitTheRaceAndANewGameForgetsFinishedMissions() => Isolated.Run(() =>
        {
            SceneManager.sceneLoaded += AddGateRace;
            StartTests.Run(ToLevel, 12f);
            GateRaceMission race = Race();
            var gates = race.GetComponentsInChildren<MMGateRelais>(true);
            race.TriggerRelais(gates[1]);
            Assert.False(race.MissionStarted);
            race.TriggerRelais(gates[0]);
            Assert.Equal(GameModel.State.MICROMISSIONS_SCREEN, Game.CurrentState);
            Assert.NotNull(Game.LevelView);
            race.TriggerRelais(gates[2]);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Assert.False(race.MissionStarted);
            race.TriggerRelais(gates[0]);
            race.TriggerRelais(gates[1]);
            race.TriggerRelais(gates[2]);
            Assert.Equal("1/1", MicroMissionTracker.Instance.GetTextProgress(1));
            Game.ResetGameProgress(false, false);
            Assert.False(race.MissionFinished);
            Assert.Equal("0/1", MicroMissionTracker.Instance.GetTextProgress(1));
        });

        static Button StoryButton(PlayerSettings.PPKEY_STORY_SCREENS key) => Object.FindObjectsOfType<Button>().Single(b => b.name == key.ToString());

        [Fact]
        public void C_WatchesTheTitleStoryPanelByPanelThenFindsItUnlockedInTheCinematicsOverview() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToWorkshop.Replace("ButtonStartLevel", "ButtonStartNewGame"), 7f);
            Assert.Equal(GameModel.State.STORY_SCREEN, Game.CurrentState);
            Transform story = Object.FindObjectsOfType<StoryContainer>(true).Single(s => s.StoryType == StoryPanelTypeEnum.TITLE_STORY).transform;
            Assert.True(story.GetChild(0).gameObject.activeSelf);
            Assert.False(story.GetChild(1).gameObject.activeSelf);
            EngineHost.RunSeconds(0.5f);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            EngineHost.Frame();
            Assert.Equal(GameModel.State.STORY_SCREEN, Game.CurrentState);
            EngineHost.RunSeconds(1.2f);
            Assert.True(story.GetChild(1).gameObject.activeSelf);
            Assert.False(story.GetChild(0).gameObject.activeSelf);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Click("ButtonBack");
            Click("ButtonShowCinematicsOverview");
            Assert.Equal(GameModel.State.CINEMATICS_SCREEN, Game.CurrentState);
            Assert.True(StoryButton(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TITLE_STORY).interactable);
            Assert.False(StoryButton(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TUTORIAL_STORY).interactable);
        });

        [Fact]
        public void AStoryWatchedFromTheOverviewMarksItsOwnKeyAndReturnsThere() => Isolated.Run(() =>
        {
            StartTests.Run(ToWorkshop.Replace("5 click ButtonStartLevel", "5 click ButtonShowCinematicsOverview"), 6f);
            Assert.False(StoryButton(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TITLE_STORY).interactable);
            Object.FindObjectOfType<CinematicsOverviewScreen>().ShowStory((int)StoryPanelTypeEnum.TUTORIAL_STORY);
            EngineHost.RunSeconds(2.6f);
            Assert.Equal(GameModel.State.STORY_SCREEN, Game.CurrentState);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.CINEMATICS_SCREEN, Game.CurrentState);
            Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt("PPKEY_TUTORIAL_STORY", 0));
            Assert.Equal(0, SingletonPlayerPrefs.Instance.GetInt("PPKEY_TITLE_STORY", 0));
            Assert.True(StoryButton(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TUTORIAL_STORY).interactable);
        });

        // An enemy of the level in front of the plane, as the level's enemy prefab would hold it.
        static SkyActorController<SkyActorModel> Enemy()
        {
            var enemy = new GameObject("Pirate", typeof(Rigidbody));
            var model = new SkyActorModel { healthSystem = new HealthSystem(), myType = ActorType.Pirate };
            model.healthSystem.MaxHealth = 10f;
            model.healthSystem.Health = 10f;
            var controller = new SkyActorController<SkyActorModel>();
            controller.Setup(model);
            return controller;
        }

        [Fact]
        public void D_AKilledEnemyIsListedInTheEncyclopediaAfterTheRun() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 12f);
            DamageNumberParticles.Instance.ShowDamageParticles(false);
            var enemy = Enemy();
            var body = Object.FindObjectsOfType<Rigidbody>().Single(r => r.name == "Pirate");
            enemy.GotAttackedBy(Game.LevelView.Player0, 5f, body);
            Assert.Empty(Encyclopedia.Instance.CurrentRun);
            enemy.GotAttackedBy(Game.LevelView.Player0, 20f, body);
            Assert.Single(Encyclopedia.Instance.CurrentRun);
            Assert.Empty(Encyclopedia.Instance.GlobalList);
            Game.PlayerWin();
            Game.SetGameState(GameModel.State.WORKSHOP);
            EngineHost.RunFrames(2);
            Click("ButtonStartEncyclopedia");
            Assert.Equal(GameModel.State.ENCYCLOPEDIA, Game.CurrentState);
            Assert.IsAssignableFrom<IEncyclopediaEnemyEntry>(Encyclopedia.Instance.GlobalList.Single());
            Assert.Equal(1, Object.FindObjectOfType<EncyclopediaScreen>().contentPanel.childCount);
            Click("ButtonBack");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
        });
    }
}
