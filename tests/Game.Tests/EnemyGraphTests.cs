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
        // Straight from the launch to the wave trigger at the south-east's north-west corner (there at about 16.8 s).
        const string ToSouthEast = StartTests.ToLevel + "10.5 press MoveHorizontal 5 0.915\n10.5 press MoveVertical 5 -0.403\n";

        static PlayerView Player => GameView.Instance.LevelView.Player0;
        static AISkyActor[] Named(string name) => Object.FindObjectsOfType<AISkyActor>().Where(a => a.name == name + "(Clone)").ToArray();
        static T Value<T>(AISkyActor a, string name) => a.GetComponent<Blackboard>().GetValue<T>(name);
        static string State(AISkyActor a) => a.GetComponent<FSMOwner>().behaviour.currentState?.name;

        // The interceptor goes for the player where it will be, the gunboat and the wingman take it on, and shot
        // at, the gunboat calls in a wingman that goes for the one it was called against.
        [Fact]
        public void TheWaveComesAsThePlayerFliesInItsFightersTakeThePlayerOnAndTheShotGunboatCallsAWingman() => Isolated.Run(() =>
        {
            StartTests.Run(ToSouthEast + "16 press ShootWeapon 6\n", 15f);
            Assert.All(new[] { "EN_Interceptor", "EN_Gunboat", "EN_Wingman", "EN_Smuggler" }, n => Assert.Empty(Named(n)));
            float health = Player.CurrentHealth;
            EngineHost.RunSeconds(2.5f);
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
            StartTests.Run(ToSouthEast, 17.5f);
            AISkyActor smuggler = Assert.Single(Named("EN_Smuggler"));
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
