/*
 * Integration tests that drive the game through its own screens. Each test runs inside
 * Isolated.Run and starts the game with StartTests.Run, passing a timed script of clicks and
 * presses and the seconds to run. It then steers further by clicking buttons, setting action
 * values on RewiredDeviceStandIn and stepping frames or seconds with EngineHost. The two tests
 * that pass a Folder start the game twice against the same save folder, so the second start reads
 * what the first saved, and then delete it. Assertions read the game state and its recorded
 * history, achievements, stats, micro missions, stories, Amelia's animator and the encyclopedia.
 */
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
        /// <summary>
        /// Script lines end in a newline, so further timed steps can be appended, as in ToLevel +
        /// "10.5 press MoveHorizontal 3 1\n".
        /// </summary>
        const string ToWorkshop = StartTests.ToWorkshop;
        const string ToLevel = StartTests.ToLevel;

        static GameView Game => GameView.Instance;
        /// <summary>
        /// The process id and test name keep saves apart, e.g. process 4242 and "craft" give
        /// &lt;temp&gt;/meta-tests-4242-craft. Both runs of one test pass the same name, so they
        /// share one save.
        /// </summary>
        static string Folder(string test) => Path.Combine(Path.GetTempPath(), $"meta-tests-{Environment.ProcessId}-{test}");

        static void Click(string name)
        {
            // A button counts only if every Canvas above it is enabled, which skips a same-named
            // button on a hidden screen. Single throws on no match or on more than one.
            GameObject target = Object.FindObjectsOfType<Button>().Single(b => b.name == name && b.GetComponentsInParent<Canvas>().All(c => c.enabled)).gameObject;
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            // Two frames let the click's screen change take effect before the caller asserts.
            EngineHost.RunFrames(2);
        }

        // The workbench's first craft, the prototype its tutorial hands the materials and money for, then back to the workshop.
        const string Craft = ToWorkshop + "6 click ButtonStartWorkbench\n6.2 click TabSCRAP_MATERIAL\n6.3 click Resource_CR_Scrap\n6.4 click TabPYROTECHNIQUE\n6.5 click Resource_CR_Powder\n6.6 click TryToCraft\n9.5 click ButtonBack\n";

        [Fact]
        public void A_AFirstCraftedWeaponUnlocksAndSyncsCraftWeaponOneAndItsStatIsKeptForTheNextStart()
        {
            Isolated.Run(() =>
            {
                // The run stops at 6.5 s, before the script's TryToCraft at 6.6. The remaining
                // timed steps play out as the test runs more seconds.
                StartTests.Run(Craft + "10 click ButtonStartHangar\n", 6.5f, Folder("craft"));
                var synced = new List<string>();
                // Records the ID of every achievement the manager reports as set done, so
                // unlocking and syncing can be told apart.
                Game.AchievementManager.RegisterSetAchievementDone((s, e) => synced.Add(e.Achievement.ID));
                Assert.True(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").IsLocked);
                EngineHost.RunSeconds(2.8f);
                // By 9.3 s the craft has happened, and one crafted weapon unlocks the first tier
                // only.
                Assert.False(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").IsLocked);
                Assert.True(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_TEN").IsLocked);
                // The unlock has not been reported yet while the workbench is still open.
                Assert.Empty(synced);
                EngineHost.RunSeconds(1f);
                Assert.Equal(GameModel.State.CUSTOMISATION, Game.CurrentState);
                // The hangar click at 10 s has put the game into customisation by 10.3 s, and by
                // then the unlock has been reported.
                Assert.Contains("CRAFT_WEAPON_ONE", synced);
            });
            Isolated.Run(() =>
            {
                // A fresh start on the same folder must find the crafted count and the unlock in
                // the save.
                StartTests.Run(ToWorkshop, 6f, Folder("craft"));
                Assert.Equal(1, Game.StatManager.Inventory.GetStatData("WEAPON_CRAFTED", false).Collected);
                Assert.False(Game.AchievementManager.GetAchievement("CRAFT_WEAPON_ONE").IsLocked);
            });
            // Runs only after both starts, since the second needs the first one's save.
            Directory.Delete(Folder("craft"), true);
        }

        [Fact]
        public void AchievementTableHoldsTheIdsTheCodeUsesUncheckedAndUnknownIdsAreIgnored() => Isolated.Run(() =>
        {
            // An empty script with half a second is enough to load the managers.
            StartTests.Run("", 0.5f);
            foreach (string id in new[] { "CRAFT_WEAPON_ALL", "CRAFT_WEAPON_ONE", "CRAFT_WEAPON_TEN", "CRAFT_WEAPON_TWENTY" })
                Assert.NotNull(Game.AchievementManager.GetAchievement(id));
            Assert.Null(Game.AchievementManager.GetAchievement("NO_SUCH_ACHIEVEMENT"));
            // The framework's usage example, placed in the scene, has unlocked its achievement and set its stat for the next manager.
            IAchievement example = Evdarel.Achievements.Framework.Manager.Factory.PlatformAchievementManagerFactory.CreateManagerFactoryForCurrentPlatform()
                .CreateManager(new Evdarel.Achievements.Framework.Provider.CSVAchievementProvider()).GetAchievement("EXAMPLE_01");
            Assert.False(example.IsLocked);
            Assert.Equal(10, example.Stat);
            // Passes only if unlocking an unknown ID does nothing rather than throwing.
            Game.AchievementManager.UnlockAchievementIfExists("NO_SUCH_ACHIEVEMENT");
            IAchievement money = Game.AchievementManager.GetAchievement("MONEY_1000");
            // Worked example: 400 money brings the stat to 400 with the achievement still locked.
            // Adding 600 brings the total to 1000, and CheckAchievements then unlocks it.
            Game.StatManager.Inventory.GetStatData("MONEY", true).Increment(400);
            Game.StatManager.CheckAchievements();
            Assert.Equal(400, money.Stat);
            Assert.True(money.IsLocked);
            Game.StatManager.Inventory.GetStatData("MONEY", true).Increment(600);
            Game.StatManager.CheckAchievements();
            Assert.False(money.IsLocked);
        });

        /// <summary>
        /// Includes inactive objects, so the race is found while its object is hidden.
        /// </summary>
        static GateRaceMission Race() => Object.FindObjectOfType<GateRaceMission>(true);

        static string Shown(string name) => Object.FindObjectsOfType<Text>().Single(t => t.name == name).text;
        /// <summary>
        /// Counts the spawned reward clones by name, active or not in the mission sense.
        /// </summary>
        static int Rewards() => Object.FindObjectsOfType<Transform>().Count(t => t.name == "MissionReward(Clone)");

        [Fact]
        public void B_FliesTheGateRaceEastOfTheLaunchToItsRewardSeesItOnTheMissionsScreenAndFindsItFinishedInTheSaveUntilANewGame()
        {
            Isolated.Run(() =>
            {
                // Holds MoveHorizontal east at 10.5 s through the race. Then pauses at 16 s, goes
                // to the main menu and confirms with button2. The run itself stops at 11 s.
                StartTests.Run(ToLevel + "10.5 press MoveHorizontal 3 1\n16 press Pause\n16.5 click ButtonStartMainMenu\n17 click button2\n", 11f, Folder("race"));
                Assert.Equal("0/4", Object.FindObjectOfType<SkylayerLaunchScreen>(true).InfoText.text);
                // At 13 s the first gate has started the race, and its mission screen is showing.
                EngineHost.RunSeconds(2f);
                Assert.Equal(GameModel.State.MICROMISSIONS_SCREEN, Game.CurrentState);
                Assert.Equal("Gate Race", Shown("MissionTitle"));
                Assert.True(Race().MissionStarted);
                EngineHost.RunSeconds(2f);
                // At 15 s the race is finished and the level is back, with one reward spawned and
                // progress at 1 of 4.
                Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
                Assert.True(Race().MissionFinished);
                Assert.Equal(1, Rewards());
                Assert.Equal("1/4", MicroMissionTracker.Instance.GetTextProgress(1));
                // Quitting the run to the main menu saves it.
                EngineHost.RunSeconds(3f);
                Assert.Equal(GameModel.State.MAIN_MENU, Game.CurrentState);
            });
            Isolated.Run(() =>
            {
                // The new game is chosen at 5 s and confirmed at 6 s. At 4.5 s the loaded save
                // still shows the race finished.
                StartTests.Run(StartTests.ToMainMenu + "5 click ButtonStartNewGame\n6 click button2\n", 4.5f, Folder("race"));
                Assert.True(Race().MissionFinished);
                Assert.False(Object.FindObjectOfType<VisitLocationMission>(true).MissionFinished);
                Assert.Equal("1/4", MicroMissionTracker.Instance.GetTextProgress(1));
                // At 6.5 s the confirmed new game has cleared the finished race and its progress.
                EngineHost.RunSeconds(2f);
                Assert.False(Race().MissionFinished);
                Assert.Equal("0/4", MicroMissionTracker.Instance.GetTextProgress(1));
            });
            Directory.Delete(Folder("race"), true);
        }

        [Fact]
        public void VisitsBothLocationsWestOfTheLaunchAndTheirRewardIsMoney() => Isolated.Run(() =>
        {
            // West of the launch, the plane steered by the stick through each place in turn (an enemy or a fish met on the
            // way may knock it off its line).
            StartTests.Run(ToLevel, 10.5f);
            var mission = Object.FindObjectOfType<VisitLocationMission>();
            // Sorted by x from largest down, so places[0] is the first one the plane reaches
            // flying west.
            MMLocationRelais[] places = Object.FindObjectsOfType<MMLocationRelais>().OrderByDescending(p => p.transform.position.x).ToArray();
            foreach (MMLocationRelais place in places)
            {
                // Steers at the place frame by frame for up to 12 game seconds, stopping as soon
                // as it counts as visited.
                for (float end = Time.time + 12f; !place.LocationVisited && Time.time < end; EngineHost.Frame())
                    StartTests.FlyAndAim(place.transform.position);
                Assert.True(place.LocationVisited);
                if (place != places[0]) continue;
                // The first place entered starts the mission, whose screen holds until the last is visited.
                Assert.Equal(GameModel.State.MICROMISSIONS_SCREEN, Game.CurrentState);
                Assert.Equal("Lookout", Shown("MissionTitle"));
                Assert.NotNull(Object.FindObjectOfType<GameScreen>());
                Assert.False(mission.MissionFinished);
            }
            Assert.True(mission.MissionFinished);
            // The reward appears at the last place, where the plane flies into it.
            float oil = Game.GameStatusManager.CurrentOil;
            // Flies at the reward while a reward pickup exists, for at most 3 s. Once it is picked
            // up, the pattern no longer binds and the loop ends.
            for (float end = Time.time + 3f; Object.FindObjectsOfType<Evdarel.Items.PickupView>().FirstOrDefault(p => p.name == "MissionReward(Clone)") is Evdarel.Items.PickupView reward && Time.time < end; EngineHost.Frame())
                StartTests.FlyAndAim(reward.transform.position);
            // One pickup adds exactly PlayerSettings.Money_Pickup_Worth to the oil count.
            Assert.Equal(oil + PlayerSettings.Money_Pickup_Worth, Game.GameStatusManager.CurrentOil);
            RunExtrasTests.Until(GameModel.State.LEVEL, 3f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
        });

        // Aims the guns by the stick at the point, the plane flying on.
        internal static void AimAt(Vector3 at)
        {
            // The stick takes the x and z parts of the 3D unit direction. A height difference
            // shrinks both parts, e.g. a target 3 east and 4 north at equal height gives 0.6 and
            // 0.8.
            Vector3 d = (at - Game.LevelView.Player0.transform.position).normalized;
            RewiredDeviceStandIn.SetAction(0, "AimHorizontal", d.x);
            RewiredDeviceStandIn.SetAction(0, "AimVertical", d.z);
        }

        [Fact]
        public void OneShotHitsTheGoodieTargetAndMoreBreakTheHiddenEntrance() => Isolated.Run(() =>
        {
            // The plane flies on north from the launch, firing at the target west of its path, then at the entrance east of it.
            StartTests.Run(ToLevel, 11f);
            var goodie = Object.FindObjectOfType<ShootForGoodieMission>();
            HiddenEntranceMicroMission entrance = Object.FindObjectOfType<HiddenEntranceMicroMission>();
            // The trigger stays held through both loops. Each loop aims for up to 3 s and stops
            // early once its mission is finished.
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (float end = Time.time + 3f; !goodie.MissionFinished && Time.time < end; EngineHost.Frame()) AimAt(goodie.transform.position);
            Assert.True(goodie.MissionFinished);
            // Hitting the goodie target must not have broken the entrance.
            Assert.False(entrance.MissionFinished);
            for (float end = Time.time + 3f; !entrance.MissionFinished && Time.time < end; EngineHost.Frame()) AimAt(entrance.transform.position);
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            Assert.True(entrance.MissionFinished);
            // The broken entrance turns its collider off, so the plane can pass.
            Assert.False(entrance.GetComponent<Collider>().enabled);
            Assert.Equal(2, Rewards());
            Assert.Equal("2/4", MicroMissionTracker.Instance.GetTextProgress(1));
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
        });

        [Fact]
        public void GateRaceFailsWhenItsTimeLimitPassesAndStartsAgainAtTheFirstGate() => Isolated.Run(() =>
        {
            // Through the first gate, then north past the others; a pause in the race holds its clock.
            GameRun run = StartTests.Run(ToLevel + "10.5 press MoveHorizontal 2.4 1\n12.9 press MoveVertical 2 1\n14 press Pause\n15 press Pause\n", 33.4f);
            // The last three recorded states show that the pause returned to the mission screen,
            // not to the level.
            Assert.Equal(new[] { GameModel.State.MICROMISSIONS_SCREEN, GameModel.State.PAUSE, GameModel.State.MICROMISSIONS_SCREEN }, run.States.Skip(run.States.Count - 3));
            Assert.True(Race().MissionStarted);
            // At 34.5 s the time limit has passed, so the race is back to not started and not
            // finished, with no reward.
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Assert.False(Race().MissionStarted);
            Assert.False(Race().MissionFinished);
            Assert.Equal(0, Rewards());
            // Only the first child is shown again, which the race's restart at its first gate
            // leaves active.
            Assert.True(Race().transform.GetChild(0).gameObject.activeSelf);
            Assert.False(Race().transform.GetChild(1).gameObject.activeSelf);
            Assert.Equal("0/4", MicroMissionTracker.Instance.GetTextProgress(1));
        });

        /// <summary>
        /// Story buttons are named after the PlayerSettings story key's enum name.
        /// </summary>
        static Button StoryButton(PlayerSettings.PPKEY_STORY_SCREENS key) => Object.FindObjectsOfType<Button>().Single(b => b.name == key.ToString());

        [Fact]
        public void C_WatchesTheTitleStoryPanelByPanelThenFindsItUnlockedInTheCinematicsOverview() => Isolated.Run(() =>
        {
            // Swaps the workshop script's ButtonStartLevel click for ButtonStartNewGame, so the
            // title story plays first.
            GameRun run = StartTests.Run(ToWorkshop.Replace("ButtonStartLevel", "ButtonStartNewGame"), 7f);
            Assert.Equal(GameModel.State.STORY_SCREEN, Game.CurrentState);
            // Found including inactive objects, since the story's panels are toggled by
            // activation.
            Transform story = Object.FindObjectsOfType<StoryContainer>(true).Single(s => s.StoryType == StoryPanelTypeEnum.TITLE_STORY).transform;
            Assert.True(story.GetChild(0).gameObject.activeSelf);
            Assert.False(story.GetChild(1).gameObject.activeSelf);
            EngineHost.RunSeconds(0.5f);
            // One frame pressed and one released give a single submit. The assertion after it
            // shows the story stays on screen for now.
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            EngineHost.Frame();
            Assert.Equal(GameModel.State.STORY_SCREEN, Game.CurrentState);
            // The second panel is shown 1.2 s after the submit.
            EngineHost.RunSeconds(1.2f);
            Assert.True(story.GetChild(1).gameObject.activeSelf);
            Assert.False(story.GetChild(0).gameObject.activeSelf);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            // A submit on the last panel ends the story and leads into the workshop.
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Click("ButtonBack");
            Click("ButtonShowCinematicsOverview");
            Assert.Equal(GameModel.State.CINEMATICS_SCREEN, Game.CurrentState);
            // Watching the title story unlocks its button, while the unwatched tutorial story
            // stays locked.
            Assert.True(StoryButton(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TITLE_STORY).interactable);
            Assert.False(StoryButton(PlayerSettings.PPKEY_STORY_SCREENS.PPKEY_TUTORIAL_STORY).interactable);
        });

        [Fact]
        public void TheCherryBlossomStoryShowsOnTheFirstLaunchAfterTheTutorialAndAgainFromTheOverview() => Isolated.Run(() =>
        {
            // TutorialDone prefs make this launch the first one after the tutorial. The UISubmit
            // at 11 s ends the story that interrupts the rise.
            GameRun run = StartTests.Run(ToLevel + "11 press UISubmit\n14 press Pause\n14.5 click ButtonStartMainMenu\n15 click button2\n16 click ButtonShowCinematicsOverview\n17 click PPKEY_CHERRYBLOSSOM_STORY\n", 18f, prefs: StartTests.TutorialDone);
            // From the first rise on, the story cuts in, and then the rise resumes before the
            // level. After that come the pause, the main menu and the overview.
            Assert.Equal(new[] { GameModel.State.LEVEL_RISE, GameModel.State.STORY_SCREEN, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.MAIN_MENU, GameModel.State.CINEMATICS_SCREEN },
                run.States.SkipWhile(s => s != GameModel.State.LEVEL_RISE).Take(7));
            EngineHost.RunSeconds(2f);
            // At 20 s the click at 17 s has opened the cherry blossom story from the overview.
            Assert.Equal(GameModel.State.STORY_SCREEN, Game.CurrentState);
            Assert.True(Object.FindObjectsOfType<StoryContainer>().Single().StoryType == StoryPanelTypeEnum.CHERRYBLOSSOM_STORY);
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "UISubmit", 0f);
            // The overview stays: the press that ends the story does not replay it from its button.
            EngineHost.RunSeconds(3f);
            Assert.Equal(GameModel.State.CINEMATICS_SCREEN, Game.CurrentState);
        });

        [Fact]
        public void AmeliaLooksSadInTheWorkshopAfterTheRunCrashed() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 10.5f);
            CrashHomeToTheWorkshop();
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.CRASH_HOME, GameModel.State.WORKSHOP }, run.States.Skip(run.States.Count - 4));
            // Layer 0's last played state is read after the crash and the return to the workshop.
            Assert.Equal("Sad", AmeliasPlayedStates()[0]);
        });

        // Shot down, the plane falls to the crash home, whose button goes back to the workshop.
        static void CrashHomeToTheWorkshop()
        {
            StartTests.ShotDown();
            // Waits for the dive to end, for at most 10 game seconds, then gives the crash home a
            // second to show its button.
            for (float end = Time.time + 10f; Game.CurrentState == GameModel.State.DIVE && Time.time < end; ) EngineHost.Frame();
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonWorkshop");
        }

        // The state Amelia's animator was last told to play, by layer (the stand-in keeps it, as the engine's state machine would).
        static Dictionary<int, string> AmeliasPlayedStates()
        {
            Animator amelia = Object.FindObjectOfType<LaunchAnimationManager>(true).Amelia.GetComponent<Animator>();
            // GetValue returns the field's current dictionary object itself. A caller that holds
            // it therefore sees states played later, as long as the field keeps that dictionary.
            return (Dictionary<int, string>)typeof(Animator).GetField("m_State", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(amelia);
        }

        // A first run dived home with nothing to react to; the second, shot down, is reacted to in the workshop again.
        [Fact]
        public void AmeliaReactsAgainInTheWorkshopAfterASecondRunThatCrashed() => Isolated.Run(() =>
        {
            // The first run dives home at 11 s, returns to the workshop at 22 s, then goes to the
            // hangar and into a second level at 25 s. The whole run lasts 28.5 s.
            GameRun run = StartTests.Run(ToLevel + "11 press ReturnHome 1.5\n22 click ButtonWorkshop\n24 click ButtonStartHangar\n25 click ButtonStartLevel\n", 28.5f);
            Dictionary<int, string> played = AmeliasPlayedStates();
            // Returning home by the dive has left Amelia nothing to play.
            Assert.Empty(played);
            CrashHomeToTheWorkshop();
            Assert.Equal(new[] { GameModel.State.RETURN_HOME, GameModel.State.WORKSHOP, GameModel.State.CUSTOMISATION, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.CRASH_HOME, GameModel.State.WORKSHOP }, run.States.Skip(run.States.Count - 8));
            // The dictionary taken before the crash now shows the reaction.
            Assert.Equal("Sad", played[0]);
        });

        [Fact]
        public void D_AKilledEnemyIsListedInTheEncyclopediaAfterTheRun() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            // The level's turret shot down by the gun from a plane held 40 off (a ram would kill it uncredited).
            TurretAIView turret = Object.FindObjectsOfType<TurretAIView>().Single(t => t.name.StartsWith("EN_Turret"));
            Transform plane = Game.LevelView.Player0.transform;
            // The point lies 40 units from the turret on the line toward the plane's current
            // position.
            Vector3 at = turret.transform.position + (plane.position - turret.transform.position).normalized * 40f;
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            // Stops early once the destroyed turret compares equal to null under Unity's equality,
            // or after 300 holds of 0.1 s each.
            for (int i = 0; i < 300 && turret != null; i++)
            {
                // The aim is recomputed every pass, since the turret can move while it is alive.
                Vector3 aim = (turret.transform.position - at).normalized;
                RewiredDeviceStandIn.SetAction(0, "AimHorizontal", aim.x);
                RewiredDeviceStandIn.SetAction(0, "AimVertical", aim.z);
                StartTests.HoldAt(at, 0.1f);
            }
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            // The kill is listed for the current run only, and the global list gets nothing until
            // the run ends.
            Assert.Single(Encyclopedia.Instance.CurrentRun.OfType<IEncyclopediaEnemyEntry>());
            Assert.Empty(Encyclopedia.Instance.GlobalList);
            // The dive home, steered left past what stands on its line.
            EconomyTests.Hold("ReturnHome", 1.5f);
            EconomyTests.Hold("MoveHorizontal", 4f, -1f);
            EngineHost.RunSeconds(6f);
            Click("ButtonWorkshop");
            Click("ButtonStartEncyclopedia");
            Assert.Equal(GameModel.State.ENCYCLOPEDIA, Game.CurrentState);
            Assert.Single(Encyclopedia.Instance.GlobalList.OfType<IEncyclopediaEnemyEntry>());
            // The screen builds one child under its content panel for each global entry.
            Assert.Equal(Encyclopedia.Instance.GlobalList.Count, Object.FindObjectOfType<EncyclopediaScreen>().contentPanel.childCount);
            Click("ButtonBack");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
        });
    }
}
