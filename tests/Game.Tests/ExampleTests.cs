using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;
using Xunit;

namespace Game.Tests
{
    // src holds no cell class for the example; its scene's cell prefab would show the item's text.
    public class ExampleCell : FancyScrollViewCell<Example01CellDto>
    {
        public float Position = -1f;
        public override void UpdateContent(Example01CellDto itemData) => GetComponent<Text>().text = itemData.Message;
        public override void UpdatePosition(float position) => Position = position;
    }

    public class ExampleTests
    {
        static void Set(object o, System.Type t, string field, object value) =>
            t.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(o, value);

        [Fact]
        public void ScrollViewFillsItsCellsWithTheItemsTextAndMovesThemWithTheScrollPosition() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Example", () =>
            {
                var view = new GameObject("ScrollView").AddComponent<Example01ScrollView>();
                var shops = new GameObject("shops").transform;
                shops.SetParent(view.transform, false);
                for (int i = 0; i < 5; i++)
                    new GameObject("Cell", typeof(Text), typeof(ExampleCell)).transform.SetParent(shops, false);
                Set(view, typeof(Example01ScrollView), "shops", shops);
                Set(view, typeof(Example01ScrollView), "scrollPositionController", view.gameObject.AddComponent<ScrollPositionController>());
                Set(view, typeof(FancyScrollView<Example01CellDto>), "cellInterval", 0.25f);
                Set(view, typeof(FancyScrollView<Example01CellDto>), "cellOffset", 0.5f);
                Set(new GameObject("Scene").AddComponent<Example01Scene>(), typeof(Example01Scene), "scrollView", view);
            });
            EngineHost.Boot();
            EngineHost.Frame();
            var view = Object.FindObjectOfType<Example01ScrollView>();
            var cells = view.GetComponentsInChildren<ExampleCell>(true).Where(c => c.transform.parent == view.transform).ToList();
            Assert.Equal(5, cells.Count);
            Assert.Equal(new[] { "Cell 0", "Cell 1", "Cell 2" }, cells.Where(c => c.gameObject.activeSelf).Select(c => c.GetComponent<Text>().text).OrderBy(t => t));
            view.GetComponent<ScrollPositionController>().JumpTo(10);
            var shown = cells.Where(c => c.gameObject.activeSelf).OrderBy(c => c.Position).ToList();
            Assert.Equal(new[] { "Cell 8", "Cell 9", "Cell 10", "Cell 11", "Cell 12" }, shown.Select(c => c.GetComponent<Text>().text));
            Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f, 1f }, shown.Select(c => c.Position));
        });

        [Fact]
        public void VRCursorFollowsTheScaledMouseAndGivesTheModuleItsPosition() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Example", () =>
            {
                var cursor = new GameObject("Cursor").AddComponent<VRCursor>();
                cursor.xSens = cursor.ySens = 0.01f;
                cursor.transform.position = new Vector3(0f, 0f, 5f);
            });
            EngineHost.Boot();
            EngineHost.SetMousePosition(new Vector3(200f, 300f, 0f));
            EngineHost.Frame();
            var position = Object.FindObjectOfType<VRCursor>().transform.position;
            Assert.True(Vector3.Distance(new Vector3(2f, 2f, 5f), position) < 1e-4f);
            Assert.Equal(position, VRInputModule.cursorPosition);
        });
    }
}
