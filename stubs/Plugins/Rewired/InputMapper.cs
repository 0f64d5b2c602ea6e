// Stand-in for Rewired's InputMapper (Rewired plug-in stand-in): after Start it watches the map's
// controller for the next newly pressed element and binds it to the action in that map.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public struct ControllerPollingInfo
    {
        public ControllerType controllerType { get; }
        public string elementIdentifierName { get; }

        internal ControllerPollingInfo(ControllerType controllerType, string elementIdentifierName)
        {
            this.controllerType = controllerType;
            this.elementIdentifierName = elementIdentifierName;
        }
    }

    public class InputMapper
    {
        public class Options
        {
            public float timeout = 5f;
            public bool ignoreMouseXAxis;
            public bool ignoreMouseYAxis;
            public bool checkForConflicts = true;
            public Func<ControllerPollingInfo, bool> isElementAllowedCallback;
        }

        public class Context
        {
            public int actionId;
            public ControllerMap controllerMap;
            public AxisRange actionRange;
            public ActionElementMap actionElementMapToReplace;
        }

        public class StartedEventData { }
        public class StoppedEventData { }
        public class CanceledEventData { }
        public class TimedOutEventData { }
        public class ConflictFoundEventData { }

        public class ErrorEventData
        {
            public string message { get; }
            internal ErrorEventData(string message) { this.message = message; }
        }

        public class InputMappedEventData
        {
            public ActionElementMap actionElementMap { get; }
            internal InputMappedEventData(ActionElementMap actionElementMap) { this.actionElementMap = actionElementMap; }
        }

        Context context;
        float startTime;
        Dictionary<string, float> seen;

        public Options options { get; } = new Options();

        public event Action<StartedEventData> StartedEvent;
        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<ConflictFoundEventData> ConflictFoundEvent;
        public event Action<TimedOutEventData> TimedOutEvent;
        public event Action<ErrorEventData> ErrorEvent;

        public bool Start(Context mappingContext)
        {
            Stop();
            if (mappingContext?.controllerMap == null || ReInput.mapping.GetAction(mappingContext.actionId) == null)
            {
                ReInput.Raise(ErrorEvent, new ErrorEventData("Invalid mapping context."));
                return false;
            }
            context = mappingContext;
            startTime = Time.unscaledTime;
            seen = new Dictionary<string, float>(context.controllerMap.controller.values);
            ReInput.EnsurePump();
            ReInput.mappers.Add(this);
            ReInput.Raise(StartedEvent, new StartedEventData());
            return true;
        }

        /// <summary>
        /// No stopped event is raised here, and StoppedEventData has no event that carries it;
        /// Rewired's InputMapper fires StoppedEvent whenever mapping ends.
        /// </summary>
        public void Stop()
        {
            context = null;
            ReInput.mappers.Remove(this);
        }

        public void RemoveAllEventListeners()
        {
            StartedEvent = null;
            InputMappedEvent = null;
            ConflictFoundEvent = null;
            TimedOutEvent = null;
            ErrorEvent = null;
        }

        internal void Poll()
        {
            if (options.timeout > 0f && Time.unscaledTime - startTime >= options.timeout)
            {
                Stop();
                ReInput.Raise(TimedOutEvent, new TimedOutEventData());
                return;
            }
            var controller = context.controllerMap.controller;
            foreach (var kv in controller.values.ToList())
            {
                bool wasHeld = seen.TryGetValue(kv.Key, out float before) && Math.Abs(before) > 0.5f;
                if (wasHeld || Math.Abs(kv.Value) <= 0.5f) continue;
                if (controller.type == ControllerType.Mouse && (options.ignoreMouseXAxis && kv.Key == "Mouse Horizontal" || options.ignoreMouseYAxis && kv.Key == "Mouse Vertical")) continue;
                if (options.isElementAllowedCallback != null && !options.isElementAllowedCallback(new ControllerPollingInfo(controller.type, kv.Key))) continue;
                Map(kv.Key);
                return;
            }
            seen = new Dictionary<string, float>(controller.values);
        }

        void Map(string element)
        {
            var map = context.controllerMap;
            var target = context.actionElementMapToReplace;
            // On a conflict this stub stops at once and sends empty event data, while Rewired's
            // ConflictFoundEventData carries the conflicts and a response callback, and mapping
            // waits for that reply.
            if (options.checkForConflicts && map.elementMaps.Any(a => a != target && a.elementIdentifierName == element))
            {
                Stop();
                ReInput.Raise(ConflictFoundEvent, new ConflictFoundEventData());
                return;
            }
            if (target != null && map.elementMaps.Contains(target)) target.elementIdentifierName = element;
            else map.elementMaps.Add(target = new ActionElementMap(map, context.actionId, element, context.actionRange == AxisRange.Negative ? -1 : 1));
            Stop();
            ReInput.Raise(InputMappedEvent, new InputMappedEventData(target));
        }
    }
}
