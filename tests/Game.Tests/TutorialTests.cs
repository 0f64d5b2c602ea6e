using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.AbstractPlayerPrefs;
using Rewired;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class TutorialTests
    {
        /// <summary>
        /// A fixed temp folder, deleted before and after the test, so a flag left over from an
        /// earlier run cannot make the player a returning one.
        /// </summary>
        static readonly string Prefs = Path.Combine(Path.GetTempPath(), "game-tests-tutorial");

        // A new player to the hangar, whose launch at 7 s the start's mode makes the in-game tutorial.
        static GameRun ToHangar(string script, string dataFolder = null) => StartTests.Run(script, 6.5f, dataFolder, prefs: StartTests.NewPlayer);

        /// <summary>
        /// The action is set for a single frame and then released, so it counts as one press. The
        /// 0.2 s that follows lets the game react before the next step.
        /// </summary>
        static void Press(string action)
        {
            RewiredDeviceStandIn.SetAction(0, action, 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, action, 0f);
            EngineHost.RunSeconds(0.2f);
        }

        static void FlyTo(float x, float z)
        {
            PlayerView plane = GameView.Instance.LevelView.Player0;
            // Setting both the rigidbody and the transform moves the plane at once to height 300,
            // where it flies. The 0.2 s that follows lets triggers at the new spot register.
            plane.GetComponent<Rigidbody>().position = plane.transform.position = new Vector3(x, 300f, z);
            EngineHost.RunSeconds(0.2f);
        }

        // The first three missions (scrap, golden trees, arches): each tip read by a press, then its two
        // points flown through; check sees each mission after its tip (half 0) and after each point (1, 2).
        static void FlyFirstMissions(System.Action<int, int> check = null)
        {
            var points = new[] { new[] { (60f, 60f), (-60f, 60f) }, new[] { (120f, 0f), (-120f, 0f) }, new[] { (0f, 150f), (0f, 100f), (0f, -150f), (0f, -100f) } };
            for (int mission = 0; mission < points.Length; mission++)
            {
                Press("UIConfirm");
                check?.Invoke(mission, 0);
                // The arches are passed from outside in: two places a point.
                int step = points[mission].Length / 2;
                for (int half = 1; half <= 2; half++)
                {
                    foreach (var (x, z) in points[mission].Skip((half - 1) * step).Take(step)) FlyTo(x, z);
                    check?.Invoke(mission, half);
                }
            }
        }

        [Fact]
        public void ANewPlayersFirstLaunchIsTheTutorialWhoseSkipLeavesLaterLaunchesNormal()
        {
            // This removes the flag from any earlier run before the first context reads it.
            if (Directory.Exists(Prefs)) Directory.Delete(Prefs, true);
            Isolated.Run(() =>
            {
                // The launch shows the tutorial story (one press), then the tutorial's first tip.
                GameRun run = ToHangar(StartTests.ToLevel + "12 press UISubmit\n", Prefs);
                // This takes the run to 13.5 s, past the story submit at 12.
                EngineHost.RunSeconds(7f);
                // Kinematic, the plane stays exactly where FlyTo puts it and does not drift off
                // the mission points.
                GameView.Instance.LevelView.Player0.GetComponent<Rigidbody>().isKinematic = true;
                TutorialTipsPanel tips = TutorialScreen.Instance.TipsPanel;
                TutorialController tutorial = TutorialController.Instance;
                Assert.Equal(new[] { GameModel.State.LEVEL_RISE, GameModel.State.STORY_SCREEN, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL }, run.States.SkipWhile(s => s != GameModel.State.LEVEL_RISE));
                Assert.Equal("Welcome aboard! Let's see what this plane can do.", tips.examinerText.text);

                string[] counted = { "Scrap collected", "Golden trees", "Arches passed" };
                var next = new[]
                {
                    (TutorialController.TutorialStateEnum.FLY_THROUGH_TREES, "Well done. Now the golden trees."),
                    (TutorialController.TutorialStateEnum.FLY_BELOW_ARCHES, "Nice flying! Try the arches next."),
                    (TutorialController.TutorialStateEnum.CATCH_FISH, "Fish swim in the sky here."),
                };
                FlyFirstMissions((mission, half) =>
                {
                    if (mission == 0 && half == 0) Assert.Equal("Fly into the scrap to collect it.", tips.gameMechanicsText.text);
                    // After one point of the golden trees, for example, the text reads "Golden
                    // trees: 1/2". After the second point, the mission has moved on and the
                    // examiner names the next one.
                    if (half < 2) Assert.Equal($"{counted[mission]}: {half}/2", tips.progressText.text);
                    else Assert.Equal(next[mission], (tutorial.TutorialState, tips.examinerText.text));
                });

                // Holding the skip (action 22) ends the tutorial with a dive.
                RewiredDeviceStandIn.SetAction(0, "Reset", 1f);
                EngineHost.RunSeconds(2f);
                RewiredDeviceStandIn.SetAction(0, "Reset", 0f);
                Assert.Equal(GameModel.State.DIVE, run.States.Last());
                // Skipping counts as finishing, so the flag is set.
                Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt("ingametutorial", 0));
                Assert.False(tips.gameObject.activeSelf);
            });
            Isolated.Run(() =>
            {
                // The first launch after it is normal and shows the cherry-blossom story.
                GameRun run = ToHangar(StartTests.ToLevel + "11 press UISubmit\n", Prefs);
                EngineHost.RunSeconds(7f);
                Assert.Equal(new[] { GameModel.State.LEVEL_RISE, GameModel.State.STORY_SCREEN, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL }, run.States.SkipWhile(s => s != GameModel.State.LEVEL_RISE));
                Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt("PPKEY_CHERRYBLOSSOM_STORY", 0));
                Assert.False(GameModeSettings.Instance.LoadTutorial);
                Assert.Null(TutorialController.Instance);
            });
            Directory.Delete(Prefs, true);
        }

        [Fact]
        public void AReturningPlayerFliesTheTutorialAgainByTheHangarsTutorialButton() => Isolated.Run(() =>
        {
            // The script's level click is swapped for the tutorial button, so the shared script
            // has to contain that exact step. The player is not new here.
            GameRun run = StartTests.Run(StartTests.ToLevel.Replace("7 click ButtonStartLevel", "7 click ButtonStartTutorial") + "11 press UISubmit\n", 15f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.True(GameModeSettings.Instance.LoadTutorial);
            Assert.NotNull(TutorialController.Instance);
            Assert.True(GameObject.Find("TutorialLevel1").GetComponent<Level>().ChildrenEnabled);
            // The button's launch tells the tracker the run's plane.
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            // Both events end in -1.
            Assert.Contains("event StartRunInteraction Chassis " + status.CurrentChassis + " -1", Object.FindObjectOfType<GoogleAnalyticsV4>().Hits);
            Assert.Contains("event StartRunInteraction Weapon " + status.CurrentMainWeapon + " -1", Object.FindObjectOfType<GoogleAnalyticsV4>().Hits);
        });

        [Fact]
        public void TheHangarsSandboxButtonLaunchesTheSandboxLevelWithoutTheTutorial() => Isolated.Run(() =>
        {
            // The same swap, with the sandbox button instead.
            StartTests.Run(StartTests.ToLevel.Replace("7 click ButtonStartLevel", "7 click ButtonStartSandbox"), 12f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.True(GameObject.Find("SandboxLevel1").GetComponent<Level>().ChildrenEnabled);
            // The regular level's first layer stays disabled beside the sandbox layer.
            Assert.False(GameObject.Find(GameModeSettings.Current.LevelPrefix + "1").GetComponent<Level>().ChildrenEnabled);
            Assert.Null(TutorialController.Instance);
        });

        // The gun turned along (x, z), then a burst from (atX, atZ).
        static void Shoot(float x, float z, float atX, float atZ)
        {
            // The aim values stay set after Shoot returns, until the next Shoot changes them.
            RewiredDeviceStandIn.SetAction(0, "AimHorizontal", x);
            RewiredDeviceStandIn.SetAction(0, "AimVertical", z);
            // One second lets the turret turn before the plane is moved and fires.
            EngineHost.RunSeconds(1f);
            FlyTo(atX, atZ);
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            // A 0.25 s burst, then half a second for the shots to land.
            EngineHost.RunSeconds(0.25f);
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            EngineHost.RunSeconds(0.5f);
        }

        [Fact]
        public void TheHarpoonPullsTheShieldOffTheTrainerTurretAndCompletesItsMission() => Isolated.Run(() =>
        {
            GameRun run = ToHangar(StartTests.ToLevel + "12 press UISubmit\n");
            EngineHost.RunSeconds(7f);
            TutorialController tutorial = TutorialController.Instance;
            // The missions before it flown as in the first test; the target and the two drones shot from 20 units off.
            FlyFirstMissions();
            Press("UIConfirm");
            FlyTo(80f, -80f);
            Press("UIConfirm");
            Shoot(0f, -1f, -80f, -60f);
            Press("UIConfirm");
            Shoot(0f, 1f, 100f, 80f);
            Press("UIConfirm");
            Shoot(0f, 1f, -100f, 80f);
            Assert.Equal(TutorialController.TutorialStateEnum.HARPOON_SHIELDS, tutorial.TutorialState);
            FlyTo(0f, 0f);
            Press("UIConfirm");
            // South-east past the turret: the harpoon aimed at it hooks its shield, and the flight pulls it off.
            RewiredDeviceStandIn.SetAction(0, "MoveHorizontal", 0.707f);
            RewiredDeviceStandIn.SetAction(0, "MoveVertical", -0.707f);
            EngineHost.RunSeconds(3f);
            // The aim (0.417, -0.909) also has length close to 1, pointing mostly south and a
            // little east, toward the turret.
            RewiredDeviceStandIn.SetAction(0, "AimHorizontal", 0.417f);
            RewiredDeviceStandIn.SetAction(0, "AimVertical", -0.909f);
            RewiredDeviceStandIn.SetAction(0, "ShootHarpoon", 1f);
            EngineHost.RunSeconds(0.25f);
            RewiredDeviceStandIn.SetAction(0, "ShootHarpoon", 0f);
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(TutorialController.TutorialStateEnum.DIVE, tutorial.TutorialState);
            Assert.Equal("You are ready to fly!", TutorialScreen.Instance.TipsPanel.examinerText.text);
            // The last mission: the dive, held over a second, finishes the tutorial.
            Press("UIConfirm");
            // ReturnHome stays held for the full 1.5 s and is not released before the check.
            RewiredDeviceStandIn.SetAction(0, "ReturnHome", 1f);
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(GameModel.State.DIVE, run.States.Last());
            Assert.Equal(1, SingletonPlayerPrefs.Instance.GetInt("ingametutorial", 0));
        });

        [Fact]
        public void QuittingTheTutorialFromPauseCancelsItButLeavesItUnfinished() => Isolated.Run(() =>
        {
            // The run lasts 17.5 s: the story is passed at 12, the first tip at 14, the pause
            // opens at 15, Main Menu is clicked at 16 and button2 at 17.
            GameRun run = ToHangar(StartTests.ToLevel + "12 press UISubmit\n14 press UIConfirm\n15 press Pause\n16 click ButtonStartMainMenu\n17 click button2\n");
            EngineHost.RunSeconds(11f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.MAIN_MENU }, run.States.Skip(run.States.Count - 3));
            Assert.False(TutorialScreen.Instance.TipsPanel.gameObject.activeSelf);
            Assert.False(Radar.Instance.IsTutorial);
            // Unlike the skip or the dive, quitting leaves the flag at 0.
            Assert.Equal(0, SingletonPlayerPrefs.Instance.GetInt("ingametutorial", 0));
        });
    }
}
