using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.Coop;
using Evdarel.Items;
using UnityEngine;
using UnityEngine.UI;

namespace Start
{
    // The co-op modes: the zeppelin hangar and its player manager (Menus scene); the zeppelin with its crew stations,
    // the co-op waves and the arcade second player's joiner (Level scene).
    public static partial class Scenes
    {
        static partial void BuildCoopScreens()
        {
            new GameObject("ZeppelinCoopPlayerManager").AddComponent<ZeppelinCoopPlayerManager>();
            var canvas = Screen("ZeppelinHangarCanvas", GameModel.State.ZEPPELIN_HANGAR);
            var go = Node("ZeppelinHangarPanel", Content(canvas));
            go.SetActive(false);
            var hangar = go.AddComponent<ZeppelinHangarPanel>();
            Color[] colors = { Color.red, Color.blue, Color.green, Color.yellow };
            var slots = new ZeppelinPlayerRegistrar[4];
            for (int i = 0; i < 4; i++)
            {
                slots[i] = Wire(Node("P" + (i + 1), go.transform).AddComponent<ZeppelinPlayerRegistrar>());
                typeof(ZeppelinPlayerRegistrar).GetField("myPlayerID", Fields).SetValue(slots[i], i);
                slots[i].PlayerColor = slots[i].PlayerSubColor = colors[i];
            }
            hangar.P1 = slots[0]; hangar.P2 = slots[1]; hangar.P3 = slots[2]; hangar.P4 = slots[3];
            Buttons(hangar, "ButtonStartLevel", "ButtonBack");
            hangar.LaunchButton = go.transform.Find("ButtonStartLevel").gameObject;
            hangar.LaunchButton.SetActive(false);
            Node("ControllerStarter", go.transform, typeof(Assets.SwitchCoopControllerStarter)).SetActive(false);
            go.SetActive(true);

            // The zeppelin's launch clip sets its bridge's flags as the scene's animation would.
            const float seconds = 3f;
            var launch = Object.FindObjectOfType<LaunchAnimationManager>(true);
            launch.startAnimCoop.clip.length = seconds;
            launch.startAnimCoop.clip.SetCurve("", typeof(LaunchAnimatorBridge), "running", AnimationCurve.Linear(0f, 1f, seconds, 1f));
            launch.startAnimCoop.clip.SetCurve("", typeof(LaunchAnimatorBridge), "finished", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(seconds - 0.01f, 0f), new Keyframe(seconds, 1f)));
            launch.startAnimCoop.gameObject.AddComponent<LaunchAnimatorBridge>().myLaunch = launch;
            // The HUD shows through the zeppelin's rise too; a player's panel holds a frame, the station's name and a swatch.
            var game = Object.FindObjectOfType<GameScreen>(true);
            game.GetComponentInParent<UICanvas>(true).ActivationStates.Add(GameModel.State.ZEPPELIN_LEVEL_RISE);
            game.TempPanel.gameObject.SetActive(false);
            foreach (RectTransform panel in new[] { game.P1Panel, game.P2Panel, game.P3Panel, game.P4Panel })
            {
                Node("Frame", panel, typeof(Image));
                Node("Station", panel, typeof(Text));
                Node("Swatch", Node("Color", panel).transform, typeof(Image));
            }
        }

        // Layer of the crew stations, so an empty station's pointer ray finds them and not the hull.
        const int StationLayer = 12, ShieldSlotLayer = 13;

