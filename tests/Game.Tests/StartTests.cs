using Evdarel;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        // Boots the start's scenes (with the given data folder, kept between starts) and runs the input script.
        public static GameRun Run(string script, float seconds, string dataFolder = null)
        {
            if (dataFolder != null) EngineHost.PersistentDataPath = dataFolder;
            var run = new GameRun(InputScript.Parse(script));
            run.Run(seconds);
            return run;
        }

        [Fact]
        public void BootsThroughTheLoaderAndPressesThroughTheMenus() => Isolated.Run(() =>
        {
            GameRun run = Run("3 key Space\n4 press UISubmit\n5 click ButtonStartLevel", 6f);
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
