using System.Collections.Generic;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Sensors;
using Actors.ActionAI;
using Actors.ActionAI.Core.AIMisc;
using Actors.AI;
using Assets.Scripts.Actors.ActionAI.Core.AIMisc;
using Evdarel;
using Evdarel.AI.Abilities;
using NodeCanvas.Framework;
using UnityEngine;
using UnityEngine.Events;
using PersonaTypes = Evdarel.AI.Personas.Persona.PersonaTypes;

namespace Start
{
    // The AI's parts and abilities on the enemies they are written for (Level scene), in the south-west of layer 1:
    // a stinging jelly, a kamikaze that it calls for help, an alarm tower put up after the player's first kill of a plane,
    // the smuggler that the tower calls and the police that the smuggler calls. Only the jelly stands there from the start:
    // the others come by play, so the level's other enemies go on as before until the player fights here.
    public static partial class Scenes
    {
        static partial void BuildAIParts()
        {
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("Enemies");
            var matrix = Object.FindObjectOfType<FractionMatrix>();
            matrix.Grid2D[(int)ActorType.GranariaPolice].Column[(int)ActorType.Player] = matrix.Grid2D[(int)ActorType.Player].Column[(int)ActorType.GranariaPolice] = true;

            // The police: a helper that chases whoever hit the one who called it, and dives away when it has no one to chase;
            // the harpoon passes through it.
            GameObject police = Enemy<GranariaPoliceAIView, GranariaPoliceAIModel>("EN_Police", PersonaTypes.AggresivePlanePersona, true, m =>
            {
                m.myType = ActorType.GranariaPolice;
                m.DiveTransitionDuration = 1f;
                m.DeleteAfterDive = true;
            });
            police.AddComponent<IgnoreHook>();

            // The smuggler: the tower's helper; below half health it calls the police, below a third its alarm sounds;
            // it picks up what it flies through, dives when full or after a minute, tows a cargo pod and carries spore pods
            // that multiply (made further down).
            GameObject smuggler = Pirate("EN_PodSmuggler", police.transform);
            Object.DestroyImmediate(smuggler.GetComponent<HelpRequesterHitCount>());
            HelpBelowHalfHealth(smuggler, police.transform);
            var alarm = Node("LowHealthAlarm", smuggler.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            alarm.clip = AudioClip.Create("Alarm", 44100, 1, 44100, false);
            alarm.loop = true;
            var low = smuggler.AddComponent<EventOnLowHealth>();
            Set(low, "_lowHealthPercent", 0.35f);
            var lowHealth = new UnityEvent();
            lowHealth.AddListener(alarm.Play);
            Set(low, "_lowHealth", lowHealth);
            Set(smuggler.AddComponent<LootCollector>(), "_maxCarriedLoot", 3);
            Set(smuggler.AddComponent<DiveAfterTime>(), "_diveTime", 60f);
            var pod = Node("CargoPod", smuggler.transform, typeof(Rigidbody), typeof(AIRigidbodyActivator));
            pod.transform.localPosition = new Vector3(0f, -3f, -6f);
            pod.GetComponent<Rigidbody>().useGravity = false;
            Set(pod.AddComponent<CopyMovement>(), "_parentTo", smuggler.transform);

            // The kamikaze: a rusher that rams its foe, hurting it and dying of it; the jelly and the tower call it.
            GameObject kamikaze = Enemy<Evdarel.RusherAI.RusherAIView, Evdarel.RusherAI.RusherAIModel>("EN_Kamikaze", PersonaTypes.KamikazePlanePersona, false, m =>
            {
                m.scanRange = 50f;
                m.roamingRadius = 15f;
                // It dares all the way in: a rusher's distance to keep would hold it off the plane it is to ram.
                m.DareDistance = m.MinDareDistance = m.ScareMultiplier = 0f;
            });
            var ram = kamikaze.AddComponent<SphereCollider>();
            ram.isTrigger = true;
            ram.radius = 4f;
            kamikaze.AddComponent<BumpDamage>();
            kamikaze.AddComponent<DieOnBumpActor>();

            // The alarm tower: a fixed pirate post, hidden while its agent rests (out of the camera's range). A foe near it
            // sets off its light and siren and brings drones; it fires a ring of shots at a foe close by; hit twice it calls a
            // kamikaze, below half health the smuggler; the player is told of it as they come near.
            GameObject tower = Pirate("EN_AlarmTower", kamikaze.transform);
            HelpBelowHalfHealth(tower, smuggler.transform);
            tower.GetComponent<AISkyActor>().Model.healthSystem.MaxHealth = 80f;
            tower.GetComponent<Rigidbody>().isKinematic = true;
            Object.DestroyImmediate(tower.GetComponent<DiveBelowHealth>());
            tower.AddComponent<AIGameObjectActivator>();
            var siren = Node("Alarm", tower.transform, typeof(AudioSource), typeof(AlarmTower));
            siren.GetComponent<AudioSource>().clip = AudioClip.Create("Siren", 44100, 1, 44100, false);
            siren.GetComponent<AudioSource>().loop = true;
            var towerAlarm = siren.GetComponent<AlarmTower>();
            Set(towerAlarm, "_spawnFX", Node("SpawnFX", siren.transform));
            siren.transform.Find("SpawnFX").gameObject.SetActive(false);
            Set(towerAlarm, "_flashingLight", Node("Light", siren.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>());
            Set(towerAlarm, "_flashColors", new Gradient());
            Set(towerAlarm, "_audioSource", siren.GetComponent<AudioSource>());
            Set(towerAlarm, "_alarmRadius", 30f);
            Set(towerAlarm, "_alarmFleeRadius", 30f);
            Set(towerAlarm, "_timeBetweenSpawns", 1f);
            Set(towerAlarm, "_spawnDelay", 0.5f);
            var ring = tower.AddComponent<ShootOnEnemyNear>();
            Set(ring, "_attackRadius", 30f);
            Set(ring, "_shotPrefab", enemyShot.gameObject);
            Set(ring, "_enemyLayers", (LayerMask)~0);
            var notice = tower.AddComponent<NearNotifier>();
            notice.Message = "ALARM_TOWER_NEAR";
            notice.VisibilityRadius = 80f;
            notice.ShowDuration = 3f;
            // The smuggler's spore pod: now and then it splits off another, up to the spawner's limit; each new pod drifts off.
            var spore = new GameObject("SporePod", typeof(Rigidbody), typeof(SphereCollider), typeof(MultiplyAbility));
            spore.SetActive(false);
            spore.GetComponent<Rigidbody>().useGravity = false;
            spore.GetComponent<Rigidbody>().drag = 2f;
            spore.GetComponent<SphereCollider>().isTrigger = true;
            Set(spore.GetComponent<MultiplyAbility>(), "_spawnType", LimitedSpawnerType.Jellyfish);
            Set(spore.GetComponent<MultiplyAbility>(), "_multiplyChance", 0.5f);
            Set(spore.AddComponent<MoveOnSpawn>(), "_force", 4f);
            Asset(spore).SetActive(true);
            var pods = new GameObject("SporePods");
            pods.SetActive(false);
            var limit = pods.AddComponent<LimitedSpawner>();
            Set(limit, "_prefabs", new[] { spore });
            Set(limit, "_limit", 4);
            Set(limit, "_spawnerType", LimitedSpawnerType.Jellyfish);
            pods.SetActive(true);
            var mother = Object.Instantiate(spore, smuggler.transform);
            mother.name = "SporePod";
            Object.DestroyImmediate(mother.GetComponent<MoveOnSpawn>());
            mother.transform.localPosition = new Vector3(0f, 0f, -12f);

            // After the player's first kill of a plane the alarm tower is put up in the south-west while it is out of sight: its two
            // places lie further apart north to south than the camera sees (about 240 with the spawner's margin), so one is unseen.
            var reinforcement = new GameObject("TowerSpawner");
            reinforcement.SetActive(false);
            reinforcement.transform.SetParent(enemies, false);
            reinforcement.transform.position = new Vector3(-190f, 300f, -155f);
            var conditional = reinforcement.AddComponent<ConditionalSpawner>();
            conditional.prefab = tower.transform;
            conditional.nrOfConditionsNeeded = 1;
            conditional.spawnPositions = new[] { new Vector3(-150f, 300f, -20f), new Vector3(-45f, 300f, -265f) };
            reinforcement.SetActive(true);

            // The jelly: a still turret-like body held by its hoist (gone when the body is); flown into, it slows and hurts the
            // plane while inside, its tentacles sting on touch, a harpoon hooked into it bursts it; shot twice it calls a kamikaze.
            var jelly = new GameObject("EN_Jelly", typeof(HoistedSkyActor));
            jelly.SetActive(false);
            GameObject body = Object.Instantiate(Enemy<TurretAIView, TurretAIModel>("JellyBody", PersonaTypes.TurretPersona, false, m =>
            {
                m.Helpers = new[] { kamikaze.transform };
                m.CanRequestHelp = true;
                m.HitsToHelp = 2;
            }), jelly.transform);
            body.name = "JellyBody";
            body.GetComponent<Rigidbody>().isKinematic = true;
            // Its bell is its one collider, soft: what meets the jelly meets it once.
            var bell = body.GetComponent<SphereCollider>();
            bell.isTrigger = true;
            bell.radius = 8f;
            body.AddComponent<SlowDownBumpAbility>();
            body.AddComponent<HurtOnOverlap>();
            body.AddComponent<DieOnHook>();
            // The tentacles hang beside the body under the hoist, so their touch is theirs alone, not the body's.
            var tentacles = Node("Tentacles", jelly.transform, typeof(SphereCollider), typeof(HurtOnTouch));
            tentacles.transform.localPosition = new Vector3(0f, 0f, -12f);
            tentacles.GetComponent<SphereCollider>().isTrigger = true;
            tentacles.GetComponent<SphereCollider>().radius = 4f;
            Asset(jelly).SetActive(true);
            Place(enemies, new Vector3(-165f, 300f, -125f), jelly);

            // Below half health the enemy calls its helper; its sensor remembers who bumped into it as well as who shot it.
            static void HelpBelowHalfHealth(GameObject enemy, Transform helper)
            {
                Set(enemy.AddComponent<HelpRequesterHealth>(), "_helpers", new[] { helper });
                enemy.GetComponent<Blackboard>().AddVariable("BumpedBy", typeof(List<Transform>));
                Set(enemy.transform.Find("Sensors").gameObject.AddComponent<HitByActorSensor>(), "_memoryBumpLast", "BumpedBy");
            }
        }
    }
}
