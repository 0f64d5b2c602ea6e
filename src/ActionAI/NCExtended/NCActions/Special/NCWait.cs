/*
 * Waits for a set time counted in AI update steps. Each OnUpdate adds AIUpdateRate, and once
 * WaitTime is reached the task succeeds and resets its timer; every other update ends in failure.
 */
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Special
{
    [Name("NCWait")]
    [Category("☼ Evdarel/Utilities")]
    public class NCWait : ActionTask
    {
        public BBParameter<float> WaitTime = 1f;
        float _updateRate;
        float _timer;

        protected override string info
        {
            get { return "Wait " + WaitTime + " sec."; }
        }

        protected override string OnInit()
        {
            _updateRate = agent.GetComponentInParent<AIAgent>().AIUpdateRate;
            return base.OnInit();
        }

        protected override void OnUpdate()
        {
            // With a WaitTime of 1 and a rate of 0.25, the fourth call reaches 1 and succeeds.
            _timer += _updateRate;

            if (_timer >= WaitTime.value)
            {
                _timer = 0;
                EndAction(true);
                return;
            }

            EndAction(false);
        }
    }
}
