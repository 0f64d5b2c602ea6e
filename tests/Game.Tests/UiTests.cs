using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class UiTests
    {
        [Fact]
        public void ButtonClickVisualizerShrinksWhilePressedAndTheButtonRaisesOnClick() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                new GameObject("EventSystem").AddComponent<EventSystem>();
                var go = new GameObject("Start", typeof(RectTransform));
                go.AddComponent<Button>();
                go.AddComponent<ButtonClickVisualizer>();
            });
            EngineHost.Boot();
            EngineHost.Frame();
            GameObject button = GameObject.Find("Start");
            int clicks = 0;
            button.GetComponent<Button>().onClick.AddListener(() => clicks++);
            var data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(button, data, ExecuteEvents.pointerDownHandler);
            Assert.Equal(0.9f, button.transform.localScale.x, 3);
            ExecuteEvents.Execute(button, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(button, data, ExecuteEvents.pointerClickHandler);
            Assert.Equal(1f, button.transform.localScale.x, 3);
            Assert.Equal(1, clicks);
        });
    }
}
