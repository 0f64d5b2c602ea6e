// Stand-in for Rewired's Player, its controller and map helpers, input actions, input behaviors and
// input event data (Rewired plug-in stand-in). Action values are taken once a frame from the enabled
// maps of the player's controllers and from values set directly by the device stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public enum UpdateLoopType { Update }

    public enum InputActionEventType { Update }

    public class InputAction
    {
        public int id { get; }
        public string name { get; }
        public string descriptiveName { get; }
        public int categoryId { get; }

        internal InputAction(int id, string name, string descriptiveName, int categoryId)
        {
            this.id = id;
            this.name = name;
            this.descriptiveName = descriptiveName;
            this.categoryId = categoryId;
        }
    }

    public class InputBehavior
    {
        public float mouseXYAxisSensitivity = 1f;
        public float mouseOtherAxisSensitivity = 1f;
        public float digitalAxisGravity = 3f;
        public float digitalAxisSensitivity = 3f;
    }

    public struct InputActionEventData
    {
        readonly Player player;

        public int actionId { get; }
        public string actionName => ReInput.mapping.GetAction(actionId).name;
        public string actionDescriptiveName => ReInput.mapping.GetAction(actionId).descriptiveName;

        internal InputActionEventData(Player player, int actionId)
        {
            this.player = player;
            this.actionId = actionId;
        }

        public bool GetButton() => player.GetButton(actionId);
        public bool GetButtonDown() => player.GetButtonDown(actionId);
        public bool GetButtonUp() => player.GetButtonUp(actionId);
        public float GetAxis() => player.GetAxis(actionId);
    }

    public class Player
    {
        const float ButtonDeadZone = 0.5f;

        class Listener
        {
            public Action<InputActionEventData> callback;
            public int actionId;
            public bool removed;
        }

        readonly List<Listener> listeners = new List<Listener>();
        internal readonly Dictionary<int, float> direct = new Dictionary<int, float>();
        internal readonly InputBehavior behavior = new InputBehavior();
        Dictionary<int, float> current = new Dictionary<int, float>(), previous = new Dictionary<int, float>();
        int syncedFrame = -1;

        public int id { get; }
        public string name { get; }
        public ControllerHelper controllers { get; }

        internal Player(int id, string name)
        {
            this.id = id;
            this.name = name;
            controllers = new ControllerHelper();
        }

        internal void Sync()
        {
            if (syncedFrame == Time.frameCount) return;
            syncedFrame = Time.frameCount;
            var last = previous;
            previous = current;
            current = last;
            current.Clear();
            foreach (var map in controllers.maps.all)
            {
                if (!map.enabled) continue;
                foreach (var a in map.elementMaps) Merge(a.actionId, map.Value(a));
            }
            foreach (var kv in direct) Merge(kv.Key, kv.Value);
        }

        void Merge(int actionId, float value)
        {
            if (!current.TryGetValue(actionId, out float old) || Math.Abs(value) > Math.Abs(old)) current[actionId] = value;
        }

        float Value(int actionId, bool last = false)
        {
            Sync();
            return (last ? previous : current).TryGetValue(actionId, out float v) ? v : 0f;
        }

        /// <summary>
        /// Returns the merged raw value, while Rewired shapes axis values with the player's
        /// InputBehavior (digital axis gravity and sensitivity, mouse sensitivity), which is held
        /// here but not applied.
        /// </summary>
        public float GetAxis(int actionId) => Value(actionId);
        public float GetAxis(string actionName) => GetAxis(ReInput.mapping.IdOf(actionName));
        public Vector2 GetAxis2D(int xAxisActionId, int yAxisActionId) => new Vector2(GetAxis(xAxisActionId), GetAxis(yAxisActionId));
        public bool GetButton(int actionId) => Value(actionId) > ButtonDeadZone;
        public bool GetButtonDown(int actionId) => GetButton(actionId) && !(Value(actionId, true) > ButtonDeadZone);
        public bool GetButtonDown(string actionName) => GetButtonDown(ReInput.mapping.IdOf(actionName));
        public bool GetButtonUp(int actionId) => !GetButton(actionId) && Value(actionId, true) > ButtonDeadZone;

        public void SetVibration(int motorIndex, float motorLevel)
        {
            foreach (var j in controllers.Joysticks)
            {
                if (motorIndex == 0) j.vibrationLeftMotor = motorLevel;
                else if (motorIndex == 1) j.vibrationRightMotor = motorLevel;
            }
        }

        public void StopVibration()
        {
            SetVibration(0, 0f);
            SetVibration(1, 0f);
        }

        public void AddInputEventDelegate(Action<InputActionEventData> callback) => Add(callback, -1);
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop) => Add(callback, -1);
        /// <summary>
        /// eventType is ignored and the enum has only Update, so the delegate runs every frame for
        /// every action; in Rewired the event type limits calls, for example to the frame a button
        /// is pressed.
        /// </summary>
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType) => Add(callback, -1);
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, int actionId) => Add(callback, actionId);
        public void AddInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, string actionName) => Add(callback, ReInput.mapping.IdOf(actionName));

        public void RemoveInputEventDelegate(Action<InputActionEventData> callback) => Remove(callback, null);
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop) => Remove(callback, null);
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, InputActionEventType eventType) => Remove(callback, -1);
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, int actionId) => Remove(callback, actionId);
        public void RemoveInputEventDelegate(Action<InputActionEventData> callback, UpdateLoopType updateLoop, string actionName) => Remove(callback, ReInput.mapping.IdOf(actionName));

        void Add(Action<InputActionEventData> callback, int actionId)
        {
            if (callback != null && (actionId == -1 || ReInput.mapping.GetAction(actionId) != null))
                listeners.Add(new Listener { callback = callback, actionId = actionId });
        }

        void Remove(Action<InputActionEventData> callback, int? actionId)
        {
            foreach (var l in listeners.Where(l => Equals(l.callback, callback) && (actionId == null || l.actionId == actionId)).ToList())
            {
                l.removed = true;
                listeners.Remove(l);
            }
        }

        internal void DispatchEvents()
        {
            Sync();
            foreach (var l in listeners.ToArray())
            {
                if (l.actionId >= 0) Fire(l, l.actionId);
                else foreach (var a in ReInput.mapping.actions) Fire(l, a.id);
            }
        }

        void Fire(Listener l, int actionId)
        {
            if (l.removed) return;
            try { l.callback(new InputActionEventData(this, actionId)); }
            catch (Exception e) { Debug.LogException(e); }
        }

        public class ControllerHelper
        {
            internal readonly List<Controller> assigned = new List<Controller>();

            public MapHelper maps { get; } = new MapHelper();
            public int joystickCount => assigned.Count(c => c is Joystick);
            public IList<Joystick> Joysticks => assigned.OfType<Joystick>().ToList().AsReadOnly();
            public Keyboard Keyboard => ReInput.controllers.Keyboard;
            public IEnumerable<Controller> Controllers => assigned.AsReadOnly();

            public Controller GetLastActiveController() => Controller.LastActive(assigned);
            public Controller GetLastActiveController(ControllerType controllerType) => Controller.LastActive(assigned.Where(c => c.type == controllerType));
            public T GetController<T>(int controllerId) where T : Controller => assigned.OfType<T>().FirstOrDefault(c => c.id == controllerId);

            public class MapHelper
            {
                internal readonly List<ControllerMap> all = new List<ControllerMap>();

                public T GetMap<T>(int controllerId, int categoryId, int layoutId) where T : ControllerMap
                {
                    // Only layout 0 exists here, so any other layoutId gives null, while Rewired
                    // also looks maps up by layout.
                    return layoutId != 0 ? null : all.OfType<T>().FirstOrDefault(m => m.controller.id == controllerId && m.categoryId == categoryId);
                }

                public IEnumerable<ControllerMap> GetAllMaps() => all.AsReadOnly();

                public void SetMapsEnabled(bool state, ControllerType controllerType, int categoryId)
                {
                    foreach (var m in all.Where(m => m.controllerType == controllerType && m.categoryId == categoryId)) m.enabled = state;
                }

                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    foreach (var m in all.Where(m => m.controllerType == controllerType)) m.Load(InputManagerData.DefaultMaps[(controllerType, m.categoryId)]);
                }
            }
        }
    }
}
