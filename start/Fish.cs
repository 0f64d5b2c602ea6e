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
        // A fish's body as its prefab holds it: a trigger body that swims with its school; built inactive.
        static GameObject FishBody(string name, int school, ActorType type)
        {
            var go = new GameObject(name) { tag = "SmallFish" };
            go.SetActive(false);
            go.AddComponent<Rigidbody>().useGravity = false;
            go.AddComponent<Utils.Behaviours.Pausable>();
            var body = go.AddComponent<SphereCollider>();
            body.isTrigger = true;
            body.radius = 2f;
            var view = go.AddComponent<FishAIView>();
            view.Model = new FishAIModel { healthSystem = new HealthSystem { MaxHealth = 1f }, myType = type, scanRange = 60f, worth = 1f, fishName = name };
            go.AddComponent<AIBoidView>().Model = new AIBoidModel { Type = school, TickInterval = 0.2f, DefaultSpeed = new Vector2(10f, 20f), InitCollectRange = 100f, ScanRange = 60f };
            go.AddComponent<BoidSwimView>().Model = new BoidSwimModel();
            Node("Body", go.transform, typeof(Animator), typeof(SkinnedMeshRenderer));
            return go;
        }

        // A small fish that flees the plane.
        static FishAIView SmallFish(string name = "FI_SmallFish", int school = 1, System.Action<GameObject> parts = null)
        {
            GameObject go = FishBody(name, school, ActorType.SmallFish);
            go.AddComponent<BoidFleeView>().Model = new BoidFleeModel { FleeTypes = new[] { ActorType.Player } };
            parts?.Invoke(go);
            Asset(go).SetActive(true);
            return go.GetComponent<FishAIView>();
        }

        static void FishSpawnPoint(Transform fishes, Transform prefab, Vector3 at)
        {
            var point = new GameObject("FishSpawner" + fishes.childCount);
            point.SetActive(false);
            point.transform.SetParent(fishes, false);
            point.transform.position = at;
            var spawner = point.AddComponent<FishPlaceHolderSpawner>();
            spawner.prefab = prefab;
            spawner.activatedOnStart = false;
            point.SetActive(true);
        }

        // Each layer's "Fishes" holds a school of fish spawn points off the plane's launch path, away from the portal;
        // a secondary species fills the room that a thinned school leaves, and each layer's colour grading follows its stock.
        static partial void BuildFish()
        {
            FishAIView fish = SmallFish();
            FishAIView jelly = SmallFish("FI_Jelly", 2, JellyParts);
            ItemManagerView.Instance.Model.fishPrefabs = new[] { fish, jelly };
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
                if (layer == 2) BuildFishSpecies(fishes, fish.transform);
                else for (int i = 0; i < 8; i++)
                    FishSpawnPoint(fishes, fish.transform, new Vector3(-100f - 8f * (i / 4), 300f * layer, 8f * (i % 4) - 12f));
            }

            // The pause screen shows how much of the layer's stock is left, one bar a species.
            var panel = Node("FishPopulationPanel", Object.FindObjectOfType<PauseScreen>(true).transform);
            panel.SetActive(false);
            Wire(panel.AddComponent<FishPopulationPanel>());
            panel.SetActive(true);
        }
    }
}
