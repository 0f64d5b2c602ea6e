using System.Linq;
using Actors.ActionAI;
using Actors.AI;
using CydaNix.UI.Dialogue;
using Evdarel;
using Evdarel.RusherAI;
using Rewired;
using UnityEngine;
using Xunit;
using static Game.Tests.StartTests;

namespace Game.Tests
{
    // The AI's parts and abilities on the enemies in the south-west of layer 1, reached by flying there with the guns on.
    public class AIPartsTests
    {
        static PlayerView Plane => GameView.Instance.LevelView.Player0;

        // Flies at the target until the condition holds (or time runs out).
        static void FlyAt(System.Func<Vector3> at, System.Func<bool> until, float seconds = 30f)
        {
            for (float t = 0f; t < seconds && !until(); t += 0.1f)
            {
                FlyAndAim(at());
                EngineHost.RunSeconds(0.1f);
            }
        }

        static GameObject Spawned(string prefab) => Object.FindObjectsOfType<PlaceHolderSpawner>().Single(s => s.prefab.name == prefab).spawnedObject;
        static AISkyActor Actor(string name) => Object.FindObjectsOfType<AISkyActor>().SingleOrDefault(a => a.name == name + "(Clone)");
        static int Count(string name, Transform near, float within) => Object.FindObjectsOfType<Transform>().Count(t => t.name == name && Vector3.Distance(t.position, near.position) < within);

        // Flies at the smuggler, across it within 20 (a plane on it hurts it), the guns aimed at it and firing within 30, until
        // the condition holds (or 30 s pass).
        static void ChaseOff(AISkyActor smuggler, System.Func<bool> until)
        {
            for (float t = 0f; t < 30f && !until(); t += Time.deltaTime)
            {
                Vector3 to = smuggler.transform.position - Plane.transform.position;
                to.y = 0f;
                Vector3 move = to.magnitude > 20f ? to.normalized : -to.normalized;
                RewiredDeviceStandIn.SetAction(0, "MoveHorizontal", move.x);
                RewiredDeviceStandIn.SetAction(0, "MoveVertical", move.z);
                RewiredDeviceStandIn.SetAction(0, "AimHorizontal", to.normalized.x);
                RewiredDeviceStandIn.SetAction(0, "AimVertical", to.normalized.z);
                Shoot(to.magnitude < 30f);
                EngineHost.Frame();
            }
            Shoot(false);
        }

        static void Shoot(bool on) => RewiredDeviceStandIn.SetAction(0, "ShootWeapon", on ? 1f : 0f);
        static RusherAIView Kamikaze() => Object.FindObjectsOfType<RusherAIView>().SingleOrDefault(r => r.name == "EN_Kamikaze(Clone)");

        // Shoots at the jelly from afar until it calls the kamikaze, then, guns off, flies at the kamikaze until it is gone;
        // returns how near it came.
        static float CallAndMeetTheKamikaze()
        {
            Transform jelly = Spawned("EN_Jelly").transform.Find("JellyBody");
            Shoot(true);
            FlyAt(() => jelly.position, () => Kamikaze() != null);
            Shoot(false);
            RusherAIView kamikaze = Kamikaze();
            Assert.NotNull(kamikaze);
            float near = float.MaxValue;
            FlyAt(() => kamikaze.transform.position, () =>
            {
                if (kamikaze == null) return true;
                near = Vector3.Distance(kamikaze.transform.position, Plane.transform.position);
                return false;
            });
            Assert.True(kamikaze == null);
            return near;
        }

        // Into the level, where the kamikaze's death is the player's first kill, which puts up the alarm tower.
        static GameObject TowerAfterTheFirstKill()
        {
            StartTests.Run(StartTests.ToLevel, 10.5f);
            CallAndMeetTheKamikaze();
            return Object.FindObjectOfType<ConditionalSpawner>().spawnedObject;
        }

