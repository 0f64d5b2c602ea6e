using System;
using System.Linq;
using Evdarel;
using Evdarel.AI.Personas;
using Evdarel.Helpers;
using Evdarel.Items;
using Evdarel.SniperAI;
using Start;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class PersonaTests
    {
        const string ToLevel = StartTests.ToLevel;

        static PlayerView Player => GameView.Instance.LevelView.Player0;

        // Steers the plane towards the point by the stick.
        static void SteerAt(Vector3 at)
        {
            Vector3 d = (at - Player.transform.position).normalized;
            Rewired.RewiredDeviceStandIn.SetAction(0, "MoveHorizontal", d.x);
            Rewired.RewiredDeviceStandIn.SetAction(0, "MoveVertical", d.z);
        }

        [Fact]
        public void TheLevelsSniperRoamsThenNoticesThePlayerPursuesAndFires() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 9.5f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            SniperAIView sniper = Object.FindObjectsOfType<SniperAIView>().Single();
            Assert.IsType<AggresivePlanePersona>(sniper.CurrentPersona);
            Assert.Equal((Persona.PersonaMoveActions.ROAMING, Persona.PersonaAttackActions.SCOUTING), (sniper.Model.nextPersonaMovement, sniper.Model.nextPersonaAction));
            Assert.Equal(Persona.PersonaMoveActions.IDLE, sniper.Model.currentPersonaMovement);
            var shots = Object.FindObjectsOfType<ShotPoolView>().Single(p => p.name == "EnemyShotPool").ObjectPool;
            Assert.DoesNotContain(shots, s => s.Active);
            // Once risen, the plane is kept where it came up, steered towards the sniper, then away from it as it fires (it leads a plane flying off).
            Vector3? at = null;
            for (int i = 0; i < 300 && sniper.Model.currentPersonaMovement == Persona.PersonaMoveActions.IDLE; i++)
            {
                EngineHost.Frame();
                if (GameView.Instance.CurrentState == GameModel.State.LEVEL) Place((at = at ?? Player.transform.position).Value);
            }
            SteerAt(sniper.transform.position);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.Equal((Persona.PersonaMoveActions.ROAMING, Persona.PersonaAttackActions.SCOUTING), (sniper.Model.currentPersonaMovement, sniper.Model.currentPersonaAction));
            Assert.Equal((Persona.PersonaMoveActions.PURSUING, Persona.PersonaAttackActions.ATTACKING), (sniper.Model.nextPersonaMovement, sniper.Model.nextPersonaAction));
            Assert.DoesNotContain(shots, s => s.Active);
            HoldAt(at.Value, 1.5f);
            Assert.Equal((Persona.PersonaMoveActions.PURSUING, Persona.PersonaAttackActions.ATTACKING), (sniper.Model.currentPersonaMovement, sniper.Model.currentPersonaAction));
            Assert.Same(GameView.Instance.LevelView.Player0, sniper.Model.ActionTarget);
            for (int i = 0; i < 50 && !shots.Any(s => s.Active); i++)
            {
                SteerAt(2f * at.Value - sniper.transform.position);
                HoldAt(at.Value, 0.1f);
            }
            Assert.Contains(shots, s => s.Active);
        });

        // The level's spawners roll the layer's aces (the start's AceManager settings): a red or black ace, a copy of the
        // spawner's prefab, stands in its place, no more of each suit than the layer's cap.
        [Fact]
        public void TheLevelsSpawnersPutAcesInTheirPrefabsPlaceWithinTheLayersCaps() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            AceSpawnSettings layer = AceManager.instance.SpawnOnLayers.Single(s => s.Layer == GameView.Instance.LevelView.CurrentLayer);
            PlaceHolderSpawner[] aces = Object.FindObjectsOfType<PlaceHolderSpawner>().Where(s => s.spawnedObject != null && s.spawnedObject.name.Contains("Ace(")).ToArray();
            Assert.NotEmpty(aces);
            Assert.All(aces, s => Assert.StartsWith(s.prefab.name + "_", s.spawnedObject.name));
            Assert.InRange(aces.Count(s => s.spawnedObject.name.Contains("_RedAce")), 0, layer.MaxRedAces);
            Assert.InRange(aces.Count(s => s.spawnedObject.name.Contains("_BlackAce")), 0, layer.MaxBlackAces);
        });

        [Fact]
        public void EachPersonaKindTheLevelPlacesTakesOrdersFromItsPersona() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            // An ace counts as its kind.
            var kinds = Object.FindObjectsOfType<MonoBehaviour>().OfType<IAIView>().Where(v => ((Component)v).name.StartsWith("EN_")).ToDictionary(v => ((Component)v).name.Replace("(Clone)", "").Replace("_RedAce", "").Replace("_BlackAce", ""));
            var before = kinds.ToDictionary(k => k.Key, k => ((Component)k.Value).transform.position);
            var moved = kinds.ToDictionary(k => k.Key, k => 0f);
            for (int i = 0; i < 30; i++)
            {
                EngineHost.RunSeconds(0.1f);
                foreach (var k in kinds) moved[k.Key] = Mathf.Max(moved[k.Key], Vector3.Distance(before[k.Key], ((Component)k.Value).transform.position));
            }
            var personas = new[] { ("EN_Rusher", "KamikazePlanePersona"), ("EN_RiskTaker", "AggresivePlanePersona"), ("EN_Flanking", "AggresivePlanePersona"), ("EN_Avoider", "DefensivePlanePersona"),
                ("EN_Drone", "DronePersona"), ("EN_ScoutTower", "ScoutPersona"), ("EN_Turret", "TurretPersona"), ("EN_Fisher", "FisherPlanePersona") };
            foreach (var (kind, persona) in personas)
            {
                IAIView view = kinds[kind];
                Assert.Equal(persona, view.CurrentPersona.GetType().Name);
                Assert.InRange(((Component)view).transform.position.y, 290f, 310f);
                if (kind == "EN_Turret") Assert.Equal(0f, moved[kind], 1);
                // Each flies at its speed of 20: in 3 s no farther than its speed and the odd knock take it.
                else Assert.InRange(moved[kind], 5f, 90f);
            }
        });

        [Fact]
        public void TheLevelsFlockKeepsTogetherAsItFlies() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            AIFlockingView[] flock = Object.FindObjectsOfType<AIFlockingView>();
            Assert.Equal(5, flock.Length);
            EngineHost.RunSeconds(7.5f);
            // At its least speed of 8 a bird covers 4 in half a second, less what it turns.
            Vector3 start = flock[0].transform.position;
            EngineHost.RunSeconds(0.5f);
            Vector3 centre = flock.Aggregate(Vector3.zero, (c, f) => c + f.transform.position) / flock.Length;
            Assert.All(flock, f => Assert.InRange(Vector3.Distance(f.transform.position, centre), 0f, 25f));
            Assert.True(Vector3.Distance(start, flock[0].transform.position) > 3f);
        });

        [Fact]
        public void TheLevelsFisherHooksAFishAndReelsItIn() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 8f);
            FisherAIView fisher = Object.FindObjectsOfType<FisherAIView>().Single();
            int loot = fisher.Model.CollectedLoot.Count;
            // It hunts the level's school: a fish on its harpoon is reeled in and collected.
            for (int i = 0; i < 240 && fisher != null && fisher.Model.FishCatchCount == 0; i++) EngineHost.RunSeconds(0.25f);
            Assert.Equal(1, fisher.Model.FishCatchCount);
            Assert.Equal(loot + 1, fisher.Model.CollectedLoot.Count);
        });

        [Fact]
        public void TheLevelsFortuneHunterCollectsADropAheadOfIt() => Isolated.Run(() =>
        {
            // The hidden entrance ahead of the launch, broken by the gun, puts its reward in the way of the hunter, which came
            // into the layer on its far side.
            StartTests.Run(ToLevel + "11.2 press AimHorizontal 1 -1\n11.2 press ShootWeapon 3.3\n12.3 press AimHorizontal 2.2 1\n", 14.1f);
            FortuneHunterAIView hunter = Object.FindObjectsOfType<FortuneHunterAIView>().Single();
            Vector3 at = Object.FindObjectOfType<Evdarel.MicroMissions.HiddenEntranceMicroMission>().GetRewardSpawnPos();
            PickupView drop = Object.FindObjectsOfType<PickupView>().Single(p => Vector3.Distance(p.transform.position, at) < 1f);
            int held = hunter.Model.CollectedLoot.Count;
            // The plane, left to fly on, would come round through the drop before the hunter: it is steered off north-west.
            for (int i = 0; i < 150 && drop != null; i++)
            {
                SteerAt(new Vector3(-60f, 300f, 250f));
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(drop == null);
            Assert.Equal(held + 1, hunter.Model.CollectedLoot.Count);
            Assert.Equal(Loot.LootType.MONEY, hunter.Model.CollectedLoot.Last().LootType);
        });
    }
}
