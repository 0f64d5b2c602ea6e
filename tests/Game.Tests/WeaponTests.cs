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

        [Fact]
        public void MachineGunFiresSalvesOfPooledShotsAfterItsCooldown() => Isolated.Run(() =>
        {
            EngineHost.RegisterScene("Test", () =>
            {
                GameScene.Build();
                var bullet = new GameObject("Bullet");
                bullet.AddComponent<Rigidbody>();
                bullet.AddComponent<SphereCollider>().isTrigger = true;
                bullet.AddComponent<StandardShotView>().Model = new StandardShotModel { speed = 1f, lifeTime = 0.5f };
                EngineHost.MakeAsset(bullet);
                var pool = new GameObject("Pool").AddComponent<ShotPoolView>();
                pool.Model = new ObjectPoolModel { InitalPoolSize = 4, PoolPrefab = bullet };
                pool.transform.SetParent(new GameObject("Shots").AddComponent<ShotGameStateBroadcaster>().transform);
                var gun = new GameObject("Gun").AddComponent<MachineGunView>();
                gun.Model = new MachineGunModel { shotCooldown = 1f, shotsPerSalve = 2, interval = 0.1f, angleOffset = 0f };
                gun.shotPrefab = bullet.transform;
            });
            EngineHost.Boot();
            EngineHost.Frame();
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            var gun = Object.FindObjectOfType<MachineGunView>();
            var shots = Object.FindObjectOfType<ShotPoolView>().ObjectPool;
            int Flying() => shots.Count(s => s.Active);

            gun.ShootTrigger(true);
            Assert.Equal(1, Flying());
            EngineHost.RunSeconds(0.15f);
            gun.ShootTrigger(true);
            Assert.Equal(2, Flying());
            Assert.InRange(shots.Where(s => s.Active).Max(s => s.transform.position.z), 1f, 20f);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(0, Flying());
            gun.ShootTrigger(true);
            Assert.Equal(0, Flying());
            EngineHost.RunSeconds(0.3f);
            gun.ShootTrigger(true);
            Assert.Equal(1, Flying());
            Assert.Equal(4, shots.Count);
        });
    }
}
