/*
 * Plays the game end to end under xUnit and checks how a run behaves from the hangar into the
 * level. Every test runs inside Isolated.Run and starts with StartTests.Run, which takes an input
 * script and a run time. The tests then advance the engine through EngineHost by seconds or single
 * frames and assert on GameView.Instance, the level and the scene's objects. The static helpers
 * find the plane, cloned objects, the pirate and the player's bullet pool, clear the level of
 * other actors, or fire an ownerless shot. The longer tests steer with FlyAndAim in loops with an
 * iteration cap, so a target that never falls ends in a failed assertion rather than an endless
 * loop.
 */
using System.Linq;
using Evdarel;
using Evdarel.Items;
using Rewired;
using Start;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    public class RunTests
    {
        /// <summary>
        /// The hangar script is used as a prefix, and each test appends its own script lines after
        /// it at later times.
        /// </summary>
        const string ToHangar = StartTests.ToLevel;

        [Fact]
        public void LaunchesFromTheHangarIntoTheLevelThenPausesAndResumes() => Isolated.Run(() =>
        {
            // Read from the asserted tail: the three Pause presses toggle PAUSE, LEVEL, PAUSE, the
            // click at 14 goes back to LEVEL, focus off pauses again, and focus on leaves it
            // paused.
            GameRun run = StartTests.Run(ToHangar + "11 press Pause\n12 press Pause\n13 press Pause\n14 click ButtonStartLevel\n15 focus off\n16 focus on", 17f);
            // Drops every state before CUSTOMISATION, so states[0] is CUSTOMISATION and states[1]
            // is the state that follows it.
            var states = run.States.SkipWhile(s => s != GameModel.State.CUSTOMISATION).ToArray();
            Assert.Equal(GameModel.State.LEVEL_RISE, states[1]);
            // The window losing its focus pauses the run; getting it back leaves the pause to the player.
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.LEVEL, GameModel.State.PAUSE }, states.Skip(states.Length - 6));
            // The last pause was entered from LEVEL, so LEVEL is the state a resume would return
            // to.
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.StateBeforePause);
        });

        // The app suspended by the system holds its sound, and plays it again once resumed.
        [Fact]
        public void SuspendingTheAppHoldsTheSoundUntilItResumes() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToMainMenu, 5f);
            // Sends Unity's suspend message to every object, as the system would when the app is
            // suspended.
            EngineHost.SendToAll("OnApplicationPause", true);
            Assert.True(AudioListener.pause);
            EngineHost.SendToAll("OnApplicationPause", false);
            // Half a second of run time passes before the check, so the sound does not have to
            // come back in the same call that resumes the app.
            EngineHost.RunSeconds(0.5f);
            Assert.False(AudioListener.pause);
        });

        [Fact]
        public void TheLaunchEndsWhenItsAnimationHasPlayedAndPutsThePlaneOnLayerOne() => Isolated.Run(() =>
        {
            // At 9.5 s the run is inside the launch, and AnimLock holds the plane for the
            // animation; one second later the launch is over.
            StartTests.Run(ToHangar, 9.5f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            Assert.True(GameView.Instance.LevelView.Player0.Movement.Model.AnimLock);
            UnityEngine.EngineHost.RunSeconds(1f);
            LevelView level = GameView.Instance.LevelView;
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.Equal(1, level.CurrentLayer);
            // The plane sits at height 300 on layer one, compared to three decimal places.
            Assert.Equal(300f, level.Player0.transform.position.y, 3);
            Assert.False(level.Player0.Movement.Model.AnimLock);
        });
    
        static PlayerView Plane => GameView.Instance.LevelView.Player0;
        /// <summary>
        /// Unity names instantiated copies with a "(Clone)" suffix, so this finds spawned instances
        /// and not their prefabs.
        /// </summary>
        static Transform[] Spawned(string name) => Object.FindObjectsOfType<Transform>().Where(t => t.name == name + "(Clone)").ToArray();
        /// <summary>
        /// Returns null when no pirate is in the scene and throws when there is more than one.
        /// </summary>
        static Actors.ActionAI.AISkyActor Pirate() => Object.FindObjectsOfType<Actors.ActionAI.AISkyActor>().SingleOrDefault(a => a.name == "EN_Pirate(Clone)");
        static GameObject Bullet => ItemManagerView.Instance.Model.weaponPrefabs[0].GetComponent<IWeaponView>().ShotPrefab.gameObject;
        /// <summary>
        /// Counts the active shots in the one pool whose prefab is the player's first weapon shot;
        /// Single throws if there is no such pool or more than one.
        /// </summary>
        static int Flying() => Object.FindObjectsOfType<ShotPoolView>().Single(p => p.PoolPrefab == Bullet).ObjectPool.Count(s => s.Active);

        // An enemy bullet fired from behind the plane along its heading.
        static void ShotFromBehind(float damage)
        {
            Transform p = Plane.transform;
            // Placed 15 units behind the plane with the plane's rotation, so the shot travels
            // toward it. SetOwner(null) leaves it without an owner.
            var shot = GameView.Instance.GetObjectFromPool(Bullet, p.position - p.forward * 15f, p.rotation).GetComponent<StandardShotView>();
            shot.SetOwner(null);
            shot.Damage = damage;
            // Two tenths of a second give the shot time to reach the plane.
            EngineHost.RunSeconds(0.2f);
        }

        [Fact]
        public void TheStickSteersThePlaneAndTheRightStickAimsItsGuns() => Isolated.Run(() =>
        {
            // Both the move and the aim stick get a negative horizontal value from 11 s on, which
            // turns the plane and its guns toward negative x.
            StartTests.Run(ToHangar + "11 press MoveHorizontal 1.5 -1\n11 press AimHorizontal 0.5 -1", 11f);
            float x = Plane.transform.position.x;
            EngineHost.RunSeconds(2f);
            // After 2 s the heading points almost straight along negative x, and the plane has
            // covered more than 40 units that way.
            Assert.True(Plane.transform.forward.x < -0.99f);
            Assert.True(Plane.transform.position.x < x - 40f);
            // A yaw of 270 degrees faces negative x, and the weapon's transform must take the same
            // rotation as the model's turret.
            Assert.Equal(270f, Plane.Model.TurretRotation.eulerAngles.y, 1);
            Assert.Equal(Plane.Model.TurretRotation, Plane.Weapon.Transform.rotation);
        });

        // The level's other actors and spawners removed, so that nothing else hits the plane.
        internal static void OnlyThePlaneAnd(Transform keep)
        {
            foreach (var actor in Object.FindObjectsOfType<MonoBehaviour>().OfType<ISkyActorView>())
                if (!actor.myTransform.IsChildOf(Plane.transform) && (keep == null || !actor.myTransform.IsChildOf(keep))) Object.Destroy(actor.myTransform.gameObject);
            // Removes the spawner too, so no new actors arrive; this needs a PlaneSpawner in the
            // scene, or FindObjectOfType gives null and the call throws.
            Object.Destroy(Object.FindObjectOfType<PlaneSpawner>().gameObject);
        }

        /// <summary>
        /// Counts the money pickups recorded for the current run, so collecting money shows up
        /// here.
        /// </summary>
        static int MoneyTaken => Evdarel.Data.Encyclopedia.Instance.CurrentRun.OfType<Evdarel.Data.IEncyclopediaPickupEntry>().Count(e => e.GetLootType() == Loot.LootType.MONEY);

        // Played as a player would: flying at the pirate with the guns on it until it is down, then through its money.
        [Fact]
        public void ShootsDownThePirateTheLevelsSpawnerPutThereAndCollectsItsDrop() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar + "10.5 press ShootWeapon 30", 10.5f);
            var pirate = Pirate();
            // The pirate found must be the very object that the EN_Pirate placeholder spawner
            // spawned.
            Assert.Same(Object.FindObjectsOfType<PlaceHolderSpawner>().Single(s => s.prefab.name == "EN_Pirate").spawnedObject, pirate.gameObject);
            bool died = false;
            // A flag is kept because the pirate's object is destroyed on death, after which
            // Unity's null check on pirate becomes true and ends the loop.
            pirate.OnActorsDeath += (s, e) => died = true;
            // At most 200 steps of 0.1 s, which is 20 s of chasing.
            for (int i = 0; i < 200 && pirate != null; i++)
            {
                FlyAndAim(pirate.transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(died);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            // No money is taken before the drop is flown through, so any money later comes from
            // the pirate's drop.
            Assert.Equal(0, MoneyTaken);
            for (int i = 0; i < 100 && MoneyTaken == 0; i++)
            {
                var drops = Object.FindObjectsOfType<PickupView>().Where(v => v.Model.LootType == Loot.LootType.MONEY).ToArray();
                // Each step heads for the nearest money drop, if one exists yet.
                if (drops.Length > 0) FlyAndAim(drops.OrderBy(d => (d.transform.position - Plane.transform.position).sqrMagnitude).First().transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(MoneyTaken > 0);
        });

        [Fact]
        public void BumpingIntoThePirateCostsBothTheOthersCollisionDamage() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 11f);
            var pirate = Pirate();
            // The pirate's guns are switched off, so the only damage left is from the collision.
            pirate.GetComponentInChildren<ActionAI.Core.AIControllers.AIWeaponController>().Deactivate();
            OnlyThePlaneAnd(pirate.transform);
            // Past the launch's two seconds of spawn protection.
            EngineHost.RunSeconds(2f);
            float plane = Plane.CurrentHealth, enemy = pirate.CurrentHealth;
            // Both the Rigidbody and the transform are moved so physics and the transform agree, 6
            // units to the plane's right.
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = Plane.transform.position + Vector3.right * 6f;
            EngineHost.RunSeconds(0.05f);
            Assert.Equal(plane - pirate.DealingCollisionDamage, Plane.CurrentHealth);
            // Each side loses exactly the other's collision damage, which holds only because
            // nothing else is left to hit either of them.
            Assert.Equal(enemy - Plane.DealingCollisionDamage, pirate.CurrentHealth);
        });

        // The plane flies through the bonus tree, then on a loop back to the health pack that the tree throws, and takes it.
        [Fact]
        public void AnEnemyShotCostsHealthAndTheBonusTreesHealthPackGivesFiveBack() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 12.2f);
            float health = Plane.CurrentHealth;
            ShotFromBehind(6f);
            Assert.Equal(health - 6f, Plane.CurrentHealth);
            Vector3 tree = GameObject.Find("BonusTree").transform.position;
            PickupView Pack() => Object.FindObjectsOfType<PickupView>().SingleOrDefault(v => v.Model.LootType == Loot.LootType.HEALTH);
            // At most 200 steps of 0.05 s, which is 10 s, flying at the tree until a health pack
            // exists.
            for (int i = 0; i < 200 && Pack() == null; i++)
            {
                FlyAndAim(tree);
                EngineHost.RunSeconds(0.05f);
            }
            PickupView pack = Pack();
            Assert.NotNull(pack);
            // Away from the tree while the pack lands, then back to it.
            FlyAndAim(Plane.transform.position - tree + Plane.transform.position);
            EngineHost.RunSeconds(2f);
            float before = 0f;
            for (int i = 0; i < 2000 && pack != null; i++)
            {
                FlyAndAim(pack.transform.position);
                // Health is read before every frame, so when the pack is gone, before holds the
                // health from just before the frame that took it.
                before = Plane.CurrentHealth;
                EngineHost.Frame();
            }
            Assert.True(pack == null);
            Assert.Equal(before + 5f, Plane.CurrentHealth);
            Assert.Contains(Evdarel.Data.Encyclopedia.Instance.CurrentRun.OfType<Evdarel.Data.IEncyclopediaPickupEntry>(), e => e.GetLootType() == Loot.LootType.HEALTH);
        });
    
        // A run played through as a player would, guns on: the hostile pirates shot down, into the portal once the area is clear,
        // and on the second layer at the zeppelin boss; the plane lives through it.
        [Fact]
        public void ARunIsPlayedThroughThePortalToABossFight() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar + "10.5 press ShootWeapon 200", 10.5f);
            LevelView level = GameView.Instance.LevelView;
            Vector3 portal = Object.FindObjectOfType<PortalManagerView>().transform.position;
            // Up to 1200 steps of 0.1 s, which is 120 s, on layer one; each step flies at the
            // nearest hostile pirate, or at the portal once none is left.
            for (int i = 0; i < 1200 && level.CurrentLayer == 1; i++)
            {
                var hostile = Object.FindObjectsOfType<Actors.ActionAI.AISkyActor>().Where(a => a.IsHostile && a.ActorType == ActorType.Pirate)
                    .OrderBy(a => (a.transform.position - Plane.transform.position).sqrMagnitude).FirstOrDefault();
                FlyAndAim(hostile != null ? hostile.transform.position : portal);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.Equal(2, level.CurrentLayer);
            // Four seconds for the boss to appear on the second layer; Assert.Single then demands
            // exactly one zeppelin.
            EngineHost.RunSeconds(4f);
            var boss = Assert.Single(Object.FindObjectsOfType<ZeppelinAIView>());
            float health = boss.Model.healthSystem.Health;
            // Flies at the boss until its health first drops, for at most 30 s.
            for (int i = 0; i < 300 && boss.Model.healthSystem.Health == health; i++)
            {
                FlyAndAim(boss.transform.position);
                EngineHost.RunSeconds(0.1f);
            }
            Assert.True(boss.Model.healthSystem.Health < health);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            Assert.True(Plane.CurrentHealth > 0f);
        });

        [Fact]
        public void SpawnersPutOneWreckInLayerOneDronesOffScreenAndCapTheDrones() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 7.5f);
            // No wreck exists at 7.5 s, and exactly one exists a second later.
            Assert.Empty(Spawned("Wreck"));
            EngineHost.RunSeconds(1f);
            Transform wreck = Assert.Single(Spawned("Wreck"));
            Vector3 at = wreck.position;
            Assert.Equal(300f, at.y);
            // The wreck's horizontal distance from the vertical axis through the origin lies
            // between 20 and the level radius plus its increase.
            Assert.InRange(new Vector2(at.x, at.z).magnitude, 20f, PlayerSettings.Level_Radius + PlayerSettings.Level_Radius_Increase);
            Assert.Equal("DemoLevel1", wreck.parent.parent.name);
            Assert.Empty(Spawned("Drone"));
            // The plane, and with it the camera, held far off the level, so that where the spawner's draw puts a drone is off screen.
            Plane.GetComponent<Rigidbody>().isKinematic = true;
            Plane.GetComponent<Rigidbody>().position = Plane.transform.position = new Vector3(0f, 300f, 3000f);
            while (Spawned("Drone").Length == 0 && Time.time < 60f) EngineHost.Frame();
            Assert.InRange(Time.time, 16.5f, 60f);
            var drone = Assert.Single(Spawned("Drone"));
            Vector3 seen = Camera.main.WorldToViewportPoint(drone.transform.position);
            // The drone must lie outside the viewport widened by 0.2 on every side.
            Assert.False(seen.x > -0.2f && seen.x < 1.2f && seen.y > -0.2f && seen.y < 1.2f);
            // Come near, the drone makes the plane its target and fires at it.
            Plane.GetComponent<Rigidbody>().position = Plane.transform.position = drone.position + new Vector3(60f, 0f, 0f);
            float health = Plane.CurrentHealth;
            EngineHost.RunSeconds(3f);
            // The drone's blackboard holds the plane's transform under "Target".
            Assert.Same(Plane.transform, drone.GetComponent<NodeCanvas.Framework.Blackboard>().GetValue<Transform>("Target"));
            Assert.True(Plane.CurrentHealth < health);

            LimitedSpawner limit = GameView.Instance.GetSpawner(LimitedSpawnerType.Drone);
            // Three calls return an object and the fourth returns null, so the spawner has reached
            // its limit.
            GameObject first = limit.SpawnPrefab();
            Assert.NotNull(limit.SpawnPrefab());
            Assert.NotNull(limit.SpawnPrefab());
            Assert.Null(limit.SpawnPrefab());
            Object.Destroy(first);
            // Unity destroys objects at the end of the frame, so one frame has to pass before the
            // freed slot lets the spawner make another drone.
            EngineHost.Frame();
            Assert.NotNull(limit.SpawnPrefab());
        });
    
        // The launch ends in LEVEL with two seconds of spawn protection, then shots hit again.
        [Fact]
        public void ThePlaneTakesNoDamageForTwoSecondsAfterTheLaunch() => Isolated.Run(() =>
        {
            StartTests.Run(ToHangar, 10.5f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            float health = Plane.CurrentHealth;
            // The attack names no attacker, and during the protection its 6 points change nothing.
            Plane.GotAttackedBy(null, 6f);
            Assert.Equal(health, Plane.CurrentHealth);
            EngineHost.RunSeconds(2f);
            health = Plane.CurrentHealth;
            Plane.GotAttackedBy(null, 6f);
            Assert.Equal(health - 6f, Plane.CurrentHealth);
        });

        [Fact]
        public void ThePlaneTakesNoDamageDuringTheLaunchOrThePauseAndFiresNothingWhilePaused() => Isolated.Run(() =>
        {
            // At 9.5 s the plane is still in the launch; the script presses Pause at 11 s, inside
            // the 2 s run that follows.
            StartTests.Run(ToHangar + "11 press Pause", 9.5f);
            Assert.Equal(GameModel.State.LEVEL_RISE, GameView.Instance.CurrentState);
            // The plane is expected at full health, so a launch hit that did damage would show
            // here.
            float health = Plane.Model.healthSystem.MaxHealth;
            Plane.GotAttackedBy(null, 6f);
            Assert.Equal(health, Plane.CurrentHealth);
            EngineHost.RunSeconds(2f);
            Assert.Equal(GameModel.State.PAUSE, GameView.Instance.CurrentState);
            health = Plane.CurrentHealth;
            Plane.GotAttackedBy(null, 6f);
            Assert.Equal(health, Plane.CurrentHealth);
            // The shots in the air when the pause came are held where they are, with the plane.
            int held = Flying();
            Vector3 at = Plane.transform.position;
            // Holds ShootWeapon at 1 for player 0 while the game is paused.
            RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            EngineHost.RunSeconds(0.5f);
            Assert.Equal(held, Flying());
            // Neither the number of active shots nor the plane's position changes in half a second
            // of pause.
            Assert.Equal(at, Plane.transform.position);
        });
    }
}
