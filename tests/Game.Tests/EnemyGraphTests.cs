using System.Linq;
using Actors.ActionAI;
using Evdarel;
using NodeCanvas.Framework;
using NodeCanvas.StateMachines;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    // The action-AI enemies of the south-east of layer 1, each acting by its own graphs, reached by flying there.
    public class EnemyGraphTests
    {
        static PlayerView Player => GameView.Instance.LevelView.Player0;
        static AISkyActor[] Named(string name) => Object.FindObjectsOfType<AISkyActor>().Where(a => a.name == name + "(Clone)").ToArray();
        static T Value<T>(AISkyActor a, string name) => a.GetComponent<Blackboard>().GetValue<T>(name);
        static string State(AISkyActor a) => a.GetComponent<FSMOwner>().behaviour.currentState?.name;

        // From the launch, steered by the stick at the wave trigger in the south-east's north-west corner (the way bends with
        // what the plane meets), until the wave's enemies are there (about 5 s); none are there before.
        static void ToSouthEast()
        {
            StartTests.Run(StartTests.ToLevel, 10.5f);
            Assert.All(new[] { "EN_Interceptor", "EN_Gunboat", "EN_Wingman", "EN_Smuggler" }, n => Assert.Empty(Named(n)));
            Vector3 trigger = Object.FindObjectOfType<Actors.ActionAI.Test.WaveController>().transform.position;
            for (int i = 0; i < 120 && Named("EN_Smuggler").Length == 0; i++)
            {
                FlyAndAim(trigger);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.Single(Named("EN_Smuggler"));
        }

        // The interceptor goes for the player where it will be, the gunboat and the wingman take it on, and shot
        // at, the gunboat calls in a wingman that goes for the one it was called against.
        [Fact]
        public void TheWaveComesAsThePlayerFliesInItsFightersTakeThePlayerOnAndTheShotGunboatCallsAWingman() => Isolated.Run(() =>
        {
            ToSouthEast();
            float health = Player.CurrentHealth;
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            EngineHost.RunSeconds(1f);
            AISkyActor interceptor = Assert.Single(Named("EN_Interceptor")), gunboat = Assert.Single(Named("EN_Gunboat")), wingman = Assert.Single(Named("EN_Wingman"));
            Assert.All(new[] { interceptor, gunboat, wingman }, a => Assert.Same(Player.transform, Value<Transform>(a, "Target")));
            Vector3 ahead = Value<Vector3>(interceptor, "Predicted") - Player.transform.position;
            Assert.True(Vector3.Dot(ahead, Player.GetComponent<Rigidbody>().velocity) > 0f);

            for (int i = 0; i < 20; i++)
            {
                FlyAndAim(gunboat.transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(gunboat.IsHostile);
            AISkyActor helper = Named("EN_Wingman").FirstOrDefault(w => w != wingman);
            Assert.NotNull(helper);
            Assert.Same(Player.transform, Value<Transform>(helper, "FirstPriority"));
            for (int i = 0; i < 40 && Value<Transform>(helper, "Target") == null; i++) EngineHost.RunSeconds(0.1f);
            Assert.Same(Player.transform, Value<Transform>(helper, "Target"));
            Assert.True(Player.CurrentHealth < health);
        });

        // Seen, the smuggler dashes off and heads for the portal; followed for three seconds it gives the portal up and
        // flies off through the level; shot, it dives.
        [Fact]
        public void TheSmugglerRunsForThePortalOnceSeenFliesOffWhenFollowedAndDivesWhenShot() => Isolated.Run(() =>
        {
            ToSouthEast();
            AISkyActor smuggler = Assert.Single(Named("EN_Smuggler"));
            for (int i = 0; i < 10 && State(smuggler) != "Dash"; i++) EngineHost.RunSeconds(0.1f);
            Assert.Equal("Dash", State(smuggler));
            Vector3 portal = GameView.Instance.LevelView.CurrentActivePortalTransform.position;
            for (int i = 0; i < 30 && State(smuggler) != "Portal"; i++) EngineHost.RunSeconds(0.1f);
            Assert.Equal("Portal", State(smuggler));
            float far = Vector3.Distance(smuggler.transform.position, portal);
            for (int i = 0; i < 60 && State(smuggler) == "Portal"; i++)
            {
                FlyAndAim(smuggler.transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(Vector3.Distance(smuggler.transform.position, portal) < far - 5f);
            Assert.Equal("Through", State(smuggler));

            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 50 && !smuggler.Dived; i++)
            {
                FlyAndAim(smuggler.transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.Equal("Dive", State(smuggler));
            Assert.True(smuggler.Dived);
        });
    }
}
