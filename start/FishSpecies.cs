using System;
using System.Linq;
using Evdarel;
using Evdarel.Boid.Behaviors;
using Evdarel.Boid.Behaviors.SecondaryFishes;
using Evdarel.Fishes;
using Evdarel.Items;
using UnityEngine;

namespace Start
{
    // The second layer's species, each a school of its own kind carrying the behaviours that it is
    // written with, placed by the layer's fish spawners; an island rock that the turtles keep to;
    // and the secondary species' parts on the jelly: tentacles, a push on touch and a glow that
    // outlives it.
    public static partial class Scenes
    {
        // A behaviour with its model, as the prefab's inspector holds it.
        static T Behaviour<T>(GameObject fish) where T : Component
        {
            T behaviour = fish.AddComponent<T>();
            var model = typeof(T).GetField("Model");
            if (model.GetValue(behaviour) == null) model.SetValue(behaviour, Activator.CreateInstance(model.FieldType));
            return behaviour;
        }

        // Swims a random course: a heading now and then, steered off obstacles, at a speed that changes.
        static void Wanders(GameObject fish)
        {
            Behaviour<BoidObstableRaycasterView>(fish);
            Behaviour<BoidObstacleAvoidanceView>(fish);
            Behaviour<BoidRandomRotationView>(fish).Model.rndRotChangeInterval = new Vector2(1f, 3f);
            Behaviour<BoidSpeedChangeView>(fish).Model.rndSpeedChangeInterval = new Vector2(1f, 2f);
        }

        static GameObject Species(string name, int school, ActorType type, Action<GameObject> carry)
        {
            GameObject go = FishBody(name, school, type);
            carry(go);
            Asset(go).SetActive(true);
            return go;
        }

