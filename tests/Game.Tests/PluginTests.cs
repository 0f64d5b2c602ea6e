using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI.Extensions;
using UnityEngine.UI.Extensions.Examples;
using Xunit;

namespace Game.Tests
{
    public class PluginTests
    {
        [Fact]
        public void CooldownEffectCutsTheMaskAsTheCooldownRunsOut() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                var button = new GameObject("Cooldown").AddComponent<CooldownButton>();
                button.CooldownTimeout = 2f;
                new GameObject("Effect").AddComponent<CooldownEffect_SAUIM>().cooldown = button;
            });
            EngineHost.Boot();
            EngineHost.Frame();
            var effect = Object.FindObjectOfType<CooldownEffect_SAUIM>();
            ExecuteEvents.Execute(effect.cooldown.gameObject, new PointerEventData(null), ExecuteEvents.pointerDownHandler);
            EngineHost.RunSeconds(1f);
            Assert.InRange(effect.GetComponent<SoftMaskScript>().CutOff, 0.45f, 0.55f);
            EngineHost.RunSeconds(2f);
            Assert.Equal(1f, effect.GetComponent<SoftMaskScript>().CutOff);
        });
    }
}