        static partial void BuildCoop()
        {
            ItemManagerView.Instance.Model.CoOpPlayer = CoopZeppelin();

            // A wave of three drones every 5 s on layer 1 (in the zeppelin's runs only), off a screen edge.
            var waves = Node("WaveCoopSpawner", GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform);
            waves.SetActive(false);
            var spawner = waves.AddComponent<WaveCoopSpawner>();
            var formation = ScriptableObject.CreateInstance<WaveFormation>();
            formation.Positions = new List<Vector3> { new Vector3(-10f, 0f, 0f), Vector3.zero, new Vector3(10f, 0f, 0f) };
            GameObject drone = Drone("WaveDrone");
            typeof(WaveCoopSpawner).GetField("_spawnLayer", Fields).SetValue(spawner, 1);
            typeof(WaveCoopSpawner).GetField("_spawnTime", Fields).SetValue(spawner, 5f);
            typeof(WaveCoopSpawner).GetField("_sequences", Fields).SetValue(spawner, new List<WaveSequence> { new WaveSequence { Formation = formation, Spawn = new List<GameObject> { drone, drone, drone } } });

            // The arcade second player's joiner, on the run's HUD while a plane (not the zeppelin) flies.
            var game = Object.FindObjectOfType<GameScreen>(true);
            var arcade = Node("Arcade", game.transform).AddComponent<PlayerStyleDependentGameObject>();
            arcade.AllowedPlayerStyles = new List<PlayerStyleEnum> { PlayerStyleEnum.SINGLEPLAYER_DEFAULT, PlayerStyleEnum.ARCADE_COOP };
            arcade.Target = Node("Player2CoopJoiner", arcade.transform, typeof(Player2CoopJoiner));
        }

