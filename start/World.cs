using System;
using System.Linq;
using Evdarel;
using Evdarel.Cloudicles;
using Evdarel.Cloudicles.CloudColors;
using Evdarel.Cloudicles.CloudShapes;
using Evdarel.Particles;
using UnityEngine;

namespace Start
{
    // The world's visuals in the level scene: a cloud, the particle pool's effects, the hub's props.
    public static partial class Scenes
    {
        static partial void BuildWorldVisuals()
        {
            var clouds = new GameObject("WorldClouds", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<CloudiclesSystem>();
            typeof(CloudiclesSystem).GetField("_cloudiclesData", Fields).SetValue(clouds, new CloudiclesData
            {
                ParticleLUT = ScriptableObject.CreateInstance<ColorLUT>(),
                VerticalLUT = ScriptableObject.CreateInstance<ColorLUT>(),
                CloudMaterial = new Material((Shader)null) { name = "Cloudicles" }
            });
            var box = Node("CloudBox", clouds.transform).AddComponent<BoxCloudShape>();
            box.Scale = new Vector3(40, 8, 40);
            box.Factor = 30;
            var sphere = Node("CloudSphere", clouds.transform).AddComponent<SphereCloudShape>();
            sphere.transform.localPosition = new Vector3(0, 10, 0);
            sphere.Radius = 15;
            sphere.Factor = 20;

            // The run's world may hold the spawner already; either way it gets one effect a particle type.
            var spawner = UnityEngine.Object.FindObjectOfType<ParticleSpawner>() ?? new GameObject("WorldParticleSpawner").AddComponent<ParticleSpawner>();
            spawner.allParticles = Enum.GetNames(typeof(ParticleSpawner.ParticleType))
                .Select(n => Asset(new GameObject(n, typeof(ParticleSystem), typeof(ParticlePoolObject), typeof(PoolAfterTime)))).ToArray();

            var ambient = new GameObject("HubAmbientProps").AddComponent<AmbientObjects>();
            Node("HubCrates", ambient.transform);
            Node("HubLanterns", ambient.transform);
            new GameObject("HubWindmill").AddComponent<RotateMe>().speed = 30;
        }
    }
}