        [Fact]
        public void ShotTheJellyCallsAKamikazeThatRamsThePlaneAndDiesAndTheKillPutsUpTheAlarmTowerOutOfSight() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel, 10.5f);
            var spawner = Object.FindObjectOfType<ConditionalSpawner>();
            Assert.Null(spawner.spawnedObject);
            Assert.InRange(CallAndMeetTheKamikaze(), 0f, 20f);
            Assert.Equal(1, spawner.currentConditionsMet);
            GameObject tower = spawner.spawnedObject;
            Assert.NotNull(tower);
            Vector3 seen = Camera.main.WorldToViewportPoint(tower.transform.position);
            Assert.False(seen.x > -0.2f && seen.x < 1.2f && seen.y > -0.2f && seen.y < 1.2f);
            Assert.InRange(tower.transform.position.x, -230f, 0f);
            Assert.InRange(tower.transform.position.z, -280f, 0f);
        });

        [Fact]
        public void TheAlarmTowerHidesUntilThePlaneComesNearThenWarnsSoundsItsSirenBringsDronesAndFiresARing() => Isolated.Run(() =>
        {
            GameObject tower = TowerAfterTheFirstKill();
            EngineHost.RunSeconds(0.5f);
            Assert.False(tower.activeSelf);
            AudioSource siren = tower.transform.Find("Alarm").GetComponent<AudioSource>();
            var shots = Object.FindObjectsOfType<ShotPoolView>().Single(p => p.name == "EnemyShotPool").ObjectPool;
            bool warned = false;
            int ring = 0;
            FlyAt(() => tower.transform.position, () =>
            {
                warned |= Announcer.Instance.FlashVisible;
                ring = Mathf.Max(ring, shots.Count(s => s.Active));
                return siren.isPlaying && Count("Drone(Clone)", tower.transform, 12f) > 0 && ring >= 8;
            });
            Assert.True(tower.activeSelf);
            Assert.True(warned);
            Assert.True(siren.isPlaying);
            Assert.True(Count("Drone(Clone)", tower.transform, 12f) > 0);
            Assert.True(ring >= 8);
        });

        // The plane leaving the tower's reach while a drone is on its way: the alarm goes off, and the spawn's effect with it.
        [Fact]
        public void ThePlaneLeavingTheAlarmTowerBeforeItsDroneComesPutsOutTheSpawnsEffectWithTheAlarm() => Isolated.Run(() =>
        {
            GameObject tower = TowerAfterTheFirstKill();
            Transform alarm = tower.transform.Find("Alarm");
            GameObject effect = alarm.Find("SpawnFX").gameObject;
            FlyAt(() => tower.transform.position, () => effect.activeSelf);
            Assert.True(effect.activeSelf);
            // 100 units off towards the layer's middle: beyond the alarm's reach (30 + 30), within the camera's range where the
            // tower still acts.
            Vector3 off = -tower.transform.position;
            off.y = 0f;
            Vector3 at = tower.transform.position + off.normalized * 100f;
            at.y = Plane.transform.position.y;
            FlyAndAim(at);
            HoldAt(at, 1.5f);
            Assert.False(alarm.GetComponent<AudioSource>().isPlaying);
            Assert.False(effect.activeSelf);
        });

        [Fact]
        public void BelowHalfHealthTheTowerCallsTheSmugglerWhoTowsItsPodCallsThePoliceAtHalfHealthSoundsItsAlarmLowAndItsSporePodsSplit() => Isolated.Run(() =>
        {
            GameObject tower = TowerAfterTheFirstKill();
            Shoot(true);
            FlyAt(() => tower.transform.position, () => Actor("EN_PodSmuggler") != null, 40f);
            AISkyActor smuggler = Actor("EN_PodSmuggler");
            Assert.NotNull(smuggler);
            Transform pod = smuggler.transform.Find("CargoPod");
            AudioSource alarm = smuggler.transform.Find("LowHealthAlarm").GetComponent<AudioSource>();
            Assert.False(alarm.isPlaying);
            // Chased, kept off (a plane on it takes it below a quarter, where it dives off with its pod) and shot near, until it is at
            // half health; then led away while the police come.
            ChaseOff(smuggler, () => smuggler.CurrentHealth / smuggler.MaxHealth < 0.5f || Object.FindObjectOfType<GranariaPoliceAIView>() != null);
            Assert.Null(Object.FindObjectOfType<GranariaPoliceAIView>());
            // The pod keeps its distance once the smuggler flies on its own (in its fly-in from above or below the pod lags behind),
            // while it lives: the kamikazes that the tower called may ram it.
            Vector3 offset = pod.position - smuggler.transform.position;
            float drift = 0f;
            GranariaPoliceAIView police = null;
            for (int i = 0; i < 30 && (i < 20 || police == null); i++)
            {
                FlyAndAim(2f * Plane.transform.position - smuggler.transform.position);
                EngineHost.RunSeconds(0.1f);
                if (smuggler != null && smuggler.CurrentHealth > 0f) drift = Mathf.Max(drift, Mathf.Abs(Vector3.Distance(pod.position, smuggler.transform.position) - offset.magnitude));
                police = Object.FindObjectOfType<GranariaPoliceAIView>();
            }
            Assert.NotNull(police);
            Assert.Same(Plane, police.Model.ActionTarget);
            Assert.InRange(drift, 0f, 1f);
            Shoot(true);
            FlyAt(() => smuggler.transform.position, () => smuggler == null || smuggler.CurrentHealth / smuggler.MaxHealth < 0.35f);
            Assert.True(alarm.isPlaying);
            if (smuggler != null) Assert.True(smuggler.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("SporePod")) > 1);
        });

        [Fact]
        public void TheJellySlowsAndHurtsThePlaneInsideIt() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel, 10.5f);
            GameObject jelly = Spawned("EN_Jelly");
            Transform body = jelly.transform.Find("JellyBody");
            float health = Plane.CurrentHealth;
            FlyAt(() => body.position, () => Plane.GetComponent<Slowable>() != null);
            Assert.NotNull(Plane.GetComponent<Slowable>());
            EngineHost.RunSeconds(1f);
            Assert.True(Plane.CurrentHealth < health);
        });
    }
}
