using System.Linq;
using Evdarel;
using Evdarel.SniperAI;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PersonaTests
    {
        const string ToLevel = "3 key Space\n4 press UISubmit\n5 click ButtonStartLevel\n6 click ButtonStartHangar\n7 click ButtonStartLevel\n";

        [Fact]
        public void Probe() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 11f);
            var f = Object.FindObjectsOfType<AIFlockingView>();
            System.Console.WriteLine("flock " + f.Length);
            for (int i = 0; i < 10; i++) { EngineHost.RunSeconds(1f); System.Console.WriteLine(string.Join(" ", f.Select(x => x.transform.position))); }
        });
    }
}
