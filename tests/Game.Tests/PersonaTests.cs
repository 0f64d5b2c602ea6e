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
            var s = Object.FindObjectOfType<SniperAIView>();
            System.Console.WriteLine("STATE " + GameView.Instance.CurrentState + " sniper " + (s == null ? "null" : s.transform.position + " " + s.Model.currentPersonaMovement + " " + s.Model.currentPersonaAction));
            var p = GameView.Instance.LevelView.Player0;
            System.Console.WriteLine("player " + p.transform.position);
            for (int i = 0; i < 10; i++) { EngineHost.RunSeconds(1f); System.Console.WriteLine(s.transform.position + " " + s.Model.currentPersonaMovement + " " + s.Model.currentPersonaAction + " " + s.Model.ActionTarget + " shots " + Object.FindObjectOfType<ShotPoolView>().ObjectPool.Count(o => o.Active) + " hp " + p.Model.healthSystem.Health); }
        });
    }
}
