/*
 * Cuts the harpoon rope after TimeToDetach. The first execution arms a timer and each later one
 * adds AIUpdateRate. When the total passes the limit, the rope is detached and the next call arms
 * the timer again.
 */
using ActionAI.Core.AIAgents;
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace ActionAI.NCExtended.NCActions.Weapon
{
    [Name("Detach Hook")]
    [Category("☼ Evdarel/Weapon")]
    public class NCDetachHook : ActionTask
    {
        private AIAgent _agent;
        private HarpoonGunView _harpoon;
        private float _requestTime;
        private bool _hooked;
        public float TimeToDetach = 2;

        protected override string OnInit()
        {
            _agent = agent.GetComponentInParent<AIAgent>();
            _harpoon = agent.GetComponent<HarpoonGunView>();
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            if (_hooked)
            {
                _requestTime += _agent.AIUpdateRate;

                // The test is strictly greater. With a TimeToDetach of 2 and a rate of 0.5, a
                // total of exactly 2 is not enough, so the detach comes on the fifth call after
                // arming.
                if (_requestTime > TimeToDetach)
                {
                    _hooked = false;
                    _harpoon.DetachRope();
                }
            }
            else
            {
                _requestTime = 0;
                _hooked = true;
            }

            EndAction();
        }
    }
}
