using System.Linq;
using Evdarel;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class WeaponTests
    {
        // The starting alternate weapon, the shotgun, fires its spread of pellets once switched to.
        [Fact]
        public void TheShotgunFiresASpreadOfPelletsFromTheAlternateSlot() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel + "11 press SwitchWeapon\n11.5 press ShootWeapon 0.1", 11.6f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            float[] yaws = Object.FindObjectsOfType<StandardShotView>().Where(s => s.Owner == player).Select(s => Mathf.Round(s.transform.eulerAngles.y)).ToArray();
            Assert.Equal(5, yaws.Distinct().Count());
        });
    }
}
