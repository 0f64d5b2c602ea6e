/*
 * Builds the level scene's world visuals: a cloud system with a box and a sphere shape, one pooled
 * effect prefab per particle type, the hub's ambient props, then the radar and the effects.
 * Private fields are filled by reflection, so renaming _cloudiclesData or an Indicator field
 * breaks this at run time rather than at compile time. The radar objects stay inactive while their
 * references are set and are switched on at the end, so their components first wake with every
 * field filled.
 */
using System;
using System.Linq;
using Evdarel;
using Evdarel.Cloudicles;
using Evdarel.Cloudicles.CloudColors;
using Evdarel.Cloudicles.CloudShapes;
using Evdarel.Particles;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The world's visuals in the level scene: a cloud, the particle pool's effects, the hub's props.
    public static partial class Scenes
    {
        static partial void BuildWorldVisuals()
        {
            var clouds = new GameObject("WorldClouds", typeof(MeshFilter), typeof(MeshRenderer)).AddComponent<CloudiclesSystem>();
            // GetField gives null if the field is renamed or not matched by Fields, and SetValue
            // then throws.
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
            // The sphere is a child of the cloud object and sits 10 units above its origin, while
            // the box stays at the origin.
            sphere.transform.localPosition = new Vector3(0, 10, 0);
            sphere.Radius = 15;
            sphere.Factor = 20;

            // The run's world may hold the spawner already; either way it gets one effect a particle type.
            var spawner = UnityEngine.Object.FindObjectOfType<ParticleSpawner>() ?? new GameObject("WorldParticleSpawner").AddComponent<ParticleSpawner>();
            // Enum.GetNames lists the names in the order of their values, so entry i of
            // allParticles is the prefab named after the i-th ParticleType.
            spawner.allParticles = Enum.GetNames(typeof(ParticleSpawner.ParticleType))
                .Select(n => Asset(new GameObject(n, typeof(ParticleSystem), typeof(ParticlePoolObject), typeof(PoolAfterTime)))).ToArray();

            var ambient = new GameObject("HubAmbientProps").AddComponent<AmbientObjects>();
            Node("HubCrates", ambient.transform);
            Node("HubLanterns", ambient.transform);
            new GameObject("HubWindmill").AddComponent<RotateMe>().speed = 30;

            BuildRadar();
            BuildEffects();
        }

        // The radar's edge arrows: world sprites placed as the main camera renders, and screen arrows on the HUD;
        // the minimap's camera draws into the texture that its panel (child 0) shows.
        static void BuildRadar()
        {
            var arrow = new GameObject("RadarIndicator");
            arrow.SetActive(false);
            var indicator = arrow.AddComponent<Indicator>();
            Sprite sprite = Sprite.Create(null, new Rect(0, 0, 32, 32), new Vector2(0.5f, 0.5f));
            // Each name must be a public instance field of Indicator. Each child is built inactive
            // and stored in the field of the same name.
            foreach (var f in new[] { "enemyIndicator", "portalIndicator", "fishIndicator", "fortuneHunter", "tutorialGoalIndicator", "playerOffScreenIndicator", "hyperFuelIndicator" })
            {
                var child = Node(f, arrow.transform, typeof(SpriteRenderer), typeof(Image));
                child.GetComponent<SpriteRenderer>().sprite = sprite;
                child.SetActive(false);
                typeof(Indicator).GetField(f).SetValue(indicator, child);
            }
            // The prefab's root stayed inactive while its children were added, and it is switched
            // on once Asset has it.
            Asset(arrow).SetActive(true);

            GameObject camera = Camera.main.gameObject;
            // The sprite radar hangs under the main camera, which also gets an
            // OnPreRenderBroadcaster. Camera.main must exist, or this line throws.
            var sprites = Node("SpriteRadar", camera.AddComponent<OnPreRenderBroadcaster>().transform, typeof(IndicatorPool));
            sprites.SetActive(false);
            sprites.GetComponent<IndicatorPool>().indicatorPrefab = indicator;
            var spriteRadar = sprites.AddComponent<SpriteRadarReceiver>();
            spriteRadar.NearColor = Color.red;
            spriteRadar.FarColor = Color.blue;
            var hud = new GameObject("RadarHud", typeof(Canvas), typeof(IndicatorPool));
            hud.SetActive(false);
            hud.GetComponent<IndicatorPool>().indicatorPrefab = indicator;
            var hudRadar = hud.AddComponent<RadarReciever>();
            hudRadar.NearColor = Color.red;
            hudRadar.FarColor = Color.blue;
            // Both hosts are switched on only now, so their components wake with the indicator
            // prefab and the colours already set.
            sprites.SetActive(true);
            hud.SetActive(true);

            var map = new GameObject("UIMiniMap", typeof(RectTransform));
            map.SetActive(false);
            // The panel is created first, so it is child 0, where RenderTarget is looked up. The
            // camera becomes child 1.
            Node("MiniMapPanel", map.transform).SetActive(false);
            var miniMap = map.AddComponent<UIMiniMap>();
            miniMap.MiniMapCamera = Node("MiniMapCamera", map.transform, typeof(Camera)).GetComponent<Camera>();
            miniMap.MiniMapCamera.orthographic = true;
            miniMap.MiniMapRenderTex = new RenderTexture(256, 256, 16);
            miniMap.RenderTarget = UI<RawImage>("RenderTarget", map.transform.GetChild(0));
            map.SetActive(true);
        }
    }
}
