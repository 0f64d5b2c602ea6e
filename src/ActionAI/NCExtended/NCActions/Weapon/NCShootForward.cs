/*
 * Issues a ShootForward action with no extra parameters. Each execution only runs the base Setup,
 * assigns the action and succeeds.
 */
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using ActionAI.Actions.Weapon;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;

namespace ActionAI.NCExtended.NCActions.Weapon
{
    [Name("Shoot Forward")]
    [Category("☼ Evdarel/Weapon")]
    public class NCShootForward : NCActionAITask<ShootForward>
    {
        protected override void OnExecute()
        {
            base.OnExecute();
            AssignAction();
            EndAction(true);
        }
    }
}
