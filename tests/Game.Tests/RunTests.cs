using System.Linq;
using Evdarel;
using Start;
using Xunit;

namespace Game.Tests
{
    public class RunTests
    {
        const string ToHangar = "3 key Space\n4 press UISubmit\n5 click ButtonStartLevel\n6 click ButtonStartHangar\n7 click ButtonStartLevel\n";

        [Fact]
        public void LaunchesFromTheHangarIntoTheLevelThenPausesAndResumes() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToHangar + "11 press Pause\n12 press Pause\n13 press Pause\n14 click ButtonStartLevel", 15f);
            var states = run.States.SkipWhile(s => s != GameModel.State.CUSTOMISATION).ToArray();
            Assert.Equal(GameModel.State.LEVEL_RISE, states[1]);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.LEVEL }, states.Skip(states.Length - 5));
        });

        [Fact]
        public void TheLaunchEndsWhenItsAnimationHasPlayedAndPutsThePlaneOnLayerOne() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 9.5f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            Assert.True(GameView.Instance.LevelView.Player0.Movement.Model.AnimLock);
            UnityEngine.EngineHost.RunSeconds(1f);
            LevelView level = GameView.Instance.LevelView;
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.Equal(1, level.CurrentLayer);
            Assert.Equal(300f, level.Player0.transform.position.y, 3);
            Assert.False(level.Player0.Movement.Model.AnimLock);
        });
    }
}
