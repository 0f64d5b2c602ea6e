using Evdarel;
using Evdarel.Items;
using Evdarel.MicroMissions;
using UnityEngine;

namespace Start
{
    // The micro missions of layer 1 (Level scene), as the level's prefab holds them, each with its
    // reward, beside the launched plane's first path: a gate race to the east, locations to visit to
    // the west, and ahead a hidden entrance that shots break and a target that a shot hits for its goodie.
    public static partial class Scenes
    {
        static partial void BuildMicroMissions()
        {
            Transform level = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform;
            Transform reward = Pickup("MissionReward");
            reward.GetComponent<PickupView>().Model.LootType = Loot.LootType.MONEY;

            Mission<GateRaceMission>("GateRace", level, reward, new Vector3(100f, 0f, 60f), "GATERACE", race =>
            {
                for (int i = 0; i < 3; i++) Trigger<MMGateRelais>("Gate" + i, race, new Vector3(i * 50f, 0f, 0f), new Vector3(2f, 60f, 80f));
            });
            Mission<VisitLocationMission>("VisitLocations", level, reward, new Vector3(-250f, 0f, 35f), "VISITLOCATIONS", visit =>
            {
                for (int i = 0; i < 2; i++) Trigger<MMLocationRelais>("Location" + i, visit, new Vector3(-i * 80f, 0f, 0f), new Vector3(50f, 20f, 80f));
            });
            var hidden = Mission<HiddenEntranceMicroMission>("HiddenEntrance", level, reward, new Vector3(150f, 0f, 170f), "HIDDENENTRANCE", entrance =>
            {
                Node("Wall", entrance, typeof(MeshRenderer));
                entrance.gameObject.AddComponent<BoxCollider>().size = new Vector3(30f, 30f, 100f);
                entrance.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            });
            hidden.EntranceType = HiddenEntranceMicroMission.EntranceTypeEnum.DAMAGEBREAKABLE;
            Set(hidden, "health", 6f);
            Mission<ShootForGoodieMission>("GoodieTarget", level, reward, new Vector3(-150f, 0f, 100f), "GOODIETARGET", target =>
            {
                target.gameObject.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 40f);
                target.gameObject.AddComponent<Rigidbody>().isKinematic = true;
            });
        }

        // A mission holder in the level with its parts, its texts and its reward; the mission's Awake finds its parts.
        static T Mission<T>(string name, Transform level, Transform reward, Vector3 at, string key, System.Action<Transform> parts) where T : StandardMicroMission
        {
            var go = new GameObject(name);
            go.SetActive(false);
            go.transform.SetParent(level, false);
            go.transform.localPosition = at;
            parts(go.transform);
            var mission = go.AddComponent<T>();
            Set(mission, "missionTitleKey", "LOC_MM_" + key + "_TITLE");
            Set(mission, "missionDescriptionKey", "LOC_MM_" + key + "_DESCRIPTION");
            Set(mission, "rewardPrefab", reward);
            mission.AudioSrcObject = go.AddComponent<AudioSource>();
            // A race's clock holds still in PAUSE, as the world does.
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.SetActive(true);
            return mission;
        }

        // A part the plane flies into: a trigger box with its relay.
        static void Trigger<T>(string name, Transform mission, Vector3 at, Vector3 size) where T : Component
        {
            var go = new GameObject(name, typeof(BoxCollider), typeof(T), typeof(Actors.AI.IgnoreHook));
            go.transform.SetParent(mission, false);
            go.transform.localPosition = at;
            go.GetComponent<BoxCollider>().isTrigger = true;
            go.GetComponent<BoxCollider>().size = size;
        }
    }
}
