/*
 * Base behaviour model for AI actors. It holds the current move action and attack action and
 * announces every change through events. The owner reports situations through the virtual hooks:
 * spotting an enemy, being hit, arriving, straying from home, failing an order and low health.
 * Each subclass answers a hook by choosing a move and attack pair through OnPersonaMove and
 * OnPersonaAction. Enemies and friends are kept in queues created with a limit argument of 1, and
 * subclasses read the current entry with SingleOrDefault.
 */
using System;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel.AI.Personas
{
    public class Persona : IPersona
    {
        public enum PersonaMoveActions
        {
            IDLE,
            ROAMING,
            FLEEING,
            PURSUING,
            TRAVELLING,
            TURRET_MODE,
        }

        public enum PersonaAttackActions
        {
            IDLE,
            ATTACKING,
            SCOUTING,
            NONE,
        }

        public enum PersonaTypes
        {
            NonePersona,
            NeutralPlanePersona,
            SingleShotPlanePersona,
            DefensivePlanePersona,
            AggresivePlanePersona,
            KamikazePlanePersona,
            SmallFishPersona,
            ZeppelinPersona,
            PirateBasePersona,
            DronePersona,
            SecurityDronePersona,
            ScoutPersona,
            TurretPersona,
            WhalePersona,
            FisherPlanePersona
        }

        public PersonaMoveActions CurrentPersonaMoveAction { get; private set; }
        public PersonaAttackActions CurrentPersonaAttackAction { get; private set; }
        /// <summary>
        /// Defaults to NonePersona; of the personas here, only TurretPersona assigns a value.
        /// </summary>
        public PersonaTypes PersonaType { get; protected set; } = PersonaTypes.NonePersona;

        ActorType myActorType;

        public ActorType MyActorType
        {
            get { return myActorType; }
            set { myActorType = value; }
        }

        public LimitedQueue<ISkyActorView> FriendQueue { get; private set; }
        /// <summary>
        /// Both queues are created in the constructor with a limit argument of 1.
        /// </summary>
        public LimitedQueue<ISkyActorView> EnemyQueue { get; private set; }

        public VecOrTrans HomePosition { get; private set; }
        
        public VecOrTrans TravelTarget { get; protected set; }

        public event EventHandler<EventArgs<PersonaMoveActions>> OnPersonaMoveEvent;
        /// <summary>
        /// The property is updated before the event fires, so handlers read the new move. Callers
        /// raise the move first and the action second, so a move handler still sees the previous
        /// attack action.
        /// </summary>
        protected void OnPersonaMove(PersonaMoveActions action)
        {
            CurrentPersonaMoveAction = action;
            var e = new EventArgs<PersonaMoveActions>(action);
            // Copying the delegate to a local stops a subscriber removed between the null check
            // and the call from causing a null reference.
            var handler = OnPersonaMoveEvent;
            if (handler != null) handler(this, e);
        }

        public event EventHandler<EventArgs<PersonaAttackActions>> OnPersonaActionEvent;
        protected void OnPersonaAction(PersonaAttackActions action)
        {
            CurrentPersonaAttackAction = action;
            var e = new EventArgs<PersonaAttackActions>(action);
            var handler = OnPersonaActionEvent;
            if (handler != null) handler(this, e);
        }

        public event EventHandler OnStageChangedEvent;
        /// <summary>
        /// When called with no argument, handlers receive null rather than EventArgs.Empty.
        /// </summary>
        protected void OnStateChange(EventArgs e = null)
        {
            var handler = OnStageChangedEvent;
            if (handler != null) handler(this, e);
        }

        public Persona()
        {
            FriendQueue = new LimitedQueue<ISkyActorView>(1);
            EnemyQueue = new LimitedQueue<ISkyActorView>(1);
        }

        public void SetHomePosition(VecOrTrans homePoint)
        {
            HomePosition = homePoint;
        }

        public void SetTravelTarget(VecOrTrans _travelTarget)
        {
            TravelTarget = _travelTarget;
        }

        /// <summary>
        /// Puts the persona into its standard pair of actions.
        /// </summary>
        public virtual void InitPersona()
        {
            DoStandardBehaviour();
        }

        public virtual void FailedOrder()
        {
            DoStandardBehaviour();
        }

        public virtual void RequestRoaming()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        public virtual void TravelTargetReached()
        {
            DoStandardBehaviour();
        }

        public virtual void TooFarFromHome()
        {
            // HomePosition is copied as it is, so SetHomePosition should be called before this
            // hook fires.
            TravelTarget = HomePosition;
            OnPersonaMove(PersonaMoveActions.TRAVELLING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        public virtual void PathEndReached()
        {
        }

        public virtual void GotAttackedBy(ISkyActorView attacker, float damage)
        {
        }

        public virtual void ProcessAttack(ISkyActorView attacker, float damage)
        {
        }

        public virtual void ScoutedAnEnemy(ISkyActorView enemy)
        {
        }

        public virtual void AddFriend(ISkyActorView friend)
        {
            FriendQueue.Enqueue(friend);
        }

        /// <summary>
        /// Ignores a null enemy. The enemy is enqueued only when
        /// FractionMatrix.CheckForAttack(MyActorType, enemy.ActorType) returns true, so MyActorType
        /// must be set before any enemies are reported.
        /// </summary>
        public virtual void AddEnemy(ISkyActorView enemy)
        {
            if (!ReferenceEquals(null, enemy))
            {
                if (GameView.Instance.FractionMatrix.CheckForAttack(MyActorType, enemy.ActorType))
                {
                    EnemyQueue.Enqueue(enemy);
                }
            }
        }

        public virtual void ChangeStage()
        {
            OnStateChange();
        }

        /// <summary>
        /// The default pair is ROAMING with an IDLE attack; several subclasses override it.
        /// </summary>
        public virtual void DoStandardBehaviour()
        {
            OnPersonaMove(PersonaMoveActions.ROAMING);
            OnPersonaAction(PersonaAttackActions.IDLE);
        }

        public virtual void LowHealth()
        {
        }
    }
}
