// Stand-in for Rewired's ReInput and its Input Manager (Rewired plug-in stand-in): players and actions
// from RewiredConsts, the controllers and their status events, and a hidden object that takes the
// players' values once a frame, runs the input mappers and calls the input event delegates.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rewired.Data;
using UnityEngine;

namespace Rewired
{
    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public int controllerId { get; }

        internal ControllerStatusChangedEventArgs(int controllerId)
        {
            this.controllerId = controllerId;
        }
    }

    public static class ReInput
    {
        const int SystemPlayerId = 9999999;
        static InputManagerPump pump;
        internal static readonly List<InputMapper> mappers = new List<InputMapper>();

        public static bool isReady => true;
        public static MappingHelper mapping { get; }
        public static ControllerHelper controllers { get; }
        public static UserDataStore userDataStore { get; } = new UserDataStore();
        public static PlayerHelper players
        {
            get
            {
                EnsurePump();
                return playerHelper;
            }
        }
        static readonly PlayerHelper playerHelper;

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        static ReInput()
        {
            mapping = new MappingHelper();
            controllers = new ControllerHelper();
            playerHelper = new PlayerHelper();
            var player0 = playerHelper.GetPlayer(0);
            Assign(player0, controllers.Keyboard);
            Assign(player0, controllers.mouse);
            for (int id = 1; id <= InputManagerData.CoopKeyboardMaps.Length; id++)
                Assign(playerHelper.GetPlayer(id), controllers.Keyboard, new Dictionary<(ControllerType, int), string> { { (ControllerType.Keyboard, RewiredConsts.Category.GameCoop), InputManagerData.CoopKeyboardMaps[id - 1] } });
        }

        internal static void EnsurePump()
        {
            if (pump != null) return;
            var go = new GameObject("Rewired Input Manager") { hideFlags = HideFlags.HideAndDontSave };
            UnityEngine.Object.DontDestroyOnLoad(go);
            pump = go.AddComponent<InputManagerPump>();
        }

        internal static IEnumerable<Player> AllPlayers => playerHelper.all.Append(playerHelper.SystemPlayer);

        internal static void Assign(Player player, Controller controller, Dictionary<(ControllerType, int), string> maps = null)
        {
            maps ??= InputManagerData.DefaultMaps;
            player.controllers.assigned.Add(controller);
            foreach (var key in maps.Keys.Where(k => k.Item1 == controller.type))
            {
                var map = ControllerMap.Create(player, controller, key.Item2);
                map.Load(maps[key]);
                UserDataStore.Load(map);
                player.controllers.maps.all.Add(map);
            }
        }

        internal static void Connect(Joystick joystick)
        {
            controllers.joysticks.Add(joystick);
            var player = playerHelper.all.FirstOrDefault(p => p.controllers.joystickCount == 0);
            if (player != null) Assign(player, joystick);
            Raise(ControllerConnectedEvent, new ControllerStatusChangedEventArgs(joystick.id));
        }

        internal static void Disconnect(Joystick joystick)
        {
            var args = new ControllerStatusChangedEventArgs(joystick.id);
            Raise(ControllerPreDisconnectEvent, args);
            foreach (var p in AllPlayers)
            {
                p.controllers.assigned.Remove(joystick);
                p.controllers.maps.all.RemoveAll(m => m.controller == joystick);
            }
            controllers.joysticks.Remove(joystick);
            Raise(ControllerDisconnectedEvent, args);
        }

        internal static void Raise<T>(Action<T> handlers, T args)
        {
            if (handlers == null) return;
            foreach (Action<T> h in handlers.GetInvocationList())
            {
                try { h(args); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Tick()
        {
            foreach (var p in AllPlayers) p.Sync();
            foreach (var m in mappers.ToArray()) m.Poll();
            foreach (var p in AllPlayers.ToArray()) p.DispatchEvents();
        }

        public class PlayerHelper
        {
            internal readonly List<Player> all = new List<Player>();

            public Player SystemPlayer { get; }
            public IList<Player> Players => all.AsReadOnly();
            public int playerCount => all.Count;

            internal PlayerHelper()
            {
                foreach (var f in typeof(RewiredConsts.Player).GetFields().Where(f => f.IsDefined(typeof(Dev.PlayerIdFieldInfoAttribute))))
                {
                    var p = new Player((int)f.GetRawConstantValue(), f.Name);
                    if (p.id == SystemPlayerId) SystemPlayer = p;
                    else all.Add(p);
                }
                all.Sort((a, b) => a.id.CompareTo(b.id));
            }

            public Player GetPlayer(int playerId) => playerId == SystemPlayerId ? SystemPlayer : all.Find(p => p.id == playerId);
        }

        public class ControllerHelper
        {
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            internal readonly Controller mouse = new Controller(0, "Mouse", ControllerType.Mouse, InputManagerData.MouseElements);

            public Keyboard Keyboard { get; } = new Keyboard();
            public int joystickCount => joysticks.Count;
            public IList<Joystick> Joysticks => joysticks.AsReadOnly();

            public Controller GetLastActiveController(ControllerType controllerType)
            {
                return Controller.LastActive(joysticks.Cast<Controller>().Append(Keyboard).Append(mouse).Where(c => c.type == controllerType));
            }
        }

        public class MappingHelper
        {
            internal readonly List<InputAction> actions = new List<InputAction>();

            internal MappingHelper()
            {
                foreach (var f in typeof(RewiredConsts.Action).GetFields())
                {
                    var info = f.GetCustomAttribute<Dev.ActionIdFieldInfoAttribute>();
                    if (info == null) continue;
                    actions.Add(new InputAction((int)f.GetRawConstantValue(), f.Name, info.friendlyName, Array.IndexOf(InputManagerData.ActionCategories, info.categoryName)));
                }
                actions.Sort((a, b) => a.id.CompareTo(b.id));
            }

            public InputAction GetAction(int actionId) => actions.Find(a => a.id == actionId);

            /// <summary>
            /// Any behaviorId but 0 gives null here, while Rewired returns the behavior the Input
            /// Manager defines under that id.
            /// </summary>
            public InputBehavior GetInputBehavior(int playerId, int behaviorId) => behaviorId == 0 ? players.GetPlayer(playerId)?.behavior : null;

            internal int IdOf(string actionName)
            {
                var action = actions.Find(a => a.name == actionName);
                if (action != null) return action.id;
                Debug.LogError("Rewired: no action named " + actionName);
                return int.MinValue;
            }
        }
    }

    sealed class InputManagerPump : MonoBehaviour
    {
        void Update()
        {
            ReInput.Tick();
        }
    }
}
