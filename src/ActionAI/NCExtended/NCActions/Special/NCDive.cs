/*
 * Requests a dive from the sky actor after a delay. The first call arms a timer, and each later
 * call adds AIUpdateRate. Once TimeToDive is reached, GoDive runs with the model's transition
 * duration and delete flag, and the timer disarms.
 */
using ActionAI.Core.AIAgents;
using ActionAI.Core.AIAssigners;
using ActionAI.Core.AIEvaluators;
using Actors.ActionAI;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Special
{
    [Name("Dive")]
    [Category("☼ Evdarel/Special")]
    public class NCDive : ActionTask
    {
        public BBParameter<float> TimeToDive;
        private AISkyActor _actor;

        float _requestTime;
        private bool _requested;
        private float _updateRate;

        protected override string OnInit()
        {
            _actor = agent.GetComponent<AISkyActor>();
            _updateRate = agent.GetComponent<AIAgent>().AIUpdateRate;

            return base.OnInit();
        }

        protected override void OnExecute()
        {
            // An actor that has already dived makes the task fail at once.
            if (_actor.Dived)
            {
                EndAction(false);
                return;
            }

            if (!_requested)
            {
                _requested = true;
                _requestTime = 0;
            }
            else
            {
                // Time advances in AI update steps, not real time. With a rate of 0.25 and a
                // TimeToDive of 1, the dive fires on the fourth call after arming.
                _requestTime += _updateRate;

                if (_requestTime >= TimeToDive.value)
                {
                    _actor.GoDive(_actor.Model.DiveTransitionDuration, _actor.Model.DeleteAfterDive);
                    _requested = false;
                }
            }

            EndAction(true);
        }
    }
}
