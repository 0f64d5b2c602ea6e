using System.Linq;
using Evdarel;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunExtrasTests
    {
        const string ToLevel = "3 key Space\n4 press UISubmit\n5 click ButtonStartLevel\n6 click ButtonStartHangar\n7 click ButtonStartLevel\n";

        [Fact]
        public void Probe() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "11 press ReturnHome 1.5", 11f);
            for (int i = 0; i < 10; i++) { EngineHost.RunSeconds(1f); System.Console.WriteLine($"PROBE {Time.time} {GameView.Instance.CurrentState} {GameView.Instance.LevelView.Player0.transform.position}"); }
            System.Console.WriteLine("PROBE " + string.Join(",", run.States));
        });
    }
}
