/*
 * Runs an enemy's AI on a throttled tick: once per update interval it updates sensors, then
 * decision makers, then plane controllers, and finally weapon controllers unless the actor is
 * hooked without an override. Subsystems are gathered from child components in Awake and are
 * initialised and subscribed in Start. They can later join or leave their lists through
 * state-changed events, and a shared set keeps any of them from being listed twice. Activation
 * requires the component to be enabled, the actor's layer to match the level's current layer, and
 * either the always-process flag or the really-active flag; activating registers the update and
 * activates every activable child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ActionAI.Core.AIControllers;
using ActionAI.Core.AIDecisionMakers;
using ActionAI.Core.AIMisc;
using ActionAI.Sensors;
using Actors.ActionAI;
using Evdarel;
using Evdarel.Utilities;
using CydaNix.Util;
using JetBrains.Annotations;
using UnityEngine;

namespace ActionAI.Core.AIAgents
{
    [SelectionBase]
    public class AIAgent : MonoListener
    {
        public event EventHandler<EventArgs<bool>> OnAIStateChanged;

        [SerializeField] private bool _alwaysProcess;
        [SerializeField] private bool _manualEnableDisable;
        [SerializeField] private float _aiUpdateRate = 0.1f;

        /// <summary>
        /// Changing the flag re-evaluates IsReallyActive and switches activation only when the
        /// result differs from the current state. The event fires with the new result whenever the
        /// flag actually changes, even if activation does not.
        /// </summary>
        public bool AlwaysProcess
        {
            get { return _alwaysProcess; }
            set
            {
                if (_alwaysProcess == value)
                    return;

                _alwaysProcess = value;
                bool newActive = IsReallyActive;
                if (newActive != _active)
                {
                    if (newActive)
                        Activate();
                    else
                        Deactivate();
                }

                if (OnAIStateChanged != null)
                    OnAIStateChanged(this, new EventArgs<bool>(newActive));
            }
        }


        /// <summary>
        /// True only when the agent is enabled, its actor is on the level's current layer, and
        /// either AlwaysProcess or the stored flag is set; for example, a false stored flag with
        /// AlwaysProcess true still gives true. The setter stores the flag and toggles activation
        /// the same way AlwaysProcess does.
        /// </summary>
        public bool IsReallyActive
        {
            get
            {
                return (AlwaysProcess || _isReallyActive) && enabled &&
                       (Actor.CurrentLayer == GameView.Instance.LevelView.CurrentLayer);
            }
            set
            {
                if (_isReallyActive == value)
                    return;

                _isReallyActive = value;
                bool newActive = IsReallyActive;
                if (newActive != _active)
                {
                    if (newActive)
                        Activate();
                    else
                        Deactivate();
                }

                if (OnAIStateChanged != null)
                    OnAIStateChanged(this, new EventArgs<bool>(newActive));
            }
        }

        /// <summary>
        /// Records whether Activate or Deactivate ran last, so the setters only switch when the
        /// computed state differs.
        /// </summary>
        private bool _active;
        private float _aiLastUpdate;

        private AISkyActor _skyActor;

        public List<IAISensor> Sensors { get; private set; }
        public List<IAIDecisionMaker> DecisionMakers { get; private set; }
        public List<AIPlaneController> PlaneControllers { get; private set; }
        public List<AIWeaponController> WeaponControllers { get; private set; }

        public List<IActivable> Activables { get; private set; }

        /// <summary>
        /// This value determines how often the Action Planner, Sensors, Evaluators and the Action Transmitter should
        /// update. This is supposed to be delayed since it's not changeable from outside yet.
        /// </summary>
        public float AIUpdateRate
        {
            get { return _aiUpdateRate; }
        }

        public AISkyActor Actor
        {
            get { return _skyActor ?? (_skyActor = GetComponent<AISkyActor>()); }
        }

        private bool _init;

        protected virtual void Awake()
        {
            _skyActor = GetComponent<AISkyActor>();
            Sensors = new List<IAISensor>(GetComponentsInChildren<IAISensor>());
            DecisionMakers = GetComponentsInChildren<IAIDecisionMaker>().ToList();
            PlaneControllers = GetComponentsInChildren<AIPlaneController>().ToList();
            WeaponControllers = GetComponentsInChildren<AIWeaponController>().ToList();
            Activables = GetComponentsInChildren<IActivable>().ToList();
        }

        [UsedImplicitly]
        protected virtual void Start()
        {
            // Offsets the first tick randomly by up to one interval so agents started together
            // don't all think on the same frame: with a rate of 0.1 and a random 0.5, the stamp is
            // now + 0.05, so the first tick comes after now + 0.15.
            _aiLastUpdate = Time.time + (float) RealRandom.rnd.NextDouble() * _aiUpdateRate;

            _init = true;

            RegisterGameState();

            _skyActor.OnHooked += OnHooked;

            int length = Sensors.Count;

            // Walks backwards so RemoveAt leaves unvisited indices valid. Every sensor is
            // initialised once, but only updateable ones stay in the list that OnUpdate drives.
            for (int i = length-1; i >= 0; i--)
            {
                Sensors[i].Init();
                if (!Sensors[i].Updateable)
                {
                    Sensors.RemoveAt(i);
                }
                else
                {
                    // Recording the start-up members here lets the state handlers ignore an enable
                    // event for something already listed.
                    _registeredSystems.Add(Sensors[i]);
                }
            }

            length = PlaneControllers.Count;

            for (int i = 0; i < length; i++)
            {
                PlaneControllers[i].OnStateChanged += OnPlaneControllerState;
                _registeredSystems.Add(PlaneControllers[i]);
            }

            length = WeaponControllers.Count;

            for (int i = 0; i < length; i++)
            {
                WeaponControllers[i].OnStateChanged += OnWeaponControllerState;
                _registeredSystems.Add(WeaponControllers[i]);
            }

            length = DecisionMakers.Count;

            for (int i = 0; i < length; i++)
            {
                DecisionMakers[i].OnStateChanged += OnDecisionMakerState;
                _registeredSystems.Add(DecisionMakers[i]);
            }


            // Outside the level state the agent starts deactivated.
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL)
            {
                Activate();
            }
            else
            {
                Deactivate();
            }
        }

        [UsedImplicitly]
        private void OnDisable()
        {
            Deactivate();
        }

        [UsedImplicitly]
        private void OnEnable()
        {
            // As on Start and on a state change, the agent thinks only in the level: a pause's
            // resume must not wake an agent that the dive left asleep.
            if (_init && !_manualEnableDisable && GameView.Instance.CurrentState == GameModel.State.LEVEL && IsReallyActive)
                Activate();
        }

        /// <summary>
        /// Holds every sensor and controller currently in the update lists, so the state handlers
        /// add or remove each one at most once.
        /// </summary>
        private readonly HashSet<object> _registeredSystems = new HashSet<object>();

        public void SetManuallyActive(bool manual = true)
        {
            _manualEnableDisable = manual;
        }

        public override void OnUpdate()
        {
            // The elapsed time handed to decision makers and controllers is the full time since
            // the last tick, so inside the branch it always exceeds the update rate.
            float aiUpdTime = Time.time - _aiLastUpdate;

            if (aiUpdTime > _aiUpdateRate)
            {
                _aiLastUpdate = Time.time;
                int listLength = Sensors.Count;
                for (int i = 0; i < listLength; i++)
                {
                    Sensors[i].UpdateSensor();
                }

                listLength = DecisionMakers.Count;

                for (int i = 0; i < listLength; i++)
                {
                    DecisionMakers[i].Decide(aiUpdTime);
                }

                listLength = PlaneControllers.Count;
                for (int i = 0; i < listLength; i++)
                {
                    PlaneControllers[i].UpdateAI(aiUpdTime);
                }
                
                // While hooked, the actor still senses, decides and steers, but its weapons are
                // skipped on this tick unless the override is set.
                if (_skyActor.IsHooked && !_skyActor.OverrideHarpoonAttackBlocker)
                    return;

                listLength = WeaponControllers.Count;

                for (int i = 0; i < listLength; i++)
                {
                    WeaponControllers[i].UpdateAI(aiUpdTime);
                }
            }
        }

        private void OnHooked(object sender, EventArgs<bool> e)
        {
            // Being hooked deactivates the agent; on release it reactivates only if IsReallyActive
            // still holds.
            if (e.Value)
            {
                Deactivate();
            }
            else
            {
                if (IsReallyActive)
                    Activate();
            }
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // When manual enable/disable is set, game state changes leave activation alone.
            if (!_manualEnableDisable)
            {
                if (e.Value != GameModel.State.LEVEL)
                {
                    Deactivate();
                }
                else
                {
                    if (IsReallyActive)
                        Activate();
                }
            }

            // Cleanup reference 
            if (e.Value == GameModel.State.DIVE)
            {
                // This runs for the dive state even under manual control, so the agent hears no
                // further game state changes afterwards.
                UnregisterGameState();
            }
        }

        private void OnPlaneControllerState(object sender, EventArgs<bool> e)
        {
            // An enabled event adds the sender only if it is not registered, and a disabled event
            // removes it only if it is, so repeats of either are ignored. The weapon and decision
            // maker handlers below follow the same pattern.
            if (e.Value && !_registeredSystems.Contains(sender))
            {
                _registeredSystems.Add(sender);
                PlaneControllers.Add((AIPlaneController) sender);
            }
            else if (!e.Value && _registeredSystems.Contains(sender))
            {
                _registeredSystems.Remove(sender);
                PlaneControllers.Remove((AIPlaneController) sender);
            }
        }

        private void OnWeaponControllerState(object sender, EventArgs<bool> e)
        {
            if (e.Value && !_registeredSystems.Contains(sender))
            {
                _registeredSystems.Add(sender);
                WeaponControllers.Add((AIWeaponController) sender);
            }
            else if (!e.Value && _registeredSystems.Contains(sender))
            {
                _registeredSystems.Remove(sender);
                WeaponControllers.Remove((AIWeaponController) sender);
            }
        }

        private void OnDecisionMakerState(object sender, EventArgs<bool> e)
        {
            if (e.Value && !_registeredSystems.Contains(sender))
            {
                _registeredSystems.Add(sender);
                DecisionMakers.Add((IAIDecisionMaker) sender);
            }
            else if (!e.Value && _registeredSystems.Contains(sender))
            {
                _registeredSystems.Remove(sender);
                DecisionMakers.Remove((IAIDecisionMaker) sender);
            }
        }

        private bool _isReallyActive = true;

        private void Activate()
        {
            _active = true;
            RegisterUpdate();

            // Walks backwards so pruning does not shift unvisited entries. The cast to
            // UnityEngine.Object uses Unity's overloaded equality, which reports destroyed
            // components as null where the plain interface null check does not.
            for (int i = Activables.Count-1; i >= 0; i--)
            {
                if (Activables[i] == null || (Activables[i] is UnityEngine.Object && (UnityEngine.Object) Activables[i] == null))
                {
                    Activables.RemoveAt(i);
                    continue;
                }
                Activables[i].Activate();
            }
        }

        private void Deactivate()
        {
            _active = false;
            // Mirrors Activate: drops the update registration and deactivates every remaining
            // activable, pruning destroyed ones the same way.
            UnregisterUpdate();
            for (int i = Activables.Count-1; i >= 0; i--)
            {
                if (Activables[i] == null || (Activables[i] is UnityEngine.Object && (UnityEngine.Object) Activables[i] == null))
                {
                    Activables.RemoveAt(i);
                    continue;
                }

                Activables[i].Deactivate();
            }
        }
    }
}
