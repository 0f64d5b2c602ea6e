using Evdarel;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        // Input scripts to the main menu, the workshop and a launched run (LEVEL at about 10 s).
        public const string ToMainMenu = "3 key Space\n4 press UISubmit\n";
        public const string ToWorkshop = ToMainMenu + "5 click ButtonStartLevel\n";
        public const string ToLevel = ToWorkshop + "6 click ButtonStartHangar\n7 click ButtonStartLevel\n";

        // Boots the start's scenes (with the given data folder, kept between starts) and runs the input script.
        public static GameRun Run(string script, float seconds, string dataFolder = null)
        {
            if (dataFolder != null) EngineHost.PersistentDataPath = dataFolder;
            // The engine seeds its Random by the clock: each test's start draws from one seed.
            Random.InitState(1);
            var run = new GameRun(InputScript.Parse(script));
            run.Run(seconds);
            return run;
        }

        [Fact]
        public void BootsThroughTheLoaderAndPressesThroughTheMenus() => Isolated.Run(() =>
        {
            GameRun run = Run(ToWorkshop, 6f);
            Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN, GameModel.State.START, GameModel.State.MAIN_MENU, GameModel.State.WORKSHOP }, run.States);
        });

        [Fact]
        public void SplashWaitsItsMinimumTimeBeforeAKeyStartsTheGame() => Isolated.Run(() =>
        {
            GameRun run = Run("1 key Space", 2.5f);
            Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN }, run.States);
        });
    }
}