        // The zeppelin prefab (ItemManagerModel.CoOpPlayer): a hull with four seats (empty stations, one a player,
        // stacked so each seat's pointer sweeps the same ring) and the crew stations around them. A seat's pointer
        // (its arrow on a canvas lying flat) points along -x for stick up, +z for right, +x for down, -z for left.
        static GameObject CoopZeppelin()
        {
            var go = new GameObject("Zeppelin") { tag = "Player" };
            go.SetActive(false);
            var body = go.AddComponent<Rigidbody>();
            body.useGravity = false;
            body.drag = 5f;
            go.AddComponent<Utils.Behaviours.Pausable>();
            go.AddComponent<SphereCollider>().radius = 8f;
            var movement = go.AddComponent<MovementView>();
            movement.Model = new MovementModel();
            movement.shipModelTurner = Node("ShipModelTurner", go.transform);
            movement.shipModelSwayer = Node("ShipModelSwayer", movement.shipModelTurner.transform);
            var view = go.AddComponent<PlayerCoopView>();
            view.Model = new PlayerCoopModel { healthSystem = new HealthSystem(), myType = ActorType.Player };
            view.Model.healthSystem.MaxHealth = view.Model.healthSystem.Health = 100f;
            view.shipModel = movement.shipModelTurner.transform;
            view.FuelPerLevel = new[] { 3, 3, 3, 3, 3, 3 };
            view.FillEasing = view.AscendOffsetEasing = view.AscendRiseEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            view.HyperFuelColorLerp = new Gradient();
            view.AscendHelperPrefab = AscendHelper();
            Transform deck = Node("Deck", go.transform).transform;
            var seats = new BaseStation[4];
            for (int i = 0; i < 4; i++)
            {
                var seat = Station<EmptyStation>("EmptyStationP" + (i + 1), deck, new Vector3(0f, 2f * i, 0f));
                seat.MyArrow = Pointer(seat.transform);
                Node("TakeOverRing", seat.MyArrow.transform, typeof(Image));
                seat.rayMask = 1 << StationLayer;
                seat.JumpParabel = seat.JumpEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
                seats[i] = Wire(seat);
                seat.PlayerTrail.gameObject.SetActive(false);
            }
            view.EmptyStationP1 = seats[0]; view.EmptyStationP2 = seats[1]; view.EmptyStationP3 = seats[2]; view.EmptyStationP4 = seats[3];

            var engine = Station<EngineStation>("EngineStation", deck, new Vector3(15f, 0f, 0f));
            // Its gauge (the fill's canvas, shown while the station is manned) sits in the canvas that follows the station.
            engine.EngineFill = Node("Fill", Node("Gauge", Node("EngineCanvas", engine.transform, typeof(Canvas)).transform, typeof(Canvas)).transform, typeof(Image)).GetComponent<Image>();
            engine.EngineCurve = engine.BoostTransitionEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            engine.Propeller = new Transform[0];
            engine.EnginePfx = engine.BoostPfx = new ParticleSystem[0];
            view.EngineStation = Wire(engine);

            var rudder = Station<RudderStation>("RudderStation", deck, new Vector3(-15f, 0f, 0f));
            typeof(RudderStation).GetField("rudderVisual", Fields).SetValue(rudder, Node("RudderVisual", Node("RudderCanvas", rudder.transform, typeof(Canvas)).transform).transform);
            rudder.Engine = engine;
            view.RudderStation = Wire(rudder);

            view.LeftTurretStation = Turret(deck, "LeftTurretStation", new Vector3(0f, 0f, 15f));
            view.RightTurretStation = Turret(deck, "RightTurretStation", new Vector3(0f, 0f, -15f));

            var harpoon = Station<HarpoonStation>("HarpoonStation", deck, new Vector3(15f, 0f, -15f));
            harpoon.Harpoon = Object.Instantiate(ItemManagerView.Instance.Model.harpoonPrefab.gameObject, harpoon.transform).GetComponent<HarpoonGunView>();
            view.HarpoonStation = Wire(harpoon);

            var bomb = Station<SmartBombStation>("SmartBombStation", deck, new Vector3(15f, 0f, 15f));
            bomb.SmartBombs = new SmartBombType[0];
            bomb.SmartBombRotator = Node("SmartBombRotator", bomb.transform, typeof(RotateMeByAxis));
            Node("SmartBombCanvas", bomb.transform, typeof(Canvas));
            view.SmartBombStation = Wire(bomb);

            // The shield station builds shields on its slot, which its pointer finds (stick up: -x) on a layer of its own.
            var shield = Station<ShieldStation>("ShieldStation", deck, new Vector3(-15f, 0f, 15f));
            shield.TimerFill = Node("Fill", Node("Timer", shield.transform).transform, typeof(Image)).GetComponent<Image>();
            shield.ShieldHighlighter = Node("ShieldHighlighter", shield.transform);
            shield.ShieldHighlighter.AddComponent<ShieldHighlighter>().InteractionButton = Prompt("InteractionButton", RewiredConsts.Action.Submit);
            shield.ShieldHighlighter.GetComponent<ShieldHighlighter>().InteractionButton.transform.SetParent(shield.ShieldHighlighter.transform, false);
            shield.SubmitButtonPrefab = Asset(Prompt("SubmitButton", RewiredConsts.Action.Submit));
            shield.InteractButtonPrefab = Asset(Prompt("InteractButton", RewiredConsts.Action.Interact));
            shield.MyArrow = Pointer(shield.transform);
            var slot = Node("ShieldSlot", go.transform, typeof(BoxCollider));
            slot.layer = ShieldSlotLayer;
            slot.transform.localPosition = new Vector3(-25f, 0f, 15f);
            slot.GetComponent<BoxCollider>().size = new Vector3(4f, 4f, 4f);
            Node("Locator", slot.transform);
            shield.ShieldPositions = new Collider[] { slot.GetComponent<BoxCollider>() };
            shield.rayMask = 1 << ShieldSlotLayer;
            shield.ShieldPrefab = ShieldPrefab();
            shield.gearRunEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            shield.gameObject.AddComponent<AudioSource>();
            view.ShieldStation = Wire(shield);

            // The stations' gauges stay level as the zeppelin turns: decoupled as the level starts, each follows its station.
            foreach (BaseStation station in new BaseStation[] { engine, rudder, bomb })
            {
                var gauge = station.GetComponentInChildren<Canvas>(true).gameObject.AddComponent<DecoupleAndFollow>();
                gauge.Owner = view;
                gauge.AutoDecouple = true;
            }

            Asset(go);
            go.SetActive(true);
            return go;
        }

