using System;
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.Fishes;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class FishTests
    {
        const string Level = "3 key Space\n4 press UISubmit\n5 click ButtonStartLevel\n6 click ButtonStartHangar\n7 click ButtonStartLevel\n";

        static FishAIView[] Fishes => GameView.Instance.LevelView.ActorManager.Fishes.Where(f => f != null).ToArray();

        // Flies the plane through the school, one fish after another, for the given number of fish.
        static void Collect(int count)
        {
            PlayerView player = GameView.Instance.LevelView.Player0;
            for (int i = 0; i < count; i++)
            {
                player.GetComponent<Rigidbody>().position = player.transform.position = Fishes[0].transform.position;
                EngineHost.RunFrames(3);
            }
        }

        [Fact]
        public void J1_TheLayersFishSpawnAsItsPopulationSays() => Isolated.Run(() =>
        {
            StartTests.Run(Level, 10.5f);
            LevelPopulation pop = GameView.Instance.FishPopulation.LevelPopulationList[1];
            Assert.Equal(8, pop.NumMaxFishes);
            Assert.Equal(8, pop.SpawnedNumber);
            Assert.Equal(8, Fishes.Count(f => f.LevelLayer == 1 && !f.Model.IsSecondarySpecies));
        });

        [Fact]
        public void J2_TheFishSwimAsASchoolAndFleeThePlane() => Isolated.Run(() =>
        {
            StartTests.Run(Level, 10.5f);
            Vector3[] before = Fishes.Select(f => f.transform.position).ToArray();
            Assert.Contains(Fishes, f => f.GetComponent<AIBoidView>().AllFlockers.Count == 8);
            EngineHost.RunSeconds(2f);
            Assert.All(Fishes.Select((f, i) => Vector3.Distance(before[i], f.transform.position)), d => Assert.True(d > 10f));
            Vector3 plane = GameView.Instance.LevelView.PlayerTransform.position;
            AIBoidView near = Fishes.Select(f => f.GetComponent<AIBoidView>()).OrderBy(b => Vector3.Distance(b.position, plane)).First();
            Vector3 onto = near.position - Vector3.forward * 10f;
            GameView.Instance.LevelView.Player0.GetComponent<Rigidbody>().position = GameView.Instance.LevelView.PlayerTransform.position = onto;
            EngineHost.RunSeconds(0.5f);
            Assert.True(near.Speed > near.Model.DefaultSpeed.y);
            Assert.True(Vector3.Dot(near.Model.Direction, near.position - onto) > 0f);
        });

        [Fact]
        public void J3_ThePlaneCollectsFishAndThePopulationFalls() => Isolated.Run(() =>
        {
            StartTests.Run(Level, 10.5f);
            LevelPopulation pop = GameView.Instance.FishPopulation.LevelPopulationList[1];
            Collect(3);
            Assert.Equal(5, Fishes.Length);
            Assert.Equal(5f / 8f, pop.CurrentPrimaryFactor);
            Assert.Equal(3, GameView.Instance.StatManager.Inventory.GetStatData("SMALLFISH_COLLECTED", false).Collected);
        });

        [Fact]
        public void J1_AfterADiveTheNextRunsLayerRegrowsByTheRuleAndTheFactorIsSaved()
        {
            string folder = Path.Combine(Path.GetTempPath(), $"fish-tests-{Environment.ProcessId}");
            Isolated.Run(() =>
            {
                EngineHost.PersistentDataPath = folder;
                var run = new GameRun(InputScript.Parse(Level + "12 press ReturnHome 1.5\n19 click ButtonWorkshop"));
                run.Run(10.5f);
                Collect(4);
                EngineHost.RunSeconds(9f);
                Assert.Equal(0.5f, GameView.Instance.FishPopulation.LevelPopulationList[1].LevelPopulationFactor);
                Assert.Empty(Fishes);
            });
            Isolated.Run(() =>
            {
                EngineHost.PersistentDataPath = folder;
                new GameRun(InputScript.Parse(Level)).Run(10.5f);
                LevelPopulation pop = GameView.Instance.FishPopulation.LevelPopulationList[1];
                Assert.Equal(0.75f, pop.LevelPopulationFactor);
                Assert.Equal(6, Fishes.Length);
            });
            Directory.Delete(folder, true);
        }
    }
}
