using Evdarel;
using Assets.Scripts.AmplifyEvdarel;
using Evdarel.Boid.Behaviors;
using Evdarel.Fishes;
using Evdarel.Items;
using UnityEngine;

namespace Start
{
    public static partial class Scenes
    {
        // A small fish as its prefab holds it: a trigger body that swims with its school and flees the plane.
        static FishAIView SmallFish(string name = "FI_SmallFish", int school = 1)
        {
            var go = new GameObject(name) { tag = "SmallFish" };
            go.SetActive(false);
            go.AddComponent<Rigidbody>().useGravity = false;
            var body = go.AddComponent<SphereCollider>();
            body.isTrigger = true;
            body.radius = 2f;
            var view = go.AddComponent<FishAIView>();
            view.Model = new FishAIModel { healthSystem = new HealthSystem { MaxHealth = 1f }, myType = ActorType.SmallFish, scanRange = 60f, worth = 1f, fishName = name };
            go.AddComponent<AIBoidView>().Model = new AIBoidModel { Type = school, TickInterval = 0.2f, DefaultSpeed = new Vector2(10f, 20f), InitCollectRange = 100f, ScanRange = 60f };
            go.AddComponent<BoidSwimView>().Model = new BoidSwimModel();
            go.AddComponent<BoidFleeView>().Model = new BoidFleeModel { FleeTypes = new[] { ActorType.Player } };
            Node("Body", go.transform, typeof(Animator), typeof(SkinnedMeshRenderer));
            Asset(go).SetActive(true);
            return view;
        }

        // Each layer's "Fishes" holds a school of fish spawn points off the plane's launch path, away from the portal;
        // a secondary species fills the room that a thinned school leaves, and each layer's colour grading follows its stock.
        static partial void BuildFish()
        {
            FishAIView fish = SmallFish();
            FishAIView jelly = SmallFish("FI_Jelly", 2);
            ItemManagerView.Instance.Model.fishPrefabs = new[] { fish };
            Object.FindObjectOfType<SecondarySpeciesLayers>().SecondarySpecies[0].Species.Add(jelly.transform);
            for (int layer = 1; layer <= 3; layer++)
            {
                var grading = Node("PopulationLUT" + layer, null, typeof(AmplifyColorVolume));
                grading.SetActive(false);
                var lut = grading.AddComponent<PopulationLUTLerp>();
                lut.SkyLayerIndex = layer;
                lut.LUTLeft = new Texture2D(1024, 32, TextureFormat.ARGB32, false);
                lut.LUTRight = new Texture2D(1024, 32, TextureFormat.ARGB32, false);
                grading.SetActive(true);
                Transform fishes = GameObject.Find(GameModeSettings.Current.LevelPrefix + layer).transform.Find("Fishes");
                for (int i = 0; i < 8; i++)
                {
                    var point = new GameObject("FishSpawner" + i);
                    point.SetActive(false);
                    point.transform.SetParent(fishes, false);
                    point.transform.position = new Vector3(-100f - 8f * (i / 4), 300f * layer, 8f * (i % 4) - 12f);
                    var spawner = point.AddComponent<FishPlaceHolderSpawner>();
                    spawner.prefab = fish.transform;
                    spawner.activatedOnStart = false;
                    point.SetActive(true);
                }
            }

            // The pause screen shows how much of the layer's stock is left, one bar a species.
            var panel = Node("FishPopulationPanel", Object.FindObjectOfType<PauseScreen>(true).transform);
            panel.SetActive(false);
            Wire(panel.AddComponent<FishPopulationPanel>());
            panel.SetActive(true);
        }
    }
}
