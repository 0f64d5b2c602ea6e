/*
 * Drives the game into photo mode through timed input scripts, then checks the camera's zoom and
 * look, the written screenshot file and the state sequence back to the run. It also checks the
 * screenshot strategy chosen without Steam, and the analytics hits recorded around a crash.
 * ShotFiles is read before and after each capture, so only files that are new count; those are
 * deleted at the end. Each script's step times line up with the seconds that StartTests.Run and
 * the later EngineHost.RunSeconds calls reach, so each assertion falls between two known steps.
 */
using System.IO;
using System.Linq;
using Evdarel;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PhotoModeTests
    {
        const string ToLevel = StartTests.ToLevel;
        /// <summary>
        /// Sits one folder above the data path, so it is the same folder for every test in the
        /// process.
        /// </summary>
        static readonly string Shots = Path.GetFullPath(Application.dataPath + "/../Screenshots/");

        /// <summary>
        /// A folder that does not exist yet gives an empty list, so the first capture of a session
        /// still shows up as new through Except.
        /// </summary>
        static string[] ShotFiles() => Directory.Exists(Shots) ? Directory.GetFiles(Shots) : new string[0];

        [Fact]
        public void PausesZoomsTakesAShotAndGoesBackToTheRun() => Isolated.Run(() =>
        {
            string[] before = ShotFiles();
            // The run stops at 13.6 s, after the zoom at 13 and before the submit at 14 that takes
            // the shot. The later steps run inside the following RunSeconds calls.
            GameRun run = StartTests.Run(ToLevel + "11 press Pause\n12 click ButtonScreenshotMode\n13 press NextPage 0.5\n14 press UISubmit\n15 key Escape\n16 press Pause", 13.6f);
            Assert.True(Camera.main.fieldOfView > 61f);
            // This takes the run to 14.6 s, past the submit at 14.
            EngineHost.RunSeconds(1f);
            string[] shots = ShotFiles().Except(before).ToArray();
            try
            {
                Assert.Single(shots);
                // The optional trailing number covers a second shot in the same minute, which
                // ASecondShotInTheSameMinuteGetsANumber checks.
                Assert.Matches("Screenshot_" + QualitySettings.names[QualitySettings.GetQualityLevel()] + @"_\d+-\d+-\d+ at \d+-\d+( \d+)?\.png$", shots[0]);
                byte[] png = File.ReadAllBytes(shots[0]);
                Assert.Equal(new byte[] { 137, 80, 78, 71 }, png.Take(4));
                // Bytes 16 to 19 are joined big-endian into one integer: for example 0, 0, 7, 128
                // gives 7 × 256 + 128 = 1920. That value has to match the screen width.
                Assert.Equal(UnityEngine.Screen.width, (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19]);
                Assert.True(CydaNix.UI.Dialogue.Announcer.Instance.FlashVisible);
                // This takes the run to 17.1 s, past the Escape at 15 that leaves photo mode and
                // the Pause at 16 that resumes.
                EngineHost.RunSeconds(2.5f);
                var states = run.States.SkipWhile(s => s != GameModel.State.PAUSE);
                Assert.Equal(new[] { GameModel.State.PAUSE, GameModel.State.SCREENSHOT_SCREEN, GameModel.State.PAUSE, GameModel.State.LEVEL }, states);
            }
            finally
            {
                // The shot is removed even when an assertion fails, so a later run's before-list
                // is not affected.
                foreach (string f in shots) File.Delete(f);
            }
        });

        [Fact]
        public void TheLookTurnsThePhotoCameraAndLeavingGivesTheRunItsViewBack() => Isolated.Run(() =>
        {
            // Stopping at 13.9 s reads the zoomed field of view and the yaw before the look at 14.
            // The 0.8 s that follows covers that half-second look, and later runs cover Back at 15
            // and Pause at 16.
            StartTests.Run(ToLevel + "11 press Pause\n12 click ButtonScreenshotMode\n13 press NextPage 0.5\n14 press MouseLookX 0.5\n15 click ButtonBack\n16 press Pause", 13.9f);
            float fov = Camera.main.fieldOfView, yaw = Camera.main.transform.eulerAngles.y;
            EngineHost.RunSeconds(0.8f);
            Assert.Equal(90f, fov, 1.5f);
            // A half-second of MouseLookX at full value turns the photo camera by about 60
            // degrees.
            Assert.Equal(yaw + 60f, Camera.main.transform.eulerAngles.y, 2.5f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            Assert.Equal(60f, Camera.main.fieldOfView);
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            // Back in the run, the camera looks straight down again; the failure message shows the
            // angles it has instead.
            Assert.True(Quaternion.Angle(Quaternion.Euler(90f, 0f, 0f), Camera.main.transform.rotation) < 1f, Camera.main.transform.eulerAngles.ToString());
        });

        [Fact]
        public void ASecondShotInTheSameMinuteGetsANumber() => Isolated.Run(() =>
        {
            string[] before = ShotFiles();
            StartTests.Run(ToLevel + "11 press Pause\n12 click ButtonScreenshotMode\n13 press UISubmit\n14 press UISubmit", 12.9f);
            // The names go by the clock's minute: the two shots are taken well inside one.
            if (System.DateTime.Now.Second > 40) System.Threading.Thread.Sleep((61 - System.DateTime.Now.Second) * 1000);
            // The wall-clock wait before this (at second 45 it sleeps 16 s) keeps both shots in
            // one minute. The 2.1 s that follow take the run from 12.9 to 15 s, past both submits
            // at 13 and 14.
            EngineHost.RunSeconds(2.1f);
            // The numbered name is longer by " 2", so ordering by length puts the first shot
            // first.
            string[] shots = ShotFiles().Except(before).OrderBy(f => f.Length).ToArray();
            // The files are removed before any assertion can fail, so none are left behind.
            foreach (string f in shots) File.Delete(f);
            Assert.Equal(2, shots.Length);
            Assert.Equal(shots[0].Replace(".png", " 2.png"), shots[1]);
        });

        [Fact]
        public void WithoutSteamAShotGoesToTheDataPathFolder() => Isolated.Run(() =>
        {
            Assert.False(Steamworks.SteamManager.Initialized);
            // The argument is passed as it stands; with Steam not initialised, the factory must
            // return the data-path strategy.
            Assert.IsType<Evdarel.Screenshot.DataPathScreenshotStrategy>(Evdarel.Screenshot.ScreenshotStrategyFactory.Create(1));
        });

        [Fact]
        public void TheTrackerHoldsAScreenHitForEachStateAndTheEventsOfACrash() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 10.5f);
            StartTests.ShotDown();
            // Frames are stepped while the dive lasts, with a limit of 10 s of game time so a dive
            // that never ends does not hang the test.
            for (float end = Time.time + 10f; GameView.Instance.CurrentState == GameModel.State.DIVE && Time.time < end; ) EngineHost.Frame();
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonWorkshop");
            var hits = Object.FindObjectOfType<GoogleAnalyticsV4>().Hits;
            Assert.Equal("session", hits[0]);
            // Screen hits have the form "screen NAME"; Substring(7) removes the prefix.
            var screens = hits.Where(h => h.StartsWith("screen ")).Select(h => h.Substring(7)).ToList();
            // Repeats in a row are collapsed: A, A, B, A gives A, B, A, since a state may be
            // reported more than once.
            screens = screens.Where((s, i) => i == 0 || screens[i - 1] != s).ToList();
            // The screens must equal the run's own state sequence from the first tracked screen
            // onward.
            Assert.Equal(run.States.Select(s => s.ToString()).SkipWhile(s => s != screens[0]), screens);
            Assert.Contains(hits, h => h.StartsWith("event PlayerDeathInteraction GoldenShotStats Damage "));
            Assert.Contains("event GameInteraction CrashHome Level 1", hits);
        });
    }
}
