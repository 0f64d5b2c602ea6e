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
        // Fires the selected gun for a second with a pirate held 12 units before it (the level's spawner sends another when none
        // is left): the damage dealt, and the most shots of the gun's own kind in flight. The pirate is one that the run's level
        // knows on its layer, as the seeking shots look for their targets there (a pirate helper left from an earlier run is not).
        static (float damage, int shots) Fire(PlayerView player, IWeaponView gun)
        {
            LevelView level = GameView.Instance.LevelView;
            ISkyActorView pirate = level.ActorManager.Planes.FirstOrDefault(a => a.ActorType == ActorType.Pirate && a.CurrentHealth > 0f && !a.IsDestroyed() && a.CurrentLayer == level.CurrentLayer)
                ?? Object.FindObjectsOfType<PlaceHolderSpawner>().Single(s => s.prefab.name == "EN_Pirate").Spawn().GetComponent<ISkyActorView>();
            float health = pirate.CurrentHealth;
            int shots = 0;
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 150; i++)
            {
                if (pirate.myRigidbody != null) pirate.myRigidbody.position = pirate.myTransform.position = gun.Transform.position + gun.Transform.forward * 12f;
                if (i == 60) RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
                EngineHost.Frame();
                shots = System.Math.Max(shots, Object.FindObjectsOfType<MonoBehaviour>().OfType<IShotView>().Count(s => s.Owner == player && ((MonoBehaviour)s).name.StartsWith(gun.ShotPrefab.name)));
            }
            return (health - pirate.CurrentHealth, shots);
        }

        // Each gun of the catalogue, as primary and alternate weapon in pairs, fitted by the hangar's shift buttons for a run that is
        // quit for the next pair; each hurts the pirate before it, or sends its shots (the spinning drones circle the plane until it
        // lets go of the trigger), or both.
        [Fact]
        public void EachGunOfTheCatalogueFiredAtAPirateHurtsItOrSendsItsShots() => Isolated.Run(() =>
        {
            var guns = new (string id, bool hurts, bool flies)[]
            {
                ("WE_Charge", true, false), ("WE_CloseRange", true, false), ("WE_Flamethrower", true, false), ("WE_Ram", true, false),
                ("WE_WingBreaker", true, true), ("WE_Lock", true, true), ("WE_SpinDrone", false, true), ("WE_Thrower", true, true),
                ("WE_Seeker", true, true), ("WE_Sway", false, true), ("WE_Knife", true, true), ("WE_Accelerator", true, true),
                ("WE_Attractor", false, true), ("WE_Burst", false, true), ("WE_Piercer", true, true), ("WE_Blob", true, true),
            };
            StartTests.Run(StartTests.ToWorkshop, 5.5f);
            for (int i = 0; i < guns.Length; i += 2)
            {
                StartTests.Click("ButtonStartHangar");
                var hangar = Object.FindObjectOfType<HangarScreen>();
                for (int k = 0; k < 40 && hangar.CurrentWeaponID != guns[i].id; k++) StartTests.Click("ShiftPrimaryWeaponLeft");
                for (int k = 0; k < 40 && hangar.CurrentAlternateWeaponID != guns[i + 1].id; k++) StartTests.Click("ShiftAlternateWeaponLeft");
                StartTests.Click("ButtonStartLevel");
                EngineHost.RunSeconds(4.5f);
                Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
                PlayerView player = GameView.Instance.LevelView.Player0;
                Assert.Equal((guns[i].id, guns[i + 1].id), (player.Weapon.WeaponID, player.WeaponAlternate.WeaponID));
                foreach (IWeaponView gun in new[] { player.Weapon, player.WeaponAlternate })
                {
                    if (gun == player.WeaponAlternate) Press("SwitchWeapon");
                    var (damage, shots) = Fire(player, gun);
                    var (id, hurts, flies) = guns.Single(g => g.id == gun.WeaponID);
                    Assert.True((!hurts || damage > 0f) && (!flies || shots > 0), id);
                }
                Press("Pause");
                StartTests.Click("ButtonStartMainMenu");
                StartTests.Click("button2");
                EngineHost.RunSeconds(1f);
                StartTests.Click("ButtonStartLevel");
            }
        });

        // The attractor fired on: its balls merge, the swallowed ones going back to the pool, and a swallowed ball out again
        // for a new shot swallows the balls it meets in turn, growing by them.
        [Fact]
        public void TheAttractorsSwallowedBallsOutAgainFromThePoolSwallowTheirLike() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToWorkshop, 5.5f);
            StartTests.Click("ButtonStartHangar");
            var hangar = Object.FindObjectOfType<HangarScreen>();
            for (int k = 0; k < 40 && hangar.CurrentWeaponID != "WE_Attractor"; k++) StartTests.Click("ShiftPrimaryWeaponLeft");
            StartTests.Click("ButtonStartLevel");
            EngineHost.RunSeconds(4.5f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            var pooled = new System.Collections.Generic.HashSet<AttractorShotView>();
            var scales = new System.Collections.Generic.Dictionary<AttractorShotView, float>();
            int grownAgain = 0;
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 600; i++)
            {
                EngineHost.Frame();
                foreach (AttractorShotView ball in Object.FindObjectsOfType<AttractorShotView>(true))
                {
                    if (!ball.isActiveAndEnabled && ball.IsMerged) pooled.Add(ball);
                    else if (ball.isActiveAndEnabled && pooled.Contains(ball) && scales.TryGetValue(ball, out float was) && ball.Scale > was) grownAgain++;
                    scales[ball] = ball.isActiveAndEnabled ? ball.Scale : float.MaxValue;
                }
            }
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            Assert.True(grownAgain > 0);
        });

        // The laser, bought in the shop and fitted with the overdrive engine: once the overdrive has run out, its lock on the
        // guns holds the beam, which hurts the pirate before it only after the lock is over.
        [Fact]
        public void TheLaserHurtsNothingWhileTheOverdrivesLockHoldsIt() => Isolated.Run(() =>
        {
            EconomyTests.Shop();
            EconomyTests.Click(EconomyTests.Panel<ShopScreen>("WE_Laser"), "ButtonBuy");
            EconomyTests.Click(Object.FindObjectOfType<ShopScreen>(), "ButtonBack");
            EngineHost.RunSeconds(0.5f);
            StartTests.Click("ButtonStartHangar");
            var hangar = Object.FindObjectOfType<HangarScreen>();
            for (int k = 0; k < 40 && hangar.CurrentWeaponID != "WE_Laser"; k++) StartTests.Click("ShiftPrimaryWeaponLeft");
            for (int k = 0; k < (int)Evdarel.Items.EngineItemModel.SpecialAbility.OVERDRIVE; k++) StartTests.Click("ShiftEngineLeft");
            StartTests.Click("ButtonStartLevel");
            EngineHost.RunSeconds(4.5f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            Assert.Equal("WE_Laser", player.Weapon.WeaponID);
            Press("SpecialAbility");
            EngineHost.RunSeconds(5.5f);
            // A pirate whose gun is off, the only other actor left, held 30 units before the beam while the trigger is held for a second.
            ISkyActorView pirate = GameView.Instance.LevelView.ActorManager.Planes.First(a => a.ActorType == ActorType.Pirate && a.CurrentHealth > 0f && !a.IsDestroyed());
            pirate.myTransform.GetComponentInChildren<ActionAI.Core.AIControllers.AIWeaponController>().Deactivate();
            RunTests.OnlyThePlaneAnd(pirate.myTransform);
            float Beam()
            {
                float health = pirate.CurrentHealth;
                RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
                for (int i = 0; i < 60; i++)
                {
                    pirate.myRigidbody.position = pirate.myTransform.position = player.Weapon.Transform.position + player.Weapon.Transform.forward * 30f;
                    EngineHost.Frame();
                }
                RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
                EngineHost.Frame();
                return health - pirate.CurrentHealth;
            }
            Assert.Equal(0f, Beam());
            EngineHost.RunSeconds(2f);
            Assert.True(Beam() > 0f);
        });

        internal static void Press(string action)
        {
            RewiredDeviceStandIn.SetAction(0, action, 1f);
            EngineHost.Frame();
            RewiredDeviceStandIn.SetAction(0, action, 0f);
            EngineHost.Frame();
        }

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
            var turret = (TurretStation)zeppelin.LeftTurretStation;
            // Player 1 turns the turret at the nearest of the level's stars by the stick (its angle less 90 degrees is the
            // turret's heading) while it fires.
            Transform gun = turret.WeaponView.Transform;
            TurretStarPickUp star = Object.FindObjectsOfType<TurretStarPickUp>().OrderBy(s => Vector3.Distance(s.transform.position, gun.position)).First();
            Collider collider = star.GetComponent<Collider>();
            for (int i = 0; i < 120 && collider.enabled; i++)
            {
                Vector3 d = Vector3.Scale(star.transform.position - gun.position, new Vector3(1f, 0f, 1f)).normalized;
                RewiredDeviceStandIn.SetAction(1, "StickX", d.z);
                RewiredDeviceStandIn.SetAction(1, "StickY", -d.x);
                EngineHost.Frame();
            }
            RewiredDeviceStandIn.SetAction(1, "StickX", 0f);
            RewiredDeviceStandIn.SetAction(1, "StickY", 0f);
            Assert.False(collider.enabled);
            EngineHost.RunSeconds(1.2f);
            Assert.False(star.gameObject.activeSelf);
            Assert.Equal(1, turret.Levels[0].FoundStars);
        });
    }
}
