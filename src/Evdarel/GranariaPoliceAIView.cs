/*
 * Police plane that picks targets only from whoever hit it. Without a target, it takes the first
 * entry in lastHitStack that it may attack and reports it to the persona, or dives away if there
 * is none. With a target, the base persona logic runs. CheckForEnemies is overridden to do
 * nothing, which turns off the base enemy scan.
 */
using Actors.AI;
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
    public class GranariaPoliceAIView : GenericPlaneAIViewInverseProxy<GranariaPoliceAIModel, GranariaPoliceAIController>
    {
        public override void ProcessPersonaAction()
        {
            if (object.ReferenceEquals(Model.ActionTarget, null))
            {
                ISkyActorView attacker = null;

                foreach (var hit in lastHitStack)
                {
                    // Both null forms are checked, so hitters that are gone or destroyed are
                    // skipped.
                    if (hit != null && !hit.Equals(null) && FractionMatrix.Instance.CheckForAttack(ActorType, hit.ActorType))
                    {
                        attacker = hit;
                        break;
                    }
                }

                if (attacker == null || attacker.Equals(null))
                {
                    GoDive(Model.DiveTransitionDuration, Model.DeleteAfterDive);
                }
                else
                {
                    CurrentPersona.ScoutedAnEnemy(attacker);
                }
            }
            else
            {
                base.ProcessPersonaAction();
            }
        }

        public override void CheckForEnemies()
        {
        }
    }
}
