/*
 * Runs the game to the main menu and opens options through a scripted start string, then sends
 * pointer down and up straight to a visualized button, checking its x scale after each.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class UiTests
    {
        // The options' buttons shrink while the pointer holds them and come back on release.
        [Fact]
        public void AnOptionsButtonShrinksWhilePressed() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonShowOptions", 6f);
            // First throws if no visualizer is active, which fails the test.
            GameObject button = Object.FindObjectsOfType<ButtonClickVisualizer>().First(b => b.gameObject.activeInHierarchy).gameObject;
            var data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(button, data, ExecuteEvents.pointerDownHandler);
            // The 3 compares to three decimal places.
            Assert.Equal(0.9f, button.transform.localScale.x, 3);
            ExecuteEvents.Execute(button, data, ExecuteEvents.pointerUpHandler);
            Assert.Equal(1f, button.transform.localScale.x, 3);
        });
    }
}
