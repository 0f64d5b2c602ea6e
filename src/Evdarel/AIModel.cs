/*
 * Holds an AI actor's tuning values and runtime state and links it to a persona object.
 * SetupStartPersona creates the persona by reflection from the name of the personaType enum value,
 * subscribes to its move, action and stage events, and hooks it to low-health notifications. The
 * move and action handlers only record the requested next movement or action. The stage handler
 * works out CurrentStage from health. ActionTarget reads the persona's enemy queue.
 */
using Evdarel.AI.Personas;
using Evdarel.Interfaces;
using System;
using System.Linq;
using UnityEngine;

namespace Evdarel
{
    [System.Serializable]
    public class AIModel : SkyActorModel
    {
        public int CurrentStage { get; private set; } = 0; // The current Stage of the Ai
        // Persona
        [Header("Persona")]
        public Persona.PersonaTypes personaType;
        public Persona.PersonaMoveActions currentPersonaMovement;
        public Persona.PersonaMoveActions nextPersonaMovement;
        public Persona.PersonaAttackActions currentPersonaAction;
        public Persona.PersonaAttackActions nextPersonaAction;
        [Header("Stages")]
        public int nrOfStages; // The number of stages the AI have
        /// <summary>
        /// Raised only when GoToNextStage works out a stage different from the current one.
        /// </summary>
        public event Action OnStageChanged; // Event for stage change

        [Header("ScanRange")]
        public float scanRange;

        public IPersona CurrentPersona { get; private set; }

        public bool AIMovementFrozen;
        public bool AlwaysProcess;

        [Tooltip("Frequency to check pathfinding and recalculation of state machine")]
        public float recalculationFrequency = 1.0f;

        public float roamingRadius;
        [Header("Pahtfinding")]
        public float standardRepathRate = 2.0f;
        public float aggroRepathRate = 0.5f;
        public float aggroRadius;

        [Header("Help")]
        public bool CanRequestHelp;
        public Transform[] Helpers;
        public int HitsToHelp = 3;

        // ------------ STATES ------------------

        //Travelling
        [Header("Travelling")]
        [Tooltip("at which distance to travel goal is goal reached")]
        public float goalDistance = 20f;

        //Fleeing
        [Header("Fleeing")]
        public float fleeScanRadius = 20f;


        public int LevelLayer { get; set; }

        public Vector3 FleePos { get; set; }

        public Vector3 RoamingTarget { get; set; }

        public float NextRecalculationTime { get; set; }

        public bool IsHostile;

        /// <summary>
        /// Cleared by ClearPersona.
        /// </summary>
        public bool IsReallyActive { get; set; } = false;

        public void SetHostile(bool isHostile)
        {
            IsHostile = isHostile;
        }

        /// <summary>
        /// SingleOrDefault throws when the queue holds more than one enemy, so this getter needs at
        /// most one queued enemy. An entry that is null or reports IsDestroyed gives null.
        /// </summary>
        public ISkyActorView ActionTarget
        {
            get
            {
                // With no persona, the null-conditional count is null, the comparison is false,
                // and the getter returns null.
                if (CurrentPersona?.EnemyQueue.Count > 0 && CurrentPersona.EnemyQueue.SingleOrDefault() != null)
                {
                    var returnActor = CurrentPersona.EnemyQueue.SingleOrDefault();
                    if (ReferenceEquals(returnActor, null) || returnActor.IsDestroyed())
                    {
                        return null;
                    }
                    else
                    {
                        return returnActor;
                    }
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Detaches the three persona event handlers. CurrentPersona keeps its value, and the
        /// OnHealthIsLow subscription stays in place.
        /// </summary>
        public void ClearPersona()
        {
            CurrentPersona.OnPersonaMoveEvent -= OnPersonaMovementRequested;
            CurrentPersona.OnPersonaActionEvent -= OnPersonaActionRequested;
            CurrentPersona.OnStageChangedEvent -= GoToNextStage;
            IsReallyActive = false;
        }

        public void SetupStartPersona()
        {
            // Fails when the enum name has no matching type in Evdarel.AI.Personas, because
            // Type.GetType returns null and CreateInstance then throws.
            var persona = GetPersonaByType(personaType);
            // ChangePersona must run first, because CollectLowHealthFromPersona reads
            // CurrentPersona. MyActorType is assigned only after InitPersona has run.
            ChangePersona(persona);
            CollectLowHealthFromPersona();
            persona.MyActorType = this.myType;
        }

        public void CollectLowHealthFromPersona()
        {
            this.OnHealthIsLow += CurrentPersona.LowHealth;
        }
        /// <summary>
        /// The old persona is unsubscribed before the new one is attached, so only one persona
        /// drives this model. A null argument leaves no persona. InitPersona runs after
        /// subscribing, so events it raises are received.
        /// </summary>
        public void ChangePersona(IPersona newPersona)
        {
            if (CurrentPersona != null)
            {
                CurrentPersona.OnPersonaMoveEvent -= OnPersonaMovementRequested;
                CurrentPersona.OnPersonaActionEvent -= OnPersonaActionRequested;
                CurrentPersona.OnStageChangedEvent -= GoToNextStage;
                CurrentPersona = null;
            }
            if (newPersona != null)
                {
                    CurrentPersona = newPersona;
                    CurrentPersona.OnPersonaMoveEvent += OnPersonaMovementRequested;
                    CurrentPersona.OnPersonaActionEvent += OnPersonaActionRequested;
                    CurrentPersona.OnStageChangedEvent += GoToNextStage;
                    CurrentPersona.InitPersona();
                }
        }
        public void GoToNextStage(object sender, EventArgs e)
        {
            // InverseLerp clamps to 0..1. Example: MaxHealth 100, Health 40 and 3 stages give 1 −
            // 0.4 = 0.6, times 3 = 1.8, floored to stage 1. Full health gives 0, and zero health
            // gives nrOfStages.
            int stage = Mathf.FloorToInt((1-Mathf.InverseLerp(0, healthSystem.MaxHealth, healthSystem.Health)) * nrOfStages);
            if(stage != this.CurrentStage)
            {
                this.CurrentStage = stage;
                this.OnStageChanged?.Invoke();
            }
        }

        protected virtual void OnPersonaMovementRequested(object sender, EventArgs<Persona.PersonaMoveActions> e)
        {
            nextPersonaMovement = e.Value;
        }
        protected virtual void OnPersonaActionRequested(object sender, EventArgs<Persona.PersonaAttackActions> e)
        {
            nextPersonaAction = e.Value;
        }
        protected virtual IPersona GetPersonaByType(Persona.PersonaTypes type)
        {
            // Type.GetType with a name that is not assembly-qualified looks in the calling
            // assembly and the core library. The cast with as gives null if the type does not
            // implement IPersona.
            var fullname = string.Format("Evdarel.AI.Personas.{0}", Enum.GetName(typeof(Persona.PersonaTypes), type));
            return Activator.CreateInstance(Type.GetType(fullname)) as IPersona;
        }
    }
}
