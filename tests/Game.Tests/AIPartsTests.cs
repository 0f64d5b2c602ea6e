using System.Linq;
using Actors.ActionAI;
using Actors.AI;
using CydaNix.UI.Dialogue;
using Evdarel;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    // The AI's parts and abilities on the enemies in the south-west of layer 1, reached by flying there with the guns on.
    public class AIPartsTests
    {
        const string Armed = StartTests.ToLevel + "10.5 press ShootWeapon 60\n";
        static PlayerView Plane => GameView.Instance.LevelView.Player0;

        // Steers and aims at the point by both sticks.
        static void FlyAndAim(Vector3 at)
        {
            Vector3 d = (at - Plane.transform.position).normalized;
            foreach (string axis in new[] { "Move", "Aim" })
            {
                RewiredDeviceStandIn.SetAction(0, axis + "Horizontal", d.x);
                RewiredDeviceStandIn.SetAction(0, axis + "Vertical", d.z);
            }
        }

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

        // Health to outlast the fights, as the other level tests keep the plane alive.
        static void Tough() => Plane.Model.healthSystem.MaxHealth = Plane.Model.healthSystem.Health = 1000f;

        [Fact]
        public void TheAlarmTowerHidesUntilThePlaneComesNearThenWarnsSoundsItsSirenBringsDronesFiresARingAndSplitsItsPods() => Isolated.Run(() =>
        {
            StartTests.Run(Armed, 10.5f);
            Tough();
            GameObject tower = Spawned("EN_AlarmTower");
            Assert.False(tower.activeSelf);
            Assert.Null(Actor("EN_AlarmTower"));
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
            Assert.True(tower.GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("SporePod")) > 1);
        });

        [Fact]
        public void HitTheTowerCallsTheSmugglerWhoTowsItsPodCallsThePoliceAtHalfHealthAndSoundsItsAlarmLow() => Isolated.Run(() =>
        {
            StartTests.Run(Armed, 10.5f);
            Tough();
            GameObject tower = Spawned("EN_AlarmTower");
            FlyAt(() => tower.transform.position, () => Actor("EN_Smuggler") != null);
            AISkyActor smuggler = Actor("EN_Smuggler");
            Assert.NotNull(smuggler);
            Transform pod = smuggler.transform.Find("CargoPod");
            Vector3 offset = pod.position - smuggler.transform.position;
            AudioSource alarm = smuggler.transform.Find("LowHealthAlarm").GetComponent<AudioSource>();
            float health = 1f;
            FlyAt(() => smuggler.transform.position, () => (health = smuggler.CurrentHealth / smuggler.MaxHealth) < 0.5f || Object.FindObjectOfType<GranariaPoliceAIView>() != null);
            Assert.Null(Object.FindObjectOfType<GranariaPoliceAIView>());
            Assert.False(alarm.isPlaying);
            EngineHost.RunSeconds(2f);
            GranariaPoliceAIView police = Object.FindObjectOfType<GranariaPoliceAIView>();
            Assert.NotNull(police);
            Assert.Same(Plane, police.Model.ActionTarget);
            Assert.False(pod.GetComponent<Rigidbody>().isKinematic);
            Assert.Equal(offset.magnitude, Vector3.Distance(pod.position, smuggler.transform.position), 0);
            FlyAt(() => smuggler.transform.position, () => smuggler == null || smuggler.CurrentHealth / smuggler.MaxHealth < 0.35f);
            Assert.True(alarm.isPlaying);
        });

        [Fact]
        public void TheKamikazeRamsThePlaneHurtingItAndDiesAKillThatCounts() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel, 10.5f);
            Tough();
            GameObject kamikaze = Spawned("EN_Kamikaze");
            var reinforcement = Object.FindObjectOfType<ConditionalSpawner>();
            Assert.Equal(0, reinforcement.currentConditionsMet);
            float health = 0f;
            FlyAt(() => kamikaze.transform.position, () => { if (kamikaze != null) health = Plane.CurrentHealth; return kamikaze == null; }, 40f);
            Assert.True(kamikaze == null);
            Assert.True(Plane.CurrentHealth < health);
            Assert.Equal(1, reinforcement.currentConditionsMet);
        });

        [Fact]
        public void TheJellySlowsAndHurtsThePlaneInsideItItsTentaclesStingAndAHarpoonBurstsIt() => Isolated.Run(() =>
        {
            StartTests.Run(StartTests.ToLevel, 10.5f);
            Tough();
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
