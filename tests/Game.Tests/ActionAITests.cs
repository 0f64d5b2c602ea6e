using System.Linq;
using ActionAI.Core.AIAgents;
using Actors.ActionAI;
using Evdarel;
using Evdarel.Items;
using NodeCanvas.Framework;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class ActionAITests
    {
        const string ToLevel = StartTests.ToLevel;

        static PlayerView Player => GameView.Instance.LevelView.Player0;
        // The level's fighting actors (its traders are actors too), but the drones that the run's spawner sends.
        static AISkyActor[] Enemies => Object.FindObjectsOfType<AISkyActor>().Where(a => a.GetComponent<TradeInterface>() == null && a.name != "Drone(Clone)").ToArray();
        static Transform Target(AISkyActor a) => a.GetComponent<Blackboard>().GetValue<Transform>("Target");

        // Flies into the level, where the first level's spawner has put the pirate.
        static AISkyActor InLevel()
        {
            StartTests.Run(ToLevel, 11f);
            return Assert.Single(Enemies);
        }

        // The plane's gun fired by its button, the plane put 12 behind the enemy along the gun each frame, until the condition holds.
        static void ShootAt(AISkyActor at, System.Func<bool> until)
        {
            Transform gun = Player.Weapon.Transform;
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 1500 && at != null && !until(); i++)
            {
                Place(Player.transform.position + at.transform.position - gun.forward * 12f - gun.position);
                EngineHost.Frame();
            }
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
        }

        // Shoots until one of the plane's shots hits the enemy.
        static void PlayerShot(AISkyActor at)
        {
            float health = at.CurrentHealth;
            ShootAt(at, () => at.CurrentHealth < health);
            Assert.True(at.CurrentHealth < health);
        }

        [Fact]
        public void APirateFindsThePlayerClosesInAndShootsIt() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            Assert.Same(Object.FindObjectOfType<PlaceHolderSpawner>().spawnedObject, pirate.gameObject);
            Assert.True(pirate.GetComponent<AIAgent>().IsReallyActive);
            // The plane flies on: the pirate is put 90 behind it, within its sensor, facing it (its gun leads no plane that outruns its shots, it aims straight).
            Vector3 heading = Vector3.Scale(Player.GetComponent<Rigidbody>().velocity, new Vector3(1f, 0f, 1f)).normalized;
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = Player.transform.position - heading * 90f;
            pirate.transform.rotation = pirate.GetComponent<ActionAI.Core.AIControllers.AIPlaneController>().Rotation = Quaternion.LookRotation(heading);
            float far = Vector3.Distance(pirate.transform.position, Player.transform.position);
            float health = Player.CurrentHealth;
            HoldAt(Player.transform.position, 2.5f);
            Assert.Same(Player.transform, Target(pirate));
            Assert.True(Vector3.Distance(pirate.transform.position, Player.transform.position) < far - 10f);
            Assert.True(Player.CurrentHealth < health);
        });

        [Fact]
        public void ShotByThePlayerItTurnsHostileCallsAHelperAndDivesWhenLow() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            Assert.False(pirate.IsHostile);
            PlayerShot(pirate);
            Assert.True(pirate.CurrentHealth < pirate.Model.healthSystem.MaxHealth);
            Assert.True(pirate.IsHostile);
            PlayerShot(pirate);
            Vector3 at = Player.transform.position;
            HoldAt(at, 1.5f);
            AISkyActor helper = Assert.Single(Enemies, e => e != pirate);
            Assert.Same(Player.transform, helper.GetComponent<Blackboard>().GetValue<Transform>("FirstPriority"));
            // A helper that flies in from above is held still but for its flight until it arrives.
            for (int i = 0; i < 50 && Target(helper) == null; i++) HoldAt(at, 0.1f);
            Assert.Same(Player.transform, Target(helper));

            // Shot below a quarter of its health, it dives two seconds later.
            ShootAt(pirate, () => pirate.CurrentHealth < pirate.Model.healthSystem.MaxHealth * 0.25f);
            Assert.True(pirate.CurrentHealth > 0f);
            at = Player.transform.position;
            HoldAt(at, 1.5f);
            Assert.False(pirate.Dived);
            HoldAt(at, 1f);
            Assert.True(pirate.Dived);
            Assert.False(pirate.GetComponent<AIAgent>().IsReallyActive);
            HoldAt(at, 3f);
            Assert.True(pirate.transform.position.y < 280f);
            HoldAt(at, 20f);
            Assert.True(pirate == null);
        });

        [Fact]
        public void KilledByThePlayerItExplodesDropsItsLootAndIsGoneWithoutDiving() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            bool died = false, dived = false;
            Vector3 at = Vector3.zero;
            pirate.OnActorsDeath += (s, e) => { died = true; at = pirate.transform.position; };
            pirate.OnActorDive += (s, e) => dived = true;
            // Its guns kept on it, the plane kills it within the two seconds it waits to dive below a quarter of its health.
            ShootAt(pirate, () => died);
            Assert.True(died);
            PickupView[] loot = Object.FindObjectsOfType<PickupView>();
            Assert.Equal(3, loot.Length);
            Assert.All(loot, p => Assert.Equal(Loot.LootType.MONEY, p.Model.LootType));
            Assert.All(loot, p => Assert.InRange(Vector3.Distance(p.transform.position, at), 1.9f, 2.1f));
            EngineHost.RunSeconds(3f);
            Assert.True(died);
            Assert.False(dived);
            Assert.True(pirate == null);
        });

        // Far from the camera the range activator puts the pirate to rest, near again it flies on.
        [Fact]
        public void FarFromThePlayerItIsCulledAndNearAgainItWakes() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            var agent = pirate.GetComponent<AIAgent>();
            Assert.True(agent.IsReallyActive);
            Vector3 far = Player.transform.position + new Vector3(200f, 0f, 0f);
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = far;
            Vector3 at = Player.transform.position;
            HoldAt(at, 1f);
            Assert.False(agent.IsReallyActive);
            Vector3 near = Player.transform.position + new Vector3(150f, 0f, 0f);
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = near;
            HoldAt(at, 1f);
            Assert.True(agent.IsReallyActive);
            Assert.True(Vector3.Distance(near, pirate.transform.position) > 5f);
        });

        // Rules: the sensor sees only within its radius, but an attacker stays visible beyond it;
        // help comes once, and only after the second hit; outside LEVEL the agent rests.
        [Fact]
        public void Rules_SensorRadiusAttackerMemoryHelpOnceAndRestOutsideTheLevel() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            HoldAt(pirate.transform.position + new Vector3(150f, 0f, 0f), 0.5f);
            Assert.Null(Target(pirate));

            PlayerShot(pirate);
            HoldAt(pirate.transform.position + new Vector3(150f, 0f, 0f), 2f);
            Assert.Same(Player.transform, Target(pirate));
            Assert.Single(Enemies);

            for (int i = 0; i < 3; i++)
                PlayerShot(pirate);
            HoldAt(Player.transform.position, 4f);
            Assert.Equal(2, Enemies.Length);

            // The player pauses the run by its key, and resumes it.
            GunsTests.Press("Pause");
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            Vector3 at = pirate.transform.position;
            EngineHost.RunSeconds(1f);
            Assert.False(pirate.GetComponent<AIAgent>().IsReallyActive && pirate.GetComponent<ActionAI.Core.AIControllers.AIPlaneController>().CanMove);
            Assert.Equal(at, pirate.transform.position);
            GunsTests.Press("Pause");
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            EngineHost.RunSeconds(0.5f);
            Assert.NotEqual(at, pirate.transform.position);
        });

        // The level's pirate, shot twice, and the helper that it calls in, flying in from above.
        static AISkyActor HelperFlyingIn()
        {
            AISkyActor pirate = InLevel();
            PlayerShot(pirate);
            PlayerShot(pirate);
            for (int i = 0; i < 90 && Enemies.Length < 2; i++) EngineHost.Frame();
            AISkyActor helper = Assert.Single(Enemies, e => e != pirate);
            Assert.True(helper.GetComponent<AboveSpawnAnimation>().enabled);
            return helper;
        }

        // Rules: a quit from the pause menu takes the level's enemies away, with a helper still flying in from above (not yet
        // registered with the level, which the quit's clean-up goes by): none is left to wake in the menu.
        [Fact]
        public void Rules_AQuitTakesAwayAHelperStillFlyingIn() => Isolated.Run(() =>
        {
            AISkyActor helper = HelperFlyingIn();
            GunsTests.Press("Pause");
            Click("ButtonStartMainMenu");
            Click("button2");
            EngineHost.RunSeconds(3f);
            Assert.Equal(GameModel.State.MAIN_MENU, GameView.Instance.CurrentState);
            Assert.True(helper == null);
        });

        // Rules: a helper flying in from above faces along its path, from the first frames of its fly-in.
        [Fact]
        public void Rules_AHelperFlyingInFacesAlongItsPath() => Isolated.Run(() =>
        {
            AISkyActor helper = HelperFlyingIn();
            Vector3 from = helper.transform.position;
            EngineHost.RunSeconds(0.2f);
            Assert.True(Vector3.Dot(helper.transform.forward, helper.transform.position - from) > 0f);
        });

        // Alone at the level's edge, heading out, the pirate's bounds detection turns it back.
        [Fact]
        public void NearTheLevelsEdgeItTurnsBackInside() => Isolated.Run(() =>
        {
            AISkyActor pirate = InLevel();
            float edge = GameView.Instance.LevelView.LevelBounds;
            // The plane (and the camera over it) 150 behind, beyond the sensor's reach, within the range activator's.
            Place(new Vector3(edge - 155f, 300f, 0f));
            pirate.transform.position = new Vector3(edge - 5f, 300f, 0f);
            pirate.transform.rotation = Quaternion.LookRotation(Vector3.right);
            pirate.GetComponent<ActionAI.Core.AIControllers.AIPlaneController>().Rotation = pirate.transform.rotation;
            HoldAt(new Vector3(edge - 155f, 300f, 0f), 3f);
            Assert.Null(Target(pirate));
            Assert.True(pirate.transform.forward.x < -0.5f);
            Assert.True(pirate.transform.position.x < edge);
        });
    }
}
