using System.Linq;
using Evdarel;
using Evdarel.Particles;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    // The catalogue's guns, each fitted in the hangar (as primary and alternate weapon) and fired at a pirate held before it.
    public class GunsTests
    {
        static void Click(string name)
        {
            GameObject target = Object.FindObjectsOfType<Selectable>().Single(s => s.name == name && s.gameObject.activeInHierarchy).gameObject;
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineHost.RunFrames(1);
        }

        // Fires the selected gun for a second with the pirate held 12 units before it: the damage dealt, and the most shots of the gun's own kind in flight.
        static (float damage, int shots) Fire(PlayerView player)
        {
            ISkyActorView pirate = Object.FindObjectsOfType<MonoBehaviour>().OfType<ISkyActorView>().First(a => a.ActorType == ActorType.Pirate);
            IWeaponView gun = player.Model.UsingAlternateWeapon ? player.WeaponAlternate : player.Weapon;
            float health = pirate.CurrentHealth;
            int shots = 0;
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 150; i++)
            {
                pirate.myRigidbody.position = pirate.myTransform.position = gun.Transform.position + gun.Transform.forward * 12f;
                if (i == 60) RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
                EngineHost.Frame();
                shots = System.Math.Max(shots, Object.FindObjectsOfType<MonoBehaviour>().OfType<IShotView>().Count(s => s.Owner == player && ((MonoBehaviour)s).name.StartsWith(gun.ShotPrefab.name)));
            }
            return (health - pirate.CurrentHealth, shots);
        }

        // Fits both guns in the hangar by its shift buttons, launches, and fires the primary, then the alternate.
        static ((float damage, int shots) primary, (float damage, int shots) alternate) FitAndFire(string primary, string alternate)
        {
            StartTests.Run(StartTests.ToWorkshop + "6 click ButtonStartHangar", 6.5f);
            var hangar = Object.FindObjectOfType<HangarScreen>();
            for (int i = 0; i < 40 && hangar.CurrentWeaponID != primary; i++) Click("ShiftPrimaryWeaponLeft");
            for (int i = 0; i < 40 && hangar.CurrentAlternateWeaponID != alternate; i++) Click("ShiftAlternateWeaponLeft");
            Click("ButtonStartLevel");
            EngineHost.RunSeconds(4.5f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            PlayerView player = GameView.Instance.LevelView.Player0;
            Assert.Equal(primary, player.Weapon.WeaponID);
            Assert.Equal(alternate, player.WeaponAlternate.WeaponID);
            player.GetComponent<Rigidbody>().isKinematic = true;
            player.Model.healthSystem.MaxHealth = player.Model.healthSystem.Health = 1000f;
            // The pirates hardy enough to take both guns' fire.
            foreach (var pirate in Object.FindObjectsOfType<Actors.ActionAI.AISkyActor>())
                pirate.Model.healthSystem.MaxHealth = pirate.Model.healthSystem.Health = 1000f;
            var first = Fire(player);
            RewiredDeviceStandIn.SetAction(0, "SwitchWeapon", 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, "SwitchWeapon", 0f);
            return (first, Fire(player));
        }

        [Fact]
        public void TheChargeGunsBeamAndTheCloseRangeGunHurtWhatTheyAimAt() => Isolated.Run(() =>
        {
            var (charge, close) = FitAndFire("WE_Charge", "WE_CloseRange");
            Assert.True(charge.damage > 0f);
            Assert.True(close.damage > 0f);
        });

        [Fact]
        public void TheFlamethrowerAndTheRamHurtWhatTheyAimAt() => Isolated.Run(() =>
        {
            var (flame, ram) = FitAndFire("WE_Flamethrower", "WE_Ram");
            Assert.True(flame.damage > 0f);
            Assert.True(ram.damage > 0f);
        });

        [Fact]
        public void TheCrossbowsWingBreakerAndTheLockGunsShotsHit() => Isolated.Run(() =>
        {
            var (crossbow, locking) = FitAndFire("WE_WingBreaker", "WE_Lock");
            Assert.True(crossbow.shots > 0 && crossbow.damage > 0f);
            Assert.True(locking.shots > 0 && locking.damage > 0f);
        });

        [Fact]
        public void TheSpinDroneCirclesItsDronesAndTheThrowersShotHits() => Isolated.Run(() =>
        {
            var (drones, thrower) = FitAndFire("WE_SpinDrone", "WE_Thrower");
            // The drones circle the plane until it lets go of the trigger.
            Assert.True(drones.shots > 0);
            Assert.True(thrower.shots > 0 && thrower.damage > 0f);
        });

        [Fact]
        public void TheSeekingShotHitsAndTheSwayingShotFlies() => Isolated.Run(() =>
        {
            var (seeker, sway) = FitAndFire("WE_Seeker", "WE_Sway");
            Assert.True(seeker.shots > 0 && seeker.damage > 0f);
            Assert.True(sway.shots > 0);
        });

        [Fact]
        public void TheThrowingKnifeAndTheAcceleratingShotHit() => Isolated.Run(() =>
        {
            var (knife, accelerator) = FitAndFire("WE_Knife", "WE_Accelerator");
            Assert.True(knife.shots > 0 && knife.damage > 0f);
            Assert.True(accelerator.shots > 0 && accelerator.damage > 0f);
        });

        [Fact]
        public void TheAttractorAndTheBurstingShotFly() => Isolated.Run(() =>
        {
            var (attractor, burst) = FitAndFire("WE_Attractor", "WE_Burst");
            Assert.True(attractor.shots > 0);
            Assert.True(burst.shots > 0);
        });

        [Fact]
        public void ThePiercingAndTheGrowingShotHit() => Isolated.Run(() =>
        {
            var (piercer, blob) = FitAndFire("WE_Piercer", "WE_Blob");
            Assert.True(piercer.shots > 0 && piercer.damage > 0f);
            Assert.True(blob.shots > 0 && blob.damage > 0f);
        });

        // The level's props: the wreck pushes off a plane that bumps into it, and the bonus tree's crown shakes its leaves as the plane flies through.
        [Fact]
        public void TheWreckPushesOffThePlaneAndTheTreesCrownShakesAsItIsFlownThrough() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel, 12f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            var body = player.GetComponent<Rigidbody>();
            Transform wreck = Object.FindObjectsOfType<AddRepulsiveForceOnCollision>().Single().transform;
            Vector3 forward = player.transform.forward;
            body.position = player.transform.position = wreck.position - forward * 4f;
            EngineHost.RunSeconds(0.3f);
            Assert.True(Vector3.Dot(player.transform.position - wreck.position, forward) < -4f);

            Transform crown = Object.FindObjectOfType<ParticleTrigger>().transform;
            body.position = player.transform.position = crown.position - forward * 12f;
            EngineHost.RunSeconds(0.5f);
            Assert.Contains(Object.FindObjectsOfType<ParticlePoolObject>(), p => p.name.StartsWith("BumpTree") && (p.transform.position - crown.position).magnitude < 0.1f);
        });

        // The pause screen offers the photo mode in a pause from the level, and greys it in one from the dive.
        [Fact]
        public void ThePhotoModeIsOfferedInAPauseFromTheLevelAndNotFromTheDive() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel + "11 press Pause\n12 press Pause\n13 press ReturnHome 1.5\n15 press Pause", 11.5f);
            Button photo = Object.FindObjectsOfType<Button>().Single(b => b.name == "ButtonScreenshotMode");
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            Assert.True(photo.interactable);
            EngineHost.RunSeconds(4f);
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            Assert.Equal(GameModel.State.DIVE, GameView.Instance.StateBeforePause);
            Assert.False(photo.interactable);
            Assert.False(photo.GetComponent<DisallowOnDiveAndRise>().LineImage.enabled);
        });

        // A co-op turret's shot picks up a star of the level, which flies to the turret and counts towards its next level.
        [Fact]
        public void AZeppelinTurretsShotPicksUpAStarThatFliesToTheTurret() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToMainMenu + "5 click ButtonStarCoOp\n6 press Submit\n6.5 press 1 Submit\n7 press PauseGame\n11 press 1 StickX 0.3\n11.5 press 1 Submit\n12.5 press 1 Interact 2", 12.4f);
            PlayerCoopView zeppelin = GameView.Instance.LevelView.PlayerCoop;
            zeppelin.Model.healthSystem.MaxHealth = zeppelin.Model.healthSystem.Health = 10000f;
            var turret = (TurretStation)zeppelin.LeftTurretStation;
            TurretStarPickUp star = Object.FindObjectsOfType<TurretStarPickUp>().First();
            Collider collider = star.GetComponent<Collider>();
            for (int i = 0; i < 120 && collider.enabled; i++)
            {
                star.transform.position = turret.WeaponView.Transform.position + turret.WeaponView.Transform.forward * 15f;
                EngineHost.Frame();
            }
            Assert.False(collider.enabled);
            EngineHost.RunSeconds(1.2f);
            Assert.False(star.gameObject.activeSelf);
            Assert.Equal(1, turret.Levels[0].FoundStars);
        });
    }
}
