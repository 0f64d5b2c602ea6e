/*
 * Contract for an AI persona: it keeps limited queues of friends and enemies, home and travel
 * targets, and its current move and attack actions. Callers feed it stimuli through methods such
 * as GotAttackedBy, ScoutedAnEnemy, PathEndReached, TooFarFromHome and LowHealth, and it reports
 * back through move, action and stage events.
 */
using Evdarel.Helpers;
using System;

namespace Evdarel.AI.Personas {
    public interface IPersona {
        Persona.PersonaTypes PersonaType { get; }
        LimitedQueue<ISkyActorView> FriendQueue { get; }
        LimitedQueue<ISkyActorView> EnemyQueue { get; }

        // INTERESTING targets
        VecOrTrans HomePosition { get; }

        VecOrTrans TravelTarget { get; }

        Persona.PersonaMoveActions CurrentPersonaMoveAction { get; }
        Persona.PersonaAttackActions CurrentPersonaAttackAction { get; }

        // event-handling
        event EventHandler<EventArgs<Persona.PersonaMoveActions>> OnPersonaMoveEvent;
        /// <summary>
        /// Despite its generic name, this event carries an attack action, not a move action.
        /// </summary>
        event EventHandler<EventArgs<Persona.PersonaAttackActions>> OnPersonaActionEvent;
        event EventHandler OnStageChangedEvent;
        ActorType MyActorType { get; set;}
        void InitPersona();
        void RequestRoaming();

        void SetHomePosition(VecOrTrans homePoint);
        void SetTravelTarget(VecOrTrans _travelTarget);
        void TravelTargetReached();
        void GotAttackedBy(ISkyActorView attacker, float damage);
        void ScoutedAnEnemy(ISkyActorView enemy);
        void PathEndReached();
        void TooFarFromHome();
        void LowHealth();
        void FailedOrder();
        void AddFriend(ISkyActorView newFriend);
    }
}
