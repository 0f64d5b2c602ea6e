using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PhysicsTests
    {
        [Fact]
        public void RepulsiveWallPushesABodyThatHitsItBack() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                var wall = new GameObject("Wall");
                wall.AddComponent<BoxCollider>().size = new Vector3(1f, 10f, 10f);
                var repulsive = wall.AddComponent<AddRepulsiveForceOnCollision>();
                typeof(AddRepulsiveForceOnCollision).GetField("AllowedLayers", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .SetValue(repulsive, (LayerMask)1);
                var ball = new GameObject("Ball");
                ball.transform.position = new Vector3(-3f, 0f, 0f);
                ball.AddComponent<SphereCollider>().radius = 0.5f;
                var body = ball.AddComponent<Rigidbody>();
                body.useGravity = false;
                body.velocity = new Vector3(5f, 0f, 0f);
            });
            EngineHost.Boot();
            Rigidbody rb = GameObject.Find("Ball").GetComponent<Rigidbody>();
            EngineHost.RunSeconds(0.2f);
            Assert.True(rb.velocity.x > 0f);
            EngineHost.RunSeconds(0.4f);
            Assert.True(rb.velocity.x < -50f);
        });
    }
}