        static T Station<T>(string name, Transform deck, Vector3 at) where T : BaseStation
        {
            var go = Node(name, deck);
            go.transform.localPosition = at;
            typeof(BaseStation).GetField("myRing", Fields).SetValue(go.AddComponent<T>(), Node("Ring", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
            if (typeof(T) != typeof(EmptyStation))
            {
                go.layer = StationLayer;
                var box = go.AddComponent<BoxCollider>();
                box.isTrigger = true;
                box.size = new Vector3(6f, 20f, 6f);
            }
            return go.GetComponent<T>();
        }

        // A turret station holding the run's machine gun.
        static TurretStation Turret(Transform deck, string name, Vector3 at)
        {
            var turret = Station<TurretStation>(name, deck, at);
            turret.WeaponID = "WE_MachineGun";
            // Its levels, each reached by the stars its turret's shots pick up.
            turret.Levels = new[]
            {
                new TurretLevel { WeaponID = "WE_MachineGun", AmountOfStarsForNextLevel = 1 },
                new TurretLevel { WeaponID = "WE_Shotgun", AmountOfStarsForNextLevel = 2 },
                new TurretLevel { WeaponID = "WE_Rocket", AmountOfStarsForNextLevel = 3 },
            };
            var star = new GameObject("Star");
            Node("Empty", star.transform);
            Node("Found", star.transform);
            turret.StarPrefab = Asset(star);
            Node("AngleCanvas", turret.transform, typeof(Canvas));
            typeof(TurretStation).GetField("angelCanvas", Fields).SetValue(turret, turret.transform.Find("AngleCanvas").GetComponent<Canvas>());
            return Wire(turret);
        }

        // A station's pointer: an arrow on a canvas lying flat.
        static Image Pointer(Transform station)
        {
            Transform canvas = Node("ArrowCanvas", station, typeof(Canvas)).transform;
            canvas.localRotation = Quaternion.Euler(90f, 0f, 0f);
            return Node("Arrow", canvas, typeof(Image)).GetComponent<Image>();
        }

        // A button prompt of the co-op controls.
        static GameObject Prompt(string name, int action)
        {
            var go = Node(name, null, typeof(Image));
            go.AddComponent<VisualButtonDisplay>().SetActionID(action);
            return go;
        }

        static GameObject ShieldPrefab()
        {
            // A wall on its slot's side that takes the shots coming at the zeppelin.
            var go = new GameObject("CoopShield", typeof(BoxCollider)) { tag = Evdarel.Tooling.Tags.CoopShield };
            var wall = go.GetComponent<BoxCollider>();
            wall.isTrigger = true;
            wall.size = new Vector3(2f, 20f, 30f);
            var shield = go.AddComponent<CoopShield>();
            shield.ShieldLevels = new[] { Node("Level1", go.transform), Node("Level2", go.transform), Node("Level3", go.transform) };
            return Asset(go);
        }

        // The helper that carries the zeppelin up a layer; its clip's event (DeparentPlayer) comes from the stand-in below.
        static GameObject AscendHelper()
        {
            var go = new GameObject("ZeppelinAscendHelper");
            go.SetActive(false);
            Node("Anchor", go.transform);
            go.AddComponent<Animator>().enabled = false;
            var helper = go.AddComponent<ZeppelinAscendHelper>();
            helper.RiseEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            helper.RiseDuration = 3f;
            // The cut-scene's clip lasts 5 s at speed 1 (the helper scales its speed to RiseDuration); its event ends it.
            var clipEvent = go.AddComponent<AnimationEventStandIn>();
            clipEvent.Time = 5f;
            clipEvent.Function = "DeparentPlayer";
            Asset(go);
            go.SetActive(true);
            return go;
        }
    }

    // Stands in for an animation event of the Animator on this object: once the Animator plays (is enabled), the
    // named function is sent to the object at the clip's time (played at the Animator's speed), as the engine sends an event's function.
    public class AnimationEventStandIn : MonoBehaviour
    {
        public float Time;
        public string Function;
        float _played;

        void Update()
        {
            if (!GetComponent<Animator>().enabled) return;
            _played += UnityEngine.Time.deltaTime * GetComponent<Animator>().speed;
            if (_played < Time) return;
            enabled = false;
            SendMessage(Function);
        }
    }
}
