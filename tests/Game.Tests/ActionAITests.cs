using System.Linq;
using ActionAI.Core.AIAgents;
using Actors.ActionAI;
using Evdarel;
using Evdarel.Items;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class ActionAITests
    {
        const string ToLevel = StartTests.ToLevel;

        static PlayerView Player => GameView.Instance.LevelView.Player0;
        // The level's fighting actors (its traders are actors too).
        static AISkyActor[] Enemies => Object.FindObjectsOfType<AISkyActor>().Where(a => a.GetComponent<TradeInterface>() == null).ToArray();
        static Transform Target(AISkyActor a) => a.GetComponent<Blackboard>().GetValue<Transform>("Target");

        // Flies into the level, where the first level's spawner has put the pirate; the plane is then held still.
        static AISkyActor InLevel()
        {
            StartTests.Run(ToLevel, 11f);
            var body = Player.GetComponent<Rigidbody>();
            body.isKinematic = true;
            body.velocity = Vector3.zero;
            return Assert.Single(Enemies);
        }

        // A shot of the player's gun, fired from beside the enemy straight at it.
        static void PlayerShot(AISkyActor at)
        {
            Transform prefab = ItemManagerView.Instance.Model.weaponPrefabs[0].GetComponent<IWeaponView>().ShotPrefab;
            Vector3 from = at.transform.position + Vector3.left * 8f;
            GameObject shot = GameView.Instance.GetObjectFromPool(prefab.gameObject, from, Quaternion.LookRotation(Vector3.right));
            shot.GetComponent<StandardShotView>().SetOwner(Player);
            EngineHost.RunSeconds(0.1f);
        }

        [Fact]
        public void J1_J3_APirateFindsThePlayerClosesInAndShootsIt() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            Assert.Same(Object.FindObjectOfType<PlaceHolderSpawner>().spawnedObject, pirate.gameObject);
            Assert.True(pirate.GetComponent<AIAgent>().IsReallyActive);
            // The plane has flown up to the pirate by now: the pirate is put back 90 ahead of it, within its sensor, facing it.
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = Player.transform.position + Player.transform.forward * 90f;
            pirate.transform.rotation = pirate.GetComponent<ActionAI.Core.AIControllers.AIPlaneController>().Rotation = Quaternion.LookRotation(-Player.transform.forward);
            float far = Vector3.Distance(pirate.transform.position, Player.transform.position);
            float health = Player.CurrentHealth;
            EngineHost.RunSeconds(2.5f);
            Assert.Same(Player.transform, Target(pirate));
            Assert.True(Vector3.Distance(pirate.transform.position, Player.transform.position) < far - 10f);
            Assert.True(Player.CurrentHealth < health);
        });

        [Fact]
        public void J6_J7_J8_ShotByThePlayerItTurnsHostileCallsAHelperAndDivesWhenLow() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            Assert.False(pirate.IsHostile);
            PlayerShot(pirate);
            Assert.True(pirate.CurrentHealth < pirate.Model.healthSystem.MaxHealth);
            Assert.True(pirate.IsHostile);
            PlayerShot(pirate);
            EngineHost.RunSeconds(1.5f);
            AISkyActor helper = Assert.Single(Enemies, e => e != pirate);
            Assert.Same(Player.transform, helper.GetComponent<Blackboard>().GetValue<Transform>("FirstPriority"));
            // A helper that flies in from above is held still but for its flight until it arrives.
            for (int i = 0; i < 50 && Target(helper) == null; i++) EngineHost.RunSeconds(0.1f);
            Assert.Same(Player.transform, Target(helper));

            pirate.GotAttackedBy(Player, pirate.CurrentHealth - 5f);
            EngineHost.RunSeconds(1.5f);
            Assert.False(pirate.Dived);
            EngineHost.RunSeconds(1f);
            Assert.True(pirate.Dived);
            Assert.False(pirate.GetComponent<AIAgent>().IsReallyActive);
            EngineHost.RunSeconds(3f);
            Assert.True(pirate.transform.position.y < 280f);
            EngineHost.RunSeconds(20f);
            Assert.True(pirate == null);
        });

        [Fact]
        public void J6_KilledByThePlayerItExplodesDropsItsLootAndIsGoneWithoutDiving() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            bool died = false, dived = false;
            pirate.OnActorsDeath += (s, e) => died = true;
            pirate.OnActorDive += (s, e) => dived = true;
            Vector3 at = pirate.transform.position;
            pirate.GotAttackedBy(Player, 150f);
            PickupView[] loot = Object.FindObjectsOfType<PickupView>();
            Assert.Equal(3, loot.Length);
            Assert.All(loot, p => Assert.Equal(Loot.LootType.MONEY, p.Model.LootType));
            Assert.All(loot, p => Assert.InRange(Vector3.Distance(p.transform.position, at), 1.9f, 2.1f));
            EngineHost.RunSeconds(3f);
            Assert.True(died);
            Assert.False(dived);
            Assert.True(pirate == null);
        });

        // J5: far from the camera the range activator puts the pirate to rest, near again it flies on.
        [Fact]
        public void J5_FarFromThePlayerItIsCulledAndNearAgainItWakes() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            var agent = pirate.GetComponent<AIAgent>();
            Assert.True(agent.IsReallyActive);
            Vector3 far = Player.transform.position + new Vector3(200f, 0f, 0f);
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = far;
            EngineHost.RunSeconds(1f);
            Assert.False(agent.IsReallyActive);
            Vector3 near = Player.transform.position + new Vector3(150f, 0f, 0f);
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = near;
            EngineHost.RunSeconds(1f);
            Assert.True(agent.IsReallyActive);
            Assert.True(Vector3.Distance(near, pirate.transform.position) > 5f);
        });

        // Rules: the sensor sees only within its radius, but an attacker stays visible beyond it;
        // help comes once, and only after the second hit; outside LEVEL the agent rests.
        [Fact]
        public void Rules_SensorRadiusAttackerMemoryHelpOnceAndRestOutsideTheLevel() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            // Health enough to outlast both pirates' fire, so the run stays in the level.
            Player.Model.healthSystem.MaxHealth = Player.Model.healthSystem.Health = 1000f;
            Player.transform.position = pirate.transform.position + new Vector3(150f, 0f, 0f);
            EngineHost.RunSeconds(0.5f);
            Assert.Null(Target(pirate));

            PlayerShot(pirate);
            Player.transform.position = pirate.transform.position + new Vector3(150f, 0f, 0f);
            EngineHost.RunSeconds(2f);
            Assert.Same(Player.transform, Target(pirate));
            Assert.Single(Enemies);

            for (int i = 0; i < 3; i++)
                PlayerShot(pirate);
            EngineHost.RunSeconds(4f);
            Assert.Equal(2, Enemies.Length);

            GameView.Instance.SetGameState(GameModel.State.PAUSE);
            EngineHost.Frame();
            Vector3 at = pirate.transform.position;
            EngineHost.RunSeconds(1f);
            Assert.False(pirate.GetComponent<AIAgent>().IsReallyActive && pirate.GetComponent<ActionAI.Core.AIControllers.AIPlaneController>().CanMove);
            Assert.Equal(at, pirate.transform.position);
            GameView.Instance.SetGameState(GameModel.State.LEVEL);
            EngineHost.RunSeconds(0.5f);
            Assert.NotEqual(at, pirate.transform.position);
        });

        // J4: alone at the level's edge, heading out, the pirate's bounds detection turns it back.
        [Fact]
        public void J4_NearTheLevelsEdgeItTurnsBackInside() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            float edge = GameView.Instance.LevelView.LevelBounds;
            // The plane (and the camera over it) 150 behind, beyond the sensor's reach, within the range activator's.
            Player.transform.position = new Vector3(edge - 155f, 300f, 0f);
            pirate.transform.position = new Vector3(edge - 5f, 300f, 0f);
            pirate.transform.rotation = Quaternion.LookRotation(Vector3.right);
            pirate.GetComponent<ActionAI.Core.AIControllers.AIPlaneController>().Rotation = pirate.transform.rotation;
            EngineHost.RunSeconds(3f);
            Assert.Null(Target(pirate));
            Assert.True(pirate.transform.forward.x < -0.5f);
            Assert.True(pirate.transform.position.x < edge);
        });
    }
}
