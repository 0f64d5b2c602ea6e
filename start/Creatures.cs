using Actors.ActionAI.Core;
using Evdarel;
using Evdarel.Helpers;
using Evdarel.Items;
using UnityEngine;
using Object = UnityEngine.Object;
using PersonaTypes = Evdarel.AI.Personas.Persona.PersonaTypes;

namespace Start
{
    // Creatures of the second layer's south-west (x -220..-120, z -200..-100): the old system's whale and a pirate
    // carrying an oil tank.
    public static partial class Scenes
    {
        static partial void BuildCreatures()
        {
            // The detachable mount holds the tank's part (DET_03), which its type keeps only on a tank mount.
            var mount = (GameObject)typeof(AISettings).GetField("_detachablePerfab", Fields).GetValue(Object.FindObjectOfType<AISettings>());
            var tank = Child("DET_03", mount.transform);
            var shell = tank.AddComponent<SphereCollider>();
            shell.isTrigger = true;
            shell.radius = 1.5f;
            tank.tag = "Detachable";
            tank.AddComponent<OilTank>();
            // The whale's kind turns on the player that provokes it.
            Object.FindObjectOfType<Actors.AI.FractionMatrix>().Grid2D[(int)ActorType.LargeFish].Column[(int)ActorType.Player] = true;

            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 2).transform.Find("Enemies");
            Place(enemies, new Vector3(-200f, 600f, -180f), Whale());
            Place(enemies, new Vector3(-140f, 600f, -120f), TankPirate());
        }

        // A pirate with an oil tank on its back: torn off by the harpoon, the tank falls loose and bursts on the first
        // thing it meets (a shot, a plane), throwing and hurting what is near.
        static GameObject TankPirate()
        {
            GameObject go = Pirate("EN_TankPirate", Pirate("EN_TankPirateHelper", null).transform);
            Child("DM_ME_TA", go.transform).transform.localPosition = new Vector3(0f, 0f, -8f);
            return go;
        }

        // The old system's whale (persona AI): calm until provoked, then it turns on the nearest attacker with a ram
        // (ahead, far), a sonar (ahead, near) or a jump that stamps down on the layer (at its side). It keeps to its
        // place (no pathfinder). Its hull is a body of its own on a child, whose hits the relay hands to the whale.
        static GameObject Whale()
        {
            var go = new GameObject("EN_Whale");
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 2f;
            body.mass = 20f;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<Animator>();
            var hull = Child("Hull", go.transform);
            hull.AddComponent<Rigidbody>().isKinematic = true;
            hull.AddComponent<SphereCollider>().radius = 6f;
            hull.AddComponent<CollisionRelais>();
            Child("Visibility", go.transform).AddComponent<BroadcastOnVisible>();
            Notifier(go.transform, "EN_Whale");
            var view = go.AddComponent<WhaleAIView>();
            view.Model = new WhaleAIModel
            {
                healthSystem = new HealthSystem { MaxHealth = 150f, Health = 150f }, myType = ActorType.LargeFish, personaType = PersonaTypes.WhalePersona,
                scanRange = 80f, roamingRadius = 20f, aggroRadius = 100f, NoHealthBar = true, worth = 5f,
                TravellingSpeed = 8f, AttackingSpeed = 12f, SpeedDecreasePerHarpoon = 2f, HarpoonableHealth = 40f, JumpMaintainDuration = 1f,
                RotationEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f),
            };
            view.lootManager = new LootManager { dropItems = new Loot[0] };
            Asset(go).SetActive(true);
            return go;
        }
    }
}
