using System;
using System.IO;
using System.Linq;
using Assets.Scripts.AmplifyEvdarel;
using Evdarel;
using Evdarel.Boid.Behaviors;
using Evdarel.Fishes;
using Evdarel.Items;
using Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    public class FishTests
    {
        const string Level = StartTests.ToLevel;

        static FishAIView[] Fishes => GameView.Instance.LevelView.ActorManager.Fishes.Where(f => f != null).ToArray();

        // Flies the plane by the stick at the nearest fish of the school, and on, until at least the given number of fish are
        // gone (under 20 s); returns the number left.
        static int Collect(int count)
        {
            Transform plane = GameView.Instance.LevelView.PlayerTransform;
            for (int i = 0; i < 200 && Fishes.Length > 8 - count; i++)
            {
                StartTests.FlyAndAim(Fishes.OrderBy(f => (f.transform.position - plane.position).sqrMagnitude).First().transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            return Fishes.Length;
        }

        [Fact]
        public void TheLayersFishSpawnAsItsPopulationSays() => Isolated.Run(() =>
        {
            StartTests.Run(Level, 10.5f);
            LevelPopulation pop = GameView.Instance.FishPopulation.LevelPopulationList[1];
            Assert.Equal(8, pop.NumMaxFishes);
            Assert.Equal(8, pop.SpawnedNumber);
            Assert.Equal(8, Fishes.Count(f => f.LevelLayer == 1 && !f.Model.IsSecondarySpecies));
        });

        [Fact]
        public void TheFishSwimAsASchoolAndFleeThePlane() => Isolated.Run(() =>
        {
            StartTests.Run(Level, 10.5f);
            AIBoidView fleeing = null;
            Vector3 from = Vector3.zero;
            foreach (FishAIView fish in Fishes)
                fish.GetComponent<BoidFleeView>().RegisterOnFlee(() => { if (fleeing == null) { fleeing = fish.GetComponent<AIBoidView>(); from = fleeing.position; } });
            Assert.Contains(Fishes, f => f.GetComponent<AIBoidView>().AllFlockers.Count == 8);
            Vector3[] before = Fishes.Select(f => f.transform.position).ToArray();
            // The plane flown at the school by the stick, until a fish flees it (under 10 s).
            Transform plane = GameView.Instance.LevelView.PlayerTransform;
            for (int i = 0; i < 100 && fleeing == null; i++)
            {
                StartTests.FlyAndAim(Fishes[7].transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.NotNull(fleeing);
            Vector3 onto = plane.position;
            EngineHost.RunSeconds(0.4f);
            Assert.True(fleeing.Speed > fleeing.Model.DefaultSpeed.y);
            EngineHost.RunSeconds(1f);
            Assert.True(Vector3.Distance(fleeing.position, onto) > Vector3.Distance(from, onto));
            Assert.All(Fishes.Select((f, i) => Vector3.Distance(before[i], f.transform.position)), d => Assert.True(d > 1f));
        });

        // The pause screen's panel shows the fallen stock.
        [Fact]
        public void ThePlaneCollectsFishAndThePopulationFalls() => Isolated.Run(() =>
        {
            StartTests.Run(Level, 10.5f);
            LevelPopulation pop = GameView.Instance.FishPopulation.LevelPopulationList[1];
            int left = Collect(1);
            EconomyTests.Hold("Pause", EngineHost.FrameTime);
            Assert.Equal(left / 8f, pop.CurrentPrimaryFactor);
            Assert.Equal(8 - left, GameView.Instance.StatManager.Inventory.GetStatData("SMALLFISH_COLLECTED", false).Collected);
            EngineHost.RunSeconds(2f);
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            Assert.Equal(pop.CurrentPrimaryFactor, UnityEngine.Object.FindObjectOfType<FishPopulationPanel>().primaryFishBar.fillAmount);
        });

        static string Folder => Path.Combine(Path.GetTempPath(), $"fish-tests-{Environment.ProcessId}");

        [Fact]
        public void AfterADiveTheNextRunsLayerRegrowsByTheRuleAndTheFactorIsSaved()
        {
            Isolated.Run(() =>
            {
                // Half the school caught, the dive home held there while the plane is steered away from the layer's portal (the chase
                // may end heading for it), then the stick let go.
                StartTests.Run(Level, 10.5f, Folder);
                Collect(4);
                Vector3 plane = GameView.Instance.LevelView.PlayerTransform.position;
                StartTests.FlyAndAim(2f * plane - GameView.Instance.LevelView.CurrentActivePortalTransform.position);
                EconomyTests.Hold("ReturnHome", 1.5f);
                StartTests.FlyAndAim(GameView.Instance.LevelView.PlayerTransform.position);
                RunExtrasTests.Until(GameModel.State.RETURN_HOME, 15f);
                StartTests.Click("ButtonWorkshop");
                EngineHost.RunSeconds(1f);
                int collected = GameView.Instance.StatManager.Inventory.GetStatData("SMALLFISH_COLLECTED", false).Collected;
                Assert.Equal((8 - collected) / 8f, GameView.Instance.FishPopulation.LevelPopulationList[1].LevelPopulationFactor);
                Assert.Empty(UnityEngine.Object.FindObjectsOfType<FishAIView>());
            });
            Isolated.Run(() =>
            {
                StartTests.Run(Level, 10.5f, Folder);
                LevelPopulation pop = GameView.Instance.FishPopulation.LevelPopulationList[1];
                Assert.InRange(pop.LastLevelPopulationFactor, 0f, 0.5f);
                Assert.Equal(pop.LastLevelPopulationFactor + 0.25f, pop.LevelPopulationFactor);
                Assert.Equal(Mathf.FloorToInt(8 * pop.LevelPopulationFactor), Fishes.Count(f => !f.Model.IsSecondarySpecies));
                // The room the thinned school leaves goes to the secondary species; the layer's colour grading follows the stock.
                Assert.Equal(Mathf.FloorToInt(8 * pop.RealSecondaryPopulationFactor), Fishes.Count(f => f.Model.IsSecondarySpecies && f.name.StartsWith("FI_Jelly")));
                // A jelly's tentacle line runs from where it swims now through its three segments.
                Transform tentacle = Kind("FI_Jelly")[0].transform.Find("Tentacles");
                var line = tentacle.GetComponent<LineRenderer>();
                Assert.Equal((4, tentacle.position), (line.positionCount, line.GetPosition(0)));
                var grading = GameObject.Find("PopulationLUT1").GetComponent<PopulationLUTLerp>();
                Assert.Equal(pop.LevelPopulationFactor, grading.LerpAmount);
                Assert.Same(grading.ResultLUT, grading.GetComponent<AmplifyColorVolume>().LutTexture);
            });
            Directory.Delete(Folder, true);
        }

        static FishAIView[] Kind(string name) => Fishes.Where(f => f.name.StartsWith(name)).ToArray();

        // Holds the plane still at the given offset from the fish and lets the world run.
        static void HoldPlaneBy(Component fish, Vector3 offset, float seconds)
        {
            PlayerView player = GameView.Instance.LevelView.Player0;
            var body = player.GetComponent<Rigidbody>();
            body.isKinematic = true;
            body.velocity = Vector3.zero;
            body.position = player.transform.position = fish.transform.position + offset;
            EngineHost.RunSeconds(seconds);
        }

        // The second layer holds a species of each kind that the behaviours are written for.
        [Fact]
        public void TheSecondLayersSpeciesActByTheirKinds() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo();
            PlayerView player = GameView.Instance.LevelView.Player0;

            // The salps have linked into a chain.
            Assert.All(Kind("FI_Salp"), s => Assert.NotNull(s.GetComponent<Evdarel.Boid.Behaviors.SecondaryFishes.SalpChain>()));

            // The fire fish school merges into one, and a fleeing fire fish trails fire.
            FishAIView[] fire = Kind("FI_FireFish");
            Assert.All(fire, f => Assert.Equal(fire.Length, f.GetComponent<AIBoidView>().AllFlockers.Count));
            HoldPlaneBy(fire[0], Vector3.back * 15f, 0.5f);
            Assert.Contains(fire, f => f.GetComponent<BoidFleeFiretrail>().FireTrail.isPlaying);

            // The turtles keep to the island, and hide in their shells from the plane.
            FishAIView turtle = Kind("FI_SeaTurtle")[0];
            Assert.Equal(GameObject.FindWithTag("Rock").transform.position, turtle.GetComponent<BoidSwimView>().Model.origin);
            HoldPlaneBy(turtle, Vector3.back * 15f, 0.5f);
            Assert.True(turtle.IsInvulnerable);
            Assert.False(turtle.GetComponent<Collider>().isTrigger);

            // The puffer fish hangs still until the plane bumps it, then swims off.
            FishAIView puffer = Kind("FI_PufferFish")[0];
            HoldPlaneBy(puffer, Vector3.back * 40f, 0.1f);
            Vector3 still = puffer.transform.position;
            EngineHost.RunSeconds(1f);
            Assert.Equal(still, puffer.transform.position);
            HoldPlaneBy(puffer, Vector3.back * 4f, 0.1f);
            HoldPlaneBy(puffer, Vector3.back * 40f, 1f);
            Assert.True(Vector3.Distance(still, puffer.transform.position) > 5f);

            // The spitter spits at the plane; the rammer rams it.
            FishAIView spitter = Kind("FI_SpitFish")[0];
            HoldPlaneBy(spitter, spitter.transform.forward * 50f, 0f);
            bool spat = false;
            for (int i = 0; i < 36 && !spat; i++)
            {
                EngineHost.RunFrames(5);
                spat = Object.FindObjectsOfType<StandardShotView>().Any(s => s.name.StartsWith("FI_SpitShot"));
            }
            Assert.True(spat);
            FishAIView rammer = Kind("FI_RamFish")[0];
            float health = player.Model.healthSystem.Health;
            HoldPlaneBy(rammer, rammer.transform.forward * 40f, 4f);
            Assert.True(player.Model.healthSystem.Health < health);
        });

        // A fire fish that meets the turtles' island on its left turns right, and meeting it on its right after the half second
        // that a chosen side holds, turns left. Fish and plane are set back each tenth of a second.
        [Fact]
        public void AFireFishTurnsAwayFromTheIslandOnTheSideItMeetsIt() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo();
            FishAIView fish = Kind("FI_FireFish")[0];
            Vector3 island = GameObject.FindWithTag("Rock").transform.position;
            float TurnBy(float side)
            {
                for (int i = 0; i < 8; i++)
                {
                    StartTests.Place(island + Vector3.back * 100f);
                    fish.GetComponent<Rigidbody>().position = fish.transform.position = island + new Vector3(side, 0f, -20f);
                    fish.transform.rotation = Quaternion.identity;
                    EngineHost.RunSeconds(0.1f);
                }
                return Vector3.Dot(fish.GetComponent<AIBoidView>().Model.Direction, fish.transform.right);
            }
            Assert.True(TurnBy(15f) > 0f);
            Assert.True(TurnBy(-15f) < 0f);
        });

        // Shot down on the second layer, the plane loses a fish of its catch, and its worth in oil, at each tick of the fall.
        [Fact]
        public void ACrashDiveOnTheSecondLayerLosesTheCaughtFishAndTheOil() => Isolated.Run(() =>
        {
            BossTests.OnLayerTwo();
            // Each caught by flying at it by the stick (under 10 s each).
            foreach (FishAIView fish in new[] { Kind("FI_FireFish")[0], Kind("FI_ShyFish")[0] })
                for (int i = 0; i < 100 && fish != null; i++)
                {
                    StartTests.FlyAndAim(fish.transform.position);
                    EngineHost.RunSeconds(0.1f);
                }
            var run = Evdarel.Data.Encyclopedia.Instance.CurrentRun;
            Assert.True(run.OfType<Evdarel.Data.IEncyclopediaFishEntry>().Count() >= 2);
            StartTests.ShotDown();
            Assert.Equal(GameModel.State.DIVE, GameView.Instance.CurrentState);
            int caught = run.OfType<Evdarel.Data.IEncyclopediaFishEntry>().Count() + LostCargoTracker.LostFishes.Count;
            float oil = GameView.Instance.GameStatusManager.CurrentOil;
            EngineHost.RunSeconds(4.5f);
            Assert.True(LostCargoTracker.LostFishes.Count >= 2);
            Assert.Equal(caught - LostCargoTracker.LostFishes.Count, run.OfType<Evdarel.Data.IEncyclopediaFishEntry>().Count());
            Assert.True(GameView.Instance.GameStatusManager.CurrentOil < oil);
        });

        [Fact]
        public void PopulationRules_AHarvestWithoutSurvivorsKeepsTheFactorAndAResetRestocksFully() => Isolated.Run(() =>
        {
            var pop = new LevelPopulation(0.3f, 0.6f);
            pop.DecreasePrimary();
            pop.HarvestSurvivingPopulation(new ISkyActorView[0]);
            Assert.Equal(0.3f, pop.LevelPopulationFactor);
            pop.ResetPopulation();
            Assert.Equal((0, 1f, 1f), (pop.NumMaxFishes, pop.LevelPopulationFactor, pop.SecondaryPopulationFactor));
        });
    }
}
