using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class EngineLoopTests
    {
        [Fact]
        public void RotateMeSpinsItsTransformOverFrames() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () => new GameObject("Spinner").AddComponent<RotateMe>().speed = 90f);
            EngineHost.Boot();
            EngineHost.RunSeconds(0.5f);
            Transform t = GameObject.Find("Spinner").transform;
            Assert.Equal(45f, t.eulerAngles.y, 1);
        });

        [Fact]
        public void DestroyedObjectsCompareEqualToNullAtTheEndOfTheFrame() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () => new GameObject("Mover").AddComponent<TranslateMe>().speed = 6f);
            EngineHost.Boot();
            EngineHost.RunFrames(10);
            GameObject mover = GameObject.Find("Mover");
            Assert.Equal(1f, mover.transform.position.z, 3);
            GameObject copy = Object.Instantiate(mover);
            Assert.Equal(6f, copy.GetComponent<TranslateMe>().speed);
            Object.Destroy(mover);
            Assert.True(mover != null);
            EngineHost.Frame();
            Assert.True(mover == null);
            Assert.NotNull(GameObject.Find("Mover(Clone)"));
        });
    }
}
