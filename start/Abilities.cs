using Actors.ActionAI.Core;
using Evdarel;
using Evdarel.Effects.BlindHighlighter;
using Evdarel.Items;
using Evdarel.Particles;
using UnityEngine;

namespace Start
{
    // The plane's abilities and harpoon (Level scene): the abilities' effects as the particle pool holds them, the laser sight's
    // material, the harpoon's shot, stump, deflect and sound, and a hookable collider (on its owner's nose)
    // with a highlight on the enemies' detachable mount.
    public static partial class Scenes
    {
        static partial void BuildAbilities()
        {
            GameObject[] effects = Object.FindObjectOfType<ParticleSpawner>().allParticles;
            foreach (var type in new[] { ParticleSpawner.ParticleType.AbilityOverdriveBegin, ParticleSpawner.ParticleType.AbilityReflectBegin, ParticleSpawner.ParticleType.AbilityStandStill, ParticleSpawner.ParticleType.DaredevilRage })
                if (!effects[(int)type].GetComponent<DestroyBridge>()) effects[(int)type].AddComponent<DestroyBridge>();
            effects[(int)ParticleSpawner.ParticleType.SlowDownGas] = SlowdownGas();
            // The harpoon's deflect effect: a harpoon knocked away from what it can't stick to, which falls until its effect hides.
            var deflect = Node("DeflectedHarpoon", effects[(int)ParticleSpawner.ParticleType.HarpoonDeflect].transform, typeof(Rigidbody));
            Set(deflect.AddComponent<Evdarel.HarpoonRope.DeflectHarpoon>(), "_topParent", effects[(int)ParticleSpawner.ParticleType.HarpoonDeflect]);
            new GameObject("MaterialProvider").AddComponent<MaterialProvider>().LaserSightMaterial = new Material(Shader.Find("Standard")) { name = "LaserSight" };

            var gun = ItemManagerView.Instance.Model.harpoonPrefab.GetComponent<HarpoonGunView>();
            gun.gameObject.AddComponent<AudioSource>();
            gun.harpoonPrefab = Asset(new GameObject("HarpoonStump"));
            // The stump holds what it hooks by the rope (a fish collected by touch unhooks through it); the rope's mount turns by steps.
            gun.harpoonPrefab.AddComponent<ConstrainedRopeJoint>();
            new GameObject("HarpoonRopeMount", typeof(Assets.Scripts.Weapons.GunEffects.HarpoonSpazmConstrainer)).transform.SetParent(gun.harpoonPrefab.transform, false);
            Node("Body", gun.harpoonPrefab.transform, typeof(SphereCollider)).GetComponent<SphereCollider>().enabled = false;
            gun.shotPrefab = HarpoonShot();

            var mount = (GameObject)typeof(AISettings).GetField("_detachablePerfab", Fields).GetValue(Object.FindObjectOfType<AISettings>());
            mount.tag = "Detachable";
            var hook = mount.AddComponent<SphereCollider>();
            hook.isTrigger = true;
            hook.radius = 3f;
            new GameObject("Highlight").AddComponent<BlindHighlight>().transform.SetParent(mount.transform, false);
        }

        // The slowdown gas: a cloud whose particles report what they touch to its collider script.
        static GameObject SlowdownGas()
        {
            var go = new GameObject("SlowDownGas", typeof(ParticleSystem), typeof(ParticlePoolObject), typeof(PoolAfterTime), typeof(SlowdownGasParticleCollider));
            var gas = go.GetComponent<ParticleSystem>();
            var shape = gas.shape;
            shape.radius = 15f;
            var collision = gas.collision;
            collision.enabled = collision.sendCollisionMessages = true;
            return Asset(go);
        }

        // The harpoon's pooled shot, which sticks to fish, obstacles, enemies and their parts.
        static Transform HarpoonShot()
        {
            var shot = new GameObject("HarpoonShot");
            shot.AddComponent<Rigidbody>().useGravity = false;
            shot.AddComponent<Utils.Behaviours.Pausable>();
            shot.AddComponent<SphereCollider>().isTrigger = true;
            shot.AddComponent<HarpoonShotView>().Model = new HarpoonShotModel { speed = 2f, lifeTime = 1.5f, sticksToFish = true, sticksToObstacles = true, sticksToEnemies = true, sticksToWeapons = true };
            Asset(shot);
            var pool = new GameObject("HarpoonShotPool").AddComponent<ShotPoolView>();
            pool.Model = new ObjectPoolModel { InitalPoolSize = 2, AllowPoolExpanding = true, PoolPrefab = shot };
            pool.transform.SetParent(new GameObject("HarpoonShots").AddComponent<ShotGameStateBroadcaster>().transform);
            return shot.transform;
        }
    }
}