        static void BuildFishSpecies(Transform fishes, Transform smallFish)
        {
            var fire = Species("FI_FireFish", 3, ActorType.SmallFish, go =>
            {
                var flee = Behaviour<BoidFleeFiretrail>(go);
                flee.Model.FleeTypes = new[] { ActorType.Player };
                flee.FireTrail = Node("FireTrail", go.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
                Wanders(go);
                Behaviour<BoidMergeView>(go);
                Behaviour<BoidSeparateView>(go).Model.minBoidsInSwarm = 2;
            });
            var shy = Species("FI_ShyFish", 4, ActorType.SmallFish, go => Behaviour<BoidFleeFromFightsView>(go).Model.FleeTypes = new[] { ActorType.Player });
            var puffer = Species("FI_PufferFish", 5, ActorType.MediumFish, go =>
            {
                Behaviour<BoidFleeOnBump>(go).Model.FleeTypes = new[] { ActorType.Player };
                go.GetComponent<Collider>().isTrigger = false;
                go.GetComponent<FishAIView>().Model.healthSystem.MaxHealth = 20f;
            });
            var turtle = Species("FI_SeaTurtle", 6, ActorType.MediumFish, go =>
            {
                var hide = Behaviour<BoidSeaTurtleView>(go);
                hide.Model.FleeTypes = new[] { ActorType.Player };
                hide.BoidAnimator = go.GetComponentInChildren<Animator>(true);
                go.GetComponent<FishAIView>().Model.healthSystem.MaxHealth = 20f;
                Behaviour<BoidIslandObsessionView>(go);
            });
            var rammer = Species("FI_RamFish", 7, ActorType.MediumFish, go =>
            {
                BoidRammerModel ram = Behaviour<BoidRammerView>(go).Model;
                (ram.attackDist, ram.attackAngle, ram.rotationMultiplier, ram.attackCooldown) = (60f, 60f, 2f, 3f);
                (ram.ramBehavior, ram.attackFollowSpeed, ram.attackEvadeSpeed, ram.ramDamage) = (BoidRammerModel.RamBehavior.SWIMAWAYAFTERRAM, new Vector2(30f, 40f), new Vector2(20f, 30f), 2f);
                (ram.bumpStrength, ram.swimAwayTime, ram.giveUpTime) = (50f, 2f, 5f);
                go.GetComponent<FishAIView>().Model.healthSystem.MaxHealth = 20f;
            });
            var spitter = Species("FI_SpitFish", 8, ActorType.MediumFish, go =>
            {
                var spit = Behaviour<BoidSpitView>(go);
                (spit.Model.attackDist, spit.Model.attackAngle, spit.Model.shootAngle, spit.Model.abortDist, spit.Model.fireRate) = (80f, 90f, 30f, 10f, 1f);
                spit.Model.alignment = 1f;
                var shot = new GameObject("FI_SpitShot") { tag = "Shot" };
                shot.AddComponent<Rigidbody>().useGravity = false;
                shot.AddComponent<SphereCollider>().isTrigger = true;
                shot.AddComponent<StandardShotView>().Model = new StandardShotModel { speed = 2f, lifeTime = 2f, damage = 2f };
                spit.shotPrefab = Asset(shot);
            });
            var whale = Species("FI_LureWhale", 9, ActorType.LargeFish, go =>
            {
                var lure = Behaviour<BoidAttractorView>(go);
                typeof(BoidAttractorModel).GetField("_maxAttractedFishes", Fields).SetValue(lure.Model, 4);
                typeof(BoidAttractorModel).GetField("_attractedActors", Fields).SetValue(lure.Model, new[] { ActorType.SmallFish });
            });
            var salp = Species("FI_Salp", 10, ActorType.SmallFish, go => Behaviour<BoidSalpChain>(go).Model.MergeRadius = 8f);

            // The turtles' island, an obstacle off the layer's middle.
            var rock = new GameObject("Island") { tag = "Rock", layer = (int)Evdarel.Tooling.Layer.Wall };
            rock.transform.SetParent(fishes.parent, false);
            rock.transform.position = new Vector3(150f, 600f, -150f);
            rock.AddComponent<BoxCollider>().size = new Vector3(20f, 20f, 20f);
            rock.AddComponent<DrawGizmoByString>();

            void School(GameObject prefab, Vector3 at, int count, float spacing = 6f)
            {
                for (int i = 0; i < count; i++) FishSpawnPoint(fishes, prefab.transform, at + spacing * new Vector3(i % 3, 0f, i / 3));
            }
            School(fire, new Vector3(60f, 600f, 0f), 5);
            School(whale, new Vector3(80f, 600f, 20f), 1);
            School(smallFish.gameObject, new Vector3(100f, 600f, 0f), 3);
            School(shy, new Vector3(100f, 600f, 100f), 3);
            School(puffer, new Vector3(-100f, 600f, 150f), 2);
            School(turtle, new Vector3(130f, 600f, -130f), 2);
            School(rammer, new Vector3(40f, 600f, -120f), 2, 40f);
            School(spitter, new Vector3(-40f, 600f, -140f), 2, 40f);
            School(salp, new Vector3(-60f, 600f, -100f), 3);
            // Each species' prefab, found by its name where a crashing plane loses a fish.
            ItemManagerView.Instance.Model.fishPrefabs = ItemManagerView.Instance.Model.fishPrefabs.Concat(new[] { fire, whale, shy, puffer, turtle, rammer, spitter, salp }.Select(f => f.GetComponent<FishAIView>())).ToArray();
        }

        // The secondary jelly trails tentacles of jointed segments, is pushed off what touches it, and
        // its glow lingers where it died.
        static void JellyParts(GameObject jelly)
        {
            // It swims by its course, not its body: the water's drag stills a push from what touches it.
            jelly.GetComponent<Rigidbody>().drag = 20f;
            var tentacleRoot = Node("Tentacles", jelly.transform, typeof(LineRenderer));
            // They trail behind the bell, clear of the touch that pushes it, whichever way it swims.
            tentacleRoot.transform.localPosition = Vector3.back * 5f;
            var joint = new GameObject("TentacleJoint");
            joint.AddComponent<Rigidbody>().useGravity = false;
            joint.AddComponent<ConfigurableJoint>();
            var tentacle = tentacleRoot.AddComponent<Tentacle>();
            typeof(Tentacle).GetField("_jointPrefab", Fields).SetValue(tentacle, Asset(joint).transform);
            // The editor builds the segments into the prefab.
            tentacle.CreateTentacle();
            var touch = Node("Touch", jelly.transform, typeof(SphereCollider), typeof(MoveOnTouch));
            touch.GetComponent<SphereCollider>().isTrigger = true;
            touch.GetComponent<SphereCollider>().radius = 3f;
            Node("Glow", jelly.transform, typeof(DetachParticlesOnDeath), typeof(ParticleSystem));
        }
    }
}
