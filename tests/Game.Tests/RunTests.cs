using System.Linq;
using Evdarel;
using Evdarel.Items;
using Rewired;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunTests
    {
        const string ToHangar = StartTests.ToLevel;

        [Fact]
        public void LaunchesFromTheHangarIntoTheLevelThenPausesAndResumes() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToHangar + "11 press Pause\n12 press Pause\n13 press Pause\n14 click ButtonStartLevel\n15 focus off\n16 focus on", 17f);
            var states = run.States.SkipWhile(s => s != GameModel.State.CUSTOMISATION).ToArray();
            Assert.Equal(GameModel.State.LEVEL_RISE, states[1]);
            // The window losing its focus pauses the run; getting it back leaves the pause to the player.
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.LEVEL, GameModel.State.PAUSE }, states.Skip(states.Length - 6));
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.StateBeforePause);
        });

        [Fact]
        public void TheLaunchEndsWhenItsAnimationHasPlayedAndPutsThePlaneOnLayerOne() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 9.5f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            Assert.True(GameView.Instance.LevelView.Player0.Movement.Model.AnimLock);
            UnityEngine.EngineHost.RunSeconds(1f);
            LevelView level = GameView.Instance.LevelView;
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.Equal(1, level.CurrentLayer);
            Assert.Equal(300f, level.Player0.transform.position.y, 3);
            Assert.False(level.Player0.Movement.Model.AnimLock);
        });
    
        static PlayerView Plane => GameView.Instance.LevelView.Player0;
        static Transform[] Spawned(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();
        static Actors.ActionAI.AISkyActor Pirate() => Object.FindObjectsOfType<Actors.ActionAI.AISkyActor>().SingleOrDefault(a => a.name == "EN_Pirate(Clone)");
        static GameObject Bullet => ItemManagerView.Instance.Model.weaponPrefabs[0].GetComponent<IWeaponView>().ShotPrefab.gameObject;
        static int Flying() => Object.FindObjectsOfType<ShotPoolView>().Single(p => p.PoolPrefab == Bullet).ObjectPool.Count(s => s.Active);

        // Steers and aims at the point by both sticks.
        static void FlyAndAim(Vector3 at, bool fly = true)
        {
            Vector3 d = (at - Plane.transform.position).normalized;
            foreach (string axis in fly ? new[] { "Move", "Aim" } : new[] { "Aim" })
            {
                RewiredDeviceStandIn.SetAction(0, axis + "Horizontal", d.x);
                RewiredDeviceStandIn.SetAction(0, axis + "Vertical", d.z);
            }
        }

        // An enemy bullet fired from behind the plane along its heading.
        static void ShotFromBehind(float damage)
        {
            Transform p = Plane.transform;
            var shot = GameView.Instance.GetObjectFromPool(Bullet, p.position - p.forward * 15f, p.rotation).GetComponent<StandardShotView>();
            shot.SetOwner(null);
            shot.Damage = damage;
            EngineHost.RunSeconds(0.2f);
        }

        [Fact]
        public void J2_TheStickSteersThePlaneAndTheRightStickAimsItsGuns() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar + "11 press MoveHorizontal 1.5 -1\n11 press AimHorizontal 0.5 -1", 11f);
            float x = Plane.transform.position.x;
            EngineHost.RunSeconds(2f);
            Assert.True(Plane.transform.forward.x < -0.99f);
            Assert.True(Plane.transform.position.x < x - 40f);
            Assert.Equal(270f, Plane.Model.TurretRotation.eulerAngles.y, 1);
            Assert.Equal(Plane.Model.TurretRotation, Plane.Weapon.Transform.rotation);
        });

        // Held in place with health to outlast the pirates' fire.
        // The level's other actors and spawners removed, so that nothing else hits the plane.
        internal static void OnlyThePlaneAnd(Transform keep)
        {
            foreach (var actor in Object.FindObjectsOfType<MonoBehaviour>().OfType<ISkyActorView>())
                if (!actor.myTransform.IsChildOf(Plane.transform) && (keep == null || !actor.myTransform.IsChildOf(keep))) Object.Destroy(actor.myTransform.gameObject);
            Object.Destroy(Object.FindObjectOfType<PlaneSpawner>().gameObject);
        }

        static void Hold()
        {
            Plane.GetComponent<Rigidbody>().isKinematic = true;
            Plane.Model.healthSystem.MaxHealth = Plane.Model.healthSystem.Health = 1000f;
        }

        [Fact]
        public void J3_ShootsThePirateTheLevelsSpawnerPutThereUntilItDies() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar + "11 press ShootWeapon 6", 11f);
            Hold();
            var pirate = Pirate();
            Assert.Same(Object.FindObjectOfType<PlaceHolderSpawner>().spawnedObject, pirate.gameObject);
            bool died = false;
            pirate.OnActorsDeath += (s, e) => died = true;
            float health = pirate.CurrentHealth;
            for (int i = 0; i < 10; i++)
            {
                FlyAndAim(pirate.transform.position, false);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(Flying() > 0);
            Assert.True(pirate.CurrentHealth < health);
            // Worn down to three shots, it dies before its dive below a quarter of its health comes.
            pirate.Model.healthSystem.Health = 6f;
            for (int i = 0; i < 20 && pirate != null; i++)
            {
                FlyAndAim(pirate.transform.position, false);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(died);
            Assert.True(pirate == null);
        });

        [Fact]
        public void J4_BumpingIntoThePirateCostsBothTheOthersCollisionDamage() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 11f);
            Hold();
            var pirate = Pirate();
            pirate.GetComponentInChildren<ActionAI.Core.AIControllers.AIWeaponController>().Deactivate();
            OnlyThePlaneAnd(pirate.transform);
            EngineHost.RunSeconds(1f);
            float plane = Plane.CurrentHealth, enemy = pirate.CurrentHealth;
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = Plane.transform.position + Vector3.right * 6f;
            EngineHost.RunSeconds(0.05f);
            Assert.Equal(plane - pirate.DealingCollisionDamage, Plane.CurrentHealth);
            Assert.Equal(enemy - Plane.DealingCollisionDamage, pirate.CurrentHealth);
        });

        [Fact]
        public void J4_AnEnemyShotCostsHealthAndTheBonusTreesHealthPackGivesFiveBack() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 10.2f);
            // The way to the tree cleared of the level's enemies and their shots, so nothing else costs health or takes the pack.
            OnlyThePlaneAnd(null);
            EngineHost.RunSeconds(2f);
            float health = Plane.CurrentHealth;
            ShotFromBehind(6f);
            Assert.Equal(health - 6f, Plane.CurrentHealth);
            Vector3 tree = GameObject.Find("BonusTree").transform.position;
            for (int i = 0; i < 100 && Object.FindObjectOfType<PickupView>() == null; i++)
            {
                FlyAndAim(tree);
                EngineHost.RunSeconds(0.05f);
            }
            // Held back from the tree while the pack comes out.
            Plane.GetComponent<Rigidbody>().isKinematic = true;
            Plane.GetComponent<Rigidbody>().position = Plane.transform.position -= Plane.transform.forward * 60f;
            EngineHost.RunSeconds(2f);
            PickupView pack = Object.FindObjectsOfType<PickupView>().Single(v => v.Model.LootType == Loot.LootType.HEALTH);
            float before = Plane.CurrentHealth;
            Plane.transform.position = pack.transform.position;
            EngineHost.RunFrames(3);
            Assert.True(pack == null);
            Assert.Equal(before + 5f, Plane.CurrentHealth);
        });
    
        [Fact]
        public void J9_SpawnersPutOneWreckInLayerOneDronesOffScreenAndCapTheDrones() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 7.5f);
            Assert.Empty(Spawned("Wreck"));
            EngineHost.RunSeconds(1f);
            Transform wreck = Assert.Single(Spawned("Wreck"));
            Vector3 at = wreck.position;
            Assert.Equal(300f, at.y);
            Assert.InRange(new Vector2(at.x, at.z).magnitude, 20f, PlayerSettings.Level_Radius + PlayerSettings.Level_Radius_Increase);
            Assert.Equal("DemoLevel1", wreck.parent.parent.name);
            Assert.Empty(Spawned("Drone"));
            // The plane, and with it the camera, held far off the level, so that where the spawner's draw puts a drone is off screen.
            Hold();
            Plane.GetComponent<Rigidbody>().position = Plane.transform.position = new Vector3(0f, 300f, 3000f);
            while (Spawned("Drone").Length == 0 && Time.time < 60f) EngineHost.Frame();
            Assert.InRange(Time.time, 16.5f, 60f);
            var drone = Assert.Single(Spawned("Drone"));
            Vector3 seen = Camera.main.WorldToViewportPoint(drone.transform.position);
            Assert.False(seen.x > -0.2f && seen.x < 1.2f && seen.y > -0.2f && seen.y < 1.2f);

            LimitedSpawner limit = GameView.Instance.GetSpawner(LimitedSpawnerType.Drone);
            GameObject first = limit.SpawnPrefab();
            Assert.NotNull(limit.SpawnPrefab());
            Assert.NotNull(limit.SpawnPrefab());
            Assert.Null(limit.SpawnPrefab());
            Object.Destroy(first);
            EngineHost.Frame();
            Assert.NotNull(limit.SpawnPrefab());
        });
    
        [Fact]
        public void ThePlaneTakesNoDamageDuringTheLaunchOrThePauseAndFiresNothingWhilePaused() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar + "11 press Pause", 9.5f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            Plane.GotAttackedBy(null, 6f);
            Assert.Equal(20f, Plane.CurrentHealth);
            EngineHost.RunSeconds(2f);
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            Plane.GotAttackedBy(null, 6f);
            Assert.Equal(20f, Plane.CurrentHealth);
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(0, Flying());
        });
    }
}
