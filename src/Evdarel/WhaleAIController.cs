/*
 * Applies speed and attack-direction decisions to the whale model. SetSpeed lowers any requested
 * speed for each harpoon stuck in the whale. IsEnemyInRange sets exactly one of four direction
 * flags, which the view reads to pick an attack. GotAttackedBy switches to attack speed and points
 * the persona at the attacker before the base handling runs.
 */
using UnityEngine;

namespace Evdarel
{
    public class WhaleAIController : AIController<WhaleAIModel>
    {
        public override void Setup(WhaleAIModel model)
        {
            base.Setup(model);
        }

        public override void SetSpeed(float newSpeed)
        {
            // Example: a requested 1200 with 2 harpoons at 10 per harpoon gives 1180.
            Model.speed = newSpeed - Model.stuckHarpoons * Model.SpeedDecreasePerHarpoon;
        }

        public void IsEnemyInRange(Vector3 currentPos, Vector3 forward, Vector3 enemyPosition)
        {
            bool attackFront = false;
            bool attackRight = false;
            bool attackBack = false;
            bool attackLeft = false;

            float angle = Vector3.Angle(forward, enemyPosition - currentPos);

            // An enemy within 60° of forward counts as front, one above 125° counts as back, and
            // anything in between is a side.
            if ((angle) < 90 / 1.5f)
            {
                attackFront = true;
            }
            else if (Mathf.Abs(angle) > 125)
            {
                attackBack = true;
            }
            else
            {
                Vector3 posToPlayer = enemyPosition - currentPos;
                Vector3 cross = Vector3.Cross(forward, posToPlayer);
                // The cross product points up when the enemy lies to the right of forward, so a
                // positive dot means right.
                float dot = Vector3.Dot(cross, Vector3.up);

                if (dot > 0)
                {
                    attackRight = true;
                }
                else
                {
                    attackLeft = true;
                }
            }

            Model.AttackFront = attackFront;
            Model.AttackRight = attackRight;
            Model.AttackBack = attackBack;
            Model.AttackLeft = attackLeft;
        }

        public override void GotAttackedBy(ISkyActorView attacker, float damage, Rigidbody rigidbody, bool overrideInvulnerability = false)
        {
            SetSpeed(Model.AttackingSpeed);
            // The speed change above still applies when there is no attacker or no transform; only
            // the retargeting is skipped.
            if (attacker != null && attacker.myTransform != null)
                Model.CurrentPersona.SetTravelTarget(new Evdarel.Helpers.VecOrTrans(attacker.myTransform));
            base.GotAttackedBy(attacker, damage, rigidbody, overrideInvulnerability);
        }
    }
}
